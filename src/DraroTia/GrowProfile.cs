/*
 * Keeps one player's growth data in the profile's keyed store through Get/Set: condition states,
 * expectation entries, gongfa progress, quiz answers, initial combat bonuses, skill floors, and
 * limit and level pairs for five building categories. The AFK_ output values are not stored; each
 * is looked up in config from its category and the current building level. Each Change helper adds
 * a delta and clamps the result at zero. Setters for expectations, gongfa and skill floors only
 * touch ids that already have an entry, so entries must be created elsewhere first.
 */
using System.Collections.Generic;
using Swift.Lib;
using Swift;
using DraroTia.InnerCmd;
using System;
using ProjectS.Game;

namespace DraroTia
{
    /// <summary>
    /// 新手向导资料
    /// </summary>
    public class GrowProfile : IProfile
    {
		/// <summary>
		/// Created empty in the constructor and not stored under any profile key, unlike the
		/// properties below.
		/// </summary>
		public Dbase PropChangeInfo;
		/// <summary>
		/// Plain field, not part of the keyed data sent by GetRefreshDb.
		/// </summary>
		public long LastUseTime;

        public GrowProfile(IDataDomain domain, Dbase db = null)
            : base(domain, db)
        {
			PropChangeInfo = new Dbase();
        }

        /// <summary>
        /// Placed under "rKey" by IProfile.GetRefreshDb so the receiver can tell which profile the
        /// refresh is for.
        /// </summary>
        public override string RefreshKey { get { return "growP"; } }

		/// <summary>
		/// Indexed directly by condition id, so id 3 is element 3.
		/// </summary>
		public int[] CondList
		{
			get { return Get<int[]>("cond"); }
			set { Set<int[]>("cond", value); }
		}

		/// <summary>
		/// Keyed by the expectation id as a string; each entry is a Dbase holding state "s" and,
		/// once done, completion time "t".
		/// </summary>
		public Dbase ExpectList
		{
			get { return Get<Dbase>("eplist"); }
			set { Set<Dbase>("eplist", value); }
		}

		//功法进度
		public int GongfaPoint
		{
			get { return Get<int>("gfp"); }
			set { Set<int>("gfp", value); }
		}

		/// <summary>
		/// Maps a gongfa id string to its progress value.
		/// </summary>
		public Dbase GongfaList
		{
			get { return Get<Dbase>("gf"); }
			set { Set<Dbase>("gf", value); }
		}

		//答题
		//底板的记录方式是从1开始记录的，需要在interface层做一下-1处理
		public int[] InitChoice
		{
			get { return Get<int[]>("ic"); }
			set { Set<int[]>("ic", value); }
		}

    	//初始
		public int EnemyPunishAdd
		{
			get { return Get<int>("epa"); }
			set { Set<int>("epa", value); }
		}

		public int SelfPunishReduce
		{
			get { return Get<int>("spr"); }
			set { Set<int>("spr", value); }
		}

		public int InitEnergyAdd
		{
			get { return Get<int>("iea"); }
			set { Set<int>("iea", value); }
		}

		public int AttackEnergyAdd
		{
			get { return Get<int>("aea"); }
			set { Set<int>("aea", value); }
		}

		public int HurtEnergyAdd
		{
			get { return Get<int>("hea"); }
			set { Set<int>("hea", value); }
		}

		public int SkillEnergyAdd
		{
			get { return Get<int>("asea"); }
			set { Set<int>("asea", value); }
		}

		public Dbase SkillFloors
		{
			get { return Get<Dbase>("skf"); }
			set { Set<Dbase>("skf", value); }
		}

		/// <summary>
		/// Output at the current Money building level; raising Build_MoneyLevel changes this value
		/// at once because nothing is cached.
		/// </summary>
		public int AFK_Money
		{
			get { return  Game.Config.ConfigHelper.GetTUInfo(Game.Config.TentCateDefine.Money,this.Build_MoneyLevel).product_num;}
		}
		
		public int AFK_Gem
		{
			get { return Game.Config.ConfigHelper.GetTUInfo(Game.Config.TentCateDefine.Gold , this.Build_GoldLevel).product_num; }
		}

		public int AFK_DisbandCoin
		{
			get { return Game.Config.ConfigHelper.GetTUInfo(Game.Config.TentCateDefine.Disband , this.Build_DisbandCoinLevel).product_num; }
			
		}
		public int AFK_GongfaPoint
		{		
			get { return Game.Config.ConfigHelper.GetTUInfo(Game.Config.TentCateDefine.GfPoint , this.Build_GfPointLevel).product_num; }
			
		}
		public int AFK_Bread
		{
			get { return Game.Config.ConfigHelper.GetTUInfo(Game.Config.TentCateDefine.Bread , this.Build_BreadLevel).product_num; }

		}

