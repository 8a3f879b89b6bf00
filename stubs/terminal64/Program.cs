// A plain stand-in for the MetaTrader 5 terminal (terminal64.exe), a host program that these
// machines lack. It takes the command line that TerminalManager.Run gives and reads the ini named
// by /config:. When the ini's [Tester] section has ShutdownTerminal=1 it ends, as the terminal does
// after such a run; otherwise it keeps running until it is closed. It tests nothing and writes no
// reports.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Terminal64
{
    static class Program
    {
        static void Main(string[] args)
        {
            string config = args.FirstOrDefault(x => x.StartsWith("/config:", StringComparison.OrdinalIgnoreCase))?.Substring("/config:".Length).Trim('"');
            bool inTester = false, shutdown = false;
            if (config != null)
            {
                foreach (string line in File.ReadAllLines(config).Select(x => x.Trim()))
                {
                    if (line.StartsWith("["))
                        inTester = line.Equals("[Tester]", StringComparison.OrdinalIgnoreCase);
                    else if (inTester && line.Replace(" ", "").Equals("ShutdownTerminal=1", StringComparison.OrdinalIgnoreCase))
                        shutdown = true;
                }
            }
            if (!shutdown) Thread.Sleep(Timeout.Infinite);
        }
    }
}
