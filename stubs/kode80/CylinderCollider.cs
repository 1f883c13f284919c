// Stand-in for kode80.Colliders.CylinderCollider (kode80 add-on): the cylinder's settings kept; it builds no colliders here.
using UnityEngine;

namespace kode80.Colliders
{
    public class CylinderCollider : MonoBehaviour
    {
        public float radius = 0.5f;
        public float height = 1f;
        public int boxCount = 8;
        public float widthScale = 1f;
        public bool isTrigger;
        // A PhysicMaterial; typed loosely until the physics stand-in is in this build.
        public PhysicMaterial material;
    }
}
