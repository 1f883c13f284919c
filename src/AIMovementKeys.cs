using UnityEngine;
using System.Collections;

public class AIMovementKeys : MonoBehaviour
{
    /// <summary>
    /// Curve to control relative percentage value between 0 and 1.
    /// 0 = behind player at end of screen
    /// 1 = in front of player at top of screen
    /// </summary>
    public AnimationCurve FrontBackOverTime;

    /// <summary>
    /// Curve to control relative percentage value between 0 and 1.
    /// 0 = far left
    /// 1 = far right
    /// </summary>
    public AnimationCurve LeftRightOverTime;

    /// <summary>
    /// Curve to control whether the AI has to shoot.
    /// 0 = no shooting
    /// 1 = shooting
    /// </summary>
    public AnimationCurve ShootingOverTime;

    /// <summary>
    /// Clamps the allowed values for LeftRight
    /// Can be used to make sure the AI stays within the track.
    /// </summary>
    public Vector2 LeftRightClamp;
    private Vector2 LeftRightClampOriginal;//needed for later

    public float FrontBackOffset;

    /// <summary>
    /// Over write SectordMapCoordinateXXValue with the player's
    /// </summary>
    [HideInInspector]
    public bool AimAtPlayer;

    /// <summary>
    /// When aiming at the player, this points to the target player.
    /// </summary>
    [HideInInspector]
    public PlayerInformation TargetPlayer;

    /// <summary>
    /// The values of the curves above get cached here.
    /// Once per frame, the curves need to be evaluated with Time.deltaTime and these values need to be updated.
    /// </summary>
    private float mCurrentRelativeFrontBack;
    private float mCurrentLeftRight;
    private float mCurrentShootKey;
    private float mTimeElapsed;

    /*
     * Animation handling
     */
    /// <summary>
    /// Contains references to the animation methods of this prefabs vehiclemodel
    /// null if there is none
    /// </summary>
    private VehicleAnimator mVehicleAnimator;
    private int lastTrackKeyIndex=0;

#region Animation Trigger Points / Function trigger points
    /// <summary>
    /// Contains all the triggering points of an animation.
    /// null or length 0 if there is none.
    /// </summary>
    [SerializeField]
    public AnimationTriggerPoint[] animationTriggerPoints;

    [System.Serializable]
    public class AnimationTriggerPoint
    {
        /// <summary>
        /// Indicates if the animation passed its triggering point.
        /// </summary>
        public bool passed = false;

        /// <summary>
        /// refers to the name of the trigger point. Which is used to call an animation 
        /// in VehicleAnimator. Graphics designers modify these through the Editor.
        /// </summary>
        public string triggerName;

        /// <summary>
        /// Contains the time of triggering animation by timeline. 
        /// This information is also stored in the animators to synchronize .
        /// </summary>
        public float triggerTime;
    }

    /// <summary>
    /// Contains all the triggering points of a function to be called as part of an animation
    /// </summary>
    [SerializeField]
    public FunctionnTriggerPoint[] functionTriggerPoints;
    [System.Serializable]
    public class FunctionnTriggerPoint
    {
        /// <summary>
        /// Indicates if the function passed its triggering point.
        /// </summary>
        public bool passed = false;

        /// <summary>
        /// refers to the name of the function to be called.
        /// </summary>
        public string funcitionName;

        /// <summary>
        /// refers to the target GameObject where the function is placed.
        /// Graphics designers modify these through the Editor.
        /// </summary>
        public GameObject target;

        /// <summary>
        /// Contains the time of calling function by timeline. 
        /// </summary>
        public float triggerTime;
    }
#endregion

