// Stand-in of the OpenQuant platform's API (OpenQuant.API.dll), written for this project.
using System;
using System.Collections.Generic;
using OpenQuant.API.Plugins;

namespace OpenQuant.API
{
    /// <summary>Marks a strategy parameter; the host sets it from a name=value command-line argument.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ParameterAttribute : Attribute
    {
        public ParameterAttribute()
        {
        }

        public ParameterAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    public class ProviderError
    {
        public ProviderError(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    /// <summary>
    /// Base of the strategies the platform runs: one object per instrument. The host wires the
    /// instrument, provider and mode, then calls the virtual callbacks.
    /// </summary>
    public class Strategy
    {
        private readonly List<TimeSeries> drawnSeries = new List<TimeSeries>();

        public StrategyMode Mode { get; set; }

        public Instrument Instrument { get; set; }

        public InstrumentList Instruments { get; set; } = new InstrumentList();

        public ExecutionProvider ExecutionProvider { get; set; }

        /// <summary>Every order of this strategy, added when it is sent.</summary>
        public OrderList Orders { get; } = new OrderList();

        public QuoteSeries Quotes
        {
            get { return Instrument == null ? null : Instrument.Quotes; }
        }

        /// <summary>Set by StopStrategy; the host polls it and ends the run.</summary>
        public bool IsStopRequested { get; private set; }

        public QuoteSeries GetQuotes(Instrument instrument)
        {
            return instrument.Quotes;
        }

        public TradeSeries GetTrades(Instrument instrument)
        {
            return instrument.Trades;
        }

        public void StopStrategy()
        {
            IsStopRequested = true;
        }

        /// <summary>Keeps the series for a chart; the stand-in draws nothing.</summary>
        public void Draw(TimeSeries series, int padNumber)
        {
            drawnSeries.Add(series);
        }

        public virtual void OnStrategyStart() { }
        public virtual void OnQuote(Quote quote) { }
        public virtual void OnTrade(Trade trade) { }
        public virtual void OnBar(Bar bar) { }
        public virtual void OnNewOrder(Order order) { }
        public virtual void OnOrderPartiallyFilled(Order order) { }
        public virtual void OnOrderFilled(Order order) { }
        public virtual void OnOrderCancelled(Order order) { }
        public virtual void OnOrderRejected(Order order) { }
        public virtual void OnOrderDone(Order order) { }
        public virtual void OnError(ProviderError error) { }
        public virtual void OnStrategyStop() { }
    }
}
