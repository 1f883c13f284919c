/*
 * Removes this component from its object as soon as it wakes, so it has no effect at runtime.
 */
using UnityEngine;

public class LinuxCameraModifier : MonoBehaviour
{
  void Awake()
  {
    Destroy(this);
  }

}
