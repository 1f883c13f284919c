using UnityEngine;
using System;
using UnityEngine.Events;

/// <summary>
/// A setting row that only fires OnActivate and stores no value.
/// </summary>
public class TriggerSetting : AbstractSetting
{
    [Serializable]
    public class ActivateEvent : UnityEvent
    {
    }

    [SerializeField]
    public ActivateEvent OnActivate;

    public override void UpdateSettingData()
    {
        // Not needed
        // Override with emtpy use so AbstractSetting is happy
    }

    public override void Activate()
    {
        OnActivate.Invoke();
    }


}
