using System;
using System.Collections.Generic;
using UnityEngine;
using SharedUi = Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>
    /// The shared screen builders (Tests.SharedUi.Ui), taking lists of parts too: T and B make
    /// several Text or labelled Button children at once, and N and D take such lists among their
    /// parts.
    /// </summary>
    static class Ui
    {
        static object[] Flat(object[] parts)
        {
            var all = new List<object>();
            foreach (object part in parts)
            {
                if (part is GameObject[])
                    all.AddRange((GameObject[])part);
                else
                    all.Add(part);
            }
            return all.ToArray();
        }

        public static GameObject N(string name, params object[] parts)
        {
            return SharedUi.N(name, Flat(parts));
        }

        public static GameObject D(string name, params object[] parts)
        {
            return SharedUi.D(name, Flat(parts));
        }

        public static GameObject[] T(params string[] names)
        {
            return Array.ConvertAll(names, SharedUi.T);
        }

        public static GameObject[] B(params string[] names)
        {
            return Array.ConvertAll(names, n => SharedUi.B(n, SharedUi.T("Text")));
        }

        public static void Put(string path, GameObject prefab)
        {
            SharedUi.Put(path, prefab);
        }

        public static T Get<T>(GameObject go, string ctrl) where T : Component
        {
            return SharedUi.Get<T>(go, ctrl);
        }

        public static void Click(GameObject go, string ctrl)
        {
            SharedUi.Click(go, ctrl);
        }
    }
}
