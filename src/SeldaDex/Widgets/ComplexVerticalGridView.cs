/*
 * Presents adapter items as a vertically scrolling grid with a fixed column count, keeping only
 * the rows near the viewport as live pooled objects in activeDeque. InitializeContainer builds the
 * content root, a cache node and a slider node carrying a GridLayoutGroup. ResetSlider records one
 * placeholder offset per row in placeholderList and sizes the content to the whole grid.
 * UpdateSlider rebuilds the rows around the last scroll position, while UpdateRecycle compares the
 * content's scroll offset with the previous one and adds or removes whole rows at the deque's
 * ends. After each change the slider node is moved so its first live row sits at that row's
 * recorded offset.
 */
using SeldaDex.Basics;
using UnityEngine;
using UnityEngine.UI;

namespace SeldaDex.Widgets
{
    /// <summary>
    /// 复杂纵向列表视图
    /// </summary>
    public class ComplexVerticalGridView : BaseComplexListView
    {
        //【Public param】
        /// <summary>
        /// 每列的个数
        /// </summary>
        public int colCount = 4;
        /// <summary>
        /// 列间隔
        /// </summary>
        public Vector2 spacing;

        //【Protect param】
        /// <summary>
        /// 每列行数
        /// </summary>
        protected int rowCount;
        /// <summary>
        /// Grid总高度
        /// </summary>
        protected float gridHeight;
        /// <summary>
        /// 可视区域高度
        /// </summary>
        protected float viewportHeight;
        /// <summary>
        /// 上个滑块位置
        /// </summary>
        protected float lastSliderPosition;
        /// <summary>
        /// 当前滑块位置
        /// </summary>
        protected float currSliderPosition;
        /// <summary>
        /// 单元格布局
        /// </summary>
        protected Vector2 cellSize = Vector2.zero;

        /// <summary>
        /// 初始化容器
        /// </summary>
        protected override void InitializeContainer()
        {
            //数值初始化
            Vector2 cachePivotVec = new Vector2(0, 1);
            // Viewport height is only read here, so later recycling keeps this value.
            viewportHeight = scrollRect.viewport.rect.height;
            // Cell width shares the viewport width among the columns, e.g. width 500, left and
            // right padding 10, spacing.x 10 and 4 columns give (500 - 20 - 30) / 4 = 112.5.
            cellSize.x = (scrollRect.viewport.rect.width - paddingOffset.left - paddingOffset.right - spacing.x * (colCount - 1)) / colCount;

            //ContentRoot设置
            contentRoot.anchorMin = cachePivotVec;
            // Content stretches across the top edge with a top-left pivot, so anchoredPosition.y
            // is 0 at the top and grows as the user scrolls down, which UpdateRecycle reads as the
            // scroll offset.
            contentRoot.anchorMax = Vector2.one;
            contentRoot.pivot = cachePivotVec;

            //对象缓存池节点
            GameObject cacheObject = new GameObject("ObjectCacheRoot");
            // The cache node sits beside the content rather than under the slider, so pooled items
            // are not laid out by the grid.
            cacheRoot = cacheObject.transform;
            cacheRoot.SetParent(contentRoot.parent);
            cacheRoot.localPosition = Vector3.zero;
            cacheRoot.localScale = Vector3.one;

            //滑动操作节点
            GameObject sliderObject = new GameObject("SliderRootObject");
            // The slider node holds the live items; its width follows the content and its height
            // comes from the ContentSizeFitter below.
            sliderRoot = sliderObject.AddComponent<RectTransform>();
            sliderRoot.SetParent(contentRoot);
            sliderRoot.localScale = Vector3.one;
            sliderRoot.localPosition = Vector3.zero;
            sliderRoot.anchorMin = cachePivotVec;
            sliderRoot.anchorMax = Vector2.one;
            sliderRoot.pivot = cachePivotVec;
            sliderRoot.anchoredPosition = Vector2.zero;
            sliderRoot.sizeDelta = Vector2.zero;

            scrollRect.horizontal = false;
            scrollRect.vertical = true;
            GridLayoutGroup gridLayout = sliderRoot.gameObject.AddComponent<GridLayoutGroup>();
            // Vertical padding stays zero because the top padding is applied through the slider
            // offset and the bottom padding is counted in gridHeight.
            gridLayout.padding = new RectOffset(paddingOffset.left, paddingOffset.right, 0, 0);
            gridLayout.spacing = spacing;
            // Filling rows left to right with colCount columns puts item i at row i / colCount,
            // the index math used throughout this class.
            gridLayout.startAxis = GridLayoutGroup.Axis.Horizontal;
            gridLayout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            gridLayout.constraintCount = colCount;
            ContentSizeFitter contentFitter = sliderRoot.gameObject.AddComponent<ContentSizeFitter>();
            contentFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            //初始化滑块位置
            PutSliderIntoPosition(paddingOffset.top);
            lastSliderPosition = 0f;
        }

