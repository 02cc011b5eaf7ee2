/*
 * Defines the data-contract models that are exchanged as JSON, and builds a test result from a
 * live TestStand sequence context. TestStandResult reads the header fields from the context
 * parameters and walks the failure chain to produce failure_step. It then builds
 * TestStandDetailResults, which creates one TestStandStep per sub-result of the main sequence
 * call. Each TestStandStep recurses into nested sequence calls and multi-numeric measurements, and
 * every COM property object is released once it has been read. TestResult, TestStep and Utility
 * each turn objects into JSON with DataContractJsonSerializer, and the TestStep and Utility
 * versions can gzip the output and encode it as Base64.
 */
using NationalInstruments.TestStand.Interop.API;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;

namespace TMS.Client.API.Impl
{
    #region 資料定義物件 Implementation Model
    /// <summary>
    /// Routing record for a part number and revision; DataMember Order fixes the position of each
    /// property in the serialized JSON, and the lower-case property names are used as the JSON keys
    /// as written.
    /// </summary>
    [DataContract]
    class ProductRouting : IProductRouting
    {
        [DataMember(Order = 0)]
        public int id { get; set; }
        [DataMember(Order = 1)]
        public string partNumber { get; set; }
        [DataMember(Order = 2)]
        public string revision { get; set; }
        [DataMember(Order = 3)]
        public string tag { get; set; }
        [DataMember(Order = 4)]
        public string routing { get; set; }
        [DataMember(Order = 5)]
        public int maxTestCount { get; set; }
        [DataMember(Order = 6)]
        public bool enable { get; set; }
        [DataMember(Order = 7)]
        public string description { get; set; }

        /// <summary>
        /// Short text for logs; it shows only the identifying fields, not the counters or the
        /// flags.
        /// </summary>
        public override string ToString()
        {
            return string.Format("partnumber: {0}, revision: {1}, routing: {2}", partNumber, revision, routing);
        }
    };
    /// <summary>
    /// Product type record, serialized with the same ordered data-member layout as the other
    /// models.
    /// </summary>
    [DataContract]
    class ProductType : IProductType
    {
        [DataMember(Order = 0)]
        public int id { get; set; }
        [DataMember(Order = 1)]
        public string name { get; set; }
        [DataMember(Order = 2)]
        public string description { get; set; }
        [DataMember(Order = 3)]
        public string partNumber { get; set; }
        [DataMember(Order = 4)]
        public string revision { get; set; }
        [DataMember(Order = 5)]
        public int packCount { get; set; }

        public override string ToString()
        {
            return string.Format("name: {0}, partnumber: {1}, revision: {2}, description: {3}", name, partNumber, revision, description);
        }
    };
    /// <summary>
    /// Unit record keyed by serial number, with identity, version and process-state fields in a
    /// fixed serialized order.
    /// </summary>
    [DataContract]
    class Product : IProduct
    {
        [DataMember(Order = 0)]
        public int id { get; set; }
        [DataMember(Order = 1)]
        public string sn { get; set; }
        [DataMember(Order = 2)]
        public string partNumber { get; set; }
        [DataMember(Order = 3)]
        public string revision { get; set; }
        [DataMember(Order = 4)]
        public string mac { get; set; }
        [DataMember(Order = 5)]
        public string fsn { get; set; }
        [DataMember(Order = 6)]
        public string seriesId { get; set; }
        [DataMember(Order = 7)]
        public string pin { get; set; }
        [DataMember(Order = 8)]
        public string swVersion { get; set; }
        [DataMember(Order = 9)]
        public string hwVersion { get; set; }
        [DataMember(Order = 10)]
        public string cm { get; set; }
        [DataMember(Order = 11)]
        public string currentProcess { get; set; }
        [DataMember(Order = 12)]
        public int testCount { get; set; }
        [DataMember(Order = 13)]
        public string tags { get; set; }

        public override string ToString()
        {
            return string.Format("sn: {0}, partnumber: {1}, revision: {2}", sn, partNumber, revision);
        }
    };
    /// <summary>
    /// Name/value pair; it is internal, unlike TestData, which has the same shape.
    /// </summary>
    [DataContract]
    class ProductVariable
    {
        [DataMember(Order = 0)]
        public string name { get; set; }
        [DataMember(Order = 1)]
        public string value { get; set; }

