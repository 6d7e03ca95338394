using UnityEngine;

namespace Hotfix
{
    /// <summary>
    /// IsNextTime is true once per interval of game time, the first time one interval after start.
    /// </summary>
    public class IntervalTime
    {
        private float interval;
        private float nextTime;

        public IntervalTime(float seconds)
        {
            interval = seconds;
            nextTime = seconds;
        }

        public bool IsNextTime
        {
            get
            {
                if (Time.time < nextTime)
                    return false;
                nextTime = Time.time + interval;
                return true;
            }
        }
    }
}
