using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using OpenQuant.API;

namespace DrameTro.OQ.Pairs
{
    /// <summary>
    /// One instrument of the spread with its weight in the formula (Direction, SpreadFactor),
    /// its lot ratio (LotsFactor), its order pricing (skip points) and the working orders per
    /// side and price.
    /// </summary>
    public class Contract
    {
        // Working orders (New, PartiallyFilled, pending) by OrderID.
        private readonly Dictionary<string, Order> orderDic = new Dictionary<string, Order>();

        public Contract()
        {
            SpreadFactor = 1;
            LotsFactor = 1;
            SkipPointPassive = 0;
            SkipPointActive = 1;
            OpQuoteSizeLimitOnResend = 5;
        }

        public Contract(Instrument instrument, int direction, ContractType contractType, int lotsFactor)
            : this()
        {
            Instrument = instrument;
            Symbol = instrument.Symbol;
            Exchange = instrument.Exchange;
            TickSize = instrument.TickSize;
            Direction = direction;
            ContractType = contractType;
            LotsFactor = lotsFactor;
        }

        [XmlIgnore]
        public Instrument Instrument { get; set; }

        public string Symbol { get; set; }

        public string Exchange { get; set; }

        /// <summary>The leading letters of the symbol, e.g. "rb" for rb1905.</summary>
        public string Product
        {
            get { return new string((Symbol ?? "").TakeWhile(char.IsLetter).ToArray()); }
        }

        public double TickSize { get; set; }

        /// <summary>The instrument's last quote.</summary>
        [XmlIgnore]
        public Quote Quote
        {
            get { return Instrument.Quote; }
        }

        /// <summary>1 or -1: the sign of this leg in the spread.</summary>
        public int Direction { get; set; }

        public ContractType ContractType { get; set; }

        public double SpreadFactor { get; set; }

        public int LotsFactor { get; set; }

        /// <summary>Ticks a passive order is placed inside its own side of the book.</summary>
        public double SkipPointPassive { get; set; }

        /// <summary>Ticks an active order is placed beyond the opposite side of the book.</summary>
        public double SkipPointActive { get; set; }

        /// <summary>A cancelled leg is resent passively only when the opposite side shows at least this size.</summary>
        public int OpQuoteSizeLimitOnResend { get; set; }

        /// <summary>Order in which the contracts last ticked; the highest is the latest.</summary>
        public int TickSequence { get; set; }

        public double Cost { get; set; }

        public double LongAvgPrice { get; set; }

        public int LongQty { get; set; }

        public double ShortAvgPrice { get; set; }

        public int ShortQty { get; set; }

        public double PnL { get; set; }

        public double TPPnL { get; set; }

        public double PositionPnL { get; set; }

        public DateTime PnLStartTime { get; set; }

        /// <summary>Copies the settable parameters (not the instrument, state or PnL).</summary>
        public void CopyValueFrom(Contract source)
        {
            Direction = source.Direction;
            ContractType = source.ContractType;
            SpreadFactor = source.SpreadFactor;
            LotsFactor = source.LotsFactor;
            SkipPointPassive = source.SkipPointPassive;
            SkipPointActive = source.SkipPointActive;
            OpQuoteSizeLimitOnResend = source.OpQuoteSizeLimitOnResend;
        }

        /// <summary>Keeps a working order in the dictionary and drops it once it is done.</summary>
        public void UpdateOrderDic(Order order)
        {
            lock (orderDic)
            {
                if (order.IsDone)
                    orderDic.Remove(order.OrderID);
                else
                    orderDic[order.OrderID] = order;
            }
        }

        /// <summary>
        /// True when the lots still working on this side at this price, plus qty, stay within
        /// limit.
        /// </summary>
        public bool IsOrderDicOK(OrderSide side, double price, int qty, int limit)
        {
            double lots;
            lock (orderDic)
            {
                lots = orderDic.Values.Where(o => o.Side == side && Math.Abs(o.Price - price) < TickSize / 2).Sum(o => o.LeavesQty);
            }
            return lots + qty <= limit;
        }

        public void ClearOrderDic()
        {
            lock (orderDic)
            {
                orderDic.Clear();
            }
        }

        /// <summary>One line per side and price: working lots and number of orders.</summary>
        public string OrderDicToString()
        {
            StringBuilder builder = new StringBuilder();
            lock (orderDic)
            {
                var groups = orderDic.Values.GroupBy(o => new { o.Side, o.Price }).OrderBy(g => g.Key.Side).ThenByDescending(g => g.Key.Price);
                foreach (var group in groups)
                {
                    builder.AppendLine(string.Format("{0} {1}: {2} lots, {3} orders", group.Key.Side, group.Key.Price, group.Sum(o => o.LeavesQty), group.Count()));
                }
            }
            return builder.ToString();
        }

        public string TitleToString()
        {
            return string.Join("\t", new string[] { "Symbol", "Exchange", "Direction", "SpreadFactor", "LotsFactor", "SkipPassive", "SkipActive", "TickSeq", "LongQty", "ShortQty", "PnL" });
        }

        public override string ToString()
        {
            return string.Join("\t", new object[] { Symbol, Exchange, Direction, SpreadFactor, LotsFactor, SkipPointPassive, SkipPointActive, TickSequence, LongQty, ShortQty, PnL.ToString("N2") });
        }
    }
}
