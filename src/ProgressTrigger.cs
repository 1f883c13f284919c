using UnityEngine;
using UnityEngine.Events;
using System;

/// <summary>
/// Defines a progress mark on the level to invoke an event.
/// </summary>
public class ProgressTrigger : MonoBehaviour
{
    [Serializable]
    public class ProgressTriggerEvent : UnityEvent
    {

    }
    [SerializeField]
    private ProgressTriggerEvent mOnProgressReached = new ProgressTriggerEvent();

    /// <summary>
    /// Start overwrites this default with the position's y on the sectormap.
    /// </summary>
    private float mProgressThreshold = 2f;
    public float LevelProgress { get { return mProgressThreshold; } }


    // Use this for initialization
    void Start()
    {
         mProgressThreshold = Sectormap.instance.WorldToSectormap(transform.position).y;
        // A position of 0 or less is treated as off the sectormap and throws before the trigger
        // registers, so it never fires.
        if (mProgressThreshold <= 0f)
        {
            throw new System.Exception("ProgressTirgger is not on sectormap!");
        }
        ProgressTriggerManager.Instance.AddProgressTrigger(this);
    }

    public void ProgressReached()
    {
        mOnProgressReached.Invoke();
    }
}
