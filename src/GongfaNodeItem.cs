/*
 * Draws one node on a skill's progression track. SetData compares the node's id with the player's
 * stored progress for that skill to choose one of three states, and SetBg turns that state into a
 * background and a text colour. Key-point nodes take their text from the key-point config for the
 * node's floor instead of from the node itself.
 */
using Game.Config;
using ProjectS.Game;
using UnityEngine;
using UnityEngine.UI;

public class GongfaNodeItem : MonoBehaviour
{
    GameObject goInactiveBg; // 未激活形象
    GameObject goDoingBg; // 进行中
    GameObject goDoneBg; // 已完成
    Text txtDesc;

    public int Index; // 1,2,3,4,5

    private void Awake()
    {
        UICtrlPair ctrlpair = GetComponent<UICtrlPair>();
        goInactiveBg = ctrlpair.GetCtrl("goInactiveBg");
        goDoingBg = ctrlpair.GetCtrl("goDoingBg");
        goDoneBg = ctrlpair.GetCtrl("goDoneBg");
        txtDesc = ctrlpair.GetCtrlComponent<Text>("txtDesc");
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetData(int gfid, GongfaEffectInfo nodeInfo)
    {
        // q is the stored progress for this skill, used as the number of nodes already done.
        int q = PlayerMgr.Instance.Player.GrowProfile.GongfaList.QueryInt(gfid.ToString());

        GongfaPointState state;
        // This check must come before the id > q check, because q+1 also passes that one. With q =
        // 4, node 5 is Doing, node 6 and later are Notyet, and nodes 1..4 are Done.
        if (nodeInfo.id == q + 1)
        {
            state = GongfaPointState.Doing;
        }
        else if (nodeInfo.id > q)
        {
            state = GongfaPointState.Notyet;
        }
        else
        {
            state = GongfaPointState.Done;
        }

        SetBg(state);

        // Nodes without a txtDesc only show their background.
        if (txtDesc == null)
            return;

        if (nodeInfo.key_point == 1)
        {
            GongfaKeyPInfo gkpInfo = ConfigHelper.GetKeyOnGongfaFloor(gfid, nodeInfo.floor);

            txtDesc.text = gkpInfo.effect_desc;
        }
        else
        {
            txtDesc.text = nodeInfo.effect_desc;
        }
    }

    void SetBg(GongfaPointState state)
    {
        // Exactly one of the three backgrounds is active for any of the three states.
        goInactiveBg.SetActive(state == GongfaPointState.Notyet);
        goDoingBg.SetActive(state == GongfaPointState.Doing);
        goDoneBg.SetActive(state == GongfaPointState.Done);

        if (txtDesc == null)
            return;
        switch (state)
        {
            case GongfaPointState.Notyet:
                // Each hex byte is divided by 255 because Color takes channels in the 0..1 range.
                // Any other state leaves the colour unchanged.
                txtDesc.color = new Color(0xb8 / 255.0f, 0xb8 / 255.0f, 0xb8 / 255.0f);
                break;
            case GongfaPointState.Doing:
                txtDesc.color = Color.white;
                break;
            case GongfaPointState.Done:
                txtDesc.color = new Color(0xce / 255.0f, 0xfb / 255.0f, 0xde / 255.0f);
                break;
            default:
                break;
        }
    }
}
