/*
 * Horizontally scrolling grid that keeps live objects only for the columns near the viewport and
 * reuses the rest through a cache. Items fill columns of rowCount from top to bottom, so item i
 * sits in column i / rowCount. ResetSlider builds one placeholder per column, holding its left
 * offset and width from the adapter, and sizes the content to the total width. UpdateSlider
 * rebuilds the visible columns after the data changes. UpdateRecycle compares the current scroll
 * distance with lastSliderPosition, adds columns that come into view, returns columns that leave
 * it to the cache, and moves sliderRoot so the laid-out items stay on their placeholder offsets.
 * activeDeque is kept in ascending item order by always adding to the head in reverse and to the
 * tail in forward order.
 */
using SeldaDex.Basics;
using UnityEngine;
using UnityEngine.UI;


namespace SeldaDex.Widgets
{
    public class ComplexHorizontalGridView : BaseComplexListView
    {
        /// <summary>
        /// Used as a divisor and as the GridLayoutGroup row constraint, so it must be at least 1.
        /// </summary>
        public int rowCount = 4;                    //行数
        public Vector2 spacing = new Vector2();     //间距

        /// <summary>
        /// y is fixed from the viewport height, and x is the mean column width from ResetSlider,
        /// because GridLayoutGroup takes a single cell size.
        /// </summary>
        protected Vector2 cellSize = Vector2.zero;  //单元大小
        /// <summary>
        /// Number of columns, the item count divided by rowCount and rounded up.
        /// </summary>
        protected int colCount = 0;                 //列数
        /// <summary>
        /// Left padding, then each column's width plus spacing.x, then right padding, in the same
        /// units as the placeholder offsets.
        /// </summary>
        protected float gridWidth = 0f;             //滚动条整体宽度
        protected float viewportWidth = 0f;
        /// <summary>
        /// Holds the scroll distance as a positive number, the negated content x position.
        /// </summary>
        protected float lastSliderPosition = 0f;    //上一帧滚动条位置
        protected float currSliderPosition = 0f;    //当前滚动条位置

        protected override void InitializeContainer()
        {
            // Top-left pivot, with anchors at x 0 spanning the full height, so width comes from
            // sizeDelta.x and offsets grow to the right.
            Vector2 pivot = new Vector2(0f, 1f);

            viewportWidth = scrollRect.viewport.rect.width;

            contentRoot.anchorMin = Vector2.zero;
            contentRoot.anchorMax = pivot;
            contentRoot.pivot = pivot;

            // 计算每个元素的大小
            cellSize.y = (scrollRect.viewport.rect.height - paddingOffset.top - paddingOffset.bottom - spacing.y * (rowCount - 1)) / rowCount;

            // init cache root object
            GameObject objectRoot = new GameObject("ObjectCacheRoot");
            cacheRoot = objectRoot.transform;
            // Parented beside contentRoot, not inside it, so cached objects are not placed by the
            // grid layout.
            cacheRoot.SetParent(contentRoot.parent);
            cacheRoot.localPosition = Vector3.zero;
            cacheRoot.localScale = Vector3.one;

            // init slider root object
            GameObject sliderObject = new GameObject("SliderRootObject");
            // Holds only the live items, and PutSliderIntoPosition moves it inside contentRoot to
            // the first live column's offset.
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

            // 添加 GridLayoutGroup 用于管理滚动条内部元素
            GridLayoutGroup sliderLayout = sliderRoot.gameObject.AddComponent<GridLayoutGroup>();
            // Horizontal padding stays zero because the left padding is applied through the
            // slider's x position instead.
            sliderLayout.padding = new RectOffset(0, 0, paddingOffset.top, paddingOffset.bottom);
            sliderLayout.spacing = spacing;
            // Vertical start axis with a fixed row count fills each column top to bottom, which
            // matches the index-to-column math used everywhere else.
            sliderLayout.startAxis = GridLayoutGroup.Axis.Vertical;
            sliderLayout.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            sliderLayout.constraintCount = rowCount;

            ContentSizeFitter filter = sliderRoot.gameObject.AddComponent<ContentSizeFitter>();
            // The slider's width follows however many columns are live.
            filter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

            PutSliderIntoPosition(paddingOffset.left);
            lastSliderPosition = 0f;
        }

