using System.IO;
using TMS.Client.API;
using Xunit;

namespace TMS.Tests
{
    [Collection("Stand-ins")]
    public class ConfigTests
    {
        /// <summary>
        /// Shared collection fixture; gives the Temp folder and writes known configs through its
        /// LoadConfig.
        /// </summary>
        readonly StandIns standIns;
        /// <summary>
        /// Receives the out message of each TmsApi call so it can be handed to Assert.True as the
        /// failure text.
        /// </summary>
        string message;

        public ConfigTests(StandIns StandIns)
        {
            standIns = StandIns;
        }

        [Fact]
        public void ConfigSavedByTheUtilityIsLoadedByTmsApi()
        {
            string file = Path.Combine(standIns.Temp, "saved.cfg");
            using (FormDriver ui = new FormDriver())
            {
                // Index 1 picks the second preset; the CM and shop-flow URL asserted below come
                // from that preset, not from fields typed here.
                ui.List("CMNameList").SelectedIndex = 1;
                ui.List("PartNumberList").Text = "200-0001";
                ui.List("RevisionList").Text = "B";
                ui.List("ProcessList").Text = "ICT";
                ui.Get<System.Windows.Forms.TextBox>("CMProcess").Text = "ICT-2";
                ui.Get<System.Windows.Forms.TextBox>("StationName").Text = "Torlato-ALP-MBICT01";
                ui.Get<System.Windows.Forms.TextBox>("FixtureName").Text = "MBICT01";
                ui.Get<System.Windows.Forms.TextBox>("ProductionLine").Text = "L7";
                ui.Get<System.Windows.Forms.CheckBox>("SNLookup").Checked = true;
                ui.Get<System.Windows.Forms.CheckBox>("AutoAssembly").Checked = true;
                ui.Form.SaveConfigFile(file);
            }

            // These server, user and password values must not survive the load of the file.
            TmsApi.Setup("http://127.0.0.1:9", "nobody", "none");
            Assert.True(TmsApi.LoadConfig(file, out message), message);
            Assert.Equal("Torlato", TmsApi.CM);
            Assert.Equal("http://127.0.0.1:8090/Tester.WebService/WebService.asmx", TmsApi.CM_SHOPFLOW_URL);
            Assert.Equal("200-0001", TmsApi.PRODUCT_PARTNUMBER);
            Assert.Equal("B", TmsApi.PRODUCT_REVISION);
            Assert.Equal("ICT", TmsApi.PROCESS);
            Assert.Equal("ICT-2", TmsApi.CM_PROCESS);
            Assert.Equal("Torlato-ALP-MBICT01", TmsApi.STATION);
            Assert.Equal("MBICT01", TmsApi.FIXTURE);
            Assert.Equal("L7", TmsApi.LINE);
            Assert.True(TmsApi.LOOKUP);
            Assert.True(TmsApi.AUTO_ASSEMBLY);
            // The form's box for this is left untouched, and the loaded value must come out false.
            Assert.False(TmsApi.AUTO_CREATE_PRODUCT);

            // The server, user and password of the preset replace those set before.
            Assert.True(TmsApi.Login(out message), message);
        }

        [Fact]
        public void LoadConfigReportsAMissingOrBrokenFile()
        {
            string missing = Path.Combine(standIns.Temp, "none.cfg");
            // A missing path fails with a message that ends in the full path, checked word for
            // word on the next line.
            Assert.False(TmsApi.LoadConfig(missing, out message));
            Assert.Equal("Config file not exist: " + missing, message);

            // A known good config is loaded first, so the check after the broken load can tell
            // that the earlier CM survived.
            string good = standIns.LoadConfig(Cm: "Torlato");
            string broken = Path.Combine(standIns.Temp, "broken.cfg");
            // JSON cut off after a key with no value, so parsing has to fail.
            File.WriteAllText(broken, "{\"tms_url\": ");
            Assert.False(TmsApi.LoadConfig(broken, out message));
            Assert.NotEmpty(message);
            Assert.Equal("Torlato", TmsApi.CM);

            // The failed load closed the file: fixed, it is written and loads again.
            File.WriteAllText(broken, File.ReadAllText(good).Replace("\"cm\":\"Torlato\"", "\"cm\":\"Merry\""));
            // The repaired file is the good config with only the cm value swapped, so a successful
            // reload shows up as the new CM.
            Assert.True(TmsApi.LoadConfig(broken, out message), message);
            Assert.Equal("Merry", TmsApi.CM);
        }
    }
}
