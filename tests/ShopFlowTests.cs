/*
 * Checks which shop-flow client TmsApi.CM_ShopFlow returns for each configured CM and shop-flow
 * URL. It then runs lookups, route checks, pin codes and result uploads through each client. Each
 * helper first loads a config through the StandIns fixture, so the client depends on the CM and
 * URL just loaded. Tests that change a unit's state use units the other tests only read or leave
 * alone. The last test runs its own HttpListener to see how a reply with no fields is reported.
 */
using System;
using System.Net;
using System.Text;
using TMS.Client.API;
using TMS.Client.API.ShopFlow;
using Xunit;

namespace TMS.Tests
{
    /// <summary>
    /// The CM shop-flow clients through TmsApi.CM_ShopFlow, against the CM shop-flow stand-in's
    /// unit table (stubs/CmShopFlow/cm-units.json).
    /// </summary>
    [Collection("Stand-ins")]
    public class ShopFlowTests
    {
        readonly StandIns standIns;
        string message;
        /// <summary>
        /// Out targets shared by the calls below; each call overwrites them.
        /// </summary>
        string[] subSns, rules;
        string value;

        public ShopFlowTests(StandIns StandIns)
        {
            standIns = StandIns;
        }

        /// <summary>
        /// For this CM an empty shop-flow URL gives one client and a bare host and port gives
        /// another, as the theory below checks; the third helper uses a full service URL.
        /// </summary>
        IShopFlow Merry() { standIns.LoadConfig("Merry", ""); return TmsApi.CM_ShopFlow; }
        IShopFlow MerryHttp() { standIns.LoadConfig("Merry", standIns.CmAddress); return TmsApi.CM_ShopFlow; }
        IShopFlow Torlato() { standIns.LoadConfig("Torlato", "http://" + standIns.CmAddress + "/Tester.WebService/WebService.asmx"); return TmsApi.CM_ShopFlow; }

