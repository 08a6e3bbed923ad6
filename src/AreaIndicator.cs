/*
 * Shows a telegraph for an area effect: a background sprite sized to the area and an inner sprite
 * that grows from nothing to the same size over a countdown. When the countdown ends, the optional
 * callback receives the indicator's position. Callers pick the shape with SetupType, may set the
 * callback, then call StartIndicator, and StopIndicator cancels it. At the end the object goes
 * back to GameObjectPooler or is only deactivated, as chosen at start.
 */
using UnityEngine;
using System.Collections;
using System;

public class AreaIndicator : MonoBehaviour
{
    public const int ENUM_ARAE_TYPE_CIRCLE = 0;
    public const int ENUM_ARAE_TYPE_FAN = 1;
    // The melee swing area is the fan.
    public const int TYPE_CIRCLE = ENUM_ARAE_TYPE_CIRCLE;
    public const int TYPE_BOX = ENUM_ARAE_TYPE_FAN;

    public enum IndicatorType {
        Circle = ENUM_ARAE_TYPE_CIRCLE
    }

    public SpriteRenderer areaBG;

    public SpriteRenderer indicator;

    private Action<Vector2> areaCallback;

    private int areaType;
    private float areaSize;
    private float countdownTime;

    private Vector3 basicScaler;

    private bool isAutoDestory;

    private void Awake()
    {
        // Scale per unit of radius: a radius of 4 gives a background scale of (1, 1, 1).
        basicScaler = new Vector3(0.25f, 0.25f, 0.25f);
    }

    public void SetupType(int type)
    {
        areaType = type;

        string imgName;
        // Any type other than ENUM_ARAE_TYPE_CIRCLE gets the fan sprite.
        if (areaType == ENUM_ARAE_TYPE_CIRCLE)
            imgName = "CircleAreaIndicator";
        else
            imgName = "FanAreaIndicator";

        areaBG.sprite = GameSystem.Instance.atlasService.GetSprite("CharacterBase", imgName);
        indicator.sprite = GameSystem.Instance.atlasService.GetSprite("CharacterBase", imgName);
    }

    public void SetupAreaCallback(Action<Vector2> callback)
    {
        areaCallback = callback;
    }

    public void StartIndicator(float time, float radius, bool autoDestory = false)
    {
        gameObject.SetActive(true);
        countdownTime = time;
        areaSize = radius;
        isAutoDestory = autoDestory;

        StartCoroutine(UpdateIndicator());
    }

    public void StopIndicator()
    {
        // Stopping the coroutine before deactivating means a cancelled indicator never fires its
        // callback.
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    private IEnumerator UpdateIndicator()
    {
        float timer = 0;
        areaBG.transform.localScale = basicScaler*areaSize;
        indicator.transform.localScale = Vector3.zero;
        // With a countdown of 0 or less the loop is skipped, and the callback fires on the
        // coroutine's first step.
        while (timer < countdownTime)
        {
            timer += Time.deltaTime;
            // timer / countdownTime runs from 0 toward 1 and Lerp clamps any overshoot, so halfway
            // through the inner sprite is half the background's scale. Only x and y are
            // interpolated, so the z scale becomes 0.
            indicator.transform.localScale = Vector2.Lerp(Vector2.zero, areaBG.transform.localScale, timer / countdownTime);
            yield return null;
        }

        if (areaCallback != null)
            areaCallback(transform.position);

        
        // One more frame passes after the callback before the object is pooled or hidden.
        yield return null;

        if (isAutoDestory)
        {
            GameObjectPooler.Instance.CacheObject(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
