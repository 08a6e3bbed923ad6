/*
 * Shows a timed notice banner driven by StageOperate broadcasts. Show and hide requests are queued
 * as NoticeOperate values and applied one per frame in OnUpdate. A show sets the text, makes the
 * banner visible and restarts a countdown of the given length. The banner hides when that
 * countdown ends or a hide request arrives.
 */
using System.Collections.Generic;
using SeldaDex.Basics;
using SeldaDex.Services.Broadcast;
using UnityEngine;
using UnityEngine.UI;

public class GameNoticePanel : BaseView
{
    public const string OBJECT_IDENTIFIER = "GameNoticePanel";

    private Text noticeText;
    /// <summary>
    /// Requests are buffered between broadcasts and frames; only one is applied per frame, so a
    /// show and a hide sent together take two frames.
    /// </summary>
    private Queue<NoticeOperate> opQueue;
    /// <summary>
    /// Starts with zero total time, so nothing auto-hides until a show sets a positive length.
    /// </summary>
    private CommonTimer fadeTimer;

    //Data Part
    private string contentStr;

    public struct NoticeOperate
    {
        public bool isShow;
        public string contentStr;
        public float fadeTime;
        public NoticeOperate(string str, float fade, bool show = true)
        {
            isShow = show;
            contentStr = str;
            fadeTime = fade;
        }
    }

    protected override void LoadMembers()
    {
        base.LoadMembers();
        opQueue = new Queue<NoticeOperate>();
        fadeTimer = new CommonTimer(0.0f);
    }

    protected override void LoadViews()
    {
        base.LoadViews();
        noticeText = FindComponent<Text>("NoticeText/Text");
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        var filter = new BroadcastFilter("StageOperate");
        RegisterBroadcastReceiver(filter, ReceiveBroadcast);
        // The banner starts hidden until the first show request.
        HideView(true);
    }

    public override void UpdateViews()
    {
        base.UpdateViews();
        noticeText.text = contentStr;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if(opQueue.Count > 0)
        {
            var op = opQueue.Dequeue();
            if (op.isShow)
            {
                OnShowNotice(op);
            }
            else
            {
                OnHideNotice();
            }
        }
        // The countdown only advances while the banner is visible and not animating, so the show
        // animation doesn't eat into it; a fade time of 0 keeps the notice up until a
        // StageHideNotice.
        if(isVisible && !IsAnimating && fadeTimer.GetTotalTime() > 0.0f)
        {
            fadeTimer.UpdateTimer(activeDeltaTime);
            if(fadeTimer.Done)
            {
                OnHideNotice();
            }
        }
    }

    private void OnShowNotice(NoticeOperate op)
    {
        contentStr = op.contentStr;
        noticeText.text = contentStr;
        // A show while already visible just replaces the text and restarts the countdown; one
        // during a hide shows the banner again.
        if(!isVisible)
        {
            ShowView(false);
        }
        // The new length is set before the reset, so the countdown restarts from the full fade
        // time.
        fadeTimer.ChangeTotalTime(op.fadeTime);
        fadeTimer.ResetTimer();
    }

    private void OnHideNotice()
    {
        // A hide during the show animation hides the banner too.
        if(isVisible)
        {
            HideView(false);
        }
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if (msg.BroadcastAction == "StageOperate")
        {
            if(msg.BroadcastContent == "StageShowNotice")
            {
                var content = msg.GetStringExtra("NoticeContent");
                var fadeTime = msg.GetFloatExtra("NoticeFadeTime");
                opQueue.Enqueue(new NoticeOperate(content, fadeTime));
            }
            else if(msg.BroadcastContent == "StageHideNotice")
            {
                // Only isShow is read for a hide, so the empty text and zero time are never used.
                opQueue.Enqueue(new NoticeOperate(string.Empty, 0.0f, false));
            }
        }
    }
}
