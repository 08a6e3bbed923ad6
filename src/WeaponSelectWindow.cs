/*
 * Shows a list of weapons 0 to 11, leaves out the one at the excluded index and marks the one at
 * the selected index. Clicking an entry returns that weapon's number as "SelectIndex" callback
 * data and closes the window. BeforeUpdate rebuilds the shared data list in place, and UpdateViews
 * notifies the adapter.
 */
using SeldaDex.Widgets;
using System.Collections.Generic;
using SeldaDex.Views;
using SeldaDex.Services.Broadcast;

/// <summary>
/// 武器安装窗口.
/// </summary>
public class WeaponSelectWindow : ViewWindow
{
    public const string WINDOW_IDENTIFIER = "WeaponSelectWindow";

    /// <summary>
    ///武器列表.
    /// </summary>
    private ComplexVerticalListView itemList;

    /// <summary>
    /// 选择的列表.
    /// </summary>
    private ArrowSelectListAdapter listAdapter;

    /// <summary>
    /// 数据项目.
    /// </summary>
    private List<BaseItemData> itemDataList;

    /// <summary>
    /// 排除的索引.
    /// </summary>
    private int excludeIndex;

    /// <summary>
    /// 选择的索引.
    /// </summary>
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
        itemList = FindComponent<ComplexVerticalListView>("ContentArea/WeaponList");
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
        // Both values are read before each showing, so BeforeUpdate builds the list from the
        // caller's current choice.
        excludeIndex = this.ExcludeCallbackData<int>("ExcludeIndex");
        selectIndex = this.ExcludeCallbackData<int>("SelectIndex");
    }

    protected override void BeforeUpdate()
    {
        //收集数据项目.
        itemDataList.Clear();

        // With excludeIndex 4 the list holds 11 entries, and each weapon after 4 moves up one row,
        // so row 4 holds weapon 5.
        for (int index = 0; index <= 11; ++index)
        {
            if (index != excludeIndex)
            {
                BaseItemData info = new BaseItemData();
                info.number = index;
                info.identifier = index.ToString();
                info.title = WeaponConfig.weaponNameList[index];
                info.isSelected = index == selectIndex;

                itemDataList.Add(info);
            }
        }
    }

    /// <summary>
    /// 更新画面.
    /// </summary>
    public override void UpdateViews()
    {
        listAdapter.NotifyDataChanged();
    }

    /// <summary>
    /// 绑定类别选择后处理.
    /// </summary>
    /// <param name="index">索引.</param>
    private void OnItemClick(int index)
    {
        // Because rows shift past the excluded weapon, the stored weapon number is returned rather
        // than the clicked row index.
        IncludeCallbackData("SelectIndex", itemDataList[index].number);
        DismissWindow();
    }
}
