/// <summary>
/// The income rewards a stage summary shows per minute.
/// </summary>
public enum enumBonusType
{
    GOLD_COIN = BonusType.AFK_Gem,
    SIVLER_COIN = BonusType.AFK_Money,
    PRESTIGE = BonusType.Prestige,
}
