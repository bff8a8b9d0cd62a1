using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of HowToGetDlg: a place the item comes from, with a button that jumps there.
/// </summary>
public class RouteItem : MonoBehaviour
{
    Text txtDestination;
    Text txtDesc;
    string route;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtDestination = pair.GetCtrlComponent<Text>("destination");
        txtDesc = pair.GetCtrlComponent<Text>("desc");
        pair.GetCtrlComponent<Button>("btnGo").onClick.AddListener(() => JumpMgr.Instance.JumpTo(route));
    }

    public void SetData(int routeId)
    {
        RouteTypeInfo info = ConfigMgr.Instance.GetRouteTypeInfo(routeId);
        route = info.route_Dlg;
        txtDestination.text = info.destination;
        txtDesc.text = info.desc;
    }
}
