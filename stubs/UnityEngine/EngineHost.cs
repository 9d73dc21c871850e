// Stand-in for the Unity engine: the player loop (EngineHost), the life cycle, messages by name,
// type lookup by name and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the imitation engine by hand. Each Frame advances simulated time one step, starts
    /// newly enabled scripts, sends Update, runs invokes and coroutines, sends LateUpdate, and then
    /// carries out the destroys and level loads queued during the frame. Life keeps activation,
    /// waking and destruction in line with the hierarchy, and Msg finds and calls message methods
    /// by reflection. Types maps level names to script classes, and Cloner does Instantiate. Unlike
    /// Unity there is no physics step, so FixedUpdate and OnGUI are never sent.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Exception> exceptions = new List<Exception>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<(string name, AsyncOperation op)> pendingLevels = new List<(string, AsyncOperation)>();
        internal static bool inFrame;

        public static string ResourcesRoot { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        public static IReadOnlyList<GameObject> Roots => roots.ToArray();
        public static IReadOnlyList<Exception> Exceptions => exceptions;
        public static List<string> LoadedLevels { get; } = new List<string>();
        public static event Action<LogType, string> LogMessage;

        internal static void Log(LogType type, string message)
        {
            var h = LogMessage;
            if (h != null) h(type, message); else Console.WriteLine("[" + type + "] " + message);
        }

        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            Log(LogType.Exception, e.ToString());
        }

        public static void Frame()
        {
            WWW.WaitAll();
            // A targetFrameRate of -1 or 0 gives a fixed step of 1/30 s, whereas Unity then runs
            // as fast as the platform allows and measures real time.
            Time.Advance(1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30));
            inFrame = true;
            try
            {
                for (int pass = 0; pass < 10; pass++)
                {
                    var todo = Life.Behaviours().Where(m => m.onEnabled && !m.started).ToList();
                    if (todo.Count == 0) break;
                    foreach (var m in todo)
                    {
                        if (m.started || !m.onEnabled || m.destroyed || !m.go.activeInHierarchy) continue;
                        m.started = true;
                        if (Msg.Send(m, "Start", null) is IEnumerator e) Sched.Start(m, e, null);
                    }
                }
                foreach (var m in Life.Behaviours()) if (m.started && m.onEnabled && !m.destroyed) Msg.Send(m, "Update", null);
                Sched.RunInvokes();
                Sched.RunCoroutines();
                foreach (var m in Life.Behaviours()) if (m.started && m.onEnabled && !m.destroyed) Msg.Send(m, "LateUpdate", null);
                EndOfFrame();
            }
            finally { inFrame = false; }
        }

        static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0 || pendingLevels.Count > 0)
            {
                while (pendingDestroy.Count > 0)
                {
                    var o = pendingDestroy[0];
                    pendingDestroy.RemoveAt(0);
                    Life.DestroyNow(o);
                }
                if (pendingLevels.Count > 0)
                {
                    var l = pendingLevels[0];
                    pendingLevels.RemoveAt(0);
                    Life.LoadLevelNow(l.name, l.op);
                }
            }
        }

        // A finger on the screen at a point for the frames that follow: Began where none was, Moved after; null lifts
        // it (Ended for one frame).
        public static void Touch(Vector2? position)
        {
            var old = Input.touches.Length > 0 && Input.touches[0].phase != TouchPhase.Ended ? Input.touches[0] : (Touch?)null;
            if (position is Vector2 p)
                Input.touches = new[] { new Touch { position = p, deltaPosition = old is Touch o ? p - o.position : Vector2.zero,
                    phase = old is null ? TouchPhase.Began : TouchPhase.Moved } };
            else if (old is Touch o)
            {
                Input.touches = new[] { new Touch { position = o.position, phase = TouchPhase.Ended } };
                Frame();
                Input.touches = new Touch[0];
            }
        }

        public static void Run(float seconds)
        {
            double end = Time.real + seconds - 1e-6;
            while (Time.real < end) Frame();
        }

        public static void Shutdown()
        {
            WWW.WaitAll();
            inFrame = false;
            foreach (var g in roots.ToArray()) Life.DestroyNow(g);
            roots.Clear();
            pendingDestroy.Clear();
            pendingLevels.Clear();
            Sched.coroutines.Clear();
            Sched.invokes.Clear();
            Placeholder.cache.Clear();
            PlayerPrefs.DeleteAll();
            Time.Reset();
            Random.Reset();
            Application.loadedLevelName = "";
            Application.targetFrameRate = -1;
            LoadedLevels.Clear();
            exceptions.Clear();
            Input.touches = new Touch[0];
        }
    }

    internal static class Life
    {
        internal static IEnumerable<GameObject> Subtree(GameObject g, bool activeOnly)
        {
            if (activeOnly && !g.activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(g.transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.go;
                for (int i = t.kids.Count - 1; i >= 0; i--) if (!activeOnly || t.kids[i].go.self) stack.Push(t.kids[i]);
            }
        }
        static List<MonoBehaviour> Scripts(GameObject g, bool activeOnly) =>
            Subtree(g, activeOnly).ToList().SelectMany(o => o.comps.OfType<MonoBehaviour>().ToList()).ToList();
        internal static IEnumerable<GameObject> ActiveObjects() => EngineHost.roots.ToArray().SelectMany(r => Subtree(r, true).ToList());
        internal static List<MonoBehaviour> Behaviours() => ActiveObjects().SelectMany(o => o.comps.OfType<MonoBehaviour>()).ToList();

        internal static void SetAsset(GameObject g, bool asset) { foreach (var o in Subtree(g, false)) o.asset = asset; }
        internal static void MoveToScene(GameObject g)
        {
            SetAsset(g, false);
            EngineHost.roots.Add(g);
            if (g.activeInHierarchy) Activate(g);
        }

        internal static Component Add(GameObject g, Type t, Action<GameObject, Component> fill = null)
        {
            if (t == typeof(Transform)) return g.transform;
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
            {
                Debug.LogError("AddComponent: " + t.Name + " is not a component that can be added");
                return null;
            }
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.type is not null && g.Peek(r.type) is null) Add(g, r.type);
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = g;
            g.comps.Add(c);
            fill?.Invoke(g, c);
            if (c is MonoBehaviour mb && g.activeInHierarchy) Wake(mb);
            return c;
        }

        internal static void Wake(MonoBehaviour m)
        {
            if (!m.awoken) { m.awoken = true; Msg.Send(m, "Awake", null); }
            if (m.en && !m.onEnabled && !m.destroyed && m.go.activeInHierarchy) { m.onEnabled = true; Msg.Send(m, "OnEnable", null); }
        }

        internal static void Disable(MonoBehaviour m)
        {
            if (!m.onEnabled) return;
            m.onEnabled = false;
            Msg.Send(m, "OnDisable", null);
        }

        internal static void Changed(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(g);
            else
                foreach (var m in Scripts(g, false)) { Sched.Stop(m, c => true); Disable(m); }
        }

        static void Activate(GameObject g)
        {
            foreach (var m in Scripts(g, true)) if (!m.destroyed && m.go.activeInHierarchy) Wake(m);
        }

        internal static void Destroy(Object o)
        {
            if (Object.Alive(o) && !EngineHost.pendingDestroy.Contains(o)) EngineHost.pendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (o is GameObject g)
            {
                var all = Subtree(g, false).ToList();
                var ms = Scripts(g, false);
                foreach (var m in ms) { Sched.Stop(m, c => true); Sched.Cancel(m, null); Disable(m); }
                foreach (var m in ms) if (m.awoken) Msg.Send(m, "OnDestroy", null);
                if (g.transform.parentT is not null) g.transform.parentT.kids.Remove(g.transform); else EngineHost.roots.Remove(g);
                foreach (var x in all) { x.destroyed = true; foreach (var c in x.comps) c.destroyed = true; }
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m)
                {
                    Sched.Stop(m, k => true);
                    Sched.Cancel(m, null);
                    Disable(m);
                    if (m.awoken) Msg.Send(m, "OnDestroy", null);
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        internal static bool Send(GameObject g, string name, object arg)
        {
            if (!g.activeInHierarchy) return false;
            bool any = false;
            foreach (var m in g.comps.OfType<MonoBehaviour>().ToList())
            {
                var mi = Msg.Find(m.GetType(), name);
                if (mi is null || m.destroyed) continue;
                any = true;
                Msg.Call(m, mi, arg);
            }
            return any;
        }

        internal static void LoadLevel(string name, AsyncOperation op)
        {
            EngineHost.LoadedLevels.Add(name);
            if (EngineHost.inFrame) EngineHost.pendingLevels.Add((name, op)); else LoadLevelNow(name, op);
        }

        internal static void LoadLevelNow(string name, AsyncOperation op)
        {
            // No scene file is read, unlike Unity. After each root not marked to keep is
            // destroyed, the level becomes one new root object carrying the component class named
            // after the level plus "Main", which Placeholder fills.
            foreach (var r in EngineHost.roots.ToArray()) if (!r.keep) DestroyNow(r);
            Application.loadedLevelName = name;
            var root = Placeholder.Make(name, Types.Find(name + "Main"));
            Placeholder.SceneContent(root);
            MoveToScene(root);
            op.done = true;
        }
    }

    // Message methods are found by name on the script's class and its bases, private ones included.
    internal static class Msg
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static MethodInfo Find(Type t, string name)
        {
            if (name is null) return null;
            if (cache.TryGetValue((t, name), out var m)) return m;
            for (var k = t; m is null && k is not null && k != typeof(MonoBehaviour); k = k.BaseType)
                m = k.GetMethods(All).Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return cache[(t, name)] = m;
        }

        // Life-cycle messages take no parameters.
        internal static object Send(MonoBehaviour target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            return m is not null && Argc(m) == 0 ? Call(target, m, arg) : null;
        }

        static readonly Dictionary<MethodInfo, int> argc = new Dictionary<MethodInfo, int>();
        static int Argc(MethodInfo m) => argc.TryGetValue(m, out var n) ? n : argc[m] = m.GetParameters().Length;

        internal static object Call(MonoBehaviour target, MethodInfo m, object arg)
        {
            if (m is null) return null;
            try
            {
                object[] args = null;
                if (Argc(m) == 1)
                {
                    var pt = m.GetParameters()[0].ParameterType;
                    args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e) { EngineHost.Report(e); return null; }
        }
    }

    // Game classes are found by name across the loaded assemblies that use the engine.
    internal static class Types
    {
        static Dictionary<string, Type> map;
        static int count;

        internal static Type Find(string name)
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (map is null || asms.Length != count)
            {
                var users = asms.Where(Uses).ToList();
                foreach (var a in users)
                    foreach (var r in a.GetReferencedAssemblies())
                        try { Assembly.Load(r); } catch (Exception) { }
                asms = AppDomain.CurrentDomain.GetAssemblies();
                count = asms.Length;
                map = new Dictionary<string, Type>();
                foreach (var a in asms.Where(Uses))
                    foreach (var t in TypesOf(a))
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition
                            && (!map.TryGetValue(t.Name, out var old) || (old.IsNested && !t.IsNested)))
                            map[t.Name] = t;
            }
            return name is not null && map.TryGetValue(name, out var found) ? found : null;
        }

        static bool Uses(Assembly a) =>
            !a.IsDynamic && (a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine"));

        static IEnumerable<Type> TypesOf(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t is not null); }
        }
    }

    // Instantiate: the hierarchy with all components; references into the copied hierarchy are remapped.
    internal static class Cloner
    {
        static readonly Dictionary<Type, (FieldInfo f, bool serialized)[]> fields = new Dictionary<Type, (FieldInfo, bool)[]>();

        internal static Object Instantiate(Object o)
        {
            if (!Object.Alive(o)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (o is GameObject || o is Component)
            {
                var src = o as GameObject ?? ((Component)o).go;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var pairs = new List<(Component, Component)>();
                var root = Copy(src, null, map, pairs);
                foreach (var (s, d) in pairs) CopyFields(s, d, map);
                root.name = src.name + "(Clone)";
                root.transform.lp = src.transform.position;
                root.transform.lr = src.transform.rotation;
                Life.MoveToScene(root);
                return (Object)map[o];
            }
            var copy = o.Dup();
            copy.name = o.name + "(Clone)";
            return copy;
        }

        static GameObject Copy(GameObject s, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var d = new GameObject(s.name, true) { self = s.self, layer = s.layer, tag = s.tag, placeholder = s.placeholder };
            map[s] = d;
            map[s.transform] = d.transform;
            pairs.Add((s.transform, d.transform));
            if (parent is not null) { d.transform.parentT = parent; parent.kids.Add(d.transform); }
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = d;
                d.comps.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var k in s.transform.kids) Copy(k.go, d.transform, map, pairs);
            return d;
        }

        // Unity-like: a serialized array/List is copied; another reference the new object's constructor
        // already set (a collection it owns) is kept; delegates are not copied.
        static void CopyFields(object s, object d, Dictionary<object, object> map)
        {
            // Unlike Unity, which copies only serialized data, every field is copied here. A
            // private or non-serialized value field takes the source's value, and a non-serialized
            // reference the constructor left null is shared with the source. Only the serialized
            // flag decides whether arrays and lists get a fresh copy.
            foreach (var (f, ser) in Fields(s.GetType()))
            {
                var v = f.GetValue(s);
                if (v is Delegate) continue;
                if (v is Object uo) v = map.TryGetValue(uo, out var m) ? m : uo;
                else if (ser && v is Array a && a.Rank == 1)
                {
                    var b = (Array)a.Clone();
                    for (int i = 0; i < b.Length; i++) b.SetValue(Element(b.GetValue(i), map), i);
                    v = b;
                }
                else if (ser && v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    var n = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) n.Add(Element(e, map));
                    v = n;
                }
                else if (v is not null && v is not string && !v.GetType().IsValueType && f.GetValue(d) is not null) continue;
                f.SetValue(d, v);
            }
        }

        // An element refers to the copy of a copied object, and one of a [Serializable] class is copied too.
        static object Element(object e, Dictionary<object, object> map)
        {
            if (e is Object eo) return map.TryGetValue(eo, out var me) ? me : e;
            if (e is null || !Placeholder.Inline(e.GetType())) return e;
            var q = Activator.CreateInstance(e.GetType(), true);
            CopyFields(e, q, map);
            return q;
        }

        static (FieldInfo, bool)[] Fields(Type t)
        {
            if (fields.TryGetValue(t, out var r)) return r;
            var l = new List<(FieldInfo, bool)>();
            for (var k = t; k is not null && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!(Placeholder.NonSer(f) && k.Assembly == typeof(Object).Assembly))
                        l.Add((f, Placeholder.Serialized(f)));
            return fields[t] = l.ToArray();
        }
    }
}
