/*
 * Holds collider settings on a GameObject and turns them into a real collider on demand.
 * CreateAndAddCollider adds a box, mesh or sphere collider to this object, or a CylinderCollider
 * to CylinderTransform's object, applying IsTrigger and Material in each case. For the cylinder
 * type, Awake first looks up a VehicleDestroyAnimation through GetComponentInParents and passes it
 * CylinderTransform's object via ExcludeFromDestruction.
 */
using UnityEngine;
using kode80.Colliders;

public class ColliderCreator : MonoBehaviour {

    public ColliderType Type;
    public bool IsTrigger;

    /// <summary>
    /// Read only by the MeshCollider type, together with Convex.
    /// </summary>
    public Mesh Mesh;
    public bool Convex = true;

    /// <summary>
    /// Radius serves the sphere and cylinder types, Center serves box and sphere, and Size serves
    /// only the box.
    /// </summary>
    public float Radius = 1F;
    public Vector3 Center = Vector3.zero;
    public Vector3 Size = Vector3.one;

    public PhysicMaterial Material;

    /// <summary>
    /// Must be set when Type is CylinderCollider, because both Awake and CreateAndAddCollider
    /// dereference it.
    /// </summary>
    public Transform CylinderTransform;
    private VehicleDestroyAnimation _destroyAnim;
    /// <summary>
    /// Copied onto the CylinderCollider as height, boxCount and widthScale.
    /// </summary>
    public float CylinderHeight = 1F;
    public int CylinderBoxCount = 5;
    public float CylinderWidthScale = 1;
    // ----------------------------------------------------------------------
    void Awake() {
        if (Type == ColliderType.CylinderCollider) {
            _destroyAnim = ExtensionMethods.GetComponentInParents<VehicleDestroyAnimation>(gameObject);
            if (_destroyAnim != null) {
                _destroyAnim.ExcludeFromDestruction(CylinderTransform.gameObject);
            }
        }
    }

    //----------------------------------------------------------------------
    public Collider CreateAndAddCollider() {
        Collider collider = null;
        switch (Type) {
            case ColliderType.BoxCollider:
                // Each call adds a new component, so calling it twice leaves two colliders.
                BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
                boxCollider.center = Center;
                boxCollider.size = Size;
                collider = boxCollider;
                break;

            case ColliderType.MeshCollider:
                MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
                meshCollider.convex = Convex;
                meshCollider.sharedMesh = Mesh;
                collider = meshCollider;
                break;

            case ColliderType.SphereCollider:
                SphereCollider sphereCollider = gameObject.AddComponent<SphereCollider>();
                sphereCollider.radius = Radius;
                sphereCollider.center = Center;
                collider = sphereCollider;
                break;

            case ColliderType.CylinderCollider:
                // CylinderCollider dictates deactivation of the tranform or it will get
                // activated in the case when collider creator and CC are apart
                var wasActive = CylinderTransform.gameObject.activeSelf;
                if (wasActive) {
                    CylinderTransform.gameObject.SetActive(false);
                }

                // The collider will live on CylinderTransform's object, so that object takes this
                // one's layer and tag.
                CylinderTransform.gameObject.layer = gameObject.layer;
                CylinderTransform.gameObject.tag = gameObject.tag;

                var cylinder = CylinderTransform.gameObject.AddComponent<CylinderCollider>();
                cylinder.radius = Radius;
                cylinder.height = CylinderHeight;
                cylinder.boxCount = CylinderBoxCount;
                cylinder.widthScale = CylinderWidthScale;
                // isTrigger and material are set directly here because collider stays null, which
                // skips the shared block below; callers get null back for this type.
                cylinder.isTrigger = IsTrigger;
                cylinder.material = Material;
                collider = null;

                // Return it to its state previous to the test
                if (wasActive) {
                    CylinderTransform.gameObject.SetActive(true);
                }
                break;
        }

        // Runs for the box, mesh and sphere types only.
        if (collider != null) {
            collider.isTrigger = IsTrigger;
            collider.material = Material;
        }

        return collider;
    }
}
