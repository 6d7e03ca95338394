/*
 * Holds one row of the colour table and fills the static Tabs array from a TabReader in record
 * order.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_colors
{
	public const string TabName = "config_colors";
	public readonly uint id;
	public readonly UnityEngine.Color color;
	public readonly string explanation;

	public static config_colors[] Tabs;

	public config_colors(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		{string[] ss=tr.GetString(idx,"color").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		// Expects four '|' separated numbers read as r, g, b and a, for example "1|0.5|0|1"; fewer
		// than four throws IndexOutOfRangeException.
		color=new UnityEngine.Color(System.Convert.ToSingle(ss[0]),System.Convert.ToSingle(ss[1]),System.Convert.ToSingle(ss[2]),System.Convert.ToSingle(ss[3]));
		}
		explanation=tr.GetString(idx,"explanation");
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_colors[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_colors(tr,n);
	}
}
}
