// A plain stand-in for the Unity engine (its 4.x API), not Unity itself: the object model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    public virtual string name { get; set; }

    // False once destroyed, as in Unity.
    public static implicit operator bool(Object o) => o != null && !o.destroyed;

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
        Engine.Instantiate(original, position, rotation);

    // Acts at the end of the frame.
    public static void Destroy(Object o) => Engine.destroyQueue.Add(o);

    public static void DestroyImmediate(Object o) => Engine.Remove(o);
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();

    public string tag = "Untagged";

    public GameObject(string name = "New Game Object")
    {
        this.name = name;
        transform = (Transform)Add(typeof(Transform));
        Engine.objects.Add(this);
    }

    public Transform transform { get; }
    public GameObject gameObject => this;
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
    /// <summary>
    /// Only the flag changes in this stub; Unity also sends OnEnable or OnDisable when an object's
    /// active state changes.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public Rigidbody rigidbody => GetComponent<Rigidbody>();
    public Collider collider => GetComponent<Collider>();
    public Camera camera => GetComponent<Camera>();
    public Renderer renderer => GetComponent<Renderer>();
    public AudioSource audio => GetComponent<AudioSource>();

    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(r.type) == null) Add(r.type);
        return Add(type);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    internal Component Add(Type type)
    {
        var c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
    public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
    /// <summary>
    /// Inactive children are searched too in this stub, unlike Unity, whose GetComponentInChildren
    /// and GetComponentsInChildren skip inactive objects by default.
    /// </summary>
    public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();

    // This object's components of type T, then its children's, depth first.
    public T[] GetComponentsInChildren<T>() where T : Component =>
        components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public Rigidbody rigidbody => gameObject.rigidbody;
    public Collider collider => gameObject.collider;
    public Camera camera => gameObject.camera;
    public Renderer renderer => gameObject.renderer;
    public AudioSource audio => gameObject.audio;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() where T : Component => gameObject.GetComponentsInChildren<T>();
}

public class Behaviour : Component
{
    /// <summary>
    /// A plain field in this stub, so setting it sends no OnEnable or OnDisable, as Unity's enabled
    /// property does.
    /// </summary>
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    // Runs the routine to its first yield at once.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var c = new Coroutine { owner = this, routine = routine };
        Engine.coroutines.Add(c);
        c.Step();
        return c;
    }
}

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal bool done;
    object wait;
    float until;
    int frame;

    internal void Step()
    {
        done = !routine.MoveNext();
        wait = routine.Current;
        frame = Engine.frame;
        if (wait is WaitForSeconds w) until = Time.time + w.seconds;
    }

    // A Coroutine waits until it has finished, WaitForSeconds waits game time, anything else one frame.
    internal bool Ready => wait is Coroutine c ? c.done : wait is WaitForSeconds ? Time.time >= until : Engine.frame > frame;
}

public sealed class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class SerializeField : Attribute { }

public sealed class HideInInspector : Attribute { }

public sealed class ContextMenu : Attribute
{
    public readonly string menuItem;
    public ContextMenu(string itemName) { menuItem = itemName; }
}

public sealed class RequireComponent : Attribute
{
    public readonly Type type;
    public RequireComponent(Type requiredComponent) { type = requiredComponent; }
}
