using GalteRia.Common.Scripts;
using System;
using UnityEngine;

namespace GalteRia.MarineParts
{
    /// <summary>
    /// Dieselengine TMP coolant R
    ///
    /// Ger 0,5      0.7        0.85
    ///                   /\
    ///                  /  \
    ///                 /    \
    ///     1 -----------------------------   1
    ///              Idle :    100%
    ///
    /// Controlled by throttle and
    /// NormalizedValue
    /// range from 0 idle to 1 maximum
    /// </summary>
    public class DieselEngineController : DieselEngineBase
    {
        private enum GearState
        {
            FORWARD, NEUTRAL, REVERSE
        }


        /// <summary>
        /// Maximum engine speed in RPM
        /// </summary>
        public float MaxEngineSpeedValue = 3500;
        /// <summary>
        /// Idle engine speed in RPM
        /// </summary>
        public float IdleSpeedValue = 900;
        /// <summary>
        /// Engine displacement
        /// </summary>
        public float EngineDisplacementValue = 6000;

        /// <summary>
        /// Inertia relates to the change of enine speed, if high the engine changed its speed slower
        /// </summary>
        [Range(0, 1)]
        public float InertiaValue = 0.8f;

        /// <summary>
        /// Drop as factor of the engine speed
        /// </summary>
        public float GearForwardFactor = 0.9f;
        /// <summary>
        /// Drop as factor of the engine speed
        /// </summary>
        public float GearReverseFactor = 0.6f;

        float increment;
        /// <summary>
        /// The electric switch state is on
        /// </summary>
        bool engineStarted;
        /// <summary>
        /// idle RPM
        /// </summary>
        float idleThrottle;
        /// <summary>
        /// The throttle that was actually applied on each engine cycle
        /// </summary>
        float currentThrottle;

        GearState gearState;

        public bool UseThrottleValue;
        /// <summary>
        /// In the inspector for debugging 
        /// </summary>
        [Range(0, 1)]
        public float ThrottleValue;

        #region Unity Methods

        // Start is called before the first frame update
        void Start()
        {
            // Inspector values are copied once, so later inspector edits have no effect.
            MaxEngineSpeed = MaxEngineSpeedValue;
            IdleSpeed = IdleSpeedValue;
            Inertia = InertiaValue;
            EngineDisplacement = EngineDisplacementValue;

            // Starts in neutral, so GearSpeed is zero until a gear event arrives.
            gearState = GearState.NEUTRAL;
        }

        void FixedUpdate()
        {
            // When set, the inspector slider overrides any Throttle written from outside on every
            // step.
            if (UseThrottleValue)
            {
                Throttle = ThrottleValue;

            }

            if (engineStarted)
            {
                EngineSpeed = CalculateEngineSpeed(Throttle, out float actualThrottle);
                currentThrottle = actualThrottle;
            }
            else
            {
                if (EngineSpeed > 0)
                {
                    // While stopped but still turning, the target of -0.7 pulls speed below idle.
                    // From 900 RPM: -0.14 * 2600 + 900 = 536. A result below 0 is held at 0, and
                    // the next step falls into the branch that sets 0.
                    EngineSpeed = Mathf.Max(0, CalculateEngineSpeed(-0.7f, out float actualThrottle));
                    currentThrottle = actualThrottle;
                }
                else
                {
                    EngineSpeed = 0;
                    currentThrottle = 0;
                }
            }

            // Compares the commanded throttle with the applied one. Example: Throttle 0.5 and
            // applied 0.25 give 1.5 / 1.25 - 1 = 0.2.
            ThrottleChangedGradient = (1 + Throttle) / (1 + currentThrottle) - 1;

            // Example: 6000 * 900 / 2 = 2,700,000 at idle.
            ExhaustFlow = EngineDisplacement * EngineSpeed / 2;
            NormalizedExhaustFlow = EngineSpeed / MaxEngineSpeed;

            float shiftFactor = 1f;
            // Forward gives a positive GearSpeed, reverse a negative one and neutral zero. At 2000
            // RPM: 1800 forward and -1200 reverse.
            switch (gearState)
            {
                case GearState.FORWARD:
                    shiftFactor = GearForwardFactor;
                    break;
                case GearState.NEUTRAL:
                    shiftFactor = 0f;
                    break;
                case GearState.REVERSE:
                    shiftFactor = -GearReverseFactor;
                    break;

                default:
                    break;
            }
            GearSpeed = shiftFactor * EngineSpeed;

            debug.Log($"Throttle {Throttle}    currentThrottle {currentThrottle}   idleThrottle {idleThrottle}  ThrottleChangedGradient: {ThrottleChangedGradient}" +
                $"EngineSpeed {EngineSpeed}  GearSpeed {GearSpeed}");
        }

        /// <summary>
        /// Simulate Inertia
        /// </summary>
        /// <param name="throttle"></param>
        /// <param name="actualThrottle"></param>
        /// <returns>Engine speed in RPM in the range between Idle and Maximum</returns>
        private float CalculateEngineSpeed(float throttle, out float actualThrottle)
        {
            // Maps RPM to 0 at idle and 1 at maximum. For example, 2200 gives (2200 - 900) / 2600
            // = 0.5.
            actualThrottle = (EngineSpeed - IdleSpeed) / (MaxEngineSpeed - IdleSpeed);

            // Each step closes (1 - Inertia) of the gap. With 0.8 that is 20 %: going from 0.5
            // toward 1 gives 0.6, which is 2460 RPM.
            float increment = (1 - Inertia) * (throttle - actualThrottle);

            // Not clamped: a target below 0 drives speed under idle, and a target above 1 drives
            // it past maximum.
            return (actualThrottle + increment) * (MaxEngineSpeed - IdleSpeed) + IdleSpeed;
        }

        #endregion Unity Methods

        #region Methods

        public override void StartEngine()
        {
            engineStarted = true;
            idleThrottle = 0.2f;
        }

        public override void StopEngine()
        {
            engineStarted = false;
            idleThrottle = 0;
        }

        public override void GearForward()
        {
            gearState = GearState.FORWARD;
        }
        public override void GearNeutral()
        {
            gearState = GearState.NEUTRAL;
        }
        public override void GearReverse()
        {
            gearState = GearState.REVERSE;
        }

        #endregion Methods
    }
}
