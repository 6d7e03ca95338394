// Stand-in replacement for DOTween: the DOTween entry class, the tween list and the runner that ticks it every frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Register(s, null);
            return s;
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Make<int, NoOptions>(null, getter, setter, endValue, duration,
                (a, b, t) => (int)Math.Round(a + (b - a) * (double)t));

        /// <summary>Builds a tweener whose stored value type is the target's value type.</summary>
        internal static TweenerCore<T, T, TOpt> Make<T, TOpt>(object target, DOGetter<T> getter, DOSetter<T> setter,
            T endValue, float duration, Func<T, T, float, T> lerp) where TOpt : struct
            => Make<T, T, TOpt>(target, getter, setter, endValue, duration, v => v, lerp);

        internal static TweenerCore<T1, T2, TOpt> Make<T1, T2, TOpt>(object target, DOGetter<T1> getter, DOSetter<T1> setter,
            T2 endValue, float duration, Func<T1, T2> toStart, Func<T2, T2, float, T1> lerp) where TOpt : struct
        {
            var t = new TweenerCore<T1, T2, TOpt>
            {
                getter = getter, setter = setter, endValue = endValue, duration = duration, toStart = toStart, lerp = lerp
            };
            Register(t, target);
            return t;
        }

        static void Register(Tween t, object target)
        {
            t.target = target;
            tweens.Add(t);
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
        }

        /// <summary>Advances every playing tween; called once a frame by the runner.</summary>
        internal static void Tick()
        {
            if (tweens.Count == 0) return;
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing) continue;
                if (t.TargetDestroyed) { t.KillNow(); continue; }
                try { t.Tick(dt); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>The top-level tweens whose target is <paramref name="target"/>.</summary>
        internal static Tween[] ByTarget(object target)
            => tweens.FindAll(t => t.active && ReferenceEquals(t.target, target)).ToArray();
    }

    /// <summary>Hidden object that drives the tweens from the frame loop.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Tick();
    }
}
