/*
 * Turns one or more gauge needles to show the diesel engine's speed. Start wraps each Needles
 * transform in a Needle that records its rest rotation. Update converts the speed to an angle and
 * eases every needle toward its rest rotation plus that angle.
 */
using System;
using System.Collections.Generic;
using GalteRia.Common.Scripts;
using UnityEngine;


namespace GalteRia.MarineParts
{
	public class RevolutionCounterController : MonoBehaviour
	{
		[SerializeField, RequireInterface(typeof(IDieselEngine))]
		private UnityEngine.Object dieselEngine;
		public IDieselEngine DieselEngine => dieselEngine as IDieselEngine;

		public Transform[] Needles;
		public float StartScaleValue;
		public float StartScaleAngle = -135;
		public float EndScaleAngle = 135;
		public float EndScaleValue = 3000f;
		public float LearpSpeed = .5f;

		public bool ShowDebug;

		private LODGroup lodGroup;
		void Start()
		{
			debug = new DeBug(ShowDebug);
			TryGetComponent(out lodGroup);

			foreach (var item in Needles)
			{
				needles.Add(new Needle(item, LearpSpeed));
			}
		}

		private List<Needle> needles = new();
		private DeBug debug;

		void Update()
		{
			if (DieselEngine is not null)
			{
				var engineSpeed = DieselEngine.EngineSpeed;
				debug.Log($"EngineSpeed: {engineSpeed}");
				// Example: a 0–3000 scale over −135°..135° spans 270°, so a speed of 1500 gives
				// 0.5 × 270 = 135° from the rest rotation.
				float engineSpeedFactor = engineSpeed / (EndScaleValue - StartScaleValue);
				float rotAngle = engineSpeedFactor * (EndScaleAngle - StartScaleAngle);

				needles.ForEach(x => x.SetRotation(rotAngle));
			}
		}

		private class Needle
		{
			public Needle(Transform needleObject, float learpSpeed)
			{
				NeedleObject = needleObject;
				this.learpSpeed = learpSpeed;
				this.initialNeedleRotation = needleObject.transform.localRotation;
			}
			public Transform NeedleObject { get; }
			private Quaternion initialNeedleRotation;
			private float learpSpeed = 0.5f;

			public void SetRotation(float angle)
			{
				// The fixed Lerp factor closes that share of the remaining gap each frame; 0.5
				// halves it. The angle is applied negated about Z.
				NeedleObject.localRotation = Quaternion.Lerp(NeedleObject.localRotation, initialNeedleRotation * Quaternion.Euler(0, 0, -angle), learpSpeed);
			}
		}
	}
}
