using UnityEngine;

namespace GalteRia.Common.Scripts
{
    public class FollowObject : MonoBehaviour
    {
        private Vector3 distance;
        public Transform ObjectToFollow;

        // Start is called before the first frame update
        void Start()
        {
            // The offset is captured once at Start; only position follows, not rotation.
            distance = transform.position - ObjectToFollow.position;
        }

        // Update is called once per frame
        void LateUpdate()
        {
            // LateUpdate runs after all Update calls, so movement made there is already included.
            transform.position = ObjectToFollow.position + distance;
        }
    }
}