        /// <summary>
        /// Parameterless constructor, so code can create the pair first and fill its properties
        /// afterwards.
        /// </summary>
        public ProductVariable() { }
        public ProductVariable(string Name, string Value)
        {
            name = Name; value = Value;
        }
    };
    /// <summary>
    /// Name/value test data record; it is listed as a known type on TestResult, so it can appear
    /// polymorphically inside a serialized result.
    /// </summary>
    [DataContract]
    public class TestData : ITestData
    {
        /// <summary>
        /// 資料名稱
        /// </summary>
        [DataMember(Order = 0)]
        public string name { get; set; }
        /// <summary>
        /// 資料內容
        /// </summary>
        [DataMember(Order = 1)]
        public string value { get; set; }
        /// <summary>
        /// 測試資訊初始化
        /// </summary>
        public TestData(string Name, string Value)
        {
            name = Name; value = Value;
        }
    };
    /// <summary>
    /// The KnownType list lets the serializer write and read the concrete detail and step classes
    /// behind the interface-typed members; a new concrete step or detail class has to be added
    /// here, or serialization of a result that contains it fails.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DetailResults))]
    [KnownType(typeof(TestStandDetailResults))]
    [KnownType(typeof(TestStep))]
    [KnownType(typeof(TestStandStep))]
    [KnownType(typeof(WIFITestStep))]
    [KnownType(typeof(TestData))]
    [KnownType(typeof(CurveData))]
    public class TestResult : ITestResult
    {

        [DataMember(Order = 0)]
        public string sn { get; set; }
        [DataMember(Order = 1)]
        public string process { get; set; }
        [DataMember(Order = 2)]
        public string result { get; set; }
        [DataMember(Order = 3)]
        public string user { get; set; }
        [DataMember(Order = 4)]
        public string fixture { get; set; }
        [DataMember(Order = 5)]
        public string station { get; set; }
        [DataMember(Order = 6)]
        public string line { get; set; }
        [DataMember(Order = 7)]
        public string cm { get; set; }
        [DataMember(Order = 8)]
        public string failure_step { get; set; }
        [DataMember(Order = 9)]
        public string start_time { get; set; }
        [DataMember(Order = 10)]
        public double test_duration { get; set; }
        [DataMember(Order = 11)]
        public string test_software { get; set; }
        [DataMember(Order = 12)]
        public string test_software_version { get; set; }
        /// <summary>
        /// Declared as an interface, so the runtime object (TestStandDetailResults when built from
        /// TestStand) is resolved through the KnownType list above.
        /// </summary>
        [DataMember(Order = 13)]
        public IDetailResults detail_result { get; set; }

        /// <summary>
        /// Serializes the runtime type with the shared TmsSerializerSettings, so subclass fields
        /// such as those of TestStandResult's base members come out, and returns the text without
        /// compression.
        /// </summary>
        public string ToJson()
        {
            string R = string.Empty;
            MemoryStream stream = new MemoryStream();
            DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(this.GetType(), TmsSerializerSettings.Settings);
            jsonSerializer.WriteObject(stream, this);
            // Rewinds to the start, because WriteObject leaves the stream position at the end of
            // the written JSON.
            stream.Seek(0, SeekOrigin.Begin);
            R = new StreamReader(stream, System.Text.Encoding.UTF8).ReadToEnd();
            stream.Close();
            return R;
        }

