using System.Runtime.Serialization;

namespace TMS.Client.API.Impl
{
    /// <summary>
    /// The reply of every TMS service call: a status code, a message and the data asked for.
    /// </summary>
    [DataContract]
    class ServiceResponse<T>
    {
        [DataMember(Order = 0)]
        public int Status { get; set; }
        [DataMember(Order = 1)]
        public string Message { get; set; }
        [DataMember(Order = 2)]
        public T Data { get; set; }
    }
}
