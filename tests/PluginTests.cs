/*
 * These tests run the patched GrappleGun against the stubs. xUnit builds a new instance for each
 * test, so the constructor rewrites the plugin's config as empty, loads the plugin again and
 * clears the stub colliders. Gun then builds a held, loaded gun with both chambers full, places
 * its bolt and runs one LateUpdate, so every check starts from a gun ready to fire. The movement
 * manager is static, so velocity and ground delay carry from one test to the next unless a test
 * resets them.
 */
using FistVR;
using HarmonyLib;
using UnityEngine;
using Xunit;

// Each test starts the plugin as the example does.
public class PluginTests
{
    /// <summary>
    /// This must match the path that BaseUnityPlugin.Config builds from the plugin's GUID, or the
    /// text written here would never be read.
    /// </summary>
    const string Config = "BepInEx/config/h3vr.examplemodder.code.grappleguninfiniterange.cfg";
    static FVRMovementManager Player => GM.CurrentMovementManager;

    public PluginTests() => Start("");

    /// <summary>
    /// The file is written before Host.Load so that the Bind calls in Awake read it. An empty file
    /// makes Bind write every default back into it.
    /// </summary>
    static void Start(string config)
    {
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText(Config, config);
        Host.Load();
        // Emptying the colliders stops an obstacle from an earlier test from blocking this test's
        // rope.
        Physics.Colliders = [];
    }

    // The bolt is 200 m ahead.
    static GrappleGun Gun(GrappleGunBolt bolt = null)
    {
        var gun = new GrappleGun { IsHeld = true, IsMagLoaded = true, m_firstShotBolt = bolt };
        gun.Chambers[0].IsFull = gun.Chambers[1].IsFull = true;
        // With no bolt, the null-conditional assignment is skipped and the gun keeps a null first
        // bolt.
        bolt?.RopePoint.position = new(0, 0, 200);
        // One LateUpdate runs the patched rope update before the test looks at the gun, which
        // gives the 200 m rope asserted later.
        gun.LateUpdate();
        return gun;
    }

    [Fact]
    public void LoadPatchesTheGun()
    {
        Host.Load();
        // Sorting the names means the assertion does not depend on the order Harmony reports the
        // patched methods.
        Assert.Equal(["AttemptRetract", "CanFireCheck", "LateUpdate"], Harmony.GetAllPatchedMethods().Select(m => m.Name).Order());
    }

    [Fact]
    public void FirstStartWritesTheDefaults()
    {
        // Deleting the file makes Bind take its writing branch, which adds each key with its
        // description comment.
        File.Delete(Config);
        Host.Load();
        string text = File.ReadAllText(Config);
        Assert.Contains("# 15 is base game", text);
        Assert.Contains("Enable Struck Fix = True", text);
        // Raising Strength from 30 to 50 is checked through physics. The bolt is 200 m straight
        // ahead and the hand is still, so the pull is (0, 0, 1) × 50.
        Start(text.Replace("Strength = 30", "Strength = 50"));
        Gun(new() { m_hasStruck = true }).AttemptRetract(true);
        Assert.Equal(new(0, 0, 50), Player.Velocity);
    }

    [Fact]
    public void FireCheck()
    {
        Assert.True(Gun().CanFireCheck());
        Action<GrappleGun>[] spoilers = [g => g.IsHeld = false, g => g.IsMagLoaded = false, g => g.m_isRetracting = true,
            g => g.Chambers[0].IsFull = false, g => g.Chambers[0].IsSpent = true, g => g.m_firstShotBolt = new() { m_hasStruckLink = true }];
        // Each spoiler breaks a single condition on an otherwise ready gun, and each one alone
        // must block firing.
        Assert.All(spoilers, spoil => { var gun = Gun(); spoil(gun); Assert.False(gun.CanFireCheck()); });
        var second = Gun(new());
        // When the second chamber is selected, firing is allowed only after the first bolt has
        // struck.
        second.m_curChamber = 1;
        Assert.False(second.CanFireCheck());
        second.m_firstShotBolt.m_hasStruck = true;
        Assert.True(second.CanFireCheck());
    }

    [Fact]
    public void RopeReachesTheBoltOrAnObstacleRetractsIt()
    {
        // LM_EnvCheckRetract is still zero, so the obstacle at z = 100 is ignored and the rope
        // spans the full 200 m.
        Physics.Colliders = [new(new(0, 0, 100), 1, 3)];
        var gun = Gun(new());
        Assert.Equal(200f, gun.FakeRope.localScale.z);
        Assert.True(gun.FakeRope.gameObject.activeSelf && !gun.m_isRetracting);
        // Setting bit 3 lets the check see the obstacle. The retract then starts, and the rope
        // keeps its last length of 200 instead of growing to 300.
        gun.LM_EnvCheckRetract = 1 << 3;
        gun.m_firstShotBolt.RopePoint.position = new(0, 0, 300);
        gun.LateUpdate();
        Assert.True(gun.m_isRetracting);
        Assert.Equal(200f, gun.FakeRope.localScale.z);
        // Once a second bolt exists, the rope is no longer drawn.
        gun.m_secondShotBolt = new();
        gun.LateUpdate();
        Assert.False(gun.FakeRope.gameObject.activeSelf);
    }

    [Fact]
    public void PullNeedsAStrikeOnlyWithTheFix()
    {
        var gun = Gun(new() { m_hasStruck = true });
        // With the hand moving +10 on x, the expected velocity is (-30, 0, 30) at the default
        // strength of 30. The pull runs toward the bolt, and the hand swing turns into a push the
        // other way.
        gun.m_hand.Input.VelLinearWorld = new(10, 0, 0);
        gun.AttemptRetract(true);
        Assert.Equal(0.2f, Player.GroundDelay);
        Assert.Equal(new(-30, 0, 30), Player.Velocity);
        Player.Velocity = default;
        // After the reset, neither a second pull on the same gun nor a pull on a bolt that has not
        // struck may move the player.
        gun.AttemptRetract(true);
        Gun(new()).AttemptRetract(true);
        Assert.Equal(default, Player.Velocity);
        // The value false is read back through Convert.ChangeType. With the fix off, a bolt that
        // has not struck still pulls the player (0, 0, 30).
        Start("[General]\nEnable Struck Fix = false");
        Gun(new()).AttemptRetract(true);
        Assert.Equal(new(0, 0, 30), Player.Velocity);
    }

    [Fact]
    public void RetractPullsAStruckEnemy()
    {
        var gun = Gun(new() { m_hasStruckLink = true });
        gun.AttemptRetract(false);
        Assert.True(gun.m_isRetracting);
        // The bolt is at z = 200 and the gun is at the origin, so the enemy is pulled along the
        // unit vector back toward the gun.
        Assert.Equal(new(0, 0, -1), gun.m_firstShotBolt.SosigPull);
    }
}
