// Stands in for the TalkingData game-analytics SDK's account kinds.

/// <summary>
/// Kind of the analytics account.
/// </summary>
public enum AccountType
{
    TYPE1,
}
