/*
 * Moves and rotates the player through an IFollowMe and raises locomotion lifecycle events. With
 * no FollowMe, rotation and movement do nothing. StartLocomotion always raises BeginLocomotion,
 * while StopLocomotion or AbortLocomotion raises its event only once per started locomotion, and
 * only the first of the two fires.
 */
using GalteRia.Common.Scripts;
using GalteRia.Transport;
using System;
using UnityEngine;

namespace GalteRia.Interaction
{
    public class LocomotionController
    {
        bool isInLocomotion;
        private DeBug debug;

        public event Action BeginLocomotion;
        public event Action ContinueLocomotion;
        public event Action EndLocomotion;
        public event Action CancelLocomotion;
        public LocomotionController(IFollowMe followMe, bool showDebug = false)
        {
            this.debug = new DeBug(showDebug);
            FollowMe = followMe;
        }

        public IFollowMe FollowMe { get; }
        public bool HasFollowMe { get => FollowMe != null; }

        public void RotatePlayer(Vector3 newRotationIncrement)
        {
            if (HasFollowMe)
            {
                // The increment is added to the current Euler angles and sent as an absolute
                // rotation. For example, yaw 350 plus 20 passes 370.
                var newAbsRot = FollowMe.Transform.rotation.eulerAngles + newRotationIncrement;
                debug.Log($"newAbsRot {newAbsRot}  newRotationIncrement {newRotationIncrement}");


                FollowMe.SetAbsTransformRotation(newAbsRot);
            }
        }

        public void MovePlayer(Vector3 positionValues, MoveType moveType = MoveType.Absolute)
        {
            if (HasFollowMe)
            {
                // Incremental moves go along the follower's own axes: x along right, z along
                // forward, and y is ignored. For example, (1, 5, 2) moves the follower by 2 ×
                // forward + 1 × right.
                if (moveType == MoveType.Incremental)
                {
                    var camFw = FollowMe.Transform.forward;
                    var camR = FollowMe.Transform.right;


                    var forward = camFw * positionValues.z;
                    var right = camR * positionValues.x;

                    var newPosition = forward + right;


                    FollowMe.SetAbsTransformPosition(newPosition + FollowMe.Transform.position);
                }
                else
                {
                    FollowMe.SetAbsTransformPosition(positionValues);
                }
            }
        }

        public void StartLocomotion()
        {
            RaiseBeginLocomotion();
            isInLocomotion = true;
        }

        public void RunLocomotion()
        {
            RaiseContinueLocomotion();
        }

        public void StopLocomotion()
        {
            // Checking the flag stops End or Cancel from firing without a prior StartLocomotion,
            // or twice for one start.
            if (isInLocomotion)
            {
                RaiseEndLocomotion();
                isInLocomotion = false;
            }
        }

        public void AbortLocomotion()
        {
            if (isInLocomotion)
            {
                RaiseCancelLocomotion();
                isInLocomotion = false;
            }
        }

        private void RaiseBeginLocomotion()
        {
            BeginLocomotion?.Invoke();
        }

        private void RaiseContinueLocomotion()
        {
            ContinueLocomotion?.Invoke();
        }

        private void RaiseEndLocomotion()
        {
            EndLocomotion?.Invoke();
        }

        private void RaiseCancelLocomotion()
        {
            CancelLocomotion?.Invoke();
        }
    }
}
