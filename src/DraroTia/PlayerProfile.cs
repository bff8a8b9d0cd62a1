/*
 * Holds a player's profile as typed properties over values stored through Get and Set under short
 * string keys. These cover account and login records, currencies, shop and refresh timestamps,
 * base and combat stats, inner-power and stamina counters, learned courses, and stage map
 * progress. Mutator methods apply a signed change and clamp the result, usually at zero, with an
 * overflow guard on the currency adds. Nested Dbase values such as Sections and Cells are edited
 * in place and then assigned back to their property, so the edit passes through the same Set call
 * as any other write. Derived values such as inner power and force score combine stored fields
 * with config data read through ConfigMgr, ConfigHelper and the owning PlayerData.
 */
using UnityEngine;
using Swift.Lib;
using System.Collections.Generic;
using System;
using Swift;
using Game.Config;

namespace DraroTia
{
    // 玩家属性
    public class PlayerProfile : IProfile
    {
        public Dbase ClientInfo;						//客户端专用属性
        /// <summary>
        /// Key this profile reports through the RefreshKey override; the shop containers and the
        /// skill container each report their own distinct key.
        /// </summary>
        public override string RefreshKey { get { return "playerP"; } }
        /// <summary>
        /// Plain field that starts at 2; unlike the properties below, it is not kept under a key
        /// through Get and Set.
        /// </summary>
        public int FirstLogin = 2;                                      //初始化剧情。为2要播剧情

        public PlayerProfile(DataDomain dataDomain, Dbase db = null)
            : base(dataDomain, db)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        #region 账号相关
        /// <summary>
        /// The setter is private, so from outside the class only ResetAccount writes this, and it
        /// only ever sets 1; nothing here clears it back.
        /// </summary>
        public int Reset                //玩家是否重设账号
        {
            get { return Get<int>("rst"); }
            private set { Set("rst", value); }
        }

        public int num                  //玩家流水号 
        {
            get { return this.Get<int>("nm"); }
            set { this.Set("nm", value); }
        }

        public long RegisterTime        //账号创建的时间
        {
            get { return this.Get<long>("rt"); }
            set { this.Set("rt", value); }
        }

        public int Version              //上次成功登陆的版本
        {
            get { return this.Get<int>("version"); }
            set { this.Set("version", value); }
        }

        /// <summary>
        /// Stored as int, unlike RegisterTime and the refresh timestamps, which are long.
        /// </summary>
        public int LastOnlineTime       //上次上线时间
        {
            get { return this.Get<int>("lont"); }
            set { this.Set("lont", value); }
        }

        public int LastOfflineTime      //上次下线时间
        {
            get { return this.Get<int>("lofft"); }
            set { this.Set("lofft", value); }
        }

        public int TotalLoginTimes      //累计上线次数
        {
            get { return this.Get<int>("ttlt"); }
            set { this.Set("ttlt", value); }
        }

        public string Id
        {
            get { return this.Get<string>("id"); }
            set { this.Set("id", value); }
        }

        public string device
        {
            get { return this.Get<string>("dvc"); }
            set { this.Set("dvc", value); }
        }
        #endregion

        #region 基础属性

        public string Name
        {
            get { return Get<string>("name"); }
            set { Set("name", value); }
        }

        public int LotteryType
        {
            get { return Get<int>("lott"); }
            set { Set("lott", value); }
        }

        public int LotteryComTimes
        {
            get { return Get<int>("lotct"); }
            set { Set("lotct", value); }
        }

        public int LotteryProTimes
        {
            get { return Get<int>("lotpt"); }
            set { Set("lotpt", value); }
        }

        public int LotteryUseTimes
        {
            get { return Get<int>("lotut"); }
            set { Set("lotut", value); }
        }

        public int LotteryFreeBonus
        {
            get { return Get<int>("lotfb"); }
            set { Set("lotfb", value); }
        }

        public long LotterySwitchTime
        {
            get { return Get<long>("lotst"); }
            set { Set("lotst", value); }
        }

        public Dbase Wallow
        {
            get { return Get<Dbase>("wlw"); }
            set { Set("wlw", value); }
        }

        public int Chapter
        {
            get { return Get<int>("cpt"); }
            set { Set("cpt", value); }
        }

