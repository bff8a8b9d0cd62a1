/*
 * Lets the player pick a non-role hero to rank up and fill its material slots from their own
 * heroes, then hands the chosen set to a confirmation dialog. BuildAllHero lists heroes in three
 * sorted bands. OnAllItemClick and OnSubItemClick move each item through the states Normal,
 * SelYellow, UpArrow, Locked, SelGreen, PlusSign and RankMax, and Reset returns every item to its
 * resting state. The need* fields are shared by these methods and hold the material rule of
 * whichever hero was last looked up. Every rebuild, on enable or on the hero-sync event, is
 * followed by Reset, so no selection survives it.
 */
using System.Collections.Generic;
using DraroTia;
using Swift;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia.Business;

public class HeroRankUpDlg : MonoBehaviour
{
	Text nameTxt, rankTxt;
	Image rankBg, rankImg;

	Toggle[] campTgs;
	
	GameObject heroPrefab;
	Transform mainPoint;
	HeroItemCtrl mainCtrl;

	Button ExplainBtn;

	List<HeroItemCtrl> subHeroCtrls = new List<HeroItemCtrl>();
	Transform subLst;
	
	List<HeroItemCtrl> allHeroCtrls = new List<HeroItemCtrl>();
	Transform allLst;

	/// <summary>
	/// Camp filter chosen by the toggles; 0 shows every camp, and any other value shows only heroes
	/// whose camp equals it.
	/// </summary>
	int type = 0;
	
	/// <summary>
	/// Material rule from ConfigHelper.GetHeroUpgradeMatLimit: type 1 asks for heroes of the same
	/// group and type 2 for heroes of the same camp, each at rank needRank, needCnt of them.
	/// BuildAllHero overwrites these fields for each hero, so OnAllItemClick reloads them for the
	/// selected hero.
	/// </summary>
	int needType;
	int needRank;
	int needCnt;

	void Awake()
	{
		UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
		
		nameTxt = ctrlPair.GetCtrlComponent<Text>("NameTxt");
		rankTxt = ctrlPair.GetCtrlComponent<Text>("RankTxt");

		rankBg = ctrlPair.GetCtrlComponent<Image>("RankBg");
		rankImg = ctrlPair.GetCtrlComponent<Image>("RankImg");
		
		mainPoint = ctrlPair.GetCtrlComponent<Transform>("MainPoint");
		subLst = ctrlPair.GetCtrlComponent<Transform>("SubLst");
		allLst = ctrlPair.GetCtrlComponent<Transform>("AllLst");

		Button btn = ctrlPair.GetCtrlComponent<Button>("RankUpBtn");
		btn.onClick.AddListener(OnRankUpBtn);

		btn = ctrlPair.GetCtrlComponent<Button>("RankUpFastBtn");
		btn.onClick.AddListener(() =>
		{
			DlgMgr.Instance.ShowDlg("HeroRankUpFastDlg");
		});

		btn = ctrlPair.GetCtrlComponent<Button>("BackBtn");
		btn.onClick.AddListener(() =>
		{
			gameObject.SetActive(false);
		});

		//分类
		campTgs = new Toggle[7];
		// Toggles are looked up by the names "0" to "6". index is copied so that each listener
		// keeps its own value rather than sharing the loop variable.
		for (int i = 0; i < campTgs.Length; ++i)
		{
			int index = i;
			campTgs[i] = ctrlPair.GetCtrlComponent<Toggle>(i.ToString());
			campTgs[i].onValueChanged.AddListener(isOn =>
			{
				if (isOn)
				{
					type = index;
					foreach (HeroItemCtrl ctrl in allHeroCtrls)
					{
						ctrl.gameObject.SetActive(type == 0 || ctrl.Hero.hInfo.camp == type);
					}
				}
			});
		}

		heroPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/HeroItem");
		// The main slot item is created once here and reused; Reset hides its parent rather than
		// removing it.
		GameObject go = GameObjectUtil.CreateItem(heroPrefab, mainPoint);
		mainCtrl = go.GetComponent<HeroItemCtrl>();

		ExplainBtn = ctrlPair.GetCtrlComponent<Button>("ExplainBtn");
		ExplainBtn.onClick.AddListener(() =>
		{
			RedPointHelper.Instance.SetKnown("UpgradeRuleKnown");
			SetRuleRedPoint(false);

			GameObject obj = DlgMgr.Instance.ShowDlg("RuleDlg");
			RuleDlg ruleDlg = obj.GetComponent<RuleDlg>();
			ruleDlg.SetData(8);
		});
	}

