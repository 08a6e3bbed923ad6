/*
 * Supplies the list view with rows built from a BaseItemData list. Each row is a built-in prefab
 * showing the item's title and selected flag, with a fixed height of 32. A row is reused when one
 * is passed in and created otherwise.
 */
using SeldaDex.Basics;
using SeldaDex.Services;
using System.Collections.Generic;
using UnityEngine;

public class ArrowSelectListAdapter : BasePlainListAdapter
{
    private List<BaseItemData> dataList;
    public void SetupData(List<BaseItemData> list)
    {
        dataList = list;
    }
    protected override ResourceURI GetItemResource()
    {
        return new ResourceURI("Prefabs/UIComponents/ArrowSelectItem", ResourceType.Build_in);
    }

    public override int GetCount()
    {
        // Before SetupData is called, or with a null list, the adapter reports zero rows.
        return dataList == null ? 0 : dataList.Count;
    }

    public override object GetItem(int index)
    {
        return dataList == null ? null : dataList[index];
    }

    public override int GetItemId(int index)
    {
        // The row's position doubles as its id, so ids change when the list is reordered.
        return index;
    }

    public override GameObject GetObject(GameObject prev, int index)
    {
        if (prev == null)
        {
            prev = CreateGameObject();
        }
        // If creation returned null or the prefab lacks ArrowSelectItem, the method returns null.
        ArrowSelectItem item = prev ? prev.GetComponent<ArrowSelectItem>() : null;
        if (item != null)
        {
            item.SetIndex(index);
            // Every row shares the one callback set through OnClick and identifies itself through
            // its stored index.
            item.OnClick(itemClickCallback);
            BaseItemData data = (BaseItemData)GetItem(index);
            item.SetupContent(data.title, data.isSelected);
            item.NotifyUpdate();
            return prev;
        }
        return null;
    }

    public override float GetObjectSize(int index)
    {
        return 32f;
    }
}
