/*
 * Lists the compose options for an item. SetData stores the equipment id and the callback.
 * LoadItemLst then builds one ComposeItemCtrl row for each id in that item's compose group and
 * scrolls to the row for the given id. When a row's compose button is pressed, the id and unit
 * count go to the server. On success any bonus list opens in BonusDlg, the list is rebuilt with
 * fresh counts, and the caller's callback runs.
 */
using System;
using Game.Config;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

public class ItemComposeDlg : MonoBehaviour
{
	private Button btnBack;

	private Transform tfItemLst;

	private GameObject goComposeItem;

	private int eid = -1;

	private Action ComposeEvent;

	private void Awake()
	{
		UICtrlPair component = GetComponent<UICtrlPair>();
		btnBack = component.GetCtrlComponent<Button>("btnBack");
		tfItemLst = component.GetCtrlComponent<Transform>("tfItemLst");
		goComposeItem = component.GetCtrl("goComposeItem");
		btnBack.onClick.AddListener(delegate
		{
			base.gameObject.SetActive(value: false);
		});
	}

	public void SetData(int equipID, Action ComposeCallback)
	{
		ComposeEvent = ComposeCallback;
		eid = equipID;
		LoadItemLst();
	}

	private void LoadItemLst()
	{
		GameObjectUtil.ClearChildren(tfItemLst);
		ItemComposeInfo itemComposeInfo = ConfigMgr.Instance.GetItemComposeInfo(eid);
		if (itemComposeInfo == null)
		{
			// Without compose config the list stays empty after clearing.
			return;
		}
		var composeGroup = ConfigHelper.GetComposeGroup(itemComposeInfo.@group);
		foreach (int item in composeGroup)
		{
			GameObjectUtil.CreateItem(goComposeItem, tfItemLst).GetComponent<ComposeItemCtrl>().SetData(item, OnBtnCompose);
		}
		tfItemLst.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		int num = composeGroup.IndexOf(eid);
		// Rows are treated as 265 units tall: an id at index 2 moves the content up 530. An id
		// missing from the group gives -1 and a shift of -265.
		tfItemLst.GetComponent<RectTransform>().anchoredPosition += new Vector2(0f, 265 * num);
	}

	/// <summary>
	/// costNum is already the total units, batches × cost, computed by the row.
	/// </summary>
	private void OnBtnCompose(int eid, int costNum)
	{
		Dbase dbase = new Dbase();
		dbase.Add("id", eid);
		dbase.Add("num", costNum);
		GameSession.Instance.SendAsyn(MsgID.CMD_EQUIP_UPCOMBINE, dbase, delegate(Dbase res)
		{
			if (!RpcResponseUtil.IsSuccessAll(res))
			{
				MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
			}
			else
			{
				var list = res.QueryList<Dbase>("bonusLst");
				if (list.Count > 0)
				{
					DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle).GetComponent<BonusDlg>().SetData(list);
				}
				// Rebuilding rereads the unused counts, so every row's totals and slider reflect
				// the consumed stock.
				LoadItemLst();
				ComposeEvent?.Invoke();
			}
		});
	}
}
