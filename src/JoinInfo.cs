/*
 * Shows the on-screen prompt telling a player how to join, leave or connect a controller, using
 * localized texts whose key icons follow an input device. A scene panel becomes the static
 * Instance only when join info is available and otherwise disables itself. SetJoinInfo and
 * SetLeaveInfo record the device, and ShowJoinText and Hide then choose which text is visible from
 * that recorded device.
 */
using UnityEngine;

public class JoinInfo : MonoBehaviour
{

    private static JoinInfo instance;
    public static JoinInfo Instance
    {
        get
        {
            return instance;
        }
    }

    public LocalizedText JoinText;
    public LocalizedText LeaveText;
    public LocalizedText ConnectControllerText;

    private KeyTipManager.KeyCategory? currentDevice;

    public static bool JoinInfoAvalible()
    {
        // Join info is unavailable only in endless mode while GameMenuInput.instance also
        // evaluates true.
        return !(GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.EndlessMode && GameMenuInput.instance);
    }

    void Start()
    {
        if (JoinInfoAvalible())
        {
            instance = this;
            // Asks the PC input adapter to refresh the prompt now that Instance points at this
            // panel.
            PlatformPC.InputAdapter.UpdateJoinPrompt();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The availability check runs again on each re-enable, so a panel re-enabled in endless mode
    /// with the game menu present turns itself off again.
    /// </summary>
    void OnEnable()
    {
        if(JoinInfoAvalible())
            instance = this;
        else
            gameObject.SetActive(false);
    }

    public static void ShowJoinText()
    {
        if (Instance != null)
        {
            // With a recorded device the join text replaces the other two texts; with none, the
            // connect-controller prompt is shown instead, but only if it is assigned.
            if (Instance.currentDevice != null)
            {
                Instance.JoinText.gameObject.SetActive(true);

                if(Instance.ConnectControllerText != null)
                {
                    Instance.ConnectControllerText.gameObject.SetActive(false);
                }

                if(Instance.LeaveText != null)
                {
                    Instance.LeaveText.gameObject.SetActive(false);
                }
            }
            else if (Instance.ConnectControllerText != null && Instance.currentDevice == null)
            {
                Instance.ConnectControllerText.gameObject.SetActive(true);
                
                if(Instance.JoinText != null)
                {
                    Instance.JoinText.gameObject.SetActive(false);
                }

                if(Instance.LeaveText != null)
                {
                    Instance.LeaveText.gameObject.SetActive(false);
                }
            }
        }
    }

    public static void Hide()
    {
        if (Instance != null)
        {
            Instance.JoinText.gameObject.SetActive(false);

            if (Instance.ConnectControllerText != null)
            {
                Instance.ConnectControllerText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Set the correct input type for the join text to show
    /// </summary>
    /// <param name="device">The type of input</param>
    public void SetJoinInfo(KeyTipManager.KeyCategory? device)
    {
        // The device is recorded only when the icon manager exists, so without it the previous
        // device and join text stay as they were.
        if(device != null)
        {
            if (GenericSingletonBehaviour<StringToIconManager>.Instance != null)
            {
                currentDevice = device;
                JoinText.SetDeviceForKeyTranslation(device);
                JoinText.UpdateLocalization();
            }
        }
        else
        {
            // Clearing goes through the static Instance, then Hide turns off the join and connect
            // texts while LeaveText keeps its state.
            Instance.currentDevice = null;
            Hide();
        }
    }

    public void SetLeaveInfo(KeyTipManager.KeyCategory? device)
    {
        // Unlike SetJoinInfo, a null device is ignored here, and the device is recorded even when
        // LeaveText is unassigned.
        if (device != null && GenericSingletonBehaviour<StringToIconManager>.Instance != null)
        {
            currentDevice = device;
            if (Instance.LeaveText != null)
            {
                LeaveText.SetDeviceForKeyTranslation(device);
                LeaveText.UpdateLocalization();
            }
        }
    }
}
