using System;
using System.IO;
using System.Text;
using OptimisationManagerExtention.Model;

namespace OptimisationManagerExtentionTests
{
    /// <summary>
    /// Makes a terminal data folder under a temporary ApplicationData folder (XDG_CONFIG_HOME under
    /// Mono), its origin.txt pointing at the stand-in terminal64.exe beside the tests.
    /// </summary>
    static class TestTerminal
    {
        public static readonly string ApplicationData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        static TestTerminal() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ApplicationData);

        public static DirectoryInfo Create(string id, string commonIni = "[Common]\r\nLogin=1234567\r\n")
        {
            DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(ApplicationData, "MetaQuotes", "Terminal", id));
            File.WriteAllText(Path.Combine(dir.FullName, "origin.txt"), AppDomain.CurrentDomain.BaseDirectory, Encoding.Unicode);
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir.FullName, "config")).FullName, "common.ini"), commonIni, Encoding.Unicode);
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir.FullName, "MQL5", "Experts", "Advisors")).FullName, "Expert.ex5"), "");
            Directory.CreateDirectory(Path.Combine(dir.FullName, "MQL5", "Profiles", "Tester"));
            return dir;
        }

        /// <summary>
        /// Reports\&lt;terminal&gt;\&lt;expert&gt; in the real model's working directory.
        /// </summary>
        public static string CreateResults(string id, string expert) =>
            Directory.CreateDirectory(Path.Combine(ModelCreator.WorkingDirectory, "Reports", id, expert)).FullName;
    }
}
