/*
 * Bomb that arms on its first hit and explodes after a fixed countdown. TakeHit starts
 * UpdateIndicator, which plays a fuse sound, opens a circular area indicator with
 * IndicatorCallback as its completion callback, and blinks the sprite while a popup counts down
 * every 0.5 s before the bomb is destroyed. IndicatorCallback performs the blast: effect, sound
 * and camera shake, then damage and knockback to player or enemy colliders in range, or a hit on
 * hittable objects so other bombs can be set off.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

using SeldaDex;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using SeldaDex.Utils;

/// <summary>
/// 元素炸弹
/// </summary>
public class ElementBomb : BaseHittableComponent
{
    // 炸弹数据
    private int bombLevel;
    private int bombElement;
    private float bombRadius;
    private float explosionCountdownTime = 2.0f;

    // 预制体数据
    private ResourceURI areaRes;
    private ResourceURI explosionRes;

    // 伤害层
    private LayerMask explosionMask;

    // 倒计时间隔
    private WaitForSeconds countdownDelay;

    // 导火线声音
    private SeldaDex.AudioManagement.AudioController fusePlayer;

    // 计时
    private float countdownTimeInSecond;

    protected override void OnComponentInitialize()
    {
        base.OnComponentInitialize();

        areaRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
        // The path is left empty here and filled in OnComponentGenerate once the random element is
        // known.
        explosionRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);

        explosionMask = LayerMask.GetMask("Player", "Enemy");

        spriteUriPrefix = "StageElementBomb_";

        countdownDelay = new WaitForSeconds(0.5f);
    }

    protected override void OnComponentGenerate()
    {
        bombLevel = GameSystem.Instance.dynamicData.GetCurrentStageLevel();

        // This element picks both the explosion effect asset and the sprite variant below, e.g.
        // element 3 gives "BombExplosion_3" and the prefix "StageElementBomb_3".
        bombElement = NumberUtils.RandomInteger(5, 1);

        bombRadius = 3.0f;
        if (objectData.featureData.ContainsKey("DamageRadius"))
        {
            bombRadius = float.Parse(objectData.featureData["DamageRadius"].dataContent, CultureInfo.InvariantCulture);
        }

        explosionRes.resPath = string.Format("{0}{1}", "BombExplosion_", bombElement);

        spriteUriPrefix = string.Format("{0}{1}", spriteUriPrefix, bombElement);

        SwitchState(isActive);
    }

    public override void TakeHit(GameObject src)
    {
        // Because isActive is already true after the first hit, later hits during the countdown do
        // nothing, so one bomb explodes once.
        if(!isActive) // 受击生效
        {
            isActive = true;

            SwitchState(isActive);

            StartCoroutine(UpdateIndicator());
        }
        
    }

    private IEnumerator UpdateIndicator()
    {
        fusePlayer = GameSystem.DirectSFX("FuseBurn", transform.position);

        AreaIndicator indicator = GameObjectPooler.Instance.PickObject(areaRes, transform.position).GetComponent<AreaIndicator>();
        indicator.SetupType((int)AreaIndicator.IndicatorType.Circle);
        indicator.SetupAreaCallback(IndicatorCallback);
        indicator.StartIndicator(explosionCountdownTime, bombRadius, true);

        countdownTimeInSecond = explosionCountdownTime;
        // 颜色指示
        bool lightOn = true;
        SwitchColor(lightOn);
        // 倒计时显示
        popupPanel.ShowPopup(this.gameObject, popupIconUri, Mathf.FloorToInt(countdownTimeInSecond).ToString());

        // 判断倒计时节点
        int totalCount = Mathf.RoundToInt(explosionCountdownTime / 0.5f);
        // With the 2.0 s countdown this loop runs 4 ticks of 0.5 s. The popup starts at 2, then
        // shows the floor of 1.5, 1.0, 0.5 and 0.0, which is 1, 1, 0 and 0, while the colour flips
        // between red and white on each tick.
        for (int i = 0; i < totalCount; i++)
        {
            yield return countdownDelay;

            countdownTimeInSecond -= 0.5f;

            lightOn = !lightOn;
            SwitchColor(lightOn);

            popupPanel.ChangePopup(this.gameObject, popupIconUri, Mathf.FloorToInt(countdownTimeInSecond).ToString());
        }

        yield return null;

        popupPanel.HidePopup(this.gameObject);

        Destroy(this.gameObject);
    }

    private void SwitchColor(bool isOn)
    {
        objectSprite.color = isOn ? Color.red : Color.white;
    }

    private void IndicatorCallback(Vector2 pos)
    {
        fusePlayer.Stop();

        GameObject explosionEffect = GameObjectPooler.Instance.PickObject(explosionRes, pos);
        // The scale is multiplied by the diameter, so the default radius of 3 enlarges the
        // effect's current scale six times.
        explosionEffect.transform.localScale *= bombRadius * 2;

        ParticleController effeCtrl = explosionEffect.GetComponent<ParticleController>();
        effeCtrl.SetupAutoDestory();
        effeCtrl.StartPlay();

        GameSystem.PlaySFX("TrapExplosion");
        GameSystem.BroadcastCameraShake(); // 震镜

        Collider2D[] targets = Physics2D.OverlapCircleAll(pos, bombRadius, explosionMask);
        if(targets != null && targets.Length > 0) // 触发效果
        {
            foreach(Collider2D target in targets)
            {
                // Hittable tags receive TakeHit, which for another ElementBomb starts its own
                // countdown. Every other collider takes damage and knockback.
                if(GlobalConfigs.CheckHittable(target.tag))
                {
                    target.GetComponent<IHittable>()?.TakeHit(this.gameObject);
                }
                else
                {
                    target.GetComponent<IBody>()?.TakeDamage(bombElement, bombLevel, GetBombDamage(), GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE);
                    
                    Vector2 distance = target.transform.position;
                    distance = distance - pos;
                    // Knockback points away from the blast and weakens with distance. A target 3
                    // units away gets 20 / (3 + 1) = 5, and one at the centre gets 20.
                    float force = 20.0f / (distance.magnitude + 1);
                    target.GetComponent<IPhysics>()?.ImposeForce(distance.normalized, force);
                }
            }
        }
    }

    #region 数值计算

    /// <summary>
    /// Damage rises linearly with stage level, e.g. level 2 gives 25 × (1 + 0.5) = 37.5.
    /// </summary>
    private float GetBombDamage()
    {
        return 25f * (1 + 0.25f * bombLevel);
    }

    #endregion
}
