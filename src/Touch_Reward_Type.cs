namespace Connection.Rpc.Touch
{
    /// <summary>
    /// Reward types as a trial's reward list holds them; meditation raises the idle gongfa-point income.
    /// </summary>
    public enum Touch_Reward_Type
    {
        TRUI_REWARD_TYPE_TRIAL_MEDITATION = BonusType.AFK_GongfaPoint,
    }
}
