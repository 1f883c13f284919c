/*
 * Offsets the object's local position by the sum of up to eight Perlin-noise shakes that fade over
 * their lifetime. Start records the rest position and seeds every slot, and Shake claims the first
 * idle slot. Update advances active slots in unscaled time, and StopScreenshakeImmediately clears
 * all slots and snaps back to the rest position.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
  private const int MAX_SHAKES = 8;
  public struct CameraShakeInstance
  {
    public float TimeLeft;
    public float Duration;
    public float MaxIntensity;
    public float Turbulence;

    private float PerlinXOffset;
    private float PerlinYOffset;
    private float PerlinZOffset;

    public void Init()
    {
      // Each slot samples noise from its own random offset in [-50, 50), so concurrent shakes do
      // not move in lockstep.
      Turbulence = 13;
      PerlinXOffset = 100*Random.value - 50;
      PerlinYOffset = 100*Random.value - 50;
      PerlinZOffset = 100*Random.value - 50;
      TimeLeft = -1;
    }

    public Vector3 ShakeVector
    {
      get
      {
        // Slots whose TimeLeft is at or below zero, or above Duration, contribute nothing, and a
        // zero Duration returns before the division below.
        if (Duration == 0 || TimeLeft > Duration
          || TimeLeft <= 0)
          return Vector3.zero;
        float t = (TimeLeft) / Duration;
        // This equals 1 - t³, so the noise sample point moves fastest when the shake starts and
        // slows as it ends; for t = 0.5, f = 0.875. Each axis maps noise from [0, 1] to [-1, 1]
        // and is scaled by MaxIntensity * t, so the amplitude falls linearly to zero.
        float f = Mathf.Pow(1 - t - 1, 3) + 1;
        return new Vector3((Mathf.PerlinNoise(PerlinXOffset + f * Turbulence, PerlinXOffset) - .5f) * 2,
                           (Mathf.PerlinNoise(PerlinYOffset + f * Turbulence, PerlinYOffset) - .5f) * 2,
                           (Mathf.PerlinNoise(PerlinZOffset + f * Turbulence, PerlinZOffset) - .5f) * 2)
                           * MaxIntensity * t;
      }
    }
  }

  private CameraShakeInstance[] _shakes = new CameraShakeInstance[MAX_SHAKES];
  private Vector3 originPosition;

  void Start()
  {
    originPosition = transform.localPosition;

    for(int i = 0; i < _shakes.Length; ++i)
    {
      _shakes[i].Init();
    }
  }

  public static CameraShake Instance;

  void OnEnable()
  {
    if (Instance != null)
      Debug.LogWarning("CameraShake instance already exists!");
    Instance = this;
  }

  void OnDisable()
  {
    StopScreenshakeImmediately();
  }

  void Update()
  {
    Vector3 shakeOffset = Vector3.zero;

    for (int i=0; i<_shakes.Length; ++i)
    {
      if (_shakes[i].TimeLeft > 0)
      {
        shakeOffset += _shakes[i].ShakeVector;
        // Unscaled time keeps shakes running at the same speed when the time scale is changed or
        // zero.
        _shakes[i].TimeLeft -= Time.unscaledDeltaTime;
      }
    }

    transform.localPosition = originPosition + shakeOffset;

    if (Input.GetKeyDown(KeyCode.Alpha6))
      Shake(0.3f, 0.25f);
    if (Input.GetKeyDown(KeyCode.Alpha5))
      Shake(0.2f, 0.15f);
  }

  /// <summary>
  /// Start a shake on the camera
  /// </summary>
  /// <param name="duration">How long the shake should last in seconds</param>
  /// <param name="intensity">How far the camera will jiggle in world-space units</param>
  public void Shake(float duration, float intensity)
  {
    for(int i = 0; i < _shakes.Length; ++i)
    {
      // If all eight slots are busy the request is dropped. Stored values are stretched:
      // Shake(0.3f, 0.25f) runs 0.6 s with MaxIntensity 0.375.
      if (_shakes[i].TimeLeft <= 0)
      {
        _shakes[i].MaxIntensity = intensity * 1.5f;
        _shakes[i].Duration = duration * 2.0f;
        _shakes[i].TimeLeft = _shakes[i].Duration;
        break;
      }
    }
  }

  public void StopScreenshakeImmediately()
  {
    for (int i = 0; i < _shakes.Length; ++i)
    {
      _shakes[i].TimeLeft = -1;
    }
    transform.localPosition = originPosition;
  }
}
