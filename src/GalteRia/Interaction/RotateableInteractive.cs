/*
 * Turns a dial-like object about its local Z axis by following the actor's position around its
 * center. StartInteraction records the actor's start angle from the object's up axis, and each
 * Interact call turns the new position into a signed angle. That angle is accumulated into
 * RotationAngle and, with seam correction from IsRotationClockwise, into AbsRotationAngle. With
 * UseLimits, AbsRotationAngle is held at LeftLimit or RightLimit and isAtLimit is set, which makes
 * the next StartInteraction resume from that limit; each accepted angle eases the transform toward
 * it and refreshes the 0..1 and split normalized values.
 */
using System;

using UnityEngine;
namespace GalteRia.Interaction
{
    public class RotateableInteractive : InteractiveBase
    {
        public bool UseLimits = true;
        [Tooltip("Zero is North up. Z-Axis LeftHand mode. Clockwise is positive (+), Counter Clockwise is negative (-)")]
        public float LeftLimit = -90;
        [Tooltip("Zero is North up. Z-Axis LeftHand mode. Clockwise is positive (+), Counter Clockwise is negative (-)")]
        public float RightLimit = 90;
        [Range(0, 1)]
        public float LearpSpeed = 0.3f;

        /// <summary>
        /// Signed angle from up to the actor at grab time, added to each later angle: with the dial
        /// unturned (transform.up equal to startTransformUp) and the actor 40 degrees from up,
        /// Interact first yields -40 + 40 = 0.
        /// </summary>
        private float signedStartAngleBetweenUpAndHand2D;
        /// <summary>
        /// Last signed angle from Interact; the raw difference to it goes to RotationAngle, and the
        /// seam-corrected one goes to AbsRotationAngle.
        /// </summary>
        private float previousSignedRotationAngle;

        /// <summary>
        /// Running totals that can pass the limits; they are copied to the public angles only while
        /// they stay inside them.
        /// </summary>
        private float potentiallyRotationAngle;
        private float potentiallyAbsRotationAngle;

        /// <summary>
        /// Set in Start from the limits, e.g. 90 + |-90| = 180 for the defaults; the left and right
        /// ranges keep the signed limits.
        /// </summary>
        private float absRotationAngleRange;
        private float absRotationAngleLeftRange;
        private float absRotationAngleRightRange;

        private Vector3 startTransformUp;
        private Material interactiveOriginMaterial;
        private bool isAtLimit;

        public float RotAngle;
        public float RotAbsAngle;

        private float rotationAngle;
        private float absRotationAngle;

        public float RotationAngle
        {
            get { return rotationAngle; }
            private set
            {
                rotationAngle = value;
                RotAngle = value;
            }
        }

        public float AbsRotationAngle
        {
            get { return absRotationAngle; }
            private set
            {
                absRotationAngle = value;
                RotAbsAngle = value;
            }
        }

        public float AbsRotationAngleAsNormal { get; private set; }
        public float AbsRotationAngleAsSplitNormal { get; private set; }

        public override InteractiveType InteractiveType => InteractiveType.Rotatable;

        protected virtual void Start()
        {
            base.Start();
            startTransformUp = transform.up;
            absRotationAngleRange = Math.Abs(RightLimit) + Math.Abs(LeftLimit);
            absRotationAngleRightRange = RightLimit;
            absRotationAngleLeftRange = LeftLimit;
        }

