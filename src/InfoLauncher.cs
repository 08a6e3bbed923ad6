/*
 * Pops coloured text items above one spot on the UI. ShowTextInfo only queues text, and OnUpdate
 * starts at most one queued text per run of a 0.2-second delay timer. Each started text runs a
 * coroutine that scales and lifts it, holds it for 0.2 seconds, fades it out and returns it to a
 * pool of inactive Text objects. ClearTextItems stops all of this and pools every active item,
 * which resets the launcher for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using SeldaDex.Basics;
using SeldaDex.Services;
using SeldaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class InfoLauncher : BaseObject
{
    private RectTransform launcherTransform;

    /// <summary>
    /// Texts currently animating; CacheTextItem moves them to cacheTextQueue for PickTextItem to
    /// reuse.
    /// </summary>
    private List<Text> activeTextList;
    private Queue<Text> cacheTextQueue;
    private Queue<TextInfo> contentQueue;

    private ResourceURI textRes;

    private CommonTimer infoDelayTimer;
    private WaitForSeconds displayDelay;

    protected override void OnAwake()
    {
        base.OnAwake();
        launcherTransform = GetComponent<RectTransform>();
        infoDelayTimer = new CommonTimer(0.2f);
        textRes = new ResourceURI("Prefabs/UIComponents/InfoTextItem", ResourceType.Build_in);
        activeTextList = new List<Text>();
        cacheTextQueue = new Queue<Text>();
        contentQueue = new Queue<TextInfo>();
        displayDelay = new WaitForSeconds(0.2f);
    }

    protected override void OnUpdate()
    {
        infoDelayTimer.UpdateTimer(Time.deltaTime);
        // Spacing the starts keeps several texts from popping in the same frame; the timer is
        // reset only when a text is started.
        if (infoDelayTimer.Done && contentQueue.Count > 0)
        {
            var info = contentQueue.Dequeue();
            StartCoroutine(UpdateTextInfo(info.content, info.color));
            infoDelayTimer.ResetTimer();
        }
    }

    public void SetupAnchoredPosition(Vector2 pos)
    {
        launcherTransform.anchoredPosition = pos;
    }

    public void ShowTextInfo(string content, Color color)
    {
        contentQueue.Enqueue(new TextInfo(content, color));
    }

    private IEnumerator UpdateTextInfo(string content, Color textColor)
    {
        var itemText = PickTextItem();
        itemText.text = content;
        itemText.color = textColor;
        itemText.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        yield return UpdateTextScale(itemText);
        yield return displayDelay;
        yield return UpdateTextFade(itemText);
    }

    /// <summary>
    /// The timer runs at three times real time, so the whole pop takes about 1/3 second. Scale
    /// grows from 0 to 1.4 over the first 0.8 units (about 0.27 s), then settles to 1 over the last
    /// 0.2. The text rises 30 units from a random horizontal offset during the first 0.8 units
    /// only.
    /// </summary>
    private IEnumerator UpdateTextScale(Text text)
    {
        const float durationOne = 0.8f;
        const float durationTwo = 0.2f;
        const float totalDuration = 1.0f;
        float scaleTimer = 0f;
        var startScale = Vector3.zero;
        var middleScale = Vector3.one * 1.4f;
        var finishScale = Vector3.one;
        
        float moveTimer = 0f;
        var startPosition = Vector2.zero;
        // The random x offset, with bounds 20 and -20, keeps consecutive texts from stacking
        // exactly.
        startPosition.x = NumberUtils.RandomFloat(20f, -20f);
        var finishPosition = startPosition;
        finishPosition.y += 30f;
        while (scaleTimer < totalDuration)
        {
            scaleTimer += Time.deltaTime * 3f;
            if (scaleTimer <= durationOne)
            {
                text.transform.localScale = Vector3.Lerp(startScale, middleScale, scaleTimer / durationOne);
            }
            else
            {
                text.transform.localScale = Vector3.Lerp(middleScale, finishScale,
                    (scaleTimer - durationOne) / durationTwo);
            }
            moveTimer += Time.deltaTime * 3f;
            if (moveTimer <= durationOne)
            {
                text.GetComponent<RectTransform>().anchoredPosition =
                    Vector2.Lerp(startPosition, finishPosition, moveTimer / durationOne);
            }
            yield return null;
        }
    }

    private IEnumerator UpdateTextMove(Text text)
    {
        float timer = 0.0f;
        var startPosition = Vector2.zero;
        startPosition.x = NumberUtils.RandomFloat(20f, -20f);
        var finishPosition = startPosition;
        // Drifts 60 units up over about half a second, as the timer runs at twice real time.
        finishPosition.y += 60f;
        while (timer < 1.0f)
        {
            timer += Time.deltaTime * 2f;
            text.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(startPosition, finishPosition, timer);
            yield return null;
        }
    }

    private IEnumerator UpdateTextFade(Text text)
    {
        float timer = 0.0f;
        Color originColor = text.color;
        while (timer < 1.0f)
        {
            // At ten times real time the fade lasts about 0.1 seconds before the item is pooled.
            timer += Time.deltaTime * 10f;
            text.color = Color.Lerp(originColor, Color.clear, timer);
            yield return null;
        }

        CacheTextItem(text);
    }

    public void ClearTextItems()
    {
        // Stopping the coroutines first keeps a running animation from touching or pooling an item
        // after it has been cleared.
        StopAllCoroutines();
        contentQueue.Clear();
        // The count is taken once because each CacheTextItem call removes an item from
        // activeTextList.
        int length = activeTextList.Count;
        for (int i = 0; i < length; i++)
        {
            CacheTextItem(activeTextList.GetLast());
        }
    }

    private Text PickTextItem()
    {
        Text result;
        if (cacheTextQueue.Count > 0)
        {
            result = cacheTextQueue.Dequeue();
            result.gameObject.SetActive(true);
        }
        else
        {
            var obj = GameSystem.CreateObject(textRes);
            obj.transform.SetParent(transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            result = obj.GetComponent<Text>();
        }
        activeTextList.Add(result);
        return result;
    }

    private void CacheTextItem(Text text)
    {
        text.gameObject.SetActive(false);
        activeTextList.Remove(text);
        cacheTextQueue.Enqueue(text);
    }

    public class TextInfo
    {
        public string content;
        public Color color;

        public TextInfo(string content, Color color)
        {
            this.content = content;
            this.color = color;
        }
    }
}
