/*
 * Shows one camp's energy as a row of cells worth 100 points each, plus a count and a full
 * indicator. Init stores the map from hero id to energy capacity. SetData builds one cell per full
 * 100 of the current hero's capacity, then fills the cells. The public ChangeEnergy runs the
 * zero-length CAct with the caller's callback and then refills the cells, so BattleDlg can wait on
 * it like any other step action.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class EnergyActType
{
    public const int ChangeEnergy = 1;
}

public class CEnergyNode : CNode
{
    private GameObject energyItemOb;
    private GameObject goEnergy;
    private Transform energyContent;
    private List<EnergyCtrl> energyCtrls = new List<EnergyCtrl>();
    private Text txtEnergy;

    /// <summary>
    /// Hero id to energy capacity, as passed to Init.
    /// </summary>
    private Dictionary<int, int> energyDic = new Dictionary<int, int>();

    private int energyCnt = 0;

    void Awake()
    {
        UICtrlPair _ctrlPair = GetComponent<UICtrlPair>();
        energyItemOb = _ctrlPair.GetCtrl("EnergyItem");
        energyContent = _ctrlPair.GetCtrlComponent<Transform>("EnergyLst");
        txtEnergy = _ctrlPair.GetCtrlComponent<Text>("txtEnergy");
        goEnergy = _ctrlPair.GetCtrl("goEnergy");
    }

    protected override void Start()
    {
        CAct _act = new CAct(0.0f);
        actDic.Add(EnergyActType.ChangeEnergy, _act);
    }

    public override void Init(params object[] args)
    {
        // Only the reference is stored, so Clear empties the caller's dictionary as well.
        energyDic = (Dictionary<int, int>)args[0];
    }

    public override void SetData(params object[] args)
    {
        // Expects the hero id and the current energy as ints; a hero id missing from energyDic
        // throws KeyNotFoundException.
        int heroId = (int)args[0];
        int energy = (int)args[1];
        energyCtrls.Clear();
        GameObjectUtil.ClearChildren(energyContent);
        // Example: a capacity of 350 gives 3 cells.
        energyCnt = energyDic[heroId] / 100;
        for(int i = 0; i < energyCnt; i++)
        {
            GameObject _energyItem = GameObjectUtil.CreateItem(energyItemOb, energyContent);

            _energyItem.name = i.ToString();

            EnergyCtrl _energyCtrl = _energyItem.GetComponent<EnergyCtrl>();
            _energyCtrl.SetData(0.0f);
            energyCtrls.Add(_energyCtrl);
        }
        ChangeEnergy(energy);
    }

    public override void Clear()
    {
        base.Clear();
        energyDic.Clear();
        energyCtrls.Clear();
        GameObjectUtil.ClearChildren(energyContent);
    }

    public void ChangeEnergy(Action onComplete, params object[] args)
    {
        DoAct(EnergyActType.ChangeEnergy, onComplete);
        // The first argument must be an int, or the cast throws.
        int energy = (int)args[0];
        ChangeEnergy(energy);

    }

    private void ChangeEnergy(int energy)
    {
        // Example: 250 energy in 3 cells gives cells 0 and 1 full and cell 2 at 0.5. At 300 every
        // cell is full, because no cell has index 3.
        int _cnt = energy / 100;
        float _val = (energy % 100) * 1.0f / 100;
        for(int i = 0; i < energyCtrls.Count; i++)
        {
            if (i < _cnt)
                energyCtrls[i].SetData(1);
            else if (i == _cnt)
                energyCtrls[i].SetData(_val);
            else
                energyCtrls[i].SetData(0);
        }
        ShowEnergyImg(energy);
    }

    private void ShowEnergyImg(int energy)
    {
        int _cnt = energy / 100;
        // A battle with no energy, or a hero with no cells, hides the indicator.
        if (energy == 0 || energyCnt == 0)
        {
            txtEnergy.text = LanguageMgr.Instance.GetText("BattleDlg_1", "");
            goEnergy.SetActive(false);
        }
        else
        {
            if (txtEnergy != null) txtEnergy.text = _cnt + "";
            // The count shows whole cells, and the indicator appears only when energy fills every
            // cell.
            if (goEnergy != null) goEnergy.SetActive(energy >= energyCnt * 100);
        }
    }
}
