using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using OpenQuant.API;
using DrameTro.OQ.StrategyBase;

namespace DrameTro.OQ.Pairs
{
    /// <summary>
    /// One spread trade: a leg per contract, opened (PairOffset.Open) or closing an earlier pair
    /// (PairOffset.Close). The first leg is sent first; the other legs hedge it when it fills.
    /// Life cycle: Created, Sending (first order built), NonWorking (first order acknowledged),
    /// WorkingPartialSent (something filled, hedges working), then WaitTP when every leg has
    /// filled, or Cancelled / Error. An open pair becomes Closed when its closing pair is set up;
    /// when that closing pair fills, both become Filled (in a backtest, the DONE_BY_ states).
    /// </summary>
    public class Pair
    {
        public delegate void PairEvent(Pair pair);
        public delegate void ErrorEvent(Pair pair, string msg, DrameTro.OQ.Common.ErrorLevelType errorLevel);

        public event PairEvent OnPairFilled;
        public event PairEvent OnPairCancelled;
        public event ErrorEvent OnError;

        // 0 free, 1 taken; see TryGetPairStatusLock.
        private int pairStatusLock;

        public Pair()
        {
            PairType = "Pair";
            Text = "";
            Logs = new List<string>();
            Legs = new List<Leg>();
            Contracts = new List<Contract>();
        }

        public Pair(HFStrategyBase strategy, PositionSide side, double spreadTickSize, List<Contract> contracts, PairParam param)
            : this()
        {
            Strategy = strategy;
            Side = side;
            SpreadTickSize = spreadTickSize;
            Contracts = new List<Contract>(contracts);
            Param = param;
            PairStatus = PairStatus.Created;
            PairOffset = PairOffset.Open;
            NewTime = Clock.Now;
            Symbol = string.Join("_", Contracts.Select(c => c.Symbol));

            FirstLegContract = Contracts[0];
            foreach (Contract contract in Contracts)
            {
                Legs.Add(new Leg(contract, contract.LotsFactor * Lots, ""));
            }
            FirstLeg = Legs[0];

            // Quotes drive the cancel checks of a working pair; they are unsubscribed when the
            // pair is filled or cancelled.
            foreach (Contract contract in Contracts)
            {
                contract.Instrument.NewQuote += Instrument_NewQuote;
            }
        }

        #region State
        public int ID { get; set; }

        public PairStatus PairStatus { get; set; }

        public string AccountID { get; set; }

        public PositionSide Side { get; set; }

        public int GridIndex { get; set; }

        public PairOffset PairOffset { get; set; }

        /// <summary>ID of the pair this one closes (or was hedged against).</summary>
        public int OpenPairID { get; set; }

        /// <summary>The pair this one closes; setting it makes this pair that pair's current closer.</summary>
        [XmlIgnore]
        public Pair OpenPair
        {
            get { return openPair; }
            set
            {
                openPair = value;
                if (value != null)
                    value.closingPair = this;
            }
        }
        private Pair openPair;
        private Pair closingPair;

        /// <summary>Spread at which the pair was triggered (grid entry, or the open pair's take-profit level).</summary>
        public double SpreadOnTrigger { get; set; }

        public double SpreadOnSend { get; set; }

        /// <summary>Spread of the legs' average fill prices.</summary>
        public double SpreadOnFill { get; set; }

        /// <summary>The fill spread rounded to the spread tick; the take-profit is measured from it.</summary>
        public double SpreadOnAdjust { get; set; }

        public double SpreadTickSize { get; set; }

        /// <summary>How far the adjusted spread is from the trigger, positive when better (lower for a long, higher for a short).</summary>
        public double SpreadOffsetToSetup
        {
            get { return Side == PositionSide.Long ? SpreadOnTrigger - SpreadOnAdjust : SpreadOnAdjust - SpreadOnTrigger; }
        }

        public int Lots { get; set; }

