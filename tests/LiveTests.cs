using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DrameTro.OQ.Pairs;
using DrameTro.OQ.Share;
using Xunit;

namespace DrameTro.OQ.GSP.Tests
{
    /// <summary>
    /// One live run of the example through OpenQuant.exe, shared by the live tests. The trader is
    /// started and account 888 enabled as from the panel; then the example's rise of the spread
    /// through 54-56 opens short pairs through the host's broker.
    /// </summary>
    public class LiveRun : IDisposable
    {
        internal readonly Host Host = new Host();
        /// <summary>A title of its own, so that the rows and commands of this run are its own.</summary>
        internal readonly string Title = "L" + Guid.NewGuid().ToString("N").Substring(0, 6);
        internal readonly GeneralTrader GT;
        private readonly Thread thread;

        internal string Name => Title + "_rb2505";
        internal SubTrader Account => GT.SubTraders["888"];

        public LiveRun()
        {
            File.Copy(Path.Combine(Host.Dir, "GSP_rb.param"), Path.Combine(Host.Dir, Title + "_rb.param"));
            // Ten quotes of each leg at spread 50, then from 4 s on the example's 09:05-09:09
            // quotes (spread 54-57), 0.1 s apart.
            string[] lines = File.ReadAllLines(Path.Combine(Host.Dir, "quotes.csv"));
            List<string> rows = lines.Skip(1).Take(20).Concat(lines.Skip(101).Take(80)).ToList();
            var start = new DateTime(2024, 11, 18, 9, 0, 5);
            File.WriteAllLines(Path.Combine(Host.Dir, "live.csv"), new[] { lines[0] }.Concat(rows.Select((r, i) =>
                start.AddMilliseconds(100 * i + (i < 20 ? 0 : 2000)).ToString("yyyy-MM-dd HH:mm:ss.fff") + r.Substring(r.IndexOf(',')))));
            thread = Host.Start("--mode", "live", "--start", "2024-11-18 09:00:05", "--linger", "60",
                "--quotes", Path.Combine(Host.Dir, "live.csv"), "StrategyTitle=" + Title);

            GT = LiveTests.WaitFor(() =>
            {
                GeneralTrader trader;
                return GeneralTrader.TraderDict.TryGetValue(Name, out trader) && trader.BuySpread != null ? trader : null;
            }, 10);
            Assert.NotNull(GT);
            Assert.True(Account.AccInfo.IsTradeDisable, "a live account starts trade-disabled");
            // The panel's Start and its enabling of the account (the setter validates the grid
            // and shows a box if it is not healthy).
            GT.StartStrategy();
            Assert.True(Task.Run(() => Account.AccInfo.IsTradeDisable = false).Wait(5000), "enabling account 888 is waiting on a message box");
            Assert.False(Account.AccInfo.IsTradeDisable);
            Assert.True(LiveTests.WaitFor(() => GT.Strategy.Instruments.Sum(i => GT.Strategy.GetQuotes(i).Count) == rows.Count, 15), "the quotes were not replayed");
            Thread.Sleep(500);
        }

        public void Dispose()
        {
            GT.Strategy.StopStrategy();
            thread.Join(20000);
            foreach (string table in new[] { "stgy_arbi_status", "stgy_arbi_setting", "stgy_arbi_pairs" })
                Db.Query("DELETE FROM trading." + table + " WHERE StrategyName = @p0", Name);
            Db.Query("DELETE FROM trading.trader_command WHERE Receiver = @p0", SharedData.GetCommandReceiver(Name, "888"));
        }
    }

    public class LiveTests : IClassFixture<LiveRun>
    {
        private readonly LiveRun run;

        public LiveTests(LiveRun run)
        {
            this.run = run;
        }

        internal static T WaitFor<T>(Func<T> value, double seconds)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            T result = value();
            while (EqualityComparer<T>.Default.Equals(result, default(T)) && DateTime.Now < until)
            {
                Thread.Sleep(100);
                result = value();
            }
            return result;
        }

