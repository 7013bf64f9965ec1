/*
 * Pairs an input feature kind with a Unity XR boolean feature usage, serializable for inspector
 * configuration.
 */
using System;
using UnityEngine;
using UnityEngine.XR;

namespace GalteRia.Interaction
{
	[Serializable]
	public enum InputFeature
	{
		Trigger,
		Primary,
		Primary2Axis
	}

	[Serializable]
	public struct InputFeatureRelation
	{
		public InputFeature Feature;

		public InputFeatureUsage<bool> InputFeatureUsage;
	}
}
