/*
 * Shows an item's details: SetData stores the item id, then ShowInfo fills the icon, rank frame,
 * name, type, the player's owned count and the description. LoadRoute then lists the ways to
 * obtain the item from its route group. Clicking the background object hides the dialog.
 */
using System;
using Game.Config;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HowToGetDlg : MonoBehaviour
{
	private Image icon;

	private Image frame;

	private Text txtname;

	private Text type;

	private Text num;

	private Text desc;

	private Transform routeLst;

	private GameObject routeItem;

	private int id;

	private void Awake()
	{
		UICtrlPair component = GetComponent<UICtrlPair>();
		icon = component.GetCtrlComponent<Image>("icon");
		frame = component.GetCtrlComponent<Image>("frame");
		txtname = component.GetCtrlComponent<Text>("name");
		type = component.GetCtrlComponent<Text>("type");
		num = component.GetCtrlComponent<Text>("num");
		desc = component.GetCtrlComponent<Text>("desc");
		routeLst = component.GetCtrlComponent<Transform>("routeList");
		routeItem = component.GetCtrl("routeItem");
		EventTriggerListener.Get(component.GetCtrl("bg")).onPointerClick.AddListener(delegate
		{
			base.gameObject.SetActive(value: false);
		});
	}

	public void SetData(int itemid)
	{
		id = itemid;
		ShowInfo();
		LoadRoute();
	}

	private void ShowInfo()
	{
		ItemInfo itemInfo = ConfigMgr.Instance.GetItemInfo(id);
		if (itemInfo == null)
		{
			new Exception(string.Format(LanguageMgr.Instance.GetText("HOWTOGETDLG_47", "找不到物品配置信息{0}"), id));
		}
		icon.sprite = IconMgr.GetItem(itemInfo.icon.ToString());
		frame.sprite = IconMgr.GetComFrame(itemInfo.rank.ToString());
		txtname.text = itemInfo.name;
		type.text = ItemTypeDefine.GetName(itemInfo.type);
		num.text = PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(id, true).ToString();
		// Config descriptions hold line breaks as a literal backslash followed by n, and these are
		// turned into real newlines.
		desc.text = itemInfo.desc.Replace("\\n", "\n");
	}

	private void LoadRoute()
	{
		// Old route rows are cleared so that reopening the dialog for another item shows only that
		// item's routes.
		GameObjectUtil.ClearChildren(routeLst);
		ItemInfo itemInfo = ConfigMgr.Instance.GetItemInfo(id);
		if (itemInfo == null)
		{
			new Exception(string.Format(LanguageMgr.Instance.GetText("HOWTOGETDLG_60", "找不到物品配置信息{0}"), id));
		}
		foreach (ItemRouteInfo itemRoute in ConfigHelper.GetItemRouteList(itemInfo.route_group))
		{
			// Each route row is a clone of the routeItem template and receives its route id.
			GameObject gameObject = GameObjectUtil.CreateItem(routeItem, routeLst);
			if (gameObject != null)
			{
				gameObject.GetComponent<RouteItem>().SetData(itemRoute.route_id);
			}
		}
		// Resets the list's y offset to 0 so each opening starts from the same scroll position.
		Vector2 localPosition = routeLst.localPosition;
		localPosition.y = 0f;
		routeLst.localPosition = localPosition;
	}
}
