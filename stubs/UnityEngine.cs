// Stand-in for the Unity engine: what src/ calls, and a world of sphere colliders for Physics.

namespace UnityEngine;

public class MonoBehaviour { }

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public float magnitude => MathF.Sqrt(Dot(this, this));
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => a * -1f;
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 ClampMagnitude(Vector3 v, float max) => v.magnitude > max ? v * (max / v.magnitude) : v;
}

// Holds only the unit direction it was looked along.
public struct Quaternion
{
    internal Vector3 forward;
    public static Quaternion LookRotation(Vector3 forward) => new() { forward = forward * (1f / forward.magnitude) };
}

/// <summary>
/// Starts inactive, unlike a new Unity GameObject, which is active.
/// </summary>
public class GameObject { public bool activeSelf; public void SetActive(bool value) => activeSelf = value; }

public class Transform
{
    public Vector3 position, localScale;
    public Quaternion rotation;
    public Vector3 forward => rotation.forward;
    public GameObject gameObject = new();
}

public record SphereCollider(Vector3 center, float radius, int layer);

public static class Physics
{
    public static List<SphereCollider> Colliders = [];

    // Whether a collider on the mask's layers touches the segment.
    public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
    {
        Vector3 line = end - start;
        foreach (var c in Colliders)
        {
            Vector3 toCenter = c.center - start;
            float t = Math.Clamp(Vector3.Dot(toCenter, line) / Vector3.Dot(line, line), 0f, 1f);
            // A sphere enclosing the start counts as a hit here, while Unity's linecasts miss
            // colliders that contain the start.
            if ((layerMask & 1 << c.layer) != 0 && (toCenter - line * t).magnitude <= c.radius) return true;
        }
        return false;
    }
}
