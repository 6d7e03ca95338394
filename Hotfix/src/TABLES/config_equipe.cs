/*
 * Holds one row of the equipment table, a prefab with its transform, and keeps every row in two
 * places: the Tabs array by record index and dicTabs by id. Load fills both, and Get looks rows up
 * through dicTabs.
 */
#pragma warning disable 1591,0414

using System.Collections.Generic;

namespace Hotfix.TABLES
{
public class config_equipe
{
	public const string TabName = "config_equipe";
	public readonly uint id;
	public readonly string name;
	public readonly float anim;
	public readonly string prefab;
	public readonly string path;
	public readonly UnityEngine.Vector3 position;
	public readonly UnityEngine.Vector3 rotation;
	public readonly UnityEngine.Vector3 scale;

	public static config_equipe[] Tabs;

	/// <summary>
	/// Never cleared, so it keeps the rows from every Load call.
	/// </summary>
	public static Dictionary<uint, config_equipe> dicTabs = new Dictionary<uint, config_equipe>();

	public config_equipe(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		name=tr.GetString(idx,"name");
		prefab=tr.GetString(idx,"prefab");
		anim=tr.GetItemFloat(idx,"anim");
		path=tr.GetString(idx,"path");
		{string[] ss=tr.GetString(idx,"position").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		// Each of position, rotation and scale needs at least three '|' separated numbers; fewer
		// throws IndexOutOfRangeException.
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
		Tabs=new config_equipe[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		{
			Tabs[n]=new config_equipe(tr,n);
			// Dictionary.Add throws ArgumentException on a duplicate id, including an id left over
			// from an earlier Load.
			dicTabs.Add(Tabs[n].id, Tabs[n]);
		}
	}

	public static config_equipe Get(uint id)
	{
		config_equipe e;
		// For a missing id, TryGetValue leaves e null, so Get returns null instead of throwing.
		dicTabs.TryGetValue(id, out e);
		return e;
	}
}
}
