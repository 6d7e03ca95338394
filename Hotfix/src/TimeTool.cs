using System;
using UnityEngine;

namespace Hotfix
{
    /// <summary>
    /// 时间工具. There is no time server, so "server" time is this machine's clock; seconds are
    /// counted from 1970-01-01 UTC. The leave time is kept in PlayerPrefs so it survives a restart.
    /// </summary>
    public static class TimeTool
    {
        private const string LeaveTimeKey = "_LeaveTime_";
        private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static DateTime startTime;
        private static DateTime leaveTime;
        private static long tomorrowSpanSeconds;

        /// <summary>
        /// Records the start time and reads the leave time saved by the last run before this run
        /// saves its own; a first run has none and takes the start time.
        /// </summary>
        public static void Init(Transform root)
        {
            startTime = GetServerDateTimeNow();
            leaveTime = new DateTime(long.Parse(PlayerPrefs.GetString(LeaveTimeKey, startTime.Ticks.ToString())));
        }

        public static void SaveLeaveTime()
        {
            PlayerPrefs.SetString(LeaveTimeKey, GetServerDateTimeNow().Ticks.ToString());
            PlayerPrefs.Save();
        }

        /// <summary> 上次离开游戏的时间 (上次运行最后保存的) </summary>
        public static DateTime GetLeaveTime()
        {
            return leaveTime;
        }

        /// <summary> 本次启动的时间 </summary>
        public static DateTime GetStartTime()
        {
            return startTime;
        }

        public static DateTime GetServerDateTimeNow()
        {
            return DateTime.Now;
        }

        public static double GetServerTimeSpanSecondsNow()
        {
            return (DateTime.UtcNow - unixEpoch).TotalSeconds;
        }

        /// <summary>
        /// The next local midnight in the seconds of GetServerTimeSpanSecondsNow. It moves on to
        /// the following midnight only after the whole midnight second has passed, so a check
        /// during that second still sees it.
        /// </summary>
        public static long TomorrowSpanSeconds
        {
            get
            {
                if ((long)GetServerTimeSpanSecondsNow() > tomorrowSpanSeconds)
                {
                    tomorrowSpanSeconds = (long)(DateTime.Today.AddDays(1).ToUniversalTime() - unixEpoch).TotalSeconds;
                }
                return tomorrowSpanSeconds;
            }
        }

        /// <summary> 倒计时 时:分:秒, e.g. 3725.4 gives "01:02:05" </summary>
        public static string FormatTime(float time)
        {
            int seconds = (int)time;
            return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }

        /// <summary> 时长, 不足一小时只显示 分:秒, e.g. 600 gives "10:00", 5400 gives "1:30:00" </summary>
        public static string FormatTime2(double time)
        {
            int seconds = (int)time;
            if (seconds >= 3600)
                return string.Format("{0}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
            return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
        }

        /// <summary> 秒数转 分:秒, 有小时时为 时:分:秒, e.g. 75 gives "01:15" </summary>
        public static string SecondsToTimeString(int seconds)
        {
            if (seconds >= 3600)
                return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
            return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
        }
    }
}
