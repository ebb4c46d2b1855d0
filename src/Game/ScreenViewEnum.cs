namespace Game
{
    /// <summary>
    /// 表格视图编号Catalog
    /// </summary>
    public enum ScreenViewEnum
    {
        /// <summary>
        /// Login is 0, the enum default. Values are explicit, so reordering keeps each number.
        /// </summary>
        Login = 0,
        /// <summary>大厅</summary>
        Lobby = 1,
        /// <summary>地图</summary>
        Map = 2,
        /// <summary>演示1</summary>
        Demo1 = 3,
        /// <summary>演示2</summary>
        Demo2 = 4,
        /// <summary>演示3</summary>
        Demo3 = 5,
        /// <summary>演示4</summary>
        Demo4 = 6,
    }
}
