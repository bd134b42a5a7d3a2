using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrameTro.OQ.Common;
using DrameTro.OQ.Share;
using OpenQuant.API;
using OpenQuant.API.Plugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrameTro.OQ.GSP.Tests
{
    /// <summary>
    /// A backtest trader on the example's two legs and default .param, started through the start
    /// class in this process and fed quotes by hand; orders go to a broker whose fills the test
    /// decides.
    /// </summary>
    internal class Trader
    {
        public readonly Broker Broker = new Broker();
        public readonly Instrument A = new Instrument("rb2501", "SHFE", 1, 10, 0.1, "F0", InstrumentType.Future, "CommissionType=ByMoney&OpenRatio=0.0001&CloseRatio=0.0001&CloseTodayRatio=0.0001");
        public readonly Instrument B = new Instrument("rb2505", "SHFE", 1, 10, 0.1, "F0", InstrumentType.Future, "CommissionType=ByMoney&OpenRatio=0.0001&CloseRatio=0.0001&CloseTodayRatio=0.0001");
        public readonly List<GeneralTraderStrategy> Strategies = new List<GeneralTraderStrategy>();
        public readonly GeneralTrader GT;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "gsp-" + Guid.NewGuid().ToString("N").Substring(0, 8));

        /// <summary>
        /// Starts the trader; the grid is the example's: bench 50, shorts from 54 up, longs from 46 down.
        /// editParam, if given, rewrites the example .param's text first.
        /// </summary>
        public Trader(string title = "T", Func<string, string> editParam = null)
        {
            Directory.CreateDirectory(Dir);
            string param = File.ReadAllText(Path.Combine(Host.Example, "GSP_rb.param"));
            File.WriteAllText(Path.Combine(Dir, title + "_rb.param"), editParam == null ? param : editParam(param));
            File.Copy(Path.Combine(Host.Bin, "TradingTimeManager.cfg"), Path.Combine(Dir, "TradingTimeManager.cfg"));
            var account = new SharedData { ProviderName = "CTPFutureProvider", AccountID = "888", IsTradeConnected = true, IsInitialized = true };
            account.TradingAccount.Balance = account.TradingAccount.Available = 1e8;
            SharedData.Add(account);

            var all = new InstrumentList();
            all.Add(A);
            all.Add(B);
            Clock.Now = new DateTime(2024, 11, 20, 9, 0, 5);
            foreach (Instrument instrument in all)
                Strategies.Add(new GeneralTraderStrategy { Instrument = instrument, Instruments = all, ExecutionProvider = Broker, Mode = StrategyMode.Simulation, StrategyTitle = title, FilePath = Dir, IsShowPanel = false });
            Strategies.ForEach(s => s.OnStrategyStart());
            GT = GeneralTrader.TraderDict[title + "_rb2505"];
            for (int i = 0; i < 10; i++)
                Quotes(3551, 3501);
        }

        public SubTrader Account => GT.SubTraders["888"];

        /// <summary>One quote of each leg, ask one tick over the bid (spread A - B of the bids).</summary>
        public void Quotes(double bidA, double bidB)
        {
            Quote(A, bidA);
            Quote(B, bidB);
        }

        /// <summary>One quote of the instrument (ask one tick over the bid unless given), with the day's price limits in tick if given.</summary>
        public void Quote(Instrument instrument, double bid, MyTick tick = null, double? ask = null)
        {
            Clock.Now = Clock.Now.AddSeconds(1);
            var quote = new Quote(Clock.Now, bid, 10, ask ?? bid + 1, 10) { Tick = tick };
            instrument.Add(quote);
            instrument.Add(new Trade(Clock.Now, bid, 1));
            Strategies.Single(s => s.Instrument == instrument).OnQuote(quote);
            Broker.Deliver();
        }

        public void Stop() => Strategies.ForEach(s => s.OnStrategyStop());
    }

    /// <summary>Acknowledges what is sent and cancelled; fills only when the test says so.</summary>
    internal class Broker : ExecutionProvider
    {
        public readonly List<Order> Sent = new List<Order>();
        private readonly Queue<Action> reports = new Queue<Action>();

        public Broker()
        {
            Name = "TestBroker";
            IsConnected = true;
        }

        public override void Send(Order order)
        {
            Sent.Add(order);
            Report(order, ExecutionReportType.New, OrderStatus.New, 0);
        }

        public override void Cancel(Order order) => Report(order, ExecutionReportType.Cancelled, OrderStatus.Cancelled, 0);

        public void Fill(Order order, double price)
        {
            Report(order, ExecutionReportType.Filled, OrderStatus.Filled, price);
            Deliver();
        }

        public void Deliver()
        {
            while (reports.Count > 0)
                reports.Dequeue()();
        }

        private void Report(Order order, ExecutionReportType type, OrderStatus status, double price)
        {
            double filled = type == ExecutionReportType.Filled ? order.Qty : 0;
            reports.Enqueue(() => order.OnExecutionReport(new ExecutionReport(Clock.Now, type, status, order.Qty, filled,
                order.Qty - filled, filled, price, price, type.ToString())));
        }
    }
}
