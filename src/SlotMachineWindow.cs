/*
 * Runs a single slot-machine reel: it builds a column of five item views, scrolls them together
 * with a blurred overlay texture, and brings them to rest on one item. Update drives a state
 * machine that goes SpinningUp, then SlowingDown, then Snapping, then Off, with speeds and alphas
 * taken from animation curves. StartWindow begins a spin, and StopWindow only raises a flag that
 * Update acts on later. Each real state change runs its entry actions and is then reported through
 * OnWindowStateChanged. Init must run before anything else, because it creates the item views.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SlotMachineWindow : MonoBehaviour {

    /// <summary>
    /// Invoked after every actual state change with the new state, so an owner can follow this
    /// reel's progress.
    /// </summary>
    public WindowStateChangedDelegate OnWindowStateChanged;

    public int WindowID;
    public GameObject SlotContainer;
    public GameObject SlotmachineItemPrefab;
    public RawImage BlurredSlot;

    /// <summary>
    /// Top speeds scale the SpeedUp and SlowDown curve values, so the curves are expected to return
    /// values in the 0..1 range.
    /// </summary>
    public float TopSpeedBlured = 50;
    public float TopSpeedItems = 50;

    private float timeToTopSpeed;
    private float timeToToStopMin;
    private float timeToToStopMax;

    public AnimationCurve SpeedUp;
    public AnimationCurve SlowDown;
    public AnimationCurve BlureAlphaAccelerate;
    public AnimationCurve BlureAlphaDecelerate;
    public AnimationCurve ItemAlphaAccelerate;
    public AnimationCurve ItemAlphaDecelerate;

    /// <summary>
    /// Drawn at random between the min and max stop times each time a spin starts, and used as the
    /// length of the slowdown phase.
    /// </summary>
    public float TimeToStop { get; private set; }
    /// <summary>
    /// Index of the item chosen to land on the selector, or -1 until one is found during the
    /// current spin.
    /// </summary>
    public int ResultIndex { get; private set; }

    /// <summary>
    /// Fixed at five items, so arrays passed to SetData and SetRerollData need at least five
    /// entries.
    /// </summary>
    private SlotMachineItem[] slots = new SlotMachineItem[5];
    private SlotMachineManager.RandomSlot[] rerollData;

    private float bluredSpeed;
    private float itemsSpeed;

    private float itemsAlpha;
    private float blureAlpha;

    /// <summary>
    /// Vertical texture offset of the blurred overlay, kept between 0 and 1.
    /// </summary>
    private float blurredUVPos = 1.0f;

    private float currentStateTime;

    private SlotMachineWindows.WindowsStates windowState;
    /// <summary>
    /// Honoured only in SpinningUp, and only once the speed-up ramp is complete.
    /// </summary>
    private bool stopAsSoonAsPossible;

    // anchor pos
    private float slotSelectorPos;
    private float slotHeight;

    private AudioSource soltMachineLockedSound;

    /// <summary>
    /// The snap tween lasts this long, and snapping is only considered once itemsSpeed drops to
    /// SnapToSlotSpeed or below.
    /// </summary>
    public float SnapToSlotTime = 1.5f;
    public float SnapToSelectorDistance = 50f;
    public float SnapToSlotSpeed = 5.0f;

    private SlotMachineWindows MySlotMachineWindows;

    /// <summary>
    /// Stacks the items downward one slot height apart. For example, a height of 190 places them at
    /// 0, -190, -380, -570 and -760, and the selector sits at -380, which is the third item. It
    /// also stores the timing limits used when a spin starts.
    /// </summary>
    public void Init(SlotMachineWindows _slotMachineWindows, int _windowID, AudioSource soltMachineLocked, float timeToTopSpeed, float timeToToStopMin, float timeToToStopMax) {
        MySlotMachineWindows = _slotMachineWindows;
        WindowID = _windowID;

        // positions
        slotHeight = SlotmachineItemPrefab.GetComponent<RectTransform>().rect.height;
        slotSelectorPos = slotHeight * -2;

        for (int i = 0; i < slots.Length; i++)
        {
            GameObject newSlotObject = Instantiate(SlotmachineItemPrefab, SlotContainer.transform) as GameObject;
            RectTransform slotTransform = newSlotObject.GetComponent<RectTransform>();
            if (slotTransform != null)
            {
                // Flattens z to 0 so every instantiated item lies in the canvas plane.
                Vector3 pos = slotTransform.position;
                slotTransform.position = new Vector3(pos.x, pos.y, 0);
            }
            slots[i] = newSlotObject.GetComponent<SlotMachineItem>();
            slots[i].transform.localScale = new Vector3(1, 1, 1);
            slots[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, i * -slotHeight);
        }

        itemsSpeed = 0;
        itemsAlpha = 1;
        SetItemsAlpha(itemsAlpha);

        bluredSpeed = 0;
        blureAlpha = 0;
        SetBluredAlpha(blureAlpha);


        stopAsSoonAsPossible = false;

        soltMachineLockedSound = soltMachineLocked;
        this.timeToTopSpeed = timeToTopSpeed;
        this.timeToToStopMin = timeToToStopMin;
        this.timeToToStopMax = timeToToStopMax;
    }

	/// <summary>
	/// Reapplies the stored alphas after re-enabling and gives the overlay a random start offset,
	/// so it does not always begin on the same part of the texture.
	/// </summary>
	void OnEnable() {
        SetBluredAlpha(blureAlpha);
        SetItemsAlpha(itemsAlpha);
        blurredUVPos = UnityEngine.Random.Range(0f, 1f);
    }

    public void SetAudio(AudioSource soltMachineLocked) {
        soltMachineLockedSound = soltMachineLocked;
    }

    /// <summary>
    /// Armor items receive true as the fourth SetItem argument, and every other slot type receives
    /// false.
    /// </summary>
    public void SetData(SlotMachineManager.RandomSlot[] slotData) {
        for (int i = 0; i < slots.Length; i++) {
            if (slotData[i].EquipInSlot != VehicleSlot.Armor) {
                slots[i].SetItem(slotData[i].EquipmentIcon, slotData[i].BannerIcon, slotData[i].ItemLevel, false, slotData[i].EquipInSlot);
            } else {
                slots[i].SetItem(slotData[i].EquipmentIcon, slotData[i].BannerIcon, slotData[i].ItemLevel, true, slotData[i].EquipInSlot);
            }
        }
    }

    public void SetRerollData(SlotMachineManager.RandomSlot[] slotData) {
        rerollData = slotData;
    }

    /// <summary>
    /// Runs at the start of the slowdown, so the new icons appear while the items are still
    /// blurred. The data is cleared afterwards, so it is applied at most once per SetRerollData
    /// call.
    /// </summary>
    private void LoadRerollData() {
        if (rerollData != null) {
            for (int i = 0; i < slots.Length; i++) {
                if (rerollData[i].EquipInSlot != VehicleSlot.Armor) {
                    slots[i].SetItem(rerollData[i].EquipmentIcon, rerollData[i].BannerIcon, rerollData[i].ItemLevel, false, rerollData[i].EquipInSlot);
                } else {
                    slots[i].SetItem(rerollData[i].EquipmentIcon, rerollData[i].BannerIcon, rerollData[i].ItemLevel, true, rerollData[i].EquipInSlot);
                }
            }
            rerollData = null;
        }
    }

    public void StartWindow() {
        SetWindowState(SlotMachineWindows.WindowsStates.SpinningUp);
    }

    /// <summary>
    /// If this is called before the speed-up ramp ends, the reel keeps accelerating until
    /// timeToTopSpeed has passed and only then starts to slow down.
    /// </summary>
    public void StopWindow() {

        // try to stop instantly, when in spinning up mode
        // then in Update  when Speed is max
        stopAsSoonAsPossible = true;

    }

	// Update is called once per frame
	void Update () {

        if (windowState != SlotMachineWindows.WindowsStates.Off) {
            // Counts time spent in the current state. SetWindowState resets it to zero on each
            // change.
            currentStateTime += Time.deltaTime;


            // speed up
            if (windowState == SlotMachineWindows.WindowsStates.SpinningUp) {
                // The ramp fraction is clamped to 1. For example, with timeToTopSpeed 2, after 1 s
                // it is 0.5, and from 2 s onward it stays at 1.
                float slowPercentage = currentStateTime / timeToTopSpeed > 1 ? 1 : currentStateTime / timeToTopSpeed;

                if (stopAsSoonAsPossible && slowPercentage == 1) {
                    SetWindowState(SlotMachineWindows.WindowsStates.SlowingDown);
                } else {

                    blureAlpha = BlureAlphaAccelerate.Evaluate(slowPercentage);
                    itemsAlpha = ItemAlphaAccelerate.Evaluate(slowPercentage);
                    bluredSpeed = SpeedUp.Evaluate(slowPercentage) *TopSpeedBlured;
                    itemsSpeed = SpeedUp.Evaluate(slowPercentage) *TopSpeedItems;
                }
            }


            if (windowState == SlotMachineWindows.WindowsStates.SlowingDown) {


                // Same clamped fraction, but measured against the randomly drawn TimeToStop.
                float slowPercentage = currentStateTime / TimeToStop > 1 ? 1 : currentStateTime / TimeToStop;

                blureAlpha = BlureAlphaDecelerate.Evaluate(slowPercentage);
                itemsAlpha = ItemAlphaDecelerate.Evaluate(slowPercentage);

                // Speeds follow the slowdown curve only while above half the snap speed. Below
                // that they stay fixed, so the reel keeps crawling until an item comes within
                // snapping range.
                if (itemsSpeed > SnapToSlotSpeed/2) {
                    bluredSpeed = SlowDown.Evaluate(slowPercentage) * TopSpeedBlured;
                    itemsSpeed = SlowDown.Evaluate(slowPercentage) * TopSpeedItems;
                }

                // Snapping
                if (itemsSpeed <= SnapToSlotSpeed) {
                    // Find nearest Slot
                    if (ResultIndex == -1)
                    {
                        // Only items above the selector and no more than SnapToSelectorDistance
                        // from it qualify. Because the test uses <=, a tie goes to the later
                        // index. If nothing qualifies, ResultIndex stays -1 and the search runs
                        // again next frame.
                        float shortestDistance = SnapToSelectorDistance;
                        for (int i = 0; i < slots.Length; i++)
                        {
                            if (slots[i].GetComponent<RectTransform>().anchoredPosition.y > slotSelectorPos)
                            {
                                float distance = slots[i].GetComponent<RectTransform>().anchoredPosition.y - slotSelectorPos;
                                if (distance <= shortestDistance)
                                {
                                    ResultIndex = i;
                                    shortestDistance = distance;
                                }
                            }
                        }
                    }

                    if (ResultIndex != -1)
                    {
                        // The distance is positive. Moving every item down by it lands the chosen
                        // item exactly on the selector: with the selector at -380 and the item at
                        // -350, all items move down 30.
                        float distance = slots[ResultIndex].GetComponent<RectTransform>().anchoredPosition.y - slotSelectorPos;
                        itemsSpeed = 0;
                        bluredSpeed = 0;
                        // The state changes before the tweens are created, so this block is not
                        // entered again on later frames.
                        SetWindowState(SlotMachineWindows.WindowsStates.Snapping);

                        for (int i = 0; i < slots.Length; i++)
                        {
                            slots[i].GetComponent<RectTransform>().DOAnchorPosY(slots[i].GetComponent<RectTransform>().anchoredPosition.y - distance, SnapToSlotTime)
                                .SetEase(Ease.OutElastic)
                                .OnComplete(() => {
                                    // Each of the five tweens calls this on completion, but only
                                    // the first call changes the state, because SetWindowState
                                    // ignores the state the reel is already in.
                                    SetWindowState(SlotMachineWindows.WindowsStates.Off);
                                });
                        }
                    }


                }

            }

        }

        // Motion is applied outside the state checks, so any speed that is not zero keeps
        // scrolling, and snapping stops it by zeroing both speeds.
        if (bluredSpeed != 0) {
            SpinnBlured(bluredSpeed);
            SetBluredAlpha(blureAlpha);
        }

        if (itemsSpeed != 0) {
            SpinnItems(itemsSpeed);
            SetItemsAlpha(itemsAlpha);
        }
    }

    public delegate void WindowStateChangedDelegate(SlotMachineWindows.WindowsStates state);

    /// <summary>
    /// Does nothing if the state is unchanged. Otherwise it runs the entry action for the new
    /// state, resets the state timer, stores the state and notifies listeners, in that order.
    /// </summary>
    private void SetWindowState(SlotMachineWindows.WindowsStates state) {

        if(state != windowState) {
            switch (state) {

                case SlotMachineWindows.WindowsStates.Off:
                    // hide blured Window
                    BlurredSlot.color = new Color(1, 1, 1, 0);
                    break;

                case SlotMachineWindows.WindowsStates.SpinningUp:
                    TimeToStop = UnityEngine.Random.Range(timeToToStopMin, timeToToStopMax);
                    currentStateTime = 0;
                    stopAsSoonAsPossible = false;
                    // Clearing the result here lets the snapping search in Update start fresh for
                    // each spin.
                    ResultIndex = -1;
                    break;

                case SlotMachineWindows.WindowsStates.SlowingDown:
                    LoadRerollData();
                    break;

                case SlotMachineWindows.WindowsStates.Snapping:
                    soltMachineLockedSound.Play();
                    // Updates this reel's description entry from the item that
                    // GetResultVehicleSlot finds at the moment the reel enters Snapping.
                    MySlotMachineWindows.MySlotDescriptions.SetDescription(WindowID, GetResultVehicleSlot());
                    break;
            }

            currentStateTime = 0;
            windowState = state;
            // send Signal, that state has changed
            if (OnWindowStateChanged != null) {
                OnWindowStateChanged(windowState);
            }
        }
        

    }

    /// <summary>
    /// Returns the first item whose y lies strictly between -430 and -230. If none does, it logs an
    /// error and falls back to index 0.
    /// </summary>
    private int GetResultIndex() {


        // find matching indez
        for (int i = 0; i < slots.Length; i++) {
            if (slots[i].GetComponent<RectTransform>().anchoredPosition.y > -430) {
                if (slots[i].GetComponent<RectTransform>().anchoredPosition.y < -230) {
                    return i;
                }
            }
        }

        Debug.LogError("SlotMachineWindow did not found resultIndex");
        return 0;


    }

    private VehicleSlot GetResultVehicleSlot() {
        return slots[GetResultIndex()].InstalledInSlot;
    }

    /// <summary>
    /// Moves every item down by speed on each call and wraps it back up once it passes the bottom.
    /// For example, an item at -940 moved by 20 reaches -960 and wraps to -10.
    /// </summary>
    public void SpinnItems(float speed) {
        for (int i = 0; i < slots.Length; i++) {
            float newYPos = slots[i].GetComponent<RectTransform>().anchoredPosition.y;
            newYPos -= speed;
            if (newYPos <= -950) {
                newYPos += 950;
            }
            slots[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, newYPos);
        }
    }

    public void SpinnBlured(float speed) {
        // The offset advances by speed × deltaTime × 0.05. At speed 50 and 0.02 s per frame that
        // is 0.05 per frame, and the offset restarts at 0 after passing 1.
        blurredUVPos += Time.deltaTime * speed*0.05f;
        if (blurredUVPos > 1) {
            blurredUVPos = 0;
        }
        BlurredSlot.uvRect = new Rect(0, blurredUVPos, 1, 1);
    }

    /// <summary>
    /// Sets the alpha on each item's own renderer and on every renderer below it, so icons and
    /// banners fade together.
    /// </summary>
    public void SetItemsAlpha(float alpha) {
        for (int i = 0; i < slots.Length; i++) {
            
            slots[i].GetComponent<CanvasRenderer>().SetAlpha(alpha);
            CanvasRenderer[] renderers = slots[i].GetComponentsInChildren<CanvasRenderer>(); foreach (CanvasRenderer renderer in renderers) { renderer.SetAlpha(alpha); }
            
        }
    }
    public void SetBluredAlpha(float alpha) {
        BlurredSlot.color = new Color(1, 1, 1, alpha);
    }
}
