/*
 * On each physics step, reads a split normalized rudder input and turns it into an angle. It then
 * asks LinearRudderBehavior for a force, using the propeller's thrust, and pushes the boat
 * sideways at RudderForcePoint. It also yaws the rudder model by the same angle. Start records the
 * rudder's rest rotation and builds the behavior with the boat's current position as the previous
 * position, so the first velocity is not measured from the origin.
 */
using GalteRia.Common.Scripts;
using UnityEngine;


namespace GalteRia.MarineParts
{
	public class RudderController : MonoBehaviour
	{
		[SerializeField, RequireInterface(typeof(GalteRia.Interaction.ISplitNormalizedValueProvider))]
		private UnityEngine.Object rudder;
		public GalteRia.Interaction.ISplitNormalizedValueProvider Rudder => rudder as GalteRia.Interaction.ISplitNormalizedValueProvider;

		public Rigidbody BoatRigidbody;
		public PropellerController Propeller;
		public Transform RudderForcePoint;
		public Transform RudderTransform;

		public float CurrentRudderAngle, MaxRudderAngle = 90f;

		public float RudderAngleAdjustment = 1f;
		public float EngineForceAdjustment = 1f;
		public float VelocityForceAdjustment = 100f;

		public bool ShowDebug;
		private DeBug debug;
		private Quaternion initialRudderRotation;

		private IRudderBehaviour rudderBehaviour;

		void Start()
		{
			debug = new DeBug(ShowDebug);
			initialRudderRotation = RudderTransform.localRotation;
			rudderBehaviour = new LinearRudderBehavior(
				BoatRigidbody.transform.position,
				MaxRudderAngle,
				EngineForceAdjustment,
				VelocityForceAdjustment,
				RudderAngleAdjustment,
				debug);
		}

		void FixedUpdate()
		{
			// Example: an input of 0.5 with MaxRudderAngle 90 gives 45°.
			CurrentRudderAngle = Rudder.SplitNormalizedValue * MaxRudderAngle;
			var engineForceDirection = Propeller.EngineForcePoint.forward;
			// This is the value PropellerController last wrote in its FixedUpdate.
			float currentEngineForce = Propeller.PropellerForce;
			if (BoatRigidbody != null)
			{
				var forceFromRudder = rudderBehaviour.Calculate(CurrentRudderAngle, engineForceDirection, currentEngineForce, BoatRigidbody.transform.position);
				BoatRigidbody.AddForceAtPosition(-RudderForcePoint.right.normalized * forceFromRudder, RudderForcePoint.position);
				debug.Log($"forceFromRudder {forceFromRudder}");
			}

			if (RudderTransform != null)
			{
				// The yaw is set from the rest rotation on every step, so turns do not add up over
				// time.
				RudderTransform.localEulerAngles = new Vector3(initialRudderRotation.eulerAngles.x, initialRudderRotation.eulerAngles.y - CurrentRudderAngle, initialRudderRotation.eulerAngles.z);
			}

			debug.Log($"CurrentRudderAngle {CurrentRudderAngle}   forceFromEngine {currentEngineForce}");
		}
	}
}
