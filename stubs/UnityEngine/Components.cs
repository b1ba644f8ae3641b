// A plain stand-in for the Unity engine (its 4.x API), not Unity itself: physics, rendering, sound,
// input, time and level loading keep their state; nothing is drawn or heard, and what a player would
// see or hear prints one line.
using System;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine;

public enum ForceMode { Force, Impulse }

public enum FilterMode { Point, Bilinear }

public class Rigidbody : Component
{
    public float mass = 1, drag;
    public Vector3 velocity, angularVelocity;
    public bool isKinematic;
    Vector3 force;

    public void AddForce(Vector3 f) => force += f;

    public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) =>
        angularVelocity += torque / mass * (mode == ForceMode.Impulse ? 1 : Time.deltaTime);

    // One fixed step: forces (a ConstantForce's too) and drag change the velocity, which moves and
    // turns the body unless it is kinematic.
    internal void Step()
    {
        var constant = GetComponent<ConstantForce>();
        if (constant) force += transform.rotation * constant.relativeForce;
        float dt = Time.deltaTime, spin = angularVelocity.magnitude * dt;
        if (!isKinematic)
        {
            velocity = (velocity + force / mass * dt) * Math.Max(0, 1 - drag * dt);
            transform.position += velocity * dt;
            if (spin > 0)
                transform.rotation = new Quaternion(N.Quaternion.CreateFromAxisAngle(angularVelocity.normalized.v, spin)) * transform.rotation;
        }
        force = Vector3.zero;
    }
}

// Pushes its Rigidbody each step; relativeForce is along the body's rotation.
public class ConstantForce : Component
{
    public Vector3 relativeForce;
}

public class Collider : Component
{
    public bool enabled = true;
}

public class SphereCollider : Collider
{
    public float radius = .5f;
}

public class Collision
{
    public GameObject gameObject;
}

public static class Physics
{
    static readonly HashSet<(Collider, Collider)> ignored = new();
    static HashSet<(Collider, Collider)> touching = new();

    public static void IgnoreCollision(Collider a, Collider b)
    {
        ignored.Add((a, b));
        ignored.Add((b, a));
    }

    // Moves the bodies, then sends OnCollisionEnter to both sides of each pair of enabled sphere
    // colliders on active objects that has begun to overlap.
    internal static void Step(GameObject[] live)
    {
        foreach (var body in live.Select(g => g.rigidbody)) if (body) body.Step();
        var colliders = live.SelectMany(g => g.components.OfType<SphereCollider>()).Where(c => c.enabled).ToArray();
        var at = colliders.Select(c => c.transform.position).ToArray();
        var size = colliders.Select(c => c.radius * MaxAbs(c.transform.lossyScale)).ToArray();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Length; i++)
            for (int j = i + 1; j < colliders.Length; j++)
            {
                var pair = (colliders[i], colliders[j]);
                if (ignored.Contains(pair) || (at[i] - at[j]).magnitude > size[i] + size[j]) continue;
                now.Add(pair);
                if (touching.Contains(pair)) continue;
                Engine.Send(colliders[i].gameObject, "OnCollisionEnter", new Collision { gameObject = colliders[j].gameObject });
                Engine.Send(colliders[j].gameObject, "OnCollisionEnter", new Collision { gameObject = colliders[i].gameObject });
            }
        touching = now;
    }

    static float MaxAbs(Vector3 s) => Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
}

public class Camera : Behaviour
{
    public bool orthographic;
    public float orthographicSize = 5, aspect = 1.333f;
    public Color backgroundColor;
    public RenderTexture targetTexture;

    // The first enabled camera tagged MainCamera.
    public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.camera && g.camera.enabled)
        .Select(g => g.camera).FirstOrDefault();
}

public class Renderer : Component
{
    public bool enabled = true;
    public Material sharedMaterial;
    bool ownMaterial;

    // The first read makes this renderer's own copy of the shared material.
    public Material material
    {
        get
        {
            if (!ownMaterial && sharedMaterial) sharedMaterial = new Material(sharedMaterial);
            ownMaterial = true;
            return sharedMaterial;
        }
        set
        {
            sharedMaterial = value;
            ownMaterial = true;
        }
    }
}

public class MeshRenderer : Renderer { }

public class LineRenderer : Renderer { }

public class Shader : Object
{
    public static Shader Find(string name) => new Shader { name = name };
}

public class Material : Object
{
    public Shader shader;
    public Color color = Color.white;
    public Texture mainTexture;

    public Material(Shader shader) { this.shader = shader; }

    public Material(Material source)
    {
        shader = source.shader;
        color = source.color;
        mainTexture = source.mainTexture;
    }
}

public class Texture : Object
{
    public int width, height;
    public FilterMode filterMode = FilterMode.Bilinear;
}

public class RenderTexture : Texture
{
    public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
}

public class Mesh : Object
{
    public Vector3[] vertices;
    public int[] triangles;
    public Vector2[] uv;
}

public class MeshFilter : Component
{
    public Mesh mesh;
}

public class TextMesh : Component
{
    public string text = "";
}

public class Animator : Behaviour
{
    public void Play(string stateName) => Debug.Log(name + " plays \"" + stateName + "\"");
}

public class AudioSource : Behaviour
{
    public void Play() => Debug.Log(name + " plays its sound");
}

public static class Gizmos
{
    public static Matrix4x4 matrix = Matrix4x4.identity;
    public static Color color = Color.white;

    public static void DrawWireSphere(Vector3 center, float radius) =>
        Debug.Log($"gizmo: wire sphere at {matrix.MultiplyPoint(center)} radius {radius}, {color}");

    public static void DrawRay(Vector3 from, Vector3 direction) =>
        Debug.Log($"gizmo: ray from {matrix.MultiplyPoint(from)} along {matrix.MultiplyVector(direction)}, {color}");
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

// The host sets the axes and anyKeyDown; anyKeyDown lasts one frame.
public static class Input
{
    public static readonly Dictionary<string, float> axes = new();
    public static bool anyKeyDown;

    public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
    public static float GetAxisRaw(string axisName) => GetAxis(axisName);
}

public static class Time
{
    public static float time;
    public static readonly float deltaTime = 1 / 60f;
}

// The level loads at the end of the frame.
public static class Application
{
    public static void LoadLevel(int index) => Engine.levelToLoad = index;
    public static void LoadLevel(string name) => Engine.levelToLoad = name;
}
