/*
 * Mouse-driven device that maps the left, right and middle buttons onto the base class's main,
 * secondary and additional button states and uses the cursor as a screen-space pointer. Each
 * frame, InternalLateUpdate samples Unity's Input and writes the button properties, which fire the
 * base events. Selection and interaction queries cast a camera ray through the cursor and move the
 * right-hand representer to the hit. Player rotation and movement measure the cursor's offset from
 * a position recorded by the matching Start call, so each Run call depends on an earlier Start.
 * Teleport handle and look-at points come from intersecting the cursor ray with a plane in front
 * of the camera.
 */
using System;
using System.Linq;
using UnityEngine;

namespace GalteRia.Interaction
{
	public class InteractionDeviceMouse : InteractionDeviceBase
	{
		/// <summary>
		/// These factors scale the cursor's pixel offset from its start position, multiplied by
		/// Time.deltaTime; RunPlayerRotateControl and RunPlayerMoveControl show worked values.
		/// </summary>
		public float PlayerHorizontalRotationSpeedFactor = 0.01f;
		public float PlayerVerticalRotationSpeedFactor = 0.01f;

		public float PlayerSideMoveSpeedFactor = 0.001f;
		public float PlayerFowardMoveSpeedFactor = 0.001f;

		[Tooltip("Controlles the sensitifity of the mouse movement for the ray generator handle")]
		public float RayGeneratorHandleDistanceFactor = 0.2f;

		[Tooltip("Max distance of object selection")]
		public float MaxSelectionMarkerDistance = 10.0f;

		/// <summary>
		/// Height above the move target at which the ground-clamping ray starts.
		/// </summary>
		public float DeltaOverGround = 1.7f;

		public bool UseGroundClamping = true;
		
		public Vector3 RightHandPosition = new Vector3(0,0,0);
		public Vector3 RightHandRotation = new Vector3(0,0,0);
		public Vector3 RightHandScale = new Vector3(1,1,1);
		
		/// <summary>
		/// Shared by rotate and move control, so starting either one resets the reference for both.
		/// </summary>
		private Vector3 startMousePos;

		[Tooltip("Head height will be added over ground on teleport position")]
		public float PlayerOverGround;
		public Camera PlayerCamera;

		public bool UseReightHandTransfom;

		/// <summary>
		/// Recorded when a main-button hold begins and used only as the start of the debug line
		/// drawn in TryGetLocomotionTeleportLookAtPosition.
		/// </summary>
		private Vector3 teleportHandleStartPosition;

		protected override void Init()
		{
			Name = "InteractionDeviceMouse";
			IsAvailable = true;
			if (PlayerCamera == null)
			{
				PlayerCamera = Camera.main;
			}

			// The offset is added to the camera's current local position rather than assigned, so
			// each Init call raises the camera by PlayerOverGround again.
			PlayerCamera.transform.localPosition += new Vector3( 0, PlayerOverGround,0);

			// The representer is parented to this device and then placed through
			// SetRightHandTransform at world position RightHandPosition, because the position
			// argument is zero.
			if (UseReightHandTransfom)
			{
				RightHandRepresenter.transform.localScale = RightHandScale;
				RightHandRepresenter.transform.SetParent(transform);
				SetRightHandTransform(Vector3.zero, RightHandRotation + transform.rotation.eulerAngles, RightHandScale);
			}

			debug.Log($"Start {Name}, IsAvailable {IsAvailable} PlayerOverGround {PlayerOverGround}" );
		}

		private bool isInClickAndHold;

		protected override void InternalLateUpdate()
		{
			base.InternalLateUpdate();
			// A nonzero GUIUtility.hotControl, meaning an IMGUI control is active, forces every
			// state to false, so a button released during that time raises no End event. Down and
			// Up are true for one frame only, so Pressed and Released fire once per click.
			IsMainButtonPressed = Input.GetMouseButtonDown(0) && GUIUtility.hotControl == 0;
			IsMainButtonHold = Input.GetMouseButton(0) && GUIUtility.hotControl == 0;
			IsMainButtonReleased = Input.GetMouseButtonUp(0)   && GUIUtility.hotControl == 0;

			IsSecondaryButtonPressed = Input.GetMouseButtonDown(1) && GUIUtility.hotControl == 0;
			IsSecondaryButtonHold = Input.GetMouseButton(1) && GUIUtility.hotControl == 0;
			IsSecondaryButtonReleased = Input.GetMouseButtonUp(1)   && GUIUtility.hotControl == 0;

			IsAdditionalButtonPressed = Input.GetMouseButtonDown(2) && GUIUtility.hotControl == 0;
			IsAdditionalButtonHold = Input.GetMouseButton(2) && GUIUtility.hotControl == 0;
			IsAdditionalButtonReleased = Input.GetMouseButtonUp(2) && GUIUtility.hotControl == 0;
		}

