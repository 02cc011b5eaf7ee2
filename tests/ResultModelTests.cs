/*
 * Checks the result model's JSON. A TestResult with nested steps, a WiFi step, curve data and
 * plain data must serialize with the expected field names and type hints. It must also read back
 * through DataContractJsonSerializer into the same concrete types. ToJson(true) must unpack to the
 * plain JSON. A second test checks how failure_step follows failed steps down the tree.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using System.Text;
using TMS.Client.API;
using TMS.Client.API.Impl;
using Xunit;

namespace TMS.Tests
{
    public class ResultModelTests
    {
        /// <summary>
        /// Undoes ToJson(true): base64 text to bytes, gunzip, then read as UTF-8.
        /// </summary>
        static string Gunzip(string Base64)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(Base64)), CompressionMode.Decompress))
                return new StreamReader(zip, Encoding.UTF8).ReadToEnd();
        }

        static TestStep Step(string Name, string Result, params ITestStep[] SubSteps)
        {
            // Every helper step is a NumericLimitTest; only name, result and sub-steps vary.
            TestStep step = new TestStep { name = Name, type = "NumericLimitTest", result = Result };
            foreach (ITestStep sub in SubSteps)
                step.AddSubStep(sub);
            return step;
        }

        [Fact]
        public void ResultWithEveryKindOfStepAndDataSerializes()
        {
            DetailResults details = new DetailResults();
            details.AddStep(Step("Power", "Passed", new TestStep { name = "VBUS", type = "NumericLimitTest", result = "Passed", value = "5.02", limit_low = "4.75", limit_high = "5.25", limit_comparator = "GELE", test_time = 0.5 }));
            details.AddStep(new WIFITestStep { name = "TX", type = "NumericLimitTest", result = "Passed", value = "17.5", freq = "2412", chain = "0" });
            CurveData curve = new CurveData("Response");
            curve.SetX("Hz", "100,1000");
            curve.SetY("dB", "-3,0");
            details.AddTestData(curve);
            details.AddTestData(new TestData("Firmware", "1.2.3"));
            TestResult result = new TestResult { sn = "SN1", process = "FCT", result = "Passed", start_time = "2024/01/02 03:04:05", test_duration = 2.5, detail_result = details };

            string json = result.ToJson();
            Assert.StartsWith("{\"sn\":\"SN1\",\"process\":\"FCT\",\"result\":\"Passed\"", json);
            // The __type hint on each sub-step is what lets the read-back below restore the
            // concrete step type.
            Assert.Contains("\"subSteps\":[{\"__type\":\"TestStep:#TMS.Client.API.Impl\",\"name\":\"VBUS\"", json);
            Assert.Contains("\"freq\":\"2412\"", json);
            // The X axis unit is written under the key Xunit.
            Assert.Contains("\"Xunit\":\"Hz\"", json);
            Assert.Contains("\"name\":\"Firmware\",\"value\":\"1.2.3\"", json);

            // The result reads back with its steps and data in their own types.
            TestResult read = (TestResult)new DataContractJsonSerializer(typeof(TestResult)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));
            Assert.IsType<WIFITestStep>(read.detail_result.Steps[1]);
            Assert.Equal("5.25", read.detail_result.Steps[0].subSteps[0].limit_high);
            Assert.IsType<CurveData>(read.detail_result.TestData[0]);

            // Compressed and plain forms must match exactly, both for the whole details and for a
            // single step.
            Assert.Equal(details.ToJson(), Gunzip(details.ToJson(true)));
            Assert.Equal(details.Steps[1].ToJson(), Gunzip(details.Steps[1].ToJson(true)));
        }

        [Fact]
        public void FailureStepFollowsTheFirstFailedStepDownToItsLeaf()
        {
            DetailResults details = new DetailResults();
            details.AddStep(Step("Setup", "Done"));
            details.AddStep(Step("Main", "Failed", Step("A", "Passed"), Step("B", "Failed", Step("B1", "Error")), Step("C", "Failed")));
            // Trace: Setup's Done is not counted as a failure. Main failed; its first non-passing
            // child is B, since A passed. B's first is B1 with Error, which has no children. So
            // the path is Main < B < B1 < with a trailing separator, and C, also failed, is never
            // reached.
            Assert.Equal("Main < B < B1 < ", details.failure_step);
            // A step's own failure_step starts at that step, not at the details root.
            Assert.Equal("B < B1 < ", details.Steps[1].failure_step);

            DetailResults passed = new DetailResults();
            passed.AddStep(Step("Main", "Passed", Step("A", "Passed")));
            // All-passed steps and no steps at all both give an empty string rather than null.
            Assert.Equal(string.Empty, passed.failure_step);
            Assert.Equal(string.Empty, new DetailResults().failure_step);
        }
    }
}
