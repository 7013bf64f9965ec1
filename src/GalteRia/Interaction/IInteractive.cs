/*
 * Contract for scene objects that a device can interact with. Callers start, repeat and stop
 * interaction using the actor's position and rotation, and separate editor-interaction calls also
 * exist. Events report start, stop and selection changes.
 */
using System;
using UnityEngine;

namespace GalteRia.Interaction
{
	public interface IInteractive
    {
		string Name { get; }

		Transform Transform { get; }

		void StartInteraction(Vector3 actorPosition, Quaternion actorRotation);

		void Interact(Vector3 actorPosition, Quaternion actorRotation);

		void StopInteraction();
		
		void StartEditorInteraction(Vector3 actorPosition, Quaternion actorRotation);

		void StopEditorInteraction();

		bool IsSelected { get; set; }
		
		InteractiveType InteractiveType { get; }

		bool IsEnabled { get; }
		
		bool IsEditorHandle { get; set; }
    
		event Action<IInteractive> InteractionStarted;

		event Action<IInteractive> InteractionStopped;

		event Action<bool> IsSelectedChanged;
    }
}
