namespace Swift.Lib
{
    /// <summary>
    /// Feature ids the views hand to FuncActivateMgr; the idle income is the AFK feature.
    /// </summary>
    public enum FuncView
    {
        eFuncViewOnlineReward = DlgID.DlgAFK,
    }
}
