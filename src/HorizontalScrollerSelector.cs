/*
 * Runs a horizontally scrolling icon picker whose selection follows the scroll position.
 * UpdateViews recycles one item per data entry, and a registered update check maps the viewport's
 * centre to an index. MoveNext and MovePrev instead slide the content to a neighbour and commit
 * the selection when the slide ends. Every conversion between index and position uses a step of
 * item width plus layout spacing, both read in LoadViews. OnItemSelectChange moves the frame
 * highlight, refreshes the title text and notifies itemSelectListener.
 */
using SeldaDex.Basics;
using SeldaDex.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HorizontalScrollerSelector : BaseWidget
{
    private ScrollRect scroller;

    private Text selectInfoText;

    private GameObject selectFrame;

    private GameObject hintRoot;

    private List<SelectBoxItem> selectItemList;

    private Queue<SelectBoxItem> cacheItemQueue;

    private GameObject selectItemPrefab;

    private List<BaseItemData> itemDataList;

    private int currentSelectIndex;

    private float viewportSize;

    private float leftPadding;

    private float itemSpace;

    private float rightPadding;

    private float itemSize;

    private bool isAnimate;

    public event System.Action<int> itemSelectListener;

    protected override void LoadViews()
    {
        base.LoadViews();
        scroller = FindComponent<ScrollRect>("Scroller");
        selectInfoText = FindComponent<Text>("SelectInfo/Text");
        selectFrame = FindGameObject("Frame");
        hintRoot = FindGameObject("Hint");
        if (scroller.content != null)
        {
            viewportSize = scroller.viewport.rect.width;
            HorizontalLayoutGroup layoutGroup = scroller.content.GetComponent<HorizontalLayoutGroup>();
            if (layoutGroup != null)
            {
                itemSpace = layoutGroup.spacing;
                leftPadding = layoutGroup.padding.left;
                rightPadding = layoutGroup.padding.right;
            }
            else
            {
                // When the layout group is missing, one is added and zero spacing and padding are
                // assumed, so positions become plain multiples of the item width.
                scroller.content.gameObject.AddComponent<HorizontalLayoutGroup>();
                itemSpace = 0f;
                leftPadding = 0f;
                rightPadding = 0f;
            }
        }
        selectItemPrefab = ResourceUtils.LoadResource<GameObject>("Prefabs/UIComponents/SelectBoxItem");
        // The item width comes from the prefab's LayoutElement preferred width, so every item is
        // treated as the same width.
        itemSize = selectItemPrefab.GetComponent<LayoutElement>().preferredWidth;
    }

    protected override void LoadMembers()
    {
        base.LoadMembers();
        selectItemList = new List<SelectBoxItem>();
        cacheItemQueue = new Queue<SelectBoxItem>();
        itemDataList = new List<BaseItemData>();
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        hintRoot.SetActive(false);
        selectFrame.SetActive(false);
        RegisterUpdateFunction(1, UpdateScrollerCheck);
    }

    public void SetupData(List<BaseItemData> data)
    {
        // This keeps the caller's list itself, and nothing is rebuilt until UpdateViews runs.
        itemDataList = data;
    }

    public void SetSelected(bool select)
    {
        hintRoot.SetActive(select);
        selectFrame.SetActive(select);
    }

    public void SetupCurrentSelect(int index)
    {
        OnItemSelectChange(index);
        // If the index is rejected, the content scrolls to the selection it already holds.
        ChangePositionByIndex(currentSelectIndex);
    }

    public int GetCurrentSelectIndex()
    {
        return currentSelectIndex;
    }

    public void MoveNext()
    {
        int nextIndex = currentSelectIndex + 1;
        // The call is ignored while a slide is running or when there is no next item, so only one
        // slide happens at a time.
        if (!isAnimate && nextIndex >= 0 && nextIndex < itemDataList.Count)
        {
            StartCoroutine(UpdateSelectAnimate(nextIndex));
        }
    }

    public void MovePrev()
    {
        int prevIndex = currentSelectIndex - 1;
        if (!isAnimate && prevIndex >= 0 && prevIndex < itemDataList.Count)
        {
            StartCoroutine(UpdateSelectAnimate(prevIndex));
        }
    }

    private IEnumerator UpdateSelectAnimate(int target)
    {
        isAnimate = true;
        Vector2 anchorPos = scroller.content.anchoredPosition;
        float startPos = anchorPos.x;
        float targetPos = -target * (itemSize + itemSpace);
        float timer = 0f;
        while (timer < 1f)
        {
            // The timer gains five times the unscaled frame time, so the slide takes about 0.2
            // seconds even when time is scaled or paused. Lerp clamps the last step onto the
            // target.
            timer += Time.unscaledDeltaTime * 5f;
            anchorPos.x = Mathf.Lerp(startPos, targetPos, timer);
            scroller.content.anchoredPosition = anchorPos;
            yield return null;
        }
        OnItemSelectChange(target);
        isAnimate = false;
    }

    public void MoveContent(float delta)
    {
        Vector2 anchoredPosition = scroller.content.anchoredPosition;
        anchoredPosition.x += delta;
        scroller.content.anchoredPosition = anchoredPosition;
    }

    private void UpdateScrollerCheck()
    {
        if (scroller.content != null && selectItemList.Count > 0)
        {
            float scrollOffset = -scroller.content.anchoredPosition.x;
            // Only offsets of zero or more are checked, meaning the content is at its start or has
            // moved left.
            if (scrollOffset >= 0f)
            {
                OnItemSelectChange(GetIndexByPosition(scrollOffset + viewportSize / 2f));
            }
        }
    }

    private int GetIndexByPosition(float pos)
    {
        // Example: left padding 10, item width 100, spacing 20, viewport 300 and content x of −240
        // give 240 + 150 − 10 = 380. Then 380 / 120 floors to index 3, which is clamped to the
        // data range.
        pos -= leftPadding;
        return Mathf.Clamp(Mathf.FloorToInt(pos / (itemSize + itemSpace)), 0, itemDataList.Count - 1);
    }

    private void ChangePositionByIndex(int index)
    {
        float scrollOffset = index * (itemSize + itemSpace);
        Vector2 anchoredPosition = scroller.content.anchoredPosition;
        anchoredPosition.x = -scrollOffset;
        scroller.content.anchoredPosition = anchoredPosition;
    }

    protected override void BeforeUpdate()
    {
        base.BeforeUpdate();
        // UpdateViews marks the item whose index equals this value, so a rebuild starts with the
        // first item selected.
        currentSelectIndex = 0;
    }

    public override void UpdateViews()
    {
        CacheItems();
        if (itemDataList != null)
        {
            for (int i = 0; i < itemDataList.Count; i++)
            {
                SelectBoxItem item = PickItem();
                BaseItemData baseItemData = itemDataList[i];
                selectItemList.Add(item);
                // Recycled items can sit anywhere among the content's children, so each one is
                // moved last to keep child order equal to data order for the layout.
                item.transform.SetAsLastSibling();
                // The icon key joins CommonIcon, a dot, the identifier and the number, so
                // identifier A with number 3 gives CommonIcon.A3.
                string data = string.Format("{0}.{1}{2}", "CommonIcon", baseItemData.identifier, baseItemData.number);
                item.SetupData(data, currentSelectIndex == i);
                item.NotifyUpdate();
            }
        }
        UpdateCurrentItemInfo();
    }

    private void UpdateCurrentItemInfo()
    {
        if (currentSelectIndex >= 0 && currentSelectIndex < itemDataList.Count)
        {
            selectInfoText.text = itemDataList[currentSelectIndex].title;
        }
    }

    private void OnItemSelectChange(int index)
    {
        // Out-of-range or unchanged indices do nothing. The listener hears the new index before
        // the highlight moves, and items must already be built at both the old and the new index.
        if (index >= 0 && index < itemDataList.Count && currentSelectIndex != index)
        {
            if (this.itemSelectListener != null)
            {
                this.itemSelectListener(index);
            }
            selectItemList[currentSelectIndex].SetupFrame(false);
            currentSelectIndex = index;
            selectItemList[currentSelectIndex].SetupFrame(true);
            UpdateCurrentItemInfo();
        }
    }

    private void CacheItems()
    {
        for (int i = 0; i < selectItemList.Count; i++)
        {
            selectItemList[i].SetActive(false);
            cacheItemQueue.Enqueue(selectItemList[i]);
        }
        selectItemList.Clear();
    }

    private SelectBoxItem PickItem()
    {
        SelectBoxItem selectBoxItem;
        if (cacheItemQueue.Count > 0)
        {
            selectBoxItem = cacheItemQueue.Dequeue();
            selectBoxItem.SetActive(true);
        }
        else
        {
            // New items are created under the content, with their scale reset to one.
            GameObject obj = Object.Instantiate(selectItemPrefab, scroller.content);
            obj.transform.localScale = Vector3.one;
            selectBoxItem = obj.GetComponent<SelectBoxItem>();
        }
        return selectBoxItem;
    }
}