        /// <summary>
        /// Dbase keyed by section id written as a decimal string; ChangeSection edits it and then
        /// reassigns it.
        /// </summary>
        public Dbase Sections
        {
            get { return Get<Dbase>("sts"); }
            set { Set("sts", value); }
        }

        /// <summary>
        /// Dbase keyed by cell id written as a decimal string; ChangeCells, PassCell and
        /// ImportCells edit it and then reassign it.
        /// </summary>
        public Dbase Cells
        {
            get { return Get<Dbase>("cls"); }
            set { Set("cls", value); }
        }

        /// <summary>
        /// Not stored: each read asks bnCommonHelper to derive the count from the current Sections
        /// and Cells, so it reflects any cell or section edit at once.
        /// </summary>
        public int PassedCells
        {
            get { return DraroTia.Business.bnCommonHelper.GetPlayerPassedCells(Sections, Cells); }
        }

        public int MainStage
        {
            get { return Get<int>("mstage"); }
            set { Set("mstage", value); }
        }

        public int TowerStage
        {
            get { return Get<int>("tstage"); }
            set { Set("tstage", value); }
        }

        public int Gem
        {
            get { return Get<int>("gem"); }
            set { Set("gem", value); }
        }

        public int Money
        {
            get { return Get<int>("money"); }
            set { Set("money", value); }
        }

        //---------------
        // 门贡
        public int DisbandCoin
        {
            get { return Get<int>("dCoin"); }
            set { Set("dCoin", value); }
        }

        public long AFKLastGetTime
        {
            get { return Get<long>("afklgt"); }
            set { Set("afklgt", value); }
        }

        public long LastDailyRefreshTime
        {
            get { return Get<long>("ldrt"); }
            set { Set("ldrt", value); }
        }

        public long LastMorningRefreshTime
        {
            get { return Get<long>("lmrt"); }
            set { Set("lmrt", value); }
        }

        public long LastMonthRefreshTime
        {
            get { return Get<long>("lmonrt"); }
            set { Set("lmonrt", value); }
        }

        public long LastMoneyShopRefreshTime
        {
            get { return Get<long>("lmsrft"); }
            set { Set("lmsrft", value); }
        }

        public int MoneyShopRefreshTimes
        {
            get { return Get<int>("msrft"); }
            set { Set("msrft", value); }
        }

        /// <summary>
        /// Read with GetArray rather than Get&lt;long[]&gt;, unlike TaskList, which uses
        /// Get&lt;int[]&gt;; the setter stores the array as given.
        /// </summary>
        public long[] AFKLootCds
        {
            get { return GetArray<long>("afkcds"); }
            set { Set("afkcds", value); }
        }

        public int Sign
        {
            get { return Get<int>("sign"); }
            set { Set("sign", value); }
        }

        /// <summary>
        /// Indexed by task id, each entry holding that task's state; HasTask, GetTaskState and
        /// HasUnReceivedTask read it.
        /// </summary>
        public int[] TaskList
        {
            get { return Get<int[]>("task"); }
            set { Set("task", value); }
        }

        public bool DoneResearch
        {
            get { return Get<bool>("dr"); }
            set { Set("dr", value); }
        }

        public int Phase
        {
            get { return Get<int>("phase"); }
            set { Set("phase", value); }
        }

        public int Age
        {
            get { return Get<int>("age"); }
            set { Set("age", value); }
        }

        public int AgeCycle
        {
            get { return Get<int>("agecyc"); }
            set { Set("agecyc", value); }
        }

        public long LastAgeRefreshTime
        {
            get { return Get<long>("lart"); }
            set { Set("lart", value); }
        }

        public int QiXueZiZhi
        {
            get { return Get<int>("qxzz"); }
            set { Set("qxzz", value); }
        }

        public int GongJiZiZhi
        {
            get { return Get<int>("gjzz"); }
            set { Set("gjzz", value); }
        }

        public int FangYuZiZhi
        {
            get { return Get<int>("fyzz"); }
            set { Set("fyzz", value); }
        }

        public int BingQiZiZhi
        {
            get { return Get<int>("bqzz"); }
            set { Set("bqzz", value); }
        }

        public int WaiGongZiZhi
        {
            get { return Get<int>("wgzz"); }
            set { Set("wgzz", value); }
        }

