/*
 * Runs the start-page tiles of the main form: a search box that also takes '>'-prefixed commands,
 * menus for the catalog, the measure system and the update type, and dialogs for cloud documents,
 * the change log and certifications. Most handlers either open a modal dialog or add a new TabPage
 * to mainTabControl, select it and then fill it. Catalog changes, measure-system changes and
 * impersonation each update shared session state and then call Common.ApplicationInfo.Customize.
 * The catalog switch and impersonation also call UpdateTilesVisibility, which reads AppFeatures,
 * the session user, the current catalog and Settings. The three popup menus are styled alike and
 * open at the same point on the clicked tile.
 */
using System;
using System.Data;
using System.Text;
using System.Linq;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;

using Newtonsoft.Json;

using Aldenex.Configurator;
using Aldenex.Utilities;

using Magellano.Tools.InputBoxDialog;

namespace Magellano
{
    public partial class MainForm : Form
    {

        /// <summary>
        /// Visualizza la finestra di ricerca
        /// </summary>
        private void mSearch_Click(object sender, EventArgs e)
        {

            // Search and commands are blocked only when demo mode is on and beta mode is off; with
            // betaMode set, demo mode does not stop them.
            if (demoMode == true && betaMode == false)
            {
                MessageBox.Show(this, valnoLio.LocMain.demoMode_Alert, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            TabPage page = null;
            InputBoxResult result = InputBox.Show(valnoLio.LocMain.Search_WaterMark, valnoLio.LocMain.Search, "");

            if (!result.OK)
            {
                // utente ha annullato la ricerca
                return;
            }

            // Upper-casing makes commercial-code matching and the search case-insensitive.
            // Commands are lower-cased again below, so ' >Demo  --On ' ends up as the tokens
            // 'demo' and '--on'.
            result.Text = result.Text.Trim().ToUpperInvariant();

            // A blank or whitespace-only entry does nothing.
            if (string.IsNullOrEmpty(result.Text))
            {
                return;
            }
            else if (result.Text.StartsWith(">"))
            {

                // Every command reads its arguments by index without checking how many there are.
                // A missing argument, a bad number or an unknown enum name therefore throws, and
                // the empty catch below absorbs it: the command has no effect and no message is
                // shown.
                try
                {

                    // Substring(1) drops the '>' and RemoveEmptyEntries collapses repeated spaces.
                    // A lone '>' gives an empty array, so parms[0] throws and the catch ends the
                    // command.
                    string[] parms = result.Text.Substring(1).ToLower().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    string command = parms[0];

                    // A command name that matches no case leaves the switch without doing
                    // anything.
                    switch (command)
                    {

                        case "cloud":

                            if (zentaVio.MySession.Current.User.IsFunzionario())
                            {

                                int cloudSelectionID;

                                // parms[2] is read only when the flag matches, because &&
                                // short-circuits. '>cloud -l 42' opens cloud selection 42, while a
                                // non-numeric id makes TryParse false and nothing opens.
                                if ((parms[1] == "--load" || parms[1] == "-l") && int.TryParse(parms[2], out cloudSelectionID))
                                {
                                    // carico selection dal cloud
                                    Tools.CloudList.OpenSelection(this, cloudSelectionID);
                                }

                            }

                            break;

                        case "demo":

                            // Only the flag changes here. The demo gate at the top of this handler
                            // and of mCloud_Click reads it on the next click.
                            switch (parms[1])
                            {
                                case "--on":
                                    demoMode = true;
                                    break;

                                case "--off":
                                    demoMode = false;
                                    break;
                            }

                            break;

                        case "en14511":

                            // Changing the session calculation rule is limited to funzionario
                            // users.
                            if (zentaVio.MySession.Current.User.IsFunzionario())
                            {

                                switch (parms[1])
                                {

                                    case "--none":

                                        zentaVio.MySession.Current.whichEN14511 = Aldenex.ChillerSelector.Calculator.CalculationRules.none;

                                        break;

                                    case "--auto":

                                        // --auto picks the enum member with the greatest numeric
                                        // value, so adding a higher member to the enum changes
                                        // what --auto selects.
                                        zentaVio.MySession.Current.whichEN14511 = Enum.GetValues(typeof(Aldenex.ChillerSelector.Calculator.CalculationRules)).Cast<Aldenex.ChillerSelector.Calculator.CalculationRules>().Max();

                                        break;

                                    case "-r":
                                    case "--rule":

                                        // The member name is the fixed prefix plus the argument,
                                        // which was lower-cased above. Enum.Parse with this
                                        // overload is case-sensitive, so only a member whose
                                        // suffix is lower case or digits can match; any other name
                                        // throws into the catch.
                                        zentaVio.MySession.Current.whichEN14511 = (Aldenex.ChillerSelector.Calculator.CalculationRules)Enum.Parse(typeof(Aldenex.ChillerSelector.Calculator.CalculationRules), "EN14511_" + parms[2]);

                                        break;

                                }
                            }

                            break;

                        case "file":

                            // Loading a selection from disk needs no role check.
                            switch (parms[1])
                            {

                                case "-l":
                                case "--load":

                                    // carico da file up
                                    openSelectionFromDisk(this);

                                    break;

                            }

                            break;

                        case "forcehtml":

                            // Like demo, this flag can be toggled by any user; cloud, en14511,
                            // leed and sid check the role first.
                            switch (parms[1])
                            {
                                case "--on":
                                    zentaVio.MySession.Current.forceHTML = true;
                                    break;

                                case "--off":
                                    zentaVio.MySession.Current.forceHTML = false;
                                    break;
                            }

                            break;

                        case "impersonate":

                            // >impersonate --agente, rivendita, ...
                            bool impersonated = false;

                            // Replace removes every '--', not only a leading one, so '--agente'
                            // and 'agente' both become 'agente'. The stripped value is both the
                            // switch key and the argument passed to Impersonate.
                            parms[1] = parms[1].Replace("--", String.Empty);

                            switch (parms[1])
                            {

                                // Each role has its own case so that the required check can
                                // differ: the first seven cases need isMe, the next three need
                                // IsFunzionario, and reset needs no check.
                                case "sprg":

                                    if (zentaVio.MySession.Current.User.isMe())
                                    {
                                        impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);
                                    }

                                    break;

                                case "ssp":

                                    if (zentaVio.MySession.Current.User.isMe())
                                    {
                                        impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);
                                    }

                                    break;

                                case "stc":

                                    if (zentaVio.MySession.Current.User.isMe())
                                    {
                                        impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);
                                    }

                                    break;

                                case "sede":

                                    if (zentaVio.MySession.Current.User.isMe())
                                    {
                                        impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);
                                    }

                                    break;

                                case "agente":

                                    if (zentaVio.MySession.Current.User.isMe())
                                    {
                                        impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);
                                    }

                                    break;

                                case "sat":

                                    if (zentaVio.MySession.Current.User.isMe())
                                    {
                                        impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);
                                    }

                                    break;

                                case "distributore":

                                    if (zentaVio.MySession.Current.User.isMe())
                                    {
                                        impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);
                                    }

