/*
 * A pit trap that instantly kills a living player or monster that contacts it, with a fixed
 * message, plus a sound effect. Contact is gated by the base cooldown timer.
 */
using UnityEngine;
using UnityEngine.Events;
using SeldaDex.Services;
using SeldaDex.Utils;
using SeldaDex.AudioManagement;

public class TrapFalldown : BaseContactComponent
{
    #region Init Functions
    protected override void OnComponentInitialize()
    {
        base.OnComponentInitialize();
        spriteUriPrefix = "StageFalldownTrap";
    }

    protected override void OnComponentGenerate()
    {
        SwitchState(isActive);
    }


    #endregion

    #region Execute Functions
    #endregion

    #region Update Functions
    #endregion

    #region Interaction Functions
    /// <summary>
    /// Requires the cooldown to be finished and the object to carry a player or monster tag.
    /// </summary>
    protected override bool CanContact(GameObject obj)
    {
        return 
            cooldownTimer.Done
            && (GlobalConfigs.CheckPlayerTag(obj.tag) || GlobalConfigs.CheckMonsterTag(obj.tag));
    }

    /// <summary>
    /// The sprite switches to its on state for any allowed contact, even when the target is dead or
    /// has no ICharacter. The kill only happens for a living character that also has an IBody.
    /// </summary>
    public override void GetContact(GameObject src)
    {
        SwitchState(true);
        ICharacter srcCharacter = src.GetComponent<ICharacter>();
        IBody srcBody = src.GetComponent<IBody>();
        if (srcCharacter != null && srcCharacter.GetAlive())
        {
            GameSystem.PlaySFX("TrapFalldown");
            if (srcBody != null)
            {
                srcBody.InstantKill(this.gameObject, "坠落...");
            }
        }
    }
    #endregion
}
