using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does: packed bundles, the boot scene, frames.</summary>
static class Game
{
    static string Root
    {
        get
        {
            var dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "Hotfix", "Bundles"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
    public static string Bundles { get { return Path.Combine(Root, "Hotfix", "Bundles"); } }

    static readonly List<string> exceptions = new List<string>();
    static Game() { Application.logMessageReceived += (m, s, t) => { if (t == LogType.Exception) exceptions.Add(m); }; }
    /// <summary>The exceptions the game logs from this call on (one list, emptied by each call).</summary>
    public static List<string> Exceptions() { exceptions.Clear(); return exceptions; }

    static string world;
    /// <summary>The shipped Bundles plus the tests' map (tests/World), as one assets folder.</summary>
    public static string World { get { return world ??= Copy(Bundles, Path.Combine(Root, "tests", "World")); } }

    /// <summary>The files of the given folders, as one new folder.</summary>
    public static string Copy(params string[] dirs)
    {
        var copy = NewDataFolder();
        foreach (var dir in dirs)
            foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(copy, Path.GetRelativePath(dir, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to, true);
            }
        return copy;
    }

    public static string NewDataFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static void Start(string data, bool reflection = false)
    {
        PlayerHost.Install(Bundles, data);
        PlayerHost.Boot(reflection);
    }

    /// <summary>
    /// A returning player (guide done unless the save says otherwise) on the tests' map: the save
    /// is UserData.data's JSON, away is how long ago the last run ended. Runs until the map is
    /// ready and its buildings have started; the caller ends with Player.Quit().
    /// </summary>
    public static string StartWorld(string save, TimeSpan away = default, string assets = null)
    {
        var data = NewDataFolder();
        if (save != null) File.WriteAllText(Path.Combine(data, "UserData.data"), save);
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"_LeaveTime_\":\"" + (DateTime.Now - away).Ticks + "\"}");
        var last = Hot("MapManager");
        PlayerHost.Install(assets ?? World, data);
        PlayerHost.Boot();
        // Each start loads its own copy of the game: wait for this one's map.
        Assert.True(RunUntil(() => Hot("MapManager") != last && (bool)Static("MapManager", "mapReady")), "the map did not load");
        Player.Frame(1f / 30); // the buildings' Start
        return data;
    }

    /// <summary>A save: money in a unit, the buildings' "id:level" list (seats and efficiency 1), guide done.</summary>
    public static string Save(double money, string unit = "K", string buildings = "1:1 2:1 3:1", string extra = "")
    {
        var infos = buildings.Split(' ').Select(b => b.Split(':')).Select(b => $"{{\"id\":{b[0]},\"level\":{b[1]},\"seatNum\":1,\"efficiency\":1}}");
        return $"{{\"Guid\":\"test\",\"Money\":{money},\"CurrUnit\":{Array.IndexOf(Units, unit)},\"buildingInfos\":[{string.Join(",", infos)}]," +
               "\"guideSegs\":[true,true,true,true,true,true,true,true,true,true]" + extra + "}";
    }
    static readonly string[] Units = { "G", "K", "M", "B", "T" };

    /// <summary>Runs frames of 1/30 s until the condition holds; false after the given game seconds.</summary>
    public static bool RunUntil(Func<bool> done, float seconds = 20)
    {
        for (int i = 0; i < seconds * 30; i++)
        {
            Player.Frame(1f / 30);
            if (done()) return true;
        }
        return false;
    }
    public static void Run(float seconds) { RunUntil(() => false, seconds); }

    public static string Text(string path)
    {
        var go = GameObject.Find(path);
        return go ? go.GetComponent<Text>().text : null;
    }

    /// <summary>A type of the hotfix assembly the running game loaded (not the one the tests reference).</summary>
    public static Type Hot(string name)
    {
        var hot = AppDomain.CurrentDomain.GetAssemblies().LastOrDefault(a => a.GetName().Name == "hotfix" && a.Location == "");
        return hot?.GetType("Hotfix." + name);
    }
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
    /// <summary>A field or property of the running game: a static one of a hotfix type, or one of an object.</summary>
    public static dynamic Static(string type, string member) { return Member(Hot(type), null, member); }
    public static dynamic Field(object obj, string member) { return Member(obj.GetType(), obj, member); }
    static object Member(Type t, object obj, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, Any);
            if (f != null) return f.GetValue(obj);
            var p = t.GetProperty(name, Any);
            if (p != null) return p.GetValue(obj);
        }
        throw new MissingMemberException(name);
    }
    /// <summary>The running game's player data (UserDataHelper.User).</summary>
    public static dynamic User { get { return Static("UserDataHelper", "User"); } }
}