                                    break;

                                case "ahri":

                                    if (zentaVio.MySession.Current.User.IsFunzionario())
                                    {
                                        impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);
                                    }

                                    break;

                                case "eurovent":

                                    if (zentaVio.MySession.Current.User.IsFunzionario())
                                    {
                                        impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);
                                    }

                                    break;

                                case "any":

                                    if (zentaVio.MySession.Current.User.IsFunzionario())
                                    {
                                        impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);
                                    }

                                    break;

                                case "reset":

                                    // the impersonated role may be below head office: Impersonate itself goes back only from an impersonation
                                    impersonated = zentaVio.MySession.Current.User.Impersonate(parms[1]);

                                    break;

                            }

                            // impersonated stays false when the role check fails, the role name is
                            // unknown or Impersonate returns false; nothing is then refreshed or
                            // shown.
                            if (impersonated)
                            {

                                // different privileges, must reconsider feature visibility etc
                                zentaVio.AppFeatures.Reset();
                                // Customize and UpdateTilesVisibility run after AppFeatures.Reset,
                                // so they read the features of the new role.
                                Common.ApplicationInfo.Customize();
                                UpdateTilesVisibility();

                                if (parms[1] == "reset")
                                {
                                    MessageBox.Show("Impersonificazione resettata");
                                }
                                else
                                {
                                    MessageBox.Show("Impersonificazione avvenuta in " + parms[1]);
                                }
                            }

                            break;

                        case "leed":

                            if (zentaVio.MySession.Current.User.IsFunzionario())
                            {

                                switch (parms[1])
                                {

                                    case "-r":
                                    case "--rule":

                                        // This sets a value on Generic, not on the session. The
                                        // name is the fixed prefix plus the lower-cased argument,
                                        // and an unknown name throws into the catch.
                                        zentaVio.Generic.AHRI_RULE_FOR_50HZ = (zentaVio.FloatingDot.Certifications)Enum.Parse(typeof(zentaVio.FloatingDot.Certifications), "AHRI_" + parms[2]);

                                        break;

                                }
                            }

                            break;

                        case "resetoptions":

                            // Reset restores the default options and Write persists them before
                            // the form closes, so the next start reads the defaults.
                            Settings.Reset();
                            Settings.Write();

                            MessageBox.Show(this, "Options erased, Magellano will reboot now.", Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            CloseForm(true);

                            break;

                        case "sid":

                            // Decoding a SID is limited to isMe users. The typed text is passed as
                            // it stands to a docList of the Sid type.
                            if (zentaVio.MySession.Current.User.isMe())
                            {

                                switch (parms[1])
                                {

                                    case "--decode":
                                    case "-d":

                                        var ibr = Tools.InputBoxDialog.InputBox.Show("Enter SID", "SID");

                                        if (ibr.OK)
                                        {

                                            var sidDocs = new Magellano.Tools.docList();
                                            sidDocs.DocumentsType = Tools.docList.documentType.Sid;
                                            sidDocs.Documents = ibr.Text;
                                            sidDocs.ShowDialog(this.FindForm());

                                        }

                                        break;

                                }

                            }

                            break;

                        case "superuser":

                            // The empty branches work as an allow-list: isMe, SSP, STC and SPRG
                            // users go on to the switch, and any other user leaves the handler
                            // here.
                            if (zentaVio.MySession.Current.User.isMe())
                            {
                            }
                            else if (zentaVio.MySession.Current.User.isSSP())
                            {
                            }
                            else if (zentaVio.MySession.Current.User.isSTC())
                            {
                            }
                            else if (zentaVio.MySession.Current.User.isSPRG())
                            {
                            }
                            else
                            {
                                return;
                            }

                            switch (parms[1])
                            {

                                case "--on":

                                    // --on sets only the display flag. --off also clears the
                                    // session's SuperUser state, so turning the mode off is the
                                    // only choice here that changes the session.
                                    Common.showSuperUser = true;

                                    break;

                                case "--off":

                                    zentaVio.MySession.Current.SuperUser = false;

                                    Common.showSuperUser = false;

                                    break;

                            }

                            break;
                    }

                }
                catch
                {
                }

                // Commands never reach the commercial-code lookup or the search tab.
                return;
            }
            else
            {

                #region codici commerciali

                // Text recognised as a commercial code is decoded to one unit. If decoding fails,
                // stays ambiguous, or gives an unsupported subtype, control falls through to the
                // plain search below.
                if (zentaVio.Generic.IsCommercialCode(result.Text))
                {

                    string commercialCode = null;

                    Cursor = Cursors.WaitCursor;

                    // ricerca di codici commerciali
                    if (ConfigHelpers.GetDecodeComCode(result.Text, null, out string[] models))
                    {
                        // Exactly one decoded model is used directly; zero or several models go to
                        // the ambiguity filter.
                        if (models != null && models.Length == 1)
                        {
                            commercialCode = models[0];
                        }
                        else
                        {
                            // nel caso sia "LGH" (e derivati) per tutte le taglie, quindi ambiguous, dobbiamo filtrarli per listino
                            var l = ConfigHelpers.GetAmbigousComCodes(models, zentaVio.Generic.CountryInfo.Catalog);

                            // An empty filtered list means no unit of the current catalog matches.
                            // No dialog appears, and the text is searched as plain text instead.
                            if (l.Count > 0)
                            {

                                var f = new Tools.Config_ChooseFromAmbiguous();
                                f.UnitData = l;

                                if (f.ShowDialog(this) == DialogResult.OK && f.SelectedRow != null)
                                {

                                    // Decoding again with the first item of the chosen row narrows
                                    // the result. The result is accepted only when this second
                                    // pass returns exactly one model.
                                    ConfigHelpers.GetDecodeComCode(result.Text, f.SelectedRow.Item1, out models);

                                    if ((models != null) && (models.Length == 1))
                                    {
                                        commercialCode = models[0];
                                    }
                                }
                            }
                        }
                    }

                    // The wait cursor covers both decode calls and the ambiguity dialog.
                    Cursor = Cursors.Default;

                    if (commercialCode != null)
                    {

                        Tools.BackPanel commercialCheck = null;

                        // The page is built before the subtype is known. If no check panel
                        // matches, it is never added to the tab control.
                        page = new TabPage
                        {
                            Tag = "selection",
                            BackColor = System.Drawing.SystemColors.Control,
                            Padding = new Padding(20)
                        };

                        // The subtype prefix, together with the '_UP' ending of the code once its
                        // twin suffix is removed, picks the panel. 'air' without _UP gives
                        // Check_AW, 'air' with _UP gives Check_UP and 'water' gives Check_WW; any
                        // other subtype leaves commercialCheck null.
                        string s = zentaVio.Generic.GetSubType(commercialCode);

                        this.Cursor = Cursors.WaitCursor;

                        // cerchiamo il tipo di selezione dal codice commerciale
                        if (s.StartsWith("air") && !ConfigHelpers.RemoveTwinSuffix(commercialCode).EndsWith("_UP"))
                        {
                            // aria+aria.
                            commercialCheck = new Tools.Check_AW(commercialCode);
                        }
                        else if (s.StartsWith("air") && ConfigHelpers.RemoveTwinSuffix(commercialCode).EndsWith("_UP"))
                        {
                            // aria+aria.
                            commercialCheck = new Tools.Check_UP(commercialCode);
                        }
                        else if (s.StartsWith("water"))
                        {
                            // acqua+acqua.
                            commercialCheck = new Tools.Check_WW(commercialCode);
                        }

                        this.Cursor = Cursors.Default;

                        if (commercialCheck != null)
                        {

                            // The page is added and selected before the panel is shown in it.
                            mainTabControl.TabPages.Add(page);
                            mainTabControl.SelectedTab = page;

                            commercialCheck.Show(page);

                            // The panel was built with the decoded model, but its CommercialCode
                            // gets the text the user typed, trimmed and upper-cased.
                            if (commercialCheck is Tools.Check_AW)
                            {
                                ((Tools.Check_AW)commercialCheck).CommercialCode = result.Text;
                            }

                            else if (commercialCheck is Tools.Check_UP)
                            {
                                ((Tools.Check_UP)commercialCheck).CommercialCode = result.Text;
                            }

                            else if (commercialCheck is Tools.Check_WW)
                            {
                                ((Tools.Check_WW)commercialCheck).CommercialCode = result.Text;
                            }

                            // Returning here keeps the generic search tab from also opening.
                            return;
                        }

                    }
                }

                #endregion

                // Generic search: the results control fills a new tab, which is added and selected
                // before Search runs.
                var search = new Tools.SearchResults();
                search.Dock = DockStyle.Fill;
                page = new TabPage();
                page.Text = valnoLio.LocMain.Search;
                page.Tag = "search";
                page.BackColor = System.Drawing.Color.White;
                page.AutoScroll = true;
                page.AutoScrollMargin = new System.Drawing.Size(20, 20);
                page.Padding = new Padding(20);
                page.Controls.Add(search);

                mainTabControl.TabPages.Add(page);
                mainTabControl.SelectedTab = page;

                search.Search(result.Text);

            } // else

        } // mSearch_Click

        /// <summary>
        /// Opens a checked menu with one item per row of CountryInfo.CatalogTable. Each item shows
        /// the row's Description and carries its Catalog code in Tag, which
        /// catToolStripMenuItem_Click reads; the current catalog is the checked item.
        /// </summary>
        private void CatalogTile_Click(object sender, EventArgs e)
        {

            MetroFramework.Controls.MetroTile b = (MetroFramework.Controls.MetroTile)sender;

            ContextMenuStrip m1 = new ContextMenuStrip();
            m1.AutoClose = true;
            m1.ShowImageMargin = false;
            m1.Font = new Font(m1.Font.FontFamily, 12);
            m1.Opacity = 0.9;
            m1.ShowCheckMargin = true;

            try
            {
                foreach (DataRow row in zentaVio.Generic.CountryInfo.CatalogTable.Rows)
                {

                    ToolStripMenuItem smnu = new ToolStripMenuItem();
                    smnu.Text = row["Description"].ToString();
                    smnu.Tag = row["Catalog"].ToString();
                    smnu.Click += new EventHandler(catToolStripMenuItem_Click);
                    smnu.Checked = (row["Catalog"].ToString() == zentaVio.Generic.CountryInfo.Catalog);

                    m1.Items.Add(smnu);
                }

                // menu attacato al tile
                m1.Show(b, new Point((b.Width - b.TileImage.Width) / 2, b.Height - (b.Height - b.TileImage.Height) / 2));
            }
            catch (Exception ex)
            {
                // Any failure, such as a row lacking the Description or Catalog column, is logged
                // and flushed. It is then rethrown as a new Exception that carries only the
                // original message.
                Logger.WriteLine("cat crash: " + ex.Message, true);
                Logger.Flush();

                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Switches to the catalog chosen in the menu. A counter is stepped after each stage so the
        /// log names the stage that threw: a failure in SetCatalog is logged as step 2, one in
        /// UpdateTilesVisibility as step 6.
        /// </summary>
        private void catToolStripMenuItem_Click(object sender, EventArgs e)
        {

            int step = 0;

            try
            {

                string catalog = ((ToolStripMenuItem)sender).Tag.ToString();

                step++;

                // Tabs are cleared before the catalog changes, so they are already gone even if a
                // later stage throws.
                CleanTabs();

                step++;

                zentaVio.Generic.CountryInfo.SetCatalog(catalog);
                // The choice is kept both in CountryInfo for this session and in the application
                // settings.
                Settings.Application.Catalog = catalog;

                step++;

                updateTextAndTilesText();

                step++;

                // al primissimo giro la timer sarà già attiva e non facciamo in tempo ad agire
                // quindi la facciamo suonare adesso
                alertTimer.Change(0, alertTimerDuetime);

                step++;

                Common.ApplicationInfo.Customize();

                step++;

                // Visibility is worked out last because several tiles read IsEuropeanCatalog and
                // the catalog frequency, which come from the catalog set above.
                UpdateTilesVisibility();

            }
            catch (Exception ex2)
            {
                Logger.WriteLine("cat crash: step " + step.ToString() + " / " + ex2.Message, true);
                Logger.Flush();

                throw new Exception(ex2.Message);
            }

        }

        /// <summary>
        /// Opens a three-item menu of measure systems. Each item's Tag holds the Systems enum value
        /// that msysToolStripMenuItem_Click unboxes, and the current system is checked.
        /// </summary>
        private void MeasureSystem_Click(object sender, EventArgs e)
        {

            MetroFramework.Controls.MetroTile b = (MetroFramework.Controls.MetroTile)sender;

            ContextMenuStrip m1 = new ContextMenuStrip();
            m1.AutoClose = true;
            m1.ShowImageMargin = false;
            m1.Font = new Font(m1.Font.FontFamily, 12);
            m1.Opacity = 0.9;
            m1.ShowCheckMargin = true;

            // aggiungi le voci di menù
            ToolStripMenuItem smnu = new ToolStripMenuItem();
            smnu.Text = valnoLio.LocMain.MeasureSystem_InternationalSys;
            smnu.Tag = zentaVio.Generic.MeasureSystem.Systems.International;
            smnu.Click += new EventHandler(msysToolStripMenuItem_Click);

            m1.Items.Add(smnu);

            smnu = new ToolStripMenuItem();
            smnu.Text = valnoLio.LocMain.MeasureSystem_ImperialSys;
            smnu.Tag = zentaVio.Generic.MeasureSystem.Systems.Imperial;
            smnu.Click += new EventHandler(msysToolStripMenuItem_Click);

            m1.Items.Add(smnu);

            smnu = new ToolStripMenuItem();
            smnu.Text = valnoLio.LocMain.MeasureSystem_CustomizedSys;
            smnu.Tag = zentaVio.Generic.MeasureSystem.Systems.Customized;
            smnu.Click += new EventHandler(msysToolStripMenuItem_Click);

            // The check mark below indexes Items by the int value of SystemIndex, so this order of
            // insertion must match the enum's numeric values.
            m1.Items.Add(smnu);

            // evidenziare il menù di scelta corrente
            ((ToolStripMenuItem)m1.Items[(int)Settings.MeasureSystem.SystemIndex]).Checked = true;

            // menu attacato al tile
            m1.Show(b, new Point((b.Width - b.TileImage.Width) / 2, b.Height - (b.Height - b.TileImage.Height) / 2));


        } // MeasureSystem_Click

        /// <summary>
        /// Stores the chosen system in Settings and applies it to the session. International and
        /// Imperial call setters on AppSystem, while Customized replaces AppSystem with the user's
        /// system; text and customisation are refreshed after that.
        /// </summary>
        private void msysToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // Unboxing needs Tag to hold exactly a Systems value, as MeasureSystem_Click sets it.
            var systemIndex = (zentaVio.Generic.MeasureSystem.Systems)((ToolStripMenuItem)sender).Tag;

            Settings.MeasureSystem.SystemIndex = systemIndex;

            if (systemIndex == zentaVio.Generic.MeasureSystem.Systems.International)
            {
                zentaVio.MySession.Current.AppSystem.SetInternationalSystem();
            }

            if (systemIndex == zentaVio.Generic.MeasureSystem.Systems.Imperial)
            {
                zentaVio.MySession.Current.AppSystem.SetImperialSystem();
            }

            if (systemIndex == zentaVio.Generic.MeasureSystem.Systems.Customized)
            {
                // A copy of the user's system is assigned (a MeasureSystem is a value).
                zentaVio.MySession.Current.AppSystem = zentaVio.MySession.Current.UserSystem;
            }

            // Runs for every choice after AppSystem has been set, so the refresh reads the new
            // system.
            updateTextAndTilesText();
            Common.ApplicationInfo.Customize();

        } // msysToolStripMenuItem_Click

        /// <summary>
        /// Works out tile visibility from AppFeatures, the user's role, the catalog and Settings.
        /// It is called after impersonation and after a catalog change, since both alter these
        /// inputs.
        /// </summary>
        private void UpdateTilesVisibility()
        {

            CatalogTile.Visible = zentaVio.AppFeatures.ShowCatalog;
            mCloud.Visible = zentaVio.AppFeatures.ShowCloud;
            mHistory.Visible = zentaVio.AppFeatures.ShowHistory;
            mSearch.Visible = zentaVio.AppFeatures.ShowSearch;
            MeasureSystem.Visible = zentaVio.AppFeatures.ShowMeasures;
            Documentation.Visible = zentaVio.AppFeatures.ShowDocumentation;

            SelLabel_fc.Visible = zentaVio.AppFeatures.ShowSelection;
            SelLabel_aw.Visible = zentaVio.AppFeatures.ShowSelection;
            SelLabel_ww.Visible = zentaVio.AppFeatures.ShowSelection;
            // The extra selection label needs the session's showOOP flag, ShowSelection and a
            // catalog frequency of 50; any other frequency hides it whatever the flags say.
            SelLabel_others.Visible = (zentaVio.MySession.Current.showOOP && zentaVio.AppFeatures.ShowSelection && zentaVio.Generic.CountryInfo.Frequency == 50);

            // The update tile appears only in deployed builds outside beta mode.
            mUpdate.Visible = Common.IsDeployed && !betaMode;

            Certifications.Visible = zentaVio.Generic.CountryInfo.IsEuropeanCatalog();
            // EGRtile needs all three: a European catalog, the EGR price index in Settings, and a
            // user who is funzionario, SAT or agent.
            EGRtile.Visible = (zentaVio.Generic.CountryInfo.IsEuropeanCatalog() && Settings.Prices.Which == zentaVio.Generic.IndexNumbers.EGR && (zentaVio.MySession.Current.User.IsFunzionario() || zentaVio.MySession.Current.User.IsSat() || zentaVio.MySession.Current.User.IsAgente()));

            // Shown for isMe and SSP users and for the one user ID compared here.
            ExplodeConfigs.Visible = (zentaVio.MySession.Current.User.isMe() || zentaVio.MySession.Current.User.isSSP() || zentaVio.MySession.Current.User.ID == 30810);

            WiringDiagrams.Visible = zentaVio.AppFeatures.ShowSelection;
        }

        /// <summary>
        /// Before offering the update menu, the handler checks in turn for a running background
        /// update, a login, and another instance applying an update; each check can end the click.
        /// </summary>
        private void mUpdate_Click(object sender, EventArgs e)
        {

            // A pending background update only offers to stop it. Yes calls Stop(true), and either
            // answer returns without showing the menu.
            if (Updater.IsPending)
            {
                // aggiornamento a background in corso!
                DialogResult res = MessageBox.Show(this, valnoLio.LocMain.ApplicationUpdate_Running, valnoLio.LocMain.ApplicationUpdate_title, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);

                if (res == DialogResult.Yes)
                {
                    Updater.Stop(true);
                }

                return;
            }

            if (!zentaVio.MySession.Current.User.isLogged)
            {

                DialogResult res = MessageBox.Show(this, Common.ResX(valnoLio.LocMain.ApplicationUpdate_LoginNeeded), valnoLio.LocMain.ApplicationUpdate_title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (res == DialogResult.Yes)
                {

                    var f = new Tools.Options();
                    f.SetView("login");

                    // Cancelling the login view reloads the stored user data. Either way the login
                    // state is checked again right after, and the menu opens only for a logged-in
                    // user.
                    if (f.ShowDialog(this) == DialogResult.Cancel)
                    {
                        Common.LoadUserData(true);
                    }

                    if (!zentaVio.MySession.Current.User.isLogged)
                    {
                        return;
                    }

                }
                else
                {
                    return;
                }
            }

            // check if already running another instance and performing update
            if (SendMessage(WM_UPDATER_REQUEST_STATUS).Contains((int)Common.AppStatus.ApplyingUpdate))
            {
                // Reached when any reply to the status request equals ApplyingUpdate; the user is
                // told and no menu is shown.
                MessageBox.Show(this, valnoLio.LocMain.ApplicationUpdate_OtherInstanceRunning, valnoLio.LocMain.ApplicationUpdate_title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            MetroFramework.Controls.MetroTile b = (MetroFramework.Controls.MetroTile)sender;

            ContextMenuStrip m1 = new ContextMenuStrip();
            m1.AutoClose = true;
            m1.ShowImageMargin = false;
            m1.Font = new Font(m1.Font.FontFamily, 12);
            m1.Opacity = 0.9;

            // The combined and documentation-only options appear only when documentation is
            // enabled; the application-only option is always offered.
            if (zentaVio.AppFeatures.ShowDocumentation)
            {
                m1.Items.Add(valnoLio.LocMain.Updater_OptionBoth, null, new EventHandler(bothToolStripMenuItem_Click));
            }

            m1.Items.Add(valnoLio.LocMain.Updater_OptionApp, null, new EventHandler(appToolStripMenuItem_Click));

            if (zentaVio.AppFeatures.ShowDocumentation)
            {
                m1.Items.Add(valnoLio.LocMain.Updater_OptionDoc, null, new EventHandler(docToolStripMenuItem_Click));
            }

            // The menu opens at x = (tile width − image width) / 2 and y = tile height − (tile
            // height − image height) / 2, the left and bottom edges of a centred tile image. A
            // 120×120 tile with a 64×64 image gives (28, 92); the catalog and measure menus use
            // the same point.
            m1.Show(b, new Point((b.Width - b.TileImage.Width) / 2, b.Height - (b.Height - b.TileImage.Height) / 2));

        } // mUpdate_Click

        /// <summary>
        /// Handles the bothToolStripMenuItem.Click event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void bothToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // When an application update is already waiting to be applied on close, only the
            // documentation runs, with the third argument true. The flag is then cleared and the
            // waiting update is applied now, instead of running a new application update.
            if (ApplicationUpdatePendingOnClose)
            {
                Updater.Run(this, Updater.UpdaterOperations.Documentation, true, false);
                ApplicationUpdatePendingOnClose = false;
                Updater.ApplyPendingUpdate();
                return;
            }

            // Otherwise both parts run in one call, combined as flags.
            Updater.Run(this, (Updater.UpdaterOperations.Application | Updater.UpdaterOperations.Documentation), false, false);

        } // bothToolStripMenuItem_Click

        /// <summary>
        /// Handles the appToolStripMenuItem.Click event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void appToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // An update already waiting is applied at once and the flag is cleared; no new
            // application update is run.
            if (ApplicationUpdatePendingOnClose)
            {
                ApplicationUpdatePendingOnClose = false;
                Updater.ApplyPendingUpdate();
                return;
            }
            Updater.Run(this, Updater.UpdaterOperations.Application, false, false);
        } // appToolStripMenuItem_Click

        /// <summary>
        /// Handles the docToolStripMenuItem.Click event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void docToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Unlike the other two options, this one ignores ApplicationUpdatePendingOnClose.
            Updater.Run(this, Updater.UpdaterOperations.Documentation, false, false);
        } // docToolStripMenuItem_Click

        /// <summary>
        /// Visualizza la finestra dei documenti salvati nel cloud
        /// </summary>
        private void mCloud_Click(object sender, EventArgs e)
        {

            // This is the same demo gate as in mSearch_Click.
            if (demoMode == true && betaMode == false)
            {
                MessageBox.Show(this, valnoLio.LocMain.demoMode_Alert, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The cloud list opens only for a logged-in user; otherwise a warning is shown.
            if (zentaVio.MySession.Current.User.isLogged)
            {
                var f = new Magellano.Tools.CloudList();
                f.ShowDialog(this);
            }
            else
            {
                MessageBox.Show(this, valnoLio.LocMain.Cloud_NotLogged, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        } // mCloud_Click

        /// <summary>
        /// Visualizza le novità in evidenza per gli utenti
        /// </summary>
        private void mHistory_Click(object sender, EventArgs e)
        {
            ShowHistory();
        } // mHistory_Click

        /// <summary>
        /// Visualizza le novità in evidenza per gli utenti
        /// </summary>
        private void ShowHistory(bool autoClose = false)
        {

            // Builds RTF from the first section of the embedded change log. Reading stops at the
            // first '##' line, '#' lines are skipped and '- ' lines become bullet paragraphs.
            // Other lines keep a line break, which later becomes a paragraph break.
            var sb = new StringBuilder(string.Empty);
            var sl = new List<string>();

            // Only the application language 'it' selects the Italian log; every other language
            // gets the English one.
            if (zentaVio.MySession.Current.oLang.Application == "it")
            {
                sl.AddRange(Magellano.Properties.Resources.change_log_it.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            }
            else
            {
                sl.AddRange(Magellano.Properties.Resources.change_log_en.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            }

            foreach (var l in sl)
            {
                // '##' must be tested before '#', because every '##' line also starts with '#'.
                if (l.StartsWith("##"))
                {
                    // solo la prima sezione
                    break;
                }
                else if (l.StartsWith("#"))
                {
                    // riga di commento o audit
                    continue;
                }
                else
                {
                    // Replace removes every '- ' in the line, not only the leading one, so '- a -
                    // b' becomes 'a b'.
                    if (l.StartsWith("- "))
                    {
                        // RTF list markup with a hanging indent: \li430 on the left and \fi-150 on
                        // the first line. Append adds no newline, so no \pard follows a bullet
                        // line.
                        sb.Append("{\\pntext\\f1\\'B7\\tab}{\\*\\pn\\pnlvlblt\\pnf1\\pnindent0{\\pntxtb\\'B7}}\\li430\\ri0\\sa0\\sb0\\tx430\\fi-150 " + l.Replace("- ", "") + "\\par ");
                    }
                    else
                    {
                        sb.AppendLine(l);
                    }
                }
            }

            // Nothing is shown when the first section has no text lines, as with a log that starts
            // with '##'.
            if (sb.Length > 0)
            {

                // The date comes from the entry assembly version: Build counts days from the base
                // date and Revision counts two-second steps. Build 1 with Revision 1800 gives one
                // day and one hour after the base.
                DateTime data = new DateTime(2000, 1, 1);
                System.Version ver = Assembly.GetEntryAssembly().GetName().Version;
                data = (data).AddDays(ver.Build);
                data = (data).AddSeconds(ver.Revision * 2);

                // Tag placeholders are converted before newlines become paragraph breaks. None of
                // the replacements produces text that a later one matches.
                sb.Replace("<b>", "\\b ").Replace("</b>", "\\b0 ");
                sb.Replace("<i>", "\\i ").Replace("</i>", "\\i0 ");
                sb.Replace("<version>", Common.ApplicationInfo.ProductVersion);
                sb.Replace("<date>", data.ToString());
                sb.Replace("<br>", "\\line ");
                sb.Replace(Environment.NewLine, "\\pard\\par ");

                RichTextBox c = new RichTextBox();
                var f = new Tools.BasicForm(valnoLio.LocMain.History, Tools.BasicForm.Buttons.Close, Tools.BasicForm.ControlsBox.CloseOnly);
                c.Dock = DockStyle.Fill;
                c.BorderStyle = BorderStyle.None;
                c.BackColor = Color.White;
                c.Font = new System.Drawing.Font(c.Font.FontFamily, 10F, System.Drawing.FontStyle.Regular);
                c.SelectionIndent = 12;
                // The whole text is wrapped in a single RTF group with the ansi character set.
                c.Rtf = @"{\rtf\ansi " + sb.ToString() + "}";

                c.ReadOnly = true;
                c.TabStop = false;

                // The timer starts only when autoClose is set and ticks once a second. The handler
                // closes the form when seconds is already 0 and decrements after that check, so
                // starting from 10 the form closes on the eleventh tick, about 11 seconds in.
                Timer t = new Timer();
                int seconds = 10;
                t.Interval = 1000;
                if (autoClose)
                {
                    t.Start();
                }

                t.Tick += (object s, EventArgs arg) =>
                {
                    if (seconds == 0)
                    {
                        f.Close();
                    }
                    seconds--;
                };

                f.Controls.Add(c);

                // ShowDialog blocks until the form closes; the timer is stopped only when the
                // result is Cancel.
                if (f.ShowDialog(this) == DialogResult.Cancel)
                {
                    // l'utente ha cliccato su una form qualsiasi quindi fermiamo il timer
                    t.Stop();
                }
            }

        } // ShowHistory

        /// <summary>
        /// Opens the certifications panel in a new white, scrollable tab tagged 'certification'.
        /// The tab is added and selected before the panel is shown in it.
        /// </summary>
        private void Certifications_Click(object sender, EventArgs e)
        {

            TabPage page = new TabPage();
            page.Text = valnoLio.LocMain.Certifications;
            page.Tag = "certification";
            page.BackColor = System.Drawing.Color.White;
            page.AutoScroll = true;
            page.AutoScrollMargin = new System.Drawing.Size(20, 20);
            page.Padding = new Padding(20);

            mainTabControl.TabPages.Add(page);
            mainTabControl.SelectedTab = page;

            var fw = new Tools.Certifications();
            fw.Show(page);

        }

    } //class
} //namespace
