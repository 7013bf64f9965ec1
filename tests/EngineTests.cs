using GalteRia.MarineParts;
using UnityEngine;
using Xunit;

namespace GalteRia.Tests
{
    public class EngineTests : HostTest
    {
        [Fact]
        public void J1_DieselEngine_ClimbsToIdleAndMax_GearsScale_StopFallsToZero()
        {
            IDieselEngine engine = null;
            Host.Load(() => engine = new GameObject("Engine").AddComponent<DieselEngineController>());

            engine.StartEngine();
            Host.Frame();
            // One step closes (1 - Inertia) = 20 % of the gap from 0 RPM toward idle.
            Assert.Equal(180f, engine.EngineSpeed, 1f);
            Host.Frames(100);
            Assert.Equal(900f, engine.EngineSpeed, 1f);
            Assert.Equal(0f, engine.GearSpeed);

            engine.Throttle = 1;
            engine.GearForward();
            Host.Frame();
            Assert.True(engine.ThrottleChangedGradient > 0);
            Host.Frames(100);
            Assert.Equal(3500f, engine.EngineSpeed, 1f);
            Assert.Equal(0.9f * 3500f, engine.GearSpeed, 1f);
            Assert.Equal(6000f * 3500f / 2, engine.ExhaustFlow, 100f);
            Assert.Equal(1f, engine.NormalizedExhaustFlow, 3);
            Assert.Equal(0f, engine.ThrottleChangedGradient, 3);

            engine.GearReverse();
            Host.Frame();
            Assert.Equal(-0.6f * engine.EngineSpeed, engine.GearSpeed, 1f);
            engine.GearNeutral();
            Host.Frame();
            Assert.Equal(0f, engine.GearSpeed);

            engine.StopEngine();
            Host.Frames(30);
            Assert.Equal(0f, engine.EngineSpeed);
        }
    }
}
