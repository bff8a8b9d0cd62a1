/*
 * Coordinates the display nodes for one side of a battle. InitHero turns the hero records into
 * per-index skill lists, combo values and energy limits, and passes them to the hero, skill and
 * energy nodes. SetData then pushes one state record to every node, keyed by the active hero
 * index, and Clear resets all five nodes. InitHero must run before SetData so that the index-keyed
 * data exists. The node references are public fields that this class never assigns.
 */
using System.Collections.Generic;
using Game.Config;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

public class CampCtrl : MonoBehaviour
{
    public CHeroNode HeroNode;
    public CSkillNode SkillNode;
    public CEnergyNode EnergyNode;
    public CBuffNode BuffNode;
    public CLifeNode LifeNode;
    public Text txtQuick;

    public List<int> HeroLst;

    void Awake()
    {
        // The click target is the parent of the quick-value text. The tip dialog is anchored to
        // the text itself.
        EventTriggerListener.Get(txtQuick.transform.parent.gameObject).onPointerClick.AddListener((d) =>
        {
            DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle, null).GetComponent<TipDlg>().SetData(LanguageMgr.Instance.GetText("CAMPCTRL_28", "先攻"), LanguageMgr.Instance.GetText("loot_type_desc_201",""), txtQuick.transform);
        });
    }

    public void InitHero(List<Dbase> heroDbLst, bool isNpc, int camp, float scale = 1f)
    {
        // HeroLst collects hero ids in input order. Every dictionary below is keyed by the
        // position in that order, not by id.
        HeroLst = new List<int>();
        Dictionary<int, List<int>> skillDic = new Dictionary<int, List<int>>();
        Dictionary<int, List<int>> skillCombolDic = new Dictionary<int, List<int>>();
        Dictionary<int, int> enengyLimitDic = new Dictionary<int, int>();
        for (int i = 0; i < heroDbLst.Count; i++)
        {
            Dbase heroDb = heroDbLst[i];
            HeroLst.Add(heroDb.QueryInt("id"));
            List<int> skillLst = new List<int>();
            int skillId = 0;
            // Reads s1 to s3 and skips zeros, so a hero with 5, 0, 7 gets the skill list [5,7].
            for (int j = 1; j < 4; j++)
            {
                if (((skillId = heroDb.QueryInt("s" + j.ToString())) != 0))
                    skillLst.Add(skillId);
            }
            skillDic[i] = skillLst;
            List<int> combolLst = new List<int>();
            // Both combo values are stored for every hero, whatever the number of skills.
            combolLst.Add(heroDb.QueryInt("combo12"));
            combolLst.Add(heroDb.QueryInt("combo23"));
            skillCombolDic[i] = combolLst;
            enengyLimitDic[i] = heroDb.QueryInt("s1_c");
        }
        // Argument order must match the receiver's casts: CHeroNode reads the list, then a bool,
        // then a float, then an int.
        HeroNode.Init(new object[] { heroDbLst, isNpc, scale, camp });
        SkillNode.Init(new object[] { skillDic, skillCombolDic, camp });        
        EnergyNode.Init(new object[] { enengyLimitDic });
    }      

    public void SetData(Dbase heroDb)
    {
        #region main skill
        // The same index is sent to the hero, skill and energy nodes, so it must be one of the
        // positions used in InitHero.
        int index = heroDb.QueryInt("index");        
        HeroNode.SetData(new object[] { index });
        
        int curHp = heroDb.QueryInt("curhp");
        int totalHp = heroDb.QueryInt("totalhp");
        this.LifeNode.SetData(new object[] { curHp, totalHp });
        SkillNode.SetData(new object[] { index });    

        int energy = heroDb.QueryInt("energy");
        EnergyNode.SetData(new object[] { index, energy });
        List<Dbase> buffDBLst = heroDb.QueryDbaseList("buff");
        BuffNode.SetData(new object[] { buffDBLst });

        // curqk is formatted into the localized BattleDlg_3 template.
        txtQuick.text = string.Format(LanguageMgr.Instance.GetText("BattleDlg_3",""), heroDb.QueryInt("curqk"));
        #endregion     
    }

    public void Clear()
    {
        HeroNode.Clear();
        SkillNode.Clear();
        EnergyNode.Clear();
        BuffNode.Clear();
        LifeNode.Clear();
    }
}
