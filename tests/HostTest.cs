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
