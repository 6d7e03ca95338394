/*
 * Holds one row of the parking tag table, two '|' separated lists of flags, and fills the static
 * Tabs array from a TabReader in record order.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_parktags
{
	public const string TabName = "config_parktags";
	public readonly uint id;
	public readonly bool[] bikeTags;
	public readonly bool[] carTags;

	public static config_parktags[] Tabs;

	public config_parktags(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		{string[] ss=tr.GetString(idx,"bikeTags").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		bikeTags=new bool[ss.Length];
		// Convert.ToBoolean accepts "True" or "False" in any case and throws FormatException on
		// anything else, including "1" and "0".
		for(int n=0;n<ss.Length;++n)bikeTags[n]=System.Convert.ToBoolean(ss[n]);
		}
		{string[] ss=tr.GetString(idx,"carTags").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		carTags=new bool[ss.Length];
		for(int n=0;n<ss.Length;++n)carTags[n]=System.Convert.ToBoolean(ss[n]);
		}
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_parktags[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_parktags(tr,n);
	}
}
}
