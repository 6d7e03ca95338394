/*
 * Loads a flat key=value text file into a string dictionary and offers typed getters over it. The
 * file-name constructor opens the file and hands a reader to the line parser, which skips comment
 * and blank lines and stores each well-formed pair. The getters then look values up by key and
 * convert them, and a missing key mostly comes back as false or zero.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Hotfix
{
    public class CfgReader
    {
        public static System.Text.Encoding Encoding = System.Text.Encoding.UTF8;
        public static string FLAG_COMMENT = "#";
        /// <summary>
        /// Split separator: a line must yield exactly two non-empty pieces to be kept, so "a=b=c"
        /// and "a=" are both dropped.
        /// </summary>
        public static char[] FLAG_FIELD = new char[] { '=' };

        protected Dictionary<string, string> m_dictField = new Dictionary<string, string>();
        public CfgReader()
        {
        }
        public CfgReader(string filename)
        {
            Read(filename);
        }
        /// <summary>
        /// Opens the file read-only and closes the reader even when parsing throws; a missing file
        /// throws from the FileStream constructor before any parsing.
        /// </summary>
        protected virtual void Read(string filename)
        {
            System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            if (null != fs)
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(fs);
                try
                {
                    Read(sr);
                }
                finally
                {
                    sr.Close();
                }
            }

        }
        protected void Read(System.IO.TextReader sr)
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                if(line.StartsWith(FLAG_COMMENT) || string.Empty == line.Trim() || string.IsNullOrEmpty(line))
                    continue;
                // RemoveEmptyEntries drops empty pieces, so "=b" and "a=" give one piece. Keys and
                // values are not trimmed, so "a = b" stores key "a " and value " b".
                string[] parts = line.Split(FLAG_FIELD, StringSplitOptions.RemoveEmptyEntries);
                if (null != parts && parts.Length == 2)
                {
                    // Dictionary.Add throws on a repeated key, so a duplicate key stops the read
                    // at that line.
                    m_dictField.Add(parts[0], parts[1]);
                }

                continue;
            }
        }
        public int recordCount
        {
            get { return m_dictField.Count; }
        }

        public string GetString(string _key)
        {
            string sValue = "";
            // TryGetValue writes null into sValue when the key is absent, so a missing key returns
            // null rather than the empty string.
            m_dictField.TryGetValue(_key, out sValue);
            return sValue;
        }
        public bool GetItemBoolean(string _key)
        {
            string result = GetString(_key);

            // Only these exact spellings count, and any other text, including "True" or null from
            // a missing key, ends as false.
            if (result == "T" || result == "t" || result == "Y" || result == "y" || result == "true" || result == "TRUE")
                return true;
            if (result == "F" || result == "f" || result == "N" || result == "n" || result == "" || result == "false" || result == "FALSE")
                return false;
            return false;
        }
        public uint GetItemUInt32(string _key)
        {
            string result = GetString(_key);

            if(result == string.Empty)
                return 0;

            // A missing key arrives here as null, which Convert.ToUInt32 turns into 0; non-numeric
            // text throws FormatException.
            return Convert.ToUInt32(result);
        }

        public float GetItemFloat(string _key)
        {
            string result = GetString(_key);
            
            if(result == string.Empty)
                return 0f;

            return (float)Convert.ToDouble(result);
        }

        public int GetItemInt32(string _key)
        {
            // Null from a missing key converts to 0, while an empty value throws FormatException.
            return Convert.ToInt32(GetString(_key));
        }

        public ulong GetItemUInt64(string _key)
        {
            string result = GetString(_key);
            if (result == string.Empty)
                return 0;
            return Convert.ToUInt64(result);
        }
        public Int64 GetItemInt64(string _key)
        {
            string result = GetString(_key);
            if (result == string.Empty)
                return 0;
            return Convert.ToInt64(result);
        }

       

    }
}
