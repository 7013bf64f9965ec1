/*
 * Tests locomotion and object following in a hosted scene. Teleport behaviours are driven by mouse
 * presses, and mouse drags turn the player, pitch the camera and walk it across the ground.
 * FollowMe2 and the components built on it carry objects along with a moving parent: FollowYou,
 * FollowObject, Transporter, IsTransportable and EnterAndLeaveTheBoat. Scene builds the player
 * with the chosen locomotion behaviour and a wide flat water box, which is the ground that
 * teleports land on and walking stays on. Tests then switch ground off to check that nothing moves
 * when nothing can be landed on.
 */
using System.Threading;
using GalteRia.Common.Scripts;
using GalteRia.Interaction;
using GalteRia.Transport;
using UnityEngine;
using UnityEngine.Animations;
using Xunit;

namespace GalteRia.Tests
{
    public class LocomotionTests : HostTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so these fields hold only the current test's
        /// scene.
        /// </summary>
        GameObject player, water;
        Camera camera;

        /// <summary>
        /// Setup runs on the new behaviour before it is assigned to the controller, so fields such
        /// as the arc prefab are in place before the controller uses the behaviour.
        /// </summary>
        void Scene<T>(System.Action<T> setup = null) where T : LocomotionBehaviourBase
        {
            Host.Load(() =>
            {
                InteractionController controller;
                (player, camera, controller) = Player();
                var behaviour = player.AddComponent<T>();
                setup?.Invoke(behaviour);
                controller.LocomotionBehavior = behaviour;
                // The water is 0.1 thick and centred at y -0.05, so its top is at y 0, the height
                // that landing points must have.
                water = Box<BoxCollider>("Water", new Vector3(0, -0.05f, 0)).gameObject;
                water.transform.localScale = new Vector3(200, 0.1f, 200);
            });
            Host.Frame();
        }

        /// <summary>The arc prefab: ArcGenerator, PlayerFire and the line, turned to leave away from the player.</summary>
        static GameObject ArcPrefab()
        {
            var prefab = Host.Prefab("Arc");
            prefab.transform.localRotation = Quaternion.Euler(0, 180, 0);
            var fire = prefab.AddComponent<PlayerFire>();
            // ArcGenerator gets its PlayerFire and line by field name. The test reads the line to
            // compare its last point with the landing.
            Add<ArcGenerator>(prefab, ("PlayerFire", fire), ("SightLine", prefab.AddComponent<LineRenderer>()));
            return prefab;
        }

        /// <summary>
        /// Holding button 0 shows an arc and a marker where the arc lands. Button 1 cancels without
        /// moving the player, and releasing button 0 on its own moves the player to the landing.
        /// </summary>
        [Fact]
        public void ArcTeleport_HoldShowsArc_ReleaseMovesPlayerWhereItLands_RightButtonCancels()
        {
            LocomotionArcBehavior arc = null;
            Scene<LocomotionArcBehavior>(a => { arc = a; a.ArcGeneratorPrefab = ArcPrefab(); });
            Host.Mouse(640, 360);
            Host.Press(0);
            Host.Frames(4);
            // Get reads the private arcGenerator, which exists only while the button is held.
            var generator = (ArcGenerator)Get(arc, "arcGenerator");
            Assert.True(generator.Hit.HasHit);
            Assert.Same(water.GetComponent<BoxCollider>(), generator.Hit.HitObject);
            var landing = generator.Hit.HitPosition;
            // Away from the player, on the water, reached by the drawn line.
            Assert.InRange(landing.z, 5f, 15f);
            Assert.Equal(0f, landing.y, 3);
            // The last drawn point of the line must be the hit point.
            Near(landing, generator.SightLine.GetPosition(generator.SegmentCount - 1));
            Assert.True(arc.RayGeneratorMarker.activeSelf);
            Near(landing, arc.RayGeneratorMarker.transform.position);

            // The right button cancels: the player stays.
            Host.Press(1);
            Host.Frame();
            Host.Release(1);
            Host.Release(0);
            Host.Frames(2);
            Near(Vector3.zero, player.transform.position);
            Assert.False(arc.RayGeneratorMarker.activeSelf);
            // Unity's == shows the generator has been destroyed.
            Assert.True(generator == null);

            Host.Press(0);
            Host.Frames(4);
            Host.Release(0);
            Host.Frame();
            // The mouse and player have not moved, so a second hold lands at the same point and
            // the release moves the player there.
            Near(landing, player.transform.position);
        }

