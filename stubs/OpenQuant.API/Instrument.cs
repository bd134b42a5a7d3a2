// Stand-in of the OpenQuant platform's API (OpenQuant.API.dll), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;

namespace OpenQuant.API
{
    public class Instrument
    {
        public delegate void QuoteEventHandler(object sender, QuoteEventArgs args);

        public class QuoteEventArgs : EventArgs
        {
            public QuoteEventArgs(Quote quote)
            {
                Quote = quote;
            }

            public Quote Quote { get; private set; }
        }

        public Instrument(string symbol, string exchange, double tickSize, double factor, double margin, string priceFormat, InstrumentType type, string description)
        {
            Symbol = symbol;
            Exchange = exchange;
            TickSize = tickSize;
            Factor = factor;
            Margin = margin;
            PriceFormat = priceFormat;
            Type = type;
            Description = description;
        }

        public event QuoteEventHandler NewQuote;

        public string Symbol { get; private set; }
        public string Exchange { get; private set; }
        public double TickSize { get; private set; }
        public double Factor { get; private set; }
        public double Margin { get; private set; }
        public string PriceFormat { get; private set; }
        public InstrumentType Type { get; private set; }
        /// <summary>URL-style settings, e.g. "CommissionType=ByMoney&amp;OpenRatio=..".</summary>
        public string Description { get; private set; }

        /// <summary>The last quote and trade.</summary>
        public Quote Quote { get; private set; }
        public Trade Trade { get; private set; }

        internal QuoteSeries Quotes { get; } = new QuoteSeries();
        internal TradeSeries Trades { get; } = new TradeSeries();

        /// <summary>Host: a new quote arrives.</summary>
        public void Add(Quote quote)
        {
            Quote = quote;
            Quotes.Add(quote);
            NewQuote?.Invoke(this, new QuoteEventArgs(quote));
        }

        /// <summary>Host: a new trade arrives.</summary>
        public void Add(Trade trade)
        {
            Trade = trade;
            Trades.Add(trade);
        }

        public void ClearQuotesAndTrades()
        {
            Quotes.Clear();
            Trades.Clear();
        }

        public override string ToString()
        {
            return Symbol;
        }
    }

    public class InstrumentList : IEnumerable<Instrument>
    {
        private readonly List<Instrument> list = new List<Instrument>();

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>The instrument with this symbol, or null.</summary>
        public Instrument this[string symbol]
        {
            get { return list.Find(i => i.Symbol == symbol); }
        }

        public void Add(Instrument instrument)
        {
            list.Add(instrument);
        }

        public IEnumerator<Instrument> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>All instruments the host knows.</summary>
    public static class InstrumentManager
    {
        public static InstrumentList Instruments { get; } = new InstrumentList();
    }

    public class Quote
    {
        public Quote(DateTime dateTime, double bid, int bidSize, double ask, int askSize)
        {
            DateTime = dateTime;
            Bid = bid;
            BidSize = bidSize;
            Ask = ask;
            AskSize = askSize;
        }

        public DateTime DateTime { get; private set; }
        public double Bid { get; private set; }
        public int BidSize { get; private set; }
        public double Ask { get; private set; }
        public int AskSize { get; private set; }

        /// <summary>The provider's raw tick (the host puts a MyTick with the day's price limits here).</summary>
        public object Tick { get; set; }
    }

    public class Trade
    {
        public Trade(DateTime dateTime, double price, int size)
        {
            DateTime = dateTime;
            Price = price;
            Size = size;
        }

        public DateTime DateTime { get; private set; }
        public double Price { get; private set; }
        public int Size { get; private set; }
    }

    public class Bar
    {
        public Bar(DateTime beginTime, DateTime endTime, double open, double high, double low, double close, long volume)
        {
            BeginTime = beginTime;
            EndTime = endTime;
            Open = open;
            High = high;
            Low = low;
            Close = close;
            Volume = volume;
        }

        public DateTime BeginTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public double Open { get; private set; }
        public double High { get; private set; }
        public double Low { get; private set; }
        public double Close { get; private set; }
        public long Volume { get; private set; }
    }
}
