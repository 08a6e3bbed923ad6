/*
 * A one-shot bomb trap. The first contact starts a coroutine that spawns an area indicator and
 * blinks the sprite red and white every half second, with beeps and a countdown popup. When the
 * blinking ends, the trap hides its popup and destroys its own GameObject. IndicatorCallback is
 * registered on the indicator and, when invoked with a position, spawns the explosion effect. It
 * also damages, hits or knocks back colliders on the Enemy, Player and StageObject layers within
 * trapRadius.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using SeldaDex.Services;
using SeldaDex.AudioManagement;
using SeldaDex.Utils;

public class TrapExplosive : BaseContactComponent
{
    /// <summary>
    /// At 2 seconds with 0.5-second steps, the countdown makes 4 blink turns.
    /// </summary>
    private float explosionCountdownTime = 2f;

    private int trapLevel;
    private int trapElement;
    private float trapRadius;
    private ResourceURI areaRes;
    private ResourceURI explosionRes;
    private LayerMask explosionMask;

    private WaitForSeconds countdownDelay;
    private float countdownTimeInSecond;

    #region Init Functions
    protected override void OnComponentInitialize()
    {
        base.OnComponentInitialize();

        areaRes = new ResourceURI("AreaIndicator", ResourceType.Asset_Bundle);
        // The path is left empty here and filled in OnComponentGenerate, so generation has to run
        // before the indicator callback can spawn the explosion.
        explosionRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
        explosionMask = LayerMask.GetMask("Enemy", "Player", "StageObject");

        spriteUriPrefix = "StageExplosionTrap";

        countdownDelay = new WaitForSeconds(0.5f);
    }

    protected override void OnComponentGenerate()
    {
        trapLevel = GameSystem.Instance.dynamicData.GetCurrentStageLevel();
        trapElement = ElementConfig.ELEMENT_NONE;
        trapRadius = 3f;
        if (objectData.featureData.ContainsKey("DamageRadius"))
        {
            trapRadius = float.Parse(objectData.featureData["DamageRadius"].dataContent, CultureInfo.InvariantCulture);
        }
        explosionRes.resPath = "BombExplosion_" + trapElement;

        SwitchState(isActive);
    }
    #endregion

    #region Update Functions
    #endregion

    #region Interaction Functions
    /// <summary>
    /// The isActive guard makes the countdown start only once. Later contacts are ignored until the
    /// object is destroyed.
    /// </summary>
    public override void GetContact(GameObject src)
    {
        if (!isActive)
        {
            StartCoroutine(UpdateIndicator());
            isActive = true;
        }
    }

    private IEnumerator UpdateIndicator()
    {
        AreaIndicator areaIndicator = GameObjectPooler.Instance.PickObject(areaRes, transform.position).GetComponent<AreaIndicator>();
        areaIndicator.SetupType(0);
        areaIndicator.SetupAreaCallback(IndicatorCallback);
        areaIndicator.StartIndicator(explosionCountdownTime, trapRadius, false);

        countdownTimeInSecond = explosionCountdownTime;
        bool lightOn = true;
        SwitchState(lightOn);
        popupPanel.ShowPopup(gameObject, popupIconUri, Mathf.FloorToInt(countdownTimeInSecond).ToString());

        // Trace with 2 seconds: there are 4 turns, and the time goes 2.0, 1.5, 1.0, 0.5, 0.0. The
        // popup therefore shows 2, 1, 1, 0, 0. The beep plays on turns 0 and 2, when the light is
        // on, and the last state set is on (red).
        int modifyTurn = Mathf.RoundToInt(explosionCountdownTime / 0.5f);
        for (int i = 0; i < modifyTurn; i++)
        {
            if (lightOn)
            {
                GameSystem.PlaySFX("CountdownBeep");
            }
            yield return countdownDelay;
            countdownTimeInSecond -= 0.5f;
            lightOn = !lightOn;
            SwitchState(lightOn);

            popupPanel.ChangePopup(gameObject, popupIconUri, Mathf.FloorToInt(countdownTimeInSecond).ToString());
        }

        // Waits one more frame, then hides the popup and destroys this object, which also ends the
        // coroutine.
        yield return null;

        popupPanel.HidePopup(gameObject);
        Destroy(this.gameObject);
    }

    protected override void SwitchState(bool isOn)
    {
        base.SwitchState(isOn);
        objectSprite.color = isOn ? Color.red : Color.white;
    }

    private void IndicatorCallback(Vector2 pos)
    {
        GameObject explosion = GameObjectPooler.Instance.PickObject(explosionRes, transform.position);
        // The effect is scaled by the diameter, so a radius of 3 multiplies its scale by 6.
        explosion.transform.localScale *= trapRadius * 2;
        ParticleController particleController = explosion.GetComponent<ParticleController>();
        particleController.SetupAutoDestory();
        particleController.StartPlay();
        GameSystem.PlaySFX("TrapExplosion");
        GameSystem.BroadcastCameraShake();

        // The circle is centered on the position the indicator passes in, not on the trap's
        // transform.
        Collider2D[] objColliders = Physics2D.OverlapCircleAll(pos, trapRadius, explosionMask);
        if (objColliders != null && objColliders.Length > 0)
        {
            foreach (var obj in objColliders)
            {
                // Hittable-tagged objects only receive TakeHit. Everything else takes damage plus
                // knockback pointing away from the center. The knockback falls off with distance:
                // at 3 units the force is 20 / (3 + 1) = 5, and at the center it is 20.
                if (GlobalConfigs.CheckHittable(obj.tag))
                {
                    obj.GetComponent<IHittable>()?.TakeHit(this.gameObject);
                }
                else
                {
                    obj.GetComponent<IBody>()?.TakeDamage(trapElement, trapLevel, GetTrapDamage(), GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE);
                    Vector2 tDir = obj.transform.position;
                    tDir -= pos;
                    float force = 20f / (tDir.magnitude + 1f);
                    obj.GetComponent<IPhysics>()?.ImposeForce(tDir.normalized, force);
                }
            }
        }
    }

    /// <summary>
    /// Scales with stage level. For example, level 2 gives 80 × (1 + 0.5) = 120.
    /// </summary>
    protected float GetTrapDamage()
    {
        return 80f * (1 + 0.25f * trapLevel);
    }
    #endregion
}
