namespace ETHotfix
{
    public static class ErrorCode
    {
        /// <summary>
        /// The Error of a reply that succeeded.
        /// </summary>
        public const int ERR_Success = 0;
    }
}
