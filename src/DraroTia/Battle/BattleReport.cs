/*
 * Builds the battle report as a tree of Dbase objects. Top-level keys hold both sides' hero
 * summaries, the neili results, flags and the winner. Each fight is stored under "f" plus its
 * index, each round under "r" plus its index inside its fight, and each round holds a "seq" list
 * of event entries tagged with a numeric "type". CurFight, CurRound and CurSeq point at the newest
 * fight and round, so NewFight must come before the fight-level setters and NewRound, and NewRound
 * must come before any event method.
 */
using Swift;
using Swift.Lib;
using Game;
using System.Collections.Generic;
using Game.Config;
using System.Linq;

namespace DraroTia.Battle
{
	public class BattleReport
	{
		private Dbase ReportData;
		private Dbase CurFight;
		private Dbase CurRound;
		/// <summary>
		/// The same list object is stored in CurRound under "seq", so every event added here lands
		/// in the report directly.
		/// </summary>
		private List<Dbase> CurSeq;

		public BattleReport()
		{
			ReportData = new Dbase();
		}

		/// <summary>
		/// Camp 1 writes the left keys and any other camp the right ones. "left" starts equal to hp
		/// and can later be overwritten by SetNpcLeftHP.
		/// </summary>
		public void SetHeroData(List<BattleHeroData> lstHero, int camp, int isNpc)
		{
			List<Dbase> lstHeroDb = new List<Dbase>();
			Dbase heroDb;
			for (int i = 0; i < lstHero.Count; i++)
			{
				heroDb = new Dbase();
				heroDb.Add("name", lstHero[i].name);
				heroDb.Add("id", lstHero[i].id);
				heroDb.Add("lvl", lstHero[i].level);
				heroDb.Add("hp", lstHero[i].hp);
				heroDb.Add("nl", lstHero[i].neili);
				heroDb.Add("nlid", lstHero[i].neiliid);
				heroDb.Add("camp", lstHero[i].camp);
				heroDb.Add("s1", lstHero[i].skillid_1);
				heroDb.Add("s1_c", lstHero[i].skillcost_1);
				heroDb.Add("s2", lstHero[i].skillid_2);
				heroDb.Add("s3", lstHero[i].skillid_3);
				heroDb.Add("combo12", lstHero[i].skillcombo_2);
				heroDb.Add("combo23", lstHero[i].skillcombo_3);
				heroDb.Add("left", lstHero[i].hp);
				lstHeroDb.Add(heroDb);
			}
			if (camp == 1)
			{
				ReportData.Add("l_isnpc", isNpc);
				ReportData.Add("lhero", lstHeroDb);
			}
			else
			{
				ReportData.Add("r_isnpc", isNpc);
				ReportData.Add("rhero", lstHeroDb);
			}
		}
		
		/// <summary>
		/// The two overloads write different keys: the per-hero list goes under "nl" and the
		/// winning camp under "nlcamp".
		/// </summary>
		public void SetNeiliResult(List<Dbase> dbNeili)
		{
			ReportData.Add("nl", dbNeili);
		}

		public void SetNeiliResult(int camp)
		{
			ReportData.Add("nlcamp", camp);//1左阵营内力胜利，2右阵营内力胜利，
		}
		
		public void SetFullRountFlag(int isfull)
		{
			ReportData.Add("isfr", isfull);
		}

		public void SetFightCount(int fightCount)
		{
			ReportData.Add("fcnt", fightCount);
		}

		public void SetBattleResult(int winnerCamp)
		{
			ReportData.Add("r", winnerCamp);
		}

		/// <summary>
		/// Fight-level calls go to this Dbase until the next NewFight.
		/// </summary>
		public void NewFight(int index)
		{
			CurFight = new Dbase();
			ReportData.Add("f" + index, CurFight);
		}