        [Theory]
        [InlineData("Merry", "", "MerryShopflow")]
        [InlineData("merry", "127.0.0.1:8090", "MerryShopflow2")]
        [InlineData("TORLATO", "http://127.0.0.1:8090/", "TorlatoShopFlow")]
        [InlineData("LANLALOR", "", "LANLALORShopflow")]
        [InlineData("Other", "", null)]
        public void ConfiguredCmPicksItsShopFlow(string Cm, string Url, string Client)
        {
            standIns.LoadConfig(Cm, Url);
            IShopFlow shopFlow = TmsApi.CM_ShopFlow;
            // CM matching ignores case, and an unknown CM gives null rather than a client.
            Assert.Equal(Client, shopFlow == null ? null : shopFlow.GetType().Name);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MerryLooksUpTheUnitOverMesOrHttp(bool Http)
        {
            IShopFlow shopFlow = Http ? MerryHttp() : Merry();
            Assert.True(shopFlow.GetUnitSN("MB0001", out value, out message), message);
            Assert.Equal("UNIT0001", value);
            Assert.True(shopFlow.GetAssembly("MB0001", out subSns, out rules, out message));
            // Results come back as parallel arrays: rules[i] names the part whose serial is
            // subSns[i].
            Assert.Equal(new[] { "UNIT", "WIFI", "BT" }, rules);
            Assert.Equal(new[] { "UNIT0001", "WF0001", "BT0001" }, subSns);
            Assert.True(shopFlow.GetAssemblyByTopSN("UNIT0001", out subSns, out rules, out message));
            // Looked up by the top serial, the list starts with the board instead of the unit.
            Assert.Equal(new[] { "MB", "WIFI", "BT" }, rules);
            Assert.Equal("MB0001", subSns[0]);
            Assert.True(shopFlow.GetMAC("UNIT0001", out value, out message));
            Assert.Equal("0A1B2C3D4E01", value);
            Assert.True(shopFlow.GetSeriesId("0A1B2C3D4E01", out value, out message));
            Assert.Equal("SID-7001", value);
        }

        [Fact]
        public void MerryOverMesChecksRouteAndKeepsThePin()
        {
            IShopFlow shopFlow = Merry();
            Assert.True(shopFlow.RouteCheck("UNIT0001", "FCT", out message), message);
            Assert.False(shopFlow.RouteCheck("UNIT0001", "RF", out message));
            Assert.Equal("UNIT0001 is at FCT, not RF", message);
            Assert.False(shopFlow.RouteCheck("UNIT0002", "FCT", out message));
            Assert.Equal("UNIT0002 has finished its route", message);

            // A new random four-digit pin each run, so a value left by an earlier run cannot make
            // the read-back pass.
            string pin = new Random().Next(1000, 9999).ToString();
            Assert.True(shopFlow.UpdatePincode("UNIT0001", pin, out message));
            Assert.True(shopFlow.ReadPinCode("UNIT0001", out value, out message));
            Assert.Equal(pin, value);
        }

        [Fact]
        public void MerryOverHttpChecksRouteKeepsThePinAndTakesResults()
        {
            IShopFlow shopFlow = MerryHttp();
            // UNIT0003 starts at FCT. RF is refused until a passing FCT upload moves it on, and an
            // upload for a process the unit is not at is refused.
            Assert.False(shopFlow.RouteCheck("UNIT0003", "RF", out message));
            Assert.Equal("UNIT0003 is at FCT, not RF", message);
            Assert.True(shopFlow.UploadResult("UNIT0003", "FCT", "PASS", out message), message);
            Assert.True(shopFlow.RouteCheck("UNIT0003", "RF", out message), message);
            Assert.False(shopFlow.UploadResult("UNIT0003", "FINAL", "PASS", out message));

            string pin = new Random().Next(1000, 9999).ToString();
            Assert.True(shopFlow.UpdatePincode("UNIT0003", pin, out message), message);
            Assert.True(shopFlow.ReadPinCode("UNIT0003", out value, out message));
            Assert.Equal(pin, value);
        }

        [Fact]
        public void TorlatoLooksUpTheBoard()
        {
            IShopFlow shopFlow = Torlato();
            Assert.True(shopFlow.GetAssembly("MB0001", out subSns, out rules, out message), message);
            // This client lists the sub-parts before the board itself.
            Assert.Equal(new[] { "WIFI", "BT", "MAIN" }, rules);
            Assert.Equal(new[] { "WF0001", "BT0001", "MB0001" }, subSns);
            Assert.True(shopFlow.GetMAC("MB0001", out value, out message));
            Assert.Equal("0A1B2C3D4E01", value);
            Assert.True(shopFlow.GetSeriesId("0A1B2C3D4E01", out value, out message));
            Assert.Equal("SID-7001", value);
            Assert.True(shopFlow.GetUnitSN("MB0001", out value, out message));
            Assert.Equal("UNIT0001", value);
        }

        [Fact]
        public void TorlatoRouteCheckGivesTheServiceReply()
        {
            IShopFlow shopFlow = Torlato();
            Assert.True(shopFlow.RouteCheck("UNIT0001", "FCT", out message), message);
            // On success the message holds the service's own reply text.
            Assert.Equal("OK", message);
            Assert.False(shopFlow.RouteCheck("UNIT0001", "FINAL", out message));
            Assert.Equal("UNIT0001 is at FCT, not FINAL", message);
        }

        [Theory]
        [InlineData("MES")]
        [InlineData("HTTP")]
        [InlineData("Torlato")]
        public void UnknownSerialIsRefusedWithItsReason(string Client)
        {
            // All three clients must refuse an unknown serial with the same message.
            IShopFlow shopFlow = Client == "MES" ? Merry() : Client == "HTTP" ? MerryHttp() : Torlato();
            Assert.False(shopFlow.GetMAC("NOPE", out value, out message));
            Assert.Equal("Unknown SN: NOPE", message);
        }

        [Fact]
        public void MerryOverHttpGivesAReplyWithNoFieldsAsTheReason()
        {
            using (HttpListener server = new HttpListener())
            {
                // Listens on a free local port under /Default.aspx/ and answers a single request,
                // since BeginGetContext is not started again.
                string address = "127.0.0.1:" + StandIns.FreePort();
                server.Prefixes.Add("http://" + address + "/Default.aspx/");
                server.Start();
                server.BeginGetContext(r =>
                {
                    HttpListenerContext context = server.EndGetContext(r);
                    // A plain-text body with no fields; the assert below expects the client to
                    // hand it back as its message.
                    byte[] reply = Encoding.ASCII.GetBytes("Server busy");
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }, null);

                // A bare host and port selects this CM's HTTP client, pointed at the listener
                // above.
                standIns.LoadConfig("Merry", address);
                Assert.False(TmsApi.CM_ShopFlow.GetUnitSN("MB0001", out value, out message));
                Assert.Equal("Server busy", message);
            }
        }
    }
}
