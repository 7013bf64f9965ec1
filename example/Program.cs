// The start: builds one scene in code, as a Unity scene joins the parts, and runs the host's frames
// on typed input, one command a line: mouse X Y | press B | release B | key NAME | frames N.
using System;
using System.Collections.Generic;
using GalteRia.Interaction;
using GalteRia.MarineParts;
using UnityEngine;
using ValueType = GalteRia.Interaction.ValueType;

static class Program
{
    static Rigidbody boat;
    static DieselEngineController engine;
    static RudderController rudder;
    static CompassController compass;
    static Light sunLight;
    static FireLight lamp;
    static FireLightController buoy;
    static GameObject player;

    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        var component = go.AddComponent<T>();
        foreach (var (field, value) in fields) Host.Set(component, field, value);
        return component;
    }

    static GameObject Part(string name, Transform parent, Vector3 localPosition, PrimitiveType? shape = null, Vector3? scale = null)
    {
        var go = shape is null ? new GameObject(name) : GameObject.CreatePrimitive(shape.Value);
        go.name = name;
        go.transform.SetParent(parent);
        go.transform.localPosition = localPosition;
        go.transform.localScale = scale ?? Vector3.one;
        return go;
    }

    static RotateableTriggerMarker Marker(float value, string low2High, string high2Low) =>
        new RotateableTriggerMarker { Name = low2High, Value = value, Low2HighEventName = low2High, High2LowEventName = high2Low };

    static RotateableInteractive2 Control(string name, Vector3 localPosition, ValueType valueType, params RotateableTriggerMarker[] markers) =>
        Add<RotateableInteractive2>(Part(name, boat.transform, localPosition, PrimitiveType.Cube, new Vector3(0.4f, 0.4f, 0.05f)),
            ("ValueType", valueType), ("Trigger", new List<RotateableTriggerMarker>(markers)));

    static void Build()
    {
        var water = GameObject.CreatePrimitive(PrimitiveType.Cube);
        water.name = "Water";
        water.transform.position = new Vector3(0, -0.05f, 0);
        water.transform.localScale = new Vector3(1000, 0.1f, 1000);

        // The boat: its deck is the collider the player stands on.
        var hull = new GameObject("Boat");
        boat = hull.AddComponent<Rigidbody>();
        boat.mass = 2000f;
        hull.AddComponent<Transporter>();
        var deck = hull.AddComponent<BoxCollider>();
        deck.center = new Vector3(0, 0.25f, 0);
        deck.size = new Vector3(3, 0.5f, 8);
        engine = hull.AddComponent<DieselEngineController>();

        var key = Control("KeySwitch", new Vector3(-0.6f, 2f, -0.5f), ValueType.ABSOLUTE, Marker(30, "StartEngine", "StopEngine"));
        var lever = Control("GearLever", new Vector3(0, 2f, -0.5f), ValueType.SPLITTED_NORMALIZED,
            Marker(0.2f, "ForwardGear", "IdleGear"), Marker(-0.2f, "IdleGear", "ReverseGear"));
        var wheel = Control("Wheel", new Vector3(0.6f, 2f, -0.5f), ValueType.SPLITTED_NORMALIZED);
        Add<StartStopController>(key.gameObject, ("dieselEngine", engine), ("triggerEventProvider", key));
        Add<EngineGearController>(lever.gameObject, ("dieselEngine", engine), ("triggerEventProvider", lever));
        Add<EngineSpeedController>(lever.gameObject, ("dieselEngine", engine), ("engineSpeed", lever));

        var propeller = Add<PropellerController>(hull, ("dieselEngine", engine), ("BoatRigidbody", boat),
            ("EngineForcePoint", Part("EngineForcePoint", hull.transform, new Vector3(0, 0, -4)).transform),
            ("PropellerTransform", Part("Propeller", hull.transform, new Vector3(0, -0.3f, -4)).transform));
        rudder = Add<RudderController>(hull, ("rudder", wheel), ("BoatRigidbody", boat), ("Propeller", propeller),
            ("RudderForcePoint", Part("RudderForcePoint", hull.transform, new Vector3(0, 0, -4)).transform),
            ("RudderTransform", Part("Rudder", hull.transform, new Vector3(0, -0.3f, -4.2f)).transform));
        var counter = Part("RevolutionCounter", hull.transform, new Vector3(-0.3f, 1.8f, -0.45f));
        Add<RevolutionCounterController>(counter, ("dieselEngine", engine), ("Needles", new[] { Part("Needle", counter.transform, Vector3.zero).transform }));
        compass = Add<CompassController>(Part("CompassRose", hull.transform, new Vector3(0.3f, 1.8f, -0.45f)), ("LearpSpeed", 1f));
        var smoke = Part("Exhaust", hull.transform, new Vector3(0, 1.5f, -3.5f)).AddComponent<ParticleSystem>();
        Add<ExhaustController>(smoke.gameObject, ("dieselEngine", engine), ("ExhaustParticleSystem", smoke), ("GradientFactor", 1f));

        // The player on the deck, behind the controls.
        player = new GameObject("Player");
        player.transform.position = new Vector3(0, 0.5f, -2);
        var camera = Part("PlayerCamera", player.transform, new Vector3(0, 1.7f, 0)).AddComponent<Camera>();
        var controller = player.AddComponent<InteractionController>();
        player.AddComponent<InteractionDeviceMouse>();
        var arcPrefab = Host.Prefab("Arc");
        arcPrefab.transform.localRotation = Quaternion.Euler(0, 180, 0);
        Add<ArcGenerator>(arcPrefab, ("PlayerFire", arcPrefab.AddComponent<PlayerFire>()), ("SightLine", arcPrefab.AddComponent<LineRenderer>()));
        controller.LocomotionBehavior = Add<LocomotionArcBehavior>(player, ("ArcGeneratorPrefab", arcPrefab));
        Add<IsTransportable>(player, ("PositionOffset", new Vector3(0, 0.5f, 0)));
        Add<HandController>(Part("Hand", camera.transform, new Vector3(0.2f, -0.2f, 0.4f)), ("InteractionController", controller));

        // A buoy with a very quick light, and the sun walking over the sky.
        buoy = Add<FireLightController>(new GameObject("Buoy"), ("FeuerArt_X", FireLightType.VQ), ("Wiederkehr", 1f));
        buoy.transform.position = new Vector3(10, 0, 30);
        lamp = Add<FireLight>(Part("Lamp", buoy.transform, new Vector3(0, 2, 0), PrimitiveType.Sphere), ("FireLightController", buoy));
        var sun = new GameObject("Sun");
        sun.transform.position = new Vector3(0, 30, -100);
        sunLight = sun.AddComponent<Light>();
        Add<Sun>(sun, ("SunLight", sunLight), ("RotationAxis", Vector3.left), ("Speed", 5f));
    }

    static string Status()
    {
        var p = boat.transform.position;
        return $"boat ({p.x:F2}, {p.y:F2}, {p.z:F2}) course {compass.Course % 360:F1} | engine {engine.EngineSpeed:F0} rpm | gear {engine.GearSpeed:F0}"
            + $" | rudder {rudder.CurrentRudderAngle:F1} | sun {sunLight.intensity:F2} | buoy {(buoy.IsNight ? "night" : "day")} lamp {(lamp.IsOn ? "on" : "off")} | player {player.transform.position}";
    }

    static void Main()
    {
        // The scripts' log (Debug.Log) goes to standard error, the status lines to standard output.
        var output = Console.Out;
        Console.SetOut(Console.Error);
        Host.Load(Build);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            try
            {
                switch (words[0])
                {
                    case "mouse": Host.Mouse(float.Parse(words[1]), float.Parse(words[2])); break;
                    case "press": Host.Press(int.Parse(words[1])); break;
                    case "release": Host.Release(int.Parse(words[1])); break;
                    case "key": Host.Key(Enum.Parse<KeyCode>(words[1], true)); break;
                    case "frames":
                        Host.Frames(int.Parse(words[1]));
                        output.WriteLine(Status());
                        break;
                    default: output.WriteLine($"unknown command: {words[0]}"); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                output.WriteLine($"cannot read \"{line}\": mouse X Y | press B | release B | key NAME | frames N");
            }
        }
    }
}
