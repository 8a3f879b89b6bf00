/*
 * Round-trips optimiser settings through OptimisatorSettingsManager instances that share one
 * directory. One instance writes the config-creator data, the optimisation input data and the
 * set-file parameters, then is disposed. A second instance on the same path reads them back.
 * Comparer_Settings decides equality: the IComparer overload matches ParamsItem lists, and typed
 * overloads check the two input-data objects field by field, treating blank strings on both sides
 * as equal.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using OptimisationManagerExtention.Model;
using OptimisationManagerExtention.Model.FileReaders;
using OptimisationManagerExtention.Model.OptimisationManager;
using OptimisationManagerExtention.Model.Terminal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace OptimisationManagerExtentionTests
{
    [TestClass]
    public class OptimisatorSettingsManagerTest
    {
        /// <summary>
        /// The working directory is both where Settings.xml is cleared and the path handed to every
        /// manager instance.
        /// </summary>
        static string path = Environment.CurrentDirectory;

        static ConfigCreator_inputData configCreatorData;

        static OptimisationInputData optData;

        static List<ParamsItem>Params;


        /// <summary>
        /// Runs once before any test in the class, so the shared static data and the removal of
        /// Settings.xml happen a single time, not per test.
        /// </summary>
        [ClassInitialize]
        static public void SetUp(TestContext testContext) {

            if (File.Exists(Path.Combine(path, "Settings.xml")))
                File.Delete(Path.Combine(path, "Settings.xml"));

            // Server and CertPass are left unset, so the comparer relies on strCmp treating them
            // as blank on both sides after the round trip.
            configCreatorData = new ConfigCreator_inputData {
            TerminalID = "D0E8209F77C8CF37AD8BF550E51FF075"
            ,  Login =152025
            , TF = ENUM_Timeframes.D1
            , From = DateTime.Now.Date.AddYears(-1)
            , OptimisationMode = ENUM_OptimisationMode.Slow_complete_algorithm
            , Pass= "qwerty123"
            , pathToBot = @"Advisors\ExpertMACD.ex5"
            , ReportName = "MyTestReport"
            , setFileName = "ExpertMACD.set"
            , Symbol = "Si Splice"
            , Till = DateTime.Now.Date
          
            };
            optData = new OptimisationInputData()
            {
                Currency = "Rub",
                ForvardDate = DateTime.Now.Date.AddMonths(-1),
                IsVisual = true,
                Deposit = 10000,
                Laverage = "1:1",
                DepositIndex = 0,
                ExecutionDelayIndex = 1,
                ModelIndex = 1,
                CurrencyIndex = 2,
                LaverageIndex = 0,
                OptimisationCriteriaIndex = 0
};

           // The three items cover an optimised parameter with a range, a fixed parameter with
           // null range fields, and a fixed parameter whose range is filled but not optimised.
           Params = new List<ParamsItem>
            {
                new ParamsItem("Param 1"){ Start="1", Step="1", Stop="2", Value="3", IsOptimize=true },
                new ParamsItem("Param 2"){ Start=null, Step=null, Stop=null, Value="MyValue", IsOptimize=false },
                new ParamsItem("Param 3"){ Start="2", Step="10", Stop="200", Value="3000", IsOptimize=false },



            };
        }

        /// <summary>
        /// One comparer instance serves both the list assertion and the two typed field-by-field
        /// checks.
        /// </summary>
        readonly Comparer_Settings comparer = new Comparer_Settings();

        [TestMethod]
        public void RWTest_Expected_InputData()
        {
            // The using block ensures the writing instance is disposed before the reading instance
            // is constructed on the same path.
            using (var os = new OptimisatorSettingsManager(path)) {

            
            os.ConfigCreator_inputData = configCreatorData;
            os.OptimisationInputData = optData;
            os.SetFileParams = Params;
                   
            };



            // A fresh instance has only what the first one left in the directory, so matching
            // values prove they were persisted rather than kept in memory.
            using (var os2 = new OptimisatorSettingsManager(path))
            {
                var configData = os2.ConfigCreator_inputData;
                var optimisationData = os2.OptimisationInputData;
                var settingsparam = os2.SetFileParams; 
                // CollectionAssert checks count and order and treats a Compare result of 0 as
                // equal for each pair of items.
                CollectionAssert.AreEqual(Params, settingsparam, comparer);
                Assert.AreEqual(true, comparer.Compare(optimisationData, optData));
                Assert.AreEqual(true, comparer.Compare(configData, configCreatorData));
            };



           

        }

    }

    /// <summary>
    /// Serves two roles: the IComparer member orders ParamsItem objects by a combined text key,
    /// while the bool overloads only answer equal or not equal.
    /// </summary>
    class Comparer_Settings : IComparer
    {
        public int Compare(object x, object y)
        {

            var X = (ParamsItem)x; var Y = (ParamsItem)y;
            // Null range fields interpolate as empty text; e.g. Param 2 becomes "Param
            // 2=MyValue||||||||N", so null and empty Start, Step and Stop compare alike.
            string xParam = $"{X.Variable}={X.Value}||{X.Start}||{X.Step}||{X.Stop}||{(X.IsOptimize ? "Y":"N")}";
            string yParam = $"{Y.Variable}={Y.Value}||{Y.Start}||{Y.Step}||{Y.Stop}||{(Y.IsOptimize ? "Y" : "N")}";

            return xParam.CompareTo(yParam);
        }


        /// <summary>
        /// Returns true only when every listed field matches; enums and Login use ==, strings use
        /// strCmp and dates use an exact CompareTo.
        /// </summary>
        public bool Compare(ConfigCreator_inputData x, ConfigCreator_inputData y)
        {

         

            bool TF = x.TF == y.TF;

            bool Login = x.Login == y.Login;

            bool TerminalID = strCmp(x.TerminalID, y.TerminalID);

            bool pathToBot = strCmp(x.pathToBot, y.pathToBot);

            bool setFileName = strCmp(x.setFileName, y.setFileName);

            bool Pass = strCmp(x.Pass, y.Pass);

            bool CertPass = strCmp(x.CertPass, y.CertPass);

            bool Server = strCmp(x.Server, y.Server);

            bool Symbol = strCmp(x.Symbol, y.Symbol);

            bool ReportName = strCmp(x.ReportName, y.ReportName);

            // Exact comparison includes the time part; the test data uses DateTime.Now.Date, so
            // only midnight values are written.
            bool From = x.From.CompareTo(y.From) == 0;

            bool Till = x.Till.CompareTo(y.Till) == 0;

            bool OptimisationMode = x.OptimisationMode == y.OptimisationMode;

            return TF && Login && TerminalID && pathToBot && setFileName
                && Pass && CertPass && Server && Symbol && ReportName
                && From && Till && OptimisationMode;
        }

        bool strCmp(string x, string y)
        {

            // IsNullOrWhiteSpace already covers null and empty, so either check alone gives the
            // same xIsBlank.
            var xIsBlank = String.IsNullOrEmpty(x) || String.IsNullOrWhiteSpace(x);
            var yIsBlank = String.IsNullOrEmpty(y) || String.IsNullOrWhiteSpace(y);

            // Non-blank strings must match exactly through CompareTo; e.g. "a" against null gives
            // 1, so the result is false.
            return (xIsBlank && yIsBlank) || (x != null && x.CompareTo(y) == 0);

        }
      
        /// <summary>
        /// Login is compared even though the test's initializer does not set it, so both sides only
        /// need to agree on whatever value each one holds.
        /// </summary>
        public bool Compare(OptimisationInputData x, OptimisationInputData y)
        {

            bool Login = x.Login == y.Login;

            bool ForvardDate = x.ForvardDate.CompareTo(y.ForvardDate) == 0;

            bool IsVisual = x.IsVisual == y.IsVisual;

            // Deposit is compared with ==, so any change to the stored number, including rounding,
            // makes the match fail.
            bool Deposit = x.Deposit == y.Deposit;

            bool Laverage = strCmp(x.Laverage, y.Laverage);

            bool Currency = strCmp(x.Currency, y.Currency);

            bool DepositIndex = x.DepositIndex == y.DepositIndex;

            bool ExecutionDelayIndex = x.ExecutionDelayIndex==y.ExecutionDelayIndex;

            bool ModelIndex = x.ModelIndex == y.ModelIndex;

            bool CurrencyIndex = x.CurrencyIndex == y.CurrencyIndex;

            bool LaverageIndex = x.LaverageIndex == y.LaverageIndex;

            bool OptimisationCriteriaIndex = x.OptimisationCriteriaIndex == y.OptimisationCriteriaIndex;

            return Login&& ForvardDate && IsVisual && Deposit && Laverage && Currency && DepositIndex
                && ExecutionDelayIndex && ModelIndex  && CurrencyIndex && LaverageIndex&& OptimisationCriteriaIndex;
        }
    }
}
