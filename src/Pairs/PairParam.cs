/*
 * Holds the order, cancel and log settings that every pair of a trader reads, and the values a new
 * instance starts with. The Category and Description attributes from System.ComponentModel are
 * what a PropertyGrid uses to group the properties and show their help text.
 */
using System.ComponentModel;

namespace DrameTro.OQ.Pairs
{
    /// <summary>
    /// Parameters shared by every pair of a trader; edited in the panel's PropertyGrid and saved
    /// in the .param/.bak files.
    /// </summary>
    public class PairParam
    {
        /// <summary>
        /// Any setting a caller never assigns keeps the value set here.
        /// </summary>
        public PairParam()
        {
            MAX_CANCEL_NUMBER_FOK = 400;
            IS_SEND_ACTIVE_BY_FOK = false;
            // By default hedge legs go out as active orders priced with no extra ticks.
            HEDGE_LEG_SENDTYPE = OrderSendType.Active;
            HEDGE_LEG_EXTRA_SKIPPOINTS = 0;
            // The offsets are doubles, so a fraction of a tick can be entered; by default a first
            // leg is cancelled at 2 ticks behind the best price and a hedge leg at 1.
            CANCELPAIR_SPREAD_NOTONBEST_OFFSET = 1;
            CANCELPAIR_SPREAD_OFFSET = 1;
            CANCELPAIR_ASKBID_OFFSET = 2;
            CANCELACTIVEORDER_ASKBID_OFFSET = 1;
            // By default log lines are kept but not printed to the console.
            ENABLE_PAIR_LOG = true;
            PRINT_PAIR_LOG = false;
        }

        [Category("Order"), Description("SHFE: once an instrument's daily cancels exceed this, new orders are sent FOK")]
        public int MAX_CANCEL_NUMBER_FOK { get; set; }

        [Category("Order"), Description("SHFE: send active orders as FOK")]
        public bool IS_SEND_ACTIVE_BY_FOK { get; set; }

        [Category("Order"), Description("How the hedge legs are sent once the first leg fills")]
        public OrderSendType HEDGE_LEG_SENDTYPE { get; set; }

        [Category("Order"), Description("Extra ticks added to the price of an active hedge leg")]
        public int HEDGE_LEG_EXTRA_SKIPPOINTS { get; set; }

        [Category("Cancel"), Description("Spread cancel is checked only while the first leg is within this many ticks of the best price")]
        public double CANCELPAIR_SPREAD_NOTONBEST_OFFSET { get; set; }

        [Category("Cancel"), Description("Cancel the first leg when the spread moves this many spread ticks past the trigger")]
        public double CANCELPAIR_SPREAD_OFFSET { get; set; }

        [Category("Cancel"), Description("Cancel the first leg when it rests more than this many ticks behind the best price")]
        public double CANCELPAIR_ASKBID_OFFSET { get; set; }

        [Category("Cancel"), Description("Cancel (and resend) a hedge leg resting more than this many ticks behind the best price")]
        public double CANCELACTIVEORDER_ASKBID_OFFSET { get; set; }

        [Category("Log"), Description("Keep each pair's log lines in Pair.Logs")]
        public bool ENABLE_PAIR_LOG { get; set; }

        [Category("Log"), Description("Print each pair's log lines to the console")]
        public bool PRINT_PAIR_LOG { get; set; }
    }
}
