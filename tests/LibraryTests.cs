/*
 * Tests library pieces directly, without starting the host: the XML round trip of trader data,
 * database row replacement, command hand-out, serialised timer handlers and repricing against
 * working orders. The database tests go through SharedData.DBHost and the Db.Query helper, and
 * each uses a Guid-based engine or strategy name so that its rows are its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DrameTro.OQ.Common;
using DrameTro.OQ.Pairs;
using DrameTro.OQ.Share;
using DrameTro.OQ.StrategyBase;
using OpenQuant.API;
using Xunit;

namespace DrameTro.OQ.GSP.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void TraderDataSurvivesTheXmlRoundTripAndContractsRebindToTheRunningInstruments()
        {
            var instrument = new Instrument("rb2501", "SHFE", 1, 10, 0.1, "F0", InstrumentType.Future, "");
            var data = new GeneralTraderData { TraderParam = new TraderParam(), PairParam = new PairParam(), Contracts = new ContractList() };
            data.TraderParam.SpreadTickSize = 2;
            data.PairParam.MAX_CANCEL_NUMBER_FOK = 7;
            data.Contracts.Add(new Contract(instrument, -1, ContractType.StockA, 3));

            // The copy comes back through XML, and its contracts are only tied to live Instrument
            // objects once InitializeAfterDeserialize is given the running list; the Assert.Same
            // below checks that rebinding.
            var copy = Utility.Xml2Obj<GeneralTraderData>(data.ToXML());
            var running = new InstrumentList();
            running.Add(instrument);
            copy.Contracts.InitializeAfterDeserialize(running);

            Assert.Equal(2, copy.TraderParam.SpreadTickSize);
            Assert.Equal(7, copy.PairParam.MAX_CANCEL_NUMBER_FOK);
            Assert.Equal(-1, copy.Contracts["rb2501"].Direction);
            Assert.Equal(3, copy.Contracts["rb2501"].LotsFactor);
            Assert.Same(instrument, copy.Contracts[0].Instrument);
        }

        [Fact]
        public void ReplaceKeepsOneRowPerKeyWithTheLastValues()
        {
            string engine = "test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            foreach (string statistics in new[] { "first", "second" })
            {
                // Both calls carry the same EngineID, StrategyName and AccountID and differ only
                // in Statistics, so the second must replace the first rather than add a row.
                DBUtility.Replace(DBUtility.GetConnectionString(SharedData.DBHost), "trading", "stgy_arbi_setting",
                    new Dictionary<string, object> { { "EngineID", engine }, { "StrategyName", "GSP_x" }, { "AccountID", "888" }, { "Statistics", statistics }, { "ParamList", null } });
            }
            var rows = Db.Query("SELECT Statistics FROM trading.stgy_arbi_setting WHERE EngineID=@p0", engine);
            Assert.Single(rows);
            Assert.Equal("second", rows[0][0]);
        }

        [Fact]
        public void AWaitingCommandIsHandedOutOnceAndOnlyToItsReceiver()
        {
            string strategy = "GSP_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The row is written straight to the command table under the receiver name for account
            // 888, as an outside sender would.
            Db.Query("INSERT INTO trading.trader_command (Receiver, Command) VALUES (@p0, 'onlyclose')", SharedData.GetCommandReceiver(strategy, "888"));

            // The first call is for account 889 and gets nothing; then 888 gets the command once,
            // and a repeat call finds it already taken.
            Assert.Empty(SharedData.GetOutCommand(strategy, "889"));
            Assert.Equal("onlyclose", SharedData.GetOutCommand(strategy, "888").Single().Command);
            Assert.Empty(SharedData.GetOutCommand(strategy, "888"));
        }

        [Fact]
        public void AQueueRunsItsWrappedHandlersOneAtATime()
        {
            // running counts handlers inside the body at the same moment, and most keeps its peak;
            // a peak of 1 means the wrapped calls never overlapped.
            int running = 0, most = 0, calls = 0;
            var queue = ActionQueue.Get("test-" + Guid.NewGuid());
            System.Timers.ElapsedEventHandler slow = (s, e) =>
            {
                most = Math.Max(most, Interlocked.Increment(ref running));
                Thread.Sleep(100);
                Interlocked.Increment(ref calls);
                Interlocked.Decrement(ref running);
            };
            var a = queue.Wrap(slow);
            var b = queue.Wrap(slow);
            // Both wrapped handlers start together on pool threads; each sleeps 100 ms, so any
            // overlap would raise most to 2.
            Task.WaitAll(Task.Run(() => a(null, null)), Task.Run(() => b(null, null)));

            Assert.Equal(2, calls);
            Assert.Equal(1, most);
        }

        [Fact]
        public void AnOrderThatWouldTradeAgainstAWorkingOrderIsRepricedOneTickAway()
        {
            var strategy = new HFStrategyBase();
            var instrument = new Instrument("hc2501", "SHFE", 2, 10, 0.1, "F0", InstrumentType.Future, "");
            var sell = strategy.GetNewOrder(instrument, OrderSide.Sell, 1, 3500, OrderOffsetType.Open, "888", "");
            // The New execution report puts the sell into a working state before it is registered
            // as a working order.
            sell.OnExecutionReport(new ExecutionReport(DateTime.Now, ExecutionReportType.New, OrderStatus.New, 1, 0, 1, 0, 0, 0, ""));
            strategy.UpdateWorkingOrderDic(sell);
            try
            {
                Order working;
                double price;
                // A buy at 3502 would cross the working sell at 3500, so the match is reported and
                // the price is moved to 3498, one tick of 2 below the sell.
                Assert.True(strategy.TryMatchWorkingOrderBeforeSend(strategy.GetNewOrder(instrument, OrderSide.Buy, 1, 3502, OrderOffsetType.Open, "889", ""), out working, out price));
                Assert.Same(sell, working);
                Assert.Equal(3498, price);
                // A buy at 3498 does not reach the sell at 3500, and a second sell is on the same
                // side, so neither matches.
                Assert.False(strategy.TryMatchWorkingOrderBeforeSend(strategy.GetNewOrder(instrument, OrderSide.Buy, 1, 3498, OrderOffsetType.Open, "889", ""), out working, out price));
                Assert.False(strategy.TryMatchWorkingOrderBeforeSend(strategy.GetNewOrder(instrument, OrderSide.Sell, 1, 3400, OrderOffsetType.Open, "889", ""), out working, out price));
            }
            finally
            {
                // Clears the working order registered above even when an assertion fails.
                strategy.ClearWorkingOrderDic();
            }
        }
    }
}
