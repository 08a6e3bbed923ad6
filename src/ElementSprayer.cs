/*
 * Trap that fires a magic area when touched and can fire again afterwards. On the first contact,
 * GetContact activates it, opens a circular indicator and shows a "!" popup. When the indicator
 * completes, IndicatorCallback places a MagicArea with the same radius, element and level.
 * MagicReleaseDone then deactivates the sprayer and hides the popup, which lets the next contact
 * trigger it again.
 */
using System.Globalization;
using UnityEngine;

using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using SeldaDex.Utils;

/// <summary>
/// 元素喷射器
/// </summary>
public class ElementSprayer : BaseContactComponent
{
    // 喷射器数据
    private int sprayerLevel;
    private int sprayerElement;
    private float sprayerRadius;

    // 预制体数据
    private ResourceURI areaRes;
    private ResourceURI magicRes;

    // 伤害层
    private LayerMask magicMask;

    private float explosionCountdownTime = 2.0f;

    protected override void OnComponentInitialize()
    {
        base.OnComponentInitialize();

        areaRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
        magicRes = new ResourceURI("MagicArea", ResourceType.Asset_Bundle);

        magicMask = LayerMask.GetMask("Player", "Enemy");

        spriteUriPrefix = "StageElementSprayer_";
    }

    protected override void OnComponentGenerate()
    {
        sprayerLevel = GameSystem.Instance.dynamicData.GetCurrentStageLevel();

        sprayerElement = NumberUtils.RandomInteger(5, 1);

        sprayerRadius = 3f;
        if(objectData.featureData.ContainsKey("DamageRadius"))
        {
            sprayerRadius = float.Parse(objectData.featureData["DamageRadius"].dataContent, CultureInfo.InvariantCulture);
        }

        spriteUriPrefix = string.Format("{0}{1}", spriteUriPrefix, sprayerElement);

        SwitchState(isActive);
    }

    public override void GetContact(GameObject src)
    {
        // Contacts while a spray is pending are ignored until MagicReleaseDone resets isActive.
        if(!isActive) // 碰撞生效
        {
            isActive = true;

            SwitchState(isActive);

            SprayElement();
        }
    }

    private void SprayElement()
    {
        AreaIndicator indicator = GameObjectPooler.Instance.PickObject(areaRes, transform.position).GetComponent<AreaIndicator>();
        indicator.SetupType((int)AreaIndicator.IndicatorType.Circle);
        indicator.SetupAreaCallback(IndicatorCallback);
        // The indicator runs for explosionCountdownTime, 2 s, before IndicatorCallback is called
        // with its position.
        indicator.StartIndicator(explosionCountdownTime, sprayerRadius, true);

        popupPanel.ShowPopup(this.gameObject, popupIconUri, "!");
    }

    private void IndicatorCallback(Vector2 pos)
    {
        MagicArea area = GameObjectPooler.Instance.PickObject(magicRes, pos).GetComponent<MagicArea>();
        area.SetupHitMask(magicMask);
        area.SetupMagic(sprayerRadius, sprayerElement, sprayerLevel, GetSprayerDamage());

        area.ReleaseMagic(MagicArea.MagicType.None, this.gameObject, MagicReleaseDone);
    }

    private void MagicReleaseDone(GameObject area)
    {
        isActive = false;

        SwitchState(isActive);

        popupPanel.HidePopup(this.gameObject);
    }

    /// <summary>
    /// Damage grows with stage level, e.g. level 2 gives 10 × (1 + 0.4) = 14.
    /// </summary>
    protected float GetSprayerDamage()
    {
        return 10f * (1 + 0.2f * sprayerLevel);
    }
}
