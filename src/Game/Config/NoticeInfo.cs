/*
 * Holds one notice row; every column other than id and condition is stored as a string, including
 * duration, limit and the reward type, id and count, so numeric use needs parsing.
 */
namespace Game.Config
{
    public class NoticeInfo
    {
        public int id { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string duration { get; set; }
        public string limit { get; set; }
        public string reward_type { get; set; }
        public string reward_result_id { get; set; }
        public string reward_count { get; set; }
        public string address { get; set; }
        public int condition { get; set; }
    }
}
