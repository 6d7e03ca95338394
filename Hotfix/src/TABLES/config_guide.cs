/*
 * Holds one row of the guide table, which has scalar columns only, and fills the static Tabs array
 * from a TabReader, one object per record index.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_guide
{
	public const string TabName = "config_guide";
	/// <summary>
	/// Here id is read as a signed int, the same type as nextID and buildID.
	/// </summary>
	public readonly int id;
	public readonly int text;
	public readonly string startEvent;
	public readonly string endEvent;
	public readonly int segId;
	public readonly int segDelay;
	public readonly float timeScale;
	public readonly int mainUIPart;
	public readonly int ShowMask;
	public readonly int clickCount;
	public readonly int arrowType;
	public readonly int nextID;
	public readonly int buildID;
	public readonly bool IsAuto;
	public readonly string clickUrl;
	public readonly string explanation;
	public readonly float guiderStay;

	public static config_guide[] Tabs;

	public config_guide(TabReader tr,int idx)
	{
		id=tr.GetItemInt32(idx,"id");
		text=tr.GetItemInt32(idx,"text");
		startEvent=tr.GetString(idx,"startEvent");
		endEvent=tr.GetString(idx,"endEvent");
		segId=tr.GetItemInt32(idx,"segId");
		segDelay=tr.GetItemInt32(idx,"segDelay");
		// timeScale and guiderStay come from GetItemFloat, while every other numeric column in
		// this table is an int.
		timeScale=tr.GetItemFloat(idx,"timeScale");
		mainUIPart=tr.GetItemInt32(idx,"mainUIPart");
		ShowMask=tr.GetItemInt32(idx,"ShowMask");
		clickCount=tr.GetItemInt32(idx,"clickCount");
		arrowType=tr.GetItemInt32(idx,"arrowType");
		nextID=tr.GetItemInt32(idx,"nextID");
		buildID=tr.GetItemInt32(idx,"buildID");
		IsAuto=tr.GetItemBoolean(idx,"IsAuto");
		clickUrl=tr.GetString(idx,"clickUrl");
		explanation=tr.GetString(idx,"explanation");
		guiderStay=tr.GetItemFloat(idx,"guiderStay");
	}

	/// <summary>
	/// Tabs is indexed by record position, so finding a guide row by id or by nextID needs a scan
	/// of Tabs.
	/// </summary>
	public static void Load(TabReader tr)
	{
		Tabs=new config_guide[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_guide(tr,n);
	}
}
}