	void OnEnable()
	{
		EventSystemManager.Instance.AddListener("OnSyncHeroData", OnSyncHeroData);

		SetRuleRedPoint(!RedPointHelper.Instance.CheckKnown("UpgradeRuleKnown"));

		// Rebuilds from current player data each time the dialog opens, then clears any selection
		// left from the last time.
		BuildAllHero();
		Reset();
	}
	
	void OnDisable()
	{
		EventSystemManager.Instance.RemoveListener("OnSyncHeroData", OnSyncHeroData);
	}

	void OnSyncHeroData(Dbase db)
	{
		BuildAllHero();
		Reset();
	}

	void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
	{
		if (d is Hero)
		{
			BuildAllHero();
			Reset();
		}
	}

	void BuildAllHero()
	{
		allHeroCtrls.Clear();
		GameObjectUtil.ClearChildren(this.allLst);

		PlayerData player = PlayerMgr.Instance.Player;
		List<Hero> allLst = new List<Hero>();
		foreach (Entity v in player.HeroMgr.Values)
		{
			Hero hero = (Hero)v;
			if (hero.IsRole) continue;
			if (hero.hInfo == null) continue;
			
			allLst.Add(hero);
		}

		List<Hero> lst1 = new List<Hero>();
		List<Hero> lst2 = new List<Hero>();
		List<Hero> lst3 = new List<Hero>();

		// Bands: lst1 holds heroes with at least needCnt matching materials among the others, lst2
		// heroes short of materials, and lst3 heroes already at max rank. Example: needType 1,
		// needRank 3, needCnt 2, with two other heroes of the same group at rank 3, gives lockCnt
		// 2, so the hero lands in lst1.
		for (int i = 0; i < allLst.Count; ++i)
		{
			Hero hero = allLst[i];
			if (ConfigHelper.IsHeroMaxRank(hero))
			{
				lst3.Add(hero);
				continue;
			}

			int lockCnt = 0;
			ConfigHelper.GetHeroUpgradeMatLimit(hero.id, out needType, out needRank, out needCnt);
			for (int j = 0; j < allLst.Count; ++j)
			{
				Hero mat = allLst[j];
				// A hero never counts as its own material.
				if (mat == hero) continue;

				if (needType == 1 && mat.hInfo.rank == needRank && mat.hInfo.group == hero.hInfo.group)
				{
					++lockCnt;
				}
				else if (needType == 2 && mat.hInfo.rank == needRank && mat.hInfo.camp == hero.hInfo.camp)
				{
					++lockCnt;
				}
			}

			if (lockCnt < needCnt)
			{
				lst2.Add(hero);
			}
			else
			{
				lst1.Add(hero);
			}
		}
		
		// The list is refilled in band order, and each band is sorted on its own.
		allLst.Clear();
		allLst.AddRange(Sort(lst1));
		allLst.AddRange(Sort(lst2));
		allLst.AddRange(Sort(lst3));
		
		for (int i = 0; i < allLst.Count; ++i)
		{
			Hero hero = allLst[i];
			
			GameObject go = GameObjectUtil.CreateItem(heroPrefab, this.allLst);
			// New items follow the camp filter that is currently selected.
			go.SetActive(type == 0 || hero.hInfo.camp == type);
			HeroItemCtrl ctrl = go.GetComponent<HeroItemCtrl>();
			ctrl.SetData(hero);
			if (ConfigHelper.IsHeroMaxRank(hero))
			{
				ctrl.SetState(HeroItemState.RankMax);
			}
			else
			{
				ctrl.SetState(HeroItemState.Normal);
			}
			ctrl.OnClickEvent = (token, id) => { OnAllItemClick(ctrl); };
			
			allHeroCtrls.Add(ctrl);
		}
	}
	