        /// <summary>A mouse that has no teleport handle position to give.</summary>
        class MouseWithoutHandle : InteractionDeviceMouse
        {
            /// <summary>
            /// Always returns false and leaves a default position. The arc behaviour is then given
            /// no start point.
            /// </summary>
            public override bool TryGetLocomotionTeleportHandlePosition(out Vector3 position)
            {
                position = default;
                return false;
            }
        }

        [Fact]
        public void ArcTeleport_WithoutHandlePosition_ShowsNothingAndMovesNothing()
        {
            LocomotionArcBehavior arc = null;
            Host.Load(() =>
            {
                InteractionController controller;
                (player, camera, controller) = Player(false);
                // This device is added after Player(false) builds the player, and it is the one
                // the arc behaviour gets its handle position from.
                player.AddComponent<MouseWithoutHandle>();
                arc = Add<LocomotionArcBehavior>(player, ("ArcGeneratorPrefab", ArcPrefab()));
                controller.LocomotionBehavior = arc;
            });
            Host.Frame();
            Host.Press(0);
            Host.Frames(3);
            Host.Release(0);
            Host.Frames(2);
            Near(Vector3.zero, player.transform.position);
            // With no handle position, the handle is never shown and the release moves nothing.
            Assert.False(arc.RayGeneratorHandle.activeSelf);
        }

        /// <summary>
        /// RayGenerator is used as the locomotion behaviour. Its marker follows the landing points
        /// while the button is held, and a release moves the player only if the last landing was
        /// within 200 ms.
        /// </summary>
        [Fact]
        public void ParticleTeleport_MarkerFollowsLandings_ReleaseMovesOnlyWithin200ms()
        {
            RayGenerator ray = null;
            Scene<RayGenerator>(r => ray = r);
            Host.Mouse(640, 360);
            Host.Press(0);
            Host.Frames(5);
            var marker = ray.RayGeneratorMarker.transform.position;
            Assert.True(ray.RayGeneratorMarker.activeSelf);
            Assert.Equal(0f, marker.y, 3);
            Assert.InRange(marker.z, 2f, 4f);

            // Nothing to land on for longer than 200 ms: release leaves the player in place.
            water.SetActive(false);
            Host.Frame();
            Thread.Sleep(250);
            Host.Release(0);
            Host.Frame();
            Near(Vector3.zero, player.transform.position);

            water.SetActive(true);
            Host.Press(0);
            Host.Frames(5);
            Host.Release(0);
            Host.Frame();
            // With the water back, the release moves the player onto the marker, 2 to 4 ahead.
            Near(ray.RayGeneratorMarker.transform.position, player.transform.position);
            Assert.InRange(player.transform.position.z, 2f, 4f);

            // A quick click with nothing landing moves nothing, not back to the old marker.
            player.transform.position = Vector3.zero;
            water.SetActive(false);
            Host.Press(0);
            Host.Frame();
            Host.Release(0);
            Host.Frame();
            Near(Vector3.zero, player.transform.position);
        }

        [Fact]
        public void RightDragTurnsAndPitches_MiddleDragWalksKeptOnGround()
        {
            Scene<LocomotionArcBehavior>(a => a.ArcGeneratorPrefab = ArcPrefab());
            // A second Host.Load adds a step to the scene that Scene built.
            GameObject step = null;
            Host.Load(() =>
            {
                step = Box<BoxCollider>("Step", new Vector3(0, 0.25f, 1.5f)).gameObject;
                // The step spans z -1 to 4 with its top at y 0.5, so the player stands over it
                // from the start.
                step.transform.localScale = new Vector3(4, 0.5f, 5);
            });
            // Presses at the screen point (640, 360), moves once by (dx, dy), and holds for the
            // given number of frames. The move is applied on every frame the button stays down.
            void Drag(int button, float dx, float dy, int frames)
            {
                Host.Mouse(640, 360);
                Host.Press(button);
                Host.Frame();
                Host.Mouse(640 + dx, 360 + dy);
                Host.Frames(frames);
                Host.Release(button);
                Host.Frame();
            }

            // 200 px right for 50 frames: 50 x 200 x 0.01 x 0.02 s = 2 degrees of yaw; 100 px down pitches the camera 1 degree.
            Drag(1, 200, -100, 50);
            Assert.Equal(2f, player.transform.eulerAngles.y, 1);
            Assert.Equal(1f, camera.transform.localEulerAngles.x, 1);

            // 100 px up for 100 frames walks 0.2 forward, onto the step's top.
            Drag(2, 0, 100, 100);
            // The walked point is over the step, so the player is set to its top at 0.5.
            Assert.Equal(0.5f, player.transform.position.y, 3);
            Assert.Equal(0.2f, player.transform.position.z, 2);
            // The walk follows the 2 degree yaw from the first drag, so x is 0.2 times sin 2°,
            // about 0.007.
            Assert.Equal(0.2f * Mathf.Sin(2 * Mathf.Deg2Rad), player.transform.position.x, 2);

            // Without ground below, the player does not move.
            var before = player.transform.position;
            // With both the step and the water off, there is no ground under the player, and the
            // walk must leave it where it was.
            step.SetActive(false);
            water.SetActive(false);
            Drag(2, 0, 100, 50);
            Near(before, player.transform.position);
        }

