namespace DraroTia.Battle
{
    /// <summary>
    /// A skill row's combo_update_type: how the chance that it follows the previous skill is found.
    /// </summary>
    public enum ECombUpdType
    {
        SUCCESS = 1,
        SKILLCFG = 2,
        KICKERPROB = 3,
        KICKEEPROB = 4,
        KICKEEPROBX = 5,
    }
}
