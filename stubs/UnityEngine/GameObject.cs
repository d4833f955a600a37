// Stand-in for UnityEngine's GameObject: components, activation, lookups and messages by name (engine stand-in, see DESIGN.md).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        Transform trans;
        bool selfActive = true;
        bool liveActive;          // active state the life cycle has last seen
        internal bool keepOnLoad;
        internal bool isAsset;    // a Resources template or a layout being built: not in the scene
        string objTag = "Untagged";

        /// <summary>
        /// Any int is accepted here. Unity's layer setter rejects values outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            trans = new Transform();
            trans.owner = this;
            components.Add(trans);
            if (inScene)
            {
                Engine.AddRoot(this);
                liveActive = true;
            }
            else isAsset = true;
        }

        internal List<Component> ComponentList
        {
            get { return components; }
        }

        public Transform transform
        {
            get { return trans; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return objTag; }
            // Any string is stored, and null becomes Untagged. Unity throws when the tag is not
            // defined in the project's tag list.
            set { objTag = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag)
        {
            return objTag == tag;
        }

        public bool activeSelf
        {
            get { return selfActive; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = trans; t != null; t = t.parent)
                {
                    GameObject g = t.gameObject;
                    if (!g.selfActive || g.isAsset) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed) return;
            selfActive = value;
            RefreshActive();
        }

        internal void CopyStateFrom(GameObject src)
        {
            selfActive = src.selfActive;
            objTag = src.objTag;
            layer = src.layer;
            trans.localPosition = src.trans.localPosition;
            trans.localRotation = src.trans.localRotation;
            trans.localScale = src.trans.localScale;
        }

        // Brings this subtree's life cycle in line with activeInHierarchy (Awake/OnEnable or OnDisable).
        internal void RefreshActive()
        {
            if (destroyed) return;
            bool now = activeInHierarchy;
            if (now != liveActive)
            {
                liveActive = now;
                foreach (Component c in components.ToArray())
                {
                    if (!now) Engine.StopCoroutinesOf(c);
                    Behaviour b = c as Behaviour;
                    if (b != null && Alive(b)) RefreshBehaviour(b);
                    if (liveActive != now) return;
                }
            }
            foreach (Transform child in trans.ChildList.ToArray()) child.gameObject.RefreshActive();
        }

        internal void RefreshBehaviour(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null) mb.Refresh(liveActive && activeInHierarchy);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentSilent(componentType);
            Behaviour b = c as Behaviour;
            if (b != null) RefreshBehaviour(b);
            return c;
        }

        internal Component AddComponentSilent(Type componentType)
        {
            // Only the requested type is added. RequireComponent and DisallowMultipleComponent are
            // not honoured here, though Unity's AddComponent applies both.
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            components.Remove(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T && Alive(c)) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && Alive(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T && Alive(c)) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(false));
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy || isAsset) Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            foreach (Component c in go.components) if (c is T && Alive(c)) list.Add((T)(object)c);
            foreach (Transform child in go.trans.ChildList)
            {
                if (Alive(child) && (includeInactive || child.gameObject.selfActive)) Collect(child.gameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = trans; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy && !isAsset) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // ---- lookups ----

        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string path = fromRoot ? name.Substring(1) : name;
            foreach (GameObject go in Engine.AllGameObjects)
            {
                if (go.activeInHierarchy && go.MatchesPath(path, fromRoot)) return go;
            }
            return null;
        }

        internal bool MatchesPath(string path, bool fromRoot)
        {
            string[] parts = path.Split('/');
            Transform t = trans;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.gameObject.name != parts[i]) return false;
                t = t.parent;
            }
            return !fromRoot || t == null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.AllGameObjects)
            {
                // A tag that is not defined gives null in this stub, unlike Unity, which throws.
                if (go.activeInHierarchy && go.objTag == tag) return go;
            }
            return null;
        }

        // ---- messages by method name ----

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = Deliver(methodName, parameter);
            foreach (Transform child in trans.ChildList.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
                    any = true;
                }
            }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool found = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                // Disabled MonoBehaviours are skipped here. Unity's SendMessage and
                // BroadcastMessage still call methods on disabled components of an active object.
                if (mb == null || !Alive(mb) || !mb.enabled) continue;
                MethodInfo m = MonoBehaviour.FindMethod(mb.GetType(), methodName);
                if (m == null) continue;
                found = true;
                MonoBehaviour.CallMethod(mb, m, value);
            }
            return found;
        }
    }
}
