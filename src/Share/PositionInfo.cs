namespace DrameTro.OQ.Share
{
    /// <summary>
    /// The long and short lots of one symbol held by a strategy (or an account) in one account.
    /// </summary>
    public class PositionInfo
    {
        public string AccountID { get; set; }

        public string EngineID { get; set; }

        public string StrategyName { get; set; }

        public string Symbol { get; set; }

        public int LongQty { get; set; }

        public int ShortQty { get; set; }
    }
}
