/*
 * Drives the marine engine, its controls, the propeller, the rudder, the slider boat and the
 * gauges through the test host, and checks the values each part settles to. Each test builds its
 * objects inside Host.Load, with fields set by name through HostTest.Add, then steps frames and
 * reads the results. Keys, levers, knobs and the wheel are moved with HostTest.Turn, which carries
 * a RotateableInteractive2 past its trigger markers. Their event names then reach the engine
 * through StartStopController, EngineGearController, EngineSpeedController or
 * EventAggregatorClient. The asserted speeds follow one engine model: 900 RPM at idle, 3500 at
 * full throttle, and a gear speed of 0.9 times the engine speed forward and -0.6 times in reverse.
 */
using GalteRia.Common.Scripts;
using GalteRia.Interaction;
using GalteRia.MarineParts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalteRia.Tests
{
    public class EngineTests : HostTest
    {
        [Fact]
        public void DieselEngine_ClimbsToIdleAndMax_GearsScale_StopFallsToZero()
        {
            IDieselEngine engine = null;
            // The engine is created inside Host.Load, so the test reads it through the captured
            // variable only after the load returns.
            Host.Load(() => engine = new GameObject("Engine").AddComponent<DieselEngineController>());

            engine.StartEngine();
            Host.Frame();
            // One step closes (1 - Inertia) = 20 % of the gap from 0 RPM toward idle.
            Assert.Equal(180f, engine.EngineSpeed, 1f);
            // If each step keeps closing 20 % of the gap, the gap left after 101 steps is far
            // below the 1 RPM tolerance, so the speed reads as idle; with no gear engaged the gear
            // speed stays exactly 0.
            Host.Frames(100);
            Assert.Equal(900f, engine.EngineSpeed, 1f);
            Assert.Equal(0f, engine.GearSpeed);

            // Full throttle and forward gear are set together, and the first frame after the jump
            // must show a positive throttle-change gradient.
            engine.Throttle = 1;
            engine.GearForward();
            Host.Frame();
            Assert.True(engine.ThrottleChangedGradient > 0);
            // Once settled at 3500 RPM, the gear runs at 0.9 × 3500 = 3150 and the exhaust flow is
            // 6000 × 3500 / 2 = 10 500 000 within 100. The normalized flow is 1 and the gradient
            // is back at 0.
            Host.Frames(100);
            Assert.Equal(3500f, engine.EngineSpeed, 1f);
            Assert.Equal(0.9f * 3500f, engine.GearSpeed, 1f);
            Assert.Equal(6000f * 3500f / 2, engine.ExhaustFlow, 100f);
            Assert.Equal(1f, engine.NormalizedExhaustFlow, 3);
            Assert.Equal(0f, engine.ThrottleChangedGradient, 3);

            // Reverse takes -0.6 of the engine speed on the next frame, about -2100 at 3500 RPM,
            // and neutral drops the gear speed to exactly 0 at once.
            engine.GearReverse();
            Host.Frame();
            Assert.Equal(-0.6f * engine.EngineSpeed, engine.GearSpeed, 1f);
            engine.GearNeutral();
            Host.Frame();
            Assert.Equal(0f, engine.GearSpeed);

            // Stopping must not make the gradient NaN or infinite, and within 30 frames the speed
            // must reach exactly 0, not just come near it.
            engine.StopEngine();
            Host.Frame();
            Assert.True(float.IsFinite(engine.ThrottleChangedGradient));
            Host.Frames(30);
            Assert.Equal(0f, engine.EngineSpeed);
        }

        /// <summary>
        /// Builds a trigger marker at a value, named after its low-to-high event, with the event
        /// names for passing that value upward and downward.
        /// </summary>
        static RotateableTriggerMarker Marker(float value, string low2High, string high2Low) =>
            new RotateableTriggerMarker { Name = low2High, Value = value, Low2HighEventName = low2High, High2LowEventName = high2Low };

        [Fact]
        public void EngineControls_KeyStartsAndStops_LeverShiftsAndSetsThrottle_UnknownNamesChangeNothing()
        {
            DieselEngineController engine = null;
            RotateableInteractive2 key = null, lever = null;
            Host.Load(() =>
            {
                engine = new GameObject("Engine").AddComponent<DieselEngineController>();
                // The key fires StartEngine when turned up past 30 and StopEngine when turned back
                // below it; its marker at 60 fires Horn both ways, a name no controller handles.
                key = Add<RotateableInteractive2>(new GameObject("Key"), ("Trigger", new System.Collections.Generic.List<RotateableTriggerMarker>
                    { Marker(30, "StartEngine", "StopEngine"), Marker(60, "Horn", "Horn") }));
                // The lever reads split-normalized values. Passing 0.2 upward fires ForwardGear
                // and downward IdleGear; passing -0.2 downward fires ReverseGear and upward
                // IdleGear.
                lever = Add<RotateableInteractive2>(new GameObject("Lever"), ("ValueType", ValueType.SPLITTED_NORMALIZED),
                    ("Trigger", new System.Collections.Generic.List<RotateableTriggerMarker>
                    { Marker(0.2f, "ForwardGear", "IdleGear"), Marker(-0.2f, "IdleGear", "ReverseGear") }));
                // All three controllers share one engine: StartStopController and
                // EngineGearController act on marker events, while EngineSpeedController reads the
                // lever's value as throttle.
                var controls = new GameObject("Controls");
                Add<StartStopController>(controls, ("dieselEngine", engine), ("triggerEventProvider", key));
                Add<EngineGearController>(controls, ("dieselEngine", engine), ("triggerEventProvider", lever));
                Add<EngineSpeedController>(controls, ("dieselEngine", engine), ("engineSpeed", lever));
            });
            Host.Frame();

            // A 45 degree turn passes only the marker at 30, so the engine starts and settles at
            // idle within 50 frames.
            Turn(key, 45);
            Host.Frames(50);
            Assert.Equal(900f, engine.EngineSpeed, 5f);

            // Past the "Horn" marker: a name no controller knows leaves the engine as it is.
            Turn(key, 30);
            Host.Frames(5);
            Assert.Equal(900f, engine.EngineSpeed, 5f);

            // Lever forward to the split value 0.5: forward gear, throttle 0.5.
            Turn(lever, 45);
            Host.Frames(100);
            // The test expects 45 degrees of turn to read as 0.5. The engine then settles at 900 +
            // 0.5 × (3500 - 900) = 2200 RPM and the gear at 0.9 × 2200 = 1980.
            Assert.Equal(0.5f, lever.SplitNormalizedValue, 3);
            Assert.Equal(0.5f, engine.Throttle, 3);
            Assert.Equal(2200f, engine.EngineSpeed, 5f);
            Assert.Equal(0.9f * 2200f, engine.GearSpeed, 5f);

            // Back through idle to reverse: the throttle is the lever's magnitude.
            Turn(lever, -90);
            // Turning -90 degrees takes the lever from 0.5 to -0.5, crossing 0.2 (IdleGear) and
            // then -0.2 (ReverseGear). The speed stays at 2200 because the throttle is 0.5 again,
            // and the gear gives -0.6 × 2200 = -1320.
            Host.Frames(100);
            Assert.Equal(-0.5f, lever.SplitNormalizedValue, 3);
            Assert.Equal(0.5f, engine.Throttle, 3);
            Assert.Equal(-0.6f * 2200f, engine.GearSpeed, 5f);

            // Turning the key 75 degrees back to its start crosses 60 (Horn) and then 30
            // (StopEngine).
            Turn(key, -75);
            Host.Frames(30);
            Assert.Equal(0f, engine.EngineSpeed);
        }

        [Fact]
        public void EventAggregatorClient_TurnsMarkerEventNamedLikeEngineMethodIntoThatCall()
        {
            DieselEngineController engine = null;
            RotateableInteractive2 knob = null;
            Host.Load(() =>
            {
                var go = new GameObject("Engine");
                engine = go.AddComponent<DieselEngineController>();
                // Only an EventAggregatorClient sits beside the engine, with no controller
                // scripts, so the marker events must reach the engine by their names alone.
                go.AddComponent<EventAggregatorClient>();
                knob = Add<RotateableInteractive2>(new GameObject("Knob"), ("Trigger", new System.Collections.Generic.List<RotateableTriggerMarker>
                    { Marker(10, "StartEngine", "StopEngine"), Marker(20, "GearForward", "GearNeutral") }));
            });
            Host.Frame();

            // A 30 degree turn crosses 10 (StartEngine) and 20 (GearForward), so after 50 frames
            // the gear runs at 0.9 × 900 = 810. Turning back crosses 20 (GearNeutral) and then 10
            // (StopEngine).
            Turn(knob, 30);
            Host.Frames(50);
            Assert.Equal(0.9f * 900f, engine.GearSpeed, 5f);
            Turn(knob, -30);
            Host.Frames(30);
            Assert.Equal(0f, engine.EngineSpeed);

            // Once the client is destroyed, the markers' events no longer reach the engine.
            Object.Destroy(engine.GetComponent<EventAggregatorClient>());
            // The knob is at its start again, so this turn would fire StartEngine once more if the
            // events still arrived.
            Turn(knob, 30);
            Host.Frames(5);
            Assert.Equal(0f, engine.EngineSpeed);
        }

        (Rigidbody boat, DieselEngineController engine, PropellerController propeller) Boat(bool wheelEffect = false)
        {
            // Builds a 1000 kg boat with its engine force point 3 m behind its centre along local
            // z, a clockwise propeller and a wheel force factor of 0.5. One frame runs before the
            // engine is started at full throttle, and the caller chooses the gear.
            Rigidbody boat = null;
            DieselEngineController engine = null;
            PropellerController propeller = null;
            Host.Load(() =>
            {
                boat = new GameObject("Boat").AddComponent<Rigidbody>();
                boat.mass = 1000f;
                engine = boat.gameObject.AddComponent<DieselEngineController>();
                var forcePoint = new GameObject("EngineForcePoint").transform;
                forcePoint.SetParent(boat.transform);
                forcePoint.localPosition = new Vector3(0, 0, -3);
                var screw = new GameObject("Propeller").transform;
                screw.SetParent(boat.transform);
                propeller = Add<PropellerController>(boat.gameObject, ("dieselEngine", engine), ("EngineForcePoint", forcePoint),
                    ("BoatRigidbody", boat), ("PropellerTransform", screw), ("UseWheelEffect", wheelEffect),
                    ("IsClockwisePropeller", true), ("WheelForceFactor", 0.5f));
            });
            Host.Frame();
            engine.StartEngine();
            engine.Throttle = 1;
            return (boat, engine, propeller);
        }

        [Fact]
        public void Propeller_PushesBoatForward_ReverseBackwardWithWheelEffect_SpinsMesh()
        {
            var (boat, engine, propeller) = Boat();
            engine.GearForward();
            Host.Frames(50);
            // With the wheel effect off, 50 frames ahead must move the boat more than 1 m along +z
            // with no sideways drift. The propeller force must equal 1.4 × the gear speed, and the
            // propeller mesh must have turned away from identity.
            Assert.True(boat.transform.position.z > 1f);
            Assert.Equal(0f, boat.transform.position.x, 3);
            Assert.Equal(engine.GearSpeed * 1.4f, propeller.PropellerForce, 1f);
            Assert.NotEqual(0f, Quaternion.Angle(Quaternion.identity, propeller.PropellerTransform.localRotation));

            // Host.Clear empties the scene, so the second boat is built on an empty scene at the
            // origin.
            Host.Clear();
            (boat, engine, _) = Boat(wheelEffect: true);
            engine.GearReverse();
            Host.Frames(50);
            // In reverse the boat must move back beyond -0.5 m.
            Assert.True(boat.transform.position.z < -0.5f);
            // The clockwise propeller's wheel effect pushes the stern along -right in reverse.
            Assert.True(boat.transform.position.x < -0.1f);
        }

        [Fact]
        public void Rudder_WheelSetsAngle_YawsMesh_TurnsMovingBoat()
        {
            var (boat, engine, propeller) = Boat();
            RotateableInteractive2 wheel = null;
            RudderController rudder = null;
            Host.Load(() =>
            {
                // The wheel is a RotateableInteractive2 with default settings. The rudder reads it
                // along with the propeller and pushes at a point 3 m astern.
                wheel = new GameObject("Wheel").AddComponent<RotateableInteractive2>();
                var forcePoint = new GameObject("RudderForcePoint").transform;
                forcePoint.SetParent(boat.transform);
                forcePoint.localPosition = new Vector3(0, 0, -3);
                var blade = new GameObject("Rudder").transform;
                blade.SetParent(boat.transform);
                rudder = Add<RudderController>(boat.gameObject, ("rudder", wheel), ("BoatRigidbody", boat), ("Propeller", propeller),
                    ("RudderForcePoint", forcePoint), ("RudderTransform", blade));
            });
            engine.GearForward();
            Host.Frames(20);
            // Before the wheel turns, 20 frames ahead leave the heading at 0 within 0.01 degrees.
            Assert.Equal(0f, boat.transform.eulerAngles.y, 2);

            Turn(wheel, 45);
            Host.Frames(30);
            // A 45 degree wheel turn is expected to give a 45 degree rudder angle; the blade's
            // local yaw shows it as -45, which eulerAngles wraps to 315.
            Assert.Equal(45f, rudder.CurrentRudderAngle, 1);
            Assert.Equal(315f, rudder.RudderTransform.localEulerAngles.y, 1);
            // The stern is pushed to the left, so the bow turns to the right (positive yaw).
            var yaw = boat.transform.eulerAngles.y;
            Assert.InRange(yaw, 1f, 180f);
        }

        [Fact]
        public void RudderBehaviours_GiveTheirCurves()
        {
            // Force calls each behaviour with the same vectors and a thrust of 1000, so only the
            // angle changes between calls.
            float Force(IRudderBehaviour behaviour, float angle) => behaviour.Calculate(angle, Vector3.forward, 1000f, Vector3.zero);
            // The extended sine rises to 1000 at 60 degrees, where 30 degrees gives the sine of
            // 45. It falls to 707.1 at 75 and to 0 at 90, stays 0 beyond that, and keeps the sign
            // of the angle.
            var sinus = new ExtendedSinusRudderBehavior(Vector3.zero, 1, 1, 1);
            Assert.Equal(1000f * Mathf.Sin(Mathf.PI / 4), Force(sinus, 30), 1);
            Assert.Equal(1000f, Force(sinus, 60), 1);
            Assert.Equal(707.1f, Force(sinus, 75), 1);
            Assert.Equal(-707.1f, Force(sinus, -75), 1);
            Assert.Equal(0f, Force(sinus, 90), 1);
            Assert.Equal(0f, Force(sinus, 120), 1);
            // The parameterless SinRudderBehavior gives 0, even at 45 degrees.
            Assert.Equal(0f, Force(new SinRudderBehavior(), 45));
            // Linear: the squared thrust over 100000 times the sine of the angle.
            var linear = new LinearRudderBehavior(Vector3.zero, 90, 1, 100, 1, new DeBug(false));
            // 1000² / 100000 = 10 and sin 30° = 0.5, so the force is 5 at +30 degrees and -5 at
            // -30.
            Assert.Equal(10f * Mathf.Sin(Mathf.PI / 6), Force(linear, 30), 3);
            Assert.Equal(-10f * Mathf.Sin(Mathf.PI / 6), Force(linear, -30), 3);
        }

        [Fact]
        public void SliderBoat_TextsDeadZoneRudderCompassAndSpin()
        {
            EngineAndRudder boat = null;
            Slider power = null, rudderSlider = null;
            Text powerText = null, angleText = null, compass = null;
            Host.Load(() =>
            {
                var go = new GameObject("SliderBoat");
                var body = go.AddComponent<Rigidbody>();
                body.mass = 1000f;
                // Child places a named transform under the boat on its centre line, z metres along
                // local z.
                Transform Child(string name, float z)
                {
                    var t = new GameObject(name).transform;
                    t.SetParent(go.transform);
                    t.localPosition = new Vector3(0, 0, z);
                    return t;
                }
                power = new GameObject("Power").AddComponent<Slider>();
                rudderSlider = new GameObject("RudderSlider").AddComponent<Slider>();
                powerText = new GameObject("PowerText").AddComponent<Text>();
                angleText = new GameObject("AngleText").AddComponent<Text>();
                compass = new GameObject("Compass").AddComponent<Text>();
                // EngineAndRudder takes its body, points, sliders and texts by field name; the
                // engine, rudder point, rudder and propeller all sit 3 m astern.
                boat = Add<EngineAndRudder>(go, ("Rigidbody", body), ("EngineForcePoint", Child("Engine", -3)), ("RudderForcePoint", Child("RudderPoint", -3)),
                    ("RudderTransform", Child("Rudder", -3)), ("PropellerTransform", Child("Propeller", -3)), ("EnginePowerSlider", power),
                    ("RudderSlider", rudderSlider), ("EnginePowerText", powerText), ("RudderAngleText", angleText), ("CompassText", compass));
            });
            boat.PropellerTransform.localPosition = new Vector3(0, 1, -3);

            // Inside the dead zone: no thrust, but the propeller spins with the raw value.
            power.value = 200;
            boat.SetEnginePower();
            // SetEnginePower copies the slider value into the text at once, before any frame runs.
            Assert.Equal("200", powerText.text);
            Host.Frames(20);
            Assert.Equal(0f, boat.Rigidbody.transform.position.z, 4);
            Assert.NotEqual(0f, Quaternion.Angle(Quaternion.identity, boat.PropellerTransform.localRotation));

            // At 4000 with the rudder slider at 30, 40 frames must carry the boat more than 0.5 m
            // ahead, show the blade at -30 (330 wrapped) and change the heading.
            power.value = 4000;
            boat.SetEnginePower();
            rudderSlider.value = 30;
            boat.SetRudderAngle();
            Assert.Equal("30", angleText.text);
            Host.Frames(40);
            Assert.True(boat.Rigidbody.transform.position.z > 0.5f);
            Assert.Equal(330f, boat.RudderTransform.localEulerAngles.y, 1);
            var heading = boat.Rigidbody.transform.rotation.eulerAngles.y;
            Assert.NotEqual(0f, heading, 1);
            // After one more frame, the compass text holds the heading read before it, rounded to
            // a whole number by the format ##0.
            Host.Frame();
            Assert.Equal(heading.ToString("##0"), compass.text);

            // The split-normal properties convert at once: -0.5 gives an engine force of -4000,
            // and 0.5 gives a rudder angle of 45.
            boat.EngineForceSplitedNormal = -0.5f;
            boat.RudderAngleSplitedNormal = 0.5f;
            Assert.Equal(-4000f, boat.CurrentEngineForce);
            Assert.Equal(45f, boat.CurrentRudderAngle);

            // Without a rudder model the boat still starts and drives.
            var bare = new GameObject("Bare");
            // Only a body, both force points at its own centre and a preset force of 4000 are set,
            // with no slider, text or mesh fields; 5 frames must still move it along +z.
            Add<EngineAndRudder>(bare, ("Rigidbody", bare.AddComponent<Rigidbody>()), ("EngineForcePoint", bare.transform),
                ("RudderForcePoint", bare.transform), ("CurrentEngineForce", 4000f));
            Host.Frames(5);
            Assert.True(bare.transform.position.z > 0);
        }

        [Fact]
        public void Instruments_NeedleTurnsWithEngineSpeed_CompassHoldsNorthAndGivesCourse()
        {
            DieselEngineController engine = null;
            Transform needle = null, rose = null;
            CompassController compass = null;
            Host.Load(() =>
            {
                var boat = new GameObject("Boat");
                engine = boat.AddComponent<DieselEngineController>();
                needle = new GameObject("Needle").transform;
                // The counter gets the engine and one needle. The rose is a child of the boat,
                // which is turned 90 degrees about y, and the compass follows with LearpSpeed 1.
                Add<RevolutionCounterController>(new GameObject("Counter"), ("dieselEngine", engine), ("Needles", new[] { needle }));
                rose = new GameObject("Rose").transform;
                rose.SetParent(boat.transform);
                compass = Add<CompassController>(rose.gameObject, ("LearpSpeed", 1f));
                boat.transform.rotation = Quaternion.Euler(0, 90, 0);
            });
            engine.StartEngine();
            Host.Frames(100);
            // 900 RPM of a 3000 RPM scale over 270 degrees: 81 degrees clockwise.
            Assert.Equal(360f - 81f, needle.localEulerAngles.z, 1);
            // The rose must cancel its parent's 90 degree turn and keep world identity, while the
            // course reads 90.
            Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, rose.rotation), 1);
            Assert.Equal(90f, compass.Course, 1);
            // Once North is set to +x, one frame at LearpSpeed 1 is enough for the rose to face
            // it.
            compass.North = Vector3.right;
            Host.Frame();
            Near(Vector3.right, rose.forward);
        }

        [Fact]
        public void Exhaust_SpeedAndRateFollowFlow_ThrottleChangeDarkensClampedAtBlack()
        {
            DieselEngineController engine = null;
            ParticleSystem smoke = null;
            ExhaustController exhaust = null;
            Host.Load(() =>
            {
                engine = new GameObject("Engine").AddComponent<DieselEngineController>();
                smoke = new GameObject("Smoke").AddComponent<ParticleSystem>();
                var main = smoke.main;
                main.startColor = new Color(0.5f, 0.5f, 0.5f, 1f);
                // The smoke's base colour is an opaque mid-grey; with GradientFactor 1 the
                // darkening equals the throttle-change gradient.
                exhaust = Add<ExhaustController>(new GameObject("Exhaust"), ("dieselEngine", engine), ("ExhaustParticleSystem", smoke), ("GradientFactor", 1f));
            });
            engine.StartEngine();
            Host.Frames(100);
            var flow = engine.NormalizedExhaustFlow;
            // At a steady idle the particles start at 3 × flow + 2 and emit 25 × flow per second,
            // and the red stays at the base 0.5.
            Assert.Equal(3f * flow + 2f, smoke.main.startSpeed.constant, 3);
            Assert.Equal(25f * flow, smoke.emission.rateOverTime.constant, 3);
            Assert.Equal(0.5f, smoke.main.startColor.color.r, 3);

            // A throttle jump gives a positive gradient on the next frame; the red becomes 0.5 ×
            // (1 - gradient), while alpha stays 1.
            engine.Throttle = 1;
            Host.Frame();
            var gradient = engine.ThrottleChangedGradient;
            Assert.Equal(0.5f * (1 - gradient), smoke.main.startColor.color.r, 3);
            Assert.Equal(1f, smoke.main.startColor.color.a);

            // With factor 5, the same jump from a settled idle would push the red below 0, and it
            // stops at exactly 0.
            exhaust.GradientFactor = 5f;
            engine.Throttle = 0;
            Host.Frames(30);
            engine.Throttle = 1;
            Host.Frame();
            Assert.Equal(0f, smoke.main.startColor.color.r);

            // Running down, with the default factor 0, the colour stays the base colour.
            exhaust.GradientFactor = 0f;
            engine.StopEngine();
            Host.Frame();
            Assert.Equal(0.5f, smoke.main.startColor.color.r, 3);
        }
    }
}
