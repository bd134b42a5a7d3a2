/*
 * Feeds a Trader with quotes and broker fills, then checks how pairs open, hedge, cancel, resend
 * and take profit on one grid. Each test builds its own Trader under a distinct title. It moves
 * prices through Quote or Quotes, pushes fills or cancels through the test broker, and reads the
 * pair list, the broker's sent orders and the grid position. Every test's first quotes are 3555
 * and 3501, whose spread of 54 reaches the lowest short level. Every finally block stops the
 * trader even when an assertion fails.
 */
using System.Linq;
using DrameTro.OQ.Pairs;
using OpenQuant.API;
using Xunit;

namespace DrameTro.OQ.GSP.Tests
{
    /// <summary>The pair rules the trading rests on, on the example's grid (shorts from 54 up, TP 4).</summary>
    public class PairTests
    {
        /// <summary>
        /// Single throws on zero or several pairs, so each use also asserts that exactly one pair
        /// exists.
        /// </summary>
        private static Pair OnlyPair(Trader t) => t.Account.Pairs.List.Single();

        [Fact]
        public void ASpreadReachingAGridLevelOpensAPairWhoseFirstLegRestsAtTheQuote()
        {
            var t = new Trader("P1");
            try
            {
                // 3555 - 3501 = 54 reaches the lowest short level, so one short pair opens.
                t.Quotes(3555, 3501);

                Assert.Equal(54, t.GT.LastSellSpread);
                var pair = OnlyPair(t);
                Assert.Equal(PositionSide.Short, pair.Side);
                Assert.Equal(54, pair.SpreadOnTrigger);
                Assert.Equal(PairStatus.NonWorking, pair.PairStatus);
                // Single also proves the hedge leg is not sent while the first leg rests.
                var first = t.Broker.Sent.Single();
                Assert.Equal(new object[] { "rb2505", OrderSide.Buy, 3501.0 }, new object[] { first.Instrument.Symbol, first.Side, first.Price });
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void AFilledFirstLegSendsTheHedgeLegAndTheFilledPairHoldsItsGrid()
        {
            var t = new Trader("P2");
            try
            {
                t.Quotes(3555, 3501);
                // Sent[0] is the first leg, since nothing else has gone out; filling it at its own
                // price is what brings the hedge.
                t.Broker.Fill(t.Broker.Sent[0], 3501);

                var hedge = t.Broker.Sent.Last();
                // The hedge sells rb2501 at 3554, one tick under the 3555 quote.
                Assert.Equal(new object[] { "rb2501", OrderSide.Sell, 3554.0 }, new object[] { hedge.Instrument.Symbol, hedge.Side, hedge.Price });
                Assert.Equal(PairStatus.WorkingPartialSent, OnlyPair(t).PairStatus);

                t.Broker.Fill(hedge, 3554);
                Assert.Equal(PairStatus.WaitTP, OnlyPair(t).PairStatus);
                // The spread on fill comes from the fills, 3554 - 3501 = 53, one below the 54 that
                // triggered the pair.
                Assert.Equal(53, OnlyPair(t).SpreadOnFill);
                // The grid counts the short lot only once both legs have filled.
                Assert.Equal(1, t.Account.Grids.Position.ShortLots);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void ASpreadMovingAwayCancelsTheRestingPairAndACancelledHedgeLegIsResent()
        {
            var t = new Trader("P3");
            try
            {
                t.Quotes(3555, 3501);
                // A at 3552 cuts the spread to 3552 - 3501 = 51, below the 54 level, so the still
                // unfilled pair is cancelled and its pending short lot freed.
                t.Quote(t.A, 3552);
                Assert.Equal(PairStatus.Cancelled, t.Account.Pairs.List.First().PairStatus);
                Assert.Equal(0, t.Account.Grids.Position.OpenShortPendingLots);

                // Reopening at 54 makes a second pair, so List.Last is the new one and Sent.Last
                // is its first leg.
                t.Quotes(3555, 3501);
                var pair = t.Account.Pairs.List.Last();
                t.Broker.Fill(t.Broker.Sent.Last(), 3501);
                var hedge = t.Broker.Sent.Last();
                // A at 3550 moves the quote away from the resting hedge at 3554; the pair stays
                // WorkingPartialSent while the hedge is replaced.
                t.Quote(t.A, 3550);

                var resent = t.Broker.Sent.Last();
                Assert.NotSame(hedge, resent);
                Assert.True(hedge.IsCancelled);
                Assert.Equal(new object[] { "rb2501", OrderSide.Sell }, new object[] { resent.Instrument.Symbol, resent.Side });
                Assert.Contains("Resend=true", resent.Text);
                Assert.Equal(PairStatus.WorkingPartialSent, pair.PairStatus);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void ACancelledFokHedgeLegIsResentPastTheBidByTheTicksTheBookMovedAway()
        {
            // The lambda edits the parameter text given to the trader, turning
            // IS_SEND_ACTIVE_BY_FOK on so the hedge goes out fill-or-kill.
            var t = new Trader("P7", param => param.Replace("<IS_SEND_ACTIVE_BY_FOK>false", "<IS_SEND_ACTIVE_BY_FOK>true"));
            try
            {
                t.Quotes(3555, 3501);
                t.Broker.Fill(t.Broker.Sent[0], 3501);
                var hedge = t.Broker.Sent.Last();
                Assert.Equal(new object[] { TimeInForce.FOK, 3554.0 }, new object[] { hedge.TimeInForce, hedge.Price });

                t.Quote(t.A, 3550);
                // Here the broker issues the cancel itself, and it reaches the trader only on
                // Deliver, after the quote has already moved to 3550.
                t.Broker.Cancel(hedge);
                t.Broker.Deliver();

                // 3554 is 4 ticks over the bid 3550: 4 + 1 - SkipPointActive 1 = 4 extra ticks on the active skip.
                var resent = t.Broker.Sent.Last();
                Assert.NotSame(hedge, resent);
                Assert.Equal(3550 - 1 - 4, resent.Price);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void TheClosingPairTriggersTakeProfitPointsFromItsOpenPairAndFinishesBoth()
        {
            var t = new Trader("P4");
            try
            {
                t.Quotes(3555, 3501);
                t.Broker.Fill(t.Broker.Sent[0], 3501);
                t.Broker.Fill(t.Broker.Sent[1], 3554);
                var open = OnlyPair(t);

                // At 3551 - 3501 = 50 no closing pair appears yet; at 3550 - 3501 = 49 the closing
                // pair is created.
                t.Quotes(3551, 3501);
                Assert.Single(t.Account.Pairs.List);
                t.Quotes(3550, 3501);

                // The closing pair is long, points at the open pair by ID, and triggers four
                // points below the open pair's adjusted spread, matching TP 4.
                var close = t.Account.Pairs.List.Last();
                Assert.Equal(PairOffset.Close, close.PairOffset);
                Assert.Equal(open.ID, close.OpenPairID);
                Assert.Equal(PositionSide.Long, close.Side);
                Assert.Equal(open.SpreadOnAdjust - 4, close.SpreadOnTrigger);
                Assert.Equal(PairStatus.Closed, open.PairStatus);

                // Sent[2] and Sent[3] are the closing pair's two legs, each filled at its own
                // price.
                t.Broker.Fill(t.Broker.Sent[2], t.Broker.Sent[2].Price);
                t.Broker.Fill(t.Broker.Sent[3], t.Broker.Sent[3].Price);
                // With both closing legs filled, both pairs reach their done states, the short lot
                // is gone and one lot counts as taken profit.
                Assert.Equal(PairStatus.DONE_BY_REV_DIVERGE_CONVERGE, close.PairStatus);
                Assert.Equal(PairStatus.DONE_BY_DIVERGE_CONVERGE, open.PairStatus);
                Assert.Equal(0, t.Account.Grids.Position.ShortLots);
                Assert.Equal(1, t.Account.Statistics.TotalTPLots);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void AFirstLegLeftBehindTheQuoteOnAFullGridIsCancelledAndSentAgainAtTheQuote()
        {
            var t = new Trader("P5");
            try
            {
                // The threshold is lowered on the live parameters before the first quote.
                t.GT.TraderParam.ResendNewOpenPairBidAskThreshold = 1;
                t.Quotes(3555, 3501);
                var stale = OnlyPair(t);
                // A at 3557 and B at 3503 keep the spread at 54, so the grid is still due, but the
                // resting buy at 3501 now sits 2 under the 3503 quote.
                t.Quote(t.A, 3557);
                t.Quote(t.B, 3503);

                Assert.Equal(PairStatus.Cancelled, stale.PairStatus);
                var fresh = t.Account.Pairs.List.Last();
                Assert.NotSame(stale, fresh);
                Assert.Equal(stale.GridIndex, fresh.GridIndex);
                Assert.Equal(3503, fresh.FirstLeg.Order.Price);
                // Pending lots stay at 1 because the fresh pair takes the cancelled one's place on
                // the same grid instead of adding a lot.
                Assert.Equal(1, t.Account.Grids.Position.OpenShortPendingLots);
            }
            finally { t.Stop(); }
        }

        [Fact]
        public void AClosingFirstLegLeftBehindTheQuoteIsSentAgainWithoutFreeingItsOpenPair()
        {
            var t = new Trader("P6");
            try
            {
                // Same lowered threshold, now for closing pairs.
                t.GT.TraderParam.ResendNewClosePairBidAskThreshold = 1;
                t.Quotes(3555, 3501);
                t.Broker.Fill(t.Broker.Sent[0], 3501);
                t.Broker.Fill(t.Broker.Sent[1], 3554);
                var open = OnlyPair(t);
                // At 3550 the closing pair's first leg rests at 3502, one above the 3501 quote.
                t.Quotes(3550, 3501);
                var stale = t.Account.Pairs.List.Last();
                Assert.Equal(3502, stale.FirstLeg.Order.Price);

                // A at 3548 and B at 3499 keep the spread at 49, while the resting 3502 is now 3
                // above the 3499 quote; the fresh leg goes to 3500, again one above.
                t.Quote(t.A, 3548);
                t.Quote(t.B, 3499);

                Assert.Equal(PairStatus.Cancelled, stale.PairStatus);
                var fresh = t.Account.Pairs.List.Last();
                Assert.NotSame(stale, fresh);
                Assert.Equal(open.ID, fresh.OpenPairID);
                Assert.Equal(3500, fresh.FirstLeg.Order.Price);
                // The open pair stays Closed and the fresh closing pair points at it, so
                // cancelling the stale closing pair did not release the open pair.
                Assert.Equal(PairStatus.Closed, open.PairStatus);
            }
            finally { t.Stop(); }
        }
    }
}
