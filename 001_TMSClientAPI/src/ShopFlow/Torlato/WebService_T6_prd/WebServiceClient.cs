using System.ServiceModel;
using System.ServiceModel.Channels;

namespace TMS.Client.API.ShopFlow.Torlato.WebService_T6_prd
{
    /// <summary>
    /// The Torlato tester web service.
    /// </summary>
    [ServiceContract(Namespace = "http://localhost/Tester.WebService/WebService")]
    public interface WebServiceSoap
    {
        /// <summary>
        /// One table whose rows hold the values of the named query for the key.
        /// </summary>
        [OperationContract]
        System.Data.DataSet GetDynamicData(string Query, string KeyName, string KeyValue);

        [OperationContract]
        string CheckRoute(string SN, string Process);
    }

    public class WebServiceClient : ClientBase<WebServiceSoap>, WebServiceSoap
    {
        public WebServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public System.Data.DataSet GetDynamicData(string Query, string KeyName, string KeyValue)
        {
            return Channel.GetDynamicData(Query, KeyName, KeyValue);
        }

        public string CheckRoute(string SN, string Process)
        {
            return Channel.CheckRoute(SN, Process);
        }
    }
}
