/*
 * Holds one combatant's battle stats, skill setup and live hp and energy. One of three loaders
 * fills it: NPC fight config, a player's hero and skills, or a stored Dbase snapshot. Each loader
 * copies the stats, sets totalhp to the loaded hp, and builds up to three skills from their config
 * ids, taking each cost from the skill config's vitality. GetAttrib and GetSkillAdd read through
 * Owner, which must already be the IBattle. Combat code changes hp and energy through Hurt, Heal,
 * AddEnergy and LoseEnergy, which keep hp within 0..totalhp and keep energy at 0 or above on loss.
 */
using System;
using DraroTia;
using Game.Config;
using Swift;
using Swift.Lib;

namespace DraroTia.Battle
{
	public class BattleHeroData
	{
		/// <summary>
		/// For players this is the hero id and for NPCs the NPC id, as passed to the constructor.
		/// BattleReport matches entries by it.
		/// </summary>
		public int id;
		public string name;
		public int level;

		public int attack;
		public int defend;
		/// <summary>
		/// Copied from hp at load time. Heal uses it as the ceiling.
		/// </summary>
		public int totalhp;
		public int hp;
		public int agi;
		public int str;
		public int mag;
		public int neili;
		/// <summary>
		/// For NPCs this is looked up from neili through ConfigHelper.GetNeiliInfoByVal. For heroes
		/// and snapshots it is copied as stored.
		/// </summary>
		public int neiliid;
		public int quick;
		public int hit;
		public int dodge;
		public int block;
		public int ctc;
		public int ctcp;
		public int weapon_resistance;
		public int surgery_resistance;
		public int magic_resistance;

		/// <summary>
		/// A skill id of 0 or less marks an empty slot. Cost and skill object are only filled for
		/// ids above 0, so on a fresh object an empty slot keeps cost 0 and a null skill.
		/// </summary>
		public int skillid_1;
		public int skillcost_1;
		public int skillid_2;
		public int skillcost_2;
		/// <summary>
		/// The combo values are compared against a RandomRange(1, 10001) roll in Canskill2 and
		/// Canskill3.
		/// </summary>
		public int skillcombo_2;
		public int skillid_3;
		public int skillcost_3;
		public int skillcombo_3;
		public BattleSkill skill1;
		public BattleSkill skill2;
		public BattleSkill skill3;

		// 自身内力惩罚折减
		public int neilipunishreduce_self;
		// 对方内力惩罚增强
		public int neilipunishadd_enemy;
		// 初始气势增减
		public int initenergyadd;
		// 攻击气势增减
		public int attackenergyadd;
		// 受击气势增减
		public int hurtenergyadd;
		// 技能气势增减
		public int skillenergyadd;
		// 技能伤害增减（弱点一击）
		public int damageadd;

		/// <summary>
		/// The managers' SetBattleIntf sets this to the battle. GetAttrib and GetSkillAdd read it
		/// as IBattle.
		/// </summary>
		public object Owner;
		public bool isNpc;
		/// <summary>
		/// Set to 1 for the left side and 2 for the right by the battle managers.
		/// </summary>
		public int camp;
		/// <summary>
		/// Changes only while slot 1 holds a skill; see AddEnergy and LoseEnergy.
		/// </summary>
		public int energy;
		/// <summary>
		/// Position within its side's hero list.
		/// </summary>
		public int index;

		public bool alive { get { return hp > 0; } }
		/// <summary>
		/// True only when slot 1 has a skill and energy covers its cost. For example, energy 50
		/// with cost 60 gives false.
		/// </summary>
		public bool canskill
		{ 
			get
			{
				return skillid_1 > 0 && (energy >= skillcost_1);
			}
		}