		public override void StartPlayerRotateControl()
		{
			startMousePos = Input.mousePosition;
		}

		/// <summary>
		/// Turning speed follows the cursor's distance from the start point, not its per-frame
		/// motion. With the cursor 100 px right, a factor of 0.01 and a deltaTime of 0.02, each
		/// frame passes a yaw of 0.02 to RotatePlayer, and holding the cursor still keeps turning.
		/// </summary>
		public override void RunPlayerRotateControl()
		{
			var mouseDiff = Input.mousePosition - startMousePos;
			var rotateHorizontal = mouseDiff.x * PlayerHorizontalRotationSpeedFactor * Time.deltaTime;
			var rotateVertical = -mouseDiff.y * PlayerVerticalRotationSpeedFactor * Time.deltaTime;
			locomotionController.RotatePlayer(new Vector3(0, rotateHorizontal, 0));

			// Pitch goes to the camera alone, around its own right axis; moving the cursor up
			// gives a negative angle, which tilts the view upward.
			PlayerCamera.transform.Rotate(Vector3.right, rotateVertical, Space.Self);

		}

		public override void StartPlayerMoveControl()
		{
			startMousePos = Input.mousePosition;
		}
		
		public override void RunPlayerMoveControl()
		{
			var mouseDiff = Input.mousePosition - startMousePos;
			var moveAmount = new Vector3(mouseDiff.x * PlayerSideMoveSpeedFactor * Time.deltaTime, 0, mouseDiff.y * PlayerFowardMoveSpeedFactor * Time.deltaTime);

			// The target is the current position plus the offset along this transform's forward
			// and right axes. For example, a cursor 200 px up with a factor of 0.001 and a
			// deltaTime of 0.02 gives 0.004 units forward this frame.
			var relativeVec = transform.forward * moveAmount.z + transform.right * moveAmount.x + transform.position;

			if (UseGroundClamping)
			{
				// The ray starts DeltaOverGround above the target and points along this
				// transform's down axis. The player is placed on the hit point, and when nothing
				// is hit the player does not move this frame.
				if (Physics.Raycast(relativeVec + new Vector3(0,DeltaOverGround,0), -transform.up, out var hit))
				{
					debug.DrawLine(relativeVec + new Vector3(0,DeltaOverGround,0), hit.point, Color.blue);
					locomotionController.MovePlayer(hit.point, MoveType.Absolute);
				}
			}
			else
			{
				locomotionController.MovePlayer(relativeVec, MoveType.Absolute);
			}
		}

		public override bool TryGetLocomotionTeleportHandlePosition(out Vector3 position)
		{
			var result = false;
			position = new Vector3();

			var plane = new Plane();
			
			// The plane faces along the camera's forward axis and sits 1.1 units in front of it,
			// so the cursor ray meets it at a point that follows the cursor on screen.
			plane.SetNormalAndPosition(PlayerCamera.transform.forward, PlayerCamera.transform.position + PlayerCamera.transform.forward * 1.1f );

			var ray = PlayerCamera.ScreenPointToRay( Input.mousePosition);
			if (plane.Raycast(ray, out var enterValue))
			{
				var hitPoint = ray.GetPoint(enterValue);
				// Pushing the hit point on by RayGeneratorHandleDistanceFactor puts the handle 1.3
				// units ahead along forward with the default of 0.2.
				position = hitPoint + PlayerCamera.transform.forward * RayGeneratorHandleDistanceFactor;
				result = true;
			}
			
			return result;
		}
		
		
		public override bool TryGetLocomotionTeleportLookAtPosition(out Vector3 position)
		{
			var result = false;
			position = new Vector3();

			var plane = new Plane();
			
			plane.SetNormalAndPosition(PlayerCamera.transform.forward, PlayerCamera.transform.position + PlayerCamera.transform.forward * 1.1f );

			var ray = PlayerCamera.ScreenPointToRay( Input.mousePosition);
			if (plane.Raycast(ray, out var enterValue))
			{
				var hitPoint = ray.GetPoint(enterValue);
				Debug.Log($"TryGetLocomotionTeleportLookAtPosition {hitPoint} {teleportHandleStartPosition}");
				Debug.DrawLine( teleportHandleStartPosition, hitPoint);
				// Unlike the handle position, the look-at point is the plane hit itself, with no
				// extra offset.
				position = hitPoint;
				result = true;
			}
			
			return result;
		}

