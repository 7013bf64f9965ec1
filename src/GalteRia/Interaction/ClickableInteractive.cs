/*
 * Moves a clickable switch through a list of local positions or Euler rotations and raises each
 * marker's event when the switch arrives. Start checks the list, clamps SelectedPositionIndex,
 * snaps the transform to that entry and links every marker to this component. StartInteraction and
 * StopInteraction pick a coroutine by SwitchType. Each step goes through Toggle, which chooses the
 * next index, and Movement, which eases the transform there and then fires the marker. With an
 * empty list, every interaction only logs a warning.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using GalteRia.Common.Scripts;
using System.Linq;

namespace GalteRia.Interaction
{
    public class ClickableInteractive : InteractiveBase
    {
        private bool isListValid = false;
        public float Smoothing = 10f;

        public string ClickableName;
        public SwitchType SwitchType;
        public SwitchAppearance SwitchAppearance;

        public bool InvertSwitchState = true;
        public List<VectorTriggerMarker> PositionsEvents = new List<VectorTriggerMarker>();
        public string DefaultEventName = "ClickableInteractive_OnClicked";

        public int SelectedPositionIndex  = 0;
        public VectorTriggerMarker SelectedPositionEvent { get; set; }

        public bool RaiseEventAggregatorEvents = false;
        
        private int indexIncrement = 1;

        protected virtual void Start()
        {
            base.Start(); 
            
            // An empty list is remembered so StartInteraction and StopInteraction return early
            // instead of indexing it.
            isListValid = PositionsEvents.Count > 0;

            if (!isListValid)
            {
                Debug.LogWarning("List not valid!");
                return;
            }

            // An index past the end is clamped to the last entry; for example, 5 with three
            // positions becomes 2.
            if(SelectedPositionIndex >= PositionsEvents.Count)
            {
                SelectedPositionIndex = PositionsEvents.Count - 1;
                if (ShowDebug)
                {
                    Debug.LogWarning($"Set position index to {SelectedPositionIndex}");
                }
            }

            // Snaps without easing, so the switch starts exactly at the selected entry. Other
            // SwitchAppearance values leave the transform as it is.
            if (SwitchAppearance == SwitchAppearance.TRANSLATE)
            {
                transform.localPosition = PositionsEvents[SelectedPositionIndex].Vector;
            }
            else if (SwitchAppearance == SwitchAppearance.TILT)
            {
                transform.localRotation = Quaternion.Euler(PositionsEvents[SelectedPositionIndex].Vector);
            }

            // Runs only after the checks, so markers are linked only when the list is valid.
            PositionsEvents.ForEach(x => x.Interactive = this);
        }

        public override InteractiveType InteractiveType => InteractiveType.Clickable;

        public override void StartInteraction(Vector3 actorPosition, Quaternion rotation)
        {
            base.StartInteraction(actorPosition, rotation);

            if (!isListValid)
            {
                Debug.LogWarning("List not valid!");
                return;
            }

            // Any running move or sequence is cut off first, so its target's event is not raised,
            // and the new coroutine starts from wherever the transform stopped.
            StopAllCoroutines();

            // TOGGLE takes one step, TRIGGER runs to the last position and back, and
            // TRIGGER_AND_HOLD runs forward now and back on StopInteraction.
            if (SwitchType == SwitchType.TOGGLE)
            {
                StartCoroutine(Toggle());
            }
            else if (SwitchType == SwitchType.TRIGGER)
            {
                StartCoroutine(Trigger());
            }
            else if (SwitchType == SwitchType.TRIGGER_AND_HOLD)
            {
                StartCoroutine(BeginTriggerAndHold());
            }
        }

        public override void Interact(Vector3 actorPosition, Quaternion rotation)
        {
        }

        public override void StopInteraction()
        {
            base.StopInteraction();

            if (!isListValid)
            {
                Debug.LogWarning("List not valid!");
                return;
            }

            // Only TRIGGER_AND_HOLD reacts to release: the forward run is stopped wherever it is,
            // and the return run begins.
            if (SwitchType == SwitchType.TRIGGER_AND_HOLD)
            {
                StopAllCoroutines();
                StartCoroutine(EndTriggerAndHold());
            }
        }

        /// <summary>
        /// Steps one position and ping-pongs at the ends: with 3 positions the index runs
        /// 0,1,2,1,0,1. A middle index keeps the last direction. A single position stays where it
        /// is and raises its event again.
        /// </summary>
        IEnumerator Toggle()
        {
            if (SelectedPositionIndex == PositionsEvents.Count - 1)
            {
                indexIncrement = PositionsEvents.Count > 1 ? -1 : 0;
            }
            else if (SelectedPositionIndex == 0)
            {
                indexIncrement = 1;
            }

            int sel = SelectedPositionIndex + indexIncrement;

            // The index and SelectedPositionEvent change before the move starts, so an interrupted
            // move leaves the index at a position the switch has not reached.
            Vector3 target = PositionsEvents[sel].Vector;

            SelectedPositionIndex = sel;
            SelectedPositionEvent = PositionsEvents[SelectedPositionIndex];
            yield return StartCoroutine(Movement(target));
        }

        IEnumerator Movement(Vector3 target)
        {
            if (SwitchAppearance == SwitchAppearance.TRANSLATE)
            {
                // Lerping by Smoothing times deltaTime closes that fraction of the remaining gap
                // each frame. With Smoothing 10 at 60 fps that is about a sixth, so the switch
                // slows near the target until it is within 0.005 units and is snapped.
                while (Vector3.Distance(transform.localPosition, target) > 0.005f)
                {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, target, Smoothing * Time.deltaTime);
                    yield return null;
                }
                transform.localPosition = target;
            }
            else if (SwitchAppearance == SwitchAppearance.TILT)
            {
                // Rotations ease until they are within 2 degrees, then snap to the target
                // rotation.
                while (Quaternion.Angle(transform.localRotation, Quaternion.Euler(target)) > 2.0f)
                {
                    transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(target), Smoothing * Time.deltaTime);
                    yield return null;
                }
                transform.localRotation = Quaternion.Euler(target);
                
            }

            // Fires after arrival, using the marker Toggle chose.
            SelectedPositionEvent.RaiseTriggered();

            yield return null;
        }

        /// <summary>
        /// Runs the forward and return sequences back to back: with three positions, markers 1 and
        /// 2 fire, then 1 and 0.
        /// </summary>
        IEnumerator Trigger()
        {
            yield return BeginTriggerAndHold();
            yield return EndTriggerAndHold();

            yield return null;
        }

       

        IEnumerator BeginTriggerAndHold()
        {
            // The index is reset without moving the transform, so the first Toggle heads for entry
            // 1 from wherever the switch is. A single-position list runs no steps.
            SelectedPositionIndex = 0;

            for (int i = 0; i < PositionsEvents.Count - 1; i++)
            {
                yield return Toggle();
            }
        }

        IEnumerator EndTriggerAndHold()
        {
            // Starting at the last index makes every Toggle step downward. If a hold is released
            // while moving from entry 1 to 2 of three, the switch returns to 1, fires that marker
            // a second time, then moves to 0.
            SelectedPositionIndex = PositionsEvents.Count - 1;

            for (int i = 0; i < PositionsEvents.Count - 1; i++)
            {
                yield return Toggle();
            }
        }

        public override string ToString()
        {

            return $"{base.ToString()} : {ClickableName}";
        }


    }

    /// <summary>
    /// Serialized marker pairing an event name with the Vector3 the switch moves to. Raising it
    /// copies Vector into the inherited triggerValueVector3 before the base class raises the event.
    /// </summary>
    [System.Serializable]
    public class VectorTriggerMarker : TriggerMarker
    {
        public string EventName;
        public Vector3 Vector;

        /// <summary>
        /// Uses the marker's own EventName; this is the overload Movement calls.
        /// </summary>
        public void RaiseTriggered()
        {
            RaiseTriggered(EventName);
        }

        public override void RaiseTriggered(string eventname)
        {
            triggerValueVector3 = Vector;
            base.RaiseTriggered(eventname);
        }
    }

}
