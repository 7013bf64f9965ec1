/*
 * Drives an exhaust particle system from the diesel engine each frame. Exhaust flow sets the
 * particle start speed and the emission rate, and throttle changes darken the start color. The
 * original start color is cached once in Start, so each frame scales from that color and the
 * darkening does not build up.
 */
using GalteRia.Common.Scripts;
using GalteRia.Interaction;
using UnityEngine;


namespace GalteRia.MarineParts
{
	public class ExhaustController : MonoBehaviour
	{
		[SerializeField, RequireInterface(typeof(IDieselEngine))]
		private UnityEngine.Object dieselEngine;
		public float MaxStartSpeed = 5f;
		public float BeginStartSpeed = 2f;
		public float MaxrateOverTime = 25f;
		public ParticleSystem ExhaustParticleSystem;
		[Range(0f, 5f)]
		public float GradientFactor;
		private ParticleSystem.MinMaxGradient startColor;

		public IDieselEngine DieselEngine => dieselEngine as IDieselEngine;


		private DeBug debug;

		public bool ShowDebug;

		void Start()
		{
			debug = new DeBug(ShowDebug);

			if (ExhaustParticleSystem == null || DieselEngine is null)
			{
				debug.LogError($"ExhaustParticleSystem {ExhaustParticleSystem} or DieselEngine {DieselEngine} is null");
				return;
			}

			var main = ExhaustParticleSystem.main;
			startColor = main.startColor;
		}

		void Update()
		{
			if (ExhaustParticleSystem != null && DieselEngine is not null)
			{
				var throttleChangedGradient = DieselEngine.ThrottleChangedGradient;
				var main = ExhaustParticleSystem.main;
				var emission = ExhaustParticleSystem.emission;

				// Example: a gradient of 0.2 with factor 2 gives 0.6, or 60% brightness. Larger
				// changes are clamped at black, and alpha is left unchanged.
				float gradient = 1f - (throttleChangedGradient * GradientFactor);
				if (gradient < 0)
				{
					gradient = 0f;
				}
				main.startColor = new Color(startColor.color.r * gradient, startColor.color.g * gradient, startColor.color.b * gradient, startColor.color.a);
				// Linear between BeginStartSpeed at zero flow and MaxStartSpeed at full flow, e.g.
				// 2 + (5 − 2) × 0.5 = 3.5.
				main.startSpeed = ((MaxStartSpeed - BeginStartSpeed) * DieselEngine.NormalizedExhaustFlow) + BeginStartSpeed;
				emission.rateOverTime = DieselEngine.NormalizedExhaustFlow * MaxrateOverTime;
			}
		}
	}
}
