// Stand-in for the Pangle SDK's native side: its events reach the listeners one per frame on Unity's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{
    sealed class AdFrames : MonoBehaviour
    {
        static AdFrames runner;
        readonly Queue<Action> steps = new Queue<Action>();

        /// <summary>Runs the steps in order, one on each of the next frames.</summary>
        public static void Run(params Action[] steps)
        {
            if (runner == null)
            {
                var go = new GameObject("Pangle SDK");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<AdFrames>();
            }
            foreach (var step in steps)
                runner.steps.Enqueue(step);
        }

        void Update()
        {
            if (steps.Count > 0)
                steps.Dequeue()();
        }
    }
}
