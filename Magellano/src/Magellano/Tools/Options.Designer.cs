using MetroFramework.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Net.Cache;
using System.Web;
using System.Windows.Forms;
using WixToolset.Dtf.WindowsInstaller;

namespace Magellano.Tools
{
	public partial class Options : Form
	{
		////
		//// InitializeComponent
		////
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Options));
			this.tabControl = new Magellano.Tools.VerticalTabControl();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.panel_pdfviewer = new System.Windows.Forms.Panel();
			this.InternalPdfViewer = new System.Windows.Forms.Label();
			this.use_internalPdfViewer = new Magellano.Tools.BasicToggle();
			this.panel_OOP = new System.Windows.Forms.Panel();
			this.Discontinued = new System.Windows.Forms.Label();
			this.Discontinued_Desc = new System.Windows.Forms.Label();
			this.show_OOP = new Magellano.Tools.BasicToggle();
			this.panel_documentation = new System.Windows.Forms.Panel();
			this.docFolder = new System.Windows.Forms.Label();
			this.docFolder_Desc = new System.Windows.Forms.Label();
			this.doc_path = new System.Windows.Forms.TextBox();
			this.button_Browse = new System.Windows.Forms.Button();
			this.panel_language = new System.Windows.Forms.Panel();
			this.Language = new System.Windows.Forms.Label();
			this.Language_Desc = new System.Windows.Forms.Label();
			this.doc_language = new MetroFramework.Controls.MetroComboBox();
			this.Language_Application = new System.Windows.Forms.Label();
			this.Language_Documentation = new System.Windows.Forms.Label();
			this.app_language = new MetroFramework.Controls.MetroComboBox();
			this.panel_catalog = new System.Windows.Forms.Panel();
			this.Catalog = new System.Windows.Forms.Label();
			this.Catalog_Desc = new System.Windows.Forms.Label();
			this.unitCatalog = new MetroFramework.Controls.MetroComboBox();
			this.tabPrinter = new System.Windows.Forms.TabPage();
			this.PrintSettings_ContactInfo_imagebrowse = new MetroFramework.Controls.MetroButton();
			this.PrintSettings_ContactInfo_contactslabel = new System.Windows.Forms.Label();
			this.PrintSettings_ContactInfo_image = new MetroFramework.Controls.MetroTextBox();
			this.PrintSettings_ContactInfo_imagelabel = new System.Windows.Forms.Label();
			this.PrintSettings_ContactInfo_contacts = new MetroFramework.Controls.MetroTextBox();
			this.PrintSettings_ContactInfos_desc = new System.Windows.Forms.Label();
			this.PrintSettings_ContactInfos = new System.Windows.Forms.Label();
			this.paper_size = new MetroFramework.Controls.MetroComboBox();
			this.PrintSettings_PaperSize = new System.Windows.Forms.Label();
			this.page_left = new System.Windows.Forms.NumericUpDown();
			this.page_bottom = new System.Windows.Forms.NumericUpDown();
			this.page_right = new System.Windows.Forms.NumericUpDown();
			this.page_top = new System.Windows.Forms.NumericUpDown();
			this.PrintSettings_MarginsLeft = new System.Windows.Forms.Label();
			this.PrintSettings_MarginsBottom = new System.Windows.Forms.Label();
			this.PrintSettings_MarginsRight = new System.Windows.Forms.Label();
			this.PrintSettings_MarginsTop = new System.Windows.Forms.Label();
			this.PrintSettings_Margins = new System.Windows.Forms.Label();
			this.PrintSettings_showPageNumbers = new System.Windows.Forms.CheckBox();
			this.PrintSettings_showHeaderFooter = new System.Windows.Forms.CheckBox();
			this.PrintSettings = new System.Windows.Forms.Label();
			this.tabMeasure = new System.Windows.Forms.TabPage();
			this.sys_tabs = new MetroFramework.Controls.MetroTabControl();
			this.MS_tab_power_fc = new MetroFramework.Controls.MetroTabPage();
			this.power_table_fc = new System.Windows.Forms.TableLayoutPanel();
			this.MS_HeatingEfficiency_fc = new System.Windows.Forms.Label();
			this.combo_coolingAbsorbed_fc = new MetroFramework.Controls.MetroComboBox();
			this.MS_CoolingAbsorbed_fc = new System.Windows.Forms.Label();
			this.MS_CoolingCapacity_fc = new System.Windows.Forms.Label();
			this.combo_coolingCapacity_fc = new MetroFramework.Controls.MetroComboBox();
			this.MS_HeatingAbsorbed_fc = new System.Windows.Forms.Label();
			this.combo_heatingAbsorbed_fc = new MetroFramework.Controls.MetroComboBox();
			this.MS_HeatingCapacity_fc = new System.Windows.Forms.Label();
			this.combo_heatingCapacity_fc = new MetroFramework.Controls.MetroComboBox();
			this.MS_CoolingEfficiency_fc = new System.Windows.Forms.Label();
			this.combo_coolingCOP_fc = new MetroFramework.Controls.MetroComboBox();
			this.combo_heatingCOP_fc = new MetroFramework.Controls.MetroComboBox();
			this.MS_tab_power_ch = new MetroFramework.Controls.MetroTabPage();
			this.power_table_ch = new System.Windows.Forms.TableLayoutPanel();
			this.MS_HeatingEfficiency_ch = new System.Windows.Forms.Label();
			this.combo_coolingAbsorbed_ch = new MetroFramework.Controls.MetroComboBox();
			this.MS_CoolingAbsorbed_ch = new System.Windows.Forms.Label();
			this.MS_CoolingCapacity_ch = new System.Windows.Forms.Label();
			this.combo_coolingCapacity_ch = new MetroFramework.Controls.MetroComboBox();
			this.MS_HeatingAbsorbed_ch = new System.Windows.Forms.Label();
			this.combo_heatingAbsorbed_ch = new MetroFramework.Controls.MetroComboBox();
			this.MS_HeatingCapacity_ch = new System.Windows.Forms.Label();
			this.combo_heatingCapacity_ch = new MetroFramework.Controls.MetroComboBox();
			this.MS_CoolingEfficiency_ch = new System.Windows.Forms.Label();
			this.combo_coolingCOP_ch = new MetroFramework.Controls.MetroComboBox();
			this.combo_heatingCOP_ch = new MetroFramework.Controls.MetroComboBox();
			this.MS_tab_fan = new MetroFramework.Controls.MetroTabPage();
			this.air_table = new System.Windows.Forms.TableLayoutPanel();
			this.MS_AirFlow = new System.Windows.Forms.Label();
			this.MS_AirTemperature = new System.Windows.Forms.Label();
			this.combo_airTemperature = new MetroFramework.Controls.MetroComboBox();
			this.MS_FanRears = new System.Windows.Forms.Label();
			this.combo_fanRears = new MetroFramework.Controls.MetroComboBox();
			this.MS_AirDrops = new System.Windows.Forms.Label();
			this.combo_airDrops = new MetroFramework.Controls.MetroComboBox();
			this.MS_AirHeads = new System.Windows.Forms.Label();
			this.combo_airHeads = new MetroFramework.Controls.MetroComboBox();
			this.combo_airFlow = new MetroFramework.Controls.MetroComboBox();
			this.MS_tab_water = new MetroFramework.Controls.MetroTabPage();
			this.water_table = new System.Windows.Forms.TableLayoutPanel();
			this.MS_FoulingFactor = new System.Windows.Forms.Label();
			this.combo_Fouling = new MetroFramework.Controls.MetroComboBox();
			this.combo_waterFlow = new MetroFramework.Controls.MetroComboBox();
			this.MS_WaterFlow = new System.Windows.Forms.Label();
			this.MS_WaterTemperature = new System.Windows.Forms.Label();
			this.combo_waterTemperature = new MetroFramework.Controls.MetroComboBox();
			this.combo_waterHeads = new MetroFramework.Controls.MetroComboBox();
			this.combo_waterDrops = new MetroFramework.Controls.MetroComboBox();
			this.MS_WaterHeads = new System.Windows.Forms.Label();
			this.MS_WaterDrops = new System.Windows.Forms.Label();
			this.MS_WaterVolume = new System.Windows.Forms.Label();
			this.combo_waterVolume = new MetroFramework.Controls.MetroComboBox();
			this.MS_WaterMass = new System.Windows.Forms.Label();
			this.combo_waterMass = new MetroFramework.Controls.MetroComboBox();
			this.MS_tab_other = new MetroFramework.Controls.MetroTabPage();
			this.other_table = new System.Windows.Forms.TableLayoutPanel();
			this.MS_Weight = new System.Windows.Forms.Label();
			this.MS_Sizes = new System.Windows.Forms.Label();
			this.combo_otherSizes = new MetroFramework.Controls.MetroComboBox();
			this.combo_otherWeight = new MetroFramework.Controls.MetroComboBox();
			this.MeasureSystem_ImperialSys = new System.Windows.Forms.RadioButton();
			this.MeasureSystem = new System.Windows.Forms.Label();
			this.MeasureSystem_desc = new System.Windows.Forms.Label();
			this.MeasureSystem_InternationalSys = new System.Windows.Forms.RadioButton();
			this.MeasureSystem_CustomizedSys = new System.Windows.Forms.RadioButton();
			this.tabUpdate = new System.Windows.Forms.TabPage();
			this.use_HeadlessMode = new Magellano.Tools.BasicToggle();
			this.clientsGridRemove = new System.Windows.Forms.Button();
			this.clientsGridAdd = new System.Windows.Forms.Button();
			this.clientsGrid = new System.Windows.Forms.DataGridView();
			this.name = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.nindex = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.docs = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.sels = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.HeadlessMode_Desc = new System.Windows.Forms.Label();
			this.HeadlessMode = new System.Windows.Forms.Label();
			this.use_CheckUpdates = new Magellano.Tools.BasicToggle();
			this.timePicker = new System.Windows.Forms.DateTimePicker();
			this.CheckUpdates_Schedule = new System.Windows.Forms.Label();
			this.CheckUpdates_Desc = new System.Windows.Forms.Label();
			this.CheckUpdates = new System.Windows.Forms.Label();
			this.tabDocumentation = new System.Windows.Forms.TabPage();
			this.updateDocs_Bim = new Magellano.Tools.BasicToggleRow();
			this.updateDocs_Dwg = new Magellano.Tools.BasicToggleRow();
			this.updateDocs_Accex = new Magellano.Tools.BasicToggleRow();
			this.updateDocs_Book = new Magellano.Tools.BasicToggleRow();
			this.updateDocs_Sheets = new Magellano.Tools.BasicToggleRow();
			this.updateDocs_desc = new System.Windows.Forms.Label();
			this.updateDocs = new System.Windows.Forms.Label();
			this.tabLogin = new System.Windows.Forms.TabPage();
			this.use_ProxyServer = new Magellano.Tools.BasicToggle();
			this.AdvancedFunctions_Desc = new System.Windows.Forms.Label();
			this.AdvancedFunctions_Test = new System.Windows.Forms.Button();
			this.loginTable = new System.Windows.Forms.TableLayoutPanel();
			this.AdvancedFunctions_UserMail = new System.Windows.Forms.Label();
			this.user_mail = new System.Windows.Forms.TextBox();
			this.AdvancedFunctions_UserPassword = new System.Windows.Forms.Label();
			this.user_password = new System.Windows.Forms.TextBox();
			this.AdvancedFunctions = new System.Windows.Forms.Label();
			this.proxy_panel = new System.Windows.Forms.Panel();
			this.proxy_domain = new System.Windows.Forms.TextBox();
			this.ProxyServer_Domain = new System.Windows.Forms.Label();
			this.proxy_password = new System.Windows.Forms.TextBox();
			this.ProxyServer_Password = new System.Windows.Forms.Label();
			this.proxy_user = new System.Windows.Forms.TextBox();
			this.ProxyServer_User = new System.Windows.Forms.Label();
			this.proxy_port = new System.Windows.Forms.TextBox();
			this.ProxyServer_Port = new System.Windows.Forms.Label();
			this.proxy_address = new System.Windows.Forms.TextBox();
			this.ProxyServer_Address = new System.Windows.Forms.Label();
			this.AdvancedFunctions_UserDesc = new System.Windows.Forms.Label();
			this.ProxyServer_Desc = new System.Windows.Forms.Label();
			this.ProxyServer = new System.Windows.Forms.Label();
			this.tabPrice = new System.Windows.Forms.TabPage();
			this.NItype = new System.Windows.Forms.GroupBox();
			this.NI_foreign = new System.Windows.Forms.RadioButton();
			this.NI_italy = new System.Windows.Forms.RadioButton();
			this.Price_Toggle = new Magellano.Tools.BasicToggle();
			this.PriceCurrency = new System.Windows.Forms.Label();
			this.IN_currency = new System.Windows.Forms.TextBox();
			this.IN_percentOff_Water2Water = new System.Windows.Forms.TextBox();
			this.Price_Description = new System.Windows.Forms.Label();
			this.Selection_WaterCooled = new System.Windows.Forms.Label();
			this.Price_Caption = new System.Windows.Forms.Label();
			this.IN_percentOff_Air2Water = new System.Windows.Forms.TextBox();
			this.PriceMultiplier = new System.Windows.Forms.Label();
			this.Selection_AirCooled = new System.Windows.Forms.Label();
			this.IN_multiplier = new System.Windows.Forms.TextBox();
			this.IN_percentOff_AirHandling = new System.Windows.Forms.TextBox();
			this.PricePercentOff = new System.Windows.Forms.Label();
			this.Selection_AirHandling = new System.Windows.Forms.Label();
			this.tabControl.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			this.panel_pdfviewer.SuspendLayout();
			this.panel_OOP.SuspendLayout();
			this.panel_documentation.SuspendLayout();
			this.panel_language.SuspendLayout();
			this.panel_catalog.SuspendLayout();
			this.tabPrinter.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.page_left)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.page_bottom)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.page_right)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.page_top)).BeginInit();
			this.tabMeasure.SuspendLayout();
			this.sys_tabs.SuspendLayout();
			this.MS_tab_power_fc.SuspendLayout();
			this.power_table_fc.SuspendLayout();
			this.MS_tab_power_ch.SuspendLayout();
			this.power_table_ch.SuspendLayout();
			this.MS_tab_fan.SuspendLayout();
			this.air_table.SuspendLayout();
			this.MS_tab_water.SuspendLayout();
			this.water_table.SuspendLayout();
			this.MS_tab_other.SuspendLayout();
			this.other_table.SuspendLayout();
			this.tabUpdate.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.clientsGrid)).BeginInit();
			this.tabDocumentation.SuspendLayout();
			this.tabLogin.SuspendLayout();
			this.loginTable.SuspendLayout();
			this.proxy_panel.SuspendLayout();
			this.tabPrice.SuspendLayout();
			this.NItype.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Left;
			this.tabControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tabControl.Controls.Add(this.tabGeneral);
			this.tabControl.Controls.Add(this.tabPrinter);
			this.tabControl.Controls.Add(this.tabMeasure);
			this.tabControl.Controls.Add(this.tabUpdate);
			this.tabControl.Controls.Add(this.tabDocumentation);
			this.tabControl.Controls.Add(this.tabLogin);
			this.tabControl.Controls.Add(this.tabPrice);
			this.tabControl.DisplayStyle = Magellano.Tools.VerticalTabControl.AppearanceStyle.VisualStudio;
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.tabControl.ItemSize = new System.Drawing.Size(170, 25);
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Multiline = true;
			this.tabControl.Name = "tabControl";
			this.tabControl.Padding = new System.Drawing.Point(6, 0);
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(851, 571);
			this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.tabControl.TabIndex = 0;
			this.tabControl.TabTextAlignment = System.Drawing.StringAlignment.Near;
			// 
			// tabGeneral
			// 
			this.tabGeneral.BackColor = System.Drawing.SystemColors.Control;
			this.tabGeneral.Controls.Add(this.panel_pdfviewer);
			this.tabGeneral.Controls.Add(this.panel_OOP);
			this.tabGeneral.Controls.Add(this.panel_documentation);
			this.tabGeneral.Controls.Add(this.panel_language);
			this.tabGeneral.Controls.Add(this.panel_catalog);
			this.tabGeneral.Location = new System.Drawing.Point(174, 4);
			this.tabGeneral.Name = "tabGeneral";
			this.tabGeneral.Padding = new System.Windows.Forms.Padding(12, 0, 12, 12);
			this.tabGeneral.Size = new System.Drawing.Size(673, 563);
			this.tabGeneral.TabIndex = 0;
			this.tabGeneral.Text = "general";
			// 
			// panel_pdfviewer
			// 
			this.panel_pdfviewer.Controls.Add(this.InternalPdfViewer);
			this.panel_pdfviewer.Controls.Add(this.use_internalPdfViewer);
			this.panel_pdfviewer.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_pdfviewer.Location = new System.Drawing.Point(12, 445);
			this.panel_pdfviewer.Name = "panel_pdfviewer";
			this.panel_pdfviewer.Size = new System.Drawing.Size(649, 76);
			this.panel_pdfviewer.TabIndex = 3;
			// 
			// InternalPdfViewer
			// 
			this.InternalPdfViewer.AutoSize = true;
			this.InternalPdfViewer.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.InternalPdfViewer.ForeColor = System.Drawing.Color.SteelBlue;
			this.InternalPdfViewer.Location = new System.Drawing.Point(3, 3);
			this.InternalPdfViewer.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.InternalPdfViewer.Name = "InternalPdfViewer";
			this.InternalPdfViewer.Size = new System.Drawing.Size(251, 20);
			this.InternalPdfViewer.TabIndex = 0;
			this.InternalPdfViewer.Text = "Visualizzatore integrato di file PDF";
			// 
			// use_internalPdfViewer
			// 
			this.use_internalPdfViewer.AutoSize = true;
			this.use_internalPdfViewer.HideText = false;
			this.use_internalPdfViewer.Location = new System.Drawing.Point(3, 32);
			this.use_internalPdfViewer.Name = "use_internalPdfViewer";
			this.use_internalPdfViewer.Size = new System.Drawing.Size(76, 20);
			this.use_internalPdfViewer.TabIndex = 1;
			this.use_internalPdfViewer.Text = "Off";
			this.use_internalPdfViewer.UseVisualStyleBackColor = true;
			// 
			// panel_OOP
			// 
			this.panel_OOP.Controls.Add(this.Discontinued);
			this.panel_OOP.Controls.Add(this.Discontinued_Desc);
			this.panel_OOP.Controls.Add(this.show_OOP);
			this.panel_OOP.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_OOP.Location = new System.Drawing.Point(12, 343);
			this.panel_OOP.Name = "panel_OOP";
			this.panel_OOP.Size = new System.Drawing.Size(649, 102);
			this.panel_OOP.TabIndex = 2;
			// 
			// Discontinued
			// 
			this.Discontinued.AutoSize = true;
			this.Discontinued.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.Discontinued.ForeColor = System.Drawing.Color.SteelBlue;
			this.Discontinued.Location = new System.Drawing.Point(3, 3);
			this.Discontinued.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.Discontinued.Name = "Discontinued";
			this.Discontinued.Size = new System.Drawing.Size(162, 20);
			this.Discontinued.TabIndex = 0;
			this.Discontinued.Text = "unità fuori produzione";
			// 
			// Discontinued_Desc
			// 
			this.Discontinued_Desc.Location = new System.Drawing.Point(3, 32);
			this.Discontinued_Desc.Name = "Discontinued_Desc";
			this.Discontinued_Desc.Size = new System.Drawing.Size(643, 19);
			this.Discontinued_Desc.TabIndex = 1;
			this.Discontinued_Desc.Text = "permette di visualizzare le unità fuori produzione";
			// 
			// show_OOP
			// 
			this.show_OOP.AutoSize = true;
			this.show_OOP.HideText = false;
			this.show_OOP.Location = new System.Drawing.Point(3, 58);
			this.show_OOP.Name = "show_OOP";
			this.show_OOP.Size = new System.Drawing.Size(76, 20);
			this.show_OOP.TabIndex = 2;
			this.show_OOP.Text = "Off";
			this.show_OOP.UseVisualStyleBackColor = true;
			// 
			// panel_documentation
			// 
			this.panel_documentation.Controls.Add(this.docFolder);
			this.panel_documentation.Controls.Add(this.docFolder_Desc);
			this.panel_documentation.Controls.Add(this.doc_path);
			this.panel_documentation.Controls.Add(this.button_Browse);
			this.panel_documentation.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_documentation.Location = new System.Drawing.Point(12, 245);
			this.panel_documentation.Name = "panel_documentation";
			this.panel_documentation.Size = new System.Drawing.Size(649, 98);
			this.panel_documentation.TabIndex = 20;
			// 
			// docFolder
			// 
			this.docFolder.AutoSize = true;
			this.docFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.docFolder.ForeColor = System.Drawing.Color.SteelBlue;
			this.docFolder.Location = new System.Drawing.Point(3, 3);
			this.docFolder.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.docFolder.Name = "docFolder";
			this.docFolder.Size = new System.Drawing.Size(182, 20);
			this.docFolder.TabIndex = 0;
			this.docFolder.Text = "cartella documentazione";
			// 
			// docFolder_Desc
			// 
			this.docFolder_Desc.Location = new System.Drawing.Point(3, 32);
			this.docFolder_Desc.Name = "docFolder_Desc";
			this.docFolder_Desc.Size = new System.Drawing.Size(643, 18);
			this.docFolder_Desc.TabIndex = 1;
			this.docFolder_Desc.Text = "selezionare la cartella doc";
			// 
			// doc_path
			// 
			this.doc_path.Location = new System.Drawing.Point(3, 54);
			this.doc_path.Name = "doc_path";
			this.doc_path.Size = new System.Drawing.Size(534, 20);
			this.doc_path.TabIndex = 2;
			// 
			// button_Browse
			// 
			this.button_Browse.Location = new System.Drawing.Point(543, 52);
			this.button_Browse.Name = "button_Browse";
			this.button_Browse.Size = new System.Drawing.Size(98, 23);
			this.button_Browse.TabIndex = 3;
			this.button_Browse.Text = "sfoglia";
			// 
			// panel_language
			// 
			this.panel_language.Controls.Add(this.Language);
			this.panel_language.Controls.Add(this.Language_Desc);
			this.panel_language.Controls.Add(this.doc_language);
			this.panel_language.Controls.Add(this.Language_Application);
			this.panel_language.Controls.Add(this.Language_Documentation);
			this.panel_language.Controls.Add(this.app_language);
			this.panel_language.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_language.Location = new System.Drawing.Point(12, 111);
			this.panel_language.Name = "panel_language";
			this.panel_language.Size = new System.Drawing.Size(649, 134);
			this.panel_language.TabIndex = 1;
			// 
			// Language
			// 
			this.Language.AutoSize = true;
			this.Language.BackColor = System.Drawing.SystemColors.Control;
			this.Language.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.Language.ForeColor = System.Drawing.Color.SteelBlue;
			this.Language.Location = new System.Drawing.Point(3, 3);
			this.Language.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.Language.Name = "Language";
			this.Language.Size = new System.Drawing.Size(51, 20);
			this.Language.TabIndex = 0;
			this.Language.Text = "lingua";
			// 
			// Language_Desc
			// 
			this.Language_Desc.BackColor = System.Drawing.SystemColors.Control;
			this.Language_Desc.Location = new System.Drawing.Point(3, 32);
			this.Language_Desc.Name = "Language_Desc";
			this.Language_Desc.Size = new System.Drawing.Size(643, 17);
			this.Language_Desc.TabIndex = 1;
			this.Language_Desc.Text = "permette di personalizzare la lingua dell\'applicazione e della documentazione.";
			// 
			// doc_language
			// 
			this.doc_language.FormattingEnabled = true;
			this.doc_language.ItemHeight = 23;
			this.doc_language.Location = new System.Drawing.Point(290, 81);
			this.doc_language.Name = "doc_language";
			this.doc_language.Size = new System.Drawing.Size(255, 29);
			this.doc_language.TabIndex = 5;
			this.doc_language.UseSelectable = true;
			// 
			// Language_Application
			// 
			this.Language_Application.AutoSize = true;
			this.Language_Application.BackColor = System.Drawing.SystemColors.Control;
			this.Language_Application.Location = new System.Drawing.Point(3, 62);
			this.Language_Application.Name = "Language_Application";
			this.Language_Application.Size = new System.Drawing.Size(66, 13);
			this.Language_Application.TabIndex = 2;
			this.Language_Application.Text = "applicazione";
			// 
			// Language_Documentation
			// 
			this.Language_Documentation.AutoSize = true;
			this.Language_Documentation.BackColor = System.Drawing.SystemColors.Control;
			this.Language_Documentation.Location = new System.Drawing.Point(290, 62);
			this.Language_Documentation.Name = "Language_Documentation";
			this.Language_Documentation.Size = new System.Drawing.Size(85, 13);
			this.Language_Documentation.TabIndex = 3;
			this.Language_Documentation.Text = "documentazione";
			// 
			// app_language
			// 
			this.app_language.FormattingEnabled = true;
			this.app_language.ItemHeight = 23;
			this.app_language.Location = new System.Drawing.Point(3, 81);
			this.app_language.Name = "app_language";
			this.app_language.Size = new System.Drawing.Size(255, 29);
			this.app_language.TabIndex = 4;
			this.app_language.UseSelectable = true;
			// 
			// panel_catalog
			// 
			this.panel_catalog.Controls.Add(this.Catalog);
			this.panel_catalog.Controls.Add(this.Catalog_Desc);
			this.panel_catalog.Controls.Add(this.unitCatalog);
			this.panel_catalog.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_catalog.Location = new System.Drawing.Point(12, 0);
			this.panel_catalog.Name = "panel_catalog";
			this.panel_catalog.Size = new System.Drawing.Size(649, 111);
			this.panel_catalog.TabIndex = 0;
			// 
			// Catalog
			// 
			this.Catalog.AutoSize = true;
			this.Catalog.BackColor = System.Drawing.SystemColors.Control;
			this.Catalog.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.Catalog.ForeColor = System.Drawing.Color.SteelBlue;
			this.Catalog.Location = new System.Drawing.Point(3, 3);
			this.Catalog.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.Catalog.Name = "Catalog";
			this.Catalog.Size = new System.Drawing.Size(70, 20);
			this.Catalog.TabIndex = 0;
			this.Catalog.Text = "catalogo";
			// 
			// Catalog_Desc
			// 
			this.Catalog_Desc.BackColor = System.Drawing.SystemColors.Control;
			this.Catalog_Desc.Location = new System.Drawing.Point(3, 32);
			this.Catalog_Desc.Name = "Catalog_Desc";
			this.Catalog_Desc.Size = new System.Drawing.Size(643, 20);
			this.Catalog_Desc.TabIndex = 1;
			this.Catalog_Desc.Text = "permette di personalizzare il catologo.";
			// 
			// unitCatalog
			// 
			this.unitCatalog.FormattingEnabled = true;
			this.unitCatalog.ItemHeight = 23;
			this.unitCatalog.Location = new System.Drawing.Point(3, 56);
			this.unitCatalog.Name = "unitCatalog";
			this.unitCatalog.Size = new System.Drawing.Size(534, 29);
			this.unitCatalog.TabIndex = 2;
			this.unitCatalog.UseSelectable = true;
			// 
			// tabPrinter
			// 
			this.tabPrinter.AutoScroll = true;
			this.tabPrinter.BackColor = System.Drawing.SystemColors.Control;
			this.tabPrinter.Controls.Add(this.PrintSettings_ContactInfo_imagebrowse);
			this.tabPrinter.Controls.Add(this.PrintSettings_ContactInfo_contactslabel);
			this.tabPrinter.Controls.Add(this.PrintSettings_ContactInfo_image);
			this.tabPrinter.Controls.Add(this.PrintSettings_ContactInfo_imagelabel);
			this.tabPrinter.Controls.Add(this.PrintSettings_ContactInfo_contacts);
			this.tabPrinter.Controls.Add(this.PrintSettings_ContactInfos_desc);
			this.tabPrinter.Controls.Add(this.PrintSettings_ContactInfos);
			this.tabPrinter.Controls.Add(this.paper_size);
			this.tabPrinter.Controls.Add(this.PrintSettings_PaperSize);
			this.tabPrinter.Controls.Add(this.page_left);
			this.tabPrinter.Controls.Add(this.page_bottom);
			this.tabPrinter.Controls.Add(this.page_right);
			this.tabPrinter.Controls.Add(this.page_top);
			this.tabPrinter.Controls.Add(this.PrintSettings_MarginsLeft);
			this.tabPrinter.Controls.Add(this.PrintSettings_MarginsBottom);
			this.tabPrinter.Controls.Add(this.PrintSettings_MarginsRight);
			this.tabPrinter.Controls.Add(this.PrintSettings_MarginsTop);
			this.tabPrinter.Controls.Add(this.PrintSettings_Margins);
			this.tabPrinter.Controls.Add(this.PrintSettings_showPageNumbers);
			this.tabPrinter.Controls.Add(this.PrintSettings_showHeaderFooter);
			this.tabPrinter.Controls.Add(this.PrintSettings);
			this.tabPrinter.Location = new System.Drawing.Point(174, 4);
			this.tabPrinter.Name = "tabPrinter";
			this.tabPrinter.Padding = new System.Windows.Forms.Padding(12);
			this.tabPrinter.Size = new System.Drawing.Size(673, 563);
			this.tabPrinter.TabIndex = 1;
			this.tabPrinter.Text = "printer";
			// 
			// PrintSettings_ContactInfo_imagebrowse
			// 
			this.PrintSettings_ContactInfo_imagebrowse.Location = new System.Drawing.Point(574, 366);
			this.PrintSettings_ContactInfo_imagebrowse.Name = "PrintSettings_ContactInfo_imagebrowse";
			this.PrintSettings_ContactInfo_imagebrowse.Size = new System.Drawing.Size(34, 23);
			this.PrintSettings_ContactInfo_imagebrowse.TabIndex = 18;
			this.PrintSettings_ContactInfo_imagebrowse.Text = "...";
			this.PrintSettings_ContactInfo_imagebrowse.UseSelectable = true;
			// 
			// PrintSettings_ContactInfo_contactslabel
			// 
			this.PrintSettings_ContactInfo_contactslabel.AutoSize = true;
			this.PrintSettings_ContactInfo_contactslabel.Location = new System.Drawing.Point(24, 405);
			this.PrintSettings_ContactInfo_contactslabel.Name = "PrintSettings_ContactInfo_contactslabel";
			this.PrintSettings_ContactInfo_contactslabel.Size = new System.Drawing.Size(42, 13);
			this.PrintSettings_ContactInfo_contactslabel.TabIndex = 19;
			this.PrintSettings_ContactInfo_contactslabel.Text = "contatti";
			// 
			// PrintSettings_ContactInfo_image
			// 
			this.PrintSettings_ContactInfo_image.CustomButton.Image = null;
			this.PrintSettings_ContactInfo_image.CustomButton.Location = new System.Drawing.Point(401, 1);
			this.PrintSettings_ContactInfo_image.CustomButton.Name = "";
			this.PrintSettings_ContactInfo_image.CustomButton.Size = new System.Drawing.Size(21, 21);
			this.PrintSettings_ContactInfo_image.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
			this.PrintSettings_ContactInfo_image.CustomButton.TabIndex = 1;
			this.PrintSettings_ContactInfo_image.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
			this.PrintSettings_ContactInfo_image.CustomButton.UseSelectable = true;
			this.PrintSettings_ContactInfo_image.CustomButton.Visible = false;
			this.PrintSettings_ContactInfo_image.Lines = new string[] {
        "immagine"};
			this.PrintSettings_ContactInfo_image.Location = new System.Drawing.Point(145, 366);
			this.PrintSettings_ContactInfo_image.MaxLength = 255;
			this.PrintSettings_ContactInfo_image.Name = "PrintSettings_ContactInfo_image";
			this.PrintSettings_ContactInfo_image.PasswordChar = '\0';
			this.PrintSettings_ContactInfo_image.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.PrintSettings_ContactInfo_image.SelectedText = "";
			this.PrintSettings_ContactInfo_image.SelectionLength = 0;
			this.PrintSettings_ContactInfo_image.SelectionStart = 0;
			this.PrintSettings_ContactInfo_image.ShortcutsEnabled = true;
			this.PrintSettings_ContactInfo_image.Size = new System.Drawing.Size(423, 23);
			this.PrintSettings_ContactInfo_image.TabIndex = 17;
			this.PrintSettings_ContactInfo_image.Text = "immagine";
			this.PrintSettings_ContactInfo_image.UseSelectable = true;
			this.PrintSettings_ContactInfo_image.WaterMarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(109)))), ((int)(((byte)(109)))), ((int)(((byte)(109)))));
			this.PrintSettings_ContactInfo_image.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			// 
			// PrintSettings_ContactInfo_imagelabel
			// 
			this.PrintSettings_ContactInfo_imagelabel.AutoSize = true;
			this.PrintSettings_ContactInfo_imagelabel.Location = new System.Drawing.Point(24, 376);
			this.PrintSettings_ContactInfo_imagelabel.Name = "PrintSettings_ContactInfo_imagelabel";
			this.PrintSettings_ContactInfo_imagelabel.Size = new System.Drawing.Size(51, 13);
			this.PrintSettings_ContactInfo_imagelabel.TabIndex = 16;
			this.PrintSettings_ContactInfo_imagelabel.Text = "immagine";
			// 
			// PrintSettings_ContactInfo_contacts
			// 
			this.PrintSettings_ContactInfo_contacts.CustomButton.Image = null;
			this.PrintSettings_ContactInfo_contacts.CustomButton.Location = new System.Drawing.Point(311, 2);
			this.PrintSettings_ContactInfo_contacts.CustomButton.Name = "";
			this.PrintSettings_ContactInfo_contacts.CustomButton.Size = new System.Drawing.Size(109, 109);
			this.PrintSettings_ContactInfo_contacts.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
			this.PrintSettings_ContactInfo_contacts.CustomButton.TabIndex = 1;
			this.PrintSettings_ContactInfo_contacts.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
			this.PrintSettings_ContactInfo_contacts.CustomButton.UseSelectable = true;
			this.PrintSettings_ContactInfo_contacts.CustomButton.Visible = false;
			this.PrintSettings_ContactInfo_contacts.Lines = new string[] {
        "1",
        "2",
        "3",
        "4",
        "5",
        "6",
        "7"};
			this.PrintSettings_ContactInfo_contacts.Location = new System.Drawing.Point(145, 405);
			this.PrintSettings_ContactInfo_contacts.MaxLength = 490;
			this.PrintSettings_ContactInfo_contacts.Multiline = true;
			this.PrintSettings_ContactInfo_contacts.Name = "PrintSettings_ContactInfo_contacts";
			this.PrintSettings_ContactInfo_contacts.PasswordChar = '\0';
			this.PrintSettings_ContactInfo_contacts.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.PrintSettings_ContactInfo_contacts.SelectedText = "";
			this.PrintSettings_ContactInfo_contacts.SelectionLength = 0;
			this.PrintSettings_ContactInfo_contacts.SelectionStart = 0;
			this.PrintSettings_ContactInfo_contacts.ShortcutsEnabled = true;
			this.PrintSettings_ContactInfo_contacts.Size = new System.Drawing.Size(423, 114);
			this.PrintSettings_ContactInfo_contacts.TabIndex = 20;
			this.PrintSettings_ContactInfo_contacts.Text = "1\r\n2\r\n3\r\n4\r\n5\r\n6\r\n7";
			this.PrintSettings_ContactInfo_contacts.UseSelectable = true;
			this.PrintSettings_ContactInfo_contacts.WaterMarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(109)))), ((int)(((byte)(109)))), ((int)(((byte)(109)))));
			this.PrintSettings_ContactInfo_contacts.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			// 
			// PrintSettings_ContactInfos_desc
			// 
			this.PrintSettings_ContactInfos_desc.Location = new System.Drawing.Point(17, 308);
			this.PrintSettings_ContactInfos_desc.MinimumSize = new System.Drawing.Size(100, 0);
			this.PrintSettings_ContactInfos_desc.Name = "PrintSettings_ContactInfos_desc";
			this.PrintSettings_ContactInfos_desc.Size = new System.Drawing.Size(628, 55);
			this.PrintSettings_ContactInfos_desc.TabIndex = 15;
			this.PrintSettings_ContactInfos_desc.Text = "descrizione su come fare la personalizzazione dei contatti\r\ne del link al sito we" +
    "b";
			// 
			// PrintSettings_ContactInfos
			// 
			this.PrintSettings_ContactInfos.AutoSize = true;
			this.PrintSettings_ContactInfos.Location = new System.Drawing.Point(16, 282);
			this.PrintSettings_ContactInfos.MinimumSize = new System.Drawing.Size(100, 0);
			this.PrintSettings_ContactInfos.Name = "PrintSettings_ContactInfos";
			this.PrintSettings_ContactInfos.Size = new System.Drawing.Size(100, 13);
			this.PrintSettings_ContactInfos.TabIndex = 14;
			this.PrintSettings_ContactInfos.Text = "contatti";
			// 
			// paper_size
			// 
			this.paper_size.FormattingEnabled = true;
			this.paper_size.ItemHeight = 23;
			this.paper_size.Location = new System.Drawing.Point(32, 123);
			this.paper_size.Name = "paper_size";
			this.paper_size.Size = new System.Drawing.Size(250, 29);
			this.paper_size.TabIndex = 4;
			this.paper_size.UseSelectable = true;
			// 
			// PrintSettings_PaperSize
			// 
			this.PrintSettings_PaperSize.AutoSize = true;
			this.PrintSettings_PaperSize.Location = new System.Drawing.Point(15, 97);
			this.PrintSettings_PaperSize.MinimumSize = new System.Drawing.Size(100, 0);
			this.PrintSettings_PaperSize.Name = "PrintSettings_PaperSize";
			this.PrintSettings_PaperSize.Size = new System.Drawing.Size(100, 13);
			this.PrintSettings_PaperSize.TabIndex = 3;
			this.PrintSettings_PaperSize.Text = "formato carta";
			// 
			// page_left
			// 
			this.page_left.Location = new System.Drawing.Point(145, 235);
			this.page_left.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.page_left.Name = "page_left";
			this.page_left.Size = new System.Drawing.Size(61, 20);
			this.page_left.TabIndex = 13;
			// 
			// page_bottom
			// 
			this.page_bottom.Location = new System.Drawing.Point(428, 203);
			this.page_bottom.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.page_bottom.Name = "page_bottom";
			this.page_bottom.Size = new System.Drawing.Size(61, 20);
			this.page_bottom.TabIndex = 11;
			// 
			// page_right
			// 
			this.page_right.Location = new System.Drawing.Point(428, 236);
			this.page_right.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.page_right.Name = "page_right";
			this.page_right.Size = new System.Drawing.Size(61, 20);
			this.page_right.TabIndex = 9;
			// 
			// page_top
			// 
			this.page_top.Location = new System.Drawing.Point(145, 202);
			this.page_top.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.page_top.Name = "page_top";
			this.page_top.Size = new System.Drawing.Size(61, 20);
			this.page_top.TabIndex = 7;
			// 
			// PrintSettings_MarginsLeft
			// 
			this.PrintSettings_MarginsLeft.AutoSize = true;
			this.PrintSettings_MarginsLeft.Location = new System.Drawing.Point(32, 236);
			this.PrintSettings_MarginsLeft.Name = "PrintSettings_MarginsLeft";
			this.PrintSettings_MarginsLeft.Size = new System.Drawing.Size(39, 13);
			this.PrintSettings_MarginsLeft.TabIndex = 12;
			this.PrintSettings_MarginsLeft.Text = "sinistra";
			// 
			// PrintSettings_MarginsBottom
			// 
			this.PrintSettings_MarginsBottom.AutoSize = true;
			this.PrintSettings_MarginsBottom.Location = new System.Drawing.Point(315, 204);
			this.PrintSettings_MarginsBottom.Name = "PrintSettings_MarginsBottom";
			this.PrintSettings_MarginsBottom.Size = new System.Drawing.Size(44, 13);
			this.PrintSettings_MarginsBottom.TabIndex = 10;
			this.PrintSettings_MarginsBottom.Text = "inferiore";
			// 
			// PrintSettings_MarginsRight
			// 
			this.PrintSettings_MarginsRight.AutoSize = true;
			this.PrintSettings_MarginsRight.Location = new System.Drawing.Point(315, 237);
			this.PrintSettings_MarginsRight.Name = "PrintSettings_MarginsRight";
			this.PrintSettings_MarginsRight.Size = new System.Drawing.Size(36, 13);
			this.PrintSettings_MarginsRight.TabIndex = 8;
			this.PrintSettings_MarginsRight.Text = "destra";
			// 
			// PrintSettings_MarginsTop
			// 
			this.PrintSettings_MarginsTop.AutoSize = true;
			this.PrintSettings_MarginsTop.Location = new System.Drawing.Point(32, 203);
			this.PrintSettings_MarginsTop.Name = "PrintSettings_MarginsTop";
			this.PrintSettings_MarginsTop.Size = new System.Drawing.Size(50, 13);
			this.PrintSettings_MarginsTop.TabIndex = 6;
			this.PrintSettings_MarginsTop.Text = "superiore";
			// 
			// PrintSettings_Margins
			// 
			this.PrintSettings_Margins.AutoSize = true;
			this.PrintSettings_Margins.Location = new System.Drawing.Point(15, 172);
			this.PrintSettings_Margins.MinimumSize = new System.Drawing.Size(100, 0);
			this.PrintSettings_Margins.Name = "PrintSettings_Margins";
			this.PrintSettings_Margins.Size = new System.Drawing.Size(100, 13);
			this.PrintSettings_Margins.TabIndex = 5;
			this.PrintSettings_Margins.Text = "margini di stampa";
			// 
			// PrintSettings_showPageNumbers
			// 
			this.PrintSettings_showPageNumbers.AutoSize = true;
			this.PrintSettings_showPageNumbers.Location = new System.Drawing.Point(20, 63);
			this.PrintSettings_showPageNumbers.Name = "PrintSettings_showPageNumbers";
			this.PrintSettings_showPageNumbers.Size = new System.Drawing.Size(103, 17);
			this.PrintSettings_showPageNumbers.TabIndex = 2;
			this.PrintSettings_showPageNumbers.Text = "numeri di pagina";
			// 
			// PrintSettings_showHeaderFooter
			// 
			this.PrintSettings_showHeaderFooter.AutoSize = true;
			this.PrintSettings_showHeaderFooter.Location = new System.Drawing.Point(20, 42);
			this.PrintSettings_showHeaderFooter.Name = "PrintSettings_showHeaderFooter";
			this.PrintSettings_showHeaderFooter.Size = new System.Drawing.Size(115, 17);
			this.PrintSettings_showHeaderFooter.TabIndex = 1;
			this.PrintSettings_showHeaderFooter.Text = "stampa intestazioni";
			// 
			// PrintSettings
			// 
			this.PrintSettings.AutoSize = true;
			this.PrintSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.PrintSettings.ForeColor = System.Drawing.Color.SteelBlue;
			this.PrintSettings.Location = new System.Drawing.Point(15, 4);
			this.PrintSettings.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.PrintSettings.Name = "PrintSettings";
			this.PrintSettings.Size = new System.Drawing.Size(159, 20);
			this.PrintSettings.TabIndex = 0;
			this.PrintSettings.Text = "preferenze di stampa";
			// 
			// tabMeasure
			// 
			this.tabMeasure.BackColor = System.Drawing.SystemColors.Control;
			this.tabMeasure.Controls.Add(this.sys_tabs);
			this.tabMeasure.Controls.Add(this.MeasureSystem_ImperialSys);
			this.tabMeasure.Controls.Add(this.MeasureSystem);
			this.tabMeasure.Controls.Add(this.MeasureSystem_desc);
			this.tabMeasure.Controls.Add(this.MeasureSystem_InternationalSys);
			this.tabMeasure.Controls.Add(this.MeasureSystem_CustomizedSys);
			this.tabMeasure.Location = new System.Drawing.Point(174, 4);
			this.tabMeasure.Name = "tabMeasure";
			this.tabMeasure.Padding = new System.Windows.Forms.Padding(12);
			this.tabMeasure.Size = new System.Drawing.Size(673, 563);
			this.tabMeasure.TabIndex = 2;
			this.tabMeasure.Text = "measure";
			// 
			// sys_tabs
			// 
			this.sys_tabs.Controls.Add(this.MS_tab_power_fc);
			this.sys_tabs.Controls.Add(this.MS_tab_power_ch);
			this.sys_tabs.Controls.Add(this.MS_tab_fan);
			this.sys_tabs.Controls.Add(this.MS_tab_water);
			this.sys_tabs.Controls.Add(this.MS_tab_other);
			this.sys_tabs.Location = new System.Drawing.Point(39, 160);
			this.sys_tabs.Name = "sys_tabs";
			this.sys_tabs.SelectedIndex = 0;
			this.sys_tabs.Size = new System.Drawing.Size(619, 299);
			this.sys_tabs.Style = MetroFramework.MetroColorStyle.Orange;
			this.sys_tabs.TabIndex = 5;
			this.sys_tabs.UseCustomBackColor = true;
			this.sys_tabs.UseSelectable = true;
			// 
			// MS_tab_power_fc
			// 
			this.MS_tab_power_fc.BackColor = System.Drawing.SystemColors.Control;
			this.MS_tab_power_fc.Controls.Add(this.power_table_fc);
			this.MS_tab_power_fc.HorizontalScrollbarBarColor = true;
			this.MS_tab_power_fc.HorizontalScrollbarHighlightOnWheel = false;
			this.MS_tab_power_fc.HorizontalScrollbarSize = 10;
			this.MS_tab_power_fc.Location = new System.Drawing.Point(4, 38);
			this.MS_tab_power_fc.Name = "MS_tab_power_fc";
			this.MS_tab_power_fc.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.MS_tab_power_fc.Size = new System.Drawing.Size(611, 257);
			this.MS_tab_power_fc.TabIndex = 0;
			this.MS_tab_power_fc.Text = "potenze (fancoil)";
			this.MS_tab_power_fc.UseCustomBackColor = true;
			this.MS_tab_power_fc.VerticalScrollbarBarColor = true;
			this.MS_tab_power_fc.VerticalScrollbarHighlightOnWheel = false;
			this.MS_tab_power_fc.VerticalScrollbarSize = 10;
			// 
			// power_table_fc
			// 
			this.power_table_fc.AutoSize = true;
			this.power_table_fc.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.power_table_fc.ColumnCount = 2;
			this.power_table_fc.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.power_table_fc.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.power_table_fc.Controls.Add(this.MS_HeatingEfficiency_fc, 0, 5);
			this.power_table_fc.Controls.Add(this.combo_coolingAbsorbed_fc, 1, 1);
			this.power_table_fc.Controls.Add(this.MS_CoolingAbsorbed_fc, 0, 1);
			this.power_table_fc.Controls.Add(this.MS_CoolingCapacity_fc, 0, 0);
			this.power_table_fc.Controls.Add(this.combo_coolingCapacity_fc, 1, 0);
			this.power_table_fc.Controls.Add(this.MS_HeatingAbsorbed_fc, 0, 4);
			this.power_table_fc.Controls.Add(this.combo_heatingAbsorbed_fc, 1, 4);
			this.power_table_fc.Controls.Add(this.MS_HeatingCapacity_fc, 0, 3);
			this.power_table_fc.Controls.Add(this.combo_heatingCapacity_fc, 1, 3);
			this.power_table_fc.Controls.Add(this.MS_CoolingEfficiency_fc, 0, 2);
			this.power_table_fc.Controls.Add(this.combo_coolingCOP_fc, 1, 2);
			this.power_table_fc.Controls.Add(this.combo_heatingCOP_fc, 1, 5);
			this.power_table_fc.Dock = System.Windows.Forms.DockStyle.Top;
			this.power_table_fc.Location = new System.Drawing.Point(0, 10);
			this.power_table_fc.Name = "power_table_fc";
			this.power_table_fc.RowCount = 6;
			this.power_table_fc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_fc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_fc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_fc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_fc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_fc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_fc.Size = new System.Drawing.Size(611, 210);
			this.power_table_fc.TabIndex = 2;
			// 
			// MS_HeatingEfficiency_fc
			// 
			this.MS_HeatingEfficiency_fc.AutoSize = true;
			this.MS_HeatingEfficiency_fc.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_HeatingEfficiency_fc.Location = new System.Drawing.Point(3, 175);
			this.MS_HeatingEfficiency_fc.Name = "MS_HeatingEfficiency_fc";
			this.MS_HeatingEfficiency_fc.Size = new System.Drawing.Size(63, 35);
			this.MS_HeatingEfficiency_fc.TabIndex = 10;
			this.MS_HeatingEfficiency_fc.Text = "cop a caldo";
			this.MS_HeatingEfficiency_fc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_coolingAbsorbed_fc
			// 
			this.combo_coolingAbsorbed_fc.FormattingEnabled = true;
			this.combo_coolingAbsorbed_fc.ItemHeight = 23;
			this.combo_coolingAbsorbed_fc.Location = new System.Drawing.Point(328, 38);
			this.combo_coolingAbsorbed_fc.Name = "combo_coolingAbsorbed_fc";
			this.combo_coolingAbsorbed_fc.Size = new System.Drawing.Size(280, 29);
			this.combo_coolingAbsorbed_fc.TabIndex = 3;
			this.combo_coolingAbsorbed_fc.UseSelectable = true;
			// 
			// MS_CoolingAbsorbed_fc
			// 
			this.MS_CoolingAbsorbed_fc.AutoSize = true;
			this.MS_CoolingAbsorbed_fc.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_CoolingAbsorbed_fc.Location = new System.Drawing.Point(3, 35);
			this.MS_CoolingAbsorbed_fc.Name = "MS_CoolingAbsorbed_fc";
			this.MS_CoolingAbsorbed_fc.Size = new System.Drawing.Size(132, 35);
			this.MS_CoolingAbsorbed_fc.TabIndex = 2;
			this.MS_CoolingAbsorbed_fc.Text = "potenza assorbita a freddo";
			this.MS_CoolingAbsorbed_fc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MS_CoolingCapacity_fc
			// 
			this.MS_CoolingCapacity_fc.AutoSize = true;
			this.MS_CoolingCapacity_fc.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_CoolingCapacity_fc.Location = new System.Drawing.Point(3, 0);
			this.MS_CoolingCapacity_fc.Name = "MS_CoolingCapacity_fc";
			this.MS_CoolingCapacity_fc.Size = new System.Drawing.Size(110, 35);
			this.MS_CoolingCapacity_fc.TabIndex = 0;
			this.MS_CoolingCapacity_fc.Text = "potenza resa a freddo";
			this.MS_CoolingCapacity_fc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_coolingCapacity_fc
			// 
			this.combo_coolingCapacity_fc.FormattingEnabled = true;
			this.combo_coolingCapacity_fc.ItemHeight = 23;
			this.combo_coolingCapacity_fc.Location = new System.Drawing.Point(328, 3);
			this.combo_coolingCapacity_fc.Name = "combo_coolingCapacity_fc";
			this.combo_coolingCapacity_fc.Size = new System.Drawing.Size(280, 29);
			this.combo_coolingCapacity_fc.TabIndex = 1;
			this.combo_coolingCapacity_fc.UseSelectable = true;
			// 
			// MS_HeatingAbsorbed_fc
			// 
			this.MS_HeatingAbsorbed_fc.AutoSize = true;
			this.MS_HeatingAbsorbed_fc.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_HeatingAbsorbed_fc.Location = new System.Drawing.Point(3, 140);
			this.MS_HeatingAbsorbed_fc.Name = "MS_HeatingAbsorbed_fc";
			this.MS_HeatingAbsorbed_fc.Size = new System.Drawing.Size(128, 35);
			this.MS_HeatingAbsorbed_fc.TabIndex = 6;
			this.MS_HeatingAbsorbed_fc.Text = "potenza assorbita a caldo";
			this.MS_HeatingAbsorbed_fc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_heatingAbsorbed_fc
			// 
			this.combo_heatingAbsorbed_fc.FormattingEnabled = true;
			this.combo_heatingAbsorbed_fc.ItemHeight = 23;
			this.combo_heatingAbsorbed_fc.Location = new System.Drawing.Point(328, 143);
			this.combo_heatingAbsorbed_fc.Name = "combo_heatingAbsorbed_fc";
			this.combo_heatingAbsorbed_fc.Size = new System.Drawing.Size(280, 29);
			this.combo_heatingAbsorbed_fc.TabIndex = 7;
			this.combo_heatingAbsorbed_fc.UseSelectable = true;
			// 
			// MS_HeatingCapacity_fc
			// 
			this.MS_HeatingCapacity_fc.AutoSize = true;
			this.MS_HeatingCapacity_fc.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_HeatingCapacity_fc.Location = new System.Drawing.Point(3, 105);
			this.MS_HeatingCapacity_fc.Name = "MS_HeatingCapacity_fc";
			this.MS_HeatingCapacity_fc.Size = new System.Drawing.Size(106, 35);
			this.MS_HeatingCapacity_fc.TabIndex = 4;
			this.MS_HeatingCapacity_fc.Text = "potenza resa a caldo";
			this.MS_HeatingCapacity_fc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_heatingCapacity_fc
			// 
			this.combo_heatingCapacity_fc.FormattingEnabled = true;
			this.combo_heatingCapacity_fc.ItemHeight = 23;
			this.combo_heatingCapacity_fc.Location = new System.Drawing.Point(328, 108);
			this.combo_heatingCapacity_fc.Name = "combo_heatingCapacity_fc";
			this.combo_heatingCapacity_fc.Size = new System.Drawing.Size(280, 29);
			this.combo_heatingCapacity_fc.TabIndex = 5;
			this.combo_heatingCapacity_fc.UseSelectable = true;
			// 
			// MS_CoolingEfficiency_fc
			// 
			this.MS_CoolingEfficiency_fc.AutoSize = true;
			this.MS_CoolingEfficiency_fc.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_CoolingEfficiency_fc.Location = new System.Drawing.Point(3, 70);
			this.MS_CoolingEfficiency_fc.Name = "MS_CoolingEfficiency_fc";
			this.MS_CoolingEfficiency_fc.Size = new System.Drawing.Size(67, 35);
			this.MS_CoolingEfficiency_fc.TabIndex = 8;
			this.MS_CoolingEfficiency_fc.Text = "cop a freddo";
			this.MS_CoolingEfficiency_fc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_coolingCOP_fc
			// 
			this.combo_coolingCOP_fc.FormattingEnabled = true;
			this.combo_coolingCOP_fc.ItemHeight = 23;
			this.combo_coolingCOP_fc.Location = new System.Drawing.Point(328, 73);
			this.combo_coolingCOP_fc.Name = "combo_coolingCOP_fc";
			this.combo_coolingCOP_fc.Size = new System.Drawing.Size(280, 29);
			this.combo_coolingCOP_fc.TabIndex = 9;
			this.combo_coolingCOP_fc.UseSelectable = true;
			// 
			// combo_heatingCOP_fc
			// 
			this.combo_heatingCOP_fc.FormattingEnabled = true;
			this.combo_heatingCOP_fc.ItemHeight = 23;
			this.combo_heatingCOP_fc.Location = new System.Drawing.Point(328, 178);
			this.combo_heatingCOP_fc.Name = "combo_heatingCOP_fc";
			this.combo_heatingCOP_fc.Size = new System.Drawing.Size(280, 29);
			this.combo_heatingCOP_fc.TabIndex = 11;
			this.combo_heatingCOP_fc.UseSelectable = true;
			// 
			// MS_tab_power_ch
			// 
			this.MS_tab_power_ch.BackColor = System.Drawing.SystemColors.Control;
			this.MS_tab_power_ch.Controls.Add(this.power_table_ch);
			this.MS_tab_power_ch.HorizontalScrollbarBarColor = true;
			this.MS_tab_power_ch.HorizontalScrollbarHighlightOnWheel = false;
			this.MS_tab_power_ch.HorizontalScrollbarSize = 10;
			this.MS_tab_power_ch.Location = new System.Drawing.Point(4, 38);
			this.MS_tab_power_ch.Name = "MS_tab_power_ch";
			this.MS_tab_power_ch.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.MS_tab_power_ch.Size = new System.Drawing.Size(611, 257);
			this.MS_tab_power_ch.TabIndex = 4;
			this.MS_tab_power_ch.Text = "potenze (chiller)";
			this.MS_tab_power_ch.UseCustomBackColor = true;
			this.MS_tab_power_ch.VerticalScrollbarBarColor = true;
			this.MS_tab_power_ch.VerticalScrollbarHighlightOnWheel = false;
			this.MS_tab_power_ch.VerticalScrollbarSize = 10;
			// 
			// power_table_ch
			// 
			this.power_table_ch.AutoSize = true;
			this.power_table_ch.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.power_table_ch.ColumnCount = 2;
			this.power_table_ch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.power_table_ch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.power_table_ch.Controls.Add(this.MS_HeatingEfficiency_ch, 0, 5);
			this.power_table_ch.Controls.Add(this.combo_coolingAbsorbed_ch, 1, 1);
			this.power_table_ch.Controls.Add(this.MS_CoolingAbsorbed_ch, 0, 1);
			this.power_table_ch.Controls.Add(this.MS_CoolingCapacity_ch, 0, 0);
			this.power_table_ch.Controls.Add(this.combo_coolingCapacity_ch, 1, 0);
			this.power_table_ch.Controls.Add(this.MS_HeatingAbsorbed_ch, 0, 4);
			this.power_table_ch.Controls.Add(this.combo_heatingAbsorbed_ch, 1, 4);
			this.power_table_ch.Controls.Add(this.MS_HeatingCapacity_ch, 0, 3);
			this.power_table_ch.Controls.Add(this.combo_heatingCapacity_ch, 1, 3);
			this.power_table_ch.Controls.Add(this.MS_CoolingEfficiency_ch, 0, 2);
			this.power_table_ch.Controls.Add(this.combo_coolingCOP_ch, 1, 2);
			this.power_table_ch.Controls.Add(this.combo_heatingCOP_ch, 1, 5);
			this.power_table_ch.Dock = System.Windows.Forms.DockStyle.Top;
			this.power_table_ch.Location = new System.Drawing.Point(0, 10);
			this.power_table_ch.Name = "power_table_ch";
			this.power_table_ch.RowCount = 6;
			this.power_table_ch.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_ch.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_ch.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_ch.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_ch.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_ch.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
			this.power_table_ch.Size = new System.Drawing.Size(611, 210);
			this.power_table_ch.TabIndex = 3;
			// 
			// MS_HeatingEfficiency_ch
			// 
			this.MS_HeatingEfficiency_ch.AutoSize = true;
			this.MS_HeatingEfficiency_ch.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_HeatingEfficiency_ch.Location = new System.Drawing.Point(3, 175);
			this.MS_HeatingEfficiency_ch.Name = "MS_HeatingEfficiency_ch";
			this.MS_HeatingEfficiency_ch.Size = new System.Drawing.Size(63, 35);
			this.MS_HeatingEfficiency_ch.TabIndex = 10;
			this.MS_HeatingEfficiency_ch.Text = "cop a caldo";
			this.MS_HeatingEfficiency_ch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_coolingAbsorbed_ch
			// 
			this.combo_coolingAbsorbed_ch.FormattingEnabled = true;
			this.combo_coolingAbsorbed_ch.ItemHeight = 23;
			this.combo_coolingAbsorbed_ch.Location = new System.Drawing.Point(328, 38);
			this.combo_coolingAbsorbed_ch.Name = "combo_coolingAbsorbed_ch";
			this.combo_coolingAbsorbed_ch.Size = new System.Drawing.Size(280, 29);
			this.combo_coolingAbsorbed_ch.TabIndex = 3;
			this.combo_coolingAbsorbed_ch.UseSelectable = true;
			// 
			// MS_CoolingAbsorbed_ch
			// 
			this.MS_CoolingAbsorbed_ch.AutoSize = true;
			this.MS_CoolingAbsorbed_ch.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_CoolingAbsorbed_ch.Location = new System.Drawing.Point(3, 35);
			this.MS_CoolingAbsorbed_ch.Name = "MS_CoolingAbsorbed_ch";
			this.MS_CoolingAbsorbed_ch.Size = new System.Drawing.Size(132, 35);
			this.MS_CoolingAbsorbed_ch.TabIndex = 2;
			this.MS_CoolingAbsorbed_ch.Text = "potenza assorbita a freddo";
			this.MS_CoolingAbsorbed_ch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MS_CoolingCapacity_ch
			// 
			this.MS_CoolingCapacity_ch.AutoSize = true;
			this.MS_CoolingCapacity_ch.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_CoolingCapacity_ch.Location = new System.Drawing.Point(3, 0);
			this.MS_CoolingCapacity_ch.Name = "MS_CoolingCapacity_ch";
			this.MS_CoolingCapacity_ch.Size = new System.Drawing.Size(110, 35);
			this.MS_CoolingCapacity_ch.TabIndex = 0;
			this.MS_CoolingCapacity_ch.Text = "potenza resa a freddo";
			this.MS_CoolingCapacity_ch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_coolingCapacity_ch
			// 
			this.combo_coolingCapacity_ch.FormattingEnabled = true;
			this.combo_coolingCapacity_ch.ItemHeight = 23;
			this.combo_coolingCapacity_ch.Location = new System.Drawing.Point(328, 3);
			this.combo_coolingCapacity_ch.Name = "combo_coolingCapacity_ch";
			this.combo_coolingCapacity_ch.Size = new System.Drawing.Size(280, 29);
			this.combo_coolingCapacity_ch.TabIndex = 1;
			this.combo_coolingCapacity_ch.UseSelectable = true;
			// 
			// MS_HeatingAbsorbed_ch
			// 
			this.MS_HeatingAbsorbed_ch.AutoSize = true;
			this.MS_HeatingAbsorbed_ch.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_HeatingAbsorbed_ch.Location = new System.Drawing.Point(3, 140);
			this.MS_HeatingAbsorbed_ch.Name = "MS_HeatingAbsorbed_ch";
			this.MS_HeatingAbsorbed_ch.Size = new System.Drawing.Size(128, 35);
			this.MS_HeatingAbsorbed_ch.TabIndex = 6;
			this.MS_HeatingAbsorbed_ch.Text = "potenza assorbita a caldo";
			this.MS_HeatingAbsorbed_ch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_heatingAbsorbed_ch
			// 
			this.combo_heatingAbsorbed_ch.FormattingEnabled = true;
			this.combo_heatingAbsorbed_ch.ItemHeight = 23;
			this.combo_heatingAbsorbed_ch.Location = new System.Drawing.Point(328, 143);
			this.combo_heatingAbsorbed_ch.Name = "combo_heatingAbsorbed_ch";
			this.combo_heatingAbsorbed_ch.Size = new System.Drawing.Size(280, 29);
			this.combo_heatingAbsorbed_ch.TabIndex = 7;
			this.combo_heatingAbsorbed_ch.UseSelectable = true;
			// 
			// MS_HeatingCapacity_ch
			// 
			this.MS_HeatingCapacity_ch.AutoSize = true;
			this.MS_HeatingCapacity_ch.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_HeatingCapacity_ch.Location = new System.Drawing.Point(3, 105);
			this.MS_HeatingCapacity_ch.Name = "MS_HeatingCapacity_ch";
			this.MS_HeatingCapacity_ch.Size = new System.Drawing.Size(106, 35);
			this.MS_HeatingCapacity_ch.TabIndex = 4;
			this.MS_HeatingCapacity_ch.Text = "potenza resa a caldo";
			this.MS_HeatingCapacity_ch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_heatingCapacity_ch
			// 
			this.combo_heatingCapacity_ch.FormattingEnabled = true;
			this.combo_heatingCapacity_ch.ItemHeight = 23;
			this.combo_heatingCapacity_ch.Location = new System.Drawing.Point(328, 108);
			this.combo_heatingCapacity_ch.Name = "combo_heatingCapacity_ch";
			this.combo_heatingCapacity_ch.Size = new System.Drawing.Size(280, 29);
			this.combo_heatingCapacity_ch.TabIndex = 5;
			this.combo_heatingCapacity_ch.UseSelectable = true;
			// 
			// MS_CoolingEfficiency_ch
			// 
			this.MS_CoolingEfficiency_ch.AutoSize = true;
			this.MS_CoolingEfficiency_ch.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_CoolingEfficiency_ch.Location = new System.Drawing.Point(3, 70);
			this.MS_CoolingEfficiency_ch.Name = "MS_CoolingEfficiency_ch";
			this.MS_CoolingEfficiency_ch.Size = new System.Drawing.Size(67, 35);
			this.MS_CoolingEfficiency_ch.TabIndex = 8;
			this.MS_CoolingEfficiency_ch.Text = "cop a freddo";
			this.MS_CoolingEfficiency_ch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_coolingCOP_ch
			// 
			this.combo_coolingCOP_ch.FormattingEnabled = true;
			this.combo_coolingCOP_ch.ItemHeight = 23;
			this.combo_coolingCOP_ch.Location = new System.Drawing.Point(328, 73);
			this.combo_coolingCOP_ch.Name = "combo_coolingCOP_ch";
			this.combo_coolingCOP_ch.Size = new System.Drawing.Size(280, 29);
			this.combo_coolingCOP_ch.TabIndex = 9;
			this.combo_coolingCOP_ch.UseSelectable = true;
			// 
			// combo_heatingCOP_ch
			// 
			this.combo_heatingCOP_ch.FormattingEnabled = true;
			this.combo_heatingCOP_ch.ItemHeight = 23;
			this.combo_heatingCOP_ch.Location = new System.Drawing.Point(328, 178);
			this.combo_heatingCOP_ch.Name = "combo_heatingCOP_ch";
			this.combo_heatingCOP_ch.Size = new System.Drawing.Size(280, 29);
			this.combo_heatingCOP_ch.TabIndex = 11;
			this.combo_heatingCOP_ch.UseSelectable = true;
			// 
			// MS_tab_fan
			// 
			this.MS_tab_fan.BackColor = System.Drawing.SystemColors.Control;
			this.MS_tab_fan.Controls.Add(this.air_table);
			this.MS_tab_fan.HorizontalScrollbarBarColor = true;
			this.MS_tab_fan.HorizontalScrollbarHighlightOnWheel = false;
			this.MS_tab_fan.HorizontalScrollbarSize = 10;
			this.MS_tab_fan.Location = new System.Drawing.Point(4, 38);
			this.MS_tab_fan.Name = "MS_tab_fan";
			this.MS_tab_fan.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.MS_tab_fan.Size = new System.Drawing.Size(611, 257);
			this.MS_tab_fan.TabIndex = 1;
			this.MS_tab_fan.Text = "aria";
			this.MS_tab_fan.UseCustomBackColor = true;
			this.MS_tab_fan.VerticalScrollbarBarColor = true;
			this.MS_tab_fan.VerticalScrollbarHighlightOnWheel = false;
			this.MS_tab_fan.VerticalScrollbarSize = 10;
			// 
			// air_table
			// 
			this.air_table.AutoSize = true;
			this.air_table.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.air_table.ColumnCount = 2;
			this.air_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.air_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.air_table.Controls.Add(this.MS_AirFlow, 0, 1);
			this.air_table.Controls.Add(this.MS_AirTemperature, 0, 0);
			this.air_table.Controls.Add(this.combo_airTemperature, 1, 0);
			this.air_table.Controls.Add(this.MS_FanRears, 0, 2);
			this.air_table.Controls.Add(this.combo_fanRears, 1, 2);
			this.air_table.Controls.Add(this.MS_AirDrops, 0, 3);
			this.air_table.Controls.Add(this.combo_airDrops, 1, 3);
			this.air_table.Controls.Add(this.MS_AirHeads, 0, 4);
			this.air_table.Controls.Add(this.combo_airHeads, 1, 4);
			this.air_table.Controls.Add(this.combo_airFlow, 1, 1);
			this.air_table.Dock = System.Windows.Forms.DockStyle.Top;
			this.air_table.Location = new System.Drawing.Point(0, 10);
			this.air_table.Name = "air_table";
			this.air_table.RowCount = 5;
			this.air_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.air_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.air_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.air_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.air_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.air_table.Size = new System.Drawing.Size(611, 175);
			this.air_table.TabIndex = 3;
			// 
			// MS_AirFlow
			// 
			this.MS_AirFlow.AutoSize = true;
			this.MS_AirFlow.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_AirFlow.Location = new System.Drawing.Point(3, 35);
			this.MS_AirFlow.Name = "MS_AirFlow";
			this.MS_AirFlow.Size = new System.Drawing.Size(60, 35);
			this.MS_AirFlow.TabIndex = 2;
			this.MS_AirFlow.Text = "portata aria";
			this.MS_AirFlow.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MS_AirTemperature
			// 
			this.MS_AirTemperature.AutoSize = true;
			this.MS_AirTemperature.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_AirTemperature.Location = new System.Drawing.Point(3, 0);
			this.MS_AirTemperature.Name = "MS_AirTemperature";
			this.MS_AirTemperature.Size = new System.Drawing.Size(83, 35);
			this.MS_AirTemperature.TabIndex = 0;
			this.MS_AirTemperature.Text = "temperatura aria";
			this.MS_AirTemperature.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_airTemperature
			// 
			this.combo_airTemperature.FormattingEnabled = true;
			this.combo_airTemperature.ItemHeight = 23;
			this.combo_airTemperature.Location = new System.Drawing.Point(328, 3);
			this.combo_airTemperature.Name = "combo_airTemperature";
			this.combo_airTemperature.Size = new System.Drawing.Size(280, 29);
			this.combo_airTemperature.TabIndex = 1;
			this.combo_airTemperature.UseSelectable = true;
			// 
			// MS_FanRears
			// 
			this.MS_FanRears.AutoSize = true;
			this.MS_FanRears.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_FanRears.Location = new System.Drawing.Point(3, 70);
			this.MS_FanRears.Name = "MS_FanRears";
			this.MS_FanRears.Size = new System.Drawing.Size(72, 35);
			this.MS_FanRears.TabIndex = 4;
			this.MS_FanRears.Text = "giri ventilatore";
			this.MS_FanRears.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_fanRears
			// 
			this.combo_fanRears.FormattingEnabled = true;
			this.combo_fanRears.ItemHeight = 23;
			this.combo_fanRears.Location = new System.Drawing.Point(328, 73);
			this.combo_fanRears.Name = "combo_fanRears";
			this.combo_fanRears.Size = new System.Drawing.Size(280, 29);
			this.combo_fanRears.TabIndex = 5;
			this.combo_fanRears.UseSelectable = true;
			// 
			// MS_AirDrops
			// 
			this.MS_AirDrops.AutoSize = true;
			this.MS_AirDrops.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_AirDrops.Location = new System.Drawing.Point(3, 105);
			this.MS_AirDrops.Name = "MS_AirDrops";
			this.MS_AirDrops.Size = new System.Drawing.Size(102, 35);
			this.MS_AirDrops.TabIndex = 6;
			this.MS_AirDrops.Text = "perdite di carico aria";
			this.MS_AirDrops.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_airDrops
			// 
			this.combo_airDrops.FormattingEnabled = true;
			this.combo_airDrops.ItemHeight = 23;
			this.combo_airDrops.Location = new System.Drawing.Point(328, 108);
			this.combo_airDrops.Name = "combo_airDrops";
			this.combo_airDrops.Size = new System.Drawing.Size(280, 29);
			this.combo_airDrops.TabIndex = 7;
			this.combo_airDrops.UseSelectable = true;
			// 
			// MS_AirHeads
			// 
			this.MS_AirHeads.AutoSize = true;
			this.MS_AirHeads.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_AirHeads.Location = new System.Drawing.Point(3, 140);
			this.MS_AirHeads.Name = "MS_AirHeads";
			this.MS_AirHeads.Size = new System.Drawing.Size(79, 35);
			this.MS_AirHeads.TabIndex = 8;
			this.MS_AirHeads.Text = "prevalenza aria";
			this.MS_AirHeads.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_airHeads
			// 
			this.combo_airHeads.FormattingEnabled = true;
			this.combo_airHeads.ItemHeight = 23;
			this.combo_airHeads.Location = new System.Drawing.Point(328, 143);
			this.combo_airHeads.Name = "combo_airHeads";
			this.combo_airHeads.Size = new System.Drawing.Size(280, 29);
			this.combo_airHeads.TabIndex = 9;
			this.combo_airHeads.UseSelectable = true;
			// 
			// combo_airFlow
			// 
			this.combo_airFlow.FormattingEnabled = true;
			this.combo_airFlow.ItemHeight = 23;
			this.combo_airFlow.Location = new System.Drawing.Point(328, 38);
			this.combo_airFlow.Name = "combo_airFlow";
			this.combo_airFlow.Size = new System.Drawing.Size(280, 29);
			this.combo_airFlow.TabIndex = 3;
			this.combo_airFlow.UseSelectable = true;
			// 
			// MS_tab_water
			// 
			this.MS_tab_water.BackColor = System.Drawing.SystemColors.Control;
			this.MS_tab_water.Controls.Add(this.water_table);
			this.MS_tab_water.HorizontalScrollbarBarColor = true;
			this.MS_tab_water.HorizontalScrollbarHighlightOnWheel = false;
			this.MS_tab_water.HorizontalScrollbarSize = 10;
			this.MS_tab_water.Location = new System.Drawing.Point(4, 38);
			this.MS_tab_water.Name = "MS_tab_water";
			this.MS_tab_water.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.MS_tab_water.Size = new System.Drawing.Size(611, 257);
			this.MS_tab_water.TabIndex = 2;
			this.MS_tab_water.Text = "acqua";
			this.MS_tab_water.UseCustomBackColor = true;
			this.MS_tab_water.VerticalScrollbarBarColor = true;
			this.MS_tab_water.VerticalScrollbarHighlightOnWheel = false;
			this.MS_tab_water.VerticalScrollbarSize = 10;
			// 
			// water_table
			// 
			this.water_table.AutoSize = true;
			this.water_table.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.water_table.ColumnCount = 2;
			this.water_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.water_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.water_table.Controls.Add(this.MS_FoulingFactor, 0, 6);
			this.water_table.Controls.Add(this.combo_Fouling, 0, 6);
			this.water_table.Controls.Add(this.combo_waterFlow, 1, 1);
			this.water_table.Controls.Add(this.MS_WaterFlow, 0, 1);
			this.water_table.Controls.Add(this.MS_WaterTemperature, 0, 0);
			this.water_table.Controls.Add(this.combo_waterTemperature, 1, 0);
			this.water_table.Controls.Add(this.combo_waterHeads, 1, 5);
			this.water_table.Controls.Add(this.combo_waterDrops, 1, 4);
			this.water_table.Controls.Add(this.MS_WaterHeads, 0, 5);
			this.water_table.Controls.Add(this.MS_WaterDrops, 0, 4);
			this.water_table.Controls.Add(this.MS_WaterVolume, 0, 3);
			this.water_table.Controls.Add(this.combo_waterVolume, 1, 3);
			this.water_table.Controls.Add(this.MS_WaterMass, 0, 2);
			this.water_table.Controls.Add(this.combo_waterMass, 1, 2);
			this.water_table.Dock = System.Windows.Forms.DockStyle.Top;
			this.water_table.Location = new System.Drawing.Point(0, 10);
			this.water_table.Name = "water_table";
			this.water_table.RowCount = 7;
			this.water_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.water_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.water_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.water_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.water_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.water_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.water_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.water_table.Size = new System.Drawing.Size(611, 245);
			this.water_table.TabIndex = 4;
			// 
			// MS_FoulingFactor
			// 
			this.MS_FoulingFactor.AutoSize = true;
			this.MS_FoulingFactor.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_FoulingFactor.Location = new System.Drawing.Point(3, 210);
			this.MS_FoulingFactor.Name = "MS_FoulingFactor";
			this.MS_FoulingFactor.Size = new System.Drawing.Size(112, 35);
			this.MS_FoulingFactor.TabIndex = 10;
			this.MS_FoulingFactor.Text = "fattore di sporcamento";
			this.MS_FoulingFactor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_Fouling
			// 
			this.combo_Fouling.FormattingEnabled = true;
			this.combo_Fouling.ItemHeight = 23;
			this.combo_Fouling.Location = new System.Drawing.Point(328, 213);
			this.combo_Fouling.Name = "combo_Fouling";
			this.combo_Fouling.Size = new System.Drawing.Size(280, 29);
			this.combo_Fouling.TabIndex = 11;
			this.combo_Fouling.UseSelectable = true;
			// 
			// combo_waterFlow
			// 
			this.combo_waterFlow.FormattingEnabled = true;
			this.combo_waterFlow.ItemHeight = 23;
			this.combo_waterFlow.Location = new System.Drawing.Point(328, 38);
			this.combo_waterFlow.Name = "combo_waterFlow";
			this.combo_waterFlow.Size = new System.Drawing.Size(280, 29);
			this.combo_waterFlow.TabIndex = 3;
			this.combo_waterFlow.UseSelectable = true;
			// 
			// MS_WaterFlow
			// 
			this.MS_WaterFlow.AutoSize = true;
			this.MS_WaterFlow.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_WaterFlow.Location = new System.Drawing.Point(3, 35);
			this.MS_WaterFlow.Name = "MS_WaterFlow";
			this.MS_WaterFlow.Size = new System.Drawing.Size(73, 35);
			this.MS_WaterFlow.TabIndex = 2;
			this.MS_WaterFlow.Text = "portata acqua";
			this.MS_WaterFlow.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MS_WaterTemperature
			// 
			this.MS_WaterTemperature.AutoSize = true;
			this.MS_WaterTemperature.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_WaterTemperature.Location = new System.Drawing.Point(3, 0);
			this.MS_WaterTemperature.Name = "MS_WaterTemperature";
			this.MS_WaterTemperature.Size = new System.Drawing.Size(96, 35);
			this.MS_WaterTemperature.TabIndex = 0;
			this.MS_WaterTemperature.Text = "temperatura acqua";
			this.MS_WaterTemperature.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_waterTemperature
			// 
			this.combo_waterTemperature.FormattingEnabled = true;
			this.combo_waterTemperature.ItemHeight = 23;
			this.combo_waterTemperature.Location = new System.Drawing.Point(328, 3);
			this.combo_waterTemperature.Name = "combo_waterTemperature";
			this.combo_waterTemperature.Size = new System.Drawing.Size(280, 29);
			this.combo_waterTemperature.TabIndex = 1;
			this.combo_waterTemperature.UseSelectable = true;
			// 
			// combo_waterHeads
			// 
			this.combo_waterHeads.FormattingEnabled = true;
			this.combo_waterHeads.ItemHeight = 23;
			this.combo_waterHeads.Location = new System.Drawing.Point(328, 178);
			this.combo_waterHeads.Name = "combo_waterHeads";
			this.combo_waterHeads.Size = new System.Drawing.Size(280, 29);
			this.combo_waterHeads.TabIndex = 9;
			this.combo_waterHeads.UseSelectable = true;
			// 
			// combo_waterDrops
			// 
			this.combo_waterDrops.FormattingEnabled = true;
			this.combo_waterDrops.ItemHeight = 23;
			this.combo_waterDrops.Location = new System.Drawing.Point(328, 143);
			this.combo_waterDrops.Name = "combo_waterDrops";
			this.combo_waterDrops.Size = new System.Drawing.Size(280, 29);
			this.combo_waterDrops.TabIndex = 7;
			this.combo_waterDrops.UseSelectable = true;
			// 
			// MS_WaterHeads
			// 
			this.MS_WaterHeads.AutoSize = true;
			this.MS_WaterHeads.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_WaterHeads.Location = new System.Drawing.Point(3, 175);
			this.MS_WaterHeads.Name = "MS_WaterHeads";
			this.MS_WaterHeads.Size = new System.Drawing.Size(92, 35);
			this.MS_WaterHeads.TabIndex = 8;
			this.MS_WaterHeads.Text = "prevalenza acqua";
			this.MS_WaterHeads.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MS_WaterDrops
			// 
			this.MS_WaterDrops.AutoSize = true;
			this.MS_WaterDrops.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_WaterDrops.Location = new System.Drawing.Point(3, 140);
			this.MS_WaterDrops.Name = "MS_WaterDrops";
			this.MS_WaterDrops.Size = new System.Drawing.Size(115, 35);
			this.MS_WaterDrops.TabIndex = 6;
			this.MS_WaterDrops.Text = "perdite di carico acqua";
			this.MS_WaterDrops.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MS_WaterVolume
			// 
			this.MS_WaterVolume.AutoSize = true;
			this.MS_WaterVolume.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_WaterVolume.Location = new System.Drawing.Point(3, 105);
			this.MS_WaterVolume.Name = "MS_WaterVolume";
			this.MS_WaterVolume.Size = new System.Drawing.Size(41, 35);
			this.MS_WaterVolume.TabIndex = 4;
			this.MS_WaterVolume.Text = "volume";
			this.MS_WaterVolume.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_waterVolume
			// 
			this.combo_waterVolume.FormattingEnabled = true;
			this.combo_waterVolume.ItemHeight = 23;
			this.combo_waterVolume.Location = new System.Drawing.Point(328, 108);
			this.combo_waterVolume.Name = "combo_waterVolume";
			this.combo_waterVolume.Size = new System.Drawing.Size(280, 29);
			this.combo_waterVolume.TabIndex = 5;
			this.combo_waterVolume.UseSelectable = true;
			// 
			// MS_WaterMass
			// 
			this.MS_WaterMass.AutoSize = true;
			this.MS_WaterMass.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_WaterMass.Location = new System.Drawing.Point(3, 70);
			this.MS_WaterMass.Name = "MS_WaterMass";
			this.MS_WaterMass.Size = new System.Drawing.Size(37, 35);
			this.MS_WaterMass.TabIndex = 12;
			this.MS_WaterMass.Text = "massa";
			this.MS_WaterMass.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_waterMass
			// 
			this.combo_waterMass.FormattingEnabled = true;
			this.combo_waterMass.ItemHeight = 23;
			this.combo_waterMass.Location = new System.Drawing.Point(328, 73);
			this.combo_waterMass.Name = "combo_waterMass";
			this.combo_waterMass.Size = new System.Drawing.Size(280, 29);
			this.combo_waterMass.TabIndex = 13;
			this.combo_waterMass.UseSelectable = true;
			// 
			// MS_tab_other
			// 
			this.MS_tab_other.BackColor = System.Drawing.SystemColors.Control;
			this.MS_tab_other.Controls.Add(this.other_table);
			this.MS_tab_other.HorizontalScrollbarBarColor = true;
			this.MS_tab_other.HorizontalScrollbarHighlightOnWheel = false;
			this.MS_tab_other.HorizontalScrollbarSize = 10;
			this.MS_tab_other.Location = new System.Drawing.Point(4, 38);
			this.MS_tab_other.Name = "MS_tab_other";
			this.MS_tab_other.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.MS_tab_other.Size = new System.Drawing.Size(611, 257);
			this.MS_tab_other.TabIndex = 3;
			this.MS_tab_other.Text = "altri";
			this.MS_tab_other.UseCustomBackColor = true;
			this.MS_tab_other.VerticalScrollbarBarColor = true;
			this.MS_tab_other.VerticalScrollbarHighlightOnWheel = false;
			this.MS_tab_other.VerticalScrollbarSize = 10;
			// 
			// other_table
			// 
			this.other_table.AutoSize = true;
			this.other_table.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.other_table.ColumnCount = 2;
			this.other_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.other_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.other_table.Controls.Add(this.MS_Weight, 0, 1);
			this.other_table.Controls.Add(this.MS_Sizes, 0, 0);
			this.other_table.Controls.Add(this.combo_otherSizes, 1, 0);
			this.other_table.Controls.Add(this.combo_otherWeight, 1, 1);
			this.other_table.Dock = System.Windows.Forms.DockStyle.Top;
			this.other_table.Location = new System.Drawing.Point(0, 10);
			this.other_table.Name = "other_table";
			this.other_table.RowCount = 2;
			this.other_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.other_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.other_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.other_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.other_table.Size = new System.Drawing.Size(611, 70);
			this.other_table.TabIndex = 5;
			// 
			// MS_Weight
			// 
			this.MS_Weight.AutoSize = true;
			this.MS_Weight.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_Weight.Location = new System.Drawing.Point(3, 35);
			this.MS_Weight.Name = "MS_Weight";
			this.MS_Weight.Size = new System.Drawing.Size(30, 35);
			this.MS_Weight.TabIndex = 2;
			this.MS_Weight.Text = "peso";
			this.MS_Weight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MS_Sizes
			// 
			this.MS_Sizes.AutoSize = true;
			this.MS_Sizes.Dock = System.Windows.Forms.DockStyle.Left;
			this.MS_Sizes.Location = new System.Drawing.Point(3, 0);
			this.MS_Sizes.Name = "MS_Sizes";
			this.MS_Sizes.Size = new System.Drawing.Size(56, 35);
			this.MS_Sizes.TabIndex = 0;
			this.MS_Sizes.Text = "dimensioni";
			this.MS_Sizes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo_otherSizes
			// 
			this.combo_otherSizes.FormattingEnabled = true;
			this.combo_otherSizes.ItemHeight = 23;
			this.combo_otherSizes.Location = new System.Drawing.Point(328, 3);
			this.combo_otherSizes.Name = "combo_otherSizes";
			this.combo_otherSizes.Size = new System.Drawing.Size(280, 29);
			this.combo_otherSizes.TabIndex = 1;
			this.combo_otherSizes.UseSelectable = true;
			// 
			// combo_otherWeight
			// 
			this.combo_otherWeight.FormattingEnabled = true;
			this.combo_otherWeight.ItemHeight = 23;
			this.combo_otherWeight.Location = new System.Drawing.Point(328, 38);
			this.combo_otherWeight.Name = "combo_otherWeight";
			this.combo_otherWeight.Size = new System.Drawing.Size(280, 29);
			this.combo_otherWeight.TabIndex = 3;
			this.combo_otherWeight.UseSelectable = true;
			// 
			// MeasureSystem_ImperialSys
			// 
			this.MeasureSystem_ImperialSys.AutoSize = true;
			this.MeasureSystem_ImperialSys.Location = new System.Drawing.Point(20, 105);
			this.MeasureSystem_ImperialSys.Name = "MeasureSystem_ImperialSys";
			this.MeasureSystem_ImperialSys.Size = new System.Drawing.Size(104, 17);
			this.MeasureSystem_ImperialSys.TabIndex = 3;
			this.MeasureSystem_ImperialSys.Text = "sistema imperiale";
			// 
			// MeasureSystem
			// 
			this.MeasureSystem.AutoSize = true;
			this.MeasureSystem.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.MeasureSystem.ForeColor = System.Drawing.Color.SteelBlue;
			this.MeasureSystem.Location = new System.Drawing.Point(15, 4);
			this.MeasureSystem.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.MeasureSystem.Name = "MeasureSystem";
			this.MeasureSystem.Size = new System.Drawing.Size(111, 20);
			this.MeasureSystem.TabIndex = 0;
			this.MeasureSystem.Text = "unità di misura";
			// 
			// MeasureSystem_desc
			// 
			this.MeasureSystem_desc.Location = new System.Drawing.Point(15, 39);
			this.MeasureSystem_desc.MinimumSize = new System.Drawing.Size(100, 0);
			this.MeasureSystem_desc.Name = "MeasureSystem_desc";
			this.MeasureSystem_desc.Size = new System.Drawing.Size(636, 42);
			this.MeasureSystem_desc.TabIndex = 1;
			this.MeasureSystem_desc.Text = "permette di scegliere il sistema di misura utilizzato nell\'applicazione.";
			// 
			// MeasureSystem_InternationalSys
			// 
			this.MeasureSystem_InternationalSys.AutoSize = true;
			this.MeasureSystem_InternationalSys.Location = new System.Drawing.Point(20, 84);
			this.MeasureSystem_InternationalSys.Name = "MeasureSystem_InternationalSys";
			this.MeasureSystem_InternationalSys.Size = new System.Drawing.Size(128, 17);
			this.MeasureSystem_InternationalSys.TabIndex = 2;
			this.MeasureSystem_InternationalSys.Text = "sistema internazionale";
			// 
			// MeasureSystem_CustomizedSys
			// 
			this.MeasureSystem_CustomizedSys.AutoSize = true;
			this.MeasureSystem_CustomizedSys.Location = new System.Drawing.Point(20, 126);
			this.MeasureSystem_CustomizedSys.Name = "MeasureSystem_CustomizedSys";
			this.MeasureSystem_CustomizedSys.Size = new System.Drawing.Size(130, 17);
			this.MeasureSystem_CustomizedSys.TabIndex = 4;
			this.MeasureSystem_CustomizedSys.Text = "sistema personalizzato";
			// 
			// tabUpdate
			// 
			this.tabUpdate.AutoScroll = true;
			this.tabUpdate.BackColor = System.Drawing.SystemColors.Control;
			this.tabUpdate.Controls.Add(this.use_HeadlessMode);
			this.tabUpdate.Controls.Add(this.clientsGridRemove);
			this.tabUpdate.Controls.Add(this.clientsGridAdd);
			this.tabUpdate.Controls.Add(this.clientsGrid);
			this.tabUpdate.Controls.Add(this.HeadlessMode_Desc);
			this.tabUpdate.Controls.Add(this.HeadlessMode);
			this.tabUpdate.Controls.Add(this.use_CheckUpdates);
			this.tabUpdate.Controls.Add(this.timePicker);
			this.tabUpdate.Controls.Add(this.CheckUpdates_Schedule);
			this.tabUpdate.Controls.Add(this.CheckUpdates_Desc);
			this.tabUpdate.Controls.Add(this.CheckUpdates);
			this.tabUpdate.Location = new System.Drawing.Point(174, 4);
			this.tabUpdate.Name = "tabUpdate";
			this.tabUpdate.Padding = new System.Windows.Forms.Padding(12);
			this.tabUpdate.Size = new System.Drawing.Size(673, 563);
			this.tabUpdate.TabIndex = 3;
			this.tabUpdate.Text = "update";
			// 
			// use_HeadlessMode
			// 
			this.use_HeadlessMode.AutoSize = true;
			this.use_HeadlessMode.HideText = false;
			this.use_HeadlessMode.Location = new System.Drawing.Point(19, 304);
			this.use_HeadlessMode.Name = "use_HeadlessMode";
			this.use_HeadlessMode.Size = new System.Drawing.Size(76, 20);
			this.use_HeadlessMode.TabIndex = 10;
			this.use_HeadlessMode.Text = "Off";
			this.use_HeadlessMode.UseVisualStyleBackColor = true;
			// 
			// clientsGridRemove
			// 
			this.clientsGridRemove.BackColor = System.Drawing.Color.White;
			this.clientsGridRemove.BackgroundImage = global::Magellano.Properties.Resources.clients_remove;
			this.clientsGridRemove.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.clientsGridRemove.FlatAppearance.BorderColor = System.Drawing.Color.CornflowerBlue;
			this.clientsGridRemove.FlatAppearance.BorderSize = 0;
			this.clientsGridRemove.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Wheat;
			this.clientsGridRemove.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FloralWhite;
			this.clientsGridRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.clientsGridRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F);
			this.clientsGridRemove.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.clientsGridRemove.Location = new System.Drawing.Point(576, 433);
			this.clientsGridRemove.Name = "clientsGridRemove";
			this.clientsGridRemove.Size = new System.Drawing.Size(43, 43);
			this.clientsGridRemove.TabIndex = 9;
			this.clientsGridRemove.UseVisualStyleBackColor = false;
			// 
			// clientsGridAdd
			// 
			this.clientsGridAdd.BackColor = System.Drawing.Color.White;
			this.clientsGridAdd.BackgroundImage = global::Magellano.Properties.Resources.clients_add;
			this.clientsGridAdd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.clientsGridAdd.FlatAppearance.BorderColor = System.Drawing.Color.CornflowerBlue;
			this.clientsGridAdd.FlatAppearance.BorderSize = 0;
			this.clientsGridAdd.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Wheat;
			this.clientsGridAdd.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FloralWhite;
			this.clientsGridAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.clientsGridAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F);
			this.clientsGridAdd.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.clientsGridAdd.Location = new System.Drawing.Point(576, 375);
			this.clientsGridAdd.Name = "clientsGridAdd";
			this.clientsGridAdd.Size = new System.Drawing.Size(43, 43);
			this.clientsGridAdd.TabIndex = 8;
			this.clientsGridAdd.UseVisualStyleBackColor = false;
			// 
			// clientsGrid
			// 
			this.clientsGrid.AllowUserToAddRows = false;
			this.clientsGrid.AllowUserToResizeColumns = false;
			this.clientsGrid.AllowUserToResizeRows = false;
			this.clientsGrid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
			this.clientsGrid.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.clientsGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.clientsGrid.ColumnHeadersHeight = 30;
			this.clientsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.name,
            this.nindex,
            this.docs,
            this.sels});
			this.clientsGrid.Location = new System.Drawing.Point(15, 342);
			this.clientsGrid.MultiSelect = false;
			this.clientsGrid.Name = "clientsGrid";
			this.clientsGrid.RowHeadersVisible = false;
			this.clientsGrid.RowTemplate.DefaultCellStyle.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
			this.clientsGrid.RowTemplate.Height = 34;
			this.clientsGrid.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.clientsGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.clientsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.clientsGrid.Size = new System.Drawing.Size(543, 221);
			this.clientsGrid.TabIndex = 7;
			// 
			// name
			// 
			this.name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.name.HeaderText = "Nome";
			this.name.MaxInputLength = 25;
			this.name.Name = "name";
			this.name.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.name.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// nindex
			// 
			this.nindex.HeaderText = "Prezzi";
			this.nindex.Name = "nindex";
			this.nindex.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// docs
			// 
			this.docs.HeaderText = "Documentazione";
			this.docs.Name = "docs";
			this.docs.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// sels
			// 
			this.sels.HeaderText = "Selezioni";
			this.sels.Name = "sels";
			this.sels.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// HeadlessMode_Desc
			// 
			this.HeadlessMode_Desc.Location = new System.Drawing.Point(15, 179);
			this.HeadlessMode_Desc.MinimumSize = new System.Drawing.Size(100, 0);
			this.HeadlessMode_Desc.Name = "HeadlessMode_Desc";
			this.HeadlessMode_Desc.Size = new System.Drawing.Size(628, 110);
			this.HeadlessMode_Desc.TabIndex = 6;
			this.HeadlessMode_Desc.Text = resources.GetString("HeadlessMode_Desc.Text");
			// 
			// HeadlessMode
			// 
			this.HeadlessMode.AutoSize = true;
			this.HeadlessMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.HeadlessMode.ForeColor = System.Drawing.Color.SteelBlue;
			this.HeadlessMode.Location = new System.Drawing.Point(15, 149);
			this.HeadlessMode.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.HeadlessMode.Name = "HeadlessMode";
			this.HeadlessMode.Size = new System.Drawing.Size(97, 20);
			this.HeadlessMode.TabIndex = 5;
			this.HeadlessMode.Text = "server-mode";
			// 
			// use_CheckUpdates
			// 
			this.use_CheckUpdates.AutoSize = true;
			this.use_CheckUpdates.Checked = true;
			this.use_CheckUpdates.CheckState = System.Windows.Forms.CheckState.Checked;
			this.use_CheckUpdates.HideText = false;
			this.use_CheckUpdates.Location = new System.Drawing.Point(20, 66);
			this.use_CheckUpdates.Name = "use_CheckUpdates";
			this.use_CheckUpdates.Size = new System.Drawing.Size(76, 20);
			this.use_CheckUpdates.TabIndex = 2;
			this.use_CheckUpdates.Text = "On";
			this.use_CheckUpdates.UseVisualStyleBackColor = true;
			// 
			// timePicker
			// 
			this.timePicker.CustomFormat = "HH:mm";
			this.timePicker.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.timePicker.Location = new System.Drawing.Point(22, 105);
			this.timePicker.Name = "timePicker";
			this.timePicker.ShowUpDown = true;
			this.timePicker.Size = new System.Drawing.Size(57, 23);
			this.timePicker.TabIndex = 4;
			// 
			// CheckUpdates_Schedule
			// 
			this.CheckUpdates_Schedule.Location = new System.Drawing.Point(85, 105);
			this.CheckUpdates_Schedule.MinimumSize = new System.Drawing.Size(100, 0);
			this.CheckUpdates_Schedule.Name = "CheckUpdates_Schedule";
			this.CheckUpdates_Schedule.Size = new System.Drawing.Size(558, 45);
			this.CheckUpdates_Schedule.TabIndex = 3;
			this.CheckUpdates_Schedule.Text = resources.GetString("CheckUpdates_Schedule.Text");
			// 
			// CheckUpdates_Desc
			// 
			this.CheckUpdates_Desc.Location = new System.Drawing.Point(15, 39);
			this.CheckUpdates_Desc.MinimumSize = new System.Drawing.Size(100, 0);
			this.CheckUpdates_Desc.Name = "CheckUpdates_Desc";
			this.CheckUpdates_Desc.Size = new System.Drawing.Size(628, 24);
			this.CheckUpdates_Desc.TabIndex = 1;
			this.CheckUpdates_Desc.Text = "verifica la presenza di aggiornamenti disponibili.";
			// 
			// CheckUpdates
			// 
			this.CheckUpdates.AutoSize = true;
			this.CheckUpdates.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.CheckUpdates.ForeColor = System.Drawing.Color.SteelBlue;
			this.CheckUpdates.Location = new System.Drawing.Point(15, 4);
			this.CheckUpdates.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.CheckUpdates.Name = "CheckUpdates";
			this.CheckUpdates.Size = new System.Drawing.Size(116, 20);
			this.CheckUpdates.TabIndex = 0;
			this.CheckUpdates.Text = "aggiornamento";
			// 
			// tabDocumentation
			// 
			this.tabDocumentation.BackColor = System.Drawing.SystemColors.Control;
			this.tabDocumentation.Controls.Add(this.updateDocs_Bim);
			this.tabDocumentation.Controls.Add(this.updateDocs_Dwg);
			this.tabDocumentation.Controls.Add(this.updateDocs_Accex);
			this.tabDocumentation.Controls.Add(this.updateDocs_Book);
			this.tabDocumentation.Controls.Add(this.updateDocs_Sheets);
			this.tabDocumentation.Controls.Add(this.updateDocs_desc);
			this.tabDocumentation.Controls.Add(this.updateDocs);
			this.tabDocumentation.Location = new System.Drawing.Point(174, 4);
			this.tabDocumentation.Name = "tabDocumentation";
			this.tabDocumentation.Padding = new System.Windows.Forms.Padding(12);
			this.tabDocumentation.Size = new System.Drawing.Size(673, 563);
			this.tabDocumentation.TabIndex = 4;
			this.tabDocumentation.Text = "documentazione";
			// 
			// updateDocs_Bim
			// 
			this.updateDocs_Bim.BackColor = System.Drawing.SystemColors.Control;
			this.updateDocs_Bim.Caption = "bim";
			this.updateDocs_Bim.Checked = false;
			this.updateDocs_Bim.Location = new System.Drawing.Point(15, 406);
			this.updateDocs_Bim.MinimumSize = new System.Drawing.Size(430, 52);
			this.updateDocs_Bim.Name = "updateDocs_Bim";
			this.updateDocs_Bim.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.updateDocs_Bim.PullRight = false;
			this.updateDocs_Bim.Size = new System.Drawing.Size(643, 52);
			this.updateDocs_Bim.TabIndex = 7;
			// 
			// updateDocs_Dwg
			// 
			this.updateDocs_Dwg.BackColor = System.Drawing.SystemColors.Control;
			this.updateDocs_Dwg.Caption = "dwg";
			this.updateDocs_Dwg.Checked = false;
			this.updateDocs_Dwg.Location = new System.Drawing.Point(15, 348);
			this.updateDocs_Dwg.MinimumSize = new System.Drawing.Size(430, 52);
			this.updateDocs_Dwg.Name = "updateDocs_Dwg";
			this.updateDocs_Dwg.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.updateDocs_Dwg.PullRight = false;
			this.updateDocs_Dwg.Size = new System.Drawing.Size(643, 52);
			this.updateDocs_Dwg.TabIndex = 6;
			// 
			// updateDocs_Accex
			// 
			this.updateDocs_Accex.BackColor = System.Drawing.SystemColors.Control;
			this.updateDocs_Accex.Caption = "accessori";
			this.updateDocs_Accex.Checked = false;
			this.updateDocs_Accex.Location = new System.Drawing.Point(15, 290);
			this.updateDocs_Accex.MinimumSize = new System.Drawing.Size(430, 52);
			this.updateDocs_Accex.Name = "updateDocs_Accex";
			this.updateDocs_Accex.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.updateDocs_Accex.PullRight = false;
			this.updateDocs_Accex.Size = new System.Drawing.Size(643, 52);
			this.updateDocs_Accex.TabIndex = 5;
			// 
			// updateDocs_Book
			// 
			this.updateDocs_Book.BackColor = System.Drawing.SystemColors.Control;
			this.updateDocs_Book.Caption = "manuali";
			this.updateDocs_Book.Checked = false;
			this.updateDocs_Book.Location = new System.Drawing.Point(15, 232);
			this.updateDocs_Book.MinimumSize = new System.Drawing.Size(430, 52);
			this.updateDocs_Book.Name = "updateDocs_Book";
			this.updateDocs_Book.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.updateDocs_Book.PullRight = false;
			this.updateDocs_Book.Size = new System.Drawing.Size(643, 52);
			this.updateDocs_Book.TabIndex = 4;
			// 
			// updateDocs_Sheets
			// 
			this.updateDocs_Sheets.BackColor = System.Drawing.SystemColors.Control;
			this.updateDocs_Sheets.Caption = "schede";
			this.updateDocs_Sheets.Checked = true;
			this.updateDocs_Sheets.Location = new System.Drawing.Point(15, 174);
			this.updateDocs_Sheets.MinimumSize = new System.Drawing.Size(430, 52);
			this.updateDocs_Sheets.Name = "updateDocs_Sheets";
			this.updateDocs_Sheets.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.updateDocs_Sheets.PullRight = false;
			this.updateDocs_Sheets.Size = new System.Drawing.Size(643, 52);
			this.updateDocs_Sheets.TabIndex = 3;
			// 
			// updateDocs_desc
			// 
			this.updateDocs_desc.Location = new System.Drawing.Point(15, 39);
			this.updateDocs_desc.MinimumSize = new System.Drawing.Size(100, 0);
			this.updateDocs_desc.Name = "updateDocs_desc";
			this.updateDocs_desc.Size = new System.Drawing.Size(643, 132);
			this.updateDocs_desc.TabIndex = 2;
			this.updateDocs_desc.Text = "verifica la presenza di aggiornamenti disponibili.";
			// 
			// updateDocs
			// 
			this.updateDocs.AutoSize = true;
			this.updateDocs.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.updateDocs.ForeColor = System.Drawing.Color.SteelBlue;
			this.updateDocs.Location = new System.Drawing.Point(15, 4);
			this.updateDocs.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.updateDocs.Name = "updateDocs";
			this.updateDocs.Size = new System.Drawing.Size(116, 20);
			this.updateDocs.TabIndex = 1;
			this.updateDocs.Text = "aggiornamento";
			// 
			// tabLogin
			// 
			this.tabLogin.BackColor = System.Drawing.SystemColors.Control;
			this.tabLogin.Controls.Add(this.use_ProxyServer);
			this.tabLogin.Controls.Add(this.AdvancedFunctions_Desc);
			this.tabLogin.Controls.Add(this.AdvancedFunctions_Test);
			this.tabLogin.Controls.Add(this.loginTable);
			this.tabLogin.Controls.Add(this.AdvancedFunctions);
			this.tabLogin.Controls.Add(this.proxy_panel);
			this.tabLogin.Controls.Add(this.AdvancedFunctions_UserDesc);
			this.tabLogin.Controls.Add(this.ProxyServer_Desc);
			this.tabLogin.Controls.Add(this.ProxyServer);
			this.tabLogin.Location = new System.Drawing.Point(174, 4);
			this.tabLogin.Name = "tabLogin";
			this.tabLogin.Padding = new System.Windows.Forms.Padding(12);
			this.tabLogin.Size = new System.Drawing.Size(673, 563);
			this.tabLogin.TabIndex = 5;
			this.tabLogin.Text = "login";
			// 
			// use_ProxyServer
			// 
			this.use_ProxyServer.AutoSize = true;
			this.use_ProxyServer.Checked = true;
			this.use_ProxyServer.CheckState = System.Windows.Forms.CheckState.Checked;
			this.use_ProxyServer.HideText = false;
			this.use_ProxyServer.Location = new System.Drawing.Point(20, 280);
			this.use_ProxyServer.Name = "use_ProxyServer";
			this.use_ProxyServer.Size = new System.Drawing.Size(76, 20);
			this.use_ProxyServer.TabIndex = 7;
			this.use_ProxyServer.Text = "On";
			this.use_ProxyServer.UseVisualStyleBackColor = true;
			// 
			// AdvancedFunctions_Desc
			// 
			this.AdvancedFunctions_Desc.Location = new System.Drawing.Point(15, 39);
			this.AdvancedFunctions_Desc.MinimumSize = new System.Drawing.Size(100, 0);
			this.AdvancedFunctions_Desc.Name = "AdvancedFunctions_Desc";
			this.AdvancedFunctions_Desc.Size = new System.Drawing.Size(643, 45);
			this.AdvancedFunctions_Desc.TabIndex = 1;
			this.AdvancedFunctions_Desc.Text = "permette utilizzo di funzioni avanzate come il salvataggio apertura da Cloud. nece" +
    "ssaria connessione internet.";
			// 
			// AdvancedFunctions_Test
			// 
			this.AdvancedFunctions_Test.AutoSize = true;
			this.AdvancedFunctions_Test.BackColor = System.Drawing.Color.Transparent;
			this.AdvancedFunctions_Test.Location = new System.Drawing.Point(364, 125);
			this.AdvancedFunctions_Test.Name = "AdvancedFunctions_Test";
			this.AdvancedFunctions_Test.Size = new System.Drawing.Size(70, 70);
			this.AdvancedFunctions_Test.TabIndex = 4;
			this.AdvancedFunctions_Test.Text = "Test...";
			this.AdvancedFunctions_Test.UseVisualStyleBackColor = false;
			// 
			// loginTable
			// 
			this.loginTable.ColumnCount = 2;
			this.loginTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.loginTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.loginTable.Controls.Add(this.AdvancedFunctions_UserMail, 0, 0);
			this.loginTable.Controls.Add(this.user_mail, 1, 0);
			this.loginTable.Controls.Add(this.AdvancedFunctions_UserPassword, 0, 1);
			this.loginTable.Controls.Add(this.user_password, 1, 1);
			this.loginTable.Location = new System.Drawing.Point(20, 125);
			this.loginTable.MinimumSize = new System.Drawing.Size(338, 70);
			this.loginTable.Name = "loginTable";
			this.loginTable.RowCount = 2;
			this.loginTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.loginTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.loginTable.Size = new System.Drawing.Size(338, 70);
			this.loginTable.TabIndex = 3;
			// 
			// AdvancedFunctions_UserMail
			// 
			this.AdvancedFunctions_UserMail.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.AdvancedFunctions_UserMail.AutoSize = true;
			this.AdvancedFunctions_UserMail.Location = new System.Drawing.Point(3, 11);
			this.AdvancedFunctions_UserMail.Name = "AdvancedFunctions_UserMail";
			this.AdvancedFunctions_UserMail.Size = new System.Drawing.Size(25, 13);
			this.AdvancedFunctions_UserMail.TabIndex = 0;
			this.AdvancedFunctions_UserMail.Text = "mail";
			// 
			// user_mail
			// 
			this.user_mail.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.user_mail.Location = new System.Drawing.Point(61, 7);
			this.user_mail.MaxLength = 99;
			this.user_mail.Name = "user_mail";
			this.user_mail.Size = new System.Drawing.Size(274, 20);
			this.user_mail.TabIndex = 1;
			// 
			// AdvancedFunctions_UserPassword
			// 
			this.AdvancedFunctions_UserPassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.AdvancedFunctions_UserPassword.AutoSize = true;
			this.AdvancedFunctions_UserPassword.Location = new System.Drawing.Point(3, 46);
			this.AdvancedFunctions_UserPassword.Name = "AdvancedFunctions_UserPassword";
			this.AdvancedFunctions_UserPassword.Size = new System.Drawing.Size(52, 13);
			this.AdvancedFunctions_UserPassword.TabIndex = 2;
			this.AdvancedFunctions_UserPassword.Text = "password";
			// 
			// user_password
			// 
			this.user_password.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.user_password.Location = new System.Drawing.Point(61, 42);
			this.user_password.MaxLength = 16;
			this.user_password.Name = "user_password";
			this.user_password.PasswordChar = '●';
			this.user_password.Size = new System.Drawing.Size(274, 20);
			this.user_password.TabIndex = 3;
			this.user_password.UseSystemPasswordChar = true;
			// 
			// AdvancedFunctions
			// 
			this.AdvancedFunctions.AutoSize = true;
			this.AdvancedFunctions.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.AdvancedFunctions.ForeColor = System.Drawing.Color.SteelBlue;
			this.AdvancedFunctions.Location = new System.Drawing.Point(15, 4);
			this.AdvancedFunctions.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.AdvancedFunctions.Name = "AdvancedFunctions";
			this.AdvancedFunctions.Size = new System.Drawing.Size(133, 20);
			this.AdvancedFunctions.TabIndex = 0;
			this.AdvancedFunctions.Text = "funzioni avanzate";
			// 
			// proxy_panel
			// 
			this.proxy_panel.BackColor = System.Drawing.Color.Transparent;
			this.proxy_panel.Controls.Add(this.proxy_domain);
			this.proxy_panel.Controls.Add(this.ProxyServer_Domain);
			this.proxy_panel.Controls.Add(this.proxy_password);
			this.proxy_panel.Controls.Add(this.ProxyServer_Password);
			this.proxy_panel.Controls.Add(this.proxy_user);
			this.proxy_panel.Controls.Add(this.ProxyServer_User);
			this.proxy_panel.Controls.Add(this.proxy_port);
			this.proxy_panel.Controls.Add(this.ProxyServer_Port);
			this.proxy_panel.Controls.Add(this.proxy_address);
			this.proxy_panel.Controls.Add(this.ProxyServer_Address);
			this.proxy_panel.Location = new System.Drawing.Point(43, 313);
			this.proxy_panel.MaximumSize = new System.Drawing.Size(500, 2);
			this.proxy_panel.MinimumSize = new System.Drawing.Size(370, 166);
			this.proxy_panel.Name = "proxy_panel";
			this.proxy_panel.Padding = new System.Windows.Forms.Padding(12);
			this.proxy_panel.Size = new System.Drawing.Size(370, 166);
			this.proxy_panel.TabIndex = 8;
			// 
			// proxy_domain
			// 
			this.proxy_domain.Location = new System.Drawing.Point(245, 128);
			this.proxy_domain.MaxLength = 250;
			this.proxy_domain.Name = "proxy_domain";
			this.proxy_domain.Size = new System.Drawing.Size(110, 20);
			this.proxy_domain.TabIndex = 9;
			// 
			// ProxyServer_Domain
			// 
			this.ProxyServer_Domain.AutoSize = true;
			this.ProxyServer_Domain.BackColor = System.Drawing.Color.Transparent;
			this.ProxyServer_Domain.Location = new System.Drawing.Point(15, 128);
			this.ProxyServer_Domain.Name = "ProxyServer_Domain";
			this.ProxyServer_Domain.Size = new System.Drawing.Size(43, 13);
			this.ProxyServer_Domain.TabIndex = 8;
			this.ProxyServer_Domain.Text = "dominio";
			// 
			// proxy_password
			// 
			this.proxy_password.Location = new System.Drawing.Point(245, 99);
			this.proxy_password.MaxLength = 99;
			this.proxy_password.Name = "proxy_password";
			this.proxy_password.PasswordChar = '●';
			this.proxy_password.Size = new System.Drawing.Size(110, 20);
			this.proxy_password.TabIndex = 7;
			this.proxy_password.UseSystemPasswordChar = true;
			// 
			// ProxyServer_Password
			// 
			this.ProxyServer_Password.AutoSize = true;
			this.ProxyServer_Password.BackColor = System.Drawing.Color.Transparent;
			this.ProxyServer_Password.Location = new System.Drawing.Point(15, 99);
			this.ProxyServer_Password.Name = "ProxyServer_Password";
			this.ProxyServer_Password.Size = new System.Drawing.Size(52, 13);
			this.ProxyServer_Password.TabIndex = 6;
			this.ProxyServer_Password.Text = "password";
			// 
			// proxy_user
			// 
			this.proxy_user.Location = new System.Drawing.Point(245, 70);
			this.proxy_user.MaxLength = 99;
			this.proxy_user.Name = "proxy_user";
			this.proxy_user.Size = new System.Drawing.Size(110, 20);
			this.proxy_user.TabIndex = 5;
			// 
			// ProxyServer_User
			// 
			this.ProxyServer_User.AutoSize = true;
			this.ProxyServer_User.BackColor = System.Drawing.Color.Transparent;
			this.ProxyServer_User.Location = new System.Drawing.Point(15, 70);
			this.ProxyServer_User.Name = "ProxyServer_User";
			this.ProxyServer_User.Size = new System.Drawing.Size(37, 13);
			this.ProxyServer_User.TabIndex = 4;
			this.ProxyServer_User.Text = "utente";
			// 
			// proxy_port
			// 
			this.proxy_port.Location = new System.Drawing.Point(245, 41);
			this.proxy_port.MaxLength = 4;
			this.proxy_port.Name = "proxy_port";
			this.proxy_port.Size = new System.Drawing.Size(110, 20);
			this.proxy_port.TabIndex = 3;
			this.proxy_port.Text = "80";
			// 
			// ProxyServer_Port
			// 
			this.ProxyServer_Port.AutoSize = true;
			this.ProxyServer_Port.BackColor = System.Drawing.Color.Transparent;
			this.ProxyServer_Port.Location = new System.Drawing.Point(15, 41);
			this.ProxyServer_Port.Name = "ProxyServer_Port";
			this.ProxyServer_Port.Size = new System.Drawing.Size(31, 13);
			this.ProxyServer_Port.TabIndex = 2;
			this.ProxyServer_Port.Text = "porta";
			// 
			// proxy_address
			// 
			this.proxy_address.Location = new System.Drawing.Point(245, 12);
			this.proxy_address.MaxLength = 250;
			this.proxy_address.Name = "proxy_address";
			this.proxy_address.Size = new System.Drawing.Size(110, 20);
			this.proxy_address.TabIndex = 1;
			// 
			// ProxyServer_Address
			// 
			this.ProxyServer_Address.AutoSize = true;
			this.ProxyServer_Address.BackColor = System.Drawing.Color.Transparent;
			this.ProxyServer_Address.Location = new System.Drawing.Point(15, 12);
			this.ProxyServer_Address.Name = "ProxyServer_Address";
			this.ProxyServer_Address.Size = new System.Drawing.Size(44, 13);
			this.ProxyServer_Address.TabIndex = 0;
			this.ProxyServer_Address.Text = "indirizzo";
			// 
			// AdvancedFunctions_UserDesc
			// 
			this.AdvancedFunctions_UserDesc.Location = new System.Drawing.Point(15, 87);
			this.AdvancedFunctions_UserDesc.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.AdvancedFunctions_UserDesc.MinimumSize = new System.Drawing.Size(100, 0);
			this.AdvancedFunctions_UserDesc.Name = "AdvancedFunctions_UserDesc";
			this.AdvancedFunctions_UserDesc.Size = new System.Drawing.Size(643, 35);
			this.AdvancedFunctions_UserDesc.TabIndex = 2;
			this.AdvancedFunctions_UserDesc.Text = "inserimento dei dati usati nella registrazione nell\'area supporto di Aldenex";
			// 
			// ProxyServer_Desc
			// 
			this.ProxyServer_Desc.Location = new System.Drawing.Point(15, 253);
			this.ProxyServer_Desc.MinimumSize = new System.Drawing.Size(100, 0);
			this.ProxyServer_Desc.Name = "ProxyServer_Desc";
			this.ProxyServer_Desc.Size = new System.Drawing.Size(643, 24);
			this.ProxyServer_Desc.TabIndex = 6;
			this.ProxyServer_Desc.Text = "options_ProxyServer_desc";
			// 
			// ProxyServer
			// 
			this.ProxyServer.AutoSize = true;
			this.ProxyServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.ProxyServer.ForeColor = System.Drawing.Color.SteelBlue;
			this.ProxyServer.Location = new System.Drawing.Point(15, 218);
			this.ProxyServer.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.ProxyServer.Name = "ProxyServer";
			this.ProxyServer.Size = new System.Drawing.Size(93, 20);
			this.ProxyServer.TabIndex = 5;
			this.ProxyServer.Text = "proxy server";
			// 
			// tabPrice
			// 
			this.tabPrice.BackColor = System.Drawing.SystemColors.Control;
			this.tabPrice.Controls.Add(this.NItype);
			this.tabPrice.Controls.Add(this.Price_Toggle);
			this.tabPrice.Controls.Add(this.PriceCurrency);
			this.tabPrice.Controls.Add(this.IN_currency);
			this.tabPrice.Controls.Add(this.IN_percentOff_Water2Water);
			this.tabPrice.Controls.Add(this.Price_Description);
			this.tabPrice.Controls.Add(this.Selection_WaterCooled);
			this.tabPrice.Controls.Add(this.Price_Caption);
			this.tabPrice.Controls.Add(this.IN_percentOff_Air2Water);
			this.tabPrice.Controls.Add(this.PriceMultiplier);
			this.tabPrice.Controls.Add(this.Selection_AirCooled);
			this.tabPrice.Controls.Add(this.IN_multiplier);
			this.tabPrice.Controls.Add(this.IN_percentOff_AirHandling);
			this.tabPrice.Controls.Add(this.PricePercentOff);
			this.tabPrice.Controls.Add(this.Selection_AirHandling);
			this.tabPrice.Location = new System.Drawing.Point(174, 4);
			this.tabPrice.Name = "tabPrice";
			this.tabPrice.Padding = new System.Windows.Forms.Padding(12);
			this.tabPrice.Size = new System.Drawing.Size(673, 563);
			this.tabPrice.TabIndex = 6;
			this.tabPrice.Text = "price";
			// 
			// NItype
			// 
			this.NItype.Controls.Add(this.NI_foreign);
			this.NItype.Controls.Add(this.NI_italy);
			this.NItype.Location = new System.Drawing.Point(23, 428);
			this.NItype.Name = "NItype";
			this.NItype.Size = new System.Drawing.Size(282, 87);
			this.NItype.TabIndex = 17;
			this.NItype.TabStop = false;
			this.NItype.Text = " Listino prezzi (visibile solo ai funzionari sede) ";
			// 
			// NI_foreign
			// 
			this.NI_foreign.AutoSize = true;
			this.NI_foreign.Location = new System.Drawing.Point(13, 53);
			this.NI_foreign.Name = "NI_foreign";
			this.NI_foreign.Size = new System.Drawing.Size(88, 17);
			this.NI_foreign.TabIndex = 16;
			this.NI_foreign.TabStop = true;
			this.NI_foreign.Text = "Listino Estero";
			this.NI_foreign.UseVisualStyleBackColor = true;
			// 
			// NI_italy
			// 
			this.NI_italy.AutoSize = true;
			this.NI_italy.Checked = true;
			this.NI_italy.Location = new System.Drawing.Point(13, 30);
			this.NI_italy.Name = "NI_italy";
			this.NI_italy.Size = new System.Drawing.Size(80, 17);
			this.NI_italy.TabIndex = 15;
			this.NI_italy.TabStop = true;
			this.NI_italy.Text = "Listino Italia";
			this.NI_italy.UseVisualStyleBackColor = true;
			// 
			// Price_Toggle
			// 
			this.Price_Toggle.AutoSize = true;
			this.Price_Toggle.Checked = true;
			this.Price_Toggle.CheckState = System.Windows.Forms.CheckState.Checked;
			this.Price_Toggle.HideText = false;
			this.Price_Toggle.Location = new System.Drawing.Point(20, 66);
			this.Price_Toggle.Name = "Price_Toggle";
			this.Price_Toggle.Size = new System.Drawing.Size(76, 20);
			this.Price_Toggle.TabIndex = 2;
			this.Price_Toggle.Text = "On";
			this.Price_Toggle.UseVisualStyleBackColor = true;
			// 
			// PriceCurrency
			// 
			this.PriceCurrency.AutoSize = true;
			this.PriceCurrency.Location = new System.Drawing.Point(20, 167);
			this.PriceCurrency.Name = "PriceCurrency";
			this.PriceCurrency.Size = new System.Drawing.Size(36, 13);
			this.PriceCurrency.TabIndex = 5;
			this.PriceCurrency.Text = "valuta";
			// 
			// IN_currency
			// 
			this.IN_currency.Location = new System.Drawing.Point(23, 187);
			this.IN_currency.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
			this.IN_currency.MaxLength = 10;
			this.IN_currency.Name = "IN_currency";
			this.IN_currency.Size = new System.Drawing.Size(110, 20);
			this.IN_currency.TabIndex = 6;
			this.IN_currency.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// IN_percentOff_Water2Water
			// 
			this.IN_percentOff_Water2Water.Location = new System.Drawing.Point(36, 385);
			this.IN_percentOff_Water2Water.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
			this.IN_percentOff_Water2Water.MaxLength = 3;
			this.IN_percentOff_Water2Water.Name = "IN_percentOff_Water2Water";
			this.IN_percentOff_Water2Water.Size = new System.Drawing.Size(110, 20);
			this.IN_percentOff_Water2Water.TabIndex = 13;
			this.IN_percentOff_Water2Water.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// Price_Description
			// 
			this.Price_Description.Location = new System.Drawing.Point(15, 39);
			this.Price_Description.MinimumSize = new System.Drawing.Size(100, 0);
			this.Price_Description.Name = "Price_Description";
			this.Price_Description.Size = new System.Drawing.Size(643, 24);
			this.Price_Description.TabIndex = 1;
			this.Price_Description.Text = "visualizza o nascondi";
			// 
			// Selection_WaterCooled
			// 
			this.Selection_WaterCooled.AutoSize = true;
			this.Selection_WaterCooled.Location = new System.Drawing.Point(33, 365);
			this.Selection_WaterCooled.Name = "Selection_WaterCooled";
			this.Selection_WaterCooled.Size = new System.Drawing.Size(96, 13);
			this.Selection_WaterCooled.TabIndex = 12;
			this.Selection_WaterCooled.Text = "unità acqua-acqua";
			// 
			// Price_Caption
			// 
			this.Price_Caption.AutoSize = true;
			this.Price_Caption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.Price_Caption.ForeColor = System.Drawing.Color.SteelBlue;
			this.Price_Caption.Location = new System.Drawing.Point(15, 4);
			this.Price_Caption.Margin = new System.Windows.Forms.Padding(3, 20, 3, 0);
			this.Price_Caption.Name = "Price_Caption";
			this.Price_Caption.Size = new System.Drawing.Size(76, 20);
			this.Price_Caption.TabIndex = 0;
			this.Price_Caption.Text = "visualizza";
			// 
			// IN_percentOff_Air2Water
			// 
			this.IN_percentOff_Air2Water.Location = new System.Drawing.Point(36, 330);
			this.IN_percentOff_Air2Water.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
			this.IN_percentOff_Air2Water.MaxLength = 3;
			this.IN_percentOff_Air2Water.Name = "IN_percentOff_Air2Water";
			this.IN_percentOff_Air2Water.Size = new System.Drawing.Size(110, 20);
			this.IN_percentOff_Air2Water.TabIndex = 11;
			this.IN_percentOff_Air2Water.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// PriceMultiplier
			// 
			this.PriceMultiplier.AutoSize = true;
			this.PriceMultiplier.Location = new System.Drawing.Point(20, 112);
			this.PriceMultiplier.Name = "PriceMultiplier";
			this.PriceMultiplier.Size = new System.Drawing.Size(68, 13);
			this.PriceMultiplier.TabIndex = 3;
			this.PriceMultiplier.Text = "moltiplicatore";
			// 
			// Selection_AirCooled
			// 
			this.Selection_AirCooled.AutoSize = true;
			this.Selection_AirCooled.Location = new System.Drawing.Point(33, 310);
			this.Selection_AirCooled.Name = "Selection_AirCooled";
			this.Selection_AirCooled.Size = new System.Drawing.Size(83, 13);
			this.Selection_AirCooled.TabIndex = 10;
			this.Selection_AirCooled.Text = "unità aria-acqua";
			// 
			// IN_multiplier
			// 
			this.IN_multiplier.Location = new System.Drawing.Point(23, 132);
			this.IN_multiplier.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
			this.IN_multiplier.MaxLength = 5;
			this.IN_multiplier.Name = "IN_multiplier";
			this.IN_multiplier.Size = new System.Drawing.Size(110, 20);
			this.IN_multiplier.TabIndex = 4;
			this.IN_multiplier.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// IN_percentOff_AirHandling
			// 
			this.IN_percentOff_AirHandling.Location = new System.Drawing.Point(36, 275);
			this.IN_percentOff_AirHandling.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
			this.IN_percentOff_AirHandling.MaxLength = 3;
			this.IN_percentOff_AirHandling.Name = "IN_percentOff_AirHandling";
			this.IN_percentOff_AirHandling.Size = new System.Drawing.Size(110, 20);
			this.IN_percentOff_AirHandling.TabIndex = 9;
			this.IN_percentOff_AirHandling.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// PricePercentOff
			// 
			this.PricePercentOff.AutoSize = true;
			this.PricePercentOff.Location = new System.Drawing.Point(20, 232);
			this.PricePercentOff.Name = "PricePercentOff";
			this.PricePercentOff.Size = new System.Drawing.Size(39, 13);
			this.PricePercentOff.TabIndex = 7;
			this.PricePercentOff.Text = "sconto";
			// 
			// Selection_AirHandling
			// 
			this.Selection_AirHandling.AutoSize = true;
			this.Selection_AirHandling.Location = new System.Drawing.Point(33, 255);
			this.Selection_AirHandling.Name = "Selection_AirHandling";
			this.Selection_AirHandling.Size = new System.Drawing.Size(106, 13);
			this.Selection_AirHandling.TabIndex = 8;
			this.Selection_AirHandling.Text = "unità trattamento aria";
			// 
			// Options
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(851, 571);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Options";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.tabControl.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.panel_pdfviewer.ResumeLayout(false);
			this.panel_pdfviewer.PerformLayout();
			this.panel_OOP.ResumeLayout(false);
			this.panel_OOP.PerformLayout();
			this.panel_documentation.ResumeLayout(false);
			this.panel_documentation.PerformLayout();
			this.panel_language.ResumeLayout(false);
			this.panel_language.PerformLayout();
			this.panel_catalog.ResumeLayout(false);
			this.panel_catalog.PerformLayout();
			this.tabPrinter.ResumeLayout(false);
			this.tabPrinter.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.page_left)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.page_bottom)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.page_right)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.page_top)).EndInit();
			this.tabMeasure.ResumeLayout(false);
			this.tabMeasure.PerformLayout();
			this.sys_tabs.ResumeLayout(false);
			this.MS_tab_power_fc.ResumeLayout(false);
			this.MS_tab_power_fc.PerformLayout();
			this.power_table_fc.ResumeLayout(false);
			this.power_table_fc.PerformLayout();
			this.MS_tab_power_ch.ResumeLayout(false);
			this.MS_tab_power_ch.PerformLayout();
			this.power_table_ch.ResumeLayout(false);
			this.power_table_ch.PerformLayout();
			this.MS_tab_fan.ResumeLayout(false);
			this.MS_tab_fan.PerformLayout();
			this.air_table.ResumeLayout(false);
			this.air_table.PerformLayout();
			this.MS_tab_water.ResumeLayout(false);
			this.MS_tab_water.PerformLayout();
			this.water_table.ResumeLayout(false);
			this.water_table.PerformLayout();
			this.MS_tab_other.ResumeLayout(false);
			this.MS_tab_other.PerformLayout();
			this.other_table.ResumeLayout(false);
			this.other_table.PerformLayout();
			this.tabUpdate.ResumeLayout(false);
			this.tabUpdate.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.clientsGrid)).EndInit();
			this.tabDocumentation.ResumeLayout(false);
			this.tabDocumentation.PerformLayout();
			this.tabLogin.ResumeLayout(false);
			this.tabLogin.PerformLayout();
			this.loginTable.ResumeLayout(false);
			this.loginTable.PerformLayout();
			this.proxy_panel.ResumeLayout(false);
			this.proxy_panel.PerformLayout();
			this.tabPrice.ResumeLayout(false);
			this.tabPrice.PerformLayout();
			this.NItype.ResumeLayout(false);
			this.NItype.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
