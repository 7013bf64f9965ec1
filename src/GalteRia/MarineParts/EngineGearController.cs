using GalteRia.Common.Scripts;
using GalteRia.Interaction;
using UnityEngine;

namespace GalteRia.MarineParts
{
    /// <summary>
    /// Using IDieselEngine and ITriggerEventProvider interfaces
    /// handles events from switches
    /// </summary>
    public class EngineGearController : MonoBehaviour
    {
        private DeBug debug;

        public bool ShowDebug;
        public string ForwardGearEventName = "ForwardGear";
        public string IdleGearEventName = "IdleGear";
        public string ReverseGearEventName = "ReverseGear";

        [SerializeField]
        [RequireInterface(typeof(IDieselEngine))]
        private Object dieselEngine;
        /// <summary>
        /// The as-cast yields null if the assigned object lacks the interface. RequireInterface
        /// restricts what the inspector accepts.
        /// </summary>
        public IDieselEngine DieselEngine { get => dieselEngine as IDieselEngine; }

        [SerializeField]
        [RequireInterface(typeof(ITriggerEventProvider))]
        private Object triggerEventProvider;
        public ITriggerEventProvider TriggerEventProvider { get => triggerEventProvider as ITriggerEventProvider; }



        #region Unity Methods

        void Start()
        {
            debug = new DeBug(ShowDebug);
            // Both serialized references must be assigned before Start, because they are
            // dereferenced without a check.
            TriggerEventProvider.TriggerMarkerTriggered += OnTriggerMarkerTriggered;
        }

        // A destroyed controller leaves the provider's event, so the provider no longer calls it.
        void OnDestroy()
        {
            TriggerEventProvider.TriggerMarkerTriggered -= OnTriggerMarkerTriggered;
        }



        #endregion Unity Methods

        #region Private Methods

        /// <summary>
        /// Reacts on the switches input coliding triggers and forwarding the events
        /// to this method. The switch name is in the event name.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTriggerMarkerTriggered(object sender, TriggerEventArgs e)
        {
            debug.Log($"{this}.{nameof(OnTriggerMarkerTriggered)}: EventName: {e.EventName}");
            // Names are compared exactly and case-sensitively, and the first match wins. If two
            // configured names are equal, the later branch never runs.
            if (e.EventName == ForwardGearEventName)
            {
                DieselEngine.GearForward();
            }
            else if (e.EventName == IdleGearEventName)
            {
                // The idle gear event selects neutral.
                DieselEngine.GearNeutral();
            }
            else if (e.EventName == ReverseGearEventName)
            {
                DieselEngine.GearReverse();
            }
            else
            {
                // An unknown name is only logged, and the gear state stays unchanged.
                debug.LogWarning("Unknown Event " + e.EventName);
            }
        }

        #endregion Private Methods
    }
}
