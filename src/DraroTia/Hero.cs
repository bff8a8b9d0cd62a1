/*
 * Wraps one stored record as an Entity, where each persisted property reads and writes a short
 * string key through Get and Set. Config-derived values such as hInfo, hgInfo and Quality are
 * looked up again on every read, using the stored id and level. Combat stats are not stored on the
 * hero: each getter takes a base value from the owning PlayerData's profile and, for most stats,
 * applies the equipment bonus for this hero. Skills fill slots S1 to S3, equipment lives in a
 * nested Dbase keyed by slot number, and an empty string marks an empty slot.
 */
using System;
using Swift;
using Swift.Lib;
using DraroTia.Business;
using Game.Config;

namespace DraroTia
{
    /// <summary>
    /// 英雄数据，多个英雄组成英雄组
    /// </summary>
    public class Hero : Entity
    {
        /// <summary>
        /// The constructor sets this to the container index, overwriting any token already stored
        /// in the record.
        /// </summary>
        public string Token
        {
            get { return Get<string>("token"); }
            set { Set<string>("token", value); }
        }

        /// <summary>
        /// 英雄ID，策划表格ID
        /// </summary>
        public int id
        {
            // Changing id switches which configuration hInfo and Quality read, since both look it
            // up again on each access; Upgrade relies on this.
            get { return Get<int>("id"); }
            set { Set<int>("id", value); }
        }

        /// <summary>
        /// 英雄的等级
        /// </summary>
        public int Level
        {
            // Level drives only the hgInfo lookup here; the stat getters below take their base
            // values from the owner's profile, not from this level.
            get { return Get<int>("level"); }
            set { Set<int>("level", value); }
        }

        /// <summary>
        /// 这个英雄是否是主角
        /// </summary>
        public bool IsRole
        {
            // HeroContainer.GetHero and GetHeroToken stop at the first hero with this flag set, so
            // if several carry it only the first in iteration order is found.
            get { return Get<bool>("role"); }
            set { Set<bool>("role", value); }
        }

        /// <summary>
        /// 栏位1已习得技能
        /// </summary>
        public string S1
        {
            // HasSkill treats both null and an empty string as no skill in this slot, and the same
            // holds for S2 and S3.
            get { return Get<string>("s1"); }
            set { Set<string>("s1", value); }
        }

        /// <summary>
        /// 栏位2已习得技能
        /// </summary>
        public string S2
        {
            get { return Get<string>("s2"); }
            set { Set<string>("s2", value); }
        }

        /// <summary>
        /// 栏位3已习得技能
        /// </summary>
        public string S3
        {
            get { return Get<string>("s3"); }
            set { Set<string>("s3", value); }
        }

        /// <summary>
        /// 英雄装备信息
        /// </summary>
        public Dbase Equip
        {
            // Maps a slot number as text, such as "1", to an equipment token. Taking gear off
            // writes an empty string instead of deleting the key, and in-place edits reach Set
            // only when the Dbase is assigned back through this setter.
            get { return Get<Dbase>("equip"); }
            set { Set<Dbase>("equip", value); }
        }

        /// <summary>
        /// 英雄稀有度
        /// </summary>
        public int Quality
        {
            // Falls back to 0 when the config lookup for the current id returns null.
            get { return null != hInfo ? hInfo.rank : 0; }
        }

        public int VitalityLevel
        {
            // Constant 1, regardless of level or config.
            get { return 1; }
        }

        /// <summary>
        /// 英雄配置
        /// </summary>
        public HeroInfo hInfo
        {
            get
            {
                // Looked up on every access rather than cached, so it follows a change to id at
                // once.
                return ConfigMgr.Instance.GetHeroInfo(id);
            }
        }

        /// <summary>
        /// 英雄等级配置
        /// </summary>
        public HeroGradeInfo hgInfo
        {
            get
            {
                // Keyed by Level, so UpLevel changes which row this returns.
                return ConfigMgr.Instance.GetHeroGradeInfo(Level);
            }
        }

