/*
 * Wraps one owned martial skill as an Entity whose values live under short keys, and groups such
 * skills in a container. A skill stores a group id and a level. Its config record is found by
 * turning the gid and a level into a skill id through ConfigHelper, then reading that id from
 * ConfigMgr. The container's queries skip every skill whose priv flag is true. They look skills up
 * by group or by config skill id, or count them by rank, category or minimum level.
 */
using UnityEngine;
using Game.Config;
using Swift;
using Swift.Lib;
using System.Collections.Generic;

namespace DraroTia
{
    //玩家拥有的武功信息
    public class Skill : Entity
    {
        public bool IsCheck = true;
        public string Token
        {
            get { return Get<string>("token"); }
            set { Set("token", value); }
        }

        public int gid
        {
            get { return Get<int>("gid"); }
            set { Set("gid", value); }
        }

        public string htoken
        {
            get { return Get<string>("htoken"); }
            set { Set("htoken", value); }
        }

        public bool priv
        {
            get { return Get<bool>("priv"); }
            set { Set("priv", value); }
        }

        public int level
        {
            get { return Get<int>("lvl"); }
            set { Set("lvl", value); }
        }

        public int Exp
        {
            get { return Get<int>("exp"); }
            set { Set("exp", value); }
        }
        private SkillInfo skillinfo;
        public SkillInfo Info
        {
            get { return GetInfo(level); }
        }

        public bool Used
        {
            // True once htoken holds any non-empty string.
            get { return !string.IsNullOrEmpty(htoken); }
        }

        public bool isFullLevel
        {
            // Compares the current level with the limit that ConfigHelper gives for the rank of
            // the current level's config record.
            get { return level >= ConfigHelper.GetSkillLimit(Info.rank); }
        }

        //计算技能等级对应的ID
        public int GetSkillID(int lvl = 0)
        {
            // A lvl of 0 means the current level, so level 0 itself can't be requested explicitly;
            // Info relies on this by passing level.
            if (lvl == 0)
                return ConfigHelper.GetSkillID(gid, level);
            return ConfigHelper.GetSkillID(gid, lvl);
        }

        /// <param name="lvl">等级</param>
        /// <returns>等级信息</returns>
        public SkillInfo GetInfo(int lvl = 0)
        {
            int nSkillID = GetSkillID(lvl);
            return ConfigMgr.Instance.GetSkillInfo(nSkillID);
        }

        public Skill(Container container, string index, Dbase db = null, bool isDirty = true)
            : base(container, index, db, isDirty)
        {
            // The container index doubles as the skill's token.
            Token = index;
            //玩家自己身上的技能
            if (db == null)
            {
                // A skill created without data gets gid 0, an empty htoken so Used is false, and
                // priv false so the container queries include it.
                gid = 0;
                htoken = string.Empty;
                priv = false;
            }
            else
            {
                // Loaded data keeps its values; only gid is filled with 0 when the key is missing.
                if (!db.ContainsKey("gid"))
                    gid = 0;
            }
        }


        public override void Init()
        {
            base.Init();
        }

        public static Entity CreateEntity(Container container, string index, Dbase db, bool isDirty)
        {
            return new Skill(container, index, db, isDirty);
        }
    }

    //玩家拥有的武功列表
    public class SkillContainer : Container
    {
        public override string RefreshKey { get { return "skillP"; } }

        public SkillContainer(IDataDomain domain, Dbase db = null)
            : base(domain, Skill.CreateEntity, db)
        {
            if (db == null)
                db = new Dbase();
        }

        public override void Init()
        {
            base.Init();
        }

        public Skill GetSkill_gid(int gid)
        {
            // Returns the first non-priv skill with this group id, or null when there is none.
            foreach (Skill skill in Values)
            {
                if (skill.priv == false && skill.gid == gid)
                    return skill;
            }
            return null;
        }

        //按技能ID查找已学的武功
        public Skill GetSkill_id(int sid)
        {
            // Maps a config skill id to its group and searches by group, so the id for any level
            // finds the owned skill; an id missing from config gives null.
            SkillInfo info = ConfigMgr.Instance.GetSkillInfo(sid);
            if (info != null)
                return GetSkill_gid(info.group);//武功唯一性
            else
                return null;
        }

        //得到所有的自身武功
        public List<Skill> GetSkillList()
        {
            List<Skill> list = new List<Skill>();
            foreach (Skill skill in Values)
            {
                if (skill.priv == false)
                    list.Add(skill);
            }

            return list;
        }
        //得到所有的自身武功
        public List<int> GetSkillIDList()
        {
            List<int> list = new List<int>();
            foreach (Skill skill in Values)
            {
                if (skill.priv == false)
                    list.Add(skill.GetSkillID());
            }

            return list;
        }

        public int GetSkillCount()
        {
            // Builds the full non-priv list only to count it.
            return GetSkillList().Count;
        }
        public int GetSkillCount_Rank(int rank)
        {
            int Count = 0;
            foreach (Skill skill in Values)
            {
                if (skill.priv == false)
                {
                    // Uses each skill's config record at its current level, looked up on every
                    // iteration.
                    if (skill.Info.rank == rank)
                    {
                        Count++;
                    }
                }
            }
            return Count;
        }
        public int GetSkillCount_Cate(int cate)
        {
            int Count = 0;
            foreach (Skill skill in Values)
            {
                if (skill.priv == false)
                {
                    if (skill.Info.category == cate)
                    {
                        Count++;
                    }
                }
            }
            return Count;
        }
        public int GetSkillCount_Level(int Level)
        {
            int Count = 0;
            foreach (Skill skill in Values)
            {
                if (skill.priv == false)
                {
                    // Counts non-priv skills whose level is at or above the given level.
                    if (skill.level >= Level)
                    {
                        Count++;
                    }
                }
            }
            return Count;
        }
        public bool IsSkillLearned(int gid)
        {
            if (GetSkill_gid(gid) != null)
                return true;
            return false;
        }
    }
}
