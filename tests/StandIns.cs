using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TMS.Client.API;
using Xunit;

// TmsApi keeps its settings in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TMS.Tests
{
    /// <summary>
    /// Starts the TMS server stand-in on port 80, where the utility's presets look for it, and
    /// the CM shop-flow stand-in on a free port; cached results go to a temp folder.
    /// </summary>
    public class StandIns : IDisposable
    {
        public const string TmsUrl = "http://127.0.0.1";
        public readonly string CmAddress;
        public readonly string Temp;
        readonly Process tms, cm;

        public StandIns()
        {
            Temp = Path.Combine(Path.GetTempPath(), "tms-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Temp);
            // Environment variables are set before either Start call, because child processes
            // started without the shell inherit this process's environment.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Temp);

            int cmPort = FreePort();
            CmAddress = "127.0.0.1:" + cmPort;
            Environment.SetEnvironmentVariable("MES_ATE_URL", "http://" + CmAddress);

            tms = Start("TmsServer.exe", 80);
            cm = Start("CmShopFlow.exe", cmPort);
        }

        public static int FreePort()
        {
            TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        static Process Start(string Exe, int Port)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("\"{0}\" {1}", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Exe), Port));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process process = Process.Start(info);
            // Standard output is read asynchronously and discarded. Without this, the child's
            // per-request console lines would fill the pipe and block the child.
            process.OutputDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            // This polls for a TCP connection up to 100 times at 100 ms intervals, about 10 s in
            // all. It stops early if the process exits, and a successful connect means the server
            // is listening.
            for (int i = 0; i < 100 && !process.HasExited; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        return process;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException(string.Format("{0} did not start on port {1}", Exe, Port));
        }

        public string CacheFolder { get { return Path.Combine(Temp, "TMS"); } }

        /// <summary>
        /// Points TmsApi at the TMS stand-in as a tms.cfg does and loads it.
        /// </summary>
        public string LoadConfig(string Cm = "Merry", string ShopFlowUrl = "", string User = "operator")
        {
            string file = Path.Combine(Temp, "tms.cfg");
            // Doubled braces are literal braces in string.Format, so only {0} to {3} are filled
            // in.
            File.WriteAllText(file, string.Format(
                "{{\"tms_url\":\"{0}\",\"tms_user\":\"{1}\",\"tms_password\":\"op1234\",\"cm\":\"{2}\",\"cm_shopflow_url\":\"{3}\"," +
                "\"cm_process\":\"FCT\",\"fixture\":\"FCT01\",\"station\":\"ST01\",\"line\":\"L1\",\"product_partnumber\":\"100-0001\"," +
                "\"product_revision\":\"A\",\"test_process\":\"FCT\",\"lookup\":false,\"auto_create_product\":true,\"auto_assembly\":false}}",
                TmsUrl, User, Cm, ShopFlowUrl));
            string message;
            Assert.True(TmsApi.LoadConfig(file, out message), message);
            return file;
        }

        /// <summary>
        /// Drops the token, as a new TestStand process starts without one.
        /// </summary>
        public static void ForgetLogin()
        {
            // The private static Token is found by reflection and set to an empty string rather
            // than null.
            typeof(TmsApi).GetField("Token", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
        }

        public void Dispose()
        {
            tms.Kill();
            cm.Kill();
            Directory.Delete(Temp, true);
        }
    }

    [CollectionDefinition("Stand-ins")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }
}
