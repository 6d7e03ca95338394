using UnityEngine;

namespace Coldfix
{
    public static class VersionUpdater
    {
        /// <summary>
        /// 服务器版本号, the one SettingUI shows, read from PlayerPrefs on first use.
        /// </summary>
        public static string serverVersion = PlayerPrefs.GetString("_ServerVersion_", "V1.0.0");
    }
}
