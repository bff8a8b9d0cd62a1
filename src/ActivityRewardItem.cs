/*
 * Renders one activity reward threshold, shows which of three state markers is visible, and
 * forwards clicks to the callback supplied in SetData. The state comes from the player's daily
 * activity and from one bit per threshold in the daily receive mask.
 */
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using DraroTia;
using Swift;

public class ActivityRewardState {
    public const int incomplete = 0;
    public const int unreceive = 1;
    public const int received = 2;
}

public class ActivityRewardItem : MonoBehaviour {
    Text txtNum;
    GameObject goIncomplete;
    GameObject goUnreceived;
    GameObject goReceived;

    System.Action<ActivityRewardItem> clickEvent;
    //数据
    public int para;
    public int state;

    private void Awake() {
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        txtNum = ctrlPair.GetCtrlComponent<Text>("txtNum");
        goIncomplete = ctrlPair.GetCtrl("goIncomplete");
        goUnreceived = ctrlPair.GetCtrl("goUnreceived");
        goReceived = ctrlPair.GetCtrl("goReceived");
        // Clicks that arrive before SetData has supplied a callback are ignored.
        EventTriggerListener.Get(gameObject).onPointerClick.AddListener((d) => {
            if (clickEvent != null) { 
                clickEvent(this);
            }
        });
        goIncomplete.SetActive(false);
        goUnreceived.SetActive(false);
        goReceived.SetActive(false);
    }

    public void SetData(int para, System.Action<ActivityRewardItem> clickEvent) {
        this.para = para;
        this.clickEvent = clickEvent;
        ShowInfo();
    }

    void ShowInfo() {
        // With a null callback, SetData stores the threshold but leaves the display unchanged.
        if (clickEvent == null) return;
        txtNum.text = para.ToString();
        state = GetState();
        ChangeState(state);
    }

    int GetState() {
        PlayerData p = PlayerMgr.Instance.Player;
        // Activity below the threshold means incomplete. Otherwise the bit at this threshold's
        // index in ActivityReward.lst decides. For index 2 the bit is 4, so a mask of 5 means
        // received and a mask of 3 means unreceive. A threshold not in the list yields -1, and
        // ChangeState then hides all three markers.
        if (p.StatisticProfile.Activity_Daily < para) return ActivityRewardState.incomplete;
        int index = ActivityReward.lst.IndexOf(para);
        if (index < 0) return -1;
        if ((p.StatisticProfile.Activity_Receive_Daily & (1 << index)) == 0) return ActivityRewardState.unreceive;
        return ActivityRewardState.received;
    }

    void ChangeState(int state) {
        goIncomplete.SetActive(state == ActivityRewardState.incomplete);
        goUnreceived.SetActive(state == ActivityRewardState.unreceive);
        goReceived.SetActive(state == ActivityRewardState.received);
    }
}