        /// <summary>
        /// 生命值=基础生命值(等级成长值)+装备加成
        /// </summary>
        public int HP
        {
            get
            {
                // The base is the owner's shared Profile value, so every hero under the same
                // PlayerData starts from the same number. Only the bonus built by HeroEquipAddCalc
                // from this hero and the key "hp" can differ between heroes.
                float deriveVal = GetOwner<PlayerData>().Profile.QiXue;
                // The float base goes in and an int comes out; each stat below repeats this
                // pattern with its own profile field and equipment key.
                return bnCommonHelper.HeroEquipAddCalc("hp", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        /// <summary>
        /// 攻击=基础攻击(等级成长值)+装备加成
        /// </summary>
        public int Attack
        {
            get
            {
                float deriveVal = GetOwner<PlayerData>().Profile.GongJi;
                return bnCommonHelper.HeroEquipAddCalc("attack", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        /// <summary>
        /// 防御=基础防御(等级成长值)+装备加成
        /// </summary>
        public int Defend
        {
            get
            {
                float deriveVal = GetOwner<PlayerData>().Profile.FangYu;
                // The equipment key here is "defence", not the property name; keep the two in step
                // when editing.
                return bnCommonHelper.HeroEquipAddCalc("defence", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        public int Agi
        {
            get
            {
                // Agi pairs Profile.BingQi with the key "agi"; Str and Mag below pair WaiGong with
                // "str" and NeiGong with "mag" in the same way.
                float deriveVal = GetOwner<PlayerData>().Profile.BingQi;
                return bnCommonHelper.HeroEquipAddCalc("agi", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        public int Str
        {
            get
            {
                float deriveVal = GetOwner<PlayerData>().Profile.WaiGong;
                return bnCommonHelper.HeroEquipAddCalc("str", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        public int Mag
        {
            get
            {
                float deriveVal = GetOwner<PlayerData>().Profile.NeiGong;
                return bnCommonHelper.HeroEquipAddCalc("mag", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        /// <summary>
        /// 内力值
        /// </summary>
        public int Neili
        {
            get
            {
                // Uses the profile's base value only, with no equipment bonus, unlike the stats
                // above.
                return GetOwner<PlayerData>().Profile.GetNeiliVal_base();
            }
        }

        /// <summary>
        /// 内力ID
        /// </summary>
        public int NeiliID
        {
            get
            {
                return GetOwner<PlayerData>().Profile.NeiliID;
            }
        }

        /// <summary>
        /// 先攻=基础先攻(等级成长值)+装备加成
        /// </summary>
        public int Quick
        {
            get
            {
                float deriveVal = GetOwner<PlayerData>().Profile.AttackFirst;
                return bnCommonHelper.HeroEquipAddCalc("quick", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        /// <summary>
        /// 命中=基础命中(等级成长值)+装备加成
        /// </summary>
        public int Hit
        {
            get
            {
                float deriveVal = GetOwner<PlayerData>().Profile.Hit;
                return bnCommonHelper.HeroEquipAddCalc("hit", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        /// <summary>
        /// 闪避=基础闪避(等级成长值)+装备加成
        /// </summary>
        public int Dodge
        {
            get
            {
                float deriveVal = GetOwner<PlayerData>().Profile.Dodge;
                return bnCommonHelper.HeroEquipAddCalc("dodge", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        /// <summary>
        /// 架挡=基础架挡(等级成长值)+装备加成
        /// </summary>
        public int Block
        {
            get
            {
                float deriveVal = GetOwner<PlayerData>().Profile.Block;
                return bnCommonHelper.HeroEquipAddCalc("block", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        /// <summary>
        /// 暴击=基础暴击(等级成长值)+装备加成
        /// </summary>
        public int Critical
        {
            get
            {
                float deriveVal = GetOwner<PlayerData>().Profile.Critical;
                // The equipment key is "ctc", and CriticalProtect below uses "ctcp"; they differ
                // from the property names.
                return bnCommonHelper.HeroEquipAddCalc("ctc", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        /// <summary>
        /// 暴抗=基础暴抗(等级成长值)+装备加成
        /// </summary>
        public int CriticalProtect
        {
            get
            {
                float deriveVal = GetOwner<PlayerData>().Profile.CriticalProtect;
                return bnCommonHelper.HeroEquipAddCalc("ctcp", this).ApplyToVal_Int(deriveVal, true);
            }
        }

        /// <summary>
        /// 兵抗=基础兵抗(等级成长值)
        /// </summary>
        public int Weapon_resistance
        {
            get
            {
                // The three resistances skip HeroEquipAddCalc, so equipment does not affect them
                // through these getters.
                return GetOwner<PlayerData>().Profile.BQProtect;
            }
        }

        /// <summary>
        /// 外抗=基础外抗(等级成长值)
        /// </summary>
        public int Surgery_resistance
        {
            get
            {
                return GetOwner<PlayerData>().Profile.WGProtect;
            }
        }

        /// <summary>
        /// 内抗=基础内抗(等级成长值)
        /// </summary>
        public int Magic_resistance
        {
            get
            {
                return GetOwner<PlayerData>().Profile.NGProtect;
            }
        }

        /// <summary>
        /// 自身内伤减免，万分比
        /// </summary>
        public int NeiliPunishReduce_Self
        {
            get
            {
                // Read from GrowProfile rather than Profile, as are the two properties that
                // follow.
                return GetOwner<PlayerData>().GrowProfile.SelfPunishReduce;
            }
        }

        /// <summary>
        /// 对手内伤增加，万分比
        /// </summary>
        public int NeiliPunishAdd_Enemy
        {
            get
            {
                return GetOwner<PlayerData>().GrowProfile.EnemyPunishAdd;
            }
        }

        /// <summary>
        /// 英雄的内力初始化，万分比
        /// </summary>
        public int InitEnergy
        {
            get
            {
                return GetOwner<PlayerData>().GrowProfile.InitEnergyAdd;
            }
        }

        public void Upgrade()
        {
            // Replaces id with the next rank in the same config group, so hInfo must resolve for
            // the current id or this dereference fails. Afterwards hInfo and Quality reflect the
            // new id on their next read, while Level, skills and equipment stay as they were.
            id = ConfigHelper.GetNextHeroRank(hInfo.group, Quality);
        }

        public void UpLevel()
        {
            // No upper bound is checked here; hgInfo simply looks up the new level on its next
            // read.
            Level++;
        }

        public Hero(Container container, string index, Dbase db = null, bool isDirty = true) : base(container, index, db, isDirty)
        {
            // Runs after the base constructor has received db, and replaces any stored token with
            // the index.
            Token = index;
            if (null == db)
            {
                // A brand-new hero starts with id 0, level 1, no role flag, empty skill slots and
                // an empty equipment Dbase.
                id = 0;
                Level = 1;
                IsRole = false;
                S1 = string.Empty;
                S2 = string.Empty;
                S3 = string.Empty;
                Equip = new Dbase();
            }
            else
            {
                // For a loaded record, only the keys id, level, role, s2, s3 and equip get a
                // default, and only when absent; stored values are left alone.
                if (!db.ContainsKey("id"))
                {
                    id = 0;
                }
                if (!db.ContainsKey("level"))
                {
                    Level = 1;
                }
                if (!db.ContainsKey("role"))
                {
                    IsRole = false;
                }
                if (!db.ContainsKey("s2"))
                {
                    S2 = string.Empty;
                }
                if (!db.ContainsKey("s3"))
                {
                    S3 = string.Empty;
                }
                if (!db.ContainsKey("equip"))
                {
                    Equip = new Dbase();
                }
            }
        }

        public bool HasSkill(int index)
        {
            // Only slots 1 to 3 exist. Any other index throws, with the message taken from
            // LanguageMgr under HERO_313 and a built-in fallback text.
            switch (index)
            {
                case 1:
                    return !string.IsNullOrEmpty(S1);
                case 2:
                    return !string.IsNullOrEmpty(S2);
                case 3:
                    return !string.IsNullOrEmpty(S3);
            }
            throw new Exception(LanguageMgr.Instance.GetText("HERO_313", "技能索引错误！"));
        }

        public string GetSkill(int index)
        {
            // Returns the raw slot value, which may be empty, under the same index rule and
            // exception as HasSkill.
            switch (index)
            {
                case 1:
                    return S1;
                case 2:
                    return S2;
                case 3:
                    return S3;
            }
            throw new Exception(LanguageMgr.Instance.GetText("HERO_313", "技能索引错误！"));
        }

        public bool HasEquip(int index)
        {
            // The slot key is the number as text, so index 2 checks key "2". A key holding an
            // empty string, as TakeOffEquip leaves behind, counts as no equipment.
            return Equip.ContainsKey(index.ToString()) && !string.IsNullOrEmpty(Equip.QueryString(index.ToString()));
        }

        /// <summary>
        /// 根据唯一index查找该英雄是否存在该装备
        /// </summary>
        /// <param name="etoken"></param>
        /// <returns></returns>
        public bool HasEquip(string etoken)
        {
            // A null or empty token returns false up front, so emptied slots are never reported as
            // a match.
            if (string.IsNullOrEmpty(etoken)) return false;
            foreach (var value in Equip.Values)
            {
                // The cast requires every value in the equip Dbase to be a string.
                if (((string) value).Equals(etoken))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasEquips()
        {
            // Checks slots 1 to 4 only; entries under any other key are ignored.
            for (int i = 1; i < 5; i++)
            {
                if (HasEquip(i))
                {
                    return true;
                }
            }
            return false;
        }

        public string GetEquip(int index)
        {
            // Gives an empty string rather than null for an empty or missing slot.
            return HasEquip(index) ? Equip.QueryString(index.ToString()) : string.Empty;
        }

        public string SetSkill(int idx, string stoken)
        {
            // Returns the token previously in the slot: with S2 = "a", SetSkill(2, "b") stores "b"
            // and returns "a". An index outside 1 to 3 changes nothing and returns an empty
            // string, whereas HasSkill throws.
            string skillToken = string.Empty;
            switch (idx)
            {
                case 1:
                    skillToken = S1;
                    S1 = stoken;
                    break;
                case 2:
                    skillToken = S2;
                    S2 = stoken;
                    break;
                case 3:
                    skillToken = S3;
                    S3 = stoken;
                    break;
            }
            return skillToken;
        }

        public string TakeOffSkill(int idx)
        {
            // Same contract as SetSkill, except that the slot is cleared to an empty string.
            string skillToken = string.Empty;
            switch (idx)
            {
                case 1:
                    skillToken = S1;
                    S1 = string.Empty;
                    break;
                case 2:
                    skillToken = S2;
                    S2 = string.Empty;
                    break;
                case 3:
                    skillToken = S3;
                    S3 = string.Empty;
                    break;
            }
            return skillToken;
        }

        public void TakeOffSkill(string stoken)
        {
            // Searches only slots 2 and 3, S2 first. When the token is in S2, the early return
            // leaves S3 untouched even if it holds the same token.
            if (stoken == S2)
            {
                S2 = string.Empty;
                return;
            }
            if (stoken == S3)
            {
                S3 = string.Empty;
            }
        }

        public string SetEquip(int idx, string etoken)
        {
            // The old token is read before it is overwritten, so the caller receives the displaced
            // item.
            var resEtoken = Equip.QueryString(idx.ToString());
            Equip.Set(idx.ToString(), etoken);
            // Reassigning the same Dbase passes the edited equipment back through
            // Set<Dbase>("equip"); the Set call above changed only the nested Dbase.
            Equip = Equip;
            return resEtoken;
        }

        public string TakeOffEquip(int idx)
        {
            var etoken = Equip.QueryString(idx.ToString());
            // The slot key stays with an empty value, which HasEquip and GetEquip treat as empty.
            Equip.Set(idx.ToString(), string.Empty);
            Equip = Equip;
            return etoken;
        }

        /// <summary>
        /// 根据装备唯一标识卸载英雄装备
        /// </summary>
        /// <param name="etoken"></param>
        public void TakeOffEquip(string etoken)
        {
            var idx = string.Empty;
            // Takes the first slot whose value equals etoken. The key is then parsed as an int, so
            // equipment keys have to be numeric text.
            foreach (string key in Equip.Keys)
            {
                if (Equip.QueryString(key) == etoken)
                {
                    idx = key;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(idx))
            {
                TakeOffEquip(int.Parse(idx));
            }
        }

        /// <summary>
        /// 清除带上的装备
        /// </summary>
        public void ClearEquip()
        {
            // Unlike TakeOffEquip, this removes the slot keys altogether; HasEquip reports false
            // either way.
            Equip.Clear();
            Equip = Equip;
        }

        /// <summary>
        /// 重写基类函数
        /// </summary>
        public override void Init()
        {
            // Adds nothing beyond the base initialisation.
            base.Init();
        }

        #region ContainerSpecialKit
        public static Entity CreateEntity(Container container, string index, Dbase db, bool isDirty)
        {
            // HeroContainer hands this factory to its base as the CreatEntityCallback for building
            // heroes from records.
            return new Hero(container, index, db, isDirty);
        }
        #endregion
    }
}
