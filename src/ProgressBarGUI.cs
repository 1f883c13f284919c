/*
 * Level progress HUD. The start and end checkpoints found in the scene set a sector-map range.
 * Each frame the player's front/back value and the shredder's position are remapped into that
 * range and placed along the bar width. There are five fixed slots: 0 for the start, 4 for the end
 * and 1 to 3 for other checkpoints. Passing a slot's progress flags it once with a punch
 * animation. EnableHud must run before the player indicator moves, since it places the checkpoints
 * and sets mEnabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProgressBarGUI : MonoBehaviour
{
    // Set in the editor
    public static ProgressBarGUI instance;
    public RectTransform HudElement;
    public GameObject[] Checkpoints;
    public RectTransform[] CheckpointFlags;
    public RectTransform PlayerIndicator;
    public GameObject LevelIndicator;
    public Text LevelIndicatorText;
    public RectTransform ShredderImage;

    // Private variables
    private float[] CheckpointLevelProgress = new float[5];
    /// <summary>
    /// Set once per slot; nothing in this class clears a flag.
    /// </summary>
    private bool[] CheckpointReached = new bool[5];
    private float remappedPlayerPos;
    public float ShredderImgRotationSpeed = 20f;

    private Transform shredder;
    public Transform Shredder
    {
        get
        {
            return shredder;
        }
        set
        {
            shredder = value;
            // Assigning null hides the shredder icon, and RefreshShredderPosition then skips its
            // work.
            if (shredder == null)
            {
                ShredderImage.gameObject.SetActive(false);
            }
            else
            {
                ShredderImage.gameObject.SetActive(true);
            }
        }
    }
    private Animator mAnimator;
    private float mWidth;
    private bool mEnabled = false;
    /// <summary>
    /// Sector-map y of the start checkpoint (x) and end checkpoint (y); it stays 0 and 1 until
    /// SetCheckpointPositions runs.
    /// </summary>
    private Vector2 levelFrontBackMinMax = new Vector2(0.0f, 1.0f);

    void Awake()
    {
        instance = this;
        mAnimator = GetComponent<Animator>();
        // Bar width in local units, read once; every position below is lerped from 0 to this
        // value.
        mWidth = HudElement.sizeDelta.x;
        Debug.Log("Bar Width " + mWidth);
    }

    void Start()
    {
        LevelIndicator.SetActive(GameManager.Instance.CurrentMode == GameMode.EndlessMode);
    }

    void Update()
    {
        RefreshPlayerPosition();
        RefreshShredderPosition();
    }

    public void RefreshPlayerPosition()
    {
        if (mEnabled)
        {
            // Example: start at 10, end at 50 and the player at 30 remaps to 0.5, so the indicator
            // sits at half of mWidth; values outside the range clamp to 0 or 1.
            remappedPlayerPos = RemapFloat(PlayerInformation.AveragePlayerFrontBack, levelFrontBackMinMax.x, levelFrontBackMinMax.y, 0.0f, 1.0f);

            PlayerIndicator.anchoredPosition = new Vector2(Mathf.Lerp(0, mWidth, remappedPlayerPos), 0);

            for (int i = 0; i < CheckpointReached.Length; i++)
            {
                // Slot 0 has progress 0, so it is flagged on the first enabled frame.
                if (!CheckpointReached[i])
                {
                    // A checkpoint counts once the clamped position is within 0.0001 of it or past
                    // it, so a frame that jumps past one still raises its flag. The end (1.0) is
                    // reached through clamping.
                    if (remappedPlayerPos > CheckpointLevelProgress[i] - 0.0001)
                    {
                        Debug.Log("NEAR CHECKPOINT " + i + " -- " + Checkpoints[i].name);
                        CheckpointReached[i] = true;
                        CheckpointFlags[i].gameObject.SetActive(true);
                        CheckpointFlags[i].DOPunchScale(Vector3.one * 2f, 0.5f, 6, 0.6f);
                    }
                }
            }
        }
    }

    private void RefreshShredderPosition()
    {
        if (shredder != null)
        {
            ShredderImage.anchoredPosition = new Vector2 (Mathf.Lerp (0, mWidth, RemapFloat (Sectormap.instance.WorldToSectormap(Shredder.position).y, levelFrontBackMinMax.x, levelFrontBackMinMax.y, 0.0f, 1.0f)), 0);
            // Unscaled time keeps the icon turning at ShredderImgRotationSpeed degrees per second
            // even when Time.timeScale changes.
            ShredderImage.Rotate(Vector3.forward, Time.unscaledDeltaTime * ShredderImgRotationSpeed);
        }
    }

    public void EnableHud()
    {
        HudElement.gameObject.SetActive(true);

        for (int i = 0; i < Checkpoints.Length; i++)
        {
            Checkpoints[i].SetActive(false);
        }
        // The start and end slots are shown even before any checkpoint is found.
        Checkpoints[0].SetActive(true);
        Checkpoints[4].SetActive(true);

        SetCheckpointPositions();

        mAnimator.SetTrigger("enable");
        // Only set here; DisableHud only plays the animation and leaves the per-frame updates
        // running.
        mEnabled = true;
    }

    public void DisableHud()
    {
        mAnimator.SetTrigger("disable");
    }

    public void SetCheckpointPositions()
    {
        Checkpoint[] checkpoints = FindObjectsOfType<Checkpoint>();

        // Runs only when the scene has no more checkpoints than there are slots; otherwise an
        // error is logged and the range stays as it was.
        if (checkpoints.Length <= Checkpoints.Length)
        {
            for (int i = 0; i < checkpoints.Length; i++)
            {
                // This first pass must finish before the second, because middle checkpoints are
                // remapped against the start and end found here.
                if (checkpoints[i].IsStart)
                {
                    var checkpointPos = Sectormap.instance.WorldToSectormap(checkpoints[i].transform.position);
                    Checkpoints[0].SetActive(true);
                    levelFrontBackMinMax.x = checkpointPos.y;
                    CheckpointLevelProgress[0] = 0.0f;
                }
                else if (checkpoints[i].IsEnd)
                {
                    var checkpointPos = Sectormap.instance.WorldToSectormap(checkpoints[i].transform.position);
                    // The end checkpoint always takes the last slot, 4.
                    Checkpoints[4].SetActive(true);
                    levelFrontBackMinMax.y = checkpointPos.y;
                    CheckpointLevelProgress[4] = 1.0f;
                }
            }

            int firstCheckpointPlacemementIndex = 0;
            for (int i = 0; i < checkpoints.Length; i++)
            {
                if (!checkpoints[i].IsStart && !checkpoints[i].IsEnd)
                {
                    Vector2 checkpointPos = Sectormap.instance.WorldToSectormap(checkpoints[i].transform.position);
                    // The index is incremented before use, so the first middle checkpoint takes
                    // slot 1; slots follow FindObjectsOfType order, not position along the level.
                    firstCheckpointPlacemementIndex++;
                    Checkpoints[firstCheckpointPlacemementIndex].SetActive(true);
                    RectTransform checkRT = Checkpoints[firstCheckpointPlacemementIndex].GetComponent<RectTransform>();

                    float remappedCheckpointValue = RemapFloat(checkpointPos.y, levelFrontBackMinMax.x, levelFrontBackMinMax.y, 0.0f, 1.0f);
                    checkRT.anchoredPosition = new Vector2(Mathf.Lerp(0, mWidth, remappedCheckpointValue), 0);
                    CheckpointFlags[firstCheckpointPlacemementIndex].anchoredPosition = new Vector2(Mathf.Lerp(0, mWidth, remappedCheckpointValue), 0);
                    CheckpointLevelProgress[firstCheckpointPlacemementIndex] = remappedCheckpointValue;
                }
            }
        }
        else
        {
            Debug.LogError("ProgressbarGUI: too few checkpoints found in SetCheckpointPositions! (" + checkpoints.Length + ")");
        }
    }

    public void SetLevelIndicatorText(string text)
    {
        LevelIndicatorText.text = text;
    }

    private float RemapFloat(float value, float from1, float to1, float from2, float to2)
    {
        // Linearly maps value from [from1, to1] into [from2, to2], then clamps; every caller
        // passes 0 and 1 as the target range.
        return Mathf.Clamp((value - from1) / (to1 - from1) * (to2 - from2) + from2, from2, to2);
    }
}
