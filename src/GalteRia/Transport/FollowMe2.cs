using GalteRia.Common.Scripts;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Animations;

namespace GalteRia.Transport
{
    /// <summary>
    /// The object whith the script should follow an object  using the Constraint component
    /// </summary>
    [RequireComponent(typeof(ParentConstraint))]
    public class FollowMe2 : MonoBehaviour, IFollowMe
    {
        #region Fileds
        private DeBug debug;
        private ParentConstraint parentConstraint;
        private Vector3 previousTeleportPos;

        /// <summary>
        /// If true shows log output, otherwise shows log warning and error
        /// </summary>
        public bool ShowDebug;

        /// <summary>
        /// the object with status to follow
        /// if null not following anything
        /// </summary>
        public Transform ObjectToFollow;

        /// <summary>
        /// If changed the object will be teleported
        /// </summary>
        public Vector3 TeleportPos;

        #endregion Fileds

        #region Properties

        /// <summary>
        /// Object to follow
        /// by default adds the the first source from the constraint
        /// </summary>
        Transform IFollowMe.ObjectToFollow => parentConstraint.sourceCount > 0 ? parentConstraint.GetSource(0).sourceTransform : null;

        /// <summary>
        /// Is following another object currently
        /// </summary>
        public bool IsFollowing => ObjectToFollow != null && parentConstraint.sourceCount > 0;

        /// <summary>
        /// Transform component
        /// </summary>
        public Transform Transform => transform;

        /// <summary>
        /// Enable or desable this follow control component
        /// Sets parent constaint state
        /// </summary>
        public bool IsFollowingUpdateEnabled
        {
            get => parentConstraint.constraintActive;
            set { parentConstraint.constraintActive = value; }
        }

        /// <summary>
        /// returns game object with the script
        /// </summary>
        public Transform Anker => parentConstraint.transform;

        #endregion

        #region Methods

        /// <summary>
        /// Adds a transform position increment
        /// If we are following the ParentConstraint changes its transform,
        /// if not the gameobject to witch this script is attached
        /// </summary>
        /// <param name="positionIncrement"></param>
        public void AddTransformPositionIncrement(Vector3 positionIncrement)
        {
            // Only constraint source 0 is used. While a source exists, an active constraint drives
            // the transform, so the offset is changed instead of the position.
            if (parentConstraint.sourceCount > 0)
            {
                // The increment is added to the stored offset unchanged.
                Vector3 translationOffset = parentConstraint.GetTranslationOffset(0) + positionIncrement;
                parentConstraint.SetTranslationOffset(0, translationOffset);
            }
            else
            {
                transform.position += positionIncrement;
            }
        }

        /// <summary>
        /// Adds a transform rotation
        /// If we are following the ParentConstraint changes its transform,
        /// if not the gameobject to witch this script is attached
        /// </summary>
        /// <param name="rotationIncrement"></param>
        public void AddTransformRotationIncrement(Vector3 rotationIncrement)
        {
            if (parentConstraint.sourceCount > 0)
            {
                // The offset is stored as Euler angles, so it is converted to a quaternion before
                // composing.
                Quaternion initRotation = Quaternion.Euler(parentConstraint.GetRotationOffset(0));
                // The axes are this object's current world axes, not the offset's own axes.
                Quaternion xQuaternion = Quaternion.AngleAxis(rotationIncrement.x, transform.right);
                Quaternion yQuaternion = Quaternion.AngleAxis(rotationIncrement.y, transform.up);
                Quaternion zQuaternion = Quaternion.AngleAxis(rotationIncrement.z, transform.forward);

                // Quaternion products do not commute, so the order offset, x, y, z decides the
                // result.
                Quaternion q = initRotation * xQuaternion * yQuaternion * zQuaternion;

                // The result is written back as Euler angles in the 0 to 360 range.
                parentConstraint.SetRotationOffset(0, q.eulerAngles);
            }
            else
            {
                // Right-multiplying applies the increment in the object's local axes.
                transform.rotation *= Quaternion.Euler(rotationIncrement);
            }
        }

        /// <summary>
        /// Sets the local transform to the:, no folling an zero transform
        /// </summary>
        public void ResetToInitial()
        {
            // Deactivates the constraint and then drops source 0, if there is one.
            parentConstraint.constraintActive = false;
            if (parentConstraint.sourceCount > 0)
                parentConstraint.RemoveSource(0);
        }

