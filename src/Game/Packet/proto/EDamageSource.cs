namespace Game.Packet.proto
{
    /// <summary>
    /// Where a hurt comes from, the report's "src"; buff scripts pass 3.
    /// </summary>
    public enum EDamageSource
    {
        NORMAL_ATTACK = 1,
        SKILL = 2,
    }
}
