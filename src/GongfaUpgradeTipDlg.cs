/*
 * Pop-up that announces a skill effect being activated. SetData looks up the skill name and the
 * effect node, then formats the key-point description for that node's floor into localized text.
 * Clicking the background hides it.
 */
using Game.Config;
using ProjectS.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 功法升级提示
/// </summary>
public class GongfaUpgradeTipDlg : MonoBehaviour
{
    Text txtName;
    Text txtDesc;
    Image imgBg;
    GameObject goTitle;

    void Awake()
    {
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();

        goTitle = ctrlPair.GetCtrl("goTitle");
        txtName = ctrlPair.GetCtrlComponent<Text>("txtName");
        txtDesc = ctrlPair.GetCtrlComponent<Text>("txtDesc");
        imgBg = ctrlPair.GetCtrlComponent<Image>("imgBg");

        // The dialog is deactivated rather than destroyed, so the same instance can be shown again
        // through SetData.
        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((PointerEventData d) =>
        {
            gameObject.SetActive(false);
        });
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetData(int gfid, int pid, bool hastitle = false)
    {
        GongfaInfo gongfaInfo = ConfigMgr.Instance.GetGongfaInfo(gfid);
        txtName.text = gongfaInfo.name;

        GongfaEffectInfo effectInfo = ConfigMgr.Instance.GetGongfaEffectInfo(pid);
        // Both text branches use the key-point description, never the effect node's own text.
        GongfaKeyPInfo keypInfo = ConfigHelper.GetKeyOnGongfaFloor(gfid, effectInfo.floor);

        // Floor 0 uses a template without a number. Any other floor is inserted as {0} before the
        // description.
        if (effectInfo.floor == 0)
        {
            txtDesc.text = string.Format(LanguageMgr.Instance.GetText("GONGFAUPGRADETIPDLG_40", "领悟效果激活：{0}"), keypInfo.effect_desc);
        }
        else
        {
            txtDesc.text = string.Format(LanguageMgr.Instance.GetText("GONGFAUPGRADETIPDLG_42", "{0}层效果激活：{1}"), effectInfo.floor, keypInfo.effect_desc);
        }

        // hastitle defaults to false, so the title is hidden unless it is asked for.
        goTitle.SetActive(hastitle);
    }
}
