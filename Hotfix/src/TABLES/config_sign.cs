/*
 * Holds one row of the sign table, whose scalar and string columns are read through the reader's
 * typed getters, and fills the static Tabs array from a TabReader; Tabs[n] is the nth record, so
 * finding a row by id needs a scan.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_sign
{
	public const string TabName = "config_sign";
	public readonly uint id;
	public readonly string name;
	public readonly int getType;
	public readonly uint number;
	public readonly int pictureNum;
	public readonly int text;
	public readonly string explanation;

	public static config_sign[] Tabs;

	public config_sign(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		name=tr.GetString(idx,"name");
		getType=tr.GetItemInt32(idx,"getType");
		number=tr.GetItemUInt32(idx,"number");
		pictureNum=tr.GetItemInt32(idx,"pictureNum");
		text=tr.GetItemInt32(idx,"text");
		explanation=tr.GetString(idx,"explanation");
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_sign[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_sign(tr,n);
	}
}
}
