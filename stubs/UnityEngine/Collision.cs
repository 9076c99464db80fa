// Stand-in for UnityEngine (Unity 4.6): Collision.
namespace UnityEngine
{
    public class Collision
    {
        private readonly Collider _collider;
        private readonly ContactPoint[] _contacts;

        public Collision(Collider collider, params ContactPoint[] contacts)
        {
            _collider = collider;
            // With no contacts given, one is made at the collider's bounds centre, whereas Unity
            // reports real contact points.
            if (contacts == null || contacts.Length == 0)
            {
                contacts = new[] { new ContactPoint(collider.bounds.center, collider) };
            }
            _contacts = contacts;
        }

        public Rigidbody rigidbody { get { return _collider.attachedRigidbody; } }
        public GameObject gameObject { get { Rigidbody body = rigidbody; return body != null ? body.gameObject : _collider.gameObject; } }
        public Transform transform { get { Rigidbody body = rigidbody; return body != null ? body.transform : _collider.transform; } }
        public ContactPoint[] contacts { get { return _contacts; } }
    }
}