        /// <summary>
        /// 更新回收机制
        /// </summary>
        protected override void UpdateRecycle()
        {
            // Recycling runs only with data, a grid taller than the viewport and at least one live
            // item.
            if (baseAdapter != null && baseAdapter.GetCount() > 0 && gridHeight > viewportHeight && activeDeque.Count > 0)
            {
                currSliderPosition = contentRoot.anchoredPosition.y;
                if (currSliderPosition > lastSliderPosition)
                {
                    RecycleItem tailRecycleItem = activeDeque.PeekTail();
                    int recycleRowNum;

                    //判断底部是否需要补充回收
                    int tailRow = tailRecycleItem.itemIndex / colCount;
                    // Scrolling down: if the tail item is not the last one and its row starts
                    // above the viewport's bottom edge, rows must be added below it.
                    if (tailRecycleItem.itemIndex < baseAdapter.GetCount() - 1 && placeholderList[tailRow].itemOffset < currSliderPosition + viewportHeight)
                    {
                        //补充回收
                        recycleRowNum = FindIndexByPosition(currSliderPosition + viewportHeight);
                        // One extra row below the viewport is kept, clamped to the last row.
                        recycleRowNum = Mathf.Min(recycleRowNum + 1, rowCount - 1);
                        // Indices past the item count in a partial last row are skipped inside
                        // GetSingleItemByIndex.
                        for (int i = tailRow + 1; i <= recycleRowNum; i++)
                        {
                            for (int j = 0; j < colCount; j++)
                            {
                                int currItemIndex = i * colCount + j;
                                GetSingleItemByIndex(currItemIndex, false);
                            }
                        }
                    }

                    //判断顶部左侧是否需要计算位置偏移量
                    RecycleItem headRecycleItem = activeDeque.PeekHead();
                    int headRow = headRecycleItem.itemIndex / colCount;
                    // If the row after the head row already starts above the viewport top, the
                    // head row is fully out of view and can be recycled.
                    if (headRecycleItem.itemIndex >= 0 && placeholderList[headRow + 1].itemOffset < currSliderPosition)
                    {
                        recycleRowNum = FindIndexByPosition(currSliderPosition);
                        // One row above the viewport is kept, so rows from headRow up to but not
                        // including this one are dequeued.
                        recycleRowNum = Mathf.Max(recycleRowNum - 1, 0);
                        for (int i = headRow; i < recycleRowNum; i++)
                        {
                            for (int j = 0; j < colCount; j++)
                            {
                                PutItemIntoCache(activeDeque.DequeueHead());
                            }
                        }
                        // Moving the slider to the new first row's offset keeps the remaining
                        // items where they were on screen.
                        PutSliderIntoPosition(placeholderList[recycleRowNum].itemOffset);
                    }
                }
                else if (currSliderPosition < lastSliderPosition)
                {
                    RecycleItem headRecycleItem = activeDeque.PeekHead();
                    int recycleRowNum;
                    //判断顶部是否需要补充回收
                    int headRow = headRecycleItem.itemIndex / colCount;
                    // Scrolling up: if items before the head exist and the head row's successor
                    // starts below the viewport top, rows must be added above.
                    if (headRecycleItem.itemIndex > 0 && placeholderList[headRow + 1].itemOffset > currSliderPosition)
                    {
                        //补充回收
                        recycleRowNum = FindIndexByPosition(currSliderPosition);
                        recycleRowNum = Mathf.Max(recycleRowNum - 1, 0);
                        for (int i = headRow - 1; i >= recycleRowNum; i--)
                        {
                            // Rows and columns are walked backwards because each item is pushed
                            // onto the head, leaving the deque in ascending index order.
                            for (int j = colCount - 1; j >= 0; j--)
                            {
                                int currItemIndex = i * colCount + j;
                                GetSingleItemByIndex(currItemIndex, true);
                            }
                        }
                        PutSliderIntoPosition(placeholderList[recycleRowNum].itemOffset);
                    }

                    //判断底部右侧是否需要计算位置偏移量
                    RecycleItem tailRecycleItem = activeDeque.PeekTail();
                    int bottomRow = tailRecycleItem.itemIndex / colCount;
                    // If the tail row starts below the viewport's bottom edge, rows beyond the
                    // one-row margin are recycled from the tail.
                    if (tailRecycleItem.itemIndex < baseAdapter.GetCount() && placeholderList[bottomRow].itemOffset > currSliderPosition + viewportHeight)
                    {
                        recycleRowNum = FindIndexByPosition(currSliderPosition + viewportHeight);
                        recycleRowNum = Mathf.Min(recycleRowNum + 1, rowCount - 1);
                        for (int i = bottomRow; i >= recycleRowNum + 1; i--)
                        {
                            for (int j = colCount - 1; j >= 0; j--)
                            {
                                int currItemIndex = i * colCount + j;
                                // Only indices that exist are dequeued, so a partial last row
                                // removes just its real items.
                                if (currItemIndex < baseAdapter.GetCount())
                                {
                                    PutItemIntoCache(activeDeque.DequeueTail());
                                }
                            }
                        }
                    }
                }
                // Stored so the next call can tell the scroll direction.
                lastSliderPosition = currSliderPosition;
            }
        }

