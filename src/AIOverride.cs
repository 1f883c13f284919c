/*
 * Trigger volume that, when an object tagged enemy enters it, passes its override type and two
 * parameters to that collider's AIBase, changing the lateral target it drives toward.
 */
using System;
using UnityEngine;

public class AIOverride : MonoBehaviour
{

    public enum OverrideType
    {
        None,
        AvoidCenter,
        LeftRight
    }

    public OverrideType Type;
    public float param1;
    public float param2;


    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("enemy"))
        {
            AIBase actorController = CarrotHelper.TryToGetComponent<AIBase>(other);

            if (actorController != null)
            {
                actorController.SetOverride(Type, param1, param2);
            }
        }
    }
}
