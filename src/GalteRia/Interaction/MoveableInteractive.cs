/*
 * Lets the user drag an object while keeping the offset from where it was grabbed. Each frozen
 * axis is held at the value it had when the interaction started.
 */
using GalteRia.Common.Scripts;
using UnityEngine;

namespace GalteRia.Interaction
{
    public class MoveableInteractive : InteractiveBase
    {

        private Vector3 startDeltaToCenter;
        private Vector3 startTransformPosition;
        public bool FreezeAxisX;
        public bool FreezeAxisY;
        public bool FreezeAxisZ;



        protected virtual void Start()
        {
            // Keeps the base setup, which makes the Rigidbody kinematic and records the initial
            // pose.
            base.Start();
        }



        public override InteractiveType InteractiveType
        {
            get
            {
                return InteractiveType.Moveable;
            }
        }

        public override void StartInteraction(Vector3 actorPosition, Quaternion rotation)
        {
            base.StartInteraction(actorPosition, rotation);

            // Stores the grab offset and start position that Interact needs, so StartInteraction
            // must be called before Interact.
            startDeltaToCenter = actorPosition - transform.position;
            startTransformPosition = transform.position;
        }

        public override void Interact(Vector3 actorPosition, Quaternion rotation)
        {
            // Applies the stored offset first, then the message is sent, then frozen axes are
            // clamped. For example, an object at (0,0,0) grabbed at (1,0,0) with the hand moved to
            // (3,2,0) goes to (2,2,0), and with FreezeAxisY set it ends at (2,0,0).
            transform.position = actorPosition - startDeltaToCenter;

            EventAggregator.SendMsg("MoveableInteraction_Interact", this);

            if (FreezeAxisX)
            {
                transform.position = new Vector3(startTransformPosition.x, transform.position.y, transform.position.z);
            }

            if (FreezeAxisY)
            {
                transform.position = new Vector3(transform.position.x, startTransformPosition.y, transform.position.z);
            }
            if (FreezeAxisZ)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, startTransformPosition.z);
            }
        }


    }
}
