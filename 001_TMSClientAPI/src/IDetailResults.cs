/*
 * Holds settable arrays of test steps and test data, plus a string-returning ToJson.
 */
namespace TMS.Client.API
{
    public interface IDetailResults
    {
        ITestStep[] Steps { get; set; }
        ITestData[] TestData { get; set; }
        string ToJson(bool Compress = false);
    }
}
