/*
 * Aims a vehicle's turret each frame from either a gamepad stick or the mouse, flattening the
 * input into a horizontal world direction, clamping it to MaxRotation either side of the parent's
 * forward, and applying it to this transform and an optional child named PlayerTurretAngleCorrect.
 * In stick mode it can also fire through the parent VehicleControler. Axis inversion is read from
 * the settings only in Start.
 */
using Rewired;
using UnityEngine;

public class PlayerTurret : MonoBehaviour {

    public int PlayerID;
	public bool FireWithStickThreshold;
	
	public float MaxRotation = 90f;
	
	private VehicleControler mVehicle;
	private Player mInputPlayer;
	
	private Transform angleCorrectTransform = null;
	private Transform mVehicleTransform;
	
	[HideInInspector]
	public bool DontTransformTurret = false;
	
	//settings variables
	private bool mStickRelativeAiming = true;
	
	private float mHorizontalAimFactor = 1.0f;
	private float mVerticalAimFactor = 1.0f;

    public Vector2 CurrentStickAiming { get; private set; }

	public Vector3 CurrentMouseOverWorldPos { get; private set; }

    public bool IsUsingStickAiming
    {
        get { return mStickRelativeAiming; }
    }

	public Vector2 CurrentNormCursorScreenPos { get; private set; }

	void Start () {
		mVehicle = transform.parent.GetComponent<VehicleControler>();
		mVehicleTransform = mVehicle.transform;
		
		mInputPlayer = Rewired.ReInput.players.GetPlayer(PlayerID);

        // sometimes depends on the turret and rows...
        updateAngleCorrectTransform();
        // Rechecks once per second in case the correction child appears later; once it is found,
        // the null check makes each repeat a no-op.
        InvokeRepeating("updateAngleCorrectTransform", 1f, 1f);

		//apply the settings
		if (SettingsData.sCurrentSettings.AimAxes == SettingsData.AxisMode.HInverted || 
			SettingsData.sCurrentSettings.AimAxes == SettingsData.AxisMode.BothInverted) {
			mHorizontalAimFactor = -1.0f;	
		}
		if (SettingsData.sCurrentSettings.AimAxes == SettingsData.AxisMode.VInverted || 
			SettingsData.sCurrentSettings.AimAxes == SettingsData.AxisMode.BothInverted) {
			mVerticalAimFactor = -1.0f;	
		}
	}
	
	void updateAngleCorrectTransform() {
		if (angleCorrectTransform == null) {
			Transform[] trans = GetComponentsInChildren<Transform>();
			// Walking backwards and overwriting means that when several children share the name,
			// the lowest-index one wins.
			for (int i = trans.Length - 1; i >= 0; --i) {
				if (trans[i].gameObject.name == "PlayerTurretAngleCorrect") {
					angleCorrectTransform = trans[i];	
				}
			}
		}
	}
	
	void Update () {
		// While the vehicle is disabled or the menu is open, nothing updates, including the
		// normalized cursor position.
		if (!mVehicle.enabled) {
			return;
		}
		if (GameMenu.Open) { //Don't allow turret control while pausing game
			return;
		}
		if (mStickRelativeAiming) {
            CurrentStickAiming = new Vector2(mInputPlayer.GetAxis("Aim Horizontal") * mHorizontalAimFactor, mInputPlayer.GetAxis("Aim Vertical") * mVerticalAimFactor);
            Vector3 aimingInput = new Vector3(CurrentStickAiming.x, 0, CurrentStickAiming.y);
            float stickValue = aimingInput.magnitude;
            // 0.05 is a dead zone; below it the turret faces the parent's forward again. Stick Y
            // maps to camera-relative depth.
            if (stickValue > 0.05f) {
				Vector3 targetDir = FollowTargetCamera.GameCamera.transform.TransformDirection(aimingInput);
				Vector3 targetDirection = new Vector3(targetDir.x, 0, targetDir.z);
				
				//rotate turret
				RotateTurret(targetDirection);
			
				if (FireWithStickThreshold) {
					// Fires while deflection exceeds 0.8: (0.6, 0.6) has a magnitude of about 0.85
					// and fires, while (0.5, 0.5) at about 0.71 does not.
					mVehicle.Shoot(stickValue > 0.8f);
				}
			} else {
				//look forward
				transform.LookAt(transform.position + transform.parent.forward);
			}
		}
		else {
			CurrentMouseOverWorldPos = GameMenuInput.instance.GetTargetPosition(-transform.position.y);

			//get a target Direction
			Vector3 targetDirWorld = CurrentMouseOverWorldPos - new Vector3(transform.position.x, 0, transform.position.z);
			// Zeroing local y and then world y flattens the direction onto the horizontal plane.
			Vector3 targetDirLocal = transform.InverseTransformDirection(targetDirWorld);
			Vector3 targetDir = transform.TransformDirection(targetDirLocal.x, 0, targetDirLocal.z);
			Vector3 targetDirection = new Vector3(targetDir.x, 0 , targetDir.z);
			
			//rotate turret
			RotateTurret(targetDirection);
		}

		//store current screen cursor position in normalized instance variable, for later use
		CurrentNormCursorScreenPos = new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height);
		// Maps pixels to -1..1 with 0 at the center: on a 1920 by 1080 screen, (480, 810) gives
		// (0.25, 0.75), then (-0.25, 0.25), then (-0.5, 0.5).
		CurrentNormCursorScreenPos -= Vector2.one * 0.5f;
		CurrentNormCursorScreenPos *= 2f;
	}
	
    public void SetStickRelativeAiming(bool value)
    {
        mStickRelativeAiming = value;
    }
    
    void RotateTurret(Vector3 targetDirection) {
		// Zero or less disables clamping. Past the limit, a negative helper result on the x/z
		// parts of the target and the parent's left turns forward by +MaxRotation about the
		// parent's up (toward its right); otherwise it turns by -MaxRotation. With 90, the result
		// is exactly the parent's right or left.
		if (MaxRotation > 0) {
			Vector3 rotAxis = transform.parent.forward;
			if (Vector3.Angle(rotAxis, targetDirection) > MaxRotation) {
				Vector3 leftTurret = -transform.parent.right;
				Vector3 normal = transform.parent.up;
				if (CarrotHelper.dot2DWithoutNormalization(targetDirection.x, targetDirection.z, leftTurret.x, leftTurret.z) < 0f) {
					targetDirection = (Quaternion.AngleAxis(MaxRotation, normal) * rotAxis);
				}
				else {
					targetDirection = (Quaternion.AngleAxis(-MaxRotation, normal) * rotAxis);
				}
			}
		}
		
		// Only this rotation is skipped; the idle look-forward in Update still applies.
		if (!DontTransformTurret) {
			transform.rotation = Quaternion.LookRotation(targetDirection);
		
			if(angleCorrectTransform != null) {
				angleCorrectTransform.LookAt(angleCorrectTransform.position + Vector3.ProjectOnPlane(targetDirection, mVehicleTransform.up), mVehicleTransform.up);
			}
		}
	}
}
