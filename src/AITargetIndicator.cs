/*
 * Each frame this draws a line from the parent transform to the root AIBase's target and moves a
 * marker there. Start waits one frame before looking up AIBase, so Update warns until it is found.
 */
using UnityEngine;
using System.Collections;

public class AITargetIndicator : MonoBehaviour {

    /// <summary> AI line renderer. </summary>
    public LineRenderer Line;
    /// <summary> Marker indicating target location. </summary>
    public Transform TargetPositionMarker;

    private AIBase mAIParent;

    /* SYSTEM FUNCTIONS */

    IEnumerator Start()
    {
        yield return null;
        mAIParent = transform.root.GetComponent<AIBase>();
    }

    void Update()
    {
        if (mAIParent != null)
        {
            // Target front-back is made absolute before the (left-right, front-back) pair becomes
            // a world point.
            float targetFrontBack = Sectormap.instance.GetAbsoluteFrontBack(mAIParent.TargetFrontBack);
            Vector2 spawnPoint = new Vector2(mAIParent.TargetLeftRight, targetFrontBack);    //LR, FB
            Vector3 spawnPos = Sectormap.instance.SectormapToWorld(spawnPoint);
            // Height is fixed at 0.1 whatever the conversion returned.
            spawnPos = new Vector3(spawnPos.x, 0.1f, spawnPos.z);

            Line.SetPosition(0, transform.parent.position);
            Line.SetPosition(1, spawnPos);
            TargetPositionMarker.position = spawnPos;
        }
        else
        {
            Debug.LogWarning("AITargetIndicator: no AI parent found!");
        }
    }
}
