// Stand-in replacement for DOTween: the tween core (Tween, Tweener, Sequence, TweenerCore).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    /// <summary>A running animation: timing, loops, callbacks and play state. Values are rendered by subclasses.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float delayLeft;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true;
        internal TweenCallback onComplete;

        internal bool active = true;     // false once killed
        internal bool playing = true;
        internal bool backwards;
        internal bool startupDone;       // start values captured
        internal bool started;           // first position reached
        internal bool completed;
        internal bool inSequence;
        internal float elapsed;          // position without the delay, 0..FullDuration

        /// <summary>Length of all loops; infinite for endless loops (inside a sequence they count once).</summary>
        internal float FullDuration => loops < 0 ? (inSequence ? duration : float.PositiveInfinity) : duration * loops;

        /// <summary>Reads the start values from the target.</summary>
        internal abstract void Startup();

        /// <summary>Renders the value at a normalized position of one loop (0..1, before easing).</summary>
        internal abstract void Render(float normalized);

        internal bool TargetDestroyed => target is UnityEngine.Object uo && uo == null;

        /// <summary>Advances a top-level tween by one frame.</summary>
        internal void Tick(float dt)
        {
            if (backwards)
            {
                completed = false;
                float e = elapsed - dt;
                if (e <= 0f) { GotoElapsed(0f); playing = false; }
                else GotoElapsed(e);
                return;
            }
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
                dt = -delayLeft;
                delayLeft = 0f;
            }
            GotoElapsed(elapsed + dt);
        }

        /// <summary>Moves to a position (without delay), firing OnComplete and autokilling on completion.</summary>
        internal void GotoElapsed(float e, bool callbacks = true)
        {
            if (!startupDone) { startupDone = true; Startup(); }
            started = true;
            float full = FullDuration;
            bool done = !backwards && e >= full;
            elapsed = done ? full : Math.Max(0f, e);
            RenderElapsed(elapsed);
            if (!done || completed || !active) return;
            completed = true;
            if (!inSequence) playing = false;
            if (callbacks) onComplete?.Invoke();
            if (autoKill && !inSequence && active) KillNow();
        }

        internal void RenderElapsed(float e)
        {
            int loop;
            float p;
            if (duration > 0f && e < FullDuration) { loop = (int)(e / duration); p = e / duration - loop; }
            else { loop = loops < 0 ? 0 : Math.Max(loops, 1) - 1; p = 1f; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            Render(p);
        }

        internal void KillNow()
        {
            if (!active) return;
            active = false;
            playing = false;
            DOTween.tweens.Remove(this);
        }

        /// <summary>Sends the tween to its end (endless loops cannot complete).</summary>
        internal void CompleteNow(bool withCallbacks)
        {
            if (!active || completed || loops < 0) return;
            backwards = false;
            delayLeft = 0f;
            GotoElapsed(FullDuration, withCallbacks);
        }
    }

    /// <summary>One entry of a sequence: a nested tween at a time.</summary>
    internal sealed class SequenceItem
    {
        internal float start;
        internal Tween tween;
    }

    /// <summary>A tween that animates one value.</summary>
    public abstract class Tweener : Tween
    {
        internal bool isFrom;
    }

    /// <summary>Tweens laid out on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<SequenceItem> items = new List<SequenceItem>();
        float lastPos = -1f;

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(float start, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.inSequence = true;
            t.playing = false;
            float span = t.delay + t.FullDuration;
            int at = items.Count;
            while (at > 0 && items[at - 1].start > start) at--;
            items.Insert(at, new SequenceItem { start = start, tween = t });
            duration = Math.Max(duration, start + span);
        }

        internal override void Startup() { }

        internal override void Render(float normalized)
        {
            float pos = EaseManager.Evaluate(ease, normalized) * duration;
            if (pos >= lastPos)
            {
                foreach (var it in items.ToArray())
                {
                    if (!active) return;
                    var t = it.tween;
                    float local = pos - it.start - t.delay;
                    if (local < 0f || (t.completed && local >= t.FullDuration) || !t.active) continue;
                    if (t.TargetDestroyed) continue;
                    t.GotoElapsed(Math.Min(local, t.FullDuration));
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var t = items[i].tween;
                    if (!t.startupDone || t.TargetDestroyed) continue;
                    t.completed = false;
                    t.elapsed = Math.Clamp(pos - items[i].start - t.delay, 0f, t.FullDuration);
                    t.RenderElapsed(t.elapsed);
                }
                if (pos <= 0f) { lastPos = -1f; return; }
            }
            lastPos = pos;
        }
    }
}


namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tweener of a value read and written through a getter and a setter.
    /// T1 is the target's value type, T2 the type the tween stores its start and end in.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T2 startValue, endValue;
        internal TPlugOptions plugOptions;
        internal Func<T1, T2> toStart;          // start value from the getter's value
        internal Func<T2, T2, float, T1> lerp;  // value at an eased position

        internal TweenerCore() { }

        internal override void Startup()
        {
            T2 current = toStart(getter());
            if (isFrom) { startValue = endValue; endValue = current; }
            else startValue = current;
        }

        internal override void Render(float normalized)
        {
            if (TargetDestroyed) return;
            setter(lerp(startValue, endValue, EaseManager.Evaluate(ease, normalized)));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
    public struct FloatOptions { public bool snapping; }
    public struct VectorOptions { public bool snapping; }
    public struct ColorOptions { public bool alphaOnly; }
    public struct QuaternionOptions { public RotateMode rotateMode; }
    public struct StringOptions { }
}
