// Stands in for the Mibelor sign-in SDK's property names.

/// <summary>
/// Properties MibelorSdk.GetProperties answers.
/// </summary>
public enum PropEnum
{
    media,
}
