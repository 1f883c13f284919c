/*
 * Toggles a frame-rate graph on the main camera. It reacts to a button sequence entered on any
 * player's controller while DPadUp is held, or to AltGr+F9 on the keyboard. The object survives
 * scene loads.
 */
using UnityEngine;
using DentedPixelPerformance;

public class FPSGraphSpawner : MonoBehaviour
{
    int currentSequenceIndex = 0;
    string[] toggleSpawnSequence = {
        "Secondary Menu", "Primary Menu", "Primary Menu", "Primary Menu"
    };
    
    void Awake()
    {
        // Update stays off until the component is enabled from elsewhere.
        enabled = false;
        DontDestroyOnLoad(gameObject);
    }
    
    void Update()
    {
        if (PressureInputManager.AnyPlayer.GetButton("DPadUp"))
        {
            // The four buttons are checked in this fixed order each frame, and the index resets
            // whenever DPadUp is released.
            checkForButton("Submit");
            checkForButton("Cancel");
            checkForButton("Primary Menu");
            checkForButton("Secondary Menu");
            if (currentSequenceIndex >= toggleSpawnSequence.Length)
            {
                toggleFPSGraph();
                currentSequenceIndex = 0;
            }
        }
        else
        {
            currentSequenceIndex = 0;
        }
        
        if (Input.GetKey(KeyCode.AltGr) && Input.GetKeyDown(KeyCode.F9))
        {
            toggleFPSGraph();
        }
    }
    
    void checkForButton(string buttonName)
    {
        if (PressureInputManager.AnyPlayer.GetButtonDown(buttonName))
        {
            // Pressing the expected next button advances the sequence; pressing any other of the
            // four starts it over.
            if (toggleSpawnSequence[currentSequenceIndex] == buttonName)
                ++currentSequenceIndex;
            else
                currentSequenceIndex = 0;
        }
    }
    
    void toggleFPSGraph()
    {
        FPSGraphC existing = Camera.main.GetComponent<FPSGraphC>();
        // A graph that already exists is removed, which makes this method a toggle.
        if (existing != null)
        {
            Destroy(existing);
            return;
        }
        
        existing = Camera.main.gameObject.AddComponent<FPSGraphC>();
        existing.graphPositioning = FPSGraphC.GraphPositioning.BottomRight;
        existing.graphMultiply = 1;
        // The new graph sits bottom right and keeps 180 frames of history.
        existing.frameHistoryLength = 180;
    }
}
