/*
 * Holds one phase config row and, after Init, the parsed forms of its two list columns. Init
 * splits growth_rate on '&' into the int list growthrates and convert on '&' into the float list
 * convertrates through ConfigHelper. Until Init runs, both lists are null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Config
{
    public class PhaseInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public int mode { get; set; }
        public int cycle_type { get; set; }
        public string cycle_name { get; set; }
        public int cycle_time { get; set; }
        public int cycles_per_year { get; set; }
        public string growth_rate { get; set; }
        public string convert { get; set; }
        public int start_age { get; set; }
        public string function { get; set; }

        /// <summary>
        /// These are plain fields, not properties, and only Init fills them.
        /// </summary>
        public List<int> growthrates;
        public List<float> convertrates;

        public bool Init()
        {
            // Init must run after growth_rate and convert are set, because it reads them.
            growthrates = ConfigHelper.SplitToIntList(growth_rate, '&');
            convertrates = ConfigHelper.SplitToFloatList(convert, '&');
            // Init always returns true.
            return true;
        }
        public int fatigue_limit { get; set; }
        public string tip { get; set; }
    }
}
