// Stand-in for the Unity engine's player loop: waking objects, Start, Update, coroutines, Invoke,
// destruction at the end of the frame, scene loads. The host drives it a frame at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal class PendingInvoke
        {
            internal MonoBehaviour owner;
            internal string methodName;
            internal double at;
        }

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// While above zero (a scene being built, a subtree being cloned) nothing wakes.
        /// </summary>
        internal static int building;

        public static IEnumerable<GameObject> Roots
        {
            get { return roots.Select(t => t.gameObject).ToList(); }
        }

        /// <summary>
        /// Every object of the scene and of the kept roots, depth-first in hierarchy order.
        /// </summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<Transform>(Enumerable.Reverse(roots.ToList()));
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (var i = t.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.children[i]);
                }
            }
        }

        internal static void Wake(GameObject go)
        {
            if (building > 0 || go.destroyed)
            {
                return;
            }
            foreach (var behaviour in go.components.OfType<Behaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                // Only Awake is sent; Unity follows it with OnEnable on each enabled behaviour.
                Send(behaviour, "Awake");
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Wake(child.gameObject);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            lock (methods)
            {
                if (!methods.TryGetValue((type, name, parameterCount), out var found))
                {
                    var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    for (var t = type; t != null && found == null; t = t.BaseType)
                    {
                        found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                    }
                    methods[(type, name, parameterCount)] = found;
                }
                return found;
            }
        }

        /// <summary>
        /// Calls a message if the behaviour has it; an exception is logged and the frame goes on.
        /// </summary>
        internal static void Send(Behaviour behaviour, string name, params object[] args)
        {
            try
            {
                FindMethod(behaviour.GetType(), name, args.Length)?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static bool Alive(Behaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
        }

        static List<Behaviour> ActiveBehaviours()
        {
            return AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Behaviour>()).ToList();
        }

        /// <summary>
        /// One frame: Start, Update, coroutines, Invoke, then destruction and a pending scene load.
        /// </summary>
        public static void Step()
        {
            Time.Advance();
            RemoteSettings.Tick();
            var live = ActiveBehaviours();
            foreach (var behaviour in live.Where(b => b.awoken && !b.started && b.enabled))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            // LateUpdate and FixedUpdate, which Unity also sends each frame, never run here;
            // Update is the only per-frame message.
            foreach (var behaviour in live.Where(b => b.started && b.enabled && Alive(b)))
            {
                Send(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToList())
            {
                coroutine.done |= !Alive(coroutine.owner);
                if (!coroutine.done && coroutine.startFrame != Time.frameCount && Time.timeExact + 1e-6 >= coroutine.resumeAt)
                {
                    coroutine.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var invoke in invokes.Where(i => Time.timeExact + 1e-6 >= i.at).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.owner.destroyed)
                {
                    Send(invoke.owner, invoke.methodName);
                }
            }
            Input.EndFrame();
            foreach (var obj in destroyQueue.ToList())
            {
                destroyQueue.Remove(obj);
                DestroyNow(obj);
            }
            SceneManager.LoadPending();
            Thread.Sleep(1);
        }

        public static void Run(float seconds)
        {
            for (var end = Time.timeExact + seconds - 1e-6; Time.timeExact < end;)
            {
                Step();
            }
        }

        public static void ApplicationFocus(bool hasFocus)
        {
            foreach (var behaviour in ActiveBehaviours())
            {
                Send(behaviour, "OnApplicationFocus", hasFocus);
            }
        }

        /// <summary>
        /// Unity sends OnDestroy to destroyed behaviours; nothing here does.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }
            var go = (GameObject)obj;
            go.transform.Siblings.Remove(go.transform);
            foreach (var part in go.components)
            {
                part.destroyed = true;
            }
            go.destroyed = true;
            foreach (Transform child in go.transform)
            {
                DestroyNow(child.gameObject);
            }
        }
    }
}
