// Stand-in for the Unity engine: Object, GameObject, Component and Transform (the object model).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] internal int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string nm = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => nm;
        internal virtual void SetName(string v) => nm = v;
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object b ? this == b : o is null && destroyed;
        public override int GetHashCode() => id;
        internal static bool Alive(Object o) => o is not null && !o.destroyed;
        internal Object Dup() { var c = (Object)MemberwiseClone(); c.id = ++nextId; return c; }

        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            return la && lb ? ReferenceEquals(a, b) : la == lb;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static Object Instantiate(Object original) => Cloner.Instantiate(original);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var o = Instantiate(original);
            var t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            if (t is not null) { t.position = position; t.rotation = rotation; }
            return o;
        }
        public static void Destroy(Object obj) => Life.Destroy(obj);
        public static void DestroyObject(Object obj) => Life.Destroy(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so an asset is destroyed without the
        /// error that Unity logs when the flag is false.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Life.DestroyNow(obj);
        /// <summary>
        /// This marks any object, child or root, to be kept, whereas Unity only honours
        /// DontDestroyOnLoad for root GameObjects and warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (g is not null) g.keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Life.ActiveObjects().SelectMany(g => g.comps.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> comps = new List<Component>();
        [NonSerialized] internal bool self = true, asset, placeholder, keep;
        public int layer;
        /// <summary>
        /// Any string can be stored as a tag in this stub, whereas Unity rejects a tag that is not
        /// defined in the project with an error.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            transform = new Transform { go = this };
            comps.Add(transform);
            if (!asset) EngineHost.roots.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => self;
        internal bool Chain => self && (transform.parentT is null || transform.parentT.go.Chain);
        public bool activeInHierarchy => !asset && !destroyed && Chain;
        public void SetActive(bool value)
        {
            if (self == value || destroyed) return;
            bool was = activeInHierarchy;
            self = value;
            Life.Changed(this, was);
        }

        public Component AddComponent(Type componentType) => Life.Add(this, componentType);
        public T AddComponent<T>() where T : Component => (T)Life.Add(this, typeof(T));
        public Component AddComponent(string className)
        {
            var t = Types.Find(className);
            if (t is null) { Debug.LogError("AddComponent asking for invalid class name '" + className + "'"); return null; }
            return Life.Add(this, t);
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T x) return x; return placeholder && Blank(typeof(T)) is T b ? b : default; }
        public Component GetComponent(Type type) => Peek(type) ?? (placeholder ? Blank(type) : null);
        internal Component Peek(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        // A placeholder answers a request for a component it lacks, on it or in its children (a collider, a
        // button, the item class its prefab carries), with a new blank one, filled as placeholders are, as it answers Find.
        Component Blank(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Transform)
            ? Life.Add(this, t, Placeholder.FillAsRoot) : null;
        public Component GetComponent(string type) => comps.FirstOrDefault(c => c.GetType().Name == type);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => comps.Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault() is T x ? x : placeholder && Blank(typeof(T)) is T b ? b : default;
        public Component GetComponentInChildren(Type type) =>
            GetComponentsInChildren<Component>().FirstOrDefault(type.IsInstanceOfType) ?? (placeholder ? Blank(type) : null);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || Chain) Collect(transform, includeInactive, l);
            return l.ToArray();
        }
        static void Collect<T>(Transform t, bool inactive, List<T> l)
        {
            l.AddRange(t.go.comps.OfType<T>());
            foreach (var k in t.kids) if (inactive || k.go.self) Collect(k, inactive, l);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parentT)
                if (t.go.Chain && t.go.comps.OfType<T>().FirstOrDefault() is T x) return x;
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Life.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (var g in Life.Subtree(this, true)) any |= Life.Send(g, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// On a placeholder without a Renderer, this adds and returns a MeshRenderer, whereas
        /// Unity's renderer shortcut would give null when none is attached.
        /// </summary>
        public Renderer renderer => GetComponent<Renderer>() ?? (placeholder ? AddComponent<MeshRenderer>() : null);
        public Camera camera => GetComponent<Camera>();
        public AudioSource audio => GetComponent<AudioSource>();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        internal override string GetName() => go?.name;
        internal override void SetName(string v) { if (go is not null) go.name = v; }
        public string tag { get => go.tag; set => go.tag = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => go.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => go.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => go.BroadcastMessage(methodName, parameter, options);

        public Renderer renderer => go.renderer;
        public Camera camera => go.camera;
        public AudioSource audio => go.audio;
    }

    // World placement without skew: position = parent.position + parent.rotation * (parent.lossyScale * localPosition).
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> kids = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Quaternion rotation
        {
            get => parentT is null ? lr : parentT.rotation * lr;
            set => lr = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 position
        {
            get => parentT is null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT is null ? value : parentT.InverseTransformPoint(value);
        }
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        static float D(float a, float b) => b == 0 ? a : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z));

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT) || (p is not null && (p == this || p.IsChildOf(this)))) return;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (parentT is not null) parentT.kids.Remove(this); else EngineHost.roots.Remove(go);
            parentT = p;
            if (p is not null) { p.kids.Add(this); Life.SetAsset(go, p.go.asset); }
            else if (!go.asset) EngineHost.roots.Add(go);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = p is null ? ws : Div(ws, p.lossyScale);
            }
            Life.Changed(go, was);
        }
        public Transform root { get { var t = this; while (t.parentT is not null) t = t.parentT; return t; } }
        public int childCount => kids.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, whereas
        /// Unity throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => kids[index];
        public bool IsChildOf(Transform p) { for (var t = this; t is not null; t = t.parentT) if (ReferenceEquals(t, p)) return true; return false; }
        /// <summary>
        /// A root transform always reports 0 here, whereas Unity gives a root its index among the
        /// roots of its scene.
        /// </summary>
        public int GetSiblingIndex() => parentT is null ? 0 : parentT.kids.IndexOf(this);
        public void SetSiblingIndex(int i)
        {
            // Reordering a root transform does nothing in this stub, whereas Unity moves it among
            // the scene's root objects.
            if (parentT is null) return;
            parentT.kids.Remove(this);
            parentT.kids.Insert(Math.Clamp(i, 0, parentT.kids.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        /// <summary>
        /// Enumeration runs over a copy of the child list, so reparenting children inside a foreach
        /// neither skips nor repeats any of them, unlike Unity's enumerator, which walks the live
        /// children by index.
        /// </summary>
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
        public Transform FindChild(string name) => Find(name);

        // A placeholder (stand-in for a missing prefab or scene) grows a blank child for a missing path.
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                var c = t.kids.FirstOrDefault(k => k.go.name == part);
                if (c is null)
                {
                    if (!t.go.placeholder) return null;
                    c = Placeholder.Child(t.go, part).transform;
                }
                t = c;
            }
            return t;
        }
    }
}
