/*
 * One row of the notice list. SetData computes the remaining lifetime and hides the row if it has
 * expired. Otherwise it shows the read or unread variant with its title and a remaining-time
 * label, plus a gift icon while the attachment is unclaimed. Clicking the row passes the notice id
 * to the callback given to SetData.
 */
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * 公告条目控件类
*/
public class NoticeItemCtrl : MonoBehaviour
{
    /// <summary>
    /// 已读对象
    /// </summary>
    private GameObject goRead;
    /// <summary>
    /// 未读对象
    /// </summary>
    private GameObject goUnread;
    /// <summary>
    /// 礼物对象
    /// </summary>
    private GameObject goGift;
    /// <summary>
    /// 标题控件
    /// </summary>
    private Text txtTitle;
    /// <summary>
    /// 限时控件
    /// </summary>
    private Text txtLimit;
    /// <summary>
    /// 查看按钮
    /// </summary>
    private Button btnRead;

    /// <summary>
    /// 获取剩余时间公告
    /// </summary>
    private TimeSpan restTime;

    public Action<int> OnItemEvent = null;

    /// <summary>
    /// 公告id（这里只做为服务器那边的标记）
    /// </summary>
    private int id = 0;

    void Awake()
    {
        UICtrlPair tUICtrlPair = GetComponent<UICtrlPair>();

        goRead = tUICtrlPair.GetCtrl("goRead");
        goUnread = tUICtrlPair.GetCtrl("goUnread");
        goGift = tUICtrlPair.GetCtrl("goGift");

        btnRead = GetComponent<Button>();
        btnRead.onClick.AddListener(OnBtnRead);
    }

    /// <summary>
    /// 设置公告数据
    /// </summary>
    /// <param name="data">公告数据</param>
    public void SetData(NoticeData data, Action<int> OnItemClick)
    {
        OnItemEvent = OnItemClick;

        this.id = data.id;

        // Remaining time is the receive time plus the duration in hours, minus the local clock;
        // for example, received at 10:00 with a 24-hour duration and viewed at 08:30 the next day
        // leaves 1 h 30 m.
        restTime = TimeUtil.GetDateTime(data.receiveTime) + TimeSpan.FromHours(data.duration) - DateTime.Now;

        // 超时的公告不展示
        if(restTime.Ticks < 0)
        {
            gameObject.SetActive(false);
            return;
        }

        // 显示数据
        ShowInfo(data);
    }

    /// <summary>
    /// 展示信息
    /// </summary>
    /// <param name="data">公告数据</param>
    private void ShowInfo(NoticeData data)
    {
        GameObject tGoParent = data.isRead ? goRead : goUnread;

        goRead.SetActive(data.isRead);
        goUnread.SetActive(!data.isRead);

        // Title and Limit are looked up under whichever variant is active, so both variants need
        // children with those names.
        txtLimit = tGoParent.transform.Find("Limit").GetComponent<Text>();
        txtTitle = tGoParent.transform.Find("Title").GetComponent<Text>();

        txtTitle.text = data.title;

        // 剩余时间显示
        if (restTime.Days > 0) // 显示天数
        {
            // Only the largest unit is shown: 1 day 20 hours shows 1 day, 2 h 30 m shows 2 hours,
            // 0 h 6 m shows 6 minutes, and 5 minutes or less shows the expiring text.
            txtLimit.text = string.Format(LanguageMgr.Instance.GetText("NOTICEITEMCTRL_58", "剩余{0}天"), restTime.Days.ToString()); 
        }
        else if (restTime.Hours > 0) // 显示小时
        {
            txtLimit.text = string.Format(LanguageMgr.Instance.GetText("NOTICEITEMCTRL_60", "剩余{0}小时"), restTime.Hours.ToString());
        }
        else if (restTime.Minutes > 5) // 显示分钟
        {
            txtLimit.text = string.Format(LanguageMgr.Instance.GetText("NOTICEITEMCTRL_62", "剩余{0}分钟"), restTime.Minutes.ToString());
        }
        else
        {
            txtLimit.text = LanguageMgr.Instance.GetText("NOTICEITEMCTRL_64", "即将过期");
        }

        // The gift icon stays visible until the notice's attachment is marked as claimed.
        goGift.SetActive(!data.isGet);
    }

    /// <summary>
    /// 阅读按钮点击回调
    /// </summary>
    void OnBtnRead()
    {
        OnItemEvent?.Invoke(id);
    }
}
