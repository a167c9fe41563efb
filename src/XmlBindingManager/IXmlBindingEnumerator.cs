namespace XmlBindingManager
{
	public interface IXmlBindingEnumerator
	{
		XmlBinding Current{get;}
		bool MoveNext();
		void Reset();
	}
}
