// Stand-in for the Unity engine (UnityEngine): GameObjects, components, transforms, coroutines
// and the frame loop, enough for the app's scripts to run. Not the real engine; nothing renders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>Deferred to the end of the frame, as in the engine.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Takes only a GameObject, where Unity's Instantiate also clones a lone component or any
        /// other Object and has a generic form that keeps the original's type.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => Engine.Clone(original);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.Clone(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.Find<T>().FirstOrDefault();

        internal Object Copy() => (Object)MemberwiseClone();

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object obj ? this == obj : !this && other == null;
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in components.Where(type => type != typeof(RectTransform)))
                Add((Component)Activator.CreateInstance(type));
            Engine.roots.Add(transform);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag: unlike Unity, no OnEnable or OnDisable is sent to the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => active = value;

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!active) return default;
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        /// <summary>Active objects of the live scene only.</summary>
        public static GameObject Find(string name) =>
            Engine.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>The inspector's check box: a disabled behaviour gets no Start or Update.</summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs at once up to the first yield, then after Update of each later frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this };
            coroutine.stack.Push(routine);
            Engine.coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal bool done;
    }

    public class AsyncOperation
    {
        internal volatile bool done;
        public bool isDone => done;
    }

    public enum Space { World, Self }

    /// <summary>Holds its own position and rotation; a parent moves no child.</summary>
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Detach();
                parentTransform = value;
                (value == null ? Engine.roots : value.children).Add(this);
            }
        }

        /// <summary>Out of its parent's children, or out of the scene's roots.</summary>
        internal void Detach() => (parentTransform == null ? Engine.roots : parentTransform.children).Remove(this);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            rotation = relativeTo == Space.World ? turn * rotation : rotation * turn;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    /// <summary>No anchors: sizeDelta is the size, position the centre in screen pixels.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
        /// <summary>
        /// Always placed at the origin, whereas Unity's rect starts at minus the pivot times the
        /// size, so (-50, -25) for a 100 by 50 rect with a centred pivot.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    /// <summary>The host's side of the engine: scenes, frames, input, and the settings of the stand-in.</summary>
    public static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static List<Touch> touches = new List<Touch>();
        internal static int activeScene = -1, sceneToLoad = -1;
        static string prefsFile = "playerprefs.json";
        static readonly Dictionary<Type, (MethodInfo start, MethodInfo update)> messages = new Dictionary<Type, (MethodInfo, MethodInfo)>();

        /// <summary>Every line that Debug.Log wrote, in order.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Where a web request goes: a base address on this machine, or null for the address as given.</summary>
        public static string ServerBase;
        public static bool QuitRequested;
        public const float ScreenWidth = 1920, ScreenHeight = 1080;

        /// <summary>The player preferences as they are now, saved or not.</summary>
        public static IReadOnlyDictionary<string, string> Prefs => PlayerPrefs.Data;

        public static string PrefsFile { get => prefsFile; set { prefsFile = value; PlayerPrefs.data = null; } }

        /// <summary>Forgets every scene and object, for a fresh start of the app.</summary>
        public static void Reset()
        {
            foreach (Transform root in roots.ToList()) Kill(root.gameObject);
            roots.Clear(); scenes.Clear(); coroutines.Clear(); nextFrame.Clear(); destroyQueue.Clear(); touches.Clear();
            activeScene = sceneToLoad = -1;
            QuitRequested = false;
            PlayerPrefs.data = null;
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = true;
            Input.mousePosition = default;
        }

        /// <summary>Registers a scene in build order; build makes its objects.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        internal static int SceneIndex(string name) => scenes.FindIndex(scene => scene.name == name);

        /// <summary>Loads the first scene at once, as the player does at launch.</summary>
        public static void LoadFirstScene() { sceneToLoad = 0; LoadPendingScene(); }

        /// <summary>An asset, such as a prefab: kept out of the live scene.</summary>
        public static GameObject Asset(GameObject go) { go.transform.Detach(); go.transform.parentTransform = null; return go; }

        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void SetTouches(params Touch[] current) => touches = current.ToList();
        public static void SetPointer(Vector3 position) => Input.mousePosition = position;

        /// <summary>Whether a coroutine, a scene load, a deferred call or a Start is still to run.</summary>
        public static bool Busy => coroutines.Count > 0 || sceneToLoad >= 0 || nextFrame.Count > 0 || Find<MonoBehaviour>().Any(b => b.enabled && !b.started);

        /// <summary>Runs frames until nothing is pending, for at most the given time.</summary>
        public static void RunUntilIdle(double seconds = 20)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            bool busy;
            do
            {
                Frame();
                busy = Busy;
                if (busy) System.Threading.Thread.Sleep(1);
            } while (busy && DateTime.UtcNow < end);
        }

        public static void Frame()
        {
            List<Coroutine> running = coroutines.ToList();
            List<Action> calls = nextFrame.ToList();
            nextFrame.Clear();
            foreach (Action call in calls) Guard(call);
            // Only Start and Update are sent, found by reflection; Unity also sends Awake,
            // OnEnable, LateUpdate, OnDestroy and other messages, which no script gets here.
            List<MonoBehaviour> behaviours = Find<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, Messages(behaviour).start);
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b && b.gameObject.activeInHierarchy))
                Send(behaviour, Messages(behaviour).update);
            foreach (Coroutine coroutine in running) Step(coroutine);
            foreach (UI.LayoutGroup layout in Find<UI.LayoutGroup>().Where(l => l.enabled))
                Guard(() =>
                {
                    layout.CalculateLayoutInputHorizontal();
                    layout.SetLayoutHorizontal();
                    layout.CalculateLayoutInputVertical();
                    layout.SetLayoutVertical();
                });
            keysDown.Clear();
            foreach (Object obj in destroyQueue.ToList())
            {
                if (obj is GameObject go) Kill(go);
                else if (obj is Component component && component.gameObject.components.Remove(component)) component.destroyed = true;
            }
            destroyQueue.Clear();
            LoadPendingScene();
        }

        static void LoadPendingScene()
        {
            if (sceneToLoad < 0) return;
            foreach (Transform root in roots.ToList()) Kill(root.gameObject);
            activeScene = sceneToLoad;
            sceneToLoad = -1;
            scenes[activeScene].build();
        }

        static void Kill(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList()) Kill(child.gameObject);
            go.transform.Detach();
            go.destroyed = true;
            foreach (Component component in go.components) component.destroyed = true;
            coroutines.RemoveAll(c => ReferenceEquals(c.owner.gameObject, go));
        }

        internal static void Step(Coroutine coroutine)
        {
            // A coroutine ends early only when its owner is destroyed; in Unity, deactivating the
            // owner's GameObject also stops it, but here it keeps running.
            if (coroutine.done || !coroutine.owner) return;
            // Only an AsyncOperation or a Coroutine holds the routine back; any other yielded
            // value, such as one that in Unity waits some seconds or for the end of the frame,
            // resumes it at the next frame.
            if (coroutine.waitingOn is AsyncOperation op && !op.isDone) return;
            if (coroutine.waitingOn is Coroutine inner && !inner.done) return;
            coroutine.waitingOn = null;
            try
            {
                while (coroutine.stack.Count > 0)
                {
                    IEnumerator top = coroutine.stack.Peek();
                    if (!top.MoveNext()) { coroutine.stack.Pop(); continue; }
                    if (top.Current is IEnumerator nested) { coroutine.stack.Push(nested); continue; }
                    coroutine.waitingOn = top.Current;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.Log("Exception: " + e);
            }
            coroutine.done = true;
            coroutines.Remove(coroutine);
        }

        static (MethodInfo start, MethodInfo update) Messages(MonoBehaviour behaviour)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue(type, out var found))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                messages[type] = found = (type.GetMethod("Start", flags, null, Type.EmptyTypes, null), type.GetMethod("Update", flags, null, Type.EmptyTypes, null));
            }
            return found;
        }

        static void Send(MonoBehaviour behaviour, MethodInfo method)
        {
            if (method != null) Guard(() => method.Invoke(behaviour, null));
        }

        /// <summary>An exception in a script is logged and the frame goes on, as in the player.</summary>
        public static void Guard(Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.Log("Exception: " + ((e as TargetInvocationException)?.InnerException ?? e)); }
        }

        /// <summary>Every object of the live scene, active or not, parents before children.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<Transform>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                Transform transform = stack.Pop();
                yield return transform.gameObject;
                for (int i = transform.children.Count - 1; i >= 0; i--) stack.Push(transform.children[i]);
            }
        }

        /// <summary>Components of active objects of the live scene.</summary>
        internal static IEnumerable<T> Find<T>() =>
            SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToList();

        /// <summary>Instantiate: the hierarchy and its components copied, references inside it pointed at the copies, each event new.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, copies);
            roots.Add(copy.transform);
            copy.name = original.name + "(Clone)";
            foreach (Component component in copies.Values.OfType<Component>())
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(component);
                        if (value is Object obj && copies.TryGetValue(obj, out Object mapped)) field.SetValue(component, mapped);
                        else if (value is UnityEvent) field.SetValue(component, Activator.CreateInstance(value.GetType()));
                    }
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = (GameObject)original.Copy();
            copies[original] = copy;
            copy.components = new List<Component>();
            foreach (Component component in original.components)
            {
                // Every field is copied as it stands, private and unserialized ones too, while
                // Unity copies only serialized fields and gives the rest fresh values; a list or
                // array field here ends up shared between original and copy.
                var part = (Component)component.Copy();
                if (part is MonoBehaviour behaviour) behaviour.started = false;
                if (part is Transform transform) { transform.children = new List<Transform>(); transform.parentTransform = null; }
                copies[component] = copy.Add(part);
            }
            foreach (Transform child in original.transform.children)
                CloneTree(child.gameObject, copies).transform.parent = copy.transform;
            return copy;
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() { foreach (Action call in listeners.ToList()) call(); }
    }
}
