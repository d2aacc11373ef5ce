// Stand-in for the loop that Unity's player runs: the scene's objects, and frames that run Start,
// Update, coroutines and tweens in that order, with the keys the host pressed for that one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Each frame's Time.deltaTime.</summary>
        public const float Step = 0.05f;
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Tweener> tweens = new List<Tweener>();
        internal static double clock;
        static int frame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Empties the scene for the next one built in this process.</summary>
        public static void Reset()
        {
            objects.Clear();
            tweens.Clear();
            SceneManager.loads.Clear();
            Input.down.Clear();
            clock = 0;
        }

        public static GameObject Find(string name) => objects.FindLast(o => o.name == name);

        public static void Press(KeyCode key)
        {
            Input.down.Add(key);
            Frame();
        }

        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0; i--)
                Frame();
        }

        public static void Frame()
        {
            frame++;
            clock += Step;
            List<MonoBehaviour> scripts = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour s in scripts)
                if (s.enabled && !s.started && !s.destroyed)
                {
                    s.started = true;
                    Call(s, "Start");
                }
            foreach (MonoBehaviour s in scripts)
                if (s.enabled && s.started && !s.destroyed && s.gameObject.activeInHierarchy)
                    Call(s, "Update");
            foreach (MonoBehaviour s in scripts)
                foreach (Coroutine r in s.routines.ToArray())
                    if (!s.destroyed && s.gameObject.activeInHierarchy && r.frame != frame && clock >= r.resumeAt - 1e-6 && s.routines.Contains(r))
                        Resume(s, r);
            foreach (Tweener t in tweens.ToArray())
                if (t.Advance(Step))
                    tweens.Remove(t);
            Input.down.Clear();
        }

        /// <summary>Runs a new coroutine up to its first yield at once, as Unity does.</summary>
        internal static Coroutine Begin(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine r = new Coroutine { name = name, routine = routine };
            owner.routines.Add(r);
            Resume(owner, r);
            return r;
        }

        static void Resume(MonoBehaviour owner, Coroutine r)
        {
            r.frame = frame;
            bool more = false;
            Guard(r.name ?? "coroutine", () => more = r.routine.MoveNext());
            if (more)
                r.resumeAt = clock + (r.routine.Current is WaitForSeconds w ? w.seconds : 0);
            else
                owner.routines.Remove(r);
        }

        /// <summary>Calls a script's own method by name, as Unity calls Awake, Update or a message;
        /// false when the type has no such method.</summary>
        public static bool Call(object target, string method, object arg = null)
        {
            MethodInfo m = Method(target.GetType(), method);
            if (m != null)
                Guard(method, () => m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }));
            return m != null;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
                methods[(type, name)] = m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return m;
        }

        /// <summary>Logs an exception and goes on, as Unity does.</summary>
        static void Guard(string what, Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                e = e is TargetInvocationException ? e.InnerException : e;
                Debug.Log(what + ": " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
