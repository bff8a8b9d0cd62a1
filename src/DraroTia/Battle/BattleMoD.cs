/*
 * Turns battle data into localized display text: the fight title, round headers, the neili result,
 * and one line per action built from a round's sequence entries. For an action, ParseActionHero
 * first finds who acted. ParseEffect then formats each entry with a config template chosen by
 * entry type and by whether the entry's camp matches the actor's camp.
 */
using Game.Config;
using Swift.Lib;
using System.Collections.Generic;
using System.Text;

namespace DraroTia.Battle
{
	public static class BattleMoD
	{
		/// <summary>
		/// Left is looked up as a hero; right as an NPC, or as a hero in a duel.
		/// </summary>
		public static string BeginFight(int lhero, int rhero, bool rightIsNpc = true)
		{
			string leftname = ConfigMgr.Instance.GetHeroInfo(lhero).name;
			string rightname = ConfigHelper.GetHeroName(rhero, rightIsNpc);
			return string.Format("{0} VS {1}", leftname, rightname);
		}

		public static string BeginRound(int index)
		{
			// The index is zero-based, so round 0 reads as round 1.
			return string.Format(LanguageMgr.Instance.GetText("BATTLEMOD_25", "第{0}回合"), index + 1);
		}

		public static string ParseNeili(List<Dbase> lst)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(LanguageMgr.Instance.GetText("BATTLEMOD_31", "<color=red>内力比拼结束</color>"));
			// Template type 10, variant 0, is filled once per entry with the hero name, the ratio
			// and the damage.
			string template = ConfigHelper.GetReportModTemplate(10, 0);
			for (int i = 0; i < lst.Count; ++i)
			{
				Dbase db = lst[i];
				string p = ConfigHelper.GetHeroName(db.QueryInt("id"), db.QueryBoolean("isnpc"));
				sb.Append(string.Format(template, p, db.QueryFloat("ratio"), db.QueryInt("dmg")));
			}
			return sb.ToString();
		}

		public static string ParseAction(List<Dbase> lst)
		{
			if (lst.Count == 0)
				return string.Empty;

			int actionhero = 0;
			int actioncamp = 0;
			// If no entry has type 1 or 2, the actor id and camp stay 0.
			ParseActionHero(lst, out actionhero, out actioncamp);
			string text;
			StringBuilder report = new StringBuilder();
			for (int i = 0; i < lst.Count; ++i)
			{
				text = ParseEffect(lst[i], actionhero, actioncamp);
				if (!string.IsNullOrEmpty(text))
				{
					// Each non-empty piece is wrapped by the BATTLEMOD_57 format. Afterwards the
					// joined text loses its first character and gets the BATTLEMOD_62 text
					// appended.
					report.Append(string.Format(LanguageMgr.Instance.GetText("BATTLEMOD_57", ""), text));
				}
			}
			if (report.Length > 0)
			{
				report.Remove(0, 1);
				report.Append(LanguageMgr.Instance.GetText("BATTLEMOD_62", ""));
			}

			return report.ToString();
		}

		private static bool ParseActionHero(List<Dbase> lst, out int actionhero, out int actioncamp)
		{
			actionhero = 0;
			actioncamp = 0;
			Dbase db = null;
			int etype = 0;
			for (int i = 0; i < lst.Count; ++i)
			{
				db = lst[i];
				etype = db.QueryInt("type");
				// The first entry of type 1 or 2 decides the actor, and later ones are ignored.
				if (etype == 1 || etype == 2)
				{
					actionhero = db.QueryInt("hero");
					actioncamp = db.QueryInt("camp");
					return true;
				}
			}
			return false;
		}

		private static string ParseEffect(Dbase db, int actionhero, int actioncamp)
		{
			int etype = db.QueryInt("type");
			int camp = db.QueryInt("camp");

			// Uses variant 1 when the entry's camp equals the actor's camp and 2 otherwise. A
			// missing template hides the entry.
			string template = ConfigHelper.GetReportModTemplate(etype, (camp== actioncamp) ? 1 : 2);
			
			if (string.IsNullOrEmpty(template))
				return string.Empty;

			string name = string.Empty;
			// The actor id is tried as a hero first and as an NPC only if no hero config exists,
			// so an id shared by both resolves to the hero.
			HeroInfo hero = ConfigMgr.Instance.GetHeroInfo(actionhero);
			if (hero != null)
			{
				name = hero.name;
			}
			else
			{
				NpcInfo npc = ConfigMgr.Instance.GetNpcInfo(actionhero);
				name = (npc == null) ? string.Empty : npc.name;
			}
			switch ((BATTLEEFFECT)etype)
			{
				case BATTLEEFFECT.PLAYER_ATTACK: // 攻击
					return string.Format(template, name);

				case BATTLEEFFECT.PLAYER_SKILL: // 技能释放
					int skillid = db.QueryInt("skill");
					int sindex = db.QueryInt("sindex");
					string colorfulname = ConfigHelper.GetColorfulSkillName(skillid);
					string combo = string.Empty;
					// A sindex of 2 or 3 puts a double- or triple-combo banner before the
					// template. Other values add nothing.
					switch (sindex)
					{
						case 2:
							combo = LanguageMgr.Instance.GetText("BATTLEMOD_117", "<color=#ffff00>二连击！！</color>");
							break;
						case 3:
							combo = LanguageMgr.Instance.GetText("BATTLEMOD_120", "<color=#ff0000>三连击！！！</color>");
							break;
						default:
							break;
					}
					return string.Format(combo + template, name, colorfulname);

				case BATTLEEFFECT.PLAYER_BUFF: // 加BUFF
					int buff = db.QueryInt("buff");
					string buffname = ConfigMgr.Instance.GetBuffInfo(buff).name;
					return string.Format(template, buffname);

				case BATTLEEFFECT.PLAYER_HEAL: // 治疗
					int heal = db.QueryInt("heal");
					return string.Format(template, heal);

				case BATTLEEFFECT.ENERGY_CHANGED:// 气势变化
					// Only changes with auto equal to 0 are shown. Automatic gains from attacking
					// or being hit fall through to empty text.
					int issrc = db.QueryInt("auto");
					if(issrc == 0)
					{
						int deltaenergy = db.QueryInt("delta");
						return string.Format(template, deltaenergy);
					}
					break;
				case BATTLEEFFECT.HP_DAMAGE: // 伤害
					int dmg = db.QueryInt("dmg");
					return string.Format(template, dmg);

				// Any other type, including the type 0 spliter, produces no text.
				default:
					break;
			}
			return string.Empty;
		}
	}
}
