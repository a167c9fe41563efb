/*
 * Dictionary contract mapping each Control key to an XmlBinding; it joins the typed entry
 * collection with IDictionary and gives Keys and Values as typed collections.
 */
namespace XmlBindingManager
{
	public interface IControlXmlBindingDictionary : IControlXmlBindingCollection, System.Collections.IDictionary
	{
		bool IsFixedSize{get;}
		bool IsReadOnly{get;}
		XmlBinding this[System.Windows.Forms.Control key]{get; set;}
		IControlCollection Keys{get;}
		IXmlBindingCollection Values{get;}
		void Add(System.Windows.Forms.Control key, XmlBinding value);
		void Clear();
		bool Contains(System.Windows.Forms.Control key);
		void Remove(System.Windows.Forms.Control key);
	}
} 
