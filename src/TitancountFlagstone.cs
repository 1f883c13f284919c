/*
 * Breaks a flagstone: Destroy spawns the temporary collider at the stone's pose if one is set,
 * then deactivates the intact stone. The enable and disable handlers show BrokenModel exactly
 * while this object is inactive.
 */
using UnityEngine;

public class TitancountFlagstone : MonoBehaviour
{
    public GameObject BrokenModel;
    public GameObject TempColliderPrefab;

    /// <summary>
    /// This deactivates the object rather than destroying it, so enabling it again restores the
    /// intact stone and hides the broken one.
    /// </summary>
    public void Destroy()
    {
        if (TempColliderPrefab != null)
        {
            TempColliderPrefab.Spawn(transform.position, transform.rotation);
        }
        gameObject.SetActive(false);
    }
    void OnEnable()
    {
        BrokenModel.SetActive(false);
    }

    void OnDisable()
    {
        BrokenModel.SetActive(true);
    }
}
