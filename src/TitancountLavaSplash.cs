/*
 * A pooled splash that recycles itself 1 s after each enable. While it is active, an enemy-tagged
 * collider whose root holds TitancountPhase3 reports a lava hit.
 */
using UnityEngine;
public class TitancountLavaSplash : MonoBehaviour
{
    private void OnEnable()
    {
        Invoke("Decay", 1.0f);
    }
    private void Decay()
    {
        gameObject.Recycle();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Looking at the root lets hits on child colliders reach the component.
        var titancountPhase3 = other.transform.root.GetComponent<TitancountPhase3>();
        if (titancountPhase3 != null)
        {
            if (other.gameObject.CompareTag("enemy"))
            {
                titancountPhase3.HitByLava();
            }
        }
    }
}
