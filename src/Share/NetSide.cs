namespace DrameTro.OQ.Share
{
    /// <summary>
    /// The net direction an account may hold.
    /// </summary>
    public enum NetSide
    {
        Both,
        Long,
        Short
    }
}
