/*
 * Plays a video for a fixed 30 seconds through a single static instance and invokes the caller's
 * callback when time runs out. Show forwards to that instance, which exists only after its Start
 * has run. A source with a free video skips playback and calls back at once. DoClose clears the
 * callback after invoking it and notifies GuideManager.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

namespace Hotfix
{
    public class VideoUI : UIBase
    {
        public static double money;
        public static MoneyUnitType moneyUnit;
        private const float videoLength = 30f;

        public static bool IsPlaying { get { return inst != null && inst.gameObject.activeSelf; } }
        public delegate void CallBack();
        static CallBack callBack;
        static VideoUI inst = null;
        private float endtime;
        private Text timeText;
        private VideoPlayer videoPlayer;
        private int state = 0;
        /// <summary>
        /// Must run while the object is active at load: it registers the instance and then hides
        /// it. Show called before that does nothing, and the callback never runs.
        /// </summary>
        void Start()
        {
            inst = this;
            videoPlayer = GetComponentInChildren<VideoPlayer>();
            timeText = GetComponentInChildren<Text>();
            gameObject.SetActive(false);
        }
        void FixedUpdate()
        {
            // state 0 is idle and 1 is playing.
            if (state == 0) return;
            // Example: shown at Time.time 100, endtime is 130; at 112.4 the label reads ceil(17.6)
            // = 18.
            timeText.text = Mathf.CeilToInt(endtime - Time.time).ToString();
            if (Time.time > endtime)
            {
                DoClose();
            }

        }
        void DoClose()
        {
            // The callback runs before the panel hides and before callBack is cleared.
            callBack?.Invoke();
            gameObject.SetActive(false);
            state = 0;
            callBack = null;
            InstanceMonoBase<GuideManager>.Instance.OnCheckDelayCallPauseByAd();
        }
        public void _Show(CallBack c, string src = "")
        {
            // Stored before the free check so the immediate DoClose still invokes it.
            callBack = c;
            if (!string.IsNullOrEmpty(src) && UserDataHelper.User.CheckFreeVideo(src))
            {
                DoClose();
                return;
            }
            gameObject.SetActive(true);
            videoPlayer.time = 0;
            videoPlayer.Play();
            endtime = Time.time + videoLength;
            state = 1;
        }
        public static void Show(CallBack c, string src = "")
        {
            inst?._Show(c, src);
        }

    }

}
