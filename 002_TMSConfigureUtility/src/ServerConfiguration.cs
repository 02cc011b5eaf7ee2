/*
 * Loads a list of server entries, each holding five string settings, from a JSON array embedded in
 * the assembly. The resource is read, deserialized with DataContractJsonSerializer and copied into
 * a list, or an empty list comes back when the resource is absent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace TMS.Configure.Utility
{
    [DataContract]
    class ServerConfiguration
    {
        [DataMember]
        public string tms_url { get; set; }
        [DataMember]
        public string tms_user { get; set; }
        [DataMember]
        public string tms_password { get; set; }
        [DataMember]
        public string cm { get; set; }
        [DataMember]
        public string cm_shopflow_url { get; set; }

        /// <summary>
        /// String conversion of an entry yields only cm.
        /// </summary>
        public override string ToString ()
        {
            return cm;
        }

        public static IList<ServerConfiguration> LoadDefaultServerConfiguration()
        {
            // The empty array sets the serializer's target type and is also the result when the
            // resource is missing.
            var listResult = new ServerConfiguration[] {};
            
            const string resourceName = "TMS.Configure.Utility.ServerDefaultConfiguration.json";

            // Load json from embedded resource
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();    
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream != null)
                {
                    var serializer = new DataContractJsonSerializer(listResult.GetType());
                    listResult = (ServerConfiguration[])serializer.ReadObject(stream);
                    stream.Close();
                }
            }
            // Copying into a List lets callers add items, which an array behind IList would
            // refuse.
            return new List<ServerConfiguration>(listResult);
        }
    }
}
