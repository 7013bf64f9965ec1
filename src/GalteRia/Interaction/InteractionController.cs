/*
 * Routes input from one chosen interaction device to hovering, dragging and locomotion. Start
 * picks the device: the enabled InteractionDeviceBase components on this GameObject are tried in
 * descending priority, each initialized, and the first reporting IsAvailable wins, with an added
 * InteractionDeviceMouse as fallback. Each LateUpdate, between the device's BeginLateUpdate and
 * EndLateUpdate, the hovered interactive is refreshed and the selection marker moved. The device's
 * button events drive a state machine in ControllerState (Idle, Interaction, Locomotion, Editor)
 * that starts, runs and stops drags on interactives or locomotion. Selection changes and drag
 * starts and stops are reported through public events.
 */
using System;
using System.Linq;
using GalteRia.Common.Scripts;
using GalteRia.Transport;
using UnityEngine;

namespace GalteRia.Interaction
{
    [RequireComponent(typeof(FollowMe2))]
    public class InteractionController : MonoBehaviour
    {
        /// <summary>
        /// Created in Start from ShowDebug; every debug.Log call in this class goes through it, so
        /// none may run before Start.
        /// </summary>
        private DeBug debug;
        public bool ShowDebug;

        public long DeltaClickTime = 180;

        public SingleUnityLayer InteractionLayerMask;
        
        [Tooltip("Marker object of the selection")]
        public GameObject SelectionMarker;

        public GameObject RightHandRepresenter;

        public LocomotionBehaviourBase LocomotionBehavior;

        /// <summary>
        /// Counts consecutive LateUpdates in which the device reports no interactive; the selection
        /// is dropped once it exceeds 2, i.e. on the third missed frame.
        /// </summary>
        private int framesWithoutHit;

        private InteractionControllerState controllerState;
        private Vector3 startCamPosition;
        private Quaternion startCamRotation;
        /// <summary>
        /// The hovered interactive, rewritten every LateUpdate by UpdateInteractive.
        /// </summary>
        private IInteractive interactiveGameObject;
        /// <summary>
        /// The drag target, set in StartInteraction and cleared in StopInteraction; kept apart from
        /// the hover so a drag continues after the pointer leaves the object.
        /// </summary>
        private IInteractive interactiveInteractionGameObject;
        private IInteractive interactiveEditorGameObject;
        private LocomotionController locomotionController;
        private IFollowMe followMe;

        private IInteractionDevice interactionDevice;

        private GameObject rightHandRepresenter;

        /// <summary>
        /// The setter writes through to the device, so it must not be used before Start has chosen
        /// one. Editor state is entered only through this setter; no method here assigns it.
        /// </summary>
        public InteractionControllerState ControllerState
        {
            get => this.controllerState;
            set
            {
                controllerState = value;
                interactionDevice.ControllerState = controllerState;
            }
        }

        // Use this for initialization
        void Start()
        {
            debug = new DeBug(ShowDebug);
            debug.Log("InteractionController 0.1.1");

            // XR rendering is switched off through Unity's XRSettings before any device is
            // initialized.
            UnityEngine.XR.XRSettings.enabled = false;

            SetupInteractionSelectionMarker();

            // FollowMe2 is guaranteed by the RequireComponent attribute on the class.
            followMe = GetComponent<FollowMe2>();

            // Without an assigned representer a sphere squashed to 0.01 × 0.05 × 0.1 is created,
            // with its collider disabled so it never blocks the device's hits.
            if (RightHandRepresenter == null)
            {
                rightHandRepresenter = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                rightHandRepresenter.transform.localScale = new Vector3(0.01f, 0.05f, 0.1f);

                rightHandRepresenter.GetComponent<SphereCollider>().enabled = false;
            }
            else
            {
                rightHandRepresenter = Instantiate(RightHandRepresenter);
            }

            locomotionController = new LocomotionController(followMe, false);


            // The query is lazy and is enumerated twice, once by Count and once by the loop.
            // Disabled components are skipped and the highest GetPriority comes first.
            var interactionDeviceList = gameObject.GetComponents<InteractionDeviceBase>()
                .OrderByDescending(x => x.GetPriority).Where(x => x.enabled);

            debug.Log($"interactionDeviceList count {interactionDeviceList.Count()}");

            foreach (var candidateDevice in interactionDeviceList)
            {
                // Each candidate is initialized before IsAvailable is read, so unavailable
                // candidates ahead of the winner are initialized too, and those after it are not.
                candidateDevice.Initialize(rightHandRepresenter, locomotionController);

                if (candidateDevice.IsAvailable)
                {
                    interactionDevice = candidateDevice;
                    break;
                }
            }

            // Also reached when the GameObject has no InteractionDeviceBase components at all.
            if (interactionDevice == null)
            {
                debug.Log("No InteractionDevice found! Create InteractionDeviceMouse");
                interactionDevice = gameObject.AddComponent<InteractionDeviceMouse>();
                interactionDevice.Initialize(rightHandRepresenter, locomotionController);
            }

            debug.Log("Connected InteractionDevice: " + interactionDevice.Name);

            if (LocomotionBehavior != null)
            {
                LocomotionBehavior.Initialize( locomotionController,interactionDevice);
            }

            // register all interactionDevice events
            interactionDevice.MainButtonPressed += OnMainButtonController_Clicked;
            // Main-button click and hold-begin lead to the same handler logic, so either can start
            // a drag or locomotion.
            interactionDevice.BeginMainButtonClickAndHold += OnMainButtonController_BeginClickAndHold;
            interactionDevice.ContinueMainButtonClickAndHold += OnMainButtonController_ContinueClickAndHold;
            interactionDevice.EndMainButtonClickAndHold += OnMainButtonController_EndClickAndHold;

            // Secondary and additional buttons do not check ControllerState; their hold events go
            // straight to the device's player rotate and move controls.
            interactionDevice.SecondaryButtonPressed += OnSecondaryButtonController_Clicked;
            interactionDevice.BeginSecondaryButtonClickAndHold += OnSecondaryButtonController_BeginClickAndHold;
            interactionDevice.ContinueSecondaryButtonClickAndHold += OnSecondaryButtonController_ContinueClickAndHold;

            interactionDevice.BeginAdditionalButtonClickAndHold += OnAdditionalButtonController_BeginClickAndHold;
            interactionDevice.ContinueAdditionalButtonClickAndHold += OnAdditionalButtonController_ContinueClickAndHold;
        }

