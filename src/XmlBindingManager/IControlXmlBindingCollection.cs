namespace XmlBindingManager
{
	public interface IControlXmlBindingCollection
	{
		int Count{get;}
		bool IsSynchronized{get;}
		object SyncRoot{get;}
		void CopyTo(ControlXmlBindingEntry[] array, int arrayIndex);
		IControlXmlBindingEnumerator GetEnumerator();
	}
} 
