/*
 * Base component for an input device that turns per-frame button states into edge-triggered events
 * and supplies pointing queries for locomotion and interaction. Subclasses write the nine
 * protected button properties each frame. Each setter raises its Pressed, Begin or End event only
 * when its value turns from false to true, and LateUpdate raises the Continue event of every
 * button still marked as held. Set-up runs in two stages: Awake and Start prepare the component
 * itself, and Initialize then hands in the hand representer and locomotion controller and calls
 * the Init hook. The virtual pointing and locomotion methods here do nothing or report false, so
 * their behaviour comes from subclasses.
 */
using System;
using UnityEngine;
using GalteRia.Common.Scripts;

namespace GalteRia.Interaction
{
	public abstract class InteractionDeviceBase : MonoBehaviour, IInteractionDevice
	{
		/// <summary>
		/// IsAvailable and Name are written only by subclasses; until one sets them, IsAvailable
		/// reads false and Name is null.
		/// </summary>
		public bool IsAvailable { get; protected set; }
		public string Name { get; protected set; }

		/// <summary>
		/// GetPriority exposes the inspector-set Priority field through the interface.
		/// </summary>
		public int GetPriority => Priority;

		protected GameObject RightHandRepresenter { get; set; }

		protected LocomotionController locomotionController { get; set; }

		protected DeBug debug;
		/// <summary>
		/// Assigned in Start, and null when the GameObject has no Rigidbody.
		/// </summary>
		protected Rigidbody transformRigidBody;
		
		public bool ShowDebug;

		public int Priority;

#region Interaction Eventhandling

		#region ButtonPressed
		
		private bool _isMainButtonPressed;
		/// <summary>
		/// All nine button properties share this setter pattern. The value is stored before the
		/// event is raised, so handlers read the new state. The event fires only on a false-to-true
		/// change, so writing true on consecutive frames raises it once, and writing false raises
		/// nothing.
		/// </summary>
		public bool IsMainButtonPressed
		{
			get => _isMainButtonPressed;
			protected set
			{
				var hasChanged = _isMainButtonPressed != value;
				_isMainButtonPressed = value;
				if (hasChanged && _isMainButtonPressed)
				{
					// debug is created in Awake, so a button property can be written as soon as the
					// device exists.
					debug.Log("RaiseMainButtonPressed");
					RaiseMainButtonPressed();
				}
			}
		}
		private bool _isMainButtonHold;
		

		public bool IsMainButtonHold
		{
			get => _isMainButtonHold;
			protected set
			{
				var hasChanged = _isMainButtonHold != value;
				_isMainButtonHold = value;
				if (hasChanged && _isMainButtonHold)
				{
					debug.Log("FirstClick IsMainButtonHold");
					RaiseBeginMainButtonClickAndHold();
				}
			}
		}

		
		private bool _isMainButtonReleased;
		
		/// <summary>
		/// Released maps to the End hold event rather than to an event of its own.
		/// </summary>
		public bool IsMainButtonReleased
		{
			get => _isMainButtonReleased;
			protected set
			{
				var hasChanged = _isMainButtonReleased != value;
				_isMainButtonReleased = value;
				if (hasChanged && _isMainButtonReleased)
				{
					debug.Log("IsMainButtonReleased");
					RaiseEndMainButtonClickAndHold();
				}
			}
		}

		private bool _isSecondaryButtonPressed;

		public bool IsSecondaryButtonPressed
		{
			get => _isSecondaryButtonPressed;
			protected set
			{
				var hasChanged = _isSecondaryButtonPressed != value;
				_isSecondaryButtonPressed = value;
				if (hasChanged && _isSecondaryButtonPressed)
				{
					debug.Log("IsSecondaryButtonPressed");
					RaiseSecondaryButtonPressed();
				}
			}
		}
		private bool _isSecondaryButtonHold;

		public bool IsSecondaryButtonHold
		{
			get => _isSecondaryButtonHold;
			protected set
			{
				var hasChanged = _isSecondaryButtonHold != value;
				_isSecondaryButtonHold = value;
				if (hasChanged && _isSecondaryButtonHold)
				{
					debug.Log("FirstClick IsSecondaryButtonHold");
					RaiseBeginSecondaryButtonClickAndHold();
				}
			}
		}
		private bool _isSecondaryButtonReleased;

