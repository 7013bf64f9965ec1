/*
 * Tracks the right-hand XR controller, copies its tracked pose onto the hand representer object,
 * and turns three controller buttons into pressed, hold and released flags once per late update.
 * Init only continues when IsAvailable is true, and it creates the stopwatch, trigger collider and
 * collision handlers that the later methods need. The enter, stay and exit trigger handlers share
 * hasInteraction and newInteractive with TryGetInteractive and TryGetInteractionPoint, which
 * report what the hand is touching. Button flags are level states: once set, they keep their value
 * across frames until the button's state changes again.
 */
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.XR;


namespace GalteRia.Interaction
{
    public class InteractionDeviceXR : InteractionDeviceBase
    {
        private int mainButtonClickCounter;
        private int secondaryButtonClickCounter;
        private int additionalButtonClickCounter;
        /// <summary>
        /// Right-handed controller; it is looked up again each late update while it is not valid.
        /// </summary>
        private InputDevice handDevice;
        private Vector3 interactivePos;
        private Vector3 stayPos;
        /// <summary>
        /// Set by the enter and stay triggers and cleared by the exit trigger; whenever it is true,
        /// newInteractive is non-null because it is only set true alongside an assignment or a
        /// non-null check.
        /// </summary>
        private bool hasInteraction;
        private IInteractive newInteractive;


        /// <summary>
        /// A main button press must last longer than this to turn Pressed into Hold, so with 200
        /// the change happens on the first frame after 200 ms have passed.
        /// </summary>
        public long holdWaitTime = 200; // milliseconds
        private Stopwatch buttonHoldStopWatch;

        public InputFeature MainButtonFeature;
        public InputFeature SecondaryButtonFeature = InputFeature.Primary2Axis;
        public InputFeature AdditionalButtonFeature = InputFeature.Primary;

        /// <summary>
        /// Only the main button uses this state machine; the secondary and additional buttons track
        /// state with frame counters.
        /// </summary>
        private ButtonState buttonState;
        private enum ButtonState
        {
            Released,
            Pressed,
            Hold
        }

        protected override void Init()
        {
            Name = nameof(InteractionDeviceXR);
            // Gets every node state so the head node can be found; if no head node is listed,
            // FirstOrDefault yields a default struct whose tracked is false.
            XRSettings.enabled = true;
            var nodeStates = new System.Collections.Generic.List<XRNodeState>();
            InputTracking.GetNodeStates(nodeStates);
            var hmd = nodeStates.FirstOrDefault(x => x.nodeType == XRNode.Head);

            if (hmd.tracked)
                IsAvailable = true;
            if (!IsAvailable) return;

            var availableDevices = new System.Collections.Generic.List<InputDevice>();
            InputDevices.GetDevicesWithRole(InputDeviceRole.RightHanded, availableDevices);
            // Null-safe lookup: with no right-handed device, the default InputDevice is stored and
            // InternalLateUpdate keeps searching for one.
            handDevice = availableDevices.FirstOrDefault();



            // Parenting to this device makes the tracked pose, which InternalLateUpdate writes as
            // local position and rotation, relative to this transform.
            RightHandRepresenter.transform.SetParent(transform);
            RightHandRepresenter.transform.position = Vector3.zero;
            RightHandRepresenter.SetActive(true);

            // A small 0.1-unit trigger box on the hand makes the ReactOnCollision events fire when
            // the hand overlaps interactives.
            var boxCollider = RightHandRepresenter.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(0.1f, 0.1f, 0.1f);
            boxCollider.isTrigger = true;
            var reactOnCollision = RightHandRepresenter.AddComponent<ReactOnCollision>();
            reactOnCollision.EnterTrigger += ReactOnCollision_EnterTrigger;
            reactOnCollision.StayTrigger += ReactOnCollision_StayTrigger;
            reactOnCollision.ExitTrigger += ReactOnCollision_ExitTrigger;

            buttonHoldStopWatch = new Stopwatch();
        }

