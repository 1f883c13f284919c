/*
 * Plays a one-off shake: Start opens rumble on controllers 0 and 1 and shakes the camera for
 * Duration. Update then sets both motors from the curves at the elapsed time and destroys the
 * object once Duration has passed.
 */
using UnityEngine;

public class EnvironmentalShake : MonoBehaviour {

    public float Duration;
    public AnimationCurve LeftMotorLevel;
    public AnimationCurve RightMotorLevel;
    public float CameraShakeIntensity = 0.3f;

    private PressureInputManager.ControllerShakeInstance[] _shakes;
    private float _time;

    // Use this for initialization
    void Start () {
        float v1 = LeftMotorLevel.Evaluate(0);
        float v2 = RightMotorLevel.Evaluate(0);
        _time = 0;
        _shakes = new PressureInputManager.ControllerShakeInstance[]{
            PressureInputManager.ShakeController(0, Duration, v1, v2),
            PressureInputManager.ShakeController(1, Duration, v1, v2),
        };

        if (CameraShake.Instance != null)
            CameraShake.Instance.Shake(Duration, CameraShakeIntensity);
    }

    // Update is called once per frame
    void Update () {
        UpdateVibration();
        // Unscaled time keeps the rumble following its curves and ending on time while the game is
        // paused or slowed.
        _time += Time.unscaledDeltaTime;

        if (_time >= Duration) {
            Destroy(this.gameObject);
        }
    }

    void UpdateVibration() {
        float v1 = LeftMotorLevel.Evaluate(_time);
        float v2 = RightMotorLevel.Evaluate(_time);

        for (int i = 0; i < _shakes.Length; i++) {
            // Null entries are skipped, leaving that controller's rumble alone.
            if (_shakes[i] != null) {
                _shakes[i].LeftMotorLevel = v1;
                _shakes[i].RightMotorLevel = v2;
            }
        }
    }
}
