namespace DrameTro.OQ.Common
{
    /// <summary>
    /// Level of a message raised by a pair (Pair.EmitErrorMsg). SubTrader maps it onto
    /// DrameTro.OQ.Share.ErrorLevelType before the message goes to the shared queue.
    /// </summary>
    public enum ErrorLevelType
    {
        Yellow,
        Red,
        Error,
        Debug
    }
}
