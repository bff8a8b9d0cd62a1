namespace Game.Packet.proto
{
    /// <summary>
    /// Side of a battle, the same numbers as a fighter's camp.
    /// </summary>
    public enum EGroupIndex
    {
        LEFT = 1,
        RIGHT = 2,
    }
}
