/*
 * Starts or stops the diesel engine when a trigger provider raises a marker whose event name
 * matches one of two configurable names. Start creates the debug logger before subscribing, so the
 * handler can always log.
 */
using System;
using GalteRia.Common.Scripts;
using GalteRia.Interaction;
using UnityEngine;

namespace GalteRia.MarineParts
{
	public class StartStopController : MonoBehaviour
	{
		[SerializeField, RequireInterface(typeof(IDieselEngine))]
		private UnityEngine.Object dieselEngine;

		[SerializeField, RequireInterface(typeof(ITriggerEventProvider))]
		private UnityEngine.Object triggerEventProvider;

		public IDieselEngine DieselEngine => dieselEngine as IDieselEngine;
		public ITriggerEventProvider TriggerEventProvider => triggerEventProvider as ITriggerEventProvider;

		public string StartEngineEventName = "StartEngine";
		public string StopEngineEventName = "StopEngine";
		public bool ShowDebug;
		private DeBug debug;

		private void Start()
		{
			debug = new DeBug(ShowDebug);
			TriggerEventProvider.TriggerMarkerTriggered += OnTriggerMarkerTriggered;
		}

		// A destroyed controller leaves the provider's event, so the provider no longer calls it.
		private void OnDestroy()
		{
			TriggerEventProvider.TriggerMarkerTriggered -= OnTriggerMarkerTriggered;
		}

		private void OnTriggerMarkerTriggered(object sender, TriggerEventArgs e)
		{
			debug.Log($"{this}.{nameof(OnTriggerMarkerTriggered)}: EventName: {e.EventName}");
			// The names must match exactly, including case. Start is checked first, so if both
			// names are equal only StartEngine runs. Any other name only logs a warning.
			if (e.EventName == StartEngineEventName)
			{
				this.DieselEngine.StartEngine();
			}
			else if (e.EventName == StopEngineEventName)
			{
				this.DieselEngine.StopEngine();
			}
			else
			{
				debug.LogWarning("Unknown Event " + e.EventName);
			}
		}
	}
}
