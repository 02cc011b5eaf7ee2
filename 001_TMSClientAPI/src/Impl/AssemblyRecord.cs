/*
 * Data contracts for a top serial number and its sub-item serials, each paired with a rule,
 * written as JSON with sn before subItems.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace TMS.Client.API.Impl
{
    [DataContract]
    class AssemblyRecord
    {
        [DataMember(Order = 0)]
        public string sn { get; set; }
        [DataMember(Order = 1)]
        public AssemblyItem[] subItems { get; set; }
        /// <summary>
        /// Pairs SubSn[i] with Rule[i] by index, so Rule needs at least as many entries as SubSn
        /// and any extras are ignored. For example, SN "A", SubSn {"B","C"} and Rule {"r1","r2"}
        /// give subItems [{B,r1},{C,r2}].
        /// </summary>
        public AssemblyRecord(string SN, string[] SubSn, string[] Rule)
        {
            List<AssemblyItem> TempItems = new List<AssemblyItem>();
            this.sn = SN;
            for (int i = 0; i < SubSn.Length; i++)
            {
                TempItems.Add(new AssemblyItem(SubSn[i], Rule[i]));
            }
            subItems = TempItems.ToArray();
        }
    }

    [DataContract]
    public class AssemblyItem
    {
        [DataMember(Order = 0)]
        public string sn { get; set; }
        [DataMember(Order = 1)]
        public string rule { get; set; }
        public AssemblyItem(string sn, string rule)
        {
            this.sn = sn;
            this.rule = rule;
        }
    }
}
