/// <summary>
/// Request id (MsgID value) of finishing the sect research.
/// </summary>
public enum RpcRequest
{
    DoneResearch = MsgID.CMD_SYSTEM_DONERESEARCH,
}
