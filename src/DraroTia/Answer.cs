namespace DraroTia.InnerCmd
{
    /// <summary>
    /// Questions of the initial quiz; EnumEnd is their count (InitialDlg asks three).
    /// </summary>
    public enum Answer
    {
        EnumEnd = 3,
    }
}
