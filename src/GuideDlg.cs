/*
 * Plays a group of guide steps in ascending id order, revealing each step's text one character
 * every secondPerChar seconds from Update. A click while text is typing shows the full text at
 * once. A click after that jumps to the step's route, moves to the next step and starts typing it,
 * and the dialog hides after the last step. Rich-text colour spans are revealed whole, so no half
 * tag appears on screen.
 */
using System;
using System.Collections.Generic;
using Game.Config;
using ProjectS.Game;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新手引导
/// Route表里直接设置为内部路由
/// </summary>
public class GuideDlg : MonoBehaviour
{
    Button btnbg;
    Text txtDesc;
    Text txtHint;
    GameObject goNext;

    /// <summary>
    /// At 0.1 seconds each, a 30-character step takes about 3 seconds to type.
    /// </summary>
    float secondPerChar = 0.1f;

    List<GuideInfo> lstInfos;
    /// <summary>
    /// curIndex, typing, timer, curpos and curWords are shared between Update, the click handler
    /// and the typing helpers.
    /// </summary>
    int curIndex;
    bool typing;

    float timer;
    int curpos;
    string curWords;

    void Awake()
    {
        UICtrlPair ctrlpair = GetComponent<UICtrlPair>();
        txtDesc = ctrlpair.GetCtrlComponent<Text>("desc");
        txtHint = ctrlpair.GetCtrlComponent<Text>("next");
        goNext = ctrlpair.GetCtrl("nexthint");
        btnbg = ctrlpair.GetCtrlComponent<Button>("bg");
        btnbg.onClick.AddListener(OnScreenClick);
    }

    void Start()
    {

    }

    void Update()
    {
        if (typing)
        {
            timer += Time.deltaTime;
            if (timer >= secondPerChar)
            {
                // The timer resets to 0 instead of subtracting secondPerChar, so at most one
                // character appears per frame and any leftover time is dropped.
                timer = 0;
                curpos++;

                // 一个完整的颜色字符串跳过渲染
                if (curWords.Substring(curpos - 1, 1).Equals("<"))
                {
                    bool found = false;
                    while (curpos < curWords.Length)
                    {
                        curpos++;
                        if (curWords.Substring(curpos - 1, 1).Equals(">"))
                        {
                            if (found)
                            {
                                break;
                            }
                            else
                            {
                                found = true;
                            }
                        }
                    }
                }

                txtDesc.text = curWords.Substring(0, curpos);

                if (curpos >= curWords.Length)
                {
                    EndTyping();
                }
            }
        }
    }

    public void SetData(int group)
    {
        txtDesc.text = string.Empty;
        lstInfos = ConfigHelper.GetGuideGroup(group);
        // Steps are played in ascending id regardless of the order the config returns them in.
        lstInfos.Sort((GuideInfo a, GuideInfo b) =>
        {
            return a.id.CompareTo(b.id);
        });
        curIndex = 0;
        Perform();
    }

    void Perform()
    {
        if (curIndex >= lstInfos.Count)
        {
            End();
        }
        else
        {
            GuideInfo curinfo = lstInfos[curIndex];
            string desc = curinfo.desc;
            // When replace is 1, the player's nickname fills the {0} placeholder in the text.
            if (curinfo.replace == 1)
            {
                desc = string.Format(desc, Player.Instance.NickName);
            }
            BeginTyping(desc);
        }
    }

    void OnNext()
    {
        // Jump reads lstInfos[curIndex] before the increment, so the route used is the one for the
        // step that was just shown.
        Jump();
        curIndex++;
        Perform();
    }

    void Jump()
    {
        GuideInfo curinfo = lstInfos[curIndex];
        RouteTypeInfo route = ConfigMgr.Instance.GetRouteTypeInfo(curinfo.route_id);
        if (route != null)
        {
            JumpMgr.Instance.JumpTo(route.route_Dlg, false);// 由于会被Close，所以这里需要设置false
        }
    }

    void End()
    {
        gameObject.SetActive(false);
    }

    //开始打字
    void BeginTyping(string text)
    {
        curWords = text;
        curpos = 0;
        timer = 0;
        goNext.gameObject.SetActive(false);
        typing = true;
    }

    //结束打字
    void EndTyping()
    {
        typing = false;
        goNext.gameObject.SetActive(true);
        // The hint tells the player whether the next click closes the dialog (last step) or
        // continues.
        if (curIndex == lstInfos.Count - 1)
        {
            txtHint.text = LanguageMgr.Instance.GetText("GUIDEDLG_123", "点击屏幕关闭");
        }
        else
        {
            txtHint.text = LanguageMgr.Instance.GetText("GUIDEDLG_125", "点击屏幕继续");
        }
    }

    /// <summary>
    /// The first click during typing completes the text, and the next click advances.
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

    /// <summary>
    /// Returns true at the first character in U+4E00..U+9FBB. An empty string returns false.
    /// </summary>
    bool IsChinese(string text)
    {
        bool b_Chinese = false;
        foreach (char t in text)
        {
            if (t >= 0x4E00 && t <= 0x9FBB)
            {
                b_Chinese = true;
                break;
            }
        }
        return b_Chinese;
    }
}
