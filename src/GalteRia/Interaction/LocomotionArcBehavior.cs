/*
 * Drives teleport locomotion with a ballistic arc. Init prepares a hidden handle and a landing
 * marker and hooks the locomotion controller's events. Begin places the handle at the device
 * position and spawns an ArcGenerator under it, continue re-aims the handle, end teleports to the
 * arc's hit, and cancel skips the teleport; end and cancel both destroy the arc. The arc's
 * HitTarget updates the marker at the hit and records the offset from the hit to the struck
 * object, which the end step uses to follow a moving target.
 */
using GalteRia.Common.Scripts;
using UnityEngine;

namespace GalteRia.Interaction
{
    public class LocomotionArcBehavior : LocomotionBehaviourBase
    {
        public GameObject RayGeneratorHandle;
        public GameObject RayGeneratorMarker;
        public GameObject ArcGeneratorPrefab;

        private GameObject arcGeneratorObject;
        private ArcGenerator arcGenerator;
        /// <summary>
        /// Offset from the hit point to the struck object's position, taken from the last HitTarget
        /// call that had a hit.
        /// </summary>
        private Vector3 deltaHitToObject;

        protected override void Init()
        {
            base.Init();

            // Both run before the handlers are hooked, so every handler finds a handle and a
            // marker.
            SetupRayGeneratorHandle();
            SetupRayGeneratorMarker();

            locomotionController.BeginLocomotion += () => { StartRayGenerator(); };
            locomotionController.ContinueLocomotion += () => { RunRayGenerator(); };
            locomotionController.EndLocomotion += () => { debug.Log("EndLocomotion"); StopRayGenerator(); };
            locomotionController.CancelLocomotion += () => { debug.Log("CancelLocomotion");  StopRayGenerator(true); };
        }

        private void SetupRayGeneratorHandle()
        {
            // Without an assigned object, a 0.2-unit sphere is made. An assigned one is cloned and
            // the field then points at the clone, so the assigned object itself is never moved or
            // hidden here.
            if (RayGeneratorHandle == null)
            {
                RayGeneratorHandle = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                RayGeneratorHandle.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            }
            else
            {
                RayGeneratorHandle = Instantiate(RayGeneratorHandle);
            }
            RayGeneratorHandle.transform.position = Vector3.zero;
            RayGeneratorHandle.SetActive(false);

            // Disabled so that physics queries, such as the arc's raycasts, ignore the handle.
            if (RayGeneratorHandle.TryGetComponent<Collider>(out Collider collider))
            {
                collider.enabled = false;
            }
        }

        private void SetupRayGeneratorMarker()
        {
            if (RayGeneratorMarker == null)
            {
                RayGeneratorMarker = GameObject.CreatePrimitive(PrimitiveType.Cube);
                RayGeneratorMarker.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            }
            else
            {
                RayGeneratorMarker = Instantiate(RayGeneratorMarker);
            }
            RayGeneratorMarker.transform.position = Vector3.zero;
            RayGeneratorMarker.SetActive(false);

            // The marker sits on the hit point, so its enabled collider would lie in the arc's
            // path.
            if (RayGeneratorMarker.TryGetComponent<Collider>(out Collider collider))
            {
                collider.enabled = false;
            }
        }

        private void StartRayGenerator()
        {
            // Without a handle position nothing starts and arcGenerator stays null.
            if (interactionDevice.TryGetLocomotionTeleportHandlePosition(out Vector3 deviceTeleportActionPosition))
            {
                RayGeneratorHandle.transform.position = deviceTeleportActionPosition;
                RayGeneratorHandle.transform.SetParent(transform);
                RayGeneratorHandle.SetActive(true);

                if (interactionDevice.TryGetLocomotionTeleportLookAtPosition(out Vector3 deviceLookAtTeleportActionPosition))
                {
                    RayGeneratorHandle.transform.LookAt(deviceLookAtTeleportActionPosition);
                }

                RayGeneratorMarker.SetActive(true);
                // The arc is a child of the handle, so it moves and turns with it. Its HitTarget
                // fires every LateUpdate, not only on a hit.
                arcGeneratorObject = Instantiate(ArcGeneratorPrefab, RayGeneratorHandle.transform);
                if (!arcGeneratorObject.TryGetComponent<ArcGenerator>(out arcGenerator))
                {
                    debug.LogError("Could not get ArcGenerator");
                }

                arcGenerator.HitTarget += ArcGenerator_HitTarget;
            }
        }

        private void ArcGenerator_HitTarget(object sender, HitResult e)
        {
            debug.Log($"{Time.time} {e.HitPosition} falsch? LocomotionArcBehaviour.ArcGenerator_HitTarget ");
            // e is the arc's own Hit instance. The marker is hidden on frames without a hit.
            RayGeneratorMarker.SetActive(arcGenerator.Hit.HasHit);
            if (arcGenerator.Hit.HasHit)
            {
                RayGeneratorMarker.transform.position = arcGenerator.Hit.HitPosition;
                    // For example, a hit at (0,0,0) on an object whose position is (0,0,2) records
                    // (0,0,2).
                    deltaHitToObject = e.HitObject.transform.position - e.HitPosition;
                debug.Log($"{Time.time} {arcGenerator.Hit.HitPosition} {deltaHitToObject} falsch??? LocomotionArcBehaviour.RunRayGenerator ");

                debug.DrawLine(arcGenerator.Hit.HitPosition, arcGenerator.Hit.HitPosition + new Vector3(0, 15, 0), Color.yellow);
            }
        }

        private void StopRayGenerator(bool ignoreTeleportPosition = false)
        {
            RayGeneratorMarker.SetActive(false);
            RayGeneratorHandle.SetActive(false);
            RayGeneratorHandle.transform.SetParent(transform);
            // Without a handle position StartRayGenerator made no arc: there is nothing to land
            // on or to remove.
            if (arcGenerator == null)
            {
                return;
            }
            // Cancel passes true, so the arc is removed without moving the player.
            if (!ignoreTeleportPosition)
            {
                if (arcGenerator.Hit.HasHit)
                {
                    Vector3 teleportPosition = arcGenerator.Hit.HitPosition;
                    // If that object has since moved by (1,0,0) while HitPosition stayed, the
                    // offset is now (1,0,2) and moveOfDelta is (1,0,0). The player then lands one
                    // unit along x from the hit, following the object.
                    Vector3 deltaPositionToElevator = arcGenerator.Hit.HitObject.transform.position - arcGenerator.Hit.HitPosition;
                    Vector3 moveOfDelta = deltaPositionToElevator - deltaHitToObject; 
                    teleportPosition += moveOfDelta;
                    debug.Log($"{Time.time} {teleportPosition}  {deltaPositionToElevator} falsch?????? LocomotionArcBehaviour.StopRayGenerator ");

                    locomotionController.MovePlayer(teleportPosition, MoveType.Absolute);
                }
            }

            // Unsubscribe before Destroy and drop the reference; a fresh arc object is instantiated
            // on every start.
            arcGenerator.HitTarget -= ArcGenerator_HitTarget;
            Destroy(arcGeneratorObject);
            arcGenerator = null;
        }

        private void RunRayGenerator()
        {
            // Only the aim is refreshed; the handle keeps the position set at start and is carried
            // along as a child of this object.
            interactionDevice.TryGetLocomotionTeleportHandlePosition(out Vector3 deviceTeleportActionPosition);

            if (interactionDevice.TryGetLocomotionTeleportLookAtPosition(out Vector3 deviceLookAtTeleportActionPosition))
            {
                RayGeneratorHandle.transform.LookAt(deviceLookAtTeleportActionPosition);
            }
        }
    }
}
