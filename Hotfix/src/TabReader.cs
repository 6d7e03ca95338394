using System;
using System.Collections.Generic;
using System.Text;

namespace Hotfix
{
    /// <summary>
    /// Reads a tab-separated table: the first line holds the column names, every later line is one
    /// row. Values follow the same rules as CfgReader.
    /// </summary>
    public class TabReader
    {
        public static char[] FLAG_FIELD = new char[] { '\t' };

        protected Dictionary<string, int> m_dictColumn = new Dictionary<string, int>();
        protected List<string[]> m_listRecord = new List<string[]>();

        protected void Read(System.IO.TextReader sr)
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // 注释行和空行跳过, 同 CfgReader
                if (line.StartsWith(CfgReader.FLAG_COMMENT) || string.Empty == line.Trim())
                    continue;
                string[] fields = line.Split(FLAG_FIELD);
                // 第一行是列名
                if (m_dictColumn.Count == 0)
                {
                    for (int i = 0; i < fields.Length; ++i)
                        m_dictColumn[fields[i]] = i;
                    continue;
                }
                m_listRecord.Add(fields);
            }
        }

        public int recordCount
        {
            get { return m_listRecord.Count; }
        }

        public string GetString(int row, string column)
        {
            string[] record = m_listRecord[row];
            int idx;
            // A missing column, or a row too short to reach it, gives null as a missing key does
            // in CfgReader.
            if (m_dictColumn.TryGetValue(column, out idx) && idx < record.Length)
                return record[idx];
            return null;
        }

        public bool GetItemBoolean(int row, string column)
        {
            string result = GetString(row, column);

            if (result == "T" || result == "t" || result == "Y" || result == "y" || result == "true" || result == "TRUE")
                return true;
            return false;
        }

        public uint GetItemUInt32(int row, string column)
        {
            string result = GetString(row, column);

            if (result == string.Empty)
                return 0;

            return Convert.ToUInt32(result);
        }

        public float GetItemFloat(int row, string column)
        {
            string result = GetString(row, column);

            if (result == string.Empty)
                return 0f;

            return (float)Convert.ToDouble(result);
        }

        public int GetItemInt32(int row, string column)
        {
            // As in CfgReader, an empty value throws FormatException, while a missing column gives 0.
            return Convert.ToInt32(GetString(row, column));
        }
    }
}
