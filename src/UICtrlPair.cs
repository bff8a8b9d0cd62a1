using System;
using UnityEngine;

/// <summary>
/// The named controls of a prefab, set in the inspector as name/object pairs; screens bind their
/// controls through it by name. A name the prefab does not hold gives null.
/// </summary>
public class UICtrlPair : MonoBehaviour
{
    [Serializable]
    public class CtrlPair
    {
        public string name;
        public GameObject ctrl;
    }

    public CtrlPair[] ctrls = new CtrlPair[0];

    public GameObject GetCtrl(string name)
    {
        foreach (CtrlPair pair in ctrls)
        {
            if (pair.name == name)
            {
                return pair.ctrl;
            }
        }
        return null;
    }

    public T GetCtrlComponent<T>(string name) where T : Component
    {
        GameObject go = GetCtrl(name);
        return go == null ? null : go.GetComponent<T>();
    }
}
