using UnityEngine;

/// <summary>
/// Base of the game's managers: one live instance, reached through Instance, made on demand.
/// </summary>
public abstract class GenericSingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T mInstance;

    /// <summary>
    /// The live instance; when there is none, a new object named by GetName() is made with it.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType<T>();
            }
            if (mInstance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                T created = go.AddComponent<T>();
                if (mInstance == null)
                {
                    mInstance = created;
                }
                GenericSingletonBehaviour<T> singleton = created as GenericSingletonBehaviour<T>;
                if (singleton != null)
                {
                    go.name = singleton.GetName();
                }
            }
            return mInstance;
        }
    }

    /// <summary>
    /// True when a live instance exists; never makes one.
    /// </summary>
    public static bool hasInstance
    {
        get { return mInstance != null; }
    }

    public virtual string GetName()
    {
        return typeof(T).Name;
    }

    /// <summary>
    /// The first instance to wake registers itself; a later copy finds Instance != this.
    /// </summary>
    protected virtual void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this as T;
        }
    }

    protected void SetInstanceRefToNull()
    {
        mInstance = null;
    }

    protected void ReplaceInstance(T instance)
    {
        mInstance = instance;
    }
}
