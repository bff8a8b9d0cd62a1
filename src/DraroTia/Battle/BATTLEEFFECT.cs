namespace DraroTia.Battle
{
    /// <summary>
    /// Type of a report "seq" entry, as BattleDlg.PlayStep plays it; 0 is the step separator.
    /// </summary>
    public enum BATTLEEFFECT
    {
        PLAYER_ATTACK = 1,
        PLAYER_SKILL = 2,
        PLAYER_BUFF = 3,
        PLAYER_UNBUFF = 4,
        PLAYER_CLEARBUFF = 5,
        HP_BUFFDAMAGE = 6,
        PLAYER_HEAL = 7,
        ENERGY_CHANGED = 8,
        HP_DAMAGE = 9,
    }
}
