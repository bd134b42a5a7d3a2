// Stand-in of the OpenQuant platform (host), written for this project: loads a strategy for a list
// of instruments, replays quotes from a CSV file, builds one-minute bars, simulates the broker
// (SimulatedExecutionProvider), then stops the strategy.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DrameTro.OQ.Common;
using DrameTro.OQ.Share;
using OpenQuant.API;

namespace OpenQuant
{
    internal static class Program
    {
        private const string Usage = "Usage: OpenQuant.exe <strategy.dll> <StrategyTypeName> --instruments <instruments.csv> --quotes <quotes.csv>"
            + " [--mode backtest|paper|live] [--accounts 888,...] [--start \"yyyy-MM-dd HH:mm:ss\"] [--linger <seconds>] [Param=value ...]";

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly List<Strategy> strategies = new List<Strategy>();
        private static readonly Dictionary<Instrument, Strategy> strategyOf = new Dictionary<Instrument, Strategy>();
        private static readonly Dictionary<Instrument, BarBuilder> bars = new Dictionary<Instrument, BarBuilder>();
        private static SimulatedExecutionProvider broker;
        private static bool isBacktest;
        private static TimeSpan clockShift;

        private class QuoteRow
        {
            public DateTime Time;
            public Instrument Instrument;
            public double Bid, Ask, Last, Upper, Lower;
            public int BidSize, AskSize, LastVolume;
        }

        /// <summary>The one-minute bar being built for one instrument.</summary>
        private class BarBuilder
        {
            public DateTime Begin;
            public double Open, High, Low, Close;
            public long Volume;
        }

