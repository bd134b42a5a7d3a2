namespace DrameTro.OQ.Share
{
    /// <summary>
    /// A fund made of several broker accounts (SharedData.FundID); see SharedData.GetFundAccount.
    /// </summary>
    public class FundAccount
    {
        public double TodayEquity { get; set; }
    }
}
