/*
 * Builds the Options dialog: the constructor localizes captions, removes tabs and hides panels
 * according to beta mode, client mode, application features, headless mode and the current user's
 * rights, then copies values from Settings into the controls. Printer margins are converted from
 * their stored values into millimetres or inches depending on the current region, and the
 * resulting factor is kept in multiplyBy. The remaining members are the dialog's controls plus a
 * few fields of state shared with the rest of the class: the chosen command, the unit system, the
 * conversion factor, the number format and the mail user read at load time.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Linq;
using MetroFramework.Drawing;
using System.Drawing.Drawing2D;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using SettingsManager;
using TradeWright.UI.Forms;

#endregion

namespace Magellano.Tools
{
    public partial class Options : Form
    {
        public Options()
        {
            // Must run first: every later statement reads or changes controls that this call
            // creates.
            InitializeComponent();

            // Starts at Commands.none; the private setter leaves only this class able to change
            // it.
            Command = Commands.none;

            // Applies the generic template resources to the whole form before the specific
            // captions below overwrite individual texts.
            Common.ApplyResourceToControl(ResourceManagers.generic_template, this);

            Text = valnoLio.LocMain.Options;

            tabGeneral.Text = LocMain.Options_General;
            tabPrinter.Text = LocMain.PrintSettings;
            tabMeasure.Text = LocMain.MeasureSystem;
            tabUpdate.Text = LocMain.Updater_Title;
            tabDocumentation.Text = LocMain.Language_Documentation;
            tabLogin.Text = LocMain.Options_Login;
            tabPrice.Text = LocMain.Price;

            // The localized strings may contain a literal backslash followed by n; these labels
            // replace it with a space so each caption stays on one line.
            Selection_AirCooled.Text = LocMain.Selection_AirCooled.Replace("\\n", " ");
            Selection_AirHandling.Text = LocMain.Selection_AirHandling.Replace("\\n", " ");
            Selection_WaterCooled.Text = LocMain.Selection_WaterCooled.Replace("\\n", " ");


            // Tab visibile solo se l'utente è un administrator
            if (MainForm.betaMode)
            {
                // In beta mode the update tab stays only when the current user passes isMe(); the
                // documentation and login tabs are removed in every beta session.
                if(!MySession.Current.User.isMe())
                    tabControl.TabPages.Remove(tabUpdate);
                tabControl.TabPages.Remove(tabDocumentation);
                tabControl.TabPages.Remove(tabLogin);
            }

            // A client installation loses the same three tabs whatever the beta check above
            // decided, so a page may be targeted for removal by more than one of these checks.
            if (Common.IsClient)
            {
                tabControl.TabPages.Remove(tabUpdate);
                tabControl.TabPages.Remove(tabDocumentation);
                tabControl.TabPages.Remove(tabLogin);
            }

            // Se l'applicazione di base non prevede i measures si nasconde la sezione
            if (!AppFeatures.ShowMeasures)
                tabControl.TabPages.Remove(tabMeasure);

            // Catalog visible
            panel_catalog.Visible = AppFeatures.ShowCatalog;

            // OOP visible
            panel_OOP.Visible = (AppFeatures.ShowDocumentation || AppFeatures.ShowSelection) && AppFeatures.ShowOOP;

            // Se l'applicazione non prevede la documentazione non la mostra
            if (!AppFeatures.ShowDocumentation)
            {
                // Hides both the documentation language label and its combo as well as the
                // documentation panel, not just the tab, because these controls may sit on the
                // general tab.
                Language_Documentation.Visible = false;
                doc_language.Visible = false;
                panel_documentation.Visible = false;
                tabControl.TabPages.Remove(tabDocumentation);
            }

            // Headless mode drops the documentation tab even when the feature flag above would
            // show it.
            if (Settings.Application.HeadlessMode)
            {
                tabControl.TabPages.Remove(tabDocumentation);
            }

            // Se l'utente ha il limite a quello nazionale non mostro le opzioni per gli indici
            if (!MySession.Current.User.ShowIndexes)
            {
                // Writes to the shared price settings, not only to the UI, so prices are switched
                // off for a user who cannot see indexes even if they were on before.
                Settings.Prices.Show = false;
                tabControl.TabPages.Remove(tabPrice);
            }

            #region PrintSettings
            // Nasconde tutte le opzioni personalizzate
            PrintSettings_ContactInfos.Visible = false;
            PrintSettings_ContactInfos_desc.Visible = false;

            PrintSettings_ContactInfo_imagelabel.Visible = false;
            PrintSettings_ContactInfo_image.Visible = false;
            // The contact image and contacts fields are emptied as well as hidden, so nothing is
            // shown from them while they stay hidden.
            PrintSettings_ContactInfo_image.Text = string.Empty;
            PrintSettings_ContactInfo_imagebrowse.Visible = false;

            PrintSettings_ContactInfo_contactslabel.Visible = false;
            PrintSettings_ContactInfo_contacts.Visible = false;
            PrintSettings_ContactInfo_contacts.Text = string.Empty;
            #endregion

            // Default metric/imperial system
            isMetric = RegionInfo.CurrentRegion.IsMetric;

            // Catalog  setup
            unitCatalog.Items.Clear();
            // Items are cleared first and the combo is then bound to the catalog table, which from
            // here on supplies the entries and uses CatalogDisplayMember as the shown text.
            unitCatalog.DataSource = CountryInfo.CatalogTable;
            unitCatalog.DisplayMember = CountryInfo.CatalogDisplayMember;

            // Languages setup
            app_language.Items.Clear();
            // Both language combos take English names from the session language object, one list
            // for the application area and one for the documentation area.
            app_language.Items.AddRange(MySession.Current.oLang.ToEnglishNameArray(LanguageObject.WhichArea.Application));

            doc_language.Items.Clear();
            doc_language.Items.AddRange(MySession.Current.oLang.ToEnglishNameArray(LanguageObject.WhichArea.Documentation));

            // Shows the stored documentation folder as plain text; nothing here checks that the
            // folder exists.
            doc_path.Text = Settings.Application.DocumentationPath;

            // ***********************************
            // PaperSize & margins
            // ***********************************
            paper_size.Items.Add("A3 (297 x 420 " + valnoLio.Selection.MSU_mm + ")");
            // Item order fixes the indexes: 0 is A3, 1 is A4, 2 is Letter and 3 is Tabloid, which
            // matches the defaults 1 and 2 picked below.
            paper_size.Items.Add("A4 (210 x 297 " + valnoLio.Selection.MSU_mm + ")");
            paper_size.Items.Add("Letter (8.5 x 11 " + valnoLio.Selection.MSU_inch + ")");
            paper_size.Items.Add("Tabloid (11 x 17 " + valnoLio.Selection.MSU_inch + ")");



            // The unit system follows the current Windows region, not a stored setting, so the
            // margin caption and conversion depend on where the program runs.
            if (isMetric)
            {
                PrintSettings_Margins.Text += string.Format(" ({0})", valnoLio.Selection.MSU_mm);
                // Metric factor: a stored margin of 100 becomes 100 × 0.254 = 25.4, shown as 25
                // mm.
                multiplyBy = 0.254;
                // A paper size of -1 means none was stored; metric regions then default to index 1
                // (A4), and imperial regions below default to index 2 (Letter).
                if (Settings.Printer.PaperSize == -1)
                    Settings.Printer.PaperSize = 1;
            }
            else
            {
                PrintSettings_Margins.Text += string.Format(" ({0})", valnoLio.Selection.MSU_inch);
                // Imperial factor: a stored margin of 100 becomes 100 × 0.01 = 1, shown as 1 inch.
                multiplyBy = 0.01;
                if (Settings.Printer.PaperSize == -1)
                    Settings.Printer.PaperSize = 2;
            }

            // Each margin is scaled by multiplyBy and rounded to a whole number, so fractions are
            // lost; for example 150 becomes 38.1 and then 38 mm, or 1.5 and then 2 inches, since
            // Math.Round rounds halves to even.
            page_top.Value = (int)Math.Round(Settings.Printer.MarginTop * multiplyBy, 0);
            page_right.Value = (int)Math.Round(Settings.Printer.MarginRight * multiplyBy, 0);
            page_bottom.Value = (int)Math.Round(Settings.Printer.MarginBottom * multiplyBy, 0);
            page_left.Value = (int)Math.Round(Settings.Printer.MarginLeft * multiplyBy, 0);

            // Measures usa le impostazioni settate prima.
            MeasureSystemCustomize();

            // Headless
            clientsGridAdd.Enabled = Settings.Application.HeadlessMode;
            // The add and remove buttons of the clients grid work only in headless mode; otherwise
            // they stay visible but disabled.
            clientsGridRemove.Enabled = Settings.Application.HeadlessMode;

            //***********************************
            //*Updater
            //***********************************
            updateDocs.Text = valnoLio.LocMain.Updater_UpdateDocumentation;
            // The description text goes through Common.ResX before it is shown, unlike the caption
            // on the line above.
            updateDocs_desc.Text = Common.ResX(LocMain.updateDocs_Desc);

            // Each update-docs row caption is built by setDocSize from a localized label and the
            // matching size stored in the updater settings.
            updateDocs_Accex.Caption = setDocSize(LocMain.updateDocs_Accex, Settings.Updater.SizeACCEX);
            updateDocs_Bim.Caption = setDocSize(LocMain.updateDocs_Bim, Settings.Updater.SizeBIM);
            updateDocs_Book.Caption = setDocSize(LocMain.updateDocs_Book, Settings.Updater.SizeBOOK);
            updateDocs_Dwg.Caption = setDocSize(LocMain.updateDocs_Dwg, Settings.Updater.SizeDWG);
            updateDocs_Sheets.Caption = setDocSize(LocMain.updateDocs_Sheets, Settings.Updater.SizeSHEETS);
            // ==========

            //***********************************
            //*Login
            //***********************************
            currentMailUser = Settings.Updater.UserMail;
            // currentMailUser keeps the mail as loaded, separate from the text box, which the user
            // can then edit.
            user_mail.Text = Settings.Updater.UserMail;
            user_password.Text = Settings.Updater.UserPassword;
            proxy_address.Text = Settings.Proxy.Address;
            // The port is stored as a number and shown through its default ToString.
            proxy_port.Text = Settings.Proxy.Port.ToString();
            proxy_user.Text = Settings.Proxy.User;
            proxy_password.Text = Settings.Proxy.Password;
            proxy_domain.Text = Settings.Proxy.Domain;
            // =========

            //***********************************
            //*Price
            //***********************************
            if (Settings.Prices.Multiplier == 1.0)
            {
                // A multiplier of exactly 1.0 resets the stored currency to "#" and locks the
                // currency box; any other value, even 1.0001, leaves it editable.
                Settings.Prices.Currency = "#";
                IN_currency.Enabled = false;
            }
            else
            {
                IN_currency.Enabled = true;
            }


            // Formatted with the current culture, so 1.5 shows as "1.50", or as "1,50" where the
            // culture's decimal separator is a comma.
            IN_multiplier.Text = Settings.Prices.Multiplier.ToString("#0.00");
            IN_currency.Text = Settings.Prices.Currency;
            // The three discount boxes show the air-handling (FC), air-to-water (AW) and
            // water-to-water (WW) percentages in that order.
            IN_percentOff_AirHandling.Text = Settings.Prices.PercentOff_FC.ToString();
            IN_percentOff_Air2Water.Text = Settings.Prices.PercentOff_AW.ToString();
            IN_percentOff_Water2Water.Text = Settings.Prices.PercentOff_WW.ToString();
        }

        /// <summary>
        /// Result of the dialog as seen by callers; it can only change inside this class.
        /// </summary>
        public Commands Command { get; private set; }

        /// <summary>
        /// Set from the current region in the constructor; the false initializer is always
        /// overwritten there.
        /// </summary>
        bool isMetric = false;
        bool numPadComma = false;
        /// <summary>
        /// Conversion factor from stored margins to shown units: 0.254 for millimetres and 0.01 for
        /// inches, assigned together with isMetric.
        /// </summary>
        double multiplyBy = 0;
        /// <summary>
        /// Mail user as read from the updater settings when the dialog opened.
        /// </summary>
        string currentMailUser;

        TextBox clientsGrid_txtbox;

        /// <summary>
        /// Number format of the culture current when the form was created.
        /// </summary>
        private NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;

        /// <summary>
        /// Container of the designer-created components.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Vertical tab strip that holds the pages; the constructor removes pages from its TabPages
        /// to hide whole sections.
        /// </summary>
        private VerticalTabControl tabControl;
        private TabPage tabGeneral;
        private TabPage tabPrinter;
        private Button button_Browse;
        private TextBox doc_path;
        private Label docFolder_Desc;
        private Label docFolder;
        private Label InternalPdfViewer;
        private MetroFramework.Controls.MetroComboBox app_language;
        private Label Language_Documentation;
        private Label Language_Application;
        private MetroFramework.Controls.MetroComboBox doc_language;
        private Label Language;
        private Label Discontinued_Desc;
        private Label Discontinued;
        private Label Language_Desc;
        private TabPage tabMeasure;
        private TabPage tabUpdate;
        private TabPage tabLogin;
        /// <summary>
        /// Holds the four paper sizes added in the constructor, with mm or inch units in each
        /// caption.
        /// </summary>
        private MetroFramework.Controls.MetroComboBox paper_size;
        private Label PrintSettings_PaperSize;
        private NumericUpDown page_left;
        private NumericUpDown page_bottom;
        private NumericUpDown page_right;
        private NumericUpDown page_top;
        private Label PrintSettings_MarginsLeft;
        private Label PrintSettings_MarginsBottom;
        private Label PrintSettings_MarginsRight;
        private Label PrintSettings_MarginsTop;
        private Label PrintSettings_Margins;
        private CheckBox PrintSettings_showPageNumbers;
        private CheckBox PrintSettings_showHeaderFooter;
        private Label PrintSettings;
        private RadioButton MeasureSystem_ImperialSys;
        private Label MeasureSystem;
        private Label MeasureSystem_desc;
        private RadioButton MeasureSystem_InternationalSys;
        private RadioButton MeasureSystem_CustomizedSys;
        private TabPage tabPrice;
        private DateTimePicker timePicker;
        private Label CheckUpdates_Schedule;
        private Label CheckUpdates_Desc;
        private Label CheckUpdates;
        private TableLayoutPanel loginTable;
        private Label AdvancedFunctions_UserMail;
        private TextBox user_mail;
        private Label AdvancedFunctions_UserPassword;
        private TextBox user_password;
        private Label AdvancedFunctions_UserDesc;
        private Label AdvancedFunctions_Desc;
        private Label AdvancedFunctions;
        private TextBox proxy_domain;
        private Label ProxyServer_Domain;
        private TextBox proxy_password;
        private Label ProxyServer_Password;
        private TextBox proxy_user;
        private Label ProxyServer_User;
        private TextBox proxy_port;
        private Label ProxyServer_Port;
        private TextBox proxy_address;
        private Label ProxyServer_Address;
        private Label ProxyServer_Desc;
        private Label ProxyServer;
        private Label PriceCurrency;
        private TextBox IN_currency;
        private TextBox IN_percentOff_Water2Water;
        private Label Price_Description;
        private Label Selection_WaterCooled;
        private Label Price_Caption;
        private TextBox IN_percentOff_Air2Water;
        private Label PriceMultiplier;
        private Label Selection_AirCooled;
        private TextBox IN_multiplier;
        private TextBox IN_percentOff_AirHandling;
        private Label PricePercentOff;
        private Label Selection_AirHandling;
        /// <summary>
        /// Groups the unit combos of the measure system into pages for fan-coil power, fan air,
        /// water, other units and chiller power.
        /// </summary>
        private MetroFramework.Controls.MetroTabControl sys_tabs;
        private MetroFramework.Controls.MetroTabPage MS_tab_power_fc;
        private TableLayoutPanel power_table_fc;
        private MetroFramework.Controls.MetroComboBox combo_coolingAbsorbed_fc;
        private Label MS_CoolingAbsorbed_fc;
        private Label MS_CoolingCapacity_fc;
        private MetroFramework.Controls.MetroComboBox combo_coolingCapacity_fc;
        private Label MS_HeatingCapacity_fc;
        private MetroFramework.Controls.MetroComboBox combo_heatingCapacity_fc;
        private Label MS_HeatingAbsorbed_fc;
        private MetroFramework.Controls.MetroComboBox combo_heatingAbsorbed_fc;
        private Label MS_CoolingEfficiency_fc;
        private MetroFramework.Controls.MetroComboBox combo_coolingCOP_fc;
        private MetroFramework.Controls.MetroTabPage MS_tab_fan;
        private TableLayoutPanel air_table;
        private Label MS_AirFlow;
        private Label MS_AirTemperature;
        private MetroFramework.Controls.MetroComboBox combo_airTemperature;
        private Label MS_FanRears;
        private MetroFramework.Controls.MetroComboBox combo_fanRears;
        private Label MS_AirDrops;
        private MetroFramework.Controls.MetroComboBox combo_airDrops;
        private Label MS_AirHeads;
        private MetroFramework.Controls.MetroComboBox combo_airHeads;
        private MetroFramework.Controls.MetroComboBox combo_airFlow;
        private MetroFramework.Controls.MetroTabPage MS_tab_water;
        private TableLayoutPanel water_table;
        private Label MS_FoulingFactor;
        private MetroFramework.Controls.MetroComboBox combo_Fouling;
        private MetroFramework.Controls.MetroComboBox combo_waterFlow;
        private Label MS_WaterFlow;
        private Label MS_WaterTemperature;
        private MetroFramework.Controls.MetroComboBox combo_waterTemperature;
        private MetroFramework.Controls.MetroComboBox combo_waterHeads;
        private MetroFramework.Controls.MetroComboBox combo_waterDrops;
        private Label MS_WaterHeads;
        private Label MS_WaterDrops;
        private Label MS_WaterVolume;
        private MetroFramework.Controls.MetroComboBox combo_waterVolume;
        private MetroFramework.Controls.MetroTabPage MS_tab_other;
        private TableLayoutPanel other_table;
        private Label MS_Weight;
        private Label MS_Sizes;
        private MetroFramework.Controls.MetroComboBox combo_otherSizes;
        private MetroFramework.Controls.MetroComboBox combo_otherWeight;
        /// <summary>
        /// Bound to CountryInfo.CatalogTable in the constructor and shown only when the catalog
        /// feature is enabled, through panel_catalog.
        /// </summary>
        private MetroFramework.Controls.MetroComboBox unitCatalog;
        private Label Catalog_Desc;
        private Label Catalog;
        private Button AdvancedFunctions_Test;
        private Panel proxy_panel;
        /// <summary>
        /// On/off toggles for the PDF viewer, OOP, update checks, the proxy server, prices and
        /// headless mode.
        /// </summary>
        private BasicToggle use_internalPdfViewer;
        private BasicToggle show_OOP;
        private BasicToggle use_CheckUpdates;
        private BasicToggle use_ProxyServer;
        private BasicToggle Price_Toggle;
        private Label MS_HeatingEfficiency_fc;
        private MetroFramework.Controls.MetroComboBox combo_heatingCOP_fc;
        private MetroFramework.Controls.MetroTabPage MS_tab_power_ch;
        private TableLayoutPanel power_table_ch;
        private Label MS_HeatingEfficiency_ch;
        private MetroFramework.Controls.MetroComboBox combo_coolingAbsorbed_ch;
        private Label MS_CoolingAbsorbed_ch;
        private Label MS_CoolingCapacity_ch;
        private MetroFramework.Controls.MetroComboBox combo_coolingCapacity_ch;
        private Label MS_HeatingAbsorbed_ch;
        private MetroFramework.Controls.MetroComboBox combo_heatingAbsorbed_ch;
        private Label MS_HeatingCapacity_ch;
        private MetroFramework.Controls.MetroComboBox combo_heatingCapacity_ch;
        private Label MS_CoolingEfficiency_ch;
        private MetroFramework.Controls.MetroComboBox combo_coolingCOP_ch;
        private MetroFramework.Controls.MetroComboBox combo_heatingCOP_ch;
        private TabPage tabDocumentation;
        private Label updateDocs_desc;
        private Label updateDocs;
        /// <summary>
        /// Rows whose captions combine a document type with its stored size, one each for sheets,
        /// BIM, DWG, ACCEX and book.
        /// </summary>
        private BasicToggleRow updateDocs_Sheets;
        private BasicToggleRow updateDocs_Bim;
        private BasicToggleRow updateDocs_Dwg;
        private BasicToggleRow updateDocs_Accex;
        private BasicToggleRow updateDocs_Book;
        private RadioButton NI_foreign;
        private RadioButton NI_italy;
        private GroupBox NItype;
        private Label PrintSettings_ContactInfo_contactslabel;
        private MetroFramework.Controls.MetroTextBox PrintSettings_ContactInfo_image;
        private Label PrintSettings_ContactInfo_imagelabel;
        private MetroFramework.Controls.MetroTextBox PrintSettings_ContactInfo_contacts;
        private Label PrintSettings_ContactInfos_desc;
        private Label PrintSettings_ContactInfos;
        private MetroFramework.Controls.MetroButton PrintSettings_ContactInfo_imagebrowse;
        private Panel panel_pdfviewer;
        private Panel panel_OOP;
        private Panel panel_documentation;
        private Panel panel_language;
        private Panel panel_catalog;
        private Label MS_WaterMass;
        private MetroFramework.Controls.MetroComboBox combo_waterMass;
        private Button clientsGridRemove;
        private Button clientsGridAdd;
        /// <summary>
        /// Clients grid with a text name column and three check columns (nindex, docs, sels); its
        /// add and remove buttons are enabled only in headless mode.
        /// </summary>
        private DataGridView clientsGrid;
        private DataGridViewTextBoxColumn name;
        private DataGridViewCheckBoxColumn nindex;
        private DataGridViewCheckBoxColumn docs;
        private DataGridViewCheckBoxColumn sels;
        private Label HeadlessMode_Desc;
        private Label HeadlessMode;
        /// <summary>
        /// Toggle for headless mode, the same mode that removes the documentation tab and enables
        /// the clients grid buttons.
        /// </summary>
        private BasicToggle use_HeadlessMode;
    }
}
