/*
 * On-screen log overlay. Log may be called from any thread: it adds text to a static list guarded
 * by a lock. Each frame, Update on the main thread moves queued text into logitems, each timed to
 * expire 15 seconds later. OnGUI draws the unexpired lines in yellow, and GetLogStrs removes
 * expired ones while building the text. Only the first instance stays; any later one removes its
 * own component.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ScreenLogPrinter : MonoBehaviour
{
    /// <summary>
    /// Static, so messages logged before an instance exists, or across scene loads, wait here until
    /// some instance's Update takes them.
    /// </summary>
    static List<string> logs = new List<string>();
    static System.Object objectSync = new System.Object();

    private static ScreenLogPrinter self;

    const float lasttime = 15.0f;

    List<LogItem> logitems=new List<LogItem>();
    GUIStyle style;

    void Start()
    {
        style = new GUIStyle();
        style.border = new RectOffset(10, 10, 10, 10);
        style.fontSize = 26;
        style.fontStyle = FontStyle.Normal;

        if (self != null)
        {
            // Only the extra component is destroyed, not its GameObject.
            Destroy(gameObject.GetComponent<ScreenLogPrinter>());
            return;
        }
        self = this;
    }

    // Update is called once per frame
    void Update()
    {
        string[] queued = null;
        lock (objectSync)
        {
            // Copying and clearing under the lock keeps the lock short; items are built and drawn
            // outside it.
            queued = logs.ToArray();
            logs.Clear();
        }
        if (queued != null)
        {
            for (var i = 0; i < queued.Length; i++)
            {
                LogItem item=new LogItem();
                item.endtime = Time.time + lasttime;
                item.txt = queued[i];
                logitems.Add(item);
            }
        }
    }

    public static void Log(string txt)
    {
        lock (objectSync)
        {
            logs.Add(txt);
        }
    }

    string GetLogStrs()
    {
        // Expired items are collected first and removed after the loop, so the list is not changed
        // while being indexed.
        List<LogItem> willRemove = new List<LogItem>();
        StringBuilder text = new StringBuilder();

        for (var i = 0; i < logitems.Count; i++)
        {
            LogItem item = logitems[i];
            if (item.endtime > Time.time)
            {
                text.AppendLine(item.txt);
            }
            else
            {
                willRemove.Add(item);
            }
        }
        for (var i = 0; i < willRemove.Count; i++)
        {
            logitems.Remove(willRemove[i]);
        }
        return text.ToString();
    }

    private void OnGUI()
    {
        // Expiry happens only inside GetLogStrs, so drawing runs while any item remains and stops
        // after the last one is removed.
        if (logitems.Count == 0)
            return;

        style.normal.textColor = new Color(1, 1, 0);
        GUI.Label(new Rect(20, 20, Screen.width, Screen.height), GetLogStrs(), style);
    }
}
