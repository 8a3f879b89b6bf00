/*
 * Checks that an INI-backed Config stores and returns typed settings: strings, server addresses,
 * nullable bools, enums, dates and doubles. It also checks that single keys and whole sections can
 * be deleted. Each test starts from a deleted file, so every getter first returns null. The test
 * then writes a value through the property setter and reads it back. Several tests then clear a
 * different key and read again, to show that clearing one key leaves the others unchanged.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using OptimisationManagerExtention.Model.Terminal;
using System;
using System.IO;

namespace OptimisationManagerExtentionTests
{
    [TestClass()]
    public class ConfigTests
    {
        /// <summary>
        /// The INI file sits in the working directory; the same path is deleted and recreated
        /// before every test, so tests never see each other's keys.
        /// </summary>
        private string ConfigName = Environment.CurrentDirectory + @"\MyTestConfig.ini";

        private Config config;

        /// <summary>
        /// Shared assertion message for the first read of each test, which must return null because
        /// the freshly created file holds no keys yet.
        /// </summary>
        private string first_excention= "first getters call mast be null becouse file doesn`t contains this key";

        [TestInitialize()]
        public void TestInitialize()
        {
            // Deleting before constructing Config is what makes the initial-null assertions hold;
            // a leftover file from a previous run would return stale values.
            if (File.Exists(ConfigName))
                File.Delete(ConfigName);

            config = new Config(ConfigName);

        }

        [TestMethod()]
        public void StringConverter_GetSetTest()
        {
            string expectetion = null; string result = config.Common.Password;

            Assert.AreEqual(expectetion, result, first_excention);

            expectetion = "MyTestPassward";
            config.Common.Password = expectetion;
            result = config.Common.Password;

            Assert.AreEqual(expectetion, result, "Login mast be equal to MyTestLogin");

            // Login is cleared, not Password, so the assertion below checks that clearing another
            // key in the same section leaves Password as it was.
            config.Common.Login = null;
            result = config.Common.Password;

            Assert.AreEqual(expectetion, result, "Login mast be equal to MyTestLogin");

        }

        [TestMethod()]
        public void ServerConverter_GetSetTest()
        {
            ServerAddressKeeper expectetion = null; ServerAddressKeeper result = config.Common.Server;

            Assert.AreEqual(expectetion, result);

            expectetion = new ServerAddressKeeper("203.0.113.76:4443");
            config.Common.Server = expectetion;
            result = config.Common.Server;

            // Only the Address strings are compared, so the keeper read back need not be the same
            // object as the one written.
            Assert.AreEqual(result.Address, expectetion.Address, "Adress mast be "+ expectetion.Address);
        }

        [TestMethod()]
        public void BoolConverter_GetSetTest()
        {
            bool? expectetion = null; bool? result = config.Common.ProxyEnable;

            Assert.AreEqual(expectetion, result, first_excention);

            Random rnd = new Random();
            int r = rnd.Next(100);
            // Next(100) yields 0..99 and values up to 50 map to true, so 51 of the 100 outcomes
            // store true; e.g. r = 37 gives true, r = 73 gives false.
            expectetion = r <= 50;
            config.Common.ProxyEnable = expectetion;
            result = config.Common.ProxyEnable;

            Assert.AreEqual(expectetion.Value, result.Value, "ProxyEnables mast be equal to true");

            config.Common.ProxyEnable = null;
            result = config.Common.ProxyEnable;

            Assert.AreEqual(expectetion.Value, result.Value, "ProxyEnables mast be equal to true");
        }
        [TestMethod()]
        public void ENUMConverter_GetSetTest()
        {
            ENUM_ProxyType? expectetion = null; ENUM_ProxyType? result = config.Common.ProxyType;

            Assert.AreEqual(expectetion, result, first_excention);

            Random rnd = new Random();
            int r = rnd.Next(300);
            int proxyType = 0;
            // Next(300) yields 0..299, split into three ranges: 0..100 gives 0, 101..200 gives 1
            // and 201..299 gives 2; e.g. r = 150 gives 1.
            if (r <= 100)
                proxyType = 0;
            else
                proxyType = r > 100 && r <= 200 ? 1 : 2;

         
            expectetion = (ENUM_ProxyType)proxyType;

            config.Common.ProxyType = expectetion;
            result = config.Common.ProxyType;

            Assert.AreEqual(expectetion.Value, result.Value, $"ProxyType mast be equal to {expectetion.Value}");

            config.Common.ProxyEnable = null;
            result = config.Common.ProxyType;

            Assert.AreEqual(expectetion.Value, result.Value, $"ProxyType mast be equal to {expectetion.Value}");
        }
        [TestMethod()]
        public void DTConverter_GetSetTest()
        {
            DateTime? expectetion = null; DateTime? result = config.Tester.FromDate;

            Assert.AreEqual(expectetion, result, first_excention);

            expectetion = DateTime.Now;
            config.Tester.FromDate = expectetion;
            result = config.Tester.FromDate;

            // Only the date part is compared, so the stored form does not have to keep the time of
            // day taken from DateTime.Now.
            Assert.AreEqual(expectetion.Value.Date, result.Value.Date, $"ProxyType mast be equal to {expectetion.Value}");

            config.Common.ProxyEnable = null;
            result = config.Tester.FromDate;

            Assert.AreEqual(expectetion.Value.Date, result.Value.Date, $"ProxyType mast be equal to {expectetion.Value}");
        }
        [TestMethod()]
        public void DoubleConverter_GetSetTest()
        {
            double? expectetion = null; double? result = config.Tester.Deposit;

            Assert.AreEqual(expectetion, result, first_excention);

            Random rnd = new Random();
            expectetion = rnd.NextDouble();
            config.Tester.Deposit = expectetion;
            result = config.Tester.Deposit;

            // Both sides are rounded to 6 decimals, so the stored text need only keep that
            // precision; e.g. 0.1234567 and 0.1234569 both become 0.123457.
            Assert.AreEqual(Math.Round(expectetion.Value, 6), Math.Round(result.Value,6), $"Deposit mast be equal to {expectetion.Value}");

            config.Common.ProxyEnable = null;
            result = config.Tester.Deposit;

            Assert.AreEqual(Math.Round(expectetion.Value, 6), Math.Round(result.Value, 6), $"Deposit mast be equal to {expectetion.Value}");
        }

        [TestMethod()]
        public void DeleteKeyTest()
        {
            config.Common.Login = 12345;
            // A value is written first so that the deletion, not an empty file, is what makes the
            // getter return null.
            config.DeleteKey(ENUM_SectionType.Common, "Login");

            Assert.AreEqual(null, config.Common.Login, "Key mast be deleted");
        }

        [TestMethod()]
        public void DeleteSectionTest()
        {
            config.Common.Login = 12345;
            // Removing the whole Common section must also remove the Login key inside it.
            config.DeleteSection(ENUM_SectionType.Common);

            Assert.AreEqual(null, config.Common.Login, "Key mast be deleted");
        }
    }
}
