// The headless host: it does Unity's part for the scripts of src/ on the engine stand-in. It builds the
// Title and Game scenes from their real components (the editor's scene files are not in this
// repository), reads input and time from standard input, and prints the scene as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Instance members of any access, so Set reaches private serialized fields and RunContextMenu
    /// reaches private menu methods; a private field declared in a base class is still not found
    /// through the derived type.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Scenes are registered before Load(0) builds the first one, Title; then each line of standard
    /// input is one command, until input ends.
    /// </summary>
    public static void Main()
    {
        Register();
        Engine.Load(0);
        for (string line; (line = Console.ReadLine()) != null;) Command(line.Trim());
    }

    public static void Register()
    {
        // A second call returns here, so the list keeps exactly two entries and their build
        // indices stay put.
        if (Engine.scenes.Count > 0) return;
        // The order sets the build indices: Title is 0 and "Game Scene" is 1, which Load(0) and
        // any load by index rely on.
        Engine.scenes.Add(("Title", BuildTitle));
        Engine.scenes.Add(("Game Scene", BuildGame));
    }

    public static void Command(string line)
    {
        // "Horizontal=0.5" splits into two parts and sets that axis to 0.5, and float.Parse throws
        // on a value it cannot read; a line with two '=' signs falls through to the later checks.
        // A bare number such as 60 runs that many frames, while "key" only raises anyKeyDown,
        // which the engine clears after the next frame it runs.
        string[] axis = line.Split('=');
        if (axis.Length == 2) Input.axes[axis[0].Trim()] = float.Parse(axis[1]);
        else if (line == "key") Input.anyKeyDown = true;
        else if (int.TryParse(line, out int frames)) Engine.Run(frames);
        else if (line == "dump") Dump();
        else if (line == "gizmos") Engine.DrawGizmos();
        else if (line != "") Console.WriteLine("? Axis=value, key, a number of frames, dump or gizmos");
    }

    static void BuildTitle()
    {
        MainCamera(10);
        new GameObject("Title").AddComponent<Title>();
    }

    static void BuildGame()
    {
        Camera camera = MainCamera(14);
        camera.gameObject.AddComponent<CameraController>();
        // The menu item runs right after the component is added, before any frame; First throws if
        // no method carries that item.
        RunContextMenu(camera.gameObject.AddComponent<Pixelizer>(), "Clear and Rebuild");

        // The bullet is made a prefab, out of the live scene, before the ships get its Bullet
        // component; Instantiate on such a component copies its whole object and returns the
        // copy's Bullet.
        var bullet = new GameObject("Bullet");
        bullet.AddComponent<SphereCollider>().radius = .2f;
        Set(bullet.AddComponent<Bullet>(), "destructionEffect", Effect("Bullet Hit"), "sqrMagToDieAt", 30 * 30f);
        Engine.Prefab(bullet);

        // Player 0 starts at x -3 and player 1 at x 3; the muzzles sit .4 to either side and .8
        // ahead, and the laser sight and running lights at the ship's centre.
        for (int player = 0; player < 2; player++)
        {
            GameObject ship = Body("Player Ship " + player, .5f, 2);
            ship.transform.position = new Vector3(player == 0 ? -3 : 3, 0, 0);
            // Each value's type must fit its field, or SetValue throws.
            Set(ship.AddComponent<PlayerShip>(), "playerNumber", player, "bullet", bullet.GetComponent<Bullet>(),
                "muzzles", new[] { Child(ship, "Muzzle L", -.4f, .8f), Child(ship, "Muzzle R", .4f, .8f) },
                "laserSight", Child(ship, "Laser Sight", 0, 0).gameObject.AddComponent<LineRenderer>(),
                "runningLights", Child(ship, "Running Lights", 0, 0).gameObject);
        }

        GameObject drone = Body("Drone", .5f, 2);
        // The force follows the drone's own facing, since the rigidbody step turns relativeForce
        // by the body's rotation; drag 2 then scales velocity by 1 - 2/60 in each 1/60 s step.
        drone.AddComponent<ConstantForce>().relativeForce = new Vector3(0, 0, 7);
        Set(drone.AddComponent<Enemy>(), "maxTurnSpeed", 2f, "hpToStart", 3f, "destructionEffect", Effect("Drone Explosion"),
            "geoms", new[] { Geom(0, new Color(0, 1, 1)), Geom(1, new Color(1, .5f, 0)) });
        // A negative length lays the three tail joints behind the drone: the first at its origin,
        // each later one .4 further back.
        Set(drone.AddComponent<Drone>(), "m_joints", Chain(drone, "Tail", 3, -.4f));
        // The drone is made a prefab only after all its parts are attached, so a copy made from it
        // carries its Enemy, Drone, tail and collider.
        Set(new GameObject("Enemy Spawner").AddComponent<EnemySpawner>(), "enemy", Engine.Prefab(drone));
        var announcer = new GameObject("Announcer");
        Set(announcer.AddComponent<AnnouncerText>(), "text", announcer.AddComponent<TextMesh>(), "animator", announcer.AddComponent<Animator>());

        var nemesis = new GameObject("Nemesis");
        nemesis.transform.position = new Vector3(0, 0, 18);
        nemesis.AddComponent<AudioSource>();
        nemesis.AddComponent<SphereCollider>().radius = 1.5f;
        // The Nemesis has sphere colliders on itself and on each talon but no Rigidbody, so it
        // takes part in overlap checks without being moved by physics.
        Transform body = Child(nemesis, "Body", 0, 0);
        Paint(body.gameObject, new Color(.6f, 0, 0));
        for (int i = 0; i < 4; i++)
        {
            Transform arm = Child(nemesis, "Arm " + i, 0, 0);
            // Arm i is turned 45 + 90 * i degrees about y, giving 45, 135, 225 and 315: the four
            // diagonals.
            arm.localRotation = Quaternion.Euler(0, 45 + 90 * i, 0);
            Transform[] joints = Chain(arm.gameObject, "Joint", 3, 1.2f);
            // The talon is 1.2 beyond the third joint, so it sits 3.6 out along the arm: joints at
            // 0, 1.2 and 2.4, then 1.2 more.
            Transform talon = Child(joints[2].gameObject, "Talon", 0, 1.2f);
            talon.gameObject.AddComponent<SphereCollider>().radius = .6f;
            talon.gameObject.AddComponent<NemesisTalon>();
            Paint(talon.gameObject, new Color(.6f, 0, 0));
            // m_offset grows by 1.7 per arm: 0, 1.7, 3.4 and 5.1.
            Set(arm.gameObject.AddComponent<NemesisArm>(), "m_joints", joints, "m_offset", 1.7f * i);
        }
        Set(nemesis.AddComponent<Nemesis>(), "playerToSeek", 0, "body", body);
    }

    static Camera MainCamera(float size)
    {
        // The MainCamera tag is what Camera.main looks for; the camera sits 20 up on y, while the
        // play objects are built at y 0.
        var g = new GameObject("Main Camera") { tag = "MainCamera" };
        g.transform.position = new Vector3(0, 20, 0);
        var camera = g.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = size;
        return camera;
    }

    // Runs a [ContextMenu] item, as the editor did before saving the scene.
    public static void RunContextMenu(MonoBehaviour b, string item) =>
        b.GetType().GetMethods(Members).First(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item).Invoke(b, null);

    // Sets serialized fields by name, as a scene file would.
    static T Set<T>(T component, params object[] namesAndValues) where T : Component
    {
        // Even indices hold field names and odd ones their values; an odd count throws
        // IndexOutOfRangeException, and an unknown name gives a null FieldInfo, so SetValue throws
        // NullReferenceException.
        for (int i = 0; i < namesAndValues.Length; i += 2)
            component.GetType().GetField((string)namesAndValues[i], Members).SetValue(component, namesAndValues[i + 1]);
        return component;
    }

    static GameObject Body(string name, float radius, float drag)
    {
        var g = new GameObject(name);
        g.AddComponent<Rigidbody>().drag = drag;
        g.AddComponent<SphereCollider>().radius = radius;
        return g;
    }

    /// <summary>
    /// The child lies in its parent's x-z plane at y 0 with identity local rotation, so it faces
    /// the way its parent faces.
    /// </summary>
    static Transform Child(GameObject parent, string name, float x, float z)
    {
        var t = new GameObject(name).transform;
        t.parent = parent.transform;
        t.localPosition = new Vector3(x, 0, z);
        t.localRotation = Quaternion.identity;
        return t;
    }

    // Joints in a chain, each the child of the one before and length further along.
    static Transform[] Chain(GameObject parent, string name, int count, float length)
    {
        // The first joint sits at the parent's own origin, and each later offset is measured from
        // the joint before: count 3 and length 1.2 give 0, 1.2 and 2.4 from the start. A count of
        // 0 returns an empty array.
        var joints = new Transform[count];
        for (int i = 0; i < count; i++) parent = (joints[i] = Child(parent, name + " " + i, 0, i == 0 ? 0 : length)).gameObject;
        return joints;
    }

    /// <summary>
    /// Each call builds a new Material, so painted objects never share one.
    /// </summary>
    static void Paint(GameObject g, Color color) =>
        g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { color = color };

    // The art of the effects is missing: each is an empty placeholder.
    static GameObject Effect(string name) => Engine.Prefab(new GameObject(name));

    /// <summary>
    /// The player argument only names the object; its mass of 20 replaces the default of 1.
    /// </summary>
    static GameObject Geom(int player, Color color)
    {
        GameObject geom = Body("Geom " + player, .4f, 1);
        geom.rigidbody.mass = 20;
        Paint(geom, color);
        Set(geom.AddComponent<Geom>(), "collectionEffect", Effect("Geom Collected"));
        return Engine.Prefab(geom);
    }

    public static void Dump()
    {
        Console.WriteLine($"t={Time.time:F2} {Engine.sceneName}");
        // !t.parent uses Object's bool conversion, so only objects without a parent start the
        // walk; prefabs do not show, since they are not in Engine.objects.
        Print(Engine.objects.Select(g => g.transform).Where(t => !t.parent), "");
    }

    // Childless objects of one name share a line with their count.
    static void Print(IEnumerable<Transform> transforms, string indent)
    {
        // An object with children is its own key and so its own group, printed with its subtree;
        // childless ones group by name, so five childless siblings named alike print once as "x5"
        // with the first one's data. Grouping covers only the siblings at one level.
        foreach (var same in transforms.GroupBy(t => t.children.Count > 0 ? (object)t : t.name))
        {
            Transform t = same.First();
            GameObject g = t.gameObject;
            // The heading is the forward vector's angle in degrees from +z toward +x, moved into 0
            // to 360: forward (-1, 0, 0) gives -90 + 360 = 270, and (0, 0, 1) gives 0.
            Vector3 f = t.forward;
            Renderer r = g.renderer;
            Collider c = g.collider;
            TextMesh text = g.GetComponent<TextMesh>();
            // The renderer, collider, text and camera parts appear only when that component is
            // present, and the material colour only when the renderer has a material.
            Console.WriteLine($"{indent}{g.name}{(same.Count() > 1 ? " x" + same.Count() : "")}{(g.activeSelf ? "" : " inactive")}"
                + $" at {t.position} y {(MathF.Atan2(f.x, f.z) * Mathf.Rad2Deg + 360) % 360:F0} scale {t.localScale}"
                + (r ? $" renderer {(r.enabled ? "on" : "off")}{(r.sharedMaterial ? " " + r.sharedMaterial.color : "")}" : "")
                + (c ? $" collider {(c.enabled ? "on" : "off")}" : "")
                + (text ? $" text \"{text.text}\"" : "")
                + (g.camera ? $" size {g.camera.orthographicSize:F2}" : ""));
            // Children print one level deeper, indented two more spaces.
            Print(t.children, indent + "  ");
        }
    }
}
