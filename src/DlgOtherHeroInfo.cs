/*
 * Shows another player's hero profile built from a Dbase record. SetData stores the record, and
 * ShowInfo fills in the stats, then the equipment slots, then the skills. Awake looks up the
 * controls by name and builds dic, which maps equipment subtype numbers to the eight slot
 * transforms. OnEnable and OnDisable hide and show the main top bar through EventSystemManager.
 * Clicking an equipment or skill icon opens its info dialog. The fight button asks the server for
 * the opponent's data, runs a PVP battle locally against the player's own battle data and hands
 * the report to BattleDlg.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DraroTia;
using DraroTia.Business;
using DraroTia.Battle;
using Game.Config;
using Swift.Lib;
using System.Collections.Generic;

/// <summary>
/// 其它英雄详细
/// </summary>
public class DlgOtherHeroInfo : MonoBehaviour 
{
    Transform tfE1;
    Transform tfE2;
    Transform tfE3;
    Transform tfE4;
    Transform tfE5;
    Transform tfE6;
    Transform tfE7;
    Transform tfE8;

    Transform tfS1;
    Transform tfS2;
    Transform tfS3;

    Text txtNeili;
    Text txtName;
    Text txtAge;
    Text txtForce;
    Text txtSkillCombol1;
    Text txtSkillCombol2;
    Text txtNlExp;
    Text txtQixue;
    Text txtGongji;
    Text txtFangyu;
    Text txtXiangong;
    Text txtBing;
    Text txtDian;
    Text txtHuo;

    Image imgHero;
    Image imgCombol1;
    Image imgCombol2;

    Button btnFight;
    Button btnBack;

    Dbase playerDb;
    /// <summary>
    /// Keyed by equipment subtype. LoadEquip indexes it with every value from
    /// EquipSubtypeDefine.GetAllTypes, so each of those values must be one of the keys 1 to 8, or
    /// the indexer throws KeyNotFoundException.
    /// </summary>
    Dictionary<int, Transform> dic;

	void Awake(){
        UICtrlPair comp = this.GetComponent<UICtrlPair>();
        tfE1 = comp.GetCtrlComponent<Transform>("tf1");
        tfE2 = comp.GetCtrlComponent<Transform>("tf2");
        tfE3 = comp.GetCtrlComponent<Transform>("tf3");
        tfE4 = comp.GetCtrlComponent<Transform>("tf4");
        tfE5 = comp.GetCtrlComponent<Transform>("tf5");
        tfE6 = comp.GetCtrlComponent<Transform>("tf6");
        tfE7 = comp.GetCtrlComponent<Transform>("tf7");
        tfE8 = comp.GetCtrlComponent<Transform>("tf8");

        tfS1 = comp.GetCtrlComponent<Transform>("tfS1");
        tfS2 = comp.GetCtrlComponent<Transform>("tfS2");
        tfS3 = comp.GetCtrlComponent<Transform>("tfS3");

        txtNeili = comp.GetCtrlComponent<Text>("txtNeili");
        txtName = comp.GetCtrlComponent<Text>("txtName");
        txtAge = comp.GetCtrlComponent<Text>("txtAge");
        txtForce = comp.GetCtrlComponent<Text>("txtForce");
        txtSkillCombol1 = comp.GetCtrlComponent<Text>("txtSC1");
        txtSkillCombol2 = comp.GetCtrlComponent<Text>("txtSC2");
        txtNlExp = comp.GetCtrlComponent<Text>("txtNlExp");
        txtQixue = comp.GetCtrlComponent<Text>("txtQixue");
        txtGongji = comp.GetCtrlComponent<Text>("txtGongji");
        txtFangyu = comp.GetCtrlComponent<Text>("txtFangyu");
        txtXiangong = comp.GetCtrlComponent<Text>("txtXiangong");
        txtBing = comp.GetCtrlComponent<Text>("txtBing");
        txtDian = comp.GetCtrlComponent<Text>("txtDian");
        txtHuo = comp.GetCtrlComponent<Text>("txtHuo");
        imgHero = comp.GetCtrlComponent<Image>("imgHero");
        imgCombol1 = comp.GetCtrlComponent<Image>("imgCombol1");
        imgCombol2 = comp.GetCtrlComponent<Image>("imgCombol2");

        btnFight = comp.GetCtrlComponent<Button>("btnFight");
        btnBack = comp.GetCtrlComponent<Button>("btnBack");

        dic = new Dictionary<int, Transform>();
        // The subtype-to-slot mapping is a fixed, non-sequential permutation: subtype 1 goes to
        // tf2, subtype 5 goes to tf1, and so on.
        dic.Add(1, tfE2);
        dic.Add(2, tfE6);
        dic.Add(3, tfE3);
        dic.Add(4, tfE8);
        dic.Add(5, tfE1);
        dic.Add(6, tfE7);
        dic.Add(7, tfE5);
        dic.Add(8, tfE4);
        //关联事件
        btnFight.onClick.AddListener(OnBtnFight);
        // Hiding the GameObject triggers OnDisable, which restores the top bar.
        btnBack.onClick.AddListener(delegate() {
            this.gameObject.SetActive(false);
        });
	}

    void OnEnable()
    {
        // Paired with OnDisable, so however this panel is hidden, the top bar comes back.
        EventSystemManager.Instance.Execute("HideMainTopBar", null);
    }

    void OnDisable()
    {
        EventSystemManager.Instance.Execute("ShowMainTopBar", null);
    }

    public void SetData(Dbase playerDb)
    {
        // The record stays on the panel after loading, because OnBtnFight later reads its "guid".
        this.playerDb = playerDb;

        ShowInfo();
    }

    //显示所有信息
    void ShowInfo()
    {
        LoadProp();

        LoadEquip();

        LoadSkill();
    }

    //加载属性
    void LoadProp()
    {
        txtName.text = playerDb.QueryString("name");
        // The age is inserted into a localized format template looked up by key.
        txtAge.text = String.Format(LanguageMgr.Instance.GetText("DlgOtherHeroInfo_1", ""), playerDb.QueryInt("age").ToString());
        txtNeili.text = ConfigHelper.GetNeiliDesc(playerDb.QueryInt("nl"));
        txtForce.text = String.Format(LanguageMgr.Instance.GetText("DlgOtherHeroInfo_2", ""), playerDb.QueryInt("force").ToString());
        txtNlExp.text = playerDb.QueryInt("nlexp").ToString();
        txtQixue.text = playerDb.QueryInt("qx").ToString();
        txtGongji.text = playerDb.QueryInt("gj").ToString();
        txtFangyu.text = playerDb.QueryInt("fy").ToString();
        txtXiangong.text = playerDb.QueryInt("af").ToString();
        txtBing.text = playerDb.QueryInt("bing").ToString();
        txtDian.text = playerDb.QueryInt("dian").ToString();
        txtHuo.text = playerDb.QueryInt("huo").ToString();

        // The hero drawing is chosen by age: the age config row's drawing id, turned into a
        // string, names the sprite.
        AgeTitleInfo ageinfo = ConfigHelper.GetAgeInfo(playerDb.QueryInt("age"));
        imgHero.sprite = IconMgr.GetDrawing(ageinfo.drawing.ToString());
    }

    //加载装备
    void LoadEquip()
    {
        int eid;
        int elevel;

        foreach (int subtype in EquipSubtypeDefine.GetAllTypes())
        {
            // Every slot is cleared on each call, so a slot the record has no item for ends up
            // empty rather than keeping the previous player's item.
            GameObjectUtil.ClearChildren(dic[subtype]);
            // The record stores each item's id under its subtype number as a string (for example
            // "3") and the item's level under "level" plus that number (for example "level3").
            if (playerDb.ContainsKey(subtype.ToString()))
            {
                eid = playerDb.QueryInt(subtype.ToString());
                elevel= playerDb.QueryInt("level" + subtype);

                GameObject go= DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", dic[subtype]);
                // The loaded item is offset 50 units down and scaled to 0.92 inside its slot.
                go.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -50);
                go.GetComponent<Transform>().localScale = new Vector3(.92f, .92f, 1f);
                // Clicks go to OnEquipClick, which reads the id and level back from the item
                // control.
                go.GetComponent<StuffItemCtrl>().SetData_Tmp(eid, 1, OnEquipClick,false,elevel);
            }
        }
    }

    void OnEquipClick(StuffItemCtrl ctrl)
    {
        DlgEquipInfo dlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle).GetComponent<DlgEquipInfo>();
        if (dlg != null)
        {
            // The item comes from the other player's record, so it is shown by template id and
            // level with an empty token, not by a token from this player's StuffMgr.
            dlg.SetData_Tmp(ctrl.stuffID, string.Empty,false,null,false,ctrl.level);
        }
    }

    //技能
    void LoadSkill()
    {
        GameObjectUtil.ClearChildren(tfS1);
        GameObjectUtil.ClearChildren(tfS2);
        GameObjectUtil.ClearChildren(tfS3);

        int skill1 = playerDb.QueryInt("s1");
        int skill2 = playerDb.QueryInt("s2");
        int skill3 = playerDb.QueryInt("s3");

        // Combo chances cover adjacent skill pairs: skills 1 and 2 use factor 1, and skills 2 and
        // 3 use factor 0.8. The value is displayed divided by 100, so 4550 shows as "45.50%".
        int prob = BattleCalc.CalcSkillProb(skill1, skill2, 1f);
        imgCombol1.sprite = IconMgr.GetProbability(prob);
        txtSkillCombol1.text = String.Format("{0:F2}%",(float)prob/100);

        prob = BattleCalc.CalcSkillProb(skill2, skill3, .8f); 
        imgCombol2.sprite = IconMgr.GetProbability(prob);
        txtSkillCombol2.text = String.Format("{0:F2}%", (float)prob / 100);

        // A skill id of 0 or less leaves that slot empty after the clear above. The combo chances
        // are still computed and shown regardless.
        if (skill1 > 0)
        {
            GameObject itemGo = DlgMgr.Instance.LoadDlg("Ctrl/SkillItem", tfS1);
            itemGo.GetComponent<SkillItemCtrl>().SetData_ID(skill1, OnSkillItemClick);
        }

        if (skill2 > 0)
        {
            GameObject itemGo = DlgMgr.Instance.LoadDlg("Ctrl/SkillItem", tfS2);
            itemGo.GetComponent<SkillItemCtrl>().SetData_ID(skill2, OnSkillItemClick);
        }

        if (skill3 > 0)
        {
            GameObject itemGo = DlgMgr.Instance.LoadDlg("Ctrl/SkillItem", tfS3);
            itemGo.GetComponent<SkillItemCtrl>().SetData_ID(skill3, OnSkillItemClick);
        }
    }

    void OnSkillItemClick(int id)
    {
        DlgSkillInfo dlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle).GetComponent<DlgSkillInfo>();
        if (dlg != null)
        {
            dlg.SetData_ID(id);
        }
    }

    void OnBtnFight()
    {
        //向服务器索取对手数据
        Dbase req = new Dbase();
        // The request carries the opponent's guid from the stored record, with type 1.
        string pguid = playerDb.QueryString("guid");
        req.Add("guid", pguid);
        req.Add("type", 1);

        // The handler runs when the reply arrives and uses the reply record as the opponent data
        // as is.
        GameSession.Instance.SendAsyn(MsgID.CMD_PVP, req, delegate(Dbase res)
        {
            //我方数据
            Dbase me = bnCommonHelper.GetBattleDbase(PlayerMgr.Instance.Player);
            //对手数据
            Dbase other = res;
            //战斗界面
            BattleDlg dlg = DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle).GetComponent<BattleDlg>();
            //创建战斗
            Battle b = DraroTia.Battle.PVPBattleMgr.NewBattle(me, other, true, false);
            //执行战斗
            b.RunBattle();
            // RunBattle has already finished at this point, so the report is complete. It is
            // tagged with "pvp" = 1 before BattleDlg receives it.
            Dbase bdb = b.report.GetData();
            bdb.Add("pvp", 1);
            dlg.SetData(bdb);
        },true, 4000);
    }
}
