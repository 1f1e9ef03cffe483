// Plays the host: loads the plugin as BepInEx and Unity do, then drives a grapple gun as the game does.
using System.Reflection;
using BepInEx;
using BepInExPlugin;
using FistVR;

Console.WriteLine($"Loaded {Host.Load().Name}");
var gun = new GrappleGun { IsHeld = true, IsMagLoaded = true };
gun.Chambers[0].IsFull = true;
Console.WriteLine($"Can fire: {gun.CanFireCheck()}");
gun.m_firstShotBolt = new() { m_hasStruck = true };
gun.m_firstShotBolt.RopePoint.position = new(0, 0, 200);
gun.LateUpdate();
Console.WriteLine($"Rope: {gun.FakeRope.localScale.z} m, drawn: {gun.FakeRope.gameObject.activeSelf}");
gun.AttemptRetract(true);
var velocity = GM.CurrentMovementManager.Velocity;
Console.WriteLine($"Player velocity: ({velocity.x}, {velocity.y}, {velocity.z})");

public static class Host
{
    // As BepInEx and Unity do: create the plugin, call its Awake and read its attribute.
    public static BepInPlugin Load()
    {
        typeof(Plugin).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Plugin(), []);
        return typeof(Plugin).GetCustomAttribute<BepInPlugin>();
    }
}
