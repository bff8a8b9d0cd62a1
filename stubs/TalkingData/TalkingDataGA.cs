// Stands in for the TalkingData game-analytics SDK's session calls; they record nothing.

/// <summary>
/// Starts and ends the analytics session.
/// </summary>
public static class TalkingDataGA
{
    public static void OnStart(string appId, string channelId)
    {
    }

    public static void OnEnd()
    {
    }
}
