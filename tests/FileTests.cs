/*
 * Runs the trader's file jobs through the host and checks the files they leave. FileJobStrategy,
 * the start class for these runs, takes its jobs from parameters. It can set a TraderParam value
 * and enable accounts at start, import a file at the first quote after every leg has traded, run
 * each account's minute job at every bar, and run named file jobs at stop. It reaches the panel's
 * private members by reflection on a panel it creates on first use. Each test splits the example
 * quotes at 09:25 and runs the first half with a job. Some then run the second half on the saved
 * files and compare its reports with a whole-day backtest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DrameTro.OQ.Common;
using DrameTro.OQ.Pairs;
using OpenQuant.API;
using Xunit;

namespace DrameTro.OQ.GSP.Tests
{
    /// <summary>
    /// The start class with the panel's file buttons and the live scheduler's minute job, for the
    /// host to run: the jobs a backtest never reaches (they run from the panel or, in live mode,
    /// from the timers) are done on the trader at the moments given by the parameters, through
    /// the members the panel and the timers call.
    /// </summary>
    public class FileJobStrategy : GeneralTraderStrategy
    {
        /// <summary>
        /// Comma-separated names, trimmed and run in the given order at stop by RunJob; an unknown
        /// name throws ArgumentException out of OnStrategyStop.
        /// </summary>
        [Parameter("Jobs done on the trader before it stops: bak, param, snapshot, slog, ticks, orderlog, pairlog, export")]
        public string Jobs = "";
        [Parameter("Run SubTrader.OnMinute at each bar, as the live scheduler does each minute")]
        public bool Minute = false;
        [Parameter("A .pbak or .export file the panel's import brings in once every leg has traded")]
        public string Import = "";
        /// <summary>
        /// Split at '=': the part between the first '=' and any second one is the value, converted
        /// to the property's type with Convert.ChangeType. A name that is not a public TraderParam
        /// property leaves GetProperty null, and the set throws.
        /// </summary>
        [Parameter("A TraderParam value set at start, as in the panel's property grid: NAME=value")]
        public string Set = "";
        [Parameter("Enable every account at start, as the panel's \"enable all\" does (a restored account starts disabled)")]
        public bool Enable = false;

        /// <summary>
        /// The one trader in GeneralTrader.TraderDict, found after the base start. Every
        /// FileJobStrategy object finds it, but only the one the trader names as its Strategy sets
        /// parameters, imports, runs minute jobs and runs file jobs.
        /// </summary>
        private GeneralTrader trader;
        /// <summary>
        /// Created on first use by Panel and closed and disposed at stop; it stays null when no job
        /// needs it.
        /// </summary>
        private GeneralTraderPanel panel;

        public override void OnStrategyStart()
        {
            base.OnStrategyStart();
            // Single throws unless base.OnStrategyStart has left exactly one trader registered, so
            // the base call must come first.
            trader = GeneralTrader.TraderDict.Values.Single();
            if (trader.Strategy != this)
                return;
            if (Set != "")
            {
                PropertyInfo property = typeof(TraderParam).GetProperty(Set.Split('=')[0]);
                property.SetValue(trader.TraderParam, Convert.ChangeType(Set.Split('=')[1], property.PropertyType));
            }
            if (Enable)
            {
                foreach (SubTrader subTrader in trader.SubTraders)
                {
                    // Checked here first: a failed check would bring up a blocking message box.
                    string msg;
                    Dictionary<int, string> gridErrors, pairErrors;
                    // Accounts that fail the grid check stay disabled and are only reported on the
                    // console.
                    if (subTrader.IsGridHealthy(out msg, out gridErrors, out pairErrors))
                        subTrader.AccInfo.IsTradeDisable = false;
                    else
                        Console.WriteLine("FileJob: account " + subTrader.AccountID + " not enabled: " + msg);
                }
            }
        }

        public override void OnQuote(Quote quote)
        {
            // The import books the pairs at the legs' last trade prices: it waits for them.
            if (Import != "" && trader.Strategy == this && trader.Contracts.All(c => c.Instrument.Trade != null))
            {
                // This runs before base.OnQuote, so the imported pairs are in place when the
                // trader handles this quote. Clearing Import makes the import happen once.
                ImportFile(Import);
                Import = "";
            }
            base.OnQuote(quote);
        }

        public override void OnBar(Bar bar)
        {
            // The trader handles the bar first; then each account's OnMinute runs as the
            // scheduler's minute job would, which is what leaves the .pbak checked in the pbak
            // test.
            base.OnBar(bar);
            if (Minute && trader.Strategy == this)
            {
                foreach (SubTrader subTrader in trader.SubTraders)
                    subTrader.OnMinute();
            }
        }

        public override void OnStrategyStop()
        {
            if (trader.Strategy == this)
            {
                // Jobs run before base.OnStrategyStop. The panel is closed and disposed only after
                // the last job that may have used it.
                foreach (string job in Jobs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    RunJob(job.Trim());
                if (panel != null)
                {
                    panel.ClosePanel();
                    panel.Dispose();
                }
            }
            base.OnStrategyStop();
        }

        private void RunJob(string job)
        {
            switch (job)
            {
                // bak, snapshot, slog, orderlog and pairlog invoke the panel's private button
                // handlers by name through Panel.
                case "bak": Panel("buttonSaveTradeData_Click"); break;
                // The panel's "save as default param" after its OK/Cancel box.
                case "param": trader.SaveTraderFile(true); break;
                case "snapshot": Panel("buttonSaveTraderFileSnapshot_Click"); break;
                case "slog": Panel("buttonSaveStrategyLog_Click"); break;
                case "orderlog": Panel("buttonSaveOrderLog_Click"); break;
                case "pairlog": Panel("buttonSavePairLog_Click"); break;
                case "ticks":
                    // The panel's button passes true (only the ticks since the last save, by the
                    // machine's clock), which leaves a backtest's replayed ticks out.
                    trader.SaveQuotesAndTradesToFile(false);
                    // The archiving runs in the background: wait for it as a running host would.
                    for (int i = 0; i < 100 && Directory.GetDirectories(trader.TraderID.FilePath + "/Log", "*_Ticks_*").Length > 0; i++)
                        System.Threading.Thread.Sleep(100);
                    break;
                case "export": WriteExportFile(); break;
                default: throw new ArgumentException("unknown job " + job);
            }
        }

        /// <summary>
        /// An .export as the panel's import reads it (nothing in the project writes one): the
        /// first account's pairs and grids with the trader's parameters.
        /// </summary>
        private void WriteExportFile()
        {
            // Only the first account's pairs, grids and ID are written.
            SubTrader subTrader = trader.SubTraders[0];
            var items = new List<PropertyItem>
            {
                new PropertyItem("Pairs", Utility.Obj2Xml(subTrader.Pairs), "MyPairList"),
                new PropertyItem("TraderParam", Utility.Obj2Xml(trader.TraderParam), "TraderParam"),
                new PropertyItem("PairParam", Utility.Obj2Xml(trader.PairParam), "PairParam"),
                new PropertyItem("AccountID", subTrader.AccountID, "String"),
                new PropertyItem("GridList", Utility.Obj2Xml(subTrader.Grids.List), "GridList"),
            };
            // Written as <FilePath>/<StrategyName>.export. The export test imports it by that
            // name, and the .export ending is what makes ImportFile choose the export reader.
            File.WriteAllText(trader.TraderID.FilePath + "/" + trader.TraderID.StrategyName + ".export", Utility.Obj2Xml(items));
        }

        /// <summary>
        /// The panel's import (buttonImportFile_Click) without its two message boxes: the panel
        /// reads the file, then ImportFilledPairsToTrader hands each pair to its account.
        /// </summary>
        private void ImportFile(string file)
        {
            // The ending chooses the path. A .export file has its settings compared with the
            // trader's, with the result printed; its pairs are read and their grid indexes reset.
            // Any other file is read as a .pbak.
            bool isExport = file.EndsWith(".export");
            List<Pair> pairs;
            if (isExport)
            {
                Console.WriteLine("FileJob compare: " + Panel("CompareConfigWithExportFile", file));
                pairs = (List<Pair>)Panel("ReadPairsFormExportFile", file);
                Panel("ResetPairGridIndex", pairs);
            }
            else
            {
                pairs = (List<Pair>)Panel("ReadPBakFile", file, 0);
            }
            foreach (Pair pair in pairs)
            {
                string info;
                // Each pair goes to the account named by its AccountID, with isExport passed on.
                // The outcome is printed as a "FileJob import: done" or "failed" line, which the
                // import tests count.
                bool isImported = trader.SubTraders[pair.AccountID].ImportFilledPair(pair, isExport, out info);
                Console.WriteLine("FileJob import: " + (isImported ? "done " : "failed ") + pair + " " + info);
            }
        }

        /// <summary>
        /// Invokes a non-public instance method of GeneralTraderPanel by name on one panel created
        /// on the first call. A name ending in _Click is called as a button handler with (null,
        /// EventArgs.Empty), whatever args were given. Other methods get args as passed, and their
        /// result is returned. A name matching no method makes GetMethod return null, and the call
        /// throws.
        /// </summary>
        private object Panel(string member, params object[] args)
        {
            if (panel == null)
                panel = new GeneralTraderPanel(trader);
            if (member.EndsWith("_Click"))
                args = new object[] { null, EventArgs.Empty };
            return typeof(GeneralTraderPanel).GetMethod(member, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, args);
        }
    }

    public class FileTests
    {
        /// <summary>
        /// The strategy name that starts the report, bak, log and export file names checked below.
        /// </summary>
        private const string SN = "GSP_rb2505";

        private static string[][] Rows(string csv) => BacktestTests.Rows(csv);

        /// <summary>
        /// A host on the example whose quotes are also split at 09:25 into before.csv and
        /// after.csv: by then the trader holds five short pairs, which the rest of the day closes.
        /// </summary>
        private static Host SplitHost()
        {
            var host = new Host();
            var lines = File.ReadAllLines(Path.Combine(host.Dir, "quotes.csv"));
            // A line goes to before.csv when it sorts ordinally before the prefix. "2024-11-20
            // 09:24:59,..." does, since '4' < '5'; "2024-11-20 09:25:00,..." does not, since it
            // starts with the prefix. The header line is copied into both files.
            File.WriteAllLines(Path.Combine(host.Dir, "before.csv"), lines.Take(1).Concat(lines.Skip(1).Where(l => string.CompareOrdinal(l, "2024-11-20 09:25") < 0)));
            File.WriteAllLines(Path.Combine(host.Dir, "after.csv"), lines.Take(1).Concat(lines.Skip(1).Where(l => string.CompareOrdinal(l, "2024-11-20 09:25") >= 0)));
            return host;
        }

        /// <summary>Runs the start class with the panel's and timers' file jobs (FileJobStrategy).</summary>
        private static void RunJobs(Host host, params string[] args)
        {
            // Switches the host to this test assembly and FileJobStrategy. The run must exit 0 and
            // print no "OpenQuant: error" line, which the host writes when a callback throws.
            host.StrategyDll = "DrameTro.OQ.GSP.Tests.dll";
            host.StrategyType = typeof(FileJobStrategy).FullName;
            Assert.True(host.Run(args) == 0, host.Output);
            Assert.DoesNotContain("OpenQuant: error", host.Output);
        }

        /// <summary>The pairs and statistics reports of the whole example in one backtest.</summary>
        private static string[] WholeDayReports()
        {
            var host = new Host();
            Assert.Equal(0, host.Run());
            return new[] { host["BackTest/" + SN + ".pairs.csv"], host["BackTest/" + SN + ".statistics.csv"] };
        }

        [Fact]
        public void ABakSavedAt0925AndLoadedOnTheNextStartTradesOnAsIfThereHadBeenNoStop()
        {
            var host = SplitHost();
            // The first half runs with the bak job at stop, and the saved .bak must hold a pair
            // waiting for take-profit.
            RunJobs(host, "--quotes", "before.csv", "Jobs=bak");
            Assert.Contains("<PairStatus>WaitTP</PairStatus>", host[SN + ".bak"]);

            // A restored account starts trade-disabled (IsTradeDisable is not saved): enabled as from the panel.
            RunJobs(host, "--quotes", "after.csv", "IsLoadFile=true", "Enable=true");
            // The printed save time must be 09:24:59 of the replayed day, before the 09:25 split.
            Assert.Contains("LastSaveTime=11/20/2024 09:24:59", host.Output);

            // The two-part run must leave the same pairs and statistics reports, text for text, as
            // one backtest of the whole day.
            var whole = WholeDayReports();
            Assert.Equal(whole[0], host["BackTest/" + SN + ".pairs.csv"]);
            Assert.Equal(whole[1], host["BackTest/" + SN + ".statistics.csv"]);
        }

        [Fact]
        public void AFreshStartSnapshotsTheOldBakAndReadsTheDefaultParamSavedFromThePanel()
        {
            var host = SplitHost();
            // GRID_TP_TICKNUMBER is set to 3 as in the property grid, then bak, snapshot and param
            // run in that order at stop. The param job must write 3 into GSP_rb.param, and the
            // snapshot button must leave one file in SnapShot.
            RunJobs(host, "--quotes", "before.csv", "Set=GRID_TP_TICKNUMBER=3", "Jobs=bak,snapshot,param");
            Assert.Contains("<GRID_TP_TICKNUMBER>3</GRID_TP_TICKNUMBER>", host["GSP_rb.param"]);
            Assert.Single(Directory.GetFiles(Path.Combine(host.Dir, "SnapShot")));

            // The start class alone. SnapShot: the panel's, and the fresh start's copy of the old .bak (same second, same name).
            host.StrategyDll = "DrameTro.OQ.GSP.dll";
            host.StrategyType = typeof(GeneralTraderStrategy).FullName;
            Assert.Equal(0, host.Run("--quotes", "after.csv"));
            var snapshots = Directory.GetFiles(Path.Combine(host.Dir, "SnapShot"), "SnapShot." + SN + ".*.bak");
            Assert.InRange(snapshots.Length, 1, 2);
            // Every snapshot must have the same text as the .bak read after the second run.
            Assert.All(snapshots, f => Assert.Equal(host[SN + ".bak"], File.ReadAllText(f)));
            var opens = Rows(host["BackTest/" + SN + ".pairs.csv"]).Where(p => p[5] == "Open").ToList();
            Assert.NotEmpty(opens);
            // The fresh start read the saved default param: every new open carries TP 3.
            Assert.All(opens, p => Assert.Equal("3", p[12]));
        }

        [Fact]
        public void TheStrategyLogHoldsTheQuotesSpreadsAndOrdersWithTheirPairs()
        {
            var host = SplitHost();
            RunJobs(host, "--quotes", "before.csv", "Jobs=slog");

            var log = host["Log/" + SN + "_241120_090005_sim.slog"].Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            // The lines of one section: from the line "[name]", skipping it and the line after it,
            // up to the first empty line.
            Func<string, List<string>> section = name => log.SkipWhile(l => l != "[" + name + "]").Skip(2).TakeWhile(l => l != "").ToList();
            // Counts the replayed rb2501 quote lines; the log's Quotes rb2501 section must hold
            // one line for each.
            int quotes = host["before.csv"].Split('\n').Count(l => l.Contains(",rb2501,"));
            Assert.Equal(quotes, section("Quotes rb2501").Count);
            Assert.NotEmpty(section("Ticks Spread"));
            var orders = section("Orders");
            Assert.NotEmpty(orders);
            Assert.All(orders, o => Assert.Contains("name=" + SN + "&Pair=", o));
            // These are exact whole lines of the log, the second with two leading spaces.
            Assert.Contains("Lookup=888_11", log);
            Assert.Contains("  PairStatus=WaitTP", log);
        }

        [Fact]
        public void TheOrderLogsListEveryOrderAndReportAndLogsOlderThan7DaysAreDeleted()
        {
            var host = SplitHost();
            string logDir = Path.Combine(host.Dir, "Log");
            // Log is seeded with a folder and a file dated eight days back and a file dated six
            // days back; the orderlog run must delete the first two and keep the third.
            Directory.CreateDirectory(Path.Combine(logDir, "old"));
            foreach (string name in new[] { "old.csv", "recent.csv" })
                File.WriteAllText(Path.Combine(logDir, name), "");
            Directory.SetLastWriteTime(Path.Combine(logDir, "old"), DateTime.Now.AddDays(-8));
            File.SetLastWriteTime(Path.Combine(logDir, "old.csv"), DateTime.Now.AddDays(-8));
            File.SetLastWriteTime(Path.Combine(logDir, "recent.csv"), DateTime.Now.AddDays(-6));

            RunJobs(host, "--quotes", "before.csv", "Jobs=orderlog");

            // HashCode,DateTime,Symbol,Side,Type,TimeInForce,Qty,CumQty,LeavesQty,AvgPrice,Price,Status,OrderID,Account,Text,...
            var orders = Rows(host["Log/GSP_OrderLog_20241120092459.csv"]);
            // Column 9 is AvgPrice and 10 is Price: some filled order must have an average price
            // exactly at its limit.
            Assert.Contains(orders, o => o[11] == "Filled" && o[9] == o[10]);
            Assert.Contains(orders, o => o[11] == "Cancelled");
            // HashCode,TransactTime,OrderStatus,ReportStatus,...: each order's New report, then its fill or cancel.
            var reports = Rows(host["Log/GSP_ExReportLog_20241120092459.csv"]);
            // There must be exactly two reports per order. For each order, matched by HashCode,
            // column 3 must read New and then the order's final status from column 11.
            Assert.Equal(2 * orders.Length, reports.Length);
            Assert.All(orders, o => Assert.Equal(new[] { "New", o[11] }, reports.Where(r => r[0] == o[0]).Select(r => r[3])));

            Assert.False(File.Exists(Path.Combine(logDir, "old.csv")));
            Assert.False(Directory.Exists(Path.Combine(logDir, "old")));
            Assert.True(File.Exists(Path.Combine(logDir, "recent.csv")));
        }

        [Fact]
        public void TheRestoreLogsListThePairsGridsPositionAndAccounts()
        {
            var host = SplitHost();
            RunJobs(host, "--quotes", "before.csv", "Jobs=pairlog");

            Func<string, string[]> lines = kind => host["Log/241120_092459/" + SN + "_" + kind + "Log_241120_092459.log"].Trim().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            // Pair log lines after the header are parsed with PairBT.Parse, and only pairs in
            // WaitTP are kept; their IDs and the last one's setup time are checked.
            var held = lines("Pair").Skip(1).Select(PairBT.Parse).Where(p => p.PairStatus == PairStatus.WaitTP).ToList();
            Assert.Equal(new[] { 2, 4, 5, 9, 11 }, held.Select(p => p.ID));
            Assert.Equal(new DateTime(2024, 11, 20, 9, 23, 20), held.Last().SetupTime);
            var grids = lines("Grid").Skip(1).Select(l => l.Split('\t')).ToList();
            // Column 7 of the grid log must add up to 5, as many as the held pairs.
            Assert.Equal(5, grids.Sum(g => int.Parse(g[7])));
            // The first three tab fields of the position line must be 888, 0 and 5.
            Assert.Equal("888\t0\t5", string.Join("\t", lines("Position")[1].Split('\t').Take(3)));
            Assert.StartsWith("888\t", lines("AccountInfo")[1]);
        }

        [Fact]
        public void ThePbakTheMinuteJobWritesIsImportedByThePanelAndItsPairsCloseLater()
        {
            var host = SplitHost();
            // Minute=true runs each account's OnMinute at every bar of the first half; the pbak it
            // leaves must have five lines.
            RunJobs(host, "--quotes", "before.csv", "Minute=true");
            string pbak = "Log/" + SN + "_20241120_090005.pbak";
            Assert.Equal(5, host[pbak].Trim().Split('\n').Length);

            // The second half imports that pbak once both legs have traded, and five imports must
            // succeed.
            RunJobs(host, "--quotes", "after.csv", "Import=" + pbak);
            Assert.Equal(5, host.Output.Split('\n').Count(l => l.StartsWith("FileJob import: done ")));
            var pairs = Rows(host["BackTest/" + SN + ".pairs.csv"]);
            // Each imported pair keeps its ID, ends as DONE_BY_DIVERGE_CONVERGE and has a Close
            // row pointing back to it.
            foreach (string id in new[] { "2", "4", "5", "9", "11" })
            {
                Assert.Contains(pairs, p => p[0] == id && p[1] == "DONE_BY_DIVERGE_CONVERGE");
                Assert.Contains(pairs, p => p[6] == id && p[5] == "Close");
            }
        }

        [Fact]
        public void AnExportFileIsImportedByThePanelUnderNewIdsAndItsPairsCloseLater()
        {
            var host = SplitHost();
            RunJobs(host, "--quotes", "before.csv", "Jobs=export");

            RunJobs(host, "--quotes", "after.csv", "Import=" + SN + ".export");
            // These lines come from CompareConfigWithExportFile: one for the trader parameters and
            // one for the grid rows, matching an unchanged configuration.
            Assert.Contains("#TraderParam 参数和默认值完全一致", host.Output);
            Assert.Contains("Grid共有0行不一致", host.Output);
            Assert.Equal(5, host.Output.Split('\n').Count(l => l.StartsWith("FileJob import: done ")));
            // New IDs from 1; the pairs held at 09:25 close as in the whole day's backtest.
            var pairs = Rows(host["BackTest/" + SN + ".pairs.csv"]);
            var opens = pairs.Where(p => p[5] == "Open").Take(5).ToList();
            // The first five opens are the imported pairs, renumbered 1 to 5, with adjusted prices
            // (column 10) from 53 to 60.
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, opens.Select(p => p[0]));
            Assert.Equal(new[] { "53.00", "55.00", "56.00", "59.00", "60.00" }, opens.Select(p => p[10]));
            Assert.All(opens, o => Assert.Contains(pairs, p => p[5] == "Close" && p[6] == o[0]));
        }

        [Fact]
        public void TheTickDumpIsArchivedThroughWinRarAndExtractsToTheQuotesAndTrades()
        {
            var host = SplitHost();
            RunJobs(host, "--quotes", "before.csv", "Jobs=ticks");

            string logDir = Path.Combine(host.Dir, "Log");
            // The archiving's work folder is gone and exactly one .rar is left, which a new
            // GeneralTrader extracts into out.
            Assert.Empty(Directory.GetDirectories(logDir));
            string archive = Path.GetFileName(Directory.GetFiles(logDir, SN + "_Ticks_*.rar").Single());
            new GeneralTrader().UnRAR(Path.Combine(host.Dir, "out"), logDir, archive);

            string folder = Directory.GetDirectories(Path.Combine(host.Dir, "out")).Single();
            var quotes = Rows(File.ReadAllText(Directory.GetFiles(folder, "Quotes_rb2501_*.csv").Single()));
            var replayed = Rows(host["before.csv"]).Where(q => q[1] == "rb2501").ToList();
            // Compared as text, row for row: the dump's column 3 must read the replayed bid and
            // column 1 the ask.
            Assert.Equal(replayed.Select(q => q[2] + "," + q[4]), quotes.Select(q => q[3] + "," + q[1]));
            var trades = Rows(File.ReadAllText(Directory.GetFiles(folder, "Trades_rb2501_*.csv").Single()));
            // In the trades dump, column 1 must read the replayed last price and column 2 the last
            // volume.
            Assert.Equal(replayed.Select(q => q[6] + "," + q[7]), trades.Select(t => t[1] + "," + t[2]));
        }
    }
}
