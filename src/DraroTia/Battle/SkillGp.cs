/*
 * Runs battle skills: a BattleSkill loads its SkillInfo from config by id, and Fire gates on a
 * living caster, stores the battle interface, adds the configured self and enemy buffs, then runs
 * the skill effect. Damage and healing both start from PropDamageCalc, which mixes the caster's
 * attack with agility, strength and magic terms; DamageCalc then applies defense, a per-type
 * resistance, adjustment and pressure. SkillFactory turns a class id into a SkillGp subclass by
 * reflection, caching the Type and its int constructor per name. Each subclass overrides RunSkill
 * with its own rule, such as a cast counter, a random chance, a buff check, an energy drain, a
 * summed multi-hit, or healing from damage.
 */
using System;
using Game.Config;
using System.Collections.Generic;
using System.Reflection;
using Swift;

namespace DraroTia.Battle {
	/// <summary>
	/// Default skill. Subclasses keep the Fire sequence and override RunSkill, reusing DamageCalc
	/// and HealCalc with different times, addDamage and ignore_defense arguments.
	/// </summary>
	public class BattleSkill {
		public int id;
		public SkillInfo info;
		/// <summary>
		/// Assigned in Fire before DealBuff and RunSkill. PropDamageCalc, AdditionTypeCalc and
		/// DamageCalc read attributes through this field rather than through their parameters, so
		/// it holds the interface of the last cast that passed CheckFire.
		/// </summary>
		private IBattle ibattle;

		/// <summary>
		/// The config lookup happens once here, so later changes to config data do not reach an
		/// existing skill object.
		/// </summary>
		public BattleSkill(int sid) {
			this.id = sid;
			this.info = ConfigMgr.Instance.GetSkillInfo(this.id);
		}

		/// <summary>
		/// The order is fixed: the alive check, then storing Ibat, then buffs, then the effect.
		/// Attribute reads in RunSkill therefore happen after this cast's AddBuff calls. When
		/// CheckFire fails, nothing runs and ibattle keeps its old value.
		/// </summary>
		public void Fire(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			if (this.CheckFire(me, enemy)) {
				this.ibattle = Ibat;
				this.DealBuff(me, enemy, Ibat);
				this.RunSkill(me, enemy, Ibat);
			}
		}

		/// <summary>
		/// Only the caster is checked. The enemy may be null or dead here, and DamageCalc reads
		/// enemy attributes without a check of its own.
		/// </summary>
		protected virtual bool CheckFire(BattleHeroData me, BattleHeroData enemy) {
			return me != null && me.alive;
		}

		/// <summary>
		/// effect_type 1 damages the enemy and 2 heals the caster. Types 3, 4 and any other value
		/// do nothing beyond the buffs already added in Fire. The dodge flag passed to SkillDamage
		/// is true when the config's ignore_dodge is 0.
		/// </summary>
		protected virtual void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage;
			switch (this.info.effect_type) {
				case 1:
					Damage = this.DamageCalc(me, enemy);
					Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
					break;

				case 2:
					int Heal = this.HealCalc(me, enemy);
					Ibat.Heal(me, Heal, 2);
					break;

				case 3:
				case 4:
					break;
			}
		}

		/// <summary>
		/// Self buffs go first, then enemy buffs. Each id in the split config string is added once
		/// per occurrence, so a repeated id triggers two AddBuff calls.
		/// </summary>
		protected virtual void DealBuff(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			List<int> Sids = ConfigHelper.SplitToIntList(this.info.self_buff);
			for (int i = 0; i < Sids.Count; i++) {
				Ibat.AddBuff(me, Sids[i]);
			}
			Sids = ConfigHelper.SplitToIntList(this.info.enemy_buff);
			for (int i = 0; i < Sids.Count; i++) {
				Ibat.AddBuff(enemy, Sids[i]);
			}
		}

