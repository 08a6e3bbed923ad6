/*
 * Draws a fan of aiming lines from a start point and widens them over a given delay. It then
 * passes the start point and central direction to the shot callback. Lines are pooled:
 * PickShootLine reuses hidden renderers from the queue or instantiates the ShootLine asset under
 * this transform. ClearShootLines hides them and queues them again. StartIndicator first stops any
 * run in progress, so one set of lines is shown at a time.
 */
using System.Collections;
using System.Collections.Generic;
using SeldaDex.Services;
using UnityEngine;

public class ShotIndicator : MonoBehaviour
{
    private List<LineRenderer> shootLines;
    private Queue<LineRenderer> shootLineQueue;
    private ResourceURI shootLineRes;
    private int lineCount;
    private float lineSpread;
    private float delayTime;
    private Vector2 lineDir;
    private Vector2 startPoint;

    System.Action<Vector2, Vector2> shotCallback;
    public void SetupCallback(System.Action<Vector2, Vector2>callback){
        shotCallback = callback;
    }
    private void Awake()
    {
        shootLines = new List<LineRenderer>();
        shootLineQueue = new Queue<LineRenderer>();
        shootLineRes = new ResourceURI("ShootLine", ResourceType.Asset_Bundle);
    }
    public void StartIndicator(Vector2 point, Vector2 dir, float delay, int count = 1, float spread = 2f)
    {
        // A running indicator is replaced: its lines go back to the pool and its shot is dropped.
        StopIndicator();
        startPoint = point;
        lineDir = dir;
        lineCount = count;
        lineSpread = spread;
        delayTime = delay;
        StartCoroutine(UpdateIndicator());
    }
    public void StopIndicator(){
        StopAllCoroutines();
        ClearShootLines();
    }
    private IEnumerator UpdateIndicator()
    {
        float lineTimer = 0f;

        PickShootLine(lineCount);
        // Lines are rotated about the middle index. With 3 lines and spread 2, the offsets are -2,
        // 0 and +2 degrees. With 2 lines, index 1 is the centre, giving -2 and 0.
        var centerIndex = shootLines.Count / 2;
        for (int i = 0; i < shootLines.Count; i++)
        {
            var shootDir = Quaternion.Euler(0f, 0f, lineSpread * (i - centerIndex)) * lineDir;
            // Each line is 256 units long. Both widths start at zero so nothing shows before the
            // widening begins.
            var endPoint = startPoint + (Vector2)shootDir * 256f;
            shootLines[i].SetPosition(0, startPoint);
            shootLines[i].SetPosition(1, endPoint);
            shootLines[i].startWidth = 0f;
            shootLines[i].endWidth = 0f;
        }
        while (lineTimer < 1f)
        {
            // A delay of 0.5 at 60 fps adds about 0.033 per frame, reaching 1 after roughly 30
            // frames. Lerp holds the width at 0.08 once the timer passes 1.
            lineTimer += Time.deltaTime / delayTime;
            for (int i = 0; i < shootLines.Count; i++)
            {
                shootLines[i].startWidth = Mathf.Lerp(0, 0.08f, lineTimer);
                shootLines[i].endWidth = Mathf.Lerp(0, 0.08f, lineTimer);
            }
            yield return null;
        }
        shotCallback?.Invoke(startPoint, lineDir);
        // The lines stay one more frame after the callback before going back to the pool.
        yield return null;
        ClearShootLines();
    }
    protected void PickShootLine(int count)
    {
        shootLines.Clear();
        for (int i = 0; i < count; i++)
        {
            LineRenderer curLine;
            if (shootLineQueue.Count <= 0)
            {
                curLine = GameObject.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(shootLineRes), transform).GetComponent<LineRenderer>();
            }
            else
            {
                curLine = shootLineQueue.Dequeue();
                curLine.gameObject.SetActive(true);
            }
            shootLines.Add(curLine);
        }
    }

    protected void ClearShootLines()
    {
        for (int i = 0; i < shootLines.Count; i++)
        {
            shootLines[i].gameObject.SetActive(false);
            shootLineQueue.Enqueue(shootLines[i]);
        }
        shootLines.Clear();
    }
}
