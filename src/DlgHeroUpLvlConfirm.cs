/*
 * Shows a confirmation panel for raising a hero by one level. Awake must run before SetData,
 * because it looks up the controls by name through UICtrlPair and wires both buttons. SetData then
 * fills in the current hero icon, a preview icon at the next level, the money cost against the
 * player's money and the force-score gain, and it stores the confirm callback. Both buttons hide
 * the panel, and confirm then runs the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DraroTia.Business;
using Game.Config;


/// <summary>
/// 英雄升级确认界面
/// </summary>
public class DlgHeroUpLvlConfirm : MonoBehaviour
{
    Text txtScore;
    Text txtMoney;
    Text txtHeroExp;
    Text txtSoul;

    HeroItemCtrl PreHero;
    HeroItemCtrl NextHero;

    Button btnCancel;
    Button btnConfirm;

    /// <summary>
    /// Set on each SetData call, replacing the previous one; it runs only from OnBtnConfirm.
    /// </summary>
    Action OnConfirmEvent;

	void Awake(){
        UICtrlPair comp = this.GetComponent<UICtrlPair>();
        txtScore = comp.GetCtrlComponent<Text>("score");
        txtMoney = comp.GetCtrlComponent<Text>("money");
        txtHeroExp = comp.GetCtrlComponent<Text>("heroexp");
        txtSoul = comp.GetCtrlComponent<Text>("herosoul");
        PreHero = comp.GetCtrlComponent<HeroItemCtrl>("icon1");
        NextHero = comp.GetCtrlComponent<HeroItemCtrl>("icon2");
        btnCancel = comp.GetCtrlComponent<Button>("btncancel");
        btnConfirm = comp.GetCtrlComponent<Button>("btnconfirm");
        //初始化事件
        btnCancel.onClick.AddListener(OnBtnCancel);
        btnConfirm.onClick.AddListener(OnBtnConfirm);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetData(string token, Action onconfirm)
    {
        OnConfirmEvent = onconfirm;

        PreHero.SetData_Ins(token);

        DraroTia.Hero hero = (DraroTia.Hero)PlayerMgr.Instance.Player.HeroMgr.Query(token);
        // An unknown token throws with a localized message, but PreHero has already been filled by
        // then.
        if (hero == null) 
        {
            throw new Exception(String.Format(LanguageMgr.Instance.GetText("DLGHEROUPLVLCONFIRM_52","找不到英雄数据{0}"), token));
        }
        // The preview is exactly one level up: a level 7 hero previews as level 8, and the grade
        // row for level 8 supplies the money cost.
        int maxlvl = hero.Level + 1;
        HeroGradeInfo gradeinfo = ConfigMgr.Instance.GetHeroGradeInfo(maxlvl);
        NextHero.SetHero_Tmp(hero.id, maxlvl);

        // The text reads "cost/owned", and the owned amount turns red through rich text when it is
        // less than the cost. For example, a cost of 500 with 300 owned gives
        // "500/<color=red>300</color>". A cost equal to the money owned counts as affordable.
        string txtformat = gradeinfo.cost_money <= PlayerMgr.Instance.Player.Profile.Money ? "{0}/{1}" : "{0}/<color=red>{1}</color>";
        txtMoney.text = string.Format(txtformat, gradeinfo.cost_money, PlayerMgr.Instance.Player.Profile.Money);

        HeroInfo heroinfo = ConfigMgr.Instance.GetHeroInfo(hero.id);
        txtScore.text = String.Format(LanguageMgr.Instance.GetText("DLGHEROUPLVLCONFIRM_67", "战斗力提升：{0}"), bnCommonHelper.ForceScoreDeltaCalc(heroinfo, hero.Level));
    }

    void OnBtnCancel()
    {
        this.gameObject.SetActive(false);
    }

    void OnBtnConfirm()
    {
        // The panel is hidden before the callback runs, so if the callback shows this panel again,
        // the hide does not undo it.
        this.gameObject.SetActive(false);
        if(OnConfirmEvent!=null)
        {
            OnConfirmEvent();
        }
    }
  
}
