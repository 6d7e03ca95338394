/*
 * Holds one row of the loot table, all unsigned ints plus an explanation string, and fills the
 * static Tabs array from a TabReader in record order; Tabs is indexed by record position, not by
 * id.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_loot
{
	public const string TabName = "config_loot";
	public readonly uint id;
	public readonly uint number;
	public readonly uint probability;
	public readonly uint coolTime;
	public readonly string explanation;

	public static config_loot[] Tabs;

	public config_loot(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		number=tr.GetItemUInt32(idx,"number");
		probability=tr.GetItemUInt32(idx,"probability");
		coolTime=tr.GetItemUInt32(idx,"coolTime");
		explanation=tr.GetString(idx,"explanation");
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_loot[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_loot(tr,n);
	}
}
}
