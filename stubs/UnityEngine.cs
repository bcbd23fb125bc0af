// Stand-in for the Unity engine (a host program, not here): the members that src/ calls, and what the
// example needs to build a scene and run its frames. Not the engine; it plays its part for the scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public class Object {
    internal bool destroyed;
    public virtual string name { get; set; }

    // A destroyed object compares equal to null, as in the engine.
    static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
    public static bool operator ==(Object a, Object b) { return Alive(a) ? ReferenceEquals(a, b) : !Alive(b); }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public override bool Equals(object o) { return this == o as Object; }
    public override int GetHashCode() { return base.GetHashCode(); }
    public override string ToString() { return name + " (" + GetType().Name + ")"; }

    /// <summary>
    /// Unlike Unity, which clones the whole hierarchy with deep copies of fields, this copies only
    /// the object's own components other than Transform, field by field with references shared,
    /// adds no children, and throws for any Object but a GameObject.
    /// </summary>
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
        var source = (GameObject)original;
        var copy = new GameObject(source.name + "(Clone)");
        foreach (var c in source.components.Where(c => !(c is Transform))) {
            var clone = (Component)c.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
        }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    /// <summary>
    /// Unity delays destruction until after the current Update loop and destroys children too; here
    /// it happens at once, children stay, and a destroyed component is only flagged and stays on
    /// its GameObject.
    /// </summary>
    public static void Destroy(Object obj) {
        obj.destroyed = true;
        Engine.objects.Remove(obj as GameObject);
    }
}

public class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    public Transform transform { get; private set; }
    public bool activeSelf { get; private set; }

    public GameObject(string name) {
        this.name = name;
        activeSelf = true;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    /// <summary>
    /// Unlike Unity, which finds only active objects and accepts paths, this returns the first
    /// object of that name, active or not.
    /// </summary>
    public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(g => g.name == name); }
    /// <summary>
    /// Unity sends Awake and OnEnable as a component is added; here no message comes before Engine
    /// sends Start.
    /// </summary>
    public T AddComponent<T>() where T : Component, new() {
        var c = new T();
        c.gameObject = this;
        components.Add(c);
        return c;
    }
    public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
    public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    /// <summary>
    /// Only the flag changes; Unity also sends OnEnable or OnDisable.
    /// </summary>
    public void SetActive(bool value) { activeSelf = value; }
    public bool activeInHierarchy {
        get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
    public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    // The object first, then its children.
    public T GetComponentInChildren<T>() where T : Component {
        // Inactive children are searched too, unlike Unity's default.
        return GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }
}

public class MonoBehaviour : Component { }

public class TextMesh : Component {
    public string text;
}

public class Transform : Component {
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    internal readonly List<Transform> children = new List<Transform>();
    Transform parentTransform;

    public Transform parent {
        get { return parentTransform; }
        set {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = value;
            if (value != null) value.children.Add(this);
        }
    }
    public Vector3 position {
        get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
        set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
    }
    public Quaternion rotation {
        get { return parent == null ? localRotation : parent.rotation * localRotation; }
        set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
    }
    public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
    public Vector3 up { get { return rotation * Vector3.up; } }
    public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }
}

public enum ForceMode { Acceleration }

/// <summary>
/// No gravity or collisions, unlike a default Unity Rigidbody; only velocity and added acceleration
/// move it.
/// </summary>
public class Rigidbody : Component {
    public Vector3 velocity;
    internal Vector3 acceleration;
    public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    public void AddForce(Vector3 force, ForceMode mode) { acceleration += force; }
}

public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
    internal N.Vector3 n { get { return new N.Vector3(x, y, z); } }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.n + b.n); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.n - b.n); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.n); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.n * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.n / d); }
    public float magnitude { get { return n.Length(); } }
    public float sqrMagnitude { get { return n.LengthSquared(); } }
    public Vector3 normalized { get { return magnitude > 1e-5f ? this / magnitude : zero; } }
    public static float Dot(Vector3 a, Vector3 b) { return N.Vector3.Dot(a.n, b.n); }
    public static float Angle(Vector3 from, Vector3 to) {
        var d = Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
        return d < 1e-15 ? 0f : (float)(Math.Acos(Math.Clamp(Dot(from, to) / d, -1, 1)) * 180 / Math.PI);
    }
    // Turns the direction and interpolates the length.
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
        // Unlike Unity's, t is not clamped to 0..1.
        var turn = N.Quaternion.Slerp(N.Quaternion.Identity, Quaternion.FromToRotation(a, b).n, t);
        return new Vector3(N.Vector3.Transform(a.normalized.n, turn)) * (a.magnitude + (b.magnitude - a.magnitude) * t);
    }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
}

public struct Quaternion {
    public float x, y, z, w;
    internal Quaternion(N.Quaternion q) { x = q.X; y = q.Y; z = q.Z; w = q.W; }
    internal N.Quaternion n { get { return new N.Quaternion(x, y, z, w); } }
    const float Deg2Rad = (float)(Math.PI / 180);

