/*
 * Shows a player-facing notice while a player is at this stage object, and hides it when they
 * leave. It reads the notice text and a popup type from the object's feature data when the object
 * is generated. From these it picks an input-hint icon once, at that time. The first player-tagged
 * contact activates the object: it tints the sprite white, shows the notice and the popup, and
 * stores the player in contactSource. The object deactivates when that player exits the trigger or
 * collider, or when OnUpdate finds them more than one unit away.
 */
using UnityEngine;
using UnityEngine.Events;
using SeldaDex.Services;
using SeldaDex.AudioManagement;
using SeldaDex.Utils;

public class StageNotice : BaseContactComponent
{
    /// <summary>
    /// Text handed to GameSystem.ShowGameNotice. It stays empty when the feature data has no
    /// NoticeContent entry.
    /// </summary>
    protected string noticeContent;

    /// <summary>
    /// Set to -1 when no PopupType entry exists; -1 matches no case in CompilePopupIcon, so no
    /// popup is shown. int.Parse throws if the stored value is not an integer.
    /// </summary>
    protected int popupType;

    private Color activeColor;

    private Color deactiveColor;

    /// <summary>
    /// The player that activated the notice, kept so OnUpdate can measure its distance. It is reset
    /// to null on every deactivation path.
    /// </summary>
    private GameObject contactSource;

    #region Init Functions
    /// <summary>
    /// popupType has to be parsed before CompilePopupIcon runs, because the icon choice depends on
    /// it.
    /// </summary>
    protected override void OnComponentGenerate()
    {
        noticeContent = string.Empty;
        if (objectData.featureData.ContainsKey("NoticeContent"))
        {
            noticeContent = objectData.featureData["NoticeContent"].dataContent;
        }

        popupType = -1;
        if (objectData.featureData.ContainsKey("PopupType"))
        {
            popupType = int.Parse(objectData.featureData["PopupType"].dataContent);
        }
        CompilePopupIcon();

        activeColor = Color.white;
        deactiveColor = Color.gray;

        cooldownTimer.ChangeTotalTime(0);
        // Applies the tint for the starting isActive value, so the sprite matches the state before
        // any contact happens.
        SwitchState(isActive);
    }

    /// <summary>
    /// Each popup type gets a keyboard icon, a gamepad icon and a fallback icon for when neither
    /// device check passes. The icon is only resolved here, during generation, so a device change
    /// afterwards keeps the old icon. For example, SWAP on keyboard gives desktop_key, and
    /// ShowPopup later adds the label "Q". An unknown type leaves popupIconUri empty.
    /// </summary>
    private void CompilePopupIcon()
    {
        popupIconUri = string.Empty;
        switch (popupType)
        {
            case GlobalConfigs.ENUM_STAGE_NOTICE_POPUP_TYPE_MOVE:
                if (GameSystem.IsCurrentKeyboard())
                {
                    popupIconUri = "DynamicUISprite.desktop_wasd";
                }
                else if (GameSystem.IsCurrentGamePad())
                {
                    popupIconUri = "DynamicUISprite.xbox_leftstick";
                }
                else
                {
                    popupIconUri = "DynamicUISprite.xbox_leftstick";
                }
                break;
            case GlobalConfigs.ENUM_STAGE_NOTICE_POPUP_TYPE_ATK:
                if (GameSystem.IsCurrentKeyboard())
                {
                    popupIconUri = "DynamicUISprite.desktop_mleft";
                }
                else if (GameSystem.IsCurrentGamePad())
                {
                    popupIconUri = "DynamicUISprite.xbox_rt";
                }
                else
                {
                    popupIconUri = "DynamicUISprite.xbox_rightstick";
                }
                break;
            case GlobalConfigs.ENUM_STAGE_NOTICE_POPUP_TYPE_SWAP:
                if (GameSystem.IsCurrentKeyboard())
                {
                    popupIconUri = "DynamicUISprite.desktop_key";
                }
                else if (GameSystem.IsCurrentGamePad())
                {
                    popupIconUri = "DynamicUISprite.xbox_rb";
                }
                else
                {
                    popupIconUri = "DynamicUISprite.IconWeapon";
                }
                break;
            case GlobalConfigs.ENUM_STAGE_NOTICE_POPUP_TYPE_DODGE:
                if (GameSystem.IsCurrentKeyboard())
                {
                    popupIconUri = "DynamicUISprite.desktop_key";
                }
                else if (GameSystem.IsCurrentGamePad())
                {
                    popupIconUri = "DynamicUISprite.xbox_abtn";
                }
                else
                {
                    popupIconUri = "DynamicUISprite.IconDodge";
                }
                break;
            case GlobalConfigs.ENUM_STAGE_NOTICE_POPUP_TYPE_INTERACT:
                if (GameSystem.IsCurrentKeyboard())
                {
                    popupIconUri = "DynamicUISprite.desktop_key";
                }
                else if (GameSystem.IsCurrentGamePad())
                {
                    popupIconUri = "DynamicUISprite.xbox_xbtn";
                }
                else
                {
                    popupIconUri = "DynamicUISprite.IconInteract";
                }
                break;
            case GlobalConfigs.ENUM_STAGE_NOTICE_POPUP_TYPE_MENU:
                if (GameSystem.IsCurrentKeyboard())
                {
                    popupIconUri = "DynamicUISprite.desktop_key";
                }
                else if (GameSystem.IsCurrentGamePad())
                {
                    popupIconUri = "DynamicUISprite.xbox_start";
                }
                else
                {
                    popupIconUri = "DynamicUISprite.xbox_start";
                }
                break;
        }
    }
    #endregion

