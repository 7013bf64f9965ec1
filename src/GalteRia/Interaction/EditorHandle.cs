/*
 * Wraps one interactive that acts as an editor handle and keeps its helper components and visual
 * state consistent. The constructor records the handle's local pose, marks it as an editor handle
 * and finds or adds the IFollowMe and BoxCollider it needs. Drag start and stop enlarge the
 * collider and restore it, and selection changes scale the handle by 5 percent. ResetHandle
 * returns it to the recorded pose for reuse.
 */
using GalteRia.Transport;
using UnityEngine;

namespace GalteRia.Interaction
{
    public class EditorHandle
    {
        /// <summary>
        /// Multiplier applied to the collider size while a drag runs; the owning controller passes
        /// its Visual3DHandleFactor.
        /// </summary>
        private readonly float boxColliderScaleUpOnInteractingFactor;

        private readonly BoxCollider collider;
        private readonly Vector3 initialHandlePosition;
        private readonly Quaternion initialHandleRotation;

        /// <summary>
        /// Captured once in the constructor; every drag stop restores exactly this size.
        /// </summary>
        private Vector3 initialColliderScale;

        public EditorHandle(IInteractive handle, float boxColliderScaleUpOnInteractingFactor)
        {
            this.Handle = handle;
            this.boxColliderScaleUpOnInteractingFactor = boxColliderScaleUpOnInteractingFactor;

            // Local pose relative to the parent, so ResetHandle puts the handle back wherever the
            // parent has moved.
            this.initialHandlePosition = Handle.Transform.localPosition;
            this.initialHandleRotation = Handle.Transform.localRotation;

            // InteractionController checks IsEditorHandle in Editor state before it starts or runs
            // a drag on the hovered object.
            Handle.IsEditorHandle = true;
            Handle.InteractionStarted += OnInteractionStarted;
            Handle.InteractionStopped += OnInteractionStopped;
            Handle.IsSelectedChanged += OnIsSelectedChanged;

            // A missing follow component is logged and a FollowMe2 is added, so FollowMe is
            // non-null after construction.
            if (Handle.Transform.TryGetComponent<IFollowMe>(out var followMe))
            {
                this.FollowMe = followMe;
            }
            else
            {
                Debug.LogError($"Handle {handle.Name} must have a FollowMe component. Add new one");
                this.FollowMe = handle.Transform.gameObject.AddComponent<FollowMe2>();
            }

            // Likewise a missing BoxCollider is added; its default size then becomes the size
            // restored after drags.
            if (Handle.Transform.TryGetComponent<BoxCollider>(out var boxCollider))
            {
                this.collider = boxCollider;
            }
            else
            {
                Debug.LogWarning($"Handle {handle.Name} must have a Collider. Add new one.");
                this.collider = handle.Transform.gameObject.AddComponent<BoxCollider>();
            }

            this.initialColliderScale = this.collider.size;
        }

        public IInteractive Handle { get; }
        public Vector3 InitialHandlePosition => initialHandlePosition;
        public Quaternion InitialHandleRotation => initialHandleRotation;
        public IFollowMe FollowMe { get; }

        private void OnInteractionStarted(IInteractive obj)
        {
            // Scales the current size, e.g. factor 1.3 on size (0.2, 0.2, 1) gives (0.26, 0.26,
            // 1.3); a stop restores the stored size whatever the drag-time size was.
            collider.size = collider.size * boxColliderScaleUpOnInteractingFactor;
        }

        private void OnInteractionStopped(IInteractive obj)
        {
            collider.size = initialColliderScale;
        }

        private void OnIsSelectedChanged(bool isSelected)
        {
            // Selecting multiplies localScale by 1.05 and deselecting divides by it, so each
            // select-deselect pair brings the handle back to its former scale, e.g. 1 → 1.05 → 1.
            if (isSelected)
            {
                Handle.Transform.localScale = Handle.Transform.localScale * 1.05f;
            }
            else
            {
                Handle.Transform.localScale = Handle.Transform.localScale / 1.05f;
            }
        }

        /// <summary>
        /// Restores pose and follow state and turns the collider back on; collider size and
        /// selection scaling are left unchanged.
        /// </summary>
        public void ResetHandle()
        {
            Handle.Transform.localPosition = InitialHandlePosition;
            Handle.Transform.localRotation = InitialHandleRotation;

            FollowMe.ResetToInitial();
            collider.enabled = true;
        }

        public void EnableCollider(bool isEnabled)
        {
            this.collider.enabled = isEnabled;
        }
    }
}
