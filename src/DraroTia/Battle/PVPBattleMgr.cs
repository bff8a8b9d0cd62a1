/*
 * Builds a one-on-one Battle from two stored hero snapshots. Each side gets a single combatant
 * loaded through LoadDbaseProper, placed at index 0 in camp 1 or 2 and marked as not an NPC. Owner
 * is then pointed at the battle.
 */
using Game.Config;
using System.Collections.Generic;
using DraroTia;
using Swift.Lib;

namespace DraroTia.Battle
{
	public class PVPBattleMgr
	{

		public static Battle NewBattle(Dbase leftDb, Dbase rightDb, bool l_isPlayer = true, bool r_isPlayer = false)
		{
			Battle bat = new Battle();

			bat.report = new BattleReport();
			bat.l_isNpc = 0;
			bat.r_isNpc = 0;

			PrepareHero(leftDb, l_isPlayer, 1, bat.lstLeftHero);
			PrepareHero(rightDb, r_isPlayer, 2, bat.lstRightHero);

			SetBattleIntf(bat.lstLeftHero, bat);
			SetBattleIntf(bat.lstRightHero, bat);

			return bat;
		}

		private static void PrepareHero(Dbase heroDb, bool isPlayer, int camp, List<BattleHeroData> heroList)
		{
			// The list is cleared first, so each side holds exactly this one hero.
			heroList.Clear();

			BattleHeroData herodata = CreateHero(heroDb);
			herodata.camp = camp;
			herodata.index = 0;
			heroList.Add(herodata);
		}

		private static BattleHeroData CreateHero(Dbase db)
		{
			// The id comes from the snapshot's "id" key, which LoadDbaseProper itself does not
			// read.
			BattleHeroData herodata = new BattleHeroData(db.QueryInt("id"));
			herodata.isNpc = false;
			herodata.LoadDbaseProper(db);

			return herodata;
		}

		private static void SetBattleIntf(List<BattleHeroData> lst, IBattle ibat)
		{
			if (ibat != null)
			{
				for (int i = 0; i < lst.Count; ++i)
				{
					lst[i].Owner = ibat;
				}
			}
		}
	}
}
