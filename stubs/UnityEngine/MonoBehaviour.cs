// Stand-in for the Unity engine: Behaviour, MonoBehaviour, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get => en;
            set
            {
                if (en == value) return;
                en = value;
                if (this is MonoBehaviour mb && go is not null && go.activeInHierarchy)
                {
                    if (value) Life.Wake(mb); else Life.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled => en && go is not null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Sched.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Msg.Find(GetType(), methodName);
            if (m is null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Sched.Start(this, Msg.Call(this, m, value) as IEnumerator, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Sched.Stop(this, c => c.root == routine);
        public void StopCoroutine(Coroutine routine) => Sched.Stop(this, c => c == routine);
        public void StopCoroutine(string methodName) => Sched.Stop(this, c => c.method == methodName);
        public void StopAllCoroutines() => Sched.Stop(this, c => true);

        public void Invoke(string methodName, float time) => Sched.Invoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Sched.Invoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Sched.Cancel(this, null);
        public void CancelInvoke(string methodName) => Sched.Cancel(this, methodName);
        public bool IsInvoking() => Sched.invokes.Any(v => !v.dead && v.owner == this);
        public bool IsInvoking(string methodName) => Sched.invokes.Any(v => !v.dead && v.owner == this && v.name == methodName);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone => done;
        /// <summary>
        /// Progress here is only 0 before completion and 1 after, whereas Unity reports
        /// intermediate values and holds at 0.9 while allowSceneActivation is false.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public bool allowSceneActivation = true;
    }

    // Coroutines resume after Update: a plain value waits one frame, WaitForSeconds simulated time,
    // a WWW or AsyncOperation its completion, a nested IEnumerator or Coroutine its end.
    internal static class Sched
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        internal sealed class Inv { internal MonoBehaviour owner; internal string name; internal double due; internal float rate; internal bool dead; }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator e, string method)
        {
            if (e is null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = e, method = method };
            c.stack.Push(e);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { c.done = true; EngineHost.Report(ex); break; }
                if (c.done) break;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.wait = y;
                c.frame = Time.frameCount;
                c.until = y is WaitForSeconds w ? Time.t + w.seconds - 1e-6 : 0;
                break;
            }
        }

        static bool Ready(Coroutine c)
        {
            bool next = Time.frameCount > c.frame;
            switch (c.wait)
            {
                case WaitForSeconds _: return next && Time.t >= c.until;
                case WWW w: return next && w.isDone;
                case AsyncOperation a: return a.isDone;
                case Coroutine o: return o.done;
                default: return next;
            }
        }

        internal static void RunCoroutines()
        {
            for (int i = 0; i < coroutines.Count; i++)
            {
                var c = coroutines[i];
                if (c.done) continue;
                if (!c.owner.go.activeInHierarchy || c.owner.destroyed) { c.done = true; continue; }
                if (Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines) if (c.owner == owner && which(c)) c.done = true;
        }

        internal static void Invoke(MonoBehaviour owner, string name, float time, float rate)
        {
            if (Msg.Find(owner.GetType(), name) is null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new Inv { owner = owner, name = name, due = Time.t + time - 1e-6, rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (var v in invokes) if (v.owner == owner && (name is null || v.name == name)) v.dead = true;
        }

        internal static void RunInvokes()
        {
            int n = invokes.Count;
            for (int i = 0; i < n; i++)
            {
                var v = invokes[i];
                for (int k = 0; k < 100 && !v.dead && Time.t >= v.due; k++)
                {
                    if (v.owner.destroyed) { v.dead = true; break; }
                    if (v.rate < 0) v.dead = true; else v.due += Math.Max(v.rate, 1e-4);
                    Msg.Call(v.owner, Msg.Find(v.owner.GetType(), v.name), null);
                }
            }
            invokes.RemoveAll(v => v.dead);
        }
    }
}
