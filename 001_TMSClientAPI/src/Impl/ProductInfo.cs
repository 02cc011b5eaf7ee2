/*
 * Carries product fields and values as two parallel string arrays; the parameterless constructor
 * leaves both null.
 */
using System.Runtime.Serialization;

namespace TMS.Client.API.Impl
{
    [DataContract]
    class ProductInfo
    {
        [DataMember(Order = 0)]
        public string[] fields { get; set; }
        [DataMember(Order = 1)]
        public string[] values { get; set; }

        public ProductInfo()
        {
        }

        public ProductInfo(string[] Fields, string[] Values)
        {
            this.fields = Fields;
            this.values = Values;
        }
    }
}
