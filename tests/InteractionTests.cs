/*
 * Drives the interaction layer through a hosted scene. Each test builds its objects inside
 * Host.Load, steps frames with Host.Frame or Host.Frames, and feeds in mouse positions, button
 * presses or XR tracking. It then checks selection, transforms, lever and knob values, and the
 * order of raised events. Pointer tests go through the InteractionController, which picks what is
 * under the pointer and starts and stops interactions on it. Component tests call
 * StartInteraction, Interact and StopInteraction directly. Events are collected in lists, from
 * controller events, lever markers and EventAggregator.GenericCall, so that whole sequences can be
 * compared at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalteRia.Common.Scripts;
using GalteRia.Interaction;
using GalteRia.Transport;
using UnityEngine;
using UnityEngine.XR;
using Xunit;

namespace GalteRia.Tests
{
    /// <summary>
    /// Scene objects live in test locals that the Host.Load lambdas assign, so the setup code must
    /// run before the first use of any of them.
    /// </summary>
    public class InteractionTests : HostTest
    {
        /// <summary>
        /// Runs twice, with Player given true and then false. Both runs must show the same
        /// selection, drag and event sequence.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MousePointing_SelectsUnderPointer_DragsAndRaisesEvents_DropsAfterThreeEmptyFrames(bool mouseDevice)
        {
            // These stay null until Host.Load runs the lambda below.
            Camera camera = null;
            InteractionController controller = null;
            MoveableInteractive crate = null, next = null;
            Host.Load(() =>
            {
                (_, camera, controller) = Player(mouseDevice);
                // Hidden behind the crate, and first in the scene: the nearer crate is the one pointed at.
                Box<MoveableInteractive>("Behind", new Vector3(0, 1.7f, 5));
                // The marker and hand are expected at z 2.5, the near face of this crate at z 3.
                // That is where the pointer's hit lands.
                crate = Box<MoveableInteractive>("Crate", new Vector3(0, 1.7f, 3));
                // Next is 1.5 units to the right at the same depth. It is used at the end to check
                // that selection passes from one object to another.
                next = Box<MoveableInteractive>("Next", new Vector3(1.5f, 1.7f, 3));
            });
            var events = new List<string>();
            // Selection changes are recorded as "Name True" or "Name False", next to started and
            // stopped entries, so the whole order can be asserted as one list.
            controller.SelectionStateChanged += (i, selected) => events.Add($"{i.Name} {selected}");
            controller.InteractionStarted += (i, p, r) => events.Add($"started {i.Name}");
            controller.InteractionStopped += (i, p, r) => events.Add($"stopped {i.Name}");
            Host.Frame();

            // This pixel is the one the crate is expected under, so selection alone, without a
            // press, must place the marker and show the hand.
            MouseTo((640, 360));
            Assert.True(crate.IsSelected);
            Near(new Vector3(0, 1.7f, 2.5f), controller.SelectionMarker.transform.position);
            Assert.True(controller.SelectionMarker.activeSelf);
            // Get reads the controller's rightHandRepresenter by name. While something is
            // selected, the hand must be shown at the same hit point as the marker.
            var hand = (GameObject)Get(controller, "rightHandRepresenter");
            Assert.True(hand.activeSelf);
            Near(new Vector3(0, 1.7f, 2.5f), hand.transform.position);

            // Pressing and stepping one frame starts the interaction before the pointer moves.
            Host.Press(0);
            Host.Frame();
            // Three steps of 20 px each. The dragged crate follows the pointer, so its near face
            // ends up projected at x 700.
            foreach (var x in new[] { 660f, 680f, 700f }) MouseTo((x, 360));
            Host.Frame();
            Host.Release(0);
            Host.Frame();
            // Pixel projects the centre of the crate's near face back to the screen. A precision
            // of 0 asks for whole-pixel agreement with the last pointer x.
            Assert.Equal(700f, Pixel(camera, crate.transform.position + new Vector3(0, 0, -0.5f)).x, 0);
            // The drag adds no selection events, because the crate stays selected for the whole
            // press.
            Assert.Equal(new[] { "Crate True", "started Crate", "stopped Crate" }, events);

            // Nothing is at this corner. The crate stays selected through the first empty frame
            // and loses its selection only on the next one, so a short miss does not drop it.
            MouseTo((10, 10));
            Host.Frame();
            Assert.True(crate.IsSelected);
            Host.Frame();
            Assert.False(crate.IsSelected);
            Assert.False(controller.SelectionMarker.activeSelf);
            // Losing the selection raises the False entry, and the marker is hidden at the same
            // time.
            Assert.Equal("Crate False", events.Last());

            // From the crate straight onto its neighbour: the neighbour is selected.
            MouseTo(Pixel(camera, crate.transform.position + new Vector3(0, 0, -0.5f)));
            // Straight from one object to the next: the old selection's False entry comes before
            // the new one's True entry.
            MouseTo(Pixel(camera, next.transform.position + new Vector3(0, 0, -0.5f)));
            Assert.True(next.IsSelected);
            Assert.Equal(new[] { "Crate True", "Crate False", "Next True" }, events.TakeLast(3));
        }

        /// <summary>
        /// The lever is a thin box facing the camera. Dragging a point on its face around the
        /// centre turns it within limits that the asserts show to be -90 to 90, and the trigger
        /// marker at 45 fires on each crossing.
        /// </summary>
        [Fact]
        public void Lever_DraggedAroundPivot_TurnsWithinLimits_ValuesFollow_MarkersFireBothWays()
        {
            Camera camera = null;
            RotateableInteractive2 lever = null;
            Host.Load(() =>
            {
                (_, camera, _) = Player();
                // Scaled to 0.1 deep, the front face is at z -0.05 from the centre. The drag
                // points below sit on that face.
                lever = Box<RotateableInteractive2>("Lever", new Vector3(0, 1.7f, 3));
                lever.transform.localScale = new Vector3(1, 1, 0.1f);
                // One marker at 45 degrees: crossing it while rising raises "Up", and crossing it
                // while falling raises "Down".
                lever.Trigger = new List<RotateableTriggerMarker> { new RotateableTriggerMarker { Value = 45, Low2HighEventName = "Up", High2LowEventName = "Down" } };
            });
            var fired = new List<string>();
            lever.TriggerMarkerTriggered += (s, e) => fired.Add(e.EventName);
            Host.Frame();

            // Presses at the first angle's point, moves through the remaining angles, and
            // releases. Each drag is one interaction.
            void Drag(params float[] degrees)
            {
                (float, float) At(float angle) => Pixel(camera, lever.transform.position + Quaternion.AngleAxis(angle, Vector3.forward) * new Vector3(0, 0.4f, -0.05f));
                MouseTo(At(degrees[0]));
                Host.Press(0);
                Host.Frame();
                foreach (var angle in degrees.Skip(1)) MouseTo(At(angle));
                Host.Release(0);
                Host.Frame();
            }

            // Going from 0 to 60 crosses 45 once upward. NormalizedValue is (60 + 90) / 180 =
            // 0.833, and SplitNormalizedValue is 60 / 90 = 0.667.
            Drag(0, 20, 40, 60);
            Assert.Equal(60f, lever.Value, 0);
            Assert.Equal(150f / 180f, lever.NormalizedValue, 2);
            Assert.Equal(60f / 90f, lever.SplitNormalizedValue, 2);
            Assert.Equal(new[] { "Up" }, fired);

            // Dragging to 150 is pinned at the upper limit of 90, giving a split value of 1. The
            // lever stays above 45, so no marker fires.
            Drag(60, 90, 120, 150);
            Assert.Equal(90f, lever.Value, 0);
            Assert.Equal(1f, lever.SplitNormalizedValue, 3);

            // Dragging down to -110 is pinned at -90, giving normalized 0 and split -1. Crossing
            // 45 on the way down adds a single "Down".
            Drag(90, 50, 10, -30, -70, -110);
            Assert.Equal(-90f, lever.Value, 0);
            Assert.Equal(-1f, lever.SplitNormalizedValue, 3);
            Assert.Equal(0f, lever.NormalizedValue, 3);
            Assert.Equal(new[] { "Up", "Down" }, fired);
        }

        /// <summary>
        /// With unequal limits, each half of the split value is scaled by its own limit.
        /// </summary>
        [Fact]
        public void Lever_RestingAtNegativeAngle_ReadsNegative()
        {
            RotateableInteractive2 lever = null;
            Host.Load(() =>
            {
                // Limits are set by field name to -60 and 120, a 180 degree range.
                lever = Add<RotateableInteractive2>(new GameObject("Lever"), ("LowerLimit", -60f), ("HigherLimit", 120f));
                // Unity stores this rotation as 340 in localEulerAngles, yet the lever must read
                // -20. NormalizedValue is then (-20 + 60) / 180, and the split value is -20 / 60,
                // scaled by the lower limit.
                lever.transform.localRotation = Quaternion.Euler(0, 0, -20);
            });
            Host.Frame();
            Assert.Equal(-20f, lever.Value, 3);
            Assert.Equal(40f / 180f, lever.NormalizedValue, 3);
            Assert.Equal(-20f / 60f, lever.SplitNormalizedValue, 3);
        }

        /// <summary>
        /// Two knobs with default limits, checked separately so that one knob's turn cannot affect
        /// the other's reading.
        /// </summary>
        [Fact]
        public void Knob_ClockwisePositive_PinnedAtLimits()
        {
            RotateableInteractive knob = null, other = null;
            Host.Load(() =>
            {
                knob = new GameObject("Knob").AddComponent<RotateableInteractive>();
                other = new GameObject("Other").AddComponent<RotateableInteractive>();
            });
            Host.Frame();
            // A turn of -45 reads +45, so the knob's angle has the opposite sign of the turn.
            // Normal is (45 + 90) / 180 = 0.75, and split is 45 / 90 = 0.5.
            Turn(knob, -45);
            Assert.Equal(45f, knob.AbsRotationAngle, 1);
            Assert.Equal(0.75f, knob.AbsRotationAngleAsNormal, 3);
            Assert.Equal(0.5f, knob.AbsRotationAngleAsSplitNormal, 3);
            // Turning further to -90 reads exactly the limit of 90.
            Turn(knob, -90);
            Assert.Equal(90f, knob.AbsRotationAngle);
            // A turn of 120 the other way is pinned at -90, giving split -1 and normal 0.
            Turn(other, 120);
            Assert.Equal(-90f, other.AbsRotationAngle);
            Assert.Equal(-1f, other.AbsRotationAngleAsSplitNormal, 3);
            Assert.Equal(0f, other.AbsRotationAngleAsNormal, 3);
        }

        /// <summary>
        /// Calls the moveable's interaction methods directly, without a pointer, to check how
        /// motion is carried over and how a frozen axis behaves.
        /// </summary>
        [Fact]
        public void Moveable_FollowsPointer_FrozenAxesStay()
        {
            MoveableInteractive crate = null;
            // FreezeAxisY is set by field name before the crate starts.
            Host.Load(() => crate = Add<MoveableInteractive>(new GameObject("Crate"), ("FreezeAxisY", true)));
            var sent = new List<string>();
            // Only names are kept. The assert expects exactly one, raised by Interact and not by
            // StartInteraction.
            EventAggregator.GenericCall += (name, arg) => sent.Add(name);
            Host.Frame();
            crate.StartInteraction(new Vector3(0.5f, 0, 0), Quaternion.identity);
            // The start point is 0.5 to the right of the crate's origin, and the new point gives a
            // delta of (1, 2, 3). With Y frozen, the crate moves from (0, 0, 0) to (1, 0, 3).
            crate.Interact(new Vector3(1.5f, 2f, 3f), Quaternion.identity);
            Near(new Vector3(1f, 0f, 3f), crate.transform.position);
            Assert.Equal(new[] { "MoveableInteraction_Interact" }, sent);
        }

        /// <summary>
        /// Builds a ClickableInteractive whose fields are set by name. Each (name, vector) pair
        /// becomes a VectorTriggerMarker, and the switch moves through these positions and raises
        /// the marker's name on arrival.
        /// </summary>
        static ClickableInteractive Switch(GameObject go, SwitchType type, SwitchAppearance appearance, params (string name, Vector3 vector)[] positions) =>
            Add<ClickableInteractive>(go, ("ClickableName", go.name), ("SwitchType", type), ("SwitchAppearance", appearance),
                ("PositionsEvents", positions.Select(p => new VectorTriggerMarker { EventName = p.name, Vector = p.vector }).ToList()));

        /// <summary>
        /// Covers toggle, trigger and hold switches, both translating and tilting appearances,
        /// one-position toggles, and a ClickableChain that passes activation from one switch to
        /// another.
        /// </summary>
        [Fact]
        public void Switches_ToggleTriggerAndHold_MoveEasedThenRaise_ChainHandsOn()
        {
            ClickableInteractive toggle = null, tilt = null, trigger = null, hold = null, second = null, single = null;
            Host.Load(() =>
            {
                toggle = Switch(new GameObject("Toggle"), SwitchType.TOGGLE, SwitchAppearance.TRANSLATE, ("Off", Vector3.zero), ("On", new Vector3(0, 0, 0.1f)));
                // The second switch shares the toggle's GameObject, so the chain can enable one
                // switch and disable the other on the same object.
                second = Switch(toggle.gameObject, SwitchType.TOGGLE, SwitchAppearance.TRANSLATE, ("Off2", Vector3.zero), ("On2", Vector3.up));
                // The chain starts with the toggle active. Its only rule activates the second
                // switch when the toggle raises "On".
                Add<ClickableChain>(toggle.gameObject, ("InitialActive", toggle),
                    ("ActivationRules", new List<FromToChainItem> { new FromToChainItem { From = toggle, FromEventName = "On", Activate = second } }));
                // For TILT, the vector is read as Euler angles, so "Up" tilts 30 degrees about x.
                tilt = Switch(new GameObject("Tilt"), SwitchType.TOGGLE, SwitchAppearance.TILT, ("Down", Vector3.zero), ("Up", new Vector3(30, 0, 0)));
                trigger = Switch(new GameObject("Trigger"), SwitchType.TRIGGER, SwitchAppearance.TRANSLATE, ("In", Vector3.zero), ("Out", Vector3.right));
                hold = Switch(new GameObject("Hold"), SwitchType.TRIGGER_AND_HOLD, SwitchAppearance.TRANSLATE, ("Released", Vector3.zero), ("Held", Vector3.right));
                // This toggle has a single position, so it has nothing to move between.
                single = Switch(new GameObject("Single"), SwitchType.TOGGLE, SwitchAppearance.TRANSLATE, ("Bell", Vector3.up));
            });
            var raised = new List<string>();
            EventAggregator.GenericCall += (name, arg) => raised.Add(name);
            Host.Frame();
            // Only the chain's initial switch is enabled at the start.
            Assert.False(second.enabled);

            // Start and stop come with no frame between them, so one click is a complete
            // interaction.
            void Click(IInteractive s) { s.StartInteraction(Vector3.zero, Quaternion.identity); s.StopInteraction(); }

            Click(toggle);
            Host.Frame();
            // One frame after the click, the switch is partway to 0.1 and no event has been raised
            // yet. The event only comes once the eased move arrives.
            Assert.InRange(toggle.transform.localPosition.z, 0.01f, 0.095f);
            Assert.Empty(raised);
            Host.Frames(30);
            Assert.Equal(0.1f, toggle.transform.localPosition.z);
            // After arriving, the toggle raises "On". The chain rule then disables the toggle and
            // enables the second switch.
            Assert.Equal(new[] { "On" }, raised);
            Assert.False(toggle.enabled);
            Assert.True(second.enabled);
            // No rule names the second switch's event: it keeps the chain where it is.
            Click(second);
            Host.Frames(30);
            Assert.True(second.enabled);
            Assert.False(toggle.enabled);
            // Drops the second switch's "On2" so the next full-list assert sees only "On" from the
            // earlier steps.
            raised.Remove("On2");

            // Two clicks tilt the switch to 30 degrees and back, raising "Up" and then "Down".
            Click(tilt);
            Host.Frames(30);
            Assert.Equal(30f, tilt.transform.localEulerAngles.x, 2);
            Click(tilt);
            Host.Frames(30);
            Assert.Equal(0f, tilt.transform.localEulerAngles.x, 2);
            Assert.Equal(new[] { "On", "Up", "Down" }, raised);

            raised.Clear();
            // A single trigger click moves out and back by itself, raising "Out" and then "In",
            // which is why 60 frames are given.
            Click(trigger);
            Host.Frames(60);
            Near(Vector3.zero, trigger.transform.localPosition);
            Assert.Equal(new[] { "Out", "In" }, raised);

            raised.Clear();
            // A trigger-and-hold switch stays at "Held" for as long as the interaction lasts, and
            // returns to "Released" only after StopInteraction.
            hold.StartInteraction(Vector3.zero, Quaternion.identity);
            Host.Frames(60);
            Near(Vector3.right, hold.transform.localPosition);
            Assert.Equal(new[] { "Held" }, raised);
            hold.StopInteraction();
            Host.Frames(60);
            Near(Vector3.zero, hold.transform.localPosition);
            Assert.Equal(new[] { "Held", "Released" }, raised);

            // A toggle with one position stays there and raises its event on each click.
            raised.Clear();
            // Each click raises "Bell" again, and the position never leaves Vector3.up.
            Click(single);
            Host.Frame();
            Click(single);
            Host.Frame();
            Near(Vector3.up, single.transform.localPosition);
            Assert.Equal(new[] { "Bell", "Bell" }, raised);
        }

        /// <summary>
        /// The crate is edited through a copy of an inactive handle template. Opening the editor
        /// clones the template onto the crate and disables the crate's collider and component.
        /// Dragging the copy's move handle moves the crate by the same amount, and closing the
        /// editor destroys the copy and turns both back on.
        /// </summary>
        [Fact]
        public void Editing_HandleCopyOpensOnObject_MoveHandleDragsObject_StopDestroysCopyAndRestoresColliders()
        {
            Camera camera = null;
            InteractionController controller = null;
            EditableInteractive crate = null;
            MoveableInteractive moveX = null;
            Host.Load(() =>
            {
                (_, camera, controller) = Player();
                crate = Box<EditableInteractive>("Crate", new Vector3(0, 1.7f, 4));
                crate.gameObject.AddComponent<FollowMe2>();
                var editor = new GameObject("Editor");
                // The template stays inactive throughout. Only its clone is shown, which the
                // assert further down checks.
                editor.SetActive(false);
                // Each handle is a 0.2 box parented under the template at a local offset, with
                // FollowMe2 added.
                T Handle<T>(string name, Vector3 local) where T : InteractiveBase
                {
                    var handle = Box<T>(name, Vector3.zero, 0.2f);
                    handle.transform.SetParent(editor.transform);
                    handle.transform.localPosition = local;
                    handle.gameObject.AddComponent<FollowMe2>();
                    // The scene has each handle's constraint hold the editor as its source.
                    handle.GetComponent<UnityEngine.Animations.ParentConstraint>().AddSource(new UnityEngine.Animations.ConstraintSource { sourceTransform = editor.transform, weight = 1 });
                    return handle;
                }
                moveX = Handle<MoveableInteractive>("MoveX", new Vector3(0.8f, 0, -0.6f));
                // The X handle is frozen on Y and Z, so its drag can only shift x.
                moveX.FreezeAxisY = moveX.FreezeAxisZ = true;
                crate.Editor = Add<EditableInteractiveHandleController>(editor, ("MoveXHandle", moveX),
                    ("MoveYHandle", Handle<MoveableInteractive>("MoveY", new Vector3(0, 0.8f, -0.6f))),
                    ("MoveZHandle", Handle<MoveableInteractive>("MoveZ", new Vector3(-0.8f, 0, -0.6f))),
                    ("RotXHandle", Handle<RotateableInteractive2>("RotX", new Vector3(0.8f, 0.8f, -0.6f))),
                    ("RotYHandle", Handle<RotateableInteractive2>("RotY", new Vector3(-0.8f, 0.8f, -0.6f))),
                    ("RotZHandle", Handle<RotateableInteractive2>("RotZ", new Vector3(0, -0.8f, -0.6f))));
            });
            Host.Frame();
            // The controller state is switched only after the first frame.
            controller.ControllerState = InteractionControllerState.Editor;
            var stopped = new List<string>();
            controller.InteractionStopped += (i, p, r) => stopped.Add(i.Name);
            // In Editor state a hold on nothing (once any selection is dropped) starts and stops no handle.
            void HoldOnNothing()
            {
                // The mouse is sent to a corner with nothing under it. The frames before the press
                // let any earlier selection drop.
                MouseTo((10, 700));
                Host.Frames(3);
                Host.Press(0);
                Host.Frames(3);
                Host.Release(0);
                Host.Frames(2);
            }
            HoldOnNothing();
            // Opened and closed without a drag: the copy goes, the colliders come back.
            crate.StartEditorInteraction(crate.transform.position, Quaternion.identity);
            Host.Frame();
            var first = (EditableInteractiveHandleController)Get(crate, "editor");
            crate.StopEditorInteraction();
            Host.Frame();
            // Unity's == on a destroyed object reports null, so this checks that the clone was
            // destroyed.
            Assert.True(first == null);
            Assert.True(crate.GetComponent<BoxCollider>().enabled);

            crate.StartEditorInteraction(crate.transform.position, Quaternion.identity);
            Host.Frame();
            Assert.False(crate.Editor.gameObject.activeSelf);
            Assert.False(crate.GetComponent<BoxCollider>().enabled);
            Assert.False(crate.enabled);
            // Unity names a cloned object "(Clone)" after its source. The copy is placed at the
            // crate's position.
            var copy = (EditableInteractiveHandleController)Get(crate, "editor");
            Assert.Equal("Editor(Clone)", copy.name);
            Assert.Equal(crate.transform.position, copy.transform.position);
            var handle = copy.MoveXHandle;
            // The copy has its own handles, parented to the copy and not to the template.
            Assert.NotSame(moveX, handle);
            Assert.Same(copy.transform, handle.transform.parent);

            // A point 0.1 in front of the 0.2 handle's centre, on its near face.
            var grab = Pixel(camera, handle.transform.position + new Vector3(0, 0, -0.1f));
            MouseTo(grab);
            Assert.True(handle.IsSelected);
            Host.Press(0);
            // Several frames pass after the press before the first move, so the handle's
            // interaction is under way.
            Host.Frames(4);
            var crateStart = crate.transform.position;
            var handleStart = handle.transform.position;
            // Two moves of 15 px to the right. The handle's displacement must be positive in x and
            // zero in y, and the crate must move by the same vector.
            MouseTo((grab.x + 15, grab.y));
            MouseTo((grab.x + 30, grab.y));
            Host.Release(0);
            Host.Frames(2);
            var moved = handle.transform.position - handleStart;
            Assert.True(moved.x > 0.1f);
            Assert.Equal(0f, moved.y, 4);
            Near(crateStart + moved, crate.transform.position);
            // The drag ends with exactly one InteractionStopped, named after the handle.
            Assert.Equal(new[] { handle.Name }, stopped);
            HoldOnNothing();
            // A later hold on empty space adds no second stop.
            Assert.Equal(new[] { handle.Name }, stopped);

            var position = crate.transform.position;
            // Closing keeps the crate where the drag left it.
            crate.StopEditorInteraction();
            Host.Frame();
            Assert.True(copy == null);
            Assert.True(crate.GetComponent<BoxCollider>().enabled);
            Assert.True(crate.enabled);
            Near(position, crate.transform.position);
        }

        /// <summary>
        /// An XR device with Priority 1 is added next to the mouse, and it must take over. The
        /// crate is selected by touch and grabbed with the trigger, and it only follows the hand
        /// once a hold has lasted long enough.
        /// </summary>
        [Fact]
        public void XRHand_ChosenOverMouse_FollowsTracking_TouchSelects_TriggerPressesHoldsAfterDelayAndReleases()
        {
            GameObject player = null;
            InteractionController controller = null;
            InteractionDeviceMouse mouse = null;
            MoveableInteractive crate = null;
            Host.Load(() =>
            {
                (player, _, controller) = Player();
                mouse = player.GetComponent<InteractionDeviceMouse>();
                Add<InteractionDeviceXR>(player, ("Priority", 1));
                // A 0.2 crate at z 0.5. The right hand starts at z 0.2, which is outside it.
                crate = Box<MoveableInteractive>("Crate", new Vector3(0.3f, 1.2f, 0.5f), 0.2f);
            });
            var events = new List<string>();
            controller.InteractionStarted += (i, p, r) => events.Add("started");
            controller.InteractionStopped += (i, p, r) => events.Add("stopped");
            Host.Track(XRNode.Head, new Vector3(0, 1.7f, 0), Quaternion.identity);
            Host.Track(XRNode.LeftHand, new Vector3(-0.3f, 1.2f, 0.2f), Quaternion.identity);
            Host.Track(XRNode.RightHand, new Vector3(0.3f, 1.2f, 0.2f), Quaternion.identity);
            // The trigger is reported as released before the first frames, so the press below is a
            // clear change.
            Host.XRButton("TriggerButton", false);
            Host.Frames(2);
            Assert.True(XRSettings.enabled);
            // The mouse device reports no Name here, which is the sign that the XR device was
            // chosen.
            Assert.Null(mouse.Name);
            var hand = (GameObject)Get(controller, "rightHandRepresenter");
            // The hand representer follows the tracked right hand position.
            Near(new Vector3(0.3f, 1.2f, 0.2f), hand.transform.position);
            Assert.False(crate.IsSelected);

            // The hand touches the crate.
            Host.Track(XRNode.RightHand, new Vector3(0.3f, 1.2f, 0.5f), Quaternion.identity);
            Host.Frames(2);
            Assert.True(crate.IsSelected);

            Host.XRButton("TriggerButton", true);
            Host.Frame();
            Assert.Equal(new[] { "started" }, events);
            // Moves before holdWaitTime are not a hold: the crate stays.
            Host.Track(XRNode.RightHand, new Vector3(0.35f, 1.2f, 0.5f), Quaternion.identity);
            // Three frames after a 0.05 move, the crate is still at x 0.3, so these frames do not
            // make a hold.
            Host.Frames(3);
            Assert.Equal(0.3f, crate.transform.position.x, 4);
            // Real time has to pass for the hold to begin. After the sleep, the crate takes up the
            // hand's 0.05 offset.
            Thread.Sleep(250);
            Host.Frames(3);
            Assert.Equal(0.35f, crate.transform.position.x, 3);

            // Releasing the trigger ends the interaction, so "stopped" follows "started".
            Host.XRButton("TriggerButton", false);
            Host.Frame();
            Assert.Equal(new[] { "started", "stopped" }, events);
        }

        /// <summary>
        /// A HandController linked to the controller sets the animator triggers in order: one on
        /// interaction start and one on stop.
        /// </summary>
        [Fact]
        public void HandAnimation_ClosesOnInteractionStartOpensOnStop()
        {
            Animator animator = null;
            Host.Load(() =>
            {
                var (_, _, controller) = Player();
                Box<MoveableInteractive>("Crate", new Vector3(0, 1.7f, 3));
                var hand = Add<HandController>(new GameObject("Hand"), ("InteractionController", controller));
                // TriggersSet lists the trigger names in the order they were set.
                animator = hand.GetComponent<Animator>();
            });
            Host.Frame();
            MouseTo((640, 360));
            Host.Press(0);
            Host.Frame();
            Assert.Equal(new[] { "CloseHand" }, animator.TriggersSet);
            Host.Release(0);
            Host.Frame();
            Assert.Equal(new[] { "CloseHand", "OpenHand" }, animator.TriggersSet);
        }
    }
}
