using System;
using GalteRia.Interaction;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalteRia.Tests
{
    /// <summary>Every test starts on an empty scene: the host keeps static state.</summary>
    public abstract class HostTest : IDisposable
    {
        protected HostTest() => Host.Clear();
        public void Dispose() => Host.Clear();

        /// <summary>A scene object with one component, its fields set by name before Awake, as loading a scene does.</summary>
        protected static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields) Host.Set(component, field, value);
            return component;
        }

        /// <summary>Vectors equal as Unity's == has them, within 0.00001.</summary>
        protected static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"Expected {expected}, actual {actual}");

        /// <summary>Reads a private field, for what a script keeps to itself.</summary>
        protected static object Get(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var info = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (info != null) return info.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>The pixel where a world point shows on the stand-in's 1280 x 720 screen through a camera.</summary>
        protected static (float x, float y) Pixel(Camera camera, Vector3 world)
        {
            var local = camera.transform.InverseTransformDirection(world - camera.transform.position);
            var tan = Mathf.Sin(30 * Mathf.Deg2Rad) / Mathf.Cos(30 * Mathf.Deg2Rad);
            return (640 + local.x / local.z / (tan * 1280f / 720f) * 640, 360 + local.y / local.z / tan * 360);
        }

        /// <summary>Moves the mouse to a pixel and runs a frame.</summary>
        protected static void MouseTo((float x, float y) pixel)
        {
            Host.Mouse(pixel.x, pixel.y);
            Host.Frame();
        }

        /// <summary>A player as a scene holds it: camera at eye height, InteractionController (with FollowMe2) and, if asked, the mouse device.</summary>
        protected static (GameObject player, Camera camera, InteractionController controller) Player(bool mouseDevice = true)
        {
            var player = new GameObject("Player");
            var camera = new GameObject("PlayerCamera").AddComponent<Camera>();
            camera.transform.SetParent(player.transform);
            camera.transform.localPosition = new Vector3(0, 1.7f, 0);
            var controller = player.AddComponent<InteractionController>();
            if (mouseDevice) player.AddComponent<InteractionDeviceMouse>();
            return (player, camera, controller);
        }

        /// <summary>A cube primitive (box collider) with a component.</summary>
        protected static T Box<T>(string name, Vector3 position, float size = 1f) where T : Component
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = name;
            go.transform.position = position;
            go.transform.localScale = Vector3.one * size;
            return go.AddComponent<T>();
        }

        /// <summary>Grabs a knob at its up side and turns the hand about its pivot, in steps, as a drag does.</summary>
        protected static void Turn(IInteractive knob, float degrees, int steps = 3)
        {
            var pivot = knob.Transform.position;
            var up = knob.Transform.up;
            knob.StartInteraction(pivot + up, Quaternion.identity);
            for (var i = 1; i <= steps; i++)
                knob.Interact(pivot + Quaternion.AngleAxis(degrees * i / steps, knob.Transform.forward) * up, Quaternion.identity);
            knob.StopInteraction();
        }
    }
}
