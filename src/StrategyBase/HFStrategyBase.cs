using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using OpenQuant.API;

namespace DrameTro.OQ.StrategyBase
{
    /// <summary>
    /// Base of the strategies that trade pairs: the run mode, the strategy's state flags, and the
    /// working orders of all strategies, used to avoid trading against one's own orders.
    /// </summary>
    public class HFStrategyBase : Strategy
    {
        /// <summary>
        /// Order sends from all pairs and strategies are serialised through this lock.
        /// </summary>
        public static readonly object GlobalOrderSendLocker = new object();

        /// <summary>
        /// The working orders of all strategies (and accounts) by side, with the time they were
        /// last updated.
        /// </summary>
        public static ConcurrentDictionary<Order, DateTime> WorkingBuyOrderDic = new ConcurrentDictionary<Order, DateTime>();
        public static ConcurrentDictionary<Order, DateTime> WorkingSellOrderDic = new ConcurrentDictionary<Order, DateTime>();

        public string StrategyName { get; private set; }

        public bool IsSimMode
        {
            get { return Mode == StrategyMode.Simulation; }
        }

        public bool IsPaperMode
        {
            get { return Mode == StrategyMode.Paper; }
        }

        public bool IsLiveMode
        {
            get { return Mode == StrategyMode.Live; }
        }

        public bool IsTradeDisable { get; set; }

        /// <summary>
        /// Set when an order is rejected; blocks trading until cleared.
        /// </summary>
        public bool IsOrderRejected { get; set; }

        public TradingTimeStatus TradingTimeStatus { get; set; }

        public void InitializeStrategies(string strategyName)
        {
            StrategyName = strategyName;
        }

        #region 工作中的订单

        private static bool IsWorking(Order order)
        {
            return order.Status == OrderStatus.PendingNew || order.Status == OrderStatus.New
                || order.Status == OrderStatus.PartiallyFilled || order.Status == OrderStatus.PendingCancel;
        }

        /// <summary>
        /// Keeps a working order (pending, new, partially filled, or waiting for its cancel) in
        /// the dictionary of its side; removes it once it is done.
        /// </summary>
        public void UpdateWorkingOrderDic(Order order)
        {
            ConcurrentDictionary<Order, DateTime> dic = order.Side == OrderSide.Buy ? WorkingBuyOrderDic : WorkingSellOrderDic;
            if (IsWorking(order))
            {
                dic[order] = Clock.Now;
            }
            else
            {
                DateTime time;
                dic.TryRemove(order, out time);
            }
        }

        public void ClearWorkingOrderDic()
        {
            WorkingBuyOrderDic.Clear();
            WorkingSellOrderDic.Clear();
        }

        /// <summary>
        /// Checks a limit order about to be sent against the working orders of the opposite side
        /// in the same instrument, of any account and strategy (a self-trade is counted across the
        /// accounts one trades): a buy at or above a working sell's price, or a sell at or below a
        /// working buy's price, would trade against it. Returns true with the nearest such order
        /// (the lowest sell, or the highest buy) and the price one tick away from it (below that
        /// sell, above that buy), which avoids every one of them; false when none.
        /// </summary>
        public bool TryMatchWorkingOrderBeforeSend(Order newOrder, out Order workingOrder, out double newPrice)
        {
            workingOrder = null;
            newPrice = newOrder.Price;
            if (newOrder.Type != OrderType.Limit)
                return false;

            double tickSize = newOrder.Instrument.TickSize;
            double tolerance = tickSize / 1000;
            string symbol = newOrder.Instrument.Symbol;

            if (newOrder.Side == OrderSide.Buy)
            {
                workingOrder = WorkingSellOrderDic.Keys
                    .Where(o => o != newOrder && o.Instrument.Symbol == symbol && IsWorking(o)
                        && o.Price <= newOrder.Price + tolerance)
                    .OrderBy(o => o.Price)
                    .FirstOrDefault();
                if (workingOrder == null)
                    return false;
                newPrice = RoundToTick(workingOrder.Price - tickSize, tickSize);
            }
            else
            {
                workingOrder = WorkingBuyOrderDic.Keys
                    .Where(o => o != newOrder && o.Instrument.Symbol == symbol && IsWorking(o)
                        && o.Price >= newOrder.Price - tolerance)
                    .OrderByDescending(o => o.Price)
                    .FirstOrDefault();
                if (workingOrder == null)
                    return false;
                newPrice = RoundToTick(workingOrder.Price + tickSize, tickSize);
            }
            return true;
        }

        private static double RoundToTick(double price, double tickSize)
        {
            return Math.Round(Math.Round(price / tickSize) * tickSize, 8);
        }

        #endregion

        /// <summary>
        /// A limit order of this strategy (not sent yet).
        /// </summary>
        public Order GetNewOrder(Instrument instrument, OrderSide side, double qty, double price, OrderOffsetType offset, string account, string text)
        {
            Order order = new Order(this, instrument, OrderType.Limit, side, qty, price, text);
            order.Account = account;
            order.Offset = offset;
            return order;
        }
    }
}
