using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace DrameTro.OQ.GSP.Tests
{
    /// <summary>
    /// Runs the example through the platform's stand-in host (OpenQuant.exe) in a folder of its
    /// own, as the README's start command does.
    /// </summary>
    internal class Host
    {
        public static readonly string Bin = Path.GetDirectoryName(typeof(Host).Assembly.Location);
        public static readonly string Example = Path.GetFullPath(Path.Combine(Bin, "../../../../example"));

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "gsp-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        public string Output;
        /// <summary>The strategy the host loads: its assembly (in Bin) and type.</summary>
        public string StrategyDll = "DrameTro.OQ.GSP.dll", StrategyType = "DrameTro.OQ.GSP.GeneralTraderStrategy";

        public Host()
        {
            Directory.CreateDirectory(Dir);
            foreach (string file in Directory.GetFiles(Example))
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            File.Copy(Path.Combine(Bin, "TradingTimeManager.cfg"), Path.Combine(Dir, "TradingTimeManager.cfg"));
        }

        public string this[string file] => File.ReadAllText(Path.Combine(Dir, file));

        /// <summary>Runs OpenQuant.exe on the example with these extra arguments; returns its exit code.</summary>
        public int Run(params string[] args)
        {
            var info = new ProcessStartInfo("mono", string.Join(" ", new[] {
                    Quote(Path.Combine(Bin, "OpenQuant.exe")), Quote(Path.Combine(Bin, StrategyDll)), StrategyType,
                    "--instruments instruments.csv --quotes quotes.csv StrategyTitle=GSP FilePath=. IsShowPanel=false" })
                + " " + string.Join(" ", Array.ConvertAll(args, Quote)))
            {
                WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                Output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Starts OpenQuant.exe on the example in this process, on a thread of its own, so that a
        /// test can reach the running trader (GeneralTrader.TraderDict) the way the panel does.
        /// The host's registries are static: one such run per test process.
        /// </summary>
        public Thread Start(params string[] args)
        {
            MethodInfo main = typeof(OpenQuant.SimulatedExecutionProvider).Assembly.GetType("OpenQuant.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            string[] all = new[] { Path.Combine(Bin, StrategyDll), StrategyType, "--instruments", Path.Combine(Dir, "instruments.csv"),
                "--quotes", Path.Combine(Dir, "quotes.csv"), "StrategyTitle=GSP", "FilePath=" + Dir, "IsShowPanel=false" }.Concat(args).ToArray();
            var thread = new Thread(() => main.Invoke(null, new object[] { all })) { IsBackground = true };
            thread.Start();
            return thread;
        }

        private static string Quote(string arg) => "\"" + arg.Replace("\"", "\\\"") + "\"";
    }
}
