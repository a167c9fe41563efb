/*
 * Typed collection contract for TagSetting items, with a typed CopyTo and an
 * ITagSettingEnumerator.
 */
namespace XmlBindingManager
{
	public interface ITagSettingCollection : System.Collections.ICollection
	{
		int Count{get;}
		bool IsSynchronized{get;}
		object SyncRoot{get;}
		void CopyTo(TagSetting[] array, int arrayIndex);
		ITagSettingEnumerator GetEnumerator();
	}
} 
