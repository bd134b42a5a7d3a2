using System;
using System.Diagnostics;
using System.IO;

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
                    Quote(Path.Combine(Bin, "OpenQuant.exe")), Quote(Path.Combine(Bin, "DrameTro.OQ.GSP.dll")), "DrameTro.OQ.GSP.GeneralTraderStrategy",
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

        private static string Quote(string arg) => "\"" + arg.Replace("\"", "\\\"") + "\"";
    }
}
