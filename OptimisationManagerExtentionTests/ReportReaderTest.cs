/*
 * Tests a report reader against a small spreadsheet-XML optimisation report that is written to the
 * working directory once for the whole class. SetUp writes the file and opens one static
 * ReportReader, which both tests share and ClearReport disposes before deleting the file.
 * Property_Test checks the header metadata and the column names, and Read_And_Reset_Test reads
 * every data row twice with a reset in between. Rows are compared through Comparer_Report, which
 * turns each key/value pair into text, so only the printed form of a value matters and not its
 * runtime type.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using OptimisationManagerExtention.Model.FileReaders;

namespace OptimisationManagerExtentionTests
{
    [TestClass]
    public class ReportReaderTest
    {
        /// <summary>
        /// Passed to CollectionAssert so that the pairs in each row are matched one by one, in
        /// order, by their text form.
        /// </summary>
        private readonly Comparer_Report comparer = new Comparer_Report();

        /// <summary>
        /// The path is fixed, so SetUp and ClearReport both work on the same file in the test run's
        /// current directory.
        /// </summary>
        private static string ReportName = Environment.CurrentDirectory + "\\Report.xml";
        /// <summary>
        /// Static because it is created in a static ClassInitialize method; both tests use this one
        /// instance, so any read position left by one test carries into the other.
        /// </summary>
        private static ReportReader reader;

        /// <summary>
        /// MSTest runs this once before any test in the class, so the fixture file and the reader
        /// exist before either test starts.
        /// </summary>
        [ClassInitialize]
        public static void SetUp(TestContext testContext)
        {
            // Removes a report left behind by an earlier run, so the reader sees only the three
            // rows written below.
            if (File.Exists(ReportName)) File.Delete(ReportName);

            using (FileStream stream = File.Create(ReportName))
            {
                // GetBytes returns only the encoded text; the byte-order mark chosen in the
                // constructor is not part of this array, so the file starts directly with the XML
                // declaration.
                byte[] txt = new UTF8Encoding(true).GetBytes(
@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<?mso-application progid=""Excel.Sheet""?>
<Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet""
xmlns:o=""urn:schemas-microsoft-com:office:office""
xmlns:x=""urn:schemas-microsoft-com:office:excel""
xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet""
xmlns:html=""http://www.w3.org/TR/REC-html40"">
<DocumentProperties xmlns=""urn:schemas-microsoft-com:office:office"">
<Title>Moving Average EURUSD,H1 2018.01.01-2019.01.01</Title>
<Author>MetaQuotes Software Corp.</Author>
<Revision>1</Revision>
<Created>2019-05-18T17:38:08Z</Created>
<Company>Copyright 2000-2019, MetaQuotes Software Corp.</Company>
<Version>500</Version>
<Build>0</Build>
<Server>MetaQuotes-Demo</Server>
<Deposit>10000 USD</Deposit>
<Leverage>100</Leverage>
<Condition>0</Condition>
</DocumentProperties>
<Styles>
<Style ss:ID=""ce0""><NumberFormat ss:Format=""0""/></Style>
<Style ss:ID=""ce1""><NumberFormat ss:Format=""0.0""/></Style>
<Style ss:ID=""ce2""><NumberFormat ss:Format=""0.00""/></Style>
<Style ss:ID=""ce3""><NumberFormat ss:Format=""0.000""/></Style>
<Style ss:ID=""ce4""><NumberFormat ss:Format=""0.0000""/></Style>
<Style ss:ID=""ce5""><NumberFormat ss:Format=""0.00000""/></Style>
<Style ss:ID=""ce6""><NumberFormat ss:Format=""0.000000""/></Style>
<Style ss:ID=""ce7""><NumberFormat ss:Format=""0.0000000""/></Style>
<Style ss:ID=""ce8""><NumberFormat ss:Format=""0.00000000""/></Style>
<Style ss:ID=""ce11""><NumberFormat ss:Format=""Fixed""/></Style>
<Style ss:ID=""ce12""><NumberFormat ss:Format=""General Date""/></Style>
<Style ss:ID=""ce13""><NumberFormat ss:Format=""0.00000""/></Style>
</Styles>
<Worksheet ss:Name=""Tester Optimizator Results"">
<Table>
<Row>
<Cell><Data ss:Type=""String"">Pass</Data></Cell>
<Cell><Data ss:Type=""String"">Result</Data></Cell>
<Cell><Data ss:Type=""String"">Profit</Data></Cell>
<Cell><Data ss:Type=""String"">Expected Payoff</Data></Cell>
<Cell><Data ss:Type=""String"">Profit Factor</Data></Cell>
<Cell><Data ss:Type=""String"">Recovery Factor</Data></Cell>
<Cell><Data ss:Type=""String"">Sharpe Ratio</Data></Cell>
<Cell><Data ss:Type=""String"">Custom</Data></Cell>
<Cell><Data ss:Type=""String"">Equity DD %</Data></Cell>
<Cell><Data ss:Type=""String"">Trades</Data></Cell>
<Cell><Data ss:Type=""String"">MaximumRisk</Data></Cell>
<Cell><Data ss:Type=""String"">DecreaseFactor</Data></Cell>
<Cell><Data ss:Type=""String"">MovingPeriod</Data></Cell>
<Cell><Data ss:Type=""String"">MovingShift</Data></Cell>
</Row>
<Row>
<Cell><Data ss:Type=""Number"">4294967424</Data></Cell>
<Cell ss:StyleID=""ce2""><Data ss:Type=""Number"">10603.73</Data></Cell>
<Cell ss:StyleID=""ce2""><Data ss:Type=""Number"">603.73</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">8.749710</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">1.257785</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">0.434469</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">0.053446</Data></Cell>
<Cell><Data ss:Type=""Number"">0</Data></Cell>
<Cell ss:StyleID=""ce11""><Data ss:Type=""Number"">12.4021</Data></Cell>
<Cell><Data ss:Type=""Number"">69</Data></Cell>
<Cell><Data ss:Type=""Number"">0.046</Data></Cell>
<Cell><Data ss:Type=""Number"">4.5</Data></Cell>
<Cell><Data ss:Type=""Number"">90</Data></Cell>
<Cell><Data ss:Type=""Number"">48</Data></Cell>
</Row>
<Row>
<Cell><Data ss:Type=""Number"">4294967425</Data></Cell>
<Cell ss:StyleID=""ce2""><Data ss:Type=""Number"">3396.65</Data></Cell>
<Cell ss:StyleID=""ce2""><Data ss:Type=""Number"">-6603.35</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">-52.826800</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">0.629547</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">-0.821295</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">-0.093702</Data></Cell>
<Cell><Data ss:Type=""Number"">0</Data></Cell>
<Cell ss:StyleID=""ce11""><Data ss:Type=""Number"">72.3402</Data></Cell>
<Cell><Data ss:Type=""Number"">125</Data></Cell>
<Cell><Data ss:Type=""Number"">0.182</Data></Cell>
<Cell><Data ss:Type=""Number"">30.0</Data></Cell>
<Cell><Data ss:Type=""Number"">33</Data></Cell>
<Cell><Data ss:Type=""Number"">32</Data></Cell>
</Row>
<Row>
<Cell><Data ss:Type=""Number"">4294967426</Data></Cell>
<Cell ss:StyleID=""ce2""><Data ss:Type=""Number"">2374.64</Data></Cell>
<Cell ss:StyleID=""ce2""><Data ss:Type=""Number"">-7625.36</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">-95.317000</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">0.381214</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">-0.824397</Data></Cell>
<Cell ss:StyleID=""ce13""><Data ss:Type=""Number"">-0.246192</Data></Cell>
<Cell><Data ss:Type=""Number"">0</Data></Cell>
<Cell ss:StyleID=""ce11""><Data ss:Type=""Number"">80.2928</Data></Cell>
<Cell><Data ss:Type=""Number"">80</Data></Cell>
<Cell><Data ss:Type=""Number"">0.176</Data></Cell>
<Cell><Data ss:Type=""Number"">28.5</Data></Cell>
<Cell><Data ss:Type=""Number"">78</Data></Cell>
<Cell><Data ss:Type=""Number"">45</Data></Cell>
</Row>
</Table>
</Worksheet>
</Workbook>");

                // The whole document is written in one call, and the using block closes the stream
                // before the reader is built.
                stream.Write(txt, 0, txt.Length);
            }

            // Created after the stream is closed, so the reader opens a complete file that no
            // other handle holds.
            reader = new ReportReader(ReportName);
        }

        /// <summary>
        /// Runs once after all tests; the reader is disposed first so that File.Delete does not
        /// meet a file still held open by it.
        /// </summary>
        [ClassCleanup]
        public static void ClearReport()
        {
            reader.Dispose();
            File.Delete(ReportName);
        }

        [TestMethod]
        public void Property_Test()
        {
            // The order must match the header row's cells exactly, because
            // CollectionAssert.AreEqual checks position as well as content.
            List<string> expColNames = new List<string>
            {
                "Pass", "Result", "Profit", "Expected Payoff", "Profit Factor", "Recovery Factor",
                "Sharpe Ratio", "Custom", "Equity DD %", "Trades",
                "MaximumRisk", "DecreaseFactor", "MovingPeriod", "MovingShift"
            };
            string expTitle = "Moving Average EURUSD,H1 2018.01.01-2019.01.01";
            string expAuthor = "MetaQuotes Software Corp.";
            // The trailing Z from the file is left off here, so the expected value keeps the
            // written clock time; DateTime equality compares ticks and ignores Kind.
            DateTime expDT = Convert.ToDateTime("2019-05-18T17:38:08");
            string expServer = "MetaQuotes-Demo";
            // Compared below as text built from Value and Currency, so this separate instance
            // matches the reader's result when those two fields agree, whatever Deposit's own
            // equality does.
            Deposit expDeposit = new Deposit(10000, "USD");
            int expLeverage = 100;

            List<string> resColNames = reader.ColumnNames;
            string resTitle = reader.Title;
            string resAuthor = reader.Author;
            DateTime resDT = reader.Created;
            string resServer = reader.Server;
            Deposit resDeposit = reader.InitialDeposit;
            int resLeverage = reader.Leverage;

            CollectionAssert.AreEqual(expColNames, resColNames, "Columns are not the same");
            Assert.AreEqual(expTitle, resTitle, "Title is different");
            Assert.AreEqual(expAuthor, resAuthor, "Author is different");
            Assert.AreEqual(expDT, resDT, "Created DT is different");
            Assert.AreEqual(expServer, resServer, "Server is different");
            Assert.AreEqual(
                $"{expDeposit.Value} {expDeposit.Currency}",
                $"{resDeposit.Value} {resDeposit.Currency}",
                "Deposit is different");
            Assert.AreEqual(expLeverage, resLeverage, "Leverage is different");
        }

        [TestMethod]
        public void Read_And_Reset_Test()
        {

            // Every cell is expected back as a double, one list per data row in file order; the
            // header row is not among them.
            List<KeyValuePair<string, object>>[] expected = {
                new List<KeyValuePair<string, object>>()
            {
                // The pass number is larger than int.MaxValue, so it is written as a double
                // literal; with the comparer, 4294967424d prints as Pass=4294967424.
                new KeyValuePair<string, object>("Pass",4294967424d ),
                new KeyValuePair<string, object>("Result",10603.73 ),
                new KeyValuePair<string, object>("Profit", 603.73),
                new KeyValuePair<string, object>("Expected Payoff", 8.749710),
                new KeyValuePair<string, object>("Profit Factor", 1.257785),
                new KeyValuePair<string, object>("Recovery Factor", 0.434469),
                new KeyValuePair<string, object>("Sharpe Ratio", 0.053446),
                new KeyValuePair<string, object>("Custom", 0d),
                new KeyValuePair<string, object>("Equity DD %", 12.4021),
                new KeyValuePair<string, object>("Trades", 69d),
                new KeyValuePair<string, object>("MaximumRisk", 0.046),
                new KeyValuePair<string, object>("DecreaseFactor", 4.5),
                new KeyValuePair<string, object>("MovingPeriod", 90d),
                new KeyValuePair<string, object>("MovingShift", 48d)
            },

            new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("Pass", 4294967425d ),
                new KeyValuePair<string, object>("Result",3396.65 ),
                new KeyValuePair<string, object>("Profit", -6603.35),
                new KeyValuePair<string, object>("Expected Payoff", -52.8268),
                new KeyValuePair<string, object>("Profit Factor", 0.629547),
                new KeyValuePair<string, object>("Recovery Factor", -0.821295),
                new KeyValuePair<string, object>("Sharpe Ratio",-0.093702 ),
                new KeyValuePair<string, object>("Custom", 0d),
                new KeyValuePair<string, object>("Equity DD %", 72.3402),
                new KeyValuePair<string, object>("Trades", 125d),
                new KeyValuePair<string, object>("MaximumRisk", 0.182),
                new KeyValuePair<string, object>("DecreaseFactor",30d),
                new KeyValuePair<string, object>("MovingPeriod", 33d),
                new KeyValuePair<string, object>("MovingShift", 32d)
            },

            new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("Pass", 4294967426d ),
                new KeyValuePair<string, object>("Result",2374.64 ),
                new KeyValuePair<string, object>("Profit", -7625.36),
                new KeyValuePair<string, object>("Expected Payoff", -95.317),
                new KeyValuePair<string, object>("Profit Factor", 0.381214),
                new KeyValuePair<string, object>("Recovery Factor", -0.824397),
                new KeyValuePair<string, object>("Sharpe Ratio", -0.246192),
                new KeyValuePair<string, object>("Custom", 0d),
                new KeyValuePair<string, object>("Equity DD %", 80.2928),
                new KeyValuePair<string, object>("Trades", 80d),
                new KeyValuePair<string, object>("MaximumRisk", 0.176),
                new KeyValuePair<string, object>("DecreaseFactor", 28.5),
                new KeyValuePair<string, object>("MovingPeriod", 78d),
                new KeyValuePair<string, object>("MovingShift", 45d)
            }
            };

            // The first pass checks a full read from the start; the second pass, after
            // ResetReader, must yield the same three rows again, which shows that the reset
            // rewinds to the first data row rather than to the header.
            Test();
            reader.ResetReader();
            Test();

            // A local function, so both passes share the expected array and restart their row
            // index at zero.
            void Test()
            {
                int index = 0;

                // Read returns false once the rows run out, which ends the loop; the count after it
                // catches a reader that returns too few rows or none.
                while (reader.Read(out List<KeyValuePair<string, object>> lines))
                {
                    // The index also picks the expected row, so a fourth row from the reader would
                    // throw IndexOutOfRangeException rather than fail this assertion.
                    CollectionAssert.AreEqual(expected[index], lines, comparer, $"Collection at the index {index} is different");
                    index++;
                }
                Assert.AreEqual(expected.Length, index, "Rows read");
            }
        }
    }

    /// <summary>
    /// Turns each pair into "Key=Value" text, so a value that prints the same, such as 69 or 69d,
    /// counts as equal; -52.826800 in the file and -52.8268 here are the same double and both print
    /// as -52.8268.
    /// </summary>
    class Comparer_Report : IComparer
    {
        public int Compare(object x, object y)
        {
            // The casts throw InvalidCastException if a list holds anything other than
            // KeyValuePair<string, object>.
            KeyValuePair<string, object> pair1 = (KeyValuePair<string, object>)x;
            KeyValuePair<string, object> pair2 = (KeyValuePair<string, object>)y;

            // Interpolation formats with the current culture, but both sides go through it the
            // same way, so a comma decimal separator still gives matching strings.
            string xVal = $"{pair1.Key}={pair1.Value}";
            string yVal = $"{pair2.Key}={pair2.Value}";

            // CollectionAssert only checks whether this returns zero; the sign of a non-zero
            // result does not matter.
            return xVal.CompareTo(yVal);
        }
    }
}