		public void SetFightHero(BattleHeroData hero, int camp,List<Buff> lstBuff)
		{
			Dbase heroDb = new Dbase();
			heroDb.Add("id", hero.id);
			heroDb.Add("totalhp", hero.totalhp);
			heroDb.Add("curhp", hero.hp);
			heroDb.Add("energy", hero.energy);
			heroDb.Add("index", hero.index);
			heroDb.Add("curqk", hero.quick);
			Dbase buffDb;
			List<Dbase> lstBufDb = new List<Dbase>();
			for (int i = 0; i < lstBuff.Count; i++)
			{
				buffDb = new Dbase();
				buffDb.Add("id", lstBuff[i].info.id);
				buffDb.Add("mul", lstBuff[i].multiple);
				buffDb.Add("r", lstBuff[i].round);
				lstBufDb.Add(buffDb);
			}
			heroDb.Add("buff", lstBufDb);
			// Any camp other than 1 is filed as "r_hero".
			string herostr = (camp == 1) ? "l_hero" : "r_hero";
			CurFight.Add(herostr, heroDb);


		}

		public void FightResult(int camp)
		{
			CurFight.Add("win", camp);
		}
		/// <summary>
		/// NPC一方有且只有
		/// </summary>
		public void SetNpcLeftHP(BattleHeroData npc)
		{
			
			// Searches only the right-side list, so SetHeroData for camp 2 must already have run.
			// Only the first entry with a matching id is updated, and no match leaves the report
			// unchanged.
			List<Dbase> herolist = ReportData.QueryDbaseList("rhero");
			Dbase tempHero = null;
			for (int i = 0; i < herolist.Count; i++)
			{
				tempHero = herolist[i];
				if (tempHero.QueryInt("id") == npc.id)
				{
					tempHero.Set("left", npc.hp);
					break;
				}
			}
		}

		public void SetRoundCount(int count)
		{
			CurFight.Add("rcnt", count);
		}
		/// <summary>
		/// Starts a new event list. Events from the previous round stay in that round's own Dbase.
		/// </summary>
		public void NewRound(int index)
		{
			CurRound = new Dbase();
			CurSeq = new List<Dbase>();
			CurRound.Add("seq", CurSeq);
			CurFight.Add("r" + index, CurRound);
		}

		/// <summary>
		/// If the optional hero and enemy are given, their stats are added under the "me_" and
		/// "enemy_" prefixes.
		/// </summary>
		public void Attack(int camp, int hid, BattleHeroData hero = null, BattleHeroData enemy = null)
		{
			Dbase aDb = new Dbase();
			aDb.Add("type", (int)BATTLEEFFECT.PLAYER_ATTACK);
			aDb.Add("camp", camp);
			aDb.Add("hero", hid);
			if (hero != null)
				PackTestInfo(aDb, hero, "me_");
			if (enemy != null)
				PackTestInfo(aDb, enemy, "enemy_");
			CurSeq.Add(aDb);
		}
		/// <summary>
		/// sindex defaults to 1. BattleMoD shows a combo banner only for 2 and 3.
		/// </summary>
		public void Skill(int camp, int skillid, int hid, int sindex = 1, BattleHeroData hero = null, BattleHeroData enemy = null)
		{
			Dbase sDb = new Dbase();
			sDb.Add("type", (int)BATTLEEFFECT.PLAYER_SKILL);
			sDb.Add("camp", camp);
			sDb.Add("skill", skillid);
			sDb.Add("hero", hid);
			sDb.Add("sindex", sindex);
			if(hero!=null)
				PackTestInfo(sDb,hero,"me_");
			if(enemy!=null)
				PackTestInfo(sDb, enemy, "enemy_");
			CurSeq.Add(sDb);
		}

		public void Hurt(int camp, int src, int dmgtype, int dmg)
		{
			Dbase dDb = new Dbase();
			dDb.Add("type", (int)BATTLEEFFECT.HP_DAMAGE);
			dDb.Add("camp", camp);
			dDb.Add("src", src);
			dDb.Add("dmgtype", dmgtype);
			dDb.Add("dmg", dmg);
			CurSeq.Add(dDb);
		}

