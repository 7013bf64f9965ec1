/*
 * Turns Unity trigger callbacks into enter, stay and exit events that carry the other GameObject
 * and a contact point. Start gives the object a kinematic, gravity-free Rigidbody, adding one if
 * it is missing, so trigger callbacks fire without physics moving the object.
 */
using UnityEngine;

namespace GalteRia.Interaction
{
    public class ReactOnCollision : MonoBehaviour
    {
        public event System.Action<Vector3, GameObject> EnterTrigger;
        public event System.Action<Vector3, GameObject> StayTrigger;
        public event System.Action<Vector3, GameObject> ExitTrigger;

        // Start is called before the first frame update
        void Start()
        {
            var rigidbody = GetComponent<Rigidbody>();
            if (rigidbody == null)
            {
                rigidbody = gameObject.AddComponent<Rigidbody>();
            }

            rigidbody.isKinematic = true;
            rigidbody.useGravity = false;
        }

        private void OnTriggerEnter(Collider other)
        {
            EnterTrigger?.Invoke(GetClosestPoint(other, transform.position), other.gameObject);
        }

        private void OnTriggerStay(Collider other)
        {
            StayTrigger?.Invoke(GetClosestPoint(other, transform.position), other.gameObject);
        }

        private void OnTriggerExit(Collider other)
        {
            ExitTrigger?.Invoke(GetClosestPoint(other, transform.position), other.gameObject);
        }

        private Vector3 GetClosestPoint(Collider other, Vector3 position)
        {
            var point = position;

            // Collider.ClosestPoint supports only these collider kinds; for any other kind, such
            // as a non-convex mesh, this object's own position is returned. A position inside the
            // other collider is returned unchanged.
            if (other is BoxCollider
                || other is SphereCollider
                || other is CapsuleCollider
                || (other is MeshCollider meshCollider && meshCollider.convex))
            {
                point = other.ClosestPoint(position);
            }

            return point;
        }
    }
}
