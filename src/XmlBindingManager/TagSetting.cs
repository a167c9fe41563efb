/*
 * Pairs an XML tag name that can occur many times with the attribute whose value tells those
 * occurrences apart, as the settings form does with "add" and "key".
 */
using System.ComponentModel;

namespace XmlBindingManager
{
	[TypeConverter(typeof(TagSettingTypeConverter))]
	public class TagSetting
	{
		private string _xmlTag;
		private string _keyAttribute;

		/// <summary>
		/// Leaves both fields null until the properties are set.
		/// </summary>
		public TagSetting()
		{}
		public TagSetting(string xmlTag, string keyAttribute)
		{
			_xmlTag = xmlTag;
			_keyAttribute = keyAttribute;
		}
		[Description("Name of the xml tag with multiple occurrences")]
		public string XmlTag
		{
			get { return _xmlTag; }
			set { _xmlTag = value; }
		}
		[Description("Attribute whose value tells the tags apart")]
		public string KeyAttribute
		{
			get { return _keyAttribute; }
			set { _keyAttribute = value; }
		}
	}
}