        protected override void UpdateRecycle()
        {
            // No recycling happens when the whole grid fits in the viewport or when nothing is
            // live yet.
            if (baseAdapter != null && baseAdapter.GetCount() > 0 && gridWidth > viewportWidth && activeDeque.Count > 0)
            {
                // Content moves left as the user scrolls right, so the negation gives a growing
                // positive distance.
                currSliderPosition = -contentRoot.anchoredPosition.x;
                if (currSliderPosition > lastSliderPosition)
                {
                    // slider position move to tail
                    RecycleItem tailItem = activeDeque.PeekTail();
                    // Column of the last live item, for example index 13 with 4 rows is column 3.
                    int itemCol = tailItem.itemIndex / rowCount;
                    // Fill only when more items exist and the tail column's left edge is already
                    // left of the viewport's right edge.
                    if (tailItem.itemIndex < baseAdapter.GetCount() - 1 &&
                        placeholderList[itemCol].itemOffset < currSliderPosition + viewportWidth)
                    {
                        // fill the blank 
                        int targetIndex = FindIndexByPosition(currSliderPosition + viewportWidth);
                        // Adds one extra column past the visible edge, clamped to the last column.
                        targetIndex = Mathf.Min(targetIndex + 1, colCount - 1);
                        for (int i = itemCol + 1; i <= targetIndex; i++)
                        {
                            for (int j = 0; j < rowCount; j++)
                            {
                                int index = i * rowCount + j;
                                // Indexes past the item count in a partial last column are skipped
                                // inside GetSingleItemByIndex.
                                GetSingleItemByIndex(index, false);
                            }
                        }
                    }

                    RecycleItem headItem = activeDeque.PeekHead();
                    itemCol = headItem.itemIndex / rowCount;
                    // The head column is fully out of view once the next column's offset is left
                    // of the scroll position.
                    if (headItem.itemIndex >= 0 && placeholderList[itemCol + 1].itemOffset < currSliderPosition)
                    {
                        // recycle prev items
                        int targetIndex = FindIndexByPosition(currSliderPosition);
                        // Keeps one column before the visible one as a margin.
                        targetIndex = Mathf.Max(targetIndex - 1, 0);
                        for (int i = itemCol; i < targetIndex; i++)
                        {
                            for (int j = 0; j < rowCount; j++)
                            {
                                // Removes rowCount items per column, matching the full columns
                                // that precede the last one.
                                RecycleItem item = activeDeque.DequeueHead();
                                PutItemIntoCache(item);
                            }
                        }

                        // Removing items from the front of the layout shifts the rest left, so the
                        // slider moves to the new first column's offset to keep them in place.
                        PutSliderIntoPosition(placeholderList[targetIndex].itemOffset);
                    }
                }
                else if (currSliderPosition < lastSliderPosition)
                {
                    // slider position move to head
                    RecycleItem headItem = activeDeque.PeekHead();
                    int itemCol = headItem.itemIndex / rowCount;
                    // The head column still reaches into view, so earlier columns must be added.
                    if (headItem.itemIndex > 0 && placeholderList[itemCol + 1].itemOffset > currSliderPosition)
                    {
                        // fill the blank
                        int targetIndex = FindIndexByPosition(currSliderPosition);
                        targetIndex = Mathf.Max(targetIndex - 1, 0);
                        // Columns and rows run in reverse so each EnqueueHead leaves the deque in
                        // ascending index order.
                        for (int i = itemCol - 1; i >= targetIndex; i--)
                        {
                            for (int j = rowCount - 1; j >= 0; j--)
                            {
                                int index = i * rowCount + j;
                                GetSingleItemByIndex(index, true);
                            }
                        }

                        // Moves the slider back to the offset of the new first live column.
                        PutSliderIntoPosition(placeholderList[targetIndex].itemOffset);
                    }

                    RecycleItem tailItem = activeDeque.PeekTail();
                    itemCol = tailItem.itemIndex / rowCount;
                    // Recycle tail columns whose left edge lies past the viewport's right edge.
                    if (tailItem.itemIndex < baseAdapter.GetCount() &&
                        placeholderList[itemCol].itemOffset > currSliderPosition + viewportWidth)
                    {
                        // recycle subsequent items
                        int targetIndex = FindIndexByPosition(currSliderPosition + viewportWidth);
                        // Keeps one column beyond the visible edge, clamped to the last column.
                        targetIndex = Mathf.Min(targetIndex + 1, colCount - 1);
                        for (int i = itemCol; i >= targetIndex + 1; i--)
                        {
                            for (int j = rowCount - 1; j >= 0; j--)
                            {
                                // The last column may be partial, so only indexes that exist are
                                // dequeued.
                                if (i * rowCount + j < baseAdapter.GetCount())
                                {
                                    RecycleItem item = activeDeque.DequeueTail();
                                    PutItemIntoCache(item);
                                }
                            }
                        }
                    }
                }

                // Remembered so the next call can tell the scroll direction.
                lastSliderPosition = currSliderPosition;
            }
        }

