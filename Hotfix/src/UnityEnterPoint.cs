using UnityEngine;

namespace Hotfix
{
    /// <summary>
    /// 热更程序集的入口：ILRuntimeEnterpoint 和 RefAssemblyEnterpoint 都按名字调用 Run。
    /// </summary>
    public class UnityEnterPoint
    {
        public static void Run(GameObject gameObject)
        {
            gameObject.AddComponent<Main>();
            // SDKInstance is already on this object (EnterpointSelecter adds it), so the ad calls
            // can reach it.
            AdSDKCalls.Init(gameObject);
        }
    }
}
