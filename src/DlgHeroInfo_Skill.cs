/*
 * Shows a hero's three skill slots, lets the player view, equip, take off and swap skills, and
 * shows the chance of skills chaining between neighbouring slots. Awake caches the slot controls
 * and wires clicks and drag/drop. It then locks every slot until SystemUnlockMgr reports features
 * 1011 to 1013 unlocked. SetData stores the hero and calls ShowInfo, which reads each slot's skill
 * from the player's SkillMgr and redraws the icons and combo chances. Each change is sent to the
 * server as an asynchronous request. Each success callback calls ShowInfo again so the view
 * follows the server state, and each failure shows the server's description.
 */
using DraroTia;
using DraroTia.Business;
using DraroTia.Battle;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DlgHeroInfo_Skill : MonoBehaviour
{
    private Transform tss1;
    private Transform tss2;
    private Transform tss3;
    private SkillItemCtrl s1;
    private SkillItemCtrl s2;
    private SkillItemCtrl s3;
    private Image imgCombo12;
    private Image imgCombo23;
    private Text txtCombo12;
    private Text txtCombo23;
    private Transform tsRedpoint1;
    private Transform tsRedpoint2;
    private Transform tsRedpoint3;
    private Action<int, string> OnSetSkillEvent;

    private Hero hero;
    /// <summary>
    /// Home local positions of the three slots, captured by InitDrag before any drag. SetPos moves
    /// the slots back to them.
    /// </summary>
    private Vector3[] slotPos; //技能位置

    /// <summary> 是否能切换位置 </summary>
    private bool canExchaged;
    /// <summary> 功能解锁字典 </summary>
    Dictionary<int, Transform> dicFunc;
    void Awake()
    {

        // tss1 to tss3 must be found before InitDrag runs, because InitDrag reads their positions
        // and drag components.
        UICtrlPair ucp = GetComponent<UICtrlPair>();

        tss1 = ucp.GetCtrlComponent<Transform>("s1");
        tss2 = ucp.GetCtrlComponent<Transform>("s2");
        tss3 = ucp.GetCtrlComponent<Transform>("s3");

        s1 = tss1.Find("s").GetComponent<SkillItemCtrl>();
        s2 = tss2.Find("s").GetComponent<SkillItemCtrl>();
        s3 = tss3.Find("s").GetComponent<SkillItemCtrl>();
        tsRedpoint1 = tss1.Find("btn/redpoint");
        tsRedpoint2 = tss2.Find("btn/redpoint");
        tsRedpoint3 = tss3.Find("btn/redpoint");

        tss1.Find("btn").GetComponent<Button>().onClick.AddListener(OnS1Click);
        tss2.Find("btn").GetComponent<Button>().onClick.AddListener(OnS2Click);
        tss3.Find("btn").GetComponent<Button>().onClick.AddListener(OnS3Click);

        imgCombo12 = ucp.GetCtrlComponent<Image>("imgcombo12");
        imgCombo23 = ucp.GetCtrlComponent<Image>("imgcombo23");
        txtCombo12 = ucp.GetCtrlComponent<Text>("txtcombo12");
        txtCombo23 = ucp.GetCtrlComponent<Text>("txtcombo23");

        InitDrag();
        
        dicFunc = new Dictionary<int, Transform>();
        // Keys are the unlock IDs of slots 1 to 3. SetFuncActive uses this mapping both for the
        // tip text and for the unlock callbacks.
        dicFunc.Add(1011, tss1);
        dicFunc.Add(1012, tss2);
        dicFunc.Add(1013, tss3);
        SetFuncActive();
    }

    /// <summary>
    /// 设置功能解锁状态
    /// </summary>
    private void SetFuncActive()
    {
        // Every slot starts locked, with its button and skill icon hidden and its lock shown. The
        // callbacks registered below undo this when the matching feature unlocks.
        foreach (var skillTrans in dicFunc.Values)
        {
            skillTrans.Find("btn").gameObject.SetActive(false);
            skillTrans.Find("s").gameObject.SetActive(false);
            skillTrans.Find("lock").gameObject.SetActive(true);
        }
        //解锁弹窗事件
        foreach (var funTrans in dicFunc)
        {
            // Pressing anywhere on a slot shows the unlock description for that slot's key. The
            // foreach variable is fresh on each iteration, so each lambda keeps its own slot and
            // ID.
            var trigger = EventTriggerListener.Get(funTrans.Value.gameObject);
            trigger.onPointerDown.AddListener((d) => { SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(Game.Config.ConfigHelper.GetSystemUnlockDesc( funTrans.Key)); });
            SystemUnlockMgr.Instance.RegisterFunc(funTrans.Key, () =>
            {
                var skillTrans = funTrans.Value;
                skillTrans.Find("lock").gameObject.SetActive(false);
                skillTrans.Find("btn").gameObject.SetActive(true);
                skillTrans.Find("s").gameObject.SetActive(true);

            });
        }
    }
    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// canEx defaults to true and SetSkillEvent to null. The panel redraws at once, so h must not
    /// be null.
    /// </summary>
    public void SetData(Hero h, Action<int, string> SetSkillEvent = null, bool canEx = true)
    {
        hero = h;
        OnSetSkillEvent = SetSkillEvent;
        canExchaged = canEx;

        ShowInfo();
    }

    private void ShowInfo()
    {
        int n1 = 0;
        // If no skill is found for a slot, its n stays 0 and the slot shows level 1. The n values
        // feed the combo chances below.
        Skill skill = (Skill)PlayerMgr.Instance.Player.SkillMgr.Query(hero.S1);
        SetSkillData(s1, tsRedpoint1, 1, hero.S1, skill == null ? 1 : skill.level);
        if (skill != null) { n1 = skill.GetSkillID(0); }
        int n2 = 0;
        skill = (Skill)PlayerMgr.Instance.Player.SkillMgr.Query(hero.S2);
        SetSkillData(s2, tsRedpoint2, 2, hero.S2, skill == null ? 1 : skill.level);
        if (skill != null) { n2 = skill.GetSkillID(0); }
        int n3 = 0;
        skill = (Skill)PlayerMgr.Instance.Player.SkillMgr.Query(hero.S3);
        SetSkillData(s3, tsRedpoint3, 3, hero.S3, skill == null ? 1 : skill.level);
        if (skill != null) { n3 = skill.GetSkillID(0); }

        // Slot 1 to 2 uses factor 1 and slot 2 to 3 uses factor 0.8. The result is divided by 100
        // and shown with two decimals, e.g. a prob of 2500 shows "25.00%".
        int prob = BattleCalc.CalcSkillProb(n1, n2, 1f);
        imgCombo12.sprite = IconMgr.GetProbability(prob);
        txtCombo12.text = string.Format("{0:F2}%", prob / 100f);
        prob = BattleCalc.CalcSkillProb(n2, n3, 0.8f);
        imgCombo23.sprite = IconMgr.GetProbability(prob);
        txtCombo23.text = string.Format("{0:F2}%", prob / 100f);


    }

    /// <summary>
    /// A null or empty token hides the item. Otherwise the item shows the skill at the given level
    /// with raycasting off, so it does not catch pointer events itself. The red point is hidden in
    /// both cases.
    /// </summary>
    public void SetSkillData(SkillItemCtrl sc, Transform tsRepoint, int sindex, string stoken, int level)
    {
        if (!string.IsNullOrEmpty(stoken))
        {
            sc.SetData_Ins(stoken, level);
            sc.gameObject.SetActive(true);
            sc.SetRaycastTarget(false);
            if (tsRepoint != null) { tsRepoint.gameObject.SetActive(false); }
        }
        else
        {
            sc.gameObject.SetActive(false);
            tsRepoint?.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only slot 1 runs the first-visit guide: the first click marks 1011 as known and shows its
    /// arrow. A filled slot opens the info dialog with take-off and replace enabled. An empty slot
    /// opens the selection dialog with gid 0.
    /// </summary>
    private void OnS1Click()
    {
        //view导向检测
        if (!SystemUnlockMgr.Instance.CheckKnown(1011))
        {
            SystemUnlockMgr.Instance.SetKnown(1011);
            SystemUnlockMgr.Instance.ShowFuncArrow(1011);
        }

        if (hero.HasSkill(1))
        {
            ShowSkillInfo(hero.S1, 1, true); //true 可拆卸
        }
        else
        {
            SelectSkill(0, 1);
        }
    }

    private void OnS2Click()
    {
        if (hero.HasSkill(2))
        {
            ShowSkillInfo(hero.S2, 2, true); //true 可拆卸
        }
        else
        {
            SelectSkill(0, 2);
        }
    }

    private void OnS3Click()
    {
        if (hero.HasSkill(3))
        {
            ShowSkillInfo(hero.S3, 3, true); //true 可拆卸
        }
        else
        {
            SelectSkill(0, 3);
        }
    }

    private void InitDrag()
    {
        slotPos = new Vector3[3];

        slotPos[0] = tss1.localPosition;
        slotPos[1] = tss2.localPosition;
        slotPos[2] = tss3.localPosition;


        //技能1拖动
        var dsc1 = tss1.GetComponent<DragCtrl>();
        // Every slot snaps back to its home position when a drag ends. A successful drop swaps the
        // skills on the server, and ShowInfo then redraws the slot contents.
        dsc1.onEndDrag = SetPos;
        var dpc1 = tss1.GetComponent<DropCtrl>();
        dpc1.onBatHeroDrop = (target) =>
        {
            // The dragged slot's own feature must be active. For a SkillSlot target other than
            // itself, slot 2 is swapped if it is the target and 1012 is active. Otherwise slot 3
            // is swapped if 1013 is active.
            if (!FuncActivateMgr.Instance.CheckFuncActive(1011,false))
                return;

            if (target != tss1.gameObject && target.tag == "SkillSlot")
            {
                if (target == tss2.gameObject && FuncActivateMgr.Instance.CheckFuncActive(1012, false))
                {
                    ExchageSkill(2, 1);
                }else if (FuncActivateMgr.Instance.CheckFuncActive(1013, false))
                {
                    ExchageSkill(3, 1);
                }
            }
        };

        //技能2拖动
        var dsc2 = tss2.GetComponent<DragCtrl>();
        dsc2.onEndDrag = SetPos;
        var dpc2 = tss2.GetComponent<DropCtrl>();
        // Same rules as for slot 1: slot 1 is checked first as the target, and slot 3 is the
        // fallback when 1013 is active.
        dpc2.onBatHeroDrop = (target) =>
        {
            if (!FuncActivateMgr.Instance.CheckFuncActive(1012, false))
                return;

            if (target != tss2.gameObject && target.tag == "SkillSlot")
            {
                if (target == tss1.gameObject&& FuncActivateMgr.Instance.CheckFuncActive(1011, false))
                {
                    ExchageSkill(1, 2);
                }
                else if (FuncActivateMgr.Instance.CheckFuncActive(1013, false))
                {
                    ExchageSkill(3, 2);
                }
            }
        };

        //技能3拖动
        var dsc3 = tss3.GetComponent<DragCtrl>();
        dsc3.onEndDrag = SetPos;
        var dpc3 = tss3.GetComponent<DropCtrl>();
        // Same rules again: slot 1 is checked first as the target, and slot 2 is the fallback when
        // 1012 is active.
        dpc3.onBatHeroDrop = (target) =>
        {
            if (!FuncActivateMgr.Instance.CheckFuncActive(1013, false))
                return;

            if (target != tss3.gameObject && target.tag == "SkillSlot")
            {
                if (target == tss1.gameObject && FuncActivateMgr.Instance.CheckFuncActive(1011, false))
                {
                    ExchageSkill(1, 3);
                }
                else if (FuncActivateMgr.Instance.CheckFuncActive(1012, false))
                {
                    ExchageSkill(2, 3);
                }
            }
        };

    }

    //复位
    private void SetPos()
    {
        // Restores all three slots, not only the dragged one.
        tss1.localPosition = slotPos[0];
        tss2.localPosition = slotPos[1];
        tss3.localPosition = slotPos[2];
    }

    private void ShowSkillInfo(string stoken, int index, bool hasfunc)
    {
        // A missing DlgSkillInfo component skips the setup. The dialog gets the first skill ID of
        // the queried skill. When hasfunc is set, take-off and replace are routed back to
        // OnTakeOffSkill and SelectSkill on this panel.
        GameObject obj = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle);
        DlgSkillInfo dlg = obj.GetComponent<DlgSkillInfo>();
        if (dlg != null)
        {
            Skill s = (Skill)PlayerMgr.Instance.Player.SkillMgr.Query(stoken);
            dlg.SetData_ID(s.GetSkillID(0), index, hasfunc);
            if (hasfunc)
            {
                dlg.OnTakeOffEvent = OnTakeOffSkill;
                dlg.OnReplaceEvent = SelectSkill;
            }
        }
    }

    /// <summary>
    /// 卸下技能
    /// </summary>
    /// <param name="index"></param>
    private void OnTakeOffSkill(int index)
    {
        // Sends the hero token and the slot index. The slot only changes on screen after
        // TakeOff_Callback succeeds and calls ShowInfo.
        Dbase reqdb = new Dbase();
        reqdb.Add("token", this.hero.Token);
        reqdb.Add("index", index);
        GameSession.Instance.SendAsyn(MsgID.CMD_HERO_TAKEOFFSKILL, reqdb, TakeOff_Callback, true, 4000, false);
    }

    private void TakeOff_Callback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            ShowInfo();
        }
        else
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    /// <summary>
    /// 选择技能
    /// </summary>
    private void SelectSkill(int gid, int index)
    {
        GameObject obj = DlgMgr.Instance.ShowDlg("Hero/DlgSelectSkill", DlgGroup.Middle);
        DlgSelectSkill dlg = obj.GetComponent<DlgSelectSkill>();
        if (dlg != null)
        {
            //当前技能
            int g = 0;
            // g is the gid of the skill in the slot before index (slot 1 for index 2, slot 2 for
            // index 3). It stays 0 for slot 1 or when that earlier slot is empty. E.g. choosing
            // for slot 3 with a skill of gid 70 in slot 2 passes g = 70.
            switch (index)
            {
                case 2:
                    if (this.hero.HasSkill(1))
                    {
                        g = ((Skill)PlayerMgr.Instance.Player.SkillMgr.Query(this.hero.S1)).gid;
                    }
                    break;
                case 3:
                    if (this.hero.HasSkill(2))
                    {
                        g = ((Skill)PlayerMgr.Instance.Player.SkillMgr.Query(this.hero.S2)).gid;
                    }
                    break;
            }
            // The selection dialog reports the chosen slot and skill token back through
            // OnSelectSkill.
            dlg.SetData_Hero(this.hero.hInfo.type, g, index, gid, bnCommonHelper.GetHeroSkillGidList(PlayerMgr.Instance.Player, this.hero), OnSelectSkill);
        }
    }

    private void OnSelectSkill(int index, string stoken)
    {
        Dbase reqdb = new Dbase();
        // This request names the hero key "htoken", while the take-off and exchange requests use
        // "token".
        reqdb.Add("htoken", this.hero.Token);
        reqdb.Add("index", index);//技能索引位置
        reqdb.Add("stoken", stoken);
        GameSession.Instance.SendAsyn(MsgID.CMD_HERO_SETSKILL, reqdb, SetSkill_Callback, true, 4000, false);
    }

    private void SetSkill_Callback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            ShowInfo();
            // Guide 4 appears only after the first successful equip. The "SetSkill" flag stops it
            // from showing again.
            if (!RedPointHelper.Instance.CheckKnown("SetSkill"))
            {
                GuideDlg dlg = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle).GetComponent<GuideDlg>();
                dlg.SetData(4);
                RedPointHelper.Instance.SetKnown("SetSkill");
            }
        }
        else
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    private void ExchageSkill(int from, int to)
    {
        Dbase reqdb = new Dbase();
        reqdb.Add("token", this.hero.Token);
        // f and t are 1-based slot numbers, as passed by the drop handlers.
        reqdb.Add("f", from);
        reqdb.Add("t", to);
        GameSession.Instance.SendAsyn(MsgID.CMD_HERO_EXCHANGESKILL, reqdb, ExchageSkill_Callback, true, 4000, false);
    }

    private void ExchageSkill_Callback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            ShowInfo();
        }
        else
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

}