	/// <summary>
	/// Orders by Quality descending, then Level descending, then id ascending.
	/// </summary>
	List<Hero> Sort(List<Hero> heroLst)
	{
		return SortUtil.BubbleSort(heroLst, (a, b) =>
		{
			if (a.Quality > b.Quality) return -1;
			if (a.Quality < b.Quality) return 1;

			if (a.Level > b.Level) return -1;
			if (a.Level < b.Level) return 1;

			if (a.id < b.id) return -1;
			if (a.id > b.id) return 1;

			return 0;
		});
	}
	
	/// <summary>
	/// Click handling depends on the item's current state. Normal selects it as the hero to rank
	/// up, SelYellow cancels that selection, UpArrow moves a candidate into the first empty slot,
	/// and SelGreen takes it back out. Locked and RankMax items match no branch and do nothing.
	/// </summary>
	void OnAllItemClick(HeroItemCtrl clickCtrl)
	{
		PlayerData player = PlayerMgr.Instance.Player;
		if (clickCtrl.State == HeroItemState.Normal)
		{
			ConfigHelper.GetHeroUpgradeMatLimit(clickCtrl.Hero.id, out needType, out needRank, out needCnt);
			// A hero whose rule asks for no materials cannot be selected.
			if (needCnt <= 0) return;

			clickCtrl.SetState(HeroItemState.SelYellow);
			mainPoint.gameObject.SetActive(true);
			mainCtrl.SetData(clickCtrl.Hero);
			mainCtrl.OnClickEvent = (token, id) => { Reset(); };

			RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(clickCtrl.Hero.Quality);
			if (rankInfo != null)
			{
				nameTxt.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, clickCtrl.Hero.hInfo.name);
				rankTxt.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, rankInfo.name);
				rankBg.sprite = IconMgr.GetRankbg(rankInfo.sign_bg.ToString());
				rankImg.sprite = IconMgr.GetRankIcon(rankInfo.sign_icon.ToString());
			}

			//标记合法的英雄
			for (int i = 0; i < allHeroCtrls.Count; ++i)
			{
				// Every other item becomes UpArrow if it meets the rule against the selected hero,
				// and Locked otherwise; this is the same test BuildAllHero uses to count
				// materials.
				HeroItemCtrl ctrl = allHeroCtrls[i];
				if (ctrl == clickCtrl) continue;
				
				if (needType == 1 && ctrl.Hero.hInfo.rank == needRank && ctrl.Hero.hInfo.group == clickCtrl.Hero.hInfo.group)
				{
					ctrl.SetState(HeroItemState.UpArrow);
				}
				else if (needType == 2 && ctrl.Hero.hInfo.rank == needRank && ctrl.Hero.hInfo.camp == clickCtrl.Hero.hInfo.camp)
				{
					ctrl.SetState(HeroItemState.UpArrow);
				}
				else
				{
					ctrl.SetState(HeroItemState.Locked);
				}
			}

