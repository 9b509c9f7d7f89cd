// Stand-in for Unity's MonoBehaviour with Invoke timers and coroutines, and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float resumeTime;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        sealed class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float due, repeat;
        }

        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            timers.Add(new Timer { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
        }
        public void CancelInvoke() { timers.RemoveAll(t => t.owner == (object)this); }
        public void CancelInvoke(string methodName) { timers.RemoveAll(t => t.owner == (object)this && t.method == methodName); }
        public bool IsInvoking(string methodName) { return timers.Exists(t => t.owner == (object)this && t.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            MethodInfo m = Engine.Find(GetType(), methodName, true);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Begin(Engine.Invoke(this, m, value) as IEnumerator, methodName);
        }
        public void StopCoroutine(string methodName) {
            foreach (Coroutine c in coroutines) if (c.owner == (object)this && c.methodName == methodName) c.done = true;
        }
        public void StopCoroutine(Coroutine routine) { routine.done = true; }
        public void StopAllCoroutines() { StopAll(this); }

        Coroutine Begin(IEnumerator routine, string methodName) {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, methodName = methodName, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c) {
            try {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            } catch (Exception e) {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)c.wait).seconds;
            else if (c.wait is IEnumerator) c.wait = c.owner.StartCoroutine((IEnumerator)c.wait);
        }

        static bool Ready(Coroutine c, bool endOfFrame) {
            object w = c.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= c.resumeTime;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is WWW) return ((WWW)w).isDone;
            return Time.frameCount > c.frame;
        }

        internal static void RunCoroutines(bool endOfFrame) {
            foreach (Coroutine c in coroutines.ToArray()) {
                if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)) c.done = true;
                if (!c.done && Ready(c, endOfFrame)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void RunInvokes() {
            foreach (Timer t in timers.ToArray()) {
                if (t.owner.destroyed) { timers.Remove(t); continue; }
                if (Time.time < t.due || !timers.Contains(t)) continue;
                if (t.repeat >= 0) t.due += t.repeat; else timers.Remove(t);
                Engine.Call(t.owner, t.method);
            }
        }

        internal static void StopAll(MonoBehaviour owner, bool destroyed = false) {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
            if (destroyed) timers.RemoveAll(t => t.owner == (object)owner);
        }

        internal static void ResetAll() { timers.Clear(); coroutines.Clear(); }
    }
}
