/*
 * Each frame, the diesel engine's throttle is set to the size of a split normalized input, so the
 * input's sign is dropped. If a reference is missing, Start only logs it, and Update skips its
 * work on every frame.
 */
using System;
using GalteRia.Common.Scripts;
using GalteRia.Interaction;
using UnityEngine;

namespace GalteRia.MarineParts
{
	public class EngineSpeedController : MonoBehaviour
	{
		[SerializeField, RequireInterface(typeof(IDieselEngine))]
		private UnityEngine.Object dieselEngine;
		[SerializeField, RequireInterface(typeof(ISplitNormalizedValueProvider))]
		private UnityEngine.Object engineSpeed;

		public IDieselEngine DieselEngine => dieselEngine as IDieselEngine;
		public ISplitNormalizedValueProvider EngineSpeed => engineSpeed as ISplitNormalizedValueProvider;

		private DeBug debug;

		public bool ShowDebug;

		void Start()
		{
			debug = new DeBug(ShowDebug);

			if (DieselEngine is null || EngineSpeed is null)
			{
				debug.LogError("DieselEngine or EngineSpeed are null");
			}
		}

		void Update()
		{
			if (DieselEngine is not null && EngineSpeed is not null)
			{
				debug.Log($"EngineSpeed.SplittedNormalizedValue: {EngineSpeed.SplitNormalizedValue}");
				// Abs maps both sides of the control onto one throttle: -0.6 and 0.6 both give
				// 0.6.
				DieselEngine.Throttle = Mathf.Abs(EngineSpeed.SplitNormalizedValue);
			}
		}
	}
}
