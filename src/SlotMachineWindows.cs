/*
 * Coordinates four reels as one machine. Init creates the reels and wires each reel's state
 * callback into this object. StartWindows queues all reels to start one after another, and
 * StopWindows queues them to stop; Update works through both queues and bends the spin sound's
 * pitch along curves. A reel's SpinningUp, SlowingDown or Snapping state becomes the machine's
 * state. Each reel reaching Off raises a counter, and when the counter equals the reel count the
 * machine turns Off and reports the result indices through OnMachineFinished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SlotMachineWindows : MonoBehaviour {

    /// <summary>
    /// Receives one result index per reel when all reels have stopped.
    /// </summary>
    public WindowsStopedDelegate OnMachineFinished;

    public GameObject WindowPrefab;
    public AudioSource SpinMultipleWindowsSound;
    public AudioSource SpinSingelWindowSound;
    public AudioSource[] SoltMachineLocked = new AudioSource[4];

    public AnimationCurve WindowsSoundPichtAccelerate;
    public AnimationCurve WindowsSoundPichtDecelerate;

    /// <summary>
    /// Fixed at four reels, so positions and slot data arrays need at least four entries.
    /// </summary>
    private SlotMachineWindow[] slotWindows = new SlotMachineWindow[4];

    public float TimeToTopSpeed = 2.0f;
    public float TimeToToStopMin = 4.0f;
    public float TimeToToStopMax = 5.0f;

    public enum WindowsStates { Off, SpinningUp, SlowingDown, Snapping }
    private WindowsStates windowsStates;

    public SlotMachineDescriptions MySlotDescriptions;

    private float currentStateTime;

    //wheelspin
    private int windowStopCounter;
    /// <summary>
    /// Selects which of the two spin sounds PlaySpinSound and SetSpinSoundPitch act on.
    /// </summary>
    private bool areAllWindowsSpinning;

    private float wheelSpinStartDelay = 0.3f;
    private float wheelSpinStopDelay = 0.3f;

    /// <summary>
    /// Countdowns before the next queued start or stop. After each dequeue they reload from the
    /// matching delay.
    /// </summary>
    private float startQueueValue = 0.3f;
    private float stopQueueValue = 0.3f;

    /// <summary>
    /// Created in StartWindows, which also activates this object, and used by Update and
    /// StartWindow from then on.
    /// </summary>
    private List<SlotMachineWindow> slotMachineWindowStartQueue;
    private List<SlotMachineWindow> slotMachineWindowStopQueue;

    public void Init(float[] positions) {

        // Each reel receives the sound at the position given by its own entry in the returned
        // array.
        int[] randomSoundIndex = CarrotHelper.DisitnctRandomIntegersFischer(4, 4);

        for (int i = 0; i < slotWindows.Length; i++) {
            GameObject go = Instantiate(WindowPrefab, transform);
            slotWindows[i] = go.GetComponent<SlotMachineWindow>();
            slotWindows[i].transform.localScale = new Vector3(1, 1, 1);
           
            // Reels are laid out horizontally at the given x positions with y set to 0.
            slotWindows[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(positions[i], 0);
            slotWindows[i].OnWindowStateChanged += OnWindowStateChanged;
            slotWindows[i].Init(this, i, SoltMachineLocked[randomSoundIndex[i]], TimeToTopSpeed, TimeToToStopMin, TimeToToStopMax);
        }
    }

    void Awake() {
        // Runs before any spin has set the flag, so it plays the single-reel sound.
        PlaySpinSound();
    }

	// Update is called once per frame
	void Update () {

        if (windowsStates != WindowsStates.Off) {
            currentStateTime += Time.deltaTime;

            if (windowsStates == WindowsStates.SpinningUp) {
                // The pitch follows the acceleration curve over TimeToTopSpeed, and the fraction
                // is clamped at 1.
                float accelerationPercentage = currentStateTime / TimeToTopSpeed > 1 ? 1 : currentStateTime / TimeToTopSpeed;
            
                SetSpinSoundPitch(WindowsSoundPichtAccelerate.Evaluate(accelerationPercentage));
            }

            if (windowsStates == WindowsStates.SlowingDown) {
                // The slowdown pitch is spread over the longest possible stop time, so the curve
                // ends no earlier than the slowest reel could stop.
                float slowPercentage = currentStateTime / TimeToToStopMax > 1 ? 1 : currentStateTime / TimeToToStopMax;

                SetSpinSoundPitch(WindowsSoundPichtDecelerate.Evaluate(slowPercentage));
            }

        }

        updateSlotMachineQueues();

    }

    public void SetData(SlotMachineManager.RandomSlot[][] slotData) {
        for (int i = 0; i < slotWindows.Length; i++) {
            slotWindows[i].SetData(slotData[i]);
        }
    }

    public void SetRerollData(SlotMachineManager.RandomSlot[][] slotData) {

        int[] randomSoundIndex = CarrotHelper.DisitnctRandomIntegersFischer(4, 4);
        for (int i = 0; i < slotWindows.Length; i++) {
            slotWindows[i].SetAudio(SoltMachineLocked[randomSoundIndex[i]]);
            slotWindows[i].SetRerollData(slotData[i]);
        }
    }

    public void SetRerollData(SlotMachineManager.RandomSlot[] slotData, int windowIndex) {
        slotWindows[ windowIndex].SetRerollData(slotData);
    }

    /// <summary>
    /// Ignores repeated states, which matters because four reels report the same states one after
    /// another. The first reel to enter Snapping stops both spin sounds.
    /// </summary>
    private void SetWindowsState(WindowsStates newState) {

        if (newState != windowsStates) {

            currentStateTime = 0;

            switch (newState) {

                case WindowsStates.Off:

                    if (OnMachineFinished != null) {
                        int[] indices = new int[slotWindows.Length];
                        for (int i = 0; i < slotWindows.Length; i++) {
                            indices[i] = slotWindows[i].ResultIndex;
                            if (indices[i] == -1) {
                                // A reel that never found a result reports index 0 instead of -1.
                                indices[i] = 0;
                            }
                        }

                        OnMachineFinished(indices);

                    }
                    // report back to SlotMachine
                    break;
                    
                case WindowsStates.SpinningUp:
                    // currentStateTime has just been reset, so the curve is read at 0.
                    SetSpinSoundPitch(WindowsSoundPichtAccelerate.Evaluate(currentStateTime));
                    PlaySpinSound();
                    break;
                case WindowsStates.SlowingDown:
                    SetSpinSoundPitch(WindowsSoundPichtDecelerate.Evaluate(currentStateTime));
                    break;

                case WindowsStates.Snapping:
                    SpinMultipleWindowsSound.Stop();
                    SpinSingelWindowSound.Stop();
                    break;


            }
            windowsStates = newState;
        }
    }

    private void PlaySpinSound() {

        if (areAllWindowsSpinning) {
            SpinMultipleWindowsSound.Play();
        } else {
            SpinSingelWindowSound.Play();
        }
    }
    private void SetSpinSoundPitch(float pitch ) {

        if (areAllWindowsSpinning) {
            SpinMultipleWindowsSound.pitch = pitch;
        } else {
            SpinSingelWindowSound.pitch = pitch;
        }
    }

    public void StartWindow(int index) {
        if (index >= 0 && index < slotWindows.Length) {
            // The counter starts at one below the reel count, so this single reel reaching Off
            // finishes the machine.
            areAllWindowsSpinning = false;
            windowStopCounter = slotWindows.Length - 1;
            slotWindows[index].StartWindow();

            // stop sets all back to off: but w need window index to count, 
            // add index to queue
            slotMachineWindowStopQueue.Add(slotWindows[index]);

        } else {
            Debug.LogError(string.Format("SlotMachineWindows - StartWindow - index {0} ist out of bounds", index));
        }
        
    }

    public void StartWindows() {

        areAllWindowsSpinning = true;
        // All four reels must report Off before the machine finishes.
        windowStopCounter = 0;
        gameObject.SetActive(true);

        if(slotMachineWindowStartQueue == null || slotMachineWindowStopQueue == null) {
            slotMachineWindowStartQueue = new List<SlotMachineWindow>();
            slotMachineWindowStopQueue = new List<SlotMachineWindow>();
        }
        for (int i = 0; i < slotWindows.Length; i++) {

            slotMachineWindowStartQueue.Add(slotWindows[i]);
        }
    }

    /// <summary>
    /// Releases at most one queued start per wheelSpinStartDelay; with 0.3 s, reels start at about
    /// 0.3, 0.6, 0.9 and 1.2 s. Stops wait until no starts remain and are then released at the same
    /// spacing.
    /// </summary>
    private void updateSlotMachineQueues() {

        if(slotMachineWindowStartQueue.Count > 0) {
            startQueueValue -= Time.deltaTime;
            if (startQueueValue <= 0) {
                SlotMachineWindow window = slotMachineWindowStartQueue[0];
                window.StartWindow();
                slotMachineWindowStartQueue.RemoveAt(0);
                startQueueValue = wheelSpinStartDelay;
            }
        }

        if (slotMachineWindowStartQueue.Count == 0 && slotMachineWindowStopQueue.Count > 0) {
            stopQueueValue -= Time.deltaTime;
            if(stopQueueValue <= 0) {
                SlotMachineWindow window = slotMachineWindowStopQueue[0];
                window.StopWindow();
                slotMachineWindowStopQueue.RemoveAt(0);
                stopQueueValue = wheelSpinStopDelay;
            }
        }

    }

    /// <summary>
    /// Only queues stop requests. Each reel then stops as soon as its own speed-up ramp allows.
    /// </summary>
    public void StopWindows() {

        for (int i = 0; i < slotWindows.Length; i++)
        {
            slotMachineWindowStopQueue.Add(slotWindows[i]);
        }

        
        
    }

    /// <summary>
    /// Off is counted rather than mirrored, so the machine turns Off only when every expected reel
    /// has stopped.
    /// </summary>
    private void OnWindowStateChanged(WindowsStates state) {

        switch (state) {

            case WindowsStates.Off:
                WindowStopCounter();
                break;
            case WindowsStates.SpinningUp:
            case WindowsStates.SlowingDown:
            case WindowsStates.Snapping:
                SetWindowsState(state);
                break;


        }
    }

    public delegate void WindowsStopedDelegate(int[] resultIndices);

    private void WindowStopCounter() {
        windowStopCounter++;
        if(windowStopCounter == slotWindows.Length) {
            // done
            SetWindowsState(WindowsStates.Off);
        }
    }

    /// <summary>
    /// Picks n distinct integers from 0 to range-1 by reservoir sampling. With n 2 and range 4 it
    /// starts from {0,1}, and values 2 and 3 each replace a random entry when their draw falls
    /// below n. If range ≤ n, the result is simply 0 to n-1.
    /// </summary>
    public static int[] Reservoir(int n , int range) {

        // Reservoir sampling Alogoritmus
        // allokieren des Ausgabearrays

        int[] sample = new int[n];

        // kopieren der ersten n Elemente

        for (int i = 0; i < n; i++)
            sample[i] = i;

        // Schleife ueber alle restlichen
        // Elemente
        for (int i = n; i < range; i++) {

            // Ziehen einer zufaelligen ganzen
            // Zahl aus dem Intervall [0,i].

            int j = UnityEngine.Random.Range(0, i + 1);

            // Falls diese kleiner als n ist,
            // ersetze das Element an der j-ten
            // Stelle durch das aktuellen Element

            if (j < n)
                sample[j] = i;
        }

        return sample;

    }
}
