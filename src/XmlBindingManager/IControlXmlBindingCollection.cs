/*
 * Typed collection contract for ControlXmlBindingEntry items, with a typed CopyTo and an
 * IControlXmlBindingEnumerator.
 */
namespace XmlBindingManager
{
	public interface IControlXmlBindingCollection : System.Collections.ICollection
	{
		int Count{get;}
		bool IsSynchronized{get;}
		object SyncRoot{get;}
		void CopyTo(ControlXmlBindingEntry[] array, int arrayIndex);
		IControlXmlBindingEnumerator GetEnumerator();
	}
} 
