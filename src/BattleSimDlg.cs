/*
 * Lets the user type stats for one of two battle hero records and writes them into that record.
 * Awake looks up every input field, toggle and button by name through the attached UICtrlPair. It
 * wires the toggles to the shared state field, which picks the record that later calls use: A when
 * state is 0, B when it is 1. OnBtnSave parses each field into that record, derives the combo
 * chances from the skill ids, and builds a skill object for each positive skill id. Cancel only
 * hides the dialog.
 */
using DraroTia.Battle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BattleSimDlg : MonoBehaviour
{
    InputField ifQX, ifML, ifMLJJ, ifXG, ifGJ, ifHX, ifMZ, ifBing, ifDian, ifHuo, ifFY, ifSB, ifGD, ifHXKX, ifBingKX, ifDianKX, ifHuoKX, ifE1, ifE2, ifE3, ifE4, ifE5, ifE6, ifE7, ifE8, ifS1, ifS2, ifS3;

    Toggle tgPlayer, tgNPC;

    Button btnSave, btnClear, btnCancel, btnBattle;

    /// <summary>
    /// Two separate records, constructed with 0 and 1. Only the one chosen by state is written on
    /// save, so switching the toggle keeps both sets of entered values.
    /// </summary>
    BattleHeroData A = new BattleHeroData(0);
    BattleHeroData B = new BattleHeroData(1);


    int state;  //0 player,1 enemy

    void Awake()
    {
        UICtrlPair uicp = GetComponent<UICtrlPair>();
        ifQX = uicp.GetCtrlComponent<InputField>("ifQX");
        ifML = uicp.GetCtrlComponent<InputField>("ifML");
        ifMLJJ = uicp.GetCtrlComponent<InputField>("ifMLJJ");
        ifXG = uicp.GetCtrlComponent<InputField>("ifXG");
        ifGJ = uicp.GetCtrlComponent<InputField>("ifGJ");
        ifHX = uicp.GetCtrlComponent<InputField>("ifHX");
        ifMZ = uicp.GetCtrlComponent<InputField>("ifMZ");
        ifBing = uicp.GetCtrlComponent<InputField>("ifBing");
        ifDian = uicp.GetCtrlComponent<InputField>("ifDian");
        ifHuo = uicp.GetCtrlComponent<InputField>("ifHuo");
        ifFY = uicp.GetCtrlComponent<InputField>("ifFY");
        ifSB = uicp.GetCtrlComponent<InputField>("ifSB");
        ifGD = uicp.GetCtrlComponent<InputField>("ifGD");
        ifHXKX = uicp.GetCtrlComponent<InputField>("ifHXKX");
        ifBingKX = uicp.GetCtrlComponent<InputField>("ifBingKX");
        ifDianKX = uicp.GetCtrlComponent<InputField>("ifDianKX");
        ifHuoKX = uicp.GetCtrlComponent<InputField>("ifHuoKX");
        ifE1 = uicp.GetCtrlComponent<InputField>("ifE1");
        ifE2 = uicp.GetCtrlComponent<InputField>("ifE2");
        ifE3 = uicp.GetCtrlComponent<InputField>("ifE3");
        ifE4 = uicp.GetCtrlComponent<InputField>("ifE4");
        ifE5 = uicp.GetCtrlComponent<InputField>("ifE5");
        ifE6 = uicp.GetCtrlComponent<InputField>("ifE6");
        ifE7 = uicp.GetCtrlComponent<InputField>("ifE7");
        ifE8 = uicp.GetCtrlComponent<InputField>("ifE8");
        ifS1 = uicp.GetCtrlComponent<InputField>("ifS1");
        ifS2 = uicp.GetCtrlComponent<InputField>("ifS2");
        ifS3 = uicp.GetCtrlComponent<InputField>("ifS3");

        tgPlayer = uicp.GetCtrlComponent<Toggle>("tgPlayer");
        tgNPC = uicp.GetCtrlComponent<Toggle>("tgNPC");
        // Only a toggle being switched on changes state, and off events are ignored. So state
        // follows whichever toggle was last turned on, starting at 0.
        tgPlayer.onValueChanged.AddListener((bool isOn) => {
            if (isOn) state = 0;
        });
        tgNPC.onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn) state = 1;
        });

        btnSave = uicp.GetCtrlComponent<Button>("btnSave");
        btnCancel = uicp.GetCtrlComponent<Button>("btnCancel");
        btnSave.onClick.AddListener(OnBtnSave);
        btnCancel.onClick.AddListener(() => gameObject.SetActive(false));
    }

    void ShowInfo()
    {
        BattleHeroData data = state == 0 ? A : B;
        ifQX.text = data.totalhp.ToString();

    }

    void OnBtnSave()
    {
        BattleHeroData data = state == 0 ? A : B;

        // When the text is empty or not a whole number, TryParse writes 0 to the out field. A
        // blank box therefore saves 0 instead of keeping the old value. Copying hp into totalhp
        // makes the two match right after a save.
        int.TryParse(ifQX.text, out data.hp);
        data.totalhp = data.hp;
        int.TryParse(ifGJ.text, out data.attack);
        int.TryParse(ifFY.text, out data.defend);
        int.TryParse(ifBing.text, out data.agi);
        int.TryParse(ifDian.text, out data.str);
        int.TryParse(ifHuo.text, out data.mag);
        int.TryParse(ifML.text, out data.neili);
        int.TryParse(ifMLJJ.text, out data.neiliid);
        int.TryParse(ifXG.text, out data.quick);
        int.TryParse(ifMZ.text, out data.hit);
        int.TryParse(ifSB.text, out data.dodge);
        int.TryParse(ifGD.text, out data.block);
        int.TryParse(ifHX.text, out data.ctc);
        int.TryParse(ifHXKX.text, out data.ctcp);
        int.TryParse(ifBingKX.text, out data.weapon_resistance);
        int.TryParse(ifDianKX.text, out data.surgery_resistance);
        int.TryParse(ifHuoKX.text, out data.magic_resistance);
        int.TryParse(ifS1.text, out data.skillid_1);
        int.TryParse(ifS2.text, out data.skillid_2);
        int.TryParse(ifS3.text, out data.skillid_3);
        // Combo chances come from adjacent slot pairs: slots 1 and 2 with factor 1, and slots 2
        // and 3 with factor 0.8. Both use only the parsed ids, before any skill object is built.
        data.skillcombo_2 = BattleCalc.CalcSkillProb(data.skillid_1, data.skillid_2, 1);
        data.skillcombo_3 = BattleCalc.CalcSkillProb(data.skillid_2, data.skillid_3, 0.8f);

        // A skill id of 0 or less leaves that slot's cost and skill object untouched, so values
        // from an earlier save stay. Otherwise the cost is taken from the slot's info vitality,
        // and SkillFactory builds the skill from its script and the id.
        if (data.skillid_1 > 0)
        {
            data.skillcost_1 = data.sInfo1.vitality;
            data.skill1 = SkillFactory.Instance.CreateSkill(data.sInfo1.script, data.skillid_1);
        }
        if (data.skillid_2 > 0)
        {
            data.skillcost_2 = data.sInfo2.vitality;
            data.skill2 = SkillFactory.Instance.CreateSkill(data.sInfo2.script, data.skillid_2);
        }
        if (data.skillid_3 > 0)
        {
            data.skillcost_3 = data.sInfo3.vitality;
            data.skill3 = SkillFactory.Instance.CreateSkill(data.sInfo3.script, data.skillid_3);
        }

    }

}
