namespace Swift
{
    /// <summary>
    /// Base of the game's MsgID constants; it adds none of its own.
    /// </summary>
    public class InnerMsgID
    {
    }
}
