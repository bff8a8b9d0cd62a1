/*
 * Shows one skill group slot in a floor and opens its detail dialog on click. SetData checks
 * whether the player already owns the group. Owned groups show their level in rank color with no
 * overlay or red point. Unowned groups show level 0, a dark overlay, a rank-colored name only when
 * their floor is open, and a red point when learnable. DealSkillTip then derives the tip text from
 * that red point and the skill's full-level flag. Learning from the dialog sends a request to the
 * server, and success opens SkillLearnTipDlg.
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using UnityEngine;
using UnityEngine.UI;

public class SkillTreeItem : MonoBehaviour
{
    SkillItemCtrl icon;
    Text txtSkillName;
    Text txtSkillTip;
    GameObject goDark;
    GameObject goRedpoint;

    /// <summary>
    /// Group id from the last SetData; read later by DealRedPoint, DealSkillTip and
    /// OnLearnCallback.
    /// </summary>
    int gid;
    void Awake()
    {
        UICtrlPair ucp = this.GetComponent<UICtrlPair>();
        icon = ucp.GetCtrlComponent<SkillItemCtrl>("icon");
        txtSkillName = ucp.GetCtrlComponent<Text>("skillname");
        txtSkillTip = ucp.GetCtrlComponent<Text>("skilltip");
        goDark = ucp.GetCtrl("dark");
        goRedpoint = ucp.GetCtrl("redpoint");
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(int skgid)
    {
        this.gid = skgid;
        Skill sk = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(gid);
        if(sk == null)
        {
            icon.SetData_Tmp(gid, 0, OnItemClick);
            
            SkillInfo sinfo = ConfigHelper.GetSkillGroupInfo(gid);
            RankInfo rInfo = ConfigMgr.Instance.GetRankInfo(sinfo.rank);
            // The group's floor comes from ConfigHelper.GetSkillFloor, and a profile value of 1
            // counts as open.
            if (PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(ConfigHelper.GetSkillFloor(skgid)) == 1)
            {
                // The rank's color string is inserted as a rich-text hex color, e.g. color
                // "ffcc00" and name "Slash" give "<color=#ffcc00>Slash</color>".
                txtSkillName.text = string.Format("<color=#{0}>{1}</color>", rInfo.color, sinfo.name);
            }
            else
            {
                txtSkillName.text = string.Format("<color=grey>{0}</color>", sinfo.name);
            }
            
            txtSkillTip.text = string.Empty;
            goDark.SetActive(true);

            // The learnable check runs only for unowned groups; owned groups always have the red
            // point hidden below.
            DealRedPoint();
        }
        else
        {
            icon.SetData_Tmp(gid, sk.level, OnItemClick);

            SkillInfo sinfo = sk.Info;
            RankInfo rInfo = ConfigMgr.Instance.GetRankInfo(sinfo.rank);
            txtSkillName.text = string.Format("<color=#{0}>{1}</color>", rInfo.color, sinfo.name);
            txtSkillTip.text = string.Empty;
            goDark.SetActive(false);

            goRedpoint.SetActive(false);
        }
        // Must run after the red point is set, because DealSkillTip chooses its text from
        // goRedpoint.activeSelf.
        DealSkillTip();
    }

    /// <summary>
    /// Used by floors without an activate button. Only the icon and name are set, while gid, tip,
    /// overlay and red point keep whatever state they already had.
    /// </summary>
    public void SetDataDlg(int skgid)
    {
        icon.SetData_Tmp(skgid, 0, OnItemClick);

        SkillInfo sinfo = ConfigHelper.GetSkillGroupInfo(skgid);
        RankInfo rInfo = ConfigMgr.Instance.GetRankInfo(sinfo.rank);
        txtSkillName.text = string.Format("<color=#{0}>{1}</color>", rInfo.color, sinfo.name);
    }

    void DealRedPoint()
    {
        goRedpoint.SetActive(bnCommonHelper.CanSkillLearned(PlayerMgr.Instance.Player, gid));
    }

    void DealSkillTip()
    {
        // The learnable tip takes priority; the full-level tip is only considered when no red
        // point is shown.
        if (goRedpoint.activeSelf)
        {
            txtSkillTip.gameObject.SetActive(true);
            txtSkillTip.text = LanguageMgr.Instance.GetText("SKILLTREEITEM_91", "（可学习）");
        }
        else
        {
            Skill sk = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(gid);
            if (sk != null && sk.isFullLevel)
            {
                txtSkillTip.gameObject.SetActive(true);
                txtSkillTip.text = string.Format(LanguageMgr.Instance.GetText("SKILLTREEITEM_99", "<color=#CEFBDE>（满级）</color>"));
            }
            else
            {
                txtSkillTip.gameObject.SetActive(false);
            }
        }
    }

    void OnItemClick(int skgid)
    {
        DlgSkillInfo dlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo",DlgGroup.Middle).GetComponent<DlgSkillInfo>();
        if(dlg!=null)
        {
            // Three dialog modes follow. An open floor with the skill not learned gets the
            // unlearned view at level 1 with a learn callback. An open floor with the skill
            // learned shows the current level with the last flag true. A closed floor shows level
            // 1 with that flag false.
            bool skillFloorOpen = PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(ConfigHelper.GetSkillFloor(skgid)) == 1;
            Skill sk = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(skgid);
            bool isLearnded = sk != null;
            if (skillFloorOpen)
            {
                if (!isLearnded)
                {
                    dlg.SetDataUnlearned(skgid, 0, 1, false);
                    dlg.OnLearnEvent = OnLearnSkill;
                }
                else
                {
                    dlg.SetData(skgid, 0, sk.level, false, true);
                }
            }
            else
            {
                dlg.SetData(skgid, 0, 1, false, false);
            }
        }
    }

    /// <summary>
    /// The parameter shadows the field; the request carries the parameter's group id under the key
    /// "sk".
    /// </summary>
    void OnLearnSkill(int gid)
    {
        Swift.Lib.Dbase req = new Swift.Lib.Dbase();
        req.Add("sk", gid);
        GameSession.Instance.SendAsyn(MsgID.CMD_SKILL_LEARN, req, OnLearnCallback);
    }

    private void OnLearnCallback(Swift.Lib.Dbase db)
    {
        // On success the tip dialog is shown for this item's stored gid; otherwise the server's
        // response description is shown as a tip message.
        if (Swift.Server.RpcResponseUtil.IsSuccessAll(db))
        {
            GameObject goTip = DlgMgr.Instance.ShowDlg("SkillLearnTipDlg", DlgGroup.Middle);
            if (goTip != null)
            {
                goTip.GetComponent<SkillLearnTipDlg>().SetData(gid);
            }
        }
        else
        {
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(Swift.Server.RpcResponseUtil.Desc(db));
        }
    }

}
