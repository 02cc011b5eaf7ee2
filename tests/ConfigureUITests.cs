/*
 * Drives the configuration form through FormDriver and checks what it shows and writes. It covers
 * the preset list and start-up config, picking a preset, server discovery and the product tab's
 * server-filled lists. It also covers generated station and fixture names, the engine config's
 * station ID, and saving then reloading. Each test starts with TmsApi reset and the login
 * forgotten. Dispose deletes the three config paths the form reads or writes, so a file from one
 * test does not reach the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TMS.Client.API;
using TMS.Configure.Utility;
using Xunit;

namespace TMS.Tests
{
    /// <summary>
    /// The utility's form against the TMS server stand-in on port 80, where the presets point.
    /// The form's fixed Windows paths are plain file names in the current folder here.
    /// </summary>
    [Collection("Stand-ins")]
    public class ConfigureUITests : IDisposable
    {
        /// <summary>
        /// tms.cfg next to the utility's assembly; when present at start, the form loads it and
        /// shows this path in FileLocation.
        /// </summary>
        static readonly string BesideExe = Path.Combine(Path.GetDirectoryName(typeof(ConfigureUI).Assembly.Location), "tms.cfg");
        /// <summary>
        /// Config path the form shows in FileLocation and loads when the file exists before the
        /// form opens.
        /// </summary>
        const string PluginConfig =
            @"C:\Users\Public\Documents\National Instruments\TestStand 2016 (32-bit)\Components\Models\ModelPlugins\tms.cfg";
        /// <summary>
        /// Engine config whose StationID value ChangeTestStandStationName rewrites.
        /// </summary>
        const string EngineConfig =
            @"C:\ProgramData\National Instruments\TestStand 2016 (32-bit)\Cfg\GeneralEngine.cfg";

        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// </summary>
        public ConfigureUITests(StandIns StandIns)
        {
            // As a new process: no server, user or token yet.
            TmsApi.Setup(null, null, null);
            StandIns.ForgetLogin();
        }

        public void Dispose()
        {
            // Removes every path the tests may write, whether or not this test wrote it.
            foreach (string file in new[] { BesideExe, PluginConfig, EngineConfig })
                File.Delete(file);
        }

        static void WriteConfig(string File, string Cm, string Station)
        {
            // Built by concatenation: Cm and Station go in unescaped, so they must not hold quotes
            // or backslashes. The empty shop-flow URL, process FCT and auto_create_product true
            // are what the start-up test expects to see loaded.
            System.IO.File.WriteAllText(File, "{\"tms_url\":\"http://127.0.0.1\",\"tms_user\":\"operator\",\"tms_password\":\"op1234\",\"cm\":\"" + Cm +
                "\",\"cm_shopflow_url\":\"\",\"station\":\"" + Station + "\",\"test_process\":\"FCT\",\"auto_create_product\":true}");
        }

        static FormDriver OpenProductTab()
        {
            // Opens the form, picks the first preset and switches to the second tab.
            FormDriver ui = new FormDriver();
            ui.List("CMNameList").SelectedIndex = 0;
            ui.Get<TabControl>("ConfigTab").SelectedIndex = 1;
            // Lets the tab change run its handlers, so the lists the tests read are filled before
            // the driver is returned.
            Application.DoEvents();
            return ui;
        }

        [Fact]
        public void StartListsThePresetsAndLoadsTmsCfgBesideTheExecutable()
        {
            WriteConfig(BesideExe, "Torlato", "ST-BESIDE");
            using (FormDriver ui = new FormDriver())
            {
                // Presets keep this fixed order, so index 0, 1 and 2 in the other tests mean these
                // entries.
                Assert.Equal(new[] { "Merry", "Torlato", "LANLALOR" }, ui.List("CMNameList").Items.Cast<object>().Select(i => i.ToString()));
                Assert.Equal("Torlato", ui.Text("CMNameList"));
                Assert.Equal("ST-BESIDE", ui.Text("StationName"));
                Assert.Equal("FCT", ui.Text("ProcessList"));
                Assert.True(ui.Get<CheckBox>("AutoCreateProduct").Checked);
                // FileLocation names the file that was loaded, here the one beside the executable.
                Assert.Equal(BesideExe, ui.Text("FileLocation"));
            }
        }

        [Fact]
        public void PickingAPresetFillsTheServerFields()
        {
            using (FormDriver ui = new FormDriver())
            {
                // Picking index 1 fills all four server fields from that preset.
                ui.List("CMNameList").SelectedIndex = 1;
                Assert.Equal("http://127.0.0.1:8090/Tester.WebService/WebService.asmx", ui.Text("CMShopflow"));
                Assert.Equal("http://127.0.0.1", ui.Text("TMSServerURL"));
                Assert.Equal("operator", ui.Text("TMSUser"));
                Assert.Equal("op1234", ui.Text("TMSPassword"));
            }
        }

        [Fact]
        public void DiscoverPicksThePresetWhoseServerAnswers()
        {
            using (FormDriver ui = new FormDriver())
            {
                // Discover settles on the first preset, and CMShopflow then shows host and port
                // only, without scheme or path.
                ui.Click("DiscoverBtn");
                Assert.Equal(0, ui.List("CMNameList").SelectedIndex);
                Assert.Equal("http://127.0.0.1", ui.Text("TMSServerURL"));
                Assert.Equal("127.0.0.1:8090", ui.Text("CMShopflow"));
            }
        }

        [Fact]
        public void DiscoverGoesPastAnUnknownHostAndPingsAServerWithAPort()
        {
            using (FormDriver ui = new FormDriver())
            {
                ComboBox presets = ui.List("CMNameList");
                // The preset item's type is not visible here, so reflection rewrites its tms_url
                // in place. A host under .invalid never resolves, which forces Discover on to the
                // next preset.
                System.Reflection.PropertyInfo url = presets.Items[0].GetType().GetProperty("tms_url");
                url.SetValue(presets.Items[0], "http://no-such-host.invalid");
                // The explicit port checks that Discover reaches a server given with a port in its
                // URL.
                url.SetValue(presets.Items[1], "http://127.0.0.1:80");
                ui.Click("DiscoverBtn");
                Assert.Equal(1, presets.SelectedIndex);
                Assert.Equal("http://127.0.0.1:80", ui.Text("TMSServerURL"));
            }
        }

        [Fact]
        public void ProductTabFillsItsListsFromTheServer()
        {
            using (FormDriver ui = OpenProductTab())
            {
                // Both lists come from the server and keep its order.
                Assert.Equal(new object[] { "ALPINE", "TUPELO" }, ui.List("ProductNameList").Items.Cast<object>());
                Assert.Equal(new object[] { "ICT", "FCT", "RF", "FINAL", "PACK" }, ui.List("ProcessList").Items.Cast<object>());

                ui.List("ProductNameList").SelectedItem = "ALPINE";
                // Each pick refills the list below it.
                Assert.Equal(new object[] { "UNIT", "MB" }, ui.List("PartNameList").Items.Cast<object>());
                ui.List("PartNameList").SelectedItem = "MB";
                // Here the first entry also becomes the list's text, as the next lines check for
                // part number and revision.
                Assert.Equal(new object[] { "200-0001", "200-0002" }, ui.List("PartNumberList").Items.Cast<object>());
                Assert.Equal("200-0001", ui.Text("PartNumberList"));
                Assert.Equal(new object[] { "B", "A" }, ui.List("RevisionList").Items.Cast<object>());
                Assert.Equal("B", ui.Text("RevisionList"));

                ui.List("ProcessList").SelectedItem = "RF";
                // Choosing a process copies it into CMProcess.
                Assert.Equal("RF", ui.Text("CMProcess"));
            }
        }

        [Fact]
        public void StationAndFixtureNamesFollowProductPartAndProcess()
        {
            using (FormDriver ui = OpenProductTab())
            {
                ui.List("ProductNameList").SelectedItem = "ALPINE";
                ui.List("PartNameList").SelectedItem = "MB";
                ui.List("ProcessList").SelectedItem = "FCT";
                ui.Click("GenStationNameBtn");
                ui.Click("GenFixtureNameBtn");
                // Station name is CM, first three letters of the product, then part, process and
                // 01. Worked: ALPINE, MB, FCT gives ALP and MBFCT01. The fixture name is that last
                // piece alone.
                Assert.Equal("Merry-ALP-MBFCT01", ui.Text("StationName"));
                Assert.Equal("MBFCT01", ui.Text("FixtureName"));

                ui.List("PartNameList").SelectedItem = "UNIT";
                ui.Click("GenStationNameBtn");
                ui.Click("GenFixtureNameBtn");
                // With part UNIT the part is left out of both names, giving ALP and FCT01.
                Assert.Equal("Merry-ALP-FCT01", ui.Text("StationName"));
                Assert.Equal("FCT01", ui.Text("FixtureName"));
            }
        }

        [Fact]
        public void StationIdIsWrittenToTheEngineConfig()
        {
            // A minimal engine config in a namespace, which is why the lookup below matches on
            // LocalName.
            File.WriteAllText(EngineConfig, "<?xml version=\"1.0\"?><Config xmlns=\"urn:teststand-config\"><Station><StationID><value>OLD</value></StationID></Station></Config>");
            using (FormDriver ui = new FormDriver())
                ui.Call("ChangeTestStandStationName", "Merry-ALP-FCT01");
            Assert.Equal("Merry-ALP-FCT01", System.Xml.Linq.XDocument.Load(EngineConfig).Root.Descendants().Single(e => e.Name.LocalName == "value").Value);
        }

        [Fact]
        public void SaveWritesTheLoadedFileAndLoadReadsItBack()
        {
            WriteConfig(PluginConfig, "Merry", "ST-PLUGIN");
            using (FormDriver ui = new FormDriver())
            {
                Assert.Equal(PluginConfig, ui.Text("FileLocation"));
                ui.Get<TextBox>("StationName").Text = "ST-SAVED";
                ui.Get<CheckBox>("SNLookup").Checked = true;
                // Saves to the file named in FileLocation, which is the plugin config loaded at
                // start.
                ui.Click("SaveCfgBtn");

                // Changed after saving, so only a reload from the file can bring back ST-SAVED.
                ui.Get<TextBox>("StationName").Text = "ST-UNSAVED";
                ui.Click("LoadPluginCfgBtn");
                Assert.Equal("ST-SAVED", ui.Text("StationName"));
                Assert.True(ui.Get<CheckBox>("SNLookup").Checked);
                // The reload also restores the preset choice from the file's cm value.
                Assert.Equal("Merry", ui.Text("CMNameList"));

                ui.Click("CloseBtn");
                // After CloseBtn the form is no longer visible; Dispose still runs at the end of
                // the using block.
                Assert.False(ui.Form.Visible);
            }
        }
    }
}
