/*
 * Holds one row of the config_commnet table and fills the static Tabs array from a TabReader, one
 * object per record index, using only the reader's typed getters.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_commnet
{
	public const string TabName = "config_commnet";
	public readonly uint id;
	public readonly string name;
	public readonly int building;
	public readonly int level;

	public static config_commnet[] Tabs;

	public config_commnet(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		name=tr.GetString(idx,"name");
		building=tr.GetItemInt32(idx,"building");
		level=tr.GetItemInt32(idx,"level");
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_commnet[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_commnet(tr,n);
	}
}
}
