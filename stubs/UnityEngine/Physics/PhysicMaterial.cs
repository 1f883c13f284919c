// Stand-in for UnityEngine.PhysicMaterial (Unity engine): friction and bounce values kept.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
        public float bounciness;
        public PhysicMaterialCombine frictionCombine = PhysicMaterialCombine.Average;
        public PhysicMaterialCombine bounceCombine = PhysicMaterialCombine.Average;

        public PhysicMaterial() { }

        public PhysicMaterial(string name) { this.name = name; }

        internal PhysicMaterial Copy()
        {
            PhysicMaterial m = new PhysicMaterial(name + " (Instance)");
            m.dynamicFriction = dynamicFriction;
            m.staticFriction = staticFriction;
            m.bounciness = bounciness;
            m.frictionCombine = frictionCombine;
            m.bounceCombine = bounceCombine;
            return m;
        }
    }
}