        public int NeiGongZiZhi
        {
            get { return Get<int>("ngzz"); }
            set { Set("ngzz", value); }
        }

        public int QiXue
        {
            get { return Get<int>("qx"); }
            set { Set("qx", value); }
        }

        public int GongJi
        {
            get { return Get<int>("gj"); }
            set { Set("gj", value); }
        }

        public int FangYu
        {
            get { return Get<int>("fy"); }
            set { Set("fy", value); }
        }

        public int BingQi
        {
            get { return Get<int>("bq"); }
            set { Set("bq", value); }
        }

        public int WaiGong
        {
            get { return Get<int>("wg"); }
            set { Set("wg", value); }
        }

        public int NeiGong
        {
            get { return Get<int>("ng"); }
            set { Set("ng", value); }
        }

        public int AttackFirst
        {
            get { return Get<int>("af"); }
            set { Set("af", value); }
        }

        public int BQProtect
        {
            get { return Get<int>("bqp"); }
            set { Set("bqp", value); }
        }

        public int WGProtect
        {
            get { return Get<int>("wgp"); }
            set { Set("wgp", value); }
        }

        public int NGProtect
        {
            get { return Get<int>("ngp"); }
            set { Set("ngp", value); }
        }

        public int Hit
        {
            get { return Get<int>("hit"); }
            set { Set("hit", value); }
        }

        public int Dodge
        {
            get { return Get<int>("dodge"); }
            set { Set("dodge", value); }
        }

        public int Block
        {
            get { return Get<int>("block"); }
            set { Set("block", value); }
        }

        public int Critical
        {
            get { return Get<int>("ctc"); }
            set { Set("ctc", value); }
        }

        public int CriticalProtect
        {
            get { return Get<int>("ctcp"); }
            set { Set("ctcp", value); }
        }

        /// <summary>
        /// Stored, not computed on read; ChangeForceScore recomputes it, and none of the stat
        /// Change methods call that themselves.
        /// </summary>
        public int ForceScore
        {
            get { return Get<int>("score"); }
            set { Set("score", value); }
        }

        #endregion

        #region 内功
        /// <summary>
        /// Used as the id for the config lookups in GetNeiliVal and GetNeiliVal_base; ChangeNeili
        /// shifts it by a signed step.
        /// </summary>
        public int NeiliID
        {
            get { return Get<int>("neili"); }
            set { Set("neili", value); }
        }

        /// <summary>
        /// Static part of inner power; GetNeiliVal adds the config exp total for the current
        /// NeiliID and the accumulated NeiliExp on top of it.
        /// </summary>
        public int NeiliVal
        {
            get { return Get<int>("nlval"); }
            set { Set("nlval", value); }
        }

        public int NeiliExp
        {
            get { return Get<int>("nlexp"); }
            set { Set("nlexp", value); }
        }

        //内力恢复影响
        public int TiaoxiTimesAdd
        {
            get { return Get<int>("txta"); }
            set { Set("txta", value); }
        }

        public int TiaoxiTimes
        {
            get { return Get<int>("txtimes"); }
            set { Set("txtimes", value); }
        }

        public int TiaoXiEffectAdd
        {
            get { return Get<int>("txea"); }
            set { Set("txea", value); }
        }

        public int DrugTimesAdd
        {
            get { return Get<int>("fyta"); }
            set { Set("fyta", value); }
        }

        public int DrugTimes
        {
            get { return Get<int>("fytimes"); }
            set { Set("fytimes", value); }
        }

        public int DrugEffectAdd
        {
            get { return Get<int>("fyea"); }
            set { Set("fyea", value); }
        }
        //累积增長
        public long LastNeiliTime
        {
            get { return Get<long>("lnlt"); }
            set { Set("lnlt", value); }
        }

        public int NeiliSpeedAdd
        {
            get { return Get<int>("nlsa"); }
            set { Set("nlsa", value); }
        }

        #endregion


        #region 功法
        /// <summary>
        /// Maps each course id, written as its decimal string, to a state int; LearnCourse writes 1
        /// and GetCourseState reports 0 for an absent id.
        /// </summary>
        public Dbase CourseList
        {
            get { return Get<Dbase>("course"); }
            set { Set("course", value); }
        }
        #endregion

