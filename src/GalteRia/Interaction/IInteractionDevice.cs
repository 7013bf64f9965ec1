/*
 * Declares what an XR input device must provide so interaction code can use it without knowing the
 * hardware. Callers can read its availability, name and priority. They can poll three buttons for
 * pressed, held and released states, or subscribe to matching press events and to click-and-hold
 * begin, continue and end events. Rotation and movement are driven through paired Start and Run
 * calls.
 */
using UnityEngine;
using System;
using UnityEngine.XR;

namespace GalteRia.Interaction
{
    public interface IInteractionDevice
    {
        bool IsAvailable { get; }

		string Name { get; }

		int GetPriority { get; }

		bool IsMainButtonPressed { get; }

		bool IsMainButtonHold { get; }
		
		bool IsMainButtonReleased { get; }

		bool IsSecondaryButtonPressed { get; }

		bool IsSecondaryButtonHold { get; }

		bool IsSecondaryButtonReleased { get; }

		bool IsAdditionalButtonPressed { get; }

		bool IsAdditionalButtonHold { get; }

		bool IsAdditionalButtonReleased { get; }
	
		event Action MainButtonPressed;

		event Action BeginMainButtonClickAndHold;

		event Action ContinueMainButtonClickAndHold;
		
		event Action EndMainButtonClickAndHold;

		event Action SecondaryButtonPressed;

		event Action BeginSecondaryButtonClickAndHold;

		event Action ContinueSecondaryButtonClickAndHold;
		
		event Action EndSecondaryButtonClickAndHold;

		event Action AdditionalButtonPressed;

		event Action BeginAdditionalButtonClickAndHold;

		event Action ContinueAdditionalButtonClickAndHold;
		
		event Action EndAdditionalButtonClickAndHold;

		InteractionControllerState ControllerState { get; set; }

		/// <summary>
		/// Takes the right-hand representer object and the locomotion controller that the device
		/// works with.
		/// </summary>
		void Initialize(GameObject rightHandRepresenter, LocomotionController locomotionController);

		void BeginLateUpdate();

		void EndLateUpdate();

		void StartPlayerRotateControl();

		void RunPlayerRotateControl();

		void StartPlayerMoveControl();

		void RunPlayerMoveControl();

		bool TryGetLocomotionTeleportHandlePosition(out Vector3 position);

		bool TryGetLocomotionTeleportLookAtPosition(out Vector3 position);

		/// <summary>
		/// Try-style query: the bool result tells whether an interactive and its position were
		/// found.
		/// </summary>
		bool TryGetInteractive(out IInteractive interactive, out Vector3 interactivePosition);

		bool TryGetInteractionPoint(out Vector3 interactionDevicePosition, IInteractive selectedInteractive);
    }
}