			subHeroCtrls.Clear();
			GameObjectUtil.ClearChildren(subLst);
			// Creates one empty slot per required material, drawn as a placeholder of the selected
			// hero's camp at needRank, with the hero's icon only when the rule is same-group.
			for (int i = 0; i < needCnt; ++i)
			{
				GameObject go = GameObjectUtil.CreateItem(heroPrefab, subLst);
				HeroItemCtrl ctrl = go.GetComponent<HeroItemCtrl>();
				ctrl.ShowHero_Tmp(clickCtrl.Hero.hInfo.camp, needRank, needType == 1 ? clickCtrl.Hero.hInfo.icon : -1);
				ctrl.SetState(HeroItemState.PlusSign);

				subHeroCtrls.Add(ctrl);
			}
		}
		else if (clickCtrl.State == HeroItemState.SelYellow)
		{
			Reset();
		}
		else if (clickCtrl.State == HeroItemState.SelGreen)
		{
			clickCtrl.SetState(HeroItemState.UpArrow);
			for (int i = 0; i < subHeroCtrls.Count; ++i)
			{
				HeroItemCtrl ctrl = subHeroCtrls[i];
				// The slot holding this hero is turned back into an empty placeholder.
				if (clickCtrl.Hero == ctrl.Hero)
				{
					ctrl.ShowHero_Tmp(mainCtrl.Hero.hInfo.camp, needRank, needType == 1 ? mainCtrl.Hero.hInfo.icon : -1);
					ctrl.SetState(HeroItemState.PlusSign);
					break;
				}
			}
		}
		else if (clickCtrl.State == HeroItemState.UpArrow)
		{
			// If every slot is already filled, the loop finds no PlusSign and the click is
			// ignored.
			for (int i = 0; i < subHeroCtrls.Count; ++i)
			{
				HeroItemCtrl ctrl = subHeroCtrls[i];
				if (ctrl.State == HeroItemState.PlusSign)
				{
					ctrl.SetData(clickCtrl.Hero);
					ctrl.SetState(HeroItemState.Normal);
					ctrl.OnClickEvent = (token, id) => { OnSubItemClick(ctrl); };
					clickCtrl.SetState(HeroItemState.SelGreen);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Clicking a filled slot empties it and puts the matching hero in the list back to UpArrow,
	/// the reverse of the SelGreen branch in OnAllItemClick.
	/// </summary>
	void OnSubItemClick(HeroItemCtrl ctrl)
	{
		if (ctrl.State == HeroItemState.Normal)
		{
			ctrl.ShowHero_Tmp(mainCtrl.Hero.hInfo.camp, needRank, needType == 1 ? mainCtrl.Hero.hInfo.icon : -1);
			ctrl.SetState(HeroItemState.PlusSign);

			for (int i = 0; i < allHeroCtrls.Count; ++i)
			{
				HeroItemCtrl mat = allHeroCtrls[i];
				if (mat.Hero == ctrl.Hero)
				{
					mat.SetState(HeroItemState.UpArrow);
					break;
				}
			}
		}
	}

	//清空当前选中状态
	void Reset()
	{
		// Clearing subHeroCtrls is what makes OnRankUpBtn refuse to go on until a new selection is
		// made.
		subHeroCtrls.Clear();
		GameObjectUtil.ClearChildren(subLst);
		mainPoint.gameObject.SetActive(false);

		for (int i = 0; i < allHeroCtrls.Count; ++i)
		{
			HeroItemCtrl ctrl = allHeroCtrls[i];
			// Max-rank heroes go back to RankMax and all others to Normal, matching how
			// BuildAllHero first sets them.
			if (ConfigHelper.IsHeroMaxRank(ctrl.Hero))
			{
				ctrl.SetState(HeroItemState.RankMax);
			}
			else
			{
				ctrl.SetState(HeroItemState.Normal);
			}
		}
	}

	void OnRankUpBtn()
	{
		//验证
		List<Hero> heroLst = new List<Hero>();
		// heroLst starts with the main hero, followed by the hero of each filled slot.
		if (mainCtrl.Hero != null)
		{
			heroLst.Add(mainCtrl.Hero);
			for (int i = 0; i < subHeroCtrls.Count; ++i)
			{
				if (subHeroCtrls[i].State != HeroItemState.Normal) continue;
				Hero hero = subHeroCtrls[i].Hero;
				if (hero != null)
				{
					heroLst.Add(hero);
				}
			}
		}
		
		// Goes on only when every slot is filled: with needCnt 2 there are two slots, so heroLst
		// must hold 3 heroes.
		if (subHeroCtrls.Count == 0 || heroLst.Count != subHeroCtrls.Count + 1) return;
		HeroRankUpTipDlg ctrl = DlgMgr.Instance.ShowDlg("HeroRankUpTipDlg").GetComponent<HeroRankUpTipDlg>();
		ctrl.SetData(heroLst);
		// After the confirmation dialog submits, the selection is cleared.
		ctrl.onSubmit = () =>
		{
			Reset();
		};
	}

	void SetRuleRedPoint(bool active)
	{
		// The red point is a child named "red" under the button; if it is absent, nothing is shown
		// or hidden.
		Transform trans = ExplainBtn.transform.Find("red");
		if (trans == null)
		{
			return;
		}
		
		trans.gameObject.SetActive(active);
	}
}
