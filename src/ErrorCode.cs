/// <summary>
/// Reply timeouts in milliseconds of the chat requests, GameSession's usual 4000.
/// </summary>
public enum ErrorCode
{
    SEND_MSG_cd = 4000,
    GET_MSG_cd = 4000,
}
