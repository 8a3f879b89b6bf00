/*
 * Reads and writes the Settings.xml file in a report directory, which holds two groups of named
 * Item entries and a list of set-file parameters. The getters load the XML on first use and then
 * build new objects from it on every call; the setters only keep values in private fields. Dispose
 * clears the loaded document and rewrites the whole file from those kept values, but only once
 * both input-data structs and a non-empty parameter list have been set. AddItem and
 * AddParamElement write the two element shapes that GetItem and the SetFileParams getter read
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace OptimisationManagerExtention.Model.FileReaders
{
    /// <summary>
    /// Settings reach the file only through Dispose, so values given to the setters are lost unless
    /// the manager is disposed.
    /// </summary>
    class OptimisatorSettingsManager : IDisposable
    {
        private readonly string PathToReportDataDirectory;
        public OptimisatorSettingsManager(string pathToReportDataDirectory)
        {
            // Rejects null, empty and whitespace-only paths at construction, so a bad path fails
            // here rather than on the first file access.
            if (string.IsNullOrEmpty(pathToReportDataDirectory) || string.IsNullOrWhiteSpace(pathToReportDataDirectory))
            {
                throw new ArgumentException("Path to the Directory with report files is incorrect");
            }
            PathToReportDataDirectory = pathToReportDataDirectory;
        }

        /// <summary>
        /// Loaded lazily: a document with no child nodes counts as not loaded yet, so after Dispose
        /// clears it, the next getter reads the file again.
        /// </summary>
        private readonly XmlDocument document = new XmlDocument();
        protected readonly string SettingsFileName = "Settings.xml";
        /// <summary>
        /// Dates are read and written as a four-digit year, month and day joined by dots;
        /// ParseExact with a null provider uses the current culture.
        /// </summary>
        protected readonly string DTFormat = "yyyy.MM.dd";

        /// <summary>
        /// Setter values are kept only for Dispose, and the getters never read them; this list
        /// starts empty, so nothing is saved unless a non-empty list is assigned.
        /// </summary>
        List<ParamsItem> _setFileParams = new List<ParamsItem>();
        /// <summary>
        /// Null until the matching setter runs; Dispose saves only when both this field and
        /// _configInputData hold values.
        /// </summary>
        OptimisationInputData? _optimisationInputData = null;
        Model.OptimisationManager.ConfigCreator_inputData? _configInputData = null;


        public List<ParamsItem> SetFileParams
        {
            get
            {
                if (!document.HasChildNodes) // если документ не был загружен, то загружаем его
                    document.Load(Path.Combine(PathToReportDataDirectory, SettingsFileName));
                // The XmlElement indexers return null for a missing element, so a file without
                // Settings/SetFileParams throws NullReferenceException here.
                XmlElement setFileParams = document["Settings"]["SetFileParams"];
                List<ParamsItem> setFileParams_value = new List<ParamsItem>();
                // Every child element becomes one ParamsItem whatever its element name: the Name
                // attribute gives the variable, and the Value, Start, Step, Stop and IsOptimize
                // children fill the rest; IsOptimize text must be True or False, in any case, for
                // Convert.ToBoolean.
                foreach(XmlNode item in setFileParams.ChildNodes)
                {
                    setFileParams_value.Add(new ParamsItem(item.Attributes["Name"].Value)
                    {
                        Value = item["Value"].InnerText,
                        Start = item["Start"].InnerText,
                        Step = item["Step"].InnerText,
                        Stop = item["Stop"].InnerText,
                        IsOptimize = Convert.ToBoolean(item["IsOptimize"].InnerText)
                    });
                }
                // A new list is built on each call, so changes to it neither touch the document
                // nor reach Dispose unless the list is assigned back through the setter.
                return setFileParams_value;
            }
            set
            {
                // An empty list leaves the stored list unchanged, and a null one throws on Count.
                if (value.Count > 0) _setFileParams = value;
            }
        }
        public virtual OptimisationInputData OptimisationInputData
        {
            get
            {
                // Each field is the Item under Settings/OptimisationInputData whose Name equals
                // the field name; Convert.ToInt32 on empty text throws FormatException, whereas a
                // blank Login becomes null.
                return new OptimisationInputData()
                {
                    Login = StrToUintNullable(GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.Login))),
                    ForvardDate = DateTime.ParseExact(GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.ForvardDate)), DTFormat, null),
                    IsVisual = Convert.ToBoolean(GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.IsVisual))),
                    Deposit = Convert.ToInt32(GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.Deposit))),
                    Laverage = GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.Laverage)),
                    Currency = GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.Currency)),
                    DepositIndex = Convert.ToInt32(GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.DepositIndex))),
                    ExecutionDelayIndex = Convert.ToInt32(GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.ExecutionDelayIndex))),
                    ModelIndex = Convert.ToInt32(GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.ModelIndex))),
                    CurrencyIndex = Convert.ToInt32(GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.CurrencyIndex))),
                    LaverageIndex = Convert.ToInt32(GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.LaverageIndex))),
                    OptimisationCriteriaIndex = Convert.ToInt32(GetItem(NodeType.OptimisationInputData, nameof(OptimisationInputData.OptimisationCriteriaIndex)))
                };
            }
            // Stores the value for Dispose only; the getter keeps returning what the file holds
            // until the file is rewritten.
            set => _optimisationInputData = value;
        }
        public virtual Model.OptimisationManager.ConfigCreator_inputData ConfigCreator_inputData
        {
            get
            {
                // Uses the same lookup under Settings/ConfigCreator_inputData. TF and
                // OptimisationMode are stored as integers and cast back, so the text 16385 becomes
                // ENUM_Timeframes.H1, and a number the enum does not define still casts without
                // error.
                return new Model.OptimisationManager.ConfigCreator_inputData()
                {
                    TF = (Terminal.ENUM_Timeframes)Convert.ToInt32(GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.TF))),
                    Login = StrToUintNullable(GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.Login))),
                    TerminalID = GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.TerminalID)),
                    pathToBot = GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.pathToBot)),
                    setFileName = GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.setFileName)),
                    Pass = GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.Pass)),
                    CertPass = GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.CertPass)),
                    Server = GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.Server)),
                    Symbol = GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.Symbol)),
                    ReportName = GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.ReportName)),
                    From = DateTime.ParseExact(GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.From)), DTFormat, null),
                    Till = DateTime.ParseExact(GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.Till)), DTFormat, null),
                    OptimisationMode = (Terminal.ENUM_OptimisationMode)Convert.ToInt32(GetItem(NodeType.ConfigCreator_inputData, nameof(Model.OptimisationManager.ConfigCreator_inputData.OptimisationMode)))
                };
            }
            set => _configInputData = value;
        }
        public string GetItem(NodeType NodeName, string Name)
        {
            if (!document.HasChildNodes) // если документ не был загружен, то загружаем его
                document.Load(Path.Combine(PathToReportDataDirectory, SettingsFileName));
            XmlNode item = document.SelectSingleNode("/Settings/" + NodeName + "/Item[@Name='" + Name + "']");
            // SelectSingleNode returns null when no item matches, so a missing key throws
            // NullReferenceException here.
            return item.InnerText;
        }
        /// <summary>
        /// Blank text maps to null; otherwise Convert.ToUInt32 parses it and throws FormatException
        /// for non-numeric text and OverflowException for negative or too large values. Dispose
        /// writes a null Login as empty text, so null survives a save and reload.
        /// </summary>
        private uint? StrToUintNullable(string item)
        {
            return (string.IsNullOrEmpty(item) || string.IsNullOrWhiteSpace(item)) ? (uint?)null : Convert.ToUInt32(item);
        }
        
        public virtual void Dispose()
        {
            if (document != null) document.RemoveAll(); // очищаем содержимое файла конфигов
            // Saves only when both input-data structs and a non-empty parameter list were set;
            // otherwise the file on disk is left untouched, although the in-memory document is
            // already cleared.
            if (!(_configInputData.HasValue && _optimisationInputData.HasValue) || _setFileParams.Count == 0) return;
            // With a null encoding, XmlTextWriter writes UTF-8, and the file is replaced as a
            // whole.
            using (XmlTextWriter writer = new XmlTextWriter(Path.Combine(PathToReportDataDirectory, SettingsFileName), null))
            {
                writer.Formatting = Formatting.Indented;
                writer.IndentChar = '\t';
                writer.Indentation = 1;
                writer.WriteStartDocument(); // открывает документ
                // The root name Settings must match the /Settings paths used by GetItem and the
                // SetFileParams getter.
                writer.WriteStartElement("Settings");
                
                // Section names come from nameof and equal the NodeType member names that GetItem
                // puts into its path, so renaming the property or the enum member on only one side
                // breaks reading.
                writer.WriteStartElement(nameof(OptimisationInputData));
                AddItem(writer, nameof(OptimisationInputData.Login), _optimisationInputData.Value.Login.ToString());
                AddItem(writer, nameof(OptimisationInputData.ForvardDate), _optimisationInputData.Value.ForvardDate.ToString(DTFormat));
                AddItem(writer, nameof(OptimisationInputData.IsVisual), _optimisationInputData.Value.IsVisual.ToString());
                AddItem(writer, nameof(OptimisationInputData.Deposit), _optimisationInputData.Value.Deposit.ToString());
                AddItem(writer, nameof(OptimisationInputData.Laverage), _optimisationInputData.Value.Laverage);
                AddItem(writer, nameof(OptimisationInputData.Currency), _optimisationInputData.Value.Currency);
                AddItem(writer, nameof(OptimisationInputData.DepositIndex), _optimisationInputData.Value.DepositIndex.ToString());
                AddItem(writer, nameof(OptimisationInputData.ExecutionDelayIndex), _optimisationInputData.Value.ExecutionDelayIndex.ToString());
                AddItem(writer, nameof(OptimisationInputData.ModelIndex), _optimisationInputData.Value.ModelIndex.ToString());
                AddItem(writer, nameof(OptimisationInputData.CurrencyIndex), _optimisationInputData.Value.CurrencyIndex.ToString());
                AddItem(writer, nameof(OptimisationInputData.LaverageIndex), _optimisationInputData.Value.LaverageIndex.ToString());
                AddItem(writer, nameof(OptimisationInputData.OptimisationCriteriaIndex), _optimisationInputData.Value.OptimisationCriteriaIndex.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement(nameof(Model.OptimisationManager.ConfigCreator_inputData));
                // Enum values are written as integers, matching the Convert.ToInt32 casts in the
                // ConfigCreator_inputData getter.
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.TF), ((int)_configInputData.Value.TF).ToString());
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.Login), _configInputData.Value.Login.ToString());
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.TerminalID), _configInputData.Value.TerminalID.ToString());
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.pathToBot), _configInputData.Value.pathToBot);
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.setFileName), _configInputData.Value.setFileName);
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.Pass), _configInputData.Value.Pass);
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.CertPass), _configInputData.Value.CertPass);
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.Server), _configInputData.Value.Server);
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.Symbol), _configInputData.Value.Symbol);
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.ReportName), _configInputData.Value.ReportName);
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.From), _configInputData.Value.From.ToString(DTFormat));
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.Till), _configInputData.Value.Till.ToString(DTFormat));
                AddItem(writer, nameof(Model.OptimisationManager.ConfigCreator_inputData.OptimisationMode), ((int)_configInputData.Value.OptimisationMode).ToString());
                writer.WriteEndElement();


                // Each parameter becomes a Variable element with a Name attribute and Value,
                // Start, Step, Stop and IsOptimize children, the shape the SetFileParams getter
                // reads.
                writer.WriteStartElement(nameof(SetFileParams));
                foreach (ParamsItem item in _setFileParams)
                {
                    writer.WriteStartElement(nameof(ParamsItem.Variable));
                    writer.WriteStartAttribute("Name");
                    writer.WriteString(item.Variable);
                    writer.WriteEndAttribute();

                    AddParamElement(writer, nameof(ParamsItem.Value), item.Value);
                    AddParamElement(writer, nameof(ParamsItem.Start), item.Start);
                    AddParamElement(writer, nameof(ParamsItem.Step), item.Step);
                    AddParamElement(writer, nameof(ParamsItem.Stop), item.Stop);
                    AddParamElement(writer, nameof(ParamsItem.IsOptimize), item.IsOptimize.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndDocument(); // окончание документа
                writer.Close();
            }
        }

        /// <summary>
        /// Writes an Item element whose Name attribute holds the key and whose text holds the
        /// value, the shape GetItem selects; WriteString escapes characters such as the ampersand
        /// and the less-than sign.
        /// </summary>
        internal static void AddItem(XmlTextWriter writer, string Name, string Value)
        {
            writer.WriteStartElement("Item");
            writer.WriteStartAttribute("Name");
            writer.WriteString(Name);
            writer.WriteEndAttribute();
            writer.WriteString(Value);
            writer.WriteEndElement();
        }
        internal static void AddParamElement(XmlTextWriter writer, string Node, string Value)
        {
            writer.WriteStartElement(Node);
            writer.WriteString(Value);
            writer.WriteEndElement();
        }
    }
}
