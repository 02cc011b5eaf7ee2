/*
 * Describes a routing entry with partNumber, revision and tag fields, a routing string, an integer
 * maxTestCount and an enable flag.
 */
namespace TMS.Client.API
{
    public interface IProductRouting
    {
        int id { get; set; }
        string partNumber { get; set; }
        string revision { get; set; }
        string tag { get; set; }
        string routing { get; set; }
        int maxTestCount { get; set; }
        bool enable { get; set; }
        string description { get; set; }
    }
}
