/*
 * A field trap that fires when the base field check finds something on the Player layer. Activate
 * spawns a pooled AOE whose kind comes from the ManipulateType feature value: slow, drag-in,
 * push-out or stun, with blast for any other value. It also starts a looping sound and shows a "!"
 * popup. OnComponentUpdate watches the AOE and, once it reports inactive, stops the sound, hides
 * the popup and clears the active flags so the trap can fire again.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using SeldaDex.Services;
using SeldaDex.AudioManagement;
using SeldaDex.Utils;

public class TrapManipulate : BaseFieldComponent
{
    /// <summary>
    /// The integer values expected in the ManipulateType feature entry. Slow is used when the entry
    /// is missing.
    /// </summary>
    public const int ENUM_MANIULATE_TYPE_SLOW = 0;
    public const int ENUM_MANIULATE_TYPE_DRAG_IN = 1;
    public const int ENUM_MANIULATE_TYPE_PUSH_OUT = 2;
    public const int ENUM_MANIULATE_TYPE_STUN = 3;

    private int trapLevel;
    private float trapRadius;
    private int trapElement;
    private int manipulateType;
    private float trapTime;

    private ResourceURI aoeRes;

    private AOEPoint currentEffect;
    private AudioController loopPlayer;

    #region Init Functions
    protected override void OnComponentInitialize()
    {
        aoeRes = new ResourceURI("AOEPoint", ResourceType.Asset_Bundle);

        fieldCheckMask = LayerMask.GetMask("Player");
        spriteUriPrefix = "StageManipulateTrap";
    }

    protected override void OnComponentGenerate()
    {
        trapLevel = GameSystem.Instance.dynamicData.GetCurrentStageLevel();
        trapElement = ElementConfig.ELEMENT_NONE;
        // Uses exactly the detection radius, unlike the durative trap, which adds one unit.
        trapRadius = fieldCheckRadius;
        manipulateType = ENUM_MANIULATE_TYPE_SLOW;
        if (objectData.featureData.ContainsKey("ManipulateType"))
        {
            // int.Parse throws if the stored value is not an integer.
            manipulateType = int.Parse(objectData.featureData["ManipulateType"].dataContent);
        }
        trapTime = 5f;
        if (objectData.featureData.ContainsKey("EffectDuration"))
        {
            trapTime = float.Parse(objectData.featureData["EffectDuration"].dataContent, CultureInfo.InvariantCulture);
        }

        SwitchState(isActive);
    }
    #endregion

    #region Execute Functions
    #endregion

    #region Update Functions
    /// <summary>
    /// When the AOE ends, the loop sound started in Activate is stopped along with the state reset.
    /// Clearing isActivated lets the trap fire again.
    /// </summary>
    protected override void OnComponentUpdate()
    {
        if (!currentEffect.isActive && isActive)
        {
            isActive = false;
            isActivated = false;

            SwitchState(isActive);
            loopPlayer.Stop();
            popupPanel.HidePopup(gameObject);
        }
    }
    #endregion

    #region Interaction Functions
    public override void Activate()
    {
        GameObject aoeObject = GameObjectPooler.Instance.PickObject(aoeRes, transform.position);
        currentEffect = aoeObject.GetComponent<AOEPoint>();
        // The controller is kept so OnComponentUpdate can stop the loop when the effect ends.
        loopPlayer = GameSystem.DirectSFX("ManipulateLoop", transform.position);

        switch (manipulateType)
        {
            case ENUM_MANIULATE_TYPE_SLOW:
                currentEffect.ReleaseAOE(GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE, AOEPoint.AOEType.Common_Slow, trapElement, trapLevel, trapRadius, GetTrapDamage(), trapTime);
                break;
            case ENUM_MANIULATE_TYPE_DRAG_IN:
                currentEffect.ReleaseAOE(GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE, AOEPoint.AOEType.Common_DragIn, trapElement, trapLevel, trapRadius, GetTrapDamage(), trapTime);
                break;
            case ENUM_MANIULATE_TYPE_PUSH_OUT:
                currentEffect.ReleaseAOE(GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE, AOEPoint.AOEType.Common_PushOut, trapElement, trapLevel, trapRadius, GetTrapDamage(), trapTime);
                break;
            case ENUM_MANIULATE_TYPE_STUN:
                currentEffect.ReleaseAOE(GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE, AOEPoint.AOEType.Common_Stun, trapElement, trapLevel, trapRadius, GetTrapDamage(), trapTime);
                break;
            // Any value outside 0–3, for example 4, falls back to a blast AOE.
            default:
                currentEffect.ReleaseAOE(GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE, AOEPoint.AOEType.Common_Blast, trapElement, trapLevel, trapRadius, GetTrapDamage(), trapTime);
                break;
        }

        isActive = true;
        SwitchState(isActive);
        popupPanel.ShowPopup(gameObject, popupIconUri, "!");
    }

    /// <summary>
    /// Grows by one per stage level. For example, level 3 gives 5 + 3 = 8.
    /// </summary>
    protected float GetTrapDamage()
    {
        return 5f + trapLevel;
    }
    #endregion
}