		/// <summary>
		/// Every read draws a new roll, so two reads in one turn can disagree. With skillcombo_2 =
		/// 2500, any roll up to 2500 passes. Canskill3 needs slots 2 and 3 but does not check slot
		/// 1.
		/// </summary>
		public bool Canskill2 { get { return (skillid_1 > 0)&&(skillid_2 > 0)&&(RandomUtil.Instance.RandomRange(1, 10001) <= skillcombo_2); } }
		public bool Canskill3 { get { return (skillid_2 > 0)&&(skillid_3 > 0)&&(RandomUtil.Instance.RandomRange(1, 10001) <= skillcombo_3); } }

		/// <summary>
		/// Each read does a fresh config lookup, and an empty slot gives null.
		/// </summary>
		public SkillInfo sInfo1 { get { return (skillid_1 <= 0) ? null : ConfigMgr.Instance.GetSkillInfo(skillid_1); } }
		public SkillInfo sInfo2 { get { return (skillid_2 <= 0) ? null : ConfigMgr.Instance.GetSkillInfo(skillid_2); } }
		public SkillInfo sInfo3 { get { return (skillid_3 <= 0) ? null : ConfigMgr.Instance.GetSkillInfo(skillid_3); } }

		public BattleHeroData(int heroid) { id = heroid; }

		/// <summary>
		/// Clamped at 0. For example, hp 30 taking 50 ends at 0, which makes alive false.
		/// </summary>
		public void Hurt(int dmg)
		{
			hp = Math.Max(hp - dmg, 0);
		}

		/// <summary>
		/// Capped at totalhp. For example, 90 of 100 healed by 25 ends at 100.
		/// </summary>
		public void Heal(int heal)
		{
			hp = Math.Min(hp + heal, totalhp);
		}

