using UnityEngine;

namespace Hotfix
{
    /// <summary>
    /// TabReader over the text of a TextAsset loaded from the Tables bundle.
    /// </summary>
    public class UnityTabReader : TabReader
    {
        public void ReadFromTextAsset(TextAsset textAsset)
        {
            Read(new System.IO.StringReader(textAsset.text));
        }
    }
}
