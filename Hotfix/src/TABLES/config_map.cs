/*
 * Holds one row of the map table and fills the static Tabs array from a TabReader, one object per
 * record index.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_map
{
	public const string TabName = "config_map";
	public readonly uint id;
	public readonly string name;
	public readonly uint requireBuilding;
	public readonly uint requireMap;
	public readonly uint buffMul;
	public readonly MoneyUnitType buffMulUnit;
	public readonly uint buildNeed;
	public readonly MoneyUnitType moneyUnit;
	public readonly int textNum;
	public readonly int pictureNum;
	public readonly string text;

	public static config_map[] Tabs;

	public config_map(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		name=tr.GetString(idx,"name");
		requireBuilding=tr.GetItemUInt32(idx,"requireBuilding");
		requireMap=tr.GetItemUInt32(idx,"requireMap");
		buffMul=tr.GetItemUInt32(idx,"buffMul");
		// Both unit columns go through Enum.Parse, so each cell must hold a MoneyUnitType member
		// name or number; anything else throws ArgumentException and stops Load.
		buffMulUnit=(MoneyUnitType)System.Enum.Parse(typeof(MoneyUnitType),tr.GetString(idx,"buffMulUnit"));
		buildNeed=tr.GetItemUInt32(idx,"buildNeed");
		moneyUnit=(MoneyUnitType)System.Enum.Parse(typeof(MoneyUnitType),tr.GetString(idx,"moneyUnit"));
		textNum=tr.GetItemInt32(idx,"textNum");
		pictureNum=tr.GetItemInt32(idx,"pictureNum");
		text=tr.GetString(idx,"text");
	}

	/// <summary>
	/// Tabs follows the reader's order, so Tabs[n].id need not equal n.
	/// </summary>
	public static void Load(TabReader tr)
	{
		Tabs=new config_map[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_map(tr,n);
	}
}
}
