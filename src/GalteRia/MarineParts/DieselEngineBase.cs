using GalteRia.Common.Scripts;
using UnityEngine;

namespace GalteRia.MarineParts
{
    /// <summary>
    /// Diesel engine base including interfac IDieselEngine implementation
    /// </summary>
    public abstract class DieselEngineBase : MonoBehaviour, IDieselEngine
    {
        /// <summary>
        /// debug class
        /// </summary>
        protected DeBug debug;

        /// <summary>
        /// If true show debug messages
        /// </summary>
        public bool ShowDebug;

        #region Methods

        /// <summary>
        /// The properties below have protected setters and stay zero until a subclass assigns them.
        /// NormalizedEngineSpeed divides by MaxEngineSpeed, so it is meaningful only after that.
        /// </summary>
        public abstract void StartEngine();

        public abstract void StopEngine();

        public abstract void GearForward();

        public abstract void GearNeutral();

        public abstract void GearReverse();

        #endregion Methods

        #region Properties
        /// <summary>
        /// Idle engine speed in RPM
        /// </summary>
        public float IdleSpeed { get; protected set; }

        /// <summary>
        /// Engine speed in RPM
        /// </summary>
        public float EngineSpeed { get; protected set; }
        /// <summary>
        /// Waht is the maximum engine speed
        /// </summary>
        public float MaxEngineSpeed { get; protected set; }
        /// <summary>
        /// Normalized Engine speed
        /// </summary>
        public float NormalizedEngineSpeed => EngineSpeed / MaxEngineSpeed;
        /// <summary>
        /// Engine inertia
        /// </summary>
        public float Inertia { get; protected set; }
        /// <summary>
        /// Normalized throttle from Zero to One
        /// </summary>
        public float Throttle { get; set; }
        /// <summary>
        /// relative Throttle change
        /// </summary>
        public float ThrottleChangedGradient { get; protected set; }
        /// <summary>
        /// Exhaust flow
        /// </summary>
        public float ExhaustFlow { get; protected set; }
        /// <summary>
        /// Exhaust flow normalized
        /// </summary>
        public float NormalizedExhaustFlow { get; protected set; }
        /// <summary>
        /// Engine displacement
        /// </summary>
        public float EngineDisplacement { get; protected set; }
        /// <summary>
        /// Shift speed is negative in the reverse gear
        /// </summary>
        public float GearSpeed { get; protected set; }

        #endregion Properties

        #region Unity Methods
        /// <summary>
        /// Creating debug in Awake lets subclasses log from Start and FixedUpdate. This Awake is
        /// private, so a subclass that declares its own Awake replaces it.
        /// </summary>
        private void Awake()
        {
            debug = new DeBug(ShowDebug);
        }

        #endregion Unity Methods
    }
}
