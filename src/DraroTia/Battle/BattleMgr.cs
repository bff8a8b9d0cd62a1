/*
 * Builds a Battle with a fresh report from two lists of tokens. Each side's combatants are created
 * from NPC config or from the player's heroes, then every combatant's Owner is pointed at the
 * battle. The left side is camp 1 and the right camp 2, and by default the left is the player's
 * heroes and the right NPCs.
 */
using System;
using Game.Config;
using System.Collections.Generic;
using DraroTia;
using Swift.Lib;

namespace DraroTia.Battle
{
	public static class BattleMgr
	{
		public static Battle NewBattle(PlayerData player, List<string> LstLeftHero, List<string> LstRightHero, bool l_Npc = false, bool r_Npc = true)
		{
			Battle bat = new Battle();

			bat.report = new BattleReport();
			bat.l_isNpc = l_Npc ? 1 : 0;
			bat.r_isNpc = r_Npc ? 1 : 0;

			// Both sides must be filled before SetBattleIntf, which only walks the lists as they
			// stand.
			PrepareHero(player, LstLeftHero, l_Npc, 1, bat.lstLeftHero);
			PrepareHero(player, LstRightHero, r_Npc, 2, bat.lstRightHero);

			SetBattleIntf(bat.lstLeftHero, bat);
			SetBattleIntf(bat.lstRightHero, bat);

			return bat;
		}

		private static void PrepareHero(PlayerData player, List<string> lst, bool isNpc, int camp, List<BattleHeroData> heroList)
		{
			heroList.Clear();

			BattleHeroData herodata = null;
			for (int i = 0; i < lst.Count; ++i)
			{
				if (isNpc)
				{
					// NPC tokens must be numeric ids, because int.Parse throws on anything else.
					herodata = CreateNpcHero(int.Parse(lst[i]));
				}
				else
				{
					herodata = CreatePlayerHero(player, lst[i]);
				}
				herodata.camp = camp;
				herodata.index = i;
				heroList.Add(herodata);
			}
		}

		private static BattleHeroData CreatePlayerHero(PlayerData player, string token)
		{
			Hero h = (Hero)player.HeroMgr.Query(token);
			if (h == null)
				throw new Exception(string.Format(LanguageMgr.Instance.GetText("BATTLEMGR_52", "找不到英雄{0}"), token));

			BattleHeroData herodata = new BattleHeroData(h.id);
			herodata.isNpc = false;
			herodata.LoadHeroProper(player, h);

			return herodata;
		}

		private static BattleHeroData CreateNpcHero(int id)
		{
			BattleHeroData herodata = new BattleHeroData(id);
			herodata.isNpc = true;

			NpcInfo npc = ConfigMgr.Instance.GetNpcInfo(id);
			if (npc == null)
				throw new Exception(string.Format(LanguageMgr.Instance.GetText("BATTLEMGR_65", "找不到NPC，id={0}"), id));

			// Stats come from the NPC's fight entry, then name and level come from the NPC entry
			// itself.
			herodata.LoadNpcProper(npc.fight_id);
			herodata.name = npc.name;
			herodata.level = npc.grade;

			return herodata;
		}

		/// <summary>
		/// The battle is passed here as IBattle. With null, no Owner is set.
		/// </summary>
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
