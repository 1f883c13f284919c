/*
 * Describes a sand, water or slowing surface effect on the object it is added to, and exposes drag
 * and stiffness values for that type from shared static tuning fields. Several mods can sit on one
 * object. A slow mod unlocks the vehicle gun on Start. Decay, scheduled when DecayTime is
 * positive, relocks the gun only if no other slow mod remains, then destroys the component and
 * asks VehicleControler to update its surface mods.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurfaceMod : MonoBehaviour {

	/// <summary>
	/// These tuning values are shared by every instance; fields without an initializer are 0.
	/// </summary>
	public static float s_Water_ModifiedDrag = 0.3f;
    public static float s_Water_ModifiedStiffnessForward;
	public static float s_Water_ModifiedStiffnessSide = -1.0f;

	public static float s_Sand_ModifiedDrag = 1.3f;
	public static float s_Sand_ModifiedStiffnessForward = 0.7f;
    public static float s_Sand_ModifiedStiffnessSide;

	public static float s_Slow_ModifiedDrag = 2.5f;
    public static float s_Slow_ModifiedStiffnessForward;
    public static float s_Slow_ModifiedStiffnessSide;
    public static float s_Slow_DecayTime = 2.0f;

    public SurfaceType Type;
    /// <summary>
    /// A value of zero or below schedules no Decay.
    /// </summary>
    public float DecayTime = -1;

	public enum SurfaceType
	{
		sand,
		water,
        slow
	}

	void Start () {
		
		if( Type == SurfaceType.slow )
		{
			var vc = GetComponent<VehicleControler>();
			if( vc.Gun != null )
			{
				vc.Gun.SetLock( false );
			}
		}

		if( DecayTime > 0 )
            Invoke("Decay", DecayTime);
	}

    void Decay()
    {
		VehicleControler vc = GetComponent<VehicleControler>();
		// The count still includes this component, so fewer than 2 means it is the only slow mod.
		if( Type == SurfaceType.slow && NumberOfSurfaceMods(Type) < 2 && vc.Gun != null )
		{
			vc.Gun.SetLock( true );
		}
		Destroy(this);
		// Destroy is deferred until the end of the frame, so this component still exists during
		// this call.
		vc.UpdateSurfaceMods();
    }

	public float Drag {
		get {
			float result = 0;
			switch( Type ) {
				case SurfaceType.sand:
					result = SurfaceMod.s_Sand_ModifiedDrag;
                    break;
				case SurfaceType.water:
					result = SurfaceMod.s_Water_ModifiedDrag;
                    break;
				case SurfaceType.slow:
					result = SurfaceMod.s_Slow_ModifiedDrag;
                    break;
			}
            return result;
		}
	}

    public float StiffnessSide {
        get {
			float result = 0;
			switch( Type ) {
				case SurfaceType.sand:
                    result = SurfaceMod.s_Sand_ModifiedStiffnessSide;
                    break;
				case SurfaceType.water:
                    result = SurfaceMod.s_Water_ModifiedStiffnessSide;
                    break;
				case SurfaceType.slow:
                    result = SurfaceMod.s_Slow_ModifiedStiffnessSide;
                    break;
			}
            return result;
		}
    }

	public float StiffnessForward {
		get {
			float result = 0;
			switch( Type ) {
				case SurfaceType.sand:
                    result = SurfaceMod.s_Sand_ModifiedStiffnessForward;
                    break;
				case SurfaceType.water:
                    result = SurfaceMod.s_Water_ModifiedStiffnessForward;
                    break;
				case SurfaceType.slow:
                    result = SurfaceMod.s_Slow_ModifiedStiffnessForward;
                    break;
			}
			return result;
		}
	}

	/// <summary>
	/// Counts the components on this object with the given type, including this one when it
	/// matches.
	/// </summary>
	public int NumberOfSurfaceMods(SurfaceType type) {
		SurfaceMod[] mods = gameObject.GetComponents<SurfaceMod>();
		List<SurfaceMod> workingMods = new List<SurfaceMod>();
		foreach(SurfaceMod mod in mods) {
			if(mod.Type == type) {
				workingMods.Add(mod);
			}
		}
		return workingMods.Count;
	}
}
