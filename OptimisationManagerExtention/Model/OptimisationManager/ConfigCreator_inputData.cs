using OptimisationManagerExtention.Model.Terminal;
using System;

namespace OptimisationManagerExtention.Model.OptimisationManager
{
    /// <summary>
    /// A struct, so the settings manager holds it as nullable to know whether it was set. A null
    /// Login is saved as empty text.
    /// </summary>
    struct ConfigCreator_inputData
    {
        /// <summary>
        /// Таймфрейм для запуска тестов
        /// </summary>
        public ENUM_Timeframes TF;
        /// <summary>
        /// Номер счёта
        /// </summary>
        public uint? Login;
        public string TerminalID;
        public string pathToBot;
        public string setFileName;
        public string Pass;
        public string CertPass;
        public string Server;
        public string Symbol;
        public string ReportName;
        /// <summary>
        /// Дата начала тестирования
        /// </summary>
        public DateTime From;
        /// <summary>
        /// Дата окончания тестирования
        /// </summary>
        public DateTime Till;
        /// <summary>
        /// Режим оптимизации
        /// </summary>
        public ENUM_OptimisationMode OptimisationMode;
    }
}
