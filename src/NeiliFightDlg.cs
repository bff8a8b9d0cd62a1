/*
 * Runs a short animated contest between one left hero and a group of right heroes, with each
 * side's bar starting at its total nl value. SetData resets poses, builds the right-hand views,
 * scales both sides by comparing neili levels, and calls BeginFight. Update then drains both bars
 * in equal steps every 0.1 seconds until one empties. EndFight then plays the exit, hides the
 * dialog and calls DoneEvent. The skip button leaves early through the same callback. fighting,
 * timer, delta and the two starting totals are the state these steps share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Config;
using ProjectS.Game;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

public class NeiliFightDlg : MonoBehaviour
{
    /// <summary>
    /// Fraction of the smaller side's total that is drained per step.
    /// </summary>
    float Ratio = 0.03f;

    HpCtrl HP_L;
    HpCtrl HP_R;
    GameObject Hero_L;
    GameObject Hero_R;
    Transform tfRHeroList;
    Action DoneEvent;

    Button btnSkip;

    Transform tfProgress;
    ProgressItemCtrl goProgress;

    /// <summary>
    /// Starting totals, set only in SetData. Update compares these, not the bars' live values, to
    /// pick which side is hit first.
    /// </summary>
    int curHP_L;
    int curHP_R;

    bool fighting;
    float timer;

    int delta;
    int cid;
    int stage;

    Vector3 InitPos_L;
    Vector3 InitPos_R;
    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        HP_L = pair.GetCtrlComponent<HpCtrl>("HP_L");
        HP_R = pair.GetCtrlComponent<HpCtrl>("HP_R");
        Hero_L = pair.GetCtrl("Hero_L");
        Hero_R = pair.GetCtrl("Hero_R");

        tfRHeroList = pair.GetCtrlComponent<Transform>("tfRHeroList");

        btnSkip = pair.GetCtrlComponent<Button>("btnSkip");
        btnSkip.onClick.AddListener(OnBtnSkipClick);

        InitPos_L = Hero_L.transform.localPosition;
        // The right side moves as one group, so the list container's position is saved rather than
        // a single hero's.
        InitPos_R = tfRHeroList.localPosition;
    }

    void Start()
    {

    }
    void Update()
    {
        if (fighting)
        {
            // At most one step runs per frame; leftover time carries over to later frames.
            timer += Time.deltaTime;
            if (timer >= 0.1f)
            {
                timer -= 0.1f;
                if (delta == 0)
                {
                    EndFight();
                }
                else
                {
                    // The side with the smaller starting total is hit first. If ChangeHp returns
                    // true the fight ends; otherwise the other side loses the same amount.
                    // Example: left 300 and right 200 give delta 6, so each step takes 6 from
                    // both, and the right bar empties on the 34th step.
                    if (curHP_L > curHP_R)
                    {
                        if (HP_R.ChangeHp(delta * -1))
                        {
                            EndFight();
                        }
                        else
                        {
                            HP_L.ChangeHp(delta * -1);
                        }
                    }
                    else if (curHP_L < curHP_R)
                    {
                        if (HP_L.ChangeHp(delta * -1))
                        {
                            EndFight();
                        }
                        else
                        {
                            HP_R.ChangeHp(delta * -1);
                        }
                    }
                    else
                    {
                        // Equal totals: left is hit first, and when it empties right takes the
                        // same final hit, so both bars end together.
                        if (HP_L.ChangeHp(delta * -1))
                        {
                            HP_R.ChangeHp(delta * -1);
                            EndFight();
                        }
                        else
                        {
                            HP_R.ChangeHp(delta * -1);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Only LHero[0] is used for the left side, while every right hero adds its nl to one shared
    /// bar. Silence runs before the old right views are cleared, and fighting is turned off so
    /// Update stops during the rebuild.
    /// </summary>
    public void SetData(List<Dbase> LHero, List<Dbase> RHero, System.Action OnDone, int cid, int stage)
    {
        Silence();
        fighting = false;
        DoneEvent = OnDone;
        
        GameObjectUtil.ClearChildren(tfRHeroList);
        int id;
        int level;
        int hp;
        int addhp;
        NeiliInfo pNLInfo;
        NeiliInfo hNLInfo;
        List<GameObject> gmLst = new List<GameObject>();
        Dbase heroDb = LHero[0];
        id = heroDb.QueryInt("id");
        level = heroDb.QueryInt("lvl");
        hp = heroDb.QueryInt("nl");
        curHP_L = hp;
        HP_L.SetData(hp, hp);
        SetHeroData(id, level, false, Hero_L);
        int RHPVal = 0;
        for (int i = 0; i < RHero.Count; i++)
        {
            heroDb = RHero[i];
            id = heroDb.QueryInt("id");
            level = heroDb.QueryInt("lvl");
            addhp = heroDb.QueryInt("nl");
            RHPVal += addhp;
            GameObject go = GameObjectUtil.CreateItem(Hero_R, tfRHeroList);
            SetHeroData(id, level, true, go);
            gmLst.Add(go);
        }
        curHP_R = RHPVal;
        HP_R.SetData(RHPVal, RHPVal);
        // BeginFight reads curHP_L and curHP_R, so both must be set before this call.
        BeginFight();

       
        this.cid= cid;
        this.stage = stage;
        ShowProgress();

        pNLInfo = ConfigMgr.Instance.GetNeiliInfo( PlayerMgr.Instance.Player.Profile.NeiliID);
        hNLInfo = ConfigHelper.GetNeiliInfoByVal(RHPVal);

        int pNLLevel = ConfigHelper.GetNeiliLevelLst().IndexOf(pNLInfo.level_id);
        int hNLLevel = ConfigHelper.GetNeiliLevelLst().IndexOf(hNLInfo.level_id);
        // A side keeps full size when its level index is at least the other's. Otherwise it
        // shrinks to 0.6 for a gap of 1 and to 0.4 for a gap of 2 or more. Example: player index 3
        // and group index 5 give 0.4 for the player and 1 for the group.
        float pscale = (pNLLevel - hNLLevel) >= 0 ? 1 : ((hNLLevel - pNLLevel) >= 2 ? 0.4f : 0.6f);
        float hscale = (hNLLevel - pNLLevel) >= 0 ? 1 : ((pNLLevel - hNLLevel) >= 2 ? 0.4f : 0.6f);
        
        Hero_L.transform.Find("neili").GetComponent<Text>().text = ConfigHelper.GetNeiliDesc(pNLInfo);        
        Hero_L.transform.localScale = new Vector3(pscale, pscale, pscale);        
        foreach (var item in gmLst)
        {
            // Every right view shows the description for the group total, not for its own nl.
            item.transform.Find("neili").GetComponent<Text>().text = ConfigHelper.GetNeiliDesc(ConfigHelper.GetNeiliInfoByVal(RHPVal));
            item.transform.localScale = new Vector3(hscale, hscale, hscale);
        }
    }

    void SetHeroData(int id, int level, bool isnpc, GameObject goHero)
    {
        Text txtName = goHero.transform.Find("Name").GetComponent<Text>();
        Text txtNeiLi = goHero.transform.Find("neili").GetComponent<Text>();
        if (isnpc)
        {
            // Right views show an npc by id with its config name. The left view shows the player's
            // hero at its level, with the player's nickname.
            goHero.transform.Find("HeroItem").GetComponent<HeroItemCtrl>().SetNpc_Tmp(id);
            txtName.text = ConfigHelper.GetHeroName(id, isnpc);            
        } else {
            goHero.transform.Find("HeroItem").GetComponent<HeroItemCtrl>().SetHero_Tmp(id, level);
            txtName.text = Player.Instance.NickName;
        }   
    }

    void Enter()
    {
        Hero_L.gameObject.SetActive(true);
        tfRHeroList.gameObject.SetActive(true);
        Hero_L.GetComponent<TweenPosition>().RePlay(true);
        tfRHeroList.GetComponent<TweenPosition>().RePlay(true);
    }

    void Shake()
    {
        Hero_L.transform.Find("HeroItem").GetComponent<TweenRotation>().RePlay(true);
        for (int i = 0; i < tfRHeroList.childCount; i++)
        {
            tfRHeroList.GetChild(i).Find("HeroItem").GetComponent<TweenRotation>().RePlay(true);
        }
    }
    void GetOut()
    {
        // Only a side whose bar emptied slides out, by reversing its entry tween. Both sides leave
        // after an equal-total fight.
        if (HP_L.isDie)
        {
            Hero_L.GetComponent<TweenPosition>().PlayReverse();
        }
        if (HP_R.isDie)
        {
            tfRHeroList.GetComponent<TweenPosition>().PlayReverse();
        }
    }
    /// <summary>
    /// Restores both sides to their saved positions and stops and zeroes the shake rotation. It
    /// runs before a new fight and again before the exit.
    /// </summary>
    void Silence()
    {
        Hero_L.transform.localPosition = InitPos_L;
        Hero_L.transform.Find("HeroItem").localRotation = Quaternion.Euler(0, 0, 0);
        Hero_L.transform.Find("HeroItem").GetComponent<TweenRotation>().enabled = false;

        tfRHeroList.localPosition = InitPos_R;
        for (int i = 0; i < tfRHeroList.childCount; i++)
        {
            tfRHeroList.GetChild(i).Find("HeroItem").localRotation = Quaternion.Euler(0, 0, 0);
            tfRHeroList.GetChild(i).Find("HeroItem").GetComponent<TweenRotation>().enabled = false;
        }
    }
    void BeginFight()
    {
        if (curHP_L >= curHP_R)
        {
            // delta is Ratio times the smaller total, truncated, with a minimum of 1. For example,
            // totals 20 and 500 give 0.6, which is raised to 1.
            delta = (int)(curHP_R * Ratio);
        }
        else
        {
            delta = (int)(curHP_L * Ratio);
        }
        if (delta < 1)
            delta = 1;
        timer = 0;
        // Both sides stay hidden until Enter shows them after the first delay.
        Hero_L.gameObject.SetActive(false);
        tfRHeroList.gameObject.SetActive(false);
        StartCoroutine(DelayBegin());
    }
    void EndFight()
    {
        fighting = false;       
        StartCoroutine(DelayEnd());
    }

    private IEnumerator DelayBegin()
    {
        // Waits 0.1 s before the entry and 1.2 s for the entry tween; then the shake starts and
        // Update begins draining.
        yield return new WaitForSeconds(0.1f);
        Enter();
        yield return new WaitForSeconds(1.2f);
        Shake();
        fighting = true;
    }
    private IEnumerator DelayEnd()
    {
        // The dialog hides itself about 1.3 s after the last step, then calls DoneEvent.
        yield return new WaitForSeconds(0.1f);
        Silence();
        GetOut();
        yield return new WaitForSeconds(1.2f);
        gameObject.SetActive(false);
        if (DoneEvent != null)
            DoneEvent();
    }

    void OnBtnSkipClick()
    {
        // Skip does nothing unless FuncActivateMgr reports function 1017 as active.
        if (!FuncActivateMgr.Instance.CheckFuncActive(1017))
            return;

        fighting = false;
        // Stopping DelayBegin or DelayEnd here keeps them from showing the fight again or calling
        // DoneEvent a second time.
        StopAllCoroutines();
        gameObject.SetActive(false);
        if (DoneEvent != null)
            DoneEvent();
    }

    void ShowProgress()
    {
        // The progress item is loaded on the first fight and reused after that.
        if (goProgress == null)
        {
            goProgress = DlgMgr.Instance.LoadDlg("Ctrl/ProgressItem", transform).GetComponent<ProgressItemCtrl>();
        }
        List<int> lvlLst = ConfigHelper.GetCellLevels(cid);

        // index is the stage's position in cid's level list. It is -1 when the stage is absent,
        // and that value is passed on unchanged.
        int index = lvlLst.IndexOf(stage);

        goProgress.SetData(lvlLst.Count, index);
    }
}