		/// <summary>
		/// Optional arguments: addDamage -1 means the caster's skill-add modifier applied to config
		/// add_damage; times is a percentage of the base; ignore_defense -1 follows config, 0
		/// forces defense to count and any other value skips it; press 1 applies DamagePress.
		/// Example: a base of 1000, add 0, defense 200 and resistance 2500 give 1000*0.8 - 200*0.7
		/// = 660, then 660*0.75 = 495, before adjustment and pressure.
		/// </summary>
		protected virtual int DamageCalc(BattleHeroData me, BattleHeroData enemy, int addDamage = -1, int times = 100, int ignore_defense = -1, int press = 1) {
			SkillInfo sinfo = this.info;
			// The percentage is applied before anything else. With a property factor of 412.4 and
			// times 200, the result is Math.Round(824.8) = 825.
			int BaseDamage = (int) Math.Round(this.PropDamageCalc(me, enemy) * times / 100f);
			// This return skips the Math.Max(1, ...) floor below, so a caster with no positive
			// base deals 0, not 1.
			if (BaseDamage <= 0) {
				return 0;
			}

			float Damage = 0;
			float Defense = 0;
			if (addDamage == -1) {
				addDamage = me.GetSkillAdd().ApplyToVal_Int(sinfo.add_damage);
			}
			
			// Defense counts only when the caller forces it (0) or defers to config (-1) and
			// config's ignore_defense is 0. Example: a call with ignore_defense 1 skips defense
			// whatever the config says.
			if (ignore_defense == 0 || (ignore_defense == -1 && sinfo.ignore_defense == 0)) {
				Defense = enemy.GetAttrib(this.ibattle, "defence");
			}
			// The three branches differ only in which resistance they use, read in units of
			// 1/10000. A damage_type outside 1 to 3 leaves Damage at 0, which then still goes
			// through adjustment and the floor of 1.
			switch (sinfo.damage_type) {
				case 2:
					Damage = (BaseDamage+addDamage) * 0.8f - Defense * 0.7f;
					Damage *= 1 - enemy.weapon_resistance/10000f;
					break;
					
				case 1:
					Damage = (BaseDamage+addDamage) * 0.8f - Defense * 0.7f;
					Damage *= 1 - enemy.surgery_resistance/10000f;
					break;
					
				case 3:
					Damage = (BaseDamage+addDamage) * 0.8f - Defense * 0.7f;
					Damage *= 1 - enemy.magic_resistance/10000f;
					break;
			}
			// Adjustment comes before pressure, and the floor of 1 is applied after both, so
			// neither can bring a positive-base hit below 1.
			Damage = BattleCalc.DamageAdjust(Damage);
			if (press == 1) {
				Damage = BattleCalc.DamagePress(me, Damage);
			}
			// Negative results from high defense or resistance over 10000 are raised to 1 here.
			Damage = Math.Max(1, Damage);
			return (int) Math.Round(Damage);
		}

		/// <summary>
		/// Same base as DamageCalc, but without defense, resistance or pressure, and with a floor
		/// of 0. Example: a factor of 500 at times 100 with add 50 gives (500+50)*0.8 = 440, before
		/// DamageAdjust.
		/// </summary>
		protected virtual int HealCalc(BattleHeroData me, BattleHeroData enemy, int times = 100) {
			SkillInfo sinfo = this.info;
			int BaseDamage = (int) Math.Round(this.PropDamageCalc(me, enemy) * times / 100f);
			if (BaseDamage <= 0) {
				return 0;
			}
			int addDamage = me.GetSkillAdd().ApplyToVal_Int(sinfo.add_damage);
			float Damage = (BaseDamage + addDamage) * 0.8f;
			Damage = BattleCalc.DamageAdjust(Damage);
			Damage = Math.Max(0, Damage);
			return (int) Math.Round(Damage);
		}

		//计算技能属性因子
		private float PropDamageCalc(BattleHeroData me, BattleHeroData enemy) {
			SkillInfo sinfo = this.info;
			float result = me.GetAttrib(this.ibattle, "attack") * (sinfo.attack_ratio / 1000f);
			result += this.AdditionTypeCalc(me, enemy, 1) * (sinfo.agi_ratio / 1000f);
			result += this.AdditionTypeCalc(me, enemy, 2) * (sinfo.str_ratio / 1000f);
			result += this.AdditionTypeCalc(me, enemy, 3) * (sinfo.magi_ratio / 1000f);
			return result;
		}

