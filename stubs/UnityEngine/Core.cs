// Stand-in for the Unity engine: objects, game objects, components and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int id = nextId++;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        /// <summary>
        /// Two distinct objects that are both destroyed compare equal here. Unity compares two
        /// non-null references by instance, so they stay unequal.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (!Alive(a) && !Alive(b)) return true;
            return false;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t > 0) Player.After(t, () => DestroyNow(obj));
            else Player.EndOfFrame(() => DestroyNow(obj));
        }
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Any game object is handled by moving its whole root to the kept scene. Unity only
            // accepts a root object or a component on one, and warns otherwise.
            if (go) go.transform.root.gameObject.scene = Scene.dontDestroy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components on active game objects are searched. Asking for GameObject or
            // ScriptableObject therefore gives an empty array here, while Unity returns the loaded
            // objects of that type.
            return GameObject.AllRoots().SelectMany(r => r.GetComponentsInChildren<Component>()).OfType<T>().ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var t = ((original as GameObject)?.transform ?? (original as Component)?.transform);
            return (T)(worldPositionStays ? Clone(original, parent, true, t.position, t.rotation) : Instantiate((Object)original, parent));
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

        static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // The copy is shallow, so lists, arrays and nested objects are shared with the
                // original. Unity's serializer gives the clone its own copies of serialized data.
                var copy = (Object)original.MemberwiseClone();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var clone = srcGo.CloneTree(map, parent);
            clone.name = srcGo.name + "(Clone)";
            if (placed)
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }
            foreach (var pair in map) (pair.Value as Component)?.RemapFields(map);
            clone.Awaken();
            return original is Component ? map[original] : clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool placeholder, isAsset;
        // On a placeholder: the child names its Find does not make (its prefab's "-NAME" lines).
        internal HashSet<string> absent;
        internal Scene sceneValue;
        internal static readonly List<GameObject> roots = new List<GameObject>();

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            sceneValue = SceneManager.loadingScene ?? SceneManager.GetActiveScene();
            AttachTransform(new Transform());
            if (register) roots.Add(this);
        }
        internal void AttachTransform(Transform tr)
        {
            if (components.Count > 0 && components[0] is Transform old) components.Remove(old);
            tr.owner = this;
            components.Insert(0, tr);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return !destroyed && activeSelfValue && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy); } }
        public int layer { get; set; }
        public Scene scene
        {
            get { return transform.root.gameObject.sceneValue; }
            internal set { sceneValue = value; }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            var before = activeInHierarchy;
            activeSelfValue = value;
            if (before != activeInHierarchy) ActivationChanged(activeInHierarchy);
        }
        internal void ActivationChanged(bool nowActive)
        {
            foreach (var go in transform.SelfAndDescendants().Select(t => t.gameObject).ToList())
            {
                if (go != this && !go.activeSelfValue) continue;
                foreach (var c in go.components.ToList())
                {
                    if (!(c is Behaviour b)) continue;
                    if (nowActive)
                    {
                        b.CallAwake();
                        if (b.enabled) b.CallEnable();
                    }
                    else if (b.enabled) b.CallDisable();
                }
            }
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform)) return transform.BecomeRect();
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            c.NewEvents();
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (var rt in req.types)
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (activeInHierarchy && c is Behaviour b)
            {
                b.CallAwake();
                if (b.enabled) b.CallEnable();
            }
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b && b.enabled && activeInHierarchy) b.CallDisable();
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (c is Behaviour bb && bb.awoken) bb.Call("OnDestroy");
            components.Remove(c);
            c.destroyed = true;
        }

        // Bundle objects stand for art that is not here: a missing stand-in component is added on request.
        internal static bool IsStandInType(Type t)
        {
            return !t.IsAbstract && !t.IsInterface && (t.Assembly == typeof(Object).Assembly || t.Namespace == "DragonBones");
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            if (placeholder && IsStandInType(type)) return AddComponent(type);
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var t in transform.SelfAndDescendants())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        }
        /// <summary>
        /// Inactive game objects are searched too. Unity's GetComponentInParent without
        /// includeInactive passes over components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in components.ToList())
            {
                var m = Component.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                found = true;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            var path = name.TrimStart('/');
            var first = path.Split('/')[0];
            foreach (var r in AllRoots())
            {
                if (!r.activeInHierarchy || r.name != first) continue;
                var t = first == path ? r.transform : r.transform.FindExisting(path.Substring(first.Length + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            if (!path.Contains('/'))
                foreach (var r in AllRoots())
                    foreach (var t in r.transform.SelfAndDescendants())
                        if (t.name == path && t.gameObject.activeInHierarchy) return t.gameObject;
            return null;
        }
        internal static List<GameObject> AllRoots() { roots.RemoveAll(r => r.destroyed); return roots.ToList(); }

        internal void DestroyTree()
        {
            if (destroyed) return;
            if (activeInHierarchy)
                foreach (var t in transform.SelfAndDescendants().Reverse().ToList())
                    foreach (var c in t.gameObject.components.OfType<Behaviour>().ToList())
                        if (c.enabled && t.gameObject.activeInHierarchy) c.CallDisable();
            foreach (var t in transform.SelfAndDescendants().Reverse().ToList())
            {
                foreach (var c in t.gameObject.components.ToList())
                {
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    if (c is Behaviour b && b.awoken) b.Call("OnDestroy");
                    c.destroyed = true;
                }
                t.gameObject.destroyed = true;
            }
            transform.parent?.children.Remove(transform);
            roots.Remove(this);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            var go = new GameObject(name, parent == null);
            go.placeholder = placeholder;
            go.absent = absent;
            go.layer = layer;
            go.activeSelfValue = activeSelfValue;
            map[this] = go;
            var tr = (Transform)transform.CloneComponent(go);
            go.AttachTransform(tr);
            tr.parentValue = parent;
            parent?.children.Add(tr);
            map[transform] = tr;
            foreach (var c in components.Skip(1))
            {
                var cc = c.CloneComponent(go);
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.children) child.gameObject.CloneTree(map, tr);
            return go;
        }

        // Awake and OnEnable for a tree that just became live (Instantiate, bundle load).
        internal void Awaken()
        {
            if (!activeInHierarchy) return;
            foreach (var t in transform.SelfAndDescendants().ToList())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList())
                {
                    b.CallAwake();
                    if (b.enabled) b.CallEnable();
                }
            }
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        // As Unity's serializer: a new instance that gets the engine's own state and the script's
        // public and [SerializeField] fields (lists and arrays copied), and fresh events.
        internal Component CloneComponent(GameObject newOwner)
        {
            var c = (Component)Activator.CreateInstance(GetType(), true);
            c.owner = newOwner;
            foreach (var f in Fields())
            {
                bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
                if (f.IsInitOnly || !(engine || f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                var v = f.GetValue(this);
                if (v is Array a) v = a.Clone();
                else if (v is IList && v.GetType().IsGenericType) v = Activator.CreateInstance(v.GetType(), v);
                // Any other reference value, such as an instance of a [Serializable] class or the
                // elements inside a copied list, stays shared with the original. Unity's
                // serializer copies those as well.
                f.SetValue(c, v);
            }
            if (c is Behaviour b) b.ResetState();
            if (c is Transform t) t.children = new List<Transform>();
            c.NewEvents();
            return c;
        }
        IEnumerable<FieldInfo> Fields()
        {
            for (var t = GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.Name != nameof(owner)) yield return f;
        }
        // Unity's serializer gives each component its own instance of every serialized event.
        internal void NewEvents()
        {
            foreach (var f in Fields())
                if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) && (f.GetValue(this) != null || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    f.SetValue(this, Activator.CreateInstance(f.FieldType));
        }
        internal void RemapFields(Dictionary<Object, Object> map)
        {
            foreach (var f in Fields())
                if (!f.IsInitOnly && typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(this) is Object o && map.TryGetValue(o, out var n))
                    f.SetValue(this, n);
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken, started, enabledCalled;
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (owner == null || !owner.activeInHierarchy) return;
                if (value) CallEnable(); else CallDisable();
            }
        }
        public bool isActiveAndEnabled { get { return enabledValue && owner != null && owner.activeInHierarchy && !destroyed; } }
        internal void ResetState() { awoken = started = enabledCalled = false; }

        internal void Call(string method, object arg = null)
        {
            var m = FindMethod(GetType(), method);
            if (m == null) return;
            try { m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        internal void CallAwake() { if (awoken) return; awoken = true; Player.Register(this); Call("Awake"); }
        internal void CallEnable() { if (enabledCalled || destroyed) return; enabledCalled = true; Call("OnEnable"); }
        internal void CallDisable() { if (!enabledCalled) return; enabledCalled = false; Call("OnDisable"); }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<(string method, float time)> invokes = new List<(string, float)>();

        /// <summary>
        /// On an inactive game object the first step only marks the coroutine done, with no
        /// message. Unity logs an error and does not start the coroutine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)FindMethod(GetType(), methodName).Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.done = true; coroutines.Remove(routine); } }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.Where(c => c.Runs(routine)).ToList()) StopCoroutine(c); }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; coroutines.Clear(); }

        public void Invoke(string methodName, float time) { invokes.Add((methodName, Time.time + time)); }
        public void CancelInvoke() { invokes.Clear(); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }

        internal void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(inv);
                Call(inv.method);
            }
        }
    }

    /// <summary>
    /// Unity makes scriptable objects with CreateInstance and calls Awake, OnEnable, OnDisable and
    /// OnDestroy on them; this stub has neither.
    /// </summary>
    public class ScriptableObject : Object { }

    /// <summary>
    /// Unity also has a three-type constructor, which this stub lacks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    /// <summary>
    /// The limits are dropped here. Unity keeps them in public min and max fields, and in both they
    /// bound only the inspector, not values assigned in code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}

namespace UnityEngine.Serialization
{
    /// <summary>
    /// The old name is dropped, unlike Unity, which keeps it in an oldName property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
