namespace DrameTro.OQ.Share
{
    /// <summary>
    /// Level of an ErrorMessage on SharedData.ErrorMsgQueue.
    /// </summary>
    public enum ErrorLevelType
    {
        ERROR,
        WARNING,
        Red,
        Orange,
        Yellow,
        Normal,
        Info
    }
}
