/*
 * Edits a JSON station configuration through a form. LoadConfigFile reads a file into a TmsConfig,
 * and UpdateUI copies it into the controls; SaveConfigFile reads the controls back into a
 * TmsConfig and writes it out. ConfigFile is shared state: a load or a Save As sets it, and Save
 * reuses it. Opening the second tab logs in to the TMS server and fills the product and process
 * lists once. Choosing a product then fills the part names, and choosing a part name fills the
 * part numbers and revisions. Those later queries do no Setup or Login of their own and use the
 * session made when the tab was opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TMS.Client.API;
using Microsoft.Win32;

namespace TMS.Configure.Utility
{
    public partial class ConfigureUI : Form
    {
        /// <summary>
        /// Server profiles shown in CMNameList. DiscoverBtn_Click and CMChange also read them, so
        /// InitServerList must run before either.
        /// </summary>
        IList<ServerConfiguration> ServerConfigurations;

        /// <summary>
        /// Plugin config paths for the two TestStand installs. Startup loading and the Load Plugin
        /// Config button both check these paths.
        /// </summary>
        readonly string Ts2016PluginConfigFile = @"C:\Users\Public\Documents\National Instruments\TestStand 2016 (32-bit)\Components\Models\ModelPlugins\tms.cfg";
        readonly string Ts2018PluginConfigFile = @"C:\Users\Public\Documents\National Instruments\TestStand 2018 (32-bit)\Components\Models\ModelPlugins\tms.cfg";

        /// <summary>
        /// Engine config files whose StationID ChangeTestStandStationName rewrites; the rename
        /// button does nothing unless one of them exists.
        /// </summary>
        readonly string Ts2016EngineConfigFile = @"C:\ProgramData\National Instruments\TestStand 2016 (32-bit)\Cfg\GeneralEngine.cfg";
        readonly string Ts2018EngineConfigFile = @"C:\ProgramData\National Instruments\TestStand 2018 (32-bit)\Cfg\GeneralEngine.cfg";

        /// <summary>
        /// Target of Save. An empty value makes Save ask for a path first; a load or Save As
        /// replaces it.
        /// </summary>
        string ConfigFile = string.Empty;
        /// <summary>
        /// Receives the out message of the most recent TmsApi call.
        /// </summary>
        string Message = string.Empty;
        /// <summary>
        /// Product-name abbreviations, built on first use by GetShortProductName.
        /// </summary>
        Dictionary<string, string> ShortProductName;

        public ConfigureUI()
        {
            // The server list is filled before a config file is loaded, so the CM name taken from
            // the file can land on an entry that is already in the list.
            InitializeComponent();
            InitServerList();
            LoadConfigFileFromDefaultLocation();
        }

        void InitServerList()
        {
            //Initial Server Configuration List
            CMNameList.SelectedItem = null;
            // The combo holds the ServerConfiguration objects themselves, so handlers cast
            // SelectedItem back to read the profile fields.
            ServerConfigurations = ServerConfiguration.LoadDefaultServerConfiguration();
            CMNameList.Items.Clear();
            foreach (ServerConfiguration serverConfiguration in ServerConfigurations)
            {
                CMNameList.Items.Add(serverConfiguration);
            }
        }

        void LoadConfigFileFromDefaultLocation()
        {
            // If both TestStand plugin files exist, both load in turn and the 2018 file wins,
            // because UpdateUI overwrites every field.
            if (File.Exists(Ts2016PluginConfigFile) || File.Exists(Ts2018PluginConfigFile))
            {
                if (File.Exists(Ts2016PluginConfigFile))
                {
                    LoadConfigFile(Ts2016PluginConfigFile);
                }

                if (File.Exists(Ts2018PluginConfigFile))
                {
                    LoadConfigFile(Ts2018PluginConfigFile);
                }
            }
            else
            {
                // With no plugin file, tms.cfg is looked up first in the folder above the
                // executable, then beside it. If neither exists, the form starts empty with
                // ConfigFile unset.
                string TmsConfigFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string TmsConfigFile = Path.Combine(TmsConfigFolder, @"..\tms.cfg");

                if (File.Exists(TmsConfigFile))
                {
                    LoadConfigFile(TmsConfigFile);
                }
                else
                {
                    TmsConfigFile = Path.Combine(TmsConfigFolder, "tms.cfg");
                    if (File.Exists(TmsConfigFile))
                    {
                        LoadConfigFile(TmsConfigFile);
                    }
                }
            }
        }

        public void CMChange(string CM)
        {
            // Copies the server fields from the profile whose cm matches exactly, case included.
            // If two profiles share a name, the later one wins because the loop does not stop.
            foreach (ServerConfiguration serverConfiguration in ServerConfigurations)
            {
                if (CM.Equals(serverConfiguration.cm))
                {
                    CMShopflow.Text = serverConfiguration.cm_shopflow_url;
                    TMSServerURL.Text = serverConfiguration.tms_url;
                    TMSUser.Text = serverConfiguration.tms_user;
                    TMSPassword.Text = serverConfiguration.tms_password;
                }
            }
        }

        private void CMNameList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CMNameList.SelectedItem != null)
            {
                // SelectedItem is null while the list is being cleared or has no selection. The
                // check stops the cast from running on null.
                CMChange(((ServerConfiguration)CMNameList.SelectedItem).cm);
            }
        }

        private void DiscoverBtn_Click(object sender, EventArgs e)
        {
            string TmsVersion = string.Empty;
            Cursor.Current = Cursors.WaitCursor;

            // Tries profiles in list order and stops at the first one that both answers a ping and
            // returns a TMS version. Selecting it fires CMNameList_SelectedIndexChanged, which
            // fills the server fields. TmsApi stays set up for the last URL tried.
            foreach (ServerConfiguration serverConfiguration in ServerConfigurations)
            {
                if (Ping(serverConfiguration.tms_url))
                {
                    TmsApi.Setup(serverConfiguration.tms_url);
                    if (TmsApi.GetTmsVersion(out TmsVersion, out Message))
                    {
                        CMNameList.SelectedItem = serverConfiguration;
                        break;
                    }
                }
            }
            Cursor.Current = Cursors.Default;

            // The message shows only when the combo still displays no CM name.
            if (string.IsNullOrEmpty(CMNameList.Text))
            {
                MessageBox.Show("No TMS server found!!!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void ConfigTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // Index 1 is the "Product & Station" tab. Nothing is fetched until a CM is named.
            if (ConfigTab.SelectedIndex == 1 && !string.IsNullOrEmpty(CMNameList.Text))
            {
                // Fetches only while the product list is empty, so the lists load once per
                // session. A failed login leaves them empty, and the next visit to the tab tries
                // again.
                if (ProductNameList.Items.Count == 0)
                {
                    TmsApi.Setup(TMSServerURL.Text);
                    if (TmsApi.Login(TMSUser.Text, TMSPassword.Text))
                    {
                        string[] ProductNames = null;
                        string[] Processes = null;

                        if (TmsApi.GetAllProductName(out ProductNames, out Message))
                        {
                            ProductNameList.Items.Clear();
                            ProductNameList.Items.AddRange(ProductNames);
                        }

                        if (TmsApi.GetAllProcesses(out Processes, out Message))
                        {
                            ProcessList.Items.Clear();
                            ProcessList.Items.AddRange(Processes);
                        }
                    }
                }
            }
            Cursor.Current = Cursors.Default;
        }

        bool Ping(string Url)
        {
            string host = Url.Replace("http://", string.Empty).Replace("HTTP://", string.Empty).Split('/')[0].Split(':')[0];
            Ping pingSender = new Ping();
            PingOptions options = new PingOptions();
            options.DontFragment = true;
            // A 32-byte payload with a 1000 ms timeout keeps discovery short for each profile that
            // does not answer.
            string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            byte[] buffer = Encoding.ASCII.GetBytes(data);
            int timeout = 1000;
            try
            {
                PingReply reply = pingSender.Send(host, timeout, buffer, options);
                return (reply.Status == IPStatus.Success);
            }
            catch (Exception)
            {
                // A host name that can't be resolved counts as a server that does not answer.
                return false;
            }
        }

        private void ProductNameList_SelectedIndexChanged(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            string[] PartNames = null;
            // Clears every list below the product first, so part names, numbers and revisions from
            // an earlier product never stay on screen after a new choice or a failed query.
            PartNameList.Items.Clear();
            PartNumberList.Items.Clear();
            RevisionList.Items.Clear();

            if (ProductNameList.SelectedIndex >= 0)
            {
                if (TmsApi.GetAllPartName(ProductNameList.Text, out PartNames, out Message))
                {
                    PartNameList.Items.AddRange(PartNames);
                }
            }
            Cursor.Current = Cursors.Default;
        }

        private void PartNameList_SelectedIndexChanged(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            string[] PartNumbers = null;
            string[] Revisions = null;
            PartNumberList.Items.Clear();
            RevisionList.Items.Clear();

            if (PartNameList.SelectedIndex >= 0)
            {
                // Both queries use the Text of the product and part name combos. Being
                // DropDownList, those combos show exactly the item chosen from the server's data.
                if (TmsApi.GetAllPartNumberByProductNameAndPartName(ProductNameList.Text, PartNameList.Text, out PartNumbers, out Message))
                {
                    PartNumberList.Items.AddRange(PartNumbers);

                    // Preselects the first part number and revision. These combos are editable, so
                    // the user can still type a value the server did not list.
                    if (PartNumberList.Items.Count > 0)
                    {
                        PartNumberList.SelectedIndex = 0;
                    }
                }
            }
            if (PartNameList.SelectedIndex >= 0)
            {
                if (TmsApi.GetAllRevisionByProductNameAndPartName(ProductNameList.Text, PartNameList.Text, out Revisions, out Message))
                {
                    RevisionList.Items.AddRange(Revisions);

                    if (RevisionList.Items.Count > 0)
                    {
                        RevisionList.SelectedIndex = 0;
                    }
                }
            }
            Cursor.Current = Cursors.Default;
        }

        private void ChangePCNameBtn_Click(object sender, EventArgs e)
        {
            // Nothing happens, with no message, when the station name is empty or no TestStand
            // engine config exists.
            if (!string.IsNullOrEmpty(StationName.Text))
            {
                if (File.Exists(Ts2016EngineConfigFile) || File.Exists(Ts2018EngineConfigFile))
                {
                    if (MessageBox.Show($"Do you want change TestStand Station Id to: {StationName.Text}", "Change Computer Name", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        ChangeTestStandStationName(StationName.Text);
                    }
                }
            }
        }

        private void ProcessList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the chosen process into CMProcess as a default. The text box stays editable,
            // so the CM process can differ from the TMS process.
            if (ProcessList.SelectedIndex >= 0)
            {
                CMProcess.Text = ProcessList.Text;
            }
        }

        private void CloseBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void LoadPluginCfgBtn_Click(object sender, EventArgs e)
        {
            // Uses the same rule as startup: if both files exist, the 2018 file loads last and
            // sets the form.
            if (File.Exists(Ts2016PluginConfigFile) || File.Exists(Ts2018PluginConfigFile))
            {
                if (File.Exists(Ts2016PluginConfigFile))
                {
                    LoadConfigFile(Ts2016PluginConfigFile);
                }

                if (File.Exists(Ts2018PluginConfigFile))
                {
                    LoadConfigFile(Ts2018PluginConfigFile);
                }
            }
            else
            {
                MessageBox.Show("TMS TestStand configuration file not found!!", "File Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void LoadCfgBtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog OpenFile = new OpenFileDialog();
            OpenFile.DefaultExt = "cfg";
            OpenFile.FileName = "tms.cfg";
            OpenFile.Filter = @"TMS Config File (*.cfg)|*.cfg|All files (*.*)|*.*";
            // With CheckFileExists set, the dialog only returns a path that exists; LoadConfigFile
            // still throws if the file is removed before it opens.
            OpenFile.CheckFileExists = true;

            if (OpenFile.ShowDialog() == DialogResult.OK)
            {
                LoadConfigFile(OpenFile.FileName);
            }
        }

        private void SaveCfgBtn_Click(object sender, EventArgs e)
        {
            // The first Save without a known file asks for a path. Cancelling leaves ConfigFile
            // empty, so the check below skips writing.
            if (string.IsNullOrEmpty(ConfigFile))
            {
                SaveFileDialog SaveFile = new SaveFileDialog();
                SaveFile.DefaultExt = "cfg";
                SaveFile.Filter = "TMS Config File (*.cfg)|*.cfg";
                SaveFile.FileName = "tms.cfg";

                if (SaveFile.ShowDialog() == DialogResult.OK)
                {
                    ConfigFile = SaveFile.FileName;
                }
            }

            if (!string.IsNullOrEmpty(ConfigFile))
            {
                SaveConfigFile(ConfigFile);
                FileLocation.Text = ConfigFile;
            }
        }

        private void SaveAsBtn_Click(object sender, EventArgs e)
        {
            SaveFileDialog SaveFile = new SaveFileDialog();
            SaveFile.DefaultExt = "cfg";
            SaveFile.Filter = "TMS Config File (*.cfg)|*.cfg";
            SaveFile.FileName = "tms.cfg";
            SaveFile.Title = "Save As";

            // Save As always asks, and on OK it makes the new path the target for later plain
            // Saves.
            if (SaveFile.ShowDialog() == DialogResult.OK)
            {
                ConfigFile = SaveFile.FileName;
                if (!string.IsNullOrEmpty(ConfigFile))
                {
                    SaveConfigFile(ConfigFile);
                    FileLocation.Text = ConfigFile;
                }
            }
        }

        void UpdateUI(TmsConfig Config, string FileName)
        {
            if (Config != null)
            {
                // The CM name is assigned before the server fields. If this assignment selects a
                // list entry, the selection handler fills the fields from that server profile, and
                // the assignments that follow put the file's own values back.
                CMNameList.Text = Config.cm;
                CMShopflow.Text = Config.cm_shopflow_url;
                TMSServerURL.Text = Config.tms_url;
                TMSUser.Text = Config.tms_user;
                TMSPassword.Text = Config.tms_password;

                // Only part number and revision are restored, as text. The product and part name
                // combos keep their current state, because TmsConfig carries no field for them.
                PartNumberList.Text = Config.product_partnumber;
                RevisionList.Text = Config.product_revision;

                ProcessList.Text = Config.test_process;
                CMProcess.Text = Config.cm_process;
                StationName.Text = Config.station;
                FixtureName.Text = Config.fixture;
                ProductionLine.Text = Config.line;

                AutoCreateProduct.Checked = Config.auto_create_product;
                SNLookup.Checked = Config.lookup;
                AutoAssembly.Checked = Config.auto_assembly;

                FileLocation.Text = FileName;
                // Remembers the loaded file so a later Save writes back to the same path.
                ConfigFile = FileName;
            }
        }


        /// <summary>
        /// Every value comes from control Text or Checked state. A combo whose text was typed, or
        /// never filled, is saved exactly as shown, including empty strings.
        /// </summary>
        public void SaveConfigFile(string FileName)
        {
            TmsConfig Config = new TmsConfig();
            Config.cm = CMNameList.Text;
            Config.cm_shopflow_url = CMShopflow.Text;
            Config.tms_url = TMSServerURL.Text;
            Config.tms_user = TMSUser.Text;
            Config.tms_password = TMSPassword.Text;

            Config.product_partnumber = PartNumberList.Text;
            Config.product_revision = RevisionList.Text;
            Config.test_process = ProcessList.Text;
            Config.cm_process = CMProcess.Text;
            Config.station = StationName.Text;
            Config.fixture = FixtureName.Text;
            Config.line = ProductionLine.Text;

            Config.auto_create_product = AutoCreateProduct.Checked;
            Config.lookup = SNLookup.Checked;
            Config.auto_assembly = AutoAssembly.Checked;

            byte[] JsonStringBytes = null;
            string JsonString;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                DataContractJsonSerializer WriteobjSerializer = new DataContractJsonSerializer(typeof(TmsConfig));
                // The writer does not own the stream, and its fourth argument turns on indented
                // output. Disposing the writer flushes it, which is why ToArray comes after the
                // using block.
                using (XmlDictionaryWriter jsonWriter = JsonReaderWriterFactory.CreateJsonWriter(memoryStream, Encoding.UTF8, false, true))
                {
                    WriteobjSerializer.WriteObject(jsonWriter, Config);
                }

                JsonStringBytes = memoryStream.ToArray();
                memoryStream.Close();
            }
            JsonString = Encoding.UTF8.GetString(JsonStringBytes, 0, JsonStringBytes.Length);
            JsonString = JsonString.Replace(@"\/", "/");

            // Deleting first and then appending replaces the file's whole contents. Without the
            // delete, the JSON would be added after the old text.
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }
            File.AppendAllText(FileName, JsonString);
        }

        /// <summary>
        /// FileMode.Open throws when the file is missing, and malformed JSON makes ReadObject
        /// throw. Neither is caught here, so a bad file stops startup or the button handler.
        /// Members absent from the JSON keep their default values.
        /// </summary>
        void LoadConfigFile(string FileName)
        {
            TmsConfig Config = new TmsConfig();
            using (FileStream fileStream = new FileStream(FileName, FileMode.Open))
            {
                DataContractJsonSerializer ReadobjSerializer = new DataContractJsonSerializer(typeof(TmsConfig));
                Config = (TmsConfig)ReadobjSerializer.ReadObject(fileStream);
            }

            UpdateUI(Config, FileName);
        }

        private void GenStationNameBtn_Click(object sender, EventArgs e)
        {
            // Needs product, part name and process. The CM name is not checked, so an empty CM
            // gives a name starting with "-".
            if (!string.IsNullOrEmpty(ProductNameList.Text) && !string.IsNullOrEmpty(PartNameList.Text) && !string.IsNullOrEmpty(ProcessList.Text))
            {
                // For CM "CMX", product "ALPINE", process "FT": part "UNIT" gives "CMX-ALP-FT01",
                // and part "PCBA" gives "CMX-ALP-PCBAFT01". The part name is left out only for the
                // unit.
                if (PartNameList.Text.Equals("UNIT", StringComparison.CurrentCultureIgnoreCase))
                {
                    StationName.Text = $"{CMNameList.Text}-{GetShortProductName(ProductNameList.Text)}-{ProcessList.Text}01";
                }
                else
                {
                    StationName.Text = $"{CMNameList.Text}-{GetShortProductName(ProductNameList.Text)}-{PartNameList.Text}{ProcessList.Text}01";
                }                
            }
            else
            {
                MessageBox.Show("Please make sure ProductName, PartName and Process setting correct before generate station name!!", "WARNING", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void GenFixtureNameBtn_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(ProductNameList.Text) && !string.IsNullOrEmpty(PartNameList.Text) && !string.IsNullOrEmpty(ProcessList.Text))
            {
                // Fixture names follow the station rule without the CM and product. Process "FT"
                // gives "FT01" for a "UNIT" part and "PCBAFT01" for part "PCBA".
                if (PartNameList.Text.Equals("UNIT", StringComparison.CurrentCultureIgnoreCase))
                {
                    FixtureName.Text = $"{ProcessList.Text}01";
                }
                else
                {
                    FixtureName.Text = $"{PartNameList.Text}{ProcessList.Text}01";
                }               
            }
            else
            {
                MessageBox.Show("Please make sure process setting correct before generate station name!!", "WARNING", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Builds the map on the first call, then reuses it. The lookup is case-sensitive, so
        /// "ALPINE" gives "ALP", while "Alpine" or any unknown name comes back unchanged.
        /// </summary>
        string GetShortProductName(string ProductName)
        {
            if (ShortProductName == null)
            {
                ShortProductName = new Dictionary<string, string>();
                ShortProductName.Add("TUPELO", "TUP");
                ShortProductName.Add("ALPINE", "ALP");
                ShortProductName.Add("APOLLO", "APO");
                ShortProductName.Add("NEPTUNE", "NEP");
                ShortProductName.Add("HIDEOUT", "HID");
                ShortProductName.Add("MARQUEE", "MAQ");
                ShortProductName.Add("LARGO", "LGO");
                ShortProductName.Add("DOMINO", "DOM");
                ShortProductName.Add("TRIDENT", "TRD");
                ShortProductName.Add("CHAPLIN", "CHP");
                ShortProductName.Add("PLAYBAR", "BAR");
                ShortProductName.Add("SUB", "SUB");
                ShortProductName.Add("AMADEUS", "AMD");
            }
            if (ShortProductName.ContainsKey(ProductName))
            {
                return ShortProductName[ProductName];
            }
            else
                return ProductName;
        }

        /// <summary>
        /// Writes the name to the active and pending computer-name keys and to the TCP/IP host name
        /// values under HKLM. This needs administrator rights, and CreateSubKey opens each key or
        /// creates it if absent.
        /// </summary>
        void ChangeComputerName(string Name)
        {
            RegistryKey localMachineHive = Registry.LocalMachine;
            string ActiveComputerName = @"SYSTEM\CurrentControlSet\Control\ComputerName\ActiveComputerName";
            RegistryKey ActiveComputerNameRegKey = localMachineHive.CreateSubKey(ActiveComputerName);
            ActiveComputerNameRegKey.SetValue("ComputerName", Name);
            ActiveComputerNameRegKey.Close();

            string ComputerName = @"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName";
            RegistryKey ComputerNameRegKey = localMachineHive.CreateSubKey(ComputerName);
            ComputerNameRegKey.SetValue("ComputerName", Name);
            ComputerNameRegKey.Close();

            string tcpipParams = @"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\";
            RegistryKey tcpipParamsRegKey = localMachineHive.CreateSubKey(tcpipParams);
            tcpipParamsRegKey.SetValue("Hostname", Name);
            tcpipParamsRegKey.SetValue("NV Hostname", Name);
            tcpipParamsRegKey.Close();
        }

        void ChangeTestStandStationName(string Name)
        {
            // Updates every engine config that exists, so both TestStand installs get the same
            // station ID.
            if (File.Exists(Ts2016EngineConfigFile))
            {
                ChangeTestStandStationName(Ts2016EngineConfigFile, Name);
            }

            if (File.Exists(Ts2018EngineConfigFile))
            {
                ChangeTestStandStationName(Ts2018EngineConfigFile, Name);
            }
        }

        void ChangeTestStandStationName(string File, string Name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(File);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // Binds the namespace of the document's last child to a prefix, because XPath cannot
            // match names in a default namespace without one.
            nsmgr.AddNamespace("tsns", doc.LastChild.NamespaceURI);
            XmlNode StationID = doc.SelectSingleNode("//tsns:StationID/tsns:value", nsmgr);
            // If no StationID value node is found, the file is left unchanged and not saved.
            if (StationID != null)
            {
                StationID.InnerText = Name;
                doc.Save(File);
            }
        }
    }
}
