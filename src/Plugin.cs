/*
 * A BepInEx plugin that reads two config values at startup and replaces three GrappleGun methods
 * with Harmony prefixes. Each prefix returns false, so the game's own method body never runs.
 * CanFireCheck decides whether a shot may fire. LateUpdate stretches the rope toward the first
 * bolt, or retracts it when the environment blocks the line. AttemptRetract starts the retract and
 * then either launches the player toward the bolt or drags a linked sosig toward the gun.
 */
using HarmonyLib;
using UnityEngine;
using FistVR;

namespace BepInExPlugin
{
    [BepInEx.BepInPlugin(PluginInfo.PLUGIN_ID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
    public class Plugin : BepInEx.BaseUnityPlugin
    {
        /// <summary>
        /// These are static so the static patch methods can read them. AttemptRetract reads the
        /// current value on every pull.
        /// </summary>
        static BepInEx.Configuration.ConfigEntry<float> grappleStrength;
        static BepInEx.Configuration.ConfigEntry<bool> enableStruckFix;

        void Awake()
        {
            grappleStrength = Config.Bind(
                  "General"
                , "Grapple Strength"
    			, 30f
                , "15 is base game. this is the strength in m/s that the grapple pulls you."
            );
            enableStruckFix = Config.Bind(
                  "General"
                , "Enable Struck Fix"
    			, true
                , "Adds a check not in the base game for some reason that prevents you from pulling when the bolt has not struck an object yet. Disabling this effectively allows you to fly, lol"
            );
            // Binding comes first, so both entries are set before any patched method can read
            // them.
            Harmony.CreateAndPatchAll(typeof(Plugin));
        }

        [HarmonyPatch(typeof(FistVR.GrappleGun), "CanFireCheck")]
        [HarmonyPrefix]
        private static bool PatchGrappleGun_CanFireCheck(FistVR.GrappleGun __instance, ref bool __result)
        {
            // Blocks firing when the gun isn't held, has no magazine, is retracting, already has a
            // linked first bolt, or its current chamber is spent or empty.
            if (!__instance.IsHeld || !__instance.IsMagLoaded || __instance.IsRetracting ||
                (__instance.m_firstShotBolt != null && __instance.m_firstShotBolt.HasStruckLink()) || 
				__instance.Chambers[__instance.m_curChamber].IsSpent || !__instance.Chambers[__instance.m_curChamber].IsFull)
            {
                __result = false;
                return false;
            }
            // Chamber 0 fires whenever the checks above pass. Chamber 1 fires only after the first
            // bolt has struck. Any other chamber index never fires.
            if (__instance.m_curChamber == 0)
            {
                __result = true;
                return false;
            }
            if (__instance.m_curChamber == 1 && __instance.m_firstShotBolt != null && __instance.m_firstShotBolt.HasStruck())
            {
                __result = true;
                return false;
            }
            __result = false;
            return false;
        }
        
        [HarmonyPatch(typeof(FistVR.GrappleGun), "LateUpdate")]
        [HarmonyPrefix]
        private static bool PatchGrappleGun_LateUpdate(FistVR.GrappleGun __instance)
        {
            // The rope shows only while exactly one bolt is out.
            if (__instance.m_firstShotBolt != null && __instance.m_secondShotBolt == null)
            {
                Vector3 pos = __instance.FakeRope.position;
                Vector3 target = __instance.m_firstShotBolt.RopePoint.position;

                // Any hit on the LM_EnvCheckRetract mask between the gun and the bolt retracts the
                // rope, and the rope isn't updated that frame.
                if (Physics.Linecast(pos, target, __instance.LM_EnvCheckRetract))
                {
                    __instance.InitiateRetract();                
                    return false;
                }
                
                Vector3 forward = target - pos;
                __instance.FakeRope.rotation = Quaternion.LookRotation(forward);
                // The z scale equals the gun-to-bolt distance, so a bolt 12 m away gives a z scale
                // of 12.
                __instance.FakeRope.localScale = new Vector3(1f, 1f, forward.magnitude);
                __instance.FakeRope.gameObject.SetActive(true);
            }
            else {
                __instance.FakeRope.gameObject.SetActive(false);
            }
            return false;
        }
        
        [HarmonyPatch(typeof(FistVR.GrappleGun), "AttemptRetract")]
        [HarmonyPrefix]
        private static bool PatchGrappleGun_AttemptRetract(FistVR.GrappleGun __instance, bool Pull)
        {
            // Nothing happens if no bolt is out, if a second bolt exists, or if a retract is
            // already running.
            if (__instance.m_firstShotBolt != null && __instance.m_secondShotBolt == null && !__instance.m_isRetracting)
            {
                __instance.InitiateRetract();
                if (Pull)
                {
                    // A pull needs the gun held, and a struck bolt only while the setting is on.
                    if ((__instance.m_firstShotBolt.m_hasStruck || !enableStruckFix.Value) && __instance.IsHeld) {
                        GM.CurrentMovementManager.DelayGround(0.2f);
                        // Hand velocity is clamped to 4 and then quartered, so the offset is at
                        // most 1. A hand moving at 10 m/s gives an offset of 1 against the rope
                        // direction.
                        Vector3 swingOffset = Vector3.ClampMagnitude(__instance.m_hand.Input.VelLinearWorld, 4f) * 0.25f;
                        GM.CurrentMovementManager.Blast(__instance.FakeRope.forward - swingOffset, grappleStrength.Value);
                    }
                }
                else
                {
                    if (__instance.m_firstShotBolt.HasStruckLink() && __instance.IsHeld)
                    {
                        Vector3 swingOffset = Vector3.ClampMagnitude(__instance.m_hand.Input.VelLinearWorld, 4f) * 0.25f;
                        // The sosig is pulled opposite the rope direction, toward the gun.
                        __instance.m_firstShotBolt.PullSosig(-(__instance.FakeRope.forward - swingOffset));
                    }
                }
            }
            return false;
        }
    }
}
