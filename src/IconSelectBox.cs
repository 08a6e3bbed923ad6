/*
 * Prepares a scrolling icon list. It finds the content root under Viewport/Content and creates
 * empty active and cached item collections, an empty selection data list and a built-in resource
 * reference to the item prefab.
 */
using SeldaDex.Basics;
using SeldaDex.Services;
using System.Collections.Generic;
using UnityEngine;

public class IconSelectBox : BaseWidget
{
    private RectTransform contentRoot;

    private List<IconSelectItem> activeItemList;

    private Queue<IconSelectItem> cacheItemQueue;

    private ResourceURI itemRes;

    private List<BaseItemData> selectListData;

    private int currentSelectIndex;

    protected override void LoadViews()
    {
        contentRoot = FindComponent<RectTransform>("Viewport/Content");
    }

    protected override void LoadMembers()
    {
        activeItemList = new List<IconSelectItem>();
        cacheItemQueue = new Queue<IconSelectItem>();
        selectListData = new List<BaseItemData>();
        itemRes = new ResourceURI("Prefabs/UIComponents/IconSelectItem", ResourceType.Build_in);
    }
}
