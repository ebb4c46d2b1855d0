namespace ETHotfix
{
    /// <summary>
    /// BeginInit and EndInit bracket setup and are meant to be called in that order.
    /// </summary>
    public interface ISupportInitialize
    {
        /// <summary>
        /// 初始化
        /// </summary>
        void BeginInit();

        /// <summary>
        /// 初始化完成
        /// </summary>
        void EndInit();
    }
}
