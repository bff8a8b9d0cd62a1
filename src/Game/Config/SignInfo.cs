/*
 * Holds one sign-in row that links its id to a reward id.
 */
namespace Game.Config
{
    public class SignInfo
    {
        public int id { get; set; }     // 签到Id
        public int reward_id { get; set; }    // 奖励ID
    }
}
