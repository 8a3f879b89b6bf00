/*
 * Reads a spreadsheet report stored as XML. The constructor loads the file, copies the
 * Workbook/DocumentProperties fields into properties and takes the first table row as the column
 * names. Read then walks the remaining rows through one shared enumerator and turns each cell into
 * a double, DateTime, bool or string according to its ss:Type attribute. MainReportReaderCreator
 * is the concrete factory behind the abstract ReportReaderCreator and returns a plain
 * ReportReader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace OptimisationManagerExtention.Model.FileReaders
{
    abstract class ReportReaderCreator
    {
        public abstract ReportReader Create(string path);
    }
    class MainReportReaderCreator : ReportReaderCreator
    {
        public override ReportReader Create(string path) => new ReportReader(path);
    }

    class ReportReader : IDisposable
    {
        public ReportReader(string path)
        {
            GetDocumentProperties(path);
        }

        XmlDocument document = new XmlDocument();

        /// <summary>
        /// The constructor leaves this on the header row, so the first Read returns the first data
        /// row.
        /// </summary>
        IEnumerator enumerator;
        protected List<string> columns = new List<string>();
       
        /// <summary>
        /// Returns a copy, so callers cannot change the names that Read pairs with cells.
        /// </summary>
        public List<string> ColumnNames => new List<string>(columns);
        public string Title { get; protected set; }
        public string Author { get; protected set; }
        public DateTime Created { get; protected set; }
        public string Server { get; protected set; }
        public Deposit InitialDeposit { get; protected set; }
        public int Leverage { get; protected set; }


        /// <summary>
        /// Cells are paired with column names by position; a row with fewer cells than columns
        /// makes items[i] null and throws.
        /// </summary>
        public virtual bool Read(out List<KeyValuePair<string, object>> row)
        {
            row = new List<KeyValuePair<string, object>>();
            if (enumerator == null) return false;
            bool read = enumerator.MoveNext();
            if (read)
            {
                XmlNodeList items = (enumerator.Current as XmlElement).ChildNodes;
                for (int i = 0; i < columns.Count; i++)
                {
                    string value = items[i]["Data"].InnerText;
                    string type_str = items[i]["Data"].Attributes["ss:Type"].Value;
                    KeyValuePair<string, object> column = new KeyValuePair<string, object>(columns[i], ConvertToType(value, type_str));
                    row.Add(column);
                }
            }
            return read;
        }
        /// <summary>
        /// Reset moves before the first row, and the extra MoveNext skips the header, so Read again
        /// starts at the first data row.
        /// </summary>
        public void ResetReader()
        {
            if (enumerator == null) return;
            enumerator.Reset();
            enumerator.MoveNext();
        }
        /// <summary>
        /// Number text has its dots turned into commas and is parsed with a comma decimal
        /// separator, so either mark is accepted. Boolean first tries true or false text and
        /// otherwise treats the integer 1 as true and any other integer as false.
        /// </summary>
        private object ConvertToType(string value, string type)
        {
            switch (type)
            {
                case "Number":
                    NumberFormatInfo provider = new NumberFormatInfo()
                    {
                        NumberDecimalSeparator = ","
                    };
                    return Convert.ToDouble(value.Replace('.', ','), provider);
                case "DateTime":
                    return Convert.ToDateTime(value);
                case "Boolean":
                    try
                    {
                        return Convert.ToBoolean(value.ToLower());
                    }
                    catch (Exception)
                    {
                        return Convert.ToInt32(value) == 1;
                    }
                default: return value;
            }
        }


        public void Dispose()
        {
            document.RemoveAll();
        }

        protected virtual void GetDocumentProperties(string path)
        { 
            document.Load(path);
            Title = document["Workbook"]["DocumentProperties"]["Title"].InnerText;
            Author = document["Workbook"]["DocumentProperties"]["Author"].InnerText;
            string created = document["Workbook"]["DocumentProperties"]["Created"].InnerText;
            // Dropping the trailing Z keeps the clock time as written instead of converting it
            // from UTC to local time.
            Created = Convert.ToDateTime(created.Replace("Z",""));
            Server = document["Workbook"]["DocumentProperties"]["Server"].InnerText;
            // Expects an amount and a currency separated by a space, so 10000 USD gives Value
            // 10000 and Currency USD.
            string[] deposit = document["Workbook"]["DocumentProperties"]["Deposit"].InnerText.Split(' ');
            InitialDeposit = new Deposit(Convert.ToDouble(deposit[0]), deposit[1]);
            Leverage = Convert.ToInt32(document["Workbook"]["DocumentProperties"]["Leverage"].InnerText);

            enumerator = document["Workbook"]["Worksheet"]["Table"].ChildNodes.GetEnumerator();
            enumerator.MoveNext(); // переносим перечислитель на столбцы с названиями
            // The header cells give the column names in table order.
            foreach (XmlElement item in enumerator.Current as XmlElement)
            {
                columns.Add(item["Data"].InnerText);
            }
        }
    }

    struct Deposit
    {
        public Deposit(double value, string currency)
        {
            Value = value;
            Currency = currency;
        }
        public double Value { get; }
        public string Currency { get; }
    }

}
