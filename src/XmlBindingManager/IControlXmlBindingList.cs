/*
 * List contract for ControlXmlBindingEntry items that adds index-based access and editing to the
 * typed entry collection; unlike ITagSettingList, it does not extend IList.
 */
namespace XmlBindingManager
{
	public interface IControlXmlBindingList : IControlXmlBindingCollection
	{
		bool IsFixedSize{get;}
		bool IsReadOnly{get;}
		ControlXmlBindingEntry this[int index]{get; set;}
		int Add(ControlXmlBindingEntry entry);
		void Clear();
		bool Contains(ControlXmlBindingEntry entry);
		int IndexOf(ControlXmlBindingEntry entry);
		void Insert(int index, ControlXmlBindingEntry entry);
		void Remove(ControlXmlBindingEntry entry);
		void RemoveAt(int index);
	}
} 
