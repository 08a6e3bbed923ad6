/*
 * Polls the player's dynamic data every frame and writes the magic essence and common material
 * counts into two text boxes as plain integers.
 */
using UnityEngine;
using SeldaDex.Basics;
using SeldaDex.Services;
using SeldaDex.Services.Events;

public class PlayerResourcePanel : BaseView
{
    //内部控件
    TextBox essenceText;
    TextBox materialText;

    //内部变量
    DynamicDataService dynamicData;

    protected override void LoadViews()
    {
        base.LoadViews();
        this.essenceText = this.FindComponent<TextBox>("EssenceBox/TextBox");
        this.materialText = this.FindComponent<TextBox>("MaterialBox/TextBox");
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        this.dynamicData = GameSystem.Instance.dynamicData;
    }

    protected override void HandleEvent(EventMessage e)
    {
        base.HandleEvent(e);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // dynamicData is only set in PostLoad. Updates before that leave both texts untouched.
        if (this.dynamicData != null)
        {
            this.essenceText.text = this.dynamicData.GetPlayerMagicEssenceCount().ToString();
            this.materialText.text = this.dynamicData.GetPlayerCommonMaterialCount().ToString();
        }
    }

    public override void UpdateViews()
    {
        base.UpdateViews();
    }
}
