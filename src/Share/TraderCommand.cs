namespace DrameTro.OQ.Share
{
    /// <summary>
    /// A command sent to one strategy and account through the database (table
    /// trading.trader_command); see SharedData.GetOutCommand.
    /// </summary>
    public class TraderCommand
    {
        public string RecordID { get; set; }

        public string Receiver { get; set; }

        public string Command { get; set; }
    }
}
