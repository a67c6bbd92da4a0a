// Stand-in for Unity's native object world (engine not on this machine): object lists, lifecycle calls, destroys and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        internal static double gameTime;

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<MethodInfo> oneParameter = new HashSet<MethodInfo>();

        // Unity calls message methods whatever their access, the most derived one first.
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
            methods[(type, name)] = found;
            if (found != null && found.GetParameters().Length == 1)
                oneParameter.Add(found);
            return found;
        }

        // A message to a behaviour (or an asset or a plug-in's component): its method of that name, if any.
        internal static object Call(object target, string name, object arg = null)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(target, oneParameter.Contains(m) ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        // Like Unity: an exception in game code is logged and the frame goes on.
        internal static void Report(Exception e)
        {
            EngineHost.Errors.Add(e);
            Debug.LogError(e.ToString());
        }

        // Brings Awake/OnEnable/OnDisable in line with whether the object is active, for it and its children.
        internal static void Sync(GameObject go)
        {
            if (!go.destroyed)
                EachBehaviour(go, SyncBehaviour);
        }

        // Each behaviour of the object and of its children, parents first (on copies of the lists, which the calls may change).
        static void EachBehaviour(GameObject go, Action<MonoBehaviour> action)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                    action(mb);
            foreach (Transform child in go.transform.children.ToArray())
                EachBehaviour(child.gameObject, action);
        }

        internal static void SyncBehaviour(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go == null)
                return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.lcAwoken)
            {
                mb.lcAwoken = true;
                Call(mb, "Awake");
            }
            bool on = !mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy;
            if (on && !mb.lcOn)
            {
                mb.lcOn = true;
                Call(mb, "OnEnable");
            }
            else if (!on && mb.lcOn)
            {
                mb.lcOn = false;
                Call(mb, "OnDisable");
            }
            if (!mb.go.activeInHierarchy)
                foreach (Coroutine c in mb.lcCoroutines.ToArray())
                    Stop(c);
        }

        internal static IEnumerable<Object> FindActive(Type type)
        {
            foreach (Transform root in roots.ToArray())
                foreach (Object o in FindActive(root.gameObject, type))
                    yield return o;
        }

        static IEnumerable<Object> FindActive(GameObject go, Type type)
        {
            if (!go.activeSelf || (go.hideFlags & HideFlags.DontSave) == HideFlags.DontSave)
                yield break;
            foreach (Component c in go.components.ToArray())
                if (type.IsInstanceOfType(c))
                    yield return c;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (Object o in FindActive(child.gameObject, type))
                    yield return o;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj)
                pendingDestroys.Add((obj, gameTime + delay));
        }

        // Destroys what is due; run at the end of a frame.
        internal static void RunPendingDestroys()
        {
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                (Object obj, double due) = pendingDestroys[i];
                if (due <= gameTime + 1e-6)
                {
                    pendingDestroys.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                EachBehaviour(go, Ending);
                if (go.destroyed)
                    return;
                Transform t = go.transform;
                (t.parentTransform == null ? roots : t.parentTransform.children).Remove(t);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                    Ending(mb);
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Ending(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb.lcCoroutines.ToArray())
                Stop(c);
            if (mb.lcOn)
            {
                mb.lcOn = false;
                Call(mb, "OnDisable");
            }
            if (mb.lcAwoken && !mb.destroyed)
                Call(mb, "OnDestroy");
            mb.destroyed = true;
        }

        internal static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
                c.destroyed = true;
            foreach (Transform child in go.transform.children)
                MarkDestroyed(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            owner.lcCoroutines.Add(c);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            c.owner.lcCoroutines.Remove(c);
        }

        // Runs the routine to its next yield; a yielded IEnumerator runs nested at once.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Stop(c);
                    return;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                        Stop(c);
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.lastFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                    c.waitUntil = gameTime + w.seconds;
                return;
            }
        }

        // Anything else yielded (null included) waits one frame.
        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.lastFrame)
                return false;
            if (c.wait is WaitForSeconds)
                return gameTime >= c.waitUntil - 1e-6;
            // An AsyncOperation or web request yielded here resumes after one frame, while Unity
            // waits until it finishes.
            return !(c.wait is Coroutine other) || other.done;
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && Ready(c))
                    Advance(c);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.lcStarted || !mb.lcOn || mb.destroyed)
                    continue;
                mb.lcStarted = true;
                if (Call(mb, "Start") is IEnumerator routine)
                    mb.StartCoroutine(routine);
            }
        }

        internal static void RunUpdates()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.lcStarted && mb.lcOn && !mb.destroyed)
                    Call(mb, "Update");
        }

        internal static void Clear()
        {
            foreach (Transform root in roots)
                MarkDestroyed(root.gameObject);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            gameTime = 0;
            Object.nextId = 0;
        }
    }
}
