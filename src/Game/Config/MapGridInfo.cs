/*
 * Holds one small map grid row, plus two sets of integer codes: GridCataDefine for grid categories
 * and GridCellState for grid states.
 */
namespace Game.Config
{
    public class MapGridInfo
    {
        public int id { get; set; }
        public int section_id { get; set; }//所属大格子ID
        public string name { get; set; }//格子的名称 
        public int category { get; set; }
        public int icon { get; set; }//任务节点图标
        public string tip { get; set; }//鼠标悬浮框提示
        /// <summary>
        /// level_id, unlock and sequence are stored as strings rather than ints, unlike the other
        /// id columns, so any numeric use needs parsing first.
        /// </summary>
        public string level_id { get; set; }//负责关卡表的ID
        public int examine_id { get; set; }//开放考核表的ID
        public int pos_x { get; set; }//小格子位置x
        public int pos_y { get; set; }//小格子位置y
        public int initial { get; set; }//是否作为代表关卡
        public string unlock { get; set; }//触发解锁条件  1初始 2通关
        public string sequence { get; set; }//召回路线所需检测的顺序
        public int route_id { get; set; }//索引
        public int is_special { get; set; }
        public int level_require { get; set; }
    }

    /// <summary>
    ///***** 地图中小格子的所属类型 ******/
    /// </summary>
    public class GridCataDefine
    {
        public const int Challenge = 1;
        public const int Tower = 2;
        public const int Trial = 3;
        public const int Dialogue = 4;

    }

    /// <summary>
    ///***** 地图中小格子的状态 ******/
    /// </summary>
    public class GridCellState
    {
        /// <summary>
        /// Grid states rise from 0 Invisible to 3 Completed, the reverse of SectionCellState, where
        /// Completed is 0; a value from one set must not be read with the other's constants.
        /// </summary>
        public const int Completed = 3;// 已完成
        public const int Unlocked = 2;// 解锁
        public const int Locked = 1;// 锁定

        public const int Invisible = 0; //不可见
    }
}
