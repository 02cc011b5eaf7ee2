/*
 * Describes a privilege entry with an integer id, name and description.
 */
namespace TMS.Client.API
{
    public interface IUserPrivilege
    {
        int id { get; set; }
        string name { get; set; }
        string description { get; set; }
    }
}
