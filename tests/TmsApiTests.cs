/*
 * Runs the static TmsApi calls against the server at StandIns.TmsUrl and checks them against the
 * server data the assertions expect: products ALPINE and TUPELO, the routing FCT,RF,FINAL with at
 * most five tests, and the users operator and retired. xUnit builds a new class instance per test,
 * so the constructor runs the fixture's LoadConfig before every test. TmsApi keeps its token and
 * Setup values in static state, and tests in one xUnit collection don't run in parallel, so one
 * test's changes to that state can't interleave with another's. Serial numbers from NewSn keep
 * each run apart from products left by earlier runs.
 */
using System;
using System.Globalization;
using System.IO;
using TMS.Client.API;
using TMS.Client.API.Impl;
using Xunit;

namespace TMS.Tests
{
    [Collection("Stand-ins")]
    public class TmsApiTests
    {
        readonly StandIns standIns;
        /// <summary>
        /// Receives the error text of each call and is passed as the assertion message, so a
        /// failing check shows what the server answered.
        /// </summary>
        string message;

        public TmsApiTests(StandIns StandIns)
        {
            standIns = StandIns;
            standIns.LoadConfig();
        }

        /// <summary>
        /// Twelve characters: "SN" plus the first ten hex digits of a new GUID in upper case, so a
        /// serial number practically never repeats across runs.
        /// </summary>
        static string NewSn()
        {
            return "SN" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();
        }

        /// <summary>
        /// Uses the short form of NewProduct with an empty second argument, which takes part number
        /// 100-0001 from the configuration, so these products are ALPINE with routing FCT,RF,FINAL.
        /// </summary>
        string NewProduct()
        {
            string sn = NewSn();
            Assert.True(TmsApi.NewProduct(sn, "", out message), message);
            return sn;
        }

        /// <summary>
        /// One VBUS step at 5.0 inside 4.75 to 5.25 with comparator GELE; Outcome sets both the
        /// step and the overall result, so the same helper stores passes and failures.
        /// </summary>
        static TestResult Result(string SN, string Process, string Outcome)
        {
            DetailResults details = new DetailResults();
            details.AddStep(new TestStep { name = "VBUS", type = "NumericLimitTest", result = Outcome, value = "5.0", limit_low = "4.75", limit_high = "5.25", limit_comparator = "GELE" });
            return new TestResult { sn = SN, process = Process, result = Outcome, station = "ST01", start_time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), test_duration = 1, detail_result = details };
        }

