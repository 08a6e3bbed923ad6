/*
 * A contact trap that hurts living players and monsters, gated by the base cooldown timer. Each
 * hit deals non-elemental, level-scaled damage and pushes the target away from the trap. It also
 * plays a sound and spawns a short-lived particle effect just beyond the target.
 */
using UnityEngine;
using UnityEngine.Events;
using SeldaDex.Services;
using SeldaDex.Utils;
using SeldaDex.AudioManagement;

public class TrapSpike : BaseContactComponent
{
    private int trapLevel;

    private ResourceURI spikeHitRes;

    #region Init Functions
    protected override void OnComponentInitialize()
    {
        base.OnComponentInitialize();

        spikeHitRes = new ResourceURI("SpikeHit", ResourceType.Asset_Bundle);
    }

    protected override void OnComponentGenerate()
    {
        // The stage level is captured once at generation and used for the damage of every later
        // hit.
        trapLevel = GameSystem.Instance.dynamicData.GetCurrentStageLevel();
    }
    #endregion

    #region Execute Functions
    #endregion

    #region Update Functions
    #endregion

    #region Interaction Functions
    /// <summary>
    /// Requires the cooldown to be finished and a player or monster tag.
    /// </summary>
    protected override bool CanContact(GameObject obj)
    {
        return
            cooldownTimer.Done
            && (GlobalConfigs.CheckPlayerTag(obj.tag) || GlobalConfigs.CheckMonsterTag(obj.tag));
    }

    public override void GetContact(GameObject src)
    {
        ICharacter srcCharacter = src.GetComponent<ICharacter>();
        IPhysics srcPhysics = src.GetComponent<IPhysics>();
        IBody srcBody = src.GetComponent<IBody>();
        if (srcCharacter != null && srcCharacter.GetAlive())
        {
            // This direction, from the trap to the target, drives the knockback, the effect
            // placement and the effect's facing.
            Vector2 dir = src.transform.position - transform.position;
            if (srcBody != null)
            {
                srcBody.TakeDamage(ElementConfig.ELEMENT_NONE, trapLevel, GetTrapDamage(), GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE);
            }
            if (srcPhysics != null)
            {
                srcPhysics.ImposeForce(dir.normalized, 3f);
            }
            GameSystem.PlaySFX("SpikeContact");

            Vector2 hitPos = src.transform.position;
            // The effect is placed half a unit past the target. With the trap at (0, 0) and the
            // target at (2, 0), the hit position is (2.5, 0).
            hitPos += dir.normalized * 0.5f;
            ReleaseSpikeHitEffect(hitPos, dir.normalized);
        }
    }

    private void ReleaseSpikeHitEffect(Vector2 pos, Vector2 dir)
    {
        // Created through GameSystem.CreateObject rather than the pooler. SetupAutoDestory is then
        // called on its ParticleController.
        GameObject spikeHit = GameSystem.CreateObject(spikeHitRes);
        spikeHit.transform.position = pos;
        spikeHit.transform.forward = dir;
        ParticleController particleController = spikeHit.GetComponent<ParticleController>();
        particleController.SetupAutoDestory();
        particleController.StartPlay();
    }

    protected float GetTrapDamage()
    {
        // Scales with stage level. For example, level 5 gives 20 × (1 + 0.5) = 30.
        return 20f * (1 + 0.1f * trapLevel);
    }
    #endregion
}
