// Stand-in for the Unity engine's object model (UnityEngine): game objects, components, the
// messages the engine sends to scripts, coroutines and the frame loop. The engine itself is not
// rebuilt; this is only what the game's scripts call, plus the Engine class that plays the part
// of the player loop for the start (example/) and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public override string ToString() { return name; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = Engine.Copy(source);
            return original is GameObject ? copy as T : copy.GetComponent(original.GetType()) as T;
        }

        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.ActiveObjects().SelectMany(go => go.components.Cast<Object>().Prepend(go)).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every object gets a RectTransform in this stub, while Unity gives a plain Transform
            // to objects outside the UI.
            transform = new RectTransform();
            Attach(transform);
            Engine.roots.Add(transform);
        }

        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy { get { return activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            // Activating an object sends Awake to components that have not had it yet but never
            // sends OnEnable, and deactivating sends nothing; Unity calls OnEnable and OnDisable.
            activeSelf_ = value;
            if (activeInHierarchy) Engine.AwakeTree(this);
        }

        internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            if (activeInHierarchy && !Engine.loading) Engine.SendAwake(c);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.ActiveObjects().Where(go => go.tag == tag).ToArray(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        /// <summary>
        /// Position is a plain world value in this stub, so moving a parent does not move its
        /// children; in Unity the children follow their parent.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public int GetSiblingIndex() { return parent == null ? Engine.roots.IndexOf(this) : parent.children.IndexOf(this); }

        public void SetAsLastSibling()
        {
            List<Transform> list = parent == null ? Engine.roots : parent.children;
            list.Remove(this);
            list.Add(this);
        }

        /// <summary>
        /// worldPositionStays is ignored and no position changes on reparenting. In Unity, true
        /// keeps the world position and false keeps the local values.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Reparent(newParent);
            if (gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
        }

        internal void Reparent(Transform newParent)
        {
            (parent == null ? Engine.roots : parent.children).Remove(this);
            parent = newParent;
            (parent == null ? Engine.roots : parent.children).Add(this);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// The angles are simply added together, while Unity composes the rotation in local space;
        /// the two agree only for turns about a single axis.
        /// </summary>
        public void Rotate(Vector3 euler) { eulerAngles = eulerAngles + euler; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class Canvas : Behaviour { }

    public class SpriteRenderer : Behaviour { public Sprite sprite; }

    /// <summary>There is no sound device here: playing makes no sound.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute;
        public void Play() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// The rect and pivot are ignored, unlike Unity, which cuts the sprite and sets its pivot
        /// from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture.name }; }
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal float resumeAt;
        internal bool done;
    }

    public class YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine) { routine.done = true; }
    }

    /// <summary>
    /// Only None and Escape exist in this stub.
    /// </summary>
    public enum KeyCode { None, Escape }

    /// <summary>
    /// Plays the engine's part: loads a scene, runs frames of a fixed step, presses keys, pauses,
    /// quits and clears the scene. Script code and the database's task continuations all run here,
    /// on this one thread, as on the engine's main thread.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static bool loading;
        internal static readonly FrameScheduler scheduler = new FrameScheduler();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<Transform> Roots { get { return roots.ToList(); } }

        /// <summary>Builds a scene: fields are set first, then Awake runs for every active object.</summary>
        public static void Load(Action build)
        {
            loading = true;
            try { OnMain(build); }
            finally { loading = false; }
            OnMain(() => { foreach (Transform root in roots.ToList()) if (root.gameObject.activeInHierarchy) AwakeTree(root.gameObject); });
        }

        /// <summary>One frame: the input (a tap) first, then Start, Update, coroutines, task continuations, destruction.</summary>
        public static void Frame(Action input = null)
        {
            Time.frameCount++;
            Input.pressed = Input.pressing;
            Input.pressing = KeyCode.None;
            OnMain(() =>
            {
                if (input != null) input();
                List<MonoBehaviour> live = Behaviours().ToList();
                foreach (MonoBehaviour mb in live.Where(m => !m.started))
                    if (mb.isActiveAndEnabled && !mb.destroyed) { mb.started = true; Send(mb, "Start"); }
                foreach (MonoBehaviour mb in live)
                    if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Send(mb, "Update");
                foreach (Coroutine co in coroutines.ToList())
                    if (!co.done && Time.time >= co.resumeAt) Step(co);
                coroutines.RemoveAll(c => c.done);
                scheduler.RunQueued();
                DestroyQueued();
            });
            Input.pressed = KeyCode.None;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / Time.deltaTime); i++) Frame();
        }

        /// <summary>The key counts as released (GetKeyUp) during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.pressing = key; }

        public static void Pause(bool paused) { Frame(() => SendToAll("OnApplicationPause", paused)); if (paused) PlayerPrefs.Save(); }

        public static void Quit()
        {
            OnMain(() => SendToAll("OnApplicationQuit"));
            PlayerPrefs.Save();
        }

        /// <summary>Unloads the scene at once and ends the services' sessions, as when the app starts anew.</summary>
        public static void Clear()
        {
            OnMain(() =>
            {
                destroyQueue.AddRange(roots.Select(r => r.gameObject));
                DestroyQueued();
            });
            coroutines.Clear();
            scheduler.Clear();
            Facebook.Unity.FB.LogOut();
            PhotonNetwork.LeaveRoom();
            PhotonNetwork.OnEventCall = null;
        }

        public static void SendToAll(string method, params object[] args)
        {
            foreach (MonoBehaviour mb in Behaviours().ToList()) Send(mb, method, args);
        }

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            return roots.ToList().SelectMany(r => Tree(r.gameObject)).Where(go => go.activeInHierarchy && !go.destroyed);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject sub in Tree(child.gameObject)) yield return sub;
        }

        static IEnumerable<MonoBehaviour> Behaviours() { return ActiveObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()); }

        internal static void AwakeTree(GameObject go)
        {
            if (loading) return;
            foreach (GameObject sub in Tree(go).Where(g => g.activeInHierarchy).ToList())
                foreach (Component c in sub.components.ToList()) SendAwake(c);
        }

        internal static void SendAwake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
        }

        internal static void Send(Component c, string method, params object[] args)
        {
            MethodInfo m;
            (Type, string) key = (c.GetType(), method + args.Length);
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void Step(Coroutine co)
        {
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
            try
            {
                while (co.stack.Count > 0)
                {
                    IEnumerator top = co.stack.Peek();
                    if (!top.MoveNext()) { co.stack.Pop(); continue; }
                    object current = top.Current;
                    WaitForSeconds wait = current as WaitForSeconds;
                    // Only WaitForSeconds delays a coroutine here. Any other yielded value,
                    // including WaitForFixedUpdate or a returned Coroutine, resumes on the next
                    // frame, while Unity waits for the fixed step or for that coroutine to finish.
                    co.resumeAt = wait != null ? Time.time + wait.seconds - Time.deltaTime / 2 : 0;
                    if (current is IEnumerator nested) co.stack.Push(nested);
                    return;
                }
            }
            catch (Exception e) { Debug.LogError(e); }
            co.done = true;
        }

        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                List<Object> batch = destroyQueue.Distinct().ToList();
                destroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    GameObject go = obj as GameObject;
                    if (go == null || go.destroyed) continue;
                    foreach (GameObject sub in Tree(go).Reverse().ToList())
                    {
                        foreach (Component c in sub.components) { if (c is MonoBehaviour mb && mb.awoken) Send(c, "OnDestroy"); c.destroyed = true; }
                        sub.destroyed = true;
                    }
                    (go.transform.parent == null ? roots : go.transform.parent.children).Remove(go.transform);
                }
            }
        }

        /// <summary>Copies a tree with its components; references inside the tree point at the copies.</summary>
        internal static GameObject Copy(GameObject source)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            foreach (Object made in map.Values.ToList())
                if (made is Component c && !(c is Transform)) Remap(c, map);
            if (copy.activeInHierarchy) AwakeTree(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            go.activeSelf_ = source.activeSelf_;
            go.tag = source.tag;
            map[source] = go;
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)go.transform;
            to.position = from.position; to.localScale = from.localScale; to.sizeDelta = from.sizeDelta; to.anchoredPosition = from.anchoredPosition;
            map[from] = to;
            if (parent != null) to.Reparent(parent);
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                if (clone is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                go.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, to, map);
            return go;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Object o && map.ContainsKey(o)) f.SetValue(c, map[o]);
                    else if (value is Events.UnityEventBase ev) f.SetValue(c, ev.CopyFor(map));
                }
        }

        static void OnMain(Action action)
        {
            Task task = new Task(action);
            task.RunSynchronously(scheduler);
            if (task.IsFaulted) throw task.Exception.InnerException;
        }

        /// <summary>Runs task continuations on the frame loop, never on another thread.</summary>
        internal class FrameScheduler : TaskScheduler
        {
            readonly List<Task> queue = new List<Task>();
            protected override void QueueTask(Task task) { lock (queue) queue.Add(task); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return TryExecuteTask(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToList(); }
            internal void Clear() { lock (queue) queue.Clear(); }

            internal void RunQueued()
            {
                List<Task> batch;
                lock (queue) { batch = queue.ToList(); queue.Clear(); }
                foreach (Task t in batch)
                {
                    TryExecuteTask(t);
                    if (t.IsFaulted) Debug.LogError(t.Exception.InnerException);
                }
            }
        }
    }
}
