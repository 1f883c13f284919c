/*
 * Shows a join or leave prompt whose key icons match the last device that was set. The instance
 * field follows the most recently enabled component and is cleared only when that same component
 * is disabled. The static Show methods do nothing until a device is stored. The Set methods store
 * the device and relocalize their text only when a StringToIconManager exists.
 */
using UnityEngine;

public class MenueJoinInfo : MonoBehaviour
{
    public static MenueJoinInfo instance;

    public LocalizedText JoinText;
    public LocalizedText LeaveText;
    private KeyTipManager.KeyCategory? currentDevice;

    void OnEnable()
    {
        instance = this;
    }

    void OnDisable()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void ShowJoinText()
    {
        // With no stored device the prompt stays unchanged, so there is never a text without a
        // device.
        if (instance != null && instance.currentDevice.HasValue)
        {
            instance.JoinText.gameObject.SetActive(true);
            instance.LeaveText.gameObject.SetActive(false);
        }
    }

    public static void ShowLeaveText()
    {
        if (instance != null && instance.currentDevice.HasValue)
        {
            instance.JoinText.gameObject.SetActive(false);
            instance.LeaveText.gameObject.SetActive(true);
        }
    }

    public static void Hide()
    {
        if (instance != null)
        {
            instance.JoinText.gameObject.SetActive(false);
            instance.LeaveText.gameObject.SetActive(false);
        }
    }

    public void SetIngameJoinInfo(KeyTipManager.KeyCategory? device)
    {
        if (device.HasValue)
        {
            if (GenericSingletonBehaviour<StringToIconManager>.Instance != null)
            {
                this.currentDevice = device;
                JoinText.SetDeviceForKeyTranslation(device);
                JoinText.UpdateLocalization();
            }
        }
        else
        {
            // Clearing the device makes later Show calls do nothing until a device is set again.
            instance.currentDevice = null;
            Hide();
        }
    }

    public void SetIngameLeaveInfo(KeyTipManager.KeyCategory? device)
    {
        // A null device leaves both the stored device and the leave text unchanged; this differs
        // from the join method.
        if (device.HasValue && GenericSingletonBehaviour<StringToIconManager>.Instance != null)
        {
            this.currentDevice = device;
            LeaveText.SetDeviceForKeyTranslation(device);
            LeaveText.UpdateLocalization();
        }
    }
}
