/*
 * Shows which of four lottery camps is active and counts down to the next switch, redrawing
 * whenever the player profile syncs while the panel is enabled. OnEnable registers a sync routine
 * under this instance's id, and OnDisable removes it with the same key.
 */
using Game.Config;
using Swift.Lib;
using Swift.Misc;
using UnityEngine;
using UnityEngine.UI;
using DraroTia;

public class LotteryCampPanel : MonoBehaviour
{
    private Image[] campImgs;
    private Text titleTxt;
    private Text campTxt;
    private Text timeTxt;
    private CountDownCtrl cdCtrl;

    void Awake()
    {
        UICtrlPair comp = GetComponent<UICtrlPair>();

        campImgs = new Image[] { comp.GetCtrlComponent<Image>("1"), comp.GetCtrlComponent<Image>("2"), comp.GetCtrlComponent<Image>("3"), comp.GetCtrlComponent<Image>("4") };
        titleTxt = comp.GetCtrlComponent<Text>("TitleTxt");
        campTxt = comp.GetCtrlComponent<Text>("CampTxt");
        timeTxt = comp.GetCtrlComponent<Text>("TimeTxt");

        cdCtrl = gameObject.AddComponent<CountDownCtrl>();
    }

    void OnEnable()
    {
        IDirtyObject.RegisterSyncRoutine(SyncConst.PLAYER, GetInstanceID().ToString(), OnSyncPlayerData);
        ShowInfo();
    }

    void OnDisable()
    {
        IDirtyObject.UnregisterSyncRoutine(SyncConst.PLAYER, GetInstanceID().ToString());
    }

    void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        if (d is PlayerProfile)
        {
            ShowInfo();
        }
    }

    /// <summary>
    /// Indexed by LotteryType - 1 for the current camp and by LotteryType for the next one; the
    /// fifth entry repeats the first so that type 4 rolls over to it.
    /// </summary>
    string[] typeNames = { "东", "西", "南", "北", "东" };
    void ShowInfo()
    {
        // Stops any running countdown before starting a new one, since every profile sync calls
        // ShowInfo again.
        cdCtrl.Stop();
        var player = PlayerMgr.Instance.Player;
        int lotteryType = player.Profile.LotteryType;
        titleTxt.text = string.Format(LanguageMgr.Instance.GetText("LOTTERYCAMPPANEL_59", "{0}阵营"), typeNames[lotteryType - 1]);
        campTxt.text = string.Format(LanguageMgr.Instance.GetText("LOTTERYCAMPPANEL_60", "— 当前卡池：【{0}】"), typeNames[lotteryType - 1]);
        // Computed once here and captured by the tick lambda, so the text keeps this name until
        // the next ShowInfo.
        string nextName = typeNames[lotteryType];
        // Only the image at the current type's index stays white; the rest are greyed.
        for (int i = 0; i < campImgs.Length; ++i)
        {
            if (i == lotteryType - 1)
            {
                campImgs[i].color = Color.white;
            }
            else
            {
                campImgs[i].color = Color.gray;
            }
        }
        // Adds 86400000 (24·60·60·1000) to the last switch time to get the countdown end.
        long endTime = player.Profile.LotterySwitchTime + 86400000L;
        cdCtrl.SetData(endTime, (t) =>
        {
            timeTxt.text = string.Format(LanguageMgr.Instance.GetText("LOTTERYCAMPPANEL_68", "— {0} 后将切换至【{1}】阵营"), DlgHelper.GetTimeDesc(t), nextName);
        }, () =>
        {
            cdCtrl.Stop();
        });
    }
}
