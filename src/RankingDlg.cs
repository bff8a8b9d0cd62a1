using System.Collections.Generic;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ranking: the first GlobalConst.rankNum players of one list (RankListType) from the server,
/// one row each with place, name and score, and the player's own place (kept up to
/// GlobalConst.rankAllNum). A row fetches that player and shows him in DlgOtherHeroInfo, where he
/// can be challenged.
/// </summary>
public class RankingDlg : MonoBehaviour
{
    private GameObject rankItemOb;
    private Transform rankContent;
    private Text txtMyRank;

    void Awake()
    {
        UICtrlPair ctrls = GetComponent<UICtrlPair>();
        rankItemOb = ctrls.GetCtrl("RankItem");
        rankContent = ctrls.GetCtrlComponent<Transform>("RankLst");
        txtMyRank = ctrls.GetCtrlComponent<Text>("txtMyRank");
        ctrls.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
        // One tab per list, named by its type.
        for (int type = RankListType.All; type <= RankListType.PassedCells; type++)
        {
            int tabType = type;
            ctrls.GetCtrlComponent<Toggle>("Tab" + type).onValueChanged.AddListener((bool on) =>
            {
                if (on)
                {
                    SetData(tabType);
                }
            });
        }
    }

    /// <summary>
    /// Asks for the list of the given RankListType and fills the rows from the reply.
    /// </summary>
    public void SetData(int type)
    {
        Dbase req = new Dbase();
        req.Add("type", type);
        req.Add("num", GlobalConst.rankNum);
        GameSession.Instance.SendAsyn(MsgID.CMD_RANKLIST_GET, req, (Dbase res) =>
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            GameObjectUtil.ClearChildren(rankContent);
            List<Dbase> lst = res.QueryDbaseList("lst");
            for (int i = 0; i < lst.Count; i++)
            {
                Dbase row = lst[i];
                UICtrlPair item = GameObjectUtil.CreateItem(rankItemOb, rankContent).GetComponent<UICtrlPair>();
                item.GetCtrlComponent<Text>("txtRank").text = (i + 1).ToString();
                item.GetCtrlComponent<Text>("txtName").text = row.QueryString("name");
                item.GetCtrlComponent<Text>("txtScore").text = row.QueryInt("score").ToString();
                item.GetComponent<Button>().onClick.AddListener(() => OnRankItem(row.QueryString("guid")));
            }
            int myRank = res.QueryInt("myrank");
            txtMyRank.text = myRank > 0 && myRank <= GlobalConst.rankAllNum ? myRank.ToString()
                : LanguageMgr.Instance.GetText("RANKINGDLG_1", "未上榜");
        });
    }

    private void OnRankItem(string guid)
    {
        Dbase req = new Dbase();
        req.Add("guid", guid);
        GameSession.Instance.SendAsyn(MsgID.CMD_PLAYERINFO_GET, req, (Dbase res) =>
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            DlgMgr.Instance.ShowDlg("DlgOtherHeroInfo", DlgGroup.Middle).GetComponent<DlgOtherHeroInfo>().SetData(res);
        });
    }
}
