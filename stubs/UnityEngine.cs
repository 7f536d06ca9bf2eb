// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering.HighDefinition,
// UnityEngine.SceneManagement): only the members the mod calls. The math is real; EngineLoop,
// Input and GUI are driven by the host part (the example in examples/Host or a test).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 up => new Vector2(0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 ProjectOnPlane(Vector3 v, Vector3 normal)
        {
            float sqr = Dot(normal, normal);
            return sqr < 1e-12f ? v : v - normal * (Dot(v, normal) / sqr);
        }
        public static float Angle(Vector3 from, Vector3 to)
        {
            float denominator = MathF.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (denominator < 1e-15f) return 0f;
            return MathF.Acos(Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f)) * Mathf.Rad2Deg;
        }
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis) => Angle(from, to) * (Dot(axis, Cross(from, to)) < 0 ? -1f : 1f);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            float la = a.magnitude, lb = b.magnitude;
            if (la < 1e-6f || lb < 1e-6f) return Lerp(a, b, t);
            Vector3 axis = Cross(a, b);
            float angle = Angle(a, b);
            if (axis.sqrMagnitude < 1e-12f)
            {
                if (angle < 90f) return Lerp(a, b, t);
                axis = Cross(a, MathF.Abs(a.normalized.x) < 0.9f ? right : up);
            }
            return Quaternion.AngleAxis(angle * t, axis) * a.normalized * Mathf.Lerp(la, lb, t);
        }
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public Quaternion normalized
        {
            get
            {
                float m = MathF.Sqrt(x * x + y * y + z * z + w * w);
                return m < 1e-6f ? identity : new Quaternion(x / m, y / m, z / m, w / m);
            }
        }
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = MathF.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, MathF.Cos(half));
        }
        // Unity's order: z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public void ToAngleAxis(out float angle, out Vector3 axis)
        {
            Quaternion q = w < 0 ? new Quaternion(-x, -y, -z, -w) : this;
            angle = 2f * MathF.Acos(Mathf.Clamp(q.w, -1f, 1f)) * Mathf.Rad2Deg;
            float s = MathF.Sqrt(MathF.Max(0f, 1f - q.w * q.w));
            axis = s < 1e-6f ? Vector3.right : new Vector3(q.x / s, q.y / s, q.z / s);
        }
        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 axis = Vector3.Cross(from, to);
            float angle = Vector3.Angle(from, to);
            if (axis.sqrMagnitude < 1e-12f)
            {
                if (angle < 90f) return identity;
                axis = Vector3.Cross(from, MathF.Abs(from.normalized.x) < 0.9f ? Vector3.right : Vector3.up);
            }
            return AngleAxis(angle, axis);
        }
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f.sqrMagnitude < 1e-12f) return identity;
            Vector3 r = Vector3.Cross(upwards, f).normalized;
            if (r.sqrMagnitude < 1e-12f) return FromToRotation(Vector3.forward, f);
            Vector3 u = Vector3.Cross(f, r);
            // Rotation matrix with columns r, u, f.
            float trace = r.x + u.y + f.z;
            Quaternion q;
            if (trace > 0)
            {
                float s = MathF.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            else if (r.x > u.y && r.x > f.z)
            {
                float s = MathF.Sqrt(1f + r.x - u.y - f.z) * 2f;
                q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            else if (u.y > f.z)
            {
                float s = MathF.Sqrt(1f + u.y - r.x - f.z) * 2f;
                q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            else
            {
                float s = MathF.Sqrt(1f + f.z - r.x - u.y) * 2f;
                q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
            }
            return q.normalized;
        }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
            float wa = 1f - t, wb = t;
            if (dot < 0.9995f)
            {
                float theta = MathF.Acos(dot);
                float sin = MathF.Sin(theta);
                wa = MathF.Sin((1f - t) * theta) / sin;
                wb = MathF.Sin(t * theta) / sin;
            }
            return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb).normalized;
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public static float Abs(float f) => MathF.Abs(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Atan(float f) => MathF.Atan(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
        public static float MoveTowards(float current, float target, float maxDelta) =>
            MathF.Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0, 0, 0, 1);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub; Unity reports the display's actual current
        /// resolution.
        /// </summary>
        public static Resolution currentResolution = new Resolution { width = 1920, height = 1080 };
    }

    public enum KeyCode { None, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

    /// <summary>The keys down in this frame, set by the host part before EngineLoop.RunFrame.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime stays at one sixtieth unless the host sets it, and time grows by it on each
        /// RunFrame; Unity measures both from real frame timing.
        /// </summary>
        public static float deltaTime = 1f / 60f;
        public static float time;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// Starts hidden and locked in this stub; in Unity the cursor starts visible with lockState
        /// None.
        /// </summary>
        public static bool visible;
        public static CursorLockMode lockState = CursorLockMode.Locked;
    }

    public enum Space { World, Self }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Object
    {
        public string name;
        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class Component : Object
    {
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs the coroutine through at once; what it yields is not waited for.
        public object StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator nested) StartCoroutine(nested);
            }
            // Gives null where Unity returns a Coroutine handle.
            return null;
        }

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
    }

    public class GameObject : Object
    {
        public GameObject(string name) { this.name = name; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { name = name };
            if (component is MonoBehaviour behaviour)
            {
                EngineLoop.Behaviours.Add(behaviour);
                behaviour.Send("Awake");
            }
            return component;
        }
    }

    /// <summary>
    /// One call is one engine frame: Start once, then Update, LateUpdate and OnGUI of every live
    /// MonoBehaviour. What the frame's GUI drew is left in GUI.Drawn.
    /// </summary>
    public static class EngineLoop
    {
        public static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();

        public static void RunFrame()
        {
            List<MonoBehaviour> live = Behaviours.ToList();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            live.ForEach(b => b.Send("Update"));
            live.ForEach(b => b.Send("LateUpdate"));
            // As in Unity, OnGUI runs once for the input event, which takes the queued clicks and
            // values, and once more to repaint, which is what Drawn keeps.
            GUI.BeginFrame();
            for (int pass = 0; pass < 2; pass++)
            {
                GUI.Drawn = new List<string>();
                foreach (MonoBehaviour behaviour in live)
                {
                    GUI.changed = false;
                    behaviour.Send("OnGUI");
                }
                GUI.EndPass();
            }
            Input.KeysDown.Clear();
            Time.time += Time.deltaTime;
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// position and localPosition are independent fields here, with no parent linking them as
        /// in Unity.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localPosition;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion turn = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
            rotation = relativeTo == Space.Self ? rotation * turn : turn * rotation;
        }
    }

    /// <summary>A body: position, rotation and velocities; forces change the velocities for a mass of 1.</summary>
    public class Rigidbody : Transform
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 torque;
        /// <summary>
        /// Not applied in this stub, so AddTorque can push angularVelocity past it; Unity's physics
        /// caps the spin at this value.
        /// </summary>
        public float maxAngularVelocity = 7f;
        public Transform transform => this;
        /// <summary>
        /// Force acts as Acceleration and Impulse acts as VelocityChange because the mass is fixed
        /// at 1; Unity divides Force and Impulse by the body's mass.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.deltaTime : force;
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? torque * Time.deltaTime : torque;
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction;
    }

    public class Collider : Component
    {
        public PhysicMaterial material;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    /// <summary>The world is a flat ground at y = 0.</summary>
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// layerMask is ignored here, and the ray can only hit the ground plane from above; Unity
        /// tests the ray against the scene's colliders on the masked layers.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir.y >= 0f || origin.y < 0f) return false;
            float distance = origin.y / -dir.y;
            if (distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = origin + dir * distance };
            return true;
        }
    }

    public class AssetBundleCreateRequest
    {
        public AssetBundle assetBundle;
    }

    public class AssetBundle : Object
    {
        /// <summary>
        /// Finishes at once in this stub, and any non-null bytes give a bundle; Unity loads
        /// asynchronously and gives a null bundle for invalid data.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) =>
            new AssetBundleCreateRequest { assetBundle = binary == null ? null : new AssetBundle() };

        /// <summary>
        /// Always yields a new HDRenderPipelineAsset named after the request, whatever the name;
        /// Unity returns null for an asset the bundle lacks.
        /// </summary>
        public Object LoadAsset(string name) => new Rendering.HighDefinition.HDRenderPipelineAsset { name = name };

        /// <summary>
        /// Does nothing here; Unity frees the bundle and, when the argument is true, the objects
        /// loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class QualitySettings
    {
        public static Rendering.RenderPipelineAsset renderPipeline;
    }

    public class GUILayoutOption
    {
    }

    /// <summary>
    /// IMGUI: each control adds a line to Drawn. A click or a value queued by the host part for a
    /// label (matched without &lt;b&gt; tags) is taken by the first such control in the next frame and
    /// sets changed.
    /// </summary>
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color backgroundColor;
        public static bool changed;
        public static List<string> Drawn = new List<string>();
        static readonly Dictionary<string, string> queued = new Dictionary<string, string>();
        static Dictionary<string, string> pending = new Dictionary<string, string>();
        static readonly Dictionary<string, int> seen = new Dictionary<string, int>();

        public static void Click(string label) => queued[label] = null;
        public static void Set(string label, string value) => queued[label] = value;

        internal static void BeginFrame()
        {
            pending = new Dictionary<string, string>(queued);
            queued.Clear();
        }

        internal static void EndPass()
        {
            pending.Clear();
            seen.Clear();
        }

        public static string Plain(string text) => text.Replace("<b>", "").Replace("</b>", "");

        /// <summary>
        /// Takes what the host queued for this label, if anything, and sets changed. The second
        /// control of a frame with the same label is "LABEL#2", and so on.
        /// </summary>
        public static bool Take(string label, out string value)
        {
            string plain = Plain(label);
            int n = seen[plain] = seen.GetValueOrDefault(plain) + 1;
            if (!pending.Remove($"{plain}#{n}", out value) && !(n == 1 && pending.Remove(plain, out value))) return false;
            changed = true;
            return true;
        }

        /// <summary>
        /// Does nothing here; in Unity it lets the user drag the window.
        /// </summary>
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        /// <summary>
        /// Ignores the layout options and returns screenRect unchanged; Unity returns the rect that
        /// the layout gave the window.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            GUI.Drawn.Add($"== {GUI.Plain(text)} ==");
            func(id);
            return screenRect;
        }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Drawn.Add(GUI.Plain(text));

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Drawn.Add($"[{GUI.Plain(text)}]");
            return GUI.Take(text, out _);
        }

        /// <summary>
        /// Layout groups do nothing in this stub; Unity arranges the controls between the Begin and
        /// End calls.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }
}

namespace UnityEngine.Rendering
{
    public class RenderPipelineAsset : Object { }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public class HDRenderPipelineAsset : RenderPipelineAsset { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
