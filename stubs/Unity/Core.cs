// Stand-in for the Unity engine: objects, components, messages, coroutines, transforms and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Host")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b))
            {
                return !Alive(a) && !Alive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : ReferenceEquals(other, null) && !Alive(this);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Unlike Unity, which carries only serialized fields into a clone, Copier copies every
        /// instance field, private ones included, so state set at run time carries over.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is Component component)
            {
                Copier.Copy(component.gameObject, out var map);
                return (T)map[component];
            }
            return (T)(Object)Copier.Copy((GameObject)(Object)original, out _);
        }

        /// <summary>
        /// Destruction takes effect at once here, while Unity delays it to the end of the frame. No
        /// OnDestroy is sent, unlike Unity, and a Transform is only flagged, where Unity refuses to
        /// destroy it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!Alive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.transform.SetParent(null, true);
                go.DestroyTree();
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        bool _active = true;
        Transform _transform;

        public int layer;

        /// <summary>Listing typeof(RectTransform) gives a UI object; the other types are added as components.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            bool rect = Array.IndexOf(types, typeof(RectTransform)) >= 0;
            _transform = rect ? new RectTransform() : new Transform();
            Attach(_transform);
            Engine.Register(this);
            foreach (Type type in types)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public bool activeSelf => _active;

        public bool activeInHierarchy => _active && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Activating sends only Awake to behaviours not yet awoken, and deactivating only stops
        /// coroutines; Unity also sends OnEnable and OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            if (_active == value)
            {
                return;
            }
            _active = value;
            if (value)
            {
                Engine.AwakeTree(this);
            }
            else
            {
                Engine.StopInactiveCoroutines();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is MonoBehaviour && activeInHierarchy)
            {
                Engine.AwakeTree(this);
            }
            return component;
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            if (activeInHierarchy)
            {
                T own = GetComponent<T>();
                if (own != null)
                {
                    return own;
                }
            }
            for (int i = 0; i < _transform.childCount; i++)
            {
                T found = _transform.GetChild(i).gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal void DestroyTree()
        {
            destroyed = true;
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            Engine.Unregister(this);
            foreach (Transform child in _transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so changing it sends no OnEnable or OnDisable, unlike Unity's
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// A coroutine starts here even on an inactive object and runs to its first yield, where
        /// Unity logs an error and does not start it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.done = true;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int resumeFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (waitingOn is AsyncOperation op)
                {
                    if (op.task != null)
                    {
                        try
                        {
                            // Frames are stepped, not timed, so a request is let finish before its coroutine goes on.
                            op.task.Wait(TimeSpan.FromSeconds(15));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return op.isDone;
                }
                if (waitingOn is Coroutine other)
                {
                    return other.done;
                }
                // Any other yielded value, null or a timed wait such as WaitForSeconds alike,
                // resumes on the next frame here; Unity waits out the given time.
                return Engine.frameCount >= resumeFrame;
            }
        }

        /// <summary>Runs the routine up to its next yield; a yielded IEnumerator runs nested.</summary>
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        done = true;
                    }
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                waitingOn = top.Current;
                resumeFrame = Engine.frameCount + 1;
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal System.Threading.Tasks.Task task;

        public bool isDone => task == null || task.IsCompleted;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>World position: the parent's world position plus localPosition.</summary>
        public Vector3 position
        {
            // World position ignores the parent's rotation and scale, which Unity applies through
            // the parent's matrix. rotation is one stored value and is not composed from parents.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, localScale);

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            _parent = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            if (!wasActive && gameObject.activeInHierarchy)
            {
                Engine.AwakeTree(gameObject);
            }
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// These are unlinked fields and anchoredPosition is just localPosition's x and y; in Unity
        /// they depend on the anchors and on each other.
        /// </summary>
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Setting sizeDelta directly matches Unity only when the anchors on that axis coincide.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                sizeDelta.x = size;
            }
            else
            {
                sizeDelta.y = size;
            }
        }
    }

    /// <summary>Deep copy for Instantiate: every field copied, references into the copied hierarchy remapped.</summary>
    static class Copier
    {
        internal static GameObject Copy(GameObject original, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            Engine.AwakeTree(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            bool rect = original.transform is RectTransform;
            GameObject copy = rect ? new GameObject(original.name, typeof(RectTransform)) : new GameObject(original.name);
            copy.layer = original.layer;
            if (!original.activeSelf)
            {
                copy.SetActive(false);
            }
            map[original] = copy;
            map[original.transform] = copy.transform;
            Transform t = copy.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            t.localPosition = original.transform.localPosition;
            t.rotation = original.transform.rotation;
            t.localScale = original.transform.localScale;
            if (original.transform is RectTransform from && t is RectTransform to)
            {
                to.offsetMin = from.offsetMin;
                to.offsetMax = from.offsetMax;
                to.sizeDelta = from.sizeDelta;
            }
            foreach (Component c in original.components)
            {
                if (!(c is Transform))
                {
                    Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(made);
                    map[c] = made;
                }
            }
            foreach (Transform child in original.transform.children)
            {
                CopyTree(child.gameObject, t, map);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour))
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped))
            {
                return mapped;
            }
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array clone = (Array)array.Clone();
                for (int i = 0; i < clone.Length; i++)
                {
                    clone.SetValue(Remap(clone.GetValue(i), map), i);
                }
                return clone;
            }
            return value;
        }
    }

    /// <summary>The host's side of the engine: scenes, frames, input and the objects in the scene.</summary>
    public static class Engine
    {
        static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static bool _building;
        static string _pendingScene;

        public static int frameCount;
        public static bool quitRequested;
        public static string sceneName;

        /// <summary>Exceptions thrown by the game's messages, printed and kept, as Unity logs them and goes on.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        public static void RegisterScene(string name, Action builder)
        {
            _builders[name] = builder;
        }

        /// <summary>The scene's root objects in creation order.</summary>
        public static List<GameObject> Roots()
        {
            return _objects.FindAll(o => o.transform.parent == null);
        }

        /// <summary>Takes an object and its children out of the scene: a prefab gets no messages.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            _objects.Remove(go);
            foreach (Transform child in go.transform.children)
            {
                MakePrefab(child.gameObject);
            }
            return go;
        }

        /// <summary>Destroys the current scene and builds the named one; Awake runs once building ends.</summary>
        public static void LoadScene(string name)
        {
            ClearScene();
            sceneName = name;
            _building = true;
            try
            {
                _builders[name]();
            }
            finally
            {
                _building = false;
            }
            foreach (GameObject go in _objects.ToArray())
            {
                AwakeObject(go);
            }
        }

        static void ClearScene()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                go.DestroyTree();
            }
            _objects.Clear();
            coroutines.Clear();
            _touching.Clear();
        }

        internal static void RequestScene(string name)
        {
            _pendingScene = name;
        }

        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        public static void BeginTouch(Vector2 position)
        {
            Input.touches.Add(new Touch { fingerId = Input.touches.Count, position = position, phase = TouchPhase.Began });
            Input.mousePosition = position;
        }

        public static void ReleaseMouse(Vector2 position)
        {
            Input.mousePosition = position;
            Input.mouseUp = true;
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, triggers, then a pending scene load.</summary>
        public static void Step()
        {
            frameCount++;
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour b in live)
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (Runs(b))
                {
                    Send(b, "Update");
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && (!c.owner || !c.owner.gameObject.activeInHierarchy))
                {
                    c.done = true;
                }
                if (!c.done && c.Ready)
                {
                    c.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && Runs(b))
                {
                    Send(b, "LateUpdate");
                }
            }
            // Triggers are checked after LateUpdate here, while Unity runs physics and its trigger
            // messages before Update.
            Triggers();
            Input.EndFrame();
            if (_pendingScene != null)
            {
                string scene = _pendingScene;
                _pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Clears the scene, input and frame count, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            ClearScene();
            errors.Clear();
            _pendingScene = null;
            quitRequested = false;
            frameCount = 0;
            Input.EndFrame();
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null)
            {
                e = t.InnerException;
            }
            errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            _objects.Remove(go);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (_building || go.isPrefab || !go.activeInHierarchy)
            {
                return;
            }
            AwakeObject(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        static void AwakeObject(GameObject go)
        {
            if (go.isPrefab || go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            }
        }

        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine c in coroutines)
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                }
            }
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in _objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is MonoBehaviour b)
                        {
                            list.Add(b);
                        }
                    }
                }
            }
            return list;
        }

        static void Send(MonoBehaviour target, string message, params object[] args)
        {
            Type type = target.GetType();
            if (!_methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                _methods[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, args);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>Each pair of active sphere colliders that starts to overlap gets OnTriggerEnter on both sides.</summary>
        static void Triggers()
        {
            List<SphereCollider> spheres = new List<SphereCollider>();
            foreach (GameObject go in _objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is SphereCollider s && s.enabled)
                        {
                            spheres.Add(s);
                        }
                    }
                }
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < spheres.Count; i++)
            {
                for (int j = i + 1; j < spheres.Count; j++)
                {
                    SphereCollider a = spheres[i];
                    SphereCollider b = spheres[j];
                    if (a.gameObject == b.gameObject || Vector3.Distance(a.Center, b.Center) >= a.radius + b.radius)
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (!_touching.Contains((a, b)))
                    {
                        entered.Add((a, b));
                    }
                }
            }
            _touching.Clear();
            _touching.UnionWith(now);
            foreach (var (a, b) in entered)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        static void SendTrigger(Collider self, Collider other)
        {
            foreach (Component c in self.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour b && Runs(b))
                {
                    Send(b, "OnTriggerEnter", other);
                }
            }
        }

        /// <summary>
        /// Only enabled sphere colliders can be hit here, while Unity tests every collider.
        /// </summary>
        internal static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default(RaycastHit);
            float best = maxDistance;
            foreach (GameObject go in _objects)
            {
                SphereCollider s = go.activeInHierarchy ? go.GetComponent<SphereCollider>() : null;
                if (s == null || !s.enabled)
                {
                    continue;
                }
                Vector3 toCenter = s.Center - ray.origin;
                float along = Vector3.Dot(toCenter, ray.direction);
                float miss = (toCenter - ray.direction * along).magnitude;
                if (miss > s.radius)
                {
                    continue;
                }
                float distance = along - Mathf.Sqrt(s.radius * s.radius - miss * miss);
                if (distance >= 0 && distance <= best)
                {
                    best = distance;
                    hit = new RaycastHit { collider = s, distance = distance, point = ray.GetPoint(distance) };
                }
            }
            return hit.collider != null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the current frame, like Unity's single-mode load.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }
    }
}
