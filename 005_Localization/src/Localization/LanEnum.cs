namespace Localization
{
	/// <summary>
	/// 界面可选语言; 显示名见 TextExtendClass.Text
	/// </summary>
	public enum LanEnum
	{
		English,
		French,
		German,
		Italian,
		Portuguese,
		Japanese,
		Korean,
		Spanish,
		SimplifiedChinese,
		TraditionalChinese,
		Russian
	}
}