        protected override void InternalLateUpdate()
        {
            base.InternalLateUpdate();


            if (!handDevice.isValid)
            {
                // looking for again
                var availableDevices = new System.Collections.Generic.List<InputDevice>();
                InputDevices.GetDevicesWithRole(InputDeviceRole.RightHanded, availableDevices);
                handDevice = availableDevices.FirstOrDefault();
            }
            var nodeStates = new System.Collections.Generic.List<XRNodeState>();
            InputTracking.GetNodeStates(nodeStates);
            var hand = nodeStates.FirstOrDefault(x => x.nodeType == XRNode.RightHand);
            // The pose is applied only when the hand is tracked and both position and rotation can
            // be read; otherwise the representer keeps its last pose.
            if ((hand.tracked) && (hand.TryGetPosition(out Vector3 localPosition) && hand.TryGetRotation(out Quaternion localRotation)))
            {
                RightHandRepresenter.transform.localPosition = localPosition;
                RightHandRepresenter.transform.localRotation = localRotation;

            }

            // The three buttons are evaluated every frame, even when no valid device was found.
            EvaluateMainButtonStates(handDevice, MapInputFeatureType(MainButtonFeature));
            EvaluateSecondaryButtonStates(handDevice, MapInputFeatureType(SecondaryButtonFeature));
            EvaluateAdditionalButtonStates(handDevice, MapInputFeatureType(AdditionalButtonFeature));


        }

        /// <summary>
        /// Converts the configurable feature enum into a bool usage; any unlisted value falls back
        /// to the trigger button.
        /// </summary>
        private InputFeatureUsage<bool> MapInputFeatureType(InputFeature inputFeature)
        {
            switch (inputFeature)
            {
                case InputFeature.Trigger:
                    return CommonUsages.triggerButton;
                case InputFeature.Primary:
                    return CommonUsages.primaryButton;
                case InputFeature.Primary2Axis:
                    return CommonUsages.primary2DAxisClick;
                default:
                    return CommonUsages.triggerButton;
            }
        }

        private void EvaluateMainButtonStates(InputDevice inputDevice, InputFeatureUsage<bool> buttonFeature)
        {
            // The success of the read is ignored here; only the pressed value drives the state
            // machine.
            inputDevice.TryGetFeatureValue(buttonFeature, out var pressed);

            // Released to Pressed restarts the stopwatch. Pressed becomes Hold once the hold time
            // passes, and any non-released state goes back to Released when the button lets go.
            // For example, a press held 300 ms reports Pressed for about the first 200 ms, then
            // Hold, then Released on the frame it lets go.
            if ((buttonState == ButtonState.Released) & pressed)
            {
                    debug.Log("Pressed");
                    buttonState = ButtonState.Pressed;
                    buttonHoldStopWatch.Restart();


                    IsMainButtonPressed = true;
                    IsMainButtonHold = false;
                    IsMainButtonReleased = false;
            }
            else if ((buttonState == ButtonState.Pressed) & pressed)
            {
                if (buttonHoldStopWatch.ElapsedMilliseconds > holdWaitTime)
                {
                    debug.Log("Hold");
                    buttonState = ButtonState.Hold;
                    buttonHoldStopWatch.Stop();

                    IsMainButtonPressed = false;
                    IsMainButtonHold = true;
                    IsMainButtonReleased = false;
                }

            }
            else if ((buttonState != ButtonState.Released) && !pressed)
            {
                debug.Log("Released");
                buttonState = ButtonState.Released;
                buttonHoldStopWatch.Stop();


                IsMainButtonPressed = false;
                IsMainButtonHold = false;
                IsMainButtonReleased = true;
            }
        }

        private void EvaluateSecondaryButtonStates(InputDevice inputDevice, InputFeatureUsage<bool> buttonFeature)
        {
            // Using & means pressed only counts when the read also succeeds. The first pressed
            // frame reports Pressed and every later pressed frame reports Hold at once, with no
            // time threshold. The first frame after release reports Released and resets the
            // counter.
            if (inputDevice.TryGetFeatureValue(buttonFeature, out var pressed) & pressed)
            {
                if (secondaryButtonClickCounter == 0)
                {
                    IsSecondaryButtonPressed = true;
                    IsSecondaryButtonHold = false;
                    IsSecondaryButtonReleased = false;


                }
                else
                {
                    IsSecondaryButtonPressed = false;
                    IsSecondaryButtonHold = true;
                    IsSecondaryButtonReleased = false;
                }
                secondaryButtonClickCounter++;

            }
            else if (secondaryButtonClickCounter > 0)
            {
                IsSecondaryButtonPressed = false;
                IsSecondaryButtonHold = false;
                IsSecondaryButtonReleased = true;
                secondaryButtonClickCounter = 0;

            }
        }

