// Stand-in for the Unity engine (UnityEngine): values, input, time and the plain components the scripts touch.
// Not Unity's code: only the members that the Robot Breakdown scripts and the example call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public record struct Quaternion(Vector3 eulerAngles)
    {
        public static Quaternion identity => default;
        public static Quaternion Euler(Vector3 euler) => new Quaternion(euler);
        /// <summary>
        /// A zero vector gives NaN angles here, where Unity returns the identity rotation.
        /// </summary>
        public static Quaternion LookRotation(Vector3 f) =>
            new Quaternion(new Vector3(-MathF.Asin(f.y / f.magnitude) * 180 / MathF.PI, MathF.Atan2(f.x, f.z) * 180 / MathF.PI, 0));
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    // A fixed time step of 1/64 s a frame, so that runs repeat.
    public static class Time
    {
        public static float deltaTime => 1f / 64;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        static bool held, released;
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// The button number is ignored, so every button reads the same state, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonUp(int button) => released;

        // The host presses or lets go; the release shows for one frame.
        public static void SetMouseButton(bool down)
        {
            released = held && !down;
            held = down;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class HideInInspectorAttribute : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public int order;
        public HeaderAttribute(string header) { }
    }

    public class Material : Object { }
    public class Sprite : Object { }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    // A plain fixed mapping: 100 screen pixels a world unit, the screen's z is the world's.
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x / 100, p.y / 100, p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x * 100, p.y * 100, p.z);
    }

    public class Animator : Behaviour
    {
        public string lastTrigger { get; private set; }
        /// <summary>
        /// Only records the name; no animation state changes, unlike Unity's Animator.
        /// </summary>
        public void SetTrigger(string name) => lastTrigger = name;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true for good here, while in Unity it turns false once the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        List<Action> calls = new List<Action>();
        public void AddListener(Action call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(c => c());
    }

    public class UnityEvent<T>
    {
        List<Action<T>> calls = new List<Action<T>>();
        public void AddListener(Action<T> call) => calls.Add(call);
        public void Invoke(T arg) => calls.ToList().ForEach(c => c(arg));
    }
}
