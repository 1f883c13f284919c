// Stand-in for UnityEngine.Component (Unity engine): a part of a GameObject, forwarding lookups to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mLive;

        public GameObject gameObject { get { return mGameObject; } }

        public Transform transform { get { return mGameObject == null ? null : mGameObject.mTransform; } }

        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

        internal override string GetNameInternal() { return mGameObject == null ? "" : mGameObject.name; }

        internal override void SetNameInternal(string value) { if (mGameObject != null) mGameObject.name = value; }

        public bool CompareTag(string tag) { return mGameObject.CompareTag(tag); }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }

        public Component GetComponent(string type) { return mGameObject.GetComponent(type); }

        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }

        public void GetComponents<T>(List<T> results) { mGameObject.GetComponents(results); }

        public Component[] GetComponents(Type type) { return mGameObject.GetComponents(type); }

        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }

        public Component GetComponentInChildren(Type type) { return mGameObject.GetComponentInChildren(type); }

        public Component GetComponentInChildren(Type type, bool includeInactive) { return mGameObject.GetComponentInChildren(type, includeInactive); }

        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

        public void GetComponentsInChildren<T>(List<T> results) { mGameObject.GetComponentsInChildren(results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { mGameObject.GetComponentsInChildren(includeInactive, results); }

        public Component[] GetComponentsInChildren(Type type) { return mGameObject.GetComponentsInChildren(type); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return mGameObject.GetComponentsInChildren(type, includeInactive); }

        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }

        public T GetComponentInParent<T>(bool includeInactive) { return mGameObject.GetComponentInParent<T>(includeInactive); }

        public Component GetComponentInParent(Type type) { return mGameObject.GetComponentInParent(type); }

        public T[] GetComponentsInParent<T>() { return mGameObject.GetComponentsInParent<T>(); }

        public T[] GetComponentsInParent<T>(bool includeInactive) { return mGameObject.GetComponentsInParent<T>(includeInactive); }

        public Component[] GetComponentsInParent(Type type) { return mGameObject.GetComponentsInParent(type); }

        public Component[] GetComponentsInParent(Type type, bool includeInactive) { return mGameObject.GetComponentsInParent(type, includeInactive); }

        public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }

        public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }

        public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }

        public void SendMessageUpwards(string methodName) { mGameObject.SendMessageUpwards(methodName); }

        public void SendMessageUpwards(string methodName, object value) { mGameObject.SendMessageUpwards(methodName, value); }

        public void SendMessageUpwards(string methodName, SendMessageOptions options) { mGameObject.SendMessageUpwards(methodName, options); }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessageUpwards(methodName, value, options); }

        public void BroadcastMessage(string methodName) { mGameObject.BroadcastMessage(methodName); }

        public void BroadcastMessage(string methodName, object parameter) { mGameObject.BroadcastMessage(methodName, parameter); }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, parameter, options); }
    }

    // Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled.
    public class Behaviour : Component
    {
        [NonSerialized] internal bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value || mDestroyed) return;
                mEnabled = value;
                if (mGameObject != null && mGameObject.activeInHierarchy)
                {
                    if (value) PlayerLoop.EnableBehaviour(this);
                    else PlayerLoop.DisableBehaviour(this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; } }
    }

    // Stand-in for UnityEngine.SendMessageOptions (Unity engine).
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
