/*
 * Dictionary enumerator contract whose Current and Entry give a ControlXmlBindingEntry, with Key
 * typed as Control and Value as XmlBinding.
 */
namespace XmlBindingManager
{
	public interface IControlXmlBindingEnumerator : System.Collections.IDictionaryEnumerator
	{
		ControlXmlBindingEntry Current{get;}
		ControlXmlBindingEntry Entry{get;}
		System.Windows.Forms.Control Key{get;}
		XmlBinding Value{get;}
		bool MoveNext();
		void Reset();
	}
} 
