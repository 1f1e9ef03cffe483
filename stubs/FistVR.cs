// Stand-in for the game's classes: state only; DelayGround, Blast and PullSosig keep what they are given.
using UnityEngine;

namespace FistVR;

public class FVRFireArmChamber { public bool IsSpent, IsFull; }

public class HandInput { public Vector3 VelLinearWorld; }

public class FVRViveHand { public HandInput Input = new(); }

public class FVRMovementManager
{
    public float GroundDelay;
    public Vector3 Velocity;
    public void DelayGround(float time) => GroundDelay = time;
    public void Blast(Vector3 direction, float speed) => Velocity = direction * speed;
}

public static class GM { public static FVRMovementManager CurrentMovementManager = new(); }

public class GrappleGunBolt
{
    public Transform RopePoint = new();
    public bool m_hasStruck, m_hasStruckLink;
    public Vector3 SosigPull;
    public bool HasStruck() => m_hasStruck;
    public bool HasStruckLink() => m_hasStruckLink;
    public void PullSosig(Vector3 direction) => SosigPull = direction;
}

public class GrappleGun : MonoBehaviour
{
    public bool IsHeld, IsMagLoaded, m_isRetracting;
    public bool IsRetracting => m_isRetracting;
    public GrappleGunBolt m_firstShotBolt, m_secondShotBolt;
    public FVRFireArmChamber[] Chambers = [new(), new()];
    public int m_curChamber, LM_EnvCheckRetract;
    public Transform FakeRope = new();
    public FVRViveHand m_hand = new();
    public void InitiateRetract() => m_isRetracting = true;

    public bool CanFireCheck() => true;
    public void LateUpdate() { }
    public void AttemptRetract(bool Pull) { }
}
