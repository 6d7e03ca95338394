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
            Read(new System.IO.StringReader(textAsset.text));
        }
    }
}
