using System;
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
    }
}
