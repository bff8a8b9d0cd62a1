/*
 * Drives the hero information panel: SetData stores a hero token and calls ShowInfo, which looks
 * the hero up and fills the name, portrait, stat labels and the equipment and skill sub-panels.
 * Stat refreshes compare each new value with the number already on screen and collect the
 * differences in sbPropChange, which is shown as a tip after an equipment change or a level-up.
 * Awake wires the buttons and registers a sync routine, a red-point path and a state listener, and
 * OnDestroy removes them again. Profile listeners for "nlexp" and "qx" exist only while
 * OnHeroInfoSelected reports the view as on. The info and code-key buttons stay locked until
 * SystemUnlockMgr runs their unlock callbacks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProjectS.Game;
using Game.Config;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

/// <summary> 英雄信息 </summary>
public class DlgHeroInfo : MonoBehaviour
{
    private Text txtname;
    private Transform tsProp;
    private Button btnInfo;
    private Button btnSign;
    private Button btnCDKey;
    private Button btnTest;
    private Image imgDrawing;
    private Button btnSkillInfo;
    private Button btnUpLevel;
    private DlgHeroInfo_Equip dlgEquip;
    private DlgHeroInfo_Skill dlgSkill;

    /// <summary>
    /// Hero token set by SetData; ShowInfo, the profile listeners and the level-up request all look
    /// the hero up with it, so SetData must run before any of them.
    /// </summary>
    private string token;
    /// <summary>
    /// Coloured change lines built by ShowProp; it is cleared at the start of every ShowProp call,
    /// and ShowInfo shows it only when asked to.
    /// </summary>
    private StringBuilder sbPropChange;

    public Action<string> OnNextEvent;
    public Action<string> OnPreEvent;
    private bool Growing;
    void Awake()
    {
        UICtrlPair uictrl = GetComponent<UICtrlPair>();
        txtname = uictrl.GetCtrlComponent<Text>("name");
        tsProp = uictrl.GetCtrlComponent<Transform>("heroprop");
        dlgEquip = uictrl.GetCtrlComponent<DlgHeroInfo_Equip>("heroequip");
        dlgSkill = uictrl.GetCtrlComponent<DlgHeroInfo_Skill>("heroskill");
        btnInfo = uictrl.GetCtrlComponent<Button>("btnInfo");
        btnCDKey = uictrl.GetCtrlComponent<Button>("btnCDKey");
        btnTest = uictrl.GetCtrlComponent<Button>("btnTest");
        imgDrawing = uictrl.GetCtrlComponent<Image>("Drawing");
        btnSkillInfo = uictrl.GetCtrlComponent<Button>("btnSkillInfo");
        btnSkillInfo.onClick.AddListener(OnBtnSkillInfo);
        btnUpLevel = uictrl.GetCtrlComponent<Button>("btnUpLevel");
        btnUpLevel.onClick.AddListener(OnBtnUpLevel);
        btnInfo.onClick.AddListener(OnBtnInfo);
        btnCDKey.onClick.AddListener(OnBtnCDKey);
        btnTest.onClick.AddListener(OnBtnTest);

        // The routine is keyed by this instance's ID string, the same key OnDestroy uses to
        // unregister it.
        IDirtyObject.RegisterSyncRoutine(0, GetInstanceID().ToString(), OnSyncPlayerData);
        sbPropChange = new StringBuilder();
        RedPointMgr.Instance.Register("Hero/DlgHeroInfo", transform);
        // Profile listeners are added and removed in OnHeroInfoSelected as state (0, 1) toggles,
        // so live stat refresh runs only while this view is selected.
        DlgStateMgr.Instance.AddListener(0, 1, OnHeroInfoSelected);
        SetFuncActive();
    }

    private void SetFuncActive()
    {
        // The lock overlay takes the press while the button is not interactable and shows the
        // unlock description for system 1002.
        EventTriggerListener.Get(btnInfo.transform.Find("lock").gameObject).onPointerDown.AddListener(d =>
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(ConfigHelper.GetSystemUnlockDesc(1002));
        });
        EventTriggerListener.Get(btnCDKey.transform.Find("lock").gameObject).onPointerDown.AddListener(d =>
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(ConfigHelper.GetSystemUnlockDesc(1001));
        });

        // Both buttons start locked (not interactable, white text, lock overlay visible); the
        // RegisterFunc callbacks below reverse all three steps when the matching system unlocks.
        btnInfo.interactable = false;
        btnCDKey.interactable = false;
        DlgHelper.ChangeColor(btnInfo.GetComponentInChildren<Text>(), "FFFFFF");
        DlgHelper.ChangeColor(btnCDKey.GetComponentInChildren<Text>(), "FFFFFF");
        btnInfo.transform.Find("lock").gameObject.SetActive(true);
        btnCDKey.transform.Find("lock").gameObject.SetActive(true);
        SystemUnlockMgr.Instance.RegisterFunc(1002, () =>
        {
            btnInfo.interactable = true;
            DlgHelper.ChangeColor(btnInfo.GetComponentInChildren<Text>(), "FFF773");
            btnInfo.transform.Find("lock").gameObject.SetActive(false);
        });
        SystemUnlockMgr.Instance.RegisterFunc(1001, () =>
        {
            btnCDKey.interactable = true;
            DlgHelper.ChangeColor(btnCDKey.GetComponentInChildren<Text>(), "FFF773");
            btnCDKey.transform.Find("lock").gameObject.SetActive(false);
        });
    }

    void OnDestroy()
    {
        // The profile listeners are removed here as well, so a view destroyed while still selected
        // leaves no handler behind on the profile.
        IDirtyObject.UnregisterSyncRoutine(0, GetInstanceID().ToString());
        PlayerData _player = PlayerMgr.Instance.Player;
        _player.Profile.RemoveListener("nlexp", OnExpChanged);
        _player.Profile.RemoveListener("qx", OnPropChanged);
        DlgStateMgr.Instance.RemoveListener(0, 1, OnHeroInfoSelected);
    }

    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// canUplevel shows the level-up button; canSwitch is accepted but never read here.
    /// </summary>
    public void SetData(string htoken, bool canUplevel = true, bool canSwitch = true)
    {
        token = htoken;
        // Only the level-up button depends on the arguments; the rest of the panel is drawn the
        // same way in every case.
        btnUpLevel.gameObject.SetActive(canUplevel);
        ShowInfo();
    }

    private void ShowInfo(bool showPropChange = false)
    {
        // A missing hero is not skipped: the lookup failure throws with a localized message that
        // contains the token.
        Hero hero = PlayerMgr.Instance.Player.HeroMgr.Query(token) as Hero;
        if (hero == null)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_93", "找不到英雄数据{0}"), token));
        }

        // The name label shows the player's nickname, and the portrait comes from the age config
        // of the player's profile, not from the hero.
        txtname.text = Player.Instance.NickName;          
        AgeTitleInfo info = ConfigHelper.GetAgeInfo(PlayerMgr.Instance.Player.Profile.Age);
        imgDrawing.sprite = IconMgr.GetDrawing(info.drawing.ToString());
        ShowProp(hero);
        dlgEquip.SetData(hero, OnEquipChange);
        dlgSkill.SetData(hero);
        // The tip appears only when the caller asked for it, the panel is active and ShowProp
        // recorded at least one changed stat.
        if (showPropChange && this.gameObject.activeSelf && sbPropChange.Length > 0)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(sbPropChange.ToString());
        }
        RedPointMgr.Instance.Perform("Hero/DlgHeroInfo");
    }

    private void ShowProp(Hero hero)
    {
        int oldVal = 0;
        int changeVal = 0;

        // Cleared first so the tip lists only the differences found in this pass.
        sbPropChange.Clear();

        Text value = tsProp.Find("hp/val").GetComponent<Text>();
        // The previous value is read back from the label text; if that text is not a number, no
        // new difference is computed. Example: label "120", hero.HP 150 gives changeVal 30 and a
        // green "+30" line, while HP 100 gives -20 in red, where the minus sign comes from the
        // number itself.
        if (int.TryParse(value.text, out oldVal))
        {
            changeVal = hero.HP - oldVal;
        }

        value.text = hero.HP.ToString();
        if (changeVal != 0)
        {
            if (changeVal > 0)
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_122", "<color=green>气血+{0}</color>"), changeVal));
            else
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_124", "<color=red>气血{0}</color>"), changeVal));
            sbPropChange.AppendLine();
        }

        value = tsProp.Find("attack/val").GetComponent<Text>();
        if (int.TryParse(value.text, out oldVal))
        {
            changeVal = hero.Attack - oldVal;
        }

        value.text = hero.Attack.ToString();
        if (changeVal != 0)
        {
            if (changeVal > 0)
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_135", "<color=green>攻击+{0}</color>"), changeVal));
            else
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_137", "<color=red>攻击{0}</color>"), changeVal));
            sbPropChange.AppendLine();
        }

        value = tsProp.Find("defend/val").GetComponent<Text>();
        if (int.TryParse(value.text, out oldVal))
        {
            changeVal = hero.Defend - oldVal;
        }

        value.text = hero.Defend.ToString();
        if (changeVal != 0)
        {
            if (changeVal > 0)
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_148", "<color=green>防御+{0}</color>"), changeVal));
            else
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_150", "<color=red>防御{0}</color>"), changeVal));
            sbPropChange.AppendLine();
        }

        value = tsProp.Find("quick/val").GetComponent<Text>();
        if (int.TryParse(value.text, out oldVal))
        {
            changeVal = hero.Quick - oldVal;
        }

        value.text = hero.Quick.ToString();
        if (changeVal != 0)
        {
            if (changeVal > 0)
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_161", "<color=green>先攻+{0}</color>"), changeVal));
            else
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_163", "<color=red>先攻{0}</color>"), changeVal));
            sbPropChange.AppendLine();
        }

        // Neili is written directly, without a difference check, so it never shows up in the
        // change tip.
        tsProp.Find("neili/val").GetComponent<Text>().text = hero.Neili.ToString();

        value = tsProp.Find("bingqi/val").GetComponent<Text>();
        if (int.TryParse(value.text, out oldVal))
        {
            changeVal = hero.Agi - oldVal;
        }

        value.text = hero.Agi.ToString();
        if (changeVal != 0)
        {
            if (changeVal > 0)
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_187", "<color=green>兵器+{0}</color>"), changeVal));
            else
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_189", "<color=red>兵器{0}</color>"), changeVal));
            sbPropChange.AppendLine();
        }

        value = tsProp.Find("waigong/val").GetComponent<Text>();
        if (int.TryParse(value.text, out oldVal))
        {
            changeVal = hero.Str - oldVal;
        }

        value.text = hero.Str.ToString();
        if (changeVal != 0)
        {
            if (changeVal > 0)
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_200", "<color=green>外功+{0}</color>"), changeVal));
            else
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_202", "<color=red>外功{0}</color>"), changeVal));
            sbPropChange.AppendLine();
        }

        value = tsProp.Find("neigong/val").GetComponent<Text>();
        if (int.TryParse(value.text, out oldVal))
        {
            changeVal = hero.Mag - oldVal;
        }

        value.text = hero.Mag.ToString();
        if (changeVal != 0)
        {
            if (changeVal > 0)
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_213", "<color=green>内功+{0}</color>"), changeVal));
            else
                sbPropChange.Append(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_215", "<color=red>内功{0}</color>"), changeVal));
            sbPropChange.AppendLine();
        }

        // Drops the final character added by the last AppendLine, so the tip does not end with a
        // line break character.
        if (sbPropChange.Length > 0)
        {
            sbPropChange.Remove(sbPropChange.Length - 1, 1);
        }
    }

    /// <summary> 装备发生变化 </summary>
    private void OnEquipChange()
    {
        // Passed to dlgEquip as its callback and invoked after a successful equip or take-off, so
        // the panel redraws and shows the stat changes as a tip.
        ShowInfo(true);
    }

    void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        // Sync updates are ignored while the panel is hidden, and the next SetData redraws it
        // anyway.
        if (!this.gameObject.activeSelf)
            return;
        // Only a changed Stuff whose Index the shown hero has equipped triggers a refresh, and
        // that refresh shows no tip.
        if (d is Stuff && dlgEquip.HasEquip((d as Stuff).Index))
        {
            ShowInfo(false);
        }
    }

    private void SetRuleRedPoint(bool active)
    {
        // The red child is optional; when it is absent the call does nothing.
        Transform t = btnInfo.transform.Find("red");
        if (t == null)
            return;
        t.gameObject.SetActive(active);
    }

    /// <summary> 设置升级红点 </summary>
    private void SetUpLevelRedPoint(bool active)
    {

    }

    void OnBtnInfo()
    {
        AttributeDetails dlg = DlgMgr.Instance.ShowDlg("AttributeDetails").GetComponent<AttributeDetails>();
        dlg.SetData();
    }

    /// <summary>
    /// 升级：确认框（消耗、战力提升）确认后发送 3100，成功后刷新属性并显示升级提示
    /// </summary>
    void OnBtnUpLevel()
    {
        DlgHeroUpLvlConfirm dlg = DlgMgr.Instance.ShowDlg("Hero/DlgHeroUpLvlConfirm").GetComponent<DlgHeroUpLvlConfirm>();
        // The request is sent only from the confirm callback, so closing the confirmation sends
        // nothing.
        dlg.SetData(token, () =>
        {
            Dbase args = new Dbase();
            args.Add("token", token);
            GameSession.Instance.SendAsyn(MsgID.CMD_HERO_UPLEVEL, args, UpLevel_Callback);
        });
    }

    private void UpLevel_Callback(Dbase res)
    {
        // On failure the server's description is shown and the panel is left unchanged.
        if (!RpcResponseUtil.IsSuccessAll(res))
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
            return;
        }
        // The stats are redrawn before the level-up tip opens, so the change tip compares the new
        // values with the ones shown before the level-up.
        ShowInfo(true);
        DlgMgr.Instance.ShowDlg("Hero/DlgHeroUpLevelTip").GetComponent<DlgHeroUpLevelTip>().SetData(token);
    }

    void OnBtnSign()
    {

        SignDlg dlg1 = DlgMgr.Instance.ShowDlg("SignDlg").GetComponent<SignDlg>();
        dlg1.SetData();
    }

    void OnBtnCDKey()
    {
        SingleInstance<MsgBoxMgr>.Instance.ShowCDKeyMessage(LanguageMgr.Instance.GetText("DLGHEROINFO_268", "密令"), key =>
        {
            // When the key is "1" and the login IP is the loopback address, the GM dialog opens in
            // the top group and no request is sent.
            if (key == "1" && Global.LoginIp == "127.0.0.1")
            {
                DlgMgr.Instance.ShowDlg("GM", DlgGroup.Top);
                return;
            }
            Dbase args = new Dbase();
            args.Add("key", key);
            GameSession.Instance.SendAsyn(MsgID.CMD_CDKEY, args, (Dbase res) =>
            {
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }
                // The bonus dialog opens only when the response carries a non-empty "bonusLst"; a
                // successful code with no bonuses shows nothing.
                List<Dbase> bonusLst = res.QueryList<Dbase>("bonusLst");
                if (bonusLst != null && bonusLst.Count > 0)
                {
                    BonusDlg dlg = DlgMgr.Instance.ShowDlg("BonusDlg").GetComponent<BonusDlg>();
                    dlg.SetData(bonusLst,"");
                }
            });
        });
    }

    void OnBtnTest()
    {
        RuleDlg dlg = DlgMgr.Instance.ShowDlg("RuleDlg").GetComponent<RuleDlg>();
        dlg.SetData(9);
    }

    void OnBtnSkillInfo()
    {
        // Marks the skill rule as known before opening rule page 7, which the red-point logic
        // keyed on "SkillRuleKnown" can read.
        RedPointHelper.Instance.SetKnown("SkillRuleKnown");
        RuleDlg dlg = DlgMgr.Instance.ShowDlg("RuleDlg").GetComponent<RuleDlg>();
        dlg.SetData(7);
    }

    private void OnExpChanged(object oldval, object newval)
    {
        // Rebuilds sbPropChange and the labels, but nothing here shows the tip, so stat changes
        // from the profile update the labels silently.
        Hero hero = PlayerMgr.Instance.Player.HeroMgr.Query(token) as Hero;
        if (hero == null)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_311", "找不到英雄数据{0}"), token));
        }
        ShowProp(hero);
    }

    private void OnPropChanged(object oldval, object newval)
    {
        Hero hero = PlayerMgr.Instance.Player.HeroMgr.Query(token) as Hero;
        if (hero == null)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("DLGHEROINFO_320", "找不到英雄数据{0}"), token));
        }
        ShowProp(hero);
    }

    private void OnHeroInfoSelected(bool isOn)
    {
        PlayerData _player = PlayerMgr.Instance.Player;
        // Each call adds or removes both handlers as a pair, so the "nlexp" and "qx" listeners are
        // always attached or detached together.
        if (isOn)
        {
            _player.Profile.AddListener("nlexp", OnExpChanged);
            _player.Profile.AddListener("qx", OnPropChanged);
        }
        else
        {
            _player.Profile.RemoveListener("nlexp", OnExpChanged);
            _player.Profile.RemoveListener("qx", OnPropChanged);
        }
    }
}
