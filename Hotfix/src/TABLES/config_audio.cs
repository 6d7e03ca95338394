#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
/// <summary>
/// Audio rows. AudioManager reads row id - 1; isShot picks a one-shot effect over the looping
/// music source.
/// </summary>
public class config_audio
{
	public const string TabName = "config_audio";
	public readonly uint id;
	public readonly string audio;
	public readonly float volume;
	public readonly bool isShot;

	public static config_audio[] Tabs;

	public config_audio(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		audio=tr.GetString(idx,"audio");
		volume=tr.GetItemFloat(idx,"volume");
		isShot=tr.GetItemBoolean(idx,"isShot");
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_audio[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_audio(tr,n);
	}
}
}
