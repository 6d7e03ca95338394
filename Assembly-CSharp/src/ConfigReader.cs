/*
 * Loads a key=value text asset from Resources/configs/<filename> into a dictionary when
 * constructed. GetString, GetInt32 and GetUInt32 read from that dictionary. A missing key logs an
 * error and returns "" or 0 instead of throwing. SetValue adds or replaces an entry in memory.
 * Save writes every pair back as UTF-8 lines to
 * Application.dataPath/Resources/configs/<filename>.txt, which in the editor is inside the
 * project's Assets folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class ConfigReader
{

    string filename;
    Dictionary<string, string> values = new Dictionary<string, string>();

    public ConfigReader(string _filename)
    {
        filename = _filename;
        // If the asset is missing or is not a TextAsset, the reader stays empty and every getter
        // falls back to its default.
        TextAsset textAsset = Resources.Load("configs/" + filename) as TextAsset;

        if(textAsset != null)
        {
            // Splitting on both '\r' and '\n' while dropping empty entries handles CRLF and skips
            // blank lines, so i counts non-empty lines, and the logged index may not match the
            // file's line number.
            string[] lines = textAsset.text.Split(new char[2] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lines.Length; i++)
            {
                // Exactly two non-empty parts are needed: "a=b=c" (3 parts), "a=" and "=b" (1
                // part) are rejected and logged. Nothing is trimmed, so "a = b" stores key "a "
                // with value " b".
                var parts = lines[i].Split(new char[1] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts == null || parts.Length != 2)
                    Debug.LogError(string.Format("读取配置文件 {0} line={1} 出错", filename, i));
                else
                    SetValue(parts[0], parts[1]);
            }
        }
    }

    public static ConfigReader Read(string _filename)
    {
        return new ConfigReader(_filename);
    }

    public string GetString(string key)
    {
        string value;
        if (values.TryGetValue(key, out value))
            return value;
        else
        {
            Debug.LogError("读取配置文件 "+ filename + " key="+key+" 出错");
            return "";
        }
    }

    public int GetInt32(string key)
    {
        string value;
        if (values.TryGetValue(key, out value))
            return Convert.ToInt32(value);
        else
        {
            Debug.LogError("读取配置文件 " + filename + " key=" + key + " 出错");
            return 0;
        }
    }

    public uint GetUInt32(string key)
    {
        string value;
        if (values.TryGetValue(key, out value))
            return Convert.ToUInt32(value);
        else
        {
            Debug.LogError("读取配置文件 " + filename + " key=" + key + " 出错");
            return 0;
        }
    }

    public void SetValue(string key, string value)
    {
        if (values.ContainsKey(key))
        {
            values.Remove(key);
            values.Add(key, value);
        }
        else
            values.Add(key, value);
    }

    public void Save()
    {
        List<string> lines = new List<string>();

        foreach (var kv in values)
        {
            var line = kv.Key + "=" + kv.Value;

            if (string.IsNullOrEmpty(line))
                continue;

            lines.Add(line);
        }

        // Output is one "key=value" line per entry in dictionary enumeration order, so it can be
        // loaded again by the constructor.
        File.WriteAllLines(Application.dataPath + "/Resources/configs/" + filename + ".txt", lines, Encoding.UTF8);
    }
}