		public bool IsSecondaryButtonReleased
		{
			get => _isSecondaryButtonReleased;
			protected set
			{
				var hasChanged = _isSecondaryButtonReleased != value;
				_isSecondaryButtonReleased = value;
				if (hasChanged && _isSecondaryButtonReleased)
				{
					debug.Log("IsSecondaryButtonReleased");
					RaiseEndSecondaryButtonClickAndHold();
				}
			}
		}
		
		private bool _isAdditionalButtonPressed;

		public bool IsAdditionalButtonPressed
		{
			get => _isAdditionalButtonPressed;
			protected set
			{
				var hasChanged = _isAdditionalButtonPressed != value;
				_isAdditionalButtonPressed = value;
				if (hasChanged && _isAdditionalButtonPressed)
				{
					debug.Log("IsAdditionalButtonPressed");
					RaiseAdditionalButtonPressed();
				}
			}
		}
		private bool _isAdditionalButtonHold;

		public bool IsAdditionalButtonHold
		{
			get => _isAdditionalButtonHold;
			protected set
			{
				var hasChanged = _isAdditionalButtonHold != value;
				_isAdditionalButtonHold = value;
				if (hasChanged && _isAdditionalButtonHold)
				{
					debug.Log("FirstClick IsAdditionalButtonHold");
					RaiseBeginAdditionalButtonClickAndHold();
				}
			}
		}
		private bool _isAdditionalButtonReleased;

		public bool IsAdditionalButtonReleased
		{
			get => _isAdditionalButtonReleased;
			protected set
			{
				var hasChanged = _isAdditionalButtonReleased != value;
				_isAdditionalButtonReleased = value;
				if (hasChanged && _isAdditionalButtonReleased)
				{
					debug.Log("IsAdditionalButtonReleased");
					RaiseEndAdditionalButtonClickAndHold();
				}
			}
		}

		#endregion
		#region Events

		/// <summary>
		/// Pressed, Begin and End are raised from the property setters; the Continue events have no
		/// setter and come only from LateUpdate.
		/// </summary>
		public event Action MainButtonPressed;
		public event Action BeginMainButtonClickAndHold;
		public event Action ContinueMainButtonClickAndHold;
		public event Action EndMainButtonClickAndHold;
		
		public event Action SecondaryButtonPressed;
		public event Action BeginSecondaryButtonClickAndHold;
		public event Action ContinueSecondaryButtonClickAndHold;
		public event Action EndSecondaryButtonClickAndHold;
		
		public event Action AdditionalButtonPressed;
		public event Action BeginAdditionalButtonClickAndHold;
		public event Action ContinueAdditionalButtonClickAndHold;
		public event Action EndAdditionalButtonClickAndHold;

		#endregion
		
#endregion
		
		/// <summary>
		/// Set from outside; subclasses read it to decide which objects a pointer may select.
		/// </summary>
		public InteractionControllerState ControllerState { get; set; }
		
		/// <summary>
		/// Creating debug in Awake lets Initialize, which InteractionController calls from its own
		/// Start, log through it whichever Start runs first.
		/// </summary>
		private void Awake()
		{
			debug = new DeBug( ShowDebug );
		}

		/// <summary>
		/// A subclass that overrides Start must call base. Without it, transformRigidBody stays
		/// unset and InternalStart never runs.
		/// </summary>
		protected virtual void Start()
		{
			transformRigidBody = transform.GetComponent<Rigidbody>();
			InternalStart();
		}

		/// <summary>
		/// Runs at the end of Start, after transformRigidBody is assigned, so overrides can already
		/// use it.
		/// </summary>
		protected virtual void InternalStart()
		{
			
		}

		/// <summary>
		/// The two references are stored before Init is called, so Init overrides can use
		/// RightHandRepresenter and locomotionController.
		/// </summary>
		public void Initialize(GameObject rightHandRepresenter, LocomotionController locomotionController)
		{
			RightHandRepresenter = rightHandRepresenter;
			this.locomotionController = locomotionController;
			Init();
		}

		protected virtual void Init()
		{
			
		}

		/// <summary>
		/// Continue events use the Hold value left by the previous frame, because they are checked
		/// before InternalLateUpdate writes this frame's states. With the mouse subclass, a press
		/// frame raises Pressed and then Begin, with no Continue. Each later held frame raises
		/// Continue, and the release frame raises one last Continue and then End.
		/// </summary>
		private void LateUpdate()
		{
			if (IsMainButtonHold)
			{
				RaiseContinueMainButtonClickAndHold();
			}
			if (IsSecondaryButtonHold)
			{
				RaiseContinueSecondaryButtonClickAndHold();
			}
			if (IsAdditionalButtonHold)
			{
				RaiseContinueAdditionalButtonClickAndHold();
			}
			InternalLateUpdate();
		}

