/*
 * Holds one map section row, the large cell that grids point to through section_id, with size
 * codes in MapSectionSize (1 small, 2 big) and state codes in SectionCellState.
 */
namespace Game.Config
{
    public class MapSectionInfo
    {
        public int id { get; set; }
        public int chapter_id { get; set; }
        public string name { get; set; }
        public int pos_x { get; set; }
        public int pos_y { get; set; }
        public int size { get; set; }
        public int require { get; set; }
    }

    /// <summary>
    ///***** 地图里格子的大小 ******/
    /// </summary>
    public class MapSectionSize
    {
        public const int small = 1;
        public const int big = 2;
    }

    /// <summary>
    ///***** 地图里格子的状态（玩家端也用） ******/
    /// </summary>
    public class SectionCellState
    {
        /// <summary>
        /// Here Completed is 0 and Locked is 2, so a lower number means further progress, the
        /// opposite of GridCellState.
        /// </summary>
        public const int Completed = 0; //已完成
        public const int Unlocked = 1; // 已解锁
        public const int Locked = 2;//已关闭
    }
}
