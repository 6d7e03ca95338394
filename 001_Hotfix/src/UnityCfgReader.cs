using System;
using UnityEngine;

namespace Hotfix
{
    /// <summary>
    /// CfgReader over the text of a TextAsset loaded from the Tables bundle; lines are read by the
    /// same rules as CfgReader.Read.
    /// </summary>
    public class UnityCfgReader : CfgReader
    {
        public void ReadFromTextAsset(TextAsset textAsset)
        {
            System.IO.StringReader sr = new System.IO.StringReader(textAsset.text);
            string sTemp;
            while ((sTemp = sr.ReadLine()) != null)
            {
                if (sTemp.StartsWith(FLAG_COMMENT) || string.Empty == sTemp.Trim() || string.IsNullOrEmpty(sTemp))
                    continue;
                string[] arrString = sTemp.Split(FLAG_FIELD, StringSplitOptions.RemoveEmptyEntries);
                if (null != arrString && arrString.Length == 2)
                {
                    m_dictField.Add(arrString[0], arrString[1]);
                }
            }
            sr.Close();
        }
    }
}
