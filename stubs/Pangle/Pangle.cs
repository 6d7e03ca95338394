// Stand-in for the Pangle SDK's entry points (ByteDance.Union.Pangle, SDK): init always succeeds.
using System;

namespace ByteDance.Union
{
    public static class Pangle
    {
        /// <summary>
        /// Answers success on the next frame. The callback is a (bool success, string message)
        /// delegate of the game's own PangleBase, which this assembly cannot name.
        /// </summary>
        public static void InitializeSDK(Delegate callback)
        {
            AdFrames.Run(() => callback.DynamicInvoke(true, "success"));
        }
    }

    public static class SDK
    {
        public static AdNative CreateAdNative()
        {
            return new AdNative();
        }

        /// <summary>No device permissions to ask for.</summary>
        public static void RequestPermissionIfNecessary()
        {
        }
    }
}