        /// <summary>
        /// A follower starting one unit to the right of the boat keeps that offset in the boat's
        /// frame. Its increments, absolute sets and teleports are applied while following. Turned
        /// off, it holds still; with no object to follow, changes go straight to the transform.
        /// </summary>
        [Fact]
        public void FollowMe2_KeepsOffsetThroughConstraint_TakesIncrementsAbsoluteAndTeleport()
        {
            Transform boat = null;
            FollowMe2 follower = null;
            Host.Load(() =>
            {
                boat = new GameObject("Boat").transform;
                var go = new GameObject("Follower");
                go.transform.position = new Vector3(1, 0, 0);
                follower = Add<FollowMe2>(go, ("ObjectToFollow", boat));
            });
            Host.Frame();
            Assert.True(follower.IsFollowing);
            Assert.Same(boat, ((IFollowMe)follower).ObjectToFollow);

            boat.SetPositionAndRotation(new Vector3(0, 0, 5), Quaternion.Euler(0, 90, 0));
            Host.Frame();
            // The offset (1, 0, 0) turned 90 degrees about y becomes (0, 0, -1), so with the boat
            // at (0, 0, 5) the follower sits at (0, 0, 4).
            Near(new Vector3(0, 0, 4), follower.transform.position);
            Assert.Equal(90f, follower.transform.eulerAngles.y, 2);

            follower.AddTransformPositionIncrement(Vector3.up);
            Host.Frame();
            Near(new Vector3(0, 1, 4), follower.transform.position);
            // An absolute position replaces the offset, so the follower stays at (2, 0, 5) and
            // does not keep adding to it.
            follower.SetAbsTransformPosition(new Vector3(2, 0, 5));
            Host.Frame();
            Near(new Vector3(2, 0, 5), follower.transform.position);
            follower.SetAbsTransformRotation(new Vector3(0, 45, 0));
            Host.Frame();
            Assert.Equal(45f, follower.transform.eulerAngles.y, 2);
            follower.TeleportPos = new Vector3(3, 0, 5);
            Host.Frame();
            Near(new Vector3(3, 0, 5), follower.transform.position);
            // Switched off, the follower holds its place while the boat moves, and says it is off.
            follower.IsFollowingUpdateEnabled = false;
            boat.position += Vector3.forward;
            Host.Frame();
            Near(new Vector3(3, 0, 5), follower.transform.position);
            Assert.False(follower.IsFollowingUpdateEnabled);

            // Not following: the transform itself takes the changes, and the boat no longer carries it.
            follower.SetObjectToFollow(null);
            Assert.False(follower.IsFollowing);
            // With nothing to follow, the increment moves the follower from (3, 0, 5) to (4, 0,
            // 5), and moving the boat has no effect.
            follower.AddTransformPositionIncrement(Vector3.right);
            boat.position = Vector3.zero;
            Host.Frame();
            Near(new Vector3(4, 0, 5), follower.transform.position);
        }

