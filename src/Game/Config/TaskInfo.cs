/*
 * Holds one task row with type, main group, a preceding task id, description, effect type and
 * parameter, a task_require value, unlock and reward ids, and sort and route columns.
 */
namespace Game.Config
{
    public class TaskInfo
    {
        public int id { get; set; }
        public int task_type { get; set; }
        public int main_group { get; set; }
        public int pre_id { get; set; }
        public string task_desc { get; set; }
        public int effect_type { get; set; }
        public int effect_para { get; set; }
        public int task_require { get; set; }
        public int unlock { get; set; }
        public int reward_id { get; set; }
        public int sort { get; set; }//主线排序
        public int route { get; set; }//路线指引ID
    }
}
