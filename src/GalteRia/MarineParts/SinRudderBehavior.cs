/*
 * Returns zero rudder force for any angle, engine force or position.
 */
using UnityEngine;

namespace GalteRia.MarineParts
{
	public class SinRudderBehavior : IRudderBehaviour
	{
		public float Calculate(float currentRudderAngle, Vector3 engineForceDirection, float currentEngineForce, Vector3 rigidBodyPosition)
		{
			return 0f;
		}
	}
}
