namespace XmlBindingManager
{
	public interface IXmlBindingCollection
	{
		int Count{get;}
		bool IsSynchronized{get;}
		object SyncRoot{get;}
		void CopyTo(XmlBinding[] array, int arrayIndex);
		IXmlBindingEnumerator GetEnumerator();
	}
} 
