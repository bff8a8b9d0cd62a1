/*
 * Config types for courses: CourseInfo is a plain row of course fields, and the static classes
 * name the category, state and cost-type codes. CourseCataDefine.GetName turns a category code
 * into display text through the language manager, passing a localization key and a default text
 * for each code.
 */
using DraroTia;

namespace Game.Config
{
    /// <summary>
    /// Every field is a plain auto-property with no checks, so values such as stage_lower above
    /// stage_upper or age_appear above age_disappear are stored as given.
    /// </summary>
    public class CourseInfo
    {
        public int id
        {
            get;
            set;
        }

        public string name
        {
            get;
            set;
        }

        public int group
        {
            get;
            set;
        }

        public int para
        {
            get;
            set;
        }

        public int rank
        {
            get;
            set;
        }

        public int category
        {
            get;
            set;
        }

        public int add_fatigue
        {
            get;
            set;
        }

        public int reward
        {
            get;
            set;
        }

        public int cost_type
        {
            get;
            set;
        }

        public int cost_value
        {
            get;
            set;
        }

        public int stage_lower
        {
            get;
            set;
        }

        public int stage_upper
        {
            get;
            set;
        }

        public int age_appear
        {
            get;
            set;
        }

        public int age_disappear
        {
            get;
            set;
        }

        public int condition
        {
            get;
            set;
        }

        public int sort
        {
            get;
            set;
        }

        public int root
        {
            get;
            set;
        }
    }

    public static class CourseCataDefine
    {
        public const int Normal = 0;//普通
        public const int QiXue = 1;//气血资质
        public const int GongJi = 2;//攻击资质
        public const int FangYu = 3;//防御资质
        public const int BingQi = 4;//兵器资质
        public const int WaiGong = 5;//外功武学
        public const int NeiGong = 6;//内功武学
        public const int Skill = 7;//学习武功
        /// <summary>
        /// Each code from 0 to 7 has its own localization key and default text; any other code
        /// returns an empty string instead of throwing.
        /// </summary>
        public static string GetName(int cata)
        {
            switch (cata)
            {
                case Normal:
                    return LanguageMgr.Instance.GetText("COURSEINFO_71", "资质");
                case QiXue:
                    return LanguageMgr.Instance.GetText("COURSEINFO_73", "气血资质");
                case GongJi:
                    return LanguageMgr.Instance.GetText("COURSEINFO_75", "攻击资质");
                case FangYu:
                    return LanguageMgr.Instance.GetText("COURSEINFO_77", "防御资质");
                case BingQi:
                    return LanguageMgr.Instance.GetText("COURSEINFO_79", "兵器资质");
                case WaiGong:
                    return LanguageMgr.Instance.GetText("COURSEINFO_81", "外功资质");
                case NeiGong:
                    return LanguageMgr.Instance.GetText("COURSEINFO_83", "内功资质");
                case Skill:
                    return LanguageMgr.Instance.GetText("COURSEINFO_85", "武功");
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Uses the same 0/1 pair as CondStateDefine.
    /// </summary>
    public class CourseStateDefine
    {
        public const int NO = 0;
        public const int YES = 1;
    }

    /// <summary>
    /// Only the cost codes 1 and 3 are named here; no other cost_type value has a constant.
    /// </summary>
    public class CourseCostTypeDefine
    {
        public const int Gem = 1;
        public const int Silver = 3;
    }
}
