/*
 * Holds the one player's client-side game state as a set of keyed data stores. PlayerData builds
 * each profile and container from a named sub-section of one Dbase, initializes them in a fixed
 * order, and sends each server refresh message to one of them by its refresh key. StatisticProfile
 * keeps per-player counters under fixed string keys. It also turns a condition property type into
 * a current value, reading the other stores through its owning PlayerData. Stuff wraps one
 * inventory item record whose config entry is looked up from its id, and StuffContainer searches,
 * counts and checks the capacity of the bag of such records.
 */
using System;
using System.Collections.Generic;
using Swift;
using Swift.Lib;
using DraroTia.Service;

namespace DraroTia
{
    /// <summary>
    /// Each counter property reads and writes one fixed storage key. Changing a key would make the
    /// property read a different slot in data that is already stored.
    /// </summary>
    public class StatisticProfile : IProfile
    {
        /// <summary>
        /// Passes the owning domain and its section of stored data to the base profile; a null db
        /// is passed on as it is.
        /// </summary>
        public StatisticProfile(IDataDomain domain, Dbase db = null) : base(domain, db) { }

        /// <summary>
        /// Must equal the "staticP" case in PlayerData.Refresh, which sends refresh payloads with
        /// that key to this profile; the two must change together.
        /// </summary>
        override public string RefreshKey
        {
            get { return "staticP"; }
        }
        //强化装备次数
        public int Force
        {
            get { return Get<int>("18"); }
            set { Set("18", value); }
        }
        //研习武功点次数
        public int GongfaPointCost
        {
            get { return Get<int>("19"); }
            set { Set("19", value); }
        }
        //激活武功次数
        public int GongfaActivateTimes
        {
            get { return Get<int>("20"); }
            set { Set("20", value); }
        }
        //内力调息次数
        public int NeiliTiaoxiTimes
        {
            get { return Get<int>("21"); }
            set { Set("21", value); }
        }
        //气血药使用次数
        public int DrugTimes
        {
            get { return Get<int>("22"); }
            set { Set("22", value); }
        }
        //完成预定行动次数
        public int ExpectCompleteTimes
        {
            get { return Get<int>("23"); }
            set { Set("23", value); }
        }
        //消耗用餐次数
        public int ScheduleTimes
        {
            get { return Get<int>("24"); }
            set { Set("24", value); }
        }
        //武功试炼次数
        public int SkillTrialTimes
        {
            get { return Get<int>("25"); }
            set { Set("25", value); }
        }
        //每日激活武功次数
        public int GongfaActivateTimes_Daily
        {
            get { return Get<int>("26"); }
            set { Set("26", value); }
        }
        //每日内力调息次数
        public int NeiliTiaoxiTimes_Daily
        {
            get { return Get<int>("27"); }
            set { Set("27", value); }
        }
        //每日气血药使用次数
        public int DrugTimes_Daily
        {
            get { return Get<int>("28"); }
            set { Set("28", value); }
        }
        //每日完成预定行动次数
        public int ExpectCompleteTimes_Daily
        {
            get { return Get<int>("29"); }
            set { Set("29", value); }
        }
        //每日消耗用餐次数
        public int ScheduleTimes_Daily
        {
            get { return Get<int>("30"); }
            set { Set("30", value); }
        }
        //每日武功试炼次数
        public int SkillTrialTimes_Daily
        {
            get { return Get<int>("31"); }
            set { Set("31", value); }
        }
        //每日绝艺刷新次数
        public int MoneyShopRefreshTimes_Daily
        {
            get { return Get<int>("33"); }
            set { Set("33", value); }
        }
        //每日自动战斗进入次数
        public int AutoBattleTimes_Daily
        {
            get { return Get<int>("34"); }
            set { Set("34", value); }
        }
        //锻造打造
        public int EquipComCount
        {
            get { return Get<int>("35"); }
            set { Set("35", value); }
        }
        //锻造稀有
        public int EquipComCount_Elite
        {
            get { return Get<int>("36"); }
            set { Set("36", value); }
        }
        //锻造史诗
        public int EquipComCount_Epic
        {
            get { return Get<int>("37"); }
            set { Set("37", value); }
        }
        //锻造传奇
        public int EquipComCount_Legend
        {
            get { return Get<int>("38"); }
            set { Set("38", value); }
        }
        //锻造神话
        public int EquipComCount_Myth
        {
            get { return Get<int>("39"); }
            set { Set("39", value); }
        }
        //每日锻造打造
        public int EquipComCount_Daily
        {
            get { return Get<int>("41"); }
            set { Set("41", value); }
        }
        //每日锻造稀有
        public int EquipComCount_Elite_Daily
        {
            get { return Get<int>("42"); }
            set { Set("42", value); }
        }
        //每日锻造珍奇
        public int EquipComCount_Rare
        {
            get { return Get<int>("43"); }
            set { Set("43", value); }
        }
        //每日奇珍刷新
        public int GemShopRefreshTimes_Daily
        {
            get { return Get<int>("44"); }
            set { Set("44", value); }
        }
        //总消费
        public int TotalGemPurchase
        {
            get { return Get<int>("101"); }
            set { Set("101", value); }
        }
        //总充值
        public int TotalMoneyPurchase
        {
            get { return Get<int>("102"); }
            set { Set("102", value); }
        }
        //每日闯塔次数
        public int TowerPassTime_Daily
        {
            get { return Get<int>("103"); }
            set { Set("103", value); }
        }
        /// <summary>
        /// Reported by GetPropValue for property type 517.
        /// </summary>
        public int ShopBuyTimes
        {
            get { return Get<int>("45"); }
            set { Set("45", value); }
        }
        /// <summary>
        /// Reported by GetPropValue for property type 518.
        /// </summary>
        public int MoneyShopRefreshTimes
        {
            get { return Get<int>("46"); }
            set { Set("46", value); }
        }
        public int Activity_Daily
        {
            get { return Get<int>("32"); }
            set { Set("32", value); }
        }
        /// <summary>
        /// Reported by GetPropValue for property type 526.
        /// </summary>
        public int Chickens
        {
            get { return Get<int>("47"); }
            set { Set("47", value); }
        }
        /// <summary>
        /// Reported by GetPropValue for property type 531.
        /// </summary>
        public int AFKGetTimes
        {
            get { return Get<int>("48"); }
            set { Set("48", value); }
        }
        /// <summary>
        /// Its key is a short string rather than a number, but it must stay stable like the others.
        /// </summary>
        public int Activity_Receive_Daily
        {
            get { return Get<int>("ard"); }
            set { Set("ard", value); }
        }

