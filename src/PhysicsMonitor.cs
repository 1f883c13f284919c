/*
 * Mirrors the first player's vehicle physics into debug UI widgets every frame. Start caches the
 * vehicle's VehicleControler, Rigidbody and TorqueControl from PlayerInformation.playerOne, so
 * that object must carry all three before Update first runs. Update then refreshes wheel contact
 * and slip, speed and torque readouts, surface indicators, and the tilt and torque gauges. Each
 * step reads only the cached references, so no step depends on another's output.
 */
using UnityEngine;

using UnityEngine.UI;




public class PhysicsMonitor : MonoBehaviour {
    public Image ContactWheel_FL;
    public Image ContactWheel_FR;

    public Image ContactWheel_RL;
    public Image ContactWheel_RR;

    public GameObject BoostIndicator;
    public Text Rpm_FL;
    public Text Rpm_FR;
    public Text Rpm_RL;
    public Text Rpm_RR;

    public Text DragInfo;
    public Text SpeedInfo;
    public Text MotorInfo;
    public Text SteeringInfo;

    public GameObject SandIndicator;
    public GameObject WaterIndicator;

    public Text BaseTorque;
    public Text GroundVelocity;

    public Text SlipLonFL;
    public Text SlipLonFR;
    public Text SlipLonRL;
    public Text SlipLonRR;

    public Text SlipLatFL;
    public Text SlipLatFR;
    public Text SlipLatRL;

    public Text SlipLatRR;

    public GameObject TorqueControlStatus;
    public GameObject CorrectionStatus;
    public RectTransform TorqueControlBack;
    public RectTransform TorqueControlSide;

    public RectTransform VehicleAngleBack;
    public RectTransform VehicleAngleSide;
    public Image TorqueFactorBL;
    public Image TorqueFactorBR;
    public Image TorqueFactorSL;
    public Image TorqueFactorSR;
    /// <summary>
    /// Set once in Start and read every frame with no null checks.
    /// </summary>
    private PlayerInformation mPlayer;
    private VehicleControler mVc;
    private Rigidbody mRb;

    private TorqueControl mTorqueControl;

    // Use this for initialization
    void Start() {
        mPlayer = PlayerInformation.playerOne;
        mVc = mPlayer.gameObject.GetComponent<VehicleControler>();
        mRb = mPlayer.gameObject.GetComponent<Rigidbody>();

        mTorqueControl = mPlayer.gameObject.GetComponent<TorqueControl>();
    }

    // Update is called once per frame
    void Update() {
        UpdateWheelContact();
        UpdateVehicleValues();
        UpdateInternalValues();
        UpdateSurfaceModifiers();

        UpdateTorqueControl();
    }

    void UpdateWheelContact() {
        // Wheel widgets update only when all four colliders are assigned; otherwise they keep
        // their last values, while the boost indicator below still updates.
        if (mVc.Wheel_FL != null && mVc.Wheel_FR != null && mVc.Wheel_BL != null && mVc.Wheel_BR != null) {
            ContactWheel_FL.color = !mVc.Wheel_FL.isGrounded ? Color.red : Color.green;
            ContactWheel_FR.color = !mVc.Wheel_FR.isGrounded ? Color.red : Color.green;
            ContactWheel_RL.color = !mVc.Wheel_BL.isGrounded ? Color.red : Color.green;
            ContactWheel_RR.color = !mVc.Wheel_BR.isGrounded ? Color.red : Color.green;

            Rpm_FL.text = mVc.Wheel_FL.rpm.ToString("0");
            Rpm_FR.text = mVc.Wheel_FR.rpm.ToString("0");
            Rpm_RL.text = mVc.Wheel_BL.rpm.ToString("0");
            Rpm_RR.text = mVc.Wheel_BR.rpm.ToString("0");

            // Slip texts are reset first so that a wheel with no ground hit this frame shows zero
            // rather than the previous frame's slip.
            SlipLonFL.text = "0";
            SlipLonFR.text = "0";
            SlipLonRL.text = "0";
            SlipLonRR.text = "0";
            SlipLatFL.text = "0";
            SlipLatFR.text = "0";
            SlipLatRL.text = "0";
            SlipLatRR.text = "0";

            // One WheelHit is reused; each GetGroundHit call overwrites it before it is read.
            WheelHit h;
            if (mVc.Wheel_FL.GetGroundHit(out h)) {
                SlipLonFL.text = h.forwardSlip.ToString("F1");
                SlipLatFL.text = h.sidewaysSlip.ToString("F1");
            }
            if (mVc.Wheel_FR.GetGroundHit(out h)) {
                SlipLonFR.text = h.forwardSlip.ToString("F1");
                SlipLatFR.text = h.sidewaysSlip.ToString("F1");
            }
            if (mVc.Wheel_BL.GetGroundHit(out h)) {
                SlipLonRL.text = h.forwardSlip.ToString("F1");
                SlipLatRL.text = h.sidewaysSlip.ToString("F1");
            }
            if (mVc.Wheel_BR.GetGroundHit(out h)) {
                SlipLonRR.text = h.forwardSlip.ToString("F1");
                SlipLatRR.text = h.sidewaysSlip.ToString("F1");
            }
        }

        BoostIndicator.SetActive(mVc.IsBoosting);
    }

