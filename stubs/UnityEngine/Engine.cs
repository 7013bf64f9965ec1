// Stand-in for Unity's engine services (host stand-in, see README.md): Debug, Time, Input, the
// camera and the plain holders for what Unity would draw (lights, renderers, lines, animators).
// Nothing is drawn: the values given are kept so that they can be read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 direction) { }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        None, Space, Return, Escape, Tab, C, F1, F2, F3, F4
    }

    public static class GUIUtility
    {
        public static int hotControl => 0;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        internal static void EndFrame()
        {
            keysDown.Clear();
            Array.Clear(down);
            Array.Clear(up);
        }

        internal static void Clear()
        {
            EndFrame();
            Array.Clear(held);
            mousePosition = Vector3.zero;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The stand-in's fixed screen in pixels.</summary>
        internal const float ScreenWidth = 1280, ScreenHeight = 720;

        public float fieldOfView { get; set; } = 60f;

        public static Camera main => Scene.Live<Camera>().FirstOrDefault(c => c.enabled);

        public Ray ScreenPointToRay(Vector3 position)
        {
            var tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            var x = (position.x / ScreenWidth * 2 - 1) * tan * ScreenWidth / ScreenHeight;
            var y = (position.y / ScreenHeight * 2 - 1) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1f;
        public static float reflectionIntensity { get; set; } = 1f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var value) ? value : Color.black;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public float widthMultiplier { get; set; }

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Animator : Behaviour
    {
        /// <summary>Every trigger name set, in order.</summary>
        public List<string> TriggersSet { get; } = new List<string>();
        public void SetTrigger(string name) => TriggersSet.Add(name);
    }

    public class LODGroup : Component { }
}
