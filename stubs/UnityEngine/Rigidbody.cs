// Stand-in for UnityEngine (Unity 4.6): Rigidbody.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Rigidbody()
        {
            mass = 1f;
            useGravity = true;
        }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; }
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            float scale;
            switch (mode)
            {
                case ForceMode.Force: scale = Time.fixedDeltaTime / mass; break;
                case ForceMode.Acceleration: scale = Time.fixedDeltaTime; break;
                case ForceMode.Impulse: scale = 1f / mass; break;
                default: scale = 1f; break;
            }
            velocity = velocity + force * scale;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            // The position is ignored, so no torque results, unlike Unity, which also spins the
            // body.
            AddForce(force, mode);
        }

        /// <summary>
        /// Does nothing here; Unity wakes a sleeping body.
        /// </summary>
        public void WakeUp()
        {
        }
    }
}