       #region Callbacks from InteractionDevice

        /// <summary>
        /// From Idle, a hovered target starts a drag in Interaction state; with nothing hovered,
        /// locomotion starts. The first branch always leaves Idle for Interaction or Locomotion, so
        /// the Editor check below is reached only when the call began in Editor state.
        /// </summary>
        private void OnMainButtonController_Clicked()
        {
            if( ControllerState == InteractionControllerState.Idle)
            {
                if (interactiveGameObject != null)
                {          
                    ControllerState = InteractionControllerState.Interaction;
                    debug.Log("start normal interaction");
                    StartInteraction(interactiveGameObject);
                }
                else 
                {       
                    ControllerState = InteractionControllerState.Locomotion;
                    locomotionController.StartLocomotion();
                }
            }   

            if (ControllerState == InteractionControllerState.Editor)
            {
                // In Editor state only editor handles can be dragged, and the state stays Editor
                // throughout.
                if (interactiveGameObject != null && interactiveGameObject.IsEditorHandle)
                {
                    debug.Log("start editor interaction");
                    StartInteraction(interactiveGameObject);
                }
            }
        }

        /// <summary>
        /// Same transitions as a click; whichever of the two arrives first moves the state out of
        /// Idle, so the other cannot start a second locomotion.
        /// </summary>
        private void OnMainButtonController_BeginClickAndHold()
        {
            
            if( ControllerState == InteractionControllerState.Idle)
            {
                if (interactiveGameObject != null)
                {          
                    ControllerState = InteractionControllerState.Interaction;
                    debug.Log("start normal interaction");
                    StartInteraction(interactiveGameObject);
                }
                else 
                {       
                    ControllerState = InteractionControllerState.Locomotion;
                    locomotionController.StartLocomotion();
                }
            }   

            if (ControllerState == InteractionControllerState.Editor)
            {
                if (interactiveGameObject != null && interactiveGameObject.IsEditorHandle)
                {
                    debug.Log("start editor interaction");
                    StartInteraction(interactiveGameObject);
                }
            }
        }

        /// <summary>
        /// Runs once per held frame. In Editor state a frame is skipped whenever the hovered object
        /// is not a handle; Idle does nothing.
        /// </summary>
        private void OnMainButtonController_ContinueClickAndHold()
        {
            if (ControllerState == InteractionControllerState.Interaction)
            {
                debug.Log("run normal interaction");
                RunInteraction();
            }
            else
            if (ControllerState == InteractionControllerState.Editor)
            {
                if (interactiveGameObject != null && interactiveGameObject.IsEditorHandle)
                {
                    debug.Log("run editor interaction");
                    RunInteraction();
                }
            }
            else
            if (ControllerState == InteractionControllerState.Locomotion)
            {
                locomotionController.RunLocomotion();
            }
        }

