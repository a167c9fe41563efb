/*
 * Typed collection contract for XmlBinding items; IControlXmlBindingDictionary uses it as the type
 * of Values.
 */
namespace XmlBindingManager
{
	public interface IXmlBindingCollection : System.Collections.ICollection
	{
		int Count{get;}
		bool IsSynchronized{get;}
		object SyncRoot{get;}
		void CopyTo(XmlBinding[] array, int arrayIndex);
		IXmlBindingEnumerator GetEnumerator();
	}
} 
