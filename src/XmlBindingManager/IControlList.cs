/*
 * List contract for Control items that adds index-based access and editing to the typed Control
 * collection; it extends only IControlCollection, not System.Collections.IList.
 */
namespace XmlBindingManager
{
	public interface IControlList : IControlCollection
	{
		bool IsFixedSize{get;}
		bool IsReadOnly{get;}
		System.Windows.Forms.Control this[int index]{get; set;}
		int Add(System.Windows.Forms.Control value);
		void Clear();
		bool Contains(System.Windows.Forms.Control value);
		int IndexOf(System.Windows.Forms.Control value);
		void Insert(int index, System.Windows.Forms.Control value);
		void Remove(System.Windows.Forms.Control value);
		void RemoveAt(int index);
	}
} 
