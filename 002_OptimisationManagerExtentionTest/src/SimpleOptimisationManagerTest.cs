using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using OptimisationManagerExtention.Model;
using OptimisationManagerExtention.Model.DirectoryManagers;
using OptimisationManagerExtention.Model.FileReaders;
using OptimisationManagerExtention.Model.OptimisationManager;
using OptimisationManagerExtention.Model.OptimisationManager.Managers;
using OptimisationManagerExtention.Model.Terminal;
using OptimisationManagerExtention.ViewModel;

namespace OptimisationManagerExtentionTests
{
    [TestClass]
    public class SimpleOptimisationManagerTest
    {
        /// <summary>
        /// The base CreateConfig names a WPF MessageBox, which Mono lacks; this one writes only the
        /// keys that the stand-in terminal and the report move read.
        /// </summary>
        class Manager : SimpleOptimisationManager
        {
            public Manager(OptimisationExtentionWorkingDirectory directory, Dictionary<string, BotParamKeeper> keepers, List<TerminalAndBotItem> rows) :
                base(new TerminalDirectory(), new MainTerminalCreator(), new MainConfigCreator(), new MainReportReaderCreator(), new MainSetFileManagerCreator(),
                    directory, keepers, (value, status, isNew) => { }, rows, new MainOptimisatorSettingsManagerCreator()) { }

            protected override Config CreateConfig(ConfigCreator_inputData data, OptimisationInputData optData)
            {
                Config config = configCreator.Create(Path.Combine(currentWorkingDirectory.Configs.FullName, data.TerminalID + ".ini"));
                config.Tester.Expert = data.pathToBot;
                config.Tester.ShutdownTerminal = true;
                return config;
            }
        }

        [TestMethod]
        public void StartOptimisation_MovesReportsAndSavesSettings_Test()
        {
            const string ID = "G0000000000000000000000000000000";
            DirectoryInfo dir = TestTerminal.Create(ID);
            File.WriteAllText(Path.Combine(dir.FullName, "Expert.xml"), "history");
            string setFile = Path.Combine(dir.FullName, "MQL5", "Profiles", "Tester", "Expert.set");
            File.WriteAllText(setFile, "Lots=0.1\r\n");
            var directory = new OptimisationExtentionWorkingDirectory(Path.Combine(TestTerminal.ApplicationData, "Work"));
            var keepers = new Dictionary<string, BotParamKeeper>
            {
                [ID] = new BotParamKeeper { BotName = Path.Combine("Advisors", "Expert.ex5"), BotParams = new SetFileManager(setFile, false) }
            };

            new Manager(directory, keepers, new List<TerminalAndBotItem> { new TerminalAndBotItem { TerminalID = ID } }).StartOptimisation();

            string results = Path.Combine(directory.Reports.FullName, ID, "Expert");
            Assert.AreEqual("history", File.ReadAllText(Path.Combine(results, "History.xml")));
            Assert.IsFalse(File.Exists(Path.Combine(dir.FullName, "Expert.xml")), "The report is moved");
            Assert.AreEqual("Lots", new OptimisatorSettingsManager(results).SetFileParams[0].Variable);
        }
    }
}
