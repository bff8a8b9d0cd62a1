using DraroTia;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tower: one TowerItemCtrl row for each tower stage in order, the stage after the player's
/// highest passed one to be fought. Opened from a tower grid of the map (with the grid) or from the
/// challenge hubs.
/// </summary>
public class TowerDlg : MonoBehaviour
{
    private GameObject towerItemOb;
    private Transform towerContent;
    private int cid;

    void Awake()
    {
        UICtrlPair ctrls = GetComponent<UICtrlPair>();
        towerItemOb = ctrls.GetCtrl("TowerItem");
        towerContent = ctrls.GetCtrlComponent<Transform>("TowerLst");
        ctrls.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
        // A won tower fight moves the rows on.
        PlayerMgr.Instance.Player.Profile.AddListener("tstage", OnTowerChanged);
    }

    void OnDestroy()
    {
        PlayerMgr.Instance.Player.Profile.RemoveListener("tstage", OnTowerChanged);
    }

    void OnTowerChanged(object oldVal, object newVal)
    {
        Refresh();
    }

    void OnEnable()
    {
        Refresh();
    }

    public void SetData(int cid)
    {
        this.cid = cid;
        Refresh();
    }

    private void Refresh()
    {
        int nextTower = ConfigMgr.Instance.GetTowerNextStage(PlayerMgr.Instance.Player.Profile.TowerStage);
        // Past the last floor there is no next stage (0): every row is passed.
        if (nextTower == 0)
        {
            nextTower = int.MaxValue;
        }
        GameObjectUtil.ClearChildren(towerContent);
        for (int id = ConfigMgr.Instance.GetTowerNextStage(0); id != 0; id = ConfigMgr.Instance.GetTowerNextStage(id))
        {
            GameObjectUtil.CreateItem(towerItemOb, towerContent).GetComponent<TowerItemCtrl>()
                .SetData(ConfigMgr.Instance.GetStageInfo(id), nextTower, cid);
        }
    }
}
