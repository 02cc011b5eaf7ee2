// Example station: plays TestStand's part for one unit. It loads a tms.cfg, creates the
// product when the config asks for it, checks the routing, uploads a small result and reads
// the results back. Usage: mono Station.exe <tms.cfg> <serial number>
using System;
using TMS.Client.API;
using TMS.Client.API.Impl;

namespace Station
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: Station.exe <tms.cfg> <serial number>");
                // Exit codes: 2 for bad usage, 1 when a step the run depends on fails, 0 when the
                // read-back succeeds.
                return 2;
            }
            string sn = args[1];
            string message;

            bool ok = TmsApi.LoadConfig(args[0], out message);
            Console.WriteLine("LoadConfig: {0} {1}", ok, message);
            if (!ok)
                return 1;

            // The product is created only when the config asks for it and the serial is not yet
            // known; a failed NewProduct is printed but does not stop the run.
            if (TmsApi.AUTO_CREATE_PRODUCT && !TmsApi.CheckProductExist(sn, out message))
                Console.WriteLine("NewProduct: {0} {1}", TmsApi.NewProduct(sn, "", out message), message);

            // The routing check gates the upload: if it refuses, the program exits before any
            // result is stored.
            ok = TmsApi.RoutingCheck(sn, TmsApi.PROCESS, out message);
            Console.WriteLine("RoutingCheck {0}: {1} {2}", TmsApi.PROCESS, ok, message);
            if (!ok)
                return 1;

            DetailResults details = new DetailResults();
            TestStep power = new TestStep { name = "Power", type = "SequenceCall", result = "Passed" };
            // VBUS is nested under Power as a sub-step, so the stored details form a tree rather
            // than a flat list.
            power.AddSubStep(new TestStep { name = "VBUS", type = "NumericLimitTest", result = "Passed", value = "5.02", limit_low = "4.75", limit_high = "5.25", limit_comparator = "GELE", test_time = 0.2 });
            details.AddStep(power);
            details.AddStep(new WIFITestStep { name = "TX power", type = "NumericLimitTest", result = "Passed", value = "17.5", limit_low = "15", limit_high = "20", limit_comparator = "GELE", freq = "2412", chain = "0" });

            TestResult result = new TestResult
            {
                sn = sn,
                process = TmsApi.PROCESS,
                result = "Passed",
                station = TmsApi.STATION,
                fixture = TmsApi.FIXTURE,
                line = TmsApi.LINE,
                cm = TmsApi.CM,
                user = "operator",
                start_time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                test_duration = 1.5,
                test_software = "Station example",
                test_software_version = "1.0",
                detail_result = details,
            };
            // Read from the details only after every step has been added.
            result.failure_step = details.failure_step;
            // A failed store is printed, but the run still goes on to read the results back.
            ok = TmsApi.StoreResult(result, out message);
            Console.WriteLine("StoreResult: {0} {1}", ok, message);

            ITestResult[] stored;
            ok = TmsApi.GetTestResult(sn, out stored, out message);
            Console.WriteLine("GetTestResult: {0} {1}", ok, message);
            // The empty array stands in when no results come back, so the loop runs zero times
            // instead of throwing on null.
            foreach (ITestResult r in stored ?? new ITestResult[0])
                Console.WriteLine("  {0} {1} {2} at {3} on {4}", r.sn, r.process, r.result, r.start_time, r.station);
            // The exit code follows only the read-back, not the store before it.
            return ok ? 0 : 1;
        }
    }
}
