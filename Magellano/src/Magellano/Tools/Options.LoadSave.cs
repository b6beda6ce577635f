/*
 * Fills the options form's controls from the stored settings and the current session when the form
 * opens, and only then attaches the change handlers, most of which write each edit straight into
 * Settings or the session. On closing, the form runs validation, saves the contact details, and
 * applies the headless-mode, documentation-update, measure-system, catalog and language choices.
 * Along the way it ORs flags into Command and finally writes Settings to storage. The catalog and
 * application language are switched in CountryInfo and the session only at close; the catalog
 * handler itself just proposes a matching measure system and records the choice in
 * Settings.Application.Catalog. SetView picks the visible tab from a command string, and
 * setDocSize formats a byte count for a label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using MetroFramework.Controls;
using UnitsConversion;

namespace Magellano.Tools
{
    public partial class Options : Form
    {
        protected override void OnLoad(EventArgs e) {
            // Only the hour and minute of the picker carry meaning (they come from
            // Settings.Updater.CheckWhen); the date part is a fixed constant.
            this.timePicker.Value = new DateTime(1969, 7, 25, Settings.Updater.CheckWhen.Hours, Settings.Updater.CheckWhen.Minutes, 0);

            // The catalog and both language combos are positioned by looking up the stored value's
            // index rather than by storing an index directly.
            this.unitCatalog.SelectedIndex = CountryInfo.GetCatalogIndexByValue(CountryInfo.Catalog);
            this.app_language.SelectedIndex = MySession.Current.oLang.IndexByISOcode(Settings.Application.ApplicationLanguage, LanguageObject.WhichArea.PRODUCT);
            this.doc_language.SelectedIndex = MySession.Current.oLang.IndexByISOcode(Settings.Application.DocumentationLanguage, LanguageObject.WhichArea.DOCUMENTATION);
            this.show_OOP.Checked = Settings.Application.ShowOOP;
            this.use_internalPdfViewer.Checked = Settings.Application.UseInternalPdfViewer;

            // Each radio button's Tag holds the measure system it stands for, and exactly the one
            // matching Settings.MeasureSystem.SystemIndex starts checked.
            this.MeasureSystem_InternationalSys.Tag = zentaVio.Generic.MeasureSystem.Systems.INTERNATIONAL_SYSTEM;
            this.MeasureSystem_InternationalSys.Checked = Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.INTERNATIONAL_SYSTEM;
            this.MeasureSystem_ImperialSys.Tag = zentaVio.Generic.MeasureSystem.Systems.IMPERIAL_SYSTEM;
            this.MeasureSystem_ImperialSys.Checked = Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.IMPERIAL_SYSTEM;
            this.MeasureSystem_CustomizedSys.Tag = zentaVio.Generic.MeasureSystem.Systems.USERDEFINED_SYSTEM;
            this.MeasureSystem_CustomizedSys.Checked = Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.USERDEFINED_SYSTEM;
            // Each unit enum value is turned into a combo position by subtracting 1, so these
            // combos rely on the enum starting at 1 and on the items being listed in enum order;
            // for example an enum value of 1 selects item 0.
            this.combo_coolingCapacity_fc.SelectedIndex = (int)MySession.Current.UserSystem.CoolingCapacity_Terminal - 1;
            this.combo_coolingAbsorbed_fc.SelectedIndex = (int)MySession.Current.UserSystem.CoolingAbsorbedPower_Terminal - 1;
            this.combo_coolingCOP_fc.SelectedIndex = (int)MySession.Current.UserSystem.CoolingCOP_Terminal - 1;
            this.combo_heatingCapacity_fc.SelectedIndex = (int)MySession.Current.UserSystem.HeatingCapacity_Terminal - 1;
            this.combo_heatingAbsorbed_fc.SelectedIndex = (int)MySession.Current.UserSystem.HeatingAbsorbedPower_Terminal - 1;
            this.combo_heatingCOP_fc.SelectedIndex = (int)MySession.Current.UserSystem.HeatingCOP_Terminal - 1;
            this.combo_coolingCapacity_ch.SelectedIndex = (int)MySession.Current.UserSystem.CoolingCapacity_Chiller - 1;
            this.combo_coolingAbsorbed_ch.SelectedIndex = (int)MySession.Current.UserSystem.CoolingAbsorbedPower_Chiller - 1;
            this.combo_coolingCOP_ch.SelectedIndex = (int)MySession.Current.UserSystem.CoolingCOP_Chiller - 1;
            this.combo_heatingCapacity_ch.SelectedIndex = (int)MySession.Current.UserSystem.HeatingCapacity_Chiller - 1;
            this.combo_heatingAbsorbed_ch.SelectedIndex = (int)MySession.Current.UserSystem.HeatingAbsorbedPower_Chiller - 1;
            this.combo_heatingCOP_ch.SelectedIndex = (int)MySession.Current.UserSystem.HeatingCOP_Chiller - 1;
            this.combo_airTemperature.SelectedIndex = (int)MySession.Current.UserSystem.AirTemperature - 1;
            this.combo_waterTemperature.SelectedIndex = (int)MySession.Current.UserSystem.WaterTemperature - 1;
            this.combo_airFlow.SelectedIndex = (int)MySession.Current.UserSystem.AirFlow - 1;
            this.combo_waterFlow.SelectedIndex = (int)MySession.Current.UserSystem.WaterFlow - 1;
			this.combo_waterMass.SelectedIndex = (int)MySession.Current.UserSystem.WaterMass - 1;
            this.combo_waterVolume.SelectedIndex = (int)MySession.Current.UserSystem.WaterVolume - 1;
            this.combo_fanRears.SelectedIndex = (int)MySession.Current.UserSystem.FanRevolution - 1;

            // Air pressure units are mapped by explicit comparison rather than by subtraction:
            // pascal goes to position 0, millimetre of water column to 1, and inch of water column
            // to 2.
            int index = 0;
            if (MySession.Current.UserSystem.AirPressureDrops == Unit.Pressure.Pascal) index = 0;
            if (MySession.Current.UserSystem.AirPressureDrops == Unit.Pressure.MillimeterOfWaterColumn) index = 1;
            if (MySession.Current.UserSystem.AirPressureDrops == Unit.Pressure.InchOfWaterColumn) index = 2;
            this.combo_airDrops.SelectedIndex = index;
            if (MySession.Current.UserSystem.AirEffectivePressure == Unit.Pressure.Pascal) index = 0;
            if (MySession.Current.UserSystem.AirEffectivePressure == Unit.Pressure.MillimeterOfWaterColumn) index = 1;
            if (MySession.Current.UserSystem.AirEffectivePressure == Unit.Pressure.InchOfWaterColumn) index = 2;
            this.combo_airHeads.SelectedIndex = index;
            this.combo_waterDrops.SelectedIndex = (int)MySession.Current.UserSystem.WaterPressureDrops - 1;
            this.combo_waterHeads.SelectedIndex = (int)MySession.Current.UserSystem.WaterEffectivePressure - 1;
            this.combo_Fouling.SelectedIndex = (int)MySession.Current.UserSystem.Fouling - 1;
            this.combo_otherSizes.SelectedIndex = (int)MySession.Current.UserSystem.Length - 1;
            this.combo_otherWeight.SelectedIndex = (int)MySession.Current.UserSystem.Weight - 1;
            // The per-quantity unit tabs are shown only when the user-defined system is active,
            // and they always open on their first page.
            this.sys_tabs.Visible = Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.USERDEFINED_SYSTEM;
            this.sys_tabs.SelectedIndex = 0;

            this.PrintSettings_showHeaderFooter.Checked = Settings.Printer.ShowHeaderFooter;
            this.PrintSettings_showPageNumbers.Checked = Settings.Printer.ShowPageNumbers;
            this.paper_size.SelectedIndex = Settings.Printer.PaperSize;

            this.PrintSettings_ContactInfo_image.Text = Settings.Printer.ContactImage;
            // Contact lines are stored as one string joined by '|'; OnClosing rebuilds that string
            // from the text box lines, so the two steps round-trip.
            this.PrintSettings_ContactInfo_contacts.Lines = Settings.Printer.ContactInfos.Split('|');

            this.use_CheckUpdates.Checked = Settings.Updater.CheckUpdates;
            this.use_HeadlessMode.Checked = Settings.Application.HeadlessMode;
            // In demo mode headless mode is shown unchecked and locked, whatever the stored
            // setting says.
            if (MainForm.demoMode) {
                this.use_HeadlessMode.Checked = false;
                this.use_HeadlessMode.Enabled = false;
            }

            // The clients grid is built only when this installation is not a client; OnClosing
            // saves it only on the headless path.
            if (!Common.IsClient) { clientsGrid_Build(); }

            // A documentation-update box starts checked only when its stored flag is set and
            // documentation is enabled as a feature.
            this.updateDocs_Accex.Checked = Settings.Updater.UpdateACCEX && AppFeatures.ShowDocumentation;
            this.updateDocs_Bim.Checked = Settings.Updater.UpdateBIM && AppFeatures.ShowDocumentation;
            this.updateDocs_Book.Checked = Settings.Updater.UpdateBOOK && AppFeatures.ShowDocumentation;
            this.updateDocs_Sheets.Checked = Settings.Updater.UpdateSHEETS && AppFeatures.ShowDocumentation;
            this.updateDocs_Dwg.Checked = Settings.Updater.UpdateDWG && AppFeatures.ShowDocumentation;
            this.updateDocs_Accex.Enabled = !MainForm.demoMode;
            this.updateDocs_Bim.Enabled = !MainForm.demoMode;
            this.updateDocs_Book.Enabled = !MainForm.demoMode;
            this.updateDocs_Dwg.Enabled = !MainForm.demoMode;

            this.use_ProxyServer.Checked = Settings.Proxy.Enabled;
            // The proxy detail panel is visible only while the proxy is enabled.
            this.proxy_panel.Visible = Settings.Proxy.Enabled;

            // PRICE
            this.Price_Toggle.Checked = Settings.Prices.Show;

            // Tipo Offerta : Italia/Estero
            this.NItype.Visible = MySession.Current.User.IsFunzionario();
            // When the stored offer type is NONE, the two radio buttons keep the state set in the
            // designer.
            if (Settings.Prices.Which != IndexNumbers.NONE) {
                this.NI_foreign.Checked = Settings.Prices.Which == IndexNumbers.FOREIGN;
                this.NI_italy.Checked = Settings.Prices.Which == IndexNumbers.ITALY;
            }

            #region events
            // general
            this.use_internalPdfViewer.CheckedChanged += new EventHandler(this.use_internalPdfViewer_CheckedChanged);
            // Handlers are subscribed only after every control holds its loaded value, so the
            // assignments above do not write settings back or raise the catalog prompts in
            // catalog_SelectedIndexChanged.
            this.show_OOP.CheckedChanged += new EventHandler(this.show_OOP_CheckedChanged);
            this.unitCatalog.SelectedIndexChanged += new EventHandler(this.catalog_SelectedIndexChanged);
            this.doc_language.SelectedIndexChanged += new EventHandler(this.doc_language_SelectedIndexChanged);
            this.doc_path.TextChanged += new EventHandler(this.doc_path_TextChanged);
            this.button_Browse.Click += new EventHandler(this.button_Browse_Click);
            // printer
            this.paper_size.SelectedIndexChanged += new EventHandler(this.paper_size_SelectedIndexChanged);
            this.page_left.ValueChanged += new EventHandler(this.page_left_ValueChanged);
            // Margin and proxy-port inputs share TextBox_NumericOnly as their key filter.
            this.page_left.KeyPress += new KeyPressEventHandler(this.TextBox_NumericOnly);
            this.page_bottom.ValueChanged += new EventHandler(this.page_bottom_ValueChanged);
            this.page_bottom.KeyPress += new KeyPressEventHandler(this.TextBox_NumericOnly);
            this.page_right.ValueChanged += new EventHandler(this.page_right_ValueChanged);
            this.page_right.KeyPress += new KeyPressEventHandler(this.TextBox_NumericOnly);
            this.page_top.ValueChanged += new EventHandler(this.page_top_ValueChanged);
            this.page_top.KeyPress += new KeyPressEventHandler(this.TextBox_NumericOnly);
            this.PrintSettings_showPageNumbers.CheckedChanged += new EventHandler(this.PrintSettings_showPageNumbers_CheckedChanged);
            this.PrintSettings_showHeaderFooter.CheckedChanged += new EventHandler(this.PrintSettings_showHeaderFooter_CheckedChanged);
            PrintSettings_ContactInfo_imagebrowse.Click += new EventHandler(this.PrintSettings_ContactLogoBrowse_Click);
            // measure
            this.MeasureSystem_ImperialSys.CheckedChanged += new EventHandler(this.MeasureSystem_CheckedChanged);
            this.MeasureSystem_CustomizedSys.CheckedChanged += new EventHandler(this.MeasureSystem_CheckedChanged);
            this.MeasureSystem_InternationalSys.CheckedChanged += new EventHandler(this.MeasureSystem_CheckedChanged);
            // update
            this.use_CheckUpdates.CheckedChanged += new EventHandler(this.use_CheckUpdates_CheckedChanged);
            this.timePicker.ValueChanged += new EventHandler(this.timePicker_ValueChanged);
            this.use_HeadlessMode.CheckedChanged += Use_HeadlessMode_CheckedChanged;
            // login
            this.user_mail.TextChanged += new EventHandler(this.user_mail_TextChanged);
            this.user_password.TextChanged += new EventHandler(this.user_password_TextChanged);
            this.AdvancedFunctions_Test.Click += new EventHandler(this.user_test_Click);
            // proxy
            this.proxy_domain.TextChanged += new EventHandler(this.proxy_domain_TextChanged);
            this.proxy_password.TextChanged += new EventHandler(this.proxy_password_TextChanged);
            this.proxy_user.TextChanged += new EventHandler(this.proxy_user_TextChanged);
            this.proxy_port.TextChanged += new EventHandler(this.proxy_port_TextChanged);
            this.proxy_port.KeyPress += new KeyPressEventHandler(this.TextBox_NumericOnly);
            this.proxy_address.TextChanged += new EventHandler(this.proxy_address_TextChanged);
            this.use_ProxyServer.CheckedChanged += new EventHandler(this.use_ProxyServer_CheckedChanged);
            // price
            this.Price_Toggle.CheckedChanged += new EventHandler(this.Price_Toggle_CheckedChanged);
            // Each price field filters keys through tValue_KeyDown and tValue_KeyPress and commits
            // its value in its own Validating handler, which ValidateChildren in OnClosing also
            // runs.
            this.IN_multiplier.KeyDown += new KeyEventHandler(this.tValue_KeyDown);
            this.IN_multiplier.KeyPress += new KeyPressEventHandler(this.tValue_KeyPress);
            this.IN_multiplier.Validating += new CancelEventHandler(this.price_multiplier_Validating);
            this.IN_currency.TextChanged += new EventHandler(this.price_currency_TextChanged);
            this.IN_percentOff_AirHandling.KeyDown += new KeyEventHandler(this.tValue_KeyDown);
            this.IN_percentOff_AirHandling.KeyPress += new KeyPressEventHandler(this.tValue_KeyPress);
            this.IN_percentOff_AirHandling.Validating += new CancelEventHandler(this.price_percentOff_FC_Validating);
            this.IN_percentOff_Air2Water.KeyDown += new KeyEventHandler(this.tValue_KeyDown);
            this.IN_percentOff_Air2Water.KeyPress += new KeyPressEventHandler(this.tValue_KeyPress);
            this.IN_percentOff_Air2Water.Validating += new CancelEventHandler(this.price_percentOff_AW_Validating);
            this.IN_percentOff_Water2Water.KeyDown += new KeyEventHandler(this.tValue_KeyDown);
            this.IN_percentOff_Water2Water.KeyPress += new KeyPressEventHandler(this.tValue_KeyPress);
            this.IN_percentOff_Water2Water.Validating += new CancelEventHandler(this.price_percentOff_WW_Validating);
            this.NI_foreign.CheckedChanged += new EventHandler(this.NI_foreign_CheckedChanged);
            this.NI_italy.CheckedChanged += new EventHandler(this.NI_italy_CheckedChanged);

            #endregion

            // The tab page's click handler is attached outside the events region, but like the
            // others only after loading.
            this.tabPrice.Click += TabPrice_Click;

            // base.OnLoad is called last, so anything handling the Load event sees controls that
            // are already filled.
            base.OnLoad(e);
        }

        /// <summary>
        /// Clicking the price tab moves focus onto the tab page, taking it off any price text box
        /// so WinForms can raise that box's Validating handler.
        /// </summary>
        private void TabPrice_Click(object sender, EventArgs e) {
            this.tabPrice.Focus();
        }

        protected override void OnClosing(CancelEventArgs e) {
            // Forces Validating on all child controls, so a price value still being edited is
            // stored before Settings is written below.
            this.ValidateChildren();

            Settings.Printer.ContactImage = PrintSettings_ContactInfo_image.Text.Trim();
            // At most seven contact lines are kept, each trimmed.
            string[] tmp = PrintSettings_ContactInfo_contacts.Lines.Take(7).ToArray();
            for (int i = 0; i < tmp.Length; i++) {
                tmp[i] = tmp[i].Trim();
            }
            // If every kept line is blank the stored value is empty rather than a run of
            // separators; for example lines "A", "", "B" are stored as "A||B", while "", " " are
            // stored as an empty string.
            string clean = string.Join("", tmp);
            Settings.Printer.ContactInfos = ((clean.Length == 0) ? string.Empty : string.Join("|", tmp));


            // local directory data
            string tmpDir = System.IO.Path.Combine(Settings.Application.DocumentationPath, "DBdata");



            // Headless mode is decided here from the checkbox compared with the previous stored
            // setting, not in a change handler.
            if (this.use_HeadlessMode.Checked) {          // saving headless mode
                if (!Settings.Application.HeadlessMode) { // new state is headless
                    // Switching into headless mode always requests a documentation check and
                    // copies the files from the database path into the local data folder; any
                    // exception is swallowed so the form still closes.
                    this.Command |= Commands.checkDocumentation;

                    // first time headless mode activated, then copy the "data" files to avoid unnecessary database download
                    try {
                       
                        if (!Directory.Exists(tmpDir)) Directory.CreateDirectory(tmpDir);
                        DirectoryInfo d = new DirectoryInfo(Common.GetDataBasePath());
                        foreach (FileInfo file in d.GetFiles()) {
                            file.CopyTo(Path.Combine(tmpDir, file.Name));
                        }
                    }
                    catch { }
                }
                Settings.Application.HeadlessMode = true;
                // The clients grid is saved only when headless mode is chosen.
                this.clientsGrid_Save();

                // Headless mode turns on every documentation update flag regardless of the
                // checkboxes.
                Settings.Updater.UpdateACCEX = true;
                Settings.Updater.UpdateBIM = true;
                Settings.Updater.UpdateBOOK = true;
                Settings.Updater.UpdateDWG = true;
                Settings.Updater.UpdateSHEETS = true;
            }
            else {          // saving non-headless mode          
                // Leaving headless mode deletes the local data folder and everything in it, again
                // ignoring errors.
                if (Settings.Application.HeadlessMode) { // previous state is headless, clean the ws directory
                    try {
                        if (Directory.Exists(tmpDir)) Directory.Delete(tmpDir, true);
                    }
                    catch { }
                }
                Settings.Application.HeadlessMode = false;

                // The non-short-circuit | evaluates all five comparisons, and if any box differs
                // from its stored flag a documentation check is requested before the new flags are
                // saved.
                if (Settings.Updater.UpdateACCEX != updateDocs_Accex.Checked
                    | Settings.Updater.UpdateBIM != updateDocs_Bim.Checked
                    | Settings.Updater.UpdateBOOK != updateDocs_Book.Checked
                    | Settings.Updater.UpdateSHEETS != updateDocs_Sheets.Checked
                    | Settings.Updater.UpdateDWG != updateDocs_Dwg.Checked) {
                    this.Command |= Commands.checkDocumentation;
                }
                Settings.Updater.UpdateACCEX = updateDocs_Accex.Checked;
                Settings.Updater.UpdateBIM = updateDocs_Bim.Checked;
                Settings.Updater.UpdateBOOK = updateDocs_Book.Checked;
                Settings.Updater.UpdateSHEETS = updateDocs_Sheets.Checked;
                Settings.Updater.UpdateDWG = updateDocs_Dwg.Checked;
            }

            // At most one measure-system radio button is checked, so only one of these three
            // branches runs.
            if (this.MeasureSystem_InternationalSys.Checked) { MySession.Current.AppSystem.SetInternationalSystem(); }
            if (this.MeasureSystem_ImperialSys.Checked) { MySession.Current.AppSystem.SetImperialSystem(); }
            // For the custom system, the user's per-quantity choices are stored first, and then
            // the session's active system becomes a copy of the user system.
            if (this.MeasureSystem_CustomizedSys.Checked) {
                this.MeasureSystemSet();
                MySession.Current.AppSystem = MySession.Current.UserSystem;
            }

            // The catalog is actually switched here, not in catalog_SelectedIndexChanged: if the
            // selected catalog differs from the one in CountryInfo, it is set and the tabs are
            // flagged for cleaning.
            if (CountryInfo.GetCatalogValueByIndex(this.unitCatalog.SelectedIndex) != CountryInfo.Catalog) {
                this.Command |= Commands.cleanTabs;
                CountryInfo.SetCatalog(CountryInfo.GetCatalogValueByIndex(this.unitCatalog.SelectedIndex));
            }
            // The application language is applied only if the selection differs from the current
            // product language; the stored setting is then copied from the session's language
            // object, and tabs plus localization are flagged for refresh.
            if (this.app_language.SelectedIndex != MySession.Current.oLang.GetCurrentIndex(LanguageObject.WhichArea.PRODUCT)) {
                MySession.Current.oLang.SetIfSupported(this.app_language.SelectedIndex, LanguageObject.WhichArea.PRODUCT);
                Settings.Application.ApplicationLanguage = MySession.Current.oLang.Application;
                this.Command |= Commands.cleanTabs | Commands.updateLocalization;
            }
            // Settings are written on every close, whether or not e.Cancel has been set, including
            // the values the handlers stored while the form was open.
            Settings.Write();
            base.OnClosing(e);
        }

        /// <summary>
        /// Chooses the tab shown for a command string; any unknown string, or null, falls to the
        /// general tab.
        /// </summary>
        public void SetView(string command) {
            switch (command) {
                case "measure":
                    this.tabControl.SelectedTab = this.tabMeasure;
                    break;
                case "printer":
                    this.tabControl.SelectedTab = this.tabPrinter;
                    break;
                case "update":
                    this.tabControl.SelectedTab = this.tabUpdate;
                    break;
                case "login":
                    this.tabControl.SelectedTab = this.tabLogin;
                    break;
                default:
                    this.tabControl.SelectedTab = this.tabGeneral;
                    break;
            }
        }

        /// <summary>
        /// Formats label with {0} as the size and {1} as the unit, using decimal units and integer
        /// division that truncates; for example 999,999,999 bytes gives 999 MB, 2,500,000,000 gives
        /// 2 GB, and 500,000 gives 0 MB.
        /// </summary>
        private string setDocSize(string label, long size) {
            string uom;
            if (size < 1000000000) { size /= 1000000; uom = LocMain.updateDocs_Megabyte; }
            else { size /= 1000000000; uom = LocMain.updateDocs_Gygabyte; }

            return string.Format(label, size, uom);
        }

        #region magellano
        /// <summary>
        /// For a 60 Hz catalog the handler proposes imperial units if the catalog is North American
        /// and international units otherwise; for any other catalog it proposes international
        /// units. It asks only when the proposed system is not already checked, and answering Yes
        /// checks that radio button, which raises MeasureSystem_CheckedChanged.
        /// </summary>
        private void catalog_SelectedIndexChanged(object sender, EventArgs e) {
            if (CountryInfo.Is60HzCatalog(CountryInfo.GetCatalogValueByIndex(this.unitCatalog.SelectedIndex))) { // passage from 50hz to 60hz catalog
                string from = LocMain.MeasureSystem_InternationalSys;
                // The first name in the prompt is the system being left; it is overridden when the
                // custom system is the checked one.
                if (MeasureSystem_CustomizedSys.Checked) from = LocMain.MeasureSystem_CustomizedSys;

                if (CountryInfo.IsNordAmericanCatalog(CountryInfo.GetCatalogValueByIndex(this.unitCatalog.SelectedIndex))) { // passage to catalog with US measures
                    if (!this.MeasureSystem_ImperialSys.Checked) {
                        DialogResult dResult = MessageBox.Show(this, Common.ResX(string.Format(LocMain.MeasureSystem_Update, from, LocMain.MeasureSystem_ImperialSys)), LocMain.Catalog, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dResult == DialogResult.Yes) {
                            this.MeasureSystem_ImperialSys.Checked = true;
                        }
                    }
                }
                else {
                    if (!this.MeasureSystem_InternationalSys.Checked) {
                        DialogResult dResult = MessageBox.Show(this, Common.ResX(string.Format(LocMain.MeasureSystem_Update, from, LocMain.MeasureSystem_InternationalSys)), LocMain.Catalog, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dResult == DialogResult.Yes) {
                            this.MeasureSystem_InternationalSys.Checked = true;
                        }
                    }
                }
            }
            else {
                if (!this.MeasureSystem_InternationalSys.Checked) {
                    string from = LocMain.MeasureSystem_ImperialSys;
                    if (MeasureSystem_CustomizedSys.Checked) from = LocMain.MeasureSystem_CustomizedSys;
                    DialogResult dResult = MessageBox.Show(this, Common.ResX(string.Format(LocMain.MeasureSystem_Update, from, LocMain.MeasureSystem_InternationalSys)), LocMain.Catalog, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dResult == DialogResult.Yes) {
                        this.MeasureSystem_InternationalSys.Checked = true;
                    }
                }
            }
            // Only the stored catalog setting is updated here; CountryInfo changes in OnClosing.
            Settings.Application.Catalog = CountryInfo.GetCatalogValueByIndex(this.unitCatalog.SelectedIndex);
        }
        private void doc_language_SelectedIndexChanged(object sender, EventArgs e) {
            // The documentation language is stored only when the language object accepts the
            // selected index.
            if (MySession.Current.oLang.SetIfSupported(this.doc_language.SelectedIndex, LanguageObject.WhichArea.DOCUMENTATION)) {
                Settings.Application.DocumentationLanguage = MySession.Current.oLang.Documentation;
            }
        }
        /// <summary>
        /// Runs on every change of the text, including each keystroke and the Browse result. Each
        /// run stores the path and refreshes the derived documentation paths, and a client
        /// installation is additionally flagged for relaunch.
        /// </summary>
        private void doc_path_TextChanged(object sender, EventArgs e) {
            Settings.Application.DocumentationPath = this.doc_path.Text;
            Common.UpdateDocumentationPaths();
            if (Common.IsClient) this.Command |= Commands.relaunchApp;
        }
        private void button_Browse_Click(object sender, EventArgs e) {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = LocMain.docFolder_Desc;
            fbd.ShowNewFolderButton = true;
            fbd.SelectedPath = Settings.Application.DocumentationPath;
            if (fbd.ShowDialog(this) == DialogResult.OK) {
                // Setting the text raises doc_path_TextChanged, which does the saving.
                this.doc_path.Text = fbd.SelectedPath;
            }
        }

        /// <summary>
        /// The setting takes effect in the current session immediately and is also stored for later
        /// runs.
        /// </summary>
        private void show_OOP_CheckedChanged(object sender, EventArgs e) {
            MySession.Current.showOOP = this.show_OOP.Checked;
            Settings.Application.ShowOOP = this.show_OOP.Checked;
        }
        private void use_internalPdfViewer_CheckedChanged(object sender, EventArgs e) {
            Settings.Application.UseInternalPdfViewer = this.use_internalPdfViewer.Checked;
        }

        #endregion

        #region printer
        private void PrintSettings_showHeaderFooter_CheckedChanged(object sender, EventArgs e) {
            Settings.Printer.ShowHeaderFooter = this.PrintSettings_showHeaderFooter.Checked;
        }
        private void PrintSettings_showPageNumbers_CheckedChanged(object sender, EventArgs e) {
            Settings.Printer.ShowPageNumbers = this.PrintSettings_showPageNumbers.Checked;
        }
        /// <summary>
        /// FilterIndex is 1-based, so 3 preselects the Jpeg entry. Only the chosen path is put into
        /// the text box, and OnClosing stores it trimmed.
        /// </summary>
        private void PrintSettings_ContactLogoBrowse_Click(object sender, EventArgs e) {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog1.Filter = "Bitmap (*.bmp)|*.bmp|Gif (*.gif)|*.gif|Jpeg (*.jpg)|*.jpg|Png (*.png)|*.png|Tiff (*.tif)|*.tif";
            openFileDialog1.FilterIndex = 3;
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.CheckFileExists = true;
            openFileDialog1.Multiselect = false;
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK) {
                this.PrintSettings_ContactInfo_image.Text = openFileDialog1.FileName;
            }
        }
        private void paper_size_SelectedIndexChanged(object sender, EventArgs e) {
            Settings.Printer.PaperSize = this.paper_size.SelectedIndex;
        }
        private void page_top_ValueChanged(object sender, EventArgs e) {
            // The stored margin is the control value divided by multiplyBy and rounded by
            // Math.Round's default to-even rule; for example, with a control value of 25 and
            // multiplyBy equal to 10 the result is 2.5, which is stored as 2.
            Settings.Printer.MarginTop = (int)Math.Round((Double)this.page_top.Value / multiplyBy, 0);
        }
        private void page_right_ValueChanged(object sender, EventArgs e) {
            // Same conversion as the top margin.
            Settings.Printer.MarginRight = (int)Math.Round((Double)this.page_right.Value / multiplyBy, 0);
        }
        private void page_bottom_ValueChanged(object sender, EventArgs e) {
            // Same conversion as the top margin.
            Settings.Printer.MarginBottom = (int)Math.Round((Double)this.page_bottom.Value / multiplyBy, 0);
        }
        private void page_left_ValueChanged(object sender, EventArgs e) {
            // Same conversion as the top margin.
            Settings.Printer.MarginLeft = (int)Math.Round((Double)this.page_left.Value / multiplyBy, 0);
        }
        #endregion
    }
}
