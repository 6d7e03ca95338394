/*
 * Holds one row of the building table as read-only fields and fills the static Tabs array from a
 * TabReader. Load allocates Tabs at tr.recordCount and builds one row per index, so Tabs[n] is the
 * nth record and finding a row by id needs a scan. Scalar columns go through the reader's typed
 * getters. List columns are read as strings and split on '|' with empty pieces dropped, and the
 * two matrix columns are split first on ';' into rows and then on '|'. Any piece that does not
 * parse throws out of the constructor and so out of Load.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_building
{
	public const string TabName = "config_building";
	public readonly uint id;
	public readonly string name;
	public readonly bool buildRequire;
	public readonly uint buildNeed;
	public readonly MoneyUnitType moneyUnit;
	public readonly uint map;
	public readonly int[] lvlupNeed;
	public readonly MoneyUnitType lvlupNeedUnit;
	public readonly float[] lvlupOutput;
	public readonly MoneyUnitType lvlupOutputUnit;
	public readonly int[] lvlSplit;
	public readonly float[] lvlSplitBuff;
	public readonly MoneyUnitType[] lvlSplitBuffUnit;
	public readonly float[] positionNeed;
	public readonly MoneyUnitType[] positionNeedUnit;
	public readonly float[][] efficImpNeed;
	public readonly MoneyUnitType[] efficImpNeedUnit;
	public readonly float[][] efficImp;
	public readonly int efficMax;
	public readonly int queueMax;
	public readonly int[] lvlNum;
	public readonly int[] pictureNum;
	public readonly int titlePicture;
	public readonly int[] sadText;
	public readonly int[] happyText;
	public readonly int lineTime;
	public readonly int text;

	/// <summary>
	/// Replaced wholesale on each Load and null until Load has run; rows keep the reader's order.
	/// </summary>
	public static config_building[] Tabs;

	public config_building(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		name=tr.GetString(idx,"name");
		buildRequire=tr.GetItemBoolean(idx,"buildRequire");
		buildNeed=tr.GetItemUInt32(idx,"buildNeed");
		// Enum.Parse takes a member name or a numeric string and matches names case-sensitively;
		// an unknown name throws ArgumentException, so the cell must match MoneyUnitType exactly.
		moneyUnit=(MoneyUnitType)System.Enum.Parse(typeof(MoneyUnitType),tr.GetString(idx,"moneyUnit"));
		map=tr.GetItemUInt32(idx,"map");
		{string[] ss=tr.GetString(idx,"lvlupNeed").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		lvlupNeed=new int[ss.Length];
		for(int n=0;n<ss.Length;++n)lvlupNeed[n]=System.Convert.ToInt32(ss[n]);
		}
		lvlupNeedUnit=(MoneyUnitType)System.Enum.Parse(typeof(MoneyUnitType),tr.GetString(idx,"lvlupNeedUnit"));
		{string[] ss=tr.GetString(idx,"lvlupOutput").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		lvlupOutput=new float[ss.Length];
		// Convert.ToSingle parses with the current culture, so "1.5" only reads as one and a half
		// where that culture uses '.' as the decimal separator.
		for(int n=0;n<ss.Length;++n)lvlupOutput[n]=System.Convert.ToSingle(ss[n]);
		}
		lvlupOutputUnit=(MoneyUnitType)System.Enum.Parse(typeof(MoneyUnitType),tr.GetString(idx,"lvlupOutputUnit"));
		{string[] ss=tr.GetString(idx,"lvlSplit").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		lvlSplit=new int[ss.Length];
		for(int n=0;n<ss.Length;++n)lvlSplit[n]=System.Convert.ToInt32(ss[n]);
		}
		{string[] ss=tr.GetString(idx,"lvlSplitBuff").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		lvlSplitBuff=new float[ss.Length];
		for(int n=0;n<ss.Length;++n)lvlSplitBuff[n]=System.Convert.ToSingle(ss[n]);
		}
		{string[] ss=tr.GetString(idx,"lvlSplitBuffUnit").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		// Each piece is parsed on its own, so this array's length follows its own cell and this
		// code does not tie it to the length of lvlSplitBuff.
		lvlSplitBuffUnit=new MoneyUnitType[ss.Length];
		for(int n=0;n<ss.Length;++n)lvlSplitBuffUnit[n]=(MoneyUnitType)System.Enum.Parse(typeof(MoneyUnitType),ss[n]);
		}
		{string[] ss=tr.GetString(idx,"positionNeed").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		positionNeed=new float[ss.Length];
		for(int n=0;n<ss.Length;++n)positionNeed[n]=System.Convert.ToSingle(ss[n]);
		}
		{string[] ss=tr.GetString(idx,"positionNeedUnit").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		positionNeedUnit=new MoneyUnitType[ss.Length];
		for(int n=0;n<ss.Length;++n)positionNeedUnit[n]=(MoneyUnitType)System.Enum.Parse(typeof(MoneyUnitType),ss[n]);
		}
		{string[] ss=tr.GetString(idx,"efficImpNeed").Split(new char[]{';'},System.StringSplitOptions.RemoveEmptyEntries);
		efficImpNeed=new float[ss.Length][];
		for(int n=0;n<ss.Length;++n)
		{string[] tt=ss[n].Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		 efficImpNeed[n]=new float[tt.Length];
		 for(int m=0;m<tt.Length;++m)
		 efficImpNeed[n][m]=System.Convert.ToSingle(tt[m]);
		}
		}
		{string[] ss=tr.GetString(idx,"efficImpNeedUnit").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		efficImpNeedUnit=new MoneyUnitType[ss.Length];
		for(int n=0;n<ss.Length;++n)efficImpNeedUnit[n]=(MoneyUnitType)System.Enum.Parse(typeof(MoneyUnitType),ss[n]);
		}
		{string[] ss=tr.GetString(idx,"efficImp").Split(new char[]{';'},System.StringSplitOptions.RemoveEmptyEntries);
		efficImp=new float[ss.Length][];
		for(int n=0;n<ss.Length;++n)
		{string[] tt=ss[n].Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		 efficImp[n]=new float[tt.Length];
		 for(int m=0;m<tt.Length;++m)
		 efficImp[n][m]=System.Convert.ToSingle(tt[m]);
		}
		}
		efficMax=tr.GetItemInt32(idx,"efficMax");
		queueMax=tr.GetItemInt32(idx,"queueMax");
		{string[] ss=tr.GetString(idx,"lvlNum").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		lvlNum=new int[ss.Length];
		for(int n=0;n<ss.Length;++n)lvlNum[n]=System.Convert.ToInt32(ss[n]);
		}
		{string[] ss=tr.GetString(idx,"pictureNum").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		pictureNum=new int[ss.Length];
		for(int n=0;n<ss.Length;++n)pictureNum[n]=System.Convert.ToInt32(ss[n]);
		}
		titlePicture=tr.GetItemInt32(idx,"titlePicture");
		{string[] ss=tr.GetString(idx,"sadText").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		sadText=new int[ss.Length];
		for(int n=0;n<ss.Length;++n)sadText[n]=System.Convert.ToInt32(ss[n]);
		}
		{string[] ss=tr.GetString(idx,"happyText").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		happyText=new int[ss.Length];
		for(int n=0;n<ss.Length;++n)happyText[n]=System.Convert.ToInt32(ss[n]);
		}
		lineTime=tr.GetItemInt32(idx,"lineTime");
		text=tr.GetItemInt32(idx,"text");
	}

	/// <summary>
	/// Tabs is assigned before the loop, so a bad cell in any row throws and leaves Tabs holding a
	/// partly filled array.
	/// </summary>
	public static void Load(TabReader tr)
	{
		Tabs=new config_building[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_building(tr,n);
	}
}
}
