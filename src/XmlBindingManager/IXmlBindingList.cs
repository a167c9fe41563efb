/*
 * List contract for XmlBinding items with index-based access and editing; like IControlList, it
 * extends only the typed collection, not IList.
 */
namespace XmlBindingManager
{
	public interface IXmlBindingList : IXmlBindingCollection
	{
		bool IsFixedSize{get;}
		bool IsReadOnly{get;}
		XmlBinding this[int index]{get; set;}
		int Add(XmlBinding value);
		void Clear();
		bool Contains(XmlBinding value);
		int IndexOf(XmlBinding value);
		void Insert(int index, XmlBinding value);
		void Remove(XmlBinding value);
		void RemoveAt(int index);
	}
} 
