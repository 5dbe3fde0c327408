namespace velraren.SDK.Helper
{
    /// <summary>
    /// ErrorCode values of the SDK calls (the same numbers the calls also set as literals).
    /// </summary>
    public static class ResultCode
    {
        public const int Success = 0;
        public const int Exception = 1;
        public const int InvalidParams = 2;
        public const int Error = 3;
        public const int ExtensionNotInstalled = 4;
    }
}