    public static Quaternion identity { get { return new Quaternion(N.Quaternion.Identity); } }
    // a * b applies b first.
    public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.n * b.n); }
    public static Vector3 operator *(Quaternion q, Vector3 v) { return new Vector3(N.Vector3.Transform(v.n, q.n)); }
    public static Quaternion Inverse(Quaternion q) { return new Quaternion(N.Quaternion.Inverse(q.n)); }
    public static Quaternion AngleAxis(float angle, Vector3 axis) {
        return new Quaternion(N.Quaternion.CreateFromAxisAngle(axis.normalized.n, angle * Deg2Rad));
    }
    // Turns z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) {
        return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
    }
    public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
        var axis = N.Vector3.Cross(from.n, to.n);
        return new Quaternion(N.Quaternion.Normalize(new N.Quaternion(axis, from.magnitude * to.magnitude + Vector3.Dot(from, to))));
    }
    // Local z to forward, local y toward up.
    public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
        var f = forward.normalized.n;
        if (f == N.Vector3.Zero) return identity;
        var r = N.Vector3.Cross(up.n, f);
        if (r.LengthSquared() < 1e-12f) return FromToRotation(new Vector3(0, 0, 1), forward);
        r = N.Vector3.Normalize(r);
        var u = N.Vector3.Cross(f, r);
        return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(
            r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
    }
    public void ToAngleAxis(out float angle, out Vector3 axis) {
        angle = 2 * (float)Math.Acos(Math.Clamp(w, -1f, 1f)) / Deg2Rad;
        axis = new Vector3(N.Vector3.Normalize(new N.Vector3(x, y, z)));
    }
    // 0 to 360 each, for a turn of z, then x, then y.
    public Vector3 eulerAngles {
        get {
            var f = this * new Vector3(0, 0, 1);
            var r = this * new Vector3(1, 0, 0);
            var u = this * Vector3.up;
            return new Vector3(Degrees(Math.Asin(Math.Clamp(-f.y, -1, 1))), Degrees(Math.Atan2(f.x, f.z)), Degrees(Math.Atan2(r.y, u.y)));
        }
    }
    static float Degrees(double radians) {
        var d = (float)(radians / Deg2Rad) % 360 + 0f;
        return d < 0 ? d + 360 : d;
    }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
}

public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color red { get { return new Color(1, 0, 0, 1); } }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
}

public static class Mathf {
    public static float Sin(float f) { return (float)Math.Sin(f); }
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
}

public static class Time {
    public static float time { get; internal set; }
    /// <summary>
    /// Fixed at 0.02 s for every frame and physics step, where Unity's varies per frame.
    /// </summary>
    public static float deltaTime { get { return 0.02f; } }
}

public enum KeyCode { F, R }

// Answers from the state that the start sets for each frame.
public static class Input {
    public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    public static readonly HashSet<string> buttonsDown = new HashSet<string>();
    /// <summary>
    /// A name never set reads 0 or not pressed, where Unity throws for an axis or button that is
    /// not set up, and no smoothing applies.
    /// </summary>
    public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
    public static bool GetKey(KeyCode key) { return keys.Contains(key); }
    public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }
}

public static class Debug {
    public static void Log(object message) { Console.WriteLine(message); }
}

// The renderer's stand-in: a line is written to standard output.
public static class Gizmos {
    public static Color color;
    public static void DrawLine(Vector3 from, Vector3 to) { Console.WriteLine("Gizmo line " + from + " " + to + " " + color); }
}

// The scene and the frame loop, the engine's own part.
public static class Engine {
    public static readonly List<GameObject> objects = new List<GameObject>();
    static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

    public static void Frame(int physicsSteps = 1) {
        Send("Start");
        for (var i = 0; i < physicsSteps; i++) {
            Send("FixedUpdate");
            foreach (var body in objects.Where(g => g.activeInHierarchy).Select(g => g.rigidbody).Where(b => b != null).ToList()) {
                body.velocity += body.acceleration * Time.deltaTime;
                body.acceleration = Vector3.zero;
                body.position += body.velocity * Time.deltaTime;
            }
        }
        Send("Update");
        Send("LateUpdate");
        Time.time += Time.deltaTime;
    }

    // As the editor's scene view does, started or not.
    public static void DrawGizmos() {
        foreach (var b in Behaviours()) Call(b, "OnDrawGizmos");
    }

    public static void Clear() {
        objects.Clear();
        started.Clear();
        Time.time = 0f;
    }

    // Start once before a behaviour's first update; the others only after it.
    static void Send(string message) {
        foreach (var b in Behaviours()) {
            if (message == "Start" ? b.gameObject.activeInHierarchy && started.Add(b) : started.Contains(b)) Call(b, message);
        }
    }

    static List<MonoBehaviour> Behaviours() {
        return objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
    }

    // Only to a live object whose parents are active too, as it stands at the call.
    static void Call(MonoBehaviour b, string message) {
        if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
        var method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        if (method != null) method.Invoke(b, null);
    }
}