        [Fact]
        public void TheSchedulersMinuteJobWritesTheStatusRowAndAppendsTheFilledPairsToThePbak()
        {
            // The scheduler first fires 15 s after the start and then works once a minute.
            object[] row = WaitFor(() => Db.Query("SELECT IsTradeDisable, PairShort, PairNet, Spread FROM trading.stgy_arbi_status WHERE EngineID = @p0 AND StrategyName = @p1 AND AccountID = '888'",
                Environment.MachineName, run.Name).FirstOrDefault(), 20);
            Assert.NotNull(row);
            int shortLots = run.Account.Grids.Position.ShortLots;
            Assert.True(shortLots > 0, "no short pair was opened");
            Assert.Equal(0, Convert.ToInt32(row[0]));
            Assert.Equal(shortLots, Convert.ToInt32(row[1]));
            Assert.Equal(-shortLots, Convert.ToInt32(row[2]));
            Assert.InRange(Convert.ToDouble(row[3]), 53, 57);

            string pbak = File.ReadAllText(Directory.GetFiles(Path.Combine(run.Host.Dir, "Log"), run.Name + "_*.pbak").Single());
            Assert.Contains("\tWaitTP\t888\tShort\t", pbak);
        }

        [Fact]
        public void ACommandRowReachesTheAccountWithinSecondsAndIsTakenOnce()
        {
            AccountInfo account = run.Account.AccInfo;
            string receiver = SharedData.GetCommandReceiver(run.Name, "888");
            Db.Query("INSERT INTO trading.trader_command (Receiver, Command) VALUES (@p0, 'OnlyClose')", receiver);
            Assert.True(WaitFor(() => account.IsOnlyClose, 6), "the command did not reach the account");
            Assert.IsType<DateTime>(Db.Query("SELECT TakenTime FROM trading.trader_command WHERE Receiver = @p0", receiver).Single()[0]);

            // Switched off again from the panel, it stays off: the taken row is not run again.
            account.IsOnlyClose = false;
            Thread.Sleep(3000);
            Assert.False(account.IsOnlyClose);
        }

        [Fact]
        public void ThePanelsDatabaseButtonsWriteTheSettingAndTheDaysPairs()
        {
            // What buttonWriteSettingToFile_Click and buttonSavePairsToDB_Click do. The run is on a
            // Monday: a pair of Friday's night session is written too.
            List<Pair> filled = run.Account.Pairs.List.Where(p => p.PairStatus == PairStatus.WaitTP).ToList();
            Assert.NotEmpty(filled);
            DateTime newTime = filled[0].NewTime;
            filled[0].NewTime = newTime.Date.AddDays(-3).AddHours(21);
            foreach (SubTrader subTrader in run.GT.SubTraders)
            {
                subTrader.WriteSettingToDB();
                subTrader.WriteDailyPairListToDB();
            }
            filled[0].NewTime = newTime;

            List<object[]> pairs = Db.Query("SELECT ID, Side, PairStatus, SpreadOnFill FROM trading.stgy_arbi_pairs WHERE StrategyName = @p0 AND AccountID = '888' ORDER BY ID", run.Name);
            Assert.Equal(filled.Select(p => p.ID), pairs.Select(p => Convert.ToInt32(p[0])));
            Assert.All(pairs, p => Assert.Equal("Short", p[1]));
            Assert.All(pairs, p => Assert.Equal("WaitTP", p[2]));

            object[] setting = Db.Query("SELECT Statistics, ParamList FROM trading.stgy_arbi_setting WHERE StrategyName = @p0 AND AccountID = '888'", run.Name).Single();
            Assert.Contains("<Statistics", (string)setting[0]);
            Assert.Contains("IsWriteStatusToDB", (string)setting[1]);
        }

        [Fact]
        public void ThePositionCheckFindsALotTheAccountHoldsBeyondTheTraders()
        {
            string msg;
            Assert.True(run.GT.CheckTraderPositionWithAccountPosition(out msg), msg);

            // A lot bought in the account outside the strategy.
            InstrumentPosition position = SharedData.GetSharedData("CTPFutureProvider", "888").InstrumentPositions["rb2501-Speculation"];
            position.Long += 1;
            try
            {
                Assert.False(run.GT.CheckTraderPositionWithAccountPosition(out msg));
                Assert.Contains("#888,rb2501,", msg);
                Assert.Contains("Diff=-1", msg);
                Assert.DoesNotContain("rb2505,", msg);
            }
            finally
            {
                position.Long -= 1;
            }
        }
    }
}
