namespace XmlBindingManager
{
	public interface ITagSettingEnumerator
	{
		TagSetting Current{get;}
		bool MoveNext();
		void Reset();
	}
}
