namespace Game.Packet.proto
{
    /// <summary>
    /// Battle result, stored as the report's "r": the winning camp, 1 left and 2 right; NULL while
    /// both sides still stand.
    /// </summary>
    public enum EFightStatus
    {
        NULL = 0,
        WIN = 1,
        LOSE = 2,
    }
}
