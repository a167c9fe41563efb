/*
 * Enumerator contract whose Current yields a TagSetting instead of object.
 */
namespace XmlBindingManager
{
	public interface ITagSettingEnumerator : System.Collections.IEnumerator
	{
		TagSetting Current{get;}
		bool MoveNext();
		void Reset();
	}
}
