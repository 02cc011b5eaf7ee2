namespace TMS.Configure.Utility
{
    partial class ConfigureUI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.TMSUser = new System.Windows.Forms.TextBox();
            this.TMSServerURL = new System.Windows.Forms.TextBox();
            this.TMSPassword = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.DiscoverBtn = new System.Windows.Forms.Button();
            this.CMNameList = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.CMShopflow = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.CMProcess = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.GenFixtureNameBtn = new System.Windows.Forms.Button();
            this.ChangePCNameBtn = new System.Windows.Forms.Button();
            this.GenStationNameBtn = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.FixtureName = new System.Windows.Forms.TextBox();
            this.StationName = new System.Windows.Forms.TextBox();
            this.ProductionLine = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.RevisionList = new System.Windows.Forms.ComboBox();
            this.PartNameList = new System.Windows.Forms.ComboBox();
            this.ProductNameList = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.PartNumberList = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.AutoAssembly = new System.Windows.Forms.CheckBox();
            this.SNLookup = new System.Windows.Forms.CheckBox();
            this.AutoCreateProduct = new System.Windows.Forms.CheckBox();
            this.SaveCfgBtn = new System.Windows.Forms.Button();
            this.CloseBtn = new System.Windows.Forms.Button();
            this.ConfigTab = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.ProcessList = new System.Windows.Forms.ComboBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.LoadPluginCfgBtn = new System.Windows.Forms.Button();
            this.LoadCfgBtn = new System.Windows.Forms.Button();
            this.FileLocation = new System.Windows.Forms.TextBox();
            this.SaveAsBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.ConfigTab.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.TMSUser);
            this.groupBox1.Controls.Add(this.TMSServerURL);
            this.groupBox1.Controls.Add(this.TMSPassword);
            this.groupBox1.Location = new System.Drawing.Point(10, 107);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(529, 85);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "TMS Server";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(272, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Password:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(28, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "User:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(28, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "URL:";
            // 
            // TMSUser
            // 
            this.TMSUser.Location = new System.Drawing.Point(66, 53);
            this.TMSUser.Name = "TMSUser";
            this.TMSUser.Size = new System.Drawing.Size(188, 20);
            this.TMSUser.TabIndex = 0;
            // 
            // TMSServerURL
            // 
            this.TMSServerURL.Location = new System.Drawing.Point(66, 21);
            this.TMSServerURL.Name = "TMSServerURL";
            this.TMSServerURL.Size = new System.Drawing.Size(454, 20);
            this.TMSServerURL.TabIndex = 0;
            // 
            // TMSPassword
            // 
            this.TMSPassword.Location = new System.Drawing.Point(334, 53);
            this.TMSPassword.Name = "TMSPassword";
            this.TMSPassword.PasswordChar = '*';
            this.TMSPassword.Size = new System.Drawing.Size(186, 20);
            this.TMSPassword.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.DiscoverBtn);
            this.groupBox2.Controls.Add(this.CMNameList);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.CMShopflow);
            this.groupBox2.Location = new System.Drawing.Point(10, 15);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(529, 82);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "CM";
            // 
            // DiscoverBtn
            // 
            this.DiscoverBtn.Location = new System.Drawing.Point(232, 19);
            this.DiscoverBtn.Name = "DiscoverBtn";
            this.DiscoverBtn.Size = new System.Drawing.Size(75, 23);
            this.DiscoverBtn.TabIndex = 0;
            this.DiscoverBtn.Text = "Discover";
            this.DiscoverBtn.UseVisualStyleBackColor = true;
            this.DiscoverBtn.Click += new System.EventHandler(this.DiscoverBtn_Click);
            // 
            // CMNameList
            // 
            this.CMNameList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CMNameList.FormattingEnabled = true;
            this.CMNameList.Location = new System.Drawing.Point(66, 20);
            this.CMNameList.Name = "CMNameList";
            this.CMNameList.Size = new System.Drawing.Size(160, 21);
            this.CMNameList.TabIndex = 1;
            this.CMNameList.SelectedIndexChanged += new System.EventHandler(this.CMNameList_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(57, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "CM Name:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 52);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(54, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "Shopflow:";
            // 
            // CMShopflow
            // 
            this.CMShopflow.Location = new System.Drawing.Point(66, 49);
            this.CMShopflow.Name = "CMShopflow";
            this.CMShopflow.Size = new System.Drawing.Size(454, 20);
            this.CMShopflow.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(273, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(67, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "CM Process:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // CMProcess
            // 
            this.CMProcess.Location = new System.Drawing.Point(346, 19);
            this.CMProcess.Name = "CMProcess";
            this.CMProcess.Size = new System.Drawing.Size(153, 20);
            this.CMProcess.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.GenFixtureNameBtn);
            this.groupBox3.Controls.Add(this.ChangePCNameBtn);
            this.groupBox3.Controls.Add(this.GenStationNameBtn);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.FixtureName);
            this.groupBox3.Controls.Add(this.StationName);
            this.groupBox3.Controls.Add(this.ProductionLine);
            this.groupBox3.Location = new System.Drawing.Point(6, 158);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(536, 107);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Test Station";
            // 
            // GenFixtureNameBtn
            // 
            this.GenFixtureNameBtn.Location = new System.Drawing.Point(482, 45);
            this.GenFixtureNameBtn.Name = "GenFixtureNameBtn";
            this.GenFixtureNameBtn.Size = new System.Drawing.Size(21, 20);
            this.GenFixtureNameBtn.TabIndex = 3;
            this.GenFixtureNameBtn.Text = "A";
            this.GenFixtureNameBtn.UseVisualStyleBackColor = true;
            this.GenFixtureNameBtn.Click += new System.EventHandler(this.GenFixtureNameBtn_Click);
            // 
            // ChangePCNameBtn
            // 
            this.ChangePCNameBtn.Location = new System.Drawing.Point(509, 19);
            this.ChangePCNameBtn.Name = "ChangePCNameBtn";
            this.ChangePCNameBtn.Size = new System.Drawing.Size(21, 20);
            this.ChangePCNameBtn.TabIndex = 2;
            this.ChangePCNameBtn.Text = "C";
            this.ChangePCNameBtn.UseVisualStyleBackColor = true;
            this.ChangePCNameBtn.Click += new System.EventHandler(this.ChangePCNameBtn_Click);
            // 
            // GenStationNameBtn
            // 
            this.GenStationNameBtn.Location = new System.Drawing.Point(482, 19);
            this.GenStationNameBtn.Name = "GenStationNameBtn";
            this.GenStationNameBtn.Size = new System.Drawing.Size(21, 20);
            this.GenStationNameBtn.TabIndex = 2;
            this.GenStationNameBtn.Text = "A";
            this.GenStationNameBtn.UseVisualStyleBackColor = true;
            this.GenStationNameBtn.Click += new System.EventHandler(this.GenStationNameBtn_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(41, 49);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(41, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "Fixture:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 23);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(74, 13);
            this.label8.TabIndex = 1;
            this.label8.Text = "Station Name:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(52, 76);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(30, 13);
            this.label9.TabIndex = 1;
            this.label9.Text = "Line:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FixtureName
            // 
            this.FixtureName.Location = new System.Drawing.Point(93, 45);
            this.FixtureName.Name = "FixtureName";
            this.FixtureName.Size = new System.Drawing.Size(383, 20);
            this.FixtureName.TabIndex = 0;
            // 
            // StationName
            // 
            this.StationName.Location = new System.Drawing.Point(93, 19);
            this.StationName.Name = "StationName";
            this.StationName.Size = new System.Drawing.Size(383, 20);
            this.StationName.TabIndex = 0;
            // 
            // ProductionLine
            // 
            this.ProductionLine.Location = new System.Drawing.Point(93, 72);
            this.ProductionLine.Name = "ProductionLine";
            this.ProductionLine.Size = new System.Drawing.Size(383, 20);
            this.ProductionLine.TabIndex = 0;
            this.ProductionLine.Text = "L1";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.RevisionList);
            this.groupBox4.Controls.Add(this.PartNameList);
            this.groupBox4.Controls.Add(this.ProductNameList);
            this.groupBox4.Controls.Add(this.label10);
            this.groupBox4.Controls.Add(this.PartNumberList);
            this.groupBox4.Controls.Add(this.label14);
            this.groupBox4.Controls.Add(this.label13);
            this.groupBox4.Controls.Add(this.label11);
            this.groupBox4.Location = new System.Drawing.Point(6, 13);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(536, 81);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Product";
            // 
            // RevisionList
            // 
            this.RevisionList.FormattingEnabled = true;
            this.RevisionList.Location = new System.Drawing.Point(346, 46);
            this.RevisionList.Name = "RevisionList";
            this.RevisionList.Size = new System.Drawing.Size(153, 21);
            this.RevisionList.TabIndex = 2;
            // 
            // PartNameList
            // 
            this.PartNameList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PartNameList.FormattingEnabled = true;
            this.PartNameList.Location = new System.Drawing.Point(346, 19);
            this.PartNameList.Name = "PartNameList";
            this.PartNameList.Size = new System.Drawing.Size(153, 21);
            this.PartNameList.TabIndex = 2;
            this.PartNameList.SelectedIndexChanged += new System.EventHandler(this.PartNameList_SelectedIndexChanged);
            // 
            // ProductNameList
            // 
            this.ProductNameList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ProductNameList.FormattingEnabled = true;
            this.ProductNameList.Location = new System.Drawing.Point(93, 19);
            this.ProductNameList.Name = "ProductNameList";
            this.ProductNameList.Size = new System.Drawing.Size(153, 21);
            this.ProductNameList.TabIndex = 2;
            this.ProductNameList.SelectedIndexChanged += new System.EventHandler(this.ProductNameList_SelectedIndexChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(289, 49);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(51, 13);
            this.label10.TabIndex = 1;
            this.label10.Text = "Revision:";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PartNumberList
            // 
            this.PartNumberList.FormattingEnabled = true;
            this.PartNumberList.Location = new System.Drawing.Point(93, 46);
            this.PartNumberList.Name = "PartNumberList";
            this.PartNumberList.Size = new System.Drawing.Size(153, 21);
            this.PartNumberList.TabIndex = 2;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(280, 22);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(60, 13);
            this.label14.TabIndex = 1;
            this.label14.Text = "Part Name:";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 24);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(78, 13);
            this.label13.TabIndex = 1;
            this.label13.Text = "Product Name:";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(15, 51);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(69, 13);
            this.label11.TabIndex = 1;
            this.label11.Text = "Part Number:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(34, 22);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(48, 13);
            this.label12.TabIndex = 1;
            this.label12.Text = "Process:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AutoAssembly
            // 
            this.AutoAssembly.AutoSize = true;
            this.AutoAssembly.Location = new System.Drawing.Point(11, 94);
            this.AutoAssembly.Name = "AutoAssembly";
            this.AutoAssembly.Size = new System.Drawing.Size(95, 17);
            this.AutoAssembly.TabIndex = 1;
            this.AutoAssembly.Text = "Auto Assembly";
            this.AutoAssembly.UseVisualStyleBackColor = true;
            // 
            // SNLookup
            // 
            this.SNLookup.AutoSize = true;
            this.SNLookup.Location = new System.Drawing.Point(11, 52);
            this.SNLookup.Name = "SNLookup";
            this.SNLookup.Size = new System.Drawing.Size(131, 17);
            this.SNLookup.TabIndex = 0;
            this.SNLookup.Text = "Serial Number Lookup";
            this.SNLookup.UseVisualStyleBackColor = true;
            // 
            // AutoCreateProduct
            // 
            this.AutoCreateProduct.AutoSize = true;
            this.AutoCreateProduct.Location = new System.Drawing.Point(11, 11);
            this.AutoCreateProduct.Name = "AutoCreateProduct";
            this.AutoCreateProduct.Size = new System.Drawing.Size(122, 17);
            this.AutoCreateProduct.TabIndex = 0;
            this.AutoCreateProduct.Text = "Auto Create Product";
            this.AutoCreateProduct.UseVisualStyleBackColor = true;
            // 
            // SaveCfgBtn
            // 
            this.SaveCfgBtn.Location = new System.Drawing.Point(262, 318);
            this.SaveCfgBtn.Name = "SaveCfgBtn";
            this.SaveCfgBtn.Size = new System.Drawing.Size(87, 32);
            this.SaveCfgBtn.TabIndex = 2;
            this.SaveCfgBtn.Text = "Save";
            this.SaveCfgBtn.UseVisualStyleBackColor = true;
            this.SaveCfgBtn.Click += new System.EventHandler(this.SaveCfgBtn_Click);
            // 
            // CloseBtn
            // 
            this.CloseBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseBtn.Location = new System.Drawing.Point(464, 318);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(106, 32);
            this.CloseBtn.TabIndex = 2;
            this.CloseBtn.Text = "Close";
            this.CloseBtn.UseVisualStyleBackColor = true;
            this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // ConfigTab
            // 
            this.ConfigTab.Controls.Add(this.tabPage1);
            this.ConfigTab.Controls.Add(this.tabPage2);
            this.ConfigTab.Controls.Add(this.tabPage3);
            this.ConfigTab.Location = new System.Drawing.Point(12, 12);
            this.ConfigTab.Name = "ConfigTab";
            this.ConfigTab.SelectedIndex = 0;
            this.ConfigTab.Size = new System.Drawing.Size(559, 300);
            this.ConfigTab.TabIndex = 3;
            this.ConfigTab.SelectedIndexChanged += new System.EventHandler(this.ConfigTab_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(551, 274);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "TMS Server";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox5);
            this.tabPage2.Controls.Add(this.groupBox4);
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(551, 274);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Product & Station";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label4);
            this.groupBox5.Controls.Add(this.label12);
            this.groupBox5.Controls.Add(this.CMProcess);
            this.groupBox5.Controls.Add(this.ProcessList);
            this.groupBox5.Location = new System.Drawing.Point(6, 100);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(536, 52);
            this.groupBox5.TabIndex = 2;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Process";
            // 
            // ProcessList
            // 
            this.ProcessList.FormattingEnabled = true;
            this.ProcessList.Location = new System.Drawing.Point(93, 19);
            this.ProcessList.Name = "ProcessList";
            this.ProcessList.Size = new System.Drawing.Size(153, 21);
            this.ProcessList.TabIndex = 2;
            this.ProcessList.SelectedIndexChanged += new System.EventHandler(this.ProcessList_SelectedIndexChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.label17);
            this.tabPage3.Controls.Add(this.label16);
            this.tabPage3.Controls.Add(this.label15);
            this.tabPage3.Controls.Add(this.AutoAssembly);
            this.tabPage3.Controls.Add(this.SNLookup);
            this.tabPage3.Controls.Add(this.AutoCreateProduct);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(551, 274);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "TMS Operations";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // label17
            // 
            this.label17.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label17.Location = new System.Drawing.Point(27, 114);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(507, 15);
            this.label17.TabIndex = 2;
            this.label17.Text = "Query assembly information from CM shopflow and record in TMS (TestStand Plugin).";
            // 
            // label16
            // 
            this.label16.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label16.Location = new System.Drawing.Point(27, 72);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(507, 15);
            this.label16.TabIndex = 2;
            this.label16.Text = "Lookup unit serial number from PCBA serial number (TestStand Plugin and WIFI Quad" +
    ").";
            // 
            // label15
            // 
            this.label15.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label15.Location = new System.Drawing.Point(27, 30);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(507, 15);
            this.label15.TabIndex = 2;
            this.label15.Text = "Automatic create product if not exist in TMS system (TestStand Plugin).";
            // 
            // LoadPluginCfgBtn
            // 
            this.LoadPluginCfgBtn.Location = new System.Drawing.Point(12, 318);
            this.LoadPluginCfgBtn.Name = "LoadPluginCfgBtn";
            this.LoadPluginCfgBtn.Size = new System.Drawing.Size(138, 32);
            this.LoadPluginCfgBtn.TabIndex = 4;
            this.LoadPluginCfgBtn.Text = "Load Plugin Config";
            this.LoadPluginCfgBtn.UseVisualStyleBackColor = true;
            this.LoadPluginCfgBtn.Click += new System.EventHandler(this.LoadPluginCfgBtn_Click);
            // 
            // LoadCfgBtn
            // 
            this.LoadCfgBtn.Location = new System.Drawing.Point(156, 318);
            this.LoadCfgBtn.Name = "LoadCfgBtn";
            this.LoadCfgBtn.Size = new System.Drawing.Size(100, 32);
            this.LoadCfgBtn.TabIndex = 4;
            this.LoadCfgBtn.Text = "Load ...";
            this.LoadCfgBtn.UseVisualStyleBackColor = true;
            this.LoadCfgBtn.Click += new System.EventHandler(this.LoadCfgBtn_Click);
            // 
            // FileLocation
            // 
            this.FileLocation.Location = new System.Drawing.Point(12, 356);
            this.FileLocation.Multiline = true;
            this.FileLocation.Name = "FileLocation";
            this.FileLocation.ReadOnly = true;
            this.FileLocation.Size = new System.Drawing.Size(558, 39);
            this.FileLocation.TabIndex = 5;
            // 
            // SaveAsBtn
            // 
            this.SaveAsBtn.Location = new System.Drawing.Point(355, 318);
            this.SaveAsBtn.Name = "SaveAsBtn";
            this.SaveAsBtn.Size = new System.Drawing.Size(102, 32);
            this.SaveAsBtn.TabIndex = 6;
            this.SaveAsBtn.Text = "Save As ...";
            this.SaveAsBtn.UseVisualStyleBackColor = true;
            this.SaveAsBtn.Click += new System.EventHandler(this.SaveAsBtn_Click);
            // 
            // ConfigureUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CloseBtn;
            this.ClientSize = new System.Drawing.Size(582, 402);
            this.Controls.Add(this.SaveAsBtn);
            this.Controls.Add(this.FileLocation);
            this.Controls.Add(this.LoadCfgBtn);
            this.Controls.Add(this.LoadPluginCfgBtn);
            this.Controls.Add(this.ConfigTab);
            this.Controls.Add(this.CloseBtn);
            this.Controls.Add(this.SaveCfgBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ConfigureUI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TMS Configure Utility";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ConfigTab.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox TMSServerURL;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox TMSPassword;
        private System.Windows.Forms.TextBox TMSUser;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox CMProcess;
        private System.Windows.Forms.TextBox CMShopflow;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox FixtureName;
        private System.Windows.Forms.TextBox StationName;
        private System.Windows.Forms.TextBox ProductionLine;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.CheckBox AutoAssembly;
        private System.Windows.Forms.CheckBox SNLookup;
        private System.Windows.Forms.CheckBox AutoCreateProduct;
        private System.Windows.Forms.Button SaveCfgBtn;
        private System.Windows.Forms.Button CloseBtn;
        private System.Windows.Forms.TabControl ConfigTab;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Button DiscoverBtn;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ComboBox CMNameList;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Button LoadPluginCfgBtn;
        private System.Windows.Forms.ComboBox RevisionList;
        private System.Windows.Forms.ComboBox PartNumberList;
        private System.Windows.Forms.ComboBox ProductNameList;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox PartNameList;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.ComboBox ProcessList;
        private System.Windows.Forms.Button LoadCfgBtn;
        private System.Windows.Forms.Button GenStationNameBtn;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Button GenFixtureNameBtn;
        private System.Windows.Forms.TextBox FileLocation;
        private System.Windows.Forms.Button SaveAsBtn;
        private System.Windows.Forms.Button ChangePCNameBtn;
    }
}
