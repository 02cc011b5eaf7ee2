/*
 * Holds one named curve as up to three axes, each a unit and a value kept as strings, serialized
 * in the order name, units, then values.
 */
using System.Runtime.Serialization;

namespace TMS.Client.API.Impl
{
    [DataContract]
    public class CurveData : ITestData
    {
        [DataMember(Order=0)]
        public string name { get; set; }
        [DataMember(Order=1)]
        public string Xunit { get; set; }
        [DataMember(Order=2)]
        public string Yunit { get; set; }
        [DataMember(Order=3)]
        public string Zunit { get; set; }
        [DataMember(Order=4)]
        public string X { get; set; }
        [DataMember(Order=5)]
        public string Y { get; set; }
        [DataMember(Order=6)]
        public string Z { get; set; }

        /// <summary>
        /// Only the name is set here; an axis stays null until its SetX, SetY or SetZ call.
        /// </summary>
        public CurveData(string Name)
        {
            name = Name;
        }
        
        public void SetX(string Unit, string Value)
        {
            Xunit = Unit;
            X = Value;
        }

        public void SetY(string Unit, string Value)
        {
            Yunit = Unit;
            Y = Value;
        }

        public void SetZ(string Unit, string Value)
        {
            Zunit = Unit;
            Z = Value;
        }
    }
}
