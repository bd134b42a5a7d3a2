namespace DrameTro.OQ.Share
{
    /// <summary>
    /// The position of one instrument in one account (SharedData.InstrumentPositions, key
    /// "{Symbol}-Speculation"), kept up to date by the host. Long and Short include the today
    /// parts TodayLong and TodayShort; the *Pending values are lots in close orders not yet filled.
    /// </summary>
    public class InstrumentPosition
    {
        public string Symbol { get; set; }

        public double Long { get; set; }

        public double Short { get; set; }

        public double TodayLong { get; set; }

        public double TodayShort { get; set; }

        public double CloseLongPending { get; set; }

        public double CloseShortPending { get; set; }

        public double CloseTodayLongPending { get; set; }

        public double CloseTodayShortPending { get; set; }

        public InstrumentPosition Clone()
        {
            return (InstrumentPosition)MemberwiseClone();
        }
    }
}
