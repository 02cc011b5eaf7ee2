/*
 * Describes a test step with value, limits and timing; steps nest into a tree through subSteps and
 * AddSubStep.
 */
namespace TMS.Client.API
{
    public interface ITestStep
    {
        string name { get; set; }

        string type { get; set; }

        string result { get; set; }

        string value { get; set; }

        string limit_low { get; set; }

        string limit_high { get; set; }

        string limit_comparator { get; set; }

        string start_time { get; set; }

        double test_time { get; set; }

        /// <summary>
        /// Get-only, so callers cannot set it through this interface.
        /// </summary>
        string failure_step { get; }

        ITestStep[] subSteps { get; set; }

        void AddSubStep(ITestStep SubStep);

        string ToJson(bool Compress = false);
    }
}
