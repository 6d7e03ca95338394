#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
/// <summary>
/// Ad offer rows. Callers index Tabs by row (0 speed up, 1 investor, 2 free car, 3 ad buff, 4
/// offline reward, 5 get money) and use id - 1 as the ad button index; times are in seconds.
/// </summary>
public class config_ad
{
	public const string TabName = "config_ad";
	public readonly int id;
	public readonly int function;
	public readonly int firstTime;
	public readonly int nextTime;
	public readonly int stayTime_main;
	public readonly int stayTime;
	public readonly float effect;
	public readonly int maxTimes;
	public readonly int coolTime;
	public readonly int maxFrequency;

	public static config_ad[] Tabs;

	public config_ad(TabReader tr,int idx)
	{
		id=tr.GetItemInt32(idx,"id");
		function=tr.GetItemInt32(idx,"function");
		firstTime=tr.GetItemInt32(idx,"firstTime");
		nextTime=tr.GetItemInt32(idx,"nextTime");
		stayTime_main=tr.GetItemInt32(idx,"stayTime_main");
		stayTime=tr.GetItemInt32(idx,"stayTime");
		effect=tr.GetItemFloat(idx,"effect");
		maxTimes=tr.GetItemInt32(idx,"maxTimes");
		coolTime=tr.GetItemInt32(idx,"coolTime");
		maxFrequency=tr.GetItemInt32(idx,"maxFrequency");
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_ad[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_ad(tr,n);
	}
}
}
