/*
 * Shows four feature buttons whose lock marks depend on the player's age compared with fixed
 * thresholds. Awake only wires the click handlers, so SetData must be called to refresh the lock
 * marks. Three buttons show a placeholder tip. The fourth opens the shop once the age reaches its
 * threshold and otherwise explains the required age.
 */
using DraroTia.Business;
using ProjectS.Game;
using Swift;
using UnityEngine;
using UnityEngine.UI;

public class DlgYingsheng : MonoBehaviour
{
    Button btnJY, btnZF, btnSS, btnJS, btnInfo;

    /// <summary>
    /// A threshold of 9999 keeps a button locked for any age below 9999. csAge_JS is 10, so players
    /// aged 10 or more see that button unlocked.
    /// </summary>
    const int csAge_JY = 9999;
    const int csAge_ZF = 9999;
    const int csAge_SS = 9999;
    const int csAge_JS = 10;

    void Awake()
    {
        UICtrlPair uicp = GetComponent<UICtrlPair>();
        btnJY = uicp.GetCtrlComponent<Button>("btnJY");
        btnZF = uicp.GetCtrlComponent<Button>("btnZF");
        btnSS = uicp.GetCtrlComponent<Button>("btnSS");
        btnJS = uicp.GetCtrlComponent<Button>("btnJS");
        btnInfo = uicp.GetCtrlComponent<Button>("btnInfo");

        btnJY.onClick.AddListener(OnBtnJY);
        btnZF.onClick.AddListener(OnBtnZF);
        btnSS.onClick.AddListener(OnBtnSS);
        btnJS.onClick.AddListener(OnBtnJS);
        btnInfo.onClick.AddListener(OnBtnInfo);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData()
    {
        int age = PlayerMgr.Instance.Player.Profile.Age;
        SetLock(btnJY.transform, age >= csAge_JY);
        SetLock(btnZF.transform, age >= csAge_ZF);
        SetLock(btnSS.transform, age >= csAge_SS);
        SetLock(btnJS.transform, age >= csAge_JS);

    }

    /// <summary>
    /// isactive true means unlocked, which hides the button's "lock" and "Tip" children. Both
    /// children must exist under the button, because Find returns null for a missing child.
    /// </summary>
    void SetLock(Transform tf, bool isactive)
    {
        tf.Find("lock").gameObject.SetActive(!isactive);
        tf.Find("Tip").gameObject.SetActive(!isactive);
    }

    void OnBtnJY()
    {
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGYINGSHENG_60", "敬请期待"));
    }

    void OnBtnZF()
    {
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGYINGSHENG_65", "敬请期待"));
    }

    void OnBtnSS()
    {
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGYINGSHENG_70", "敬请期待"));
    }

    void OnBtnJS()
    {
        // The age is checked again at click time, so the result follows the current age even if
        // SetData has not run since it changed. For example, age 9 shows the tip formatted with
        // 10.
        if (PlayerMgr.Instance.Player.Profile.Age < csAge_JS)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("DLGYINGSHENG_93", "{0}岁开启"), csAge_JS));
            return;
        }
        DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Middle);
    }

    void OnBtnInfo()
    {

    }
}
