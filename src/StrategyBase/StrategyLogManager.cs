using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using OpenQuant.API;

namespace DrameTro.OQ.StrategyBase
{
    /// <summary>
    /// One order in a strategy log, with the fields and text of the pair it belongs to.
    /// </summary>
    public class OrderLog
    {
        public OrderLog(Order order, string lookup)
        {
            Order = order;
            Lookup = lookup;
            Fields = new Dictionary<string, object>();
            Text = "";
        }

        public Order Order { get; private set; }

        /// <summary>
        /// The key that ties the order to its pair, e.g. "{account}_{pairID}".
        /// </summary>
        public string Lookup { get; private set; }

        public Dictionary<string, object> Fields { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// Collects a day of a strategy's data (instruments, quotes, trades, spread ticks, orders) and
    /// writes it as one plain text .slog file: one tab-separated section per kind and series,
    /// each headed by a line "[Section name]" and a line of column names.
    /// </summary>
    public class StrategyLogManager
    {
        private class InstrumentEntry
        {
            public string Symbol;
            public string Exchange;
            public double TickSize;
            public double Factor;
            public string PriceFormat;
        }

        private class TickEntry
        {
            public string Symbol;
            public List<DateTime> DateTimes = new List<DateTime>();
            public List<double> BuyValues = new List<double>();
            public List<double> SellValues = new List<double>();
        }

        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private readonly List<InstrumentEntry> instruments = new List<InstrumentEntry>();
        private readonly List<KeyValuePair<string, List<Quote>>> quotes = new List<KeyValuePair<string, List<Quote>>>();
        private readonly List<KeyValuePair<string, List<Trade>>> trades = new List<KeyValuePair<string, List<Trade>>>();
        private readonly List<TickEntry> ticks = new List<TickEntry>();
        private readonly List<OrderLog> orders = new List<OrderLog>();

        public StrategyLogManager()
        {
        }

        public void AddInstrument(Instrument instrument)
        {
            InstrumentEntry entry = new InstrumentEntry();
            entry.Symbol = instrument.Symbol;
            entry.Exchange = instrument.Exchange;
            entry.TickSize = instrument.TickSize;
            entry.Factor = instrument.Factor;
            entry.PriceFormat = instrument.PriceFormat;
            instruments.Add(entry);
        }

        /// <summary>
        /// A series that is not a traded instrument, e.g. ("Spread", its tick size).
        /// </summary>
        public void AddInstrument(string symbol, double tickSize)
        {
            InstrumentEntry entry = new InstrumentEntry();
            entry.Symbol = symbol;
            entry.TickSize = tickSize;
            instruments.Add(entry);
        }

        /// <summary>
        /// Takes the quotes of the series as they are now (every caller passes isAll true).
        /// </summary>
        public void AddQuotes(string symbol, QuoteSeries quoteSeries, bool isAll)
        {
            List<Quote> list = GetOrAdd(quotes, symbol);
            for (int i = 0; i < quoteSeries.Count; i++)
                list.Add(quoteSeries[i]);
        }

        /// <summary>
        /// Takes the trades of the series as they are now.
        /// </summary>
        public void AddTrades(string symbol, TradeSeries tradeSeries, bool isAll)
        {
            List<Trade> list = GetOrAdd(trades, symbol);
            for (int i = 0; i < tradeSeries.Count; i++)
                list.Add(tradeSeries[i]);
        }

        /// <summary>
        /// Takes two series recorded together, point by point (e.g. the buy and sell spread), as
        /// the ticks of one symbol; the time is the buy series'.
        /// </summary>
        public void AddTicks(string symbol, TimeSeries buySeries, TimeSeries sellSeries, bool isAll)
        {
            TickEntry entry = ticks.FirstOrDefault(t => t.Symbol == symbol);
            if (entry == null)
            {
                entry = new TickEntry();
                entry.Symbol = symbol;
                ticks.Add(entry);
            }
            int count = Math.Min(buySeries.Count, sellSeries.Count);
            for (int i = 0; i < count; i++)
            {
                entry.DateTimes.Add(buySeries.GetDateTime(i));
                entry.BuyValues.Add(GetValue(buySeries, i));
                entry.SellValues.Add(GetValue(sellSeries, i));
            }
        }

        public OrderLog AddOrder(Order order, string lookup)
        {
            OrderLog orderLog = new OrderLog(order, lookup);
            orders.Add(orderLog);
            return orderLog;
        }

        /// <summary>
        /// Writes everything collected to the file (replacing it), UTF-8.
        /// </summary>
        public void WriteLogFile(string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName, false, new UTF8Encoding(false)))
            {
                writer.WriteLine("# Strategy log written " + DateTime.Now.ToString(TimeFormat, Invariant));

                writer.WriteLine();
                writer.WriteLine("[Instruments]");
                writer.WriteLine("Symbol\tExchange\tTickSize\tFactor\tPriceFormat");
                foreach (InstrumentEntry instrument in instruments)
                {
                    writer.WriteLine(Join(instrument.Symbol, instrument.Exchange, instrument.TickSize, instrument.Factor, instrument.PriceFormat));
                }

                foreach (KeyValuePair<string, List<Quote>> pair in quotes)
                {
                    writer.WriteLine();
                    writer.WriteLine("[Quotes " + pair.Key + "]");
                    writer.WriteLine("DateTime\tBid\tBidSize\tAsk\tAskSize");
                    foreach (Quote q in pair.Value)
                    {
                        writer.WriteLine(Join(q.DateTime, q.Bid, q.BidSize, q.Ask, q.AskSize));
                    }
                }

                foreach (KeyValuePair<string, List<Trade>> pair in trades)
                {
                    writer.WriteLine();
                    writer.WriteLine("[Trades " + pair.Key + "]");
                    writer.WriteLine("DateTime\tPrice\tSize");
                    foreach (Trade t in pair.Value)
                    {
                        writer.WriteLine(Join(t.DateTime, t.Price, t.Size));
                    }
                }

                foreach (TickEntry entry in ticks)
                {
                    writer.WriteLine();
                    writer.WriteLine("[Ticks " + entry.Symbol + "]");
                    writer.WriteLine("DateTime\tBuy\tSell");
                    for (int i = 0; i < entry.DateTimes.Count; i++)
                    {
                        writer.WriteLine(Join(entry.DateTimes[i], entry.BuyValues[i], entry.SellValues[i]));
                    }
                }

                writer.WriteLine();
                writer.WriteLine("[Orders]");
                writer.WriteLine("Lookup\tOrderID\tDateTime\tAccount\tSymbol\tSide\tType\tPrice\tQty\tCumQty\tAvgPrice\tStatus\tText");
                foreach (OrderLog log in orders)
                {
                    Order o = log.Order;
                    writer.WriteLine(Join(log.Lookup, o.OrderID, o.DateTime, o.Account, o.Instrument.Symbol, o.Side, o.Type,
                        o.Price, o.Qty, o.CumQty, o.AvgPrice, o.Status, o.Text));
                }

                // The pair fields and text, once per lookup (the orders of one pair share them).
                writer.WriteLine();
                writer.WriteLine("[OrderPairs]");
                HashSet<string> written = new HashSet<string>();
                foreach (OrderLog log in orders)
                {
                    if ((log.Fields == null || log.Fields.Count == 0) && string.IsNullOrEmpty(log.Text))
                        continue;
                    if (!written.Add(log.Lookup))
                        continue;
                    writer.WriteLine("Lookup=" + log.Lookup);
                    if (log.Fields != null)
                    {
                        foreach (KeyValuePair<string, object> field in log.Fields)
                        {
                            writer.WriteLine("  " + field.Key + "=" + Format(field.Value));
                        }
                    }
                    if (!string.IsNullOrEmpty(log.Text))
                    {
                        foreach (string line in log.Text.Replace("\r\n", "\n").Split('\n'))
                        {
                            writer.WriteLine("  > " + line);
                        }
                    }
                }
            }
        }

        private static List<T> GetOrAdd<T>(List<KeyValuePair<string, List<T>>> lists, string symbol)
        {
            foreach (KeyValuePair<string, List<T>> pair in lists)
            {
                if (pair.Key == symbol)
                    return pair.Value;
            }
            List<T> list = new List<T>();
            lists.Add(new KeyValuePair<string, List<T>>(symbol, list));
            return list;
        }

        /// <summary>
        /// TimeSeries has no value indexer in the API: a point's value is read through the median
        /// of the one-point range.
        /// </summary>
        private static double GetValue(TimeSeries series, int index)
        {
            return series.GetMedian(index, index);
        }

        private static string Join(params object[] values)
        {
            return string.Join("\t", values.Select(Format));
        }

        private static string Format(object value)
        {
            if (value == null)
                return "";
            if (value is DateTime)
                return ((DateTime)value).ToString(TimeFormat, Invariant);
            string text = Convert.ToString(value, Invariant);
            // Tabs and line breaks inside a value would break the columns.
            return text.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }
    }
}
