/*
 * Login reply read from JSON: a token string followed by the user's privilege list.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace TMS.Client.API.Impl
{
    [DataContract]
    class LoginResponse
    {
        [DataMember(Order = 0)]
        public string token { get; set; }
        [DataMember(Order=1)]
        public UserPrivilege[] privileges { get; set; }
    }
}
