// Stand-in for Unity (coroutines and yield instructions): a coroutine runs up to its first yield at once, then resumes on later frames as its yield asks; Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float time;
        double until = -1;
        public WaitForSecondsRealtime(float time) => this.time = time;
        internal void Begin() => until = Time.ut + time;
        public override bool keepWaiting { get { if (until < 0) Begin(); return Time.ut + 1e-6 < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => predicate();
    }

    /// <summary>
    /// isDone and progress change only when set from inside this assembly, whereas Unity's
    /// AsyncOperation advances them as its work proceeds.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        object wait;
        int frame;
        double until;
        List<Coroutine> waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Stop()
        {
            done = true;
            owner.routines.Remove(this);
        }

        internal void Run()
        {
            while (!done)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (done) return;
                if (!more) { Finish(); return; }
                object y = routine.Current;
                if (y is IEnumerator ie && !(y is CustomYieldInstruction))
                {
                    y = owner.StartCoroutine(ie);
                    if (y == null || done) return;
                }
                if (y is Coroutine c)
                {
                    if (c.done) continue;
                    (c.waiters ??= new List<Coroutine>()).Add(this);
                }
                wait = y;
                frame = Time.frameCount;
                if (y is WaitForSeconds w) until = Time.t + w.seconds;
                else if (y is WaitForSecondsRealtime r) r.Begin();
                return;
            }
        }

        void Finish()
        {
            Stop();
            if (waiters == null) return;
            foreach (var p in waiters) if (!p.done && p.wait == this) p.Run();
        }

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || wait is Coroutine) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.frameCount > frame && Time.t + 1e-6 >= until;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > frame;
            }
        }
    }

    internal static class Coroutines
    {
        public static readonly List<Coroutine> all = new List<Coroutine>();
        public static readonly List<(MonoBehaviour mb, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();

        public static void Tick(bool endOfFrame)
        {
            foreach (var c in all.ToArray())
                if (!c.done && c.Ready(endOfFrame)) c.Run();
            all.RemoveAll(c => c.done);
        }

        public static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.t + 1e-6) continue;
                invokes.Remove(inv);
                if (inv.mb) Engine.Call(inv.mb, Msgs.Find(inv.mb.GetType(), inv.method, null, false));
            }
        }
    }
}
