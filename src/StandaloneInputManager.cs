/*
 * A global front end that edits the input switches of a StandaloneInputModuleEx: one shared
 * CommonSwitch, plus a per-object flag for every GameObject registered with AddListener. Init must
 * be called first, because every other method that gets past its argument checks reads
 * inputModule. The group and single-object methods rewrite every registered flag at once, so each
 * call replaces the previous arrangement rather than adding to it.
 */
using Swift;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class StandaloneInputManager
{
    public static StandaloneInputManager Instance = new StandaloneInputManager();

    private StandaloneInputModuleEx inputModule;

    public void Init(StandaloneInputModuleEx inputModule)
    {
        this.inputModule = inputModule;
    }

    public void AddListener(GameObject go)
    {
        if (null == go)
        {
            return;
        }

        // The list keeps registration order and membership, and the dictionary holds the on or off
        // flag. A new object starts enabled whatever the current state.
        if (!inputModule.SpecialSwitchLst.Contains(go))
        {
            inputModule.SpecialSwitchLst.Add(go);
            inputModule.SpecialSwitchDic[go] = true;
        }
    }
    
    public void RemoveListener(GameObject go)
    {
        if (null == go)
        {
            return;
        }

        if (inputModule.SpecialSwitchLst.Contains(go))
        {
            inputModule.SpecialSwitchLst.Remove(go);
            inputModule.SpecialSwitchDic.Remove(go);
        }
    }

    public void Enable_All()
    {
        inputModule.CommonSwitch = true;
        for (int i = 0; i < inputModule.SpecialSwitchLst.Count; i++)
        {
            var go = inputModule.SpecialSwitchLst[i];
            inputModule.SpecialSwitchDic[go] = true;            
        }
    }

    public void Disable_All()
    {
        inputModule.CommonSwitch = false;
        for (int i = 0; i < inputModule.SpecialSwitchLst.Count; i++)
        {
            var go = inputModule.SpecialSwitchLst[i];
            inputModule.SpecialSwitchDic[go] = false;
        }
    }

    public void Enable_Group(List<GameObject> lst)
    {
        // A null or empty list returns with nothing changed, rather than disabling everything.
        if (null == lst || lst.Count == 0)
        {
            return;
        }

        inputModule.CommonSwitch = false;
        for (int i = 0; i < inputModule.SpecialSwitchLst.Count; i++)
        {
            var go = inputModule.SpecialSwitchLst[i];
            // E.g. registered [A, B, C] and lst [B, D] give A off, B on and C off; D is ignored
            // because it was never registered.
            bool sw = lst.Contains(go);
            inputModule.SpecialSwitchDic[go] = sw;
        }
    }

    public void Disable_Group(List<GameObject> lst)
    {
        if (null == lst || lst.Count == 0)
        {
            return;
        }

        inputModule.CommonSwitch = false;
        for (int i = 0; i < inputModule.SpecialSwitchLst.Count; i++)
        {
            var go = inputModule.SpecialSwitchLst[i];
            bool sw = ! lst.Contains(go);
            inputModule.SpecialSwitchDic[go] = sw;
        }
    }

    public void Enable_OnlyOne(GameObject go)
    {
        if (null == go)
        {
            return;
        }

        inputModule.CommonSwitch = false;
        for (int i = 0; i < inputModule.SpecialSwitchLst.Count; i++)
        {
            var sel = (go == inputModule.SpecialSwitchLst[i]);
            inputModule.SpecialSwitchDic[inputModule.SpecialSwitchLst[i]] = sel;
        }
    }

    public void Disable_OnlyOne(GameObject go)
    {
        if (null == go)
        {
            return;
        }

        // Unlike Enable_OnlyOne, this turns CommonSwitch on, so only the given object's flag is
        // off.
        inputModule.CommonSwitch = true;
        for (int i = 0; i < inputModule.SpecialSwitchLst.Count; i++)
        {
            var sel = (go != inputModule.SpecialSwitchLst[i]);
            inputModule.SpecialSwitchDic[inputModule.SpecialSwitchLst[i]] = sel;
        }
    }



}