        protected override void UpdateSlider()
        {
            // Clears all live items into the cache and rebuilds placeholders, gridWidth and
            // colCount for the current data.
            ResetSlider();

            if (baseAdapter != null && baseAdapter.GetCount() > 0)
            {
                // The saved position is past the new end, as after the data shrinks, so rebuilding
                // starts from the column that puts the grid's end at the viewport's right edge.
                if (lastSliderPosition > gridWidth - viewportWidth)
                {
                    int index = FindIndexByPosition(gridWidth - viewportWidth);
                    for (int i = index; i < colCount; i++)
                    {
                        for (int j = 0; j < rowCount; j++)
                        {
                            int targetIndex = i * rowCount + j;
                            // Stops inside the last, partial column.
                            if (targetIndex >= baseAdapter.GetCount()) break;

                            GetSingleItemByIndex(targetIndex, false);
                        }
                    }

                    // move slider to target position
                    PutSliderIntoPosition(placeholderList[index].itemOffset);

                    return;
                }
                else
                {
                    // Rebuilds the visible columns plus one on each side, clamped to the grid.
                    int startItemIndex = FindIndexByPosition(lastSliderPosition);
                    int endItemIndex = FindIndexByPosition(lastSliderPosition + viewportWidth);

                    startItemIndex = Mathf.Max(startItemIndex - 1, 0);
                    endItemIndex = Mathf.Min(endItemIndex + 1, colCount - 1);

                    for (int i = startItemIndex; i <= endItemIndex; i++)
                    {
                        for (int j = 0; j < rowCount; j++)
                        {
                            int targetIndex = i * rowCount + j;
                            if (targetIndex >= baseAdapter.GetCount()) break;

                            GetSingleItemByIndex(targetIndex, false);
                        }
                    }

                    // The rebuilt columns start at startItemIndex, so the slider goes to that column.
                    PutSliderIntoPosition(placeholderList[startItemIndex].itemOffset);

                    return;
                }
            }

            // Empty or missing adapter: slider goes back to the left padding and the saved
            // position resets.
            PutSliderIntoPosition(paddingOffset.left);
            lastSliderPosition = 0f;
        }

        protected virtual void GetSingleItemByIndex(int index, bool head)
        {
            // Indexes past the item count are ignored, so callers can walk whole columns.
            if (index < baseAdapter.GetCount())
            {
                int objectType = baseAdapter.GetObjectType(index);
                RecycleItem item = TakeItemFromCache(objectType);
                item.itemIndex = index;
                // Passes the cached object to the adapter so it can be reused instead of created.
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
        }

        protected virtual void ResetSlider()
        {
            placeholderList.Clear();
            gridWidth = 0;
            cellSize.x = 0;

            if (baseAdapter != null)
            {
                gridWidth += paddingOffset.left;
                for (int i = 0; i < baseAdapter.GetCount(); i++)
                {
                    // One placeholder per column, sized by the first item of that column, for
                    // example 10 items in 4 rows gives placeholders for items 0, 4 and 8.
                    if (i % rowCount == 0)
                    {
                        RecycleItemPlaceHolder itemPlaceHolder = new RecycleItemPlaceHolder();
                        itemPlaceHolder.itemSize = baseAdapter.GetObjectSize(i);
                        itemPlaceHolder.itemOffset = gridWidth;

                        gridWidth += itemPlaceHolder.itemSize;
                        gridWidth += spacing.x;

                        cellSize.x += itemPlaceHolder.itemSize;

                        placeholderList.Add(itemPlaceHolder);
                    }
                }
                // Rounds up, for example 10 items in 4 rows gives 2 + 1 = 3 columns.
                colCount = baseAdapter.GetCount() / rowCount + (baseAdapter.GetCount() % rowCount == 0 ? 0 : 1);
                gridWidth += paddingOffset.right;
            }

            // resize slider
            Vector2 size = contentRoot.sizeDelta;
            size.x = gridWidth;
            // With the content anchored across the full height, a zero y keeps it as tall as its
            // parent.
            size.y = 0;
            contentRoot.sizeDelta = size;

            while (activeDeque.Count > 0)
            {
                PutItemIntoCache(activeDeque.DequeueTail());
            }

            if (placeholderList.Count > 0)
            {
                // Averages the column widths for the layout cell, for example 100, 120 and 140
                // give 120.
                cellSize.x /= placeholderList.Count;
            }
            sliderRoot.GetComponent<GridLayoutGroup>().cellSize = cellSize;
        }

        protected override void PutSliderIntoPosition(float targetOffset)
        {
            // Only x changes, so the vertical padding set on the layout stays in effect.
            Vector2 anchoredPosition = sliderRoot.anchoredPosition;
            anchoredPosition.x = targetOffset;
            sliderRoot.anchoredPosition = anchoredPosition;
        }
    }
}
