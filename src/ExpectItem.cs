/*
 * Shows one expect entry and forwards clicks on it. SetData reads the entry's config and its
 * status from the player profile. Status 1 shows progress text and time left; status 2 shows only
 * the claim button. The claim button calls the callback supplied by the owning list with this
 * item, while a click on the item itself opens ExpectTipDlg for its id.
 */
using DraroTia.Business;
using Swift;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

public class ExpectItem : MonoBehaviour
{
    Text txtName;
    Text txtDesc;
    Button btnReceive;
    GameObject goTime;
    Text txtTime;

    public int expectID;

    System.Action<ExpectItem> OnReceiveEvent;

    void Awake()
    {
        UICtrlPair uicp = GetComponent<UICtrlPair>();
        txtName = uicp.GetCtrlComponent<Text>("txtName");
        txtDesc = uicp.GetCtrlComponent<Text>("txtDesc");
        btnReceive = uicp.GetCtrlComponent<Button>("btnReceive");
        goTime = uicp.GetCtrl("goTime");
        txtTime = uicp.GetCtrlComponent<Text>("txtTime");
        btnReceive.onClick.AddListener(OnBtnReceive);
        gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(int epid, System.Action<ExpectItem> OnReceive)
    {
        expectID = epid;
        OnReceiveEvent = OnReceive;
        Game.Config.ExpectInfo expectInfo = Game.Config.ConfigMgr.Instance.GetExpectInfo(epid);
        txtName.text = expectInfo.name;
        Dbase db = PlayerMgr.Instance.Player.GrowProfile.ExpectList.QueryDbase(epid.ToString());
        int status = db.QueryInt("s");

        goTime.SetActive(status == 1);
        btnReceive.gameObject.SetActive(status == 2);
        txtDesc.gameObject.SetActive(status == 1);
        if (status == 1)
        {
            int taskType = Game.Config.ConfigHelper.GetConditionType(expectInfo.conditionfinish);
            int propValue = PlayerMgr.Instance.Player.StatisticProfile.GetPropValue(taskType, expectInfo.conditionfinish);

            // desc is a format string. Its {0} receives the current stat value for the finish
            // condition, wrapped in red color tags.
            txtDesc.text = string.Format(expectInfo.desc, string.Format("<color=red>{0}</color>", propValue));

            // A time of 0 shows the infinity sign. Otherwise time is multiplied by 1000 to match t
            // and GetTime. For example, time 3600, t 1,000,000 and now 2,000,000 leave 2,600,000.
            if (expectInfo.time == 0)
            {
                txtTime.text = "∞";
            }
            else
            {
                long lefttime = expectInfo.time * 1000 + db.QueryLong("t") - TimeUtil.GetTime();
                ShowTime(lefttime);
            }
        }
    }

    void ShowTime(long lefttime)
    {
        // lefttime is in milliseconds: 86,400,000 is one day and 60,000 is one minute. Days are
        // rounded to the nearest whole, so 1.6 days shows 2. Between a minute and a day, the value
        // is passed to GetTimeDescHM in seconds. Anything under a minute, including negative
        // values, shows the about-to-expire text.
        if (lefttime >= 86400000)
        {
            int day = (int)System.Math.Round(lefttime * 1.0 / 86400000);
            txtTime.text = string.Format(LanguageMgr.Instance.GetText("EXPECTITEM_76", "{0}天"), day);
        }
        else if (lefttime >= 60000)
        {
            txtTime.text = DlgHelper.GetTimeDescHM(lefttime / 1000);
        }
        else
        {
            txtTime.text = LanguageMgr.Instance.GetText("EXPECTITEM_84", "即将过期");
        }
    }

    void OnBtnReceive()
    {
        // The null-conditional call skips the invoke when SetData has not supplied a callback.
        OnReceiveEvent?.Invoke(this);
    }

    void OnClick()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("ExpectTipDlg", DlgGroup.Middle);
        if (go != null)
        {
            go.GetComponent<ExpectTipDlg>().SetData(expectID);
        }
    }
}
