// Stand-in for the Unity engine: the frame loop (Start, FixedUpdate, Update, LateUpdate, coroutines, Invoke), Time and async operations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    /// <summary>The player's frame loop; the host (the example or a test) drives it.</summary>
    public static class Player
    {
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<(float time, Action action)> timed = new List<(float, Action)>();
        static List<Action> endOfFrame = new List<Action>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();

        internal static void Register(Behaviour b) { behaviours.Add(b); }
        internal static void After(float seconds, Action action) { timed.Add((Time.time + seconds, action)); }
        internal static void EndOfFrame(Action action) { endOfFrame.Add(action); }

        /// <summary>Runs one frame that lasted dt seconds of real time.</summary>
        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = Math.Min(dt, 1f / 3) * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            foreach (var t in timed.Where(t => t.time <= Time.time).ToList())
            {
                timed.Remove(t);
                Safe(t.action);
            }
            behaviours.RemoveAll(b => b.destroyed);
            var live = behaviours.ToList();
            foreach (var b in live)
                if (!b.started && b.isActiveAndEnabled) { b.started = true; b.Call("Start"); }
            // One fixed step a frame, none while the game is paused by timeScale.
            if (Time.timeScale > 0)
                foreach (var b in live)
                    if (b.started && b.isActiveAndEnabled) b.Call("FixedUpdate");
            // Unity runs FixedUpdate zero or more times a frame, as many steps of
            // Time.fixedDeltaTime as scaled time has covered, not once per frame as the loop above
            // does.
            foreach (var b in live)
                if (b.started && b.isActiveAndEnabled) b.Call("Update");
            foreach (var m in live.OfType<MonoBehaviour>())
            {
                if (!m.destroyed && m.isActiveAndEnabled) m.RunInvokes();
                foreach (var co in m.coroutines.ToList()) co.Resume(false);
                m.coroutines.RemoveAll(c => c.done);
            }
            foreach (var b in live)
                if (b.started && b.isActiveAndEnabled) b.Call("LateUpdate");
            foreach (var m in live.OfType<MonoBehaviour>())
                foreach (var co in m.coroutines.ToList()) co.Resume(true);
            var actions = endOfFrame;
            endOfFrame = new List<Action>();
            foreach (var a in actions) Safe(a);
        }

        /// <summary>Runs frames in real time at Application.targetFrameRate for the given seconds.</summary>
        public static void Run(float seconds)
        {
            float frame = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            var end = clock.Elapsed.TotalSeconds + seconds;
            var last = clock.Elapsed.TotalSeconds;
            do
            {
                var next = last + frame;
                var wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                var now = clock.Elapsed.TotalSeconds;
                Frame((float)(now - last));
                last = now;
            } while (clock.Elapsed.TotalSeconds < end);
        }

        /// <summary>Sends a message (OnApplicationPause, OnApplicationQuit) to every live behaviour.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var b in behaviours.ToList()) if (!b.destroyed) b.Call(message, arg);
        }

        /// <summary>Quits the player: OnApplicationQuit to every behaviour, then every object, bundle and engine event is let go, as when the process ends.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            foreach (var r in GameObject.AllRoots()) r.DestroyTree();
            foreach (var b in AssetBundle.loaded.ToList()) b.Unload(true);
            U2D.SpriteAtlasManager.Reset();
            behaviours.Clear();
            timed.Clear();
            endOfFrame.Clear();
        }

        static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)Player.clock.Elapsed.TotalSeconds; } }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        Func<bool> ready;
        bool atEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

        internal void Resume(bool endOfFrame)
        {
            if (done || endOfFrame != atEndOfFrame || (ready != null && !ready())) return;
            Step();
        }

        internal void Step()
        {
            ready = null;
            atEndOfFrame = false;
            while (!done)
            {
                if (!owner || !owner.gameObject.activeInHierarchy) { done = true; return; }
                bool moved;
                try { moved = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                switch (stack.Peek().Current)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: var until = Time.time + w.seconds; ready = () => Time.time >= until; break;
                    case WaitForEndOfFrame _: atEndOfFrame = true; break;
                    case AsyncOperation op: ready = () => op.isDone; break;
                    case Coroutine c: ready = () => c.done; break;
                    default: var frame = Time.frameCount; ready = () => Time.frameCount > frame; break;
                }
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action work, activate;
        bool workDone;
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress takes only the values 0, 0.9 and 1 here, with nothing in between while the work
        /// runs.
        /// </summary>
        public float progress { get { return isDone ? 1 : workDone ? 0.9f : 0; } }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after the operation is done is never called here; Unity calls it at
        /// once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal AsyncOperation() { }
        internal void SetWork(Action work, Action activate = null)
        {
            this.work = work;
            this.activate = activate;
            Player.EndOfFrame(Poll);
        }
        // The work runs at the end of the frame it was asked in; activation waits for allowSceneActivation.
        void Poll()
        {
            if (!workDone) { workDone = true; work?.Invoke(); }
            if (!allowSceneActivation) { Player.EndOfFrame(Poll); return; }
            activate?.Invoke();
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
