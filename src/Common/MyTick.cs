namespace DrameTro.OQ.Common
{
    /// <summary>
    /// The extra data of a CTP tick that the host puts in Quote.Tick: the day's price limits.
    /// </summary>
    public class MyTick
    {
        public MyTick(double upperLimitPrice, double lowerLimitPrice)
        {
            UpperLimitPrice = upperLimitPrice;
            LowerLimitPrice = lowerLimitPrice;
        }

        public double UpperLimitPrice { get; private set; }

        public double LowerLimitPrice { get; private set; }
    }
}
