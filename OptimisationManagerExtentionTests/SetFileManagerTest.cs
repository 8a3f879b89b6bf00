/*
 * Tests a manager for parameter set files, each line of which holds a name and then a value,
 * start, step, stop and a flag, split by double bars. Before every test a four-line Params.set is
 * rewritten and a fresh SetFileManager opens it, so a save made in one test cannot reach another.
 * The tests cover creating a missing file, reading the parameters, saving changed optimise flags
 * and copying to a second file. Comparer_SetFile compares items by joining all six fields into one
 * string.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using OptimisationManagerExtention.Model.FileReaders;

namespace OptimisationManagerExtentionTests
{
    [TestClass]
    public class SetFileManagerTest
    {
        private readonly Comparer_SetFile comparer = new Comparer_SetFile();

        private static string ParamsName = System.Environment.CurrentDirectory + "\\Params.set";
        private static string ParamsDuplicateFile = System.Environment.CurrentDirectory + "\\ParamsDuplicate.set";
        /// <summary>
        /// An instance field, set again by TestSetUp before each test method.
        /// </summary>
        private SetFileManager setManager;

        /// <summary>
        /// Runs before every test, so SaveParams_ChangeIsOptimise always starts from the flags
        /// being N.
        /// </summary>
        [TestInitialize]
        public void TestSetUp()
        {
            if (File.Exists(ParamsName)) File.Delete(ParamsName);

            using (FileStream stream = File.Create(ParamsName))
            {
                // Each line is Name=value||start||step||stop||flag; GetExpectedParams expects
                // these fields as the same strings, so 0.002000 stays 0.002000 and is not
                // normalised.
                byte[] txt = new UTF8Encoding(true)
                    .GetBytes(@"MaximumRisk=0.02||0.02||0.002000||0.200000||N
DecreaseFactor=3||3||0.300000||30.000000||N
MovingPeriod=12||12||1||120||N
MovingShift=6||6||1||60||N");
                stream.Write(txt, 0, txt.Length);
            }

            // The false argument opens the existing file; CreateNewEmptyFile_Test uses true to get
            // a file that does not exist yet.
            setManager = new SetFileManager(ParamsName, false);
        }

        /// <summary>
        /// File.Delete does not throw when a file is already gone, so this also works after tests
        /// that removed ParamsDuplicate.set themselves.
        /// </summary>
        [ClassCleanup]
        public static void CleadUp()
        {
            File.Delete(ParamsName);
            File.Delete(ParamsDuplicateFile);
        }

        [TestMethod]
        public void CreateNewEmptyFile_Test()
        {
            bool expVal = true;
            // The instance is thrown away; only whether the constructor left a file at the path is
            // checked.
            new SetFileManager(ParamsDuplicateFile, true);
            bool resVal = File.Exists(ParamsDuplicateFile);
            File.Delete(ParamsDuplicateFile);

            Assert.AreEqual(expVal, resVal);
        }

        [TestMethod]
        public void ParamsGetter_FirstLoad_Test()
        {
            List<ParamsItem> expParams = GetExpectedParams(false);
            List<ParamsItem> resParams = setManager.Params;
            CollectionAssert.AreEqual(expParams, resParams, comparer);
        }

        [TestMethod]
        public void SaveParams_ChangeIsOptimise_Was_False_expected_True_Test()
        {
            List<ParamsItem> expParams = GetExpectedParams(true);
            List<ParamsItem> saveParams = setManager.Params;

            // Sets the optimise flag on the items that Params returned, so the save below has
            // changed data to write.
            for(int i = 0; i < saveParams.Count; i++)
            {
                saveParams[i].IsOptimize = true;
            }

            setManager.SaveParams();
            saveParams.Clear();
            // The cleared list is replaced by a new call to Params, so the assertion checks what
            // the manager returns after SaveParams.
            saveParams = setManager.Params;

            CollectionAssert.AreEqual(expParams, saveParams, comparer);
        }

        [TestMethod]
        public void DuplicateFile_Test()
        {
            List<ParamsItem> inputParams = setManager.Params;
            // Removing any earlier copy means the File.Exists check below can only pass if
            // DublicateFile created the file.
            if (File.Exists(ParamsDuplicateFile)) File.Delete(ParamsDuplicateFile);

            SetFileManager resultManager = setManager.DublicateFile(ParamsDuplicateFile);

            bool isNewFile = File.Exists(ParamsDuplicateFile);
            List<ParamsItem> resultParams = resultManager.Params;

            Assert.AreEqual(true, isNewFile, "File wasn`t creared!");
            CollectionAssert.AreEqual(inputParams, resultParams, comparer);
        }

        /// <summary>
        /// Builds the items that the fixture file should yield, in file order, with one shared
        /// flag; false matches the N in every line.
        /// </summary>
        private List<ParamsItem> GetExpectedParams(bool isOptimise)
        {
            List<ParamsItem> expParams = new List<ParamsItem>
            {
                new ParamsItem("MaximumRisk")
                {
                    IsOptimize = isOptimise,
                    Value = "0.02",
                    Start = "0.02",
                    Step = "0.002000",
                    Stop = "0.200000"
                },

                new ParamsItem("DecreaseFactor")
                {
                    IsOptimize = isOptimise,
                    Value = "3",
                    Start = "3",
                    Step = "0.300000",
                    Stop = "30.000000"
                },

                new ParamsItem("MovingPeriod")
                {
                    IsOptimize = isOptimise,
                    Value = "12",
                    Start = "12",
                    Step = "1",
                    Stop = "120"
                },

                new ParamsItem("MovingShift")
                {
                    IsOptimize = isOptimise,
                    Value = "6",
                    Start = "6",
                    Step = "1",
                    Stop = "60"
                }
            };

            return expParams;
        }
    }

    /// <summary>
    /// Joins name, value, start, step, stop and IsOptimize, with the flag printed as True or False,
    /// so two items are equal only when all six fields match as text.
    /// </summary>
    class Comparer_SetFile : IComparer
    {
        public int Compare(object x, object y)
        {
            ParamsItem param1 = (ParamsItem)x;
            ParamsItem param2 = (ParamsItem)y;

            string xParam = $"{param1.Variable}={param1.Value}||{param1.Start}||{param1.Step}||{param1.Stop}||{param1.IsOptimize}";
            string yParam = $"{param2.Variable}={param2.Value}||{param2.Start}||{param2.Step}||{param2.Stop}||{param2.IsOptimize}";

            return xParam.CompareTo(yParam);
        }
    }
}
