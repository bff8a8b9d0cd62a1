/*
 * Confirms a hero rank-up in which the first hero in the list is the target and every later entry
 * is consumed as material. SetData fills the current-rank and next-rank panels, the property
 * comparison rows and the material cards. OnConfirmBtn joins the material tokens, may ask for
 * confirmation, and sends the upgrade through Send2Server. On success the hero data sync event
 * fires and the success dialog opens with the pre-upgrade config and the hero. SetData must run
 * before confirming, because OnConfirmBtn reads the heroLst it stores.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Game.Config;
using DraroTia.Business;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

public class HeroRankUpTipDlg : MonoBehaviour
{
	/// <summary>
	/// Invoked right after the request is sent and the dialog hidden, before any server reply.
	/// </summary>
	public Action onSubmit;

	private Image oldRankBg;

	private Image oldRankImg;

	private Text oldRankTxt;

	private HeroItemCtrl oldHeroCtrl;

	private Transform oldHeroPoint;

	private Image newRankBg;

	private Image newRankImg;

	private Text newRankTxt;

	private HeroItemCtrl newHeroCtrl;

	private Transform newHeroPoint;

	/// <summary>
	/// The fixed power row, which the "战力" entry fills instead of a cloned row.
	/// </summary>
	private GameObject powerOb;

	private GameObject propPrefab;

	private Transform propContent;

	private GameObject heroPrefab;

	private Transform heroContent;

	/// <summary>
	/// Index 0 is the hero being upgraded, and indices 1 and up are materials.
	/// </summary>
	private List<DraroTia.Hero> heroLst;

	private void Awake()
	{
		UICtrlPair component = GetComponent<UICtrlPair>();
		oldRankBg = component.GetCtrlComponent<Image>("OldRankBg");
		oldRankImg = component.GetCtrlComponent<Image>("OldRankImg");
		oldRankTxt = component.GetCtrlComponent<Text>("OldRankTxt");
		oldHeroPoint = component.GetCtrlComponent<Transform>("OldHeroPoint");
		newRankBg = component.GetCtrlComponent<Image>("NewRankBg");
		newRankImg = component.GetCtrlComponent<Image>("NewRankImg");
		newRankTxt = component.GetCtrlComponent<Text>("NewRankTxt");
		newHeroPoint = component.GetCtrlComponent<Transform>("NewHeroPoint");
		powerOb = component.GetCtrl("Power");
		propPrefab = component.GetCtrl("PropItem");
		propContent = component.GetCtrlComponent<Transform>("PropLst");
		heroContent = component.GetCtrlComponent<Transform>("HeroLst");
		component.GetCtrlComponent<Button>("ConfirmBtn").onClick.AddListener(OnConfirmBtn);
		component.GetCtrlComponent<Button>("CancelBtn").onClick.AddListener(delegate
		{
			base.gameObject.SetActive(false);
		});
		// The two preview cards are created once here; SetData only refreshes them.
		heroPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/HeroItem");
		GameObject gameObject = GameObjectUtil.CreateItem(heroPrefab, oldHeroPoint);
		oldHeroCtrl = gameObject.GetComponent<HeroItemCtrl>();
		GameObject gameObject2 = GameObjectUtil.CreateItem(heroPrefab, newHeroPoint);
		newHeroCtrl = gameObject2.GetComponent<HeroItemCtrl>();
	}

	public void SetData(List<DraroTia.Hero> heroLst)
	{
		this.heroLst = heroLst;
		// A null or empty list leaves the panels unchanged, but heroLst is still replaced first.
		if (heroLst == null || heroLst.Count < 1)
		{
			return;
		}
		DraroTia.Hero hero = heroLst[0];
		oldHeroCtrl.SetData(hero, null);
		if (hero.hInfo != null)
		{
			RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(hero.hInfo.rank);
			if (rankInfo != null)
			{
				oldRankTxt.text = $"<color=#{rankInfo.color}>{rankInfo.name}</color>";
				oldRankBg.sprite = IconMgr.GetRankbg(rankInfo.sign_bg.ToString());
				oldRankImg.sprite = IconMgr.GetRankIcon(rankInfo.sign_icon.ToString());
			}
		}
		// The next rank id comes from the hero's group and quality; if it has no HeroInfo, the
		// new-rank panel keeps its previous contents.
		int nextHeroRank = ConfigHelper.GetNextHeroRank(hero.hInfo.group, hero.Quality);
		HeroInfo heroInfo = ConfigMgr.Instance.GetHeroInfo(nextHeroRank);
		if (heroInfo != null)
		{
			// The preview keeps the hero's current level.
			newHeroCtrl.SetHero_Tmp(nextHeroRank, hero.Level, null);
			RankInfo rankInfo2 = ConfigMgr.Instance.GetRankInfo(heroInfo.rank);
			if (rankInfo2 != null)
			{
				newRankTxt.text = $"<color=#{rankInfo2.color}>{rankInfo2.name}</color>";
				newRankBg.sprite = IconMgr.GetRankbg(rankInfo2.sign_bg.ToString());
				newRankImg.sprite = IconMgr.GetRankIcon(rankInfo2.sign_icon.ToString());
			}
		}
		GameObjectUtil.ClearChildren(propContent);
		foreach (KeyValuePair<string, int[]> item in bnCommonHelper.PropChangeBeforeUpgrade(hero))
		{
			// The power key fills powerOb, and every other key gets a fresh row from propPrefab;
			// Value[0] is shown as the old value and Value[1] as the new one.
			UICtrlPair component = ((!(item.Key == "战力")) ? GameObjectUtil.CreateItem(propPrefab, propContent) : powerOb).GetComponent<UICtrlPair>();
			component.GetCtrlComponent<Text>("NameTxt").text = item.Key;
			component.GetCtrlComponent<Text>("OldValTxt").text = item.Value[0].ToString();
			component.GetCtrlComponent<Text>("NewValTxt").text = item.Value[1].ToString();
		}
		GameObjectUtil.ClearChildren(heroContent);
		// Starts at 1 to skip the target hero.
		for (int i = 1; i < heroLst.Count; i++)
		{
			GameObjectUtil.CreateItem(heroPrefab, heroContent).GetComponent<HeroItemCtrl>().SetData(heroLst[i], null);
		}
	}

	private void OnConfirmBtn()
	{
		StringBuilder stringBuilder = new StringBuilder();
		StringBuilder stringBuilder2 = new StringBuilder();
		// Material tokens are joined as A&B&C, with no trailing separator.
		for (int i = 1; i < heroLst.Count; i++)
		{
			stringBuilder.Append(heroLst[i].Token);
			if (i != heroLst.Count - 1)
			{
				stringBuilder.Append("&");
			}
			// Materials of quality 6 or above that pass IsRealPurpleHero are collected by name for
			// the warning.
			if (heroLst[i].Quality >= 6 && ConfigHelper.IsRealPurpleHero(heroLst[i]))
			{
				stringBuilder2.Append(heroLst[i].hInfo.name).Append(",");
			}
		}
		DraroTia.Hero tarHero = heroLst[0];
		// The config is captured before sending and handed to the success dialog together with
		// tarHero.
		HeroInfo oldInfo = tarHero.hInfo;
		Dbase dbase = new Dbase();
		dbase.Add("token", tarHero.Token);
		dbase.Add("mats", stringBuilder.ToString());
		// Only matLimitType 2 brings up the confirmation box; the other two outputs are discarded.
		ConfigHelper.GetHeroUpgradeMatLimit(heroLst[0].id, out var matLimitType, out var _, out var _);
		if (stringBuilder2.Length > 0 && matLimitType == 2)
		{
			// Drops the trailing comma left by the loop.
			stringBuilder2.Remove(stringBuilder2.Length - 1, 1);
			string content = $"进化材料中包含神话级英雄{stringBuilder2.ToString()}, 是否消耗";
			// Sending, hiding and onSubmit run only inside the OK callback.
			MsgBoxMgr.Instance.ShowOKCancelMessage("提示", content, delegate
			{
				Send2Server(dbase, tarHero, oldInfo);
				base.gameObject.SetActive(value: false);
				onSubmit?.Invoke();
			});
		}
		else
		{
			Send2Server(dbase, tarHero, oldInfo);
			base.gameObject.SetActive(value: false);
			onSubmit?.Invoke();
		}
	}

	private void Send2Server(Dbase db, DraroTia.Hero tarHero, HeroInfo oldInfo)
	{
		GameSession.Instance.SendAsyn(MsgID.CMD_HERO_UPGRADE, db, delegate(Dbase res)
		{
			// On failure the server's description is shown as a tip and no sync event is raised.
			if (!RpcResponseUtil.IsSuccessAll(res))
			{
				MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
			}
			else
			{
				EventSystemManager.Instance.Execute("OnSyncHeroData");
				DlgMgr.Instance.ShowDlg("HeroRankUpSucDlg", DlgGroup.Middle).GetComponent<HeroRankUpSucDlg>().SetData(oldInfo, tarHero);
			}
		});
	}
}
