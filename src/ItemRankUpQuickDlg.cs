/*
 * Plays a batch item merge. The server is asked to combine the eligible items of the chosen
 * sub-types, and the dialog then replays the merges locally as an animation. SetData loads the
 * player's matching unused items as one control each, sorted so that equal ids sit together, and
 * then sends the request. On success, AutoCompose scans the list from the end for a run of
 * identical items long enough to merge, animates the merge through ComposeAnim, and rescans until
 * none are left. The server's bonus list is shown at the end, or when the player leaves early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Config;
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ItemRankUpQuickDlg : MonoBehaviour
{
    private Transform tfContainer;
    private Button btnBack;
    /// <summary>
    /// These are the seconds for the shrink from 1.5 back to 1 and for the grow from 0 to 1.5 in
    /// ComposeAnim; each one also sets the matching wait.
    /// </summary>
    private float reduceSpeed = 0.15f;
    private float enlargeSpeed = 0.2f;
    /// <summary>
    /// Only stuffs whose config type equals this value are listed.
    /// </summary>
    private int type = 100;
    private List<int> subTypes = new List<int>();
    private List<Dbase> bonusLst = new List<Dbase>();
    private List<StuffItemCtrl> lstItems = new List<StuffItemCtrl>();

    /// <summary>
    /// Stops a second AutoCompose run from starting. LoadStuffList clears it, so a run halted by
    /// StopAllCoroutines can start again on the next SetData.
    /// </summary>
    private bool isComposing;
    private Action closeEvent;

    private void Awake()
    {
        var ctrl = GetComponent<UICtrlPair>();
        tfContainer = ctrl.GetCtrlComponent<Transform>("tfContainer");
        btnBack = ctrl.GetCtrlComponent<Button>("btnBack");
        btnBack.onClick.AddListener(OnBtnBack);
        // Each block acts only while its flag is still unknown, and it sets the flag first, so the
        // red point and the arrow fire once.
        if (!RedPointHelper.Instance.CheckKnown("BatchCompose"))
        {
            RedPointHelper.Instance.SetKnown("BatchCompose");
            RedPointMgr.Instance.Perform(3091);
        }

        if (!SystemUnlockMgr.Instance.CheckKnown(DlgID.DlgBatchCompose))
        {
            SystemUnlockMgr.Instance.SetKnown(DlgID.DlgBatchCompose);
            SystemUnlockMgr.Instance.ShowFuncArrow(DlgID.DlgBatchCompose);
        }
    }

    public void SetData(List<int> subTypes, Action closeEvent)
    {
        this.subTypes = subTypes;
        this.closeEvent = closeEvent;
        // The back button stays hidden until the server reply succeeds. The list is built from the
        // local inventory before the request is sent, so the animation starts from the state
        // before the server merge.
        btnBack.gameObject.SetActive(false);
        LoadStuffList();
        BeginCompose();
    }

    private void BeginCompose()
    {
        bonusLst.Clear();
        var req = new Dbase();
        req.Add("cate", subTypes);
        GameSession.Instance.SendAsyn(MsgID.CMD_ITEM_BATCHCOMBINE, req, delegate(Dbase res)
        {
            // On failure the dialog hides without animating and without calling closeEvent.
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                gameObject.SetActive(false);
                return;
            }

            btnBack.gameObject.SetActive(true);
            // The bonus is only stored here; ShowBonus displays it after the animation or when the
            // player leaves early.
            bonusLst = res.QueryList<Dbase>("bonusLst");
            StartCoroutine(AutoCompose(subTypes));
        }, true, 4000);
    }


    private void LoadStuffList()
    {
        isComposing = false;
        lstItems.Clear();
        tfContainer.ClearChildren();
        var list = new List<Stuff>();
        foreach (Stuff stuff in PlayerMgr.Instance.Player.StuffMgr.Values)
        {
            // Equipped items, empty stacks and other types are skipped. Each remaining stuff
            // becomes one control, whatever its Count.
            if (!stuff.Used && stuff.Count != 0 && stuff.stInfo.type == type && subTypes.IndexOf(stuff.stInfo.sub_type) >= 0)
            {
                list.Add(stuff);
            }
        }

        // Sorting by sort and then by id puts equal ids next to each other within a sort value,
        // and CanAutoCompose's run check depends on that.
        list.Sort(Sort);
        for (var i = 0; i < list.Count; i++)
        {
            AddItem(list[i]);
        }
    }

    private void AddItem(Stuff st)
    {
        var obj = DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", tfContainer);
        var ctrl = obj.GetComponent<StuffItemCtrl>();
        if (ctrl != null)
        {
            ctrl.SetData_Ins(st.Token, null, true, true);
            lstItems.Add(ctrl);
        }
    }

    private int Sort(Stuff a, Stuff b)
    {
        var comp = a.stInfo.sort.CompareTo(b.stInfo.sort);
        if (comp == 0)
        {
            comp = a.id.CompareTo(b.id);
        }

        return comp;
    }

    /// <summary>
    /// True when the control at index right ends a run of cost_num controls that share an id and
    /// can merge. The item must be mergeable, must have a reward item, must rank below the player's
    /// highest rank item level, and must be in a chosen sub-type. Example: cost_num 3 and right 5
    /// give left 3, so controls 3, 4 and 5 must share the id; right 1 gives left -1 and fails.
    /// </summary>
    bool CanAutoCompose(List<int> subTypes, int right)
    {
        var id = lstItems[right].stuffID;
        var icInfo = ConfigMgr.Instance.GetItemComposeInfo(id);
        var itemInfo = ConfigMgr.Instance.GetItemInfo(id);
        int left;
        if (itemInfo == null || itemInfo.compose != 1)
        {
            return false;
        }

        if (icInfo == null || icInfo.reward_item == 0)
        {
            return false;
        }

        if (itemInfo.level_id >= bnCommonHelper.GetHighestRankItem(PlayerMgr.Instance.Player))
        {
            return false;
        }

        if (itemInfo == null || subTypes.IndexOf(itemInfo.sub_type) < 0)
        {
            return false;
        }

        left = right - icInfo.cost_num + 1;
        if (left < 0)
        {
            return false;
        }

        for (int i = left; i <= right; i++)
        {
            if (lstItems[i].stuffID != id)
            {
                return false;
            }
        }

        return true;
    }

    private IEnumerator AutoCompose(List<int> subTypes)
    {
        if (isComposing)
        {
            yield break;
        }

        isComposing = true;
        var n = lstItems.Count;
        // The pre-decrement starts at the last index and stops before index 0, so index 0 is never
        // tested as the end of a run.
        while (--n > 0)
        {
            if (CanAutoCompose(subTypes, n))
            {
                float y = -lstItems[n].GetComponent<RectTransform>().anchoredPosition.y;
                RectTransform rect = tfContainer.GetComponent<RectTransform>();
                // If the item lies outside 55 to 925 units below the container's current offset,
                // the container moves so that the gap becomes exactly 925.
                if (y - rect.anchoredPosition.y > 925f || y - rect.anchoredPosition.y < 55)
                {
                    rect.anchoredPosition = new Vector2(0, y - 925f);
                }

                yield return ComposeAnim(n);
                // A merge shortens the list, so the scan restarts from the new end. For example,
                // merging 3 of 6 controls leaves 4, and the next check is at index 3.
                n = lstItems.Count;
            }
        }

        ShowBonus();
        isComposing = false;
    }

    /// <summary>
    /// Shakes the controls from left to right for half a second and destroys all of them except the
    /// leftmost. That one is turned into the reward item and popped from scale 0 to 1.5, then back
    /// to 1.
    /// </summary>
    private IEnumerator ComposeAnim(int right)
    {
        var id = lstItems[right].stuffID;
        var icInfo = ConfigMgr.Instance.GetItemComposeInfo(id);
        int left = right - icInfo.cost_num + 1;
        for (int i = left; i <= right; i++)
        {
            // The tweens are added once and reused when the same control takes part in a later
            // merge.
            if (lstItems[i].GetComponent<TweenScale>() == null)
            {
                lstItems[i].gameObject.AddComponent<TweenScale>();
            }

            if (lstItems[i].GetComponent<TweenRotation>() == null)
            {
                lstItems[i].gameObject.AddComponent<TweenRotation>();
            }

            var tr = lstItems[i].GetComponent<TweenRotation>();
            tr.enabled = true;
            tr.from = new Vector3(0, 0, -8);
            tr.to = new Vector3(0, 0, 8);
            tr.duration = 0.1f;
            tr.style = UITweener.Style.PingPong;
            tr.RePlay();
        }

        yield return new WaitForSeconds(0.5f);

        // Removing from the right end downward keeps the lower indices valid while the list
        // shrinks.
        for (int i = right; i > left; i--)
        {
            Destroy(lstItems[i].gameObject);
            lstItems.Remove(lstItems[i]);
        }

        lstItems[left].SetData_Tmp(icInfo.reward_item);
        lstItems[left].GetComponent<TweenRotation>().enabled = false;
        lstItems[left].gameObject.transform.rotation = new Quaternion(0, 0, 0, 0);
        var nowTs = lstItems[left].GetComponent<TweenScale>();
        nowTs.from = Vector3.zero;
        nowTs.to = new Vector3(1.5f, 1.5f, 1.5f);
        nowTs.duration = enlargeSpeed;
        nowTs.RePlay();
        yield return new WaitForSeconds(enlargeSpeed);
        nowTs.from = new Vector3(1.5f, 1.5f, 1.5f);
        nowTs.to = Vector3.one;
        nowTs.duration = reduceSpeed;
        nowTs.RePlay();
        yield return new WaitForSeconds(reduceSpeed);
    }

    private void ShowBonus()
    {
        if (bonusLst.Count > 0)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(bnRewardHelper.GetRewardStr(bonusLst));
        }
    }

    private void OnBtnBack()
    {
        // Leaving mid-run shows the bonus here, because AutoCompose will not reach its own
        // ShowBonus once it is stopped.
        if (isComposing)
        {
            ShowBonus();
            StopAllCoroutines();
        }

        gameObject.SetActive(false);
        closeEvent?.Invoke();
    }
}
