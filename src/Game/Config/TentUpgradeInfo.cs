/*
 * Holds one tent upgrade row for a level and category, with a required type and amount and a
 * product type and amount, and TentCateDefine lists the five category codes.
 */
using System.Collections.Generic;

namespace Game.Config
{
    public class TentUpgradeInfo
    {
        public int id { get; set; }
        public int level { get; set; }
        public int category { get; set; }
        public int require_type { get; set; }
        public int require_num { get; set; }
        public int product_type { get; set; }
        public int product_num { get; set; }
    }

    public class TentCateDefine
    {
        public const int Money = 1; // 银两
        public const int Gold = 2; //黄金
        public const int Disband =3; // 分解
        public const int GfPoint = 4; // 功法
        public const int Bread = 5; // 干粮

        /// <summary>
        /// A new category constant needs an entry here too; readonly fixes only the reference, so
        /// callers can still change this shared list's contents.
        /// </summary>
        public static readonly List<int> allLst = new List<int>() { Money,Gold,Disband,GfPoint,Bread };
    }
}
