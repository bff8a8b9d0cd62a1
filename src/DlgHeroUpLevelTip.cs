/*
 * Shows a hero's score and six stats before and after the latest level-up, side by side. SetData
 * looks the hero up by token. It derives each old value from level - 1 and each new value from the
 * current level, and SetNum writes both rounded to integers. Clicking the background hides the
 * panel.
 */
using Game.Config;
using DraroTia;
using DraroTia.Business;
using UnityEngine;
using UnityEngine.UI;

public class DlgHeroUpLevelTip : MonoBehaviour
{
    private GameObject goScore;
    private GameObject goHP;
    private GameObject goAttack;
    private GameObject goDefend;
    private GameObject goAgi;
    private GameObject goStr;
    private GameObject goMag;
    private Button btnBg;

    void Awake()
    {
        UICtrlPair ucp = GetComponent<UICtrlPair>();

        goScore = ucp.GetCtrl("score");
        goHP = ucp.GetCtrl("hp");
        goAttack = ucp.GetCtrl("attack");
        goDefend = ucp.GetCtrl("defend");
        goAgi = ucp.GetCtrl("agi");
        goStr = ucp.GetCtrl("str");
        goMag = ucp.GetCtrl("mag");
        btnBg = ucp.GetCtrlComponent<Button>("bg");
        btnBg.onClick.AddListener(OnBtnBg);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetData(string token)
    {
        // Any exception in here, such as a failed hero or grade lookup, is swallowed, and rows not
        // yet written keep their previous text.
        try
        {
            Hero hero = (Hero)PlayerMgr.Instance.Player.HeroMgr.Query(token);

            int score = bnCommonHelper.ForceScoreCalc(hero);
            // The old score is the current score minus the score delta for level - 1.
            int add_fs = bnCommonHelper.ForceScoreDeltaCalc(hero.hInfo, hero.Level - 1);
            SetNum(goScore, score - add_fs, score);

            HeroInfo hInfo = hero.hInfo;
            HeroGradeInfo grade = ConfigMgr.Instance.GetHeroGradeInfo(hero.Level);
            HeroGradeInfo last_grade = ConfigMgr.Instance.GetHeroGradeInfo(hero.Level - 1);

            // Each stat is init + grow * grow_ratio of the grade for that level. E.g. hp_init 100
            // and hp_grow 10 with ratios 2 and 3 give 120 before and 130 after.
            float pre_value = hInfo.hp_init + hInfo.hp_grow * last_grade.grow_ratio;
            float next_value = hInfo.hp_init + hInfo.hp_grow * grade.grow_ratio;
            SetNum(goHP, pre_value, next_value);

            pre_value = hInfo.attack_init + hInfo.attack_grow * last_grade.grow_ratio;
            next_value = hInfo.attack_init + hInfo.attack_grow * grade.grow_ratio;
            SetNum(goAttack, pre_value, next_value);

            pre_value = hInfo.defend_init + hInfo.defend_grow * last_grade.grow_ratio;
            next_value = hInfo.defend_init + hInfo.defend_grow * grade.grow_ratio;
            SetNum(goDefend, pre_value, next_value);

            pre_value = hInfo.agi_init + hInfo.agi_grow * last_grade.grow_ratio;
            next_value = hInfo.agi_init + hInfo.agi_grow * grade.grow_ratio;
            SetNum(goAgi, pre_value, next_value);

            pre_value = hInfo.str_init + hInfo.str_grow * last_grade.grow_ratio;
            next_value = hInfo.str_init + hInfo.str_grow * grade.grow_ratio;
            SetNum(goStr, pre_value, next_value);

            pre_value = hInfo.mag_init + hInfo.mag_grow * last_grade.grow_ratio;
            next_value = hInfo.mag_init + hInfo.mag_grow * grade.grow_ratio;
            SetNum(goMag, pre_value, next_value);
        }
        catch
        { }
    }

    private void SetNum(GameObject go, float pre, float next)
    {
        Text txtpre = go.transform.Find("Oldtxt").GetComponent<Text>();
        Text txtnext = go.transform.Find("Nowtxt").GetComponent<Text>();

        // Math.Round rounds halves to even by default, so 2.5 shows as 2 and 3.5 as 4.
        txtpre.text = ((int)System.Math.Round(pre)).ToString();
        txtnext.text = ((int)System.Math.Round(next)).ToString();
    }

    private void OnBtnBg()
    {
        // The panel is hidden, not destroyed, so it can be shown again and filled by SetData.
        this.gameObject.SetActive(false);
    }
}
