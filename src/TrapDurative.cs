/*
 * A field trap that fires when the base field check finds something on the Player layer and calls
 * Activate. It spawns a pooled AOE damage effect at the trap, with a randomly chosen element, the
 * current stage level, a radius one unit beyond the detection radius, and a configurable duration.
 * While that effect runs the trap stays active. Once the effect reports inactive, the trap resets
 * itself so it can fire again.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using SeldaDex.Services;
using SeldaDex.AudioManagement;
using SeldaDex.Utils;

public class TrapDurative : BaseFieldComponent
{
    private int trapLevel;
    private int trapElement;
    private float trapRadius;
    private float trapTime;

    private ResourceURI aoeRes;

    private AOEPoint currentEffect; 

    #region Init Functions
    protected override void OnComponentInitialize()
    {
        aoeRes = new ResourceURI("AOEPoint", ResourceType.Asset_Bundle);

        fieldCheckMask = LayerMask.GetMask("Player");
        spriteUriPrefix = "StageDurativeTrap_";
    }

    protected override void OnComponentGenerate()
    {
        trapLevel = GameSystem.Instance.dynamicData.GetCurrentStageLevel();
        // The element is picked once per generation and also selects the sprite variant through
        // the prefix suffix below.
        trapElement = NumberUtils.RandomInteger(5, 1);
        trapRadius = fieldCheckRadius + 1f;
        trapTime = 5f;
        if (objectData.featureData.ContainsKey("EffectDuration"))
        {
            trapTime = float.Parse(objectData.featureData["EffectDuration"].dataContent, CultureInfo.InvariantCulture);
        }

        // For element 3 the sprite key becomes "StageDurativeTrap_3".
        spriteUriPrefix += trapElement;

        SwitchState(isActive);
    }
    #endregion

    #region Execute Functions
    #endregion

    #region Update Functions
    /// <summary>
    /// Clears isActivated as well as isActive once the spawned effect ends, so the trap can fire
    /// again. The null check skips this until the first activation.
    /// </summary>
    protected override void OnComponentUpdate()
    {
        if (currentEffect != null && !currentEffect.isActive && isActive)
        {
            isActive = false;
            isActivated = false;

            SwitchState(isActive);
            popupPanel.HidePopup(gameObject);
        }
    }
    #endregion

    #region Interaction Functions
    public override void Activate()
    {
        GameObject aoeObject = GameObjectPooler.Instance.PickObject(aoeRes, transform.position);
        currentEffect = aoeObject.GetComponent<AOEPoint>();
        currentEffect.ReleaseAOE(GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE, AOEPoint.AOEType.Common_Damage, trapElement, trapLevel, trapRadius, GetTrapDamage(), trapTime);

        isActive = true;
        SwitchState(isActive);
        popupPanel.ShowPopup(gameObject, popupIconUri, "!");
    }

    protected float GetTrapDamage()
    {
        // Scales with stage level. For example, level 2 gives 15 × (1 + 0.3) = 19.5.
        return 15f * (1 + 0.15f * trapLevel);
    }
    #endregion
}