        public override string ToString()
        {
            return string.Format("sn: {0}, process: {1}, result: {2}", sn, process, result);
        }
    };
    /// <summary>
    /// Detail list built from the main sequence result; only a SequenceCall result has child
    /// results to collect, and any other step type leaves the list empty.
    /// </summary>
    [DataContract]
    class TestStandDetailResults : DetailResults
    {
        /// <summary>
        /// The second argument is the engine's start time in seconds since 1970 UTC, as passed by
        /// TestStandResult, and each child step adds its own relative start time to it.
        /// </summary>
        internal TestStandDetailResults(NationalInstruments.TestStand.Interop.API.PropertyObject StepResult, double SecondsSinceEngineStart)
        {
            string StepType = StepResult.GetValString("TS.StepType", 0);
            if (StepType.Equals("SequenceCall"))
            {

                if (StepResult.Exists("TS.SequenceCall.ResultList", 0))
                {
                    PropertyObject MeasurementData = StepResult.GetPropertyObject("TS.SequenceCall.ResultList", 0);
                    if (MeasurementData != null)
                    {
                        // GetUpperBounds gives the last valid index, so the loop below is
                        // inclusive; an array with upper bound 2 yields offsets 0, 1 and 2.
                        int[] bounds = MeasurementData.Type.ArrayDimensions.GetUpperBounds();
                        if (bounds != null && bounds.Length > 0)
                        {
                            for (int i = 0; i <= bounds[0]; i++)
                            {
                                PropertyObject SubStepResult = MeasurementData.GetPropertyObjectByOffset(i, 0);
                                // A child that throws while being converted is logged and skipped,
                                // so one unreadable step does not lose the rest of the detail
                                // list.
                                try
                                {
                                    AddStep(new TestStandStep(SubStepResult, SecondsSinceEngineStart));
                                }
                                catch (Exception ex)
                                {
                                    TmsApi.Log("", ex.ToString());
                                }
                                // Each child COM object is released after conversion whether or
                                // not conversion succeeded, because the catch above lets execution
                                // reach this line.
                                Marshal.ReleaseComObject(SubStepResult);
                            }
                        }
                        Marshal.ReleaseComObject(MeasurementData);
                    }
                }

            }
            // AddStep accumulates into StepList, and the array copy is what Steps exposes; with no
            // children StepList stays null and Steps is left unset.
            if (StepList != null)
                Steps = StepList.ToArray();
        }
    }
    /// <summary>
    /// Result header built directly from a TestStand SequenceContext; station identity fields come
    /// from TmsApi statics rather than from the sequence.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TestStandStep))]
    class TestStandResult : TestResult
    {

