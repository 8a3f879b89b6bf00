using System;
using System.Collections.Generic;
using OptimisationManagerExtention.Model.Terminal;

namespace OptimisationManagerExtention.ViewModel
{
    /// <summary>
    /// One row of the window's list of chosen terminals: the terminal's experts, the one chosen,
    /// and where and how it is run.
    /// </summary>
    class TerminalAndBotItem
    {
        public string TerminalID { get; set; }
        public List<string> Experts { get; set; } = new List<string>();

        private string expert;
        /// <summary>
        /// Choosing an expert raises ExpertChanged, so that its parameters are loaded.
        /// </summary>
        public string Expert
        {
            get => expert;
            set
            {
                expert = value;
                ExpertChanged?.Invoke(this);
            }
        }
        public event Action<TerminalAndBotItem> ExpertChanged;

        public uint? Login { get; set; }
        public string Pass { get; set; }
        public string CertPass { get; set; }
        public string Server { get; set; }
        public string AssetName { get; set; }
        public DateTime From { get; set; }
        public DateTime Till { get; set; }
        public ENUM_Timeframes GetTF { get; set; }
        public ENUM_OptimisationMode GetOptimisationMode { get; set; }
    }
}