        #region 体力
        //体力上限增加
        public int FatigueLimitAdd
        {
            get { return Get<int>("fglmta"); }
            set { Set("fglmta", value); }
        }
        //当前体力
        public int Fatigue
        {
            get { return Get<int>("fatigue"); }
            set { Set("fatigue", value); }
        }
        //恢复速度增加
        public int FatigueRecoverAdd
        {
            get { return Get<int>("fra"); }
            set { Set("fra", value); }
        }
        //累积增長
        public long LastFatigueRecoverTime
        {
            get { return Get<long>("lfrt"); }
            set { Set("lfrt", value); }
        }
        #endregion

        #region 武功
        //武功持久增加
        public int SkillExpAdd
        {
            get { return Get<int>("sea"); }
            set { Set("sea", value); }
        }
        #endregion

        public void ResetAccount()
        {
            // Sets the flag to 1; no method here sets it back to 0.
            Reset = 1;
        }

        public void AddGem(int differ)
        {
            // Zero or negative amounts are ignored, so this can't subtract. In C#'s default
            // unchecked context a sum past int.MaxValue wraps negative, and the check turns that
            // into int.MaxValue: Gem at int.MaxValue - 5 plus 10 ends at int.MaxValue.
            if (differ <= 0)
                return;
            Gem += differ;
            if (Gem < 0)
                Gem = int.MaxValue;
        }

        public void SubGem(int differ)
        {
            // Zero or negative amounts are ignored, and the result floors at 0 rather than going
            // negative: Gem 30 minus 50 leaves 0.
            if (differ <= 0)
                return;
            Gem -= differ;
            if (Gem < 0)
                Gem = 0;
        }

        public void AddFriendShip(int differ)
        {
        }

        public void SubFriendShip(int differ)
        {
        }

        public void AddMoney(int differ)
        {
            // Same guard as AddGem: non-positive amounts are ignored and a wrapped negative sum
            // becomes int.MaxValue.
            if (differ <= 0)
                return;
            Money += differ;
            if (Money < 0)
                Money = int.MaxValue;

        }

        public void SubMoney(int differ)
        {
            // Same as SubGem: non-positive amounts are ignored and the result floors at 0.
            if (differ <= 0)
                return;
            Money -= differ;
            if (Money < 0)
                Money = 0;
        }

        public void AddPrestige(int differ)
        {
        }

        public void SubPrestige(int differ)
        {
        }

        public void AddSectExp(int differ)
        {
        }

        public void SubSectExp(int differ)
        {
        }

        public void AddHeroExp(int differ)
        {
        }

        public void SubHeroExp(int differ)
        {
        }

        public void AddSoul(int differ)
        {
        }

        public void SubSoul(int differ)
        {
        }

        public void AddDisbandCoin(int differ)
        {
            // Same overflow guard as AddGem and AddMoney, applied to DisbandCoin.
            if (differ <= 0)
                return;
            DisbandCoin += differ;
            if (DisbandCoin < 0)
                DisbandCoin = int.MaxValue;

        }

        public void SubDisbandCoin(int differ)
        {
            // Same floor at 0 as SubGem and SubMoney, applied to DisbandCoin.
            if (differ <= 0)
                return;
            DisbandCoin -= differ;
            if (DisbandCoin < 0)
                DisbandCoin = 0;
        }

        public void AddGuildCoin(int differ)
        {
        }

        public void SubGuildCoin(int differ)
        {
        }

        public void AddPuzzleCoin(int differ)
        {
        }

        public void SubPuzzleCoin(int differ)
        {
        }

        public void AddPvpCoin(int differ)
        {
        }

        public void SubPvpCoin(int differ)
        {
        }

        public void SetDoneResearch(bool done)
        {
            DoneResearch = done;
        }

        public bool HasTask(int taskid)
        {
            // Treats an id as present whenever it is below the array length, whatever the stored
            // value is. With three entries, ids 0 to 2 pass and id 3 fails.
            return taskid < TaskList.Length;
        }

        public int GetTaskState(int taskid)
        {
            // Returns the stored state for an id inside the array and -1 otherwise: with a length
            // of 3, id 5 yields -1.
            if (HasTask(taskid))
                return TaskList[taskid];
            return -1;
        }

