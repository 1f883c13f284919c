// Stand-in for UnityEngine.Joint and SpringJoint (Unity engine): settings kept; no joint is solved and none breaks.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Vector3 axis { get; set; } = Vector3.right;
    }

    public class SpringJoint : Joint
    {
    }
}
