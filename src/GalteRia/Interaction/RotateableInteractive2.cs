/*
 * A dial turned about its local Z axis by the actor's motion around its center, which also reports
 * its angle as a raw, normalized or split normalized value and fires trigger markers.
 * StartInteraction stores the actor's direction in the dial's plane. Each Interact measures the
 * signed angle from that direction, turns the change since the last call into a delta between -180
 * and 180, and adds it to RotationAngle. The RotationAngle setter clamps to the limits, recomputes
 * both normalized values and eases the transform, and the value chosen by ValueType is then passed
 * to each marker in Trigger, whose events are re-raised as TriggerMarkerTriggered.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace GalteRia.Interaction
{
    public class RotateableInteractive2 : InteractiveBase, ISplitNormalizedValueProvider, INormalizedValueProvider, IValueProvider, ITriggerEventProvider
    {
        public bool UseLimits = true;
        [Tooltip("Zero is North up. Z-Axis LeftHand mode. Counter Clockwise is positive (+), Clockwise is negative (-)")]
        public float LowerLimit = -90;
        [Tooltip("Zero is North up. Z-Axis LeftHand mode. Counter Clockwise is positive (+), Clockwise is negative (-)")]
        public float HigherLimit = 90;
        [Range(0, 1)]
        public float LearpSpeed = 0.3f;

        private float rotationAngleRange;

        private float rotationAngleLowerRange;

        private float rotationAngleHigherRange;

        public ValueType ValueType;

        public bool InverseOutputValue = false;

        public List<RotateableTriggerMarker> Trigger;

        private Vector3 initialVector;

        private float relativeRotAngle;

        private float previousRelativeRotAngle;

        private float rotationAngle;
        public float RotationAngleAsNormal { get; private set; }

        public float RotationAngleAsSplitNormal { get; private set; }

        public float SplitNormalizedValue => RotationAngleAsSplitNormal;

        public float NormalizedValue => RotationAngleAsNormal;

        public float Value => RotationAngle;

        public override InteractiveType InteractiveType => InteractiveType.Rotatable;

        public event EventHandler<TriggerEventArgs> TriggerMarkerTriggered;
        private void RaiseTriggerMarkerTriggered(object sender, TriggerEventArgs args) => TriggerMarkerTriggered?.Invoke(sender, args);

        /// <summary>
        /// Reading a clamped value back keeps the accumulator from running past a limit: at 85,
        /// adding +10 stores 90, and a following -10 gives 80 at once. Without limits the angle is
        /// unbounded and both normalized values are computed from 0.
        /// </summary>
        public float RotationAngle
        {
            get { return rotationAngle; }
            private set
            {
                if (UseLimits)
                {
                    if (LowerLimit <= value && value <= HigherLimit)
                    {
                        rotationAngle = value;
                    }
                    else if (value < LowerLimit)
                    {
                        rotationAngle = LowerLimit;
                    }
                    else if (value > HigherLimit)
                    {
                        rotationAngle = HigherLimit;
                    }

                    RotationAngleAsNormal = CalculateNormal(rotationAngle, InverseOutputValue);
                    RotationAngleAsSplitNormal = CalculateSplitedNormal(rotationAngle, InverseOutputValue);
                }
                else
                {
                    rotationAngle = value;
                    RotationAngleAsNormal = CalculateNormal(0, InverseOutputValue);
                    RotationAngleAsSplitNormal = CalculateSplitedNormal(0, InverseOutputValue);
                }

                // Eases toward local Z = rotationAngle by LearpSpeed per assignment, keeping X and
                // Y; the angle is used as Z without a sign change.
                var rot = Quaternion.Slerp(transform.localRotation,
                                Quaternion.Euler(transform.localRotation.eulerAngles.x,
                                                transform.localRotation.eulerAngles.y,
                                                rotationAngle),
                                LearpSpeed);

                transform.localRotation = rot;
            }
        }

        protected virtual void Start()
        {
            base.Start();
            // The ranges are set before RotationAngle is first assigned below, because that setter
            // divides by them.
            rotationAngleRange = Math.Abs(HigherLimit) + Math.Abs(LowerLimit);
            rotationAngleHigherRange = HigherLimit;
            rotationAngleLowerRange = LowerLimit;
            Trigger.ForEach(x =>
            {
                // Each marker is bound to this dial and its Triggered event is forwarded, keeping
                // the marker as sender.
                x.Interactive = this;
                x.Triggered += OnTriggerMarkerTriggered;
            });

            // Seeds from the current local Z; eulerAngles.z lies in 0..360, so it is read in
            // -180..180: a tilt of -30 reads as -30, not 330.
            var startAngle = transform.localRotation.eulerAngles.z;
            RotationAngle = startAngle > 180 ? startAngle - 360 : startAngle;

        }

        private void OnTriggerMarkerTriggered(object sender, TriggerEventArgs e)
        {
            RaiseTriggerMarkerTriggered(sender, e);
        }

        public override void StartInteraction(Vector3 actorPosition, Quaternion rotation)
        {
            base.StartInteraction(actorPosition, rotation);

            initialVector = actorPosition - transform.position;
            // Removes the local Z component so the vector lies in the dial's XY plane; relative
            // angles are measured from it, and previousRelativeRotAngle starts at 0 to match.
            var rotVecOnTransformUp = transform.InverseTransformDirection(initialVector);
            rotVecOnTransformUp.z = 0;
            initialVector = transform.TransformDirection(rotVecOnTransformUp);
            previousRelativeRotAngle = 0;
        }

        public override void Interact(Vector3 actorPosition, Quaternion actorRotation)
        {
            debug.DrawLine(transform.position, transform.position + initialVector, Color.red);
            var rotVec = actorPosition - transform.position;
            debug.DrawLine(transform.position, transform.position + rotVec, Color.yellow);

            var rotVecOnTransformUp = transform.InverseTransformDirection(rotVec);
            rotVecOnTransformUp.z = 0;
            rotVec = transform.TransformDirection(rotVecOnTransformUp);
            debug.DrawLine(transform.position, transform.position + rotVec, Color.blue);

            relativeRotAngle = Vector3.SignedAngle(initialVector, rotVec, transform.forward);
            var rotationDeltaAngle = relativeRotAngle - previousRelativeRotAngle;
            previousRelativeRotAngle = relativeRotAngle;


            // SignedAngle stays within -180..180, so a step across the seam shows up as a jump:
            // previous 170 and now -175 gives -345, which is corrected to +15.
            if (rotationDeltaAngle < -180)
            {
                rotationDeltaAngle += 360;
            }

            if (rotationDeltaAngle > 180)
            {
                rotationDeltaAngle -= 360;
            }

            RotationAngle += rotationDeltaAngle;

            var currentValue = RotationAngle;

            // Normalized values are handed to triggers only when limits are on; otherwise markers
            // see the raw angle, so marker Values must use the matching scale.
            if (UseLimits)
            {
                switch (ValueType)
                {
                    case ValueType.NORMALIZED:
                        currentValue = RotationAngleAsNormal;
                        break;

                    case ValueType.SPLITTED_NORMALIZED:
                        currentValue = RotationAngleAsSplitNormal;
                        break;
                    default:
                        break;
                }
            }

            CheckTriggers(currentValue);
            debug.Log(string.Format("relativeRotAngle {0}   RotationAngle {1}", relativeRotAngle, RotationAngle)
                + string.Format("   RotationAngleAsNormal {0}   RotationAngleAsSplitNormal {1}", RotationAngleAsNormal, RotationAngleAsSplitNormal));
        }

        private float CalculateSplitedNormal(float absRotationAngle, bool inverseValue)
        {
            float result = 0f;

            if (absRotationAngle < 0)
            {
                // With LowerLimit -90, -45 gives 45 / -90 = -0.5, and 45 with HigherLimit 90 gives
                // 0.5; inverting flips the sign.
                result = Math.Abs(absRotationAngle) / rotationAngleLowerRange;
            }
            else if (absRotationAngle > 0)
            {
                result = Math.Abs(absRotationAngle) / rotationAngleHigherRange;
            }

            if (inverseValue)
            {
                result = -result;
            }

            return result;
        }

        private float CalculateNormal(float absRotationAngle, bool inverseValue)
        {
            // With limits of -90 and 90 the angle maps to 0..1 (-90 to 0, 0 to 0.5, 90 to 1);
            // InverseOutputValue turns that into 0..-1.
            var result = (Math.Abs(LowerLimit) + absRotationAngle) / rotationAngleRange;

            if (inverseValue)
            {
                result = -result;
            }

            return result;
        }

        protected void CheckTriggers(float currentValue)
        {

            // Markers are checked in list order, each with the same value, on every Interact.
            foreach (var trigger in Trigger)
            {
                debug.Log("Check Trigger " + trigger.Name);
                trigger.CheckRaiseEvent(currentValue);
            }
        }
    }
}