		public void AddBuff(int camp, int buffid, int multiple,int time)
		{
			Dbase cDb = new Dbase();
			cDb.Add("type", (int)BATTLEEFFECT.PLAYER_BUFF);
			cDb.Add("camp", camp);
			cDb.Add("buff", buffid);
			cDb.Add("mul", multiple);
			cDb.Add("time", time);
			CurSeq.Add(cDb);
		}
		public void BuffDamage(int camp, int buffid, int dmg)
		{
			Dbase bDb = new Dbase();
			bDb.Add("type", (int)BATTLEEFFECT.HP_BUFFDAMAGE);
			bDb.Add("camp", camp);
			bDb.Add("buff", buffid);
			bDb.Add("dmg", dmg);
			CurSeq.Add(bDb);
		}
		public void RemoveBuff(int camp, int buffid)
		{
			Dbase cDb = new Dbase();
			cDb.Add("type", (int)BATTLEEFFECT.PLAYER_UNBUFF);
			cDb.Add("camp", camp);
			cDb.Add("buff", buffid);
			CurSeq.Add(cDb);
		}
		public void ClearBuff(int camp)
		{
			Dbase cDb = new Dbase();
			cDb.Add("type", (int)BATTLEEFFECT.PLAYER_CLEARBUFF);
			cDb.Add("camp", camp);
			CurSeq.Add(cDb);
		}

		public void Heal(int camp, int heal, int src)
		{
			Dbase hDb = new Dbase();
			hDb.Add("type", (int)BATTLEEFFECT.PLAYER_HEAL);
			hDb.Add("camp", camp);
			hDb.Add("src", src);
			hDb.Add("heal", heal);
			CurSeq.Add(hDb);
		}

		/// <summary>
		/// Both the new value and the delta are stored. BattleMoD shows the delta only when auto is
		/// 0.
		/// </summary>
		public void EnergyChanged(int camp, int val, int delta, int auto)
		{
			Dbase eDb = new Dbase();
			eDb.Add("type", (int)BATTLEEFFECT.ENERGY_CHANGED);
			eDb.Add("camp", camp);
			eDb.Add("val", val);
			eDb.Add("delta", delta);
			eDb.Add("auto", auto);//是否是受击或者出击自动增加的气势
			CurSeq.Add(eDb);
		}

		/// <summary>
		/// Adds a type 0 marker between groups of events. Nothing is added to an empty list or
		/// right after another marker, so markers never lead the list or repeat.
		/// </summary>
		public void AddSpliter()
		{
			if (CurSeq.Count > 0)
			{
				if (CurSeq.Last().QueryInt("type") == 0)
					return;
				Dbase spliter = new Dbase();
				spliter.Add("type", 0);
				CurSeq.Add(spliter);
			}
		}

		public Dbase GetData() { return ReportData; }
		/// <summary>
		/// Reads what SetBattleResult stored.
		/// </summary>
		public int GetWinnerCamp() { return ReportData.QueryInt("r"); }
		
		/// <summary>
		/// Copies eight base stats under the given prefix, for example "me_attack".
		/// </summary>
		private void PackTestInfo(Dbase db, BattleHeroData hero, string prestr)
		{
			if (hero != null)
			{
				db.Add(prestr + "attack", hero.attack);
				db.Add(prestr + "defend", hero.defend);
				db.Add(prestr + "agi", hero.agi);
				db.Add(prestr + "str", hero.str);
				db.Add(prestr + "mag", hero.mag);
				db.Add(prestr + "weapon_res", hero.weapon_resistance);
				db.Add(prestr + "surgery_res", hero.surgery_resistance);
				db.Add(prestr + "magic_res", hero.magic_resistance);
			}
		}
	}
}
