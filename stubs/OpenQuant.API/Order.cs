// Stand-in of the OpenQuant platform's API (OpenQuant.API.dll), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace OpenQuant.API
{
    public delegate void ExecutionReportEventHandler(Order order, ExecutionReport report);

    public class Order
    {
        private static int lastID;
        private readonly Strategy strategy;
        private readonly List<ExecutionReport> executionReports = new List<ExecutionReport>();

        public Order(Strategy strategy, Instrument instrument, OrderType type, OrderSide side, double qty, double price, string text)
        {
            this.strategy = strategy;
            Instrument = instrument;
            Type = type;
            Side = side;
            Qty = qty;
            LeavesQty = qty;
            Price = price;
            Text = text;
            Status = OrderStatus.PendingNew;
            OrderID = Interlocked.Increment(ref lastID).ToString();
        }

        /// <summary>Raised for every execution report applied to the order.</summary>
        public event ExecutionReportEventHandler ExecutionReport;

        /// <summary>A unique id; the execution provider may extend it (e.g. with the exchange's order id).</summary>
        public string OrderID { get; set; }
        public DateTime DateTime { get; private set; }
        public Instrument Instrument { get; private set; }
        public OrderType Type { get; private set; }
        public OrderSide Side { get; private set; }
        public double Qty { get; private set; }
        public double Price { get; set; }
        public string Text { get; set; }
        public string Account { get; set; }
        public string ClientID { get; set; }
        public OrderOffsetType Offset { get; set; }
        public TimeInForce TimeInForce { get; set; }
        public Dictionary<string, object> ExtraFields { get; } = new Dictionary<string, object>();

        public OrderStatus Status { get; private set; }
        public double CumQty { get; private set; }
        public double LeavesQty { get; private set; }
        public double AvgPrice { get; private set; }
        public double LastQty { get; private set; }
        public double LastPrice { get; private set; }

        public IEnumerable<ExecutionReport> ExecutionReports
        {
            get { return executionReports; }
        }

        public bool IsNew
        {
            get { return Status == OrderStatus.New; }
        }

        public bool IsFilled
        {
            get { return Status == OrderStatus.Filled; }
        }

        public bool IsCancelled
        {
            get { return Status == OrderStatus.Cancelled; }
        }

        public bool IsDone
        {
            get { return Status == OrderStatus.Filled || Status == OrderStatus.Cancelled || Status == OrderStatus.Rejected; }
        }

        public void Send()
        {
            DateTime = Clock.Now;
            strategy.Orders.Add(this);
            strategy.ExecutionProvider.Send(this);
        }

        public void Cancel()
        {
            strategy.ExecutionProvider.Cancel(this);
        }

        /// <summary>
        /// Host (the execution provider): applies a report, raises ExecutionReport, then calls the
        /// owning strategy's order callback.
        /// </summary>
        public void OnExecutionReport(ExecutionReport report)
        {
            Status = report.OrderStatus;
            CumQty = report.CumQty;
            LeavesQty = report.LeavesQty;
            AvgPrice = report.AvgPrice;
            LastQty = report.LastQty;
            LastPrice = report.LastPrice;
            executionReports.Add(report);
            ExecutionReport?.Invoke(this, report);
            switch (report.Type)
            {
                case ExecutionReportType.New:
                    strategy.OnNewOrder(this);
                    break;
                case ExecutionReportType.PartiallyFilled:
                    strategy.OnOrderPartiallyFilled(this);
                    break;
                case ExecutionReportType.Filled:
                    strategy.OnOrderFilled(this);
                    strategy.OnOrderDone(this);
                    break;
                case ExecutionReportType.Cancelled:
                    strategy.OnOrderCancelled(this);
                    strategy.OnOrderDone(this);
                    break;
                case ExecutionReportType.Rejected:
                    strategy.OnOrderRejected(this);
                    strategy.OnOrderDone(this);
                    break;
            }
        }
    }

    public class OrderList : IEnumerable<Order>
    {
        private readonly List<Order> list = new List<Order>();

        public int Count
        {
            get { return list.Count; }
        }

        public void Add(Order order)
        {
            list.Add(order);
        }

        public IEnumerator<Order> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ExecutionReport
    {
        // The provider's raw report line; GeneralTrader reads it by reflection and skips reports
        // where it is null.
        private readonly string message;

        public ExecutionReport(DateTime dateTime, ExecutionReportType type, OrderStatus orderStatus, double qty, double cumQty, double leavesQty, double lastQty, double lastPrice, double avgPrice, string text)
        {
            DateTime = dateTime;
            Type = type;
            OrderStatus = orderStatus;
            Qty = qty;
            CumQty = cumQty;
            LeavesQty = leavesQty;
            LastQty = lastQty;
            LastPrice = lastPrice;
            AvgPrice = avgPrice;
            Text = text;
            message = string.Join(",", new object[] { dateTime.ToString("yyyyMMdd HH:mm:ss.fff"), type, orderStatus, qty, cumQty, leavesQty, lastQty, lastPrice, avgPrice, text });
        }

        public DateTime DateTime { get; private set; }
        public ExecutionReportType Type { get; private set; }
        public OrderStatus OrderStatus { get; private set; }
        public double Qty { get; private set; }
        public double CumQty { get; private set; }
        public double LeavesQty { get; private set; }
        public double LastQty { get; private set; }
        public double LastPrice { get; private set; }
        public double AvgPrice { get; private set; }
        public string Text { get; private set; }
    }
}
