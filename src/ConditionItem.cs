/*
 * One row of a condition list. SetData shows the condition's description and, from the player's
 * grow profile, shows a jump button when the state is 0 and a done sign for any other state.
 */
using UnityEngine;
using Game.Config;
using UnityEngine.UI;

public class ConditionItem : MonoBehaviour
{

    /// <summary>
    /// 描述信息
    /// </summary>
    private Text txtDesc;
    /// <summary>
    /// 跳转按钮
    /// </summary>
    private Button btnJump;
    /// <summary>
    /// 标识
    /// </summary>
    private Image imgSign;

    /// <summary>
    /// 条件信息
    /// </summary>
    private CondInfo cinfo;

    private void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtDesc = pair.GetCtrlComponent<Text>("txtDesc");
        btnJump = pair.GetCtrlComponent<Button>("btnJump");
        imgSign = pair.GetCtrlComponent<Image>("imgSign");
        btnJump.onClick.AddListener(OnBtnJump);
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(CondInfo info)
    {
        cinfo = info;
        txtDesc.text = info.desc;
        // The state is read fresh on each SetData call, so the row must be set again to show later
        // progress.
        int result = PlayerMgr.Instance.Player.GrowProfile.GetCondState(cinfo.id);
        if (result == 0)
        {
            btnJump.gameObject.SetActive(true);
            imgSign.gameObject.SetActive(false);
        }
        else
        {
            btnJump.gameObject.SetActive(false);
            imgSign.gameObject.SetActive(true);
        }
    }

    void OnBtnJump()
    {
    }
}