		public override bool TryGetInteractive(out IInteractive interactive, out Vector3 interactivePosition)
		{
			var result = false;
			interactive = null;
			interactivePosition = new Vector3();
			
			// RaycastAll gives no guaranteed order, so the hits are sorted and the nearest
			// qualifying one is taken.
			var hits = Physics.RaycastAll( PlayerCamera.ScreenPointToRay(Input.mousePosition ), MaxSelectionMarkerDistance).OrderBy(h => h.distance);

			foreach (var hit in hits)
			{
				debug.Log($"ray hit {hit.transform.name}  ControllerState: {ControllerState}");

				// Only the first enabled IInteractive on each hit object counts; disabled ones are
				// skipped.
				var hitInteractive = hit.transform.GetComponents<IInteractive>().FirstOrDefault( x => x.IsEnabled);
				if (hitInteractive != null)
				{ 
					// In editor state only editor handles qualify, and a nearer non-handle does
					// not end the search, so a handle behind it can still be chosen. In any other
					// state the nearest enabled interactive wins.
					if (ControllerState == InteractionControllerState.Editor)
					{
						if (hitInteractive.IsEditorHandle)
						{
							interactive = hitInteractive;
							interactivePosition = hit.point;
							SetRightHandTransform(hit.point, RightHandRepresenter.transform.rotation.eulerAngles, RightHandRepresenter.transform.localScale);
							debug.Log($"ray hit on EditorHandle {hit.transform.name}");
							result = true;
							break;
						}

						debug.Log($"ray hit in Editmode but no EditorHandle {hit.transform.name}");
					
					}
					else
					{
						debug.Log($"ray hit on interactive {hit.transform.name}");
						interactive = hitInteractive;
						interactivePosition = hit.point;
						SetRightHandTransform(hit.point, RightHandRepresenter.transform.rotation.eulerAngles, RightHandRepresenter.transform.localScale);
						result = true;
						break;
						
					}
				}
			}
			
			
			// The representer is shown only while something is selected and is hidden whenever the
			// query finds nothing.
			RightHandRepresenter.SetActive(result);
			return result;
		}

		public override bool TryGetInteractionPoint( out Vector3 interactionDevicePosition, IInteractive selectedInteractive)
		{
			var result = false;
			
			interactionDevicePosition = new Vector3();

			// Only the already selected object's transform is looked for, so other objects in
			// front of it do not block the result. The point returned comes from the first
			// matching entry in the unsorted hit array.
			var hits = Physics.RaycastAll( PlayerCamera.ScreenPointToRay(Input.mousePosition ), MaxSelectionMarkerDistance);

			if (hits.Any(h => h.transform.Equals(selectedInteractive.Transform)))
			{
				var hit = hits.FirstOrDefault( x => x.transform.Equals(selectedInteractive.Transform));
				debug.Log($"InteractionPoint. Hit object is: {hit.transform.name}");
				SetRightHandTransform(hit.point, RightHandRepresenter.transform.rotation.eulerAngles, RightHandRepresenter.transform.localScale);

				interactionDevicePosition = hit.point;

				result = true;
			}

			return result;
		}

		private void SetRightHandTransform(Vector3 position)
		{
			SetRightHandTransform(position,Vector3.zero,RightHandRepresenter.transform.localScale );
		}

		/// <summary>
		/// The world position is offset by RightHandPosition, and RightHandRotation is applied
		/// after the given rotation, in the representer's local frame; the scale is written as
		/// localScale.
		/// </summary>
		private void SetRightHandTransform(Vector3 position, Vector3 rotation, Vector3 scale)
		{
			RightHandRepresenter.transform.SetPositionAndRotation(position + RightHandPosition, Quaternion.Euler(rotation) *  Quaternion.Euler(RightHandRotation));
			RightHandRepresenter.transform.localScale = scale;

		}

		/// <summary>
		/// Base runs first, so subscribers receive Begin before the handle start point is recorded;
		/// if the plane test fails, the start point becomes the zero vector.
		/// </summary>
		protected override void RaiseBeginMainButtonClickAndHold()
		{
			base.RaiseBeginMainButtonClickAndHold();
			Debug.Log("RaiseBeginMainButtonClickAndHold");
			TryGetLocomotionTeleportHandlePosition(out teleportHandleStartPosition);
			isInClickAndHold = true;
		}

		protected override void RaiseEndMainButtonClickAndHold()
		{
			base.RaiseEndMainButtonClickAndHold();
			Debug.Log("RaiseEndMainButtonClickAndHold");
			isInClickAndHold = false;
		}
	}
}
