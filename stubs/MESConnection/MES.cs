// Stand-in for the CM's MES COM component (MESConnection.MES), which MerryShopflow calls. It
// sends each Get_ATE command to the CM shop-flow stand-in (stubs/CmShopFlow) at the address in
// the environment variable MES_ATE_URL, such as http://127.0.0.1:8090, and returns its reply.
using System;
using System.Net;

namespace MESConnection
{
    public class MES
    {
        public string Get_ATE(string Command, string Data, string Length)
        {
            string url = Environment.GetEnvironmentVariable("MES_ATE_URL");
            if (string.IsNullOrEmpty(url))
                return "NG;MES_ATE_URL is not set";

            using (WebClient client = new WebClient())
            {
                return client.DownloadString(string.Format("{0}/MES/Get_ATE?COMMAND={1}&DATA={2}&LENGTH={3}",
                    url.TrimEnd('/'), Uri.EscapeDataString(Command), Uri.EscapeDataString(Data), Uri.EscapeDataString(Length)));
            }
        }
    }
}
