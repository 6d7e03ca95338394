/*
 * Holds one row of the config_mam table and fills the static Tabs array from a TabReader, one
 * object per record index. Most columns are unsigned ints read through the reader's getter, while
 * diamonds and money are '|' separated lists parsed with Convert.ToUInt32.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_mam
{
	public const string TabName = "config_mam";
	public readonly uint id;
	public readonly uint firstTime;
	public readonly uint addTime;
	public readonly uint stayTime;
	public readonly uint[] diamonds;
	public readonly uint[] money;
	public readonly uint cardsPro;
	public readonly uint cards;
	public readonly uint rhythm;
	public readonly uint redNum;
	public readonly uint redStayTime;
	public readonly string explanation;

	public static config_mam[] Tabs;

	public config_mam(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		firstTime=tr.GetItemUInt32(idx,"firstTime");
		addTime=tr.GetItemUInt32(idx,"addTime");
		stayTime=tr.GetItemUInt32(idx,"stayTime");
		{string[] ss=tr.GetString(idx,"diamonds").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		diamonds=new uint[ss.Length];
		// Convert.ToUInt32 throws OverflowException on a negative piece such as "-5" and
		// FormatException on a non-number, and either one aborts the whole Load.
		for(int n=0;n<ss.Length;++n)diamonds[n]=System.Convert.ToUInt32(ss[n]);
		}
		{string[] ss=tr.GetString(idx,"money").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		money=new uint[ss.Length];
		for(int n=0;n<ss.Length;++n)money[n]=System.Convert.ToUInt32(ss[n]);
		}
		cardsPro=tr.GetItemUInt32(idx,"cardsPro");
		cards=tr.GetItemUInt32(idx,"cards");
		rhythm=tr.GetItemUInt32(idx,"rhythm");
		redNum=tr.GetItemUInt32(idx,"redNum");
		redStayTime=tr.GetItemUInt32(idx,"redStayTime");
		explanation=tr.GetString(idx,"explanation");
	}

	/// <summary>
	/// Replaces Tabs on every call, so earlier arrays can no longer be reached through it.
	/// </summary>
	public static void Load(TabReader tr)
	{
		Tabs=new config_mam[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_mam(tr,n);
	}
}
}
