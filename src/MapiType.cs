/// <summary>
/// Request id (MsgID value) of carrying out the plan.
/// </summary>
public enum MapiType
{
    Execute = MsgID.CMD_PLAN_EXECUTE,
}
