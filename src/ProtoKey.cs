/// <summary>
/// Field names of the chat messages, used through ToString().
/// </summary>
public enum ProtoKey
{
    msglist,
    name,
    msg,
}
