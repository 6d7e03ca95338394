/*
 * Holds one row of the speed table, pairing a roleType with a float speed, and fills the static
 * Tabs array from a TabReader in record order; Tabs is indexed by position, not by id.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_speed
{
	public const string TabName = "config_speed";
	public readonly uint id;
	public readonly uint roleType;
	public readonly float speed;
	public readonly string explanation;

	public static config_speed[] Tabs;

	public config_speed(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		roleType=tr.GetItemUInt32(idx,"roleType");
		speed=tr.GetItemFloat(idx,"speed");
		explanation=tr.GetString(idx,"explanation");
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_speed[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_speed(tr,n);
	}
}
}