        public bool HasUnReceivedTask()
        {
            // Linear scan that stops at the first entry equal to 1, the state this method treats
            // as not yet received; an empty array returns false.
            for (int i = 0; i < TaskList.Length; i++)
            {
                if (TaskList[i] == 1)
                    return true;
            }
            return false;
        }

        public void ChangeAge(int differ)
        {
            // Applies a signed change and floors the result at 0: Age 3 with differ -5 becomes 0.
            // Every stat Change method below follows the same pattern.
            Age = Math.Max(Age + differ, 0);
        }

        public void ChangeQiXueZiZhi(int differ)
        {
            QiXueZiZhi = Math.Max(QiXueZiZhi + differ, 0);
        }

        public void ChangeGongJiZiZhi(int differ)
        {
            GongJiZiZhi = Math.Max(GongJiZiZhi + differ, 0);
        }

        public void ChangeFangYuZiZhi(int differ)
        {
            FangYuZiZhi = Math.Max(FangYuZiZhi + differ, 0);
        }

        public void ChangeBingQiZiZhi(int differ)
        {
            BingQiZiZhi = Math.Max(BingQiZiZhi + differ, 0);
        }

        public void ChangeWaiGongZiZhi(int differ)
        {
            WaiGongZiZhi = Math.Max(WaiGongZiZhi + differ, 0);
        }

        public void ChangeNeiGongZiZhi(int differ)
        {
            NeiGongZiZhi = Math.Max(NeiGongZiZhi + differ, 0);
        }

        public void ChangeQiXue(int differ)
        {
            QiXue = Math.Max(QiXue + differ, 0);
        }

        public void ChangeGongJi(int differ)
        {
            GongJi = Math.Max(GongJi + differ, 0);
        }

        public void ChangeFangYu(int differ)
        {
            FangYu = Math.Max(FangYu + differ, 0);
        }

        public void ChangeBingQi(int differ)
        {
            BingQi = Math.Max(BingQi + differ, 0);
        }

        public void ChangeWaiGong(int differ)
        {
            WaiGong = Math.Max(WaiGong + differ, 0);
        }

        public void ChangeNeiGong(int differ)
        {
            NeiGong = Math.Max(NeiGong + differ, 0);
        }

        public void ChangeAttackFirst(int differ)
        {
            AttackFirst = Math.Max(AttackFirst + differ, 0);
        }

        public void ChangeBQProtect(int differ)
        {
            BQProtect = Math.Max(BQProtect + differ, 0);
        }

        public void ChangeWGProtect(int differ)
        {
            WGProtect = Math.Max(WGProtect + differ, 0);
        }

        public void ChangeNGProtect(int differ)
        {
            NGProtect = Math.Max(NGProtect + differ, 0);
        }

        public void ChangeHit(int differ)
        {
            Hit = Math.Max(Hit + differ, 0);
        }

        public void ChangeDodge(int differ)
        {
            Dodge = Math.Max(Dodge + differ, 0);
        }

        public void ChangeBlock(int differ)
        {
            Block = Math.Max(Block + differ, 0);
        }

        public void ChangeCritical(int differ)
        {
            Critical = Math.Max(Critical + differ, 0);
        }

        public void ChangeCriticalProtect(int differ)
        {
            CriticalProtect = Math.Max(CriticalProtect + differ, 0);
        }



        #region 功法
        /// <summary>
        /// 获取某个功法的状态
        /// </summary>
        /// <returns>状态 0 </returns>
        public int GetCourseState(int cid)
        {
            // Looks the course up under its decimal string id. An absent id gives 0, so a 0 result
            // can't tell a missing course from one stored with state 0.
            if (CourseList.ContainsKey(cid.ToString()))
                return CourseList.QueryInt(cid.ToString());
            return 0;//没有该武功
        }

        /// <summary>
        /// 学习功法，解锁该功法管理功能
        /// </summary>
        public void LearnCourse(int cid, bool sync = true)
        {
            // Writes state 1 whether or not the id was already present, so relearning a course
            // resets whatever state it had back to 1.
            if (!CourseList.ContainsKey(cid.ToString()))
                CourseList.Add(cid.ToString(), 1);
            else
                CourseList.SetInt(cid.ToString(), 1);
        }

