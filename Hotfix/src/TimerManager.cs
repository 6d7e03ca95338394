using System;
using System.Collections.Generic;

namespace Hotfix
{
    /// <summary>
    /// Named countdown timers driven from FixedUpdate. A key can have only one timer at a time.
    /// </summary>
    public class TimerManager : InstanceMonoBase<TimerManager>
    {
        Dictionary<string, Timer> timers;
        List<Timer> removeTimers;
        List<Timer> newAddTimers; //  避免update时 产生了新的timer

        public static TimerManager Initialize()
        {
            var manager = new UnityEngine.GameObject() { name = "TimerManager" }.AddComponent<TimerManager>();
            return manager;
        }
        // Start is called before the first frame update
        void Start()
        {
            timers = new Dictionary<string, Timer>();
            removeTimers = new List<Timer>();
            newAddTimers = new List<Timer>();
        }
        

        void FixedUpdate()
        {
            //  添加新timer
            for (int i = 0; i < newAddTimers.Count; i++)
            {
                // Timers created during a pass are merged in only at the start of the next step,
                // so the dictionary is not changed while it is being enumerated. A key queued
                // twice within one step keeps the later timer.
                timers[newAddTimers[i].timerKey] = newAddTimers[i];
            }
            newAddTimers.Clear();
            
            // Removal is deferred to after enumeration, because removing from a dictionary during
            // foreach throws.
            foreach (var timer in timers.Values)
            {
                if (timer.isRemoved)
                {
                    removeTimers.Add(timer);
                    continue;
                }

                timer.Update();
            }

            //  移除
            for (int i = 0; i < removeTimers.Count; i++)
            {
                timers.Remove(removeTimers[i].timerKey);
            }
            removeTimers.Clear();           
        }

        public void Timer(string timerKey, float second, Timer.EventHandler eventHandler, Timer.EventHandlerTimeOver eventHandlerTimeOver)
        {
            // An existing key only has its time reset, and the new handlers are dropped. A key
            // that is still queued is not seen by HasTimer, so it gets queued a second time and
            // replaces the first at the merge.
            if (HasTimer(timerKey))
            {
                ResetTimer(timerKey,second);
                return;
            }
            Timer t = new Timer(second, eventHandler, eventHandlerTimeOver);
            t.timerKey = timerKey;
            t.isRemoved = false;
            t.Start();
            newAddTimers.Add(t);
        }

        public void ResetTimer(string timerKey, float second)
        {
            if (HasTimer(timerKey))
            {
                timers[timerKey].ResetTriggerTime(second);
            }
        }

        public bool HasTimer(string timerKey)
        {
            if (timers.ContainsKey(timerKey))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Marks the timer only. It is removed on the next FixedUpdate, and until then HasTimer
        /// still returns true.
        /// </summary>
        public void UnTimer(string timerKey)  //  移除
        {
            if (!timers.ContainsKey(timerKey))
            {
                return;
            }
            timers[timerKey].isRemoved = true;
        }

        public void ClearTimer(string timerKey)  //  计时结束 不再重复
        {
            if (!timers.ContainsKey(timerKey))
            {
                return;
            }
            // Sets the trigger time to zero while keeping the entry in the dictionary.
            timers[timerKey].ResetTriggerTime(0);
        }
        
    }
}
