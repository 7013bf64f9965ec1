/*
 * Collects particle collision events from this object's ParticleSystem and forwards them through
 * ParticleCollided. The event args carry the hit object and its position at the time of the
 * collision. The same list instance is reused for every collision.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalteRia.Interaction
{
    public class ParticleCollider : MonoBehaviour
    {
        private List<ParticleCollisionEvent> collisionEvents;
        private ParticleSystem particleSys;

        public event EventHandler<ParticleCollidesEventArgs> ParticleCollided;


        void Start()
        {
            collisionEvents = new List<ParticleCollisionEvent>();

            particleSys = GetComponent<ParticleSystem>();
        }

        void OnParticleCollision(GameObject other)
        {
            // Without a ParticleSystem on this object, collisions are ignored.
            if (particleSys != null)
            {
                var numCollisionEvents = particleSys.GetCollisionEvents(other, collisionEvents);

                Debug.Log($"numCollisionEvents {numCollisionEvents}");

                // Subscribers get the shared list, whose contents are overwritten on the next
                // collision.
                ParticleCollided?.Invoke(this, new ParticleCollidesEventArgs(other, collisionEvents));

                var col0 = collisionEvents[0];
                var intersection = col0.intersection;
                // Draws a 5-unit upward line from the first collision point for scene view
                // debugging.
                Debug.DrawLine(intersection, intersection + Vector3.up * 5);

            }
        }

        public class ParticleCollidesEventArgs : EventArgs
        {
            public ParticleCollidesEventArgs(GameObject hitObject, List<ParticleCollisionEvent> particleCollisionEvents)
            {
                HitObject = hitObject;
                ParticleCollisionEvents = particleCollisionEvents;
                // Records the hit object's position when the args are built, before it may move.
                HitObjPosAtColliderTime = HitObject.transform.position;
            }
            public GameObject HitObject { get; }
            public List<ParticleCollisionEvent> ParticleCollisionEvents { get; }
            public Vector3 HitObjPosAtColliderTime { get; }
        }
    }
}