        /// <summary>
        /// 学习功法
        /// </summary>
        public void LearnCourse(List<int> cidList)
        {
            // A null or empty list does nothing. Otherwise each id gets state 1 exactly as in the
            // single-id overload, and a duplicate id in the list just rewrites the same key.
            if (cidList == null || cidList.Count == 0)
                return;
            for (int i = 0; i < cidList.Count; i++)
            {
                int cid = cidList[i];
                if (!CourseList.ContainsKey(cid.ToString()))
                    CourseList.Add(cid.ToString(), 1);
                else
                    CourseList.SetInt(cid.ToString(), 1);
            }
        }

        /// <summary>
        /// 废弃武功
        /// </summary>
        public void AbandonCourse(int gid)
        {
            // Matching keys are collected first and removed after the loop, so CourseList is not
            // modified while its Keys are being enumerated.
            var list = new List<string>();
            CourseInfo info;
            foreach (string key in CourseList.Keys)
            {
                // Each key must parse as an integer, which holds for keys written by LearnCourse.
                // A course with no config entry is kept, because its group can't be matched.
                info = ConfigMgr.Instance.GetCourseInfo(int.Parse(key));
                if (info != null && info.group == gid)
                    list.Add(key);
            }
            if (list.Count > 0)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    CourseList.Remove(list[j]);
                }
            }
        }

        #endregion

        #region 内功

        /// <summary>
        /// 修改服药次数
        /// </summary>
        /// <param name="differ"></param>
        public void ChangeDrugTimes(int differ)
        {
            DrugTimes = Math.Max(DrugTimes + differ, 0);
        }

        /// <summary>
        /// 修改内力 顿悟加成次数
        /// </summary>
        public void ChangeTiaoXiTimes(int differ)
        {
            TiaoxiTimes = Math.Max(TiaoxiTimes + differ, 0);
        }

        /// <summary>
        /// 内力修为 增加减少
        /// </summary>
        /// <param name="differ"></param>
        public void ChangeNeiliExp(int differ)
        {
            NeiliExp = Math.Max(NeiliExp + differ, 0);
        }

        /// <summary>
        /// 内力 静态 增加/减少
        /// </summary>
        /// <param name="differ"></param>
        public void ChangeNeiliVal(int differ)
        {
            NeiliVal = Math.Max(NeiliVal + differ, 0);
        }

        /// <summary>
        /// 获取内力 实时内力
        /// </summary>
        /// <returns></returns>
        public int GetNeiliVal()
        {
            // Reads NeiliID through the owning PlayerData's Profile rather than through this
            // instance's own property.
            var pd = this.GetOwner<PlayerData>();
            int cid = pd.Profile.NeiliID;

            int totalcourseexp = ConfigHelper.GetTotalNeiliExp(cid);
            // Full inner power is the static value plus the config total for the current
            // inner-power id plus accumulated exp: NeiliVal 100, total 500 and NeiliExp 80 give
            // 680.
            return NeiliVal + totalcourseexp + NeiliExp;
        }

        public int GetNeiliVal_base()
        {
            var pd = this.GetOwner<PlayerData>();
            int cid = pd.Profile.NeiliID;

            int totalcourseexp = ConfigHelper.GetTotalNeiliExp(cid);
            var info = ConfigMgr.Instance.GetNeiliInfo(cid);
            // Caps the accumulated exp at the config exp for the current id. With the same numbers
            // and info.exp 50, the base value is 100 + 500 + 50 = 650 instead of 680.
            int exp = Math.Min(info.exp, NeiliExp);
            return NeiliVal + totalcourseexp + exp;
        }

        public void ChangeNeili(int differ)
        {
            // Moves the inner-power id by a signed step, floored at 0, so the next GetNeiliVal
            // call reads config for the new id.
            NeiliID = Math.Max(NeiliID + differ, 0);
        }

        /// <summary>
        /// 修改顿悟次数 / 加速恢复力量增长
        /// </summary>
        /// <param name="differ"></param>
        public void ChangeTiaoxiTimesAdd(int differ)
        {
            // Changing the bonus count also moves the current count by the same step:
            // TiaoxiTimesAdd 2 and TiaoxiTimes 1 with differ 3 become 5 and 4. Each value is
            // floored at 0 on its own.
            TiaoxiTimesAdd = Math.Max(TiaoxiTimesAdd + differ, 0);
            //运营活动刷新最大次数
            ChangeTiaoXiTimes(differ);
        }

        /// <summary>
        /// 修改顿悟效果 / 增加加速恢复力量增长
        /// </summary>
        /// <param name="differ"></param>
        public void ChangeTiaoXiEffectAdd(int differ)
        {
            TiaoXiEffectAdd = Math.Max(TiaoXiEffectAdd + differ, 0);
        }

        /// <summary>
        /// 修改丹药增长加成次数 / 加速恢复静态内力增长
        /// </summary>
        /// <param name="differ"></param>
        public void ChangeDrugTimesAdd(int differ)
        {
            // Same pairing as ChangeTiaoxiTimesAdd: DrugTimes moves by the same differ, and each
            // value is floored at 0 separately.
            DrugTimesAdd = Math.Max(DrugTimesAdd + differ, 0);
            //运营活动刷新最大次数
            ChangeDrugTimes(differ);
        }

        /// <summary>
        /// 修改丹药增长加成效果 / 加速恢复静态内力增长
        /// </summary>
        /// <param name="differ"></param>
        public void ChangeDrugEffectAdd(int differ)
        {
            DrugEffectAdd = Math.Max(DrugEffectAdd + differ, 0);
        }

        public void ChangeNeiliSpeedAdd(int differ)
        {
            NeiliSpeedAdd = Math.Max(NeiliSpeedAdd + differ, 0);
        }
        #endregion

        #region 体力
        public void ChangeFatigue(int differ)
        {
            // Floors at 0 only; no upper bound is applied here, whatever FatigueLimitAdd holds.
            Fatigue = Math.Max(Fatigue + differ, 0);
        }

        public void ChangeFatigueLimitAdd(int differ)
        {
            FatigueLimitAdd = Math.Max(FatigueLimitAdd + differ, 0);
        }

        public void ChangeFatigueRecoverAdd(int differ)
        {
            FatigueRecoverAdd = Math.Max(FatigueRecoverAdd + differ, 0);
        }

        public void ChangeForceScore()
        {
            // Recomputes the stored score from the whole owning PlayerData; call this after stat
            // changes, since the Change methods leave ForceScore as it was.
            ForceScore = DraroTia.Business.bnCommonHelper.ForceScoreCalc(GetOwner<PlayerData>());
        }
        #endregion

        public void ChangeShopRefreshTime(long time)
        {
            // Stores the time as given; the refresh count is kept separately in
            // MoneyShopRefreshTimes.
            LastMoneyShopRefreshTime = time;
        }
        public void AddMoneyShopRefreshTimes(int times)
        {
            // Adds the count and caps the result at 10, with no lower floor: 8 plus 5 stores 10,
            // while a negative count lowers the value.
            MoneyShopRefreshTimes = Math.Min(MoneyShopRefreshTimes + times, 10);
        }
        #region 武功
        public void ChangeSkillExpAdd(int differ)
        {
            SkillExpAdd = Math.Max(SkillExpAdd + differ, 0);
        }
        #endregion

        #region  副本
        public void ChangeChapter(int id)
        {
            // Overwrites the chapter id as given, with no range check.
            Chapter = id;
        }

        public void ChangeSection(int id, int state)
        {
            // Writes the section's state under its decimal string id. Sections is then assigned to
            // itself, so the edited Dbase goes back through the property's Set call.
            Sections.Set(id.ToString(), state);
            Sections = Sections;
        }

        public void ChangeCells(int cellid, int state)
        {
            // Same write-then-reassign pattern as ChangeSection, keyed by the cell id.
            Cells.Set(cellid.ToString(), state);
            Cells = Cells;
        }

        public void PassCell(int cellid)
        {
            // Removes the cell's entry rather than storing a passed state, then reassigns Cells
            // like the other cell edits.
            Cells.Remove(cellid.ToString());
            Cells = Cells;
        }

        public void ImportCells(List<MapGridInfo> lstcell, int state)
        {
            // Adds every grid id with the same state, using Add rather than Set, and reassigns
            // Cells once after the loop.
            for (int i = 0; i < lstcell.Count; i++)
            {
                Cells.Add(lstcell[i].id.ToString(), state);
            }
            Cells = Cells;
        }
        #endregion
    }
}
