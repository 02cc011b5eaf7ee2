/*
 * Describes a user account: id, username, password, email and an enable flag.
 */
namespace TMS.Client.API
{
    public interface IUser
    {
        int id { get; set; }
        string username { get; set; }
        string password { get; set; }
        string email { get; set; }
        bool enable { get; set; }
    }
}
