using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace OptimisationManagerExtention.Model.Terminal
{
    /// <summary>
    /// Controls one terminal process: its settings, folders, start and stop.
    /// </summary>
    interface ITerminalManager
    {
        uint? Login { get; set; }
        string Profile { get; set; }
        Config Config { get; set; }
        /// <summary>Позволяет открыть терминал в портативном режиме</summary>
        /// <remarks>каталоги, создаваемые терминалом будут относиться к портативному режиму</remarks>
        bool Portable { get; set; }
        ProcessWindowStyle WindowStyle { get; set; }

        /// <summary>
        /// Возвращает значение папки с установленным терминалом
        /// </summary>
        DirectoryInfo TerminalInstallationDirectory { get; }
        /// <summary>
        /// Возвращает значение папки, в которой можно изменять файлы
        /// </summary>
        DirectoryInfo TerminalChangeableDirectory { get; }
        DirectoryInfo MQL5Directory { get; }

        List<string> Experts { get; }
        List<string> Indicators { get; }
        List<string> Scripts { get; }

        string TerminalID { get; }
        bool IsActive { get; }
        bool Run();
        void Close();
        /// <summary>
        /// Blocks with no time limit until the terminal closes.
        /// </summary>
        void WaitForStop();
        /// <summary>
        /// Ожидает закрытия терминала, но не более заданного кол-ва времени
        /// </summary>
        /// <returns>True, в случае, если терминал закрыт</returns>
        bool WaitForStop(int miliseconds);
        /// <summary>
        /// Raised with the manager of the terminal that closed.
        /// </summary>
        event Action<ITerminalManager> TerminalClosed;
    }
}
