// Stand-in for the CM shop-flow servers, which can't be had here. A console program on
// loopback that answers, from one unit table loaded from cm-units.json:
//   the Merry HTTP protocol:    GET /Default.aspx?COMMAND=n&DATA=...   (replies PASS;... or FAIL;reason)
//   the MES component commands: GET /MES/Get_ATE?COMMAND=n&DATA=...&LENGTH=n (OK;... or NG;reason),
//                               sent by the MES component stand-in (stubs/MESConnection)
//   the Torlato web service:    /Tester.WebService/WebService.asmx (GetDynamicData, CheckRoute)
// Usage: mono CmShopFlow.exe <port> [unit table file]
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMS.Client.API.ShopFlow.Torlato.WebService_T6_prd;

namespace CmShopFlow
{
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            string unitFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cm-units.json");
            Units units = new Units(JArray.Parse(File.ReadAllText(unitFile)));

            ServiceHost host = new ServiceHost(new TorlatoService(units));
            // Exact host names keep the service on loopback, beside the listener below.
            host.AddServiceEndpoint(typeof(WebServiceSoap), new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact },
                string.Format("http://127.0.0.1:{0}/Tester.WebService/WebService.asmx", port));
            host.Open();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/Default.aspx/", port));
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/MES/", port));
            listener.Start();
            Console.WriteLine("CM shop-flow stand-in on http://127.0.0.1:{0}/", port);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string command = context.Request.QueryString["COMMAND"] ?? string.Empty;
                string data = context.Request.QueryString["DATA"] ?? string.Empty;
                string reply;
                lock (units)
                {
                    if (context.Request.Url.AbsolutePath.StartsWith("/MES/"))
                        reply = data.Length.ToString() == context.Request.QueryString["LENGTH"]
                            ? units.Mes(command, data.Split(';')) : "NG;LENGTH does not match DATA";
                    else
                        reply = units.Merry(command, data.Split(';'));
                }
                Console.WriteLine("{0} -> {1}", context.Request.RawUrl, reply);
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }

    class Unknown : Exception
    {
        public Unknown(string SN) : base(string.Format("Unknown SN: {0}", SN)) { }
    }

    class Units
    {
        readonly JArray table;

        // The fields that the clients' requests name for a key: CPUSN, CPU SN, PCBA SN and MBSN
        // are board serials, UNIT_SN and UNIT SN unit serials, MAC the MAC; a plain SN is either serial.
        static readonly string[] Board = { "board_sn" }, Unit = { "unit_sn" }, Mac = { "mac" }, SN = { "board_sn", "unit_sn" };

        public Units(JArray Table)
        {
            table = Table;
        }

        /// <summary>
        /// The units in which one of the fields is the key; none is refused as unknown.
        /// </summary>
        List<JObject> FindAll(string Key, string[] Fields)
        {
            List<JObject> units = table.Children<JObject>().Where(u => Fields
                .Any(f => string.Equals((string)u[f], Key, StringComparison.OrdinalIgnoreCase))).ToList();
            if (units.Count == 0)
                throw new Unknown(Key);
            return units;
        }

        JObject Find(string Key, string[] Fields)
        {
            return FindAll(Key, Fields)[0];
        }

        /// <summary>
        /// The unit serial of the one unit that holds the board, else null and the reason.
        /// </summary>
        string UnitOf(string BoardSN, out string Reason)
        {
            List<JObject> units = FindAll(BoardSN, Board);
            Reason = string.Format("{0} is held by more than one unit: {1}", BoardSN, string.Join(",", units.Select(u => (string)u["unit_sn"])));
            return units.Count == 1 ? (string)units[0]["unit_sn"] : null;
        }

        static string Next(JObject Unit)
        {
            JArray route = (JArray)Unit["route"];
            int passed = (int)Unit["passed"];
            return passed < route.Count ? (string)route[passed] : null;
        }

        /// <summary>
        /// Null when the unit may run the process, else the reason it may not.
        /// </summary>
        static string RouteError(JObject Unit, string Process)
        {
            string next = Next(Unit);
            if (next == null)
                return string.Format("{0} has finished its route", Unit["unit_sn"]);
            if (next != Process)
                return string.Format("{0} is at {1}, not {2}", Unit["unit_sn"], next, Process);
            return null;
        }

        /// <summary>
        /// The parts of the unit after the one other serial that the query asks for.
        /// </summary>
        static List<KeyValuePair<string, string>> Assembly(JObject Unit, string Rule, string SN)
        {
            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
            if (Rule != null)
                items.Add(new KeyValuePair<string, string>(Rule, SN));
            foreach (JProperty part in ((JObject)Unit["parts"]).Properties())
                items.Add(new KeyValuePair<string, string>(part.Name, (string)part.Value));
            return items;
        }

        public static string ResponseItems(IEnumerable<KeyValuePair<string, string>> Items)
        {
            return new JArray(Items.Select(i => new JObject(new JProperty("Item", i.Key), new JProperty("Value", i.Value)))).ToString(Formatting.None);
        }

        /// <summary>
        /// The Merry HTTP protocol; DATA fields as MerryShopflow2 sends them.
        /// </summary>
        public string Merry(string Command, string[] Data)
        {
            try
            {
                JObject unit;
                switch (Command)
                {
                    case "6":   // RESULT;PROCESS;SN;ERROR_CODE;ERROR_MESSAGE;USER_ID
                        unit = Find(Data[2], SN);
                        string error = RouteError(unit, Data[1]);
                        if (error != null)
                            return "FAIL;" + error;
                        if (Data[0].Equals("PASS", StringComparison.OrdinalIgnoreCase) || Data[0].Equals("Passed", StringComparison.OrdinalIgnoreCase))
                            unit["passed"] = (int)unit["passed"] + 1;
                        return string.Format("PASS;{0} {1} {2} saved", Data[2], Data[1], Data[0]);
                    case "103": // CPUSN
                        unit = Find(Data[0], Board);
                        return "PASS;" + string.Join(";", Assembly(unit, "UNIT", (string)unit["unit_sn"]).Select(i => i.Key + "=" + i.Value));
                    case "104": // UNIT_SN
                        unit = Find(Data[0], Unit);
                        return "PASS;" + string.Join(";", Assembly(unit, "MB", (string)unit["board_sn"]).Select(i => i.Key + "=" + i.Value));
                    case "105": // USER_ID;UNIT_SN
                        return "PASS;MAC=" + Find(Data[1], Unit)["mac"];
                    case "106": // USER_ID;UNIT_SN;PIN
                        Find(Data[1], Unit)["pin"] = Data[2];
                        return "PASS;PIN saved";
                    case "107": // UNIT_SN
                        unit = Find(Data[0], Unit);
                        return string.IsNullOrEmpty((string)unit["pin"]) ? string.Format("FAIL;No PIN for {0}", Data[0]) : "PASS;" + unit["pin"];
                    case "108": // CPU_SN, to which MerryShopflow2.GetSeriesId sends the MAC
                        return "PASS;" + Find(Data[0], Mac)["series_id"];
                    case "110": // CPUSN
                        string unitSN = UnitOf(Data[0], out string held);
                        return unitSN != null ? "PASS;" + unitSN : "FAIL;" + held;
                    case "111": // PROCESS;SN
                        string reason = RouteError(Find(Data[1], SN), Data[0]);
                        return reason == null ? "PASS;" + Data[0] : "FAIL;" + reason;
                }
                return string.Format("FAIL;Unknown command {0}", Command);
            }
            catch (Unknown e)
            {
                return "FAIL;" + e.Message;
            }
        }

        /// <summary>
        /// The MES component's Get_ATE commands; DATA fields as MerryShopflow sends them.
        /// </summary>
        public string Mes(string Command, string[] Data)
        {
            try
            {
                JObject unit;
                switch (Command)
                {
                    case "2":   // SN;PROCESS;
                        unit = Find(Data[0], SN);
                        string error = RouteError(unit, Data[1]);
                        return error == null ? "OK;" + Next(unit) : "NG;" + error;
                    case "6":   // EMPNO;SN;
                        unit = Find(Data[1], SN);
                        return string.Format("OK;{0},{1}", Data[1], unit["mac"]);
                    case "13":  // EMPNO;SN;PIN;
                        Find(Data[1], SN)["pin"] = Data[2];
                        return "OK;";
                    case "14":  // SN;
                        unit = Find(Data[0], SN);
                        return string.IsNullOrEmpty((string)unit["pin"]) ? string.Format("NG;No PIN for {0}", Data[0]) : "OK;" + unit["pin"];
                    case "20":  // UNIT SN;
                        unit = Find(Data[0], Unit);
                        return "OK;" + ResponseItems(Assembly(unit, "MB", (string)unit["board_sn"]));
                    case "22":  // CPU SN;
                        unit = Find(Data[0], Board);
                        return "OK;" + ResponseItems(Assembly(unit, "UNIT", (string)unit["unit_sn"]));
                    case "24":  // MAC;
                        return "OK;" + Find(Data[0], Mac)["series_id"];
                    case "25":  // PCBA SN
                        string unitSN = UnitOf(Data[0], out string held);
                        return unitSN != null ? "OK;" + unitSN : "NG;" + held;
                }
                return string.Format("NG;Unknown command {0}", Command);
            }
            catch (Unknown e)
            {
                return "NG;" + e.Message;
            }
        }

        /// <summary>
        /// One table of (key, value) rows for the Torlato queries, one row per unit of the board for
        /// BOSTONGETSNBYMBSN. TorlatoShopFlow drops the first character of the value, so each value
        /// is written after a ':'.
        /// </summary>
        public DataSet DynamicData(string Query, string KeyName, string KeyValue)
        {
            string[][] queries = { new[] { "BOSTONKEYPARTS", "MBSN" }, new[] { "BOSTONMAC", "MBSN" },
                new[] { "BOSTONSERILSID", "MAC" }, new[] { "BOSTONGETSNBYMBSN", "MBSN" } };
            if (!queries.Any(q => q[0] == Query && q[1] == KeyName))
                throw new FaultException(string.Format("Unknown query {0} by {1}", Query, KeyName));

            List<JObject> units = FindAll(KeyValue, KeyName == "MAC" ? Mac : Board);
            JObject unit = units[0];
            IEnumerable<string> values;
            if (Query == "BOSTONKEYPARTS")
                values = new[] { ResponseItems(Assembly(unit, null, null)) };
            else if (Query == "BOSTONMAC")
                values = new[] { (string)unit["mac"] };
            else if (Query == "BOSTONSERILSID")
                values = new[] { ResponseItems(new[] { new KeyValuePair<string, string>("SERILSID", (string)unit["series_id"]) }) };
            else
                values = units.Select(u => (string)u["unit_sn"]);

            DataTable table = new DataTable(Query);
            table.Columns.Add(KeyName);
            table.Columns.Add("VALUE");
            foreach (string value in values)
                table.Rows.Add(KeyValue, ":" + value);
            DataSet set = new DataSet();
            set.Tables.Add(table);
            return set;
        }

        public string CheckRoute(string SN, string Process)
        {
            return RouteError(Find(SN, Units.SN), Process) ?? "OK";
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    class TorlatoService : WebServiceSoap
    {
        readonly Units units;

        public TorlatoService(Units Units)
        {
            units = Units;
        }

        public DataSet GetDynamicData(string Query, string KeyName, string KeyValue)
        {
            // An unknown serial reaches the client as a fault with its reason.
            lock (units)
                return units.DynamicData(Query, KeyName, KeyValue);
        }

        public string CheckRoute(string SN, string Process)
        {
            lock (units)
            {
                try
                {
                    return units.CheckRoute(SN, Process);
                }
                catch (Unknown e)
                {
                    return e.Message;
                }
            }
        }
    }
}
