using System;
using System.IO;
using OptimisationManagerExtention.Model.DirectoryManagers;
using OptimisationManagerExtention.Model.FileReaders;
using OptimisationManagerExtention.Model.Terminal;

namespace OptimisationManagerExtention.Model
{
    /// <summary>
    /// Gives the model of the main window: one handed in through SetModel, else the real one.
    /// </summary>
    static class ModelCreator
    {
        private static IExtentionGUI_M model;

        /// <summary>
        /// The working directory of the real model: &lt;ApplicationData&gt;\OptimisationManagerExtention.
        /// </summary>
        public static string WorkingDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OptimisationManagerExtention");

        public static void SetModel(IExtentionGUI_M model) => ModelCreator.model = model;

        public static IExtentionGUI_M GetModel() => model ?? new ExtentionGUI_M(new TerminalDirectory(), new MainTerminalCreator(), new MainConfigCreator(),
            new MainReportReaderCreator(), new MainSetFileManagerCreator(), new OptimisationExtentionWorkingDirectory(WorkingDirectory),
            new MainOptimisatorSettingsManagerCreator());
    }
}
