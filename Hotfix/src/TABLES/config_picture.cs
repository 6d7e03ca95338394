/*
 * Holds one row of the picture table and keeps each row in two places: the Tabs array by record
 * index and dicTabs by id.
 */
#pragma warning disable 1591,0414

using System.Collections.Generic;

namespace Hotfix.TABLES
{
public class config_picture
{
	public const string TabName = "config_picture";
	public readonly uint id;
	public readonly string largePicture;
	public readonly string smallPicture;
	public readonly string explanation;

	public static config_picture[] Tabs;

	public static Dictionary<uint, config_picture> dicTabs = new Dictionary<uint, config_picture>();

	public config_picture(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		largePicture=tr.GetString(idx,"largePicture");
		smallPicture=tr.GetString(idx,"smallPicture");
		explanation=tr.GetString(idx,"explanation");
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_picture[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		{
			Tabs[n]=new config_picture(tr,n);
			// Dictionary.Add throws ArgumentException on a repeated id, and dicTabs is never
			// cleared, so a second Load with the same ids throws.
			dicTabs.Add(Tabs[n].id, Tabs[n]);
		}
	}
}
}
