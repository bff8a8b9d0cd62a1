using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using static Tests.Shared.Ui;

namespace Tests.Items
{
    /// <summary>
    /// A logged-in player with the given parts (rKey, rInfo pairs), and the common reward screens
    /// (BonusDlg and its items) placed as their prefabs hold them.
    /// </summary>
    static class Screens
    {
        public static Client Login(params object[] parts)
        {
            Client g = new Client();
            g.Give("playerP", new Dbase("age", 18, "money", 1000, "gem", 1000, "mstage", 6002));
            for (int i = 0; i < parts.Length; i += 2)
                g.Give((string)parts[i], (Dbase)parts[i + 1]);
            Prefabs.Bonus();
            return g;
        }

        /// <summary>
        /// Stacks of items (token, id, count triples) as the server's stuffP holds them.
        /// </summary>
        public static Dbase Stuffs(params object[] v)
        {
            Dbase items = new Dbase();
            for (int i = 0; i < v.Length; i += 3)
                items.Add((string)v[i], new Dbase("token", v[i], "id", v[i + 1], "count", v[i + 2]));
            return items;
        }

        /// <summary>
        /// Shows a screen the way the program does and returns it.
        /// </summary>
        public static GameObject Show(string name, DlgGroup group = DlgGroup.Middle)
        {
            return DlgMgr.Instance.ShowDlg(name, group);
        }

        /// <summary>
        /// How many game requests with this id the server has had.
        /// </summary>
        public static int Count(Client g, ushort id)
        {
            g.Net.Run(0.2);
            lock (g.Requests)
                return g.Requests.FindAll(r => r.Key == id).Count;
        }
    }
}
