/*
 * Enumerator contract whose Current yields a Control instead of object.
 */
namespace XmlBindingManager
{
	public interface IControlEnumerator : System.Collections.IEnumerator
	{
		System.Windows.Forms.Control Current{get;}
		bool MoveNext();
		void Reset();
	}
}
