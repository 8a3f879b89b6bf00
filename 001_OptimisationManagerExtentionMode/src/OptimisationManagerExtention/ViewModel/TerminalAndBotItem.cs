using System;
using OptimisationManagerExtention.Model.Terminal;

namespace OptimisationManagerExtention.ViewModel
{
    /// <summary>
    /// One row of the window's list of chosen terminals: where and how its expert is run.
    /// </summary>
    class TerminalAndBotItem
    {
        public string TerminalID { get; set; }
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
