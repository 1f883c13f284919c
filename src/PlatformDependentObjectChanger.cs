/*
 * Holds a set of platforms, picked in the inspector as a bitmask.
 */
using UnityEngine;

public class PlatformDependentObjectChanger : MonoBehaviour
{
    [BitMask(typeof(Platforms))]
    public Platforms ExcludeFromPlatforms;
}
