using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does: packed bundles, the boot scene, frames.</summary>
static class Game
{
    public static string Bundles
    {
        get
        {
            var dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "001_Hotfix", "Bundles"))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "001_Hotfix", "Bundles");
        }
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

    public static string Text(string path)
    {
        var go = GameObject.Find(path);
        return go ? go.GetComponent<Text>().text : null;
    }
}
