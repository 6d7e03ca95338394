/*
 * Holds one row of the cards table and fills the static Tabs array from a TabReader, one row per
 * record index. Here lvlupNeedUnit and lvlSplitBuff are '|' separated int lists, unlike the
 * columns with the same names in config_building, and frameColor is a float list of any length.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_cards
{
	public const string TabName = "config_cards";
	public readonly uint id;
	public readonly string name;
	public readonly int region;
	public readonly int type;
	public readonly int[] lvlupNeedUnit;
	public readonly int[] lvlSplitBuff;
	public readonly string describe;
	public readonly int Picture;
	public readonly float[] frameColor;
	public readonly int text;
	public readonly string explanation;

	public static config_cards[] Tabs;

	public config_cards(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		name=tr.GetString(idx,"name");
		region=tr.GetItemInt32(idx,"region");
		type=tr.GetItemInt32(idx,"type");
		{string[] ss=tr.GetString(idx,"lvlupNeedUnit").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		lvlupNeedUnit=new int[ss.Length];
		for(int n=0;n<ss.Length;++n)lvlupNeedUnit[n]=System.Convert.ToInt32(ss[n]);
		}
		{string[] ss=tr.GetString(idx,"lvlSplitBuff").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		lvlSplitBuff=new int[ss.Length];
		for(int n=0;n<ss.Length;++n)lvlSplitBuff[n]=System.Convert.ToInt32(ss[n]);
		}
		describe=tr.GetString(idx,"describe");
		Picture=tr.GetItemInt32(idx,"Picture");
		{string[] ss=tr.GetString(idx,"frameColor").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		frameColor=new float[ss.Length];
		for(int n=0;n<ss.Length;++n)frameColor[n]=System.Convert.ToSingle(ss[n]);
		}
		text=tr.GetItemInt32(idx,"text");
		explanation=tr.GetString(idx,"explanation");
	}

	/// <summary>
	/// Rebuilds Tabs from scratch on each call.
	/// </summary>
	public static void Load(TabReader tr)
	{
		Tabs=new config_cards[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_cards(tr,n);
	}
}
}