    void Start()
    {
        mVehicleAnimator = GetComponent<VehicleAnimator>();

        // An all-zero clamp counts as unset and is replaced by 0.1 to 0.9.
        if (LeftRightClamp == Vector2.zero)
        {
            LeftRightClamp = new Vector2(0.1f, 0.9f);
        }
        // Only endless mode saves the original clamp and polls the track for overrides.
        if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.EndlessMode)
        {
            LeftRightClampOriginal = LeftRightClamp;
            StartCoroutine(CheckForLeftRightClamp());
        }
    }

    void OnEnable()
    {
        // Each enable restarts every curve from time zero. The passed flags on trigger points are
        // not reset, so triggers that already fired won't fire again.
        mTimeElapsed = 0.0f;
    }

    IEnumerator CheckForLeftRightClamp()//read movementkeys for leftright clamp overwrite
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);//don't execute every Frame
            if (GenericSingletonBehaviour<TrackFactory>.Instance != null)
            {
                float clamp = GenericSingletonBehaviour<TrackFactory>.Instance.getEnemyLeftRightClampOverwrite(AbsoluteFrontBack, lastTrackKeyIndex);
                // An override value near zero means none, and the original clamp is restored.
                // Otherwise the override is symmetric, so 0.2 gives 0.2 to 0.8.
                if (clamp > 0.001)
                {
                    LeftRightClamp = new Vector2(clamp,1.0f-clamp );
                }else
                {
                    LeftRightClamp = LeftRightClampOriginal;
                }
            }
            else
            {
                Debug.LogWarning("TrackFactory null, can't overwrite Left/Right movement keys.");
            }
        }
    }

    void Update()
    {
        // Advance clock
        mTimeElapsed += Time.deltaTime;

        // Update data for getters
        mCurrentRelativeFrontBack = FrontBackOverTime.Evaluate(mTimeElapsed);
        
        // Aiming takes the target player's lane directly, skipping the curve. LeftRight still
        // applies the clamp, but RelativeSectorCoord does not.
        if (AimAtPlayer && TargetPlayer!=null)
        {
            mCurrentLeftRight = TargetPlayer.MapCoord.x;
        }
        else
        {
            mCurrentLeftRight = LeftRightOverTime.Evaluate(mTimeElapsed);
        }

        mCurrentShootKey = ShootingOverTime.Evaluate(mTimeElapsed);

        // Introduce animations
        UpdateAnimations();
    }

    /// <summary>
    /// Controls whether the AI should go left or right.
    ///  - 0: far left
    ///  - 1: far right
    /// </summary>
    public float LeftRight
    {
        get
        {
            return Mathf.Clamp(mCurrentLeftRight, LeftRightClamp.x, LeftRightClamp.y);
        }
    }

    /// <summary>
    /// Controls whether the AI should go forwards or backwards
    ///  - 0: behind player at end of screen 
    ///  - 1: in front of player at top of screen
    /// </summary>
    public float RelativeFrontBack
    {
        get
        {
            return mCurrentRelativeFrontBack + FrontBackOffset;
        }
    }

    /// <summary>
    /// Gets the relative coordinate of the sector map (x: LeftRight, y: FrontBack)
    /// 
    /// (Range x: 0 ... 1, range y: -1 ... 1)
    /// </summary>
    public Vector2 RelativeSectorCoord {
        get
        {
            return new Vector2(mCurrentLeftRight, mCurrentRelativeFrontBack);
        }
    }

    /// <summary>
    /// Should we be shooting?
    /// </summary>
    public bool Shooting
    {
        get
        {
            // Curve values above 0.1 count as shooting, so small overshoots in the curve don't
            // fire.
            return (mCurrentShootKey > 0.1f);
        }
    }

    /// <summary>
    /// The absolute track value, solely needed for external classes to check whether the AI is in proper position.
    /// </summary>
    public float AbsoluteFrontBack
    {
        get
        {
            return Sectormap.instance.GetAbsoluteFrontBack(PlayerInformation.HighestProgress + mCurrentRelativeFrontBack, PlayerInformation.HighestProgress);
        }
    }

    /// <summary>
    /// Returns the screen relative FrontBack value
    /// </summary>
    public float ScreenRelativeFrontBack
    {
        get
        {
            return Sectormap.instance.GetScreenRelativeFrontBack(AbsoluteFrontBack, PlayerInformation.HighestProgress);
        }
    }

    /// <summary>
    /// Gets the absolute coordinate of the sector map (x: LeftRight, y: FrontBack)
    /// </summary>
    public Vector2 AbsoluteSectorCoord
    {
        get
        {
            return new Vector2(LeftRight, AbsoluteFrontBack);
        }
    }

    private void UpdateAnimations()
    {
        // AnimationTriggerPoints
        if (mVehicleAnimator != null && animationTriggerPoints != null && animationTriggerPoints.Length>0)
        {
            foreach (AnimationTriggerPoint trigger in animationTriggerPoints)
            {
                // Each trigger fires at most once, in the first frame after its time has passed,
                // and triggers are checked in array order.
                if (!trigger.passed && trigger.triggerTime < mTimeElapsed)
                {
                    trigger.passed = true;
                    mVehicleAnimator.TriggerAnimation(trigger.triggerName);
                }
            }
        }

        // FunctionTriggerPoints
        if (mVehicleAnimator != null && functionTriggerPoints != null && functionTriggerPoints.Length > 0)
        {
            foreach (FunctionnTriggerPoint trigger in functionTriggerPoints)
            {
                if (!trigger.passed && trigger.triggerTime < mTimeElapsed && trigger.target != null)
                {
                    trigger.passed = true;
                    trigger.target.SendMessage(trigger.funcitionName);
                }
            }
        }
    }

}
