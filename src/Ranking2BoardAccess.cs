/*
 * A singleton behaviour that keeps its object alive across scene loads, then runs the base Awake.
 */
using UnityEngine;

public class Ranking2BoardAccess : GenericSingletonBehaviour<Ranking2BoardAccess>
{
    protected override void Awake()
    {
        Debug.Log("Ranking2BoardAccess started!!");
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }
    public override string GetName()
    {
        return "Ranking2BoardAccess";
    }
}
