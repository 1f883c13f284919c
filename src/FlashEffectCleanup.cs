/*
 * Destroys this object's Renderer material instances, the copies FlashEffect tints, when the
 * object is destroyed.
 */
using UnityEngine;

public class FlashEffectCleanup : MonoBehaviour {

	void OnDestroy()
	{
        Renderer renderer = GetComponent< Renderer>();

        //cleanup material instances
        for (int i = 0; i < renderer.materials.Length; i++) {
            Destroy(renderer.materials[i]);
        }
	}
}