        /// <summary>
        /// 更新滑块操作
        /// </summary>
        protected override void UpdateSlider()
        {
            //清除当前缓存
            ResetSlider();
            if (baseAdapter != null && baseAdapter.GetCount() > 0)
            {
                int i, j, itemIndex;
                // After the data shrinks, the old position may lie beyond the maximum scroll, e.g.
                // gridHeight 800 and viewport 600 give 200, so the rows from there to the end are
                // built.
                if (lastSliderPosition > (gridHeight - viewportHeight))
                {
                    int targetRow = FindIndexByPosition(gridHeight - viewportHeight);
                    for (i = targetRow; i < rowCount; i++)
                    {
                        for (j = 0; j < colCount; j++)
                        {
                            itemIndex = i * colCount + j;
                            if (itemIndex >= baseAdapter.GetCount())
                            {
                                break;
                            }
                            GetSingleItemByIndex(itemIndex, false);
                        }
                    }
                    PutSliderIntoPosition(placeholderList[targetRow].itemOffset);
                }
                else
                {
                    // Rows covering the viewport are found from its top and bottom edges, then
                    // widened by one row on each side.
                    int rowHead = FindIndexByPosition(lastSliderPosition);
                    int rowTail = FindIndexByPosition(lastSliderPosition + viewportHeight);
                    int rowBegin = Mathf.Max(rowHead - 1, 0);
                    rowTail = Mathf.Min(rowTail + 1, baseAdapter.GetCount() - 1);
                    for (i = rowBegin; i <= rowTail; i++)
                    {
                        for (j = 0; j < colCount; j++)
                        {
                            itemIndex = i * colCount + j;
                            if (itemIndex < baseAdapter.GetCount())
                            {
                                GetSingleItemByIndex(itemIndex, false);
                            }
                        }
                    }
                    // The rebuilt rows start at rowBegin, so the slider goes to that row.
                    PutSliderIntoPosition(placeholderList[rowBegin].itemOffset);
                }
            }
            else
            {
                // With no data the slider returns to the top padding and the stored position is
                // cleared.
                PutSliderIntoPosition(paddingOffset.top);
                lastSliderPosition = 0f;
            }
        }
        /// <summary>
        /// 单个元素添加操作
        /// </summary>
        /// <param name="index"></param>
        protected virtual void GetSingleItemByIndex(int index, bool head)
        {
            // Indices at or past the item count are ignored, which lets callers loop over whole
            // rows.
            if (index < baseAdapter.GetCount())
            {
                RecycleItem recycleItem;
                int itemViewType = baseAdapter.GetObjectType(index);
                // A pooled item of the matching view type is taken and rebound; its previous
                // object is passed to GetObject for reuse.
                recycleItem = TakeItemFromCache(itemViewType);
                recycleItem.itemIndex = index;
                recycleItem.itemObject = baseAdapter.GetObject(recycleItem.itemObject, recycleItem.itemIndex);
                PutItemIntoSlider(recycleItem, head);
                // The same head flag picks the deque end, so head inserts and tail inserts stay in
                // index order.
                if (head)
                {
                    activeDeque.EnqueueHead(recycleItem);
                }
                else
                {
                    activeDeque.EnqueueTail(recycleItem);
                }
            }
        }
        /// <summary>
        /// 重置滑块
        /// </summary>
        protected virtual void ResetSlider()
        {
            // Rebuilds the row table: each row's height is the size of its first item, and offsets
            // accumulate top padding, row heights and row spacing.
            placeholderList.Clear();
            gridHeight = 0f;
            cellSize.y = 0f;
            if (baseAdapter != null)
            {
                gridHeight += paddingOffset.top;
                for (int i = 0; i < baseAdapter.GetCount(); i++)
                {
                    // E.g. top padding 10, 4 columns, 10 items, each row 100 high and spacing.y 5
                    // give 3 rows at offsets 10, 115 and 220.
                    if (i % colCount == 0)
                    {
                        RecycleItemPlaceHolder recyclePlaceholder;
                        recyclePlaceholder = new RecycleItemPlaceHolder();
                        recyclePlaceholder.itemSize = baseAdapter.GetObjectSize(i);
                        recyclePlaceholder.itemOffset = gridHeight;
                        gridHeight += recyclePlaceholder.itemSize;
                        gridHeight += spacing.y;
                        cellSize.y += recyclePlaceholder.itemSize;
                        placeholderList.Add(recyclePlaceholder);
                    }
                }
                // Row count rounds up, so 10 items in 4 columns make 3 rows.
                this.rowCount = baseAdapter.GetCount() / colCount + (baseAdapter.GetCount() % colCount == 0 ? 0 : 1);
                gridHeight += paddingOffset.bottom;
            }
            // With stretched horizontal anchors an x size of 0 matches the parent width, while the
            // height covers the whole grid.
            Vector2 size = contentRoot.sizeDelta;
            size.x = 0f;
            size.y = gridHeight;
            contentRoot.sizeDelta = size;
            // All live items go back to the pool; the callers then rebuild from scratch.
            while (activeDeque.Count > 0)
            {
                PutItemIntoCache(activeDeque.DequeueTail());
            }
            if (placeholderList.Count > 0)
            {
                // The grid layout uses one cell height for every cell, the mean of the row
                // heights; with no rows it stays 0.
                cellSize.y = cellSize.y / placeholderList.Count;
            }
            sliderRoot.GetComponent<GridLayoutGroup>().cellSize = cellSize;
        }

        /// <summary>
        /// 将滑块放到合适的位置
        /// </summary>
        protected override void PutSliderIntoPosition(float targetOffset)
        {
            Vector2 position = sliderRoot.anchoredPosition;
            // The slider hangs from the content's top, so moving it down by an offset needs a
            // negative y.
            position.y = -targetOffset;
            sliderRoot.anchoredPosition = position;
        }
    }
}