        /// <summary>Take-profit distance in spread ticks.</summary>
        public double TPPoints { get; set; }

        public double DiffSetup { get; set; }

        public double DiffTP { get; set; }

        public DateTime NewTime { get; set; }

        /// <summary>When every leg had filled.</summary>
        public DateTime SetupTime { get; set; }

        /// <summary>When the pair's first fill came in.</summary>
        public DateTime WaitSetTime { get; set; }

        /// <summary>When the closing pair filled (set on both the closing and the open pair).</summary>
        public DateTime TPTime { get; set; }

        public string Symbol { get; set; }

        public string PairType { get; set; }

        public string CancelReason { get; set; }

        public string Text { get; set; }

        public int ActiveCancelNum { get; set; }

        public int PassiveCancelNum { get; set; }

        public List<string> Logs { get; set; }

        [XmlIgnore]
        public Contract FirstLegContract { get; set; }

        [XmlIgnore]
        public Leg FirstLeg { get; set; }

        public List<Leg> Legs { get; set; }

        public List<Contract> Contracts { get; set; }

        public PairParam Param { get; set; }

        [XmlIgnore]
        public HFStrategyBase Strategy { get; set; }
        #endregion

        #region Orders
        /// <summary>Sends the first leg passively; the others follow when it fills.</summary>
        public virtual void Send()
        {
            foreach (Leg leg in Legs)
            {
                if (leg.Contract == FirstLegContract)
                {
                    Order order = GetNewOrder(leg, leg.Qty, OrderSendType.Passive, 0, TimeInForce.GTC, "", AccountID);
                    order.Send();
                    FirstLeg = leg;
                }
            }
            SpreadOnSend = SpreadOnTrigger;
        }

        /// <summary>
        /// Builds (does not send) a limit order for the leg and makes it the leg's order. Side:
        /// buy when pair direction (long 1, short -1) times leg Direction is 1, else sell; the
        /// offset is Close for a closing pair, else Open. Price from the leg's quote: passive
        /// joins its own side moved SkipPointPassive ticks inward (bid + skip for a buy, ask -
        /// skip for a sell); active crosses the book by SkipPointActive + extraSkipPoint ticks
        /// (ask + skip for a buy, bid - skip for a sell). Text: name, Pair, SentType and text as
        /// a query string.
        /// </summary>
        public virtual Order GetNewOrder(Leg leg, double qty, OrderSendType orderSendType, int extraSkipPoint = 0, TimeInForce timeInForce = TimeInForce.GTC, string text = "", string accountID = "")
        {
            Contract contract = leg.Contract;
            Quote quote = contract.Quote;
            int pairDirection = Side == PositionSide.Long ? 1 : -1;
            OrderSide side = pairDirection * contract.Direction == 1 ? OrderSide.Buy : OrderSide.Sell;

            double price;
            if (orderSendType == OrderSendType.Passive)
            {
                double skip = contract.SkipPointPassive * contract.TickSize;
                price = side == OrderSide.Buy ? quote.Bid + skip : quote.Ask - skip;
            }
            else
            {
                double skip = (contract.SkipPointActive + extraSkipPoint) * contract.TickSize;
                price = side == OrderSide.Buy ? quote.Ask + skip : quote.Bid - skip;
            }
            price = TickSizeRound(price, contract.TickSize);

            OrderOffsetType offset = PairOffset == PairOffset.Close ? OrderOffsetType.Close : OrderOffsetType.Open;
            string orderText = string.Format("name={0}&Pair={1}&SentType={2}", Strategy.StrategyName, ID, orderSendType);
            if (!string.IsNullOrEmpty(text))
                orderText += "&" + text;

            Order order = Strategy.GetNewOrder(contract.Instrument, side, qty, price, offset, string.IsNullOrEmpty(accountID) ? AccountID : accountID, orderText);
            order.TimeInForce = timeInForce;

            if (leg.Order == null)
            {
                leg.FirstPrice = price;
            }
            else
            {
                // A resend replaces the leg's order; what the old one filled stays in the leg.
                Order oldOrder = leg.Order;
                oldOrder.ExecutionReport -= OnOrderExecutionReport;
                double cumQty = leg.PreviousCumQty + oldOrder.CumQty;
                leg.PreviousAvgPrice = cumQty > 0 ? (leg.PreviousCumQty * leg.PreviousAvgPrice + oldOrder.CumQty * oldOrder.AvgPrice) / cumQty : 0;
                leg.PreviousCumQty = cumQty;
            }
            leg.Order = order;
            order.ExecutionReport += OnOrderExecutionReport;

            if (PairStatus == PairStatus.Created)
                PairStatus = PairStatus.Sending;
            return order;
        }

