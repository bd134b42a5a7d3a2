/*
 * Strategy objects loaded by the platform forward their quote, bar, order and error events to a
 * GeneralTrader shared by every object with the same StrategyTitle. A static dictionary holds
 * those traders. OnStrategyStart must run before any event arrives, since every handler uses the
 * trader field it sets.
 */
using System.Collections.Generic;
using OpenQuant.API;
using DrameTro.OQ.StrategyBase;

namespace DrameTro.OQ.GSP
{
    /// <summary>
    /// The strategy class the platform loads, one object per instrument. The objects of one
    /// title share one GeneralTrader, which the first of them initializes; each forwards its
    /// events to it.
    /// </summary>
    public class GeneralTraderStrategy : HFStrategyBase
    {
        /// <summary>
        /// Static, so every strategy object in the process sees the same map, keyed by
        /// StrategyTitle.
        /// </summary>
        private static Dictionary<string, GeneralTrader> traders = new Dictionary<string, GeneralTrader>();

        [Parameter("Strategy title, e.g. GSP")]
        public string StrategyTitle = "GSP";
        [Parameter("Folder of the trader's files (.param, .bak, TradingTimeManager.cfg, Log)")]
        public string FilePath = ".";
        [Parameter("Load the trader from its .bak file")]
        public bool IsLoadFile = false;
        [Parameter("Show the panel")]
        public bool IsShowPanel = true;
        [Parameter("Backtest parameters, e.g. grid=...&onlyclose=...")]
        public string BackTestParam = "";

        private GeneralTrader trader;

        public override void OnStrategyStart()
        {
            // Lookup, insert and Initialize all run under one lock, so objects starting together
            // for one title get a single trader, and none gets it before it is initialized.
            lock (traders)
            {
                if (!traders.TryGetValue(StrategyTitle, out trader))
                {
                    trader = new GeneralTrader();
                    traders.Add(StrategyTitle, trader);
                    trader.Initialize(this, StrategyTitle, FilePath, IsLoadFile, IsShowPanel, BackTestParam);
                }
            }
        }

        /// <summary>
        /// Each handler passes this object along with the event.
        /// </summary>
        public override void OnQuote(Quote quote) { trader.OnQuote(this, quote); }

        public override void OnBar(Bar bar) { trader.OnBar(this, bar); }

        public override void OnNewOrder(Order order) { trader.OnNewOrder(this, order); }

        public override void OnOrderFilled(Order order) { trader.OnOrderFilled(this, order); }

        public override void OnOrderPartiallyFilled(Order order) { trader.OnOrderPartiallyFilled(this, order); }

        public override void OnOrderDone(Order order) { trader.OnOrderDone(this, order); }

        public override void OnOrderCancelled(Order order) { trader.OnOrderCancelled(this, order); }

        public override void OnOrderRejected(Order order) { trader.OnOrderRejected(this, order); }

        public override void OnError(ProviderError error) { trader.OnError(this, error); }

        public override void OnStrategyStop()
        {
            trader.OnStrategyStop(this);
            lock (traders)
            {
                // The first object of a title to stop removes the entry. A later start with that
                // title then creates and initializes a new trader.
                traders.Remove(StrategyTitle);
            }
        }
    }
}