		/// <summary>
		/// Stored bonus to the AFK time cap, changed only through ChangeAFKTimeMax in this class.
		/// </summary>
		public int AFK_MaxTimeAdd
		{
			get { return Get<int>("afkadd"); }
			set { Set<int>("afkadd", value); }
		}


		/// <summary>
		/// NEW TU 建造上限
		/// </summary>
		public int Build_MoneyLimit
		{
			get { return Get<int>("bml"); }
			set { Set<int>("bml", value); }
		}

		public int Build_GoldLimit
		{
			get { return Get<int>("bgl"); }
			set { Set<int>("bgl", value); }
		}

		public int Build_DisbandCoinLimit
		{
			get { return Get<int>("bdl"); }
			set { Set<int>("bdl", value); }
		}

		public int Build_GfPointLimit
		{
			get { return Get<int>("bgfl"); }
			set { Set<int>("bgfl", value); }
		}
		public int Build_BreadLimit
		{
			get { return Get<int>("brdl"); }
			set { Set<int>("brdl", value); }
		}


		// NEW TU 建造进度
		public int Build_MoneyLevel
		{
			get { return Get<int>("bmlvl"); }
			set { Set<int>("bmlvl", value); }
		}

		public int Build_GoldLevel
		{
			get { return Get<int>("bglvl"); }
			set { Set<int>("bglvl", value); }
		}

		public int Build_DisbandCoinLevel
		{
			get { return Get<int>("bdlvl"); }
			set { Set<int>("bdlvl", value); }
		}

		public int Build_GfPointLevel
		{
			get { return Get<int>("bgflvl"); }
			set { Set<int>("bgflvl", value); }
		}
		public int Build_BreadLevel
		{
			get { return Get<int>("brdlvl"); }
			set { Set<int>("brdlvl", value); }
		}


		#region  逻辑代码
		/// <summary>
		/// Ids at or past the end of CondList are skipped; the state is written into the array
		/// element in place.
		/// </summary>
		public void SetCondState(List<int> cidList, int state)
		{
			if (cidList == null || cidList.Count == 0)
				return;

			int cid = 0;
			for (int i = 0; i < cidList.Count; i++)
			{
				cid = cidList[i];
				if (cid < CondList.Length)
				{
					CondList.SetValue(state, cid);
				}
			}
		}

		/// <summary>
		/// For a list of length 10, cid 10 throws with the localized text followed by the id.
		/// </summary>
		public int GetCondState(int cid)
		{
			if (cid >= CondList.Length )
				throw new Exception(LanguageMgr.Instance.GetText("GROWPROFILE_80", "找不到条件id=") + cid);

			return CondList[cid];
		}

		/// <summary>
		/// Unknown ids are ignored, and the call returns early when the state is unchanged, so
		/// setting Done twice keeps the first "t".
		/// </summary>
		public void SetExpectState(int epID, int state, bool sync = true)
		{
			if (!ExpectList.ContainsKey(epID.ToString()))
				return;
			if (GetExpectState(epID) == state)
				return;
			Dbase expect = ExpectList.QueryDbase(epID.ToString());
			expect.SetInt("s", state);
			// Entering Done records the current time under t, replacing any earlier one.
			if(state == Game.Config.ExpectStateDefine.Done)
			{
				// 服务器记录完成时间
				if(expect.ContainsKey("t"))
				{
					expect.Set("t", TimeUtil.GetTime()); 
				}
				else
				{
					expect.Add("t", TimeUtil.GetTime()); 
				}
			}
		}

		/// <summary>
		/// Applies the single-id version to each id in list order; a null or empty list does
		/// nothing.
		/// </summary>
		public void SetExpectState(List<int> epIDList, int state, bool sync = true)
		{
			if (epIDList == null || epIDList.Count == 0)
				return;

			int epID = 0;
			for (int i = 0; i < epIDList.Count; i++)
			{
				epID = epIDList[i];
				SetExpectState(epID, state, sync);
			}
		}

		/// <summary>
		/// An id with no entry reads as Lock.
		/// </summary>
		public int GetExpectState(int epID)
		{
			if (ExpectList.ContainsKey(epID.ToString()))
				return ExpectList.QueryDbase(epID.ToString()).QueryInt("s");
			return Game.Config.ExpectStateDefine.Lock;
		}
		
