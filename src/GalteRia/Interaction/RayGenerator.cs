/*
 * Drives a teleport aim arc made of particles: the locomotion controller's begin, continue, end
 * and cancel events show, aim and hide a handle whose child emitter fires gravity-bent particles.
 * A ParticleCollider on the emitter reports hits, which are queued and then drained in Update and
 * FixedUpdate to place a marker where the arc lands. Each placed hit restarts a stopwatch, and on
 * end the player is moved to the marker only if that stopwatch shows a recent hit. Cancel hides
 * everything without moving the player, and the Before/After teleport and Started/Stopped events
 * let other code react.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;


namespace GalteRia.Interaction
{
    public class RayGenerator : LocomotionBehaviourBase
    {
        [Tooltip("How fast are the particles of the internal ParticleSystem")]
        public float ParticleStartSpeed = 10;
        [Tooltip("How heavy is the gravity of the internal ParticleSystem")]
        public float ParticleGravityModifier = 20;

        public float EmissionRate = 500;

        /// <summary>
        /// GaneObject of the ray generator handle. If its null a cube is instantiated
        /// </summary>
        [Tooltip("GaneObject of the ray generator handle. If its null a cube is instantiated")]
        public GameObject RayGeneratorHandle;
        /// <summary>
        /// GaneObject of the ray generator marker (hint: remove/deselct colloider)
        /// </summary>
        [Tooltip("GaneObject of the ray generator marker (hint: remove/deselct colloider)")]
        public GameObject RayGeneratorMarker;
        /// <summary>
        /// The ParticleSystem used by the ray generator handle. If its null a default ParticleSystem is instantiated
        /// </summary>
        [Tooltip("The ParticleSystem used by the ray generator handle. If its null a default ParticleSystem is instantiated")]
        public ParticleSystem RayGeneratorParticleSystem;

        /// <summary>
        /// Filled by OnParticleCollided and emptied by SetMarkerPosition; only the newest entry is
        /// used, and older ones are dropped.
        /// </summary>
        List<ParticleCollider.ParticleCollidesEventArgs> colliderEventArgs;
        GameObject particleSystemHandle;
        ParticleCollider particleCollider;

        /// <summary>
        /// The GameObject that collided (by ParticleSystem) with registered with particleCollider
        /// </summary>
        GameObject hitObjectByParticleCollider;

        /// <summary>
        /// Reset (and so stopped) when aiming starts and restarted on every placed hit, so
        /// IsRunning tells whether this press has hit anything and ElapsedMilliseconds tells how
        /// long ago.
        /// </summary>
        Stopwatch stopWatch;


        #region Custom EventArgs

        public class SetTeleportPositionEventArgs : EventArgs
        {
            public SetTeleportPositionEventArgs(Vector3 position)
            {
                Position = position;
            }

            public Vector3 Position { get; }
        }

        #endregion

        #region Events

        public event EventHandler<SetTeleportPositionEventArgs> BeforeTeleportSetPosition;
        public event EventHandler<SetTeleportPositionEventArgs> AfterTeleportSetPosition;
        public event Action<Vector3, Quaternion> RayGeneratorStarted;
        public event Action<Vector3, Quaternion> RayGeneratorStopped;

        #endregion Events


        #region Methods

        protected override void Init()
        {
            base.Init();

            locomotionController.BeginLocomotion += () => StartRayGenerator();
            locomotionController.ContinueLocomotion += () => RunRayGenerator();
            locomotionController.EndLocomotion += () => StopRayGenerator();
            locomotionController.CancelLocomotion += () => StopRayGenerator(ignoreTeleportPosition: true);

            stopWatch = new Stopwatch();
            // Handle setup must come first because it creates particleSystemHandle, which the
            // particle setup uses, and both must precede adding ParticleCollider, which needs
            // RayGeneratorParticleSystem to be set.
            SetupRayGeneratorHandle();
            SetupRayGeneratorParticleSystem();

            particleCollider = RayGeneratorParticleSystem.gameObject.AddComponent<ParticleCollider>();
            particleCollider.ParticleCollided += OnParticleCollided;
            colliderEventArgs = new List<ParticleCollider.ParticleCollidesEventArgs>();
        }

        void OnParticleCollided(object sender, ParticleCollider.ParticleCollidesEventArgs e)
        {
            colliderEventArgs.Add(e);
        }

        void Update()
        {
            SetMarkerPosition("Update");
        }

        void FixedUpdate()
        {
            SetMarkerPosition("FixedUpate");
        }

        private void SetMarkerPosition(string sender)
        {
            // With no queued hit, the marker stays where it was and the stopwatch is left
            // untouched.
            if (!colliderEventArgs.Any()) { return; }
            var lastEventArgs = colliderEventArgs.Last();
            colliderEventArgs.Clear();
            hitObjectByParticleCollider = lastEventArgs.HitObject;
            if (lastEventArgs.ParticleCollisionEvents.Count > 0)
            {
                stopWatch.Restart();
                // Uses the last collision event of the newest report; earlier events are ignored.
                var particleCollisionEvent = lastEventArgs.ParticleCollisionEvents[lastEventArgs.ParticleCollisionEvents.Count - 1];
                var intersection = particleCollisionEvent.intersection;
                var normal = particleCollisionEvent.normal;

                // Corrects for movement of the hit object since the collision was recorded: if it
                // moved from (0,0,0) to (1,0,0), the delta is (-1,0,0) and the marker lands one
                // unit further along +x, staying on the moved surface.
                var colliderObjDelta = lastEventArgs.HitObjPosAtColliderTime - lastEventArgs.HitObject.transform.position;
                RayGeneratorMarker.transform.position = intersection - colliderObjDelta;
                RayGeneratorMarker.transform.rotation = Quaternion.LookRotation(normal);
            }
        }

        void SetupRayGeneratorHandle()
        {
            if (RayGeneratorHandle == null)
            {
                RayGeneratorHandle = GameObject.CreatePrimitive(PrimitiveType.Cube);
                RayGeneratorHandle.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            }
            else
            {
                // An assigned handle is copied, and the field then refers to the copy, not to the
                // assigned object; the same holds for the marker below.
                RayGeneratorHandle = GameObject.Instantiate(RayGeneratorHandle);
            }

            RayGeneratorHandle.transform.position = Vector3.zero;
            RayGeneratorHandle.SetActive(false);
            // A disabled collider takes no part in the emitter's world collisions, so particles do
            // not stop on the handle.
            if (RayGeneratorHandle.TryGetComponent<Collider>(out var collider_))
            {
                collider_.enabled = false;
            }

            // The emitter object sits under the handle, turned 180 degrees about world Y and then
            // moved 0.3 along its own forward axis.
            particleSystemHandle = new GameObject();
            particleSystemHandle.transform.SetParent(RayGeneratorHandle.transform);
            particleSystemHandle.transform.rotation = Quaternion.Euler(0, 180f, 0);
            particleSystemHandle.transform.Translate(Vector3.forward * 0.3f);

            if (RayGeneratorMarker == null)
            {
                RayGeneratorMarker = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                RayGeneratorMarker.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            }
            else
            {
                RayGeneratorMarker = GameObject.Instantiate(RayGeneratorMarker);
            }

            RayGeneratorMarker.transform.position = Vector3.zero;
            RayGeneratorMarker.SetActive(false);
            // The marker sits where particles land; with its collider disabled, particles do not
            // stop on the marker itself.
            if (RayGeneratorMarker.TryGetComponent<Collider>(out var collider))
            {
                collider.enabled = false;
            }
        }

        void SetupRayGeneratorParticleSystem()
        {
            if (RayGeneratorParticleSystem == null)
            {
                var particleSystem = particleSystemHandle.AddComponent<ParticleSystem>();
                var particleSystemMain = particleSystem.main;
                particleSystemMain.startSize = 0.01f;
                particleSystemMain.gravityModifier = ParticleGravityModifier;
                particleSystemMain.startSpeed = ParticleStartSpeed;

                var shape = particleSystem.shape;
                // With the shape module off, particles leave from the emitter's origin along its
                // forward axis in a single stream.
                shape.enabled = false;

                var emission = particleSystem.emission;
                emission.rateOverTime = EmissionRate;

                var particleSetting = particleSystem.collision;
                particleSetting.enabled = true;
                particleSetting.sendCollisionMessages = true;
                // World collision with lifetimeLoss 1 and maxKillSpeed 0 ends each particle at its
                // first hit, so the arc stops at the landing point; sendCollisionMessages lets
                // collision callbacks reach scripts.
                particleSetting.type = ParticleSystemCollisionType.World;
                particleSetting.dampen = 0;
                particleSetting.bounce = 0;
                particleSetting.lifetimeLoss = 1;
                particleSetting.maxKillSpeed = 0;
                RayGeneratorParticleSystem = particleSystem;
            }
            else
            {
                RayGeneratorParticleSystem.transform.position = Vector3.zero;
                RayGeneratorParticleSystem.transform.rotation = Quaternion.Euler(new Vector3(0, 180f, 0));
                // SetParent keeps the world pose set just before, so an assigned system stays at
                // the origin with that rotation rather than taking the emitter's offset.
                RayGeneratorParticleSystem.transform.SetParent(particleSystemHandle.transform);
            }

            RayGeneratorParticleSystem.Stop();
        }

        private void StartRayGenerator()
        {
            stopWatch.Reset();
            // Nothing is shown unless the device supplies a handle position;
            // RaiseRayGeneratorStarted runs in both cases with whatever position the out parameter
            // holds.
            if (interactionDevice.TryGetLocomotionTeleportHandlePosition(out var position))
            {
                RayGeneratorHandle.transform.position = position;
                RayGeneratorHandle.transform.SetParent(this.transform);
                RayGeneratorParticleSystem.Play();
                RayGeneratorHandle.SetActive(true);
                RayGeneratorMarker.SetActive(true);
            }

            RaiseRayGeneratorStarted(position, Quaternion.identity);
        }

        private void RunRayGenerator()
        {
            if (interactionDevice.TryGetLocomotionTeleportLookAtPosition(out var lookAtPosition))
            {
                // Turning the handle also turns its child emitter, which changes the arc's
                // direction each time ContinueLocomotion fires.
                RayGeneratorHandle.transform.LookAt(lookAtPosition);
            }
        }

        private void StopRayGenerator(bool ignoreTeleportPosition = false)
        {
            RayGeneratorHandle.SetActive(false);
            // The handle stays parented to this transform while hidden, ready for the next start;
            // the marker is detached to the scene root.
            RayGeneratorHandle.transform.SetParent(this.transform);
            RayGeneratorParticleSystem.Stop();
            RayGeneratorMarker.SetActive(false);
            RayGeneratorMarker.transform.SetParent(null);

            if (!ignoreTeleportPosition)
            {
                // Teleport only if a particle hit of this press restarted the stopwatch within the
                // last 200 ms, so a stale marker position is not used.
                if (stopWatch.IsRunning && stopWatch.ElapsedMilliseconds < 200)
                {
                    // Before and After both pass transform.position as read at the moment of their
                    // call, so subscribers can compare the pose on either side of MovePlayer.
                    BeforeTeleportSetPosition?.Invoke(this, new SetTeleportPositionEventArgs(transform.position));
                    locomotionController.MovePlayer(RayGeneratorMarker.transform.position, MoveType.Absolute);
                    AfterTeleportSetPosition?.Invoke(this, new SetTeleportPositionEventArgs(transform.position));
                }
            }

            // Stopped is raised on every stop, including a cancel and a stop that did not
            // teleport.
            RaiseRayGeneratorStopped(transform.position, transform.rotation);
        }
        #endregion Methods

        #region Protected methods

        /// <summary>
        /// Protected virtual so derived classes can change how Started is raised; both raise
        /// helpers do nothing when no handler is attached.
        /// </summary>
        protected virtual void RaiseRayGeneratorStarted(Vector3 position, Quaternion rotation)
        {
            RayGeneratorStarted?.Invoke(position, rotation);
        }

        protected virtual void RaiseRayGeneratorStopped(Vector3 position, Quaternion rotation)
        {
            RayGeneratorStopped?.Invoke(position, rotation);
        }

        #endregion Protected methods
    }
}
