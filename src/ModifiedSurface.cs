/*
 * Acts as a trigger volume that adds or removes SurfaceMod components of its SurfaceType on
 * vehicles tagged "player" or "enemy". With EnableWhileInside the mod is added on enter and
 * removed on exit; EnableMod only adds, and DisableMod only removes on enter. Both paths look for
 * the VehicleControler on the touched object or its parents and call UpdateSurfaceMods after
 * changing mods. Removal has a separate branch for vehicles whose root name contains "aquamotor",
 * which are shut down instead.
 */
using System;
using System.Linq;
using Vectrosity;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ModifiedSurface : MonoBehaviour {

    public SurfaceMod.SurfaceType SurfaceType;
    public ModificationMethod Method = ModificationMethod.EnableWhileInside;

    void OnTriggerEnter(Collider other)
    {
        if ( Method == ModificationMethod.EnableWhileInside || Method == ModificationMethod.EnableMod )
        {
            addModifier(other.gameObject);
        }
        if (Method == ModificationMethod.DisableMod)
        {
            removeModifier(other.gameObject);
        }

    }

    void OnTriggerExit(Collider other)
    {
        if ( Method == ModificationMethod.EnableWhileInside)
        {
            removeModifier(other.gameObject);
        }
    }

    void removeModifier(GameObject target)
    {
        // This branch runs before the tag check, so such a vehicle is handled on removal whatever
        // its tag and never reaches SurfaceMod handling.
        if(target.transform.root.gameObject.name.Contains("aquamotor"))
        {
            target.GetComponentInParent<AIBase>().MovementEnabled = false;
            target.GetComponentInParent<VehicleControler>().enabled = false;
            // Particlesystem abstellen
            ParticleSystem[] ps = target.transform.root.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in ps)
            {
                p.Stop();
            }
            // Räder abstellen ...
            WheelCollider[] w = target.transform.root.GetComponentsInChildren<WheelCollider>();
            foreach (WheelCollider c in w)
            {
                // Deactivating the wheel objects leaves the body with no wheel contact.
                c.gameObject.SetActive(false);
            }
            
            Rigidbody rb = target.GetComponentInParent<Rigidbody>();
            // For example, mass 100 becomes 300 and a velocity of 10 becomes 8, while fixed drag
            // of 3 damps further motion.
            rb.velocity *= 0.8f;
            rb.mass *= 3f;
            rb.drag = 3f;
            rb.angularDrag = 3f;
            rb.angularVelocity *= 0.5f;
        }
        else if ((target.gameObject.CompareTag("player") || target.gameObject.CompareTag("enemy")))
        {
            VehicleControler vc = target.gameObject.GetComponent<VehicleControler>();
            if (vc == null)
            {
                // The collider may sit on a child, so the controller is also searched on parents.
                vc = target.GetComponentInParent<VehicleControler>();
            }
            if (vc != null)
            {
                SurfaceMod[] mods = vc.gameObject.GetComponents<SurfaceMod>();
                foreach (SurfaceMod mod in mods)
                {
                    // Only the first mod of this type is destroyed.
                    if(mod.Type == SurfaceType)
                    {
                        Destroy(mod);
                        break;
                    }
                }
                vc.UpdateSurfaceMods();
            }
        }
    }

    void addModifier(GameObject target)
    {
        if (target.gameObject.CompareTag("player") || target.gameObject.CompareTag("enemy"))
        {
            VehicleControler vc = target.gameObject.GetComponent<VehicleControler>();
            if (vc == null)
            {
                vc = target.GetComponentInParent<VehicleControler>();
            }
            if (vc != null)
            {
                // This check keeps at most one mod per SurfaceType on a vehicle, so repeated
                // entries add nothing.
                bool add = true;
                SurfaceMod[] mods = vc.gameObject.GetComponents<SurfaceMod>();
                foreach(SurfaceMod mod in mods){
                    if (mod.Type == SurfaceType)
                    {
                        add = false;
                        break;
                    }
                }


                if (add)
                {
                    SurfaceMod mod = vc.gameObject.AddComponent<SurfaceMod>();
                    mod.Type = SurfaceType;
                    vc.UpdateSurfaceMods();
                }
            }
        }
    }

    /// <summary>
    /// Groups a vehicle with a drag value and forward and side wheel stiffness values.
    /// </summary>
    struct CachedVehicleParameters
    {
        public VehicleControler vc;
        public float drag;
        public float WheelColliderStiffnessForward;
        public float WheelColliderStiffnessSide;
        public CachedVehicleParameters(VehicleControler vehicle, float vehicleDrag, float WheelStiffnessForward, float WheelStiffnesSide)
        {
            vc = vehicle;
            drag = vehicleDrag;
            WheelColliderStiffnessForward = WheelStiffnessForward;
            WheelColliderStiffnessSide = WheelStiffnesSide;
        }
    }

    /// <summary>
    /// Chooses which trigger events add or remove the mod, as handled in OnTriggerEnter and
    /// OnTriggerExit.
    /// </summary>
    public enum ModificationMethod
    { 
        EnableMod, DisableMod, EnableWhileInside
    }
}