		/// <summary>
		/// Returns 0 both when the id has no entry and when the entry has no "t" yet.
		/// </summary>
		public long GetExpectATime(int epID)
		{
			if (ExpectList.ContainsKey(epID.ToString()))
			{
				Dbase expect = ExpectList.QueryDbase(epID.ToString());
				if(expect.ContainsKey("t"))
				{
					return expect.QueryLong("t"); 
				}
				return 0;
			}
			return 0;
		}

		//获取期望还没有领取的最小id number
		public int GetFirstUnreceivedExpect()
		{
			// Scans every expectation id in config and keeps the smallest whose state is Unlock or
			// Done; ids 1, 2 and 3 in states Done, Lock and Unlock give 1, and no match gives
			// int.MaxValue.
			int ret = int.MaxValue;
			foreach(int id in Game.Config.ConfigMgr.Instance.GetExpectInfos().Keys)
			{
				int state = GetExpectState(id);
				if(state == Game.Config.ExpectStateDefine.Unlock || state == Game.Config.ExpectStateDefine.Done)
				{
					ret = Math.Min(ret, id);
				}
			}
			return ret;
		}

		public void SetGongfaProgress(int gfID, int pid, bool sync = true)
		{
			// Only an existing gongfa entry is overwritten; an unknown gfID is ignored.
			if (GongfaList.ContainsKey(gfID.ToString()))
			{
				GongfaList.Set(gfID.ToString(), pid);
			}
		}

		public int GetGongfaProgress(int gfID)
		{
			// An unknown gfID reads as 0.
			if (GongfaList.ContainsKey(gfID.ToString()))
				return GongfaList.QueryInt(gfID.ToString());
			return 0;
		}

		public void ChangeGongfaPoint(int differ)
		{
			// A point total of 3 with differ -5 becomes 0, not -2.
			GongfaPoint = Math.Max(GongfaPoint + differ, 0);
		}

		public void SetChoice(int index, int val)
		{
			// An index past the array end is ignored.
			if(index < InitChoice.Length)
			{
				InitChoice[index] = val;
				// Assigning the property to itself passes the changed array through Set again
				// after the in-place edit.
				InitChoice = InitChoice;
			}
		}

