// Stand-in for the Unity engine: Resources (TextAssets from EngineHost.ResourcesRoot, blank art) and the
// placeholders that stand in for the missing prefabs and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(Array.Empty<byte>()) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes => data;
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    }

    public static class Resources
    {
        static readonly string[] textExt = { ".txt", ".json", ".bytes", ".xml", ".csv" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var type = systemTypeInstance;
            string last = path.Substring(path.LastIndexOf('/') + 1);
            string file = textExt.Select(e => Path.Combine(EngineHost.ResourcesRoot, path + e)).FirstOrDefault(File.Exists);
            if (type == typeof(Object))
                type = file is not null ? typeof(TextAsset)
                    : Placeholder.Resolve(last) is not null ? typeof(GameObject)
                    : path.ToLowerInvariant().Split('/').Any(s => s == "audio" || s == "sound" || s == "music") ? typeof(AudioClip)
                    : typeof(Texture2D);
            if (type == typeof(TextAsset)) return file is null ? null : new TextAsset(File.ReadAllBytes(file)) { name = last };
            if (type == typeof(GameObject)) return Placeholder.Prefab("path:" + path, last, Placeholder.Resolve(last));
            if (typeof(Component).IsAssignableFrom(type))
                return Placeholder.Prefab("path:" + path, last, Placeholder.Resolve(last)).GetComponent(type);
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
            string key = type.Name + ":" + path;
            if (Placeholder.cache.TryGetValue(key, out var o) && o) return o;
            o = type == typeof(Sprite) ? Sprite.Create(new Texture2D(8, 8) { name = last }, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f))
                : (Object)Activator.CreateInstance(type, true);
            o.name = last;
            return Placeholder.cache[key] = o;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };
    }

    // A placeholder carries the game class its name gives; its serialized GameObject/Component fields are
    // filled, before Awake, with blank children of the declared type. A field named pfX or prefabX holds a prefab
    // placeholder: a blank one named X (a GameObject field; it carries X once the game asks for it) or one carrying
    // the declared type (a component field). Fields of a
    // PanelLogic type are left for the game to set; one typed as a scene's script (<Scene>Main) refers to the scene
    // root carrying it, or stays empty in another scene. In the scene X a field typed T holds X's own variant XT
    // where the game has that subclass of T.
    // An array field gets a fixed number of blank slots.
    internal static class Placeholder
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static Type Resolve(string name) =>
            Types.Find(name) ?? (name.StartsWith("Panel") ? Types.Find("Popup" + name.Substring(5)) : null);

        internal static GameObject Prefab(string key, string name, Type cls)
        {
            if (cache.TryGetValue(key, out var o) && o) return (GameObject)o;
            var g = new GameObject(name, true) { placeholder = true };
            cache[key] = g;
            if (cls is not null) Fill(g, g.AddComponent(cls));
            Wire(g);
            return g;
        }

        internal static GameObject Make(string name, Type cls)
        {
            var g = new GameObject(name, true) { placeholder = true };
            if (cls is not null) Fill(g, g.AddComponent(cls));
            Wire(g);
            return g;
        }

        // The scene file (Scenes.txt beside the engine): what a scene holds at a path under its root, each object
        // carrying a game script with the field values the line gives (an enum by name), and the values a prefab's
        // script is saved with (`prefab` lines), given to each placeholder that carries the script.
        static string[][] sceneFile;

        static string[][] SceneFile()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Scenes.txt");
            return sceneFile ??= File.Exists(file) ? File.ReadLines(file).Select(l => l.Split('\t')).Where(w => w.Length >= 3).ToArray() : new string[0][];
        }

        internal static void SceneContent(GameObject root)
        {
            foreach (var w in SceneFile().Where(w => w[0] == root.name))
                Set(root.transform.Find(w[1]).gameObject.AddComponent(Types.Find(w[2])), w.Skip(3));
        }

        // A name may be a dotted path to a member of one of the script's parts. A callback list gets the script's
        // handler of the given name, as a prefab wires it; an object member refers to the script's part the value
        // names; another takes the value (an enum by name).
        static void Set(Component c, IEnumerable<string> values)
        {
            foreach (var pair in values.Select(p => p.Split('=', 2)))
            {
                var path = pair[0].Split('.');
                object o = Part(c, path.SkipLast(1));
                var m = (MemberInfo)o.GetType().GetField(path[^1]) ?? o.GetType().GetProperty(path[^1]);
                var t = m is FieldInfo fi ? fi.FieldType : ((PropertyInfo)m).PropertyType;
                if (typeof(System.Collections.IList).IsAssignableFrom(t))
                    ((System.Collections.IList)Part(o, path.TakeLast(1))).Add(Activator.CreateInstance(t.GetGenericArguments()[0], c, pair[1], null));
                else
                {
                    object v = t.IsEnum ? Enum.Parse(t, pair[1]) : typeof(Object).IsAssignableFrom(t) ? Part(c, pair[1].Split('.'))
                        : Convert.ChangeType(pair[1], t, System.Globalization.CultureInfo.InvariantCulture);
                    if (m is FieldInfo f) f.SetValue(o, v); else ((PropertyInfo)m).SetValue(o, v);
                }
            }
        }

        static object Part(object o, IEnumerable<string> path)
        {
            foreach (var n in path)
                o = o.GetType().GetField(n) is FieldInfo f ? f.GetValue(o) : o.GetType().GetProperty(n).GetValue(o);
            return o;
        }

        // Arrays of an abstract element type refer, once the placeholder is whole, to the objects of that
        // type it carries, in the order they were made.
        static readonly List<(Component owner, FieldInfo f)> pending = new();

        static void Wire(GameObject root)
        {
            foreach (var (owner, f) in pending.ToArray())
            {
                var top = owner.transform;
                while (top.parentT is not null) top = top.parentT;
                if (top.gameObject != root) continue;
                pending.Remove((owner, f));
                var et = f.FieldType.GetElementType();
                var arr = (Array)f.GetValue(owner);
                var found = root.GetComponentsInChildren<Component>(true).Where(et.IsInstanceOfType).OrderBy(x => x.id).Take(Slots).ToArray();
                for (int i = 0; i < found.Length; i++) arr.SetValue(found[i], i);
            }
        }

        internal static GameObject Child(GameObject parent, string name)
        {
            var g = new GameObject(name, true) { placeholder = true, asset = parent.asset };
            g.transform.parentT = parent.transform;
            parent.transform.kids.Add(g.transform);
            return g;
        }

        internal static bool NonSer(FieldInfo f) => f.IsDefined(typeof(NonSerializedAttribute), false);
        internal static bool Serialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !NonSer(f) && !f.IsInitOnly && !f.IsStatic;

        static bool IsPanel(Type t)
        {
            for (; t is not null; t = t.BaseType) if (t.Name == "PanelLogic") return true;
            return false;
        }

        internal static void Fill(GameObject g, Component c)
        {
            if (c is null) return;
            for (var k = c.GetType(); k is not null && k.Assembly != typeof(Object).Assembly; k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!Serialized(f) || f.GetValue(c) is not null) continue;
                    var ft = Variant(g, f.FieldType);
                    string prefab = Prefixed(f.Name, "pf") ?? Prefixed(f.Name, "prefab");
                    bool pf = prefab != null;
                    if (ft.IsArray)
                    {
                        var et = ft.GetElementType();
                        var arr = Array.CreateInstance(et, Slots);
                        for (int i = 0; i < Slots; i++) arr.SetValue(Element(g, c, f.Name + i, et), i);
                        f.SetValue(c, arr);
                        if (et.IsAbstract) pending.Add((c, f));
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(c, Activator.CreateInstance(ft));
                    else if (ft == typeof(GameObject))
                        f.SetValue(c, pf ? Prefab("prefab:" + prefab, prefab, null) : Child(g, f.Name));
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !IsPanel(ft)
                             && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour))
                        f.SetValue(c, pf ? Prefab("class:" + ft.FullName, ft.Name, ft).GetComponent(ft)
                            : ft == typeof(Transform) ? Child(g, f.Name).transform
                            : Existing(g, c, f.Name, ft) ?? (SceneMain(ft) ? null : Sub(g, c, f.Name, ft)));
                }
            foreach (var w in SceneFile().Where(w => w[0] == "prefab" && w[1] == c.GetType().Name)) Set(c, w.Skip(2));
        }

        // A scene's main class (the <Scene>Main its root carries) is a scene object, never part of a prefab: a
        // field of that type refers to the root carrying it, or stays empty in another scene.
        static bool SceneMain(Type t) => t.Name.Length > 4 && t.Name.EndsWith("Main");

        // The scene's own variant of t (the Friend scene's animal manager is a FriendAnimalMng).
        static Type Variant(GameObject g, Type t)
        {
            var top = g.transform;
            while (top.parentT is not null) top = top.parentT;
            string scene = top.gameObject.name;
            return Types.Find(scene + "Main") is Type main && top.gameObject.Peek(main) is not null
                && Types.Find(scene + t.Name) is Type v && v.IsSubclassOf(t) ? v : t;
        }

        // A component a placeholder is asked for is filled as if its object were a prefab's root, so that
        // its parts are its own and not those of the objects around it.
        internal static void FillAsRoot(GameObject g, Component c)
        {
            var up = g.transform.parentT;
            g.transform.parentT = null;
            try { Fill(g, c); Wire(g); }
            finally { g.transform.parentT = up; }
        }

        // The X of a field named pfX or prefabX, which holds a prefab.
        static string Prefixed(string name, string prefix) =>
            name.Length > prefix.Length && name.StartsWith(prefix) && char.IsUpper(name[prefix.Length]) ? name.Substring(prefix.Length) : null;

        // A nested game component is filled too. A field of a type that an ancestor carries refers to it, and
        // one of the same name and type as a field made for a component of another class refers to that object,
        // as a prefab's shared references would (two objects of one class each have their own parts).
        static Component Existing(GameObject g, Component owner, string name, Type t)
        {
            var root = g.transform;
            for (var x = root; x is not null; root = x, x = x.parentT)
                if (x.gameObject.Peek(t) is Component a) return a;
            return root.gameObject.GetComponentsInChildren<Component>(true)
                .FirstOrDefault(c => t.IsInstanceOfType(c) && c.name == name && !(owners.TryGetValue(c.gameObject, out var o) && o.GetType() == owner.GetType()));
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, Component> owners = new();

        // An array field holds a fixed number of slots, each a blank element of the declared type (see Wire
        // for an abstract one), since the prefab's slot count is not known.
        const int Slots = 16;

        static object Element(GameObject g, Component owner, string name, Type t)
        {
            if (t == typeof(GameObject)) return Child(g, name);
            if (t == typeof(Transform)) return Child(g, name).transform;
            if (Inline(t)) return Plain(Child(g, name), owner, t);
            if (t.IsAbstract || !typeof(Object).IsAssignableFrom(t)) return null;
            if (typeof(Component).IsAssignableFrom(t)) return Sub(g, owner, name, t);
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        // An element of a [Serializable] class is held inline, as Unity serializes it: an instance whose
        // object fields refer to blank children of its own holder.
        internal static bool Inline(Type t) => t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(string).Assembly;

        static object Plain(GameObject holder, Component owner, Type t)
        {
            var o = Activator.CreateInstance(t, true);
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (Serialized(f) && (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Transform)
                    || typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract))
                    f.SetValue(o, Element(holder, owner, f.Name, f.FieldType));
            return o;
        }

        static Component Sub(GameObject g, Component owner, string name, Type t)
        {
            var c = Child(g, name).AddComponent(t);
            owners.Add(c.gameObject, owner);
            int depth = 0;
            for (var x = g.transform; x is not null; x = x.parentT) depth++;
            if (depth < 5 && t.Assembly != typeof(Object).Assembly) Fill(c.gameObject, c);
            return c;
        }
    }
}