        public override void StartInteraction(Vector3 actorPosition, Quaternion rotation)
        {
            base.StartInteraction(actorPosition, rotation);
            // The actor position is projected onto the dial's plane (normal transform.forward) so
            // only the angle around Z counts; the unsigned angle below is used only in the log.
            var deltaToCenter2D = Vector3.ProjectOnPlane(actorPosition - transform.position, transform.forward);
            var angleBetweenUpAndHand2D = Vector3.Angle(transform.up, deltaToCenter2D);
            signedStartAngleBetweenUpAndHand2D = Vector3.SignedAngle(transform.up, deltaToCenter2D, transform.forward);

            if (UseLimits)
            {
                // Resumes from the limit: both totals and the previous angle are set to the held
                // AbsRotationAngle, dropping how far the actor went past it.
                if (isAtLimit)
                {
                    potentiallyRotationAngle = AbsRotationAngle;
                    potentiallyAbsRotationAngle = potentiallyRotationAngle;
                    previousSignedRotationAngle = potentiallyRotationAngle;
                }
            }

            debug.Log(string.Format("*** StartInteraction: RotationAngle {0}  potentiallyRotationAngle {1}", RotationAngle, potentiallyRotationAngle)
                + string.Format("AbsRotationAngle {0}   potentiallyAbsRotationAngle {1}  ", AbsRotationAngle, potentiallyAbsRotationAngle)
                + string.Format(" startAngleBetweenUpAndHand2D: {0} startDeltaToCenter2D: {1} ", angleBetweenUpAndHand2D, deltaToCenter2D)
                + string.Format("signedStartAngleBetweenUpAndHand2D : {0}", signedStartAngleBetweenUpAndHand2D)
                + string.Format("previousSignedRotationAngle : {0}", previousSignedRotationAngle));
        }

        public override void Interact(Vector3 actorPosition, Quaternion rotation)
        {
            var deltaToCenter2D = Vector3.ProjectOnPlane(actorPosition - transform.position, transform.forward);
            var signedRotationAngle = Vector3.SignedAngle(deltaToCenter2D, startTransformUp, transform.forward) + signedStartAngleBetweenUpAndHand2D;
            var rotationDeltaAngle = signedRotationAngle - previousSignedRotationAngle;
            (var isClockwise, var clockwiseRotationDeltaAngle) = IsRotationClockwise(previousSignedRotationAngle, signedRotationAngle);
            debug.Log($">>> Interact: IsRotationClockwise {(isClockwise, clockwiseRotationDeltaAngle)}");

            previousSignedRotationAngle = signedRotationAngle;
            // RotationAngle accumulates the raw difference, which is not corrected at the ±180
            // seam; AbsRotationAngle uses the corrected delta instead.
            potentiallyRotationAngle += rotationDeltaAngle;
            potentiallyAbsRotationAngle += clockwiseRotationDeltaAngle;
            debug.Log($"++ ++ ++ I Interact: transform.up {transform.up} startTransformUp {startTransformUp} signedRotationAngle {signedRotationAngle} potentiallyRotationAngle {potentiallyRotationAngle} "
                + $"potentiallyAbsRotationAngle {potentiallyAbsRotationAngle}  rotationDeltaAngle {rotationDeltaAngle}");

            if (UseLimits)
            {
                // Past a limit, only AbsRotationAngle and the normals change; RotationAngle keeps
                // its last in-range value and the dial is eased toward the limit.
                if (potentiallyAbsRotationAngle > RightLimit)
                {
                    isAtLimit = true;
                    AbsRotationAngle = RightLimit;
                    RotateTransform(RightLimit);
                    AbsRotationAngleAsNormal = CalculateNormal(AbsRotationAngle);
                    AbsRotationAngleAsSplitNormal = CalculateSplitedNormal(AbsRotationAngle);
                    debug.Log($"!!!!!!!! III RightLimit reached  RotationAngle {RotationAngle} AbsRotationAngle {AbsRotationAngle}"
                        + $"AbsRotationAngleAsNormal {AbsRotationAngleAsNormal}  AbsRotationAngleAsSplitNormal {AbsRotationAngleAsSplitNormal}");
                    return;
                }

                if (potentiallyAbsRotationAngle < LeftLimit)
                {
                    isAtLimit = true;
                    AbsRotationAngle = LeftLimit;
                    RotateTransform(LeftLimit);
                    AbsRotationAngleAsNormal = CalculateNormal(AbsRotationAngle);
                    AbsRotationAngleAsSplitNormal = CalculateSplitedNormal(AbsRotationAngle);
                    debug.Log($"!!!!!!!! III LeftLimit reached  RotationAngle {RotationAngle} AbsRotationAngle {AbsRotationAngle}"
                        + $"AbsRotationAngleAsNormal {AbsRotationAngleAsNormal}  AbsRotationAngleAsSplitNormal {AbsRotationAngleAsSplitNormal}");
                    return;
                }
                isAtLimit = false;
            }

            RotationAngle = potentiallyRotationAngle;
            AbsRotationAngle = potentiallyAbsRotationAngle;
            RotateTransform(signedRotationAngle);
            AbsRotationAngleAsNormal = CalculateNormal(AbsRotationAngle);
            AbsRotationAngleAsSplitNormal = CalculateSplitedNormal(AbsRotationAngle);
            debug.Log($"+++ +++ II Interact: RotationAngle {RotationAngle} AbsRotationAngle {AbsRotationAngle}"
                + $"AbsRotationAngleAsNormal {AbsRotationAngleAsNormal}  AbsRotationAngleAsSplitNormal {AbsRotationAngleAsSplitNormal}");
        }

