// Stands in for the TalkingData game-analytics SDK's account; the calls record nothing.

/// <summary>
/// The player's analytics account.
/// </summary>
public class TDGAAccount
{
    public static TDGAAccount SetAccount(string accountId)
    {
        return new TDGAAccount();
    }

    public void SetAccountName(string accountName)
    {
    }

    public void SetAccountType(AccountType type)
    {
    }

    public void SetGameServer(string gameServer)
    {
    }
}
