using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tests.Shared
{
    /// <summary>
    /// Builds screens as their prefabs hold them. N makes an object from parts: a Type is added as
    /// a component, a GameObject becomes a child. D does the same and lists every child in a
    /// UICtrlPair under its name. Objects are built inactive, so no game script wakes before the
    /// screen is shown.
    /// </summary>
    static class Ui
    {
        static readonly System.Collections.Generic.HashSet<GameObject> hidden = new System.Collections.Generic.HashSet<GameObject>();

        /// <summary>
        /// Marks a part that the prefab holds hidden.
        /// </summary>
        public static GameObject Off(GameObject go)
        {
            hidden.Add(go);
            return go;
        }

        public static GameObject N(string name, params object[] parts)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            Add(go, parts);
            // As the editor does when a button goes on an image: the image is its graphic.
            Selectable sel = go.GetComponent<Selectable>();
            if (sel != null)
                sel.targetGraphic = go.GetComponent<Image>();
            return go;
        }

        /// <summary>
        /// Adds the parts; a list of parts (as Texts and Buttons give) adds each of them.
        /// </summary>
        static void Add(GameObject go, object[] parts)
        {
            foreach (object part in parts)
            {
                GameObject child = part as GameObject;
                if (child != null)
                {
                    child.transform.SetParent(go.transform, false);
                    child.SetActive(!hidden.Remove(child));
                }
                else if (part is object[])
                {
                    Add(go, (object[])part);
                }
                else
                {
                    go.AddComponent((Type)part);
                }
            }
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

        /// <summary>
        /// Lists nested controls in the screen's UICtrlPair too: name, path pairs.
        /// </summary>
        public static GameObject Name(GameObject go, params string[] namePaths)
        {
            UICtrlPair pair = go.GetComponent<UICtrlPair>();
            System.Collections.Generic.List<UICtrlPair.CtrlPair> ctrls = new System.Collections.Generic.List<UICtrlPair.CtrlPair>(pair.ctrls);
            for (int i = 0; i < namePaths.Length; i += 2)
                ctrls.Add(new UICtrlPair.CtrlPair { name = namePaths[i], ctrl = go.transform.Find(namePaths[i + 1]).gameObject });
            pair.ctrls = ctrls.ToArray();
            return go;
        }

        public static GameObject T(string name)
        {
            return N(name, typeof(Text));
        }

        public static GameObject I(string name)
        {
            return N(name, typeof(Image));
        }

        public static GameObject B(string name, params object[] parts)
        {
            GameObject go = N(name, parts);
            go.AddComponent<Image>();
            go.AddComponent<Button>().targetGraphic = go.GetComponent<Image>();
            return go;
        }

        /// <summary>Text children, one a name.</summary>
        public static GameObject[] Texts(params string[] names)
        {
            return Array.ConvertAll(names, T);
        }

        /// <summary>Buttons labelled by a Text child, one a name.</summary>
        public static GameObject[] Buttons(params string[] names)
        {
            return Array.ConvertAll(names, n => B(n, T("Text")));
        }

        /// <summary>
        /// Places the screen at its path under Prefabs/, where DlgMgr loads it.
        /// </summary>
        public static void Put(string path, GameObject prefab)
        {
            Resources.Put("Prefabs/" + path, prefab);
        }

        /// <summary>
        /// The named control of a live screen or list item.
        /// </summary>
        public static T Get<T>(GameObject go, string ctrl) where T : Component
        {
            return go.GetComponent<UICtrlPair>().GetCtrlComponent<T>(ctrl);
        }

        public static void Click(GameObject go, string ctrl)
        {
            Get<Button>(go, ctrl).onClick.Invoke();
        }

        /// <summary>
        /// A tap on an object that listens through EventTriggerListener; as in the engine, the
        /// tapped object is the event's pointerPress.
        /// </summary>
        public static void Tap(GameObject go)
        {
            EventTriggerListener.Get(go).onPointerClick.Invoke(new PointerEventData(null) { pointerPress = go });
        }
    }
}
