/*
 * Finds sets of duplicate non-role heroes that can be ranked up together and lists each set as a
 * row; confirming sends every row's request in one batch call. Build groups heroes with the same
 * id into triples of blue (Quality 3) or pairs of purple (Quality 5). ShowInfo turns each group
 * into a RankUpFastItem, with purple rows first, and the confirm handler collects each row's
 * Dbase.
 */
using System.Collections.Generic;
using Game.Config;
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

public class HeroRankUpFastDlg : MonoBehaviour
{
	GameObject itemPrefab;
	Transform contentTrans;

	List<List<Hero>> blueLst = new List<List<Hero>>();
	List<List<Hero>> purpleLst = new List<List<Hero>>();
	List<RankUpFastItem> CtrlLst = new List<RankUpFastItem>();
	
	void Awake()
	{
		UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
		itemPrefab = ctrlPair.GetCtrl("Item");
		contentTrans = ctrlPair.GetCtrlComponent<Transform>("Lst");

		Button btn = ctrlPair.GetCtrlComponent<Button>("CloseBtn");
		btn.onClick.AddListener(() =>
		{
			gameObject.SetActive(false);
		});

		btn = ctrlPair.GetCtrlComponent<Button>("ConfirmBtn");
		btn.onClick.AddListener(() =>
		{
			List<Dbase> lst = new List<Dbase>();
			for (int i = 0; i < CtrlLst.Count; ++i)
			{
				// Rows that return null from GetDB are left out; if none remain, no request is
				// sent.
				Dbase res = CtrlLst[i].GetDB();
				if (res == null) continue;

				lst.Add(res);
			}
			if (lst.Count == 0) return;
			
			Dbase req = new Dbase();
			req.Add("lst", lst);
			GameSession.Instance.SendAsyn(MsgID.CMD_HERO_BATCHUPGRADE, req, (res) =>
			{
				if (!RpcResponseUtil.IsSuccessAll(res))
				{
					Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
					
					return;
				}
				
				// Raising OnSyncHeroData lets listeners such as HeroRankUpDlg rebuild from the
				// updated heroes.
				EventSystemManager.Instance.Execute("OnSyncHeroData");
				
				List<Dbase> boxLst = res.QueryList<Dbase>("result");
				if (boxLst != null && boxLst.Count > 0)
				{
					GameObject dlg = DlgMgr.Instance.ShowDlg("BonusDlg");
					BonusDlg resDlg = dlg.GetComponent<BonusDlg>();
					resDlg.SetData(boxLst);
				}
			}, true, 4000, false);
			
			// The dialog closes right after sending, without waiting for the reply.
			gameObject.SetActive(false);
		});
	}

	void OnEnable()
	{
		Build();
		ShowInfo();
	}
	
	void Build()
	{
		blueLst.Clear();
		purpleLst.Clear();
		
		Dictionary<int, List<Hero>> blueDict = new Dictionary<int, List<Hero>>();
		Dictionary<int, List<Hero>> purpleDict = new Dictionary<int, List<Hero>>();
		
		PlayerData player = PlayerMgr.Instance.Player;
		foreach (Entity v in player.HeroMgr.Values)
		{
			Hero hero = (Hero)v;
			if(hero.IsRole) continue;
			
			//蓝
			if (hero.Quality == 3)
			{
				if (!blueDict.TryGetValue(hero.id, out var list))
				{
					list = new List<Hero>();
					blueDict[hero.id] = list;
				}
				
				list.Add(hero);
				// Each time three heroes of one id gather, a copy becomes a group and the list is
				// cleared for the next set. Copying matters because Clear would otherwise empty
				// the stored group too. Seven blue heroes of one id give two groups, and the one
				// left over is not shown.
				if (list.Count == 3)
				{
					blueLst.Add(new List<Hero>(list));
					list.Clear();
				}
			}
			//紫
			else if (hero.Quality == 5)
			{
				if (!purpleDict.TryGetValue(hero.id, out var list))
				{
					list = new List<Hero>();
					purpleDict[hero.id] = list;
				}
				
				list.Add(hero);
				// Purple heroes are grouped the same way, in pairs.
				if (list.Count == 2)
				{
					purpleLst.Add(new List<Hero>(list));
					list.Clear();
				}
			}
		}
	}

	void ShowInfo()
	{
		CtrlLst.Clear();
		GameObjectUtil.ClearChildren(contentTrans);
		
		//紫英雄放前面
		for (int i = 0; i < purpleLst.Count; ++i)
		{
			ShowInfo(purpleLst[i]);
		}
		
		for (int i = 0; i < blueLst.Count; ++i)
		{
			ShowInfo(blueLst[i]);
		}
	}

	void ShowInfo(List<Hero> heroLst)
	{
		GameObject go = GameObjectUtil.CreateItem(itemPrefab, contentTrans);
		RankUpFastItem ctrl = go.GetComponent<RankUpFastItem>();
		ctrl.SetData(heroLst);
		CtrlLst.Add(ctrl);
	}
}
