/*
 * Copies this object's active state to every LensFlare object under LensFlareParent, turning them
 * on when enabled and off when disabled. ExecuteInEditMode makes this also happen in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TitancountLampSwitch : MonoBehaviour
{
    public Transform LensFlareParent;

    void OnEnable()
    {
        // Passing true also finds flares that are inactive, such as those switched off by
        // OnDisable.
        LensFlare[] lensFlares = LensFlareParent.GetComponentsInChildren<LensFlare>(true);
        foreach (LensFlare lensFlare in lensFlares)
        {
            lensFlare.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        LensFlare[] lensFlares = LensFlareParent.GetComponentsInChildren<LensFlare>(true);
        foreach (LensFlare lensFlare in lensFlares)
        {
            lensFlare.gameObject.SetActive(false);
        }
    }
}
