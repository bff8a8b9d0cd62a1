/*
 * A dialog for sending one server request made of a type, an id and a count. Three toggles choose
 * the type and clear the inputs, and typing an id shows the matching config entry's name and, for
 * items, the player's current count. The Ok button packs the selected type and both parsed fields
 * into one message and shows the server's reply as a tip. Each time the dialog is enabled it
 * switches back to the toggle that sets type 2.
 */
using Game.Config;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GMDlg : MonoBehaviour
{
  private InputField ifID;
  private InputField ifCount;
  private Text txtName;
  private Text txtCount;
  private Button btnCancel;
  private Button btnOk;
  private Toggle tgProp;
  private Toggle tgItem;
  private Toggle tgSkillExp;

  /// <summary>
  /// Holds the selected type: 1 for item ids, 2 for loot-type ids, 3 for skill group ids. The
  /// toggles set it, OnIDChanged branches on it, and OnBtnOk sends it as "type". It stays 0 until a
  /// toggle turns on, and with 0 no id lookup runs.
  /// </summary>
  private int type;

  private void Awake()
  {
    UICtrlPair cp = GetComponent<UICtrlPair>();
    ifID = cp.GetCtrlComponent<InputField>("ifID");
    ifCount = cp.GetCtrlComponent<InputField>("ifCount");
    txtName = cp.GetCtrlComponent<Text>("txtName");
    txtCount = cp.GetCtrlComponent<Text>("txtCount");
    btnCancel = cp.GetCtrlComponent<Button>("btnCancel");
    btnOk = cp.GetCtrlComponent<Button>("btnOk");
    tgProp = cp.GetCtrlComponent<Toggle>("tgProp");
    tgItem = cp.GetCtrlComponent<Toggle>("tgItem");
    tgSkillExp = cp.GetCtrlComponent<Toggle>("tgSkill");

    btnCancel.onClick.AddListener(delegate ()
    {
      gameObject.SetActive(false);
    });

    // Each toggle listener acts only when its toggle turns on, so switching off the old toggle
    // does not overwrite the type the new toggle has just set.
    tgProp.onValueChanged.AddListener(delegate (bool isOn)
    {
      if (isOn)
      {
        type = 2;
        txtName.text = string.Empty;
        txtCount.text = "看不了";
        ifID.text = string.Empty;
        ifCount.text = string.Empty;
      }
    });

    tgItem.onValueChanged.AddListener(delegate (bool isOn)
    {
      if (isOn)
      {
        type = 1;
        txtName.text = string.Empty;
        txtCount.text = "0";
        ifID.text = string.Empty;
        ifCount.text = string.Empty;
      }
    });

    tgSkillExp.onValueChanged.AddListener(delegate (bool isOn)
    {
      if (isOn)
      {
        type = 3;
        txtName.text = string.Empty;
        txtCount.text = "没必要";
        ifID.text = string.Empty;
        ifCount.text = string.Empty;
      }
    });

    btnOk.onClick.AddListener(OnBtnOk);

    ifID.onValueChanged.AddListener(OnIDChanged);
  }

  private void OnEnable()
  {
    // Switching the toggles here makes the dialog open in type 2 each time it is shown.
    tgProp.isOn = true;
    tgItem.isOn = false;
    tgSkillExp.isOn = false;
  }

  private void OnIDChanged(string id)
  {
    // An empty field returns before int.Parse is reached. Any other text is parsed as an integer
    // for the type selected.
    if (string.IsNullOrEmpty(id))
    {
      ifID.text = "";
      return;
    }

    switch (type)
    {
      case 1:
        OnItemIDChanged(int.Parse(id));
        break;

      case 2:
        OnPropIDChanged(int.Parse(id));
        break;

      case 3:
        OnSkillExpChanged(int.Parse(id));
        break;
    }
  }

  private void OnPropIDChanged(int id)
  {
    LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo(id);
    if (info != null)
    {
      txtName.text = info.name;
    }
    else
    {
      txtName.text = "";
    }
  }

  private void OnItemIDChanged(int id)
  {
    ItemInfo info = ConfigMgr.Instance.GetItemInfo(id);
    if (info != null)
    {
      // The rank of the item picks the colour for the rich-text name. Without a rank entry the
      // name is shown plain.
      RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.rank);
      if (rank != null)
      {
        txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, info.name);
      }
      else
      {
        txtName.text = info.name;
      }
      // The count comes from the player's stuff manager with its flag set to true, and it updates
      // on every id change.
      txtCount.text = PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(id, true).ToString();
    }
    else
    {
      txtName.text = "";
      txtCount.text = "";
    }
  }

  private void OnSkillExpChanged(int id)
  {
    SkillInfo skill = ConfigHelper.GetSkillGroupInfo(id);
    if (skill != null)
    {
      RankInfo rank = ConfigMgr.Instance.GetRankInfo(skill.rank);
      if (rank != null)
      {
        txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, skill.name);
      }
      else
      {
        txtName.text = skill.name;
      }
    }
    else
    {
        txtName.text = "";
    }
  }

  private void OnBtnOk()
  {
    // The request body uses the keys "type", "id" and "num", and both input fields are parsed with
    // int.Parse.
    Dbase db = new Dbase();
    db.Add("type", type);
    db.Add("id", int.Parse(ifID.text));
    db.Add("num", int.Parse(ifCount.text));

    GameSession.Instance.SendAsyn(MsgID.CMD_SHOWMEMONEY, db, delegate (Dbase res)
    {
      // On failure the server's description is shown and the fixed success tip is skipped.
      if (!RpcResponseUtil.IsSuccessAll(res))
      {
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
        return;
      }
      SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("好了");
    }, true, 4000L, false);
  }
}
