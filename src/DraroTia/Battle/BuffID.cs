namespace DraroTia.Battle
{
    /// <summary>
    /// Ids of the buff rows that skills look for on a fighter.
    /// </summary>
    public static class BuffID
    {
        public const int Bleed = 301;
        public const int Poisoning = 303;
        public const int Cutting = 304;
        public const int ShangHenJiaShen = 305;
        public const int BaoliHuti = 306;
        public const int Zhongdu = 307;
    }
}
