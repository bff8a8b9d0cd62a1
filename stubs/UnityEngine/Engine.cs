// Stand-in for the Unity engine (UnityEngine.dll): the player loop. The host program calls
// Engine.Frame once a frame; it runs Start, Update, Invoke timers, coroutines, LateUpdate,
// end-of-frame coroutines and the deferred destroys, in the engine's order. An exception thrown
// in a message is logged and the frame goes on, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Runs one frame of <paramref name="deltaTime"/> unscaled seconds.</summary>
        public static void Frame(float deltaTime = 1f / 30f)
        {
            // Each frame runs no FixedUpdate or physics step, unlike Unity's player loop, and time
            // advances by exactly the deltaTime given, which defaults to a thirtieth of a second.
            Time.Advance(deltaTime);
            List<MonoBehaviour> live = LiveBehaviours();
            foreach (MonoBehaviour mb in live)
                if (IsRunning(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in live)
                if (IsRunning(mb) && mb.started) Call(mb, "Update");
            foreach (MonoBehaviour mb in live)
                if (IsRunning(mb)) RunInvokes(mb);
            foreach (MonoBehaviour mb in live) StepCoroutines(mb, false);
            foreach (MonoBehaviour mb in live)
                if (IsRunning(mb) && mb.started) Call(mb, "LateUpdate");
            foreach (MonoBehaviour mb in live) StepCoroutines(mb, true);
            FlushDestroyed();
        }

        /// <summary>Sends OnApplicationFocus(focus) to every live behaviour, as the engine does when the app gains or loses focus.</summary>
        public static void Focus(bool focus)
        {
            Application.isFocused = focus;
            foreach (MonoBehaviour mb in LiveBehaviours()) Call(mb, "OnApplicationFocus", focus);
        }

        /// <summary>Sends OnApplicationQuit, then destroys the scene.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in LiveBehaviours()) Call(mb, "OnApplicationQuit");
            Reset();
        }

        /// <summary>Destroys every object of the scene at once and forgets the registered assets.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) go.DestroyNow();
            roots.Clear();
            destroyQueue.Clear();
            Resources.Clear();
        }

        public static GameObject[] RootObjects() { return roots.ToArray(); }

        static bool IsRunning(Behaviour b) { return !b.destroyed && b.enabled && b.awoken && b.gameObject != null && b.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Walk(root, false))
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Walk(root, true)) yield return go;
        }

        internal static List<GameObject> Walk(GameObject go, bool includeInactive)
        {
            var list = new List<GameObject>();
            WalkInto(go, includeInactive, list);
            return list;
        }
        static void WalkInto(GameObject go, bool includeInactive, List<GameObject> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.Add(go);
            foreach (Transform c in go.transform.children.ToArray()) WalkInto(c.gameObject, includeInactive, list);
        }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }
        static void FlushDestroyed()
        {
            Object[] list = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in list) o.DestroyNow();
        }

        internal static void Awaken(Component c)
        {
            var b = c as Behaviour;
            if (b == null || b.awoken) return;
            b.awoken = true;
            if (b is MonoBehaviour mb) Call(mb, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
        }
        internal static void Enable(Behaviour b)
        {
            if (b.enabledCalled) return;
            b.enabledCalled = true;
            if (b is MonoBehaviour mb) Call(mb, "OnEnable");
        }
        internal static void Disable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            if (b is MonoBehaviour mb) Call(mb, "OnDisable");
        }
        internal static void Destroying(Behaviour b, bool wasActive)
        {
            if (b.destroyed) return;
            if (b is MonoBehaviour mb) mb.StopAllCoroutines();
            if (wasActive) Disable(b);
            if (b.awoken && b is MonoBehaviour m) Call(m, "OnDestroy");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (GameObject g in Walk(go, true))
            {
                if (nowActive && !g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b == null || b.destroyed) continue;
                    if (nowActive)
                    {
                        if (!b.awoken) Awaken(b);
                        else if (b.enabled) Enable(b);
                    }
                    else
                    {
                        if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                        Disable(b);
                    }
                }
            }
        }

        /// <summary>Calls a message method (any visibility, none or one parameter); an exception is logged.</summary>
        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            Type type = mb.GetType();
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    foreach (MethodInfo candidate in t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly))
                        if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && !mb.destroyed && mb.gameObject != null && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        static void RunInvokes(MonoBehaviour mb)
        {
            if (mb.invokes.Count == 0) return;
            foreach (KeyValuePair<string, float> p in mb.invokes.ToArray())
            {
                if (Time.time < p.Value) continue;
                mb.invokes.Remove(p);
                Call(mb, p.Key);
            }
        }

        static void StepCoroutines(MonoBehaviour mb, bool endOfFrame)
        {
            if (mb.coroutines.Count == 0) return;
            foreach (Coroutine co in mb.coroutines.ToArray())
            {
                if (co.done) continue;
                if (mb.destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy) { mb.StopAllCoroutines(); return; }
                if (co.Ready(endOfFrame)) co.Step();
            }
            mb.coroutines.RemoveAll(c => c.done);
        }

        internal static Transform TransformOf(Object o)
        {
            if (o is GameObject go) return go.transform;
            if (o is Component c) return c.transform;
            return null;
        }

        // ---- Instantiate ----

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", AnyInstance);

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // The copy is a shallow MemberwiseClone, so arrays, lists and other reference
                // fields stay shared with the original, unlike Unity's Instantiate, which gives
                // the copy its own serialized data.
                var copy = (Object)memberwiseClone.Invoke(original, null);
                if (copy is Texture2D tex) tex.SetPixels32(tex.GetPixels32());
                // The copy keeps the original's name here, while Unity appends "(Clone)" to every
                // instantiated object.
                copy.name = original.name;
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
                if (p.Key is Component src && !(src is Transform)) CopyFields(src, (Component)p.Value, map);
            bool active = srcGo.activeSelfFlag;
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            clone.activeSelfFlag = active;
            if (active && clone.activeInHierarchy) ActivationChanged(clone, true);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false);
            go.activeSelfFlag = false;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            CopyTransform(src.transform, go.transform);
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.activeSelfFlag = child.gameObject.activeSelfFlag;
                childClone.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyTransform(Transform src, Transform dst)
        {
            dst.localPosition = src.localPosition;
            dst.localRotation = src.localRotation;
            dst.localScale = src.localScale;
            if (src is RectTransform s && dst is RectTransform d)
            {
                d.anchorMin = s.anchorMin; d.anchorMax = s.anchorMax; d.pivot = s.pivot;
                d.sizeDelta = s.sizeDelta; d.offsetMin = s.offsetMin; d.offsetMax = s.offsetMax;
            }
        }

        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        /// <summary>Copies what the engine serializes: every field of the engine's own components, public and [SerializeField] fields of the game's; references into the cloned tree are remapped.</summary>
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb && dst is Behaviour db) SetEnabledSilently(db, sb.enabled);
            for (Type t = src.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static void SetEnabledSilently(Behaviour b, bool value)
        {
            typeof(Behaviour).GetField("enabledFlag", AnyInstance).SetValue(b, value);
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) { object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            Type type = value.GetType();
            if (type.IsSerializable && !type.IsPrimitive && !type.IsEnum && type.Assembly != typeof(object).Assembly)
            {
                // A [Serializable] class or struct of the game is serialized by value, references inside remapped.
                object copy = Activator.CreateInstance(type, true);
                foreach (FieldInfo f in type.GetFields(AnyInstance))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
                        f.SetValue(copy, CopyValue(f.GetValue(value), map));
                return copy;
            }
            // Other values, such as a Dictionary or a HashSet, are shared by reference with the
            // original. Unity does not serialize these types, so in Unity the clone keeps whatever
            // its own field initializer created.
            return value;
        }
    }
}
