/*
 * Plays a stage's dialogue lines one at a time with a typewriter effect, then reports the stage as
 * cleared to the server. SetData checks the stage config, loads its guide group sorted by id and
 * starts at index 0. Perform begins typing the current line, and Update reveals one more character
 * every secondPerChar seconds. A screen click either completes the current line at once or
 * advances to the next. Advancing past the last line calls End, which sends the explore request;
 * on reply, the dialog shows rewards and hides itself.
 */
using Game.Config;
using ProjectS.Game;
using Swift;
using Swift.Lib;
using Swift.Server;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DlgConversation : MonoBehaviour
{
    Button btnbg;
    Text txtDesc;
    Text txtHint;
    GameObject goNext;
    int cellid;
    int levelid;
    List<GuideInfo> lstInfos;//conversation对规则
    int curIndex;

    /// <summary>
    /// At 0.1 seconds per character, a 30-character line takes about 3 seconds to type out.
    /// </summary>
    float secondPerChar = 0.1f;         //多少秒一个文字
    bool typing;                        //是否正在进行打字机效果
    float timer;                        //表示时间的变量
    /// <summary>
    /// curpos counts the characters already shown from curWords, the full line being typed.
    /// </summary>
    int curpos;
    string curWords;

    private void Awake()
    {
        UICtrlPair uiPair = gameObject.GetComponent<UICtrlPair>();
        txtDesc = uiPair.GetCtrlComponent<Text>("desc");
        txtHint = uiPair.GetCtrlComponent<Text>("next");
        goNext = uiPair.GetCtrl("nexthint");
        btnbg = uiPair.GetCtrlComponent<Button>("bg");
        btnbg.onClick.AddListener(OnScreenClick);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (typing)
        {
            // The timer resets to 0 instead of subtracting, so each frame adds at most one step
            // even at low frame rates.
            timer += Time.deltaTime;
            if (timer >= secondPerChar)
            {
                //重置
                timer = 0f;
                curpos++;

                // When the new character is '<', curpos keeps advancing until a second '>' has
                // been passed. A span such as "<b>hi</b>" (9 characters) therefore appears in one
                // step, curpos going from 1 to 9, and no half rich-text tag is ever shown. If the
                // line has no second '>', the rest of it appears at once.
                if (curWords.Substring(curpos - 1, 1).Equals("<"))
                {
                    bool closegot = false;
                    //备用一个标记，以标识是否已经取到了左边的>
                    while (curpos < curWords.Length)
                    {
                        curpos++;

                        //判断是否提取到了>符号[如果没有这个判断，则i停这儿，继续显示为文本]
                        if (curWords.Substring(curpos - 1, 1).Equals(">"))
                        {
                            if (closegot)
                            {
                                break;//截取完成，关闭,["<"和">"都截取到了，则结束截取，跳出while循环]
                            }

                            //否则，展示，本次展示后，i停在>上，再展示出后，i为"<"后面一个了
                            closegot = true;
                        }
                    }
                }

                txtDesc.text = curWords.Substring(0, curpos);
                // Reaching the end stops typing and shows the next/close hint.
                if (curpos >= curWords.Length)
                {
                    EndTyping();
                }
            }
        }
    }

    /// <summary>
    /// cid is sent back to the server as "cid" together with the stage id. A missing stage or a
    /// non-Special level type shows a tip and returns before the text or the list is touched.
    /// </summary>
    public void SetData(int cid, int lvid)
    {
        cellid = cid;
        levelid = lvid;
        StageInfo stageInfo = ConfigMgr.Instance.GetStageInfo(levelid);
        if (stageInfo == null)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("DLGCONVERSATION_86", "找不到关卡id={0}"), levelid));
            return;
        }
        if (stageInfo.level_type != (int)EBattleType.Special)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("DLGCONVERSATION_91", "关卡类型错误！id={0}"), levelid));
            return;
        }

        txtDesc.text = string.Empty;
        lstInfos = ConfigHelper.GetGuideGroup(stageInfo.dialogue);
        // Lines play in ascending id order, whatever order the config returns.
        lstInfos.Sort(delegate (GuideInfo a, GuideInfo b) { return a.id.CompareTo(b.id); });
        curIndex = 0;
        // With an empty group, Perform goes straight to End, and the clear request is sent without
        // any text shown.
        Perform();
    }

    void Perform()
    {
        if (curIndex >= lstInfos.Count)
        {
            End();
            return;
        }

        GuideInfo guideInfo = lstInfos[curIndex];
        string desc = guideInfo.desc;
        // A replace value of 1 marks desc as a format string whose {0} receives the player's
        // nickname.
        if (guideInfo.replace == 1)
        {
            desc = string.Format(desc, Player.Instance.NickName);
        }

        BeginTyping(desc);
    }

    /// <summary>
    /// The index moves past the last line only once, which triggers End. Later clicks hit the guard
    /// and return, so the clear request is not sent again.
    /// </summary>
    void OnNext()
    {
        if (curIndex >= lstInfos.Count)
        {
            return;
        }
        curIndex++;
        Perform();
    }

    void Jump()
    {
        if (curIndex >= lstInfos.Count)
        {
            End();
            return;
        }

        GuideInfo guideInfo = lstInfos[curIndex];
        RouteTypeInfo routeTypeInfo = ConfigMgr.Instance.GetRouteTypeInfo(guideInfo.route_id);
        if (routeTypeInfo != null)
        {
            JumpMgr.Instance.JumpTo(routeTypeInfo.route_Dlg, false);
        }
    }

    void End()
    {
        PassLevel();
    }

    void PassLevel()//通关关卡
    {
        Dbase data = new Dbase();
        data.Add("stage", levelid);
        data.Add("type", (int)(StageType.Special));
        data.Add("cid", cellid);
        // The reply handler runs later. On failure it shows the server's description and hides the
        // dialog. On success it jumps to the last line's route if one exists, shows BonusDlg with
        // "bonusLst" and hides the dialog.
        GameSession.Instance.SendAsyn(MsgID.CMD_EXPLORE, data, delegate (Dbase res)
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                gameObject.SetActive(false);
                return;
            }

            if (lstInfos.Count > 0)
            {
                GuideInfo guideInfo = lstInfos[lstInfos.Count - 1];
                RouteTypeInfo routeTypeInfo = ConfigMgr.Instance.GetRouteTypeInfo(guideInfo.route_id);
                if (routeTypeInfo != null)
                {
                    JumpMgr.Instance.JumpTo(routeTypeInfo.route_Dlg, false);
                }
            }

            //奖励显示
            List<Dbase> bonuslst = res.QueryDbaseList("bonusLst");
            DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle, null).GetComponent<BonusDlg>().SetData(bonuslst, "", false);
            gameObject.SetActive(false);
        });
    }

    void BeginTyping(string text)
    {
        curWords = text;
        curpos = 0;
        timer = 0f;
        goNext.gameObject.SetActive(false);

        typing = true;//开启打字机效果
    }

    /// <summary>
    /// On the last line the hint uses the close text; otherwise it uses the continue text.
    /// </summary>
    void EndTyping()
    {
        typing = false;
        goNext.gameObject.SetActive(true);

        if (curIndex == lstInfos.Count - 1)
        {
            txtHint.text = LanguageMgr.Instance.GetText("DLGCONVERSATION_164", "点击屏幕关闭");
        }
        else
        {
            txtHint.text = LanguageMgr.Instance.GetText("DLGCONVERSATION_166", "点击屏幕继续");
        }
    }

    /// <summary>
    /// A click during typing only completes the current line; the next click advances.
    /// </summary>
    void OnScreenClick()
    {
        if (typing)
        {
            txtDesc.text = curWords;
            EndTyping();
        }
        else
        {
            OnNext();
        }
    }
}
