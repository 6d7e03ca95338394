using UnityEngine;

namespace Hotfix
{
    public static class HelperFuncs
    {
        /// <summary> persistentDataPath 下的文件路径, e.g. "uis.ab" gives "&lt;persistentDataPath&gt;/uis.ab" </summary>
        public static string GetFilePersistentDataPath(string filename)
        {
            return Application.persistentDataPath + "/" + filename;
        }
    }
}
