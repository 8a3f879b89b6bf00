using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OptimisationManagerExtention.Model.FileReaders
{
    abstract class SetFileManagerCreator
    {
        public abstract SetFileManager Create(string pathToFile, bool createIfNotExists);
    }
    class MainSetFileManagerCreator : SetFileManagerCreator
    {
        public override SetFileManager Create(string pathToFile, bool createIfNotExists)
            => new SetFileManager(pathToFile, createIfNotExists);
    }
    /// <summary>
    /// An expert's set file: one "name=value||start||step||stop||Y|N" line per parameter; a string
    /// input may be just "name=value", and ';' starts a comment.
    /// </summary>
    class SetFileManager
    {
        private List<ParamsItem> _params;
        /// <summary>
        /// The encoding the file was read with, kept when it is saved; the terminal writes UTF-16.
        /// </summary>
        private Encoding encoding = Encoding.Unicode;

        public SetFileManager(string pathToFile, bool createIfNotExists)
        {
            FileInfo = new FileInfo(pathToFile);
            if (createIfNotExists && !FileInfo.Exists)
                File.WriteAllText(FileInfo.FullName, "", encoding);
        }

        public FileInfo FileInfo { get; }

        /// <summary>
        /// Read from the file once, then the same items until SaveParams writes them.
        /// </summary>
        public List<ParamsItem> Params
        {
            get
            {
                if (_params == null)
                {
                    _params = new List<ParamsItem>();
                    string[] lines;
                    using (StreamReader reader = new StreamReader(FileInfo.FullName, new UTF8Encoding(false), true))
                    {
                        lines = reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                        encoding = reader.CurrentEncoding;
                    }
                    foreach (string line in lines)
                    {
                        int eq = line.IndexOf('=');
                        if (line.TrimStart().StartsWith(";") || eq < 0) continue;
                        string[] values = line.Substring(eq + 1).Split(new[] { "||" }, StringSplitOptions.None);
                        ParamsItem item = new ParamsItem(line.Substring(0, eq).Trim()) { Value = values[0] };
                        if (values.Length >= 5)
                        {
                            item.Start = values[1];
                            item.Step = values[2];
                            item.Stop = values[3];
                            item.IsOptimize = values[4].Trim() == "Y";
                        }
                        _params.Add(item);
                    }
                }
                return _params;
            }
        }

        /// <summary>
        /// Writes the items of Params over the file; the next Params reads the file again.
        /// </summary>
        public void SaveParams()
        {
            List<string> lines = new List<string>();
            foreach (ParamsItem item in Params)
            {
                lines.Add(string.IsNullOrEmpty(item.Start + item.Step + item.Stop) ? $"{item.Variable}={item.Value}" :
                    $"{item.Variable}={item.Value}||{item.Start}||{item.Step}||{item.Stop}||{(item.IsOptimize ? "Y" : "N")}");
            }
            File.WriteAllLines(FileInfo.FullName, lines, encoding);
            _params = null;
        }

        /// <summary>
        /// Copies the file over the given path and returns the manager of the copy.
        /// </summary>
        public SetFileManager DublicateFile(string path)
        {
            FileInfo.CopyTo(path, true);
            return new SetFileManager(path, false);
        }
    }

    /// <summary>
    /// One strategy parameter. The name is fixed when the item is created; values stay as text
    /// exactly as read or entered, and IsOptimize defaults to false.
    /// </summary>
    class ParamsItem
    {
        /// <summary>Название параметра</summary>
        public string Variable { get; } // неизменяемое значение

        public ParamsItem(string Name) => Variable = Name;
        public bool IsOptimize { get; set; } = false;
        public string Value { get; set; }
        public string Start { get; set; }
        public string Step { get; set; }
        public string Stop { get; set; }
    }
}
