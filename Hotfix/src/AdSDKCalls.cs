/*
 * Runs a rewarded-ad flow. ShowAd stores one success callback, then either grants it at once or
 * mutes music and hands off to the SDK component. OnAdClose later restores music, requests the
 * next ad, and runs or drops the callback. The static callBack, IsPlaying and isAudioPlaying
 * fields carry state from ShowAd to OnAdClose, so only one request is tracked: a second ShowAd
 * before a close replaces the first callback.
 */
using UnityEngine;
using Hotfix.TABLES;

namespace Hotfix
{
    public class AdSDKCalls
    {
        public static SDKInstance sdk;

        public delegate void CallBack();

        static CallBack callBack;

        public static bool IsPlaying = false;

        public static bool isAudioPlaying;

        public static void Init(GameObject maingo)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // On other platforms sdk stays unset; ShowAd never reaches it there because it
                // grants the reward directly.
                sdk = maingo.GetComponent<SDKInstance>();
            }
        }

        public static void OnAdClose(string ad, string status)
        {
            Debug.Log("!!! Hotfix.AdSDKCalls.OnAdClose(), ad=" + ad + " status=" + status);
            sdk.LoadAd();

            ResetMusic();
            // Any status other than exactly "succ" counts as a failure, which discards the
            // callback without running it.
            if (status == "succ")
            {
                AdCloseSucc();
            }
            else
            {
                AdCloseFaill();
            }
        }

        private static void AdCloseSucc()
        {
            IsPlaying = false;
            // The callback is cleared after it runs so a later close cannot run it twice.
            callBack?.Invoke();
            callBack = null;

            InstanceMonoBase<GuideManager>.Instance.OnCheckDelayCallPauseByAd();
        }

        private static void AdCloseFaill()
        {
            IsPlaying = false;
            callBack = null;

            InstanceMonoBase<GuideManager>.Instance.OnCheckDelayCallPauseByAd();
        }

        private static void StopMusic()
        {
            // Remembers whether audio was on so ResetMusic only restarts music that was playing
            // before the ad.
            isAudioPlaying = AudioManager.IsAudioOpened;
            if (isAudioPlaying)
            {
                AudioManager.StopMusic();
            }
        }

        private static void ResetMusic()
        {
            if (isAudioPlaying)
            {
                AudioManager.PlayDefaultMusic();
            }
        }

        public static void ShowAd(CallBack onSuccess, string src = "")
        {
            callBack = onSuccess;
            // Grants at once, with no ad and no music change, when src names a free video the user
            // has or when the GM setting is on; && binds tighter than ||, so OpenGM alone is
            // enough.
            if (!string.IsNullOrEmpty(src) && UserDataHelper.User.CheckFreeVideo(src)
                || SettingUI.OpenGM)
            {
                AdCloseSucc();
                return;
            }

            IsPlaying = true;
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                StopMusic();
                sdk.ShowAd(src);
            }
            else
            {
                AdCloseSucc();
            }

        }
    }
}