        /// <summary>
        /// Interaction and Locomotion return to Idle; Editor state stops the handle drag but stays
        /// Editor for the next one.
        /// </summary>
        private void OnMainButtonController_EndClickAndHold()
        {
            if (ControllerState == InteractionControllerState.Interaction)
            {
                StopInteraction();
                ControllerState = InteractionControllerState.Idle;
            }
            else if (ControllerState == InteractionControllerState.Locomotion)
            {
                locomotionController.StopLocomotion();
                
                ControllerState = InteractionControllerState.Idle;
            }
            else
            if (ControllerState == InteractionControllerState.Editor)
            {
                StopInteraction();
            }
        }


        /// <summary>
        /// Locomotion is aborted but the state stays Locomotion until the main hold ends.
        /// </summary>
        private void OnSecondaryButtonController_Clicked()
        {
            if (ControllerState == InteractionControllerState.Locomotion)
            {
                locomotionController.AbortLocomotion();
            } 
        }

        private void OnSecondaryButtonController_BeginClickAndHold()
        {
            interactionDevice.StartPlayerRotateControl();
        }

        private void OnSecondaryButtonController_ContinueClickAndHold()
        {
            interactionDevice.RunPlayerRotateControl();
        }

        private void OnAdditionalButtonController_BeginClickAndHold()
        {
            interactionDevice.StartPlayerMoveControl();
        }

        private void OnAdditionalButtonController_ContinueClickAndHold()
        {
            interactionDevice.RunPlayerMoveControl();
        }

        #endregion

        // Update is called once per frame
        void LateUpdate()
        {
            // The device's per-frame state is bracketed by these two calls, so its hover query
            // inside must run between them.
            interactionDevice.BeginLateUpdate();
                       
            debug.Log($">>> InteractionController: GetMainButtonPressed {interactionDevice.IsMainButtonPressed}  GetMainButtonHold {interactionDevice.IsMainButtonHold}  GetMainButtonReleased {interactionDevice.IsMainButtonReleased}");

            // Written back so the next frame compares against the result and can keep or replace
            // the selection.
            interactiveGameObject = UpdateInteractive(interactiveGameObject);
  
            interactionDevice.EndLateUpdate();
        }

        private void StartEditorInteraction(IInteractive interactive)
        {
            debug.Log("StartEditorInteraction");

            if (interactionDevice.TryGetInteractionPoint(out Vector3 devicePosition, interactive))
            {
                interactive.StartEditorInteraction(devicePosition, Quaternion.identity);
            }

            RaiseEditorInteractionStarted(interactive, devicePosition, Quaternion.identity);
        }
        
        private void StopEditorInteraction(IInteractive interactive)
        {
            debug.Log("StopEditorInteraction");

            interactive.StopEditorInteraction();                     
            RaiseEditorInteractionStopped();
        }

        /// <summary>
        /// InteractionStarted carries the point found when the drag began; EditorInteractionStarted
        /// and EditorInteractionStopped are declared alongside it.
        /// </summary>
        public event Action<IInteractive, Vector3, Quaternion> InteractionStarted;
        public event Action<IInteractive, Vector3, Quaternion> InteractionStopped;
        public event Action<IInteractive, Vector3, Quaternion> EditorInteractionStarted;

        public event Action EditorInteractionStopped;

        protected virtual void RaiseEditorInteractionStarted(IInteractive interactiveObject, Vector3 interactionPoint, Quaternion interactionRotation)
        {
            debug.Log("RaiseEditorInteractionStarted");
            this.EditorInteractionStarted?.Invoke(interactiveObject, interactionPoint, interactionRotation);
        }

        protected virtual void RaiseEditorInteractionStopped()
        {
            debug.Log("RaiseEditorInteractionStopped");
            this.EditorInteractionStopped?.Invoke();
        }

        /// <summary>
        /// A default marker is a 0.1 sphere with its collider off; an assigned prefab is
        /// instantiated and the field then refers to the copy.
        /// </summary>
        private void SetupInteractionSelectionMarker()
        {
            if (SelectionMarker == null)
            {
                SelectionMarker = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                SelectionMarker.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                SelectionMarker.GetComponent<SphereCollider>().enabled = false;
            }
            else
            {
                SelectionMarker = Instantiate(SelectionMarker);
            }
        }

