/*
 * Reads one player's Rewired input each frame and turns it into driving, shooting and secondary
 * weapon calls on the VehicleControler. Start caches action IDs and registers the instance in a
 * static slot for player 0 or 1. It also picks mouse or stick aiming from the detected controller
 * type and applies axis inversion from the settings. Update skips all input in several global
 * states, then uses simple steering (buttons plus a smoothed horizontal axis) or absolute
 * steering, where the stick gives a direction relative to the camera.
 */
using UnityEngine;
using Rewired;

[RequireComponent(typeof(VehicleControler))]
public class PlayerInputAbsWithReverse : PlayerInputAbs
{
    private VehicleControler mVehicleControler;

    private Transform mCameraTransform;

    private Player mInputPlayer;
    private PlayerInformation mThisPlayerInfo;

    public AnimationCurve SteeringCharacteristic;

    float mSteeringFactor;
    public float SimpleSteeringVelocity = 2;
    public float MinThrottle = 0.3f;

    float mHorizontalMoveFactor = 1;
    float mVerticalMoveFactor = 1;

    static PlayerInputAbsWithReverse playerOneInput;
    static PlayerInputAbsWithReverse playerTwoInput;

    public Player InputPlayer
    {
        get
        {
            return mInputPlayer;
        }
    }

    /// <summary>
    /// Returns the registered instance for player 0 or 1, and null for any other ID or before that
    /// player's Start has run.
    /// </summary>
    public static PlayerInputAbsWithReverse GetPlayerInput(int playerID)
    {
        if (playerID == 0)
            return playerOneInput;
        if (playerID == 1)
            return playerTwoInput;

        return null;
    }

    const string mMoveHorizontalActionString = "Move Horizontal";
    const string mMoveVerticalActionString = "Move Vertical";
    const string mAimHorizontalActionString = "Aim Horizontal";
    const string mAimVerticalActionString = "Aim Vertical";
    const string mShootActionString = "Shoot";
    const string mFrontSlotActionString = "Front Slot";
    const string mRearSlotActionString = "Rear Slot";
    const string mTopSlotActionString = "Top Slot";
    const string mBottomSlotActionString = "Bottom Slot";
    const string mPressureTransferActionString = "Pressure Transfer";

    /// <summary>
    /// Filled by FetchActionIDs so Update can query most actions by integer ID.
    /// </summary>
    int mMoveHorizontalActionID;
    int mMoveVerticalActionID;
    int mAimHorizontalActionID;
    int mAimVerticalActionID;
    int mShootActionID;
    int mFrontSlotActionID;
    int mRearSlotActionID;
    int mTopSlotActionID;
    int mBottomSlotActionID;
    int mPressureTransferSlotActionID;

    void FetchActionIDs()
    {
        mMoveHorizontalActionID = ReInput.mapping.GetActionId(mMoveHorizontalActionString);
        mMoveVerticalActionID = ReInput.mapping.GetActionId(mMoveVerticalActionString);
        mAimHorizontalActionID = ReInput.mapping.GetActionId(mAimHorizontalActionString);
        mAimVerticalActionID = ReInput.mapping.GetActionId(mAimVerticalActionString);
        mShootActionID = ReInput.mapping.GetActionId(mShootActionString);
        mFrontSlotActionID = ReInput.mapping.GetActionId(mFrontSlotActionString);
        mRearSlotActionID = ReInput.mapping.GetActionId(mRearSlotActionString);
        mTopSlotActionID = ReInput.mapping.GetActionId(mTopSlotActionString);
        mBottomSlotActionID = ReInput.mapping.GetActionId(mBottomSlotActionString);
        mPressureTransferSlotActionID = ReInput.mapping.GetActionId(mPressureTransferActionString);
    }

    void Start()
    {
        FetchActionIDs();

        // A later instance with the same PlayerID replaces the earlier one in its static slot.
        if (PlayerID == 0)
        {
            playerOneInput = this;
        }
        else if (PlayerID == 1)
        {
            playerTwoInput = this;
        }

        mInputPlayer = ReInput.players.GetPlayer(PlayerID);
        mVehicleControler = gameObject.GetComponent<VehicleControler>();
        // Player information is read from the root of the hierarchy, so this component may sit on
        // a child object.
        mThisPlayerInfo = transform.root.GetComponent<PlayerInformation>();

        mCameraTransform = FollowTargetCamera.GameCamera.transform;

        // Controller assignments are resolved before the controller type is queried.
        PressureInputManager.TryToResolveMissingControllerAssignments();

        ControllerType inputType = PressureInputManager.GetPlayerInputType(PlayerID);
        if (inputType == ControllerType.Keyboard)
        {
            SwitchToMouseAndKeyboard();
        }
        else if (inputType == ControllerType.Joystick)
        {
            SwitchToGamepad();
        }

        // The factors only affect absolute steering; simple steering reads the horizontal axis
        // without them.
        if (SettingsData.sCurrentSettings.MoveAxes == SettingsData.AxisMode.HInverted || SettingsData.sCurrentSettings.MoveAxes == SettingsData.AxisMode.BothInverted)
            mHorizontalMoveFactor = -1;
        if (SettingsData.sCurrentSettings.MoveAxes == SettingsData.AxisMode.VInverted || SettingsData.sCurrentSettings.MoveAxes == SettingsData.AxisMode.BothInverted)
            mVerticalMoveFactor = -1;
    }

