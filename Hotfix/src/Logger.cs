using UnityEngine;

namespace Hotfix
{
    /// <summary>
    /// Hotfix 的日志输出. Inside namespace Hotfix this class is found before UnityEngine.Logger.
    /// </summary>
    public static class Logger
    {
        public static void Log(string msg)
        {
            Debug.Log(msg);
        }
    }
}
