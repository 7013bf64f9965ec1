/*
 * Builds small Unity scenes through the test host, steps frames in real time or by count, and
 * checks what the marine components do: buoy light characters and their timing, group colours,
 * lamp scaling, sun intensity and night switching, the wave knob, camera cycling and the help
 * toggle. Each test loads its objects inside Host.Load, setting fields by name through Add or
 * Host.Set, then drives frames and keys and reads the resulting state. Buoy fills the buoy and
 * lamps fields, so it must run before a test indexes lamps. The timing checks use Stopwatch and
 * Thread.Sleep, so their ranges are wide.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Assets.GalteRia.MarineParts;
using Crest;
using GalteRia.Common.Scripts;
using GalteRia.Interaction;
using GalteRia.MarineParts;
using UnityEngine;
using Xunit;

namespace GalteRia.Tests
{
    public class SceneTests : HostTest
    {
        /// <summary>
        /// Controller built by the last Buoy call; tests reach it afterwards through Host.Set to
        /// add a Y group.
        /// </summary>
        FireLightController buoy;
        /// <summary>
        /// Lamps in the order of Buoy's lampSetup tuples, so lamps[0] is the first tuple. xUnit
        /// creates a new instance for each test, so the list starts empty every time.
        /// </summary>
        readonly List<FireLight> lamps = new List<FireLight>();

        /// <summary>
        /// Creates a camera, a buoy controller with the given X character, group count, period and
        /// a green X colour, and one sphere lamp for each tuple, bound to that controller and
        /// group. The first test measures its lamp's size at a distance from this camera.
        /// </summary>
        void Buoy(FireLightType type, float period, int groups, params (FireLightGruppeType group, Vector3 position)[] lampSetup)
        {
            Host.Load(() =>
            {
                new GameObject("Camera").AddComponent<Camera>();
                buoy = Add<FireLightController>(new GameObject("Buoy"), ("FeuerArt_X", type), ("Gruppen_X", groups), ("Wiederkehr", period), ("Color_X", FireLightColor.Green));
                foreach (var (group, position) in lampSetup)
                {
                    var lamp = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    lamp.transform.position = position;
                    // The single-character tests use group X_Y, while XAndYGroups gives each lamp
                    // one group.
                    lamps.Add(Add<FireLight>(lamp, ("FireLightController", buoy), ("GruppenType", group)));
                }
            });
        }

        /// <summary>Runs frames in real time and returns the lengths in ms of the lamp's finished on-phases.</summary>
        static List<long> OnPhases(FireLight lamp, int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            var phases = new List<long>();
            // since is -1 while the lamp is off and holds the start time of the on-phase being
            // timed otherwise. A phase still running when time is up is dropped, so a lamp that
            // stays on yields an empty list, which FixedLight_StaysOn relies on.
            long since = -1;
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                Host.Frame();
                // Example: on first seen at 500 ms and off first seen at 755 ms adds a phase of
                // 255.
                if (lamp.IsOn && since < 0) since = clock.ElapsedMilliseconds;
                if (!lamp.IsOn && since >= 0) { phases.Add(clock.ElapsedMilliseconds - since); since = -1; }
                // The sleep plus the frame time set the sampling resolution, so a measured phase
                // can be a frame or more longer or shorter than the real one.
                Thread.Sleep(5);
            }
            return phases;
        }

        [Fact]
        public void BuoyLight_CharacterSwitchesLampsInTime_FadesColour_GrowsWithDistance()
        {
            Buoy(FireLightType.VQ, 1.5f, 2, (FireLightGruppeType.X_Y, new Vector3(0, 0, 500)));
            var lamp = lamps[0];
            // VQ with 2 groups in 1.5 s: 500 ms dark, then two flashes of 250 ms on and 250 ms off.
            var phases = OnPhases(lamp, 1600);
            // Only phases over 150 ms are counted, so short on-readings from frame timing do not
            // change the count of two flashes.
            Assert.Equal(2, phases.Count(p => p > 150));
            Assert.All(phases.Where(p => p > 150), p => Assert.InRange(p, 180, 400));

            // Switching to day and then forcing IsOn sets up the colour check. One frame later,
            // green is expected at 0.14, partway into the fade. Ten frames later it is expected at
            // the full green of (0.1, 1, 0.1).
            buoy.IsNight = false;
            Host.Frames(10);
            lamp.IsOn = true;
            Host.Frame();
            var faded = lamp.GetComponent<Renderer>().material.GetColor("_EmissionColor");
            Assert.Equal(0.14f, faded.g, 2);
            Host.Frames(10);
            Assert.Equal(new Color(0.1f, 1f, 0.1f).g, lamp.GetComponent<Renderer>().material.GetColor("_EmissionColor").g, 3);
            // 500 units from the camera: 1 + 2 * 500 / 1000 = twice the size.
            Assert.Equal(2f, lamp.transform.localScale.x, 3);
        }

        [Fact]
        public void XAndYGroups_EachLampFollowsOnlyItsGroup_InItsColour()
        {
            // One group over a 2 s period; the X lamp is at the origin and the Y lamp at (1, 1,
            // 1).
            Buoy(FireLightType.VQ, 2f, 1, (FireLightGruppeType.X, Vector3.zero), (FireLightGruppeType.Y, Vector3.one));
            Host.Set(buoy, "Hat_Y_Gruppe", true);
            Host.Set(buoy, "FeuerArt_Y", FireLightType.VQ);
            Host.Set(buoy, "Color_Y", FireLightColor.Red);
            // X plays in the first second (flash at 500 ms), Y in the second (flash at 1500 ms).
            var onX = new List<long>();
            var onY = new List<long>();
            // red turns true if any sampled frame shows the Y lamp red, so one frame is enough.
            var red = false;
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < 1900)
            {
                Host.Frame();
                if (lamps[0].IsOn) onX.Add(clock.ElapsedMilliseconds);
                if (lamps[1].IsOn) onY.Add(clock.ElapsedMilliseconds);
                var colour = lamps[1].GetComponent<Renderer>().material.GetColor("_EmissionColor");
                red |= colour.r > 0.5f && colour.g < 0.2f;
                Thread.Sleep(5);
            }
            // The 550 to 700 ms window allows for frame and sleep lag after the flash at 500 ms.
            // No X readings after 1100 ms means X stays dark while Y plays.
            Assert.Contains(onX, t => t > 550 && t < 700);
            Assert.DoesNotContain(onX, t => t > 1100);
            Assert.Contains(onY, t => t > 1550 && t < 1700);
            Assert.DoesNotContain(onY, t => t < 1400);
            Assert.True(red);
        }

        [Theory]
        [InlineData(FireLightType.Iso, 0.4f, 1, 200)]
        [InlineData(FireLightType.VQ, 0f, 1, 250)]
        [InlineData(FireLightType.Q, 0f, 1, 500)]
        [InlineData(FireLightType.IQ, 2f, 1, 500)]
        [InlineData(FireLightType.Fl, 0f, 1, 1000)]
        [InlineData(FireLightType.Oc, 3.3f, 1, 1500)]
        public void EachCharacter_HasItsOnTime(FireLightType type, float period, int groups, int onMilliseconds)
        {
            // Each case runs for its on-time plus 1300 ms so at least one full on-phase can
            // finish. Example: Oc at 1500 ms runs for 2800 ms and accepts a longest phase of 1450
            // to 1650 ms.
            Buoy(type, period, groups, (FireLightGruppeType.X_Y, Vector3.zero));
            var phases = OnPhases(lamps[0], onMilliseconds + 1300);
            // If no phase finished, Max throws on the empty list and the test fails.
            Assert.InRange(phases.Max(), onMilliseconds - 50, onMilliseconds + 150);
        }

        [Fact]
        public void IsophaseXGroup_HandsOnToY()
        {
            // The only lamp is in group Y, so any on-phase it shows has to come from Y's VQ after
            // the Iso X part.
            Buoy(FireLightType.Iso, 1f, 1, (FireLightGruppeType.Y, Vector3.zero));
            Host.Set(buoy, "Hat_Y_Gruppe", true);
            Host.Set(buoy, "FeuerArt_Y", FireLightType.VQ);
            // Iso takes X's 0.5 s (250 ms on, 250 ms off), then Y's VQ flashes 250 ms.
            Assert.NotEmpty(OnPhases(lamps[0], 1000));
        }

        [Fact]
        public void FixedLight_StaysOn()
        {
            Buoy(FireLightType.F, 0f, 1, (FireLightGruppeType.X_Y, Vector3.zero));
            // An empty list shows that no on-phase ended within 1300 ms. The IsOn check then rules
            // out a lamp that was never on.
            Assert.Empty(OnPhases(lamps[0], 1300));
            Assert.True(lamps[0].IsOn);
        }
    
        /// <summary>
        /// The sun gets its own Light, an x rotation axis and speed 0. Automatic walking is enabled
        /// only when no angle provider is passed.
        /// </summary>
        Sun Sun(Vector3 position, Object angleProvider = null)
        {
            // sun is assigned inside the Load callback and is read only after Host.Load returns.
            Sun sun = null;
            Host.Load(() =>
            {
                var go = new GameObject("Sun");
                go.transform.position = position;
                sun = Add<Sun>(go, ("SunLight", go.AddComponent<Light>()), ("RotationAxis", Vector3.right), ("Speed", 0f),
                    ("UseAutomaticSunWalk", angleProvider == null), ("sunRotationAngleProvider", angleProvider));
            });
            return sun;
        }

        [Fact]
        public void Sun_SetsIntensityFromHeight_AndSwitchesLightsAndBuoysAtNight()
        {
            Buoy(FireLightType.F, 0f, 1, (FireLightGruppeType.X_Y, Vector3.zero));
            Light harbourLight = null;
            // A second controller with an EventAggregatorClient checks that night also reaches a
            // controller other than the buoy's own.
            FireLightController relayed = null;
            Host.Load(() =>
            {
                harbourLight = new GameObject("HarbourLight").AddComponent<Light>();
                harbourLight.gameObject.AddComponent<FireLightForUnityLight>();
                var other = new GameObject("OtherBuoy");
                other.AddComponent<EventAggregatorClient>();
                relayed = other.AddComponent<FireLightController>();
            });
            // At (0, 10, -10) the sun is 45 degrees above the horizon.
            var sun = Sun(new Vector3(0, 10, -10));
            Host.Frames(2);
            // 45 degrees above the horizon is above SunMax: full day.
            Assert.Equal(1f, sun.SunLight.intensity);
            Assert.Equal(1f, RenderSettings.ambientIntensity);
            Assert.False(harbourLight.enabled);
            Assert.False(buoy.IsNight);
            Assert.False(relayed.IsNight);
            Assert.False(lamps[0].IsOn);

            // Below the horizon: night.
            sun.transform.position = new Vector3(0, -10, -10);
            Host.Frames(2);
            Assert.Equal(0f, sun.SunLight.intensity);
            Assert.True(harbourLight.enabled);
            Assert.True(buoy.IsNight);
            Assert.True(relayed.IsNight);
            Assert.True(lamps[0].IsOn);

            // Once its FireLightForUnityLight is destroyed the light stays as it is; the others still follow.
            Object.Destroy(harbourLight.GetComponent<FireLightForUnityLight>());
            sun.transform.position = new Vector3(0, 10, -10);
            Host.Frames(2);
            Assert.True(harbourLight.enabled);
            Assert.False(buoy.IsNight);
            Assert.False(relayed.IsNight);
        }

        [Fact]
        public void Sun_IntensityLinearInBand_WalksOrFollowsProvider()
        {
            // The sun sits on a radius-10 circle at 10 degrees of elevation.
            var sun = Sun(new Vector3(0, 10f * Mathf.Sin(10 * Mathf.Deg2Rad), -10f * Mathf.Cos(10 * Mathf.Deg2Rad)));
            Host.Frame();
            // 10 degrees high between -10 and 30: (10 + 10) / 40.
            Assert.Equal(0.5f, sun.SunLight.intensity, 3);
            Assert.Equal(0.5f, RenderSettings.reflectionIntensity, 3);
            // With speed 10, fifty frames are expected to add 10 degrees, giving y = 10 sin 20,
            // checked to two decimals.
            sun.Speed = 10f;
            Host.Frames(50);
            Assert.Equal(10f * Mathf.Sin(20 * Mathf.Deg2Rad), sun.transform.position.y, 2);

            Host.Clear();
            RotateableInteractive2 knob = null;
            Host.Load(() => knob = new GameObject("Knob").AddComponent<RotateableInteractive2>());
            // Starting at 0 degrees, a 30 degree knob turn should lift the sun to y = 10 sin 30 =
            // 5, checked to one decimal.
            sun = Sun(new Vector3(0, 0, -10), knob);
            Host.Frame();
            Turn(knob, 30);
            Host.Frame();
            Assert.Equal(10f * Mathf.Sin(30 * Mathf.Deg2Rad), sun.transform.position.y, 1);
        }

        [Fact]
        public void Waves_KnobNormalizedValueBecomesGerstnerWeight()
        {
            RotateableInteractive2 knob = null;
            ShapeGerstnerBatched waves = null;
            Host.Load(() =>
            {
                knob = new GameObject("Knob").AddComponent<RotateableInteractive2>();
                waves = new GameObject("Ocean").AddComponent<ShapeGerstnerBatched>();
                Add<OcenWavesController>(new GameObject("Waves"), ("waveControl", knob), ("ShapeGerstnerBatched", waves));
            });
            Host.Frame();
            // The untouched knob gives weight 0.5, and a 45 degree turn gives 0.75.
            Assert.Equal(0.5f, waves._weight, 3);
            Turn(knob, 45);
            Host.Frame();
            Assert.Equal(0.75f, waves._weight, 3);
        }

        [Fact]
        public void CameraSwitch_KeyCyclesCameras_OneEnabled_OceanFollows()
        {
            Camera main = null;
            List<Camera> cameras = null;
            OceanRenderer ocean = null;
            Host.Load(() =>
            {
                main = new GameObject("Main").AddComponent<Camera>();
                cameras = new List<Camera> { new GameObject("Deck").AddComponent<Camera>(), new GameObject("Bridge").AddComponent<Camera>() };
                cameras.ForEach(c => c.enabled = false);
                ocean = new GameObject("Ocean").AddComponent<OceanRenderer>();
                Add<CameraSwitcher>(new GameObject("Switcher"), ("Cameras", cameras), ("Switch", KeyCode.C), ("OceanRenderer", ocean));
            });
            Host.Frame();
            // Each C press moves to the next camera and wraps from the last back to the first.
            foreach (var expected in new[] { cameras[0], cameras[1], cameras[0] })
            {
                Host.Key(KeyCode.C);
                Host.Frame();
                // The main camera is included, so exactly one camera in the scene may be enabled,
                // and it must also be Camera.main and the ocean's viewpoint.
                Assert.Equal(new[] { expected }, cameras.Append(main).Where(c => c.enabled));
                Assert.Same(expected, Camera.main);
                Assert.Same(expected.transform, ocean.Viewpoint);
            }
        }

        [Fact]
        public void Help_ShownAtStart_F1HidesAndShows()
        {
            GameObject help = null;
            Host.Load(() =>
            {
                help = new GameObject("Help");
                // Help starts inactive, so the first check shows the controller activates it at
                // start.
                help.SetActive(false);
                Add<HelpController>(new GameObject("HelpController"), ("HelpObjects", new List<Transform> { help.transform }));
            });
            Host.Frame();
            Assert.True(help.activeSelf);
            Host.Key(KeyCode.F1);
            Host.Frame();
            Assert.False(help.activeSelf);
            // An extra frame with no key press checks that the hidden state holds rather than
            // toggling every frame.
            Host.Frame();
            Assert.False(help.activeSelf);
            Host.Key(KeyCode.F1);
            Host.Frame();
            Assert.True(help.activeSelf);
        }
    }
}