    void Update()
    {
        if (ScenePreloader.sLoadingScreenVisible)
            return;

        // In any of these states no steering, shooting or weapon calls are made this frame.
        if (GameConsole.open || GameMenu.Open || PlayerInformation.GameEnd || BarnBehaviour.BuggyInsideAndDeactivateInput)
            return;
        if (mInputPlayer == null)
            return;

        // SteeringMode 0 takes throttle from the Brake and Accelerate buttons, and Brake wins if
        // both are held; other modes steer with the stick.
        if (SettingsData.sCurrentSettings.SteeringMode == 0)
        {
            float acceleration = 0;
            if (mInputPlayer.GetButton("Brake"))
            {
                acceleration = -1;
            }
            else if (mInputPlayer.GetButton("Accelerate"))
            {
                acceleration = 1;
            }

            SimpleSteering(mInputPlayer.GetAxis(mMoveHorizontalActionID), acceleration);
        }
        else
            AbsoluteSteering(mInputPlayer.GetAxis(mMoveHorizontalActionID) * mHorizontalMoveFactor, mInputPlayer.GetAxis(mMoveVerticalActionID) * mVerticalMoveFactor);

        Vector3 aimVector = new Vector3(mInputPlayer.GetAxis(mAimHorizontalActionID), 0, mInputPlayer.GetAxis(mAimVerticalActionID));

        // Pushing the aim stick past 0.9 fires just like the Shoot button; anything less, with
        // Shoot released, stops firing.
        if (aimVector.magnitude > 0.9f || mInputPlayer.GetButton(mShootActionID))
        {
            mVehicleControler.Shoot(true);
        }
        else
        {
            mVehicleControler.Shoot(false);
        }

        // The front slot reacts only to presses; the rear, top and bottom slots also get a release
        // call when their button comes up.
        if (mInputPlayer.GetButtonDown(mFrontSlotActionID))
        {
            mVehicleControler.UseFrontSecondaryWeapon();
        }

        if (mInputPlayer.GetButtonDown(mRearSlotActionID))
        {
            mVehicleControler.UseRearSecondaryWeapon();
        }
        if (mInputPlayer.GetButtonUp(mRearSlotActionID))
        {
            mVehicleControler.ReleaseRearSecondaryWeapon();
        }

        if (mInputPlayer.GetButtonDown(mTopSlotActionID))
        {
            mVehicleControler.UseTopSecondaryWeapon();
        }
        if (mInputPlayer.GetButtonUp(mTopSlotActionID))
        {
            mVehicleControler.ReleaseTopSecondaryWeapon();
        }

        if (mInputPlayer.GetButtonDown(mBottomSlotActionID))
        {
            mVehicleControler.UseBottomSecondaryWeapon();
        }
        if (mInputPlayer.GetButtonUp(mBottomSlotActionID))
        {
            mVehicleControler.ReleaseBottomSecondaryWeapon();
        }

        if (mInputPlayer.GetButtonDown(mPressureTransferSlotActionID))
        {
            mThisPlayerInfo.TransferHealth();
        }
    }

