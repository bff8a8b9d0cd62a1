/*
 * Holds one trial row and, after Init, a Categories list parsed through ConfigHelper from
 * require_category split on '#'. Categories stays null until Init runs, while ProductDic is
 * created empty with each instance.
 */
using System.Collections.Generic;

namespace Game.Config
{
    public class TrialInfo
    {
        public int id { get; set; }
        public int require_rank { get; set; }
        public int require_rank_num { get; set; }
        public string require_category { get; set; }
        public string require_category_num { get; set; }
        public int require_probability_2 { get; set; }
        public int require_probability_3 { get; set; }
        public string name { get; set; }
        public int reward_id { get; set; }
        public int prior_category { get; set; }
        public int use_grid { get; set; }

        public List<int> Categories;

        public bool Init()
        {
            // require_category_num stays a raw string, since only the category list is split here.
            Categories = ConfigHelper.SplitToIntList(require_category, '#');
            return true;
        }


        public Dictionary<int, float> ProductDic = new Dictionary<int, float>();//产出加成字典
    }
}
