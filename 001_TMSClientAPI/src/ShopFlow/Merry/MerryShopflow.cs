/*
 * Shop-flow client that sends numbered commands through the MES object's Get_ATE call and reads
 * back semicolon-separated replies. Each public method builds a ';'-joined request and sends it
 * with MesTransData. A reply counts as success only when its first field is OK; the payload is
 * then field 1, and on failure GetFailMessage supplies the reason. Assembly queries parse field 1
 * as a JSON array of ResponseItem pairs. One MES object is created lazily and shared by all
 * instances through a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MESConnection;
using System.Runtime.Serialization.Json;
using System.IO;

namespace TMS.Client.API.ShopFlow.Merry
{
    class MerryShopflow : IShopFlow
    {
        /// <summary>
        /// Each value goes to Get_ATE as its decimal text; for example, GET_MAC is sent as "6".
        /// </summary>
        internal enum Command
        {
            CHECK_EMPNO = 1,
            CHECK_SN = 2,
            PROCESS_SN = 4,
            RESULT_UPLOAD = 5,
            GET_MAC = 6,            
            SAVE_PIN = 13,
            GET_PIN = 14,
            GET_ASSEMBLY_BY_UNIT_SN = 20,
            GET_ASSEMBLY_BY_CPU_SN = 22,
            GET_SERIES_ID_BY_CPU_SN = 24,
            GET_UNIT_SN_BY_CPU_SN = 25,
        }
        
        /// <summary>
        /// Fixed value placed first in the GET_MAC and SAVE_PIN requests.
        /// </summary>
        private static string EMPNO = "WELRATRA01";

        private static MES Instance = null;
        private static MES MES_Instance
        {
            get
            {
                if (Instance == null)
                {
                    Instance = new MES();
                }

                return Instance;
            }
        }

        /// <summary>
        /// Sends the command number, DataIn, and DataIn's length as text; for example, command 2
        /// with "SN1;P1;" sends "2", "SN1;P1;", "7". Returns false only when no MES object is
        /// available. The reply is not judged here, so callers also run CheckResponse.
        /// </summary>
        internal bool MesTransData(int CommandNo, string DataIn, out string Response)
        {
            bool Result = true;
            Response = string.Empty;

            if (MES_Instance != null)
            {                
                Response = MES_Instance.Get_ATE(CommandNo.ToString(), DataIn, DataIn.Length.ToString());
            }
            else
            {
                Result = false;
            }

            return Result;
        }

        /// <summary>
        /// Success means the first ';' field equals OK, ignoring case: "ok;data" passes and
        /// "NG;reason" fails.
        /// </summary>
        internal bool CheckResponse(string Response)
        {
            string[] Items = Response.Split(';');
            if (Items.Length > 0)
            {
                return Items[0].Equals("OK", StringComparison.CurrentCultureIgnoreCase);
            }

            return false;
        }

        /// <summary>
        /// For a non-OK reply this gives field 1, or field 0 when there is only one field; an OK
        /// reply gives an empty string. For example, "NG;Route error" gives "Route error" and
        /// "TIMEOUT" gives "TIMEOUT". When the send itself failed, Response is empty, so the
        /// message is empty too.
        /// </summary>
        internal string GetFailMessage(string Response)
        {
            string[] Items = Response.Split(';');
            string Message = string.Empty;

            if (Items.Length > 0)
            {
                if (!Items[0].Equals("OK", StringComparison.CurrentCultureIgnoreCase))
                {
                    Message = (Items.Length > 1)? Items[1]:Items[0];
                }
            }

            return Message;
        }

        /// <summary>
        /// Returns an empty string when the reply has fewer fields than needed, so a short success
        /// reply gives an empty payload instead of throwing.
        /// </summary>
        internal string GetResponseItem(string Response, int Index)
        {
            string[] Items = Response.Split(';');
            if (Items.Length > Index)
            {
                return Items[Index];
            }

            return string.Empty;
        }

        public bool GetAssembly(string SN, out string[] SubSNs, out string[] Rules, out string Message)
        {
            bool Result = false;
            string Response = string.Empty;
            SubSNs = null;
            Rules = null;
            Message = null;
            // Keys are rules and values are sub serials. Dictionary.Add throws on a repeated rule,
            // so the reply must name each rule once.
            Dictionary<string, string> Items = new Dictionary<string, string>();

            // The request is the serial followed by ';'. The && skips CheckResponse when the send
            // fails.
            Result = MesTransData((int)Command.GET_ASSEMBLY_BY_CPU_SN, string.Format("{0};", SN), out Response) && CheckResponse(Response);
            if (Result)
            {
                string Res = GetResponseItem(Response, 1);
                ResponseItem[] ResponseData = new ResponseItem[] { };
                // The JSON array must fit inside field 1; any ';' in it would have cut it at the
                // split.
                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(Res));

                DataContractJsonSerializer Json = new DataContractJsonSerializer(ResponseData.GetType());
                ResponseData = Json.ReadObject(ms) as ResponseItem[];

                ms.Close();

                // Pairs with an empty item name or value are dropped.
                foreach (ResponseItem item in ResponseData)
                {
                    if (!string.IsNullOrEmpty(item.Item) && !string.IsNullOrEmpty(item.Value))
                    {
                        Items.Add(item.Item, item.Value);
                    }
                }

                // Keys and Values come from the same unchanged dictionary, so SubSNs[i] matches
                // Rules[i].
                SubSNs = Items.Values.ToArray();
                Rules = Items.Keys.ToArray();
            }
            else
            {
                Message = GetFailMessage(Response);
            }

            return Result;
        }

        /// <summary>
        /// Same parsing as GetAssembly, but the lookup is by unit serial.
        /// </summary>
        public bool GetAssemblyByTopSN(string SN, out string[] SubSNs, out string[] Rules, out string Message)
        {
            bool Result = false;
            string Response = string.Empty;
            SubSNs = null;
            Rules = null;
            Message = null;
            Dictionary<string, string> Items = new Dictionary<string, string>();

            Result = MesTransData((int)Command.GET_ASSEMBLY_BY_UNIT_SN, string.Format("{0};", SN), out Response) && CheckResponse(Response);
            if (Result)
            {
                string Res = GetResponseItem(Response, 1);
                ResponseItem[] ResponseData = new ResponseItem[] { };
                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(Res));

                DataContractJsonSerializer Json = new DataContractJsonSerializer(ResponseData.GetType());
                ResponseData = Json.ReadObject(ms) as ResponseItem[];

                ms.Close();

                foreach (ResponseItem item in ResponseData)
                {
                    if (!string.IsNullOrEmpty(item.Item) && !string.IsNullOrEmpty(item.Value))
                    {
                        Items.Add(item.Item, item.Value);
                    }
                }

                SubSNs = Items.Values.ToArray();
                Rules = Items.Keys.ToArray();
            }
            else
            {
                Message = GetFailMessage(Response);
            }

            return Result;
        }

        public bool GetMAC(string SN, out string MAC, out string Message)
        {
            bool Result = false;
            string Response = string.Empty;
            Message = null;
            MAC = string.Empty;

            // The request is the fixed value, then the serial. The MAC is the second ','-separated
            // part of field 1, so "OK;key,value" gives "value".
            Result = MesTransData((int)Command.GET_MAC, string.Format("{0};{1};", EMPNO, SN), out Response) && CheckResponse(Response);
            if (Result)
            {                
                MAC = GetResponseItem(Response, 1).Split(',')[1];
            }
            else
            {
                Message = GetFailMessage(Response);
            }

            return Result;
        }

        public bool GetSeriesId(string MAC, out string SeriesId, out string Message)
        {
            bool Result = false;
            string Response = string.Empty;
            SeriesId = string.Empty;
            Message = null;

            // The MAC is sent under the series-id command, and field 1 is returned unchanged.
            Result = MesTransData((int)Command.GET_SERIES_ID_BY_CPU_SN, string.Format("{0};", MAC), out Response) && CheckResponse(Response);
            if (Result)
            {
                SeriesId = GetResponseItem(Response, 1);
            }
            else
            {
                Message = GetFailMessage(Response);
            }

            return Result;
        }

        public bool GetUnitSN(string PCBASN, out string UNITSN, out string Message)
        {
            bool Result = false;
            string Response = string.Empty;
            UNITSN = string.Empty;
            Message = null;

            // Unlike the other requests, this one has no trailing ';'.
            Result = MesTransData((int)Command.GET_UNIT_SN_BY_CPU_SN, string.Format("{0}", PCBASN), out Response) && CheckResponse(Response);
            if (Result)
            {
                UNITSN = GetResponseItem(Response, 1);
            }
            else
            {
                Message = GetFailMessage(Response);
            }

            return Result;
        }

        public bool RouteCheck(string SN, string Process, out string Message)
        {
            bool Result = false;
            string Response = string.Empty;
            Message = null;

            // The request is the serial, then the process; success carries no payload.
            Result = MesTransData((int)Command.CHECK_SN, string.Format("{0};{1};", SN, Process), out Response) && CheckResponse(Response);
            if (!Result)
            {
                Message = GetFailMessage(Response);
            }
            
            return Result;
        }

        public bool UpdatePincode(string SN, string Pin, out string Message)
        {
            bool Result = false;
            string Response = string.Empty;
            Message = null;

            Result = MesTransData((int)Command.SAVE_PIN, string.Format("{0};{1};{2};", EMPNO, SN, Pin), out Response) && CheckResponse(Response);
            if (!Result)
            {
                Message = GetFailMessage(Response);
            }

            return Result;
        }

        public bool ReadPinCode(string SN, out string Pin, out string Message)
        {
            bool Result = false;
            string Response = string.Empty;
            Pin = string.Empty;
            Message = null;
            
            Result = MesTransData((int)Command.GET_PIN, string.Format("{0};", SN), out Response) && CheckResponse(Response);
            if (Result)
            {
                Pin = GetResponseItem(Response, 1);
            }
            else
            {
                Message = GetFailMessage(Response);
            }

            return Result;
        }

        /// <summary>
        /// Result upload is not offered by this client and throws.
        /// </summary>
        public bool UploadResult(string SN, string Process, string Result, out string Message)
        {
            throw new NotSupportedException();
        }
    }
}
