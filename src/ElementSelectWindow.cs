/*
 * Lists element entries 0 to 5 for the player to pick one, leaving out the entry passed in as
 * ExcludeIndex and marking the one passed as SelectIndex. BeforeWindowShow reads both values,
 * BeforeUpdate rebuilds the list the adapter was bound to in PostLoad, and UpdateViews tells the
 * adapter to redraw. A click hands the chosen element number back as SelectIndex and closes the
 * window.
 */
using System.Collections.Generic;
using SeldaDex.Views;
using SeldaDex.Widgets;

public class ElementSelectWindow: ViewWindow
{
    public const string WINDOW_IDENTIFIER = "ElementSelectWindow";

    private ComplexVerticalListView itemList;

    private ArrowSelectListAdapter listAdapter;
    private List<BaseItemData> itemDataList;

    private int excludeIndex;
    private int selectIndex;

    protected override void PreLoad()
    {
        base.PreLoad();
        itemDataList = new List<BaseItemData>();
        listAdapter = new ArrowSelectListAdapter();
    }

    protected override void LoadViews()
    {
        base.LoadViews();
        itemList = FindComponent<ComplexVerticalListView>("ContentArea/ElementList");
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        listAdapter.SetupData(itemDataList);
        listAdapter.OnClick(OnItemClick);
        itemList.SetAdapter(listAdapter);
    }

    protected override void BeforeWindowShow()
    {
        excludeIndex = ExcludeCallbackData<int>("ExcludeIndex");
        selectIndex = ExcludeCallbackData<int>("SelectIndex");
    }

    protected override void BeforeUpdate()
    {
        itemDataList.Clear();
        // The bound is inclusive: six elements, so five rows when one is excluded.
        for(int i=0;i<=5;i++)
        {
            if(i != excludeIndex)
            {
                var data = new BaseItemData();
                data.number = i;
                data.identifier = i.ToString();
                data.title = ElementConfig.elementLongNameList[i];
                data.isSelected = i == selectIndex;
                itemDataList.Add(data);
            }
        }
    }

    public override void UpdateViews()
    {
        listAdapter.NotifyDataChanged();
    }

    private void OnItemClick(int index)
    {
        // List positions shift after the excluded element, so the stored number is returned rather
        // than the row: with ExcludeIndex 2, row 2 holds element 3.
        IncludeCallbackData("SelectIndex", itemDataList[index].number);
        DismissWindow();
    }
}
