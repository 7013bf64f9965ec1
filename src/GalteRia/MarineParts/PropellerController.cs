/*
 * Turns the diesel engine's gear speed into two effects: a visual propeller spin each frame, and a
 * thrust at EngineForcePoint on each physics step. When running in reverse, it can add a sideways
 * push. The thrust is stored in the public PropellerForce field, which RudderController reads.
 */
using GalteRia.Common.Scripts;
using UnityEngine;


namespace GalteRia.MarineParts
{
	public class PropellerController : MonoBehaviour
	{
		[SerializeField, RequireInterface(typeof(IDieselEngine))]
		private UnityEngine.Object dieselEngine;
		public IDieselEngine DieselEngine => dieselEngine as IDieselEngine;
		private void Start()
		{
			debug = new DeBug(ShowDebug);

			// A missing reference only logs a warning here; the update methods check the
			// references themselves and skip their work.
			if (EngineForcePoint == null || BoatRigidbody == null || PropellerTransform == null || DieselEngine == null)
			{
				debug.LogWarning("EngineForcePoint, BoatRigidbody, PropellerTransform or DieselEngine is null");
			}
		}
		public Transform PropellerTransform;
		public Rigidbody BoatRigidbody;

		public Transform EngineForcePoint;
		public float PropellerForce;

		[Range(0, 1f)]
		public float PropellerVisualSpeedFactor = 0.05f;

		public float PropellerForceFactor = 1.4f;

		public bool UseWheelEffect;
		public bool IsClockwisePropeller;
		public float WheelForceFactor;

		public bool ShowDebug;
		private DeBug debug;

		void LateUpdate()
		{
			if (DieselEngine is not null && PropellerTransform != null)
			{
				var gearSpeed = DieselEngine.GearSpeed;
				debug.Log($"gearSpeed {gearSpeed}");
				PropellerTransform.Rotate(Vector3.forward, gearSpeed * PropellerVisualSpeedFactor);
			}
		}

		void FixedUpdate()
		{
			if (EngineForcePoint != null && BoatRigidbody != null && DieselEngine is not null)
			{
				var forceDir = EngineForcePoint.forward;
				// Example: a gear speed of 100 with factor 1.4 gives a force of 140, and a
				// negative gear speed pushes backwards.
				PropellerForce = DieselEngine.GearSpeed * PropellerForceFactor;

				BoatRigidbody.AddForceAtPosition(forceDir.normalized * PropellerForce, EngineForcePoint.position);
				debug.Log($"PropellerForce {PropellerForce}");

				if (UseWheelEffect && PropellerForce < 0)
				{
					// Only reverse thrust adds this side force. A force of −100 with factor 0.1 on
					// a clockwise propeller gives −10 along right, i.e. 10 to the left.
					var dir = IsClockwisePropeller ? 1 : -1;

					BoatRigidbody.AddForceAtPosition(EngineForcePoint.right * PropellerForce * WheelForceFactor * dir, EngineForcePoint.position);
				}
			}
		}
	}
}
