/*
 * Trigger area that shows a notice and lets the player run a named stage event script. Entering
 * the trigger shows NoticeContent and activates the area, and leaving hides the notice and
 * deactivates it. While it is active and an interactSource is set, interaction runs the script
 * named by EventName.
 */
using UnityEngine;

using SeldaDex.Services;
using SeldaDex.Utils;

/// <summary>
/// 任务事件触发碰撞盒
/// </summary>
public class StageEvent : BaseInteractableComponent
{
    protected string noticeContent;
    protected string eventName;

    private Color activeColor;
    private Color deactiveColor;

    protected override void OnComponentGenerate()
    {
        noticeContent = string.Empty;
        if(objectData.featureData.ContainsKey("NoticeContent"))
        {
            noticeContent = objectData.featureData["NoticeContent"].dataContent;
        }

        eventName = string.Empty;
        if (objectData.featureData.ContainsKey("EventName"))
        {
            eventName = objectData.featureData["EventName"].dataContent;
        }

        activeColor = Color.white;
        deactiveColor = Color.gray;

        // A total time of zero removes the wait between interactions.
        cooldownTimer.ChangeTotalTime(0);

        SwitchState(isActive);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        cooldownTimer?.UpdateTimer(Time.deltaTime);
    }

    protected override void SwitchState(bool isOn)
    {
        // State is shown only by tint, white when active and gray otherwise; the base SwitchState
        // is not called.
        objectSprite.color = isOn ? activeColor : deactiveColor;
    }

    public override bool CanInteract()
    {
        return isActive && interactSource != null;
    }

    protected override void OnAfterTriggerEnter(GameObject collider)
    {
        GameSystem.ShowGameNotice(noticeContent, 0);

        isActive = true;

        SwitchState(isActive);
    }

    protected override void OnAfterTriggerExit(GameObject collider)
    {
        GameSystem.HideGameNotice();

        isActive = false;

        SwitchState(isActive);
    }

    protected override void OnInteract(GameObject src)
    {
        // An empty EventName runs no script.
        if (TextUtils.HasData(eventName))
        {
            GameSystem.ExecuteStageEventScript(eventName);
        }
    }
}