        /// <summary>
        /// Reads any counter by its raw storage key, so callers can also reach counters that have
        /// no named property.
        /// </summary>
        public int GetStatisticData(string key)
        {
            return Get<int>(key);
        }

        /// <summary>
        /// Returns the player's current value for a condition property type, reading the main
        /// profile, the skill store, these counters or the grow profile of the owning PlayerData.
        /// Unlisted types return 0, and so do 103 to 106, 207, 402, 403 and 515.
        /// </summary>
        public int GetPropValue(int ptype, int condgid = 0)
        {
            // This profile belongs to a PlayerData; every store other than this one is reached
            // through it.
            PlayerData data = GetOwner<PlayerData>();
            List<int> condparalist = null;
            // With condgid 0 or below the parameter list stays null, so types 506, 514, 519 and
            // 524, which index it, need a positive condgid.
            if (condgid > 0)
            {
                // The first condition of the group supplies the parameters, read by index: type
                // 506 uses the first entry, and types 514, 519 and 524 use the second.
                condparalist = Game.Config.ConfigHelper.SplitToIntList(Game.Config.ConfigHelper.GetFirstCondition(condgid).condition_value, '#');
            }
            switch (ptype)
            {
                case 1://主线关卡
                    return data.Profile.MainStage;
                case 2://修改年龄
                    return data.Profile.Age;

                case 103://金币
                    return 0;
                case 104://银币
                    return 0;
                case 105://铜币
                    return 0;
                case 106://宝石
                    return 0;

                case 201://气血资质
                    return data.Profile.QiXueZiZhi;
                case 202://攻击资质
                    return data.Profile.GongJiZiZhi;
                case 203://防御资质
                    return data.Profile.FangYuZiZhi;
                case 204://兵器资质
                    return data.Profile.BingQiZiZhi;
                case 205://外功
                    return data.Profile.WaiGongZiZhi;
                case 206://内功
                    return data.Profile.NeiGongZiZhi;
                case 207://总资质
                    return 0;

                case 301://气血
                    return data.Profile.QiXue;
                case 302://攻击
                    return data.Profile.GongJi;
                case 303://防御
                    return data.Profile.FangYu;
                case 304://兵器
                    return data.Profile.BingQi;
                case 305://外功
                    return data.Profile.WaiGong;
                case 306://内功
                    return data.Profile.NeiGong;

                case 401://当前内力ID
                    return data.Profile.NeiliID;

                case 402://先天内力级数
                    return 0;
                case 403://后天内力级数
                    return 0;

                case 501://当前武功卡数
                    return data.SkillMgr.GetSkillCount();
                case 505://当前最高武功等级
                    // Skills flagged priv are skipped, so only the others count toward the highest
                    // level; with none left, 0 is returned.
                    int maxlv = 0;
                    foreach (Skill info in data.SkillMgr.Values)
                    {
                        if (!info.priv && maxlv < info.level)
                        {
                            maxlv = info.level;
                        }
                    }
                    return maxlv;
                case 506://品阶[p1]上武功的最高等级
                    // Same scan as type 505, but only skills whose config rank equals the first
                    // condition parameter count.
                    int rank = condparalist[0];
                    int maxlv_rank = 0;
                    foreach (Skill info in data.SkillMgr.Values)
                    {
                        if (!info.priv && info.Info.rank == rank && maxlv_rank < info.level)
                        {
                            maxlv_rank = info.level;
                        }
                    }
                    return maxlv_rank;
                case 511://食物数量
                    // Worked from the meal counter: each meal counts 6, then 30 is taken off. For
                    // example, 10 meals give 10*6-30 = 30, and fewer than 5 meals give a negative
                    // value.
                    return data.StatisticProfile.ScheduleTimes * 6 - 30;
                case 513://锻造打造
                    return data.StatisticProfile.EquipComCount;
                case 514://锻造稀有
                    // The second condition parameter picks the forge counter: 3, 5, 7, 9 and 11
                    // select Rare, Elite, Epic, Legend and Myth, and any other value gives 0.
                    switch (condparalist[1])
                    {
                        case 3:
                            return data.StatisticProfile.EquipComCount_Rare;
                        case 5:
                            return data.StatisticProfile.EquipComCount_Elite;
                        case 7:
                            return data.StatisticProfile.EquipComCount_Epic;
                        case 9:
                            return data.StatisticProfile.EquipComCount_Legend;
                        case 11:
                            return data.StatisticProfile.EquipComCount_Myth;
                        default:
                            return 0;
                    }
                case 515://每日锻造打造
                    return 0;
                case 516://每日消耗用餐次数
                    return data.StatisticProfile.ScheduleTimes;
                case 517://每日金银高价出售次数
                    return data.StatisticProfile.ShopBuyTimes;
                case 518://每日绝艺刷新次数
                    return data.StatisticProfile.MoneyShopRefreshTimes;
                case 519://当前装备的X星的装备件数
                    // Counting is left to the business helper, with the second condition parameter
                    // as the rank; type 524 does the same for skills.
                    return DraroTia.Business.bnCommonHelper.GetHeroEquipCntByRank(data, condparalist[1]);
                case 521://每日内力调息次数
                    return data.StatisticProfile.NeiliTiaoxiTimes;
                case 522://每日气血药使用次数
                    return data.StatisticProfile.DrugTimes;
                case 524://当前拥有的达到[p1]品的武功件数
                    return DraroTia.Business.bnCommonHelper.GetHeroSkillCntByRank(data, condparalist[1]);
                case 526://食材合成的次数
                    return data.StatisticProfile.Chickens;
                case 527://升级默契铺所需建筑等级
                    // Types 527 to 530 and 532 report a building level from the grow profile, not
                    // a counter.
                    return data.GrowProfile.Build_MoneyLevel;
                case 528://升级布匹坊所需建筑等级
                    return data.GrowProfile.Build_GoldLevel;
                case 529://升级镖罗坊所需建筑等级
                    return data.GrowProfile.Build_DisbandCoinLevel;
                case 530://升级烛照铺所需建筑等级
                    return data.GrowProfile.Build_GfPointLevel;
                case 531://引导挂机领取奖励次数
                    return data.StatisticProfile.AFKGetTimes;
                case 532://升级人气馒头铺所需建筑等级
                    return data.GrowProfile.Build_BreadLevel;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// One inventory item record. Its fields live in the entity's keyed data, while the config
    /// entry for its id is cached in stinfo; canCompose is a plain field outside that data.
    /// </summary>
    public class Stuff : Entity
    {
        /// <summary>
        /// Cache for stInfo; it is refreshed whenever its id no longer matches the record's id.
        /// </summary>
        private Game.Config.ItemInfo stinfo;
        public bool canCompose = false;

        /// <summary>
        /// Set from the container index in the constructor, so GetStuff finds a record by the key
        /// it is stored under.
        /// </summary>
        public string Token
        {
            get { return Get<string>("token"); }
            set { Set("token", value); }
        }
        public int id
        {
            get { return Get<int>("id"); }
            set { Set("id", value); }
        }
        public int Level
        {
            get { return Get<int>("lvl"); }
            set { Set("lvl", value); }
        }
        /// <summary>
        /// A non-empty value marks the item as in use (see Used); bag counting and free-equipment
        /// queries leave such items out.
        /// </summary>
        public string htoken
        {
            get { return Get<string>("htoken"); }
            set { Set("htoken", value); }
        }
        public int Count
        {
            get { return Get<int>("count"); }
            set { Set("count", value); }
        }
        public int Exp
        {
            get { return Get<int>("exp"); }
            set { Set("exp", value); }
        }

        public Game.Config.ItemInfo stInfo
        {
            get
            {
                // Fetches again when nothing is cached or when id has changed since the last
                // fetch, so ChangeID needs no separate cache reset.
                if (stinfo == null || stinfo.id != id)
                {
                    stinfo = Game.Config.ConfigMgr.Instance.GetItemInfo(id);
                }
                return stinfo;
            }
        }

        public bool Used
        {
            get { return !string.IsNullOrEmpty(htoken); }
        }

        //增加装备经验，返回多余的经验
        public int AddExp(int val)
        {
            // Level is recomputed from the total experience. If that level equals the enhance
            // limit for the item's rank and level_id, only val minus overflow is kept and overflow
            // is returned; otherwise all of val is kept and 0 is returned. For example, Exp 50,
            // val 30 and a reported overflow of 10 at the limit leave Exp at 70 and return 10.
            int newExp = Exp + val;
            int overflow = 0;
            // Level is assigned before the limit check, so it is updated in both branches.
            Level = DraroTia.Business.bnCommonHelper.EquipLevelCalc(stInfo.rank, stInfo.level_id, newExp, out overflow);
            //如果达到最大了，则获取后面溢出的部分，用额外的经验算
            if (Level == Game.Config.ConfigHelper.GetEquipEnhanceLimit(stInfo.rank, stInfo.level_id))
            {
                Exp = Exp + (val - overflow);
                return overflow;
            }
            else
            {
                Exp = newExp;
                return 0;
            }
        }

        public void AddCount(int add)
        {
            // The whole add is refused when the result would pass the config stack size, leaving
            // Count unchanged. For example, Count 98, add 3 and stacked 99 throws.
            if ((Count + add) > stInfo.stacked)
            {
                throw new Exception(LanguageMgr.Instance.GetText("STUFF_72","堆叠数超过限制！"));
            }
            Count += add;
        }

        public void ReduceCount(int reduce)
        {
            // Using more than is held throws; reducing to exactly 0 is allowed, and this method
            // does not remove the record.
            if (reduce > Count)
            {
                throw new Exception(LanguageMgr.Instance.GetText("STUFF_79", "使用数量超过持有数量"));
            }
            Count -= reduce;
        }

        //获取强化素材带来的经验值
        public int GetEnhanceValue()
        {
            // Adds the item's own stored Exp to the configured base value for its rank and
            // level_id.
            int total = Game.Config.ConfigHelper.GetEnhanceValue(stInfo.rank, stInfo.level_id);
            return Exp + total;
        }

        public bool CanUse()
        {
            // Usable only when config usable is 1 and at least once items are held. For example,
            // once 3 with Count 2 is not usable.
            return !(stInfo.usable != 1 || stInfo.once > Count);
        }

        public void ChangeID(int id)
        {
            // Only the stored id changes; stInfo sees the mismatch and reloads on its next access.
            this.id = id;
        }

        public Stuff(Container container, string index, Dbase db = null, bool isDirty = true)
            : base(container, index, db, isDirty)
        {
            Token = index;
            // A new record, or stored data without an id, gets id 0 so the id key is written.
            if (db == null)
            {
                id = 0;
            }
            else if (!db.ContainsKey("id"))
            {
                id = 0;
            }
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Factory handed to StuffContainer's base constructor so the container builds Stuff
        /// records from stored data.
        /// </summary>
        public static Entity CreateEntity(Container container, string index, Dbase db, bool isDirty)
        {
            return new Stuff(container, index, db, isDirty);
        }
    }

    /// <summary>
    /// Bag of Stuff records; every query below is a linear scan over Values.
    /// </summary>
    public class StuffContainer : Container
    {
        /// <summary>
        /// Must equal the "stuffP" case in PlayerData.Refresh.
        /// </summary>
        override public string RefreshKey
        {
            get { return "stuffP"; }
        }
        public StuffContainer(IDataDomain domain, Dbase db = null) : base(domain, Stuff.CreateEntity, db)
        {
            if (db == null)
            {
                db = new Dbase();
            }
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Collects items whose id appears in idlist; with IncludeUsed false, items in use are
        /// skipped. Returns an empty list when nothing matches.
        /// </summary>
        public List<Stuff> GetStuffs(int[] idlist, bool IncludeUsed = true)
        {
            List<Stuff> stuffs = new List<Stuff>();
            foreach (Stuff stuff in Values)
            {
                if (FC.Contains(idlist, stuff.id))
                {
                    if (IncludeUsed)
                        stuffs.Add(stuff);
                    else if (!stuff.Used)
                        stuffs.Add(stuff);
                }
            }
            return stuffs;
        }

        /// <summary>
        /// Returns items whose config type is Equip; by default, items in use are skipped.
        /// </summary>
        public List<Stuff> GetEquips(bool FreeOnly = true)
        {
            List<Stuff> stuffs = new List<Stuff>();
            foreach (Stuff stuff in Values)
            {
                if (FreeOnly && stuff.Used)
                    continue;
                if (stuff.stInfo.type == Game.Config.ItemTypeDefine.Equip)
                {
                    stuffs.Add(stuff);
                }
            }
            return stuffs;
        }

        /// <summary>
        /// Finds a stack of the same id that can take add more without passing the stack size.
        /// Returns null for items with stacked 1 or below, or when every stack would overflow. For
        /// example, with stacked 99 a stack of 97 accepts add 2 but not add 3.
        /// </summary>
        public Stuff GetNotFullStuff(int id, int add)
        {
            if (Game.Config.ConfigMgr.Instance.GetItemInfo(id).stacked <= 1)
            {
                return null;
            }
            foreach (Stuff stuff in Values)
            {
                if (stuff.id == id && (stuff.Count + add) <= stuff.stInfo.stacked)
                {
                    return stuff;
                }
            }
            return null;
        }

        /// <summary>
        /// Sums Count over every record with this id; with includeUse false, stacks in use are left
        /// out.
        /// </summary>
        public int GetStuffTotalCount(int id, bool includeUse = true)
        {
            int total = 0;
            foreach (Stuff stuff in Values)
            {
                if (stuff.id == id)
                {
                    if (includeUse || !stuff.Used)
                        total += stuff.Count;
                }
            }
            return total;
        }

        //背包是否满了（300个格子）
        public bool IsFull()
        {
            // When there are fewer records than the capacity, the bag is not full and no scan is
            // needed. Otherwise the excluded records are taken off as in BagCount. For example,
            // capacity 300 and 305 records with 6 excluded leave 299, so the bag is not full.
            int count = Values.Count;
            if (count < GlobalConst.BagCapacity)
                return false;
            foreach (Stuff stuff in Values)
            {
                //背包里不算 正在使用的，数量为0的 材料物品类型的
                if (stuff.Used || stuff.Count == 0
                    || stuff.stInfo.type == Game.Config.ItemTypeDefine.RTool)
                {
                    count--;
                }
            }
            if (count >= GlobalConst.BagCapacity)
                return true;
            return false;
        }

        //背包中道具总数
        public int BagCount()
        {
            // Starts from the record count and subtracts each excluded record, giving the number
            // of slots counted against the capacity.
            int count = Values.Count;
            foreach (Stuff stuff in Values)
            {
                //不算 正在使用的，数量为0的 材料物品类型的
                if (stuff.Used || stuff.Count == 0
                    || stuff.stInfo.type == Game.Config.ItemTypeDefine.RTool)
                {
                    count--;
                }
            }
            return count;
        }

        //返回对应的token道具
        public Stuff GetStuff(string token)
        {
            // Linear search by token; returns null when no record matches.
            foreach (Stuff stuff in Values)
            {
                if (stuff.Token == token)
                    return stuff;
            }
            return null;
        }
    }

    //游戏中唯一的一个玩家对象，用来处理刷新信息
    public class PlayerData : DataDomain
    {
        /// <summary>
        /// These section names are used both when the constructor reads stored data and when
        /// ExportToDbase writes it. The other sections use literal names that must match in the
        /// same way.
        /// </summary>
        public const string KEY_FIELD_GROWP = "growprofile";
        public const string KEY_FIELD_STATP = "statprofile";

        public static Action<PlayerData> OnAfterInit;

        private PlayerProfile profile;
        /// <summary>
        /// The player's id is the domain key given to the constructor.
        /// </summary>
        public string Guid { get { return DomainKey; } }

        public PlayerProfile Profile { get { return profile; } }

        private HeroContainer heroContainer;
        public HeroContainer HeroMgr { get { return heroContainer; } }

        private SkillContainer skillContainer;
        public SkillContainer SkillMgr { get { return skillContainer; } }

        private StuffContainer stuffContainer;
        public StuffContainer StuffMgr { get { return stuffContainer; } }

        private GrowProfile growprofile;
        public GrowProfile GrowProfile { get { return growprofile; } }

        //杂货铺
        private ShopContainer0 shop0;
        public ShopContainer0 Shop0 { get { return shop0; } }
        //绝艺铺
        private ShopContainer1 shop1;
        public ShopContainer1 Shop1 { get { return shop1; } }
        //奇珍铺
        private ShopContainer2 shop2;
        public ShopContainer2 Shop2 { get { return shop2; } }

        private NoticeContainer notice;
        public NoticeContainer Notice { get { return notice; } }

        private StatisticProfile statprofile;
        public StatisticProfile StatisticProfile { get { return statprofile; } }

        /// <summary>
        /// Builds every store from its own named section of db, using a new empty Dbase when none
        /// is given; initialization is the separate Init step.
        /// </summary>
        public PlayerData(string domainKey, Dbase db = null) : base(domainKey, db, MsgType.UserUpdate)
        {
            if (db == null)
            {
                db = new Dbase();
            }
            profile = new PlayerProfile(this, db.QueryDbase("profile"));
            heroContainer = new HeroContainer(this, db.QueryDbase("heroprofile"));
            skillContainer = new SkillContainer(this, db.QueryDbase("skillprofile"));
            stuffContainer = new StuffContainer(this, db.QueryDbase("stuffprofile"));
            shop0 = new ShopContainer0(this, db.QueryDbase("shop0"));
            shop1 = new ShopContainer1(this, db.QueryDbase("shop1"));
            shop2 = new ShopContainer2(this, db.QueryDbase("shop2"));
            growprofile = new GrowProfile(this, db.QueryDbase(KEY_FIELD_GROWP));
            notice = new NoticeContainer(this, db.QueryDbase("notice"));
            statprofile = new StatisticProfile(this, db.QueryDbase(KEY_FIELD_STATP));
        }

        /// <summary>
        /// Initializes the domain first, then each store in the order the constructor built them.
        /// </summary>
        public override void Init()
        {
            base.Init();
            profile.Init();
            heroContainer.Init();
            skillContainer.Init();
            stuffContainer.Init();
            shop0.Init();
            shop1.Init();
            shop2.Init();
            growprofile.Init();
            notice.Init();
            statprofile.Init();
        }

        /// <summary>
        /// Disposes each store and clears its field, so the matching properties return null
        /// afterwards.
        /// </summary>
        public override void Dispose()
        {
            profile.Dispose();
            profile = null;
            heroContainer.Dispose();
            heroContainer = null;
            skillContainer.Dispose();
            skillContainer = null;
            stuffContainer.Dispose();
            stuffContainer = null;
            shop0.Dispose();
            shop0 = null;
            shop1.Dispose();
            shop1 = null;
            shop2.Dispose();
            shop2 = null;
            growprofile.Dispose();
            growprofile = null;
            notice.Dispose();
            notice = null;
            statprofile.Dispose();
            statprofile = null;
        }

        /// <summary>
        /// A refresh message names its target store in rKey and carries the payload in rInfo. The
        /// key picks one store, and unknown keys are ignored. The keys must match each store's
        /// RefreshKey, such as "staticP" and "stuffP".
        /// </summary>
        public override void Refresh(Dbase db)
        {
            var rif = db.QueryDbase("rInfo");
            string dbk = db.QueryString("rKey");
            switch (dbk)
            {
                case "playerP":
                    profile.Refresh(rif);
                    break;
                case "heroP":
                    heroContainer.Refresh(rif);
                    break;
                case "skillP":
                    skillContainer.Refresh(rif);
                    break;
                case "stuffP":
                    stuffContainer.Refresh(rif);
                    break;
                case "shop0":
                    // For shops 0 and 1, an rC value of 1 empties the shop before the payload is
                    // applied, so the payload replaces the contents instead of merging with them;
                    // shop2 has no such step.
                    if (db.ContainsKey("rC") && db.QueryInt("rC") == 1)
                    {
                        shop0.Clear();
                    }
                    shop0.Refresh(rif);
                    break;
                case "shop1":
                    if (db.ContainsKey("rC") && db.QueryInt("rC") == 1)
                    {
                        shop1.Clear();
                    }
                    shop1.Refresh(rif);
                    break;
                case "shop2":
                    shop2.Refresh(rif);
                    break;
                case "growP":
                    growprofile.Refresh(rif);
                    break;
                case "notice":
                    notice.Refresh(rif);
                    break;
                case "staticP":
                    statprofile.Refresh(rif);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes each store's data under the same section names the constructor reads.
        /// </summary>
        public override Dbase ExportToDbase()
        {
            return new Dbase
            {
                {"profile", profile.GetReadOnlyDbase()},
                {"heroprofile", heroContainer.GetReadOnlyDbase()},
                {"skillprofile", skillContainer.GetReadOnlyDbase()},
                {"stuffprofile", stuffContainer.GetReadOnlyDbase()},
                {"shop0", shop0.GetReadOnlyDbase()},
                {"shop1", shop1.GetReadOnlyDbase()},
                {"shop2", shop2.GetReadOnlyDbase()},
                {KEY_FIELD_GROWP, growprofile.GetReadOnlyDbase()},
                {"notice", notice.GetReadOnlyDbase()},
                {KEY_FIELD_STATP, statprofile.GetReadOnlyDbase()}
            };
        }

        /// <summary>
        /// Collects one refresh payload per store, in construction order, ten in all.
        /// </summary>
        public Dbase[] ExportToRefreshDb()
        {
            var datas = new List<Dbase>
            {
                profile.GetRefreshDb(),
                heroContainer.GetRefreshDb(),
                skillContainer.GetRefreshDb(),
                stuffContainer.GetRefreshDb(),
                shop0.GetRefreshDb(),
                shop1.GetRefreshDb(),
                shop2.GetRefreshDb(),
                growprofile.GetRefreshDb(),
                notice.GetRefreshDb(),
                statprofile.GetRefreshDb(),
            };
            return datas.ToArray();
        }

        /// <summary>
        /// Maps shop type 0, 1 or 2 to its container; any other type gives null.
        /// </summary>
        public Container GetShop(int type)
        {
            switch (type)
            {
                case 0:
                    return shop0;
                case 1:
                    return shop1;
                case 2:
                    return shop2;
                default:
                    return null;
            }
        }

        //调整数据
        public void AdjustData()
        {
            // Once the skill store holds more than 900 entries, every priv skill is removed except
            // those whose index matches the S1 value of a hero that is not the role. Keys are
            // gathered first and removed afterwards so the store is not changed while Values is
            // being looped over.
            List<string> keys = new List<string>();
            if (skillContainer.Count > 900)
            {
                keys.Clear();
                //停用的武功
                List<string> stopSkillIndex = new List<string>();
                foreach (Hero hero in heroContainer.Values)
                {
                    if (!hero.IsRole)
                        stopSkillIndex.Add(hero.S1);
                }
                foreach (Skill skill in skillContainer.Values)
                {
                    if (skill.priv)
                    {
                        if (!stopSkillIndex.Contains(skill.Index))
                        {
                            keys.Add(skill.Index);
                        }
                    }
                }
                for (int i = 0; i < keys.Count; i++)
                {
                    skillContainer.Remove(keys[i]);
                }
            }
        }
    }
}
