/*
 * Runs the main window's startup and settings logic. It turns command-line switches into form
 * flags and applies language and culture to every tile and menu. It loads stored settings into the
 * session and decides at startup whether the application may run, must update or has to close.
 * ParseArguments fills batchUpdates, justUpdated and bandCheck, and CheckLastConnection later
 * reads batchUpdates to pick an unattended update over the day-based prompts. Options_Click and
 * LoadSettings both end by refreshing the title and tiles through updateTextAndTilesText, so
 * catalog and measure system must be set before it runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

using zentaVio;
using Magellano.Tools;
using System.Runtime.InteropServices;
using static zentaVio.Generic;
using System.Reflection;
using valnoLio;
using System.Data.SQLite;
using TradeWright.UI.Forms;
using System.Diagnostics;
using Patagames.Pdf.Net;
using System.Threading;
using System.Drawing;
using MetroFramework.Controls;
using MetroFramework;
using Image = System.Drawing.Image;
using System.Web;
using System.Drawing.Drawing2D;
using System.Net;
using System.Data.Common;
using MetroFramework.Forms;

namespace Magellano
{
    public partial class MainForm : Form
    {
        #region Functions

        /// <summary>
        /// Walks the point size down from MaxFontSize to MinFontSize and returns the first font
        /// whose measured width, rounded to an int, is strictly smaller than ContainerWidth.
        /// Example: with sizes 14 to 8 and a width of 100, if 14 measures 120, 13 measures 105 and
        /// 12 measures 96, the 12-point font is returned. Each try builds a new Font with the
        /// original name and style.
        /// </summary>
        private Font GetAdjustedFont(Graphics GraphicRef, string GraphicString, Font OriginalFont, int ContainerWidth, int MaxFontSize, int MinFontSize, bool SmallestOnFail)
        {
            Font testFont = null;
            for (int AdjustedSize = MaxFontSize; AdjustedSize >= MinFontSize; AdjustedSize--)
            {
                testFont = new Font(OriginalFont.Name, AdjustedSize, OriginalFont.Style);
                System.Drawing.SizeF AdjustedSizeNew = GraphicRef.MeasureString(GraphicString, testFont);
                if (ContainerWidth > Convert.ToInt32(AdjustedSizeNew.Width))
                    return testFont;
            }
            // When nothing fits, testFont holds the MinFontSize attempt. If MinFontSize exceeds
            // MaxFontSize the loop never runs and testFont is still null, so SmallestOnFail then
            // returns null. The other branch returns the caller's OriginalFont.
            if (SmallestOnFail)
                return testFont;
            else
                return OriginalFont;
        }

        /// <summary>
        /// Scans every command-line argument, including the executable path that GetCommandLineArgs
        /// puts first, and turns recognised switches into form state. /P stores the next argument
        /// as the documentation path on clients, /U fills batchUpdates, /J sets justUpdated and
        /// /BAND sets bandCheck.
        /// </summary>
        private void ParseArguments()
        {
            const string _update = "/U";


            string[] args = Environment.GetCommandLineArgs();
            bool command = false;

            if (args is null)
                return;

            foreach (string arg in args)
            {
                // Matching uses this trimmed, upper-cased copy, so switches are case-insensitive,
                // while the raw arg keeps its casing for the stored path.
                string value = arg.ToUpper().Trim();

                Logger.WriteLine($"Receiving argument: {arg}");

                // The flag is tested before "/P" is seen, so the "/P" argument itself is never
                // stored as a path. Only the argument right after it is stored as the
                // documentation path.
                if (command)
                {
                    command = false;
                    // The path is written to settings at once and the documentation paths are
                    // rebuilt from it, so a later /P pair on the same command line overrides an
                    // earlier one.
                    Settings.Application.DocumentationPath = arg.Trim();
                    Settings.Application.Write();
                    Common.UpdateDocumentationPaths();
                }

                // /P is honoured only when Common.IsClient holds; otherwise the argument after it
                // is handled like any other.
                if (value.StartsWith("/P") && Common.IsClient) // parameter catalog
                    command = true;

                if (value.StartsWith(_update)) // /U:[C][S][AD] --> it's offered to update, and then close application
                {
                    // Strips the /U prefix and the colon, leaving only the option letters; for
                    // example /u:cs becomes CS.
                    value = value.Replace(_update, string.Empty).Replace(":", string.Empty).Trim();

                    // Without A or D the letters get AD appended so both areas update. The
                    // exception is when C is given and a literal /J is among the raw arguments:
                    // then closeAfterUpdate is set and the letters stay as they are. Example: /U:S
                    // yields SAD, and /U:C together with /J yields C. The else pairs with the
                    // inner if.
                    if (!value.Contains("A") && !value.Contains("D")) // if it doesn't have application or documentation, then, it updates both
                        if (value.Contains("C") && args.Contains("/J")) 
                            closeAfterUpdate = true;
                        else
                            value += "AD";

                    // A non-empty batchUpdates later replaces the interactive day-based prompts in
                    // CheckLastConnection.
                    batchUpdates = value;
                }

                // Because the /U branch rewrites value, an argument starting with /U can never
                // match these exact tests.
                if (value == "/J")
                    justUpdated = true;

                if (value == "/BAND") // just ignore start checks
                    bandCheck = true;
            }
        }

        /// <summary>
        /// Removes tabs from the last one down to index 1, so the first tab always stays. Counting
        /// down keeps the remaining indices valid while removing.
        /// </summary>
        private void CleanTabs()
        {
            for (int i = mainTabControl.TabPages.Count - 1; i > 0; i--)
                mainTabControl.TabPages.RemoveAt(i);
        }

        /// <summary>
        /// True when any tab besides the first one exists.
        /// </summary>
        public bool AreThereOpenedTabs()
        {
            return mainTabControl.TabPages.Count > 1;
        }

        /// <summary>
        /// Resolves application and documentation languages, falling back to English for either one
        /// the language object rejects. It then rebuilds the hyphenator and rewrites every
        /// localised caption on the form. Options_Click calls it again after a localization change,
        /// so every caption it sets is reassigned each time.
        /// </summary>
        private void SetLocalization()
        {
            string culture;

            if (this.isFirstRun)
            {
                // On the first run both languages are seeded from the machine's current LCID,
                // formatted as hex and mapped to an ISO code; later runs keep what settings
                // already hold.
                string LCID = RegionAndLanguageHelper.GetMachineCurrentLCID().ToString("X");
                string ISOcode = LanguageObject.ISOcodeByHexLCID(LCID);

                Logger.WriteLine($"Try to set language: 0x{LCID} - {ISOcode}");
                Settings.Application.ApplicationLanguage = ISOcode;
                Settings.Application.DocumentationLanguage = ISOcode;
            }


            // The fallback writes English into the settings object too, so it no longer holds the
            // unsupported code.
            if (!MySession.Current.oLang.SetIfSupported(Settings.Application.ApplicationLanguage, zentaVio.Generic.LanguageObject.WhichArea.Application))
            {
                Settings.Application.ApplicationLanguage = "en";
                zentaVio.MySession.Current.oLang.SetIfSupported("en", zentaVio.Generic.LanguageObject.WhichArea.Application);
            }
            if (!zentaVio.MySession.Current.oLang.SetIfSupported(Settings.Application.DocumentationLanguage, zentaVio.Generic.LanguageObject.WhichArea.Documentation))
            {
                Settings.Application.DocumentationLanguage = "en";
                zentaVio.MySession.Current.oLang.SetIfSupported("en", zentaVio.Generic.LanguageObject.WhichArea.Documentation);
            }

            culture = Settings.Application.ApplicationLanguage;
            // English gets the US culture when CountryInfo reports the current catalog as North
            // American, so en becomes en-US; any other code is used unchanged.
            if (culture == "en" && zentaVio.Generic.CountryInfo.IsNordAmericanCatalog(Settings.Application.Catalog))
                culture += "-US";

            hyphenator = new NHyphenator.Hyphenator(culture, "-", 5, 3, false);

            Common.ApplyResourceToControl(zentaVio.Generic.ResourceManagers.ValnoLio, this);

            Text = Common.ApplicationInfo.ProductName;

            homeTab.Text = LocMain.homeTab;

            MetroTileWrap(mOptions, LocMain.Options);
            MetroTileWrap(mSearch, LocMain.Search);
            MetroTileWrap(mHistory, LocMain.History);
            MetroTileWrap(mCloud, LocMain.Cloud_Title);
            MetroTileWrap(mInfo, LocMain.about_Label);
            MetroTileWrap(mUpdate, LocMain.Updater_Title);
            MetroTileWrap(Documentation, LocMain.Documentation);
            MetroTileWrap(Certifications, LocMain.Certifications);

            MetroTileWrap(SelLabel_fc, LocMain.SelLabel_fc, Generic.GetFamily("air_handling"));
            MetroTileWrap(SelLabel_aw, LocMain.SelLabel_aw, Generic.GetFamily("chiller_air"));
            MetroTileWrap(SelLabel_ww, LocMain.SelLabel_ww, Generic.GetFamily("chiller_water"));
            // The others tile uses the family name for both texts, unlike the three selection
            // tiles above, which take a localized caption.
            MetroTileWrap(SelLabel_others, Generic.GetFamily("other"), Generic.GetFamily("other"));
            MetroTileWrap(WiringDiagrams, LocMain.WiringDiagram);

            // The context menu is addressed by position, so its first four items must stay in this
            // order: export, send via mail, open with, copy link.
            docMenu.Items[0].Text = LocMain.button_Export;
            docMenu.Items[1].Text = LocMain.SendViaMail;
            docMenu.Items[2].Text = LocMain.button_OpenWith;
            docMenu.Items[3].Text = LocMain.button_CopyLink;
        }

        /// <summary>
        /// Opens the options dialog, on a specific page when the clicked control asks for one. Its
        /// results are applied only when ShowDialog returns Cancel; any other result just disposes
        /// the dialog.
        /// </summary>
        private void Options_Click(object sender, EventArgs e)
        {
            Options myOptions = new Options();

            // sender can be null when the handler is called directly; then the dialog opens on its
            // default view.
            if (sender != null && ((Control)sender).Name == nameof(MeasureSystem))
                myOptions.SetView("measure");
            else if (sender != null && ((Control)sender).Name == nameof(CatalogTile))
                myOptions.SetView("general");

            if (myOptions.ShowDialog(this) == DialogResult.Cancel)
            {
                // User data is reloaded first so the login state and level checked below reflect
                // the changes made in the dialog.
                Common.LoadUserData(true);

                this.SendMessage(WM_SYNC_OPTIONS);

                // In a deployed, non-beta build, a logged user with a level above zero gets a full
                // update scheduled; anyone else is switched into demo mode.
                if (Common.IsDeployed && !betaMode)
                {
                    if (MySession.Current.User.isLogged && MySession.Current.User.Level > 0)
                    {
                        Updater.SetProxy();
                        Updater.Schedule(this, Updater.UpdaterOperations.Everything);
                    }
                    else
                    {
                        demoMode = true;
                        Logger.WriteLine("options: demo mode on");
                    }
                }


                // Command is a flag set, so several actions can be requested at once; each one is
                // tested with a bitwise AND.
                if ((myOptions.Command & Options.Commands.cleanTabs) == Options.Commands.cleanTabs)
                    CleanTabs();

                if ((myOptions.Command & Options.Commands.updateLocalization) == Options.Commands.updateLocalization)
                {
                    zentaVio.Generic.CountryInfo.UpdateLocalization();
                    SetLocalization();
                }

                if ((myOptions.Command & Options.Commands.checkDocumentation) == Options.Commands.checkDocumentation && !demoMode && !Common.IsClient)
                {
                    // Folders for disabled categories are deleted first, then a documentation
                    // update runs unless a relaunch was also requested. DeleteDocumentationFolders
                    // returns before its background deletion ends. DoEvents lets pending UI
                    // messages run before the updater starts.
                    DeleteDocumentationFolders();
                    if ((myOptions.Command & Options.Commands.relaunchApp) != Options.Commands.relaunchApp)
                    {
                        Application.DoEvents();
                        Updater.Run(this, Updater.UpdaterOperations.Documentation);
                    }
                }

                // Title and tiles are refreshed after the localization step so they use the new
                // language.
                updateTextAndTilesText();

                // Resetta il timer del controllo online per avviarlo subito
                alertTimer.Change(0, alertTimerDuetime);

                // Personalizza l'applicazione a se stessa
                Common.ApplicationInfo.Customize();

                // Aggiorna la visibilità dei tiles
                UpdateTilesVisibility();

                // The relaunch flag is tested last so all settings above are applied before the
                // form closes.
                if ((myOptions.Command & Options.Commands.relaunchApp) == Options.Commands.relaunchApp)
                {
                    // va alla principale e poi chiude
                    this.SendMessage((int)Msg.WM_CLOSE);
                    Thread.Sleep(250); // il tempo che venga chiuso dal server
                    CloseForm(true);
                }
            }

            // The dialog is disposed on every path, including when its results were not applied.
            myOptions.Dispose();
        }

        /// <summary>
        /// Decides at startup whether the application may keep running, based on installation kind,
        /// session state and days since the last recorded connection; a false result closes the
        /// form at the end. Clients only get an application update and headless mode updates
        /// everything silently. Other deployed installs go through tiers: over 40 days forces an
        /// update or closes, over 30 is mandatory (recommended for IsFunzionario users), over 20 is
        /// recommended, otherwise nothing.
        /// </summary>
        private void CheckLastConnection()
        {
            // Days is the whole-day part of the difference, so 30 days and 23 hours counts as 30
            // and falls in the over-20 tier.
            int daysFromLastConnection = (DateTime.Now - Settings.Updater.LastConnection).Days;
            bool result = false;
            bool mustUpdate = false;
            // More than one process of that name, counting this one, means another instance runs;
            // the day-tier prompts below are then skipped.
            bool isAnotherProcessRunning = Process.GetProcessesByName("fenlavik").Length > 1;


            if (betaMode)
                return;

            // For non-client installs needing login, user data is reloaded, with true passed when
            // over 30 days have passed.
            if (!Common.IsClient && AppFeatures.IsLoginNeeded) // verifico di essere loggato
                Common.LoadUserData(daysFromLastConnection > 30);

            if (Common.IsClient)    // se è un client, applica l'aggiornamento e basta
            {
                Updater.Run(this, Updater.UpdaterOperations.Application);
                return;
            }

            if (!Common.IsDeployed) // se non è client e non è installata, non è previsto
            {
                result = false;
                Logger.WriteLine("Bad installation! Neither a client nor a full installation. Closing...");
                CloseForm(false);
                return;
            }

            if (!Settings.Updater.CheckUpdates) // subito avvia il check dei file per scaricarli mentre legge le opzioni
                Updater.Run(this, Updater.UpdaterOperations.Check, true);

            // The status request returns an array of states. Any entry other than Inactive means
            // another instance is updating, so the method returns without closing the form.
            var state = this.SendMessage(WM_UPDATER_REQUEST_STATUS);
            
            if (state.Length > 0 && !state.Contains((int)Updater.UpdaterStatus.Inactive)) // esiste già un aggiornamento in corso, quindi è meglio chiudersi
            {
                if(Settings.Application.HeadlessMode)
                    Logger.WriteLine("Another istance is updating. Please, no run multiple istances of Magellano in headless mode.");
                else
                    MessageBox.Show(this, LocMain.ApplicationUpdate_OtherInstanceRunning, LocMain.ApplicationUpdate_title,
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            
            if (isFirstRun) // lancia di default l'aggiornamento della documentazione per la prima esecuzione
            {
                // First run records now as the last connection, drops any /U options and passes
                // the check. Demo mode applies to deployed installs whose user is not logged or
                // has level 0 or 12.
                Settings.Updater.LastConnection = DateTime.Now;
                batchUpdates = string.Empty;
                result = true;

                demoMode = (!MySession.Current.User.isLogged || MySession.Current.User.Level == 0 || MySession.Current.User.Level == 12) && Common.IsDeployed;

                // A documentation update starts only when the product documents folder holds
                // exactly one subfolder and demo mode is on.
                if (Directory.GetDirectories(Generic.PRODUCT_DOCUMENTS).Length == 1 && demoMode)
                {
                    if (AppFeatures.IsLoginNeeded)
                        MessageBox.Show(this, Common.ResX(LocMain.demoMode_Note), Common.ApplicationInfo.ProductName,MessageBoxButtons.OK, MessageBoxIcon.Information);

                    // scarica archivio lingua
                    Updater.Run(this, Updater.UpdaterOperations.Documentation, true);
                }
            }
            else
            {
                if (Settings.Application.HeadlessMode) // In pratica in Headless mode è una client
                {
                    Updater.Run(this, Updater.UpdaterOperations.Everything, true, false);
                    return;
                }
                
                // With login required, the user is only notified when an update exists and
                // automatic checks are off. Without login the same notice is the last step: the
                // method returns before the tiers, so the form stays open.
                if (AppFeatures.IsLoginNeeded) // applicazione con login
                {
                    if (MySession.Current.User.isLogged && Common.IsDeployed && !Settings.Updater.CheckUpdates && Updater.IsUpdateAvailable() == Updater.AvailableUpdateStates.Yes)
                        MessageBox.Show(this, Common.ResX(LocMain.Updater_NewVersionAvailable), LocMain.ApplicationUpdate_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else // se NON e di login, basta un avviso che il programma necessita di aggiornamento
                {
                    if (Updater.IsUpdateAvailable() == Updater.AvailableUpdateStates.Yes && !Settings.Updater.CheckUpdates)
                        MessageBox.Show(this, Common.ResX(LocMain.Updater_NewVersionAvailable), LocMain.ApplicationUpdate_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Not logged or level 0 counts as demo. Only a logged user with a non-zero level
                // turns demo mode off and goes on to the tiers; otherwise the method returns here,
                // keeping the form open.
                if (!MySession.Current.User.isLogged || MySession.Current.User.Level == 0) // è in demo mode
                {
                    if (Common.IsDeployed)
                    {
                        demoMode = true;
                        Logger.WriteLine("Check connection: demo mode on");

                        if (MySession.Current.User.Level == 0) // e' registrato ma ancora non è verificato
                            Common.LoadUserData(true);

                        if (Settings.Updater.CheckUpdates) // questo significa che non siamo in avvio, perciò aggiorniamo la documentazione
                        {
                            Updater.Run(this, Updater.UpdaterOperations.Documentation, true);
                            result = true;
                        }

                        if (!MySession.Current.User.isLogged)                   // nel caso stia provando a loggarsi, l'utente è ancora in DemoMode
                        {
                            return;
                        }

                        if (MySession.Current.User.Level == 0) // ho fatto il login, ma il server non mi riconosce ancora
                            return;

                        Logger.WriteLine("User is now validated: demo mode off");
                        demoMode = false;
                    }
                }

                // controlla sui giorni per capire se va fatto l'update
                if (daysFromLastConnection > 40)
                {
                    // With no recorded attempts, result stays false and mustUpdate is set, so a
                    // logged user goes through the blocking application update below, whose
                    // outcome decides result. Otherwise an error or an available update closes the
                    // form, while no update resets the counters and lets the application run.
                    result = false;

                    if (Settings.Updater.UpdateAttempts == 0)
                    {
                        mustUpdate = true;
                    }
                    else
                    {
                        switch (Updater.IsUpdateAvailable())
                        {
                            case Updater.AvailableUpdateStates.Error :
                                CloseForm(false);
                                return;
                            case Updater.AvailableUpdateStates.Yes :
                                // devono aggiornare to much, non posso spegnere se no perdono il contatore sui giorni
                                MessageBox.Show(this, string.Format(Common.ResX(LocMain.ApplicationUpdate_tooMuch), daysFromLastConnection),
                                    LocMain.ApplicationUpdate_title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                CloseForm(false);
                                return;
                            case Updater.AvailableUpdateStates.No :
                                Settings.Updater.LastConnection = DateTime.Now;
                                Settings.Updater.UpdateAttempts = 0;
                                Settings.Updater.Write();
                                result = true;
                                mustUpdate = false;
                                break;
                        }
                    }
                }
                else if (daysFromLastConnection > 30)
                {
                    if(MySession.Current.User.IsFunzionario())
                    {
                        result = true;
                        mustUpdate = true;

                        // For IsFunzionario users the recommended text is formatted with 0
                        // remaining days and only its first two lines are shown, so the text must
                        // hold at least two lines. Answering No lets them continue without
                        // updating.
                        string[] msgs = string.Format(Common.ResX(LocMain.ApplicationUpdate_recommended), daysFromLastConnection, 0).Split(
                                                        new[] { Environment.NewLine }, StringSplitOptions.None); 

                        if (!isAnotherProcessRunning && string.IsNullOrEmpty(batchUpdates) &&
                            MessageBox.Show(this, string.Join(Environment.NewLine, new string[] { msgs[0], msgs[1] }), LocMain.ApplicationUpdate_title,
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Stop) == DialogResult.No)
                            mustUpdate = false;
                    }
                    else
                    {
                        // For other users, declining logs them out, clears stored user data and
                        // closes. Accepting keeps result false, which only the blocking update
                        // below can turn true.
                        result = false;
                        mustUpdate = true;

                        if (!isAnotherProcessRunning && string.IsNullOrEmpty(batchUpdates) && MessageBox.Show(this, string.Format(Common.ResX(LocMain.ApplicationUpdate_mandatory), daysFromLastConnection),
                            LocMain.ApplicationUpdate_title, MessageBoxButtons.YesNo, MessageBoxIcon.Stop) == DialogResult.No)
                        {
                            MySession.Current.User.Reset();
                            Settings.Updater.UserData = string.Empty;

                            CloseForm(false);
                            return;
                        }
                    }
                }
                else if (daysFromLastConnection > 20)
                {
                    // Between 21 and 30 days the remaining days are 30 minus the count, so 25 days
                    // shows 5. Answering No cancels the update, but the application still runs.
                    result = true;
                    mustUpdate = true;
                    if (!isAnotherProcessRunning &&string.IsNullOrEmpty(batchUpdates) && MessageBox.Show(this, 
                                string.Format(Common.ResX(LocMain.ApplicationUpdate_recommended), daysFromLastConnection, 30 - daysFromLastConnection),
                                LocMain.ApplicationUpdate_title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                        mustUpdate = false;
                }
                else
                {
                    // Up to 20 days nothing is required.
                    result = true;
                    mustUpdate = false;
                }

                //  Se siamo già in aggiornamento per le dipendenze, non chiedere se procedere
                if(isAnotherProcessRunning)
                {
                    // When another instance is running, no prompt or update happens here: the form
                    // stays open only if result is already true.
                    if (result)
                        return;
                    else
                    {
                        CloseForm(false);
                        return;
                    }
                }

                // Accepting the login prompt opens options on the login page and forces result
                // false. Unless the update path below sets it true, the form closes at the end.
                if (!MySession.Current.User.isLogged && AppFeatures.IsLoginNeeded)
                {
                    string loginMessage = Common.ResX(LocMain.ApplicationUpdate_LoginNeededFirstAlert);
                    if (MessageBox.Show(this, loginMessage, LocMain.ApplicationUpdate_title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        result = false; // mi obbliga ad entrare prima delle opzioni
                        Options login = new Options();
                        login.SetView("login");
                        if (login.ShowDialog(this) == DialogResult.Cancel)
                            Common.LoadUserData(true);
                    }
                }

                if (MySession.Current.User.isLogged)
                {
                    // A /U request takes precedence over the tiers' mustUpdate and leaves result
                    // unchanged. C closes the form after starting the run and S is passed as
                    // Updater.Run's third argument. A and D select the operations, with Everything
                    // used when neither is present.
                    if (!string.IsNullOrEmpty(batchUpdates))
                    {
                        Logger.WriteLine("An update was requested calling the application with the '/U' flag. Options: " + batchUpdates);

                        bool forceClose = batchUpdates.Contains("C");
                        bool checkOnly = batchUpdates.Contains("S");
                        Updater.UpdaterOperations op = Updater.UpdaterOperations.None;

                        if (batchUpdates.Contains('A'))
                            op |= Updater.UpdaterOperations.Application;
                        if (batchUpdates.Contains('D'))
                            op |= Updater.UpdaterOperations.Documentation;

                        if (op == Updater.UpdaterOperations.None)
                            op = Updater.UpdaterOperations.Everything;

                        Updater.Run(this, op, checkOnly);
                        if (forceClose)
                            CloseForm(false);
                    }
                    else if (mustUpdate)
                    {
                        Logger.WriteLine("Needed update: check for updates.");
                        // A blocking application update runs under the wait cursor; result becomes
                        // true only when the updater reports no error.
                        Cursor = Cursors.WaitCursor;
                        ApplicationUpdatePendingOnClose = false;
                        Updater.Run(this, Updater.UpdaterOperations.Application);
                        Updater.WaitForFinish();
                        result = Updater.ErrorCode == Updater.ErrorCodes.None;
                        Cursor = Cursors.Default;
                    }
                    else if (Settings.Updater.CheckUpdates)
                    {
                        if (Updater.IsUpdateAvailable() == Updater.AvailableUpdateStates.Yes)
                        {
                            // install is true when the custom OK button is chosen and is passed as
                            // the fourth Updater.Run argument; either way result becomes true.
                            bool install = new BasicForm
                            {
                                isDialog = true,
                                SetCustomOk = LocMain.ApplicationUpdate_OnClose_CloseButton,
                                SetCustomCancel = LocMain.ApplicationUpdate_OnClose_NowButton,
                                ShowButtons = BasicForm.Buttons.CustomOkCancel,
                                ShowControls = BasicForm.ControlsBox.CloseOnly,
                                Size = new Size(550, 210),
                                Text = LocMain.ApplicationUpdate_title,
                                Controls = { new Label
                                    {
                                        Text= Common.ResX(LocMain.ApplicationUpdate_OnClose), 
                                        AutoSize = true
                                        } }
                            }.ShowDialog(this) == DialogResult.OK;

                            if (install)
                            {
                                Logger.WriteLine("The update will be installed at closing app");
                            }
                            Updater.Run(this, Updater.UpdaterOperations.Everything, true, install); // Aggiornamento anche doc.
                            result = true;
                        }
                        else
                        {
                            // With no application update available, only documentation is run.
                            Updater.Run(this, Updater.UpdaterOperations.Documentation, true, false);
                            result = true;
                        }
                    }
                    else // Se non ci sono updates puntuali per l'applicazione (wizard), verifica se ci sono aggiornamenti dei dati utility
                    {
                        // Databases are updated when available, and only IsFunzionario users are
                        // asked first; result is not changed on this path.
                        if (Updater.IsDataBasesUpdateAvailable())
                        {
                            if (MySession.Current.User.IsFunzionario())
                            {
                                if (MessageBox.Show(this, LocMain.Updater_NewDatabasesAvailable, LocMain.Updater_Title,
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    Updater.UpdateDataBases(this);
                                }
                            }
                            else
                            {
                                Updater.UpdateDataBases(this);
                            }
                        }
                    }
                }
            }

            // Any path that leaves result false ends here and closes the form; the early returns
            // above skip it.
            if (!result)
                CloseForm(false);
        }

        /// <summary>
        /// Queries the alert service and shows the returned style and message in alertbox. It then
        /// starts an update check when over 30 minutes have passed since the last connection and
        /// none is pending. The request blocks on the network, and control updates go through
        /// Invoke.
        /// </summary>
        private void OnSetAlertBoxEvent(object stateInfo)
            {
            Common.AlertColorTypes alertCode = Common.AlertColorTypes.Primary;
            string alertMsg = string.Empty;

            Updater.SetProxy();
            try
            {
                WebClient webClient = new WebClient();
                webClient.Proxy = Updater.Proxy;
                webClient.Headers.Add(HttpRequestHeader.CacheControl, "no-cache");

                // Later assignments win, so the order sets precedence: demo over client, over
                // headless, over standard. Example: a deployed client in demo mode sends dm.
                string type = "nd"; // not deployed (--> ide)
                if (Common.IsDeployed)
                    type = "st"; // standard
                if (Settings.Application.HeadlessMode)
                    type = "sr"; // standard - headless
                if (Common.IsClient)
                    type = "cl"; // client
                if (demoMode)
                    type = "dm"; // demo

                // q is the current time to hundredths of a second, so consecutive requests use
                // different URLs.
                string args = $"id={MySession.Current.User.ID}&ln={MySession.Current.oLang.Application}&ca={CountryInfo.Catalog}&co={CountryInfo.CountryIsoCode}&cn={CountryInfo.Continent}&vr={Common.ApplicationInfo.InternalVersion}&ty={type}&q={DateTime.Now.ToString("HHmmssff")}";
                Stream stream = webClient.OpenRead(Properties.Settings.Default.Magellano_Alerts + "aab.asp" + "?" + args);

                using (var reader = new StreamReader(stream))
                {
                    // The body is base64-decoded and split on the pipe character. A reply is used
                    // only when it has exactly two parts: the first is parsed by enum name into an
                    // alert color and the second is the message text.
                    string[] response = Updater.base64_decode(reader.ReadToEnd()).Split(new[] { '|' });

                    if (response != null && response.Length == 2)
                    {
                        alertCode = (Common.AlertColorTypes)Enum.Parse(typeof(Common.AlertColorTypes), response[0]);
                        alertMsg = response[1].Trim();
                    }
                }
                stream.Close();
            }
            catch (Exception ex)
            {
                // Any failure, such as a network error or an unknown color name in Enum.Parse,
                // leaves the Primary style with an empty message.
                alertCode = Common.AlertColorTypes.Primary;
                alertMsg = string.Empty;
                Logger.WriteLine("Retrieve message: " + ex.Message);
            }

            // Invoke applies the values on the UI thread and waits for it; an empty message hides
            // the attention label.
            Invoke(new MethodInvoker(() =>
           {
               alertbox.Style = alertCode;
               alertbox.Text = alertMsg;
               showAttentionLabel(alertMsg.Length > 0);
           }));

            // TotalMinutes uses the full elapsed time, unlike the whole-day count in
            // CheckLastConnection.
            if ((DateTime.Now - Settings.Updater.LastConnection).TotalMinutes > 30 && !Updater.IsPending)
                Updater.Run(this, Updater.UpdaterOperations.Check, true);
            }

        /// <summary>
        /// Sets the update tile caption, using the default updater title for null or empty text;
        /// nothing happens while the tile is hidden. Refresh and DoEvents repaint it at once, so
        /// the text shows while the caller still holds the UI thread.
        /// </summary>
        public void ChangeUpdateTileText(string text)
            {
            if (mUpdate.Visible)
                {
                if (string.IsNullOrEmpty(text))
                    text = LocMain.Updater_Title;

                MetroTileWrap(mUpdate, text);

                mUpdate.Refresh();
                Application.DoEvents();
            }
            }

        /// <summary>
        /// Loads measure system, catalog and display options into the session, then refreshes title
        /// and tiles. It also schedules a full update when automatic checks are on. Catalog and
        /// measure system are set before updateTextAndTilesText because that method reads both.
        /// </summary>
        private void LoadSettings()
        {
            Logger.Write("Loading settings: ");

            // loading user systems after interpreting old data to fill actual box voices
            if (!MySession.Current.UserSystem.LoadCustomization(Settings.MeasureSystem.CustomSettings))
            {
                // When the stored customization can't be loaded, defaults are used and written
                // back so settings hold a loadable value.
                MySession.Current.UserSystem.SetDefaultUserSystem();
                Settings.MeasureSystem.CustomSettings = MySession.Current.UserSystem.SaveCustomization();
            }

            if (!zentaVio.Generic.CountryInfo.SetCatalog(Settings.Application.Catalog))
            {
                // An unknown catalog falls back to the first one in CountryInfo's list, and
                // settings are updated to match.
                CountryInfo.SetCatalog(CountryInfo.GetCatalogValueByIndex(0));
                Settings.Application.Catalog = CountryInfo.Catalog;
            }

            MySession.Current.showOOP = Settings.Application.ShowOOP;

            // Customized copies the UserSystem's units into AppSystem (a MeasureSystem is a value).
            if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Customized)
                MySession.Current.AppSystem = MySession.Current.UserSystem;
            else if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Imperial)
                MySession.Current.AppSystem.SetImperialSystem();
            else
                MySession.Current.AppSystem.SetInternationalSystem();

            updateTextAndTilesText();

            Updater.SetProxy();

            // SetProxy runs first here, as in Options_Click, before any update is scheduled.
            if (Settings.Updater.CheckUpdates)
                Updater.Schedule(this, Updater.UpdaterOperations.Everything);

            Logger.WriteLine("OK", false);
        }

        /// <summary>
        /// Deletes the documentation subfolders whose update categories are switched off in
        /// settings; demo, client, beta and headless modes skip it entirely. For example, with only
        /// UpdateBOOK off, the seven folders from avpad to wdiag are removed.
        /// </summary>
        private void DeleteDocumentationFolders()
        {
            if (demoMode || Common.IsClient || betaMode)
            {
                Logger.WriteLine("DemoMode and Clients are not allowed to delete documentation folders");
                return;
            }

            if(Settings.Application.HeadlessMode)
            {
                Logger.WriteLine("Server mode can't delete folders");
                return;
            }

            List<string> folders = new List<string>();

            if (!Settings.Updater.UpdateACCEX)
                folders.Add("accex");
            if (!Settings.Updater.UpdateBIM)
                folders.Add("bim");
            if (!Settings.Updater.UpdateBOOK)
            {
                folders.Add("avpad");
                folders.Add("bin");
                folders.Add("conf");
                folders.Add("dich");
                folders.Add("istr");
                folders.Add("uop");
                folders.Add("wdiag");
            }
            if (!Settings.Updater.UpdateDWG)
                folders.Add("dwg");
            if (!Settings.Updater.UpdateSHEETS)
                folders.Add("schede");

            // Deletion runs on a new thread and the method returns at once. Each folder is removed
            // recursively, and a failure is logged without stopping the remaining folders.
            new Thread(() => {
                foreach (var folder in folders)
                {
                    try
                    {
                        string fdName = Path.Combine(Generic.PRODUCT_DOCUMENTS, folder);
                        if (Directory.Exists(fdName))
                            Directory.Delete(fdName, true);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLine($"Error deleting '{folder}': {ex.Message}");
                    }
                }
            }).Start();
        }

        /// <summary>
        /// Builds the window title from the catalog description and measure system name, adding a
        /// price list label for IsFunzionario users. The same values go to the measure system and
        /// catalog tiles.
        /// </summary>
        private void updateTextAndTilesText()
        {
            string catalog;
            string sysName;

            catalog = CountryInfo.GetCatalogDescriptionByValue(CountryInfo.Catalog);

            // Any index other than Customized or Imperial is shown as the International system,
            // matching the choice made in LoadSettings.
            if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Customized)
                sysName = LocMain.MeasureSystem_CustomizedSys;
            else if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Imperial)
                sysName = LocMain.MeasureSystem_ImperialSys;
            else
                sysName = LocMain.MeasureSystem_InternationalSys;

            if (MySession.Current.User.IsFunzionario())
                Text = $"{Common.ApplicationInfo.ProductName} [{catalog} | {sysName} | {(Settings.Prices.Which == Generic.IndexNumbers.Italy ? "Listino Italia" : "Listino Estero")}]";
            else
                Text = $"{Common.ApplicationInfo.ProductName} [{catalog} | {sysName}]";

            MetroTileWrap(MeasureSystem, sysName, LocMain.MeasureSystem + ": " + sysName);
            MetroTileWrap(CatalogTile, catalog, LocMain.Catalog + ": " + catalog);
        }

        /// <summary>
        /// The about tile opens the splash screen as a modal dialog owned by this form.
        /// </summary>
        private void Info_Click(object sender, EventArgs e)
        {
            var info = new Magellano.Tools.SplashScreen();
            info.ShowDialog(this);
        }
    }
    #endregion Functions
}
