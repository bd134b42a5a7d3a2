namespace DrameTro.OQ.StrategyBase
{
    /// <summary>
    /// Where the clock stands in the trading day (see TradingTimeManager).
    /// </summary>
    public enum TradingTimeStatus
    {
        Normal,
        DayEnd,
        NightEnd,
        Break,
        OutOfSession
    }
}
