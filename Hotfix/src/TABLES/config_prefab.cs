/*
 * Holds one row of the prefab table and fills the static Tabs array from a TabReader, one object
 * per record index.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_prefab
{
	public const string TabName = "config_prefab";
	public readonly uint id;
	public readonly string prefab;
	public readonly int[] hasEquipe;
	public readonly string[] srcEquipe;

	public static config_prefab[] Tabs;

	public config_prefab(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		prefab=tr.GetString(idx,"prefab");
		{string[] ss=tr.GetString(idx,"hasEquipe").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		hasEquipe=new int[ss.Length];
		for(int n=0;n<ss.Length;++n)hasEquipe[n]=System.Convert.ToInt32(ss[n]);
		}
		// srcEquipe stays as strings: the cell is split on '|' with empty pieces dropped, so
		// "a||b" gives {"a","b"}, and this code does not tie its length to hasEquipe.
		srcEquipe=tr.GetString(idx,"srcEquipe").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_prefab[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_prefab(tr,n);
	}
}
}
