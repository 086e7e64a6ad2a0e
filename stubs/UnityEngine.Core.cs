// Stand-in for Unity's engine core (UnityEngine): object model, components, lifecycle, Invoke, coroutines, Instantiate/Destroy, Time, Debug, and the host-side frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { Component c = this as Component; return c != null && (object)c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
            set { Component c = this as Component; if (c != null && (object)c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
        }

        // Unity's rule: a destroyed object compares equal to null and converts to false.
        static bool Same(Object a, Object b)
        {
            bool aNull = (object)a == null, bNull = (object)b == null;
            if (aNull && bNull) return true;
            if (bNull) return a.m_destroyed;
            if (aNull) return b.m_destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator ==(Object a, Object b) { return Same(a, b); }
        public static bool operator !=(Object a, Object b) { return !Same(a, b); }
        public static implicit operator bool(Object o) { return (object)o != null && !o.m_destroyed; }
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return Same(this, (Object)other);
        }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Engine.Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!obj) return;
            if (t > 0f) Engine.delayedDestroys.Add(new KeyValuePair<Object, double>(obj, Engine.time + t));
            else if (!Engine.pendingDestroys.Contains(obj)) Engine.pendingDestroys.Add(obj);
        }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component) go = ((Component)target).gameObject;
            if ((object)go == null) return;
            // As Unity: only a root object is kept; another is left to its scene with a warning.
            if ((object)go.transform.m_parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_dontDestroy = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal bool m_activeSelf = true;
        internal string m_tag = "Untagged";
        internal bool m_isAsset;
        internal bool m_dontDestroy;
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            m_name = name;
            m_isAsset = asset;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!asset) Engine.objects.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return m_activeSelf && ((object)m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy); }
        }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, whose setter throws a UnityException
        /// for a tag that is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentRaw(componentType);
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null && !m_isAsset && activeInHierarchy) Engine.AwakeAndEnable(mb);
            return c;
        }

        // Adds without lifecycle (prefab loading, cloning); RequireComponent is honoured.
        internal Component AddComponentRaw(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_transform;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponentRaw(rc.m_Type0);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_gameObject = this;
            m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null && !m_isAsset) Engine.behaviours.Add(mb);
            return c;
        }

        internal void ReplaceTransform(Transform t)
        {
            Transform old = m_transform;
            t.m_gameObject = this;
            t.m_localPosition = old.m_localPosition;
            t.m_localScale = old.m_localScale;
            t.m_localEulerAngles = old.m_localEulerAngles;
            t.m_parent = old.m_parent;
            if ((object)t.m_parent != null) t.m_parent.m_children[t.m_parent.m_children.IndexOf(old)] = t;
            t.m_children.AddRange(old.m_children);
            foreach (Transform ch in t.m_children) ch.m_parent = t;
            m_components[m_components.IndexOf(old)] = t;
            m_transform = t;
            old.m_destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components) if (c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            // The object itself is always searched; its children only when active.
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform ch in m_transform.m_children)
            {
                if (!ch.m_gameObject.activeInHierarchy) continue;
                T found = ch.m_gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_components) if (c is T) list.Add((T)(object)c);
            foreach (Transform ch in m_transform.m_children) ch.m_gameObject.CollectInChildren(list, includeInactive);
        }

        public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, false, null); }
        public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, true, value); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws a
            // UnityException for it.
            foreach (GameObject go in Engine.objects)
                if (!go.m_destroyed && go.m_tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.m_transform; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if ((object)mb == null || m_destroyed || m_gameObject.m_isAsset || !mb.m_awoken || !m_gameObject.activeInHierarchy) return;
                if (value && !mb.m_onEnableCalled) { mb.m_onEnableCalled = true; Engine.Call(mb, "OnEnable"); }
                else if (!value && mb.m_onEnableCalled) { mb.m_onEnableCalled = false; Engine.Call(mb, "OnDisable"); }
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_onEnableCalled;

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Engine.time + time, rate = -1f }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Engine.time + time, rate = repeatRate }); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(e => ReferenceEquals(e.owner, this) && e.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_destroyed || m_gameObject.m_isAsset || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);
        internal Vector3 m_localEulerAngles;

        public Transform parent { get { return m_parent; } }
        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            GameObject go = m_gameObject;
            Vector3 world = position;
            bool was = go.activeInHierarchy;
            Transform oldRoot = this;
            while ((object)oldRoot.m_parent != null) oldRoot = oldRoot.m_parent;
            if ((object)m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if ((object)p != null) p.m_children.Add(this);
            // An object taken out of a DontDestroyOnLoad hierarchy stays there; one put under another root follows it.
            go.m_dontDestroy = (object)p == null && oldRoot.m_gameObject.m_dontDestroy;
            if (worldPositionStays) position = world;
            Engine.ActiveChanged(go, was);
        }

        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform ch in t.m_children) if (ch.m_gameObject.m_name == part) { next = ch; break; }
                if ((object)next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        /// <summary>
        /// A root object always gives 0 here, while Unity returns its position among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() { return (object)m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { if ((object)m_parent != null) SetSiblingIndex(m_parent.m_children.Count - 1); }
        public void SetSiblingIndex(int index)
        {
            // On a root object this does nothing, while Unity reorders it among the scene's root
            // objects.
            if ((object)m_parent == null) return;
            List<Transform> list = m_parent.m_children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        /// <summary>
        /// World position is the sum of the local positions up the parent chain, and parent scale
        /// and rotation are ignored, unlike Unity. For example, a parent at (1, 2, 0) with scale 2
        /// and a child at local (1, 0, 0) give (2, 2, 0) here but (3, 2, 0) in Unity. The setter
        /// inverts the same sum, so SetParent keeps world positions only in this additive sense.
        /// </summary>
        public Vector3 position
        {
            get
            {
                if ((object)m_parent == null) return m_localPosition;
                Vector3 p = m_parent.position;
                return new Vector3(p.x + m_localPosition.x, p.y + m_localPosition.y, p.z + m_localPosition.z);
            }
            set
            {
                if ((object)m_parent == null) { m_localPosition = value; return; }
                Vector3 p = m_parent.position;
                m_localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
            }
        }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 lossyScale
        {
            get
            {
                if ((object)m_parent == null) return m_localScale;
                Vector3 s = m_parent.lossyScale;
                return new Vector3(s.x * m_localScale.x, s.y * m_localScale.y, s.z * m_localScale.z);
            }
        }
        /// <summary>Plain rotation state (degrees), for tweens that shake rotation; no rotation math.</summary>
        public Vector3 localEulerAngles { get { return m_localEulerAngles; } set { m_localEulerAngles = value; } }
        /// <summary>
        /// Forward is always (0, 0, 1) whatever localEulerAngles holds, unlike Unity, which derives
        /// it from the rotation.
        /// </summary>
        public Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// anchoredPosition, sizeDelta, offsetMin and offsetMax are stored independently here. In
        /// Unity they are linked, so setting one of them changes the others.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The size comes from sizeDelta alone and the origin from the pivot, so (100, 50) with
        /// pivot (0.5, 0.5) gives x -50, y -25, width 100, height 50. This matches Unity only when
        /// anchorMin equals anchorMax, because Unity adds the parent's size for stretched anchors.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine("[Log] " + Text(message)); }
        public static void LogWarning(object message) { Fail("[Warning] " + Text(message)); }
        public static void LogError(object message) { Fail("[Error] " + Text(message)); }
        static void Fail(string line) { FrameLoop.Failures.Add(line); Console.Out.WriteLine(line); }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 with no setter, unlike Unity, where fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal double resumeTime;
        internal int resumeFrame;
        internal bool done;
        internal Coroutine() { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    /// <summary>The host's side (not Unity API): the host (a test, the example) drives the frames.</summary>
    public static class FrameLoop
    {
        public static int FrameCount { get; private set; }
        /// <summary>Set by Application.Quit; Step does nothing afterwards, Run/RunUntil stop.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>Exceptions thrown by game callbacks (Awake, Update, Invoke, coroutines, ...); Unity logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>The [Error] and [Warning] lines logged since the launch (exceptions included), as Unity's console shows them.</summary>
        public static readonly List<string> Failures = new List<string>();

        /// <summary>One frame: Time; pending scene switch; Start; Update; due Invoke; coroutines; tweens; end-of-frame destroys.</summary>
        public static void Step(float deltaTime = 0.02f)
        {
            if (QuitRequested) return;
            FrameCount++;
            Time.deltaTime = deltaTime;
            Engine.time += Time.deltaTime;
            SceneManager.SwitchIfPending();
            Engine.RunNextFrame();
            Engine.RunStarts();
            Engine.RunUpdates();
            Engine.RunInvokes();
            Engine.RunCoroutines();
            DG.Tweening.DOTween.Step(Time.deltaTime);
            Engine.RunDestroys();
        }

        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            int steps = (int)Math.Round(seconds / deltaTime);
            for (int i = 0; i < steps && !QuitRequested; i++) Step(deltaTime);
        }

        /// <summary>Steps until done() is true (checked before each frame); false if maxSeconds pass first or the application quits.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds = 60f, float deltaTime = 0.02f)
        {
            int steps = (int)Math.Round(maxSeconds / deltaTime);
            for (int i = 0; i < steps; i++)
            {
                if (done()) return true;
                if (QuitRequested) return false;
                Step(deltaTime);
            }
            return done();
        }

        /// <summary>A new launch: drops every object (no callbacks), the scene (named sceneName), Time, invokes, coroutines,
        /// tweens, sceneLoaded subscribers, cached Resources, PlayerPrefs' in-memory copy (not saved), Application's
        /// host settings (back to defaults) and quit flag, Input. SceneManager.sceneBuilder is kept.</summary>
        public static void Reset(string sceneName = "Boot")
        {
            foreach (GameObject go in Engine.objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.invokes.Clear();
            Engine.coroutines.Clear();
            Engine.nextFrame.Clear();
            Engine.pendingDestroys.Clear();
            Engine.delayedDestroys.Clear();
            Engine.time = 0;
            Time.deltaTime = 0f;
            FrameCount = 0;
            QuitRequested = false;
            Exceptions.Clear();
            Failures.Clear();
            SceneManager.ResetScenes(sceneName);
            Resources.ClearCache();
            PlayerPrefs.DropCache();
            Application.ResetHostSettings();
            DG.Tweening.DOTween.Clear();
            Input.Reset();
        }

        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause(paused) to live behaviours.</summary>
        public static void Pause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }
    }

    /// <summary>Engine internals: registries, lifecycle calls, frame phases, cloning, destroying.</summary>
    internal static class Engine
    {
        internal static double time;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        // Answers of outside services (a sign-in) that arrive on the next frame.
        internal static readonly List<Action> nextFrame = new List<Action>();

        internal static void RunNextFrame()
        {
            List<Action> due = new List<Action>(nextFrame);
            nextFrame.Clear();
            foreach (Action a in due)
            {
                try { a(); } catch (Exception e) { LogException(e); }
            }
        }
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<KeyValuePair<Object, double>> delayedDestroys = new List<KeyValuePair<Object, double>>();
        const double Epsilon = 1e-4;

        internal sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
            internal float rate;
        }

        // ---- reflection calls ----

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        // A method of that name and parameter count declared on the type or a base (private ones too), most derived first.
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == paramCount) { found = m; break; }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { LogException(e); return null; }
        }

        internal static void LogException(Exception e)
        {
            FrameLoop.Exceptions.Add(e);
            Debug.LogError(e.ToString());
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return;
            object r = Invoke(mb, m, null);
            IEnumerator routine = r as IEnumerator;
            if (routine != null && mb && mb.m_gameObject.activeInHierarchy) mb.StartCoroutine(routine);
        }

        internal static void SendMessage(GameObject go, string methodName, bool hasValue, object value)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb == null || mb.m_destroyed) continue;
                    MethodInfo m = null;
                    if (hasValue)
                    {
                        m = FindMethod(mb.GetType(), methodName, 1);
                        if (m != null)
                        {
                            Type pt = m.GetParameters()[0].ParameterType;
                            if (value == null ? pt.IsValueType : !pt.IsInstanceOfType(value)) m = null;
                        }
                        if (m != null) { received = true; Invoke(mb, m, new object[] { value }); continue; }
                    }
                    m = FindMethod(mb.GetType(), methodName, 0);
                    if (m != null) { received = true; Invoke(mb, m, null); }
                }
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // OnApplicationPause / OnApplicationQuit to the behaviours of active scene objects.
        internal static void Broadcast(string name, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.m_destroyed || !mb.m_awoken || !mb.m_gameObject.activeInHierarchy) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
                if (m != null) Invoke(mb, m, arg == null ? null : new object[] { arg });
            }
        }

        // ---- lifecycle ----

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_onEnableCalled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
            {
                mb.m_onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.m_isAsset || go.m_destroyed) return;
            bool now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_destroyed || !go.activeInHierarchy) continue;
                AwakeAndEnable(mb);
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray())
                if (ch.m_gameObject.m_activeSelf && go.activeInHierarchy) Activate(ch.m_gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_destroyed) continue;
                StopCoroutines(mb);
                if (mb.m_onEnableCalled) { mb.m_onEnableCalled = false; Call(mb, "OnDisable"); }
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray())
                if (ch.m_gameObject.m_activeSelf) Deactivate(ch.m_gameObject);
        }

        // ---- frame phases ----

        internal static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.m_started || !mb.m_awoken || mb.m_destroyed || !mb.isActiveAndEnabled) continue;
                    mb.m_started = true;
                    any = true;
                    Call(mb, "Start");
                }
            }
        }

        internal static void RunUpdates()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.m_started || mb.m_destroyed || !mb.isActiveAndEnabled) continue;
                // Update is the only per-frame callback here; FixedUpdate and LateUpdate are never
                // called by Step, unlike Unity.
                MethodInfo m = FindMethod(mb.GetType(), "Update", 0);
                if (m != null) Invoke(mb, m, null);
            }
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e)) continue;
                if (e.owner.m_destroyed) { invokes.Remove(e); continue; }
                if (time + Epsilon < e.due) continue;
                if (e.rate > 0f) e.due += e.rate; else invokes.Remove(e);
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Invoke(e.owner, m, null);
            }
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.m_destroyed) { co.done = true; continue; }
                if (FrameLoop.FrameCount < co.resumeFrame) continue;
                object w = co.waitFor;
                if (w is WaitForSeconds && time + Epsilon < co.resumeTime) continue;
                if (w is Coroutine && !((Coroutine)w).done) continue;
                if (w is AsyncOperation && !((AsyncOperation)w).isDone) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Runs the coroutine until it yields something to wait for (or ends).
        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    // A coroutine waiting on this one (yield return StartCoroutine(...)) goes on at once.
                    foreach (Coroutine waiting in coroutines.ToArray())
                        if (ReferenceEquals(waiting.waitFor, co) && !waiting.done && FrameLoop.FrameCount >= waiting.resumeFrame) Advance(waiting);
                    return;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.resumeFrame = FrameLoop.FrameCount + 1;
                WaitForSeconds w = y as WaitForSeconds;
                if (w != null) co.resumeTime = time + w.m_Seconds;
                return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, mb)) co.done = true;
        }

        internal static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> d in delayedDestroys.ToArray())
            {
                if (time + Epsilon < d.Value) continue;
                delayedDestroys.Remove(d);
                if (!pendingDestroys.Contains(d.Key)) pendingDestroys.Add(d.Key);
            }
            while (pendingDestroys.Count > 0)
            {
                Object o = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // ---- destroying ----

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            if ((object)go != null) { DestroyGameObject(go); return; }
            Component c = obj as Component;
            if ((object)c == null) { obj.m_destroyed = true; return; }
            if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead."); return; }
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null && !c.m_gameObject.m_isAsset)
            {
                if (mb.m_onEnableCalled) { mb.m_onEnableCalled = false; Call(mb, "OnDisable"); }
                if (mb.m_awoken) Call(mb, "OnDestroy");
            }
            c.m_gameObject.m_components.Remove(c);
            Forget(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            if (!go.m_isAsset)
            {
                if (go.activeInHierarchy) Deactivate(go);
                CallOnDestroy(go);
            }
            Transform t = go.m_transform;
            if ((object)t.m_parent != null) t.m_parent.m_children.Remove(t);
            MarkDestroyed(go);
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null && mb.m_awoken && !mb.m_destroyed) Call(mb, "OnDestroy");
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray()) CallOnDestroy(ch.m_gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.m_components) Forget(c);
            foreach (Transform ch in go.m_transform.m_children) MarkDestroyed(ch.m_gameObject);
        }

        static void Forget(Component c)
        {
            c.m_destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb == null) return;
            behaviours.Remove(mb);
            invokes.RemoveAll(e => ReferenceEquals(e.owner, mb));
            StopCoroutines(mb);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if ((object)go != null || (object)comp != null)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                GameObject src = (object)go != null ? go : comp.m_gameObject;
                GameObject clone = CloneTree(src, null, map);
                clone.m_name = src.m_name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                clone.m_transform.m_localPosition = src.m_transform.position;
                if (clone.activeInHierarchy) Activate(clone);
                return (object)go != null ? (Object)clone : (Object)map[comp];
            }
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.m_name = original.m_name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.m_name, false);
            go.m_tag = src.m_tag;
            go.m_activeSelf = src.m_activeSelf;
            if (src.m_transform is RectTransform) go.ReplaceTransform(new RectTransform());
            map[src] = go;
            foreach (Component c in src.m_components)
            {
                Component cc;
                if (c is Transform) cc = go.m_transform;
                else
                {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.m_gameObject = go;
                    go.m_components.Add(cc);
                    if (cc is MonoBehaviour) behaviours.Add((MonoBehaviour)cc);
                    if (c is Behaviour) ((Behaviour)cc).m_enabled = ((Behaviour)c).m_enabled;
                }
                map[c] = cc;
            }
            if ((object)parent != null) { go.m_transform.m_parent = parent; parent.m_children.Add(go.m_transform); }
            foreach (Transform ch in src.m_transform.m_children) CloneTree(ch.m_gameObject, go.m_transform, map);
            return go;
        }

        static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(object);
        }

        static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // Copies what Unity would: for stand-in types every instance field, for game types the serialized ones.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && !IsCoreBase(t); t = t.BaseType)
            {
                bool stub = IsStub(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static bool IsSerializable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            if (IsStub(t)) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null field of a serializable game class stays null in the clone, whereas Unity's
            // serializer gives such a field a new default instance.
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object)
            {
                object mapped;
                return map.TryGetValue(v, out mapped) ? mapped : v;
            }
            if (t.IsValueType || v is string) return v;
            if (v is Delegate) return null;
            object done;
            if (map.TryGetValue(v, out done)) return done;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object item in (IList)v) if (!(item is Delegate)) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (v is IDictionary && t.IsGenericType)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (DictionaryEntry e in (IDictionary)v) copy[e.Key] = CopyValue(e.Value, map);
                return copy;
            }
            if (!IsStub(t) && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            object obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = obj;
            CopyFields(v, obj, map);
            return obj;
        }
    }
}