        private void EvaluateAdditionalButtonStates(InputDevice inputDevice, InputFeatureUsage<bool> buttonFeature)
        {
            // Mirrors the secondary button logic: the counter is 0 on the first pressed frame
            // (Pressed), positive on later ones (Hold), and reset on release (Released).
            if (inputDevice.TryGetFeatureValue(buttonFeature, out var pressed) & pressed)
            {
                if (additionalButtonClickCounter == 0)
                {
                    IsAdditionalButtonPressed = true;
                    IsAdditionalButtonHold = false;
                    IsAdditionalButtonReleased = false;


                }
                else
                {
                    IsAdditionalButtonPressed = false;
                    IsAdditionalButtonHold = true;
                    IsAdditionalButtonReleased = false;
                }
                additionalButtonClickCounter++;

            }
            else if (additionalButtonClickCounter > 0)
            {
                IsAdditionalButtonPressed = false;
                IsAdditionalButtonHold = false;
                IsAdditionalButtonReleased = true;
                additionalButtonClickCounter = 0;

            }

        }

        /// <summary>
        /// Player rotation and movement control do nothing for this device.
        /// </summary>
        public override void StartPlayerRotateControl()
        {
        }

        public override void RunPlayerRotateControl()
        {
        }

        public override void StartPlayerMoveControl()
        {
        }

        public override void RunPlayerMoveControl()
        {
        }

        public override bool TryGetLocomotionTeleportHandlePosition(out Vector3 position)
        {
            position = RightHandRepresenter.transform.position;
            return true;
        }

        public override bool TryGetLocomotionTeleportLookAtPosition(out Vector3 position)
        {
            // transform.forward has unit length, so the look-at point lies one unit behind the
            // hand along its forward axis.
            position = RightHandRepresenter.transform.position - RightHandRepresenter.transform.forward;
            return true;
        }

        public override bool TryGetInteractive(out IInteractive interactive, out Vector3 interactivePosition)
        {
            var hasValue = false;
            interactive = null;
            interactivePosition = new Vector3();


            // Scans the touched object's components again and returns the first enabled one, also
            // making it the new newInteractive. If none is enabled, interactive stays null but the
            // method still returns true. The position is the hand's world position, not the
            // trigger contact point.
            if (hasInteraction)
            {
                interactivePosition = RightHandRepresenter.transform.position;

                var interactives = newInteractive.Transform.gameObject.GetComponents<IInteractive>();
                foreach (var intr in interactives)
                {
                    debug.Log($"--- Interactive {intr} is enanbled {intr.IsEnabled}");
                    if (intr.IsEnabled)
                    {
                        interactive = intr;
                        newInteractive = intr;
                        break;
                    }
                }


                hasValue = true;
            }

            return hasValue;
        }



        public override bool TryGetInteractionPoint(out Vector3 interactionDevicePosition, IInteractive selectedInteractive)
        {


            var hasValue = false;
            interactionDevicePosition = new Vector3();


            // Equals is called on newInteractive, which is non-null whenever hasInteraction is
            // true.
            if (hasInteraction && newInteractive.Equals(selectedInteractive))
            {
                interactionDevicePosition = RightHandRepresenter.transform.position;
                hasValue = true;
            }

            return hasValue;
        }

        private void ReactOnCollision_EnterTrigger(Vector3 enterPosition, GameObject enteredObject)
        {
            // Cleared first so that entering an object with no enabled interactive ends the
            // interaction; newInteractive keeps its earlier value in that case.
            hasInteraction = false;

            var interactives = enteredObject.GetComponents<IInteractive>();
            debug.Log($"--- found {interactives.Length} Interactives");
            foreach (var interactive in interactives)
            {
                debug.Log($"--- Interactive {interactive} is enanbled {interactive.IsEnabled}");
                if (interactive.IsEnabled)
                {
                    interactivePos = enterPosition;
                    hasInteraction = true;
                    newInteractive = interactive;
                    debug.Log($"--- Interactive is {newInteractive}");
                    break;
                }

            }
        }

        private void ReactOnCollision_StayTrigger(Vector3 stayPosition, GameObject enteredObject)
        {
            // Restores the interaction while the hand stays in an object whose GameObject name
            // matches newInteractive.Name, so a match is by name rather than by reference.
            if ((newInteractive != null) && (enteredObject != null) && (enteredObject.name.Equals(newInteractive.Name)))
            {

                hasInteraction = true;
                stayPos = stayPosition;
            }
        }

        private void ReactOnCollision_ExitTrigger(Vector3 exitPosition, GameObject enteredObject)
        {
            // Any exiting object clears the interaction; a following stay event on the matching
            // object sets it again.
            hasInteraction = false;
        }
    }
}