        [Fact]
        public void VersionAndTimeComeFromTheServer()
        {
            string version;
            Assert.True(TmsApi.GetTmsVersion(out version, out message), message);
            Assert.False(string.IsNullOrEmpty(version));

            DateTime time;
            Assert.True(TmsApi.GetTmsTime(out time, out message), message);
            // The server clock must be within five seconds of the local one in either direction.
            Assert.InRange((DateTime.Now - time).TotalSeconds, -5, 5);

            // The server's time reads the same under any station culture, such as Thai with its own
            // calendar.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Thai culture defaults to the Buddhist calendar, whose year runs 543 ahead of the
            // Gregorian one; the finally block restores the culture so later tests on this thread
            // don't inherit it.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                Assert.True(TmsApi.GetTmsTime(out time, out message), message);
                Assert.InRange((DateTime.Now - time).TotalSeconds, -5, 5);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TimeSyncSetsTheLocalClockToTheServerTime()
        {
            string file = Path.Combine(standIns.Temp, "localtime");
            // With TMS_SETLOCALTIME_FILE set, the time TmsTimeSync sets is read back from that
            // file in the Temp folder as yyyy/MM/dd HH:mm:ss.fff; the variable stays set for the
            // rest of the process.
            Environment.SetEnvironmentVariable("TMS_SETLOCALTIME_FILE", file);
            TmsApi.TmsTimeSync();

            DateTime set = DateTime.ParseExact(File.ReadAllText(file).Trim(), "yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            Assert.InRange((DateTime.Now - set).TotalSeconds, -5, 5);
        }

        [Fact]
        public void LoginChecksUserPasswordAndEnable()
        {
            // The parameterless form logs in with the configured user; the named form also returns
            // that user's privileges, the first of them TEST for operator.
            Assert.True(TmsApi.Login(out message), message);

            IUserPrivilege[] privileges;
            Assert.True(TmsApi.Login("operator", "op1234", out privileges, out message));
            Assert.Equal("TEST", privileges[0].name);

            // A wrong password and a disabled account fail with different messages, and the
            // two-argument form refuses the disabled user as well.
            Assert.False(TmsApi.Login("operator", "wrong", out privileges, out message));
            Assert.Equal("Wrong user name or password", message);
            Assert.False(TmsApi.Login("retired", "old1234", out privileges, out message));
            Assert.Equal("User retired is disabled", message);
            Assert.False(TmsApi.Login("retired", "old1234"));
        }

        [Fact]
        public void FirstRequestLogsInWithTheConfiguredUser()
        {
            string[] names;
            // Dropping the stored token makes this first request log in by itself with the
            // configured user.
            StandIns.ForgetLogin();
            Assert.True(TmsApi.GetAllProductName(out names, out message), message);

            // A token that the server no longer takes is dropped, and the next request logs in again.
            typeof(TmsApi).GetField("Token", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "expired");
            // The request right after the reflection write fails; the write reaches the private
            // static field by its name Token, so renaming that field breaks this test.
            Assert.False(TmsApi.GetAllProductName(out names, out message));
            Assert.True(TmsApi.GetAllProductName(out names, out message), message);

            StandIns.ForgetLogin();
            // With a wrong password the automatic login fails, and the request returns the login
            // error rather than a message from the server.
            TmsApi.Setup(StandIns.TmsUrl, "operator", "wrong");
            Assert.False(TmsApi.GetAllProductName(out names, out message));
            Assert.Equal("TMS Login Failed!", message);

            // Without a configured user the request goes out without a token and is refused.
            TmsApi.Setup(StandIns.TmsUrl, null, null);
            Assert.False(TmsApi.GetAllProductName(out names, out message));
            Assert.Equal("Not logged in or token not valid", message);
            // Clears any token so later tests start without one.
            StandIns.ForgetLogin();
        }

        [Fact]
        public void ProductSpecListsFollowTheProductTypes()
        {
            // Assert.Equal compares arrays in order, so these lists must arrive in the server's
            // order, which is not sorted: 100-0002 comes after 200-0002, and revision B before A
            // for ALPINE MB.
            string[] list;
            Assert.True(TmsApi.GetAllProductName(out list, out message), message);
            Assert.Equal(new[] { "ALPINE", "TUPELO" }, list);
            Assert.True(TmsApi.GetAllProcesses(out list, out message));
            Assert.Equal(new[] { "ICT", "FCT", "RF", "FINAL", "PACK" }, list);
            Assert.True(TmsApi.GetAllPartName("ALPINE", out list, out message));
            Assert.Equal(new[] { "UNIT", "MB" }, list);

            // Part numbers narrow from all, to one product, to one product and part name;
            // revisions narrow the same way or by a single part number.
            Assert.True(TmsApi.GetAllPartNumber(out list, out message));
            Assert.Equal(new[] { "100-0001", "200-0001", "200-0002", "100-0002" }, list);
            Assert.True(TmsApi.GetAllPartNumberByProductName("TUPELO", out list, out message));
            Assert.Equal(new[] { "100-0002" }, list);
            Assert.True(TmsApi.GetAllPartNumberByProductNameAndPartName("ALPINE", "MB", out list, out message));
            Assert.Equal(new[] { "200-0001", "200-0002" }, list);

            Assert.True(TmsApi.GetAllRevision(out list, out message));
            Assert.Equal(new[] { "A", "B", "C" }, list);
            Assert.True(TmsApi.GetAllRevisionByProductName("TUPELO", out list, out message));
            Assert.Equal(new[] { "C" }, list);
            Assert.True(TmsApi.GetAllRevisionByProductNameAndPartName("ALPINE", "MB", out list, out message));
            Assert.Equal(new[] { "B", "A" }, list);
            Assert.True(TmsApi.GetAllRevisionByPartNumber("200-0001", out list, out message));
            Assert.Equal(new[] { "B" }, list);
        }

        [Fact]
        public void RoutingCheckFollowsTheProductRouting()
        {
            string sn = NewProduct();
            // A new product may start at FCT, the first process of its routing; RF needs a passed
            // FCT, PACK is outside the routing, and an unregistered serial number is refused.
            Assert.True(TmsApi.RoutingCheck(sn, "FCT", out message), message);
            Assert.False(TmsApi.RoutingCheck(sn, "RF", out message));
            Assert.Equal(sn + " has not passed FCT", message);
            Assert.False(TmsApi.RoutingCheck(sn, "PACK", out message));
            Assert.Equal("Process PACK is not in routing FCT,RF,FINAL", message);
            Assert.False(TmsApi.RoutingCheck(NewSn(), "FCT", out message));

            // Storing a passed FCT result moves the product on, so RF is allowed next.
            Assert.True(TmsApi.StoreResult(Result(sn, "FCT", "Passed"), out message), message);
            Assert.True(TmsApi.RoutingCheck(sn, "RF", out message), message);
        }

        [Fact]
        public void RoutingCheckRefusesPastTheMaximumTestCount()
        {
            string sn = NewProduct();
            // Five failed FCT results reach the routing's maxTestCount of 5, and a failure leaves
            // the product at FCT.
            for (int i = 0; i < 5; i++)
                Assert.True(TmsApi.StoreResult(Result(sn, "FCT", "Failed"), out message), message);

            IProduct product;
            Assert.True(TmsApi.GetProduct(sn, out product, out message));
            Assert.Equal(5, product.testCount);
            Assert.Equal("FCT", product.currentProcess);
            // The count check refuses a sixth FCT test even though FCT is the current process.
            Assert.False(TmsApi.RoutingCheck(sn, "FCT", out message));
            Assert.Equal(sn + " was tested 5 times, the limit is 5", message);
        }

        [Fact]
        public void NewProductIsCreatedOnceAndChecked()
        {
            string sn = NewSn();
            Assert.False(TmsApi.CheckProductExist(sn, out message));
            // The full form sets part number, revision and two more fields; a second call with the
            // same serial number is refused, as is a part number and revision pair the server
            // doesn't know.
            Assert.True(TmsApi.NewProduct(sn, "200-0001", "B", "Merry", "EVT", out message), message);
            Assert.False(TmsApi.NewProduct(sn, "200-0001", "B", "Merry", "EVT", out message));
            Assert.Equal("Product " + sn + " already exists", message);
            Assert.False(TmsApi.NewProduct(NewSn(), "999-9999", "Z", "Merry", "", out message));
            Assert.True(TmsApi.CheckProductExist(sn, out message));

            // ProductCheck passes only when both part number and revision match what was stored,
            // and its message names the stored pair.
            Assert.True(TmsApi.ProductCheck(sn, "200-0001", "B", out message), message);
            Assert.False(TmsApi.ProductCheck(sn, "100-0001", "A", out message));
            Assert.Equal("Product " + sn + " is 200-0001 revision B", message);

            string partNumber, revision;
            Assert.True(TmsApi.GetProductInfo(sn, out partNumber, out revision, out message));
            Assert.Equal("200-0001", partNumber);
            Assert.Equal("B", revision);

            // The short form takes the part number and revision of the configuration.
            string configured = NewProduct();
            Assert.True(TmsApi.GetProductInfo(configured, out partNumber, out revision, out message));
            Assert.Equal("100-0001", partNumber);
        }

        [Fact]
        public void ProductInfoAndVariablesAreUpdated()
        {
            string sn = NewProduct();
            // Field names and values are parallel arrays; an unknown field name fails the call
            // with that name in the message.
            Assert.True(TmsApi.UpdateProductInfo(sn, new[] { "mac", "swVersion" }, new[] { "0A0B0C0D0E0F", "1.2.3" }, out message), message);
            Assert.False(TmsApi.UpdateProductInfo(sn, new[] { "owner" }, new[] { "me" }, out message));
            Assert.Equal("Unknown product field owner", message);

            IProduct product;
            Assert.True(TmsApi.GetProduct(sn, out product, out message));
            Assert.Equal("0A0B0C0D0E0F", product.mac);
            Assert.Equal("1.2.3", product.swVersion);
            // cm reads Merry even though the short form of NewProduct was given no such value.
            Assert.Equal("Merry", product.cm);

            string value;
            // A variable reads as missing until UpdateProductVariable creates it, and then reads
            // back as the string stored.
            Assert.False(TmsApi.GetProductVariable(sn, "CAL", out value, out message));
            Assert.True(TmsApi.UpdateProductVariable(sn, "CAL", "0.98", out message), message);
            Assert.True(TmsApi.GetProductVariable(sn, "CAL", out value, out message));
            Assert.Equal("0.98", value);
        }

        [Fact]
        public void ProductTypeAndRoutingFollowThePartNumber()
        {
            string sn = NewProduct();
            IProductType type;
            // The type can be found from a serial number or from a part number and revision; a
            // serial number the server doesn't know fails.
            Assert.True(TmsApi.GetProductType(sn, out type, out message), message);
            Assert.Equal("ALPINE", type.name);
            Assert.Equal(4, type.packCount);
            Assert.True(TmsApi.GetProductType("200-0002", "A", out type, out message));
            Assert.Equal("Alpine main board, second source", type.description);
            Assert.False(TmsApi.GetProductType(NewSn(), out type, out message));

            IProductRouting routing;
            // The routing is a comma-separated process list, with the test count limit that
            // RoutingCheck enforces.
            Assert.True(TmsApi.GetProductRouting(sn, out routing, out message), message);
            Assert.Equal("FCT,RF,FINAL", routing.routing);
            Assert.Equal(5, routing.maxTestCount);
        }

        [Fact]
        public void StoredResultIsReadBack()
        {
            string sn = NewProduct();
            TestResult result = Result(sn, "FCT", "Failed");
            // failure_step is copied from the DetailResults that Result built, and is read back as
            // VBUS followed by the comparison text.
            result.failure_step = ((DetailResults)result.detail_result).failure_step;
            Assert.True(TmsApi.StoreResult(result, out message), message);

            ITestResult[] results;
            Assert.True(TmsApi.GetTestResult(sn, out results, out message), message);
            Assert.Single(results);
            Assert.Equal("Failed", results[0].result);
            Assert.Equal("VBUS < ", results[0].failure_step);
            Assert.Equal("4.75", results[0].detail_result.Steps[0].limit_low);

            // A result with an empty serial number is refused with its own message.
            Assert.False(TmsApi.StoreResult(Result("", "FCT", "Passed"), out message));
            Assert.Equal("Empty sn not allowed!", message);
        }

        [Fact]
        public void ResultIsCachedWhileTheServerIsUnreachableAndUploadedByTheNextRoutingCheck()
        {
            string sn = NewProduct();
            // Port 9 on the loopback address is expected not to answer, so StoreResult fails and
            // writes the result to CacheFolder as a file named after the serial number and
            // outcome.
            TmsApi.Setup("http://127.0.0.1:9");
            Assert.False(TmsApi.StoreResult(Result(sn, "FCT", "Passed"), out message));
            Assert.Single(Directory.GetFiles(standIns.CacheFolder, sn + "_Passed_*.cache"));

            TmsApi.Setup(StandIns.TmsUrl);
            // The next RoutingCheck against StandIns.TmsUrl uploads the cached result; the check
            // on all *.cache files needs no cached results left by other tests.
            Assert.True(TmsApi.RoutingCheck(sn, "FCT", out message), message);
            Assert.Empty(Directory.GetFiles(standIns.CacheFolder, "*.cache"));

            ITestResult[] results;
            Assert.True(TmsApi.GetTestResult(sn, out results, out message));
            Assert.Equal("Passed", results[0].result);
        }

        [Fact]
        public void AssemblyIsStoredReadAndRemoved()
        {
            string top = NewProduct(), wifi = NewSn(), bt = NewSn();
            // The sub serial numbers are fresh and never registered, and each can sit in only one
            // assembly; assembling wifi under a second product names the first top.
            Assert.True(TmsApi.Assembly(top, new[] { wifi, bt }, new[] { "WIFI", "BT" }, out message), message);
            Assert.False(TmsApi.Assembly(NewProduct(), new[] { wifi }, new[] { "WIFI" }, out message));
            Assert.Equal(wifi + " is already assembled in " + top, message);

            string topSn;
            string[] subSn, rules;
            // Asking by the sub bt returns the top, every sub in the order given and their rules.
            Assert.True(TmsApi.GetAssembly(bt, out topSn, out subSn, out rules, out message), message);
            Assert.Equal(top, topSn);
            Assert.Equal(new[] { wifi, bt }, subSn);
            Assert.Equal(new[] { "WIFI", "BT" }, rules);

            // After disassembly the top's lookup still succeeds but finds no top, and
            // disassembling again fails.
            Assert.True(TmsApi.Disassembly(top, out message), message);
            Assert.True(TmsApi.GetAssembly(top, out topSn, out subSn, out rules, out message));
            Assert.Null(topSn);
            Assert.False(TmsApi.Disassembly(top, out message));
        }
    }
}
