/*
 * Describes a product type: id, name, description, partNumber, revision and an integer packCount.
 */
namespace TMS.Client.API
{
    public interface IProductType
    {
        int id { get; set; }
        string name { get; set; }
        string description { get; set; }
        string partNumber { get; set; }
        string revision { get; set; }
        int packCount { get; set; }
    }
}
