/*
 * Contract for objects that follow a target transform. They can be moved or rotated by increments
 * or to absolute values, then reset to their initial state.
 */
using UnityEngine;

namespace GalteRia.Transport
{
	public interface IFollowMe
	{
		bool IsFollowing { get; }

		Transform ObjectToFollow { get; }

		void SetObjectToFollow(Transform objectToFollow);

		void AddTransformPositionIncrement(Vector3 positionIncrement);

		void AddTransformRotationIncrement(Vector3 rotationIncrement);

		void SetAbsTransformPosition(Vector3 absPosition);

		void SetAbsTransformRotation(Vector3 absRotation);

		Transform Transform { get; }

		void ResetToInitial();
	}
}