        /// <summary>
        /// FollowYou puts a FollowMe2 on the object it is given. FollowObject makes its own object
        /// follow one target. Both keep the offset they had at the start.
        /// </summary>
        [Fact]
        public void FollowYouAndFollowObject_KeepTheirOffsets()
        {
            Transform boat = null, dinghy = null, flag = null;
            Host.Load(() =>
            {
                boat = new GameObject("Boat").transform;
                dinghy = new GameObject("Dinghy").transform;
                dinghy.position = new Vector3(0, 0, -3);
                Add<FollowYou>(boat.gameObject, ("FollowingObject", dinghy));
                flag = new GameObject("Flag").transform;
                flag.position = new Vector3(0, 2, 0);
                Add<FollowObject>(flag.gameObject, ("ObjectToFollow", boat));
            });
            Host.Frame();
            Assert.NotNull(dinghy.GetComponent<FollowMe2>());
            boat.position = new Vector3(5, 0, 10);
            Host.Frame();
            // The dinghy's offset (0, 0, -3) from the boat's new position (5, 0, 10) gives (5, 0,
            // 7). The flag's offset (0, 2, 0) gives (5, 2, 10).
            Near(new Vector3(5, 0, 7), dinghy.position);
            Near(new Vector3(5, 2, 10), flag.position);
        }

        /// <summary>
        /// A Transporter deck carries a transportable rider until the rider is moved off it. A
        /// trigger hull with EnterAndLeaveTheBoat starts and stops the passenger following as its
        /// collider enters and leaves.
        /// </summary>
        [Fact]
        public void RidingTheBoat_TransporterCarriesUntilLeft_BoatTriggerAttachesAndDetaches()
        {
            Transform boat = null;
            Rigidbody hull = null;
            GameObject rider = null, passenger = null;
            Host.Load(() =>
            {
                // A lift under the deck, first in the scene: the rider rides the nearer deck.
                Box<Transporter>("Lift", new Vector3(0, -1.5f, 0)).transform.localScale = new Vector3(4, 0.5f, 10);
                var deck = Box<Transporter>("Deck", new Vector3(0, -0.25f, 0));
                deck.transform.localScale = new Vector3(4, 0.5f, 10);
                boat = deck.transform;
                rider = new GameObject("Rider");
                // The rider gets no FollowMe2 here, yet one is read from it after the first frame.
                Add<IsTransportable>(rider, ("PositionOffset", new Vector3(0, 0.5f, 0)));

                hull = Box<Rigidbody>("Hull", new Vector3(20, 0, 0));
                hull.transform.localScale = new Vector3(4, 3, 10);
                // The hull's collider is a trigger. The passenger's cube body, one unit above the
                // passenger, is the collider whose entering and leaving count.
                hull.GetComponent<BoxCollider>().isTrigger = true;
                passenger = new GameObject("Passenger");
                passenger.transform.position = new Vector3(30, 0, 0);
                passenger.AddComponent<FollowMe2>();
                var body = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
                body.name = "PassengerBody";
                body.SetParent(passenger.transform);
                body.localPosition = Vector3.up;
                Add<EnterAndLeaveTheBoat>(hull.gameObject, ("Player", passenger), ("ComponentHoldingCollider", body.GetComponent<BoxCollider>()));
            });
            Host.Frame();
            var rideFollow = rider.GetComponent<FollowMe2>();
            Assert.True(rider.GetComponent<IsTransportable>().IsTransporting);
            boat.position += new Vector3(0, 0, 3);
            Host.Frame();
            Near(new Vector3(0, 0, 3), rider.transform.position);
            // Stepping off: the rider stops following once nothing carries it.
            rideFollow.SetAbsTransformPosition(new Vector3(10, 0, 0));
            Host.Frames(2);
            Assert.False(rideFollow.IsFollowing);
            boat.position += new Vector3(0, 0, 3);
            Host.Frame();
            Near(new Vector3(10, 0, 0), rider.transform.position);

            // Entering the hull's trigger attaches the passenger, leaving it detaches.
            var follow = passenger.GetComponent<FollowMe2>();
            // Moving the passenger to the hull's centre puts its body inside the trigger, so it
            // starts following the hull.
            passenger.transform.position = new Vector3(20, 0, 0);
            Host.Frame();
            Assert.True(follow.IsFollowing);
            hull.transform.position += new Vector3(0, 0, 5);
            Host.Frame();
            Near(new Vector3(20, 0, 5), passenger.transform.position);
            // Moving out to x 30 leaves the trigger. Once following stops, the hull's next move
            // leaves the passenger at (30, 0, 5).
            follow.SetAbsTransformPosition(new Vector3(30, 0, 5));
            Host.Frames(2);
            Assert.False(follow.IsFollowing);
            hull.transform.position += new Vector3(0, 0, 5);
            Host.Frame();
            Near(new Vector3(30, 0, 5), passenger.transform.position);
        }
    }
}
