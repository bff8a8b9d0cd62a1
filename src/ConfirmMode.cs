/// <summary>
/// What a ConfirmDlg asks for: a choice of two buttons, a plain confirmation, or a typed input.
/// </summary>
public enum ConfirmMode
{
    choice,
    confirm,
    input,
}
