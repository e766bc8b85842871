/*
 * Shows server notices on a single text page. SetContent keeps the notice array and writes every
 * title and body into contentLabel. Show and CloseOnClick toggle the page through SetPageVisible,
 * and showing it records on the initial UI that the notice has been seen. The roller methods tween
 * a decorative roller between two fixed heights.
 */
using SimpleJson;
using System;
using UnityEngine;

/// <summary>
/// NoticeUI
/// </summary>
public class NoticeUI : BaseUI
{
	public static NoticeUI instance = null;
    public Action<bool> Event_HasUnreadMail;
    public UILabel contentLabel;
    public UILabel titleLabel;
    public UILabel confirmLabel;
    public GameObject rollerDown;

    SimpleJson.JsonArray mNoticeData;
    public SimpleJson.JsonArray NoticeData { get { return mNoticeData; } }

    #region unity func
    // Use this for initialization
    void Start()
    {
        UISystem.Instance.noticeUI = this;
        pageGameObject.SetActive(false);
    }
    #endregion

    #region public func
    public void Init()
    {
    }

    /// <summary>
    /// A null array is ignored and leaves the previous notices and text in place. Each notice adds
    /// its title on one line and its content followed by a blank line, so two notices give
    /// "A\na\n\nB\nb\n\n".
    /// </summary>
    public void SetContent(SimpleJson.JsonArray noticeData)
    {
        if (noticeData == null)
        {
            return;
        }
        mNoticeData = noticeData;

        contentLabel.text = string.Empty;
        foreach (SimpleJson.JsonObject item in noticeData)
        {
            contentLabel.text = string.Format("{0}{1}\n", contentLabel.text, item["title"].ToString());
            contentLabel.text = string.Format("{0}{1}\n\n", contentLabel.text, item["content"].ToString());
        }

        titleLabel.text = LocalizationTool.GetText("button_notice");
        confirmLabel.text = LocalizationTool.GetText("notice_confirm");
    }
    
    public void Show(bool show, bool initialShow)
    {
        if (show)
        {
            // Set before the page opens, so the initial UI records the notice as seen even if the
            // page is closed at once.
            UISystem.Instance.initialUI.HasShowNotice = true;
            SetPageVisible(show);
        }
        else
        {
            SetPageVisible(show);
        }
    }

    private void RollAnimStart()
    {
        // Snaps the roller to y 355 and tweens it down to y -385 over 0.5 seconds. RollAnimEnd
        // runs the same path in reverse.
        rollerDown.transform.localPosition = new Vector3(rollerDown.transform.localPosition.x, 355f, rollerDown.transform.localPosition.z);
        TweenPosition.Begin(rollerDown, 0.5f, new Vector3(rollerDown.transform.localPosition.x, -385f, rollerDown.transform.localPosition.z));
    }

    private void RollAnimEnd()
    {
        rollerDown.transform.localPosition = new Vector3(rollerDown.transform.localPosition.x, -385f, rollerDown.transform.localPosition.z);
        TweenPosition tp = TweenPosition.Begin(rollerDown, 0.5f, new Vector3(rollerDown.transform.localPosition.x, 355f, rollerDown.transform.localPosition.z));
        // The trailing true registers the handler as one-shot, so RollAnimEndFinished runs once
        // per tween and the handler does not pile up on repeated calls.
        EventDelegate.Add(tp.onFinished, () => {
            RollAnimEndFinished();
        }, true);
        
    }

    private void RollAnimEndFinished()
    {
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {

        }
    }

    public void CloseOnClick()
    {
        Show(false, false);
    }

    #endregion
}
