// Stand-in for the Unity engine's native core (Unity engine): the world of live objects, lifecycle messages found by
// name through reflection (private methods too), the frame loop with simulated time, coroutines, Destroy at the end of
// the frame, and Instantiate's cloning of a hierarchy. Driven through StandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static int s_defer, s_prefabBuild;
        internal static bool s_quit;
        static List<Component> s_starts = new List<Component>();
        static List<(Object obj, float at)> s_destroys = new List<(Object, float)>();
        static List<Coroutine> s_coroutines = new List<Coroutine>();
        static bool s_endPass;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Destroys every object as quitting does (OnDisable, OnDestroy), then drops all state.</summary>
        internal static void Reset()
        {
            // Unity sends OnApplicationQuit before OnDisable and OnDestroy when it quits, but
            // Reset sends no OnApplicationQuit.
            foreach (var g in Live().Where(g => g.transform.parent == null)) DestroyNow(g);
            foreach (var g in s_objects) { g._destroyed = true; g._components.ForEach(c => c._destroyed = true); }
            s_objects = new List<GameObject>(); s_starts = new List<Component>(); s_destroys = new List<(Object, float)>();
            s_coroutines = new List<Coroutine>(); s_defer = s_prefabBuild = 0; s_quit = false;
        }

        internal static IEnumerable<GameObject> Live() => s_objects.ToArray().Where(g => !g._destroyed);
        internal static IEnumerable<Object> FindObjects(Type type) => Live().Where(g => g.activeInHierarchy)
            .SelectMany(g => type == typeof(GameObject) ? new Object[] { g } : g.Alive.Where(type.IsInstanceOfType).Cast<Object>());

        #region objects and lifecycle
        /// <summary>A new GameObject joins the world, unless it is part of a prefab being built.</summary>
        internal static void Register(GameObject go)
        {
            go._live = s_prefabBuild == 0;
            if (go._live) s_objects.Add(go);
        }

        /// <summary>Creates a component on a GameObject without sending messages; a RectTransform replaces the Transform.</summary>
        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = go;
            if (c is Transform t && go._components.Count > 0)
            {
                var old = go.transform;
                if (old.GetType() == type) return old;
                t._localPosition = old._localPosition; t._localRotation = old._localRotation; t._localScale = old._localScale;
                t._parent = old._parent; t._children = old._children;
                if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
                foreach (var child in t._children) child._parent = t;
                go._components[0] = t;
                old._destroyed = true;
                return c;
            }
            go._components.Add(c);
            c.OnAttached();
            return c;
        }

        /// <summary>Sends Awake/OnEnable/OnDisable as the components of a hierarchy come alive, get enabled or disabled.</summary>
        internal static void Refresh(GameObject go, Component only = null)
        {
            if (!go._live || go._destroyed || s_defer > 0) return;
            foreach (var c in only != null ? new[] { only } : go._components.ToArray())
            {
                if (c._destroyed) continue;
                if (go.activeInHierarchy && !c._awoken) { c._awoken = true; Send(c, "Awake"); }
                if (c._destroyed || go._destroyed) return;
                bool on = go.activeInHierarchy && c.IsOn;
                if (on && !c._on)
                {
                    c._on = true;
                    Send(c, "OnEnable");
                    if (!c._startQueued) { c._startQueued = true; s_starts.Add(c); }
                }
                else if (!on && c._on)
                {
                    c._on = false;
                    Send(c, "OnDisable");
                }
                if (!go.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb);
            }
            if (only == null)
                foreach (var child in go.transform._children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is object && !obj._destroyed) s_destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go._components.ToArray().Reverse()) Finish(c);
                go._destroyed = true;
                go.transform._parent?._children.Remove(go.transform);
                s_objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { Finish(c); c._go._components.Remove(c); }
            else obj._destroyed = true;
        }

        static void Finish(Component c)
        {
            if (c._on) { c._on = false; Send(c, "OnDisable"); }
            if (c._awoken) Send(c, "OnDestroy");
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            c._destroyed = true;
        }

        internal static void KeepOnLoad(Object target)
        {
            var t = target is Component c ? c.transform : (target as GameObject)?.transform;
            while (t?._parent != null) t = t._parent;
            if (t != null) t.gameObject._keep = true;
        }

        /// <summary>Finds an instance method by name and parameter count in the type or its bases (any visibility).</summary>
        static MethodInfo Method(Type type, string name, int args)
        {
            if (s_methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return s_methods[(type, name, args)] = m;
        }

        /// <summary>Calls a message by name (with its argument, if it takes one); an exception is logged, as Unity does.</summary>
        internal static object Send(Component target, string name, object arg = null)
        {
            var m = Method(target.GetType(), name, 1);
            if (m == null || arg == null) m = Method(target.GetType(), name, 0) ?? m;
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        #endregion

        #region frame loop
        /// <summary>One frame: scene loads, Start, Update, coroutines, LateUpdate, triggers, end of frame, Destroy.</summary>
        internal static void Frame(float dt)
        {
            if (s_quit) return;
            Time.Advance(dt);
            SceneManagement.SceneManager.RunLoads();
            RunStarts();
            foreach (var c in Components()) if (c._on && c._started) Send(c, "Update");
            RunCoroutines(false);
            foreach (var c in Components()) if (c._on && c._started) Send(c, "LateUpdate");
            // Physics steps here once per frame, after LateUpdate. Unity steps physics at a fixed
            // rate before Update.
            Physics.Step();
            RunCoroutines(true);
            foreach (var d in s_destroys.Where(d => d.at <= Time.time).ToArray()) { s_destroys.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
        }

        internal static IEnumerable<Component> Components() => Live().SelectMany(g => g._components.ToArray()).Where(c => !c._destroyed);

        static void RunStarts()
        {
            while (s_starts.Count > 0)
            {
                var list = s_starts.ToArray();
                s_starts.Clear();
                foreach (var c in list)
                {
                    c._startQueued = false;
                    if (c._destroyed || c._started || !c._on) continue;
                    c._started = true;
                    if (Send(c, "Start") is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
                }
            }
        }
        #endregion

        #region coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { _owner = owner, _routine = routine };
            if (!owner._go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); co._done = true; return co; }
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_coroutines.Where(c => c._owner == (object)owner).ToArray()) Stop(co);
        }

        static void Stop(Coroutine co)
        {
            co._done = true;
            s_coroutines.Remove(co);
            if (co._wait is Coroutine child && child._nested) Stop(child);
        }

        /// <summary>Runs a coroutine up to its next yield and notes what it waits for; a finished one resumes its waiter.</summary>
        static void Step(Coroutine co)
        {
            bool more;
            try { more = co._routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co._done) return;
            if (!more)
            {
                Stop(co);
                var waiter = co._waiter;
                if (waiter != null && !waiter._done && waiter._wait == co) Step(waiter);
                return;
            }
            object y = co._routine.Current;
            co._wait = y; co._frame = Time.frameCount; co._inEndPass = s_endPass;
            if (y is WaitForSeconds w) co._until = Time.time + w._seconds;
            else if (y is IEnumerator e)
            {
                var child = StartCoroutine(co._owner, e);
                child._nested = true;
                co._wait = child;
                if (child._done) Step(co);
                else child._waiter = co;
            }
            else if (y is Coroutine c && !c._done) c._waiter = co;
        }

        /// <summary>null and other values wait a frame; WaitForEndOfFrame waits for the end pass; WaitForSeconds until its time (within 1e-4 s, as Run counts); the rest until done.</summary>
        static bool Ready(Coroutine co)
        {
            switch (co._wait)
            {
                case WaitForEndOfFrame _: return s_endPass && (co._frame < Time.frameCount || !co._inEndPass);
                case WaitForSeconds _: return !s_endPass && Time.time >= co._until - 1e-4f && co._frame < Time.frameCount;
                case Coroutine c: return !s_endPass && c._done;
                case AsyncOperation op: return !s_endPass && op.isDone;
                default: return !s_endPass && co._frame < Time.frameCount;
            }
        }

        static void RunCoroutines(bool endPass)
        {
            s_endPass = endPass;
            foreach (var co in s_coroutines.ToArray())
                if (!co._done && co._owner._destroyed) Stop(co);
                else if (!co._done && Ready(co)) Step(co);
            s_endPass = false;
        }
        #endregion

        #region instantiate
        /// <summary>Clones a GameObject's hierarchy (or a component's, answering the clone's component); other objects are copied.</summary>
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            var go = (original as Component)?.gameObject ?? original as GameObject;
            if (go == null) return original.ShallowClone();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            s_defer++;
            GameObject root;
            try
            {
                root = CloneTree(go, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c) CopyFields(c, pair.Value, c.GetType(), map, 0);
                root.name = go.name + "(Clone)";
                if (pos != null) { root.transform.position = pos.Value; root.transform.rotation = rot.Value; }
            }
            finally { s_defer--; }
            Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject og, Dictionary<object, object> map)
        {
            var go = new GameObject(og.name) { _activeSelf = og._activeSelf };
            map[og] = go;
            foreach (var c in og.Alive) map[c] = Attach(go, c.GetType());
            foreach (var child in og.transform._children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform._parent = go.transform;
                go.transform._children.Add(cg.transform);
            }
            return go;
        }

        static readonly Assembly s_stubs = typeof(Engine).Assembly;

        /// <summary>Unity copies public and [SerializeField] fields of serializable types; the stand-in's own state is copied whole.</summary>
        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (JsonUtility.NotSerialized(f)) continue;
                    if (t.Assembly != s_stubs && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !JsonUtility.UnitySerializable(f.FieldType))) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
                }
        }

        /// <summary>References into the cloned hierarchy point into the clone; lists, arrays and serializable classes are copied.</summary>
        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            // A delegate whose target lies inside the cloned hierarchy is rebuilt on that target's
            // counterpart, so listeners added at run time can be carried into the copy. Unity's
            // Instantiate keeps only a UnityEvent's persistent listeners.
            if (v is Delegate d)
                return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object o && map.TryGetValue(o, out var nt)
                    ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray());
            if (depth > 8) return v;
            var type = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && type.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var e in list) nl.Add(CloneValue(e, map, depth + 1));
                return nl;
            }
            if (v is IDictionary dict && type.IsGenericType)
            {
                var nd = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) nd[e.Key] = CloneValue(e.Value, map, depth + 1);
                return nd;
            }
            if (type.Assembly != s_stubs && !JsonUtility.Marked(type)) return v;
            var n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            map[v] = n;
            CopyFields(v, n, type, map, depth + 1);
            return n;
        }
        #endregion
    }
}
