/*
 * Static client for a TMS web service, called from TestStand sequences. Settings are read from
 * app.config when the type loads and can be replaced by a JSON tms.cfg (LoadConfig) or by Setup.
 * Every service call builds a URL from ServiceURL and goes through one of three private request
 * helpers (GET, POST, DELETE), which log in on demand, attach the shared token, block on the HTTP
 * call and deserialize the body into ServiceResponse<T>. Public methods return true with their out
 * values filled, or false with the service's text in Message, and each call is appended to a log
 * file beside the assembly. Failed result uploads are cached to disk and posted again after a
 * later successful upload or routing check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using TMS.Client.API.Impl;
using TMS.Client.API.ShopFlow;
using System.Runtime.Serialization;
using NationalInstruments.TestStand.Interop.API;
using System.Runtime.Serialization.Json;
using System.Configuration;

namespace TMS.Client.API
{
    /// <summary>
    /// Holds only static state and static methods, so every caller in the process shares one
    /// service URL, one set of credentials and one login token.
    /// </summary>
    public class TmsApi
    {
        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private TmsApi() { }

        /// <summary>
        /// Folder of the loaded assembly, computed once at type load; it gives the same value that
        /// GetAssemblyPath computes on each call.
        /// </summary>
        public static String DLL_PATH = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

        #region Constants

        #region TMS

        /// <summary>
        /// Base URL that every request path is appended to, so it should carry no trailing slash.
        /// Like the other app.config values here it is null when the key is absent, and LoadConfig
        /// or Setup can replace it.
        /// </summary>
        private static string ServiceURL = ConfigurationManager.AppSettings["Tms.Url"];

        /// <summary>
        /// When this is non-empty, the request helpers log in automatically with it and
        /// TMS_PASSWORD before any request that needs a login. When it is empty or null, requests
        /// go out with no Authorization header.
        /// </summary>
        private static string TMS_USER = ConfigurationManager.AppSettings["Tms.User"];

        private static string TMS_PASSWORD = ConfigurationManager.AppSettings["Tms.Password"];

        #endregion

        #region Test Station

        /// <summary>
        /// Name of the JSON file that LoadConfig(SequenceContext) looks for beside the process
        /// model client and then beside the sequence file.
        /// </summary>
        public static string DEFAULT_CONFIG_FILE = "tms.cfg";

        /// <summary>
        /// Default CM code. NewProduct(SN, Tags) sends it, and CM_ShopFlow uses it to pick a
        /// shop-flow implementation.
        /// </summary>
        public static string CM = ConfigurationManager.AppSettings["Station.Cm"];

        public static string CM_SHOPFLOW_URL = ConfigurationManager.AppSettings["Station.CmShowFlowURL"];

        public static string CM_PROCESS = ConfigurationManager.AppSettings["Station.CmProcess"];

        public static string FIXTURE = ConfigurationManager.AppSettings["Station.Fixture"];

        public static string STATION = ConfigurationManager.AppSettings["Station.Name"];

        public static string LINE = ConfigurationManager.AppSettings["Station.Line"];

        #endregion

        #region Product

        /// <summary>
        /// PRODUCT_PARTNUMBER and PRODUCT_REVISION are the defaults that the two-argument
        /// NewProduct overload sends when it creates a product.
        /// </summary>
        public static string PRODUCT_PARTNUMBER = ConfigurationManager.AppSettings["Product.PartNumber"];

        public static string PRODUCT_REVISION = ConfigurationManager.AppSettings["Product.Revision"];

        public static string PROCESS = ConfigurationManager.AppSettings["Product.Process"];

        /// <summary>
        /// LOOKUP, AUTO_CREATE_PRODUCT and AUTO_ASSEMBLY start as false and change only when
        /// LoadConfig copies them from the JSON file or another caller assigns them.
        /// </summary>
        public static bool LOOKUP = false;

        public static bool AUTO_CREATE_PRODUCT = false;

        public static bool AUTO_ASSEMBLY = false;

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Login token shared by every request. An empty string means not logged in, and it
        /// triggers an automatic login in the request helpers. Login sets it, and a 401 reply
        /// clears it. There is no lock around it.
        /// </summary>
        private static string Token = "";

        /// <summary>
        /// The log file is the assembly path plus ".log", so an assembly loaded as Foo.dll writes
        /// to Foo.dll.log in the same folder.
        /// </summary>
        private static string LogFileName = System.Reflection.Assembly.GetExecutingAssembly().Location + ".log";

        /// <summary>
        /// Serializes appends to the log file across threads in this process.
        /// </summary>
        private static object logfile_locker = new object();

        #endregion

        /// <summary>
        /// Calls ShopFlowHelper.GetShopFlow with the current CM on every access, so it follows any
        /// CM change made by LoadConfig. This class keeps no cached instance.
        /// </summary>
        public static IShopFlow CM_ShopFlow
        {
            get
            {
                return ShopFlowHelper.GetShopFlow(CM);
            }
        }

        #region Configure

        /// <summary>
        /// Computed fresh on each call from the executing assembly's location.
        /// </summary>
        public static string GetAssemblyPath()
        {
            return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Looks for tms.cfg first in the folder of the TestStand process model client, then in the
        /// folder of the running sequence file, and stops at the first one that loads.
        /// </summary>
        public static bool LoadConfig(SequenceContext SeqContext, out string Message)
        {
            bool result = false;
            Message = string.Empty;

            // The COM property object reads TestStand runtime paths by lookup string; it is
            // released at the end together with SeqContext.
            PropertyObject p = SeqContext.AsPropertyObject();
            string path = p.GetValString("RunState.ProcessModelClient.Path", 0);
            string default_path = Path.Combine(Path.GetDirectoryName(path), DEFAULT_CONFIG_FILE);

            // File.Exists short-circuits, so a missing first file leaves Message empty and skips
            // that file's log lines. The fallback then sets Message. If the first file exists but
            // fails to parse, the fallback's message replaces that parse error.
            result = File.Exists(default_path) && LoadConfig(default_path, out Message);
            if (!result)
            {
                // Load default config in CWD
                string cwd = p.GetValString("RunState.SequenceFile.Path", 0);
                string cwd_path = Path.Combine(Path.GetDirectoryName(cwd), DEFAULT_CONFIG_FILE);
                // The second attempt goes through the full LoadConfig, so if this file is also
                // absent Message reports its path as not existing.
                result = LoadConfig(cwd_path, out Message);
            }
            
            // ReleaseComObject decrements the runtime callable wrapper count of both objects,
            // including the caller's SequenceContext, so the caller should not keep using that
            // reference afterwards.
            Marshal.ReleaseComObject(p);
            Marshal.ReleaseComObject(SeqContext);

            return result;
        }

        /// <summary>
        /// Overwrites every service, station and product setting with the values from the JSON
        /// file, including nulls for absent keys. Values from app.config or Setup are therefore
        /// replaced. On a parse error the statics stay as they were.
        /// </summary>
        public static bool LoadConfig(string TmsConfigFile, out string Message)
        {
            bool result = false;
            Message = string.Empty;

            // These log writes run before the try block, so a failure to append to the log
            // propagates to the caller instead of being reported through Message.
            Log("TmsApi", System.Reflection.Assembly.GetExecutingAssembly().Location);
            Log("LoadConfig", TmsConfigFile);

            if (File.Exists(TmsConfigFile))
            {
                try
                {
                    TmsConfig config = new TmsConfig();
                    // FileStream with only FileMode.Open asks for read and write access, so a file
                    // that cannot be opened for writing throws here and the exception text is
                    // returned through Message.
                    using (FileStream fs = new FileStream(TmsConfigFile, FileMode.Open))
                    {
                        DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(TmsConfig));
                        // DataContractJsonSerializer matches JSON keys to TmsConfig members.
                        // Missing keys leave members at their defaults: null for strings and false
                        // for the bool flags.
                        config = (TmsConfig)json.ReadObject(fs);
                    }

                    // All assignments come after a successful ReadObject, so they are
                    // all-or-nothing with respect to parse errors.
                    ServiceURL = config.tms_url;
                    TMS_USER = config.tms_user;
                    TMS_PASSWORD = config.tms_password;

                    CM = config.cm;
                    CM_SHOPFLOW_URL = config.cm_shopflow_url;
                    CM_PROCESS = config.cm_process;
                    FIXTURE = config.fixture;

                    STATION = config.station;
                    LINE = config.line;

                    PRODUCT_PARTNUMBER = config.product_partnumber;
                    PRODUCT_REVISION = config.product_revision;
                    PROCESS = config.test_process;
                    LOOKUP = config.lookup;
                    AUTO_CREATE_PRODUCT = config.auto_create_product;
                    AUTO_ASSEMBLY = config.auto_assembly;

                    result = true;
                }
                catch (Exception e)
                {
                    result = false;
                    Message = e.Message;
                }               
            }
            else
            {
                result = false;
                Message = string.Format("Config file not exist: {0}", TmsConfigFile);
            }

            return result;
        }


        /// <summary>
        /// Replaces only the base URL. User, password and any current Token are kept, so a token
        /// from the old server is still sent until a 401 clears it.
        /// </summary>
        public static void Setup(string TmsServiceUrl)
        {
            Log("TMS.Client.API.Setup", TmsServiceUrl);
            ServiceURL = TmsServiceUrl;
        }

        /// <summary>
        /// Replaces the base URL and credentials but leaves Token as it is. A new login happens
        /// only after a 401 clears the token, or if no token is held yet.
        /// </summary>
        public static void Setup(string TmsServiceUrl, string TmsUser, string TmsPassword)
        {
            Log("TMS.Client.API.Setup", TmsServiceUrl);
            ServiceURL = TmsServiceUrl;
            TMS_USER = TmsUser;
            TMS_PASSWORD = TmsPassword;
        }
        #endregion
        #region General

        /// <summary>
        /// A GET that needs a login. On success Version is the service's data string; on failure
        /// Message carries the service or transport text.
        /// </summary>
        public static bool GetTmsVersion(out string Version, out string Message)
        {
            Message = string.Empty;
            Version = string.Empty;

            // Prepare service request.
            string url = string.Format("{0}/service/tms/version", ServiceURL);

            // Submit request.
            ServiceResponse<string> response = null;
            if (ServiceRequestGet<string>(url, out response))
            {
                Version = response.Data;
                Log("TMS.Client.API.GetTmsVersion", Version);
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetTmsVersion", Message);
                return false;
            }
        }

        /// <summary>
        /// Asks the server for its clock without logging in. Time always gets a value: the parsed
        /// server time on success, otherwise the local time.
        /// </summary>
        public static bool GetTmsTime(out DateTime Time, out string Message)
        {
            Message = string.Empty;

            // Default as local time.
            Time = DateTime.Now;

            // Prepare service request.
            string url = string.Format("{0}/service/tms/time", ServiceURL);
            // Submit request.
            ServiceResponse<string> response = null;
            // Don't need to login
            if (ServiceRequestGet<string>(url, out response, false))
            {
                // Retrieved time string as yyyy/MM/dd HH:mm:ss.FFF.
                if (DateTime.TryParseExact(
                    response.Data, 
                    "yyyy/MM/dd HH:mm:ss.FFF", 
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, 
                    out Time))
                {
                    Log("TMS.Client.API.GetTmsTime", Time.ToString());
                    return true;
                }
                else
                {
                    // TryParseExact leaves Time at DateTime.MinValue when it fails, so Time is set
                    // back to the local time before returning false.
                    Time = DateTime.Now;
                    Message = string.Format("Unable parse datetime string: {0}", response.Data);
                    Log("TMS.Client.API.GetTmsTime", Message);
                    return false;
                }
            }
            else
            {
                // A transport failure or a non-success status lands here, with Time still holding
                // the local time set at the start.
                Message = response.Message;
                Log("TMS.Client.API.GetTmsTime", Message);
                return false;
            }
        }

        /// <summary>
        /// Applies the server time through SystemTime.Set only when both the fetch and the parse
        /// succeed. On failure nothing is set here; GetTmsTime has already logged the reason.
        /// </summary>
        public static void TmsTimeSync()
        {
            string message = string.Empty;
            DateTime time = DateTime.Now;
            if (GetTmsTime(out time, out message))
            {
                SystemTime.Set(time);
                Log("TMS.Client.API.TmsTimeSync", time.ToString());
            }
        }

        #endregion

        #region User

        /// <summary>
        /// Logs in with the configured TMS_USER and TMS_PASSWORD, discarding the privilege list.
        /// </summary>
        public static bool Login(out string Message)
        {
            Message = string.Empty;

            // Handler error message from outside
            IUserPrivilege[] privileges = null;
            return Login(TMS_USER, TMS_PASSWORD, out privileges, out Message);
        }

        /// <summary>
        /// Returns only success or failure; the service's message and privileges are dropped.
        /// </summary>
        public static bool Login(string Username, string Password)
        {
            // Handler error message from outside
            string message = string.Empty;
            IUserPrivilege[] privileges = null;
            return Login(Username, Password, out privileges, out message);
        }

        /// <summary>
        /// Posts the credentials to the login endpoint and stores the returned token. On failure
        /// Token is not cleared, so any earlier token stays in use.
        /// </summary>
        public static bool Login(string Username, string Password, out IUserPrivilege[] Privileges, out string Message)
        {
            Message = string.Empty;
            Privileges = null;

            // Prepare service request.
            string url = string.Format("{0}/service/user/login", ServiceURL);
            IUser user = new TMS.Client.API.Impl.User();
            user.username = Username;
            user.password = Password;

            // Submit request.
            ServiceResponse<LoginResponse> response = null;
            // RequestLogin is false here because the request helpers call Login themselves when
            // Token is empty. Letting this request trigger that check would start the login again
            // from inside itself.
            if (ServiceRequestPost<LoginResponse>(url, user, out response, false))
            {
                // The token is stored for all later requests in this process, until a request is
                // refused as unauthorized.
                Token = response.Data.token;
                Privileges = response.Data.privileges;
                Log("TMS.Client.API.Login", Username, "Successful");
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.Login", Username, Message);
                return false;
            }
        }


        #endregion

        #region Product

        #region Product Spec

        #region Name

        /// <summary>
        /// Like the other list getters below, this returns false with an empty Message and writes
        /// no log line when the service succeeds but sends no data array. Callers cannot tell that
        /// case from a call that was never made without checking ProductName for null.
        /// </summary>
        public static bool GetAllProductName(out string[] ProductName, out string Message)
        {
            Message = string.Empty;
            ProductName = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/productname", ServiceURL);

            // Submit request.
            ServiceResponse<string[]> response = null;
            if (ServiceRequestGet<string[]>(url, out response))
            {
                if (response.Data != null)
                {
                    ProductName = response.Data;
                    Log("TMS.Client.API.GetAllProductName", ProductName.ToArrayString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAllProductName", Message);
                return false;
            }
        }

        #endregion

        #region Process
        /// <summary>
        /// The trailing slash in this path is sent as is, unlike the other list endpoints.
        /// </summary>
        public static bool GetAllProcesses(out string[] Processes, out string Message)
        {
            Message = string.Empty;
            Processes = null;

            // Prepare service request.
            string url = string.Format("{0}/service/routing/process/", ServiceURL);

            // Submit request.
            ServiceResponse<string[]> response = null;
            if (ServiceRequestGet<string[]>(url, out response))
            {
                if (response.Data != null)
                {
                    Processes = response.Data;
                    Log("TMS.Client.API.GetAllProcesses", Processes.ToArrayString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAllProcesses", Message);
                return false;
            }
        }

        #endregion

        #region Part Name

        /// <summary>
        /// The product name is placed directly into the path. Uri.EscapeUriString in the helper
        /// escapes spaces but leaves reserved characters such as '/', '?' and '&amp;', so a name
        /// containing them changes the request's path or query.
        /// </summary>
        public static bool GetAllPartName(string ProductName, out string[] PartName, out string Message)
        {
            Message = string.Empty;
            PartName = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/partname/name/{1}", ServiceURL, ProductName);

            // Submit request.
            ServiceResponse<string[]> response = null;
            if (ServiceRequestGet<string[]>(url, out response))
            {
                if (response.Data != null)
                {
                    PartName = response.Data;
                    Log("TMS.Client.API.GetAllPartName", PartName.ToArrayString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAllPartName", Message);
                return false;
            }
        }

        #endregion

        #region Part Number
        /// <summary>
        /// Unfiltered list of all part numbers known to the service.
        /// </summary>
        public static bool GetAllPartNumber(out string[] PartNumbers, out string Message)
        {
            Message = string.Empty;
            PartNumbers = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/partnumber", ServiceURL);

            // Submit request.
            ServiceResponse<string[]> response = null;
            if (ServiceRequestGet<string[]>(url, out response))
            {
                if (response.Data != null)
                {
                    PartNumbers = response.Data;
                    Log("TMS.Client.API.GetAllPartNumber", PartNumbers.ToArrayString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAllPartNumber", Message);
                return false;
            }
        }

        /// <summary>
        /// Same request pattern, filtered by product name in the path; the name is added to both
        /// log lines.
        /// </summary>
        public static bool GetAllPartNumberByProductName(string ProductName, out string[] PartNumbers, out string Message)
        {
            Message = string.Empty;
            PartNumbers = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/partnumber/name/{1}", ServiceURL, ProductName);

            // Submit request.
            ServiceResponse<string[]> response = null;
            if (ServiceRequestGet<string[]>(url, out response))
            {
                if (response.Data != null)
                {
                    PartNumbers = response.Data;
                    Log("TMS.Client.API.GetAllPartNumberByProductName", ProductName, PartNumbers.ToArrayString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAllPartNumberByProductName", ProductName, Message);
                return false;
            }
        }

        /// <summary>
        /// Filters by both product name and part name. Both values are inserted into the path under
        /// the same escaping rule as GetAllPartName.
        /// </summary>
        public static bool GetAllPartNumberByProductNameAndPartName(string ProductName, string PartName, out string[] PartNumbers, out string Message)
        {
            Message = string.Empty;
            PartNumbers = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/partnumber/productname/{1}/partname/{2}", ServiceURL, ProductName, PartName);

            // Submit request.
            ServiceResponse<string[]> response = null;
            if (ServiceRequestGet<string[]>(url, out response))
            {
                if (response.Data != null)
                {
                    PartNumbers = response.Data;
                    Log("TMS.Client.API.GetAllPartNumberByProductNameAndPartName", ProductName, PartName, PartNumbers.ToArrayString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAllPartNumberByProductNameAndPartName", ProductName, PartName, Message);
                return false;
            }
        }
        #endregion

        #region Revision
        /// <summary>
        /// Unfiltered list of all revisions known to the service.
        /// </summary>
        public static bool GetAllRevision(out string[] Revision, out string Message)
        {
            Message = string.Empty;
            Revision = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/revision", ServiceURL);

            // Submit request.
            ServiceResponse<string[]> response = null;
            if (ServiceRequestGet<string[]>(url, out response))
            {
                if (response.Data != null)
                {
                    Revision = response.Data;
                    Log("TMS.Client.API.GetAllPartNumber", Revision.ToArrayString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAllPartNumber", Message);
                return false;
            }
        }

        /// <summary>
        /// Revisions for one product name. Data and failure handling match the other list getters.
        /// </summary>
        public static bool GetAllRevisionByProductName(string ProductName, out string[] Revision, out string Message)
        {
            Message = string.Empty;
            Revision = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/revision/name/{1}", ServiceURL, ProductName);

            // Submit request.
            ServiceResponse<string[]> response = null;
            if (ServiceRequestGet<string[]>(url, out response))
            {
                if (response.Data != null)
                {
                    Revision = response.Data;
                    Log("TMS.Client.API.GetAllRevisionByProductName", ProductName, Revision.ToArrayString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAllRevisionByProductName", ProductName, Message);
                return false;
            }
        }

        /// <summary>
        /// Revisions filtered by product name and part name, both placed in the path.
        /// </summary>
        public static bool GetAllRevisionByProductNameAndPartName(string ProductName, string PartName, out string[] Revision, out string Message)
        {
            Message = string.Empty;
            Revision = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/revision/productname/{1}/partname/{2}", ServiceURL, ProductName, PartName);

            // Submit request.
            ServiceResponse<string[]> response = null;
            if (ServiceRequestGet<string[]>(url, out response))
            {
                if (response.Data != null)
                {
                    Revision = response.Data;
                    Log("TMS.Client.API.GetAllRevisionByProductNameAndPartName", ProductName, PartName, Revision.ToArrayString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAllRevisionByProductNameAndPartName", ProductName, PartName, Message);
                return false;
            }
        }

        /// <summary>
        /// Revisions for one part number. The part number is a path segment, so the same
        /// reserved-character rule applies.
        /// </summary>
        public static bool GetAllRevisionByPartNumber(string PartNumber, out string[] Revision, out string Message)
        {
            Message = string.Empty;
            Revision = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/revision/partnumber/{1}", ServiceURL, PartNumber);

            // Submit request.
            ServiceResponse<string[]> response = null;
            if (ServiceRequestGet<string[]>(url, out response))
            {
                if (response.Data != null)
                {
                    Revision = response.Data;
                    Log("TMS.Client.API.GetAllRevisionByPartNumber", PartNumber, Revision.ToArrayString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAllRevisionByPartNumber", PartNumber, Message);
                return false;
            }
        }

        #endregion
        #endregion
        #endregion

        #region Process - Routing

        /// <summary>
        /// Asks the routing service whether the serial number may run the given process step. A
        /// success status is taken as permission, and the returned data is not inspected.
        /// </summary>
        public static bool RoutingCheck(string SN, string Process, out string Message)
        {
            Message = string.Empty;

            // Prepare service request.
            string url = string.Format("{0}/service/routing/check/{1}/{2}", ServiceURL, SN, Process);

            // Submit request.
            ServiceResponse<string> response = null;
            if (ServiceRequestGet<string>(url, out response))
            {
                Log("TMS.Client.API.RoutingCheck", SN, Process, "Successful");

                // If any results has been cached, upload all of them.
                postAllCachedResults(out Message);
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.RoutingCheck", SN, Process, Message);
                return false;
            }
        }
        #endregion

        #region Process - Setup

        /// <summary>
        /// Succeeds when the service returns a success status for this serial number, part number
        /// and revision. The product data in the reply is not read.
        /// </summary>
        public static bool ProductCheck(string SN, string PartNumber, string Revision, out string Message)
        {
            Message = string.Empty;

            // Prepare service request.
            string url = string.Format("{0}/service/product/{1}/check/{2}/{3}", ServiceURL, SN, PartNumber, Revision);

            // Submit request.
            ServiceResponse<Product> response = null;
            if (ServiceRequestGet<Product>(url, out response))
            {
                Log("TMS.Client.API.ProductCheck", SN, PartNumber, Revision, "Successful");
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.ProductCheck", SN, PartNumber, Revision, Message);
                return false;
            }
        }

        /// <summary>
        /// True exactly when GetProduct returns a product. Any service or transport failure also
        /// gives false, with its text in Message.
        /// </summary>
        public static bool CheckProductExist(string SN, out string Message)
        {
            Message = string.Empty;

            IProduct product = null;
            if (GetProduct(SN, out product, out Message))
                return product != null;
            else
                return false;
        }

        /// <summary>
        /// Fetches the product record by serial number. A success status with no data gives false,
        /// an empty Message and no log line.
        /// </summary>
        public static bool GetProduct(string SN, out IProduct Product, out string Message)
        {
            Message = string.Empty;
            Product = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/sn/{1}", ServiceURL, SN);

            // Submit request.
            ServiceResponse<TMS.Client.API.Impl.Product> response = null;
            if (ServiceRequestGet<TMS.Client.API.Impl.Product>(url, out response))
            {
                if (response.Data != null)
                {
                    Product = response.Data;
                    Log("TMS.Client.API.GetProduct", SN, Product.ToString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetProduct", SN, Message);
                return false;
            }
        }

        /// <summary>
        /// Uses the same endpoint as GetProduct but returns only the part number and revision; both
        /// stay empty strings on any failure.
        /// </summary>
        public static bool GetProductInfo(string SN, out string PartNumber, out string Revision, out string Message)
        {
            Message = string.Empty;
            PartNumber = string.Empty;
            Revision = string.Empty;

            // Prepare service request.
            string url = string.Format("{0}/service/product/sn/{1}", ServiceURL, SN);

            // Submit request.
            ServiceResponse<Product> response = null;
            if (ServiceRequestGet<Product>(url, out response))
            {
                if (response.Data != null)
                {
                    PartNumber = response.Data.partNumber;
                    Revision = response.Data.revision;
                    Log("TMS.Client.API.GetProductInfo", SN, PartNumber, Revision);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetProductInfo", SN, Message);
                return false;
            }
        }

        /// <summary>
        /// Sends the field names and values as a ProductInfo body to the info-update endpoint for
        /// this serial number. How Fields and Values are paired is decided inside ProductInfo.
        /// </summary>
        public static bool UpdateProductInfo(string SN, string[] Fields, string[] Values, out string Message)
        {
            Message = string.Empty;

            // Prepare service request.
            string url = string.Format("{0}/service/product/info_update/{1}", ServiceURL, SN);

            // Submit request.
            ServiceResponse<string> response = null;

            ProductInfo info = new ProductInfo(Fields, Values);
            if (ServiceRequestPost<string>(url, info, out response))
            {
                // The body is logged only after a successful post.
                Log("TMS.Client.API.UpdateProductInfo", info == null ? "EMPTY" : info.ToJson(false, typeof(ProductInfo)));
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.UpdateProductInfo", Message);
                return false;
            }
        }

        /// <summary>
        /// The variable name is a path segment, so it is subject to the same escaping rule as other
        /// path values. On success only the value is returned; it is not written to the log.
        /// </summary>
        public static bool GetProductVariable(string SN, string Variable, out string Value, out string Message)
        {
            Message = string.Empty;
            Value = string.Empty;

            // Prepare service request.
            string url = string.Format("{0}/service/product/variable/{1}/{2}", ServiceURL, SN, Variable);

            // Submit request.
            ServiceResponse<ProductVariable> response = null;
            if (ServiceRequestGet<ProductVariable>(url, out response))
            {
                if (response.Data != null)
                {
                    Value = response.Data.value;
                    Log("TMS.Client.API.GetProductVariable", SN, Variable);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetProductVariable", SN, Variable, Message);
                return false;
            }
        }

        /// <summary>
        /// Posts a name/value pair to the product's variable endpoint. The value goes in the JSON
        /// body, not the URL, so it is not limited by the path escaping rule.
        /// </summary>
        public static bool UpdateProductVariable(string SN, string Variable, string Value, out string Message)
        {
            Message = string.Empty;

            // Prepare service request.
            string url = string.Format("{0}/service/product/variable/{1}", ServiceURL, SN);

            // Submit request.
            ServiceResponse<string> response = null;

            ProductVariable info = new ProductVariable(Variable, Value);
            if (ServiceRequestPost<string>(url, info, out response))
            {
                Log("TMS.Client.API.UpdateProductVariable", info == null ? "EMPTY" : info.ToJson(false, typeof(ProductInfo)));
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.UpdateProductVariable", Message);
                return false;
            }
        }

        /// <summary>
        /// Takes two requests: first GetProduct to learn the part number and revision of the serial
        /// number, then the product-type lookup with those two values. If the first request fails,
        /// its Message is returned unchanged.
        /// </summary>
        public static bool GetProductType(string SN, out IProductType ProductType, out string Message)
        {
            Message = string.Empty;
            ProductType = null;

            IProduct product = null;
            if (GetProduct(SN, out product, out Message))
            {
                // Prepare service request.
                string url = string.Format("{0}/service/product/type/partnumber/{1}/revision/{2}", ServiceURL, product.partNumber, product.revision);

                // Submit request.
                ServiceResponse<TMS.Client.API.Impl.ProductType> response = null;
                if (ServiceRequestGet<TMS.Client.API.Impl.ProductType>(url, out response))
                {
                    if (response.Data != null)
                    {
                        ProductType = response.Data;
                        Log("TMS.Client.API.GetProductType", SN, ProductType.ToString());
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    Message = response.Message;
                    Log("TMS.Client.API.GetProductType", SN, Message);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A single product-type lookup, for when the part number and revision are already known.
        /// </summary>
        public static bool GetProductType(string PartNumber, string Revision, out IProductType ProductType, out string Message)
        {
            Message = string.Empty;
            ProductType = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/type/partnumber/{1}/revision/{2}", ServiceURL, PartNumber, Revision);

            // Submit request.
            ServiceResponse<TMS.Client.API.Impl.ProductType> response = null;
            if (ServiceRequestGet<TMS.Client.API.Impl.ProductType>(url, out response))
            {
                if (response.Data != null)
                {
                    ProductType = response.Data;
                    Log("TMS.Client.API.GetProductType", PartNumber, Revision, ProductType.ToString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetProductType", PartNumber, Revision, Message);
                return false;
            }
        }

        /// <summary>
        /// Fetches the routing record of one serial number. The result is returned through the
        /// IProductRouting interface, and the same null-data rule as the other getters applies.
        /// </summary>
        public static bool GetProductRouting(string SN, out IProductRouting Routing, out string Message)
        {
            Message = string.Empty;
            Routing = null;

            // Prepare service request.
            string url = string.Format("{0}/service/product/routing/{1}", ServiceURL, SN);

            // Submit request.
            ServiceResponse<ProductRouting> response = null;
            if (ServiceRequestGet<ProductRouting>(url, out response))
            {
                if (response.Data != null)
                {
                    Routing = response.Data;
                    Log("TMS.Client.API.GetProductRouting", SN, Routing.ToString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetProductRouting", SN, Message);
                return false;
            }
        }

        /// <summary>
        /// Creates a product using the configured default part number, revision and CM, so
        /// LoadConfig or app.config must have set them first. Null values become empty query
        /// parameters in the other overload's string.Format.
        /// </summary>
        public static bool NewProduct(string SN, string Tags, out string Message)
        {
            return NewProduct(
                SN,
                PRODUCT_PARTNUMBER,
                PRODUCT_REVISION,
                CM,
                Tags,
                out Message);
        }

        /// <summary>
        /// Reply shape of the product-create endpoint. The private fields are the data members, so
        /// their names, sn and message, are the JSON keys. NewProduct only checks the status and
        /// never reads these values.
        /// </summary>
        [DataContract]
        internal class ProductCreateStatus
        {
            [DataMember]
            private String sn;

            [DataMember]
            private String message;

            public String Sn
            {
                get { return sn; }
                set { sn = value; }
            }

            public String Message
            {
                get { return message; }
                set { message = value; }
            }
        }

        /// <summary>
        /// The CM parameter hides the static CM inside this method. All five values go into the
        /// query string unescaped for '&amp;', '=' and '#', so a Tags value containing those
        /// characters splits into extra parameters or cuts the query short.
        /// </summary>
        public static bool NewProduct(string SN, string PartNumber, string Revision, string CM, string Tags, out string Message)
        {
            Message = string.Empty;

            // Prepare service request.
            string url = string.Format("{0}/service/product/create?sn={1}&partnumber={2}&revision={3}&cm={4}&tags={5}",
                                        ServiceURL,
                                        SN, PartNumber, Revision, CM, Tags);

            // Submit request.
            ServiceResponse<ProductCreateStatus> response = null;
            // A null body makes the post helper send an empty StringContent, which by default
            // carries a plain-text content type, not JSON.
            if (ServiceRequestPost<ProductCreateStatus>(url, null, out response))
            {
                Log("TMS.Client.API.NewProduct", SN, PartNumber, Revision, CM, Tags);
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.NewProduct", SN, PartNumber, Revision, CM, Tags, Message);
                return false;
            }
        }

        #endregion

        #region Result
        /// <summary>
        /// Unlike most getters, a success status with no data still returns true, with Result left
        /// null and "EMPTY" logged.
        /// </summary>
        public static bool GetTestResult(string SN, out ITestResult[] Result, out string Message)
        {
            Message = string.Empty;
            Result = null;

            // Prepare service request.
            string url = string.Format("{0}/service/result/sn/{1}", ServiceURL, SN);

            // Submit request.
            ServiceResponse<TestResult[]> response = null;
            if (ServiceRequestGet<TestResult[]>(url, out response))
            {
                Result = response.Data;
                Log("TMS.Client.API.GetTestResult", SN, Result == null ? "EMPTY" : Result.ToObjectArrayString());
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetTestResult", SN, Message);
                return false;
            }
        }

        #endregion

        #region Product - Assembly

        /// <summary>
        /// Builds an AssemblyRecord linking the top serial number to its sub serial numbers and
        /// rules, and posts it as JSON. The pairing of SubSn and Rule entries is done by
        /// AssemblyRecord.
        /// </summary>
        public static bool Assembly(string SN, string[] SubSn, string[] Rule, out string Message)
        {
            Message = string.Empty;

            // Prepare service request.
            string url = string.Format("{0}/service/product/assembly", ServiceURL);

            // Submit request.
            ServiceResponse<string> response = null;

            AssemblyRecord record = new AssemblyRecord(SN, SubSn, Rule);
            if (ServiceRequestPost<string>(url, record, out response))
            {
                // AssemblyItem is passed as a known type, so the nested items can be serialized
                // for the log line.
                Log("TMS.Client.API.Assembly", record == null ? "EMPTY" : record.ToJson(false, typeof(AssemblyRecord), typeof(AssemblyItem)));
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.Assembly", Message);
                return false;
            }
        }

        /// <summary>
        /// Removes the assembly links of the serial number with an HTTP DELETE.
        /// </summary>
        public static bool Disassembly(string SN, out string Message)
        {
            Message = string.Empty;

            // Prepare service request.
            string url = string.Format("{0}/service/product/disassembly/{1}", ServiceURL, SN);

            // Submit request.
            ServiceResponse<string> response = null;
            if (ServiceRequestDelete<string>(url, out response))
            {
                Log("TMS.Client.API.Disassembly", SN, "Done");
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.Disassembly", SN, Message);
                return false;
            }
        }

        /// <summary>
        /// Output arrays default to empty and TopSN to null. A success status with no record still
        /// returns true with those defaults, so callers must check TopSN to tell "no assembly" from
        /// a found one.
        /// </summary>
        public static bool GetAssembly(string SN, out string TopSN, out string[] SubSN, out string[] Rule, out string Message)
        {
            Message = string.Empty;
            TopSN = null;
            SubSN = new string[] { };
            Rule = new string[] { };

            // Prepare service request.
            string url = string.Format("{0}/service/product/assembly/{1}", ServiceURL, SN);

            // Submit request.
            ServiceResponse<AssemblyRecord> response = null;
            if (ServiceRequestGet<AssemblyRecord>(url, out response))
            {
                AssemblyRecord record = response.Data;
                if (record != null)
                {
                    List<String> subSnList = new List<String>();
                    List<String> ruleList = new List<String>();

                    TopSN = record.sn;
                    // Flattens the sub items into two parallel arrays, so SubSN[i] and Rule[i]
                    // come from the same item.
                    foreach (AssemblyItem item in record.subItems)
                    {
                        subSnList.Add(item.sn);
                        ruleList.Add(item.rule);
                    }

                    SubSN = subSnList.ToArray();
                    Rule = ruleList.ToArray();
                }
                
                Log("TMS.Client.API.GetAssembly", SN, record == null ? "EMPTY" : record.ToJson(false, typeof(AssemblyRecord), typeof(AssemblyItem)));
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.GetAssembly", SN, Message);
                return false;
            }
        }

        #endregion

        #region Post Result

        /// <summary>
        /// For test station to upload result for a particular SN. 
        /// </summary>
        public static bool StoreResult(SequenceContext SeqContext, out string Message)
        {
            try
            {
                // Both building TestStandResult from the sequence context and uploading it run
                // inside the try. Any exception, including one from parsing start_time while
                // naming a cache file, becomes a false return with the exception text in Message.
                return StoreResult(new TestStandResult(SeqContext), out Message);
            }
            catch (Exception e)
            {
                Message = e.Message;
                Log("TMS.Client.API.GetAssembly", e.ToString());
            }

            return false;
        }
    
        /// <summary>
        /// Uploads one result with up to three attempts. If all fail, the request body is cached to
        /// disk and false is returned. After a successful upload, any cached results are flushed as
        /// well.
        /// </summary>
        public static bool StoreResult(ITestResult Result, out string Message)
        {
            Message = string.Empty;

            // Should not be null or empty.
            if (Result == null || string.IsNullOrEmpty(Result.sn))
            {
                Message = "Empty sn not allowed!";
                return false;
            }

            // Compose manual detail result gzip 
            StringBuilder sb = new StringBuilder();
            // The body is built by hand as {"result": <result JSON>, "detail_result_gzip":
            // "<detail text>"}. The detail text is written between the quotes as produced by
            // ToJson(true), and when detail_result is null the value is an empty string.
            sb.Append("{");
            sb.Append("\"result\":");
            sb.Append(Result.ToJson());

            sb.Append(",");
            sb.Append("\"detail_result_gzip\":\"");
            if (Result.detail_result != null)
            {
                sb.Append(Result.detail_result.ToJson(true));
            }
            sb.Append("\"}");

            // Cache result to file if network or other problem is encountered.
            // Try uploading at most 3 times.
            string cacheFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "TMS");

            bool result = false;
            // The counter goes down once per attempt. With three failures it runs 3, 2, 1 and
            // reaches 0 after the third attempt. A success on any attempt ends the loop early.
            // There is no delay between attempts.
            int retry = 3;
            do
            {
                try
                {
                    result = postTestResult(sb.ToString(), out Message);
                }
                catch (Exception e)
                {
                    Log("TMS.Client.API.StoreResult", e.Message);
                }

                retry--;
            } while (!result && retry > 0);
            
            if (!result)
            {
                if (!Directory.Exists(cacheFolder))
                {
                    Directory.CreateDirectory(cacheFolder);
                }

                // The cache name is serial number, result and start time to the second, for
                // example SN1_Passed_<yyyyMMddHHmmss>.cache. Two results with the same three
                // values write the same file, and the later one replaces the earlier.
                // DateTime.Parse uses the current culture and throws if start_time does not parse.
                string fileName = string.Format("{0}_{1}_{2}.cache", Result.sn, Result.result, DateTime.Parse(Result.start_time).ToString("yyyyMMddHHmmss"));
                // The cached text is the full request body, so postAllCachedResults can post it
                // again as is.
                File.WriteAllText(Path.Combine(cacheFolder, fileName), sb.ToString());

                Log("TMS.Client.API.StoreResult", "Cache Test Result", fileName);

                // Failed to upload test result.
                return false;
            }
            else
            {
                // The return value and Message come from the flush of older cached results, not
                // from the upload that just succeeded.
                return postAllCachedResults(out Message);
            }
        }

        /// <summary>
        /// Posts each *.cache file in the per-user roaming application data TMS folder and deletes
        /// each one once the service accepts it. It stops at the first file that fails, leaving
        /// that file and any not yet tried for a later call.
        /// </summary>
        private static bool postAllCachedResults(out string Message)
        {
            // If any results has been cached, upload all of them.
            string cacheFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "TMS");

            Message = string.Empty;
            if (Directory.Exists(cacheFolder))
            {
                // Directory.GetFiles does not promise any order, so cached results may be uploaded
                // in a different order from the one they were written in.
                string[] cachedFiles = Directory.GetFiles(cacheFolder, "*.cache");
                if (cachedFiles.Length > 0)
                {
                    foreach (string cache in cachedFiles)
                    {
                        // On success Message becomes that post's reply text, so after a full flush
                        // it holds the reply for the last file posted.
                        if (postTestResult(File.ReadAllText(cache), out Message))
                        {
                            File.Delete(cache);
                        }
                        else
                        {
                            Message = string.Format("Failed to upload cached test result: {0}", cache);
                            return true;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sends an already-built JSON string to the result endpoint. Because it is a string, the
        /// post helper sends it as is rather than serializing it again.
        /// </summary>
        private static bool postTestResult(string ResultContent, out string Message)
        {
            // Prepare service request.
            string url = string.Format("{0}/service/result", ServiceURL);

            // Submit request.
            ServiceResponse<string> response = null;
            if (ServiceRequestPost<string>(url, ResultContent, out response))
            {
                Message = response.Data;
                Log("TMS.Client.API.postTestResult", Message);
                return true;
            }
            else
            {
                Message = response.Message;
                Log("TMS.Client.API.postTestResult", Message);
                return false;
            }
        }


        #endregion

        #region Service Access

        /// <summary>
        /// Each request gets its own HttpClient, with a 20-second timeout and the current token as
        /// a Basic Authorization header. When Token is empty no header is added.
        /// </summary>
        private static HttpClient GetHttpClient()
        {
            HttpClient client = new HttpClient();
            client.Timeout = new TimeSpan(0, 0, 20);

            if (!string.IsNullOrEmpty(Token))
            {
                client.DefaultRequestHeaders.Remove("Authorization");
                client.DefaultRequestHeaders.Add("Authorization", "Basic " + Token);
            }

            return client;
        }

        #region Get

        /// <summary>
        /// Blocking GET that returns true only for a 2xx status whose body parses as
        /// ServiceResponse&lt;T&gt;. In every other case response is not null and carries a message
        /// for the caller.
        /// </summary>
        private static bool ServiceRequestGet<T>(string Url, out ServiceResponse<T> response, bool RequestLogin = true)
        {
            // Login if TMS_USER / TMS_PASSWORD were specified and user request it.
            if (RequestLogin && string.IsNullOrEmpty(Token) && !string.IsNullOrEmpty(TMS_USER))
            {
                if (!Login(TMS_USER, TMS_PASSWORD))
                {
                    response = new ServiceResponse<T>();
                    response.Message = "TMS Login Failed!";
                    return false;
                }
            }

            // Listing T as a known type lets the serializer build the Data member of
            // ServiceResponse<T> as T.
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(ServiceResponse<T>),
                new System.Type[] { typeof(ServiceResponse<T>), typeof(T) });

            bool result = false;

            response = null;
            Task<string> content = null;
            HttpResponseMessage http_resp = null;

            // Prepare client.
            HttpClient client = GetHttpClient();

            try
            {
                // Submit request.
                http_resp = client.GetAsync(Uri.EscapeUriString(Url)).Result;
                content = http_resp.Content.ReadAsStringAsync();
                // A refused token is dropped, so the next request logs in again.
                if (http_resp.StatusCode == HttpStatusCode.Unauthorized)
                    Token = string.Empty;

                // Convert json string to ServiceResponse.
                response = deserializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(content.Result))) as ServiceResponse<T>;
                result = http_resp.IsSuccessStatusCode;
            }
            catch (Exception httpex)
            {
                response = new ServiceResponse<T>();
                response.Message = httpex.Message + "\r\nTMS Service Access Error, Please check network connection or TMS configuration!";
                // Transport and parse failures are reported with status 417 and a message asking
                // the user to check the network or configuration.
                response.Status = ((int)System.Net.HttpStatusCode.ExpectationFailed);
            }

            // A new HttpClient is made for every request and is disposed with its response here.
            client.CancelPendingRequests();
            if (http_resp != null)
                http_resp.Dispose();
            client.Dispose();

            return result;
        }

        #endregion

        #region Post
        
        /// <summary>
        /// Convenience overload with no extra known types for serializing the body.
        /// </summary>
        private static bool ServiceRequestPost<T>(string Url, Object PostObject, out ServiceResponse<T> response, bool RequestLogin = true)
        {
            return ServiceRequestPost<T>(Url, PostObject, out response, null, RequestLogin);
        }

        /// <summary>
        /// Blocking POST. A string body is sent as is, any other object is serialized with ToJson
        /// using KnownTypes, and a null body sends an empty StringContent. Login, 401 handling,
        /// parsing and the return rules match ServiceRequestGet.
        /// </summary>
        private static bool ServiceRequestPost<T>(
            string Url,
            Object PostObject,
            out ServiceResponse<T> response,
            Type[] KnownTypes,
            bool RequestLogin = true)
        {
            // Login if TMS_USER / TMS_PASSWORD were specified and user request it.
            if (RequestLogin && string.IsNullOrEmpty(Token) && !string.IsNullOrEmpty(TMS_USER))
            {
                if (!Login(TMS_USER, TMS_PASSWORD))
                {
                    response = new ServiceResponse<T>();
                    response.Message = "TMS Login Failed!";
                    return false;
                }
            }

            // Starts as empty content so there is always something to send and to dispose, even
            // when PostObject is null.
            StringContent content = new StringContent(string.Empty);
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(ServiceResponse<T>),
                new System.Type[] { typeof(ServiceResponse<T>), typeof(T) });

            // Prepare client.
            HttpClient client = GetHttpClient();

            // Post object
            bool result = false;

            response = null;
            HttpResponseMessage http_resp = null;
            // The string check comes first; serializing a string through ToJson would send it as a
            // quoted JSON string instead of the raw JSON text it already holds.
            if (PostObject != null && PostObject is String)
            {
                content = new StringContent((String)PostObject,
                Encoding.UTF8,
                "application/json");
            }
            else if (PostObject != null)
            {
                content = new StringContent(PostObject.ToJson(false, KnownTypes),
                    Encoding.UTF8,
                    "application/json");
            }

            try
            {
                // Submit request.
                http_resp = client.PostAsync(Uri.EscapeUriString(Url), content).Result;
                Task<string> http_content = http_resp.Content.ReadAsStringAsync();
                // A refused token is dropped here as in the GET helper, so the next call logs in
                // again.
                if (http_resp.StatusCode == HttpStatusCode.Unauthorized)
                    Token = string.Empty;

                // Convert json string to ServiceResponse.
                response = deserializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(http_content.Result))) as ServiceResponse<T>;
                result = http_resp.IsSuccessStatusCode;

            }
            catch (Exception httpex)
            {
                response = new ServiceResponse<T>();
                response.Message = httpex.Message + "\r\nTMS Service Access Error, Please check network connection or TMS configuration!";
                response.Status = ((int)System.Net.HttpStatusCode.ExpectationFailed);
            }

            client.CancelPendingRequests();
            if (http_resp != null)
                http_resp.Dispose();
            // The request content is disposed here as well, since this helper created it.
            content.Dispose();
            client.Dispose();

            return result;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Blocking DELETE with the same login, 401, parsing and return rules as ServiceRequestGet.
        /// </summary>
        private static bool ServiceRequestDelete<T>(string Url, out ServiceResponse<T> response, bool RequestLogin = true)
        {
            // Login if TMS_USER / TMS_PASSWORD were specified and user request it.
            if (RequestLogin && string.IsNullOrEmpty(Token) && !string.IsNullOrEmpty(TMS_USER))
            {
                if (!Login(TMS_USER, TMS_PASSWORD))
                {
                    response = new ServiceResponse<T>();
                    response.Message = "TMS Login Failed!";
                    return false;
                }
            }

            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(ServiceResponse<T>),
                new System.Type[] { typeof(ServiceResponse<T>), typeof(T) });

            // Prepare client.
            HttpClient client = GetHttpClient();

            bool result = false;

            response = null;
            HttpResponseMessage http_resp = null;

            try
            {
                // Submit request.
                http_resp = client.DeleteAsync(Uri.EscapeUriString(Url)).Result;
                Task<string> http_content = http_resp.Content.ReadAsStringAsync();
                // Clears the token on 401, the same as the other two helpers.
                if (http_resp.StatusCode == HttpStatusCode.Unauthorized)
                    Token = string.Empty;

                // Convert json string to ServiceResponse.
                response = deserializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(http_content.Result))) as ServiceResponse<T>;
                result = http_resp.IsSuccessStatusCode;

            }
            catch (Exception httpex)
            {
                response = new ServiceResponse<T>();
                response.Message = httpex.Message + "\r\nTMS Service Access Error, Please check network connection or TMS configuration!";
                response.Status = ((int)System.Net.HttpStatusCode.ExpectationFailed);
            }

            client.CancelPendingRequests();
            if (http_resp != null)
                http_resp.Dispose();
            client.Dispose();

            return result;
        }

        #endregion

        #endregion

        #region Debug / Study
        /// <summary>
        /// Appends one line to the log file: the local timestamp in the current culture's default
        /// format, the tag, then each argument after " - ". For example, tag "X" with args "a" and
        /// "b" gives "[&lt;time&gt;]X - a - b". The lock covers only threads in this process, and
        /// an I/O error while appending propagates to the caller.
        /// </summary>
        internal static void Log(string Tag, params string[] Args)
        {
            lock (logfile_locker)
            {
                String line = String.Format("[{0}]{1}", DateTime.Now.ToString(), Tag);
                foreach (String arg in Args)
                {
                    line += " - " + arg;
                }
                line += System.Environment.NewLine;
                File.AppendAllText(LogFileName, line);
            }
        }
        
        #endregion
    }
}
