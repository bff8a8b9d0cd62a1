/*
 * Holds one expect config row (texts, reward, unlock and finish conditions, time, sort order,
 * route and grid) and, in ExpectStateDefine, five integer state codes.
 */
namespace Game.Config
{
    public class ExpectInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public int reward { get; set; }
        public int conditionunlock { get; set; }
        public int conditionfinish { get; set; }
        public int time { get; set; }
        public int sort { get; set; }
        public int route_id { get; set; }
        public int grid { get; set; }
    }

    /// <summary>
    /// Codes run from 0 to 4 in the order Lock, Unlock, Done, Receive, Expire, and stored state
    /// values must use these exact numbers.
    /// </summary>
    public class ExpectStateDefine
    {
        public const int Lock = 0;
        public const int Unlock = 1;
        public const int Done = 2;
        public const int Receive = 3;
        public const int Expire = 4;
    }
}
