/*
 * Turns rudder angle, engine force and boat motion into one signed rudder force; RudderController
 * builds this class and calls Calculate once per FixedUpdate. The force grows with the sine of the
 * angle and with the larger of two terms: the scaled squared engine force, or the scaled squared
 * speed along the engine direction. Each call stores the boat position, and the next call measures
 * velocity from it.
 */
using GalteRia.Common.Scripts;
using UnityEngine;

namespace GalteRia.MarineParts
{
	public class LinearRudderBehavior : IRudderBehaviour
	{
		private Vector3 previousRigidBodyPosition;
		private readonly float maxRudderAngle;
		private readonly float engineForceAdjustment;
		private readonly float velocityForceAdjustment;
		private readonly float rudderAngleAdjustment;

		private readonly DeBug debug;

		public LinearRudderBehavior(Vector3 initialPreviousRigidBodyPosition, float maxRudderAngle, float engineForceAdjustment, float velocityForceAdjustment, float rudderAngleAdjustment, DeBug debug)
		{
			this.previousRigidBodyPosition = initialPreviousRigidBodyPosition;
			this.maxRudderAngle = maxRudderAngle;
			this.engineForceAdjustment = engineForceAdjustment;
			this.velocityForceAdjustment = velocityForceAdjustment;
			this.rudderAngleAdjustment = rudderAngleAdjustment;
			this.debug = debug;
		}

		public float Calculate(float currentRudderAngle, Vector3 engineForceDirection, float currentEngineForce, Vector3 rigidBodyPosition)
		{
			// Only CalculateSinus is used; CalculateLinear is never called.
			return CalculateSinus(currentRudderAngle, engineForceDirection, currentEngineForce, rigidBodyPosition);
		}

		private float CalculateLinear(float currentRudderAngle, Vector3 engineForceDirection, float currentEngineForce, Vector3 rigidBodyPosition)
		{
			//Calculate the velocity of the boat in the correct direction
			var boatVelocity = (rigidBodyPosition - previousRigidBodyPosition) / Time.deltaTime;

			//Update the previuos rigid body position for the next frame
			previousRigidBodyPosition = rigidBodyPosition;

			var velDegreeAngle = Vector3.Angle(engineForceDirection, boatVelocity);

			var velInDirect = boatVelocity.sqrMagnitude * Mathf.Cos(velDegreeAngle * Mathf.PI / 180f);

			float currentFactor = 1f / maxRudderAngle * currentRudderAngle;

			float engineForce = currentEngineForce * engineForceAdjustment;
			float velocityForce = velInDirect * velocityForceAdjustment;
			float forceFromRudder = engineForce + velocityForce;

			return currentFactor * forceFromRudder * rudderAngleAdjustment;
		}

		private float CalculateSinus(float currentRudderAngle, Vector3 engineForceDirection, float currentEngineForce, Vector3 rigidBodyPosition)
		{
			// With a unit direction, such as a transform's forward vector, this vector's length is
			// force × adjustment.
			var engineForceVector = engineForceDirection * currentEngineForce * engineForceAdjustment;

			//Calculate the velocity of the boat in the correct direction
			var boatVelocityForceVector = ((rigidBodyPosition - previousRigidBodyPosition) / Time.deltaTime) * velocityForceAdjustment;

			//Update the previuos rigid body position for the next frame
			previousRigidBodyPosition = rigidBodyPosition;

			var velocityDegreeAngle = Vector3.Angle(engineForceDirection, boatVelocityForceVector);
			// Scaling before squaring multiplies this term by the square of
			// velocityForceAdjustment; for example, 2 units/s with 100 gives 200² = 40000.
			var velocityInDirection = boatVelocityForceVector.sqrMagnitude * Mathf.Cos(Mathf.Deg2Rad * velocityDegreeAngle);

			// The sign follows the direction of travel, not of thrust, so moving backwards
			// reverses the rudder's push. A boat that is not moving counts as moving forward.
			var velocitySign = velocityInDirection >= 0f ? 1 : -1;

			// Example: a force of 500 gives 250000 / 100000 = 2.5, against a velocity term of 0.4,
			// so 2.5 is used.
			var velocityOrEngineForce = Mathf.Max(Mathf.Abs(engineForceVector.sqrMagnitude) / 100000f, Mathf.Abs(velocityInDirection) / 100000f);

			// At 45°, this gives 2.5 × 0.707 ≈ 1.77 before rudderAngleAdjustment and the sign are
			// applied.
			var rudderForce = velocityOrEngineForce * Mathf.Sin(Mathf.Deg2Rad * currentRudderAngle) * rudderAngleAdjustment * velocitySign;

			debug.Log($"velocityOrEngineForce {velocityOrEngineForce}" +
				$"  velocityInDirection {velocityInDirection}" +
				$"  engineForceVector.sqrMagnitude {engineForceVector.sqrMagnitude}" +
				$"  boatVelocityForceVector {boatVelocityForceVector}" +
				$"  rudderForce {rudderForce}");

			return rudderForce;
		}
	}
}
