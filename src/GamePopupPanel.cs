/*
 * Keeps at most one floating popup per GameObject, keyed by its instance ID, and reuses hidden
 * popup items from a queue instead of creating new ones. ShowPopup takes an item, binds it to a
 * target and pushes icon and text through Notify. HidePopup returns the item to the queue. Each
 * frame, OnUpdate projects every bound target's position through GameCamera to the screen, maps
 * that point into the panel's rectangle with UICamera, and moves the popup there.
 */
using UnityEngine;
using System.Collections.Generic;
using SeldaDex;
using SeldaDex.Basics;
using SeldaDex.Services;
using SeldaDex.Services.Events;

public class GamePopupPanel : BaseView
{
    public const string OBJECT_IDENTIFIER = "GamePopupPanel";

    //外部控件引用
    public Camera UICamera;
    public Camera GameCamera;

    //可配置项目
    [Header("设置")]
    public bool showPopup = true;

    //内部变量
    StageCharacterManager characterManager = null;
    /// <summary>
    /// Holds the visible popups keyed by the target's instance ID, so a second ShowPopup for the
    /// same object replaces the first.
    /// </summary>
    Dictionary<int, PopupItemData> popupCollection= null;
    /// <summary>
    /// Holds hidden, deactivated items waiting to be reused by PickPopup.
    /// </summary>
    Queue<PopupItemData> popupQueue = null;
    ResourceURI popupRes;

    protected override void LoadMembers()
    {
        base.LoadMembers();
        this.popupRes = new ResourceURI("Prefabs/UIComponents/GamePopupItem", ResourceType.Build_in);
        this.popupCollection = new Dictionary<int, PopupItemData>();
        this.popupQueue = new Queue<PopupItemData>();
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        this.characterManager = ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Positions are only updated while the game is marked as executing, so popups stay put
        // otherwise.
        if (this.showPopup && GameSystem.Instance.isGameExecute)
        {
            foreach(var id in this.popupCollection.Keys)
            {
                PopupItemData data = this.popupCollection[id];
                Vector3 pos = data.targetTransform.position;
                // The popup is anchored half a world unit above the target's pivot.
                pos.y += 0.5f;
                Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(this.GameCamera, pos);
                Vector2 anchor;
                // When the screen point can't be mapped into the panel, the popup keeps its last
                // position.
                if(RectTransformUtility.ScreenPointToLocalPointInRectangle(this.viewTransform, screenPoint, this.UICamera, out anchor))
                {
                    data.popupCtrl.SetupPosition(anchor);
                }
            }
        }
    }
    
    //注意和打击数字结合
    public void ShowPopup(GameObject src, string icon, string text)
    {
        if (this.showPopup)
        {
            // An earlier popup for the same object goes back to the queue first.
            this.HidePopup(src);
            PopupItemData data = this.PickPopup();
            data.targetID = src.GetInstanceID();
            data.targetTransform = src.transform;
            data.icon = icon;
            data.text = text;
            this.popupCollection[data.targetID] = data;
            // targetTransform is set before Notify, which skips the update when it is null.
            data.Notify();
        }
    }

    public void ChangePopup(GameObject src, string icon, string text)
    {
        // A missing key yields null, so an object without a popup is left alone.
        PopupItemData data = this.popupCollection.TryGetElement(src.GetInstanceID());
        if(data != null)
        {
            data.icon = icon;
            data.text = text;
            data.Notify();
        }
    }

    public void HidePopup(GameObject src)
    {
        PopupItemData data = this.popupCollection.TryGetElement(src.GetInstanceID());
        if(data != null)
        {
            this.CachePopup(data);
        }
    }

    PopupItemData PickPopup()
    {
        PopupItemData item;
        // A queued item is reactivated for reuse. Only an empty queue creates a new instance,
        // parented to this panel at unit scale and zero position until OnUpdate moves it.
        if (this.popupQueue.Count > 0)
        {
            item = this.popupQueue.Dequeue();
            item.popupCtrl.SetActive(true);
        }
        else
        {
            item = new PopupItemData();
            GameObject instance = GameSystem.CreateObject(this.popupRes);
            instance.transform.SetParent(this.transform);
            instance.transform.localScale = Vector3.one;
            instance.transform.localPosition = Vector3.zero;
            item.popupCtrl = instance.GetComponent<GamePopupItem>();
        }
        return item;
    }

    void CachePopup(PopupItemData item)
    {
        // The key is saved before targetID is reset to -1, because removal needs the original ID.
        int dataID = item.targetID;
        item.popupCtrl.SetActive(false);
        item.targetTransform = null;
        item.targetID = -1;
        this.popupCollection.Remove(dataID);
        this.popupQueue.Enqueue(item);
    }

    public class PopupItemData
    {
        public int targetID;
        public Transform targetTransform;
        public GamePopupItem popupCtrl;
        public string icon;
        public string text;

        public void Notify()
        {
            // Pooled items have a null targetTransform, so Notify does nothing for them.
            if (this.targetTransform != null)
            {
                this.popupCtrl.SetupData(this.icon, this.text);
                this.popupCtrl.NotifyUpdate();
            }
        }
    }
}
