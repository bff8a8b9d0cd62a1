namespace Swift.Lib
{
    /// <summary>
    /// Features as FuncActivateMgr.RegisterFunc takes them: the age a view opens at. The idle
    /// (offline) income opens at the AFK age.
    /// </summary>
    public enum FuncView
    {
        eFuncViewOnlineReward = FuncActivateMgr.Age_AFK,
    }
}
