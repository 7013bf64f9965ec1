// Stand-in for Unity's particle system (host stand-in, see README.md). Nothing is drawn. While it
// plays with world collision messages on, each physics step traces one particle from the system's
// position along its forward under gravity and reports where it lands.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemCollisionType { Planes, World }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 velocity { get; internal set; }
        internal GameObject other;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Only startSpeed, gravityModifier and lifetime shape the traced path. The other values
        /// are just stored and read back, unlike Unity, where they set size, colour, emission and
        /// collision response.
        /// </summary>
        internal float startSize = 1, startSpeed = 5, gravityModifier, rateOverTime = 10;
        internal float dampen, bounce, lifetimeLoss, maxKillSpeed = 10000, lifetime = 5;
        internal Color startColor = Color.white;
        internal bool shapeEnabled = true, collisionEnabled, sendCollisionMessages;
        internal ParticleSystemCollisionType collisionType;
        readonly List<ParticleCollisionEvent> events = new List<ParticleCollisionEvent>();

        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public CollisionModule collision => new CollisionModule(this);

        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            collisionEvents.AddRange(events.Where(e => e.other == go));
            return collisionEvents.Count;
        }

        internal void Step(float dt)
        {
            events.Clear();
            // Planes collision gives no events at all here, while Unity collides particles with
            // its listed planes.
            if (!isPlaying || !collisionEnabled || !sendCollisionMessages || collisionType != ParticleSystemCollisionType.World) return;
            var position = transform.position;
            var velocity = transform.forward * startSpeed;
            for (var t = 0f; t < lifetime; t += dt)
            {
                var next = velocity + Physics.gravity * gravityModifier * dt;
                var move = (velocity + next) * 0.5f * dt;
                if (Physics.Raycast(position, move, out var hit, move.magnitude))
                {
                    events.Add(new ParticleCollisionEvent { intersection = hit.point, normal = hit.normal, velocity = velocity, other = hit.collider.gameObject });
                    // Unity also sends OnParticleCollision to the hit collider's object, passing
                    // the particle system's object. This stub messages only the system's own
                    // object.
                    gameObject.SendMessage("OnParticleCollision", hit.collider.gameObject, SendMessageOptions.DontRequireReceiver);
                    return;
                }
                position += move;
                velocity = next;
            }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve startSize { get => system.startSize; set => system.startSize = value.constant; }
            public MinMaxCurve startSpeed { get => system.startSpeed; set => system.startSpeed = value.constant; }
            public MinMaxCurve gravityModifier { get => system.gravityModifier; set => system.gravityModifier = value.constant; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value.color; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value.constant; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.shapeEnabled; set => system.shapeEnabled = value; }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem system;
            internal CollisionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.collisionEnabled; set => system.collisionEnabled = value; }
            public bool sendCollisionMessages { get => system.sendCollisionMessages; set => system.sendCollisionMessages = value; }
            public ParticleSystemCollisionType type { get => system.collisionType; set => system.collisionType = value; }
            public MinMaxCurve dampen { get => system.dampen; set => system.dampen = value.constant; }
            public MinMaxCurve bounce { get => system.bounce; set => system.bounce = value.constant; }
            public MinMaxCurve lifetimeLoss { get => system.lifetimeLoss; set => system.lifetimeLoss = value.constant; }
            public float maxKillSpeed { get => system.maxKillSpeed; set => system.maxKillSpeed = value; }
        }
    }
}
