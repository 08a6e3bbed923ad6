/*
 * Shows the weapon name and icon and the element icon for whichever hand is current, read from the
 * player's dynamic data. Refreshes are driven only by broadcasts and are handed to ExecuteNext
 * rather than run inline. WeaponSwap broadcasts switch the hand before refreshing.
 */
using UnityEngine;
using SeldaDex.Basics;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using SeldaDex.Services.Events;

public class InputStatusPanel : BaseView
{
    //内部控件引用
    TextIcon weaponIcon;
    TextIcon elementIcon;

    //内部变量
    DynamicDataService dynamicData;
    /// <summary>
    /// The left hand is shown until a SwapToRight broadcast arrives.
    /// </summary>
    bool isLeftHand = true;

    protected override void LoadViews()
    {
        this.weaponIcon = FindComponent<TextIcon>("LeftWeaponArea/WeaponBox");
        this.elementIcon = FindComponent<TextIcon>("LeftWeaponArea/ElementBox/Major");
    }

    protected override void PostLoad()
    {
        this.dynamicData = GameSystem.Instance.dynamicData;


        BroadcastFilter receiveFilter = new BroadcastFilter("StageMapOperate", "ElementChange", "WeaponChange", "WeaponSwap");
        RegisterBroadcastReceiver(receiveFilter, ReceiveBroadcast);

        // The panel deactivates itself after registering. Broadcasts are ignored while it is
        // inactive, so both the display and isLeftHand stay unchanged while it is hidden.
        gameObject.SetActive(false);
    }

    private void UpdateWeaponInfo()
    {
        int weaponType;
        int element;
        if (isLeftHand)
        {
            weaponType = GameSystem.Instance.dynamicData.GetPlayerLeftWeaponType();
            element = GameSystem.Instance.dynamicData.GetPlayerLeftElement();
        }
        else
        {
            weaponType = GameSystem.Instance.dynamicData.GetPlayerRightWeaponType();
            element = GameSystem.Instance.dynamicData.GetPlayerRightElement();
        }
        // weaponType indexes weaponNameList directly and also names the sprites. For example,
        // weaponType 2 with element 1 looks up WeaponIcon_2 and ElementIcon_1 in the CommonIcon
        // atlas.
        this.weaponIcon.Text = WeaponConfig.weaponNameList[weaponType];

        string atlasName = "CommonIcon";
        string elementName = "ElementIcon_" + element;
        string weaponName = "WeaponIcon_" + weaponType;

        this.weaponIcon.IconSprite = GameSystem.Instance.atlasService.GetSprite(atlasName, weaponName);
        this.elementIcon.IconSprite = GameSystem.Instance.atlasService.GetSprite(atlasName, elementName);
    }

    //消息接收
    void ReceiveBroadcast(BroadcastInformation msg)
    {
        //处理UI开启和消失
        if (this.gameObject.activeSelf)
        {
            if(msg.BroadcastAction == "ElementChange")
            {
                ExecuteNext(UpdateWeaponInfo);
            }
            else if(msg.BroadcastAction == "WeaponChange")
            {
                ExecuteNext(UpdateWeaponInfo);
            }
            else if(msg.BroadcastAction == "StageMapOperate")
            {
                // Of the map operations, only StageMapShow triggers a refresh.
                if(msg.BroadcastContent == "StageMapShow")
                {
                    ExecuteNext(UpdateWeaponInfo);
                }
            }
            else if (msg.BroadcastAction == "WeaponSwap")
            {
                if (msg.BroadcastContent == "SwapToLeft")
                {
                    this.isLeftHand = true;
                    ExecuteNext(UpdateWeaponInfo);
                }
                else if (msg.BroadcastContent == "SwapToRight")
                {
                    this.isLeftHand = false;
                    ExecuteNext(UpdateWeaponInfo);
                }
            }
        }
    }
}
