// Stand-in for UnityEngine (Unity 4.6): Joint, HingeJoint, SpringJoint and FixedJoint.
namespace UnityEngine
{
    /// <summary>
    /// The properties are only stored; nothing here connects or constrains bodies, unlike Unity's
    /// joints.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Joint()
        {
            axis = new Vector3(1f, 0f, 0f);
            autoConfigureConnectedAnchor = true;
        }

        public Rigidbody connectedBody { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public Vector3 axis { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; }
        public bool enableCollision { get; set; }
    }

    public class HingeJoint : Joint
    {
        public bool useSpring { get; set; }
    }

    public class SpringJoint : Joint
    {
        public SpringJoint()
        {
            spring = 10f;
            damper = 0.2f;
        }

        public float spring { get; set; }
        public float damper { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
    }

    public class FixedJoint : Joint
    {
    }
}