        /// <summary>
        /// Targets are compared by Name, not by reference, so another object with the same Name
        /// keeps the current selection and raises no SelectionStateChanged. Example: hit A, then
        /// three misses: the counter goes 1, 2, 3 and A is deselected on the third miss.
        /// </summary>
        private IInteractive UpdateInteractive(IInteractive currentInteractive)
        {
            debug.Log("UpdateInteractive");

            if (interactionDevice.TryGetInteractive(out IInteractive newInteractive, out Vector3 devicePosition))
            {
                debug.Log("1111 UpdateInteractive");
                // Any hit resets the miss counter, even if the target changed.
                framesWithoutHit = 0;

                // go to new interactiveObject
                if (currentInteractive != null &&
                    currentInteractive.Name != newInteractive.Name)
                {
                    // A changed target is deselected here; the new one is then selected below, as
                    // when current is null.
                    debug.Log("deactivate previous currentInteractive " + currentInteractive.Name);

                    currentInteractive.IsSelected = false;
                    SelectionMarker.SetActive(false);
                    RaiseSelectionStateChanged(currentInteractive, false);
                    currentInteractive = null;
                }
                // After the block above, current is null whenever the target changed, so this
                // branch is taken only when the name is unchanged and just moves the marker.
                if (currentInteractive != null &&
                         currentInteractive.Name == newInteractive.Name)
                {
                    debug.Log("****+***+++***+++++ keep current interactive " + currentInteractive.Name);
                    SelectionMarker.transform.position = devicePosition;
                    SelectionMarker.SetActive(true);
                }
                else
                {
                    debug.Log("****>***>>>***>>>> activate newInteractive " + newInteractive.Name);

                    newInteractive.IsSelected = true;
                    SelectionMarker.transform.position = devicePosition;
                    SelectionMarker.SetActive(true);
                    RaiseSelectionStateChanged(newInteractive, true);
                }

                debug.Log("222222   UpdateInteractive");
                return newInteractive;
            }

            debug.Log("333333 UpdateInteractive");

            // Misses are counted even with nothing selected; the counter is reset only by a hit or
            // a deselection.
            framesWithoutHit++;
            if (framesWithoutHit > 2 &&
                currentInteractive != null)
            {
                framesWithoutHit = 0;
                debug.Log("deactivate currentInteractive " + currentInteractive.Name);

                currentInteractive.IsSelected = false;
                SelectionMarker.SetActive(false);
                RaiseSelectionStateChanged(currentInteractive, false);
                currentInteractive = null;
            }

            return currentInteractive;
        }

        /// <summary>
        /// The target is recorded before the point lookup, so RunInteraction and StopInteraction
        /// act on it even if no point was found here; InteractionStarted is raised either way.
        /// </summary>
        private void StartInteraction(IInteractive interactive)
        {
            interactiveInteractionGameObject = interactive;

            if (interactionDevice.TryGetInteractionPoint(out Vector3 devicePosition, interactive))
            {
                interactive.StartInteraction(devicePosition, Quaternion.identity);
            }

            RaiseInteractionStarted(interactive, devicePosition, Quaternion.identity);
        }

        private void RunInteraction()
        {
            IInteractive interactive = interactiveInteractionGameObject;

            // Frames without an interaction point, or without a started interaction, are skipped,
            // leaving the target where it last was.
            if (interactive != null && interactionDevice.TryGetInteractionPoint(out Vector3 devicePosition, interactive))
            {
                debug.Log($"==>>==>> RunInteraction with {interactiveInteractionGameObject.Name}  devicePosition {devicePosition}");

                // The marker follows the drag point, while UpdateInteractive also moves it to the
                // hover point on frames with a hit.
                interactive.Interact(devicePosition, Quaternion.identity);
                SelectionMarker.transform.position = devicePosition;
            }
        }
        
        private void StopInteraction()
        {
            IInteractive interactive = interactiveInteractionGameObject;

            // In Editor state a hold may end without a started handle drag; there is nothing to
            // stop then, and a stopped target is not stopped again.
            if (interactive == null)
            {
                return;
            }
            interactiveInteractionGameObject = null;

            interactive.StopInteraction();
            RaiseInteractionStopped(interactive, Vector3.one, Quaternion.identity);
        }

        protected virtual void RaiseInteractionStarted(IInteractive interactiveObject, Vector3 interactionPoint, Quaternion interactionRotation)
        {
            debug.Log("RaiseInteractionStarted");

            this.InteractionStarted?.Invoke(interactiveObject, interactionPoint, interactionRotation);
        }

        protected virtual void RaiseInteractionStopped(IInteractive interactiveObject, Vector3 devicePosition, Quaternion deviceRotation)
        {
            debug.Log("RaiseInteractionStarted");
            this.InteractionStopped?.Invoke(interactiveObject, devicePosition, deviceRotation);
        }


        /// <summary>
        /// Raised with true when UpdateInteractive selects a new target and with false when it
        /// drops one by name change or after three misses.
        /// </summary>
        public event Action<IInteractive, bool> SelectionStateChanged;

        protected virtual void RaiseSelectionStateChanged(IInteractive interactive, bool newState)
        {        
            this.SelectionStateChanged?.Invoke(interactive, newState);
        }
    }
}
