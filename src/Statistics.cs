/*
 * Accumulates trading statistics for a pair strategy, keeping each figure twice: a daily value
 * that DailyReset clears and a running total that is never cleared. OnPairFilled, OnPairHedged,
 * OnPairCancelled and OnQuote are the event hooks that feed these counters. Point sums are
 * weighted by lots so that the average properties can divide them by lot counts. ToString formats
 * the daily and total averages into a report. Copy gives a snapshot, and every field is a value
 * type, so the snapshot is independent of later updates.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using OpenQuant.API;
using DrameTro.OQ.Pairs;

namespace DrameTro.OQ.GSP
{
    /// <summary>
    /// 日统计。平台日初始化。
    /// </summary>
    public class Statistics
    {
        //daily
        int dailySetupLots;         //建仓的总lots
        int dailyTPLots;            //退出的总lots
        int dailyHedgePairLots;     //对冲的最大pairlots
        double dailyTPPoints;       //退出时的总的点值（以最强leg方向】）
        double dailyHedgePairPoints;//对冲时的总的点值（以最弱leg方向）
        
        //total
        int totalSetupLots;
        /// <summary>
        /// Total counterparts grow alongside the daily fields, and DailyReset leaves them
        /// untouched.
        /// </summary>
        int totalTPLots;
        int totalHedgePairLots;
        double totalTPPoints;
        double totalHedgePairPoints;

        DateTime startTime;
        DateTime dailyResetTime;
        DateTime lastTradingDay;
        DateTime backupTime;
        /// <summary>
        /// These are running extremes that start from sentinel values, so the first quote of a day
        /// replaces them.
        /// </summary>
        double dailyLowestUpSpread;
        double dailyHighestLowSpread;
        /// <summary>
        /// Cancel counters are fed by both fills and cancellations, because either event can carry
        /// a pair's active and passive cancel counts.
        /// </summary>
        int dailyPassiveCancel;
        int dailyCancelAskBid;
        int dailyCancelSpread;
        int dailyActiveCancel;
        int totalPassiveCancel;
        int totalCancelAskBid;
        int totalCancelSpread;
        int totalActiveCancel;
        /// <summary>
        /// These are per-leg setup differences for legs 0, 1 and 2, already multiplied by lots.
        /// </summary>
        double dailyCurrentDiffSetup;
        double dailyNextDiffSetup;
        double dailyLastDiffSetup;
        double totalCurrentDiffSetup;
        double totalNextDiffSetup;
        double totalLastDiffSetup;
        double dailyDiffSetup;
        double dailyDiffSetup2;
        double totalDiffSetup;
        double totalDiffSetup2;


        //Other:
        public Statistics()
        {
            // StartTime uses the machine clock, while DailyReset uses the platform Clock.
            this.StartTime = DateTime.Now;
            // These sentinels make Math.Min and Math.Max in OnQuote adopt the first real spreads;
            // DailyReset restores them.
            this.DailyLowestUpSpread = 10000;
            this.DailyHighestLowSpread = -10000;
        }

        //dly
        public int DailySetupLots { get => dailySetupLots; set => dailySetupLots = value; }
        public int DailyTPLots { get => dailyTPLots; set => dailyTPLots = value; }
        public int DailyHedgePairLots { get => dailyHedgePairLots; set => dailyHedgePairLots = value; }
        public double DailyTPPoints { get => dailyTPPoints; set => dailyTPPoints = value; }
        public double DailyHedgePairPoints { get => dailyHedgePairPoints; set => dailyHedgePairPoints = value; }

        public int TotalSetupLots { get => totalSetupLots; set => totalSetupLots = value; }
        public int TotalTPLots { get => totalTPLots; set => totalTPLots = value; }
        public int TotalHedgePairLots { get => totalHedgePairLots; set => totalHedgePairLots = value; }
        public double TotalTPPoints { get => totalTPPoints; set => totalTPPoints = value; }
        public double TotalHedgePairPoints { get => totalHedgePairPoints; set => totalHedgePairPoints = value; }

        public DateTime StartTime { get => startTime; set => startTime = value; }
        public DateTime DailyResetTime { get => dailyResetTime; set => dailyResetTime = value; }
        public DateTime LastTradingDay { get => lastTradingDay; set => lastTradingDay = value; }
        public DateTime BackupTime { get => backupTime; set => backupTime = value; }
        public double DailyLowestUpSpread { get => dailyLowestUpSpread; set => dailyLowestUpSpread = value; }
        public double DailyHighestLowSpread { get => dailyHighestLowSpread; set => dailyHighestLowSpread = value; }
        public int DailyPassiveCancel { get => dailyPassiveCancel; set => dailyPassiveCancel = value; }
        public int DailyCancelAskBid { get => dailyCancelAskBid; set => dailyCancelAskBid = value; }
        public int DailyCancelSpread { get => dailyCancelSpread; set => dailyCancelSpread = value; }
        public int DailyActiveCancel { get => dailyActiveCancel; set => dailyActiveCancel = value; }
        public int TotalPassiveCancel { get => totalPassiveCancel; set => totalPassiveCancel = value; }
        public int TotalCancelAskBid { get => totalCancelAskBid; set => totalCancelAskBid = value; }
        public int TotalCancelSpread { get => totalCancelSpread; set => totalCancelSpread = value; }
        public int TotalActiveCancel { get => totalActiveCancel; set => totalActiveCancel = value; }
        public double DailyCurrentDiffSetup { get => dailyCurrentDiffSetup; set => dailyCurrentDiffSetup = value; }
        public double DailyNextDiffSetup { get => dailyNextDiffSetup; set => dailyNextDiffSetup = value; }
        public double DailyLastDiffSetup { get => dailyLastDiffSetup; set => dailyLastDiffSetup = value; }
        public double TotalCurrentDiffSetup { get => totalCurrentDiffSetup; set => totalCurrentDiffSetup = value; }
        public double TotalNextDiffSetup { get => totalNextDiffSetup; set => totalNextDiffSetup = value; }
        public double TotalLastDiffSetup { get => totalLastDiffSetup; set => totalLastDiffSetup = value; }

        /// <summary>
        /// 以第一条腿的方向为side的淘利润
        /// </summary>
        public double DailyDiffSetup { get => dailyDiffSetup; set => dailyDiffSetup = value; }

        /// <summary>
        /// 以第一条腿的方向为side的淘利润
        /// </summary>
        public double DailyDiffSetup2 { get => dailyDiffSetup2; set => dailyDiffSetup2 = value; }

        /// <summary>
        /// 以第一条腿的方向为side的淘利润
        /// </summary>
        public double TotalDiffSetup { get => totalDiffSetup; set => totalDiffSetup = value; }

        /// <summary>
        /// 以第一条腿的方向为side的淘利润
        /// </summary>
        public double TotalDiffSetup2 { get => totalDiffSetup2; set => totalDiffSetup2 = value; }

        public Statistics Copy()
        {
            // MemberwiseClone is enough here because no field refers to a shared object.
            return this.MemberwiseClone() as Statistics;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Exit lots combine take-profit lots and hedge lots, for example 4 TP lots with 8
            // points plus 1 hedge lot with -2 points gives 5 lots at (8-2)/5 = 1.20.
            int dailyTotalLots = this.DailyTPLots + this.DailyHedgePairLots;
            sb.AppendLine("ExitLots \tAvgExiPoints");
            // Each average is guarded against zero lots and printed to two decimals.
            sb.AppendFormat("Daily:{0}\t{1}\r\n", dailyTotalLots, (dailyTotalLots != 0 ? (DailyTPPoints + this.DailyHedgePairPoints) / dailyTotalLots : 0).ToString("F2"));            

            int totalTotalLots = this.TotalTPLots + this.TotalHedgePairLots;
            sb.AppendFormat("Total:{0}\t{1}\r\n", totalTotalLots, (totalTotalLots != 0 ? (TotalTPPoints + this.TotalHedgePairPoints) / totalTotalLots : 0).ToString("F2"));

            sb.AppendLine("");
            // AvgDiffSetup1 divides DailyDiffSetup, and AvgDiffSetup2 divides DailyDiffSetup2,
            // both by setup lots.
            sb.AppendFormat("Daily:TPLots={0} TPPoints={1} AvgTP={2} SetupLots={3} AvgDiffSetup1={4} AvgDiffSetup2={5} HedgeLots={6} AvgHedge={7}\r\n",
                this.DailyTPLots,
                this.DailyTPPoints.ToString("F2"),
                this.DailyAvgDiffTP.ToString("F2"),

                this.DailySetupLots,
                this.DailyAvgDiffSetup.ToString("F2"),
                (this.DailySetupLots != 0 ? this.DailyDiffSetup2 / this.DailySetupLots : 0).ToString("F2"),

                this.DailyHedgePairLots,
                (this.DailyHedgePairLots != 0 ? this.DailyHedgePairPoints / this.DailyHedgePairLots : 0).ToString("F2"));


            sb.AppendFormat("Total:TP={0} TPPoints={1} AvgTP={2} Setup={3} AvgDiffSetup1={4} AvgDiffSetup2={5} HedgePairs={6} AvgHedge={7}\r\n",
                this.TotalTPLots,
                this.TotalTPPoints.ToString("F2"),
                this.TotalAvgDiffTP.ToString("F2"),

                this.TotalSetupLots,
                this.TotalAvgDiffSetup.ToString("F2"),
                (this.TotalSetupLots != 0 ? this.TotalDiffSetup2 / this.TotalSetupLots : 0).ToString("F2"),

                this.TotalHedgePairLots,
                (this.TotalHedgePairLots != 0 ? this.TotalHedgePairPoints / this.TotalHedgePairLots : 0).ToString("F2"));

            sb.AppendLine("");
            // The per-leg sums are printed with default formatting rather than F2.
            sb.AppendFormat("Daily: CurrentDiffSetup={0}\tNextDiffSetup={1}\tLastDiffSetup={2}\r\n", this.DailyCurrentDiffSetup, this.DailyNextDiffSetup, this.DailyLastDiffSetup);
            sb.AppendFormat("Total: CurrentDiffSetup={0}\tNextDiffSetup={1}\tLastDiffSetup={2}\r\n", this.TotalCurrentDiffSetup, this.TotalNextDiffSetup, this.TotalLastDiffSetup);

            return sb.ToString();
        }

        public void OnQuote(double buySpread, double sellSpread)
        {
            // Keeps the day's lowest buy spread and highest sell spread.
            this.DailyLowestUpSpread = Math.Min(buySpread, this.DailyLowestUpSpread);
            this.DailyHighestLowSpread = Math.Max(sellSpread, this.DailyHighestLowSpread);
        }

        public void OnPairFilled(Pair pair)
        {
            // Take-profit figures count only pairs that close a position.
            if (pair.PairOffset == PairOffset.Close)
            {
                this.TotalTPPoints += pair.DiffTP * pair.Lots;
                this.DailyTPPoints += pair.DiffTP * pair.Lots;

                this.TotalTPLots += pair.Lots;
                this.DailyTPLots += pair.Lots;
            }

            //calculate pair setup diff
            this.TotalDiffSetup += pair.DiffSetup * pair.Lots;
            // Setup figures and lots are added for every filled pair, whether it opens or closes.
            this.DailyDiffSetup += pair.DiffSetup * pair.Lots;
            
            this.TotalSetupLots += pair.Lots;
            this.DailySetupLots += pair.Lots;

            this.DailyActiveCancel += pair.ActiveCancelNum;
            this.TotalActiveCancel += pair.ActiveCancelNum;
            this.DailyPassiveCancel += pair.PassiveCancelNum;
            this.TotalPassiveCancel += pair.PassiveCancelNum;

            //计算淘利润最巴适的方法，以pair.Side为准来计算
            double synLast = 0;
            // The synthetic spread is rebuilt from each leg's first fill price, scaled by
            // SpreadFactor and signed by the contract Direction.
            foreach (var leg in pair.Legs)
            {
                synLast += leg.FirstPrice * leg.Contract.SpreadFactor * leg.Contract.Direction;
            }

            int side = pair.Side == PositionSide.Long ? 1 : -1;
            // For example, a long pair sent at a spread of 12 with legs 100*1*1 and 90*1*-1 gives
            // synLast 10, so 2 lots add 1*(12-10)*2 = 4; a short pair flips the sign.
            this.DailyDiffSetup2 += side * (pair.SpreadOnSend - synLast) * pair.Lots;
            this.TotalDiffSetup2 += side * (pair.SpreadOnSend - synLast) * pair.Lots;

            // Pairs with fewer than three legs contribute 0 for each missing index.
            double cur = GetLegDiffSetup(pair, 0);
            double next = GetLegDiffSetup(pair, 1);
            this.DailyCurrentDiffSetup += cur;
            this.DailyNextDiffSetup += next;
            this.TotalCurrentDiffSetup += cur;
            this.TotalNextDiffSetup += next;

            double last = GetLegDiffSetup(pair, 2);
            this.DailyLastDiffSetup += last;
            this.TotalLastDiffSetup += last;
        }

        public void OnPairHedged(double hedgedSpread, int lots)
        {
            // Hedge points are weighted by lots, so the hedge average in ToString is points
            // divided by lots.
            this.DailyHedgePairPoints += hedgedSpread * lots;
            this.TotalHedgePairPoints += hedgedSpread * lots;

            this.DailyHedgePairLots += lots;
            this.TotalHedgePairLots += lots;
        }
        public void OnPairCancelled(Pair pair)
        {
            // Reasons are matched as exact strings; any other reason updates only the active and
            // passive cancel counts.
            if (pair.CancelReason == "AskBid")
            {
                this.TotalCancelAskBid += 1;
                this.DailyCancelAskBid += 1;
            }
            else if (pair.CancelReason == "Spread")
            {
                this.TotalCancelSpread += 1;
                this.DailyCancelSpread += 1;
            }
            this.DailyActiveCancel += pair.ActiveCancelNum;
            this.TotalActiveCancel += pair.ActiveCancelNum;
            this.DailyPassiveCancel += pair.PassiveCancelNum;
            this.TotalPassiveCancel += pair.PassiveCancelNum;
        }

        public void DailyReset(DateTime tradingDay)
        {
            // Clears every daily field and keeps all totals and StartTime.
            this.LastTradingDay = tradingDay;
            this.DailyDiffSetup = 0;
            this.DailyDiffSetup2 = 0;
            this.DailyTPPoints = 0;
            this.DailyHedgePairPoints = 0;

            this.DailySetupLots = 0;
            this.DailyTPLots = 0;
            this.DailyHedgePairLots = 0;

            this.DailyLowestUpSpread = 10000;
            this.DailyHighestLowSpread = -10000;

            this.DailyPassiveCancel = 0;
            this.DailyCancelAskBid = 0;
            this.DailyCancelSpread = 0;
            this.DailyActiveCancel = 0;

            this.DailyCurrentDiffSetup = 0;
            this.DailyNextDiffSetup = 0;
            this.DailyLastDiffSetup = 0;

            // The reset time comes from the platform Clock, which follows simulation time in
            // backtests.
            this.DailyResetTime = Clock.Now;
        }

        private double GetLegDiffSetup(Pair pair, int legIndex)
        {
            // An index beyond the pair's legs returns 0 rather than throwing.
            if (legIndex < pair.Legs.Count)
            {
                int side = pair.Side == PositionSide.Long ? 1 : -1;
                var leg = pair.Legs[legIndex];


                int direction = side * leg.Contract.Direction;
                // For example, a short pair (side -1) on a leg with Direction 1, first price 100,
                // average 101 and 3 lots gives (100-101)*(-1)*3 = 3.
                return (leg.FirstPrice - leg.AvgPrice) * direction * pair.Lots;
            } else
            {
                return 0;
            }
        }

        [XmlIgnore]
        public double DailyAvgDiffTP { get => this.DailyTPLots != 0 ? this.DailyTPPoints / this.DailyTPLots : 0; }
        [XmlIgnore]
        public double DailyAvgDiffSetup
        {
            get
            {
                return DailySetupLots != 0 ? this.DailyDiffSetup / this.DailySetupLots : 0;
            }
        }
        [XmlIgnore]
        public double TotalAvgDiffTP
        {
            get
            {
                return this.TotalTPLots != 0 ? this.TotalTPPoints / this.TotalTPLots : 0;
            }
        }
        [XmlIgnore]
        public double TotalAvgDiffSetup
        {
            get
            {
                return this.TotalSetupLots != 0 ? this.TotalDiffSetup / this.TotalSetupLots : 0;
            }
        }
    }
}
