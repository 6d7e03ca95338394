/*
 * Holds one row of the task table and fills the static Tabs array from a TabReader, one object per
 * record index.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_task
{
	public const string TabName = "config_task";
	public readonly uint id;
	public readonly string text;
	public readonly uint taskType;
	public readonly uint map;
	public readonly uint region;
	public readonly uint demandLevel;
	public readonly CurrencyType rewardType;
	public readonly uint reward;
	public readonly MoneyUnitType rewardUnit;
	public readonly string describe;
	public readonly int LanguageText;
	public readonly string explanation;

	public static config_task[] Tabs;

	public config_task(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		text=tr.GetString(idx,"text");
		taskType=tr.GetItemUInt32(idx,"taskType");
		map=tr.GetItemUInt32(idx,"map");
		region=tr.GetItemUInt32(idx,"region");
		demandLevel=tr.GetItemUInt32(idx,"demandLevel");
		// rewardType is cast straight from the int column, so any integer is accepted, including
		// values with no named CurrencyType member.
		rewardType=(CurrencyType)tr.GetItemInt32(idx,"rewardType");
		reward=tr.GetItemUInt32(idx,"reward");
		// rewardUnit, by contrast, is parsed by name or number with Enum.Parse and throws
		// ArgumentException on an unknown name.
		rewardUnit=(MoneyUnitType)System.Enum.Parse(typeof(MoneyUnitType),tr.GetString(idx,"rewardUnit"));
		describe=tr.GetString(idx,"describe");
		LanguageText=tr.GetItemInt32(idx,"LanguageText");
		explanation=tr.GetString(idx,"explanation");
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_task[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_task(tr,n);
	}
}
}
