using System;
using UnityEngine;

namespace Tests.HeroScreens
{
    /// <summary>
    /// Builds screens as their prefabs hold them: an inactive root with a UICtrlPair whose named
    /// controls are children carrying the given components.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// spec is name, then a Type (a new child with that component), a Type[] (several) or a
        /// GameObject (placed as that child). The root component T is added last, so its Awake
        /// runs only on the live copies.
        /// </summary>
        public static GameObject Prefab<T>(params object[] spec) where T : Component
        {
            GameObject root = new GameObject(typeof(T).Name);
            root.SetActive(false);
            Pair(root, spec);
            root.AddComponent<T>();
            return root;
        }

        /// <summary>Adds a UICtrlPair to go holding the controls of spec (see Prefab).</summary>
        public static GameObject Pair(GameObject go, params object[] spec)
        {
            UICtrlPair pair = go.GetComponent<UICtrlPair>() ?? go.AddComponent<UICtrlPair>();
            var ctrls = new UICtrlPair.CtrlPair[spec.Length / 2];
            for (int i = 0; i < ctrls.Length; i++)
            {
                string name = (string)spec[2 * i];
                object what = spec[2 * i + 1];
                GameObject ctrl = what as GameObject;
                if (ctrl == null)
                    ctrl = Add(go.transform, name, what as Type[] ?? new[] { (Type)what });
                else
                    ctrl.transform.SetParent(go.transform, false);
                ctrls[i] = new UICtrlPair.CtrlPair { name = name, ctrl = ctrl };
            }
            pair.ctrls = ctrls;
            return go;
        }

        /// <summary>The child at path ("a/b") under parent, made where missing, with the given components.</summary>
        public static GameObject Add(Transform parent, string path, params Type[] types)
        {
            Transform t = parent;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            foreach (Type type in types)
                if (t.gameObject.GetComponent(type) == null)
                    t.gameObject.AddComponent(type);
            return t.gameObject;
        }

        /// <summary>Places the prefab at Prefabs/path, where DlgMgr loads it.</summary>
        public static void Put(string path, GameObject prefab)
        {
            Resources.Put("Prefabs/" + path, prefab, true);
        }
    }
}
