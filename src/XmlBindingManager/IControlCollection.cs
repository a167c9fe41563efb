/*
 * Typed collection contract for Control items, narrowing ICollection's CopyTo and GetEnumerator to
 * Control types.
 */
namespace XmlBindingManager
{
	public interface IControlCollection : System.Collections.ICollection
	{
		int Count{get;}
		bool IsSynchronized{get;}
		object SyncRoot{get;}
		void CopyTo(System.Windows.Forms.Control[] array, int arrayIndex);
		IControlEnumerator GetEnumerator();
	}
} 