		protected virtual void InternalLateUpdate()
		{
		
		}
		
		/// <summary>
		/// Empty hooks; nothing in this class calls them.
		/// </summary>
		public virtual void BeginLateUpdate()
		{
			
		}
		
		public virtual void EndLateUpdate()
		{
			
		}
		
		/// <summary>
		/// In the mouse subclass, each Start call records a reference position that the following
		/// Run calls measure against; here all four methods are empty.
		/// </summary>
		public virtual void StartPlayerRotateControl()
		{
			
		}

		public virtual void RunPlayerRotateControl()
		{
			
		}

		public virtual void StartPlayerMoveControl()
		{
			
		}
		
		public virtual void RunPlayerMoveControl()
		{
			
		}

		/// <summary>
		/// The default pointing queries zero their out values and return false, so a device without
		/// an override reports that it found nothing.
		/// </summary>
		public virtual bool TryGetLocomotionTeleportHandlePosition(out Vector3 position)
		{
			position = new Vector3();
			
			return false;
		}
		
		public virtual bool TryGetLocomotionTeleportLookAtPosition(out Vector3 position)
		{
			position = new Vector3();
			
			return false;
		}

		public virtual bool TryGetInteractive(out IInteractive interactive, out Vector3 interactivePosition)
		{
			interactive = null;
			interactivePosition = new Vector3();
			
			return false;
		}
		
		public virtual bool TryGetInteractionPoint(out Vector3 interactionDevicePosition, IInteractive selectedInteractive)
		{
			interactionDevicePosition = new Vector3();
			
			return false;
		}
		

		/// <summary>
		/// Each Raise method logs and then invokes its event; the null-conditional call turns an
		/// event with no subscribers into a no-op. An override that skips base raises no event.
		/// </summary>
		protected virtual void RaiseMainButtonPressed()
		{
			debug.Log("RaiseMainButtonPressed");
			MainButtonPressed?.Invoke();
		}

		protected virtual void RaiseBeginMainButtonClickAndHold()
		{
			debug.Log("RaiseBeginMainButtonClickAndHold");
			BeginMainButtonClickAndHold?.Invoke();
		}
		
		protected virtual void RaiseContinueMainButtonClickAndHold()
		{
			debug.Log("RaiseContinueMainButtonClickAndHold");
			ContinueMainButtonClickAndHold?.Invoke();
		}
		
		protected virtual void RaiseEndMainButtonClickAndHold()
		{
			debug.Log("RaiseEndMainButtonClickAndHold");
			EndMainButtonClickAndHold?.Invoke();
		}
		
		protected virtual void RaiseSecondaryButtonPressed()
		{
			debug.Log("RaiseSecondaryButtonPressed");
			SecondaryButtonPressed?.Invoke();
		}

		protected virtual void RaiseBeginSecondaryButtonClickAndHold()
		{
			debug.Log("RaiseBeginSecondaryButtonClickAndHold");
			BeginSecondaryButtonClickAndHold?.Invoke();
		}
		
		protected virtual void RaiseContinueSecondaryButtonClickAndHold()
		{
			debug.Log("RaiseContinueSecondaryButtonClickAndHold");
			ContinueSecondaryButtonClickAndHold?.Invoke();
		}
		
		protected virtual void RaiseEndSecondaryButtonClickAndHold()
		{
			debug.Log("RaiseEndSecondaryButtonClickAndHold");
			EndSecondaryButtonClickAndHold?.Invoke();
		}

		protected virtual void RaiseAdditionalButtonPressed()
		{
			debug.Log("RaiseAdditionalButtonPressed");
			AdditionalButtonPressed?.Invoke();
		}

		protected virtual void RaiseBeginAdditionalButtonClickAndHold()
		{
			debug.Log("RaiseBeginAdditionalButtonClickAndHold");
			BeginAdditionalButtonClickAndHold?.Invoke();
		}

		protected virtual void RaiseContinueAdditionalButtonClickAndHold()
		{
			debug.Log("RaiseContinueAdditionalButtonClickAndHold");
			ContinueAdditionalButtonClickAndHold?.Invoke();
		}

		protected virtual void RaiseEndAdditionalButtonClickAndHold()
		{
			debug.Log("RaiseEndAdditionalButtonClickAndHold");
			EndAdditionalButtonClickAndHold?.Invoke();
		}
	}
}
