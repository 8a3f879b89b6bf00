/*
 * A console test program that installs a test implementation of IExtentionGUI_M through
 * ModelCreator.SetModel and then calls MQL5Connector.Instance with a fixed string. MyTestModel
 * answers the interface with fixed or empty data, and its action methods only print their own
 * names to the console. Four VarKeeper values forward their PropertyChanged notifications to the
 * model's own PropertyChanged event through one shared handler, subscribed in the constructor and
 * removed in the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using OptimisationManagerExtention;
using OptimisationManagerExtention.Model;
using OptimisationManagerExtention.Model.DirectoryManagers;
using OptimisationManagerExtention.Model.FileReaders;
using OptimisationManagerExtention.ViewExtention;
using OptimisationManagerExtention.ViewModel;

namespace Test
{
    class Program
    {
        static void Main(string[] args)
        {
            ModelCreator.SetModel(new MyTestModel());
            MQL5Connector.Instance("1B9501BF48F2354A4685940A72752910");
        }
    }

    class MyTestModel : IExtentionGUI_M, INotifyPropertyChanged
    {
        /// <summary>
        /// Read only once, in the constructor, to fill TerminalsID, so terminals found later are
        /// not reflected.
        /// </summary>
        private readonly TerminalDirectory terminalDirectory = new TerminalDirectory();

        /// <summary>
        /// Backing keepers for the two selection properties, whose setters pass values into them
        /// with SetVar instead of replacing them, so the constructor's subscriptions stay attached.
        /// </summary>
        private VarKeeper<int> selectedTerminal;
        private VarKeeper<int> selectedBots;

        public bool IsTerminalsLVEnabled { get; private set; } = true;
        public List<ParamsItem> BotParams { get; private set; } = new List<ParamsItem>();

        public MyTestModel()
        {
            Status = new VarKeeper<string>("Status", "Test Model");
            Status.PropertyChanged += OnPropertyChanged;

            PB_Value = new VarKeeper<double>("PB_Value", 50);
            PB_Value.PropertyChanged += OnPropertyChanged;

            // Takes a one-time copy of the terminal names taken when the model is built.
            TerminalsID = new ObservableCollection<string>(terminalDirectory.Terminals.Select(x => x.Name));

            // The keeper's name equals the public property name, so notifications forwarded
            // through OnPropertyChanged carry that property's name.
            selectedTerminal = new VarKeeper<int>("TerminalsAfterOptimisation_Selected", 0);
            selectedTerminal.PropertyChanged += OnPropertyChanged;

            selectedBots = new VarKeeper<int>("BotsAfterOptimisation_Selected", 0);
            selectedBots.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Detaches the shared handler from all four keepers when the model is finalized.
        /// </summary>
        ~MyTestModel()
        {
            Status.PropertyChanged -= OnPropertyChanged;
            PB_Value.PropertyChanged -= OnPropertyChanged;
            selectedTerminal.PropertyChanged -= OnPropertyChanged;
            selectedBots.PropertyChanged -= OnPropertyChanged;
        }

        public VarKeeper<string> Status { get; private set; }
        public VarKeeper<double> PB_Value { get; private set; }
        public ObservableCollection<string> TerminalsID { get; }

        /// <summary>
        /// Each read builds a new empty table, so nothing is kept between reads.
        /// </summary>
        public DataTable HistoryOptimisationResults => new DataTable();
        public DataTable ForvardOptimisationResults => new DataTable();

        public ObservableCollection<ColumnDescriptor> OptimisationResultsColumnHeadders
        {
            get
            {
                // Each read builds a new collection with two columns, whose DisplayMember values
                // are Col_1 and Col_2.
                return new ObservableCollection<ColumnDescriptor>()
                {
                    new ColumnDescriptor(){ DisplayMember = "Col_1", HeaderText="Col 1"},
                    new ColumnDescriptor(){ DisplayMember = "Col_2", HeaderText="Col 2"}
                };
            }
        }

        public ObservableCollection<string> TerminalsAfterOptimisation => new ObservableCollection<string>();

        public VarKeeper<int> TerminalsAfterOptimisation_Selected
        {
            get => selectedTerminal;
            set => selectedTerminal.SetVar(value);
        }

        public ObservableCollection<string> BotsAfterOptimisation => new ObservableCollection<string>();

        public VarKeeper<int> BotsAfterOptimisation_Selected
        {
            get => selectedBots;
            set => selectedBots.SetVar(value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Forwards a keeper's property name as this model's own change notification; the
        /// null-conditional call does nothing when no one is subscribed.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public List<string> GetBotNamesList(int terminalIndex)
        {
            // The same three names are returned whatever terminalIndex is.
            return new List<string> { "Bot 1", "Bot 2", "Bot 3" };
        }

        public uint? GetCurrentLogin(int terminalIndex)
        {
            // A new Random is made on each call; Next excludes its upper bound, so the login is in
            // 10000 to 99998 and is never null.
            Random rnd = new Random();
            return (uint?)rnd.Next(10000, 99999);
        }

        public bool IsEnableToAddNewTerminal()
        {
            return true;
        }

        public void LoadBotParams(string fullExpertName, string TerminalID, out OptimisationInputData? optimisationInputData)
        {
            // The output is always null, so callers receive no optimisation input from this model.
            optimisationInputData = null;

            Console.WriteLine("LoadBotParams");
        }

        public void LoadOptimisations()
        {
            Console.WriteLine("LoadOptimisations");
        }

        public bool RemoveBotParams(string TerminalID)
        {
            Console.WriteLine("RemoveBotParams");
            // Reports success without removing anything.
            return true;
        }

        public void SelectNewBotsAfterOptimisation_forNewTerminal()
        {
            Console.WriteLine("SelectNewBotsAfterOptimisation_forNewTerminal");
        }

        public void StartOptimisationOrTest(List<TerminalAndBotItem> SelectedTerminals)
        {
            Console.WriteLine("StartOptimisationOrTest");
        }

        public void StartTest(ENUM_TableType TableType, int rowIndex)
        {
            Console.WriteLine("StartTest");
        }

        public void UpdateTerminalOptimisationsParams(OptimisationInputData optimisationInputData)
        {
            Console.WriteLine("UpdateTerminalOptimisationsParams");
        }
    }
}
