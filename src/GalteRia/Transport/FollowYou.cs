/*
 * On start, adds a FollowMe2 to the named object and makes it follow this transform, keeping its
 * current relative offset.
 */
using UnityEngine;

namespace GalteRia.Transport
{
    public class FollowYou : MonoBehaviour
    {
        public Transform FollowingObject;

        private void Start()
        {
            if (FollowingObject != null)
            {
                IFollowMe otherFollowMe = FollowingObject.gameObject.AddComponent<FollowMe2>();
                otherFollowMe.SetObjectToFollow(transform);
            }
        }
    }
}