		// 获取当前在进行第几个问题，从0开始
		public int GetChoicePro()
		{
			// A negative entry marks an unanswered question, so {2, 1, -1, -1} gives 2; a null
			// array or one with no negatives gives -1.
			int ret = -1;
			if(InitChoice != null)
			{
				for(int i = 0; i < InitChoice.Length; i ++)
				{
					if(InitChoice[i] < 0)
					{
						return i;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the stored value as is, with no -1 adjustment; the upper bound comes from
		/// Answer.EnumEnd, not from InitChoice.Length.
		/// </summary>
		public int GetChoiceAnswer (int Qindex)
		{
			if(InitChoice == null || Qindex < 0 || Qindex > (int)Answer.EnumEnd - 1)	// 之外的Qindex 返回-1 因为是 index，所以-1少1
				return -1;
			return InitChoice[Qindex];
		}


		//初始属性
		public void ChangeEnemyPunishAdd(int differ)
		{
			// This and the following bonus helpers add differ and clamp at 0, e.g. 2 plus -5
			// stores 0.
			EnemyPunishAdd = Math.Max(EnemyPunishAdd + differ, 0);
		}

		public void ChangeSelfPunishReduce(int differ)
		{
			SelfPunishReduce = Math.Max(SelfPunishReduce + differ, 0);
		}

		public void ChangeInitEnergyAdd(int differ)
		{
			InitEnergyAdd = Math.Max(InitEnergyAdd + differ, 0);
		}

		public void ChangeAttackEnergyAdd(int differ)
		{
			AttackEnergyAdd = Math.Max(AttackEnergyAdd + differ, 0);
		}

		public void ChangeHurtEnergyAdd(int differ)
		{
			HurtEnergyAdd = Math.Max(HurtEnergyAdd + differ, 0);
		}

		public void ChangeSkillEnergyAdd(int differ)
		{
			SkillEnergyAdd = Math.Max(SkillEnergyAdd + differ, 0);
		}

		public void ChangeAFKTimeMax(int differ)
		{
			AFK_MaxTimeAdd = Math.Max(AFK_MaxTimeAdd + differ, 0);
		}

		public void SetSkillFloor(int floorID, int state, bool sync = true)
		{
			// Only floors that already have an entry are updated.
			if (SkillFloors.ContainsKey(floorID.ToString()))
			{
				SkillFloors.Set(floorID.ToString(), state);
			}
		}

		public int GetSkillFloor(int floorID)
		{
			// An unknown floor reads as 0.
			if (SkillFloors.ContainsKey(floorID.ToString()))
				return SkillFloors.QueryInt(floorID.ToString());
			return 0;
		}

		//挂机奖励
		public void ChangeAFK_Money(int differ)
		{
		}
		public void ChangeAFK_Gem(int differ)
		{
		}
		public void ChangeAFK_DisbandCoin(int differ)
		{
		}
		public void ChangeAFK_GongfaPoint(int differ)
		{
		}


		/// <summary>
		/// NEW TU 建造挂机
		/// </summary>
		public void ChangeBuild_MoneyLimit(int differ)
		{
			// Limits follow the same add-then-clamp-at-zero rule as the bonuses.
			Build_MoneyLimit = Math.Max(Build_MoneyLimit + differ, 0);
		}

		public void ChangeBuild_GoldLimit(int differ)
		{
			Build_GoldLimit = Math.Max(Build_GoldLimit + differ, 0);
		}

		public void ChangeBuild_DisbandCoinLimit(int differ)
		{
			Build_DisbandCoinLimit = Math.Max(Build_DisbandCoinLimit + differ, 0);
		}
		public void ChangeBuild_GfPointLimit(int differ)
		{
			Build_GfPointLimit = Math.Max(Build_GfPointLimit + differ, 0);
		}
		public void ChangeBuild_BreadLimit(int differ)
		{
			Build_BreadLimit = Math.Max(Build_BreadLimit + differ, 0);
		}
		//level
		public void ChangeBuild_MoneyLevel(int differ)
		{
			// Levels are clamped at zero only; nothing in these helpers compares a level with its
			// Build_ limit.
			Build_MoneyLevel = Math.Max(Build_MoneyLevel + differ, 0);
		}

		public void ChangeBuild_GoldLevel(int differ)
		{
			Build_GoldLevel = Math.Max(Build_GoldLevel + differ, 0);
		}

		public void ChangeBuild_DisbandCoinLevel(int differ)
		{
			Build_DisbandCoinLevel = Math.Max(Build_DisbandCoinLevel + differ, 0);
		}

		public void ChangeBuild_GfPointLevel(int differ)
		{
			Build_GfPointLevel = Math.Max(Build_GfPointLevel + differ, 0);
		}
		public void ChangeBuild_BreadLevel(int differ)
		{
			Build_BreadLevel = Math.Max(Build_BreadLevel + differ, 0);
		}

		/// <summary>
		/// 获取建造信息
		/// </summary>
		public int GetBuildLevel(int category)
		{
			// Returns -1 for a category outside the five handled here.
			switch(category)
			{
				case Game.Config.TentCateDefine.Money:
				return this.Build_MoneyLevel;
				case Game.Config.TentCateDefine.Gold:
				return this.Build_GoldLevel;
				case Game.Config.TentCateDefine.Disband:
				return this.Build_DisbandCoinLevel;
				case Game.Config.TentCateDefine.GfPoint:
				return this.Build_GfPointLevel;
				case Game.Config.TentCateDefine.Bread:
				return this.Build_BreadLevel;
                    
			}
			return -1;
		}
		/// <summary>
		///  获取建造信息上限
		/// </summary>
		public int GetBuildLevelLimit(int category)
		{
			// Returns -1 for a category outside the five handled here, mirroring GetBuildLevel.
			switch(category)
			{
				case Game.Config.TentCateDefine.Money:
				return this.Build_MoneyLimit;
				case Game.Config.TentCateDefine.Gold:
				return this.Build_GoldLimit;
				case Game.Config.TentCateDefine.Disband:
				return this.Build_DisbandCoinLimit;
				case Game.Config.TentCateDefine.GfPoint:
				return this.Build_GfPointLimit;
				case Game.Config.TentCateDefine.Bread:
				return this.Build_BreadLimit;
                    
			}
			return -1;
		}

		/// <summary>
		///  设置建造信息建造等级
		/// </summary>
		public void ChangeBuildLevel(int category , int differ = 1)
		{
			// With the default differ of 1 this raises the level by one; an unknown category
			// leaves every level unchanged.
			switch(category)
			{
				case Game.Config.TentCateDefine.Money:
				this.ChangeBuild_MoneyLevel(differ);
                    break;
				case Game.Config.TentCateDefine.Gold:
					ChangeBuild_GoldLevel(differ);
                    break;
				case Game.Config.TentCateDefine.Disband:
					ChangeBuild_DisbandCoinLevel(differ);
                    break;
				case Game.Config.TentCateDefine.GfPoint:
					ChangeBuild_GfPointLevel(differ);
                    break;
				case Game.Config.TentCateDefine.Bread:
					ChangeBuild_BreadLevel(differ);
                    break;

			}
			
		}


		#endregion
    }
}
