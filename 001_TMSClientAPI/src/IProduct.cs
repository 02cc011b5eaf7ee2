/*
 * Describes one product record as settable properties: integer id and testCount, and string fields
 * such as sn, partNumber, revision, mac, versions, currentProcess and tags.
 */
namespace TMS.Client.API
{
    public interface IProduct
    {
        int id { get; set; }
        string sn { get; set; }
        string partNumber { get; set; }
        string revision { get; set; }
        string mac { get; set; }
        string fsn { get; set; }
        string seriesId { get; set; }
        string pin { get; set; }
        string swVersion { get; set; }
        string hwVersion { get; set; }
        string cm { get; set; }
        string currentProcess { get; set; }
        int testCount { get; set; }
        string tags { get; set; }
    }
}
