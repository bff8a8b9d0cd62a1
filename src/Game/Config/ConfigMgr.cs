/*
 * Holds the game's configuration tables in memory and serves them through whole-table getters and
 * single-row lookups. Most tables are read by CsvHelper.ReadIntCsv into dictionaries keyed by int
 * row id; the language table comes from LanguageMgr and is keyed by string. Init drives the load
 * in a fixed order: it fetches language data, reads the tables, runs LanguageMgr text substitution
 * over a subset of them, and calls BuildCfg last to derive secondary indexes. Those indexes link
 * each stage to the next main or tower stage, group shop rows by page, collect each page's
 * distinct lower bounds, and group map grid cells by section. The notice table is loaded
 * separately through UpdateNoticeInfo, which can run at any time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Config
{
    public class ConfigMgr
    {
        /// <summary>
        /// Static shared reference to the manager. Every accessor below is an instance member, so
        /// callers reach the tables through whatever object this holds. Nothing in this class
        /// assigns it.
        /// </summary>
        public static ConfigMgr Instance;

        /// <summary>
        /// Primary tables. Init fills all of them except noticeInfos, which only UpdateNoticeInfo
        /// fills, and each stays null until then. Several are later reassigned from
        /// LanguageMgr.InitText's return value, so a reference taken before Init finishes may point
        /// at a superseded dictionary.
        /// </summary>
        private Dictionary<int, BuffInfo> buffInfos;
        private Dictionary<int, BuffEffectInfo> buffEffectInfos;
        private Dictionary<int, FightInfo> fightInfos;
        private Dictionary<int, SkillInfo> skillInfos;
        private Dictionary<int, SkillComboInfo> skillComboInfos;
        private Dictionary<int, NpcInfo> npcInfos;
        private Dictionary<int, HeroInfo> heroInfos;
        private Dictionary<int, RankInfo> rankInfos;
        private Dictionary<int, TaskInfo> taskInfos;
        private Dictionary<int, TaskActivityInfo> taskActivityInfos;
        private Dictionary<int, HeroGradeInfo> heroGradeInfos;
        private Dictionary<int, ItemInfo> itemInfos;
        private Dictionary<int, LootInfo> lootInfos;
        private Dictionary<int, StageInfo> stageInfos;
        private Dictionary<int, LotteryInfo> lotteryInfos;
        private Dictionary<int, LotteryCustomInfo> lotteryCusInfos;
        private Dictionary<int, LotteryRewardsInfo> lotteryRwdInfos;
        private Dictionary<int, EquipPropInfo> EquipPropInfos;
        private Dictionary<int, EquipEnhanceInfo> EquipEnhanceInfos;
        private Dictionary<int, SectGradeInfo> SectGradeInfos;
        private Dictionary<int, ShopInfo> ShopInfos;
        private Dictionary<int, RewardInfo> RewardInfos;
        private Dictionary<int, ReportInfo> ReportInfos;
        private Dictionary<int, LootTypeInfo> LootTypeInfos;
        private Dictionary<int, TrialInfo> trialInfos;
        private Dictionary<int, SignInfo> signInfos;
        private Dictionary<int, CourseInfo> courseInfos;
        private Dictionary<int, CondInfo> condInfos;
        private Dictionary<int, CondTypeInfo> condTypeInfos;
        private Dictionary<int, NeiliInfo> neiliInfos;
        private Dictionary<int, PhaseInfo> phaseInfos;
        private Dictionary<int, AgeTitleInfo> ageTitleInfos;
        private Dictionary<int, ExpectInfo> expectInfos;
        private Dictionary<int, GongfaInfo> gongfaInfos;
        private Dictionary<int, GongfaEffectInfo> gongfaEffectInfos;
        private Dictionary<int, GongfaKeyPInfo> gongfaKeyPInfos;
        private Dictionary<int, RedPointInfo> redPointInfos;
        private Dictionary<int, GuideInfo> guideInfos;
        private Dictionary<int, CourseRewardInfo> courseRewardInfos;
        private Dictionary<int, SkillTreeInfo> skillTreeInfos;
        private Dictionary<int, SkillTreeFloorInfo> skillTreeFloorInfos;
        private Dictionary<int, ItemRouteInfo> itemRouteInfos;
        private Dictionary<int, RouteTypeInfo> routeTypeInfos;
        private Dictionary<int, NoticeInfo> noticeInfos;
        /// <summary>
        /// This is the only table keyed by string. It is filled from LanguageMgr.InitLanguageDic
        /// rather than by a CSV read in this class.
        /// </summary>
        private Dictionary<string, LanguageInfo> languageInfos;
        private Dictionary<int, MapChapterInfo> mapChapterInfos;
        private Dictionary<int, MapSectionInfo> mapSectionInfos;
        private Dictionary<int, MapGridInfo> mapGridInfos;
        private Dictionary<int, ItemComposeInfo> itemComposeInfos;
        private Dictionary<int, LampInfo> lampInfos;
        private Dictionary<int, SystemUnlockInfo> systemUnlockInfos;
        private Dictionary<int, ArrowInfo> arrowInfos;
        private Dictionary<int, RankItemInfo> rankItemInfos;

        private Dictionary<int, TentUpgradeInfo> tentUpgradeInfos;
        private Dictionary<int, TentInfo> tentInfos;

        /// <summary>
        /// Derived indexes built by BuildCfg. They start as empty dictionaries, so lookups made
        /// before Init return 0, empty results or null instead of hitting a null field.
        /// mainStageDic and towerStageDic map a stage's pre_id to that stage's id. shopDic groups
        /// shop rows by page, shopStageDic lists each page's distinct lower bounds, and cellsDic
        /// groups grid cells by section_id.
        /// </summary>
        private Dictionary<int, int> mainStageDic = new Dictionary<int, int>();
        private Dictionary<int, int> towerStageDic = new Dictionary<int, int>();
        private Dictionary<int, List<ShopInfo>> shopDic = new Dictionary<int, List<ShopInfo>>();
        private Dictionary<int, List<int>> shopStageDic = new Dictionary<int, List<int>>();
        private Dictionary<int, List<MapGridInfo>> cellsDic = new Dictionary<int, List<MapGridInfo>>();


        /// <summary>
        /// Whole-table getters return the manager's own dictionary, not a copy. Adding or removing
        /// entries through them changes what every other caller and the single-row lookups see.
        /// They return null for a table that has not been loaded yet.
        /// </summary>
        public Dictionary<int, FightInfo> GetFightInfos()
        {
            return fightInfos;
        }
        public Dictionary<int, SkillInfo> GetSkillInfos()
        {
            return skillInfos;
        }
        public Dictionary<int, BuffInfo> GetBuffInfos()
        {
            return buffInfos;
        }
        public Dictionary<int, BuffEffectInfo> GetBuffEffectInfos()
        {
            return buffEffectInfos;
        }
        public Dictionary<int, SkillComboInfo> GetSkillComboInfos()
        {
            return skillComboInfos;
        }

        public Dictionary<int, NpcInfo> GetNpcInfos()
        {
            return npcInfos;
        }

        public Dictionary<int, HeroInfo> GetHeroInfos()
        {
            return heroInfos;
        }

        public Dictionary<int, RankInfo> GetRankInfos()
        {
            return rankInfos;
        }

        public Dictionary<int, TaskInfo> GetTaskInfos()
        {
            return taskInfos;
        }
        public Dictionary<int, TaskActivityInfo> GetTaskActivityInfos()
        {
            return taskActivityInfos;
        }

        public Dictionary<int, HeroGradeInfo> GetHeroGradeInfos()
        {
            return heroGradeInfos;
        }

        public Dictionary<int, ItemInfo> GetItemInfos()
        {
            return itemInfos;
        }
        public Dictionary<int, LootInfo> GetLootInfos()
        {
            return lootInfos;
        }

        public Dictionary<int, StageInfo> GetStageInfos()
        {
            return stageInfos;
        }
        public Dictionary<int, LotteryInfo> GetLotteryInfos()
        {
            return lotteryInfos;
        }
        public Dictionary<int, LotteryCustomInfo> GetLotteryCusInfos()
        {
            return lotteryCusInfos;
        }
        public Dictionary<int, LotteryRewardsInfo> GetLotteryRwdInfos()
        {
            return lotteryRwdInfos;
        }

        public Dictionary<int, EquipPropInfo> GetEquipPropInfos()
        {
            return EquipPropInfos;
        }

        public Dictionary<int, EquipEnhanceInfo> GetEquipEnhanceInfos()
        {
            return EquipEnhanceInfos;
        }

        public Dictionary<int, SectGradeInfo> GetSectGradeInfos()
        {
            return SectGradeInfos;
        }

        public Dictionary<int, ShopInfo> GetShopInfos()
        {
            return ShopInfos;
        }

        public Dictionary<int, RewardInfo> GetRewardInfos()
        {
            return RewardInfos;
        }

        public Dictionary<int, ReportInfo> GetReportInfos()
        {
            return ReportInfos;
        }

        public Dictionary<int, LootTypeInfo> GetLootTypeInfos()
        {
            return LootTypeInfos;
        }
        public Dictionary<int, TrialInfo> GetTrialInfos()
        {
            return trialInfos;   
        }
        public Dictionary<int, SignInfo> GetSignInfos()
        {
            return signInfos;
        }
        public Dictionary<int, CourseInfo> GetCourseInfos()
        {
            return courseInfos; 
        }

        public Dictionary<int, CondInfo> GetCondInfos()
        {
            return condInfos;
        }

        public Dictionary<int, CondTypeInfo> GetCondTypeInfos()
        {
            return condTypeInfos;
        }

        public Dictionary<int, NeiliInfo> GetNeiliInfos()
        {
            return neiliInfos;
        }

        public Dictionary<int, PhaseInfo> GetPhaseInfos()
        {
            return phaseInfos;
        }

        public Dictionary<int, AgeTitleInfo> GetAgeTitleInfos()
        {
            return ageTitleInfos;
        }

        public Dictionary<int, ExpectInfo> GetExpectInfos()
        {
            return expectInfos;
        }
        public Dictionary<int, GongfaInfo> GetGongfaInfos()
        {
            return gongfaInfos;
        }
        public Dictionary<int, GongfaEffectInfo> GetGongfaEffectInfos()
        {
            return gongfaEffectInfos;
        }
        public Dictionary<int, GongfaKeyPInfo> GetGongfaKeyPInfos()
        {
            return gongfaKeyPInfos;
        }
        public Dictionary<int, RedPointInfo> GetRedPointInfos()
        {
            return redPointInfos;
        }
        public Dictionary<int, GuideInfo> GetGuideInfos()
        {
            return guideInfos;
        }
        public Dictionary<int, CourseRewardInfo> GetCourseRewardInfos()
        {
            return courseRewardInfos;
        }

        public Dictionary<int, SkillTreeInfo> GetSkillTreeInfos()
        {
            return skillTreeInfos;
        }
        public Dictionary<int, SkillTreeFloorInfo> GetSkillTreeFloorInfos()
        {
            return skillTreeFloorInfos;
        }

        public Dictionary<int, ItemRouteInfo> GetItemRouteInfos()
        {
            return itemRouteInfos;
        }

        public Dictionary<int, RouteTypeInfo> GetRouteTypeInfos()
        {
            return routeTypeInfos;
        }
        /// <summary>
        /// Init never loads this table, so it stays null until UpdateNoticeInfo has run.
        /// </summary>
        public Dictionary<int, NoticeInfo> GetNoticeInfos()
        {
            return noticeInfos;
        }

        /// <summary>
        /// Because this table is keyed by string, GetLanguageInfo also takes a string key.
        /// </summary>
        public Dictionary<string, LanguageInfo> GetLanguageInfos()
        {
            return languageInfos;
        }

        public Dictionary<int, MapChapterInfo> GetMapChapterInfos()
        {
            return mapChapterInfos;
        }

        public Dictionary<int, MapSectionInfo> GetMapSectionInfos()
        {
            return mapSectionInfos;
        }

        public Dictionary<int, MapGridInfo> GetMapGridInfos()
        {
            return mapGridInfos;
        }
        public Dictionary<int, ItemComposeInfo> GetItemComposeInfos()
        {
            return itemComposeInfos;
        }

        public Dictionary<int, LampInfo> GetLampInfos()
        {
            return lampInfos;
        }
        public Dictionary<int, SystemUnlockInfo> GetSystemUnlockInfos()
        {
            return systemUnlockInfos;
        }
        public Dictionary<int, ArrowInfo> GetArrowInfos()
        {
            return arrowInfos;
        }
        public Dictionary<int, RankItemInfo> GetRankItemInfos()
        {
            return rankItemInfos;
        }
        public Dictionary<int, TentUpgradeInfo> GetTentUpgradeInfos()
        {
            return tentUpgradeInfos;
        }
        public Dictionary<int, TentInfo> GetTentInfos()
        {
            return tentInfos;
        }
                
        /// <summary>
        /// Single-row lookups pass the key and the matching table to CsvHelper.GetCfg. What comes
        /// back for an absent key, or for a table still null before Init, depends entirely on
        /// GetCfg, so don't assume a row exists.
        /// </summary>
        public FightInfo GetFightInfo(int key)
        {
            return CsvHelper.GetCfg(key, fightInfos);
        }

        public SkillInfo GetSkillInfo(int key)
        {
            return CsvHelper.GetCfg(key, skillInfos);
        }

        public BuffInfo GetBuffInfo(int key)
        {
            return CsvHelper.GetCfg(key, buffInfos);
        }

        public BuffEffectInfo GetBuffEffectInfo(int key)
        {
            return CsvHelper.GetCfg(key, buffEffectInfos);
        }

        public SkillComboInfo GetSkillComboInfo(int key)
        {
            return CsvHelper.GetCfg(key, skillComboInfos);
        }

        public NpcInfo GetNpcInfo(int key)
        {
            return CsvHelper.GetCfg(key, npcInfos);
        }
        public HeroInfo GetHeroInfo(int key)
        {
            return CsvHelper.GetCfg(key, heroInfos);
        }

        public RankInfo GetRankInfo(int key)
        {
            return CsvHelper.GetCfg(key, rankInfos);
        }
        public TaskInfo GetTaskInfo(int key)
        {
            return CsvHelper.GetCfg(key, taskInfos);
        }
        public TaskActivityInfo GetTaskActivityInfo(int key)
        {
            return CsvHelper.GetCfg(key, taskActivityInfos);
        }

        public HeroGradeInfo GetHeroGradeInfo(int key)
        {
            return CsvHelper.GetCfg(key, heroGradeInfos);
        }

        public ItemInfo GetItemInfo(int key)
        {
            return CsvHelper.GetCfg(key, itemInfos);
        }

        public LootInfo GetLootInfo(int key)
        {
            return CsvHelper.GetCfg(key, lootInfos);
        }

        public StageInfo GetStageInfo(int key)
        {
            return CsvHelper.GetCfg(key, stageInfos);
        }
        public LotteryInfo GetLotteryInfo(int key)
        {
            return CsvHelper.GetCfg(key, lotteryInfos);
        }
        public LotteryCustomInfo GetLotteryCusInfo(int key)
        {
            return CsvHelper.GetCfg(key, lotteryCusInfos);
        }
        public LotteryRewardsInfo GetLotteryRwdInfo(int key)
        {
            return CsvHelper.GetCfg(key, lotteryRwdInfos);
        }

        public EquipPropInfo GetEquipPropInfo(int key)
        {
            return CsvHelper.GetCfg(key, EquipPropInfos);
        }

        public EquipEnhanceInfo GetEquipEnhanceInfo(int key)
        {
            return CsvHelper.GetCfg(key, EquipEnhanceInfos);
        }

        public SectGradeInfo GetSectGradeInfo(int key)
        {
            return CsvHelper.GetCfg(key, SectGradeInfos);
        }

        public ShopInfo GetShopInfo(int key)
        {
            return CsvHelper.GetCfg(key, ShopInfos);
        }

        public RewardInfo GetRewardInfo(int key)
        {
            return CsvHelper.GetCfg(key, RewardInfos);
        }

        public ReportInfo GetReportInfo(int key)
        {
            return CsvHelper.GetCfg(key, ReportInfos);
        }

        public LootTypeInfo GetLootTypeInfo(int key)
        {
            return CsvHelper.GetCfg(key, LootTypeInfos);
        }
        public TrialInfo GetTrialInfo(int key)
        {
            return CsvHelper.GetCfg(key, trialInfos);
        }
        public SignInfo GetSignInfo(int key)
        {
            return CsvHelper.GetCfg(key, signInfos);
        }
        public CourseInfo GetCourseInfo(int key)
        {
            return CsvHelper.GetCfg(key, courseInfos);
        }

        public CondInfo GetCondInfo(int key)
        {
            return CsvHelper.GetCfg(key, condInfos);
        }

        public CondTypeInfo GetCondTypeInfo(int key)
        {
            return CsvHelper.GetCfg(key, condTypeInfos);
        }
        public NeiliInfo GetNeiliInfo(int key)
        {
            return CsvHelper.GetCfg(key, neiliInfos);
        }
        public PhaseInfo GetPhaseInfo(int key)
        {
            return CsvHelper.GetCfg(key, phaseInfos);
        }
        public AgeTitleInfo GetAgeTitleInfo(int key)
        {
            return CsvHelper.GetCfg(key, ageTitleInfos);
        }

        public ExpectInfo GetExpectInfo(int key)
        {
            return CsvHelper.GetCfg(key, expectInfos);
        }
        public GongfaInfo GetGongfaInfo(int key)
        {
            return CsvHelper.GetCfg(key, gongfaInfos);
        }
        public GongfaEffectInfo GetGongfaEffectInfo(int key)
        {
            return CsvHelper.GetCfg(key, gongfaEffectInfos);
        }
        public GongfaKeyPInfo GetGongfaKeyPInfo(int key)
        {
            return CsvHelper.GetCfg(key, gongfaKeyPInfos);
        }
        public RedPointInfo GetRedPointInfo(int key)
        {
            return CsvHelper.GetCfg(key, redPointInfos);
        }
        public GuideInfo GetGuideInfo(int key)
        {
            return CsvHelper.GetCfg(key, guideInfos);
        }
        public CourseRewardInfo GetCourseRewardInfo(int key)
        {
            return CsvHelper.GetCfg(key, courseRewardInfos);
        }

        public SkillTreeInfo GetSkillTreeInfo(int key)
        {
            return CsvHelper.GetCfg(key, skillTreeInfos);
        }
        public SkillTreeFloorInfo GetSkillTreeFloorInfo(int key)
        {
            return CsvHelper.GetCfg(key, skillTreeFloorInfos);
        }

        public ItemRouteInfo GetItemRouteInfo(int key)
        {
            return CsvHelper.GetCfg(key, itemRouteInfos);
        }

        public RouteTypeInfo GetRouteTypeInfo(int key)
        {
            return CsvHelper.GetCfg(key, routeTypeInfos);
        }
        /// <summary>
        /// This reads noticeInfos, which only UpdateNoticeInfo fills.
        /// </summary>
        public NoticeInfo GetNoticeInfo(int key)
        {
            return CsvHelper.GetCfg(key, noticeInfos);
        }

        public LanguageInfo GetLanguageInfo(string key)
        {
            return CsvHelper.GetCfg(key, languageInfos);
        }

        public MapChapterInfo GetMapChapterInfo(int key)
        {
            return CsvHelper.GetCfg(key, mapChapterInfos);
        }

        public MapSectionInfo GetMapSectionInfo(int key)
        {
            return CsvHelper.GetCfg(key, mapSectionInfos);
        }

        public MapGridInfo GetMapGridInfo(int key)
        {
            return CsvHelper.GetCfg(key, mapGridInfos);
        }
        public ItemComposeInfo GetItemComposeInfo(int key)
        {
            return CsvHelper.GetCfg(key, itemComposeInfos);
        }
        public LampInfo GetLampInfo(int key)
        {
            return CsvHelper.GetCfg(key, lampInfos);
        }
        public SystemUnlockInfo GetSystemUnlockInfo(int key)
        {
            return CsvHelper.GetCfg(key, systemUnlockInfos);
        }
        public ArrowInfo GetArrowInfo(int key)
        {
            return CsvHelper.GetCfg(key, arrowInfos);
        }
        public RankItemInfo GetRankItemInfo(int key)
        {
            return CsvHelper.GetCfg(key, rankItemInfos);
        }

        public TentUpgradeInfo GetTentUpgradeInfo(int key)
        {
            return CsvHelper.GetCfg(key, tentUpgradeInfos);
        }
        public TentInfo GetTentInfo(int key)
        {
            return CsvHelper.GetCfg(key, tentInfos);
        }

        /// <summary>
        /// The order of steps matters. Language data is fetched first, then the plain CSV reads
        /// run. InitText then rewrites the tables already read, guide and lamp get the same pass
        /// right after their own reads, and BuildCfg runs last so its indexes hold the final row
        /// objects. Calling Init again rebuilds every table it loads and every derived index.
        /// </summary>
        public void Init()
        {
            // This is fetched before any LanguageMgr.InitText call below runs.
            languageInfos = LanguageMgr.Instance.InitLanguageDic();
            fightInfos = CsvHelper.ReadIntCsv<FightInfo>("SCShare/fight");
            skillInfos = CsvHelper.ReadIntCsv<SkillInfo>("SCShare/skill");
            skillComboInfos = CsvHelper.ReadIntCsv<SkillComboInfo>("SCShare/skill_combo");
            npcInfos = CsvHelper.ReadIntCsv<NpcInfo>("SCShare/npc");
            buffInfos = CsvHelper.ReadIntCsv<BuffInfo>("SCShare/buff");
            buffEffectInfos = CsvHelper.ReadIntCsv<BuffEffectInfo>("SCShare/buff_effects");
            heroInfos = CsvHelper.ReadIntCsv<HeroInfo>("SCShare/hero");
            rankInfos = CsvHelper.ReadIntCsv<RankInfo>("SCShare/rank");
            taskInfos = CsvHelper.ReadIntCsv<TaskInfo>("SCShare/task");
            taskActivityInfos = CsvHelper.ReadIntCsv<TaskActivityInfo>("SCShare/task_activity");
            heroGradeInfos = CsvHelper.ReadIntCsv<HeroGradeInfo>("SCShare/hero_grade");
            itemInfos = CsvHelper.ReadIntCsv<ItemInfo>("SCShare/item");
            lootInfos = CsvHelper.ReadIntCsv<LootInfo>("SCShare/loot");
            // Watch the pairing of fields and paths. stageInfos is read from "level", while
            // phaseInfos below is read from "stage", and trialInfos is read from "examine". Match
            // tables by path, not by field name.
            stageInfos = CsvHelper.ReadIntCsv<StageInfo>("SCShare/level");
            lotteryInfos = CsvHelper.ReadIntCsv<LotteryInfo>("SCShare/lottery");
            lotteryCusInfos = CsvHelper.ReadIntCsv<LotteryCustomInfo>("SCShare/lottery_custom");
            lotteryRwdInfos = CsvHelper.ReadIntCsv<LotteryRewardsInfo>("SCShare/lottery_rewards");
            EquipPropInfos = CsvHelper.ReadIntCsv<EquipPropInfo>("SCShare/equip_prop");
            EquipEnhanceInfos = CsvHelper.ReadIntCsv<EquipEnhanceInfo>("SCShare/equip_enhance");
            SectGradeInfos = CsvHelper.ReadIntCsv<SectGradeInfo>("SCShare/sect_grade");
            ShopInfos = CsvHelper.ReadIntCsv<ShopInfo>("SCShare/shop");
            RewardInfos = CsvHelper.ReadIntCsv<RewardInfo>("SCShare/reward");
            ReportInfos = CsvHelper.ReadIntCsv<ReportInfo>("SCShare/report");
            LootTypeInfos = CsvHelper.ReadIntCsv<LootTypeInfo>("SCShare/loot_type");
            // This reads "examine" into trialInfos, whose type is TrialInfo.
            trialInfos = CsvHelper.ReadIntCsv<TrialInfo>("SCShare/examine");
            signInfos = CsvHelper.ReadIntCsv<SignInfo>("SCShare/sign");
            courseInfos = CsvHelper.ReadIntCsv<CourseInfo>("SCShare/course");
            condInfos = CsvHelper.ReadIntCsv<CondInfo>("SCShare/condition");
            condTypeInfos = CsvHelper.ReadIntCsv<CondTypeInfo>("SCShare/condition_type");
            neiliInfos = CsvHelper.ReadIntCsv<NeiliInfo>("SCShare/neili");
            phaseInfos = CsvHelper.ReadIntCsv<PhaseInfo>("SCShare/stage");
            ageTitleInfos = CsvHelper.ReadIntCsv<AgeTitleInfo>("SCShare/age_title");
            expectInfos = CsvHelper.ReadIntCsv<ExpectInfo>("SCShare/expect");
            gongfaInfos = CsvHelper.ReadIntCsv<GongfaInfo>("SCShare/gongfa");
            gongfaEffectInfos = CsvHelper.ReadIntCsv<GongfaEffectInfo>("SCShare/gongfa_effect");
            gongfaKeyPInfos = CsvHelper.ReadIntCsv<GongfaKeyPInfo>("SCShare/gongfa_key_point");
            courseRewardInfos = CsvHelper.ReadIntCsv<CourseRewardInfo>("SCShare/course_reward");
            skillTreeInfos = CsvHelper.ReadIntCsv<SkillTreeInfo>("SCShare/skill_tree");
            skillTreeFloorInfos = CsvHelper.ReadIntCsv<SkillTreeFloorInfo>("SCShare/skill_tree_floor");
            itemRouteInfos = CsvHelper.ReadIntCsv<ItemRouteInfo>("SCShare/route");
            routeTypeInfos = CsvHelper.ReadIntCsv<RouteTypeInfo>("SCShare/route_type");
            mapChapterInfos = CsvHelper.ReadIntCsv<MapChapterInfo>("SCShare/map_chapter");
            mapSectionInfos = CsvHelper.ReadIntCsv<MapSectionInfo>("SCShare/map_section");
            mapGridInfos = CsvHelper.ReadIntCsv<MapGridInfo>("SCShare/map_grid");
            itemComposeInfos = CsvHelper.ReadIntCsv<ItemComposeInfo>("SCShare/item_compose");
            systemUnlockInfos = CsvHelper.ReadIntCsv<SystemUnlockInfo>("SCShare/system_unlock");

            // The rank item and tent tables must be read before InitText, because InitText passes
            // both fields to LanguageMgr.InitText. Moving these reads after that call would hand
            // it null dictionaries.
            rankItemInfos = CsvHelper.ReadIntCsv<RankItemInfo>("SCShare/rank_item");
            tentUpgradeInfos = CsvHelper.ReadIntCsv<TentUpgradeInfo>("SCShare/tent_upgrade");
            tentInfos = CsvHelper.ReadIntCsv<TentInfo>("SCShare/tent");
            // This must follow all the reads above. Every table it processes is loaded by this
            // point, and it overwrites each field with the dictionary LanguageMgr.InitText
            // returns.
            InitText();
            // These two tables are read by bare names, without the "SCShare/" prefix the other
            // tables use, and neither goes through text substitution.
            redPointInfos = CsvHelper.ReadIntCsv<RedPointInfo>("redpoint");
            arrowInfos = CsvHelper.ReadIntCsv<ArrowInfo>("arrow");
            guideInfos = CsvHelper.ReadIntCsv<GuideInfo>("SCShare/guide");
            lampInfos = CsvHelper.ReadIntCsv<LampInfo>("SCShare/lamp");
            //先要加载csv数据后才能进行text_id替换
            guideInfos = LanguageMgr.Instance.InitText<GuideInfo>(guideInfos);
            lampInfos = LanguageMgr.Instance.InitText<LampInfo>(lampInfos);
            // BuildCfg runs last because it reads stageInfos, ShopInfos and mapGridInfos. InitText
            // has already reassigned stageInfos and mapGridInfos by then, so building earlier
            // could index row objects from dictionaries that were later replaced.
            BuildCfg();
        }

        /// <summary>
        /// Each line passes the current field to LanguageMgr.InitText and stores the result back.
        /// Before Init's reads those fields are null, so this belongs after them. ShopInfos is not
        /// processed here, and guide and lamp are handled separately in Init.
        /// </summary>
        public void InitText()
        {
            skillInfos = LanguageMgr.Instance.InitText<SkillInfo>(skillInfos);
            npcInfos = LanguageMgr.Instance.InitText<NpcInfo>(npcInfos);
            buffInfos = LanguageMgr.Instance.InitText<BuffInfo>(buffInfos);
            heroInfos = LanguageMgr.Instance.InitText<HeroInfo>(heroInfos);
            rankInfos = LanguageMgr.Instance.InitText<RankInfo>(rankInfos);
            taskInfos = LanguageMgr.Instance.InitText<TaskInfo>(taskInfos);
            itemInfos = LanguageMgr.Instance.InitText<ItemInfo>(itemInfos);
            stageInfos = LanguageMgr.Instance.InitText<StageInfo>(stageInfos);
            ReportInfos = LanguageMgr.Instance.InitText<ReportInfo>(ReportInfos);
            LootTypeInfos = LanguageMgr.Instance.InitText<LootTypeInfo>(LootTypeInfos);
            trialInfos = LanguageMgr.Instance.InitText<TrialInfo>(trialInfos);
            courseInfos = LanguageMgr.Instance.InitText<CourseInfo>(courseInfos);
            condInfos = LanguageMgr.Instance.InitText<CondInfo>(condInfos);
            neiliInfos = LanguageMgr.Instance.InitText<NeiliInfo>(neiliInfos);
            phaseInfos = LanguageMgr.Instance.InitText<PhaseInfo>(phaseInfos);
            ageTitleInfos = LanguageMgr.Instance.InitText<AgeTitleInfo>(ageTitleInfos);
            expectInfos = LanguageMgr.Instance.InitText<ExpectInfo>(expectInfos);
            gongfaInfos = LanguageMgr.Instance.InitText<GongfaInfo>(gongfaInfos);
            gongfaEffectInfos = LanguageMgr.Instance.InitText<GongfaEffectInfo>(gongfaEffectInfos);
            gongfaKeyPInfos = LanguageMgr.Instance.InitText<GongfaKeyPInfo>(gongfaKeyPInfos);
            skillTreeInfos = LanguageMgr.Instance.InitText<SkillTreeInfo>(skillTreeInfos);
            routeTypeInfos = LanguageMgr.Instance.InitText<RouteTypeInfo>(routeTypeInfos);
            mapChapterInfos = LanguageMgr.Instance.InitText<MapChapterInfo>(mapChapterInfos);
            mapSectionInfos = LanguageMgr.Instance.InitText<MapSectionInfo>(mapSectionInfos);
            mapGridInfos = LanguageMgr.Instance.InitText<MapGridInfo>(mapGridInfos);
            systemUnlockInfos = LanguageMgr.Instance.InitText<SystemUnlockInfo>(systemUnlockInfos);

            rankItemInfos = LanguageMgr.Instance.InitText<RankItemInfo>(rankItemInfos);
            tentInfos = LanguageMgr.Instance.InitText<TentInfo>(tentInfos);
        }

        /// <summary>
        /// Replaces the notice table with a fresh read. The old dictionary is cleared first, so a
        /// caller still holding it from GetNoticeInfos sees it empty rather than stale. The
        /// null-conditional covers the first call, when nothing has been loaded yet.
        /// </summary>
        public void UpdateNoticeInfo()
        {
            noticeInfos?.Clear();
            noticeInfos = CsvHelper.ReadIntCsv<NoticeInfo>("notice");
        }

        /// <summary>
        /// Finds the type 1 stage whose pre_id equals passStage. TryGetValue leaves stage at 0 when
        /// no entry exists, so 0 means there is no next stage. Example: a type 1 stage 1002 with
        /// pre_id 1001 makes GetMainNextStage(1001) return 1002. GetMainNextStage(1002) returns 0
        /// unless some stage lists 1002 as its pre_id.
        /// </summary>
        public int GetMainNextStage(int passStage) 
        {
            int stage = 0;
            mainStageDic.TryGetValue(passStage, out stage);
            return stage;
        }

        /// <summary>
        /// Works the same as GetMainNextStage, but over the type 2 stages in towerStageDic.
        /// </summary>
        public int GetTowerNextStage(int passStage) {
            int stage = 0;
            towerStageDic.TryGetValue(passStage, out stage);
            return stage;
        }

        /// <summary>
        /// Reverse lookup by a linear scan of the values, costing O(n) per call. It returns the key
        /// of the first entry, in dictionary enumeration order, whose value equals curStage, or 0
        /// if none does. If a stage's pre_id is itself 0, the result is 0, which looks the same as
        /// not found. With mainStageDic[1001] = 1002, GetMainPreStage(1002) returns 1001.
        /// </summary>
        public int GetMainPreStage(int curStage) 
        {
            foreach (var item in mainStageDic)
            {
                if (item.Value == curStage) {
                    return item.Key;
                }
            }
            return 0;
        }

        /// <summary>
        /// Tower counterpart of GetMainPreStage, scanning towerStageDic the same way.
        /// </summary>
        public int GetTowerPreStage(int curStage) {
            foreach (var item in towerStageDic) {
                if (item.Value == curStage) {
                    return item.Key;
                }
            }
            return 0;
        }

        /// <summary>
        /// The type argument is used as the page key into shopDic. A row is kept when passStage
        /// lies between its lower and upper values, both inclusive, and kept rows are grouped by
        /// their goods value. Example: a row with lower 10 and upper 20 is kept for passStage 10
        /// and 20 but not 21. A new dictionary is built on each call, but the ShopInfo objects
        /// inside are the shared config rows.
        /// </summary>
        public Dictionary<int, List<ShopInfo>> GetShopByStage(int passStage, int type) 
        {

            if (!shopDic.TryGetValue(type, out var shopInfos))
            {
                // An unknown page yields an empty dictionary, never null.
                return new Dictionary<int, List<ShopInfo>>();
            }
            Dictionary<int, List<ShopInfo>> PageInfos = new Dictionary<int, List<ShopInfo>>();
            for (int i = 0; i < shopInfos.Count; i++)
            {
                ShopInfo shopInfo = shopInfos[i];
                if (shopInfo.lower <= passStage && passStage <= shopInfo.upper)
                {
                    // A goods list is created the first time that goods value is seen. Rows inside
                    // it keep the order shopDic holds for the page.
                    if (!PageInfos.TryGetValue(shopInfo.goods,out var tmpInfos))
                    {
                        tmpInfos = new List<ShopInfo>();
                        PageInfos[shopInfo.goods] = tmpInfos;
                    }
                    tmpInfos.Add(shopInfo);
                }
            }
            return PageInfos;
        }

        /// <summary>
        /// Walks the page's lower bounds in the order BuildCfg added them, which follows ShopInfos
        /// enumeration and is not sorted here. It takes the first bound strictly greater than
        /// curStage and uses it as a key into the neili table. Example: with bounds [0, 10, 20],
        /// curStage 10 gives GetNeiliInfo(20) and curStage 20 gives null. An unknown page also
        /// gives null.
        /// </summary>
        public NeiliInfo GetShopNextStage(int curStage,int type) 
        {

            if (shopStageDic.TryGetValue(type, out List<int> stages))
            {
                for (int i = 0; i < stages.Count; i++)
                {
                    // The comparison is strict, so a bound equal to curStage counts as already
                    // reached and is skipped.
                    if (curStage < stages[i])
                    {
                        return GetNeiliInfo(stages[i]);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the cached list itself, so a caller that changes it alters cellsDic for
        /// everyone. An unknown section gets a fresh empty list on each call.
        /// </summary>
        public List<MapGridInfo> GetCellsBySect(int sectid) 
        {
            if (cellsDic.ContainsKey(sectid))
            {
                return cellsDic[sectid];
            }
            return new List<MapGridInfo>();
        }

        /// <summary>
        /// Rebuilds each derived index in one pass over its source table. Fresh dictionaries are
        /// created first, so a second call does not append duplicates to lists left from the
        /// previous build.
        /// </summary>
        private void BuildCfg() 
        {
            mainStageDic = new Dictionary<int, int>();
            towerStageDic = new Dictionary<int, int>();
            shopDic = new Dictionary<int, List<ShopInfo>>();
            shopStageDic = new Dictionary<int, List<int>>();
            cellsDic = new Dictionary<int, List<MapGridInfo>>();

            foreach (var kv in GetStageInfos())
            {
                StageInfo info = kv.Value;
                // Only stages of type 1 and 2 are indexed; all other types are skipped. If two
                // stages of the same type share a pre_id, the one enumerated later overwrites the
                // earlier entry.
                if (info.type == 1)
                {
                    // The index is keyed by the predecessor, so lookups run from the previous
                    // stage to the next one.
                    mainStageDic[info.pre_id] = kv.Key;
                }
                else if (info.type == 2)
                {
                    towerStageDic[info.pre_id] = kv.Key;
                }
            }

            foreach (var kv in GetShopInfos())
            {
                ShopInfo info = kv.Value;
                // Shop rows are grouped by page, and order within a page follows ShopInfos
                // enumeration.
                if (!shopDic.TryGetValue(info.page,out var infos))
                {
                    infos = new List<ShopInfo>();
                    shopDic[info.page] = infos;
                }
                infos.Add(info);

                if (!shopStageDic.TryGetValue(info.page, out var stages))
                {
                    stages = new List<int>();
                    shopStageDic[info.page] = stages;
                }
                // Each lower bound is recorded once per page, using a linear Contains check per
                // row. Example: rows with lower 0, 10, 10 and 20 produce the list [0, 10, 20].
                if (!stages.Contains(info.lower))
                {
                    stages.Add(info.lower);
                }
            }

            var gridCfgs = GetMapGridInfos();
            MapGridInfo gridInfo = null;
            foreach (var kv in gridCfgs)
            {
                gridInfo = kv.Value;
                // Each section_id gets its own list on first sight, and every grid row is then
                // appended to its section's list for GetCellsBySect to serve.
                if (!cellsDic.ContainsKey(gridInfo.section_id))
                {
                    cellsDic[gridInfo.section_id] = new List<MapGridInfo>();
                }
                cellsDic[gridInfo.section_id].Add(gridInfo);
            }
        }
    }
}