		/// <summary>
		/// Energy only grows when slot 1 holds a skill, and there is no upper cap here. The return
		/// value tells the caller whether the change was applied.
		/// </summary>
		public bool AddEnergy(int val)
		{
			if (skillid_1 > 0)
			{
				energy += val;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Uses the same gate as AddEnergy and floors at 0. For example, energy 20 losing 35 ends
		/// at 0.
		/// </summary>
		public bool LoseEnergy(int val)
		{
			if (skillid_1 > 0)
			{
				energy = Math.Max(energy - val, 0);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Gives default(T), which is null for reference types, when Owner is not a T.
		/// </summary>
		public T GetOwner<T>()
		{
			return (Owner is T) ? (T)Owner : default(T);
		}


		/// <summary>
		/// Maps the key to a base stat (the key "defence" reads defend), then applies the battle's
		/// adjustment for that key. Unknown keys and base values of 0 or less return 0 without
		/// asking the battle. A positive value needs Owner to be an IBattle.
		/// </summary>
		public int GetAttrib(IBattle ibat, string key)
		{
			int val = 0;
			switch (key)
			{
				case "attack":
					val = attack;
					break;
				case "defence":
					val = defend;
					break;
				case "str":
					val = str;
					break;
				case "agi":
					val = agi;
					break;
				case "mag":
					val = mag;
					break;
				case "neili":
					val = neili;
					break;
				case "quick":
					val = quick;
					break;
			}
			if (val > 0)
				return this.GetOwner<IBattle>().GetAttribAdjust(this, key).ApplyToVal_Int(val, true);
			else
				return 0;
		}

		/// <summary>
		/// Returns the battle's "skilladd" adjustment for this hero, so Owner must already be the
		/// battle.
		/// </summary>
		public DeltaData GetSkillAdd()
		{
			return this.GetOwner<IBattle>().GetAttribAdjust(this, "skilladd");
		}

		/// <summary>
		/// Zeroes only the four energy modifiers. Current energy and all other stats stay as they
		/// are.
		/// </summary>
		public void ClearEnergyProp()
		{
			initenergyadd = 0;
			attackenergyadd = 0;
			hurtenergyadd = 0;
			skillenergyadd = 0;
		}

		/// <summary>
		/// Does not set name or level; the caller fills those from the NPC entry. The config's
		/// energy value becomes initenergyadd, combo chances are copied straight from config, and
		/// the other energy modifiers and both neili penalties are zeroed.
		/// </summary>
		public void LoadNpcProper(int fid)
		{
			FightInfo fight = ConfigMgr.Instance.GetFightInfo(fid);

			hp = fight.hp;
			totalhp = hp;
			attack = fight.attack;
			defend = fight.defend;
			agi = fight.agi;
			str = fight.str;
			mag = fight.mag;
			neili = fight.neili;
			neiliid = ConfigHelper.GetNeiliInfoByVal(neili).id;
			quick = fight.quick;
			hit = fight.hit;
			dodge = fight.dodge;
			block = fight.block;
			ctc = fight.ctc;
			ctcp = fight.ctcp;
			weapon_resistance = fight.weapon_resistance;
			surgery_resistance = fight.surgery_resistance;
			magic_resistance = fight.magic_resistance;
			neilipunishreduce_self = 0;
			neilipunishadd_enemy = 0;
			initenergyadd = fight.energy;
			attackenergyadd = 0;
			hurtenergyadd = 0;
			skillenergyadd = 0;

			skillid_1 = fight.skill_1;
			skillid_2 = fight.skill_2;
			skillid_3 = fight.skill_3;
			skillcombo_2 = fight.skill_2_combo;
			skillcombo_3 = fight.skill_3_combo;
			if (skillid_1 > 0)
			{
				// Each filled slot gets its cost from config vitality and a skill built by
				// SkillFactory from the config script and id. The other two loaders repeat this
				// pattern.
				skillcost_1 = sInfo1.vitality;
				skill1 = SkillFactory.Instance.CreateSkill(sInfo1.script, skillid_1);
			}
			if (skillid_2 > 0)
			{
				skillcost_2 = sInfo2.vitality;
				skill2 = SkillFactory.Instance.CreateSkill(sInfo2.script, skillid_2);
			}
			if (skillid_3 > 0)
			{
				skillcost_3 = sInfo3.vitality;
				skill3 = SkillFactory.Instance.CreateSkill(sInfo3.script, skillid_3);
			}
		}

		/// <summary>
		/// Takes the display name from the player's profile rather than from the hero. The attack,
		/// hurt and skill energy modifiers come from the growth profile of the hero's owning
		/// PlayerData.
		/// </summary>
		public void LoadHeroProper(PlayerData player, Hero h)
		{
			level = h.Level;
			name = player.Profile.Name;
			hp = h.HP;
			totalhp = hp;
			attack = h.Attack;
			defend = h.Defend;
			agi = h.Agi;
			str = h.Str;
			mag = h.Mag;
			neili = h.Neili;
			neiliid = h.NeiliID;
			quick = h.Quick;
			hit = h.Hit;
			dodge = h.Dodge;
			block = h.Block;
			ctc = h.Critical;
			ctcp = h.CriticalProtect;
			weapon_resistance = h.Weapon_resistance;
			surgery_resistance = h.Surgery_resistance;
			magic_resistance = h.Magic_resistance;
			neilipunishreduce_self = h.NeiliPunishReduce_Self;
			neilipunishadd_enemy = h.NeiliPunishAdd_Enemy;
			initenergyadd = h.InitEnergy;
			attackenergyadd = h.GetOwner<PlayerData>().GrowProfile.AttackEnergyAdd;
			hurtenergyadd = h.GetOwner<PlayerData>().GrowProfile.HurtEnergyAdd;
			skillenergyadd = h.GetOwner<PlayerData>().GrowProfile.SkillEnergyAdd;

			// 查找技能数据
			Skill skill = (Skill)player.SkillMgr.Query(h.S1);
			// A slot token that SkillMgr does not find leaves that slot at 0. Otherwise
			// GetSkillID(0) supplies the id.
			skillid_1 = (skill == null) ? 0 : skill.GetSkillID(0);
			skill = (Skill)player.SkillMgr.Query(h.S2);
			skillid_2 = (skill == null) ? 0 : skill.GetSkillID(0);
			skill = (Skill)player.SkillMgr.Query(h.S3);
			skillid_3 = (skill == null) ? 0 : skill.GetSkillID(0);

			// Combo chances are computed by BattleCalc.CalcSkillProb from each adjacent pair of
			// ids, with factor 1 for the link from slot 1 to 2 and 0.8 for the link from 2 to 3.
			skillcombo_2 = BattleCalc.CalcSkillProb(skillid_1, skillid_2, 1f);
			skillcombo_3 = BattleCalc.CalcSkillProb(skillid_2, skillid_3, 0.8f);
			if (skillid_1 > 0)
			{
				skillcost_1 = sInfo1.vitality;
				skill1 = SkillFactory.Instance.CreateSkill(sInfo1.script, skillid_1);
			}
			if (skillid_2 > 0)
			{
				skillcost_2 = sInfo2.vitality;
				skill2 = SkillFactory.Instance.CreateSkill(sInfo2.script, skillid_2);
			}
			if (skillid_3 > 0)
			{
				skillcost_3 = sInfo3.vitality;
				skill3 = SkillFactory.Instance.CreateSkill(sInfo3.script, skillid_3);
			}
		}

		/// <summary>
		/// Reads a snapshot by short keys. The keys "name", "lvl", "hp", "nl", "nlid" and "s1" to
		/// "s3" match what BattleReport.SetHeroData writes. Combo chances are recomputed as for
		/// heroes, not read from the snapshot.
		/// </summary>
		public void LoadDbaseProper(Dbase db)
		{
			name = db.QueryString("name");
			level = db.QueryInt("lvl");
			hp = db.QueryInt("hp");
			totalhp = hp;
			attack = db.QueryInt("atk");
			defend = db.QueryInt("dfd");
			agi = db.QueryInt("agi");
			str = db.QueryInt("str");
			mag = db.QueryInt("mag");
			neili = db.QueryInt("nl");
			neiliid = db.QueryInt("nlid");
			quick = db.QueryInt("quick");
			hit = db.QueryInt("hit");
			dodge = db.QueryInt("dodge");
			block = db.QueryInt("block");
			ctc = db.QueryInt("ctc");
			ctcp = db.QueryInt("ctcp");
			weapon_resistance = db.QueryInt("w_r");
			surgery_resistance = db.QueryInt("s_r");
			magic_resistance = db.QueryInt("m_r");
			neilipunishreduce_self = db.QueryInt("np_s");
			neilipunishadd_enemy = db.QueryInt("np_e");
			initenergyadd = db.QueryInt("iadd");
			attackenergyadd = db.QueryInt("aadd");
			hurtenergyadd = db.QueryInt("hadd");
			skillenergyadd = db.QueryInt("sadd");

			skillid_1 = db.QueryInt("s1");
			skillid_2 = db.QueryInt("s2");
			skillid_3 = db.QueryInt("s3");
			skillcombo_2 = BattleCalc.CalcSkillProb(skillid_1, skillid_2, 1f);
			skillcombo_3 = BattleCalc.CalcSkillProb(skillid_2, skillid_3, 0.8f);
			if (skillid_1 > 0)
			{
				skillcost_1 = sInfo1.vitality;
				skill1 = SkillFactory.Instance.CreateSkill(sInfo1.script, skillid_1);
			}
			if (skillid_2 > 0)
			{
				skillcost_2 = sInfo2.vitality;
				skill2 = SkillFactory.Instance.CreateSkill(sInfo2.script, skillid_2);
			}
			if (skillid_3 > 0)
			{
				skillcost_3 = sInfo3.vitality;
				skill3 = SkillFactory.Instance.CreateSkill(sInfo3.script, skillid_3);
			}
		}
	}
}
