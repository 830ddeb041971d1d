// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour: activation, Awake, messages, coroutines,
// and the searches (Find, tags, GetComponent(s)InChildren) that see active objects of the scene only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool asset;
        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Attach(types != null && types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            UnityPlayer.objects.Add(this);
            foreach (var type in types ?? Type.EmptyTypes)
            {
                if (type != null && type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// This stub accepts any string as a tag, whereas Unity throws when code sets a tag that is
        /// not defined in the project.
        /// </summary>
        public string tag { get => tagValue; set => tagValue = value; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Prefabs are assets: out of the scene, never found nor updated.
        internal bool InScene
        {
            get
            {
                var root = transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                return !root.gameObject.asset;
            }
        }

        internal bool Live => !destroyed && activeInHierarchy && InScene;

        public void SetActive(bool value)
        {
            // This stub sends only Awake on activation and nothing on deactivation. Unity also
            // calls OnEnable when an object becomes active and OnDisable when it is deactivated.
            activeSelfValue = value;
            if (value)
            {
                AwakeTree(this);
            }
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            if (component is MonoBehaviour mb)
            {
                UnityPlayer.behaviours.Add(mb);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            FillLists(component);
            Attach(component);
            AwakeTree(this);
            return component;
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.Live)
            {
                return;
            }
            foreach (var component in go.components.ToArray())
            {
                if (component is MonoBehaviour mb && !mb.awoken && component)
                {
                    mb.awoken = true;
                    UnityPlayer.Send(mb, "Awake");
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t && c)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => c is T && c).Cast<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found)
        {
            if (go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, found);
            }
        }

        public static GameObject Find(string name) => UnityPlayer.objects.FirstOrDefault(o => o.Live && o.name == name);

        public static GameObject FindGameObjectWithTag(string tag) => UnityPlayer.objects.FirstOrDefault(o => o.Live && o.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => UnityPlayer.objects.Where(o => o.Live && o.tag == tag).ToArray();

        internal override void DestroyNow()
        {
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (var component in components)
            {
                component.destroyed = true;
            }
            transform.Link(null);
            base.DestroyNow();
            UnityPlayer.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized]
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public string tag { get => owner.tag; }
        public override string name { get => owner.name; set => owner.name = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

        internal override void DestroyNow()
        {
            base.DestroyNow();
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// In this stub, enabled is a plain field, so switching it calls nothing. In Unity, enabled
        /// is a property, and changing it calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This stub starts the coroutine even on an inactive object, whereas Unity refuses to
            // start a coroutine on an inactive object and logs an error.
            var coroutine = new Coroutine(this, routine);
            coroutine.Step();
            if (!coroutine.done)
            {
                UnityPlayer.coroutines.Add(coroutine);
            }
            return coroutine;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; }
    }

    // A coroutine waits a frame on null or a number, the next physics step on WaitForFixedUpdate, game time on
    // WaitForSeconds, an operation until it is done; it stops with its object.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal bool waitsFixed;
        private int resumeFrame;
        private float resumeTime;
        private object waitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (waitsFixed || Time.frameCount < resumeFrame || Time.time < resumeTime)
                {
                    return false;
                }
                return waitOn switch
                {
                    Coroutine c => c.done,
                    AsyncOperation op => op.isDone,
                    _ => true,
                };
            }
        }

        internal void Step()
        {
            waitOn = null;
            waitsFixed = false;
            while (stack.Count > 0)
            {
                // Here only destroying the owner stops the coroutine; in Unity, deactivating the
                // owner's GameObject also stops its coroutines.
                if (!owner)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForFixedUpdate:
                        waitsFixed = true;
                        return;
                    case WaitForSeconds w:
                        resumeTime = Time.time + w.seconds;
                        resumeFrame = Time.frameCount + 1;
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    case Coroutine or AsyncOperation:
                        waitOn = top.Current;
                        resumeFrame = Time.frameCount;
                        if (Ready)
                        {
                            continue;
                        }
                        return;
                    default:
                        resumeFrame = Time.frameCount + 1;
                        return;
                }
            }
            done = true;
        }
    }
}