        /// <summary>
        /// Sets the local transfom position to specified absPosition according to the ParentConstraint parent object
        /// </summary>
        /// <param name="absPosition"></param>
        public void SetAbsTransformPosition(Vector3 absPosition)
        {
            // IsFollowing needs both ObjectToFollow set and a constraint source present.
            if (IsFollowing)
            {
                // moveVector between the absPosition and the current position
                Vector3 moveVector = absPosition - transform.position;
                // the local moveVector in the local coord of the Follow object
                Vector3 localMoveVector = ObjectToFollow.InverseTransformDirection(moveVector);
                // Converted as a direction, not a point, because the offset is relative. Example:
                // with the followed object turned 90 degrees about Y, a world move of (1,0,0)
                // becomes a local move of (0,0,1).
                Vector3 newTranslation = localMoveVector + parentConstraint.GetTranslationOffset(0);
                debug.Log($"parentConstraint.GetTranslationOffset(0) {parentConstraint.GetTranslationOffset(0)} absPosition {absPosition} newTranslationOffset {newTranslation} localMoveVector{localMoveVector}");
                parentConstraint.SetTranslationOffset(0, newTranslation);
            }
            else
            {
                transform.position = absPosition;
            }
        }

        /// <summary>
        /// Sets transform to the aboslutePosition according to the parent ParentConstraint object
        /// </summary>
        /// <param name="absRotation"></param>
        public void SetAbsTransformRotation(Vector3 absRotation)
        {
            if (IsFollowing)
            {
                // moveVector between the absRotation and the current rotation
                Vector3 rotationVector = absRotation - transform.rotation.eulerAngles;
                // the local move vector in the local coord of the Follow object
                Vector3 localMoveVector = ObjectToFollow.InverseTransformPoint(rotationVector);
                // The target rotation is expressed relative to the followed object's rotation,
                // which is the form the rotation offset uses.
                Quaternion localRotation = Quaternion.Inverse(ObjectToFollow.rotation) * Quaternion.Euler(absRotation);
                Vector3 newTranslation = localMoveVector + parentConstraint.GetRotationOffset(0);
                debug.Log($"parentConstraint.GetRotationOffset(0) {parentConstraint.GetRotationOffset(0)} absRotation {absRotation} newTranslationOffset {newTranslation} localMoveVector{localMoveVector}");
                parentConstraint.SetRotationOffset(0, localRotation.eulerAngles);
            }
            else
            {
                transform.rotation = Quaternion.Euler(absRotation);
            }
        }

        /// <summary>
        /// Sets the object to be followed in place and tries to move the local transform to the same position
        /// </summary>
        /// <param name="objectToFollow"></param>
        public void SetObjectToFollow(Transform objectToFollow)
        {
            // Set before the null check, so a null argument also clears ObjectToFollow.
            ObjectToFollow = objectToFollow;

            if (objectToFollow != null)
            {
                Vector3 moveVector = transform.position - objectToFollow.position;
                // Offset of the current position from the followed object, in its rotated frame,
                // so the object stays in place when the constraint starts.
                Vector3 localMoveVector = objectToFollow.InverseTransformDirection(moveVector);

                // Inverse(parent) * own rotation gives the rotation relative to the parent, which
                // keeps the current orientation on activation.
                Quaternion localRotation = Quaternion.Inverse(objectToFollow.rotation) * Quaternion.Euler(transform.rotation.eulerAngles);

                // A previous source is dropped first, so the new one is at index 0, where the
                // offsets are written.
                ResetToInitial();
                parentConstraint.AddSource(new ConstraintSource() { sourceTransform = objectToFollow, weight = 1 });
                parentConstraint.SetTranslationOffset(0, localMoveVector);
                parentConstraint.SetRotationOffset(0, localRotation.eulerAngles);
                // Activated last, so the first constrained update already uses the offsets set
                // above.
                parentConstraint.constraintActive = true;
            }
            else
            {
                // A null target with no sources leaves the constraint untouched.
                if (parentConstraint.sourceCount > 0)
                {
                    debug.Log($"Do not follow anymore");
                    parentConstraint.RemoveSource(0);
                    parentConstraint.constraintActive = false;
                }
            }
        }

        #endregion Methods
        #region Unity Methods

        /// <summary>
        /// debug and parentConstraint must exist before SetObjectToFollow runs, because it uses
        /// both. Getting them in Awake lets a FollowMe2 that was just added or instantiated be used
        /// in the same frame.
        /// </summary>
        private void Awake()
        {
            debug = new DeBug(ShowDebug);
            parentConstraint = GetComponent<ParentConstraint>();
        }

        private void Start()
        {
            // Seeded with the current position, so the first Update does not teleport.
            TeleportPos = transform.position;
            previousTeleportPos = TeleportPos;

            // Applies an ObjectToFollow assigned in the inspector.
            SetObjectToFollow(ObjectToFollow);
        }


        private void Update()
        {
            // if telepor value changed
            if (TeleportPos != previousTeleportPos)
            {
                SetAbsTransformPosition(TeleportPos);
                // Recorded after the move, so each change of TeleportPos moves the object once.
                previousTeleportPos = TeleportPos;
            }
        }

        #endregion
    }
}