		//计算技能属性加成
		private int AdditionTypeCalc(BattleHeroData me, BattleHeroData enemy, int proptype) {
			int myProp = 0;
			int enProp = 0;
			int type = 0;
			switch (proptype) {
				case 1:
					myProp = me.GetAttrib(this.ibattle, "agi");
					enProp = enemy.GetAttrib(this.ibattle, "agi");
					type = this.info.agi_ratio_type;
					break;
					
				case 2:
					myProp = me.GetAttrib(this.ibattle, "str");
					enProp = enemy.GetAttrib(this.ibattle, "str");
					type = this.info.str_ratio_type;
					break;
					
				case 3:
					myProp = me.GetAttrib(this.ibattle, "mag");
					enProp = enemy.GetAttrib(this.ibattle, "mag");
					type = this.info.magi_ratio_type;
					break;
			}
			switch (type) {
				case 0: //dps
					return myProp;
				
				case 1: //be
					return enProp;
				case 2: //cp
					// This can go negative. For example, caster agi 80 against enemy agi 120 gives
					// -40.
					return myProp - enProp;
			}
			return 0;
		}
	}

	//技能工厂
	public class SkillFactory {
		/// <summary>
		/// A shared instance, though the public constructor also allows separate instances, each
		/// with its own caches.
		/// </summary>
		public static SkillFactory Instance = new SkillFactory();
		/// <summary>
		/// Keyed by full type name. A null lookup result is cached as well, so an id without a
		/// class is resolved only once per factory.
		/// </summary>
		private readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		private readonly Dictionary<string, ConstructorInfo> constructors = new Dictionary<string, ConstructorInfo>();

		public SkillFactory() {
		}

		/// <summary>
		/// Strict variant: an unknown class id throws. The result is cast with "as", so it is null
		/// when the built object is not a T.
		/// </summary>
		public T Create<T>(int classID, int sid) where T : class {
			// Class id 1001 becomes "DraroTia.Battle.SkillGp1001". Without an assembly-qualified
			// name, Type.GetType searches only the calling assembly and the core library.
			string typeName = "DraroTia.Battle.SkillGp" + classID;
			Type t;
			if (!this.types.ContainsKey(typeName)) {
				t = Type.GetType(typeName);
				this.types[typeName] = t;
			} else {
				t = this.types[typeName];
			}

			if (t == null) {
				throw new Exception("no such a class: " + classID);
			}

			ConstructorInfo c;
			if (!this.constructors.ContainsKey(typeName)) {
				c = t.GetConstructor(new[] {typeof (int)});
				this.constructors[typeName] = c;
			} else {
				c = this.constructors[typeName];
			}

			object o = c.Invoke(new object[] {
				sid
			});
			return o as T;
		}

		/// <summary>
		/// Lenient variant: an id with no matching class falls back to a plain BattleSkill, which
		/// uses the base effect_type switch.
		/// </summary>
		public BattleSkill CreateSkill(int classID, int sid) {
			string typeName = "DraroTia.Battle.SkillGp" + classID;
			Type t;
			if (!this.types.ContainsKey(typeName)) {
				t = Type.GetType(typeName);
				this.types[typeName] = t;
			} else {
				t = this.types[typeName];
			}

			if (t == null) {
				return new BattleSkill(sid);
			}

			ConstructorInfo c;
			if (!this.constructors.ContainsKey(typeName)) {
				c = t.GetConstructor(new[] {typeof (int)});
				this.constructors[typeName] = c;
			} else {
				c = this.constructors[typeName];
			}

			object o = c.Invoke(new object[] {
				sid
			});
			return o as BattleSkill;
		}
	}

	/// <summary>
	/// Each instance keeps its own cast counter. Casts 1 to 4 deal normal damage; cast 5 has 5 % 5
	/// = 0 and deals 200%, and the cycle repeats on casts 10, 15 and so on.
	/// </summary>
	public class SkillGp1001 : BattleSkill {
		private int count;
		public SkillGp1001(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.count++;
			int Damage = 0;
			if (this.count % 5 > 0) {
				Damage = this.DamageCalc(me, enemy);
			} else {
				Damage = this.DamageCalc(me, enemy, -1, 200);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}
	/// <summary>
	/// Every third cast of this instance deals 300%; the other casts deal normal damage.
	/// </summary>
	public class SkillGp1002 : BattleSkill {
		private int count;
		public SkillGp1002(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.count++;
			int Damage = 0;
			if (this.count % 3 > 0) {
				Damage = this.DamageCalc(me, enemy);
			} else {
				Damage = this.DamageCalc(me, enemy, -1, 300);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}
	/// <summary>
	/// Deals double damage when the enemy holds buff 1011 at cast time. That check runs after this
	/// cast's own enemy buffs were added in Fire.
	/// </summary>
	public class SkillGp1033 : BattleSkill {
		public SkillGp1033(int sid) : base(sid) {
		}
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			if (Ibat.HasBuff(enemy, 1011)) {
				Damage = this.DamageCalc(me, enemy, -1, 200);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// The multiplier is drawn on every cast, even when the chance roll fails. The roll comes from
	/// RandomRange(1, 101) and is compared against 30; the multiplier comes from RandomRange(200,
	/// 301).
	/// </summary>
	public class SkillGp1038 : BattleSkill {
		public SkillGp1038(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			int times = RandomUtil.Instance.RandomRange(200, 301);
			if (RandomUtil.Instance.RandomRange(1, 101) <= 30) {
				Damage = this.DamageCalc(me, enemy, -1, times);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// The heal equals the computed damage value. It does not use anything returned by SkillDamage,
	/// so it is the same whether or not the hit lands.
	/// </summary>
	public class SkillGp1043 : BattleSkill {
		public SkillGp1043(int sid) : base(sid) {
		}
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = this.DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
			Ibat.Heal(me, Damage, 2);
		}
	}

	/// <summary>
	/// Totals 17 hits at 100% without the config add bonus, plus one final hit at 1000% with it.
	/// Example: a per-hit value of 50 and a final value of 600 give 17*50 + 600 = 1450, sent as one
	/// SkillDamage with the dodge flag false.
	/// </summary>
	public class SkillGp1045 : BattleSkill {
		public SkillGp1045(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			int BaseDamage = this.DamageCalc(me, enemy, 0);
			int times = 18;
			Damage = BaseDamage * (times - 1);
			BaseDamage = this.DamageCalc(me, enemy, -1, 1000);
			Damage += BaseDamage;
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, false);
		}
	}

	/// <summary>
	/// When the enemy's skillcost_1 is at most 300, the caster takes a percentage of the enemy's
	/// energy. Example: energy 80 at ratio 60 moves Math.Round(48.0) = 48 from enemy to caster.
	/// Grades missing from SetParams keep the previous ratio, which starts at 0.
	/// </summary>
	public class SkillGp1047 : BattleSkill {
		private int ratio;
		public SkillGp1047(int sid) : base(sid) {
		}
		
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			if (enemy.skillcost_1 <= 300) {
				int flag = (int) Math.Round(enemy.energy * this.ratio / 100f);
				Ibat.LoseEnergy(enemy, flag);
				Ibat.EarnEnergy(me, flag);
			}
			int Damage = this.DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}

		void SetParams() {
			switch(this.info.grade) {
				case 1:
					this.ratio = 50;
					break;

				case 3:
					this.ratio = 60;
					break;

				case 5:
					this.ratio = 70;
					break;

				case 6:
					this.ratio = 75;
					break;

				case 8:
					this.ratio = 85;
					break;

				case 9:
					this.ratio = 90;
					break;
			}
		}
	}

	/// <summary>
	/// Plain single hit using config defaults. RunSkill is overridden, so the base effect_type
	/// switch is bypassed.
	/// </summary>
	public class SkillGp1049 : BattleSkill {
		public SkillGp1049(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = this.DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// A roll at or below 50 deals 300%; otherwise the hit is normal.
	/// </summary>
	public class SkillGp1052 : BattleSkill {
		public SkillGp1052(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			if (RandomUtil.Instance.RandomRange(1, 101) <= 50) {
				Damage = this.DamageCalc(me, enemy, -1, 300);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Same rule as SkillGp1043: the caster heals by the full computed damage.
	/// </summary>
	public class SkillGp1054 : BattleSkill {
		public SkillGp1054(int sid) : base(sid) {
		}
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = this.DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
			Ibat.Heal(me, Damage, 2);
		}
	}

	/// <summary>
	/// The multiplier comes from RandomRange(100, 200) and applies when the roll is at or below 50.
	/// </summary>
	public class SkillGp1056 : BattleSkill {
		public SkillGp1056(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			int times = RandomUtil.Instance.RandomRange(100, 200);
			if (RandomUtil.Instance.RandomRange(1, 101) <= 50) {
				Damage = this.DamageCalc(me, enemy, -1, times);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Same as SkillGp1056, except the roll threshold is 40.
	/// </summary>
	public class SkillGp1057 : BattleSkill {
		public SkillGp1057(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			int times = RandomUtil.Instance.RandomRange(100, 200);
			if (RandomUtil.Instance.RandomRange(1, 101) <= 40) {
				Damage = this.DamageCalc(me, enemy, -1, times);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// A roll at or below 25 deals 200%.
	/// </summary>
	public class SkillGp1061 : BattleSkill {
		public SkillGp1061(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			if (RandomUtil.Instance.RandomRange(1, 101) <= 25) {
				Damage = this.DamageCalc(me, enemy, -1, 200);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Same energy drain as SkillGp1047, with its own grade table. Grades missing from the table
	/// keep the last ratio, which starts at 0.
	/// </summary>
	public class SkillGp1067 : BattleSkill {
		private int ratio;
		public SkillGp1067(int sid) : base(sid) {
		}
		
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			if (enemy.skillcost_1 <= 300) {
				int flag = (int) Math.Round(enemy.energy * this.ratio / 100f);
				Ibat.LoseEnergy(enemy, flag);
				Ibat.EarnEnergy(me, flag);
			}
			int Damage = this.DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}

		void SetParams() {
			switch(this.info.grade) {
				case 1:
					this.ratio = 40;
					break;

				case 6:
					this.ratio = 65;
					break;

				case 7:
					this.ratio = 70;
					break;

				case 8:
					this.ratio = 75;
					break;

				case 9:
					this.ratio = 80;
					break;
			}
		}
	}

	/// <summary>
	/// A roll at or below 50 deals 200%.
	/// </summary>
	public class SkillGp1071 : BattleSkill {
		public SkillGp1071(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			if (RandomUtil.Instance.RandomRange(1, 101) <= 50) {
				Damage = this.DamageCalc(me, enemy, -1, 200);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// The grade table sets the chance of a 200% hit. Grades it does not list keep the previous
	/// ratio, which starts at 0.
	/// </summary>
	public class SkillGp1072 : BattleSkill {
		private int ratio;
		public SkillGp1072(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			int Damage = 0;
			if (RandomUtil.Instance.RandomRange(1, 101) <= this.ratio) {
				Damage = this.DamageCalc(me, enemy, -1, 200);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}

		void SetParams() {
			switch (this.info.grade) {
				case 1:
					this.ratio = 70;
					break;

				case 2:
					this.ratio = 75;
					break;

				case 4:
					this.ratio = 80;
					break;

				case 8:
					this.ratio = 95;
					break;
			}
		}
	}

	/// <summary>
	/// A roll at or below 10 deals 300%.
	/// </summary>
	public class SkillGp1074 : BattleSkill {
		public SkillGp1074(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			if (RandomUtil.Instance.RandomRange(1, 101) <= 10) {
				Damage = this.DamageCalc(me, enemy, -1, 300);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// A roll at or below 50 deals 150%.
	/// </summary>
	public class SkillGp1075 : BattleSkill {
		public SkillGp1075(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			if (RandomUtil.Instance.RandomRange(1, 101) <= 50) {
				Damage = this.DamageCalc(me, enemy, -1, 150);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Deals 130% when the enemy holds buff 1035.
	/// </summary>
	public class SkillGp1084 : BattleSkill {
		public SkillGp1084(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			if (Ibat.HasBuff(enemy, 1035)) {
				Damage = this.DamageCalc(me, enemy, -1, 130);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// A roll at or below 25 deals 200%.
	/// </summary>
	public class SkillGp1085 : BattleSkill {
		public SkillGp1085(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			if (RandomUtil.Instance.RandomRange(1, 101) <= 25) {
				Damage = this.DamageCalc(me, enemy, -1, 200);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Every third cast deals 300%, as in SkillGp1002.
	/// </summary>
	public class SkillGp1086 : BattleSkill {
		private int count;
		public SkillGp1086(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.count++;
			int Damage = 0;
			if (this.count % 3 > 0) {
				Damage = this.DamageCalc(me, enemy);
			} else {
				Damage = this.DamageCalc(me, enemy, -1, 300);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Casts 1 to 4 force defense to count (ignore_defense 0). Every fifth cast deals 400% and
	/// skips defense (ignore_defense 1), regardless of config.
	/// </summary>
	public class SkillGp1088 : BattleSkill {
		private int count;
		public SkillGp1088(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.count++;
			int Damage = 0;
			if (this.count % 5 > 0) {
				Damage = this.DamageCalc(me, enemy, -1, 100, 0);
			} else {
				Damage = this.DamageCalc(me, enemy, -1, 400, 1);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Unlike SkillGp1047, the drain applies when the enemy's skillcost_1 is at least 500. Grades 8
	/// and 9 share a ratio of 22.
	/// </summary>
	public class SkillGp1089 : BattleSkill {
		private int ratio;
		public SkillGp1089(int sid) : base(sid) {
		}
		
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			if (enemy.skillcost_1 >= 500) {
				int flag = (int) Math.Round(enemy.energy * this.ratio / 100f);
				Ibat.LoseEnergy(enemy, flag);
				Ibat.EarnEnergy(me, flag);
			}
			int Damage = this.DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}

		void SetParams() {
			switch(this.info.grade) {
				case 3:
					this.ratio = 11;
					break;

				case 4:
					this.ratio = 13;
					break;

				case 5:
					this.ratio = 15;
					break;

				case 6:
					this.ratio = 17;
					break;

				case 8:
					this.ratio = 22;
					break;

				case 9:
					this.ratio = 22;
					break;
			}
		}
	}

	/// <summary>
	/// A roll at or below 75 deals 200%.
	/// </summary>
	public class SkillGp1090 : BattleSkill {
		public SkillGp1090(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			if (RandomUtil.Instance.RandomRange(1, 101) <= 75) {
				Damage = this.DamageCalc(me, enemy, -1, 200);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Alternates by cast: odd casts deal 100% with defense forced on, and even casts deal 300%
	/// with defense skipped.
	/// </summary>
	public class SkillGp1095 : BattleSkill {
		private int count;
		public SkillGp1095(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.count++;
			int Damage = 0;
			if (this.count % 2 > 0) {
				Damage = this.DamageCalc(me, enemy, -1, 100, 0);
			} else {
				Damage = this.DamageCalc(me, enemy, -1, 300, 1);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Deals 130% when the enemy holds buff 1039.
	/// </summary>
	public class SkillGp1096 : BattleSkill {
		public SkillGp1096(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			if (Ibat.HasBuff(enemy, 1039)) {
				Damage = this.DamageCalc(me, enemy, -1, 130);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Only grade 3 sets a ratio (17). Any other grade leaves the ratio at 0, which drains 0
	/// energy.
	/// </summary>
	public class SkillGp1100 : BattleSkill {
		private int ratio;
		public SkillGp1100(int sid) : base(sid) {
		}
		
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			if (enemy.skillcost_1 >= 500) {
				int flag = (int) Math.Round(enemy.energy * this.ratio / 100f);
				Ibat.LoseEnergy(enemy, flag);
				Ibat.EarnEnergy(me, flag);
			}
			int Damage = this.DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}

		void SetParams() {
			switch (this.info.grade) {
				case 3:
					this.ratio = 17;
					break;
			}
		}
	}

	/// <summary>
	/// Totals one hit at 100% without the config add bonus plus one at 150% with it. Each hit is
	/// floored and pressed separately before summing, and the dodge flag is false.
	/// </summary>
	public class SkillGp1104 : BattleSkill {
		public SkillGp1104(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			int BaseDamage = this.DamageCalc(me, enemy, 0);
			int times = 2;
			Damage = BaseDamage * (times - 1);
			BaseDamage = this.DamageCalc(me, enemy, -1, 150);
			Damage += BaseDamage;
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, false);
		}
	}

	/// <summary>
	/// Every third cast deals 400% and skips defense; the other casts force defense to count.
	/// </summary>
	public class SkillGp1107 : BattleSkill {
		private int count;
		public SkillGp1107(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.count++;
			int Damage = 0;
			if (this.count % 3 > 0) {
				Damage = this.DamageCalc(me, enemy, -1, 100, 0);
			} else {
				Damage = this.DamageCalc(me, enemy, -1, 400, 1);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}
	}

	/// <summary>
	/// Totals four hits at 100% without the config add bonus plus one at 325%, sent as one
	/// non-dodgeable SkillDamage.
	/// </summary>
	public class SkillGp1118 : BattleSkill {
		public SkillGp1118(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			int times = 5;
			int BaseDamage = this.DamageCalc(me, enemy, 0);
			Damage = BaseDamage * (times - 1);
			BaseDamage = this.DamageCalc(me, enemy, -1, 325);
			Damage += BaseDamage;
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, false);
		}
	}

	/// <summary>
	/// The caster heals by a grade-based percentage of the damage. Example: 400 damage at ratio 65
	/// heals Math.Round(260.0) = 260.
	/// </summary>
	public class SkillGp1120 : BattleSkill {
		private int ratio;
		public SkillGp1120(int sid) : base(sid) {
		}
		
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			int Damage = this.DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
			int heal = (int) Math.Round(Damage * this.ratio / 100f);
			Ibat.Heal(me, heal, 2);
		}

		void SetParams() {
			switch(this.info.grade) {
				case 4:
					this.ratio = 65;
					break;

				case 7:
					this.ratio = 80;
					break;

				case 9:
					this.ratio = 80;
					break;
			}
		}
	}

	/// <summary>
	/// Grades 8 and 9 give a 99 threshold for a 150% hit. Other grades keep the last ratio, which
	/// starts at 0.
	/// </summary>
	public class SkillGp1122 : BattleSkill {
		private int ratio;
		public SkillGp1122(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			int Damage = 0;
			if (RandomUtil.Instance.RandomRange(1, 101) <= this.ratio) {
				Damage = this.DamageCalc(me, enemy, -1, 150);
			} else {
				Damage = this.DamageCalc(me, enemy);
			}
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}

		void SetParams() {
			switch(this.info.grade) {
				case 8:
					this.ratio = 99;
					break;

				case 9:
					this.ratio = 99;
					break;
			}
		}
	}

	/// <summary>
	/// Totals 13 hits at 100% without the config add bonus plus one at 235%.
	/// </summary>
	public class SkillGp1123 : BattleSkill {
		public SkillGp1123(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int Damage = 0;
			int times = 14;
			int BaseDamage = this.DamageCalc(me, enemy, 0);
			Damage = BaseDamage * (times - 1);
			BaseDamage = this.DamageCalc(me, enemy, -1, 235);
			Damage += BaseDamage;
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, false);
		}
	}

	/// <summary>
	/// Sums the multiple value over every buff on the enemy and raises the damage percentage by
	/// ratio per unit. Example: multiples 2 and 1 at ratio 50 give times 100 + 3*50 = 250. An empty
	/// buff list gives 100%.
	/// </summary>
	public class SkillGp1124 : BattleSkill {
		private int ratio;
		public SkillGp1124(int sid) : base(sid) {
		}
		
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			List<Buff> list = Ibat.GetBuffList(enemy);
			int multiple = 0;
			for (int i = 0; i < list.Count; i++) {
				multiple += list[i].multiple;
			}
			int Damage = this.DamageCalc(me, enemy, -1, 100 + multiple * this.ratio);
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}

		void SetParams() {
			switch(this.info.grade) {
				case 5:
					this.ratio = 48;
					break;

				case 6:
					this.ratio = 50;
					break;

				case 7:
					this.ratio = 52;
					break;
			}
		}
	}

	/// <summary>
	/// Heals the caster through HealCalc, scaled by the enemy's total buff multiple. The base still
	/// uses the enemy's attributes wherever a ratio type reads them.
	/// </summary>
	public class SkillGp1125 : BattleSkill {
		private int ratio;
		public SkillGp1125(int sid) : base(sid) {
		}
		
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			List<Buff> list = Ibat.GetBuffList(enemy);
			int multiple = 0;
			for (int i = 0; i < list.Count; i++) {
				multiple += list[i].multiple;
			}
			int Damage = this.HealCalc(me, enemy, 100 + multiple * this.ratio);
			Ibat.Heal(me, Damage, 2);
		}

		void SetParams() {
			switch(this.info.grade) {
				case 5:
					this.ratio = 58;
					break;

				case 6:
					this.ratio = 60;
					break;

				case 7:
					this.ratio = 58;
					break;
			}
		}
	}

	/// <summary>
	/// Same as SkillGp1125 with larger ratios. Example: a total multiple of 2 at ratio 200 gives
	/// times 500.
	/// </summary>
	public class SkillGp1126 : BattleSkill {
		private int ratio;
		public SkillGp1126(int sid) : base(sid) {
		}
		
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			List<Buff> list = Ibat.GetBuffList(enemy);
			int multiple = 0;
			for (int i = 0; i < list.Count; i++) {
				multiple += list[i].multiple;
			}
			int Damage = this.HealCalc(me, enemy, 100 + multiple * this.ratio);
			Ibat.Heal(me, Damage, 2);
		}

		void SetParams() {
			switch(this.info.grade) {
				case 5:
					this.ratio = 200;
					break;

				case 6:
					this.ratio = 225;
					break;
			}
		}
	}

	/// <summary>
	/// Same as SkillGp1124 with a longer grade table. Grades outside 4 to 9 keep the last ratio,
	/// which starts at 0.
	/// </summary>
	public class SkillGp1127 : BattleSkill {
		private int ratio;
		public SkillGp1127(int sid) : base(sid) {
		}
		
		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			this.SetParams();
			List<Buff> list = Ibat.GetBuffList(enemy);
			int multiple = 0;
			for (int i = 0; i < list.Count; i++) {
				multiple += list[i].multiple;
			}
			int Damage = this.DamageCalc(me, enemy, -1, 100 + multiple * this.ratio);
			Ibat.SkillDamage(enemy, this.info.damage_type, Damage, this.info.ignore_dodge == 0);
		}

		void SetParams() {
			switch(this.info.grade) {
				case 4:
					this.ratio = 46;
					break;

				case 5:
					this.ratio = 48;
					break;

				case 6:
					this.ratio = 50;
					break;

				case 7:
					this.ratio = 52;
					break;

				case 8:
					this.ratio = 55;
					break;

				case 9:
					this.ratio = 60;
					break;
			}
		}
	}
}
