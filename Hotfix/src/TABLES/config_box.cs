#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
/// <summary>
/// Shop item rows. getType and consumeType are plain unsigned codes; frequency is the price or the
/// number of ad views, and coolTime is in seconds.
/// </summary>
public class config_box
{
	public const string TabName = "config_box";
	public readonly uint id;
	public readonly uint getType;
	public readonly uint consumeType;
	public readonly uint frequency;
	public readonly uint coolTime;
	public readonly uint number;
	public readonly int pictureNum;

	public static config_box[] Tabs;

	public config_box(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		getType=tr.GetItemUInt32(idx,"getType");
		consumeType=tr.GetItemUInt32(idx,"consumeType");
		frequency=tr.GetItemUInt32(idx,"frequency");
		coolTime=tr.GetItemUInt32(idx,"coolTime");
		number=tr.GetItemUInt32(idx,"number");
		pictureNum=tr.GetItemInt32(idx,"pictureNum");
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_box[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_box(tr,n);
	}
}
}