        private static int Main(string[] args)
        {
            try
            {
                return Run(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine("OpenQuant: " + e.Message + Environment.NewLine + Usage);
                return 2;
            }
        }

        private static int Run(string[] args)
        {
            // Command line: two positional arguments, --options, and Param=value pairs.
            List<string> positional = new List<string>();
            Dictionary<string, string> options = new Dictionary<string, string>();
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--"))
                {
                    if (i + 1 >= args.Length)
                        throw new ArgumentException("missing value of " + args[i]);
                    options[args[i].Substring(2)] = args[++i];
                }
                else if (args[i].Contains("="))
                    parameters[args[i].Substring(0, args[i].IndexOf('='))] = args[i].Substring(args[i].IndexOf('=') + 1);
                else
                    positional.Add(args[i]);
            }
            if (positional.Count != 2 || !options.ContainsKey("instruments") || !options.ContainsKey("quotes"))
                throw new ArgumentException("wrong arguments");
            string mode = options.ContainsKey("mode") ? options["mode"] : "backtest";
            if (mode != "backtest" && mode != "paper" && mode != "live")
                throw new ArgumentException("unknown mode " + mode);
            isBacktest = mode == "backtest";
            DateTime? start = options.ContainsKey("start") ? DateTime.Parse(options["start"], Inv) : (DateTime?)null;
            double linger = options.ContainsKey("linger") ? double.Parse(options["linger"], Inv) : 0;

            InstrumentList all = LoadInstruments(options["instruments"]);
            List<QuoteRow> quotes = LoadQuotes(options["quotes"], all);

            // One connected, initialized account per id, with ample funds and no positions.
            string accounts = options.ContainsKey("accounts") ? options["accounts"] : "888";
            foreach (string id in accounts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                SharedData account = new SharedData { ProviderName = "CTPFutureProvider", AccountID = id.Trim(), Alias = id.Trim(), IsTradeConnected = true, IsInitialized = true };
                account.TradingAccount.Balance = 100000000;
                account.TradingAccount.Available = account.TradingAccount.Balance;
                SharedData.Add(account);
            }

            // The host already holds the strategy assembly's shared types (SharedData): LoadFrom
            // then hands back that same assembly, so the host and the strategy share one registry.
            Assembly assembly = Assembly.LoadFrom(positional[0]);
            Type type = assembly.GetType(positional[1], true);
            if (assembly.FullName == typeof(SharedData).Assembly.FullName && assembly != typeof(SharedData).Assembly)
                Console.WriteLine("OpenQuant: warning: " + positional[0] + " was loaded apart from the host's copy of " + typeof(SharedData).Assembly.Location);

            broker = new SimulatedExecutionProvider();
            // Live: the broker stands in for the platform's live provider, MetaProvider, the only
            // one the trader's scheduler reconciles positions through.
            if (mode == "live")
                broker.Name = "MetaProvider";
            StrategyMode strategyMode = isBacktest ? StrategyMode.Simulation : (mode == "paper" ? StrategyMode.Paper : StrategyMode.Live);
            foreach (Instrument instrument in all)
            {
                Strategy strategy = (Strategy)Activator.CreateInstance(type);
                strategy.Instrument = instrument;
                strategy.Instruments = all;
                strategy.ExecutionProvider = broker;
                strategy.Mode = strategyMode;
                SetParameters(strategy, parameters);
                strategies.Add(strategy);
                strategyOf[instrument] = strategy;
            }

            // Backtest: the clock is the replayed quote's time. Paper/live: the machine's clock,
            // shifted so that the run starts at --start.
            if (isBacktest)
            {
                Clock.Now = start ?? (quotes.Count > 0 ? quotes[0].Time : DateTime.Now);
            }
            else
            {
                clockShift = start.HasValue ? start.Value - DateTime.Now : TimeSpan.Zero;
                SetClock(null);
            }

            foreach (Strategy strategy in strategies)
                Step(strategy.OnStrategyStart, "OnStrategyStart");

            DateTime replayStart = DateTime.Now;
            foreach (QuoteRow row in quotes)
            {
                if (!isBacktest)
                    Wait(replayStart + (row.Time - quotes[0].Time));
                if (IsStopRequested())
                    break;
                SetClock(row.Time);
                CloseBars(Clock.Now);

                Strategy strategy = strategyOf[row.Instrument];
                Quote quote = new Quote(Clock.Now, row.Bid, row.BidSize, row.Ask, row.AskSize);
                if (row.Upper > 0 || row.Lower > 0)
                    quote.Tick = new MyTick(row.Upper, row.Lower);
                broker.OnQuote(row.Instrument, quote);
                Step(() => row.Instrument.Add(quote), "NewQuote");
                if (row.Last > 0)
                {
                    Trade trade = new Trade(Clock.Now, row.Last, row.LastVolume);
                    row.Instrument.Add(trade);
                    Step(() => strategy.OnTrade(trade), "OnTrade");
                }
                Step(() => strategy.OnQuote(quote), "OnQuote");
                AddToBar(row.Instrument, row.Last > 0 ? row.Last : (row.Bid + row.Ask) / 2, row.LastVolume);
            }

            if (isBacktest)
            {
                if (!IsStopRequested())
                    CloseBars(DateTime.MaxValue);
            }
            else
            {
                Wait(DateTime.Now.AddSeconds(linger));
            }
            foreach (Strategy strategy in strategies)
                Step(strategy.OnStrategyStop, "OnStrategyStop");
            return 0;
        }

