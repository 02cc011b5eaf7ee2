/*
 * Holds the station settings as a data contract, so the serializer reads and writes each property
 * under its own name, in the Order given.
 */
using System.Runtime.Serialization;

namespace TMS.Client.API
{
    /// <summary>
    /// The station's tms.cfg: TMS server, CM shop-flow, station and product settings, read by
    /// TmsApi.LoadConfig and written by the configure utility.
    /// </summary>
    [DataContract]
    public class TmsConfig
    {
        [DataMember(Order = 0)]
        public string tms_url { get; set; }
        [DataMember(Order = 1)]
        public string tms_user { get; set; }
        [DataMember(Order = 2)]
        public string tms_password { get; set; }
        [DataMember(Order = 3)]
        public string cm { get; set; }
        [DataMember(Order = 4)]
        public string cm_shopflow_url { get; set; }
        [DataMember(Order = 5)]
        public string cm_process { get; set; }
        [DataMember(Order = 6)]
        public string fixture { get; set; }
        [DataMember(Order = 7)]
        public string station { get; set; }
        [DataMember(Order = 8)]
        public string line { get; set; }
        [DataMember(Order = 9)]
        public string product_partnumber { get; set; }
        [DataMember(Order = 10)]
        public string product_revision { get; set; }
        [DataMember(Order = 11)]
        public string test_process { get; set; }
        /// <summary>
        /// Deserializing sets no defaults of its own, so a file without one of these bool members
        /// reads it as false, and a missing string member reads as null.
        /// </summary>
        [DataMember(Order = 12)]
        public bool lookup { get; set; }
        [DataMember(Order = 13)]
        public bool auto_create_product { get; set; }
        [DataMember(Order = 14)]
        public bool auto_assembly { get; set; }
    }
}