        public virtual void CancelNew(string cancelReason = "")
        {
            CancelReason = cancelReason;
            if (FirstLeg != null && FirstLeg.Order != null && FirstLeg.Order.IsNew)
            {
                PairStatus = PairStatus.Cancelling;
                FirstLeg.Order.Cancel();
            }
        }

        /// <summary>Cancels every working leg order of a partly filled pair.</summary>
        public virtual void CancelWaitSetup()
        {
            foreach (Leg leg in Legs)
            {
                if (leg.Order != null && (leg.Order.Status == OrderStatus.New || leg.Order.Status == OrderStatus.PartiallyFilled))
                    leg.Order.Cancel();
            }
        }

        /// <summary>
        /// New: Sending becomes NonWorking. Fill: the leg's average is updated; when every leg
        /// has filled the pair is reported filled, otherwise the legs not yet sent go out
        /// actively. Cancel: nothing filled ends the pair, otherwise the rest of the leg is resent
        /// actively. Reject: Error.
        /// </summary>
        protected virtual void OnOrderExecutionReport(Order order, ExecutionReport report)
        {
            Leg leg = GetLegByInstrument(order.Instrument);
            switch (report.Type)
            {
                case ExecutionReportType.New:
                    if (PairStatus == PairStatus.Sending)
                        PairStatus = PairStatus.NonWorking;
                    break;
                case ExecutionReportType.PartiallyFilled:
                case ExecutionReportType.Filled:
                    UpdateLegAvgPrice(leg);
                    if (Legs.All(l => l.Order != null && l.Order.IsFilled))
                    {
                        CalcBeforeEmitFilled();
                        EmitPairFilled();
                        return;
                    }
                    PairStatus = PairStatus.WorkingPartialSent;
                    foreach (Leg l in Legs.Where(l => l.Order == null).ToList())
                    {
                        GetNewOrder(l, l.Qty, OrderSendType.Active, 0, TimeInForce.GTC, "", AccountID).Send();
                    }
                    break;
                case ExecutionReportType.Cancelled:
                    if (Legs.All(l => l.CumQty == 0))
                        EmitPairCancelled();
                    else
                        GetNewOrder(leg, order.LeavesQty, OrderSendType.Active, 0, TimeInForce.GTC, "Resend=true", AccountID).Send();
                    break;
                case ExecutionReportType.Rejected:
                    PairStatus = PairStatus.Error;
                    break;
            }
        }

        protected virtual void Instrument_NewQuote(object sender, Instrument.QuoteEventArgs args)
        {
            // The plain pair does not react to quotes; subclasses cancel or reprice here.
        }

        /// <summary>
        /// Price distance of the order behind the best quote on its side: bid - price for a buy,
        /// price - ask for a sell, rounded to the tick. Zero or less means at or better than the
        /// best. Callers compare it with TickSize * N.
        /// </summary>
        public double GetDistanceToBestPrice(Order order)
        {
            Quote quote = order.Instrument.Quote;
            double distance = order.Side == OrderSide.Buy ? quote.Bid - order.Price : order.Price - quote.Ask;
            return TickSizeRound(distance, order.Instrument.TickSize);
        }

