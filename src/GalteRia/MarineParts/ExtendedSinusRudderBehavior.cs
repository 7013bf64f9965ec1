/*
 * Computes a rudder force as an angle curve times the sum of scaled engine force and squared boat
 * speed along the engine direction. The curve rises as a stretched sine to ±1 at ±60° and falls
 * back to 0 at ±90°, and angles beyond ±90° give 0. Velocity comes from the position passed on the
 * previous call, so each call measures the motion since the last one.
 */
using UnityEngine;

namespace GalteRia.MarineParts
{
	public class ExtendedSinusRudderBehavior : IRudderBehaviour
	{
		private Vector3 previousRigidBodyPosition;
		private readonly float engineForceAdjustment;
		private readonly float velocityForceAdjustment;
		private readonly float rudderAngleAdjustment;

		public ExtendedSinusRudderBehavior(Vector3 initialPreviousRigidBodyPosition, float engineForceAdjustment, float velocityForceAdjustment, float rudderAngleAdjustment)
		{
			this.previousRigidBodyPosition = initialPreviousRigidBodyPosition;
			this.engineForceAdjustment = engineForceAdjustment;
			this.velocityForceAdjustment = velocityForceAdjustment;
			this.rudderAngleAdjustment = rudderAngleAdjustment;
		}

		public float Calculate(float currentRudderAngle, Vector3 engineForceDirection, float currentEngineForce, Vector3 rigidBodyPosition)
		{
			//Use a Sinus and a Cosinus function for the rudder behaviour
			//The 90 degree angle ist stretched on to 60 degrees


			var highRudderCutting = 60;
			var rudderAngleRad = currentRudderAngle * Mathf.PI / 180.0f;
			float sinOrCosVal = 0f;

			if (currentRudderAngle >= -highRudderCutting && currentRudderAngle <= highRudderCutting)
			{
				// The factor 1.5 maps 60° to a sine argument of 90°; for example, 30° gives sin
				// 45° ≈ 0.707.
				sinOrCosVal = Mathf.Sin(90f / highRudderCutting * rudderAngleRad);
			}
			else if (currentRudderAngle > highRudderCutting && currentRudderAngle <= 90)
			{
				// Picks up at 1 at 60° and falls to 0 at 90°; for example, 75° gives −cos(−135°) ≈
				// 0.707.
				sinOrCosVal = -Mathf.Cos(90f / (90f - highRudderCutting) * (rudderAngleRad - (highRudderCutting / 90f * Mathf.PI)));
			}
			else if (currentRudderAngle >= -90f && currentRudderAngle < -highRudderCutting)
			{
				sinOrCosVal = Mathf.Cos(90f / (90f - highRudderCutting) * (rudderAngleRad - (highRudderCutting / 90f * Mathf.PI)));
			}

			//Calculate the velocity of the boat in the correct direction
			var boatVelocity = (rigidBodyPosition - previousRigidBodyPosition) / Time.deltaTime;

			//Update the previuos rigid body position for the next frame
			previousRigidBodyPosition = rigidBodyPosition;

			var velDegreeAngle = Vector3.Angle(engineForceDirection, boatVelocity);

			// Squared speed, signed by direction: 3 units/s along the engine gives 9, and 3
			// units/s against it gives −9. A boat that is not moving gives 0.
			var velInDirect = boatVelocity.sqrMagnitude * Mathf.Cos(velDegreeAngle * Mathf.PI / 180f);

			float engineForce = currentEngineForce * engineForceAdjustment;
			float velocityForce = velInDirect * velocityForceAdjustment;
			float forceFromRudder = engineForce + velocityForce;

			return sinOrCosVal * forceFromRudder * rudderAngleAdjustment;
		}
	}
}
