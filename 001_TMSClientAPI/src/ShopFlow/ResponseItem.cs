using System.Runtime.Serialization;

namespace TMS.Client.API.ShopFlow
{
    /// <summary>
    /// One named value in a CM shop-flow reply, such as a part rule and its serial.
    /// </summary>
    [DataContract]
    class ResponseItem
    {
        [DataMember]
        public string Item { get; set; }
        [DataMember]
        public string Value { get; set; }
    }
}