        protected Leg GetLegByInstrument(Instrument instrument)
        {
            return Legs.FirstOrDefault(l => l.Contract.Instrument == instrument);
        }

        /// <summary>Leg CumQty/AvgPrice = earlier orders' fills plus the current order's CumQty/AvgPrice.</summary>
        protected void UpdateLegAvgPrice(Leg leg)
        {
            Order order = leg.Order;
            double cumQty = leg.PreviousCumQty + order.CumQty;
            leg.AvgPrice = cumQty > 0 ? (leg.PreviousCumQty * leg.PreviousAvgPrice + order.CumQty * order.AvgPrice) / cumQty : 0;
            leg.CumQty = cumQty;
            if (cumQty > 0 && WaitSetTime == DateTime.MinValue)
                WaitSetTime = Clock.Now;
        }
        #endregion

        #region Spread
        /// <summary>
        /// Spread if the send leg fills at its order price and every other leg is taken at
        /// market (as GeneralTrader prices the other legs): long pair - Ask for Direction 1, Bid
        /// for -1; short pair - the reverse. Sum of price * SpreadFactor * Direction.
        /// </summary>
        public virtual double GetSpreadBySendLeg(Leg sendLeg)
        {
            double spread = 0;
            foreach (Leg leg in Legs)
            {
                Contract contract = leg.Contract;
                double price;
                if (leg == sendLeg)
                    price = leg.Order.Price;
                else if (Side == PositionSide.Long)
                    price = contract.Direction == 1 ? contract.Quote.Ask : contract.Quote.Bid;
                else
                    price = contract.Direction == 1 ? contract.Quote.Bid : contract.Quote.Ask;
                spread += price * contract.SpreadFactor * contract.Direction;
            }
            return spread;
        }

        /// <summary>Sum of the legs' average fill price * SpreadFactor * Direction.</summary>
        protected double GetSpreadOnFill()
        {
            return Legs.Sum(l => l.AvgPrice * l.Contract.SpreadFactor * l.Contract.Direction);
        }

        /// <summary>How far the spread is past the trigger against the pair: spread - trigger for a long, trigger - spread for a short.</summary>
        protected double CalcSpreadOffset(double spread, double spreadOnTrigger)
        {
            return Side == PositionSide.Long ? spread - spreadOnTrigger : spreadOnTrigger - spread;
        }

        /// <summary>
        /// Rounds SpreadOnAdjust to the spread tick on the cautious side (up for a long, down for
        /// a short), so the take-profit levels stay on the spread grid.
        /// </summary>
        protected void AdjustPairSpread()
        {
            if (SpreadTickSize <= 0)
                return;
            double ticks = SpreadOnAdjust / SpreadTickSize;
            ticks = Side == PositionSide.Long ? Math.Ceiling(ticks - 1e-6) : Math.Floor(ticks + 1e-6);
            SpreadOnAdjust = ticks * SpreadTickSize;
        }

        public virtual void CalcBeforeEmitFilled(bool isCalcSpreadOnFill = true, bool isCalcSpreadOnAdjust = true, bool isCalcDiff = true)
        {
            if (isCalcSpreadOnFill)
                SpreadOnFill = GetSpreadOnFill();
            if (isCalcSpreadOnAdjust)
            {
                SpreadOnAdjust = SpreadOnFill;
                AdjustPairSpread();
            }
            if (isCalcDiff)
            {
                // Positive when favourable: lower fill than send for a long, higher for a short.
                int direction = Side == PositionSide.Long ? 1 : -1;
                DiffSetup = direction * (SpreadOnSend - SpreadOnFill);
                if (PairOffset == PairOffset.Close && OpenPair != null)
                    DiffTP = direction * (OpenPair.SpreadOnFill - SpreadOnFill);
            }
        }

