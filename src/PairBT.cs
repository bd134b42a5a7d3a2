/*
 * Runs one spread pair trade. The first leg is sent on its own, and quote updates cancel it when
 * the spread or the best price moves away. Each fill of a leg triggers hedge orders for legs that
 * have no order yet, and each cancelled leg is resent at its remaining quantity until every leg
 * fills. PairStatus carries the state between callbacks: Sending, then NonWorking once the first
 * order is acknowledged, then WorkingPartialSent after any fill. Cancelling is set only by
 * CancelNew. SetOpenParam or SetCloseParam must run before Send, because they build Legs and pick
 * LatestContract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenQuant.API;

using DrameTro.OQ.Share;
using DrameTro.OQ.Pairs;
using DrameTro.OQ.StrategyBase;
using DrameTro.OQ.Common;
using ErrorLevelType = DrameTro.OQ.Common.ErrorLevelType;

namespace DrameTro.OQ.GSP
{
	public class PairBT : Pair
	{
		/// <summary>
		/// Account-wide state: connection, suspend and hold flags gate quote-driven cancels, and
		/// per-symbol daily cancel counts can force FOK orders.
		/// </summary>
		private SharedData SharedData;
		private GeneralTrader GTrader;

		/// <summary>
		/// The contract with the highest TickSequence when the parameters were set; its instrument
		/// is checked right after the first order is acknowledged.
		/// </summary>
		private Contract LatestContract = null;
		/// <summary>
		/// Added both to the live spread from GetSpreadBySendLeg and to SpreadOnFill, so triggers,
		/// fills and diffs are all compared on the shifted scale.
		/// </summary>
		private double SpreadOffset = 0.0;
		/// <summary>
		/// Formatted into every ClientID as two digits followed by "A00", for example 7 becomes
		/// "07A00".
		/// </summary>
		private int SubAccountID = 0;

        /// <summary>
        /// Counts hedge-leg price changes made to avoid trading against a working order; once it
        /// reaches MAX_CANCEL_NUMBER_PER_PAIR, hedge sending stops.
        /// </summary>
        private int selfFillFixPriceNum = 0;
        /// <summary>
        /// Counts only cancels started from quote updates; once it reaches
        /// MAX_CANCEL_NUMBER_PER_PAIR, Instrument_NewQuote stops acting for this pair.
        /// </summary>
        private int totalCancelNum = 0;
        private int minCancelInterval = 200;

        /// <summary>
        /// Used by Parse, which fills only the columns of a saved row and passes no strategy,
        /// contracts or parameters.
        /// </summary>
        public PairBT()
		{
		}

		/// <summary>
		/// AccountID is read from sharedData here, so sharedData must not be null, even though
		/// GetTimeInForce allows a null SharedData.
		/// </summary>
		public PairBT(GeneralTrader gTrader, PositionSide positionSide, double spreadTickSize, List<Contract> contracts, PairParam param, double spreadOffset, SharedData sharedData, int subAccountID = 0)
			: base(gTrader.Strategy, positionSide, spreadTickSize, contracts, param)
		{
			GTrader = gTrader;
			PairType = "GSP.PairBT";
			SpreadOffset = spreadOffset;
			AccountID = sharedData.AccountID;
			SharedData = sharedData;
			SubAccountID = subAccountID;
		}

		public override string TitleToString()
		{
			// Column order must match the values in ToString and the indices in Parse; Parse reads
			// back the first 14 columns and not WaitSetTime.
			return string.Join("\t", new string[] { "ID", "Status", "Account", "Side", "Grid", "Offset", "OpenID", "SoTrig", "SoSend", "SoFill", "SoAdj", "Lots", "TP", "SetupTime", "WaitSetTime" });
		}

		public override string ToString()
		{
			// Spreads are written with two decimals and times to the second, so a Parse round trip
			// loses finer precision.
			return string.Join("\t", new object[] { ID, PairStatus, AccountID, Side, GridIndex, PairOffset, OpenPairID, SpreadOnTrigger.ToString("N2"), SpreadOnSend.ToString("N2"), SpreadOnFill.ToString("N2"), SpreadOnAdjust.ToString("N2"), Lots, TPPoints, SetupTime.ToString("yy/MM/dd HH:mm:ss"), WaitSetTime.ToString("yy/MM/dd HH:mm:ss") });
		}

		/// <summary>
		/// Splits a tab-separated row and maps each column by index; a short row or a malformed
		/// value throws, and dates are read in the current culture.
		/// </summary>
		public static PairBT Parse(string line)
		{
			string[] fields = line.Split('\t');
			return new PairBT
			{
				ID = int.Parse(fields[0]),
				PairStatus = (PairStatus)Enum.Parse(typeof(PairStatus), fields[1]),
				AccountID = fields[2],
				Side = (PositionSide)Enum.Parse(typeof(PositionSide), fields[3]),
				GridIndex = int.Parse(fields[4]),
				PairOffset = (PairOffset)Enum.Parse(typeof(PairOffset), fields[5]),
				OpenPairID = int.Parse(fields[6]),
				SpreadOnTrigger = double.Parse(fields[7]),
				SpreadOnSend = double.Parse(fields[8]),
				SpreadOnFill = double.Parse(fields[9]),
				SpreadOnAdjust = double.Parse(fields[10]),
				Lots = int.Parse(fields[11]),
				TPPoints = double.Parse(fields[12]),
				SetupTime = DateTime.ParseExact(fields[13], "yy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture)
			};
		}

		/// <summary>
		/// Sets the pair up for opening, with one Leg per contract whose quantity is LotsFactor
		/// times Lots; for example, LotsFactor 2 and Lots 3 give a leg of 6.
		/// </summary>
		public void SetOpenParam(int gridIndex, double spreadOnTrigger, int lots, double tpPoints, Contract firstLegContract)
		{
			PairOffset = PairOffset.Open;
			GridIndex = gridIndex;
			Lots = lots;
			TPPoints = tpPoints;
			SpreadOnTrigger = spreadOnTrigger;
			FirstLegContract = firstLegContract;
			Legs = new List<Leg>();
			Leg leg;
			foreach (Contract contract in Contracts)
			{
				leg = new Leg(contract, contract.LotsFactor * Lots, "");
				Legs.Add(leg);
			}
			//记录最晚一条行情成交作为后续检查行情推动撤单使用，
			LatestContract = Contracts.OrderByDescending(c => c.TickSequence).FirstOrDefault();
			if (LatestContract == null)
				LatestContract = Contracts[Contracts.Count - 1];
		}

		/// <summary>
		/// Copies lots, TP and grid from the open pair and marks that pair Closed at once, before
		/// this close pair has sent or filled.
		/// </summary>
		public void SetCloseParam(Pair openPair, Contract firstLegContract)
		{
			PairOffset = PairOffset.Close;

			OpenPair = openPair;

            OpenPairID = openPair.ID;
			TPPoints = openPair.TPPoints;
			Lots = openPair.Lots;
			GridIndex = openPair.GridIndex;

			openPair.PairStatus = PairStatus.Closed;

			if (Side == PositionSide.Long)
			{
				// A long close triggers TP ticks below the open pair's adjusted spread: with
				// SpreadOnAdjust 100, TPPoints 3 and SpreadTickSize 0.5 the trigger is 98.5; a
				// short close would trigger at 101.5.
				SpreadOnTrigger = openPair.SpreadOnAdjust - openPair.TPPoints * SpreadTickSize;
			}
			else
			{
				SpreadOnTrigger = openPair.SpreadOnAdjust + openPair.TPPoints * SpreadTickSize;
			}
			FirstLegContract = firstLegContract;
			Legs = new List<Leg>();
			Leg leg;
			foreach (Contract contract in Contracts)
			{
				leg = new Leg(contract, contract.LotsFactor * Lots, "");
				Legs.Add(leg);
			}
			//记录最晚一条行情成交作为后续检查行情推动撤单使用，
			LatestContract = Contracts.OrderByDescending(c => c.TickSequence).FirstOrDefault();
			if (LatestContract == null)
				LatestContract = Contracts[Contracts.Count - 1];
		}

		/// <summary>
		/// Sends only the leg whose contract is FirstLegContract; the other legs wait for
		/// OnOrderFilled.
		/// </summary>
		public override void Send()
		{
			TimeInForce tif;
			OrderSendType sendType;
			Order order;

			foreach (Leg leg in Legs)
			{
				if (FirstLegContract == leg.Contract)
				{
					// Called with the default Passive type, so only the SHFE daily-cancel rule can
					// give FOK here; an FOK result then makes the send Active.
					tif = GetTimeInForce(leg.Contract.Instrument);
					sendType = tif == TimeInForce.FOK ? OrderSendType.Active : OrderSendType.Passive;

                    order = GetNewOrder(leg, leg.Qty, sendType, 0, tif, "", AccountID);
                    order.ClientID = string.Format("{0:D2}A00", SubAccountID);

					// The shared global locker serializes order sends across every pair that uses
					// it.
					lock (HFStrategyBase.GlobalOrderSendLocker)
						order.Send();

					FirstLeg = leg;
				}
			}

			// Records the trigger spread as the send spread, not the spread live at send time;
			// DiffSetup is measured against this value.
			SpreadOnSend = SpreadOnTrigger;
		}

        /// <summary>
        /// Clamps the base price into the daily limit band carried by a MyTick quote. For example,
        /// a price of 5012 with an upper limit of 5010 becomes 5010, rounded to the tick size.
        /// Without a MyTick quote, the base price is kept.
        /// </summary>
        public override Order GetNewOrder(Leg leg, double qty, OrderSendType orderSendType, int extraSkipPoint = 0, TimeInForce timeInForce = TimeInForce.GTC, string text = "", string accountID = "")
        {
            Order order = base.GetNewOrder(leg, qty, orderSendType, extraSkipPoint, timeInForce, text, accountID);
            var reqPrice = order.Price;

            var contract = leg.Contract;
            var tick = contract.Instrument.Quote.Tick as MyTick;
            if (tick != null)
            {
                if (reqPrice > tick.UpperLimitPrice)
                    reqPrice = TickSizeRound(tick.UpperLimitPrice, contract.TickSize);
                if (reqPrice < tick.LowerLimitPrice)
                    reqPrice = TickSizeRound(tick.LowerLimitPrice, contract.TickSize);
            }
            order.Price = reqPrice;
			return order;
        }

        public override double GetSpreadBySendLeg(Leg sendLeg)
		{
			return base.GetSpreadBySendLeg(sendLeg) + SpreadOffset;
		}

		//SHFE 撤单次数超过上限后对新发的单都使用FOK
		private TimeInForce GetTimeInForce(Instrument instrument, OrderSendType orderSendType = OrderSendType.Passive)
		{
			// First rule: an SHFE order gets FOK when today's cancel count for its symbol exceeds
			// MAX_CANCEL_NUMBER_FOK, whatever the send type. Second rule: SHFE active sends get
			// FOK when IS_SEND_ACTIVE_BY_FOK is set.
			int dailyCancelTimes = 0;
			if (SharedData != null
                && SharedData.DailyCancelTimes.TryGetValue(instrument.Symbol, out dailyCancelTimes)
                && dailyCancelTimes > Param.MAX_CANCEL_NUMBER_FOK
                && instrument.Exchange == "SHFE")
            
			{
				return TimeInForce.FOK;
			}
			
			if (Param.IS_SEND_ACTIVE_BY_FOK
                && orderSendType == OrderSendType.Active 
                && instrument.Exchange == "SHFE")
				return TimeInForce.FOK;
            
			return TimeInForce.GTC;
		}

		/// <summary>
		/// Works only from NonWorking with a new, cancellable first-leg order. Setting Cancelling
		/// makes OnOrderCancelled wait until every leg order is cancelled before it emits the
		/// cancel. CancelReason is stored even when the cancel is refused.
		/// </summary>
		public override void CancelNew(string cancelReason = "")
		{
			CancelReason = cancelReason;
			if (PairStatus == PairStatus.NonWorking)
			{
				Leg firstLeg = GetLegByInstrument(FirstLegContract.Instrument);
				if (firstLeg.Order != null && firstLeg.Order.IsNew
					&& IsCTPOrderCancellable(firstLeg.Order))
				{
					PairStatus = PairStatus.Cancelling;
					Log(string.Format("CancelNew,OrderStatus={0}cancelReason={1}", firstLeg.Order.Status, cancelReason));

					// The timestamp is stored before Cancel, so IsCTPOrderCancellable throttles
					// any repeat cancel of the same order.
					firstLeg.Order.ExtraFields["LastCancelTime"] = Clock.Now;
					firstLeg.Order.Cancel();
                }
				else
					Log("无法CancelNew??? PairStatus=" + PairStatus);
			}
			else
				Log("无法CancelNew??? PairStatus=" + PairStatus);

		}

		/// <summary>
		/// Cancels each cancellable leg order but leaves the status at WorkingPartialSent, so
		/// OnOrderCancelled resends each of them at its remaining quantity. Filled orders are
		/// skipped, because the cancel check accepts only New or PartiallyFilled orders.
		/// </summary>
		public override void CancelWaitSetup()
		{
			if (PairStatus == PairStatus.WorkingPartialSent)
			{
				foreach (Leg leg in Legs)
				{
					if (leg.Order != null && IsCTPOrderCancellable(leg.Order))
					{
						Log(string.Format("CancelWaitSetup,LegType={0},OrderStatus={1}", leg.ContractType, leg.Order.Status));
						leg.Order.Text += "&Cancel=CancelWaitSetup";

						leg.Order.ExtraFields["LastCancelTime"] = Clock.Now;
						leg.Order.Cancel();
					}
				}
			}
			else
				Log("PairStatus=" + PairStatus + "???无法ResendWaitSetup");
		}

        private bool IsCTPOrderCancellable(Order order)
        {
            object lastCancelTime;
            bool isCancellable = false;

            if (order.Status == OrderStatus.New || order.Status == OrderStatus.PartiallyFilled)
            {
                // For DCE and CZCE orders under the named execution provider, an order ID without
                // "ordersysid=" is treated as not cancellable.
                if (Strategy.ExecutionProvider.Name == "MetaProvider"
                    && (order.Instrument.Exchange == "DCE" || order.Instrument.Exchange == "CZCE")
                    && !order.OrderID.Contains("ordersysid="))
                    return false;

                // Cancels on the same order are throttled to at most one every minCancelInterval
                // ms (200). An order with no recorded cancel time can be cancelled at once.
                if (order.ExtraFields.TryGetValue("LastCancelTime", out lastCancelTime))
                {
                    // Example: a last cancel at 10:00:00.100 and a now of 10:00:00.250 give 150
                    // ms, which is not over 200, so the result stays false.
                    var last = (DateTime)lastCancelTime;
                    if (Clock.Now - last > TimeSpan.FromMilliseconds(minCancelInterval))
                    {
                        isCancellable = true;
                    }
                }
                else
                {
                    isCancellable = true;
                }

            }

            return isCancellable;
        }

        private object lockOrderExecutionReport = new object();
        /// <summary>
        /// The lock makes fill, cancel and reject reports for this pair's legs run one at a time.
        /// Exceptions are printed and emitted, not rethrown.
        /// </summary>
        protected override void OnOrderExecutionReport(Order order, ExecutionReport report)
        {
            try
            {
                lock (lockOrderExecutionReport)
                {
                    if (report.Type == ExecutionReportType.New)
                    {
                        if (PairStatus == PairStatus.Sending)
                        {
                            PairStatus = PairStatus.NonWorking;
                            // The acknowledged first order is checked at once against the
                            // latest-ticking contract. The best-price cancel applies only if that
                            // contract is the first leg's.
                            TryCancelNewPair(LatestContract.Instrument);
                        }
                    }
                    else if (report.Type == ExecutionReportType.PartiallyFilled
                        || report.Type == ExecutionReportType.Filled)
                    {
                        OnOrderFilled(order, report);
                    }
                    else if (report.Type == ExecutionReportType.Cancelled)
                    {
                        OnOrderCancelled(order, report);
                    }
                    else if (report.Type == ExecutionReportType.Rejected)
                    {
                        OnOrderRejected(order, report);
                    }
                }
            }
            catch (Exception e)
            {
                Print("OnOrderExecutionReport Error: PairID=" + ID + ",Error:" + e);
                EmitErrorMsg("PairBT OnOrderExecutionReport Error: PairID=" + ID + ",Error:" + e, ErrorLevelType.Error);
            }
		}

		/// <summary>
		/// Updates the leg's average price. On a full fill, it unsubscribes that order and emits
		/// the pair fill if every leg is filled. Otherwise it moves to WorkingPartialSent and sends
		/// each leg with no order yet. A partial first-leg fill already sends hedge legs for their
		/// full leg quantity.
		/// </summary>
		private void OnOrderFilled(Order order, ExecutionReport report)
		{
			Leg l = GetLegByInstrument(order.Instrument);
			UpdateLegAvgPrice(l);

			//发送剩余的Leg单，如果自身Pair全部已经成交，退出
			if (report.Type == ExecutionReportType.Filled)
			{
				order.ExecutionReport -= OnOrderExecutionReport;

				bool isPairFilled = true;
				foreach (Leg leg in Legs)
				{
					if (leg.Order == null || !leg.Order.IsFilled)
					{
						isPairFilled = false;
						break;
					}
				}
				if (isPairFilled)
				{
					Log("EmitPairFilled");
					CalcBeforeEmitFilled();
					EmitPairFilled();
					return;
				}
			}

			if (PairStatus != PairStatus.WorkingPartialSent)
			{
				PairStatus = PairStatus.WorkingPartialSent;
			}
			OrderSendType sendType;
			foreach (Leg leg in Legs)
			{
				if (leg.Order == null)
				{
					Log(string.Format("OnOrderFilled 发HedgeLeg,Symbol={0}", leg.Contract.Symbol));
					sendType = Param.HEDGE_LEG_SENDTYPE;
					Order hedgeLegOrder = GetNewOrder(leg, leg.Qty, sendType, Param.HEDGE_LEG_EXTRA_SKIPPOINTS,
                        GetTimeInForce(leg.Contract.Instrument, sendType), "", AccountID);
					hedgeLegOrder.ClientID = string.Format("{0:D2}A00", SubAccountID);

                    Order workingOrder;
                    double newPrice;
                    // When a working order would be hit, the price moves to newPrice, and the
                    // order text keeps the old price and the matched order's time.
                    if (Strategy.TryMatchWorkingOrderBeforeSend(hedgeLegOrder, out workingOrder, out newPrice))
                    {
                        var debugInfo = String.Format("newOrder={0}|{1}|{2}->{3},workingOrder={4}|{5}|{6}",
                            hedgeLegOrder.Instrument.Symbol, hedgeLegOrder.Side, hedgeLegOrder.Price, newPrice,
                            workingOrder.Account, workingOrder.DateTime.ToString("HH:mm:ss"), workingOrder.Price);
                        // The counter is pre-incremented: with a limit of 3, the third match
                        // breaks the loop, so this leg and any later ones in the pass are not
                        // sent.
                        if (++selfFillFixPriceNum >= GTrader.TraderParam.MAX_CANCEL_NUMBER_PER_PAIR)
                        {
                            EmitErrorMsg("发单前改价格避免自成交次数超限,将不再发单,pairID=" + ID + "," + debugInfo, ErrorLevelType.Error);
                            break;
                        }
                        else
                        {
                            EmitErrorMsg("发单前改价格避免自成交," + debugInfo, ErrorLevelType.Debug);
                        }

                        hedgeLegOrder.Text += String.Format("&matchedOrderTime={0}&oldPrice={1}", workingOrder.DateTime.ToString("HH:mm:ss"), hedgeLegOrder.Price);
                        hedgeLegOrder.Price = newPrice;
                    }
                    lock (HFStrategyBase.GlobalOrderSendLocker)
                        hedgeLegOrder.Send();
                }
			}
		}

		/// <summary>
		/// Branches on status. NonWorking means the first leg was cancelled, so the pair is
		/// cancelled. WorkingPartialSent resends this leg. Cancelling emits only once every leg
		/// order is cancelled. Each cancel is then counted as active or passive.
		/// </summary>
		private void OnOrderCancelled(Order order, ExecutionReport report)
		{
			order.ExecutionReport -= OnOrderExecutionReport;

			Leg leg = GetLegByInstrument(order.Instrument);
			if (PairStatus == PairStatus.NonWorking)
			{
				Log("EmitPairCancelled,PairStatus=" + PairStatus);
				EmitPairCancelled();
			}
			else if (PairStatus == PairStatus.WorkingPartialSent)
			{
				OrderSendType sendType = OrderSendType.Active;
				// Signed price distance inside the best quote: a buy at 100 with bid 99 gives 1,
				// so it resends active; a buy at 100 with bid 101 gives -1, so the opposite book
				// size decides.
				double countAway2latestBBO = TickSizeRound(order.Side == OrderSide.Buy ? order.Price - order.Instrument.Quote.Bid : order.Instrument.Quote.Ask - order.Price,
					order.Instrument.TickSize);
				if (countAway2latestBBO >= 0)
				{
					sendType = OrderSendType.Active;
					Print($"CancelActive重发:{ID} {order.Instrument.Symbol} {order.Side} {order.Price} A:{order.Instrument.Quote.Ask} B:{order.Instrument.Quote.Bid} priceMove={countAway2latestBBO} Active重发");
				}
				else
				{
					int opQuoteSize = order.Side == OrderSide.Buy ? order.Instrument.Quote.AskSize : order.Instrument.Quote.BidSize;
					// When the order sits behind the market and the opposite side shows at least
					// OpQuoteSizeLimitOnResend lots, the resend rests passively; otherwise it
					// crosses.
					if (opQuoteSize >= leg.Contract.OpQuoteSizeLimitOnResend)
					{
						sendType = OrderSendType.Passive;
						Print($"CancelActive重发:{ID} {order.Instrument.Symbol} {order.Side} {order.Price} A:{order.Instrument.Quote.Ask} B:{order.Instrument.Quote.Bid} priceMove={countAway2latestBBO} opQuoteSize={opQuoteSize} Passive重发");
					}
					else
					{
						sendType = OrderSendType.Active;
						Print($"CancelActive重发:{ID} {order.Instrument.Symbol} {order.Side} {order.Price} A:{order.Instrument.Quote.Ask} B:{order.Instrument.Quote.Bid} priceMove={countAway2latestBBO} opQuoteSize={opQuoteSize} Active重发");
					}
				}


				//FOK单重发时按最新盘口计算额外跳点
				int extraSkipPoint = 0;
				if (order.TimeInForce == TimeInForce.FOK)
				{
					if (order.Side == OrderSide.Buy)
					{
						// Ticks from the order price to the ask, plus one, minus SkipPointActive,
						// with a floor of 1. Example: tick 1, buy at 100, ask 103 gives 4; with
						// SkipPointActive 2, the extra is 2.
						int extraLowerPrice = (int)Math.Round((order.Instrument.Quote.Ask - order.Price) / order.Instrument.TickSize) + 1;
						extraSkipPoint = extraLowerPrice > (int)leg.Contract.SkipPointActive ? extraLowerPrice - (int)leg.Contract.SkipPointActive : 1;
					}
					else
					{
						int extraUpperPrice = (int)Math.Round((order.Price - order.Instrument.Quote.Bid) / order.Instrument.TickSize) + 1;
						extraSkipPoint = extraUpperPrice > (int)leg.Contract.SkipPointActive ? extraUpperPrice - (int)leg.Contract.SkipPointActive : 1;
					}
					sendType = OrderSendType.Active;
				}
				if (extraSkipPoint > 0)
				{
					Print(string.Format("Pair{0},FOK单重发,{1}在原ActiveSkipPoint{2}基础上额外增加{3}", ID, leg.Symbol, leg.Contract.SkipPointActive, extraSkipPoint));
				}
				Log(string.Format("OnOrderCancelled 重发本Leg,Symbol={0},TIF={1},OrderSendType={2},extraSkipPoint={3},PairStatus={4}", order.Instrument.Symbol, order.TimeInForce, sendType, extraSkipPoint, PairStatus));
				// LeavesQty resends only the unfilled part. This path has no self-fill counter
				// limit, unlike the hedge path.
				Order newOrder = GetNewOrder(leg, order.LeavesQty, sendType, extraSkipPoint, GetTimeInForce(leg.Contract.Instrument, sendType), "Resend=true", AccountID);
				newOrder.ClientID = string.Format("{0:D2}A00", SubAccountID);

                Order wOrder;
                double newP;
                if (Strategy.TryMatchWorkingOrderBeforeSend(newOrder, out wOrder, out newP))
                {
                    EmitErrorMsg($"发单前改价格避免自成交,newOrder={newOrder.Instrument.Symbol}|{newOrder.Side}|{newOrder.Price}->{newP},workingOrder={wOrder.Account}|{wOrder.DateTime.ToString("HH:mm:ss")}|{wOrder.Price}",ErrorLevelType.Debug);

                    newOrder.Text += String.Format("&matchedOrderTime={0}&oldPrice={1}", wOrder.DateTime.ToString("HH:mm:ss"), newOrder.Price);
                    newOrder.Price = newP;
                }
					
				lock (HFStrategyBase.GlobalOrderSendLocker)
					newOrder.Send();
			}
			else if (PairStatus == PairStatus.Cancelling)
			{//发送行情导致撤单
				bool isPairCancelled = true;
				foreach (Leg l in Legs)
				{
					if (l.Order != null && !l.Order.IsCancelled)
					{
						isPairCancelled = false;
						break;
					}
				}

				if (isPairCancelled)
				{
					Log("EmitPairCancelled,PairStatus=" + PairStatus);
					EmitPairCancelled();
				}
			}
			else
				Log("OnCancelled PairStatus=" + PairStatus + " ???");

			// Reads the order text as key/value pairs; any SentType other than "Active", including
			// a missing one, counts as a passive cancel.
			var textColl = Utility.Url2Collection(order.Text);
			if (textColl["SentType"] == "Active")
				ActiveCancelNum += 1;
			else
				PassiveCancelNum += 1;
		}

		/// <summary>
		/// On rejection, unsubscribes the order and the quote handlers of all contracts, then marks
		/// the pair Error; other leg orders are left as they are.
		/// </summary>
		private void OnOrderRejected(Order order, ExecutionReport report)
		{
			order.ExecutionReport -= OnOrderExecutionReport;
			if (Contracts != null)
			{
				foreach (Contract contract in Contracts)
				{
					contract.Instrument.NewQuote -= Instrument_NewQuote;
				}
			}

			PairStatus = PairStatus.Error;
		}

		/// <summary>
		/// SpreadOnFill comes from the leg fills plus SpreadOffset, and SpreadOnAdjust starts from
		/// it before AdjustPairSpread. A positive DiffSetup means the fill beat the send spread: a
		/// short filled at 10.5 after sending at 10 gives +0.5. DiffTP needs OpenPair, which only
		/// close pairs have.
		/// </summary>
		public override void CalcBeforeEmitFilled(bool isCalcSpreadOnFill = true, bool isCalcSpreadOnAdjust = true, bool isCalcDiff = true)
		{
			if (isCalcSpreadOnFill)
			{
				if (Legs != null)
				{
					SpreadOnFill = GetSpreadOnFill() + SpreadOffset;
				}
			}
			if (isCalcSpreadOnAdjust)
			{
				SpreadOnAdjust = SpreadOnFill;
				AdjustPairSpread();
			}
			if (isCalcDiff)
			{
				if (Side == PositionSide.Short)
				{
					DiffSetup = SpreadOnFill - SpreadOnSend;
					if (PairOffset == PairOffset.Close)
					{
						DiffTP = SpreadOnFill - OpenPair.SpreadOnFill;
					}
				}
				else
				{
					DiffSetup = SpreadOnSend - SpreadOnFill;
					if (PairOffset == PairOffset.Close)
					{
						DiffTP = OpenPair.SpreadOnFill - SpreadOnFill;
					}
				}
			}
		}

		protected override void Instrument_NewQuote(object sender, Instrument.QuoteEventArgs args)
		{
			try
			{
				// In backtest only the cancel limit applies; live trading also needs a connected,
				// initialized, unsuspended, unheld account.
				if ((!Strategy.IsLiveMode || (Strategy.IsLiveMode && SharedData.IsTradeConnected && SharedData.IsInitialized && !SharedData.IsTradeSuspend && !SharedData.IsOrderHold))
                    && totalCancelNum < GTrader.TraderParam.MAX_CANCEL_NUMBER_PER_PAIR)
				{
					Instrument onQuoteInstrument = sender as Instrument;
					if (PairStatus == PairStatus.NonWorking)
					{
						if (TryCancelNewPair(onQuoteInstrument))
						{
                            totalCancelNum++;
						}
					}
					else if (PairStatus == PairStatus.WorkingPartialSent)
					{
						if (TryCancelWaitSetPair(onQuoteInstrument))
						{
                            totalCancelNum++;
						}
					}
                    // The outer limit check fails on later quotes, so this error is emitted once,
                    // on the quote whose cancel reaches the limit.
                    if (totalCancelNum >= GTrader.TraderParam.MAX_CANCEL_NUMBER_PER_PAIR)
                    {
                        EmitErrorMsg("单Pair撤单次数超限,将不再根据行情撤单,pairID=" + ID, ErrorLevelType.Error);
                    }
                }
			}
			catch (Exception e)
			{
				Print("Instrument_NewQuote Error " + e.Message + e.StackTrace);
			}
		}

		/// <summary>
		/// Two cancel tests for the unfilled first order. The spread test applies only while the
		/// order is within CANCELPAIR_SPREAD_NOTONBEST_OFFSET ticks of the best price. The
		/// best-price test applies only on first-leg quotes. The status stays NonWorking, so the
		/// cancel report leads to EmitPairCancelled. It returns true only when Cancel was issued.
		/// </summary>
		private bool TryCancelNewPair(Instrument onQuoteInstrument)
		{
			Leg firstLeg = GetLegByInstrument(FirstLegContract.Instrument);
			if (firstLeg.Order != null && firstLeg.Order.IsNew)
			{
				double newOffset = GetDistanceToBestPrice(firstLeg.Order);
				// Example: with tick size 0.5 and the setting at 2, the spread test runs only
				// while the order is at most 1.0 from the best price.
				if (newOffset <= firstLeg.Contract.TickSize * Param.CANCELPAIR_SPREAD_NOTONBEST_OFFSET)
				{
					double spread = TickSizeRound(GetSpreadBySendLeg(firstLeg), SpreadTickSize);
					// The spread is rounded to the spread tick and compared with the trigger; it
					// cancels once the gap exceeds CANCELPAIR_SPREAD_OFFSET spread ticks.
					bool isOutBid = CalcSpreadOffset(spread, SpreadOnTrigger) > this.SpreadTickSize * Param.CANCELPAIR_SPREAD_OFFSET;

					if (isOutBid)
					{//首腿单已经报出
                        if (!IsCTPOrderCancellable(firstLeg.Order))
                        {
                            return false;
                        }
                        firstLeg.Order.ExtraFields["LastCancelTime"] = Clock.Now;
                        Log("OnQuote CancelNew Symbol=" + firstLeg.Contract.Symbol + ",Reason=Spread,OrderStatus=" + firstLeg.Order.Status + ",SpreadByPassiveLeg=" + spread + ",SpreadOnTrigger=" + SpreadOnTrigger
							+ ",OffsetLimit=" + this.SpreadTickSize * Param.CANCELPAIR_SPREAD_OFFSET);
						firstLeg.Order.Text += "&Cancel=Spread";
						CancelReason = "Spread";
						firstLeg.Order.Cancel();
						return true;
					}
				}

				if (onQuoteInstrument == FirstLegContract.Instrument)
				{
					newOffset = GetDistanceToBestPrice(firstLeg.Order);
					bool isOut = newOffset > firstLeg.Contract.TickSize * Param.CANCELPAIR_ASKBID_OFFSET;
					if (isOut)
					{
                        if (!IsCTPOrderCancellable(firstLeg.Order))
                        {
                            return false;
                        }

                        firstLeg.Order.ExtraFields["LastCancelTime"] = Clock.Now;
                        Log("OnQuote CancelNew Symbol=" + firstLeg.Contract.Symbol + ",Reason=AskBid,OrderPrice=" + firstLeg.Order.Price + ",DistanceToBestQuote=" + newOffset
							+ ",OffsetLimit=" + firstLeg.Contract.TickSize * Param.CANCELPAIR_ASKBID_OFFSET);
						firstLeg.Order.Text += "&Cancel=AskBid";
						CancelReason = "AskBid";
						firstLeg.Order.Cancel();
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks only the leg of the quoted instrument, and cancels it when its order is more than
		/// CANCELACTIVEORDER_ASKBID_OFFSET ticks from the best price; OnOrderCancelled then resends
		/// it at the new quote.
		/// </summary>
		private bool TryCancelWaitSetPair(Instrument onQuoteInstrument)
		{
			Leg leg = GetLegByInstrument(onQuoteInstrument);
			if (leg.Order != null && IsCTPOrderCancellable(leg.Order))
			{
				string reason = "";
				double newOffset = GetDistanceToBestPrice(leg.Order);
				bool isBeOut = newOffset > leg.Contract.TickSize * Param.CANCELACTIVEORDER_ASKBID_OFFSET;
				if (isBeOut)
				{
					reason = reason + "NotOnBest:" + leg.Order.Side + " " + leg.Order.Price + " A" + leg.Order.Instrument.Quote.Ask + " B" + leg.Order.Instrument.Quote.Bid;
				}

				if (isBeOut)
				{//被动挂单已经被价格推出
                    Log("OnQuote CancelWaitSetup Reason=" + reason + ",LegType=" + leg.ContractType + ",OrderStatus=" + leg.Order.Status
						+ ",OrderPrice=" + leg.Order.Price + ",DistanceToBestQuote" + newOffset + ",Offset=" + leg.Contract.TickSize * Param.CANCELPAIR_ASKBID_OFFSET);
					leg.Order.Text += "&Cancel=" + reason;

					leg.Order.ExtraFields["LastCancelTime"] = Clock.Now;
					leg.Order.Cancel();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Prefixes a millisecond timestamp. The message is kept in Logs when ENABLE_PAIR_LOG is
		/// set and printed when PRINT_PAIR_LOG is set. Errors are printed, not thrown.
		/// </summary>
		protected override void Log(string msg, string type = "")
		{
			try
			{
				msg = Clock.Now.ToString("HH:mm:ss.fff") + " " + msg;

				if (Param.ENABLE_PAIR_LOG)
					Logs.Add(msg);

				if (Param.PRINT_PAIR_LOG)
					Print("Pair[" + ID + "] " + PairType + " " + Symbol + " " + type + " " + msg);
			}
			catch (Exception e)
			{
				Print("Pair[" + ID + "] " + type + " Log Error:" + e.Message);
			}
		}

        /// <summary>
        /// Prefixes the clock time, strategy name and account, then writes to the console.
        /// </summary>
        public override void Print(string msg)
        {
            msg = String.Format("{0} {1}:[{2}]{3}", Clock.Now, Strategy.StrategyName, AccountID, msg);
            Console.WriteLine(msg);
        }
    }
}
