/*
 * Holds one row of the building effect table, mostly effect names paired with offsets, and fills
 * the static Tabs array from a TabReader in row order. Each offset is stored as three '|'
 * separated numbers turned into a Vector3, and requireEquipe is a '|' separated int list.
 */
#pragma warning disable 1591,0414

namespace Hotfix.TABLES
{
public class config_buildingex
{
	public const string TabName = "config_buildingex";
	public readonly uint id;
	public readonly string name;
	public readonly int[] requireEquipe;
	public readonly string seatEffect;
	public readonly UnityEngine.Vector3 seatEffectOffset;
	public readonly string adEffect;
	public readonly UnityEngine.Vector3 adEffectOffset;
	public readonly string lvUpEffect;
	public readonly UnityEngine.Vector3 lvUpEffectOffset;
	public readonly string addSeatEffect;
	public readonly UnityEngine.Vector3 addSeatEffectOffset;

	/// <summary>
	/// Indexed by row position, not by id, and null until Load runs.
	/// </summary>
	public static config_buildingex[] Tabs;

	public config_buildingex(TabReader tr,int idx)
	{
		id=tr.GetItemUInt32(idx,"id");
		name=tr.GetString(idx,"name");
		{string[] ss=tr.GetString(idx,"requireEquipe").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		requireEquipe=new int[ss.Length];
		for(int n=0;n<ss.Length;++n)requireEquipe[n]=System.Convert.ToInt32(ss[n]);
		}
		seatEffect=tr.GetString(idx,"seatEffect");
		{string[] ss=tr.GetString(idx,"seatEffectOffset").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		// Takes the first three pieces as x, y and z, so "0|1.5|-2" gives (0, 1.5, -2). Fewer than
		// three pieces throws IndexOutOfRangeException, and any extra pieces are ignored.
		seatEffectOffset=new UnityEngine.Vector3(System.Convert.ToSingle(ss[0]),System.Convert.ToSingle(ss[1]),System.Convert.ToSingle(ss[2]));
		}
		adEffect=tr.GetString(idx,"adEffect");
		{string[] ss=tr.GetString(idx,"adEffectOffset").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		// Follows the same three-part rule as seatEffectOffset.
		adEffectOffset=new UnityEngine.Vector3(System.Convert.ToSingle(ss[0]),System.Convert.ToSingle(ss[1]),System.Convert.ToSingle(ss[2]));
		}
		lvUpEffect=tr.GetString(idx,"lvUpEffect");
		{string[] ss=tr.GetString(idx,"lvUpEffectOffset").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		lvUpEffectOffset=new UnityEngine.Vector3(System.Convert.ToSingle(ss[0]),System.Convert.ToSingle(ss[1]),System.Convert.ToSingle(ss[2]));
		}
		addSeatEffect=tr.GetString(idx,"addSeatEffect");
		{string[] ss=tr.GetString(idx,"addSeatEffectOffset").Split(new char[]{'|'},System.StringSplitOptions.RemoveEmptyEntries);
		addSeatEffectOffset=new UnityEngine.Vector3(System.Convert.ToSingle(ss[0]),System.Convert.ToSingle(ss[1]),System.Convert.ToSingle(ss[2]));
		}
	}

	/// <summary>
	/// Reallocates Tabs on each call, sized from tr.recordCount.
	/// </summary>
	public static void Load(TabReader tr)
	{
		Tabs=new config_buildingex[tr.recordCount];
		for(int n=0;n<tr.recordCount;++n)
		Tabs[n]=new config_buildingex(tr,n);
	}
}
}
