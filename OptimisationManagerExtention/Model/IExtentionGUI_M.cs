/*
 * Defines the model the extension's view model works with: notifying properties for terminals, bot
 * parameters, status text, progress value, the history and forward result tables and their column
 * headers, plus operations that load bots and their saved settings, start optimisations or tests,
 * and track which terminal and bot are selected after an optimisation.
 */
using OptimisationManagerExtention.Model.FileReaders;
using OptimisationManagerExtention.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;

namespace OptimisationManagerExtention.Model
{
    interface IExtentionGUI_M : INotifyPropertyChanged
    {
        bool IsTerminalsLVEnabled { get; }
        /// <summary>
        /// Uses the same ParamsItem type that set files and Settings.xml hold.
        /// </summary>
        List<ParamsItem> BotParams { get; }

        VarKeeper<string> Status { get; }

        VarKeeper<double> PB_Value { get; }

        ObservableCollection<string> TerminalsID { get; }
        DataTable HistoryOptimisationResults { get; }
        DataTable ForvardOptimisationResults { get; }
        ObservableCollection<OptimisationManagerExtention.ViewExtention.ColumnDescriptor> OptimisationResultsColumnHeadders { get; }

        ObservableCollection<string> TerminalsAfterOptimisation { get; }
        /// <summary>
        /// The two selection properties are the only settable members; all others are read-only.
        /// </summary>
        VarKeeper<int> TerminalsAfterOptimisation_Selected { get; set; }
        ObservableCollection<string> BotsAfterOptimisation { get; }
        VarKeeper<int> BotsAfterOptimisation_Selected { get; set; }
        
        
        void LoadOptimisations();
        /// <param name="optimisationInputData">out параметр, значения которого будет равно null в случае отсутствия параметров моделирования от предыдущих запусков</param>
        void LoadBotParams(string fullExpertName, string TerminalID, out OptimisationInputData? optimisationInputData);
        List<string> GetBotNamesList(int terminalIndex);

        uint? GetCurrentLogin(int terminalIndex);

        void StartOptimisationOrTest(List<ViewModel.TerminalAndBotItem> SelectedTerminals);
        void StartTest(ENUM_TableType TableType, int rowIndex);
        bool RemoveBotParams(string TerminalID);
        bool IsEnableToAddNewTerminal();
        void SelectNewBotsAfterOptimisation_forNewTerminal();
        void UpdateTerminalOptimisationsParams(OptimisationInputData optimisationInputData);
    }
}
