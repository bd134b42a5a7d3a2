// Stand-in of the OpenQuant platform (host), written for this project: the simulated broker.
using System;
using System.Collections.Generic;
using System.Linq;
using DrameTro.OQ.Share;
using OpenQuant.API;
using OpenQuant.API.Plugins;

namespace OpenQuant
{
    /// <summary>
    /// Fills limit orders when a quote crosses them, at the limit price, and keeps each account's
    /// positions and funds in SharedData. Reports are queued; the host delivers them with
    /// Deliver() once the current strategy call has returned, never inside Send or Cancel.
    /// </summary>
    public class SimulatedExecutionProvider : ExecutionProvider
    {
        private readonly object locker = new object();
        private readonly List<Order> workingOrders = new List<Order>();
        private readonly Queue<KeyValuePair<Order, ExecutionReport>> reports = new Queue<KeyValuePair<Order, ExecutionReport>>();

        public SimulatedExecutionProvider()
        {
            Name = "SimulatedExecutionProvider";
            IsConnected = true;
        }

        public override void Send(Order order)
        {
            lock (locker)
            {
                // Accepted at once: the order carries the exchange's id, as a CTP provider's do.
                order.OrderID += "&ordersysid=" + order.OrderID;
                Enqueue(order, ExecutionReportType.New, OrderStatus.New, 0, "New");
                AddPending(order, 1);
                Quote quote = order.Instrument.Quote;
                if (quote != null && (order.Type == OrderType.Market || IsCrossed(order, quote)))
                {
                    Fill(order, order.Type == OrderType.Market ? (order.Side == OrderSide.Buy ? quote.Ask : quote.Bid) : order.Price);
                }
                else if (order.TimeInForce == TimeInForce.FOK)
                {
                    AddPending(order, -1);
                    Enqueue(order, ExecutionReportType.Cancelled, OrderStatus.Cancelled, 0, "FOK not filled");
                }
                else
                {
                    workingOrders.Add(order);
                }
            }
        }

        public override void Cancel(Order order)
        {
            lock (locker)
            {
                if (workingOrders.Remove(order))
                {
                    AddPending(order, -1);
                    Enqueue(order, ExecutionReportType.Cancelled, OrderStatus.Cancelled, 0, "Cancelled");
                }
            }
        }

        /// <summary>Host: a new quote of this instrument; fills the working orders it crosses.</summary>
        public void OnQuote(Instrument instrument, Quote quote)
        {
            lock (locker)
            {
                foreach (Order order in workingOrders.Where(o => o.Instrument == instrument && IsCrossed(o, quote)).ToList())
                {
                    workingOrders.Remove(order);
                    Fill(order, order.Price);
                }
            }
        }

        /// <summary>Host: delivers the queued reports, including those raised while delivering.</summary>
        public void Deliver()
        {
            while (true)
            {
                KeyValuePair<Order, ExecutionReport> item;
                lock (locker)
                {
                    if (reports.Count == 0)
                        return;
                    item = reports.Dequeue();
                }
                try
                {
                    item.Key.OnExecutionReport(item.Value);
                }
                catch (Exception e)
                {
                    Console.WriteLine("OpenQuant: error in the order callbacks of " + item.Key.Text + ": " + e);
                }
            }
        }

        private static bool IsCrossed(Order order, Quote quote)
        {
            return order.Side == OrderSide.Buy ? quote.Ask > 0 && quote.Ask <= order.Price : quote.Bid > 0 && quote.Bid >= order.Price;
        }

        private void Enqueue(Order order, ExecutionReportType type, OrderStatus status, double price, string text)
        {
            bool isFilled = type == ExecutionReportType.Filled;
            ExecutionReport report = new ExecutionReport(Clock.Now, type, status, order.Qty, isFilled ? order.Qty : 0,
                isFilled ? 0 : order.Qty - order.CumQty, isFilled ? order.Qty : 0, price, price, text);
            reports.Enqueue(new KeyValuePair<Order, ExecutionReport>(order, report));
        }

        /// <summary>Fills the whole order and books it into its account's positions and funds.</summary>
        private void Fill(Order order, double price)
        {
            AddPending(order, -1);
            Enqueue(order, ExecutionReportType.Filled, OrderStatus.Filled, price, "Filled");
            SharedData account = GetAccount(order);
            if (account == null)
                return;
            InstrumentPosition pos = GetPosition(account, order.Instrument.Symbol);
            double qty = order.Qty;
            bool isBuy = order.Side == OrderSide.Buy;
            if (order.Offset == OrderOffsetType.Close || order.Offset == OrderOffsetType.CloseToday)
            {
                // A buy closes short lots, a sell long lots; Close takes yesterday's lots first.
                double today = isBuy ? pos.TodayShort : pos.TodayLong;
                double total = (isBuy ? pos.Short : pos.Long) - qty;
                double newToday = order.Offset == OrderOffsetType.CloseToday ? today - qty : Math.Min(today, total);
                if (isBuy) { pos.Short = total; pos.TodayShort = newToday; }
                else { pos.Long = total; pos.TodayLong = newToday; }
            }
            else if (isBuy)
            {
                pos.Long += qty;
                pos.TodayLong += qty;
            }
            else
            {
                pos.Short += qty;
                pos.TodayShort += qty;
            }

            // Available = Balance less the margin of the open lots at their last price.
            double margin = 0;
            foreach (InstrumentPosition p in account.InstrumentPositions.Values)
            {
                Instrument inst = InstrumentManager.Instruments[p.Symbol];
                if (inst == null)
                    continue;
                double last = inst.Trade != null ? inst.Trade.Price : price;
                margin += (p.Long + p.Short) * last * inst.Factor * inst.Margin;
            }
            account.TradingAccount.Available = account.TradingAccount.Balance - margin;
        }

        /// <summary>Counts (sign 1) or releases (sign -1) the lots of a working close order.</summary>
        private void AddPending(Order order, int sign)
        {
            if (order.Offset != OrderOffsetType.Close && order.Offset != OrderOffsetType.CloseToday)
                return;
            SharedData account = GetAccount(order);
            if (account == null)
                return;
            InstrumentPosition pos = GetPosition(account, order.Instrument.Symbol);
            double qty = sign * order.Qty;
            bool isToday = order.Offset == OrderOffsetType.CloseToday;
            if (order.Side == OrderSide.Buy)
            {
                pos.CloseShortPending += qty;
                if (isToday) pos.CloseTodayShortPending += qty;
            }
            else
            {
                pos.CloseLongPending += qty;
                if (isToday) pos.CloseTodayLongPending += qty;
            }
        }

        private static SharedData GetAccount(Order order)
        {
            return SharedData.GetAllSharedData().FirstOrDefault(d => d.AccountID == order.Account);
        }

        private static InstrumentPosition GetPosition(SharedData account, string symbol)
        {
            InstrumentPosition pos;
            string key = symbol + "-Speculation";
            if (!account.InstrumentPositions.TryGetValue(key, out pos))
            {
                pos = new InstrumentPosition { Symbol = symbol };
                account.InstrumentPositions.Add(key, pos);
            }
            return pos;
        }
    }
}
