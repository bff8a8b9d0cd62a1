/*
 * Shows one row of a compose list: an item's icon, coloured name and rank, its equipment
 * properties, and how many compose batches the player's unused stock allows. Awake binds the
 * controls and listeners once, so SetData can be called again on the same row. SetData stores eid
 * and costCount, which the slider and the compose button read later. The slider's chosen batch
 * count is written into txtNumTarget. The compose button parses that text back, multiplies it by
 * costCount and passes the item id and the total to the callback given to SetData.
 */
using System;
using Game.Config;
using DraroTia.Business;
using UnityEngine;
using UnityEngine.UI;

public class ComposeItemCtrl : MonoBehaviour
{
	private GameObject goPropItem;

	private GameObject goMaxTip;

	private GameObject goComposeInfo;

	private StuffItemCtrl equipCtrl;

	private Transform tfPropLst;

	private Text txtName;

	private Text txtNumInfo;

	private Text txtNumTarget;

	private Slider sldNum;

	private Button btnCompose;

	/// <summary>
	/// Item id of this row, set in SetData and read by LoadEquipProp, AddEPropItem and the compose
	/// callback.
	/// </summary>
	private int eid;

	/// <summary>
	/// Units consumed per compose batch, taken from cost_num in the compose config.
	/// </summary>
	private int costCount;

	/// <summary>
	/// Receives the item id and the total units to consume when the compose button is pressed.
	/// </summary>
	private Action<int, int> ComposeEvent;

	private void Awake()
	{
		UICtrlPair component = GetComponent<UICtrlPair>();
		goPropItem = component.GetCtrl("goPropItem");
		goMaxTip = component.GetCtrl("goMaxTip");
		goComposeInfo = component.GetCtrl("goComposeInfo");
		equipCtrl = component.GetCtrlComponent<StuffItemCtrl>("goEquip");
		tfPropLst = component.GetCtrlComponent<Transform>("tfPropLst");
		txtName = component.GetCtrlComponent<Text>("txtName");
		txtNumInfo = component.GetCtrlComponent<Text>("txtNumInfo");
		txtNumTarget = component.GetCtrlComponent<Text>("txtNumTarget");
		sldNum = component.GetCtrlComponent<Slider>("sldNum");
		btnCompose = component.GetCtrlComponent<Button>("btnCompose");
		sldNum.onValueChanged.AddListener(OnSidValueChanged);
		btnCompose.onClick.AddListener(OnBtnComposeDown);
	}

	public void SetData(int eid, Action<int, int> ComposeEvent)
	{
		this.eid = eid;
		this.ComposeEvent = ComposeEvent;
		ItemInfo itemInfo = ConfigMgr.Instance.GetItemInfo(eid);
		RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(itemInfo.rank);
		ItemComposeInfo itemComposeInfo = ConfigMgr.Instance.GetItemComposeInfo(eid);
		int unusedStuffCount = bnCommonHelper.GetUnusedStuffCount(PlayerMgr.Instance.Player, eid);
		equipCtrl.SetData_Tmp(eid, unusedStuffCount, null, false, 0);
		// Name and rank are joined with a middle dot and wrapped in a rich-text colour tag that
		// uses the rank's hex colour.
		txtName.text = $"<color=#{rankInfo.color}>{itemInfo.name}·{rankInfo.name}</color>";
		LoadEquipProp();
		// With reward_item 0 the compose panel is hidden and the max-tip object is shown; any
		// other value does the reverse.
		goComposeInfo.SetActive(itemComposeInfo.reward_item != 0);
		goMaxTip.SetActive(itemComposeInfo.reward_item == 0);
		costCount = itemComposeInfo.cost_num;
		txtNumInfo.text = $"{unusedStuffCount}/{costCount}";
		// Integer division gives whole batches only: 17 unused at cost_num 5 shows "17/5" and a
		// target of 3.
		int num = unusedStuffCount / costCount;
		txtNumTarget.text = num.ToString();
		// With no full batch the button is disabled and its label turned white; otherwise it is
		// enabled with a yellow label.
		if (num == 0)
		{
			btnCompose.interactable = false;
			ChangeColor(btnCompose.GetComponentInChildren<Text>(), "#FFFFFF");
		}
		else
		{
			btnCompose.interactable = true;
			ChangeColor(btnCompose.GetComponentInChildren<Text>(), "#FFF773");
		}
		// maxValue is set before value because Unity clamps the value to the range; the slider
		// then starts at the largest possible batch count.
		sldNum.maxValue = num;
		sldNum.value = num;
	}

