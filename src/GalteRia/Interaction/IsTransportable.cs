/*
 * Each LateUpdate casts a ray along the object's own -up axis from its position plus
 * PositionOffset, DistanceToGround long, and makes the closest collider carrying a Transporter the
 * target of the required FollowMe2 component. When no such collider is found, the follow target is
 * cleared once and stays cleared until a Transporter is hit again.
 */
using System.Linq;
using GalteRia.Common.Scripts;

using GalteRia.Transport;

using UnityEngine;
namespace GalteRia.Interaction
{
    [RequireComponent(typeof(FollowMe2))]
    public class IsTransportable : MonoBehaviour
    {
        DeBug debug;

        IFollowMe followMe;

        /// <summary>
        /// True after the follow target has been cleared; it keeps SetObjectToFollow(null) from
        /// being called again on every frame that has no Transporter below.
        /// </summary>
        bool isFollowMeReseted;

        public bool ShowDebug;

        public float DistanceToGround = 2;

        public Vector3 PositionOffset = Vector3.zero;

        public Transform Marker;

        public bool IsTransporting { get; private set; }

        // Start is called before the first frame update
        void Start()
        {
            debug = new DeBug(ShowDebug);
            followMe = GetComponent<FollowMe2>();
        }

        void LateUpdate()
        {
            CheckTransporter();
        }

        private void CheckTransporter()
        {
            var origin = transform.position + PositionOffset;
            if (ShowDebug && Marker != null)
            {
                Marker.position = origin;
            }

            var hits = Physics.RaycastAll(new Ray(origin, -transform.up), DistanceToGround).OrderBy(h => h.distance);
            IsTransporting = false;
            foreach (var hit in hits)
            {
                debug.DrawLine(origin, hit.point);
                var hitTransform = hit.collider.transform;
                // The nearest hit carrying a Transporter wins; RaycastAll's own order is not
                // guaranteed, so the hits are sorted by distance.
                if (hitTransform.TryGetComponent<Transporter>(out var transporter))
                {
                    IsTransporting = true;
                    isFollowMeReseted = false;
                    // Only a changed target is passed on, so standing on the same Transporter
                    // makes no call per frame.
                    if (followMe.ObjectToFollow != hitTransform)
                    {
                        debug.Log($"Set transporter: {hitTransform.name} as ObjectToFollow");
                        followMe.SetObjectToFollow(hitTransform);
                    }
                    break;
                }
            }
            if (!IsTransporting && !isFollowMeReseted)
            {
                debug.Log($"Cut Transporter; Reset ObjectToFollow");
                followMe.SetObjectToFollow(null);
                isFollowMeReseted = true;
            }
        }
    }
}
