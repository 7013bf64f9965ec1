using UnityEngine;

namespace GalteRia.MarineParts
{
	//	Defines a rudder behaviour

	public interface IRudderBehaviour
	{
		// Determines the rudder angle actuator for controlling the heading
		float Calculate(float currentRudderAngle, Vector3 engineForceDirection, float currentEngineForce, Vector3 rigidBodyPosition);
	}

}