    #region Execute Functions
    #endregion

    #region Update Functions
    /// <summary>
    /// Covers a player leaving without an exit event. With the notice at the origin and the player
    /// at (1.2, 0), the magnitude is 1.2 &gt; 1, so the object deactivates just as the exit
    /// handlers do.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (contactSource != null)
        {
            var dist = contactSource.transform.position - transform.position;
            if (isActive && dist.magnitude > 1f)
            {
                isActive = false;

                SwitchState(isActive);

                GameSystem.HideGameNotice();
                contactSource = null;
                HidePopup();
            }
        }
    }
    #endregion

    #region Interaction Functions
    /// <summary>
    /// Ignored while already active, so repeated contacts from a player who stays near don't
    /// re-show the notice or replace contactSource. Non-player tags never activate it.
    /// </summary>
    public override void GetContact(GameObject src)
    {
        if (!isActive && GlobalConfigs.CheckPlayerTag(src.tag))
        {
            isActive = true;

            SwitchState(isActive);

            GameSystem.ShowGameNotice(noticeContent, 0f);
            contactSource = src;
            ShowPopup();
        }
    }

    /// <summary>
    /// Only recolors the sprite. The base SwitchState is not called.
    /// </summary>
    protected override void SwitchState(bool isOn)
    {
        objectSprite.color = isOn? activeColor : deactiveColor;
    }

    /// <summary>
    /// Does nothing when no icon was resolved. A text label is added only on keyboard, and only for
    /// the types whose shared desktop_key icon needs a key name. For example, DODGE on keyboard
    /// shows desktop_key with "Sp". MOVE and ATK have their own icons and get an empty label.
    /// </summary>
    protected void ShowPopup()
    {
        if (TextUtils.HasData(popupIconUri))
        {
            string textInfo = string.Empty;
            switch (popupType)
            {
                case GlobalConfigs.ENUM_STAGE_NOTICE_POPUP_TYPE_SWAP:
                    if (GameSystem.IsCurrentKeyboard())
                    {
                        textInfo = "Q";
                    }
                    break;
                case GlobalConfigs.ENUM_STAGE_NOTICE_POPUP_TYPE_DODGE:
                    if (GameSystem.IsCurrentKeyboard())
                    {
                        textInfo = "Sp";
                    }
                    break;
                case GlobalConfigs.ENUM_STAGE_NOTICE_POPUP_TYPE_INTERACT:
                    if (GameSystem.IsCurrentKeyboard())
                    {
                        textInfo = "F";
                    }
                    break;
                case GlobalConfigs.ENUM_STAGE_NOTICE_POPUP_TYPE_MENU:
                    if (GameSystem.IsCurrentKeyboard())
                    {
                        textInfo = "Esc";
                    }
                    break;
            }

            popupPanel.ShowPopup(gameObject, popupIconUri, textInfo);
        }
    }

    protected void HidePopup()
    {
        popupPanel.HidePopup(gameObject);
    }

    /// <summary>
    /// Resets without checking isActive, so the notice and popup are hidden even if this object was
    /// already inactive.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (GlobalConfigs.CheckPlayerTag(collision.gameObject.tag))
        {
            isActive = false;

            SwitchState(isActive);

            GameSystem.HideGameNotice();
            contactSource = null;
            HidePopup();
        }
    }

    /// <summary>
    /// Same reset as the trigger-exit handler, for when the object uses a solid, non-trigger
    /// collider.
    /// </summary>
    private void OnCollisionExit2D(Collision2D collision)
    {
        if (GlobalConfigs.CheckPlayerTag(collision.gameObject.tag))
        {
            isActive = false;

            SwitchState(isActive);

            GameSystem.HideGameNotice();
            contactSource = null;
            HidePopup();
        }
    }
    #endregion
}
