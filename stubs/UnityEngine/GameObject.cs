// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tags, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> mComponents = new List<Component>();
        [NonSerialized] internal Transform mTransform;
        [NonSerialized] internal bool mActiveSelf = true;
        [NonSerialized] internal int mScene;
        [NonSerialized] internal bool mAsset;
        [NonSerialized] string mTag = "Untagged";
        [NonSerialized] int mLayer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            mScene = SceneManager.CurrentHandle;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            AttachTransform(rect ? new RectTransform() : new Transform());
            PlayerLoop.Register(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
                }
            }
        }

        // A shell for Instantiate: no components, no lifecycle.
        internal GameObject(string name, Transform transform, bool active)
        {
            this.name = name;
            mActiveSelf = active;
            mScene = SceneManager.CurrentHandle;
            AttachTransform(transform);
            PlayerLoop.Register(this);
        }

        void AttachTransform(Transform t)
        {
            t.mGameObject = this;
            mTransform = t;
            mComponents.Add(t);
        }

        public Transform transform { get { return mTransform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!mActiveSelf || mDestroyed) return false;
                Transform p = mTransform.mParent;
                return p == null ? !mAsset : p.mGameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get { return mTag; } set { mTag = value ?? "Untagged"; } }

        public int layer { get { return mLayer; } set { mLayer = value; } }

        /// <summary>
        /// An undefined tag just compares unequal in this stub, while Unity logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) { return mTag == tag; }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value || mDestroyed) return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) PlayerLoop.ActivateTree(this);
            else PlayerLoop.DeactivateTree(this);
        }

        // Components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (mDestroyed) return null;
            if (componentType == typeof(Transform)) return null;
            if (componentType == typeof(RectTransform))
            {
                if (mTransform is RectTransform) return null;
                RectTransform rt = new RectTransform();
                rt.mGameObject = this;
                rt.TakeOver(mTransform);
                mComponents[mComponents.IndexOf(mTransform)] = rt;
                mTransform.mDestroyed = true;
                mTransform = rt;
                return rt;
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (need != null && GetComponent(need) == null) AddComponent(need);
                }
            }
            Component c = (Component)PlayerLoop.Create(componentType);
            c.mGameObject = this;
            Cloner.FillLoaded(c);
            mComponents.Add(c);
            if (activeInHierarchy) PlayerLoop.ActivateComponent(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in mTransform.mChildren)
            {
                c = child.mGameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents(type));
            foreach (Transform child in mTransform.mChildren) child.mGameObject.CollectInChildren(type, includeInactive, list);
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                if (!includeInactive && !t.mGameObject.activeInHierarchy) continue;
                Component c = t.mGameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive) { return Cast<T>(GetComponentsInParent(typeof(T), includeInactive)); }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                if (!includeInactive && !t.mGameObject.activeInHierarchy) continue;
                list.AddRange(t.mGameObject.GetComponents(type));
            }
            return list.ToArray();
        }

        static T[] Cast<T>(Component[] all)
        {
            T[] r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = (T)(object)all[i];
            return r;
        }

        // Messages
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            List<Component> all = new List<Component>();
            CollectInChildren(typeof(Transform), false, all);
            bool any = false;
            foreach (Component t in all) any |= t.gameObject.Deliver(methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // Calls the named method on every script of this object; false when none has it.
        internal bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in mComponents.ToArray())
            {
                if (c.mDestroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = Messages.FindWithArg(c.GetType(), methodName, value);
                if (m == null) continue;
                any = true;
                Messages.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value ?? Messages.Default(m.GetParameters()[0].ParameterType) });
            }
            return any;
        }

        // Find
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in PlayerLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy || go.name != first || (rootOnly && go.mTransform.mParent != null)) continue;
                if (slash < 0) return go;
                Transform t = go.mTransform.Find(path.Substring(slash + 1));
                if (t != null && t.mGameObject.activeInHierarchy) return t.mGameObject;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub, while Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in PlayerLoop.AllGameObjects())
            {
                if (go.activeInHierarchy && go.mTag == tag) list.Add(go);
            }
            return list.ToArray();
        }
    }
}