	private void LoadEquipProp()
	{
		// The list is cleared first so repeated SetData calls don't pile up property rows.
		GameObjectUtil.ClearChildren(tfPropLst);
		EquipPropInfo equipPropInfo = ConfigMgr.Instance.GetEquipPropInfo(eid);
		if (equipPropInfo != null)
		{
			// stars is fixed at 0, so every row takes the plain, unenhanced format in
			// AddEPropItem.
			int stars = 0;
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_147", "气血加成"), equipPropInfo.add_hp, stars, ratio: false);
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_148", "攻击加成"), equipPropInfo.add_attack, stars, ratio: false);
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_149", "防御加成"), equipPropInfo.add_defend, stars, ratio: false);
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_150", "兵器加成"), equipPropInfo.add_agi, stars, ratio: false);
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_151", "外功加成"), equipPropInfo.add_str, stars, ratio: false);
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_152", "内功加成"), equipPropInfo.add_mag, stars, ratio: false);
			// Percent fields are stored in hundredths of a percent, and ratio: true makes
			// AddEPropItem divide them by 100.
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_153", "气血加成"), equipPropInfo.add_hp_percent, stars, ratio: true);
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_154", "攻击加成"), equipPropInfo.add_attack_percent, stars, ratio: true);
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_155", "防御加成"), equipPropInfo.add_defend_percent, stars, ratio: true);
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_156", "兵器加成"), equipPropInfo.add_agi_percent, stars, ratio: true);
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_157", "外功加成"), equipPropInfo.add_str_percent, stars, ratio: true);
			AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_158", "内功加成"), equipPropInfo.add_mag_percent, stars, ratio: true);
		}
	}

	private void AddEPropItem(string title, int val, int stars, bool ratio)
	{
		// A property with value zero produces no row.
		if (val != 0)
		{
			string str = string.Empty;
			float equipEnhanceRatio = ConfigHelper.GetEquipEnhanceRatio(eid, stars);
			if (ratio)
			{
				if (stars == 0)
				{
					// A stored 1250 displays as 12.50%.
					str = $"{title}：{(float)val / 100f:F2}%";
				}
				else
				{
					// The enhancement bonus is val × ratio / 100, rounded: val 200 with ratio 15
					// gives 30, shown as + 0.30%.
					int num = (int)Math.Round(val * equipEnhanceRatio / 100f);
					str = $"{title}：{(float)val / 100f:F2}% <color=#cefbde>+ {(float)num / 100f:F2}%</color>";
				}
			}
			else if (stars == 0)
			{
				str = $"{title}：{val}";
			}
			else
			{
				int num2 = (int)Math.Round(val * equipEnhanceRatio / 100f);
				str = $"{title}：{val} <color=#cefbde>+ {num2}</color>";
			}
			// Each row is a clone of the goPropItem template under tfPropLst, and its Text
			// receives the formatted string.
			GameObjectUtil.CreateItem(goPropItem, tfPropLst).GetComponent<Text>().text = str;
		}
	}

	private void OnSidValueChanged(float value)
	{
		// When at least one batch is possible the slider can't rest below 1, and setting value
		// here fires this handler again with 1.
		if (sldNum.maxValue > 0f && value < 1f)
		{
			sldNum.value = 1f;
		}
		// OnBtnComposeDown reads this text back, not the slider.
		txtNumTarget.text = sldNum.value.ToString();
	}

	private void OnBtnComposeDown()
	{
		// Total units = batches × cost: 3 batches at cost 5 sends 15.
		int num = int.Parse(txtNumTarget.text) * costCount;
		ComposeEvent?.Invoke(eid, num);
	}

	private void ChangeColor(Graphic obj, string strCol)
	{
		Color color = default(Color);
		ColorUtility.TryParseHtmlString(strCol, out color);
		obj.color = color;
	}
}