    void AbsoluteSteering(float stickX, float stickY)
    {
        // While the vehicle is being pulled, the horizontal axis steers and the vertical axis
        // changes the pull distance instead of driving.
        if (mVehicleControler.isBeingPulled)
        {
            mVehicleControler.Steer(stickX, false);
            mVehicleControler.ChangePulledDistance(stickY);
        }
        else
        {
            if (mCameraTransform != null)
            {
                Vector2 stickWS = new Vector2(stickX, stickY);

                // heading comes from the camera's forward direction in the xz plane, and stickWS
                // is the stick turned by it.
                float heading = -Mathf.Rad2Deg * Mathf.Atan2(mCameraTransform.forward.x, mCameraTransform.forward.z);
                stickWS = stickWS.GetRotated(heading);

                float stickMagnitude = stickWS.magnitude;
                // Holds the vehicle's right direction flattened to xz, so rightDot is positive
                // when the stick points to the vehicle's right.
                Vector2 left = new Vector2(transform.right.x, transform.right.z).normalized;
                Vector2 forward = new Vector2(transform.forward.x, transform.forward.z).normalized;

                // The stick is not normalized, so the dots scale with deflection: a half-pushed
                // stick along the vehicle's forward gives 0.5.
                float fowardDot = CarrotHelper.dot2DWithoutNormalization(forward.x, forward.y, stickWS.x, stickWS.y);
                float rightDot = CarrotHelper.dot2DWithoutNormalization(left.x, left.y, stickWS.x, stickWS.y);

                // Below a magnitude of 0.01 the stick counts as centred: no brake, throttle 0,
                // wheels straight.
                if (stickMagnitude > 0.01f)
                {

                    // Between a dot of 0 and -0.75 times the stick magnitude the stick points sideways
                    // or slightly back; the car turns at full lock with MinThrottle instead of braking.
                    if (fowardDot > 0.0f)
                    {
                        // Any forward component drives at a throttle equal to the stick magnitude,
                        // and rightDot steers, scaled by deflection.
                        mVehicleControler.Brake(false);
                        mVehicleControler.AccelerateWithThrottle(stickMagnitude);
                        mVehicleControler.Steer(rightDot, false);
                        Debug.DrawLine(mVehicleControler.gameObject.transform.position, mVehicleControler.gameObject.transform.position + (Vector3) stickWS * 2.0f, Color.green, 0, false);
                    }
                    else if (fowardDot < -0.75f * stickMagnitude)        // only brake when clearly aiming backwards
                    {
                        mVehicleControler.Brake(true);
                        mVehicleControler.Accelerate(false);
                        mVehicleControler.Steer(rightDot, false);
                        Debug.DrawLine(mVehicleControler.gameObject.transform.position, mVehicleControler.gameObject.transform.position + (Vector3)stickWS * 2.0f, Color.red, 0, false);
                    }
                    else
                    {
                        // Example: full deflection 45 degrees behind the vehicle gives about
                        // -0.71, which is above -0.75, so the car turns instead of braking.
                        mVehicleControler.Brake(false);
                        mVehicleControler.AccelerateWithThrottle(MinThrottle);
                        // Steering goes to full lock toward the stick's side; a rightDot of
                        // exactly 0 gives -1.
                        mVehicleControler.Steer(rightDot > 0.0f ? 1 : -1, false);
                        Debug.DrawLine(mVehicleControler.gameObject.transform.position, mVehicleControler.gameObject.transform.position + (Vector3)stickWS * 2.0f, Color.cyan, 0, false);
                    }
                }
                else
                {
                    mVehicleControler.Brake(false);
                    mVehicleControler.AccelerateWithThrottle(0);
                    mVehicleControler.Steer(0.0f, false);
                }
            }
            else
            {
                // With no camera cached, the frame sends no driving commands and only retries the
                // lookup.
                mCameraTransform = FollowTargetCamera.GameCamera.transform;
            }
        }
    }
    /// <summary>
    /// Ramps mSteeringFactor toward the horizontal axis at SimpleSteeringVelocity per second and
    /// shapes it through SteeringCharacteristic; with the default of 2, full lock from centre takes
    /// half a second.
    /// </summary>
    void SimpleSteering(float horizontal, float vertical)
    {
        // Releasing the axis or reversing its sign drops the factor to 0, so the new side builds
        // up from centre.
        if ((mSteeringFactor < 0 && horizontal > 0) || (mSteeringFactor > 0 && horizontal < 0) || horizontal == 0)
        {
            mSteeringFactor = 0;
        }
        else if (mSteeringFactor > horizontal)
        {
            mSteeringFactor -= Time.deltaTime * SimpleSteeringVelocity;
        }
        else if (mSteeringFactor < horizontal)
        {
            mSteeringFactor += Time.deltaTime * SimpleSteeringVelocity;
        }
        mSteeringFactor = Mathf.Clamp(mSteeringFactor, -1, 1);
        mVehicleControler.Steer(SteeringCharacteristic.Evaluate(mSteeringFactor), false);

        // Here vertical is -1, 0 or 1 from the buttons; with neither held, the wheels are blocked.
        if (vertical > 0.1f)
        {
            mVehicleControler.Accelerate(true);
            mVehicleControler.Brake(false);
        }
        else if (vertical < -0.1f)
        {
            mVehicleControler.Accelerate(false);
            mVehicleControler.Brake(true);
        }
        else
        {
            mVehicleControler.Accelerate(false);
            mVehicleControler.Brake(false);
            mVehicleControler.BlockWheels();
        }
    }

    /// <summary>
    /// Enables stick-relative aiming on a child turret, if there is one; SwitchToMouseAndKeyboard
    /// disables it.
    /// </summary>
    public void SwitchToGamepad()
    {
        PlayerTurret playerTurret = gameObject.GetComponentInChildren<PlayerTurret>();
        if (playerTurret != null)
        {
            playerTurret.SetStickRelativeAiming(true);
        }
    }

    public void SwitchToMouseAndKeyboard()
    {
        PlayerTurret playerTurret = gameObject.GetComponentInChildren<PlayerTurret>();
        if (playerTurret != null)
        {
            playerTurret.SetStickRelativeAiming(false);
        }

    }
}
