/*
 * Base component for objects the user can interact with. At Start it makes the required Rigidbody
 * kinematic and records the initial pose for subclasses. StartInteraction and StopInteraction
 * raise the started and stopped events. The IsSelected setter raises IsSelectedChanged only when
 * the value actually changes, and logs through the debug helper created in Start.
 */
using GalteRia.Common.Scripts;
using System;
using UnityEngine;

namespace GalteRia.Interaction
{
    [RequireComponent(typeof(Rigidbody))]
    public abstract class InteractiveBase : MonoBehaviour, IInteractive
    {
        internal DeBug debug;

        private bool isSelected;
        protected Vector3 initialPosition;
        protected Quaternion initialRotation;

        public bool ShowDebug;
        public abstract InteractiveType InteractiveType { get; }
        /// <summary>
        /// Called repeatedly while an interaction runs; subclasses decide how the actor's position
        /// and rotation move the object.
        /// </summary>
        public abstract void Interact(Vector3 actorPosition, Quaternion rotation);

        public event Action<IInteractive> InteractionStarted;
        public event Action<IInteractive> InteractionStopped;

        protected virtual void Start()
        {
            debug = new DeBug(ShowDebug);

            // Kinematic means the object is moved only by setting its transform, not by physics
            // forces.
            if (gameObject.TryGetComponent<Rigidbody>(out Rigidbody rigidbody))
            {
                rigidbody.isKinematic = true;
            }

            initialPosition = transform.position;
            initialRotation = transform.rotation;
        }


        private void RaiseInteractionStarted()
        {
            debug.Log($"RaiseInteractionStarted {this}");
            InteractionStarted?.Invoke(this);
        }

        private void RaiseInteractionStopped()
        {
            debug.Log($"RaiseInteractionStopped {this}");
            InteractionStopped?.Invoke(this);
        }

        public event Action<bool> IsSelectedChanged;


        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (IsSelected == value) return;
                isSelected = value;
                debug.Log($"IsSelected {isSelected}");
                IsSelectedChanged?.Invoke(isSelected);
            }
        }

        /// <summary>
        /// The XR device matches stay-trigger objects against this GameObject name.
        /// </summary>
        public string Name { get => gameObject.name; }
        public Transform Transform { get => transform; }
        /// <summary>
        /// Reflects the component's enabled flag, which devices check before choosing an
        /// interactive.
        /// </summary>
        public bool IsEnabled { get => enabled; }
        public bool IsEditorHandle { get; set; }

        public virtual void StartInteraction(Vector3 actorPosition, Quaternion rotation)
        {
            RaiseInteractionStarted();
        }

        public virtual void StopInteraction()
        {
            RaiseInteractionStopped();
        }

        /// <summary>
        /// Editor interaction hooks do nothing here; subclasses may override them.
        /// </summary>
        public virtual void StartEditorInteraction(Vector3 actorPosition, Quaternion actorRotation)
        {
        }

        public virtual void StopEditorInteraction()
        {
        }


    }
}
