// The Unity player's part: packs the asset folders into bundles, creates the boot scene, runs
// frames and reads the commands that stand in for the player's finger and eyes. No game rule
// lives here.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class PlayerHost
{
    /// <summary>Packs each folder of assets into persistentDataPath/name.ab behind the game's offset, and copies hotfix.dll there.</summary>
    public static void Install(string assets, string persistent)
    {
        Directory.CreateDirectory(persistent);
        Application.persistentDataPath = persistent;
        foreach (var dir in Directory.GetDirectories(assets))
        {
            var name = Path.GetFileName(dir);
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                    using (var entry = archive.CreateEntry(Path.GetRelativePath(dir, file).Replace('\\', '/')).Open())
                        entry.Write(File.ReadAllBytes(file));
            using var ab = File.Create(Path.Combine(persistent, name + ".ab"));
            ab.Write(new byte[Hotfix.ResourcesMgr.OffsetEncyptLength(name)]);
            zip.WriteTo(ab);
        }
        File.Copy(Path.Combine(AppContext.BaseDirectory, AppConfig.DLLName + ".dll"), Path.Combine(persistent, AppConfig.DLLName + ".dll"), true);
    }

    /// <summary>The boot scene: the main camera and the object with EnterpointSelecter, or the development boot with SDKInstance and RefAssemblyEnterpoint.</summary>
    public static void Boot(bool reflection = false)
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        var enterpoint = new GameObject("Enterpoint");
        if (!reflection) { enterpoint.AddComponent<EnterpointSelecter>(); return; }
        enterpoint.AddComponent<SDKInstance>();
        enterpoint.AddComponent<RefAssemblyEnterpoint>();
    }

    /// <summary>A finger on an object: pointer down, up (after the given seconds of run's frames, Player.Run's real-time ones by default) and click on a UI object, or a touch at a world object's screen point.</summary>
    public static void Tap(string path, float seconds = 0, Action<float> run = null)
    {
        var go = GameObject.Find(path);
        if (go == null) { Console.WriteLine("tap: no active object " + path); return; }
        if (go.GetComponentInParent<Canvas>() != null)
        {
            var data = new PointerEventData(EventSystem.current) { pointerPress = go };
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            if (seconds > 0) (run ?? Player.Run)(seconds);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
        }
        else
        {
            var p = ScreenPoint(go);
            Input.Touches(new[] { p, p });
        }
    }

    static Vector2 ScreenPoint(GameObject go) { return GameObject.Find("Main Camera").GetComponent<Camera>().WorldToScreenPoint(go.transform.position); }
    const int Steps = 15;

    /// <summary>One finger from one object's screen point to another's, in Steps frames.</summary>
    public static void Drag(string from, string to)
    {
        GameObject a = GameObject.Find(from), b = GameObject.Find(to);
        if (a == null || b == null) { Console.WriteLine("drag: no active object " + (a == null ? from : to)); return; }
        Vector2 p = ScreenPoint(a), q = ScreenPoint(b);
        Input.Touches(Enumerable.Range(0, Steps + 2).Select(i => p + (q - p) * (Math.Min(i, Steps) / (float)Steps)).ToArray());
    }

    /// <summary>Two fingers 200 pixels apart around the screen's centre spread to factor times that; the second lifts a frame before the first.</summary>
    public static void Pinch(float factor)
    {
        var c = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector2[] Finger(float side) => Enumerable.Range(0, Steps + 2).Select(i => c + new Vector2(side * 100 * (1 + (factor - 1) * Math.Min(i, Steps) / Steps), 0)).ToArray();
        Input.Touches(Finger(-1), Finger(1).Take(Steps + 1).ToArray());
    }

    /// <summary>The active objects under path with their texts, slider values and sprites.</summary>
    public static string Show(string path)
    {
        var sb = new StringBuilder();
        var roots = string.IsNullOrEmpty(path)
            ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.activeInHierarchy).ToArray()
            : new[] { GameObject.Find(path)?.transform };
        foreach (var r in roots.Where(r => r != null)) Show(r, 0, sb);
        return sb.ToString();
    }
    static void Show(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        sb.Append(' ', depth * 2).Append(t.name);
        var text = t.GetComponents<Text>().FirstOrDefault();
        if (text != null) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        var slider = t.GetComponents<Slider>().FirstOrDefault();
        if (slider != null) sb.Append(" slider=").Append(slider.value.ToString("0.###"));
        var image = t.GetComponents<Image>().FirstOrDefault();
        if (image != null && image.sprite) sb.Append(" sprite=").Append(image.sprite.name);
        var cam = t.GetComponents<Camera>().FirstOrDefault();
        if (cam != null) sb.Append(" position=").Append(t.position).Append(" size=").Append(cam.orthographicSize.ToString("0.###"));
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1, sb);
    }

    static float Number(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

    public static int Main(string[] args)
    {
        var dataIndex = Array.IndexOf(args, "--data");
        var assets = args.Where((a, i) => !a.StartsWith("--") && (dataIndex < 0 || i != dataIndex + 1)).FirstOrDefault() ?? Path.Combine("Hotfix", "Bundles");
        var persistent = Path.GetFullPath(dataIndex >= 0 ? args[dataIndex + 1] : Path.Combine("example", "data"));
        Install(assets, persistent);
        Boot(args.Contains("--reflection"));

        var commands = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) commands.Add(l); commands.CompleteAdding(); }) { IsBackground = true }.Start();
        while (true)
        {
            Player.Run(0);
            if (!commands.TryTake(out var line, 1) && !commands.IsCompleted) continue;
            var parts = (line ?? "quit").Trim().Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "": break;
                case "tap": Tap(arg); break;
                case "hold": Tap(arg.Substring(0, Math.Max(0, arg.LastIndexOf(' '))), Number(arg.Substring(arg.LastIndexOf(' ') + 1))); break;
                case "drag": var ends = arg.Split(arg.Contains('\t') ? '\t' : ' ', 2); Drag(ends[0], ends.Length > 1 ? ends[1] : ""); break;
                case "pinch": Pinch(Number(arg)); break;
                case "wait": Player.Run(Number(arg)); break;
                case "show": Console.Write(Show(arg)); break;
                case "pause": Player.Broadcast("OnApplicationPause", true); break;
                case "resume": Player.Broadcast("OnApplicationPause", false); break;
                case "quit": Player.Quit(); return 0;
                default: Console.WriteLine("commands: tap PATH, hold PATH SECONDS, drag PATH PATH, pinch FACTOR, wait SECONDS, show [PATH], pause, resume, quit"); break;
            }
        }
    }
}
