// Stand-in for the Unity engine (not rebuilt): Time, Input, KeyCode, Touch, Screen, Application, Camera, Canvas, CanvasGroup,
// Renderer, Material, Sprite, ParticleSystem, RenderSettings, Gizmos (editor drawing: nothing happens).
using System.Collections.Generic;

namespace UnityEngine
{
    // Set by EngineHost.Step; timeScale by the game (0 pauses scaled time).
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode
    {
        J = 106
    }

    public struct Touch
    {
        public Vector2 position;
    }

    // What the player does, set by the host: axes, key presses (down for the next frame only), touches, tilt.
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static List<Touch> HostTouches = new List<Touch>();
        public static Vector3 HostAcceleration;

        public static void HostSetAxis(string name, float value) => axes[name] = value;
        public static void HostPressKey(KeyCode key) => down.Add(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static int touchCount => HostTouches.Count;
        public static Touch GetTouch(int index) => HostTouches[index];
        public static Vector3 acceleration => HostAcceleration;
        internal static void EndFrame() => down.Clear();
        internal static void HostReset() { axes.Clear(); down.Clear(); HostTouches = new List<Touch>(); HostAcceleration = Vector3.zero; }
    }

    // Set by the host; EngineHost.Reset restores 1080x1920 at dpi 0.
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; }
    }

    public static class Application
    {
        public static bool isMobilePlatform { get; set; }
    }

    // Camera.main: the first active camera of the scene.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var c in EngineHost.Components)
                    if (c is Camera cam && cam.go.activeInHierarchy && !cam.destroyed) return cam;
                return null;
            }
        }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }

    public class Material : Object
    {
        public Material() { name = "Material"; }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }
    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public float startSize = 1;
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
