/*
 * Holds rows of the map building placement tables, each a prefab name plus a transform, and loads
 * several such tables into one jagged array. config_mapbuilding.Load fills its own static Tabs
 * from one reader. config_mapbuildingall calls it once per numbered table and copies each result
 * out before the next call replaces it.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_mapbuilding
{
	public const string TabName = "config_mapbuilding";
	public readonly uint id;
	public readonly string name;
	public readonly string prefab;
	public readonly UnityEngine.Vector3 position;
	public readonly UnityEngine.Vector3 rotation;
	public readonly UnityEngine.Vector3 scale;

	public static config_mapbuilding[] Tabs;

	public config_mapbuilding(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		name=tr.GetString(idx,"name");
		prefab=tr.GetString(idx,"prefab");
		{string[] ss=tr.GetString(idx,"position").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		// Position, rotation and scale each need at least three '|' separated numbers, read as x,
		// y and z.
		position=new UnityEngine.Vector3(System.Convert.ToSingle(ss[0]),System.Convert.ToSingle(ss[1]),System.Convert.ToSingle(ss[2]));
		}
		{string[] ss=tr.GetString(idx,"rotation").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		rotation=new UnityEngine.Vector3(System.Convert.ToSingle(ss[0]),System.Convert.ToSingle(ss[1]),System.Convert.ToSingle(ss[2]));
		}
		{string[] ss=tr.GetString(idx,"scale").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		scale=new UnityEngine.Vector3(System.Convert.ToSingle(ss[0]),System.Convert.ToSingle(ss[1]),System.Convert.ToSingle(ss[2]));
		}
	}

	public static void Load(TabReader tr)
	{
		Tabs=new config_mapbuilding[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_mapbuilding(tr,n);
	}
}

public class config_mapbuildingall
{
	const int mapbuildinCount = 2;     //此处记得与文件个数相等
	public static config_mapbuilding[][] Tabs;

	public static void Load()
	{
        // Tabs[n] holds the rows of the table named config_mapbuilding{n+1}, so Tabs[0] comes from
        // config_mapbuilding1.
        Tabs = new config_mapbuilding[mapbuildinCount][];
		for(int n=0;n<mapbuildinCount;++n)
        {
			config_mapbuilding.Load(ResourcesMgr.LoadTable(string.Format("config_mapbuilding{0}", n+1)));
			// This must come right after each Load, because the next pass assigns a new array to
			// config_mapbuilding.Tabs; after the loop, that field holds only the last table.
			Tabs[n] = config_mapbuilding.Tabs;
		}
    }
}
}
