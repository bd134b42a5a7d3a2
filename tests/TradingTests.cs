/*
 * Exercises the grid-pair trading rules through a started Trader fed hand-made quotes and fills,
 * and tests the helper types on their own: grid list, pair list, PnL, quota, session times,
 * parameters and JSON. The helpers at the top drive the common steps. FillWorking fills each order
 * left in New status at its own price, and OpenShort quotes a spread of 54 and fills the short
 * pair this opens. SendBar hands the latest leg a bar, and AnsweringMessageBoxes closes modal
 * boxes from a timer. Each test that builds a Trader uses its own title, so trader keys and param
 * files differ, and it stops the strategies in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DrameTro.OQ.Common;
using DrameTro.OQ.Pairs;
using DrameTro.OQ.Share;
using DrameTro.OQ.StrategyBase;
using OpenQuant.API;
using Xunit;
using ErrorLevelType = DrameTro.OQ.Share.ErrorLevelType;

namespace DrameTro.OQ.GSP.Tests
{
    /// <summary>
    /// The trading rules around the pair orders (on the example's grid: shorts from 54 up, longs
    /// from 46 down, 1 lot a grid, TP 4) and the helper types they rest on.
    /// </summary>
    public class TradingTests
    {
        /// <summary>Fills every working order at its price, hedge legs included, until none is left.</summary>
        private static void FillWorking(Trader t)
        {
            // Looks up the first order still in New status on each pass, because filling one can
            // make the strategy send the hedge leg. Fill reports the order Filled, so the loop
            // ends once a pass finds no New order.
            Order order;
            while ((order = t.Broker.Sent.FirstOrDefault(o => o.Status == OrderStatus.New)) != null)
                t.Broker.Fill(order, order.Price);
        }

        /// <summary>A short pair on grid 54, filled at 53 (rb2505 bought at 3501, rb2501 sold at 3554).</summary>
        private static Pair OpenShort(Trader t)
        {
            // Bid spread 3555 - 3501 = 54, the first short grid; FillWorking then fills the first
            // leg and the hedge leg it triggers.
            t.Quotes(3555, 3501);
            FillWorking(t);
            // The newest pair in the list is the one just opened.
            return t.Account.Pairs.List.Last();
        }

        /// <summary>A bar of the latest leg (rb2505), as the platform sends it.</summary>
        private static void SendBar(Trader t)
        {
            // The bar spans the minute up to Clock.Now, and its prices and volume are all 1.
            t.Strategies.Single(s => s.Instrument == t.B).OnBar(new Bar(Clock.Now.AddMinutes(-1), Clock.Now, 1, 1, 1, 1, 1));
        }

        /// <summary>Runs the action, answering with OK each modal box (MessageBox) it shows; returns how many.</summary>
        private static int AnsweringMessageBoxes(Action action)
        {
            int answered = 0;
            // A Windows Forms timer ticks on the UI thread, so it still fires while a modal box
            // runs its own message loop inside action.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the open modal forms first, because closing one changes
                    // Application.OpenForms during the loop.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        box.DialogResult = DialogResult.OK;
                        box.Close();
                        answered++;
                    }
                };
                timer.Start();
                action();
            }
            // The timer has been disposed by now, so it cannot close boxes shown by a later test.
            return answered;
        }

        /// <summary>
        /// Single throws unless exactly one contract entry in the account's PnL manager has the
        /// symbol.
        /// </summary>
        private static ContractPnL PnL(Trader t, string symbol) => t.Account.PnLManager.ContractPnLs.Single(c => c.Symbol == symbol);

        [Fact]
        public void TheQuoteLoopTradesOnlyWhenStartedAfterTenQuotesInASessionAndCancelsRestingPairsAtDayEnd()
        {
            var t = new Trader("TG4");
            try
            {
                // After the 15:20 clear (G13) the count starts again: nine quotes are not enough.
                t.A.ClearQuotesAndTrades();
                t.B.ClearQuotesAndTrades();
                // Nine quotes after the clear are fewer than the ten the loop needs, so nothing is
                // sent; the tenth sends the first leg of the short on 54.
                for (int i = 0; i < 9; i++)
                    t.Quotes(3555, 3501);
                Assert.Empty(t.Broker.Sent);
                t.Quotes(3555, 3501);
                Assert.Single(t.Broker.Sent);

                // While IsStarted is false, a spread of 3558 - 3502 = 56 sends nothing. After
                // StartStrategy, the same quote sends one more order.
                t.GT.IsStarted = false;
                t.Quotes(3558, 3502);
                Assert.Single(t.Broker.Sent);
                t.GT.StartStrategy();
                t.Quotes(3558, 3502);
                Assert.Equal(2, t.Broker.Sent.Count);

                // 14:59:10 lies in the day-end window: the quote cancels every resting pair and
                // leaves no lots pending on the grids.
                Clock.Now = new DateTime(2024, 11, 20, 14, 59, 10);
                t.Quote(t.A, 3558);
                Assert.Equal(TradingTimeStatus.DayEnd, t.GT.Strategy.TradingTimeStatus);
                Assert.All(t.Account.Pairs.List, p => Assert.Equal(PairStatus.Cancelled, p.PairStatus));
                Assert.Equal(0, t.Account.Grids.GetPendingLots());

                // At 16:00 the session is over, so even a spread of 58 sends nothing and the count
                // stays at 2.
                Clock.Now = new DateTime(2024, 11, 20, 16, 0, 0);
                t.Quotes(3561, 3503);
                Assert.Equal(TradingTimeStatus.OutOfSession, t.GT.Strategy.TradingTimeStatus);
                Assert.Equal(2, t.Broker.Sent.Count);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void ARejectedOrderBlocksTradingUntilClearedAndAFillIsBookedInTheAccountsPnL()
        {
            var t = new Trader("TG6");
            try
            {
                t.Quotes(3555, 3501);
                // Rejects the first order directly rather than through the broker. The strategy
                // flags the rejection and marks the single pair Error.
                t.Broker.Sent[0].OnExecutionReport(new ExecutionReport(Clock.Now, ExecutionReportType.Rejected, OrderStatus.Rejected, 1, 0, 0, 0, 0, 0, "rejected"));
                Assert.True(t.GT.Strategy.IsOrderRejected);
                Assert.Equal(PairStatus.Error, t.Account.Pairs.List.Single().PairStatus);
                // While the rejection flag is set, a new spread of 56 sends nothing.
                t.Quotes(3558, 3502);
                Assert.Single(t.Broker.Sent);

                // Clearing the flag by hand lets the next quote send again. Filling that order at
                // 3502 books a long of 1 lot at 3502 on rb2505 in the account's PnL.
                t.GT.Strategy.IsOrderRejected = false;
                t.Quotes(3558, 3502);
                t.Broker.Fill(t.Broker.Sent[1], 3502);
                Assert.Equal(new object[] { 1, 3502.0 }, new object[] { PnL(t, "rb2505").LongQty, PnL(t, "rb2505").LongAvgPrice });
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void TheStatusTextShowsFormulaSpreadsStopAndSessionAndTheLastThreeErrorsComeNewestFirst()
        {
            var t = new Trader("TG16");
            try
            {
                // Stop loss is switched on so that the status text carries the stop spread of 40.
                t.GT.TraderParam.StopLossEnable = true;
                t.GT.TraderParam.StopLossSpread = 40;
                string info = t.GT.GetTraderStatusInfo();
                Assert.Contains("Spread=1*rb2501-1*rb2505\tFirstLeg=rb2505", info);
                Assert.Contains("#BuySpread = 50.000", info);
                Assert.Contains("#止损价差=40", info);
                Assert.Contains("TradingTime=Normal", info);

                // Four errors are emitted for account 888, but LastErrorMsgs keeps only the last
                // three, newest first, so error1 drops out.
                for (int i = 1; i <= 4; i++)
                    t.GT.EmitErrorMsg("error" + i, ErrorLevelType.WARNING, "888");
                var last = t.GT.LastErrorMsgs.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Only the text after the last space of each line is compared, which cuts off the
                // prefix in front of the message.
                Assert.Equal(new[] { "error4", "error3", "error2" }, last.Select(m => m.Substring(m.LastIndexOf(' ') + 1)));
                // The same messages also go to SharedData's queue, with the account ID as a number
                // and the strategy named title_rb2505.
                Assert.Contains(SharedData.ErrorMsgQueue, m => m.Message == "error4" && m.AccountID == 888 && m.StrategyName == "TG16_rb2505");
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void ParameterCompareReportsAChangedValueButNotOneLeftOutOfTheList()
        {
            var gt = new GeneralTrader();
            // The example param is read twice into separate objects, so changing the saved copy
            // leaves the current one as it is.
            var current = Utility.Xml2Obj<GeneralTraderData>(File.ReadAllText(Path.Combine(Host.Example, "GSP_rb.param")));
            var saved = Utility.Xml2Obj<GeneralTraderData>(File.ReadAllText(Path.Combine(Host.Example, "GSP_rb.param")));
            string msg;
            // Equal copies compare as equal; msg becomes the failure message if they do not.
            Assert.True(gt.CompareParamProperties<TraderParam>(current.TraderParam, saved.TraderParam, out msg), msg);

            // A changed bench is reported as the property name, the current value and the saved
            // value, separated by tabs.
            saved.TraderParam.GRID_BENCH = 60;
            Assert.False(gt.CompareParamProperties<TraderParam>(current.TraderParam, saved.TraderParam, out msg));
            Assert.Contains("GRID_BENCH\t50\t60", msg);

            var accInfo = saved.SubTraders.SubTraders.Single().AccInfo;
            accInfo.MaxLotsTotal = 5;
            accInfo.SeqNo = 3;
            // Only the listed names are compared. MaxLotsTotal differs and is reported; SeqNo also
            // differs but is not in the list, so it is missing from the message.
            Assert.False(gt.CompareParamProperties<AccountInfo>(current.SubTraders.SubTraders.Single().AccInfo, accInfo, out msg, new[] { "MaxLotsTotal", "NetSide" }));
            Assert.Contains("MaxLotsTotal\t10\t5", msg);
            Assert.DoesNotContain("SeqNo", msg);
        }

        [Fact]
        public void ALegNearItsPriceLimitMakesTheOtherLegTheFirstLeg()
        {
            var t = new Trader("TG18");
            try
            {
                t.Quote(t.A, 3555);
                // rb2505 gets a tick with price limits 3800 and 3498, which leaves its bid 3501
                // just above 3498.
                t.Quote(t.B, 3501, new MyTick(3800, 3498));

                // The status is -1, and the single order goes to rb2501 rather than rb2505: a sell
                // at its ask 3556, one over the bid. The pair still triggers on spread 54.
                Assert.Equal(-1, t.GT.CalCloseToLimitStatus());
                var first = t.Broker.Sent.Single();
                Assert.Equal(new object[] { "rb2501", OrderSide.Sell, 3556.0 }, new object[] { first.Instrument.Symbol, first.Side, first.Price });
                Assert.Equal(54, t.Account.Pairs.List.Single().SpreadOnTrigger);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void EachAccountGetsAGridAroundTheBenchAndItsLimitsFromTheParamFile()
        {
            // editParam rewrites the XML text before the trader loads it. The account's
            // MaxLotsTotal becomes 7 and IsOnlyCloseLots becomes 2, while the trader-wide
            // MAX_LOTS_TOTAL stays 10.
            var t = new Trader("TS1", p => p.Replace("<MaxLotsTotal>10</MaxLotsTotal>", "<MaxLotsTotal>7</MaxLotsTotal>")
                .Replace("<IsOnlyCloseLots>0</IsOnlyCloseLots>", "<IsOnlyCloseLots>2</IsOnlyCloseLots>"));
            try
            {
                var acc = t.Account.AccInfo;
                Assert.Equal(new object[] { 7, 10, 2, 1 }, new object[] { acc.MaxLotsTotal, t.GT.TraderParam.MAX_LOTS_TOTAL, acc.IsOnlyCloseLots, acc.GridLotsLimit });

                var grids = t.Account.Grids;
                // Index i has entry spread 90 - 2i, so 0 is 90, 18 is 54, 19 is 52, 21 is 48, 22
                // is 46 and 40 is 10. Direction is -1 from 54 up, 0 from 52 down to 48 around the
                // bench, and 1 from 46 down.
                var indexes = new[] { 0, 18, 19, 21, 22, 40 };
                Assert.Equal(41, grids.Count);
                Assert.Equal(new[] { 90.0, 54, 52, 48, 46, 10 }, indexes.Select(i => grids[i].EntrySpread));
                Assert.Equal(new[] { -1, -1, 0, 0, 1, 1 }, indexes.Select(i => grids[i].Direction));
                Assert.All(grids.List, g => Assert.Equal(new object[] { 1, 4.0 }, new object[] { g.GridLotsLimit, g.TPPoints }));
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void OpeningStopsWhileTheAccountIsDisabledOnlyClosingOnTheOtherNetSideOrAtItsMaximum()
        {
            var t = new Trader("TS2");
            try
            {
                var acc = t.Account.AccInfo;
                // Each blocked state must stop even a spread of 54 from sending the first leg.
                void Blocked()
                {
                    t.Quotes(3555, 3501);
                    Assert.Empty(t.Broker.Sent);
                }
                acc.IsTradeDisable = true;
                Blocked();
                acc.IsTradeDisable = false;
                acc.IsOnlyClose = true;
                Blocked();
                acc.IsOnlyClose = false;
                // A net side of Long blocks the short that the spread of 54 would open.
                acc.NetSide = NetSide.Long;
                Blocked();
                acc.NetSide = NetSide.Both;
                // A MaxLotsTotal of 0 leaves no room for even one lot.
                acc.MaxLotsTotal = 0;
                Blocked();

                // With the maximum back at 10, the same quote sends one order.
                acc.MaxLotsTotal = 10;
                t.Quotes(3555, 3501);
                Assert.Single(t.Broker.Sent);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void AFilledLongIsNettedAgainstAWaitingShortAndTheFlatAccountTurnsOnlyCloseAndStopsAtTheDeliveryMultiple()
        {
            var t = new Trader("TS4");
            try
            {
                var acc = t.Account.AccInfo;
                // These two settings lead to the only-close and disabled states asserted at the
                // end, once the account is flat.
                acc.IsOnlyCloseLots = 1;
                t.GT.TraderParam.DeliveryMonthMinQty = 2;
                var shortPair = OpenShort(t);
                // Raising the TP to 20 keeps the spread of 47 below from taking this short's
                // profit. The short therefore stays waiting for the long to be netted against it.
                shortPair.TPPoints = 20;
                Assert.False(acc.IsOnlyClose || acc.IsTradeDisable);

                // A spread of 3547 - 3501 = 46 opens a long on the first long grid, which fills at
                // 47.
                t.Quotes(3547, 3501);
                FillWorking(t);
                var longPair = t.Account.Pairs.List.Last();

                Assert.Equal(PositionSide.Long, longPair.Side);
                Assert.Equal(47, longPair.SpreadOnFill);
                Assert.Equal(new[] { PairStatus.Filling, PairStatus.Filling }, new[] { shortPair.PairStatus, longPair.PairStatus });
                Assert.Equal(shortPair.ID, longPair.OpenPairID);
                // Netting leaves no grid lots on either side, and the hedged lot counts 53 - 47 =
                // 6 points.
                Assert.Equal(new[] { 0, 0 }, new[] { t.Account.Grids.Position.LongLots, t.Account.Grids.Position.ShortLots });
                Assert.Equal(new object[] { 1, 6.0 }, new object[] { t.Account.Statistics.TotalHedgePairLots, t.Account.Statistics.TotalHedgePairPoints });
                Assert.True(acc.IsOnlyClose);
                Assert.True(acc.IsTradeDisable);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void StopLossFiresOnABarOnlyWhenTheMedianOfTheLast21SpreadsIsPastTheStop()
        {
            var t = new Trader("TS5");
            try
            {
                var pair = OpenShort(t);
                var acc = t.Account.AccInfo;
                acc.MaxLotsTotal = 1;
                t.GT.TraderParam.StopLossEnable = true;
                t.GT.TraderParam.StopLossSpread = 60;
                t.GT.TraderParam.StopLossWarningSpreadTicks = 5;
                // Twenty spreads of 50 and one of 62 put the median of the last 21 at 50, below
                // the stop of 60, so this bar does not fire it.
                for (int i = 0; i < 20; i++)
                    t.Quotes(3551, 3501);
                t.Quotes(3563, 3501);
                SendBar(t);
                Assert.False(acc.IsStopLossDone);

                // Net short, the stop reads the buy spread (ask 3564 - ask 3502) even while the sell
                // spread (bid 3551 - bid 3501) is far from it.
                for (int i = 0; i < 20; i++)
                {
                    // Twenty more quotes whose buy spread is 3564 - 3502 = 62 make all of the last
                    // 21 spreads 62, past 60, so the next bar fires the stop.
                    t.Quote(t.A, 3551, ask: 3564);
                    t.Quote(t.B, 3501);
                }
                SendBar(t);
                Assert.True(acc.IsStopLossDone && acc.IsOnlyClose);
                // The pair's TP becomes 53 - 62 - 20 = -29.
                Assert.Equal(53 - 62 - 20, pair.TPPoints);
                Assert.Contains(t.GT.ErrorMsgs, m => m.Contains("启动保护止损"));

                // After the stop, the next quote adds a closing pair tied to the stopped short
                // through OpenPairID.
                t.Quotes(3563, 3501);
                Assert.Equal(pair.ID, t.Account.Pairs.List.Last().OpenPairID);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void TheOffsetClosesTodayOrYesterdayOrOpensByExchangeAndPosition()
        {
            var t = new Trader("TS6");
            try
            {
                // A symbol whose close-today commission ratio of 3 is above its close ratio of 1;
                // on it, an order opens even when a today position could be closed.
                InstrumentManager.Instruments.Add(new Instrument("zz2412", "SHFE", 1, 10, 0.1, "F0", InstrumentType.Future, "CommissionType=ByMoney&OpenRatio=1&CloseRatio=1&CloseTodayRatio=3"));
                OrderOffsetType Offset(string symbol, string exchange, OrderSide side, int qty, double held, double today, double todayPending = 0)
                {
                    // Both sides hold the same totals, so each case turns only on exchange, side,
                    // quantity and the today counts.
                    var pos = new InstrumentPosition { Symbol = symbol, Long = held, TodayLong = today, Short = held, TodayShort = today, CloseTodayShortPending = todayPending };
                    return t.Account.GetOrderOffsetV2(pos, exchange, side, qty);
                }
                // SHFE: 1 lot with 1 held today closes today; 2 lots with that today lot already
                // pending closes older lots; nothing held opens.
                Assert.Equal(OrderOffsetType.CloseToday, Offset("rb2501", "SHFE", OrderSide.Buy, 1, 3, 1));
                Assert.Equal(OrderOffsetType.Close, Offset("rb2501", "SHFE", OrderSide.Buy, 2, 3, 1, 1));
                Assert.Equal(OrderOffsetType.Open, Offset("rb2501", "SHFE", OrderSide.Buy, 1, 0, 0));
                Assert.Equal(OrderOffsetType.Open, Offset("zz2412", "SHFE", OrderSide.Buy, 1, 1, 1));
                // CFFEX sell: with no today lots it closes, and with one today lot it opens
                // instead. DCE closes 2 against 2 today, and on SSE 5 held still give Open.
                Assert.Equal(OrderOffsetType.Close, Offset("IF2412", "CFFEX", OrderSide.Sell, 1, 2, 0));
                Assert.Equal(OrderOffsetType.Open, Offset("IF2412", "CFFEX", OrderSide.Sell, 1, 2, 1));
                Assert.Equal(OrderOffsetType.Close, Offset("m2501", "DCE", OrderSide.Sell, 2, 2, 2));
                Assert.Equal(OrderOffsetType.Open, Offset("510050", "SSE", OrderSide.Sell, 1, 5, 0));
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void TheFirstQuoteOfANewDayResetsTheDailyStatisticsAndAfterTheOnlyCloseTimeHalvesTakeProfits()
        {
            var t = new Trader("TS8");
            try
            {
                var pair = OpenShort(t);
                var stats = t.Account.Statistics;
                Assert.Equal(new[] { 1, 1 }, new[] { stats.DailySetupLots, stats.TotalSetupLots });
                // Snapshot count before the day changes; the new day must add exactly one
                // statistics snapshot and one PnL snapshot.
                int snapshots = t.Account.StatisticsList.Count;

                // The only-close time is given as a backtest parameter before the next day's first
                // quote at 09:00:10.
                t.GT.BackTestParam = "onlyclose=2024-11-21 08:00:00";
                Clock.Now = new DateTime(2024, 11, 21, 9, 0, 10);
                // This quote opens 21 November: daily setup lots reset to 0 while the total stays
                // 1.
                t.Quotes(3551, 3501);

                Assert.Equal(new[] { 0, 1 }, new[] { stats.DailySetupLots, stats.TotalSetupLots });
                Assert.Equal(new[] { snapshots + 1, snapshots + 1 }, new[] { t.Account.StatisticsList.Count, t.Account.PnLManagerList.Count });
                Assert.True(t.Account.AccInfo.IsOnlyClose);
                // Past the only-close time, the pair's TP of 4 is halved to 2.
                Assert.Equal(2, pair.TPPoints);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void PreSetupBooksFakeFilledPairsAroundTheBenchWithoutOrdersAndABadGridParamKeepsTheRangesBeforeIt()
        {
            var t = new Trader("TS11");
            try
            {
                var grids = t.Account.Grids;
                // Two pairs a side are pre-set around the bench and booked as filled without any
                // order being sent.
                t.GT.TraderParam.GRID_PRESETUP_NUMBER = 2;
                t.Account.PreSetupPairs();

                Assert.Empty(t.Broker.Sent);
                Assert.Equal(4, t.Account.Pairs.List.Count(p => p.PairStatus == PairStatus.WaitTP));
                // Shorts sit on grids 19 and 20 and longs on 20 and 21, so the bench grid 20 holds
                // one of each.
                Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { grids[19].ShortLots, grids[20].ShortLots, grids[20].LongLots, grids[21].LongLots });
                // The booked prices are each leg's last trade price.
                Assert.Equal(t.B.Trade.Price, PnL(t, "rb2505").LongAvgPrice);
                Assert.Equal(t.A.Trade.Price, PnL(t, "rb2501").ShortAvgPrice);

                // A range setting followed by an entry that does not parse. The range 40 to 60
                // still takes direction -1, with lots alternating 2 and 0 over its 11 grids. Grid
                // 0, outside the range, ends with direction, lots and TP all 0.
                t.Account.ResetGridByParam("40~60,1,-1,2,5;bad");
                var range = grids.List.Where(g => g.EntrySpread >= 40 && g.EntrySpread <= 60).OrderBy(g => g.EntrySpread).ToList();
                Assert.All(range, g => Assert.Equal(-1, g.Direction));
                Assert.Equal(new[] { 2, 0, 2, 0, 2, 0, 2, 0, 2, 0, 2 }, range.Select(g => g.GridLotsLimit));
                Assert.Equal(new object[] { 0, 0, 0.0 }, new object[] { grids[0].Direction, grids[0].GridLotsLimit, grids[0].TPPoints });
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void TheGridCheckAgreesAfterTradingFindsAGridOutOfStepWithItsPairAndTheMonitorLinesRender()
        {
            var t = new Trader("TS14");
            try
            {
                var pair = OpenShort(t);
                string msg;
                Dictionary<int, string> gridErrors, pairErrors;
                // After one short pair, the grid and pair records agree; msg carries the reason if
                // they do not.
                Assert.True(t.Account.IsGridHealthy(out msg, out gridErrors, out pairErrors), msg);

                // Zeroing the short lots on the pair's grid puts grid and pair out of step, and
                // the pair's ID is listed among the pair errors.
                t.Account.Grids[pair.GridIndex].ShortLots = 0;
                Assert.False(t.Account.IsGridHealthy(out msg, out gridErrors, out pairErrors));
                Assert.Contains(pair.ID, pairErrors.Keys);

                // Each monitor line starts with the account ID 888; when true is passed, a header
                // line starting with Account is returned instead.
                Assert.All(new[] { t.Account.StatusToString(), t.Account.StatisticToString(), t.Account.TimeToString() }, line => Assert.StartsWith("888", line));
                Assert.Contains("\t0\t1\t-1\t[Total]\t1\t", t.Account.StatisticToString());
                Assert.All(new[] { t.Account.StatusToString(true), t.Account.StatisticToString(true), t.Account.TimeToString(true) }, line => Assert.StartsWith("Account", line));
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void TheSessionFileGivesEachTimeItsStatusAndTheNightSessionOpensTheNextDay()
        {
            var ttm = new TradingTimeManager();
            // rb on SHFE from the shipped cfg: 09:30 trades, 10:20 is a break, 14:59:30 is day
            // end, 16:00 is out of session and 22:59:30 is night end.
            ttm.LoadFromFile(Path.Combine(Host.Bin, "TradingTimeManager.cfg"));
            Assert.True(ttm.InitializeTimeSetting("rb", "SHFE"));
            Func<string, TradingTimeStatus> at = time => ttm.GetTradingTimeStatus(DateTime.Parse("2024-11-20 " + time));
            Assert.Equal(new[] { TradingTimeStatus.Normal, TradingTimeStatus.Break, TradingTimeStatus.DayEnd, TradingTimeStatus.OutOfSession, TradingTimeStatus.NightEnd },
                new[] { at("09:30:00"), at("10:20:00"), at("14:59:30"), at("16:00:00"), at("22:59:30") });

            // The first tick of 09:00:05 on the 20th opens a day, as does 21:00:05 at night. The
            // next morning's 09:00:05 does not, because the night session already opened that
            // trading day.
            Assert.Equal(new[] { true, false, true, false },
                new[] { "2024-11-20 09:00:05", "2024-11-20 14:00:00", "2024-11-20 21:00:05", "2024-11-21 09:00:05" }.Select(s => ttm.IsDayOpenTick(DateTime.Parse(s))));

            // This file's day-end time cannot be read and it has no sessions; loading it falls
            // back to seven default tables.
            string broken = Path.Combine(Path.GetTempPath(), "gsp-broken-" + Guid.NewGuid().ToString("N") + ".cfg");
            File.WriteAllText(broken, "<TradingTimeManager><TradingTimeTables><TradingTimeTable><DayEndTimeOfDay>late</DayEndTimeOfDay><TradingSessions /></TradingTimeTable></TradingTimeTables></TradingTimeManager>");
            var defaults = new TradingTimeManager();
            defaults.LoadFromFile(broken);
            Assert.Equal(7, defaults.TradingTimeTables.Count);
            Assert.True(defaults.InitializeTimeSetting("rb", "SHFE"));
            Assert.Equal(TradingTimeStatus.Normal, defaults.GetTradingTimeStatus(DateTime.Parse("2024-11-20 09:30:00")));
            // The default tables have no night session: each calendar day opens a trading day.
            Assert.Equal(new[] { true, false, true },
                new[] { "2024-11-20 09:00:05", "2024-11-20 14:00:00", "2024-11-21 09:00:05" }.Select(s => defaults.IsDayOpenTick(DateTime.Parse(s))));

            // Of two titles, the one with the shorter sessions sets the times: 23:00-01:00 is 2 hours.
            var titles = new TradingTimeManager();
            titles.TradingTimeTables.Add(new TradingTimeTable("SHFE", "rb", "09:00:00-11:30:00,13:30:00-15:00:00", "", ""));
            titles.TradingTimeTables.Add(new TradingTimeTable("SHFE", "au", "23:00:00-01:00:00", "", ""));
            // Tables built in code are initialised by hand before they are used.
            titles.TradingTimeTables.ForEach(table => table.InitializeAfterDeserialize());
            var au = new Instrument("au2506", "SHFE", 0.02, 1000, 0.1, "F0", InstrumentType.Future, "");
            Assert.Same(au, titles.SelectTradingTimeInstrument(new List<Instrument> { new Instrument("rb2505", "SHFE", 1, 10, 0.1, "F0", InstrumentType.Future, ""), au }));

            // A missing file leaves no tables, so rb on SHFE cannot be set up.
            var missing = new TradingTimeManager();
            missing.LoadFromFile(broken + ".missing");
            Assert.Empty(missing.TradingTimeTables);
            Assert.False(missing.InitializeTimeSetting("rb", "SHFE"));
        }

        [Fact]
        public void TheCffexQuotaCountsOnlyLotsThatOpenAgainstTheDailyLimit()
        {
            // Daily open limit of 5 lots for CFFEX.
            var param = new TraderParam { MAX_CFFEX_OPEN_QTY = 5 };
            var quota = new QuotaManager(new SubTrader(), param);
            var contracts = new List<Contract>
            {
                new Contract(new Instrument("IF2412", "CFFEX", 0.2, 300, 0.12, "F1", InstrumentType.Future, ""), 1, ContractType.StockA, 1),
                new Contract(new Instrument("IF2501", "CFFEX", 0.2, 300, 0.12, "F1", InstrumentType.Future, ""), -1, ContractType.StockB, 1)
            };
            var sd = new SharedData { AccountID = "1" };
            // IF has already opened 4 lots today. A long pair of 1 buys IF2412 and sells IF2501,
            // both opening, so 4 + 2 = 6 would pass 5 and the trade is refused.
            sd.DailyOpenQtyCFFEX["IF"] = 4;
            string msg;
            Assert.False(quota.IsAllowedTrade(sd, contracts, PositionSide.Long, 1, out msg));
            Assert.Equal("IF:(openQty:4,quotaToUse:2)", msg);

            // With 2 IF2412 short held, the buy of IF2412 closes instead of opening, leaving 4 + 1
            // = 5, within the limit.
            sd.InstrumentPositions["IF2412-Speculation"] = new InstrumentPosition { Symbol = "IF2412", Short = 2 };
            Assert.True(quota.IsAllowedTrade(sd, contracts, PositionSide.Long, 1, out msg), msg);

            // A SHFE contract does not count against the CFFEX quota, so even 100 lots pass.
            var rb = new Instrument("rb2501", "SHFE", 1, 10, 0.1, "F0", InstrumentType.Future, "");
            Assert.True(quota.IsAllowedTrade(sd, new List<Contract> { new Contract(rb, 1, ContractType.StockA, 1) }, PositionSide.Long, 100, out msg));
        }

        [Fact]
        public void ContractPnLKeepsPositionsAveragesRealisedAndOpenPnLAndCommissionFromTheDescription()
        {
            var t = new Trader("TO4");
            try
            {
                OpenShort(t);
                ContractPnL a = PnL(t, "rb2501"), b = PnL(t, "rb2505");
                // Short 1 rb2501 at 3554 and long 1 rb2505 at 3501; the open commission is
                // multiplier 10 × 3555 × ratio 0.0001 = 3.555.
                Assert.Equal(new object[] { 1, 3554.0, 1, 3501.0 }, new object[] { a.ShortQty, a.ShortAvgPrice, b.LongQty, b.LongAvgPrice });
                Assert.Equal(10 * 3555 * 0.0001, a.Cost, 6);

                t.Quotes(3551, 3501);
                // The bar updates open PnL: 20 on the short leg and 0 on the long leg.
                SendBar(t);
                Assert.Equal(new[] { 20.0, 0 }, new[] { a.PositionPnL, b.PositionPnL });

                // A spread of 3550 - 3501 = 49 closes the short from 53 with TP 4. Once both legs
                // fill, every quantity is 0 and realised PnL is 20 and 10.
                t.Quotes(3550, 3501);
                FillWorking(t);
                SendBar(t);
                Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { a.LongQty, a.ShortQty, b.LongQty, b.ShortQty });
                Assert.Equal(new[] { 20.0, 10 }, new[] { a.TPPnL, b.TPPnL });
                // Commission on all four fills, each 10 × price × 0.0001, is taken off the
                // realised 30.
                double cost = 10 * (3555 + 3501 + 3550 + 3501) * 0.0001;
                Assert.Equal(30 - cost, t.Account.PnLManager.PnL, 6);

                // By volume, commission is the ratio times lots: open 2 × 2, close-today 1 × 5 and
                // close 1 × 3, 12 in all.
                var byLot = new ContractPnL("x", "CommissionType=ByVolume&OpenRatio=2&CloseRatio=3&CloseTodayRatio=5");
                byLot.UpdatePnLOnOrderFilled(t.A, OrderOffsetType.Open, OrderSide.Buy, 2, 3500);
                byLot.UpdatePnLOnOrderFilled(t.A, OrderOffsetType.CloseToday, OrderSide.Sell, 1, 3510);
                byLot.UpdatePnLOnOrderFilled(t.A, OrderOffsetType.Close, OrderSide.Sell, 1, 3510);
                Assert.Equal(2 * 2 + 5 + 3, byLot.Cost);
                // An open fill opens, whatever the other side holds: a lock of long 1 and short 2.
                byLot.UpdatePnLOnOrderFilled(t.A, OrderOffsetType.Open, OrderSide.Sell, 1, 3520);
                byLot.UpdatePnLOnOrderFilled(t.A, OrderOffsetType.Open, OrderSide.Buy, 1, 3515);
                byLot.UpdatePnLOnOrderFilled(t.A, OrderOffsetType.Open, OrderSide.Sell, 1, 3525);
                // TPPnL stays 200 from the two sells at 3510 against the buy at 3500, 2 × 10 × 10;
                // the later opens add lots but no realised PnL.
                Assert.Equal(new object[] { 1, 2, 200.0 }, new object[] { byLot.LongQty, byLot.ShortQty, byLot.TPPnL });
                // An empty description leaves the open ratio at 0.
                Assert.Equal(0, new ContractPnL("y", "").CommissionOpenRatio);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void GridListMapsSpreadsToEntryGridsWithinItsEdgesAndRecentresOnANewBench()
        {
            var grids = new GridList();
            // Built around a bench of 50 with step 2, so index i stands for spread 90 - 2i and
            // index 20 is the bench.
            grids.CreateEmptyGrid(1, 20, 2, 50);
            grids.SetGridByBenchAndLineNumber(50, 2);
            grids.SetGridParam(1, 4);
            int left;
            Assert.Equal(50, grids.ReCalcGridBench());
            // Spread 55 falls into the short grid of 54 at index 18, which has 1 lot of room left.
            Assert.Equal(18, grids.TryGetEntryGrid(55, PositionSide.Short, true, out left).Index);
            Assert.Equal(1, left);
            // 90 is the top edge at index 0 and 92 lies past it, so no grid is found. Longs
            // likewise end at 10 at index 40, and 8 finds none.
            Assert.Equal(0, grids.TryGetEntryGrid(90, PositionSide.Short, true, out left).Index);
            Assert.Null(grids.TryGetEntryGrid(92, PositionSide.Short, true, out left));
            Assert.Equal(40, grids.TryGetEntryGrid(9, PositionSide.Long, true, out left).Index);
            Assert.Null(grids.TryGetEntryGrid(8, PositionSide.Long, true, out left));
            // At the bench, passing true finds no long grid, while false returns index 20; spread
            // 55 finds no long grid even with false.
            Assert.Null(grids.TryGetEntryGrid(50, PositionSide.Long, true, out left));
            Assert.Equal(20, grids.TryGetEntryGrid(50, PositionSide.Long, false, out left).Index);
            Assert.Null(grids.TryGetEntryGrid(55, PositionSide.Long, false, out left));

            // Opening 1 lot on grid 18 uses its only lot, leaving 0.
            grids.OpenPair(1, PositionSide.Short, 18, "888");
            grids.TryGetEntryGrid(55, PositionSide.Short, true, out left);
            Assert.Equal(0, left);

            // Recentred on 60 with 1: index 15, at spread 60, is flat, 14 is short and 16 is long,
            // and the bench recomputes to 60.
            grids.SetGridByBenchAndLineNumber(60, 1);
            Assert.Equal(new[] { -1, 0, 1 }, new[] { 14, 15, 16 }.Select(i => grids[i].Direction));
            Assert.Equal(60, grids.ReCalcGridBench());
            // A bench of 100 is kept as GridBench, but grid 15 stays flat.
            grids.SetGridByBenchAndLineNumber(100, 1);
            Assert.Equal(100, grids.GridBench);
            Assert.Equal(0, grids[15].Direction);
        }

        [Fact]
        public void PairListChecksImportedIdsSplitsHedgedLotsAndSortsTheWaitingPairs()
        {
            var pairs = new MyPairList();
            Pair Waiting(PositionSide side, double spread, int pairLots)
            {
                var pair = new PairBT { Side = side, PairOffset = PairOffset.Open, PairStatus = PairStatus.WaitTP, SpreadOnAdjust = spread, SpreadTickSize = 1, Lots = pairLots, TPPoints = 4, AccountID = "888" };
                // Importing with true assigns the next ID after MaxID, so these pairs get 6, 7 and
                // on.
                pairs.Import(pair, true);
                pairs.UpdatePairsOnFilled(pair);
                return pair;
            }
            // Importing with false keeps ID 5 and raises MaxID to 5; a second pair with ID 5
            // throws.
            pairs.Import(new PairBT { ID = 5 }, false);
            Assert.Equal(5, pairs.MaxID);
            Assert.ThrowsAny<Exception>(() => pairs.Import(new PairBT { ID = 5 }, false));

            var short60 = Waiting(PositionSide.Short, 60, 2);
            var short58 = Waiting(PositionSide.Short, 58, 1);
            Assert.Equal(new[] { 6, 7 }, new[] { short60.ID, short58.ID });
            Assert.Equal(new[] { short60, short58 }, pairs.SetupPairsShort);

            short60.TPPoints = 8;
            // Raising the TP of the 60 pair to 8 puts it after the 58 pair once sorted.
            pairs.SortSetupPairs();
            Assert.Equal(new[] { short58, short60 }, pairs.SetupPairsShort);

            Pair hedged;
            int lots;
            var long50 = Waiting(PositionSide.Long, 50, 1);
            // A long of 1 at 50 nets 1 lot against short60. That short drops to 1 lot and keeps
            // waiting, while the long turns Filling.
            Assert.True(pairs.TryHedgeSetupPairs(long50, 3, out hedged, out lots));
            Assert.Equal(new object[] { short60, 1, 1, PairStatus.Filling, PairStatus.WaitTP }, new object[] { hedged, lots, short60.Lots, long50.PairStatus, short60.PairStatus });

            var long54 = Waiting(PositionSide.Long, 54, 3);
            // A long of 3 at 54 nets short60's last lot: the long keeps 2 lots and waits, and
            // short60 turns Filling. A long at 56 then finds nothing to net.
            Assert.True(pairs.TryHedgeSetupPairs(long54, 3, out hedged, out lots));
            Assert.Equal(new object[] { short60, 1, 2, PairStatus.WaitTP, PairStatus.Filling }, new object[] { hedged, lots, long54.Lots, long54.PairStatus, short60.PairStatus });
            Assert.False(pairs.TryHedgeSetupPairs(Waiting(PositionSide.Long, 56, 1), 3, out hedged, out lots));
        }

        [Fact]
        public void TheStatusJsonIsIndentedWithDatesOnly()
        {
            // Dates are written as the date alone, and the output is indented, hence the newline
            // and the space after each colon.
            string json = JsonHelper.SerializeObject2String(new Dictionary<string, object> { { "position", new Dictionary<string, int> { { "rb2501", -1 } } }, { "day", new DateTime(2024, 11, 20, 9, 30, 0) } });
            Assert.Contains("\"rb2501\": -1", json);
            Assert.Contains("\"day\": \"2024-11-20\"", json);
            Assert.Contains("\n", json);
        }

        [Fact]
        public void EnablingTradingRunsTheGridCheckAndTheProviderIsHealthyOnlyWhenConnectedAndFree()
        {
            var t = new Trader("TO11");
            try
            {
                var acc = t.Account.AccInfo;
                // Before any trade, re-enabling the account succeeds without any box.
                acc.IsTradeDisable = true;
                acc.IsTradeDisable = false;
                Assert.False(acc.IsTradeDisable);

                // After a quote has sent an order, re-enabling shows exactly one modal box and
                // leaves the account disabled.
                t.Quotes(3555, 3501);
                acc.IsTradeDisable = true;
                Assert.Equal(1, AnsweringMessageBoxes(() => acc.IsTradeDisable = false));
                Assert.True(acc.IsTradeDisable);

                Assert.True(acc.IsProviderHealthy);
                // An order hold on the shared account data makes the provider unhealthy even while
                // it is connected.
                acc.SharedData.IsOrderHold = true;
                Assert.False(acc.IsProviderHealthy);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void ParameterValidationNamesEachValueOutsideItsRange()
        {
            var param = new TraderParam();
            string msg;
            Assert.True(param.ValidateValues(out msg), msg);

            // 11 is above the range 1 to 10 and -1 is below 0 to 20. Each is named with its value
            // and range, while a parameter left valid, such as ORDERNUMBER_OFFSET, is not.
            param.ORDERNUMBER_CONTROL_LIMIT = 11;
            param.ALERT_BEFORE_CFFEX_OPEN_QTY = -1;
            Assert.False(param.ValidateValues(out msg));
            Assert.Contains("ORDERNUMBER_CONTROL_LIMIT=11 [1,10]", msg);
            Assert.Contains("ALERT_BEFORE_CFFEX_OPEN_QTY=-1 [0,20]", msg);
            Assert.DoesNotContain("ORDERNUMBER_OFFSET", msg);
        }
    }
}
