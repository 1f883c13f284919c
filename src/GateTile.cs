/*
 * Holds a gate tile's two trigger objects so DeactivateTriggers can switch both off together.
 */
using UnityEngine;

public class GateTile : MonoBehaviour
{
    public GameObject NextChunkTriggerObj;

    public GameObject ClearChunkTriggerObj;

    public void DeactivateTriggers()
    {
        NextChunkTriggerObj.SetActive(false);
        ClearChunkTriggerObj.SetActive(false);
    }
}
