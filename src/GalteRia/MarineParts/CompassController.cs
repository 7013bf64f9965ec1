using GalteRia.Common.Scripts;
using UnityEngine;

namespace GalteRia.MarineParts
{
    /// <summary>
    /// Rotates the ship to the compass north
    /// </summary>
    public class CompassController : MonoBehaviour
    {
        private DeBug debug;

        /// <summary>
        /// Is true show debug messages
        /// </summary>
        public bool ShowDebug;
        /// <summary>
        /// The actual north direction
        /// </summary>
        public Vector3 North = new Vector3(0, 0, 1);
        /// <summary>
        /// Rotation lerp factor
        /// </summary>
        public float LearpSpeed;
        /// <summary>
        /// The actual course in degrees
        /// </summary>
        public float Course;

        private void Start()
        {
            debug = new DeBug(ShowDebug);
        }

        /// <summary>
        /// Course is 360 minus the local yaw, giving a range of (0, 360]. A yaw of 90 gives 270,
        /// and a yaw of 0 gives 360.
        /// </summary>
        private void Update()
        {
            // rotate the ship to the compas north
            Quaternion toRotation = Quaternion.LookRotation(North);

            // LearpSpeed is a per-frame fraction clamped to 0..1: 0 never turns and 1 snaps at
            // once. The turn rate depends on frame rate.
            transform.rotation = Quaternion.Lerp(transform.rotation, toRotation, LearpSpeed);

            // calculate theactual course
            Course = 360 - transform.localRotation.eulerAngles.y;

            if (ShowDebug)
            {
                Debug.Log($"Compass Course: {Course}");
            }
        }
    }
}
