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

        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }

        public T[] GetComponentsInParent<T>() { return mGameObject.GetComponentsInParent<T>(); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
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