        /// <summary>
        /// 測試結果
        /// </summary>
        public TestStandResult(NationalInstruments.TestStand.Interop.API.SequenceContext SeqContext)
        {
            // The context is viewed as a property tree, and each sub-object is fetched once by
            // lookup string so it can be read repeatedly and released at the end.
            NationalInstruments.TestStand.Interop.API.PropertyObject RootPO = SeqContext.AsPropertyObject();
            NationalInstruments.TestStand.Interop.API.PropertyObject Parameters = RootPO.GetPropertyObject("Parameters", 0);
            NationalInstruments.TestStand.Interop.API.PropertyObject MainSequence = RootPO.GetPropertyObject("Parameters.MainSequenceResult", 0);
            NationalInstruments.TestStand.Interop.API.PropertyObject UUT = RootPO.GetPropertyObject("Parameters.UUT", 0);
            NationalInstruments.TestStand.Interop.API.PropertyObject ModelData = RootPO.GetPropertyObject("Parameters.ModelData", 0);
            string lookupMessage = string.Empty;
            string mappingSN = string.Empty;

            // With TmsApi.LOOKUP set, the UUT serial number is replaced by the mapped one only
            // when GetUnitSN returns true; on false the original serial number is kept and
            // lookupMessage is discarded.
            sn = UUT.GetValString("SerialNumber", 0);
            if (TmsApi.LOOKUP)
                if (TmsApi.CM_ShopFlow.GetUnitSN(sn, out mappingSN, out lookupMessage))
                    sn = mappingSN;
            result = MainSequence.GetValString("Status", 0);
            user = ModelData.GetValString("StationInfo.LoginName", 0);
            // Builds a zero-padded timestamp from the numeric start-date and start-time fields;
            // month 3, day 7 and 5 ms become 03, 07 and 005, and the numbers are formatted with
            // the current culture's rules.
            start_time = string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}:{5:00}.{6:000}",
                Parameters.GetValNumber("StartDate.Year", 0),
                Parameters.GetValNumber("StartDate.Month", 0),
                Parameters.GetValNumber("StartDate.MonthDay", 0),
                Parameters.GetValNumber("StartTime.Hours", 0),
                Parameters.GetValNumber("StartTime.Minutes", 0),
                Parameters.GetValNumber("StartTime.Seconds", 0),
                Parameters.GetValNumber("StartTime.Milliseconds", 0));
            // Total time and the called sequence file come from the main sequence result, so
            // test_software is the sequence file path rather than an executable name.
            test_duration = MainSequence.GetValNumber("TS.TotalTime", 0);
            test_software = MainSequence.GetValString("TS.SequenceCall.SequenceFile", 0);
            fixture = TmsApi.FIXTURE;
            station = TmsApi.STATION;
            line = TmsApi.LINE;
            cm = TmsApi.CM;
            process = TmsApi.PROCESS;
            failure_step = string.Empty;
            // Any status other than Passed, compared case-insensitively, counts as not passed;
            // Failed, Error and Terminated all take the failure-chain path.
            if (!result.Equals("Passed", StringComparison.CurrentCultureIgnoreCase))
            {
                PropertyObject MeasurementData = MainSequence.GetPropertyObject("TS.SequenceCall.ResultList", 0);
                // getFailureStep pushes the outermost failing step first, so popping the stack
                // yields the innermost step first.
                Stack<string> stFailedStep = new Stack<string>();
                Stack<string> stFailureCode = new Stack<string>();
                getFailureStep(MeasurementData, stFailedStep, stFailureCode);
                // Joins the chain from inner to outer; a failing step Sub whose called sequence
                // failed at Measure V gives "Measure V << Sub".
                while (stFailedStep.Count > 0)
                {
                    if (stFailedStep.Count > 1)
                        failure_step += stFailedStep.Pop() + " << ";
                    else
                        failure_step += stFailedStep.Pop();
                }
                // Only the top of the code stack is used, which is the deepest FailureCode found;
                // with code E1 on Sub alone the text becomes "E1 - Measure V << Sub".
                if (stFailureCode.Count > 0)
                    failure_step = string.Format("{0} - {1}", stFailureCode.Pop(), failure_step);
                Marshal.ReleaseComObject(MeasurementData);
            }
            else
            {
                failure_step = "";
            }
            // Passes the engine's UTC start time in seconds, so every step start_time can be made
            // absolute.
            detail_result = new TestStandDetailResults(MainSequence, SeqContext.Engine.SecondsAtStartIn1970UniversalCoordinatedTime);
            // Releases every fetched COM object, including the SeqContext that was passed in; the
            // caller therefore gives up its runtime callable wrapper and should not use that
            // reference afterwards.
            Marshal.ReleaseComObject(ModelData);
            Marshal.ReleaseComObject(UUT);
            Marshal.ReleaseComObject(MainSequence);
            Marshal.ReleaseComObject(Parameters);
            Marshal.ReleaseComObject(RootPO);
            Marshal.ReleaseComObject(SeqContext);
        }

        /// <summary>
        /// 取得Failure Step
        /// </summary>
        /// <param name="StepResultList"></param>
        /// <param name="FailureStack"></param>
        /// <param name="FailureCodeStack"></param>
        private void getFailureStep(NationalInstruments.TestStand.Interop.API.PropertyObject StepResultList, Stack<string> FailureStack, Stack<string> FailureCodeStack)
        {
            // Finds the first step with status Failed, Error or Terminated at this level, records
            // its name and any FailureCode, then descends into that step's own sequence call; a
            // null list or a list with no bounds adds nothing.
            if (StepResultList != null)
            {
                int[] bounds = StepResultList.Type.ArrayDimensions.GetUpperBounds();
                int[] lowerbounds = StepResultList.Type.ArrayDimensions.GetLowerBounds();

                if (bounds != null && lowerbounds != null && bounds.Length > 0 && lowerbounds.Length > 0)
                {
                    // Iterates from the lower to the upper bound inclusive, reading each element
                    // by offset.
                    for (int i = lowerbounds[0]; i <= bounds[0]; i++)
                    {
                        PropertyObject StepResult = StepResultList.GetPropertyObjectByOffset(i, 0);
                        string StepStatus = StepResult.GetValString("Status", 0);

                        if (StepStatus.Equals("Failed", StringComparison.CurrentCultureIgnoreCase) || StepStatus.Equals("Error", StringComparison.CurrentCultureIgnoreCase) || StepStatus.Equals("Terminated", StringComparison.CurrentCultureIgnoreCase))
                        {
                            FailureStack.Push(StepResult.GetValString("TS.StepName", 0));
                            // The FailureCode is optional, so a failing step without one adds a
                            // name but no code, and the name and code stacks may then differ in
                            // depth.
                            if (StepResult.Exists("AdditionalResults[\"FailureCode\"]", 0))
                                FailureCodeStack.Push(StepResult.GetValString("AdditionalResults[\"FailureCode\"]", 0));

                            // Recursion follows only the failing step's nested result list, so the
                            // chain describes one path from the top down to the deepest failing
                            // step.
                            if (StepResult.Exists("TS.SequenceCall.ResultList", 0))
                            {
                                PropertyObject SubStepResultList = StepResult.GetPropertyObject("TS.SequenceCall.ResultList", 0);
                                if (SubStepResultList != null)
                                {
                                    getFailureStep(SubStepResultList, FailureStack, FailureCodeStack);
                                    Marshal.ReleaseComObject(SubStepResultList);
                                }
                            }
                            Marshal.ReleaseComObject(StepResult);
                            // Stops at the first failing step on this level; later failures in the
                            // same list are not reported.
                            break;
                        }
                        Marshal.ReleaseComObject(StepResult);
                    }
                }
            }
        }
    }
    /// <summary>
    /// One element of a multiple-numeric-limit step, reported as its own NumericLimitTest step
    /// under the parent.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TestStandStep))]
    class TestStandMeasureStep : TestStep
    {
        /// <summary>
        /// StartTestTime is the parent step's already-local start time; the element has no timing
        /// of its own, so test_time is 0.
        /// </summary>
        internal TestStandMeasureStep(NationalInstruments.TestStand.Interop.API.PropertyObject MeasureStep, DateTime StartTestTime)
        {
            name = MeasureStep.Name;
            type = "NumericLimitTest";
            result = MeasureStep.GetValString("Status", 0);
            start_time = StartTestTime.ToString("yyyy/MM/dd HH:mm:ss");
            test_time = 0;
            // Value and limits are read only for Passed, Failed or Done; for other statuses these
            // fields stay null and are left out of the JSON.
            if (result.Equals("Passed") || result.Equals("Failed") || result.Equals("Done"))
            {
                value = MeasureStep.GetValNumber("Data", 0).ToString();
                limit_comparator = MeasureStep.GetValString("Comp", 0);

                // EQ, GE, GT and NE have a single lower-style bound, so only limit_low is filled;
                // LE and LT also read Limits.Low but store it as limit_high; LOG leaves both
                // limits unset; any other comparator, such as a two-sided one, fills both.
                if (limit_comparator.Equals("EQ") || limit_comparator.Equals("GE") || limit_comparator.Equals("GT") || limit_comparator.Equals("NE"))
                {
                    limit_low = MeasureStep.GetValNumber("Limits.Low", 0).ToString();
                    limit_high = string.Empty;
                }
                else if (limit_comparator.Equals("LE") || limit_comparator.Equals("LT"))
                {
                    limit_low = string.Empty;
                    limit_high = MeasureStep.GetValNumber("Limits.Low", 0).ToString();
                }
                else if (!limit_comparator.Equals("LOG"))
                {
                    limit_low = MeasureStep.GetValNumber("Limits.Low", 0).ToString();
                    limit_high = MeasureStep.GetValNumber("Limits.High", 0).ToString();
                }
            }
        }
    }


    /// <summary>
    /// Converts one TestStand step result into a TestStep, including its limits, and recursively
    /// collects child steps from measurements and sequence calls.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TestStandStep))]
    [KnownType(typeof(TestStandMeasureStep))]
    class TestStandStep : TestStep
    {
        internal TestStandStep(NationalInstruments.TestStand.Interop.API.PropertyObject StepResult, double SecondsSinceEngineStart)
        {
            name = StepResult.GetValString("TS.StepName", 0);
            type = StepResult.GetValString("TS.StepType", 0);
            result = StepResult.GetValString("Status", 0);
            System.DateTime dt, dtUtc;
            // TS.StartTime counts seconds from engine start, and the engine's 1970-UTC start is
            // added to it; a step 12.5 s after an engine start of E seconds becomes epoch + E +
            // 12.5 s, then local time truncated to whole seconds by the format.
            dtUtc = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            dtUtc = dtUtc.AddSeconds(StepResult.GetValNumber("TS.StartTime", 0) + SecondsSinceEngineStart);
            dt = dtUtc.ToLocalTime();
            start_time = dt.ToString("yyyy/MM/dd HH:mm:ss");
            test_time = StepResult.GetValNumber("TS.TotalTime", 0);
            // For a string test, the expected string goes into limit_low and limit_high and the
            // comparator stay null, so they are omitted from the JSON.
            if (type.Equals("StringValueTest") && (result.Equals("Passed") || result.Equals("Failed") || result.Equals("Done")))
            {
                value = StepResult.GetValString("String", 0);
                limit_low = StepResult.GetValString("Limits.String", 0);
            }
            else if (type.Equals("NumericLimitTest") && (result.Equals("Passed") || result.Equals("Failed") || result.Equals("Done")))
            {
                value = StepResult.GetValNumber("Numeric", 0).ToString();
                limit_comparator = StepResult.GetValString("Comp", 0);

                // Same comparator mapping as TestStandMeasureStep; Comp LT with Limits.Low 5 gives
                // limit_low "" and limit_high "5".
                if (limit_comparator.Equals("EQ") || limit_comparator.Equals("GE") || limit_comparator.Equals("GT") || limit_comparator.Equals("NE"))
                {
                    limit_low = StepResult.GetValNumber("Limits.Low", 0).ToString();
                    limit_high = string.Empty;
                }
                else if (limit_comparator.Equals("LE") || limit_comparator.Equals("LT"))
                {
                    limit_low = string.Empty;
                    limit_high = StepResult.GetValNumber("Limits.Low", 0).ToString();
                }
                else if (!limit_comparator.Equals("LOG"))
                {
                    limit_low = StepResult.GetValNumber("Limits.Low", 0).ToString();
                    limit_high = StepResult.GetValNumber("Limits.High", 0).ToString();
                }
            }
            else if (type.Equals("NI_MultipleNumericLimitTest") && (result.Equals("Passed") || result.Equals("Failed") || result.Equals("Done")))
            {
                // Each element of the Measurement array becomes a child TestStandMeasureStep that
                // shares this step's local start time.
                if (StepResult.Exists("Measurement", 0))
                {
                    PropertyObject Measurement = StepResult.GetPropertyObject("Measurement", 0);
                    if (Measurement != null)
                    {
                        int[] bounds = Measurement.Type.ArrayDimensions.GetUpperBounds();
                        if (bounds != null && bounds.Length > 0)
                        {
                            for (int i = 0; i <= bounds[0]; i++)
                            {
                                PropertyObject MeasureStep = Measurement.GetPropertyObjectByOffset(i, 0);
                                if (steps == null)
                                    steps = new List<ITestStep>();
                                steps.Add(new TestStandMeasureStep(MeasureStep, dt));
                                Marshal.ReleaseComObject(MeasureStep);
                            }
                        }
                        Marshal.ReleaseComObject(Measurement);
                    }
                }
            }
            else
            {
                // Other step types, and tests whose status is not Passed, Failed or Done, get
                // empty strings; unlike null, empty strings are not default values, so these four
                // keys still appear in the JSON.
                value = string.Empty;
                limit_low = string.Empty;
                limit_high = string.Empty;
                limit_comparator = string.Empty;
            }

            // Runs independently of the limit branches above, so a SequenceCall step goes through
            // the else branch for its value fields and then also gathers its nested steps here.
            if (type.Equals("SequenceCall"))
            {
                if (StepResult.Exists("TS.SequenceCall.ResultList", 0))
                {
                    PropertyObject SubStepResult = StepResult.GetPropertyObject("TS.SequenceCall.ResultList", 0);
                    if (SubStepResult != null)
                    {
                        int[] bounds = SubStepResult.Type.ArrayDimensions.GetUpperBounds();
                        if (bounds != null && bounds.Length > 0)
                        {
                            for (int i = 0; i <= bounds[0]; i++)
                            {
                                PropertyObject SubStep = SubStepResult.GetPropertyObjectByOffset(i, 0);
                                if (steps == null)
                                    steps = new List<ITestStep>();
                                steps.Add(new TestStandStep(SubStep, SecondsSinceEngineStart));
                                Marshal.ReleaseComObject(SubStep);
                            }
                        }
                        Marshal.ReleaseComObject(SubStepResult);
                    }
                }
            }


            // The subSteps setter clears the list and refills it from the given array, so
            // assigning a copy of the same list leaves its contents as they were.
            if (steps != null)
                subSteps = steps.ToArray();
        }
    }

    /// <summary>
    /// 測試結果
    /// </summary>
    [DataContract]
    public class WIFITestStep : TestStep
    {
        /// <summary>
        /// Extra radio-test fields; EmitDefaultValue false omits any that are null from the JSON,
        /// and with no Order they come after the ordered base members.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string freq { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string rate { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string bandwidth { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string chain { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string radio { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string power { get; set; }
    }
    /// <summary>
    /// Base step record; children live in the steps list and are exposed to the serializer as the
    /// subSteps array.
    /// </summary>
    [DataContract]
    public class TestStep : ITestStep
    {
        [DataMember(Order = 0)]
        public string name { get; set; }
        [DataMember(Order = 1)]
        public string type { get; set; }
        [DataMember(Order = 2)]
        public string result { get; set; }
        /// <summary>
        /// Optional fields use EmitDefaultValue false, so a null string is left out of the JSON,
        /// and a test_time of exactly 0 is left out too.
        /// </summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string value { get; set; }
        [DataMember(Order = 4, EmitDefaultValue = false)]
        public string limit_low { get; set; }
        [DataMember(Order = 5, EmitDefaultValue = false)]
        public string limit_high { get; set; }
        [DataMember(Order = 6, EmitDefaultValue = false)]
        public string limit_comparator { get; set; }
        [DataMember(Order = 7, EmitDefaultValue = false)]
        public string start_time { get; set; }
        [DataMember(Order = 8, EmitDefaultValue = false)]
        public double test_time { get; set; }


        /// <summary>
        /// Stays null until a child is added, so a step without children serializes with no
        /// subSteps key at all.
        /// </summary>
        protected List<ITestStep> steps = null;
        [DataMember(Order = 99, EmitDefaultValue = false)]
        public ITestStep[] subSteps
        {
            // Returns a new array on each read, so changing the returned array does not change the
            // step's children.
            get
            {
                if (steps == null)
                    return null;
                else
                    return steps.ToArray();
            }
            // Replaces all children with the given array; the value must not be null, because
            // List.AddRange throws on null.
            set
            {
                if (steps == null)
                    steps = new List<ITestStep>();
                else
                    steps.Clear();
                steps.AddRange(value);
            }
        }
        public string failure_step
        {
            get
            {
                // Follows the first child whose result is neither Passed nor Done and recurses
                // into it; with children A Passed and B Failed, where B has no children, the text
                // is "B < " with a trailing separator from the empty leaf.
                if (steps != null && steps.Count > 0)
                {
                    foreach (ITestStep step in subSteps)
                    {
                        if (!step.result.Equals("Passed") && !step.result.Equals("Done") && !step.result.Equals("Passed"))
                        {
                            // This property is not a data member, so it is computed on demand and
                            // never written to the JSON.
                            return string.Format("{0} < {1}", step.name, step.failure_step);
                        }
                    }
                    return string.Empty;
                }
                return string.Empty;
            }
        }

        public override string ToString()
        {
            return this.name;
        }

        /// <summary>
        /// 加入子測試項目
        /// </summary>
        /// <param name="SubStep"></param>
        public void AddSubStep(ITestStep SubStep)
        {
            // Creates the child list lazily on the first add, which keeps the null-list case that
            // omits subSteps.
            if (steps == null)
                steps = new List<ITestStep>();
            steps.Add(SubStep);
        }

        /// <summary>
        /// 取得Json序列化字串
        /// </summary>
        /// <param name="Compress">壓縮</param>
        /// <returns></returns>
        public virtual string ToJson(bool Compress = false)
        {
            // Serializes as the runtime type, so derived fields such as the WIFITestStep radio
            // members are included.
            return ToJson(this.GetType(), Compress);
        }

        /// <summary>
        /// 取得Json序列化字串(自帶型態)
        /// </summary>
        /// <param name="ObjType">型態</param>
        /// <param name="Compress">壓縮</param>
        /// <returns></returns>
        protected string ToJson(Type ObjType, bool Compress = false)
        {
            // Lets a caller serialize under a chosen contract type; Compress returns Base64 of
            // gzip bytes, otherwise plain UTF-8 JSON text.
            string R = string.Empty;
            MemoryStream stream = new MemoryStream();
            DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(ObjType, TmsSerializerSettings.Settings);
            if (Compress)
            {
                // The gzip stream is opened with leaveOpen true, so disposing it flushes the
                // compressed data without closing the MemoryStream that is read below.
                using (System.IO.Compression.GZipStream CompressStream = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress, true))
                {
                    jsonSerializer.WriteObject(CompressStream, this);
                }
            }
            else
            {
                jsonSerializer.WriteObject(stream, this);
            }
            stream.Seek(0, SeekOrigin.Begin);
            // ToArray copies the whole buffer regardless of position; Base64 is needed because the
            // gzip bytes are not valid text.
            if (Compress)
                R = Convert.ToBase64String(stream.ToArray());
            else
                R = new StreamReader(stream, System.Text.Encoding.UTF8).ReadToEnd();
            stream.Close();
            return R;

        }          
    }
    /// <summary>
    /// Account record whose password is a serialized data member, so it is written to JSON whenever
    /// a User is serialized.
    /// </summary>
    [DataContract]
    public class User : IUser
    {
        [DataMember(Order = 0)]
        public int id { get; set; }
        [DataMember(Order = 1)]
        public string username { get; set; }
        [DataMember(Order = 2)]
        public string password { get; set; }
        [DataMember(Order = 3)]
        public string email { get; set; }
        [DataMember(Order = 4)]
        public bool enable { get; set; }
    }
    /// <summary>
    /// Privilege record with id, name and description in a fixed serialized order.
    /// </summary>
    [DataContract]
    class UserPrivilege : IUserPrivilege
    {
        [DataMember(Order = 0)]
        public int id { get; set; }
        [DataMember(Order = 1)]
        public string name { get; set; }
        [DataMember(Order = 2)]
        public string description { get; set; }
    }
    /// <summary>
    /// Extension helpers for joining arrays into text and for turning any object into JSON.
    /// </summary>
    static class Utility
    {
        public static string ToArrayString(this string[] Array)
        {
            // Joins with commas and no spaces; String.Join writes null entries as empty text, so a
            // null entry gives "a,,c".
            return String.Join(",", Array);
        }
        public static string ToObjectArrayString(this object[] Array)
        {
            // Calls ToString on each element, so a null element throws; an empty array gives an
            // empty string.
            string[] R = new string[Array.Length];
            for (int i = 0; i < Array.Length; i++)
                R[i] = Array[i].ToString();
            return String.Join(",", R);
        }
        /// <summary>
        /// Same pipeline as TestStep.ToJson, except that known types come from the caller instead
        /// of the shared serializer settings; an object that holds types not listed there fails to
        /// serialize.
        /// </summary>
        public static string ToJson(this object Obj, bool Compress, params Type[] KnownTypes)
        {
            string R = string.Empty;
            MemoryStream stream = new MemoryStream();
            DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(Obj.GetType(), KnownTypes);
            if (Compress)
            {
                // leaveOpen true keeps the MemoryStream usable after the gzip stream is disposed
                // and flushed, so the compressed bytes can then be read back from it.
                using (System.IO.Compression.GZipStream CompressStream = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress, true))
                {
                    jsonSerializer.WriteObject(CompressStream, Obj);
                }
            }
            else
            {
                jsonSerializer.WriteObject(stream, Obj);
            }
            stream.Seek(0, SeekOrigin.Begin);
            if (Compress)
                R = Convert.ToBase64String(stream.ToArray());
            else
                R = new StreamReader(stream, System.Text.Encoding.UTF8).ReadToEnd();
            stream.Close();
            return R;

        }
        
    }
    #endregion
}
