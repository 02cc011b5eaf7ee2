// Stand-in for the TMS server, which can't be had here. A console program on loopback that
// answers every URL TmsApi builds with the ServiceResponse shape {"Status","Message","Data"},
// from an in-memory store seeded from tms-seed.json (users, product types, routings, processes).
// Usage: mono TmsServer.exe <port> [seed file]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TmsServer
{
    class Refusal : Exception
    {
        public int Status;
        public Refusal(int Status, string Message) : base(Message) { this.Status = Status; }
    }

    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string seedFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tms-seed.json");
            Store store = new Store((JObject)Store.Parse(File.ReadAllText(seedFile)));

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Console.WriteLine("TMS server stand-in on http://127.0.0.1:{0}/", port);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int status = 200;
                string message = "OK";
                JToken data = null;
                try
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    data = store.Handle(context.Request, body);
                }
                catch (Refusal r)
                {
                    status = r.Status;
                    message = r.Message;
                }
                catch (Exception e)
                {
                    status = 500;
                    message = e.Message;
                }
                Console.WriteLine("{0} {1} {2} {3}", context.Request.HttpMethod, context.Request.RawUrl, status, message);

                JObject reply = new JObject(new JProperty("Status", status), new JProperty("Message", message), new JProperty("Data", data));
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }

    class Store
    {
        readonly JObject seed;
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly Dictionary<string, JObject> products = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Dictionary<string, string>> variables = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        readonly List<JObject> results = new List<JObject>();
        readonly List<JObject> assemblies = new List<JObject>();
        static readonly string[] InfoFields = { "mac", "fsn", "seriesId", "pin", "swVersion", "hwVersion", "tags" };

        public Store(JObject Seed)
        {
            seed = Seed;
        }

        public static JToken Parse(string Json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(Json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        IEnumerable<JObject> Types { get { return seed["productTypes"].Children<JObject>(); } }

        static JArray Distinct(IEnumerable<JObject> Items, string Field)
        {
            return new JArray(Items.Select(i => (string)i[Field]).Distinct().ToArray());
        }

        public JToken Handle(HttpListenerRequest Request, string Body)
        {
            string[] p = Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (p.Length < 2 || p[0] != "service")
                throw new Refusal(404, "No such service");
            p = p.Skip(1).ToArray();
            string method = Request.HttpMethod;

            Func<string, string, bool> Is = (m, pattern) => m == method && Matches(p, pattern.Split('/'));
            if (Is("GET", "tms/version"))
                return typeof(Store).Assembly.GetName().Version.ToString();
            if (Is("GET", "tms/time"))
                return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
            if (Is("POST", "user/login"))
                return Login((JObject)Parse(Body));

            string auth = Request.Headers["Authorization"] ?? string.Empty;
            if (!auth.StartsWith("Basic ") || !tokens.Contains(auth.Substring(6)))
                throw new Refusal(401, "Not logged in or token not valid");

            if (Is("GET", "product/productname"))
                return Distinct(Types, "name");
            if (Is("GET", "routing/process"))
                return seed["processes"];
            if (Is("GET", "product/partname/name/*"))
                return Distinct(Types.Where(t => (string)t["name"] == p[3]), "partName");
            if (Is("GET", "product/partnumber"))
                return Distinct(Types, "partNumber");
            if (Is("GET", "product/partnumber/name/*"))
                return Distinct(Types.Where(t => (string)t["name"] == p[3]), "partNumber");
            if (Is("GET", "product/partnumber/productname/*/partname/*"))
                return Distinct(Types.Where(t => (string)t["name"] == p[3] && (string)t["partName"] == p[5]), "partNumber");
            if (Is("GET", "product/revision"))
                return Distinct(Types, "revision");
            if (Is("GET", "product/revision/name/*"))
                return Distinct(Types.Where(t => (string)t["name"] == p[3]), "revision");
            if (Is("GET", "product/revision/productname/*/partname/*"))
                return Distinct(Types.Where(t => (string)t["name"] == p[3] && (string)t["partName"] == p[5]), "revision");
            if (Is("GET", "product/revision/partnumber/*"))
                return Distinct(Types.Where(t => (string)t["partNumber"] == p[3]), "revision");
            if (Is("GET", "routing/check/*/*"))
                return RoutingCheck(p[2], p[3]);
            if (Is("GET", "product/*/check/*/*"))
                return ProductCheck(p[1], p[3], p[4]);
            if (Is("GET", "product/sn/*"))
                return GetProduct(p[2]);
            if (Is("POST", "product/info_update/*"))
                return UpdateInfo(GetProduct(p[2]), (JObject)Parse(Body));
            if (Is("GET", "product/variable/*/*"))
                return GetVariable(p[2], p[3]);
            if (Is("POST", "product/variable/*"))
            {
                GetProduct(p[2]);
                JObject variable = (JObject)Parse(Body);
                if (!variables.ContainsKey(p[2]))
                    variables[p[2]] = new Dictionary<string, string>();
                variables[p[2]][(string)variable["name"]] = (string)variable["value"];
                return "Variable updated";
            }
            if (Is("GET", "product/type/partnumber/*/revision/*"))
                return FindType(p[3], p[5]);
            if (Is("GET", "product/routing/*"))
                return GetRouting(GetProduct(p[2]));
            if (Is("POST", "product/create"))
                return Create(Request.QueryString);
            if (Is("GET", "result/sn/*"))
            {
                GetProduct(p[2]);
                JArray found = new JArray(results.Where(r => string.Equals((string)r["sn"], p[2], StringComparison.OrdinalIgnoreCase)));
                return found.Count > 0 ? found : null;
            }
            if (Is("POST", "result"))
                return StoreResult((JObject)Parse(Body));
            if (Is("POST", "product/assembly"))
                return Assemble((JObject)Parse(Body));
            if (Is("GET", "product/assembly/*"))
                return FindAssembly(p[2]);
            if (Is("DELETE", "product/disassembly/*"))
            {
                if (assemblies.RemoveAll(a => string.Equals((string)a["sn"], p[2], StringComparison.OrdinalIgnoreCase)) == 0)
                    throw new Refusal(404, string.Format("No assembly for {0}", p[2]));
                return "Disassembled";
            }
            throw new Refusal(404, "No such service");
        }

        static bool Matches(string[] Path, string[] Pattern)
        {
            return Path.Length == Pattern.Length && Pattern.Select((s, i) => s == "*" || s == Path[i]).All(x => x);
        }

        JToken Login(JObject Credentials)
        {
            JObject user = seed["users"].Children<JObject>().FirstOrDefault(u => (string)u["username"] == (string)Credentials["username"]);
            if (user == null || (string)user["password"] != (string)Credentials["password"])
                throw new Refusal(401, "Wrong user name or password");
            if (!(bool)user["enable"])
                throw new Refusal(403, string.Format("User {0} is disabled", user["username"]));
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return new JObject(new JProperty("token", token), new JProperty("privileges", user["privileges"]));
        }

        JObject GetProduct(string SN)
        {
            JObject product;
            if (!products.TryGetValue(SN, out product))
                throw new Refusal(404, string.Format("Product {0} not found", SN));
            return product;
        }

        JObject FindType(string PartNumber, string Revision)
        {
            JObject type = Types.FirstOrDefault(t => (string)t["partNumber"] == PartNumber && (string)t["revision"] == Revision);
            if (type == null)
                throw new Refusal(404, string.Format("No product type for part number {0} revision {1}", PartNumber, Revision));
            return type;
        }

        JObject GetRouting(JObject Product)
        {
            JObject routing = seed["routings"].Children<JObject>().FirstOrDefault(r => (bool)r["enable"]
                && (string)r["partNumber"] == (string)Product["partNumber"] && (string)r["revision"] == (string)Product["revision"]);
            if (routing == null)
                throw new Refusal(404, string.Format("No routing for {0} {1}", Product["partNumber"], Product["revision"]));
            return routing;
        }

        JToken Create(System.Collections.Specialized.NameValueCollection Query)
        {
            string sn = Query["sn"];
            if (string.IsNullOrEmpty(sn))
                throw new Refusal(400, "Empty sn not allowed");
            if (products.ContainsKey(sn))
                throw new Refusal(409, string.Format("Product {0} already exists", sn));
            FindType(Query["partnumber"], Query["revision"]);
            products[sn] = new JObject(
                new JProperty("id", products.Count + 1), new JProperty("sn", sn),
                new JProperty("partNumber", Query["partnumber"]), new JProperty("revision", Query["revision"]),
                new JProperty("mac", ""), new JProperty("fsn", ""), new JProperty("seriesId", ""), new JProperty("pin", ""),
                new JProperty("swVersion", ""), new JProperty("hwVersion", ""), new JProperty("cm", Query["cm"] ?? ""),
                new JProperty("currentProcess", ""), new JProperty("testCount", 0), new JProperty("tags", Query["tags"] ?? ""));
            return new JObject(new JProperty("sn", sn), new JProperty("message", "Created"));
        }

        JToken ProductCheck(string SN, string PartNumber, string Revision)
        {
            JObject product = GetProduct(SN);
            if ((string)product["partNumber"] != PartNumber || (string)product["revision"] != Revision)
                throw new Refusal(409, string.Format("Product {0} is {1} revision {2}", SN, product["partNumber"], product["revision"]));
            return product;
        }

        JToken UpdateInfo(JObject Product, JObject Info)
        {
            JArray fields = (JArray)Info["fields"], values = (JArray)Info["values"];
            if (fields == null || values == null || fields.Count != values.Count)
                throw new Refusal(400, "Fields and values must pair up");
            for (int i = 0; i < fields.Count; i++)
                if (!InfoFields.Contains((string)fields[i]))
                    throw new Refusal(400, string.Format("Unknown product field {0}", fields[i]));
            for (int i = 0; i < fields.Count; i++)
                Product[(string)fields[i]] = (string)values[i];
            return "Product info updated";
        }

        JToken GetVariable(string SN, string Name)
        {
            GetProduct(SN);
            Dictionary<string, string> own;
            string value;
            if (!variables.TryGetValue(SN, out own) || !own.TryGetValue(Name, out value))
                throw new Refusal(404, string.Format("No variable {0} for {1}", Name, SN));
            return new JObject(new JProperty("name", Name), new JProperty("value", value));
        }

        static bool Passed(JObject Result)
        {
            string result = (string)Result["result"] ?? string.Empty;
            return result.Equals("Passed", StringComparison.OrdinalIgnoreCase) || result.Equals("PASS", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The process must be in the product's routing, the process before it must have a
        /// passed result, and the product's test count must be below the routing's maximum.
        /// </summary>
        JToken RoutingCheck(string SN, string Process)
        {
            JObject product = GetProduct(SN);
            JObject routing = GetRouting(product);
            string[] steps = ((string)routing["routing"]).Split(',').Select(s => s.Trim()).ToArray();
            int index = Array.IndexOf(steps, Process);
            if (index < 0)
                throw new Refusal(400, string.Format("Process {0} is not in routing {1}", Process, routing["routing"]));
            if (index > 0 && !results.Any(r => string.Equals((string)r["sn"], SN, StringComparison.OrdinalIgnoreCase)
                && (string)r["process"] == steps[index - 1] && Passed(r)))
                throw new Refusal(400, string.Format("{0} has not passed {1}", SN, steps[index - 1]));
            if ((int)product["testCount"] >= (int)routing["maxTestCount"])
                throw new Refusal(400, string.Format("{0} was tested {1} times, the limit is {2}", SN, product["testCount"], routing["maxTestCount"]));
            return string.Format("{0} may run {1}", SN, Process);
        }

        JToken StoreResult(JObject Body)
        {
            JObject result = Body["result"] as JObject;
            if (result == null || string.IsNullOrEmpty((string)result["sn"]))
                throw new Refusal(400, "Result without sn");
            JObject product = GetProduct((string)result["sn"]);
            results.Add(result);
            product["currentProcess"] = result["process"];
            product["testCount"] = (int)product["testCount"] + 1;
            return string.Format("Result {0} of {1} at {2} stored", result["result"], result["sn"], result["process"]);
        }

        JToken Assemble(JObject Record)
        {
            GetProduct((string)Record["sn"]);
            foreach (JObject item in Record["subItems"].Children<JObject>())
            {
                JObject other = FindAssembly((string)item["sn"]);
                if (other != null && !string.Equals((string)other["sn"], (string)Record["sn"], StringComparison.OrdinalIgnoreCase))
                    throw new Refusal(409, string.Format("{0} is already assembled in {1}", item["sn"], other["sn"]));
            }
            assemblies.RemoveAll(a => string.Equals((string)a["sn"], (string)Record["sn"], StringComparison.OrdinalIgnoreCase));
            assemblies.Add(Record);
            return "Assembled";
        }

        /// <summary>
        /// The assembly whose top serial, or one of whose parts, is the given serial.
        /// </summary>
        JObject FindAssembly(string SN)
        {
            return assemblies.FirstOrDefault(a => string.Equals((string)a["sn"], SN, StringComparison.OrdinalIgnoreCase)
                || a["subItems"].Any(i => string.Equals((string)i["sn"], SN, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
