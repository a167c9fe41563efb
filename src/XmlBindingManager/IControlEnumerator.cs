namespace XmlBindingManager
{
	public interface IControlEnumerator
	{
		System.Windows.Forms.Control Current{get;}
		bool MoveNext();
		void Reset();
	}
}
