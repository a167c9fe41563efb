/*
 * Enumerator contract whose Current yields an XmlBinding instead of object.
 */
namespace XmlBindingManager
{
	public interface IXmlBindingEnumerator : System.Collections.IEnumerator
	{
		XmlBinding Current{get;}
		bool MoveNext();
		void Reset();
	}
}
