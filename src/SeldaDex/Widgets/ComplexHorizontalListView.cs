/*
 * Horizontally scrolling list that keeps live objects only for the items near the viewport and
 * reuses the rest through a cache. ResetSlider rebuilds one placeholder per item with its width,
 * type and left offset, resizes the content, and returns headIndex, the first position whose item
 * type differs from the previous data. UpdateSlider uses headIndex to keep live items before that
 * position and rebind them to new data in place, creating or recycling only the rest.
 * UpdateRecycle, called as the scroll position changes, adds items that come into view and returns
 * items that leave it to the cache, then moves sliderRoot so the remaining items stay on their
 * placeholder offsets. activeDeque holds the live items in ascending index order.
 */
using SeldaDex.Basics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SeldaDex.Widgets
{
    public class ComplexHorizontalListView : BaseComplexListView
    {
        /// <summary>
        /// Used both by the layout group and for placeholder offsets, so the two stay in step.
        /// </summary>
        public float spacing = 0f;                  //间距

        /// <summary>
        /// Left padding, each item's width plus spacing, then right padding.
        /// </summary>
        protected float listWidth = 0f;                 //滚动条整体宽度
        protected float viewportWidth = 0f;
        /// <summary>
        /// Holds the scroll distance as a positive number, the negated content x position.
        /// </summary>
        protected float lastSliderPosition = 0f;    //上一帧滚动条位置
        protected float currSliderPosition = 0f;    //当前滚动条位置

        protected override void InitializeContainer()
        {
            Vector2 pivot = new Vector2(0f, 1f);

            viewportWidth = scrollRect.viewport.rect.width;

            contentRoot.anchorMin = Vector2.zero;
            contentRoot.anchorMax = pivot;
            contentRoot.pivot = pivot;

            // init cache root object
            GameObject objectRoot = new GameObject("ObjectCacheRoot");
            cacheRoot = objectRoot.transform;
            cacheRoot.SetParent(contentRoot.parent);
            cacheRoot.localPosition = Vector3.zero;
            cacheRoot.localScale = Vector3.one;

            // init slider root object
            GameObject sliderObject = new GameObject("SliderRootObject");
            sliderRoot = sliderObject.AddComponent<RectTransform>();
            sliderRoot.SetParent(contentRoot);
            sliderRoot.localScale = Vector3.one;
            sliderRoot.localPosition = Vector3.zero;
            sliderRoot.anchorMin = Vector2.zero;
            sliderRoot.anchorMax = pivot;
            sliderRoot.pivot = pivot;
            sliderRoot.anchoredPosition = Vector2.zero;
            sliderRoot.sizeDelta = Vector2.zero;

            // 锁定在水平方向
            scrollRect.horizontal = true;
            scrollRect.vertical = false;

            // 添加 HorizontalLayoutGroup 用于管理滚动条内部元素
            HorizontalLayoutGroup sliderLayout = sliderRoot.gameObject.AddComponent<HorizontalLayoutGroup>();
            // Horizontal padding stays zero because the left padding is applied through the
            // slider's x position.
            sliderLayout.padding = new RectOffset(0, 0, paddingOffset.top, paddingOffset.bottom);
            sliderLayout.spacing = spacing;
            sliderLayout.childForceExpandHeight = true;
            sliderLayout.childControlHeight = true;
            // The layout group sets each child's width and height from the child's layout values.
            sliderLayout.childControlWidth = true;

            ContentSizeFitter filter = sliderRoot.gameObject.AddComponent<ContentSizeFitter>();
            // The slider's width follows the live items.
            filter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

            PutSliderIntoPosition(paddingOffset.left);
            lastSliderPosition = 0f;
        }

        protected override void UpdateRecycle()
        {
            if (baseAdapter != null && baseAdapter.GetCount() > 0)
            {
                // Content moves left as the user scrolls right, so the negation gives a growing
                // positive distance.
                currSliderPosition = -contentRoot.anchoredPosition.x;
                if (currSliderPosition > lastSliderPosition)
                {
                    // slider position move tail
                    if (activeDeque.PeekTail().itemIndex < baseAdapter.GetCount() - 1 &&
                        placeholderList[activeDeque.PeekTail().itemIndex].itemOffset < currSliderPosition + viewportWidth)
                    {
                        // Adds items through one past the one at the viewport's right edge,
                        // clamped to the last index.
                        int targetIndex = FindIndexByPosition(currSliderPosition + viewportWidth);
                        targetIndex = Mathf.Min(targetIndex + 1, baseAdapter.GetCount() - 1);
                        // PeekTail is read once when the loop starts, so the new tail items do not
                        // shift the start.
                        for (int i = activeDeque.PeekTail().itemIndex + 1; i <= targetIndex; i++)
                        {
                            GetSingleItemByIndex(i, false);
                        }
                    }

                    // The next item's offset lying left of the scroll position means the head item
                    // is fully out of view. The last item has no next one, so it stays.
                    if (activeDeque.PeekHead().itemIndex >= 0 && activeDeque.PeekHead().itemIndex + 1 < placeholderList.Count &&
                        placeholderList[activeDeque.PeekHead().itemIndex + 1].itemOffset < currSliderPosition)
                    {
                        // recycle prev items
                        int targetIndex = FindIndexByPosition(currSliderPosition);
                        // Keeps one item before the visible one as a margin.
                        targetIndex = Mathf.Max(targetIndex - 1, 0);
                        // The loop bound is fixed at the start, so it removes targetIndex minus
                        // the old head index items.
                        for (int i = activeDeque.PeekHead().itemIndex; i < targetIndex; i++)
                        {
                            PutItemIntoCache(activeDeque.DequeueHead());
                        }

                        // Removing items from the front shifts the layout left, so the slider
                        // moves to the new first item's offset.
                        PutSliderIntoPosition(placeholderList[targetIndex].itemOffset);
                    }
                }
                else if (currSliderPosition < lastSliderPosition)
                {
                    // slider position move to head
                    if (activeDeque.PeekHead().itemIndex > 0 && placeholderList[activeDeque.PeekHead().itemIndex + 1].itemOffset > currSliderPosition)
                    {
                        // fill the blank
                        int targetIndex = FindIndexByPosition(currSliderPosition);
                        targetIndex = Mathf.Max(targetIndex - 1, 0);
                        // Walks backward so each EnqueueHead keeps the deque in ascending index
                        // order.
                        for (int i = activeDeque.PeekHead().itemIndex - 1; i >= targetIndex; i--)
                        {
                            GetSingleItemByIndex(i, true);
                        }

                        PutSliderIntoPosition(placeholderList[targetIndex].itemOffset);
                    }

                    // Recycle tail items whose left edge lies past the viewport's right edge.
                    if (activeDeque.PeekTail().itemIndex < baseAdapter.GetCount() && placeholderList[activeDeque.PeekTail().itemIndex].itemOffset > currSliderPosition + viewportWidth)
                    {
                        // recycle subsequent items
                        int targetIndex = FindIndexByPosition(currSliderPosition + viewportWidth);
                        // Keeps one item past the visible edge, clamped to the last index.
                        targetIndex = Mathf.Min(targetIndex + 1, baseAdapter.GetCount() - 1);
                        for (int i = activeDeque.PeekTail().itemIndex; i >= targetIndex + 1; i--)
                        {
                            PutItemIntoCache(activeDeque.DequeueTail());
                        }
                    }
                }

                lastSliderPosition = currSliderPosition;
            }
        }

        protected override void UpdateSlider()
        {
            // Live items before headIndex still have the same type and can be rebound without
            // recycling.
            int headIndex = ResetSlider();
            if (baseAdapter != null && baseAdapter.GetCount() > 0)
            {
                // The saved position is past the new end, so the list is rebuilt from the item
                // that puts its end at the viewport's right edge.
                if (lastSliderPosition > listWidth - viewportWidth)
                {
                    int index = FindIndexByPosition(listWidth - viewportWidth);
                    // Dequeues count minus headIndex items from the tail, for example 10 items and
                    // headIndex 7 remove 3.
                    for (int i = headIndex; i < baseAdapter.GetCount(); i++)
                    {
                        PutItemIntoCache(activeDeque.DequeueTail());
                    }
                    // Start and bound are fixed, for example index 5, 6 live items and 10 items
                    // run for i 11 and 10, leaving 4.
                    for (int i = index + activeDeque.Count; i >= baseAdapter.GetCount(); i--)
                    {
                        PutItemIntoCache(activeDeque.DequeueTail());
                    }
                    for (int i = index; i < baseAdapter.GetCount(); i++)
                    {
                        // Reuses the live item at the same position from the front when its type
                        // still matches, otherwise fetches a new one at the tail.
                        if (i < headIndex && (i - index) < activeDeque.Count)
                        {
                            RecycleItem item = activeDeque[i - index];
                            item.itemIndex = i;
                            // Rebinds the reused object to its new index and data.
                            item.itemObject = baseAdapter.GetObject(item.itemObject, i);
                        }
                        else
                        {
                            GetSingleItemByIndex(i, false);
                        }
                    }

                    // move slider to target position
                    PutSliderIntoPosition(placeholderList[index].itemOffset);

                    return;
                }
                else
                {
                    // find current view port visit item start & end index
                    int startItemIndex = FindIndexByPosition(lastSliderPosition);
                    // Item at the viewport's right edge.
                    int endItemIndex = FindIndexByPosition(lastSliderPosition + viewportWidth);

                    // prev recycle head temp
                    startItemIndex = Mathf.Max(startItemIndex - 1, 0);
                    endItemIndex = Mathf.Min(endItemIndex + 1, baseAdapter.GetCount() - 1);

                    // Dequeues endItemIndex minus headIndex plus one items from the tail, for
                    // example headIndex 3 and end 6 remove 4, and none when headIndex is past the
                    // end.
                    for (int i = headIndex; i <= endItemIndex; i++)
                    {
                        PutItemIntoCache(activeDeque.DequeueTail());
                    }

                    // update current slider position
                    for (int i = startItemIndex; i <= endItemIndex; i++)
                    {
                        // Positions are counted from startItemIndex, matching the front of the
                        // deque.
                        if (i < headIndex && (i - startItemIndex) < activeDeque.Count)
                        {
                            RecycleItem item = activeDeque[i - startItemIndex];
                            item.itemIndex = i;
                            item.itemObject = baseAdapter.GetObject(item.itemObject, i);
                        }
                        else
                        {
                            GetSingleItemByIndex(i, false);
                        }
                    }

                    return;
                }

            }

            // update empty list, recycle all items into cache
            int count = activeDeque.Count;
            for (int i = 0; i < count; i++)
            {
                PutItemIntoCache(activeDeque.DequeueTail());
            }


            // Empty or missing adapter: slider goes back to the left padding and the saved
            // position resets.
            PutSliderIntoPosition(paddingOffset.left);
            lastSliderPosition = 0f;
        }

        protected virtual void GetSingleItemByIndex(int index, bool head)
        {
            // No range check here, so callers clamp the index to the item count.
            int objectType = baseAdapter.GetObjectType(index);
            RecycleItem item = TakeItemFromCache(objectType);
            item.itemIndex = index;
            item.itemObject = baseAdapter.GetObject(item.itemObject, item.itemIndex);
            PutItemIntoSlider(item, head);
            if (head)
            {
                activeDeque.EnqueueHead(item);
            }
            else
            {
                activeDeque.EnqueueTail(item);
            }
        }

        protected virtual int ResetSlider()
        {
            // Stays -1 until a type mismatch is found.
            int headIndex = -1;
            // Built fresh so the loop can still compare against the previous placeholderList, and
            // it replaces that list at the end.
            List<RecycleItemPlaceHolder> oldPlaceholderList = new List<RecycleItemPlaceHolder>();
            listWidth = 0;

            if (baseAdapter != null)
            {
                listWidth += paddingOffset.left;
                for (int i = 0; i < baseAdapter.GetCount(); i++)
                {
                    // save item into placeholder list for performance
                    RecycleItemPlaceHolder itemPlaceHolder = new RecycleItemPlaceHolder();
                    itemPlaceHolder.itemSize = baseAdapter.GetObjectSize(i);
                    itemPlaceHolder.itemType = baseAdapter.GetObjectType(i);
                    itemPlaceHolder.itemOffset = listWidth;
                    // Records the first position whose type changed, for example old types A, A, B
                    // and new types A, B, B give headIndex 1.
                    if (i < placeholderList.Count && headIndex < 0 && placeholderList[i].itemType != itemPlaceHolder.itemType)
                    {
                        headIndex = i;
                    }
                    listWidth += itemPlaceHolder.itemSize;
                    listWidth += spacing;
                    oldPlaceholderList.Add(itemPlaceHolder);
                }
                listWidth += paddingOffset.right;
                if (headIndex < 0)
                {
                    // No compared position differs, including when the new list is longer, so
                    // headIndex is the new item count.
                    headIndex = oldPlaceholderList.Count;
                }                                    
            }

            // resize slider
            Vector2 size = contentRoot.sizeDelta;
            size.x = listWidth;
            size.y = 0;
            contentRoot.sizeDelta = size;

            // From here on, offsets and types describe the new data.
            placeholderList = oldPlaceholderList;

            return headIndex;
        }

        protected override void PutSliderIntoPosition(float targetOffset)
        {
            Vector2 anchoredPosition = sliderRoot.anchoredPosition;
            anchoredPosition.x = targetOffset;
            sliderRoot.anchoredPosition = anchoredPosition;
        }
    }
}
