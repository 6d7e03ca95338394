// Stand-in replacement for DOTween: chained settings (SetEase, SetLoops, OnComplete...), control (Play, Pause, Kill...) and Sequence building.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        /// <summary>Number of loops, -1 for endless.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.startupDone && t.elapsed > 0f) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t.started) return t;
            t.delay = delay;
            t.delayLeft = delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>Turns the tween around: the target jumps to the given value now and tweens back to its current value.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (!t.active || t.startupDone) return t;
            t.isFrom = true;
            t.startupDone = true;
            t.Startup();
            t.Render(0f);
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (Usable(s, t)) s.Add(s.duration, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (Usable(s, t)) s.Add(atPosition, t);
            return s;
        }

        static bool Usable(Sequence s, Tween t)
            => s.active && !s.startupDone && t != null && t != s && t.active && !t.inSequence && !t.startupDone;
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.inSequence && !t.completed) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.active && !t.inSequence) t.playing = false;
            return t;
        }

        /// <summary>Kills the tween; with complete=true it first jumps to its end and fires OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.inSequence) return;
            if (complete) t.CompleteNow(true);
            t.KillNow();
        }

        /// <summary>
        /// In DOTween, PlayForward and PlayBackwards are public extension methods on Tween. Here
        /// they are internal helpers that take the tween as a plain argument, so outside code
        /// reaches them only through the DOPlayForward and DOPlayBackwards shortcuts.
        /// </summary>
        internal static void PlayForward(Tween t)
        {
            if (!t.active || t.inSequence) return;
            t.backwards = false;
            if (!t.completed) t.playing = true;
        }

        internal static void PlayBackwards(Tween t)
        {
            if (!t.active || t.inSequence || !t.startupDone || t.elapsed <= 0f) return;
            t.backwards = true;
            t.playing = true;
        }
    }
}
