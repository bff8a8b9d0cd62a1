/*
 * Routes currency checks and deductions by an integer type code to one of eleven CostFunc
 * handlers, each registered in the private constructor under its own FuncType. Callers go through
 * the static Instance. Check returns whatever string the matching handler's Check gives, or a
 * localized "no such currency" text for an unknown type. Cost does nothing at all for an unknown
 * type.
 */
using System.Collections.Generic;

namespace DraroTia
{
	public class CostMgr
	{
		public static CostMgr Instance = new CostMgr();

		Dictionary<int, CostFunc> dic = new Dictionary<int, CostFunc>();

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so two handlers reporting the same FuncType
		/// would make building Instance fail.
		/// </summary>
		private CostMgr()
		{
			CostFunc func = new CostGemFunc();
			dic.Add(func.FuncType, func);

			func = new CostFriendShipFunc();
			dic.Add(func.FuncType, func);

			func = new CostMoneyFunc();
			dic.Add(func.FuncType, func);

			func = new CostPrestigeFunc();
			dic.Add(func.FuncType, func);

			func = new CostSectExpFunc();
			dic.Add(func.FuncType, func);

			func = new CostHeroExpFunc();
			dic.Add(func.FuncType, func);

			func = new CostSoulFunc();
			dic.Add(func.FuncType, func);

			func = new CostDisbandCoinFunc();
			dic.Add(func.FuncType, func);

			func = new CostGuildCoinFunc();
			dic.Add(func.FuncType, func);

			func = new CostPuzzleCoinFunc();
			dic.Add(func.FuncType, func);

			func = new CostPvpCoinFunc();
			dic.Add(func.FuncType, func);
		}

		public string Check(PlayerData player, int type, int num)
		{
			CostFunc func;
			if (dic.TryGetValue(type, out func))
			{
				return func.Check(player, num);
			}

			return LanguageMgr.Instance.GetText("COSTMGR_60", "没有该类型的货币");
		}

		public void Cost(PlayerData player, int type, int num)
		{
			CostFunc func;
			if (dic.TryGetValue(type, out func))
			{
				func.Cost(player, num);
			}
		}
	}
}
