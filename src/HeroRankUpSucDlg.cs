/*
 * Shows the result of one rank-up: the hero's former item and rank beside its current one, the new
 * rank's badge and portrait, and one row per changed property. The caller passes the hero's
 * HeroInfo from before the upgrade together with the upgraded hero. SetData can be called again,
 * since the property list is cleared each time.
 */
using Game.Config;
using DraroTia;
using DraroTia.Business;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeroRankUpSucDlg : MonoBehaviour
{
	Image rankBg, rankImg, heroImg;
	Text rankTxt, oldRankTxt, newRankTxt;
	
	Transform oldPoint;
	HeroItemCtrl oldCtrl;
	
	Transform newPoint;
	HeroItemCtrl newCtrl;
	
	GameObject propPrefab;
	Transform propContent;

	void Awake()
	{
		UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
		rankBg = ctrlPair.GetCtrlComponent<Image>("RankBg");
		rankImg = ctrlPair.GetCtrlComponent<Image>("RankImg");
		heroImg = ctrlPair.GetCtrlComponent<Image>("HeroImg");

		rankTxt = ctrlPair.GetCtrlComponent<Text>("RankTxt");
		oldRankTxt = ctrlPair.GetCtrlComponent<Text>("OldRankTxt");
		newRankTxt = ctrlPair.GetCtrlComponent<Text>("NewRankTxt");
		
		oldPoint = ctrlPair.GetCtrlComponent<Transform>("OldPoint");
		newPoint = ctrlPair.GetCtrlComponent<Transform>("NewPoint");

		propPrefab = ctrlPair.GetCtrl("PropItem");
		propContent = ctrlPair.GetCtrlComponent<Transform>("PropLst");

		// Clicking anywhere on the background closes the dialog.
		EventTriggerListener.Get(ctrlPair.GetCtrl("BG")).onPointerClick.AddListener((e) =>
		{
			gameObject.SetActive(false);
		});

		// Both hero items are created once and refilled on each SetData.
		GameObject prefab = Resources.Load<GameObject>("Prefabs/Ctrl/HeroItem");
		GameObject go = GameObjectUtil.CreateItem(prefab, oldPoint);
		oldCtrl = go.GetComponent<HeroItemCtrl>();

		go = GameObjectUtil.CreateItem(prefab, newPoint);
		newCtrl = go.GetComponent<HeroItemCtrl>();
	}

	public void SetData(HeroInfo oldInfo, Hero hero)
	{
		// The old item is drawn from the former config id but with the current level.
		oldCtrl.SetHero_Tmp(oldInfo.id, hero.Level);
		RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(oldInfo.rank);
		if (rankInfo != null)
		{
			oldRankTxt.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, rankInfo.name);
		}
		
		newCtrl.SetData(hero);

		// Without hInfo, the portrait, rank texts and badge keep whatever they showed before.
		if (hero.hInfo != null)
		{
			heroImg.sprite = IconMgr.GetHero(hero.hInfo.icon.ToString());
			rankInfo = ConfigMgr.Instance.GetRankInfo(hero.hInfo.rank);
			if (rankInfo != null)
			{
				rankTxt.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, rankInfo.name);
				newRankTxt.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, rankInfo.name);
				rankBg.sprite = IconMgr.GetRankbg(rankInfo.sign_bg.ToString());
				rankImg.sprite = IconMgr.GetRankIcon(rankInfo.sign_icon.ToString());
			}
		}

		//展示属性变化
		GameObjectUtil.ClearChildren(propContent);
		var dict = DraroTia.Business.bnCommonHelper.PropChangeAfterUpgrade(hero);
		// Each entry's key is the property name, with Value[0] its value before the upgrade and
		// Value[1] its value after.
		foreach (var v in dict)
		{
			GameObject go = GameObjectUtil.CreateItem(propPrefab, propContent);
			UICtrlPair ctrlPair = go.GetComponent<UICtrlPair>();
			ctrlPair.GetCtrlComponent<Text>("NameTxt").text = v.Key;
			ctrlPair.GetCtrlComponent<Text>("OldValTxt").text = v.Value[0].ToString();
			ctrlPair.GetCtrlComponent<Text>("NewValTxt").text = v.Value[1].ToString();
		}
	}
}
