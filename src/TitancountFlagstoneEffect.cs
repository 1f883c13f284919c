/*
 * Pooled effect that, on each enable, resets and shows its collider and plays all particles. A
 * coroutine then moves the collider until ColliderLifetime, hides it after that, and recycles the
 * object at TotalLifetime.
 */
using System.Collections;
using UnityEngine;

public class TitancountFlagstoneEffect : MonoBehaviour
{
  public Transform ColliderTransform;
  public float ColliderLifetime;
  public float TotalLifetime;
  public ParticleSystem[] Particles;
  
  void OnEnable()
  {
    ColliderTransform.localPosition = Vector3.zero;
    ColliderTransform.gameObject.SetActive(true);
    for (int i = 0; i < Particles.Length; ++i)
    {
      Particles[i].Play();
    }

    StartCoroutine(Decay());
  }

  IEnumerator Decay()
  {
    float t = 0;

    while (t < TotalLifetime)
    {
      if (t < ColliderLifetime && ColliderTransform.gameObject.activeSelf)
      {
        // Subtracting Vector3.down moves the collider up by one unit per second in world space.
        ColliderTransform.position -= Vector3.down * Time.deltaTime;
      }
      else if (t > ColliderLifetime && ColliderTransform.gameObject.activeSelf)
      {
        ColliderTransform.gameObject.SetActive(false);
      }

      t += Time.deltaTime;

      yield return null;
    }

    gameObject.Recycle();
  }
}
