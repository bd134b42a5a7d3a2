namespace DrameTro.OQ.Share
{
    /// <summary>
    /// The funds of one broker account, kept up to date by the host.
    /// </summary>
    public class TradingAccount
    {
        public double Available { get; set; }

        public double Balance { get; set; }
    }
}