        /// <summary>
        /// Runs one strategy call, then delivers the execution reports it caused and prints the
        /// messages on the shared error queue.
        /// </summary>
        private static void Step(Action action, string name)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine("OpenQuant: error in " + name + ": " + e);
            }
            broker.Deliver();
            ErrorMessage message;
            while (SharedData.ErrorMsgQueue.TryDequeue(out message))
                Console.WriteLine("OpenQuant: ErrorMsg: " + message);
        }

        private static bool IsStopRequested()
        {
            return strategies.Any(s => s.IsStopRequested);
        }

        private static void SetClock(DateTime? quoteTime)
        {
            if (isBacktest)
            {
                if (quoteTime.HasValue)
                    Clock.Now = quoteTime.Value;
            }
            else if (clockShift != TimeSpan.Zero)
            {
                Clock.Now = DateTime.Now + clockShift;
            }
        }

        /// <summary>
        /// Paper/live: waits until the given wall time, meanwhile delivering the reports of orders
        /// sent from other threads (the panel); returns early when the strategy asks to stop.
        /// </summary>
        private static void Wait(DateTime until)
        {
            while (DateTime.Now < until && !IsStopRequested())
            {
                Thread.Sleep(Math.Max(1, Math.Min(100, (int)(until - DateTime.Now).TotalMilliseconds)));
                SetClock(null);
                Step(() => { }, "Wait");
            }
        }

        private static void AddToBar(Instrument instrument, double price, int volume)
        {
            BarBuilder bar;
            if (!bars.TryGetValue(instrument, out bar))
            {
                DateTime now = Clock.Now;
                bar = new BarBuilder { Begin = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0), Open = price, High = price, Low = price };
                bars[instrument] = bar;
            }
            bar.High = Math.Max(bar.High, price);
            bar.Low = Math.Min(bar.Low, price);
            bar.Close = price;
            bar.Volume += volume;
        }

        /// <summary>Calls OnBar for every bar whose minute has ended by the given time.</summary>
        private static void CloseBars(DateTime now)
        {
            foreach (KeyValuePair<Instrument, BarBuilder> item in bars.Where(b => b.Value.Begin.AddMinutes(1) <= now).ToList())
            {
                BarBuilder b = item.Value;
                bars.Remove(item.Key);
                Bar bar = new Bar(b.Begin, b.Begin.AddMinutes(1), b.Open, b.High, b.Low, b.Close, b.Volume);
                Strategy strategy = strategyOf[item.Key];
                Step(() => strategy.OnBar(bar), "OnBar");
            }
        }

        /// <summary>Sets the [Parameter] fields from name=value arguments, converted to the field's type.</summary>
        private static void SetParameters(Strategy strategy, Dictionary<string, string> parameters)
        {
            foreach (KeyValuePair<string, string> p in parameters)
            {
                FieldInfo field = strategy.GetType().GetField(p.Key, BindingFlags.Public | BindingFlags.Instance);
                if (field == null || !field.IsDefined(typeof(ParameterAttribute), true))
                    throw new ArgumentException("unknown parameter " + p.Key);
                field.SetValue(strategy, Convert.ChangeType(p.Value, field.FieldType, Inv));
            }
        }

        /// <summary>CSV with header: symbol, exchange, tick size, factor, margin, price format, type, description.
        /// The instruments of the run, also put into InstrumentManager.Instruments.</summary>
        private static InstrumentList LoadInstruments(string fileName)
        {
            InstrumentList all = new InstrumentList();
            foreach (string line in File.ReadAllLines(fileName).Skip(1).Where(l => l.Trim().Length > 0))
            {
                string[] f = line.Split(new[] { ',' }, 8).Select(s => s.Trim()).ToArray();
                Instrument instrument = new Instrument(f[0], f[1], double.Parse(f[2], Inv), double.Parse(f[3], Inv), double.Parse(f[4], Inv), f[5],
                    (InstrumentType)Enum.Parse(typeof(InstrumentType), f[6], true), f.Length > 7 ? f[7] : "");
                all.Add(instrument);
                InstrumentManager.Instruments.Add(instrument);
            }
            return all;
        }

        /// <summary>
        /// CSV with header: time, symbol, bid, bid size, ask, ask size, last price, last volume,
        /// upper limit, lower limit (the last four may be empty or missing).
        /// </summary>
        private static List<QuoteRow> LoadQuotes(string fileName, InstrumentList all)
        {
            List<QuoteRow> rows = new List<QuoteRow>();
            foreach (string line in File.ReadAllLines(fileName).Skip(1).Where(l => l.Trim().Length > 0))
            {
                string[] f = line.Split(',').Select(s => s.Trim()).ToArray();
                Func<int, double> num = i => i < f.Length && f[i].Length > 0 ? double.Parse(f[i], Inv) : 0;
                Instrument instrument = all[f[1]];
                if (instrument == null)
                    throw new ArgumentException("quote of an unknown instrument: " + line);
                rows.Add(new QuoteRow
                {
                    Time = DateTime.Parse(f[0], Inv),
                    Instrument = instrument,
                    Bid = num(2), BidSize = (int)num(3), Ask = num(4), AskSize = (int)num(5),
                    Last = num(6), LastVolume = (int)num(7), Upper = num(8), Lower = num(9)
                });
            }
            return rows.OrderBy(r => r.Time).ToList();
        }
    }
}
