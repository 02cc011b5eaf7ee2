/*
 * Describes one test result: string fields, a double test_duration and a nested detail_result.
 */
namespace TMS.Client.API
{
    public interface ITestResult
    {
        string sn { get; set; }
        string process { get; set; }
        string result { get; set; }
        string station { get; set; }
        string user { get; set; }
        string failure_step { get; set; }
        string start_time { get; set; }
        double test_duration { get; set; }
        string test_software { get; set; }
        IDetailResults detail_result { get; set; }

        /// <summary>
        /// Unlike ITestStep and IDetailResults, ToJson here takes no Compress flag.
        /// </summary>
        string ToJson();
    }
}
