/*
 * List contract for TagSetting items that extends IList as well, so an implementation also serves
 * where a non-generic IList is expected.
 */
namespace XmlBindingManager
{
	public interface ITagSettingList : ITagSettingCollection, System.Collections.IList
	{
		bool IsFixedSize{get;}
		bool IsReadOnly{get;}
		TagSetting this[int index]{get; set;}
		int Add(TagSetting value);
		void Clear();
		bool Contains(TagSetting value);
		int IndexOf(TagSetting value);
		void Insert(int index, TagSetting value);
		void Remove(TagSetting value);
		void RemoveAt(int index);
	}
} 
