/*
 * Runs one hero slot in the battle view. Awake caches three TweenPosition components by index and
 * the child controls found through UICtrlPair. SetData or SetNeili creates the BatHeroItem
 * portrait once under heroPoint, then reuses it. Enter, DoAttack, GetHeal and GetHurt replay the
 * matching tweens. The time properties report how long each tween takes, so callers know how long
 * to wait.
 */
using Swift;
using System;
using UnityEngine;
using UnityEngine.UI;

public class HeroCtrl : MonoBehaviour
{
    public Transform Trans;
    /// <summary>
    /// Total run time of the enter tween, its delay included; for example, a duration of 0.3 and a
    /// delay of 0.1 give 0.4 seconds.
    /// </summary>
    public float EnterTime
    {
        get
        {
            return enterTp.duration + enterTp.delay;
        }
    }
    public float AttackTime
    {
        get
        {
            return attackTp.duration + attackTp.delay;
        }
    }
    public float InhurtTime
    {
        get
        {
            return inHurtTp.duration + inHurtTp.delay;
        }
    }
    /// <summary>
    /// Reads the damage-text tween, because heal and hurt both show their number through that same
    /// popup.
    /// </summary>
    public float HealTime
    {
        get
        {
            return dmgTxtTp.duration+dmgTxtTp.delay;
        }
    }

    Color healCol = Color.green;
    Color hurtCol = Color.red;
    void Awake()
    {
        Trans = this.transform;

        // The indices assume the enter, attack and hurt tweens are attached in that order, and
        // that there are at least three of them.
        var tps = GetComponents<TweenPosition>();
        this.enterTp = tps[0];
        this.attackTp = tps[1];
        this.inHurtTp = tps[2];
        var ui = GetComponent<UICtrlPair>();
        loseOb = ui.GetCtrl("LoseOb");

        enterTa = ui.GetCtrlComponent<TweenAlpha>("EnterMask");
        inHurtTa = ui.GetCtrlComponent<TweenAlpha>("InHurtMask");

        dmgTxt = ui.GetCtrlComponent<Text>("DmgTxt");
        dmgTxtTa = ui.GetCtrlComponent<TweenAlpha>("DmgTxt");
        dmgTxtTp = ui.GetCtrlComponent<TweenPosition>("DmgTxt");

        orderTxt = ui.GetCtrlComponent<Text>("OrderTxt");

        heroPoint = ui.GetCtrlComponent<Transform>("HeroPoint");
        // Loaded once here and only instantiated later, on the first SetData or SetNeili call.
        this.heroPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/BatHeroItem");

    }


    GameObject heroPrefab;
    Transform heroPoint;
    /// <summary>
    /// Null until SetData or SetNeili first runs; every later call reuses the same instance.
    /// </summary>
    BatHeroItemCtrl heroCtrl;

    GameObject loseOb;


    TweenPosition enterTp;
    TweenAlpha enterTa;
    TweenPosition attackTp;
    TweenPosition inHurtTp;
    TweenAlpha inHurtTa;
    Text dmgTxt;
    TweenPosition dmgTxtTp;
    TweenAlpha dmgTxtTa;
    Text orderTxt;
    int heroId;
    int order;


    public void SetData(int id, int order, int level, bool isNpc, int camp, string name)
    {
        if (heroCtrl == null)
        {
            var go = GameObjectUtil.CreateItem(heroPrefab, heroPoint);
            // Becomes the first sibling so it is drawn beneath the other children of heroPoint,
            // such as the masks and the damage text.
            go.transform.SetAsFirstSibling();
            heroCtrl = go.GetComponent<BatHeroItemCtrl>();
        }
        heroCtrl.SetActor(id, order, level,isNpc,camp,name);
        // Hides the lose marker, so a slot reused after SetDie shows as alive again.
        loseOb.SetActive(false);
    }

    public void SetNeili(int nlID, float scale)
    {
        // Repeats the lazy creation from SetData, so SetNeili also works when it is called first.
        if (heroCtrl == null)
        {
            var go = GameObjectUtil.CreateItem(heroPrefab, heroPoint);
            go.transform.SetAsFirstSibling();
            heroCtrl = go.GetComponent<BatHeroItemCtrl>();
        }
        heroCtrl.SetNeili(nlID, scale);
    }

    /// <summary>
    /// heroCtrl only exists once SetData or SetNeili has run, so one of them must be called first.
    /// </summary>
    public void ShowName(bool show) {
        this.heroCtrl.ShowName(show);
    }

    public void Enter(Action onComplete)
    {
        enterTp.RePlay();
        enterTa.RePlay();
    }
    public void DoAttack(Action onComplete)
    {
        attackTp.RePlay();
    }
    public void GetHeal(int val, Action onCpmplete)
    {
        // A heal is shown in green with its value as given, for example 40 shows "40".
        dmgTxt.color = healCol;
        dmgTxt.text = val.ToString();
        dmgTxtTa.RePlay();
        dmgTxtTp.RePlay();
    }
    public void GetHurt(int dmg,Action onComplete)
    {
        dmgTxt.color = hurtCol;
        // The value is negated, so a damage of 25 shows "-25" in red.
        dmgTxt.text = (-dmg).ToString();
        dmgTxtTa.RePlay();
        dmgTxtTp.RePlay();

        // Besides the number popup, a hurt also replays the position tween and the alpha mask on
        // the hero.
        inHurtTp.RePlay();
        inHurtTa.RePlay();
    }
    /// <summary>
    /// The lose marker stays visible until a later SetData call hides it.
    /// </summary>
    public void SetDie()
    {
        loseOb.SetActive(true);
    }
}
