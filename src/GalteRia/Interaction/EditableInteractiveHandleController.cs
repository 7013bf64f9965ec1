/*
 * Shows a rig of six editor handles, three move and three rotate, on an editable object and
 * coordinates them while one is dragged. Awake wraps each assigned handle in an EditorHandle and
 * subscribes to its start and stop events. StartEditorInteraction must run before any handle drag
 * or StopEditorInteraction, because it caches the EditableInteractive and its IFollowMe that those
 * methods use. During a drag the edited object follows the selected handle, and for move drags the
 * other handles follow it too. The handles' colliders are switched off for the drag and switched
 * back on when it stops.
 */
using System.Collections.Generic;
using System.Linq;
using GalteRia.Transport;
using UnityEngine;

namespace GalteRia.Interaction {
    public class EditableInteractiveHandleController : MonoBehaviour
    {
        /// <summary>
        /// Gates only the logs in StartEditorInteraction and StopEditorInteraction;
        /// OnInteractionStarted logs whatever its value.
        /// </summary>
        public bool ShowDebug;

        /// <summary>
        /// Handed to every EditorHandle as its collider scale-up factor during a drag, e.g. 1.3
        /// makes a 1×1×1 box collider 1.3×1.3×1.3 while dragging.
        /// </summary>
        public float Visual3DHandleFactor = 1.3f;
        /// <summary>
        /// True centres the rig on the edited object's transform; false puts it at the position
        /// passed to StartEditorInteraction.
        /// </summary>
        public bool UseObjectOriginAsCenter = true;

        public MoveableInteractive MoveXHandle;
        public MoveableInteractive MoveYHandle;
        public MoveableInteractive MoveZHandle;

        public RotateableInteractive2 RotXHandle;
        public RotateableInteractive2 RotYHandle;
        public RotateableInteractive2 RotZHandle;

        private bool isInit = false;
        /// <summary>
        /// Built once in Awake in a fixed order, move X/Y/Z then rotate X/Y/Z, and shared by every
        /// handler below.
        /// </summary>
        private List<EditorHandle> allHandles;
        private EditableInteractive editableInteractive;
        /// <summary>
        /// Cached by StartEditorInteraction so StopEditorInteraction can reset the edited object
        /// after the rig is hidden.
        /// </summary>
        private IFollowMe editableObjectFollowMe;

        void Awake()
        {
            // All six handle fields must be assigned before Awake, because each EditorHandle reads
            // its handle's Transform in its constructor.
            allHandles = new List<EditorHandle>();

            allHandles.Add( new EditorHandle( MoveXHandle, Visual3DHandleFactor) );
            allHandles.Add( new EditorHandle( MoveYHandle, Visual3DHandleFactor) );
            allHandles.Add( new EditorHandle( MoveZHandle, Visual3DHandleFactor) );
            
            allHandles.Add( new EditorHandle( RotXHandle, Visual3DHandleFactor) );
            allHandles.Add( new EditorHandle( RotYHandle, Visual3DHandleFactor) );
            allHandles.Add( new EditorHandle( RotZHandle, Visual3DHandleFactor) );

            // These subscriptions sit beside the ones each EditorHandle adds for its own collider
            // sizing, so one drag start reaches both.
            foreach (var handle in allHandles)
            {
                handle.Handle.InteractionStarted += OnInteractionStarted;
                handle.Handle.InteractionStopped += OnInteractionStopped;
            }
        }

        public void StartEditorInteraction(IInteractive interactive, Vector3 position, Quaternion rotation)
        {
            if (ShowDebug) Debug.Log($"OnEditorInteractionStarted {interactive}  position {position}");

            // `as` yields null for any other interactive type; the error is logged and the method
            // goes on.
            editableInteractive = interactive as EditableInteractive;
            if (editableInteractive == null)
            {
                Debug.LogError($"OnEditorInteractionStarted: Interactive seams not to be an EditableInteractive: {interactive}");
            }

            if (UseObjectOriginAsCenter)
            {
                transform.position = editableInteractive.Transform.position;
            }
            else
            {
                transform.position = position;
            }


            // The edited object's follow component is looked up again in OnInteractionStarted; the
            // copy cached here is used only when stopping.
            if(editableInteractive.Transform.TryGetComponent<IFollowMe>(out var followMe))
            {
                editableObjectFollowMe = followMe;
            }
            else
            {
                Debug.LogError($"Editable object {editableInteractive.Name} has no FollowMe component but must have one!");
            }

            // Every handle goes back to the local pose captured in Awake, with its follow target
            // cleared and collider on, before the rig is shown again.
            foreach (var handle in allHandles)
            {               
                handle.ResetHandle();
            }

            // Showing the rig also disables the EditableInteractive component, and hiding it
            // re-enables it, so the two never run together.
            SetEditorActive(true);
        }

        public void StopEditorInteraction()
        {
            if (ShowDebug) Debug.Log($"OnEditorInteractionStopped");

            SetEditorActive(false);
            // Called after the rig is hidden, so the edited object is released from whatever
            // handle it followed.
            editableObjectFollowMe.ResetToInitial();
        }
        private void OnInteractionStarted(IInteractive interactive)
        {
            Debug.Log($"OnInteractionStarted {interactive}");
            
            // Matches the sender against the six wrapped handles with Equals before rearranging
            // the follow targets.
            if (allHandles.Any(x => x.Handle.Equals(interactive)))
            {
                Debug.Log($"OnInteractionStarted is handle: {interactive}");
                
                foreach (var handle in allHandles)
                {
                    // The selected handle stops following anything, and the edited object is told
                    // to follow the sender's transform.
                    if (handle.Handle.IsSelected)
                    {
                        handle.FollowMe.SetObjectToFollow(null);

                        if(editableInteractive.Transform.TryGetComponent<IFollowMe>(out var followMe) )
                        {              
                            followMe.SetObjectToFollow(interactive.Transform);
                        }
                    }
                    else
                    {
                        // Only move drags make the other handles follow the sender, so the rig
                        // translates as one; during rotate drags they stay in place.
                        if (interactive.InteractiveType == InteractiveType.Moveable)
                        {
                            handle.FollowMe.SetObjectToFollow(interactive.Transform);
                        }

                        // Every handle that is not selected loses its collider until the drag
                        // stops, so only the dragged handle can still be hit.
                        handle.EnableCollider(false);
                    }
                }
            }
        }

        /// <summary>
        /// Turns every collider back on, including those disabled when the drag started; follow
        /// targets stay as they were set.
        /// </summary>
        private void OnInteractionStopped(IInteractive interactive)
        {
            foreach( var handle in allHandles)
            {
                handle.EnableCollider(true);
            }
        }

        /// <summary>
        /// Shows or hides this rig's GameObject and flips the EditableInteractive's enabled flag
        /// the opposite way.
        /// </summary>
        void SetEditorActive(bool isEditorActive)
        {
            gameObject.transform.gameObject.SetActive(isEditorActive);
            editableInteractive.enabled = !isEditorActive;
        }
    }
}
