/*
 * Builds TestStand step results as InMemoryPropertyObject instances and hands them, through
 * reflection, to the non-public step readers under TMS.Client.API.Impl, then checks the ITestStep
 * fields they fill. StepResult supplies the name, type, status and times that these tests share.
 * Each test chains its type-specific properties on top, and Read picks the reader by type name and
 * passes the arguments to its constructor.
 */
using System;
using System.Reflection;
using NationalInstruments.TestStand.Interop.API;
using TMS.Client.API;
using Xunit;

namespace TMS.Tests
{
    /// <summary>
    /// The step readers on steps as TestStand's result list holds them.
    /// </summary>
    public class TestStandStepTests
    {
        /// <summary>
        /// Engine start in seconds since the Unix epoch; the first test adds the step's
        /// TS.StartTime of 12.5 s to reach 1000000012.5 s, which is 1000000012500 ms.
        /// </summary>
        const double EngineStart = 1000000000;

        /// <summary>
        /// Only non-public instance constructors are searched, so Args must match one of them in
        /// count and type; an unknown Reader name leaves type null and CreateInstance throws.
        /// </summary>
        static ITestStep Read(string Reader, params object[] Args)
        {
            Type type = typeof(TmsApi).Assembly.GetType("TMS.Client.API.Impl." + Reader);
            return (ITestStep)Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, null, Args, null);
        }

        /// <summary>
        /// Returns the object so callers can chain more Set calls; the TS.TotalTime of 0.25 is what
        /// comes back as test_time.
        /// </summary>
        static InMemoryPropertyObject StepResult(string Type, string Status)
        {
            return new InMemoryPropertyObject()
                .Set("TS.StepName", "Step").Set("TS.StepType", Type).Set("Status", Status)
                .Set("TS.StartTime", 12.5).Set("TS.TotalTime", 0.25);
        }

        [Fact]
        public void StringValueTestReadsValueAndLimitWithTheStepTimes()
        {
            ITestStep step = Read("TestStandStep", StepResult("StringValueTest", "Failed").Set("String", "FW 1.2").Set("Limits.String", "FW 1.3"), EngineStart);
            Assert.Equal("Step", step.name);
            Assert.Equal("Failed", step.result);
            Assert.Equal("FW 1.2", step.value);
            Assert.Equal("FW 1.3", step.limit_low);
            Assert.Null(step.limit_high);
            Assert.Equal(0.25, step.test_time);
            // The engine start plus the step's start, shown in local time.
            Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(1000000012500).LocalDateTime.ToString("yyyy/MM/dd HH:mm:ss"), step.start_time);
        }

        /// <summary>
        /// Both limits are always set to 1.5 and 2.5, so only Comp decides where they land: GELE
        /// fills both, EQ only the low, LE only the high with an empty low, and LOG leaves both
        /// null.
        /// </summary>
        [Theory]
        [InlineData("GELE", "1.5", "2.5")]
        [InlineData("EQ", "1.5", "")]
        [InlineData("LE", "", "1.5")]
        [InlineData("LOG", null, null)]
        public void NumericLimitTestPlacesLimitsByComparator(string Comparator, string Low, string High)
        {
            InMemoryPropertyObject result = StepResult("NumericLimitTest", "Passed")
                .Set("Numeric", 2).Set("Comp", Comparator).Set("Limits.Low", 1.5).Set("Limits.High", 2.5);
            ITestStep step = Read("TestStandStep", result, EngineStart);
            Assert.Equal("2", step.value);
            Assert.Equal(Comparator, step.limit_comparator);
            Assert.Equal(Low, step.limit_low);
            Assert.Equal(High, step.limit_high);
        }

        [Fact]
        public void StepWithAnotherStatusHasNoValueOrLimits()
        {
            // With status Skipped the value, limits and comparator come back as empty strings
            // rather than the nulls of the LOG case, and no sub-steps are read.
            ITestStep step = Read("TestStandStep", StepResult("NumericLimitTest", "Skipped"), EngineStart);
            Assert.Equal("Skipped", step.result);
            Assert.Equal(string.Empty, step.value);
            Assert.Equal(string.Empty, step.limit_low);
            Assert.Equal(string.Empty, step.limit_comparator);
            Assert.Null(step.subSteps);
        }

        [Fact]
        public void MeasurementReadsAsANumericLimitStepAtTheGivenTime()
        {
            // The name comes from the constructor argument and Data is the value; LT puts
            // Limits.Low into limit_high, and start_time is the given DateTime itself, with no
            // engine offset added.
            InMemoryPropertyObject measurement = new InMemoryPropertyObject("Current")
                .Set("Status", "Passed").Set("Data", 0.3).Set("Comp", "LT").Set("Limits.Low", 0.5);
            ITestStep step = Read("TestStandMeasureStep", measurement, new DateTime(2024, 3, 7, 9, 5, 2));
            Assert.Equal("Current", step.name);
            Assert.Equal("NumericLimitTest", step.type);
            Assert.Equal("0.3", step.value);
            Assert.Equal(string.Empty, step.limit_low);
            Assert.Equal("0.5", step.limit_high);
            Assert.Equal("2024/03/07 09:05:02", step.start_time);
        }
    }
}