        protected double TickSizeRound(double number, double tickSize)
        {
            return Math.Round(number / tickSize) * tickSize;
        }
        #endregion

        #region Status lock and events
        /// <summary>Non-blocking: true if the caller now holds the pair's status lock.</summary>
        public bool TryGetPairStatusLock()
        {
            return Interlocked.CompareExchange(ref pairStatusLock, 1, 0) == 0;
        }

        public void ReleasePairStatusLock()
        {
            Interlocked.Exchange(ref pairStatusLock, 0);
        }

        /// <summary>
        /// Every leg has filled: the pair becomes WaitTP (the state the pair lists wait on) and
        /// SetupTime is stamped, then OnPairFilled is raised. A closing pair stamps TPTime and,
        /// once the handlers ran, is Filled with its open pair, as SubTrader.ImportFilledPair does.
        /// </summary>
        protected void EmitPairFilled()
        {
            UnsubscribeQuotes();
            PairStatus = PairStatus.WaitTP;
            SetupTime = Clock.Now;
            if (PairOffset == PairOffset.Close)
            {
                TPTime = SetupTime;
                if (OpenPair != null)
                    OpenPair.TPTime = SetupTime;
            }
            OnPairFilled?.Invoke(this);
            if (PairOffset == PairOffset.Close)
            {
                // A backtest marks the finished round trip for its report (GeneralTrader.SaveBackTestLogToFile).
                bool isSim = Strategy != null && Strategy.IsSimMode;
                PairStatus = isSim ? PairStatus.DONE_BY_REV_DIVERGE_CONVERGE : PairStatus.Filled;
                if (OpenPair != null)
                    OpenPair.PairStatus = isSim ? PairStatus.DONE_BY_DIVERGE_CONVERGE : PairStatus.Filled;
            }
        }

        /// <summary>
        /// The pair ended without a position: Cancelled. A cancelled closing pair gives its open
        /// pair back (Closed -> WaitTP) so it can be closed again, unless a newer closing pair has
        /// taken it over. Then OnPairCancelled is raised.
        /// </summary>
        protected void EmitPairCancelled()
        {
            UnsubscribeQuotes();
            PairStatus = PairStatus.Cancelled;
            if (PairOffset == PairOffset.Close && OpenPair != null && OpenPair.PairStatus == PairStatus.Closed && OpenPair.closingPair == this)
                OpenPair.PairStatus = PairStatus.WaitTP;
            OnPairCancelled?.Invoke(this);
        }

        protected void EmitErrorMsg(string msg, DrameTro.OQ.Common.ErrorLevelType errorLevel)
        {
            OnError?.Invoke(this, msg, errorLevel);
        }

        private void UnsubscribeQuotes()
        {
            foreach (Contract contract in Contracts)
            {
                contract.Instrument.NewQuote -= Instrument_NewQuote;
            }
        }
        #endregion

        #region Log and text
        protected virtual void Log(string msg, string type = "")
        {
            msg = Clock.Now.ToString("HH:mm:ss.fff") + " " + type + " " + msg;
            if (Param != null && Param.ENABLE_PAIR_LOG)
                Logs.Add(msg);
            if (Param != null && Param.PRINT_PAIR_LOG)
                Print("Pair[" + ID + "] " + msg);
        }

        public virtual void Print(string msg)
        {
            Console.WriteLine(msg);
        }

        public virtual string TitleToString()
        {
            return string.Join("\t", new string[] { "ID", "Status", "Account", "Side", "Grid", "Offset", "OpenID", "SoTrig", "SoFill", "SoAdj", "Lots", "TP" });
        }

        public override string ToString()
        {
            return string.Join("\t", new object[] { ID, PairStatus, AccountID, Side, GridIndex, PairOffset, OpenPairID, SpreadOnTrigger.ToString("N2"), SpreadOnFill.ToString("N2"), SpreadOnAdjust.ToString("N2"), Lots, TPPoints });
        }
        #endregion
    }
}
