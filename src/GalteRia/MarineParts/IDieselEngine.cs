using UnityEngine;

namespace GalteRia.MarineParts
{
	/// <summary>
	/// Describes all necessary engine attributes which will be needed to simulate diesel engines
	/// </summary>
	public interface IDieselEngine
	{
		// The gas valve position within the engines idle area
		float IdleSpeed { get; }

		// The engine speed in rpm
		float EngineSpeed { get; }

		// The maximum engine speed in rpm
		float MaxEngineSpeed { get; }

		// The engine speed normalized over the allowed engine speed range
		float NormalizedEngineSpeed { get; }

		// The intertia of the system engine -> gear -> propeller
		float Inertia { get; }

		// The gas valve position in a range from zero to one
		float Throttle { get; set; }

		// The change of the gas valve position
		float ThrottleChangedGradient { get; }

		// The amount of air needed to fire a cilinder unit in liter per second
		float ExhaustFlow { get; }

		// The amount oof air needed to fire a cilinder unit normalized over the allowed flow rate
		float NormalizedExhaustFlow { get; }

		// The total cylinder volume which will be moved within a revolution
		float EngineDisplacement { get; }

		/// <summary>
		/// Starting and stopping are commands rather than a settable flag, and the interface
		/// exposes no running state to read back.
		/// </summary>
		void StartEngine();

		void StopEngine();

		void GearForward();

		void GearNeutral();

		void GearReverse();

		/// <summary>
		/// Unlike Throttle, GearSpeed is read-only. Gears change only through the three gear calls
		/// above.
		/// </summary>
		float GearSpeed { get; }
	}
}