    void UpdateVehicleValues() {
        SpeedInfo.text = "Speed: " + mVc.CurrentSpeed.ToString("0.000");

        DragInfo.text = "Drag: " + mRb.drag.ToString("0.000");
        // Red when drag is zero or negative, white otherwise.
        DragInfo.color = !(mRb.drag > 0) ? Color.red : Color.white;

        MotorInfo.text = "Motor: " + mVc.CurrentTorque.ToString("0");
        SteeringInfo.text = "Steering: " + mVc.Steering.ToString("0.0");
    }
    void UpdateInternalValues() {
        BaseTorque.text = "Base Torque: " + mVc.DriveTorque.ToString("0.000");
        GroundVelocity.text = "GndVel: " + mVc.GroundVelocity.ToString("0.0");
    }
    void UpdateSurfaceModifiers() {
        bool hasSand = false;
        bool hasWater = false;
        // Indicators are refreshed only when drag exceeds 1. At drag 1 or below they keep their
        // last state, so after leaving sand at drag 0.5 the sand indicator stays on.
        if (mRb.drag > 1) {
            // Every SurfaceMod on the vehicle is checked, so sand and water can both be flagged at
            // once.
            SurfaceMod[] mods = mVc.gameObject.GetComponents<SurfaceMod>();
            foreach (SurfaceMod mod in mods) {
                if (mod.Type == SurfaceMod.SurfaceType.sand) {
                    hasSand = true;
                }
                if (mod.Type == SurfaceMod.SurfaceType.water) {
                    hasWater = true;
                }
            }

            SandIndicator.SetActive(hasSand);
            WaterIndicator.SetActive(hasWater);
        }
    }
    void UpdateTorqueControl() {
        TorqueControlStatus.SetActive(mTorqueControl.Active);
        CorrectionStatus.SetActive(mTorqueControl.CorrectingRef);

        // World up in the vehicle's local frame. Its x/y part drives the back view and its y/z
        // part drives the side view.
        Vector3 upVector = mVc.transform.InverseTransformDirection(Vector3.up);

        // Vector3.Angle returns 0 to 180, so the sign of the local x or z gives the direction.
        // Against a world-up HUD, upVector (0.5, 0.87, 0) gives about +30 degrees.
        float back = Vector3.Angle(transform.up, new Vector3(upVector.x, upVector.y, 0f)) * Mathf.Sign(upVector.x);
        float side = Vector3.Angle(transform.up, new Vector3(0, upVector.y, upVector.z)) * Mathf.Sign(upVector.z);

        VehicleAngleBack.localRotation = Quaternion.Euler(0f, 0f, back);
        VehicleAngleSide.localRotation = Quaternion.Euler(0f, 0f, side);
        // These use the same projections but measure against the floor normal, taking the sign
        // from the normal's x and z instead of the vehicle's.
        float backF = Vector3.Angle(mTorqueControl.FloorNormal, new Vector3(upVector.x, upVector.y, 0f)) * Mathf.Sign(mTorqueControl.FloorNormal.x);
        float sideF = Vector3.Angle(mTorqueControl.FloorNormal, new Vector3(0, upVector.y, upVector.z)) * Mathf.Sign(mTorqueControl.FloorNormal.z);

        TorqueControlBack.localRotation = Quaternion.Euler(0f, 0f, backF);
        TorqueControlSide.localRotation = Quaternion.Euler(0f, 0f, sideF);

        // The torque is converted to vehicle space, and the length of its x/y part fills one back
        // bar, chosen by the sign of x. For example, local (-0.3, 0.4, 0.2) gives length 0.5 and
        // fills BL to 0.5.
        Vector3 torque = mVc.transform.InverseTransformDirection(mTorqueControl.TorqueVector);
        float lngth = new Vector3(torque.x, torque.y, 0f).magnitude;
        if (torque.x > 0) {
            TorqueFactorBL.fillAmount = 0f;
            TorqueFactorBR.fillAmount = lngth;
        }
        else {
            TorqueFactorBL.fillAmount = lngth;
            TorqueFactorBR.fillAmount = 0f;
        }

        // The side bars reuse the x/y length; only the sign of z picks the side, so the example
        // above also fills SR to 0.5.
        if (torque.z > 0) {
            TorqueFactorSL.fillAmount = 0f;
            TorqueFactorSR.fillAmount = lngth;
        }
        else {
            TorqueFactorSL.fillAmount = lngth;
            TorqueFactorSR.fillAmount = 0f;
        }
    }
}
