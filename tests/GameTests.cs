/*
 * Tests drive the game through Host commands sent by Play, which also returns what the game
 * printed meanwhile, and find objects by name in the shared Engine.objects list. Game loads scene
 * 1, keeps ship 0 and reads the drone and bullet prefabs from private fields before the first
 * frame. Static state such as Input.axes and PlayerShip.PlayersDoomed outlives a test, so Game
 * resets it before loading.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one static scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the host's scene, sets input, runs frames and looks at what changed.
public class GameTests
{
    GameObject ship, dronePrefab, bulletPrefab;

    static GameObject Find(string name) => Engine.objects.Find(g => g.name == name);
    static GameObject[] All(string name) => Engine.objects.Where(g => g.name == name).ToArray();
    /// <summary>
    /// GetField with these flags finds only fields declared on the object's own runtime type; a
    /// wrong name gives null, and GetValue then throws.
    /// </summary>
    static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    static string Play(params string[] lines)
    {
        var output = new StringWriter();
        // Each call installs a fresh writer, so the returned text holds only what these commands
        // printed.
        Console.SetOut(output);
        foreach (string line in lines) Host.Command(line);
        return output.ToString();
    }

    // The game scene after its first frame; quiet takes away the spawner and the nemesis first.
    void Game(bool quiet = false)
    {
        Host.Register();
        Input.axes.Clear();
        PlayerShip.PlayersDoomed = false;
        Engine.Load(1);
        ship = Find("Player Ship 0");
        dronePrefab = Get<GameObject>(Find("Enemy Spawner").GetComponent<EnemySpawner>(), "enemy");
        bulletPrefab = Get<Bullet>(ship.GetComponent<PlayerShip>(), "bullet").gameObject;
        // DestroyImmediate removes both before the first frame, so no drone or nemesis acts in
        // quiet tests.
        if (quiet) { Object.DestroyImmediate(Find("Enemy Spawner")); Object.DestroyImmediate(Find("Nemesis")); }
        Play("1");
    }

    static GameObject Spawn(GameObject prefab, Vector3 at) => (GameObject)Object.Instantiate(prefab, at, Quaternion.identity);

    /// <summary>
    /// Heading of forward in the XZ plane in radians: 0 along +Z, π/2 for forward (1, 0, 0).
    /// </summary>
    static float Yaw(GameObject g) => MathF.Atan2(g.transform.forward.x, g.transform.forward.z);

    [Fact]
    public void TitleIgnoresKeysForTwoSecondsThenZoomsIntoTheGame()
    {
        Host.Register();
        Engine.Load(0);
        // Both keys fall within the first 120 frames and change nothing; the key after 30 more
        // frames starts the zoom, and the game scene is loaded within 63 frames of it.
        Play("key", "60", "key", "60");
        Assert.Equal(10, Camera.main.orthographicSize);
        Play("30", "key", "30");
        Assert.InRange(Camera.main.orthographicSize, 4.5f, 5.5f);
        Play("33");
        Assert.Equal("Game Scene", Engine.sceneName);
    }

    [Fact]
    public void MoveAxesPushAShipAimTurnsItAtMostMaxTurnSpeedAndAStunnedShipDoesNeither()
    {
        Game(true);
        Play("Horizontal0=1", "AimHorizontal0=1", "2");
        Assert.True(ship.rigidbody.velocity.x > 0);
        // Two frames at 6/60 radian each give a yaw of 0.2; while stunned, 10 frames of opposite
        // aim leave it there.
        Assert.Equal(2 * 6 / 60f, Yaw(ship), 3);
        ship.GetComponent<PlayerShip>().Stun(2);
        Play("AimHorizontal0=-1", "10");
        Assert.Equal(2 * 6 / 60f, Yaw(ship), 3);
    }

    [Fact]
    public void AimAndTriggerFireFromTheMuzzlesInTurnAtTheCooldownOwnedByTheShooter()
    {
        Game(true);
        GameObject ship1 = Find("Player Ship 1");
        var laser = ship1.GetComponentInChildren<LineRenderer>();
        Play("RightTrigger1=1", "10");
        Assert.Empty(All("Bullet(Clone)"));
        Assert.False(laser.enabled);
        // With ship 1 at x 3, as the gizmo test shows, the first shot leaves 0.4 to its left and
        // the next 0.4 to its right.
        Play("AimVertical1=-1", "1");
        Assert.True(laser.enabled);
        GameObject first = Find("Bullet(Clone)");
        Assert.Equal(2.6f, first.transform.position.x, .05f);
        // Frames that print anything record 0; the spread of the rest shows the weave, and a
        // single bullet after 14 more frames shows the cooldown is longer than that.
        float[] weave = Enumerable.Range(0, 14).Select(i => Play("1") == "" ? first.transform.position.x : 0).ToArray();
        Assert.Single(All("Bullet(Clone)"));
        Assert.True(weave.Max() - weave.Min() > .001f);
        Play("2");
        Assert.Equal(3.4f, All("Bullet(Clone)")[1].transform.position.x, .05f);
        Assert.InRange(first.transform.position.z, 5, 6.5f);
        // After the stun, 60 frames pass with the laser off and no new shot; by 90 frames the
        // first bullet is destroyed, so it compares false.
        ship1.GetComponent<PlayerShip>().Stun(2);
        Play("60");
        Assert.False(laser.enabled);
        Assert.Equal(2, All("Bullet(Clone)").Length);
        Play("30");
        Assert.False(first);
    }

    [Fact]
    public void SwarmsAreAnnouncedOnTheRingAndGrowEachWaveUntilStopped()
    {
        Game();
        Object.DestroyImmediate(Find("Nemesis"));
        var text = Find("Announcer").GetComponent<TextMesh>();
        Assert.Equal("Swarm 00", text.text);
        Assert.Equal(5, All("Drone(Clone)").Length);
        // Twelve is also the radius of the spawn ring the gizmo test sees drawn.
        Assert.All(All("Drone(Clone)"), d => Assert.Equal(12, d.transform.position.magnitude, 1));
        foreach (var d in All("Drone(Clone)")) Object.DestroyImmediate(d);
        // With the wave cleared, 725 frames bring wave 01 with one drone more; after Stop, 800
        // frames bring none.
        Play("725");
        Assert.Equal("Swarm 01", text.text);
        Assert.Equal(6, All("Drone(Clone)").Length);
        EnemySpawner.Stop();
        Play("800");
        Assert.Equal("Swarm 01", text.text);
    }

    [Fact]
    public void DronesTurnTowardTheNearerShipPlayerZeroOnATieAndSway()
    {
        Game(true);
        // Ships stand at x -3 and x 3, so the drone at x 0 ties and must turn to player 0 at
        // negative x, while the one at x 1 turns to player 1.
        GameObject tie = Spawn(dronePrefab, new Vector3(0, 0, -10)), right = Spawn(dronePrefab, new Vector3(1, 0, -10));
        Play("1");
        Quaternion tail = tie.transform.children[0].localRotation;
        Play("1");
        Assert.True(tie.transform.forward.x < 0);
        Assert.True(right.transform.forward.x > 0);
        Assert.NotEqual(tail, tie.transform.children[0].localRotation);
    }

    [Fact]
    public void ADroneHitHpToStartTimesDiesAndDropsTheShootersGeom()
    {
        Game(true);
        GameObject drone = Spawn(dronePrefab, new Vector3(3, 0, 5));
        drone.rigidbody.isKinematic = true;
        // The drone survives 36 frames of fire and dies within 24 more; its geom is numbered after
        // the shooter, player 1.
        Play("AimVertical1=-1", "RightTrigger1=1", "36");
        Assert.True(drone);
        Play("24");
        Assert.False(drone);
        Assert.Single(All("Drone Explosion(Clone)"));
        Assert.Equal(5, Find("Geom 1(Clone)").transform.position.z, 1);
        Assert.Null(Find("Geom 0(Clone)"));
    }

    [Fact]
    public void ADroneThatTouchesAShipDiesAndStunsItAndARestunAddsRestunFactorOfItsTime()
    {
        Game(true);
        GameObject drone = Spawn(dronePrefab, ship.transform.position), lights = Find("Running Lights");
        Play("Horizontal0=1", "30");
        Assert.False(drone);
        Assert.False(lights.activeSelf);
        // Stunning a stunned ship extends the stun: motionless 144 frames later despite the held
        // axis, moving again 26 frames after that.
        ship.GetComponent<PlayerShip>().Stun(2);
        Play("144");
        Assert.Equal(0, ship.rigidbody.velocity.x);
        Play("26");
        Assert.True(ship.rigidbody.velocity.x > 0);
        Assert.True(lights.activeSelf);
    }

    [Fact]
    public void GeomsFlashBetweenBlackAndTheirColourSpinAndAreCollectedByAShip()
    {
        Game(true);
        GameObject drone = Spawn(dronePrefab, new Vector3(0, 0, 5));
        Play("1");
        drone.GetComponent<Enemy>().Damage(3, 0);
        Play("1");
        GameObject geom = Find("Geom 0(Clone)");
        float yaw = Yaw(geom);
        // Over 180 frames red stays 0 while green and blue move together within 0 to 1; the spread
        // of green shows the flashing.
        var greens = Enumerable.Range(0, 180).Select(i =>
        {
            Play("1");
            Color c = geom.renderer.material.color;
            Assert.True(c.r == 0 && c.g == c.b && c.g <= 1);
            return c.g;
        }).ToArray();
        Assert.True(greens.Max() - greens.Min() > .05f);
        Assert.NotEqual(yaw, Yaw(geom));
        ship.transform.position = geom.transform.position;
        Play("1");
        Assert.False(geom);
        Assert.NotNull(Find("Geom Collected(Clone)"));
    }

    [Fact]
    public void TheNemesisFollowsItsPlayerSlowsByATenthEachHitNotBelowATenthAndRecovers()
    {
        Game();
        GameObject nemesis = Find("Nemesis");
        float distance = (nemesis.transform.position - ship.transform.position).magnitude;
        Spawn(bulletPrefab, nemesis.transform.position);
        Play("1");
        var n = nemesis.GetComponent<Nemesis>();
        // One hit cuts speedFactor by 0.1 and one frame restores 1/300; twenty hits stop at 0.1,
        // and 60 frames give 0.1 + 60/300 = 0.3.
        Assert.Equal(.9f + 1 / 300f, Get<float>(n, "speedFactor"), 4);
        for (int i = 0; i < 20; i++) n.HitByBullet();
        Assert.Equal(.1f, Get<float>(n, "speedFactor"), 4);
        Play("60");
        Assert.Equal(.3f, Get<float>(n, "speedFactor"), 2);
        Assert.True((nemesis.transform.position - ship.transform.position).magnitude < distance);
    }

    [Fact]
    public void AShotTalonFlinchesItsArmOnceAndTheArmRegrows()
    {
        Game();
        GameObject talon = Find("Talon");
        NemesisArm arm = talon.GetComponent<NemesisTalon>().Arm;
        Spawn(bulletPrefab, talon.transform.position);
        Play("16");
        Assert.False(talon.collider.enabled);
        float half = arm.transform.localScale.x;
        // The extra Flinch does not restart the arm: its x scale keeps shrinking toward 0.
        arm.Flinch();
        Play("1");
        Assert.True(arm.transform.localScale.x < half);
        Play("15");
        Assert.True(arm.transform.localScale.x < .05f);
        // The collider is still off 207 frames after the shot and back on by 217, with the arm
        // almost fully regrown.
        Play("175");
        Assert.False(talon.collider.enabled);
        Play("10");
        Assert.True(talon.collider.enabled);
        Assert.True(arm.transform.localScale.x > .95f);
    }

    [Fact]
    public void ATalonThatTouchesAShipDoomsThePlayersAndReturnsToTheTitle()
    {
        Game();
        GameObject talon = Find("Talon");
        NemesisArm arm = talon.GetComponent<NemesisTalon>().Arm;
        ship.transform.position = talon.transform.position;
        Assert.Contains("Nemesis plays its sound", Play("1"));
        Assert.True(PlayerShip.PlayersDoomed && ship.rigidbody.isKinematic);
        Assert.False(ship.GetComponentInChildren<LineRenderer>().enabled);
        Play("60");
        // Sixty frames after the touch the body is purple and the camera is mid-zoom; after 240
        // more the first joint is bent 35 degrees from the arm and the camera sits over it at size
        // 2.
        Assert.Equal("RGBA(0.50, 0.00, 0.50, 1.00)", Find("Body").renderer.material.color.ToString());
        Assert.InRange(Camera.main.orthographicSize, 2.1f, 13.9f);
        Assert.Null(Find("Enemy Spawner").GetComponent<EnemySpawner>());
        Play("240");
        Assert.Equal(35 * Mathf.Deg2Rad, Yaw(arm.FirstJoint.gameObject) - Yaw(arm.gameObject), 2);
        Assert.Equal(2, Camera.main.orthographicSize);
        Assert.Equal(arm.FirstJoint.position.x, Camera.main.transform.position.x, 2);
        // DEAD shows 361 frames after the touch, and 180 frames later the title is loaded with the
        // doom flag cleared.
        Play("60");
        Assert.Equal("DEAD", Find("Announcer").GetComponent<TextMesh>().text);
        Play("180");
        Assert.Equal("Title", Engine.sceneName);
        Assert.False(PlayerShip.PlayersDoomed);
    }

    [Fact]
    public void ClearAndRebuildRendersIntoA320By240PointTextureShownByARemoteCameraOnce()
    {
        Game(true);
        RenderTexture texture = Camera.main.targetTexture;
        Assert.Equal((320, 240, FilterMode.Point), (texture.width, texture.height, texture.filterMode));
        GameObject remote = Find("__Remote Pixel Camera (Main Camera)");
        Assert.True(remote.camera.orthographic && remote.camera.orthographicSize == 1);
        Assert.Same(texture, remote.transform.children[0].gameObject.renderer.material.mainTexture);
        // The rebuild destroys the old texture and remote camera, so both compare false, and two
        // camera objects exist afterwards.
        Host.RunContextMenu(Camera.main.GetComponent<Pixelizer>(), "Clear and Rebuild");
        Assert.False(texture || remote);
        Assert.Equal(2, Engine.objects.Count(g => g.camera));
    }

    [Fact]
    public void GizmosDrawTheSpawnRingAndEachShipsInputRays()
    {
        Game();
        Play("Horizontal0=1", "AimVertical1=1", "1");
        string drawn = Play("gizmos");
        // AimVertical1=1 gives ship 1 an aim ray along -Z, while ship 0's move ray runs along +X.
        Assert.Contains("wire sphere at (0.0, 0.0, 0.0) radius 12", drawn);
        Assert.Contains("ray from (-3.0, 0.0, 0.0) along (1.0, 0.0, 0.0)", drawn);
        Assert.Contains("ray from (3.0, 0.0, 0.0) along (0.0, 0.0, -1.0)", drawn);
    }
}
