/*
 * Shop-flow client backed by a SOAP web service, reached through the WebServiceClient class over
 * BasicHttpBinding at TmsApi.CM_SHOPFLOW_URL. Most queries call GetDynamicData with a query name,
 * a key name and a key value. They then read column 1 of the first row of the first table and drop
 * that text's first character before use. Each method opens its own client per call and catches
 * any exception into Message. An empty result returns false with a fixed no-response message.
 * Route checking uses CheckRoute instead, and the pin and upload operations throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TMS.Client.API.ShopFlow.Torlato.WebService_T6_prd;
using System.Runtime.Serialization.Json;
using System.IO;

namespace TMS.Client.API.ShopFlow.Torlato
{
    class TorlatoShopFlow : IShopFlow
    {
        /// <summary>
        /// BasicHttpBinding sends SOAP 1.1 over HTTP; each call gets its own client, which the
        /// caller's using block disposes.
        /// </summary>
        private WebServiceClient GetServiceClient()
        {
            return new WebServiceClient(new BasicHttpBinding(), new EndpointAddress(TmsApi.CM_SHOPFLOW_URL));
        }

        public bool GetAssembly(string SN, out string[] SubSNs, out string[] Rules, out string Message)
        {
            bool Result = false;
            SubSNs = null;
            Rules = null;
            Message = string.Empty;
            Dictionary<string, string> Items = new Dictionary<string, string>();

            try
            {
                using (WebServiceClient ServiceClient = GetServiceClient())
                {
                    // Passes the query name, the key column name and the key value; the reply
                    // arrives as a DataSet.
                    System.Data.DataSet Response = ServiceClient.GetDynamicData("BOSTONKEYPARTS", "MBSN", SN);
                    if (Response.Tables.Count > 0)
                    {
                        System.Data.DataTable ResponseTable = Response.Tables[0];

                        if (ResponseTable.Rows.Count > 0)
                        {
                            // Column index 1 of the first row holds the payload text.
                            string Res = ResponseTable.Rows[0][1] as string;
                            ResponseItem[] ResponseData = new ResponseItem[] { };
                            // Substring(1, Length-1) drops the first character and keeps the rest,
                            // so "XABC" becomes "ABC". The remaining text must be a JSON array of
                            // ResponseItem.
                            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(Res.Substring(1, Res.Length-1)));

                            DataContractJsonSerializer Json = new DataContractJsonSerializer(ResponseData.GetType());
                            ResponseData = Json.ReadObject(ms) as ResponseItem[];

                            ms.Close();
                            foreach (ResponseItem item in ResponseData)
                            {
                                if (!string.IsNullOrEmpty(item.Item) && !string.IsNullOrEmpty(item.Value))
                                {
                                    // Each item name becomes a rule and its value a sub serial. A
                                    // repeated name makes Add throw, and the catch turns that into
                                    // Message.
                                    Items.Add(item.Item, item.Value);
                                }
                            }

                            // The queried serial is added under the MAIN rule, so the result
                            // always includes it. An entry named MAIN in the reply would make this
                            // Add throw.
                            Items.Add("MAIN", SN);
                            SubSNs = Items.Values.ToArray();
                            Rules = Items.Keys.ToArray();

                            Result = true;
                        }
                        else
                        {
                            Message = "No reponse!";
                        }
                    }
                    else
                    {
                        Message = "No reponse!";
                    }

                    // Close runs only on the normal path, before the using block disposes the
                    // client; if anything above throws, only Dispose runs.
                    ServiceClient.Close();
                }
            }
            catch (Exception ex)
            {
                // Any service fault or parse error ends here with Result false and both out arrays
                // still null.
                Message = ex.Message;
            }                                    

            return Result;
        }

        /// <summary>
        /// Lookup by top serial is not offered here; callers need GetAssembly instead.
        /// </summary>
        public bool GetAssemblyByTopSN(string SN, out string[] SubSNs, out string[] Rules, out string Message)
        {
            throw new NotSupportedException();
        }

        public bool GetMAC(string SN, out string MAC, out string Message)
        {
            bool Result = false;
            MAC = string.Empty;
            Message = string.Empty;

            try
            {
                using (WebServiceClient ServiceClient = GetServiceClient())
                {
                    // Uses the same table and row checks as GetAssembly, under a different query
                    // name.
                    System.Data.DataSet Response = ServiceClient.GetDynamicData("BOSTONMAC", "MBSN", SN);
                    if (Response.Tables.Count > 0)
                    {
                        System.Data.DataTable ResponseTable = Response.Tables[0];

                        if (ResponseTable.Rows.Count > 0)
                        {
                            string Res = ResponseTable.Rows[0][1] as string;
                            // Uses the same first-character drop as GetAssembly, and returns the
                            // rest unchanged as the MAC.
                            MAC = Res.Substring(1, Res.Length - 1);                                                          

                            Result = true;
                        }
                        else
                        {
                            Message = "No reponse!";
                        }
                    }
                    else
                    {
                        Message = "No reponse!";
                    }

                    ServiceClient.Close();
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
            }

            return Result;
        }

        public bool GetSeriesId(string MAC, out string SeriesId, out string Message)
        {
            bool Result = false;
            SeriesId = string.Empty;
            Message = string.Empty;

            try
            {
                using (WebServiceClient ServiceClient = GetServiceClient())
                {
                    // The lookup is keyed by MAC. The payload is a JSON array in which the item
                    // named SERILSID carries the series id.
                    System.Data.DataSet Response = ServiceClient.GetDynamicData("BOSTONSERILSID", "MAC", MAC);
                    if (Response.Tables.Count > 0)
                    {
                        System.Data.DataTable ResponseTable = Response.Tables[0];

                        if (ResponseTable.Rows.Count > 0)
                        {
                            string Res = ResponseTable.Rows[0][1] as string;
                            ResponseItem[] ResponseData = new ResponseItem[] { };
                            
                            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(Res.Substring(1, Res.Length - 1)));

                            DataContractJsonSerializer Json = new DataContractJsonSerializer(ResponseData.GetType());
                            ResponseData = Json.ReadObject(ms) as ResponseItem[];

                            ms.Close();
                            foreach (ResponseItem item in ResponseData)
                            {
                                // Only the first matching item is taken. An array without one
                                // returns false with the no-response message.
                                if (!string.IsNullOrEmpty(item.Item) && item.Item.Equals("SERILSID"))
                                {
                                    SeriesId = item.Value;
                                    Result = true;
                                    break;
                                }
                            }

                            if (!Result)
                            {
                                Message = "No reponse!";
                            }
                        }
                        else
                        {
                            Message = "No reponse!";
                        }
                    }
                    else
                    {
                        Message = "No reponse!";
                    }

                    ServiceClient.Close();
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
            }

            return Result;
        }

        public bool GetUnitSN(string PCBASN, out string UNITSN, out string Message)
        {
            bool Result = false;
            UNITSN = string.Empty;
            Message = string.Empty;

            try
            {
                using (WebServiceClient ServiceClient = GetServiceClient())
                {
                    System.Data.DataSet Response = ServiceClient.GetDynamicData("BOSTONGETSNBYMBSN", "MBSN", PCBASN);
                    if (Response.Tables.Count > 0)
                    {
                        System.Data.DataTable ResponseTable = Response.Tables[0];

                        if (ResponseTable.Rows.Count > 0)
                        {
                            string Res = ResponseTable.Rows[0][1] as string;
                            // The unit serial is the payload after its first character, returned
                            // without parsing.
                            UNITSN = Res.Substring(1, Res.Length - 1);

                            Result = true;
                        }
                        else
                        {
                            Message = "No reponse!";
                        }
                    }
                    else
                    {
                        Message = "No reponse!";
                    }

                    ServiceClient.Close();
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
            }

            return Result;
        }

        public bool RouteCheck(string SN, string Process, out string Message)
        {
            bool Result = false;
            Message = string.Empty;

            try
            {
                using (WebServiceClient ServiceClient = GetServiceClient())
                {
                    // The service's reply is passed back as Message; "OK" approves the route.
                    Message = ServiceClient.CheckRoute(SN, Process);                
                    // The comparison ignores case, so "ok" also passes; any other reply stays in
                    // Message as the failure reason.
                    Result = string.Equals(Message, "OK", StringComparison.CurrentCultureIgnoreCase);
                    ServiceClient.Close();
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
            }

            return Result;
        }

        /// <summary>
        /// Pin writes, pin reads and result uploads are not offered by this client and throw
        /// NotSupportedException.
        /// </summary>
        public bool UpdatePincode(string SN, string Pin, out string Message)
        {
            throw new NotSupportedException();
        }

        public bool ReadPinCode(string SN, out string Pin, out string Message)
        {
            throw new NotSupportedException();
        }

        public bool UploadResult(string SN, string Process, string Result, out string Message)
        {
            throw new NotSupportedException();
        }
    }
}
