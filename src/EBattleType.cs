/// <summary>
/// A stage's level_type: special stages (a conversation) have no fight, so auto-battle counts them as won.
/// </summary>
public enum EBattleType
{
    Special = 2,
}
