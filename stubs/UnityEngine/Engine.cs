// A plain stand-in for the Unity engine, not Unity itself: its scene, frame loop and Instantiate, and
// the small part (scenes, frames, prefabs, gizmos) that the host and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    // The scene's live objects, in creation order.
    public static readonly List<GameObject> objects = new();
    // The scenes by build index, each a name and what builds it.
    public static readonly List<(string name, Action build)> scenes = new();
    public static string sceneName;
    public static int frame;

    internal static readonly List<Object> destroyQueue = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static object levelToLoad;
    static readonly Dictionary<(Type, string), MethodInfo> messages = new();
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // Every scene object goes, then the scene of that index or name is built.
    public static void Load(object level)
    {
        foreach (var g in objects.ToArray()) Remove(g);
        int index = level is int i ? i : scenes.FindIndex(s => s.name == (string)level);
        sceneName = scenes[index].name;
        destroyQueue.Clear();
        levelToLoad = null;
        Debug.Log("level " + index + " \"" + sceneName + "\" loaded");
        scenes[index].build();
    }

    // An asset: never started, updated or collided; Instantiate makes live copies of it.
    public static GameObject Prefab(GameObject g)
    {
        foreach (var t in g.GetComponentsInChildren<Transform>()) objects.Remove(t.gameObject);
        return g;
    }

    public static void Run(int frames)
    {
        for (int n = 0; n < frames; n++) Step();
    }

    static void Step()
    {
        frame++;
        Time.time = frame * Time.deltaTime;
        var fresh = Behaviours().Where(b => !b.started).ToList();
        fresh.ForEach(b => Call(b, "Awake"));
        foreach (var b in fresh)
        {
            b.started = true;
            if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
        }
        Physics.Step(objects.Where(g => g.activeInHierarchy).ToArray());
        foreach (var b in Behaviours().Where(b => b.started)) Call(b, "Update");
        foreach (var c in coroutines.ToArray()) if (!c.done && c.owner && c.Ready) c.Step();
        coroutines.RemoveAll(c => c.done || !c.owner);
        Input.anyKeyDown = false;
        foreach (var o in destroyQueue.ToArray()) Remove(o);
        destroyQueue.Clear();
        if (levelToLoad != null) Load(levelToLoad);
    }

    public static void DrawGizmos()
    {
        foreach (var b in objects.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>()))
        {
            Gizmos.matrix = Matrix4x4.identity;
            Gizmos.color = Color.white;
            Call(b, "OnDrawGizmos");
        }
    }

    // The enabled behaviours of the active objects, as the pass reaches them.
    static IEnumerable<MonoBehaviour> Behaviours() => objects.ToArray().Where(g => g.activeInHierarchy)
        .SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray()).Where(b => b && b.enabled);

    internal static void Send(GameObject g, string message, object argument)
    {
        foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) Call(b, message, argument);
    }

    // A message is any method of that name, whatever its access.
    static object Call(MonoBehaviour b, string message, params object[] arguments)
    {
        var key = (b.GetType(), message);
        if (!messages.TryGetValue(key, out var method)) messages[key] = method = key.Item1.GetMethod(message, Members);
        return method?.Invoke(b, arguments);
    }

    // A GameObject goes with its children; a component alone, its coroutines stopping.
    internal static void Remove(Object o)
    {
        if (!o) return;
        o.destroyed = true;
        if (o is GameObject g)
        {
            foreach (var c in g.components) c.destroyed = true;
            foreach (var child in g.transform.children.ToArray()) Remove(child.gameObject);
            g.transform.parent?.children.Remove(g.transform);
            objects.Remove(g);
        }
        else if (o is Component c) c.gameObject.components.Remove(c);
    }

    // Copies the whole hierarchy with its components' serialized fields; references into the
    // original hierarchy point at the copy's own objects. Returns the copy as the type passed in.
    internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<Object, Object>();
        var root = original as GameObject ?? ((Component)original).gameObject;
        var copy = Copy(root.transform, null, map);
        foreach (var pair in map)
            for (var type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(Members | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
        copy.name = root.name + "(Clone)";
        copy.position = position;
        copy.rotation = rotation;
        return map[original];
    }

    static Transform Copy(Transform t, Transform parent, Dictionary<Object, Object> map)
    {
        var g = new GameObject(t.name);
        g.SetActive(t.gameObject.activeSelf);
        g.transform.parent = parent;
        map[t.gameObject] = g;
        map[t] = g.transform;
        foreach (var c in t.gameObject.components) if (c != t) map[c] = g.Add(c.GetType());
        foreach (var child in t.children) Copy(child, g.transform, map);
        return g.transform;
    }

    static object Remap(object value, Dictionary<Object, Object> map)
    {
        if (value is Object o && map.TryGetValue(o, out var copy)) return copy;
        if (!(value is Object[] array)) return value;
        var copies = (Array)array.Clone();
        for (int i = 0; i < array.Length; i++) copies.SetValue(Remap(array[i], map), i);
        return copies;
    }
}
