/*
 * Feeds a list of decision entries to a plain list view. Each row is a DialogueDecisionItem prefab
 * instance filled with its index, the adapter's click callback and the entry's title and selection
 * state. With no data set, the count is 0.
 */
using UnityEngine;
using System.Collections.Generic;
using SeldaDex.Services;

public class DialogueDecisionListAdapter : BasePlainListAdapter
{
    private List<BaseItemData> dataList;

    public void SetupData(List<BaseItemData> list)
    {
        this.dataList = list;
    }

    protected override ResourceURI GetItemResource()
    {
        return new ResourceURI("Prefabs/UIComponents/DialogueDecisionItem", ResourceType.Build_in);
    }

    public override int GetCount()
    {
        if (dataList != null)
        {
            return dataList.Count;
        }
        return 0;
    }

    public override object GetItem(int index)
    {
        if(dataList != null)
        {
            // There is no bounds check here, so index must be below GetCount().
            return dataList[index];
        }
        return null;
    }

    public override int GetItemId(int index)
    {
        // The position doubles as the ID, so IDs change if the list is reordered.
        return index;
    }

    public override GameObject GetObject(GameObject prev, int index)
    {
        if (prev == null)
        {
            // A null prev means there is no view to reuse, so a fresh instance is made; otherwise
            // the given object is refilled.
            prev = this.CreateGameObject();
        }
        DialogueDecisionItem decisionItem = prev?.GetComponent<DialogueDecisionItem>();

        if( decisionItem != null)
        {
            decisionItem.SetIndex(index);
            decisionItem.OnClick(this.itemClickCallback);
            BaseItemData decisionInfo = (BaseItemData)this.GetItem(index);
            decisionItem.SetupContent(decisionInfo.title, decisionInfo.isSelected);
            decisionItem.NotifyUpdate();

            return prev;
        }

        // Returns null when the object has no DialogueDecisionItem component.
        return null;
    }

    public override float GetObjectSize(int index)
    {
        // Every row reports the same 60-unit size, whatever its content.
        return 60f;
    }
}
