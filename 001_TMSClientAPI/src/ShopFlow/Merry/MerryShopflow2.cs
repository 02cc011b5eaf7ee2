using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace TMS.Client.API.ShopFlow.Merry
{
    class MerryShopflow2 : IShopFlow
    {
        internal enum Command
        {
            /// <summary>
            /// Each value is written as its number in the COMMAND parameter; for example, QUERY_MAC
            /// gives COMMAND=105.
            /// </summary>
            UNKNOW = 0,
            USER_CHECK = 1,
            UPLOAD_RESULT = 6,
            QUERY_SUB_SN_BY_CPUSN = 103,
            QUERY_SUB_SN_BY_UNITSN = 104,
            QUERY_MAC = 105,
            UPDATE_PIN = 106,
            QUERY_PIN = 107,
            QUERY_SERIES_ID = 108,
            QUERY_REGION = 109,
            QUERY_UNITSN = 110,
            PROCESS_CHECK = 111,
        }

        /// <summary>
        /// Fixed user value used in the USER_CHECK, UPLOAD_RESULT, QUERY_MAC and UPDATE_PIN
        /// requests.
        /// </summary>
        private static string USER_ID = "MES";
        /// <summary>
        /// Creates a new client for each request, with a 20-second timeout; Request disposes it
        /// after use.
        /// </summary>
        private HttpClient GetHttpClient()
        {                        
            HttpClient client = new HttpClient();
            client.Timeout = new TimeSpan(0, 0, 20);
            return client;
        }

        /// <summary>
        /// SN_OR_MAC carries the serial or MAC, PROCESS_OR_PIN carries the process or pin, and
        /// RESULT is used only by the upload. ResponseData is set whenever the reply has at least
        /// two fields, even when the status is not PASS, so callers can read a failure reason from
        /// it.
        /// </summary>
        internal bool Request(Command Cmd, string SN_OR_MAC, string PROCESS_OR_PIN, string RESULT, out string[] ResponseData, out string Message)
        {
            //URI: http://ip:port/Default.aspx?COMMAND=1&DATA=USER_ID
            //COMMAND.1_USER_CHECK.DATA=USER_ID
            //COMMAND.6.DATA = RESULT_PDT(DETAIL_RESULT);PROCESS;SN;ERROR_CODE;ERROR_MESSAGE;USER_ID
            //COMMAND.103.DATA = CPUSN
            //COMMAND.104.DATA = UNIT_SN
            //COMMAND.105.DATA = USER_ID;UNIT_SN        
            //COMMAND.106.DATA = USER_ID;UNIT_SN;PIN
            //COMMAND.107.DATA = UNIT_SN
            //COMMAND.108.DATA = CPU_SN
            //COMMAND.109.DATA = UNIT_SN
            //COMMAND.110.DATA = CPUSN
            //COMMAND.111.DATA = PROCESS;SN

            string Request = string.Empty;
            string[] Response = null;
            ResponseData = null;
            Message = string.Empty;
            bool Result = false;

            // A command without a case, such as UNKNOW, leaves the URL empty; the send then
            // throws, and that exception's message becomes Message.
            switch (Cmd)
            {
                case Command.USER_CHECK:
                    Request = string.Format("http://{0}/Default.aspx?COMMAND={1}&DATA={2}", TmsApi.CM_SHOPFLOW_URL, (int)Cmd, USER_ID);
                    break;

                case Command.UPLOAD_RESULT:
                    // The data is result, process, serial, two empty fields, then the user. For
                    // example, result R, process FT and serial S1 give DATA=R;FT;S1;;;MES.
                    Request = string.Format("http://{0}/Default.aspx?COMMAND={1}&DATA={2};{3};{4};;;{5}", TmsApi.CM_SHOPFLOW_URL, (int)Cmd, RESULT, PROCESS_OR_PIN, SN_OR_MAC, USER_ID);
                    break;

                case Command.QUERY_SUB_SN_BY_CPUSN:
                case Command.QUERY_SUB_SN_BY_UNITSN:
                case Command.QUERY_PIN:
                case Command.QUERY_SERIES_ID:
                case Command.QUERY_REGION:
                case Command.QUERY_UNITSN:
                    Request = string.Format("http://{0}/Default.aspx?COMMAND={1}&DATA={2}", TmsApi.CM_SHOPFLOW_URL, (int)Cmd, SN_OR_MAC);
                    break;

                case Command.QUERY_MAC:
                    Request = string.Format("http://{0}/Default.aspx?COMMAND={1}&DATA={2};{3}", TmsApi.CM_SHOPFLOW_URL, (int)Cmd, USER_ID, SN_OR_MAC);
                    break;

                case Command.UPDATE_PIN:
                    Request = string.Format("http://{0}/Default.aspx?COMMAND={1}&DATA={2};{3};{4}", TmsApi.CM_SHOPFLOW_URL, (int)Cmd, USER_ID, SN_OR_MAC, PROCESS_OR_PIN);
                    break;

                case Command.PROCESS_CHECK:
                    Request = string.Format("http://{0}/Default.aspx?COMMAND={1}&DATA={2};{3}", TmsApi.CM_SHOPFLOW_URL, (int)Cmd, PROCESS_OR_PIN, SN_OR_MAC);
                    break;
            }

            HttpClient client = GetHttpClient();
            try
            {
                TmsApi.Log("MerryShopflow Request", Request);
                // Both the send and the body read block on .Result. A failure there is wrapped in
                // an AggregateException, and the wrapper's message is what lands in Message.
                HttpResponseMessage response = client.GetAsync(Request).Result;
                Response = response.Content.ReadAsStringAsync().Result.Split(';');
                // A reply with no ';' is treated as failure and leaves ResponseData null; the
                // reply itself is then the Message.
                if (Response.Length > 1)
                {
                    TmsApi.Log("MerryShopflow Response", string.Join(";",Response));
                    // Field 0 is the status and the payload starts at field 1.
                    ResponseData = new string[Response.Length];
                    Array.Copy(Response, ResponseData, Response.Length);
                    // Only PASS, ignoring case, counts as success. Any other status returns false
                    // with ResponseData filled and Message empty.
                    if (string.Equals(Response[0], "PASS", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Result = true;
                    }
                }
                else
                {
                    Message = Response[0].Length > 0 ? Response[0] : "No response!";
                }
                
            }
            catch (Exception ex)
            {
                Message = ex.Message;
            }

            // Runs after both success and failure, since exceptions are caught above.
            client.CancelPendingRequests();
            client.Dispose();
            return Result;
        }

        public bool GetAssembly(string SN, out string[] SubSNs, out string[] Rules, out string Message)
        {
            bool Result = false;
            SubSNs = null;
            Rules = null;
            Message = string.Empty;
            string[] Response = null;

            // Each field after the status has the form "rule=subSN"; for example,
            // "PASS;K1=ABC;K2=DEF" gives Rules {K1,K2} and SubSNs {ABC,DEF}. A field with several
            // '=' keeps only the text between the first and the second.
            Result = Request(Command.QUERY_SUB_SN_BY_CPUSN, SN, null, null, out Response, out Message);
            if (Result)
            {
                SubSNs = new string[Response.Length - 1];
                Rules = new string[Response.Length - 1];

                for (int i = 0; i < SubSNs.Length; i++)
                {
                    string[] Items = Response[i + 1].Split('=');
                    Rules[i] = Items[0];
                    SubSNs[i] = Items[1];
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Message))
                {
                    // Used only when the request itself gave no reason, that is when the reply
                    // has a second field.
                    Message = Response[1];
                }
            }

            return Result;
        }

        public bool GetAssemblyByTopSN(string SN, out string[] SubSNs, out string[] Rules, out string Message)
        {
            bool Result = false;
            SubSNs = null;
            Rules = null;
            Message = string.Empty;
            string[] Response = null;

            // Same parsing as GetAssembly, but the lookup is by unit serial.
            Result = Request(Command.QUERY_SUB_SN_BY_UNITSN, SN, null, null, out Response, out Message);
            if (Result)
            {
                SubSNs = new string[Response.Length - 1];
                Rules = new string[Response.Length - 1];

                for (int i = 0; i < SubSNs.Length; i++)
                {
                    string[] Items = Response[i + 1].Split('=');
                    Rules[i] = Items[0];
                    SubSNs[i] = Items[1];
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Message))
                {
                    Message = Response[1];
                }
            }

            return Result;
        }

        public bool GetMAC(string SN, out string MAC, out string Message)
        {
            bool Result = false;
            MAC = string.Empty;
            Message = string.Empty;
            string[] Response = null;

            // The MAC is the text after '=' in field 1; for example, "PASS;X=001122" gives
            // "001122".
            Result = Request(Command.QUERY_MAC, SN, null, null, out Response, out Message);
            if (Result)
            {
                MAC = Response[1].Split('=')[1];
            }
            else
            {
                if (string.IsNullOrEmpty(Message))
                {
                    Message = Response[1];
                }
            }

            return Result;
        }

        public bool GetSeriesId(string MAC, out string SeriesId, out string Message)
        {
            bool Result = false;
            Message = string.Empty;
            SeriesId = string.Empty;
            string[] Response = null;

            // The payload is field 1 as sent; any later fields are ignored.
            Result = Request(Command.QUERY_SERIES_ID, MAC, null, null, out Response, out Message);
            if (Result)
            {
                SeriesId = Response[1];
            }
            else
            {
                if (string.IsNullOrEmpty(Message))
                {
                    Message = Response[1];
                }
            }

            return Result;
        }

        public bool GetUnitSN(string PCBASN, out string UNITSN, out string Message)
        {
            bool Result = false;
            Message = string.Empty;
            UNITSN = string.Empty;
            string[] Response = null;

            Result = Request(Command.QUERY_UNITSN, PCBASN, null, null, out Response, out Message);
            if (Result)
            {
                UNITSN = Response[1];
            }
            else
            {
                if (string.IsNullOrEmpty(Message))
                {
                    Message = Response[1];
                }
            }

            return Result;
        }

        public bool ReadPinCode(string SN, out string Pin, out string Message)
        {
            bool Result = false;
            Message = string.Empty;
            Pin = string.Empty;
            string[] Response = null;

            Result = Request(Command.QUERY_PIN, SN, null, null, out Response, out Message);
            if (Result)
            {
                Pin = Response[1];
            }
            else
            {
                if (string.IsNullOrEmpty(Message))
                {
                    Message = Response[1];
                }
            }

            return Result;
        }

        public bool RouteCheck(string SN, string Process, out string Message)
        {
            bool Result = false;
            Message = string.Empty;
            string[] Response = null;

            // The PROCESS_CHECK data puts the process before the serial, the reverse of this
            // method's argument order.
            Result = Request(Command.PROCESS_CHECK, SN, Process, null, out Response, out Message);
            if (!Result)
            {
                if (string.IsNullOrEmpty(Message))
                {
                    Message = Response[1];
                }
            }

            return Result;
        }

        public bool UpdatePincode(string SN, string Pin, out string Message)
        {
            bool Result = false;
            Message = string.Empty;
            string[] Response = null;

            // The pin travels in PROCESS_OR_PIN and is placed after the user and the serial.
            Result = Request(Command.UPDATE_PIN, SN, Pin, null, out Response, out Message);
            if (!Result)
            {
                if (string.IsNullOrEmpty(Message))
                {
                    Message = Response[1];
                }
            }

            return Result;
        }

        public bool UploadResult(string SN, string Process, string Result, out string Message)
        {
            bool Uploaded = false;
            Message = string.Empty;
            string[] Response = null;

            // The result goes in as the first DATA field; Request's message or the reply's field 1
            // explains a failed upload.
            Uploaded = Request(Command.UPLOAD_RESULT, SN, Process, Result, out Response, out Message);
            if (!Uploaded)
            {
                if (string.IsNullOrEmpty(Message))
                {
                    Message = Response[1];
                }
            }

            return Uploaded;
        }
    }
}
