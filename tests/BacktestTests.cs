/*
 * Runs the example backtest through Host and checks the CSV reports it leaves under BackTest,
 * reading each with Rows. In the pairs report, every Close row must point to exactly one Open row,
 * and its trigger must be four above (long) or below (short) that open's adjusted price. The
 * statistics row must count those closes and show a positive PnL. The second test checks that a
 * BackTestParam grid argument decides the open pairs' trigger levels and TP.
 */
using System;
using System.Linq;
using Xunit;

namespace DrameTro.OQ.GSP.Tests
{
    public class BacktestTests
    {
        /// <summary>The rows of a CSV text, header left out, each split at the commas.</summary>
        internal static string[][] Rows(string csv) =>
            csv.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(l => l.Trim().Split(',')).ToArray();

        [Fact]
        public void TheExampleBacktestOpensPairsOnGridLevelsClosesThemAtTakeProfitAndReportsThem()
        {
            var host = new Host();
            Assert.Equal(0, host.Run());

            // id,Status,Account,Side,Grid,Offset,Openid,SoTrig,SoSend,SoFill,SoAdj,Lots,TP,...
            var pairs = Rows(host["BackTest/GSP_rb2505.pairs.csv"]);
            var opens = pairs.Where(p => p[5] == "Open").ToList();
            var closes = pairs.Where(p => p[5] == "Close").ToList();
            // At least five opens are needed, and every one must be matched by a close; on failure
            // the host's console output is shown as the message.
            Assert.True(opens.Count >= 5, host.Output);
            Assert.Equal(opens.Count, closes.Count);
            Assert.Contains(opens, p => p[3] == "Long");
            Assert.Contains(opens, p => p[3] == "Short");
            foreach (var close in closes)
            {
                var open = opens.Single(p => p[0] == close[6]);
                // Example: a long opened at an adjusted 53 must close on a trigger of 57, and a
                // short opened at 53 on a trigger of 49.
                double target = double.Parse(open[10]) + (open[3] == "Long" ? 4 : -4);
                Assert.Equal(target, double.Parse(close[7]));
                Assert.Equal("DONE_BY_REV_DIVERGE_CONVERGE", close[1]);
                Assert.Equal("DONE_BY_DIVERGE_CONVERGE", open[1]);
            }

            var statistics = Rows(host["BackTest/GSP_rb2505.statistics.csv"]).Single();
            Assert.Equal(closes.Count, int.Parse(statistics[3]));
            Assert.True(double.Parse(statistics[1]) > 0, "PnL " + statistics[1]);
            Assert.NotEmpty(Rows(host["BackTest/GSP_rb2505.pnl_history.csv"]));
        }

        [Fact]
        public void AGridBacktestParamReplacesTheGridsOfTheParamFile()
        {
            var host = new Host();
            Assert.Equal(0, host.Run("BackTestParam=grid=56~64,1,-1,1,3;36~44,1,1,1,3"));

            var opens = Rows(host["BackTest/GSP_rb2505.pairs.csv"]).Where(p => p[5] == "Open").ToList();
            Assert.NotEmpty(opens);
            Assert.All(opens, p => Assert.Equal("3", p[12]));
            // Shorts trigger only on 56, 60 or 64 and longs only on 36, 40 or 44, the levels this
            // test expects from the two grid specs.
            Assert.All(opens, p => Assert.Contains(double.Parse(p[7]), p[3] == "Short" ? new[] { 56.0, 60, 64 } : new[] { 36.0, 40, 44 }));
        }
    }
}
