/*
 * Minimal test data contract exposing only a settable name.
 */
namespace TMS.Client.API
{
    public interface ITestData
    {
        string name { get; set; }
    }
}
