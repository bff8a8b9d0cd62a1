/*
 * Shows up to three heroes for one side of a battle: the active hero sits in the main slot and the
 * others sit in two sub slots. Init creates one HeroCtrl per hero record, in slot order. SetData
 * rotates the previous active hero to the back and re-parents every view to match. Each Do method
 * pairs the timed act from CNode with a call on the active HeroCtrl, and both receive the same
 * onComplete. Start reads the act durations from the HeroItem template.
 */
using System;
using System.Collections.Generic;
using Game.Config;
using Swift.Lib;
using UnityEngine;

public class CHeroNode : CNode
{
    /// <summary>
    /// Hero indices in display order; position i is parented to heroContents[i], so position 0 is
    /// the main slot.
    /// </summary>
    List<int> heroOrders = new List<int>();
    /// <summary>
    /// Keyed by the index each hero had in Init's list; keys stay fixed while heroOrders is
    /// reshuffled.
    /// </summary>
    Dictionary<int, HeroCtrl> heroCtrls = new Dictionary<int, HeroCtrl>();

    GameObject heroItemOb;
    Transform[] heroContents;
    int curOrder = 0;
    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        heroItemOb = pair.GetCtrl("HeroItem");
        // Three slots only, and Init places hero i in heroContents[i], so Init expects at most
        // three heroes.
        heroContents = new Transform[3];
        heroContents[0] = pair.GetCtrlComponent<Transform>("MainPos");
        heroContents[1] = pair.GetCtrlComponent<Transform>("SubPos1");
        heroContents[2] = pair.GetCtrlComponent<Transform>("SubPos2");
    }
    protected override void Start()
    {
        // The template is hidden so only its clones appear. Its HeroCtrl timings set how long each
        // act waits before calling back.
        heroItemOb.SetActive(false);
        HeroCtrl ctrl = heroItemOb.GetComponent<HeroCtrl>();
        if (null != ctrl)
        {
            CAct act = null;
            act = new CAct(ctrl.EnterTime);
            actDic.Add((int)HeroActType.Enter, act);
            act = new CAct(ctrl.AttackTime);
            actDic.Add((int)HeroActType.Attack, act);
            act = new CAct(ctrl.InhurtTime);
            actDic.Add((int)HeroActType.Inhurt, act);
            act = new CAct(ctrl.HealTime);
            actDic.Add((int)HeroActType.Heal, act);
        }
    }

    public override void Init(params object[] args)
    {
        curOrder = 0;  
        List<Dbase> heroDbLst = (List<Dbase>)args[0];
        bool isnpc = (bool)args[1];
        float scale = (float)args[2];
        int camp = (int)args[3];

        // The neili id is read from the first hero only, yet it is applied to every created view.
        int neiliId = heroDbLst[0].QueryInt("nlid");
        for (int i = 0; i < heroDbLst.Count; i++)
        {
            heroOrders.Add(i);
            Dbase heroDb = heroDbLst[i];            
            GameObject go = GameObjectUtil.CreateItem(heroItemOb, heroContents[i]);
            HeroCtrl ctrl = go.GetComponent<HeroCtrl>();
            heroCtrls.Add(i, ctrl);
            int id = heroDb.QueryInt("id");
            int level = heroDb.QueryInt("lvl");            
            string name = heroDb.QueryString("name");
            ctrl.SetData(id, i + 1, level, isnpc,camp, name);
            ctrl.SetNeili(neiliId,scale);

            // Only the hero in the main slot shows its name.
            ctrl.ShowName(i == 0);
        }
    }
    public override void SetData(params object[] args)
    {
        int index = (int)args[0];
        // Example: heroOrders [0,1,2], curOrder 0, index 1. Hero 0 is set dead and moved to the
        // end, giving [1,2,0], and curOrder becomes 1. The loop then puts hero 1 in MainPos, hero
        // 2 in SubPos1 and hero 0 in SubPos2. If index equals curOrder, the views are only
        // re-parented.
        if (index != curOrder)
        {
            heroCtrls[curOrder].SetDie();
            heroOrders.Remove(curOrder);
            heroOrders.Add(curOrder);
            curOrder = index;
        }
        for (int i = 0; i < heroOrders.Count; i++)
        {
            HeroCtrl ctrl = heroCtrls[heroOrders[i]];
            Transform tfCur = ctrl.Trans;
            tfCur.SetParent(heroContents[i]);
            GameObjectUtil.Normalize(tfCur);
            
            ctrl.ShowName(i == 0);
        }
    }

    /// <summary>
    /// Clears the act callback lists through the base class, then the bookkeeping, then the created
    /// views. curOrder is reset only by the next Init.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        heroOrders.Clear();
        heroCtrls.Clear();
        foreach (var item in heroContents)
        {
            GameObjectUtil.ClearChildren(item);
        }
    }    
    public void DoEnter(Action onComplete)
    {
        DoAct((int)HeroActType.Enter, onComplete);
        heroCtrls[curOrder].Enter(onComplete);
    }
    public void DoAttack(Action onComplete)
    {
        DoAct((int)HeroActType.Attack, onComplete);
        heroCtrls[curOrder].DoAttack(onComplete);
    }
    public void DoHeal(Action onComplete,int val)
    {
        DoAct((int)HeroActType.Heal, onComplete);
        heroCtrls[curOrder].GetHeal(val, onComplete);
    }
    public void DoHurt(Action onComplete,int dmg)
    {
        DoAct((int)HeroActType.Inhurt, onComplete);
        heroCtrls[curOrder].GetHurt(dmg,onComplete);
    }

    public void SetCurHeroDie()
    {
        heroCtrls[curOrder].SetDie();
    }
}
