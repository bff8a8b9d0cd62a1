using System;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Map
{
    /// <summary>
    /// Builds screens as their prefabs hold them, inactive so no script wakes early. N makes an
    /// object: a Type part is added as a component, a GameObject part (or array of them) becomes a child. D does the
    /// same and lists every child in a UICtrlPair under its name.
    /// </summary>
    static class Ui
    {
        public static GameObject N(string name, params object[] parts)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            foreach (object part in parts)
            {
                GameObject child = part as GameObject;
                if (part is GameObject[])
                    foreach (GameObject c in (GameObject[])part)
                    {
                        c.transform.SetParent(go.transform, false);
                        c.SetActive(true);
                    }
                else if (child != null)
                {
                    child.transform.SetParent(go.transform, false);
                    child.SetActive(true);
                }
                else
                {
                    go.AddComponent((Type)part);
                }
            }
            return go;
        }

        public static GameObject D(string name, params object[] parts)
        {
            GameObject go = N(name, parts);
            UICtrlPair pair = go.AddComponent<UICtrlPair>();
            pair.ctrls = new UICtrlPair.CtrlPair[go.transform.childCount];
            for (int i = 0; i < pair.ctrls.Length; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                pair.ctrls[i] = new UICtrlPair.CtrlPair { name = child.name, ctrl = child };
            }
            return go;
        }

        /// <summary>Names made into Text children (T) or Button children with a label (B).</summary>
        public static GameObject[] T(params string[] names)
        {
            return Array.ConvertAll(names, n => N(n, typeof(Text)));
        }

        public static GameObject[] B(params string[] names)
        {
            return Array.ConvertAll(names, n =>
            {
                GameObject go = N(n, typeof(Image), typeof(Button), N("Text", typeof(Text)));
                go.GetComponent<Button>().targetGraphic = go.GetComponent<Image>();
                return go;
            });
        }

        /// <summary>Places a screen at Prefabs/path, where DlgMgr loads it.</summary>
        public static void Put(string path, GameObject prefab)
        {
            Resources.Put("Prefabs/" + path, prefab);
        }

        public static T Get<T>(GameObject go, string ctrl) where T : Component
        {
            return go.GetComponent<UICtrlPair>().GetCtrlComponent<T>(ctrl);
        }

        public static void Click(GameObject go, string ctrl)
        {
            Get<Button>(go, ctrl).onClick.Invoke();
        }
    }
}
