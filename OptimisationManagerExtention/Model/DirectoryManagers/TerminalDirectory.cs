using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OptimisationManagerExtention.Model.DirectoryManagers
{
    /// <summary>
    /// The data folders of the installed terminals: those under
    /// &lt;ApplicationData&gt;\MetaQuotes\Terminal that hold origin.txt.
    /// </summary>
    class TerminalDirectory
    {
        public List<DirectoryInfo> Terminals
        {
            get
            {
                DirectoryInfo root = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MetaQuotes", "Terminal"));
                if (!root.Exists) return new List<DirectoryInfo>();
                return root.GetDirectories().Where(x => File.Exists(Path.Combine(x.FullName, "origin.txt"))).ToList();
            }
        }
    }
}
