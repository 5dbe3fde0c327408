namespace velraren.SDK.Enum
{
    /// <summary>
    /// ErrorCode values of the filter start (the literals of RunVelrarenFilter).
    /// </summary>
    public enum Status
    {
        Success = 0,
        Error = 1,
        FilterNotExist = 14,
        FilterAlreadyRunning = 15
    }
}