        private void RotateTransform(float angle)
        {
            // Eases from the current local rotation toward Z = -angle by LearpSpeed per call,
            // keeping X and Y: with 0.3 the dial covers 30% of the remaining turn on each call,
            // and with 1 it snaps.
            var rot = Quaternion.Slerp(transform.localRotation,
                Quaternion.Euler(transform.localRotation.eulerAngles.x,
                                transform.localRotation.eulerAngles.y,
                                -angle),
                LearpSpeed);

            transform.localRotation = rot;
        }

        private float CalculateSplitedNormal(float absRotationAngle)
        {
            // Maps each side of zero to its own limit: with limits -90 and 90, -45 gives 45 / -90
            // = -0.5 and 45 gives 0.5, so left values run 0..-1 and right ones 0..1; exactly 0
            // gives 0.
            float result = 0f;

            if (absRotationAngle < 0)
            {
                result = Math.Abs(absRotationAngle) / absRotationAngleLeftRange;
            }
            else if (absRotationAngle > 0)
            {
                result = Math.Abs(absRotationAngle) / absRotationAngleRightRange;
            }

            return result;
        }

        private float CalculateNormal(float absRotationAngle)
        {
            // Shifts by |LeftLimit| and divides by the whole range: with -90 and 90, -90 gives 0,
            // 0 gives 0.5 and 90 gives 1.
            return (Math.Abs(LeftLimit) + absRotationAngle) / absRotationAngleRange;
        }

        /// <summary>
        /// Returns the turn from a0 to a1 in degrees, taking the short way across 0 or ±180, with
        /// positive meaning clockwise. isClockwise is null and the delta is 0 when nothing changed,
        /// or when two opposite-sign angles add up in absolute value to exactly 180.
        /// </summary>
        private (bool? isClockwise, float rotationDelta) IsRotationClockwise(float a0, float a1)
        {
            debug.Log($"a0 {a0} a1 {a1}");
            bool? isClockwise = null;
            float rotationDelta = 0;
            if (a0 >= 0 && a1 >= 0 || a0 <= 0 && a1 <= 0)
            {
                var degreeDelta = a1 - a0;
                if (degreeDelta > 0)
                {
                    isClockwise = true;
                    rotationDelta = degreeDelta;
                }
                if (degreeDelta < 0)
                {
                    isClockwise = false;
                    rotationDelta = degreeDelta;
                }
            }

            // + - || - +
            else if (Math.Abs(a0) + Math.Abs(a1) < 180)
            {
                // + -
                if (a0 > 0 && a1 < 0)
                {
                    isClockwise = false;
                    // Crossing zero: a0 = 10 to a1 = -20 gives -30, a counter-clockwise turn.
                    rotationDelta = a1 - a0;
                }
                // - +
                if (a0 < 0 && a1 > 0)
                {
                    isClockwise = true;
                    rotationDelta = a1 - a0;

                }
            }
            // + - || - +
            else if (Math.Abs(a0) + Math.Abs(a1) > 180)
            {
                // + -
                if (a0 > 0 && a1 < 0)
                {
                    isClockwise = true;
                    // Crossing the ±180 seam: a0 = 170 to a1 = -170 gives -170 - 170 + 360 = 20, a
                    // clockwise turn of 20 rather than -340.
                    rotationDelta = a1 - a0 + 360;

                }
                // - +
                if (a0 < 0 && a1 > 0)
                {
                    isClockwise = false;
                    rotationDelta = a1 - a0 - 360;

                }
            }

            return (isClockwise, rotationDelta);
        }
    }
}
