/*
 * Resource costs as interchangeable objects, each identified by an int FuncType from 1 to 11.
 * Callers run Check first, which returns an empty string when the player can pay or a localized
 * message otherwise, then Cost, which subtracts through the matching PlayerData.Profile method
 * without checking again. Only gem, money and disband-coin costs compare the balance; the rest
 * always pass Check.
 */
using DraroTia;

public abstract class CostFunc
{
    /// <summary>
    /// Numeric code that tells the cost kinds apart; each subclass returns a different constant.
    /// </summary>
    public abstract int FuncType { get; }

    /// <summary>
    /// An empty string means the cost can be paid; any other text is the reason it cannot.
    /// </summary>
    public abstract string Check(PlayerData player, int num);

    /// <summary>
    /// Subtracts num without checking, so Check must come first where the balance matters.
    /// </summary>
    public abstract void Cost(PlayerData player, int num);
}

public class CostGemFunc : CostFunc
{
    public override int FuncType
    {
        get { return 1; }
    }

    public override string Check(PlayerData player, int num)
    {
        // A balance equal to num passes: 10 gems against a cost of 10 returns empty.
        if (player.Profile.Gem < num)
        {
            // The second argument is the text used when the language table has no entry for the
            // key.
            return LanguageMgr.Instance.GetText("COSTFUNCS_22", "元宝不足");
        }

        return "";
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubGem(num);
    }
}

public class CostFriendShipFunc : CostFunc
{
    public override int FuncType
    {
        get { return 2; }
    }

    public override string Check(PlayerData player, int num)
    {
        // No balance check for this resource, so Check always succeeds.
        return string.Empty;
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubFriendShip(num);
    }
}

public class CostMoneyFunc : CostFunc
{
    public override int FuncType
    {
        get { return 3; }
    }

    public override string Check(PlayerData player, int num)
    {
        if (player.Profile.Money < num)
        {
            return LanguageMgr.Instance.GetText("COSTFUNCS_52", "银两不足");
        }

        return "";
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubMoney(num);
    }
}

public class CostPrestigeFunc : CostFunc
{
    public override int FuncType
    {
        get { return 4; }
    }

    public override string Check(PlayerData player, int num)
    {
        return string.Empty;
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubPrestige(num);
    }
}

public class CostSectExpFunc : CostFunc
{

    public override int FuncType
    {
        get { return 5; }
    }

    public override string Check(PlayerData player, int num)
    {
        return string.Empty;
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubSectExp(num);
    }
}

public class CostHeroExpFunc : CostFunc
{

    public override int FuncType
    {
        get { return 6; }
    }

    public override string Check(PlayerData player, int num)
    {
        return string.Empty;
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubHeroExp(num);
    }
}

public class CostSoulFunc : CostFunc
{

    public override int FuncType
    {
        get { return 7; }
    }

    public override string Check(PlayerData player, int num)
    {
        return string.Empty;
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubSoul(num);
    }
}

public class CostDisbandCoinFunc : CostFunc
{

    public override int FuncType
    {
        get { return 8; }
    }

    public override string Check(PlayerData player, int num)
    {
        // Same rule as gems: fails only when the balance is below num.
        if (player.Profile.DisbandCoin < num)
        {
            return LanguageMgr.Instance.GetText("COSTFUNCS_127", "名帖不足");
        }
        return "";
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubDisbandCoin(num);
    }
}

public class CostGuildCoinFunc : CostFunc
{

    public override int FuncType
    {
        get { return 9; }
    }

    public override string Check(PlayerData player, int num)
    {
        return string.Empty;
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubGuildCoin(num);
    }
}

public class CostPuzzleCoinFunc : CostFunc
{

    public override int FuncType
    {
        get { return 10; }
    }

    public override string Check(PlayerData player, int num)
    {
        return string.Empty;
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubPuzzleCoin(num);
    }
}

public class CostPvpCoinFunc : CostFunc
{

    public override int FuncType
    {
        get { return 11; }
    }

    public override string Check(PlayerData player, int num)
    {
        // Like the other unchecked kinds, Check always passes and Cost subtracts directly.
        return string.Empty;
    }

    public override void Cost(PlayerData player, int num)
    {
        player.Profile.SubPvpCoin(num);
    }
}
