/*
 * Hosts the application's main window and drives its startup and shutdown. Load keeps the form
 * minimized behind a splash window while it sets up logging, localization, data paths and
 * settings. It then runs version migrations, decides which documentation updates apply, builds a
 * startup tip, and finally cancels the idle splash worker. That cancellation raises
 * RunWorkerCompleted on the UI thread, which holds the splash for at least three seconds, restores
 * the saved window placement, runs the post-load checks and starts the hourly alert timer. Closing
 * goes through FormClosingStuff, which stops the updater, appends corrupted files to a list that
 * Load trims, and saves window placement and settings; CloseForm can relaunch the executable
 * afterwards.
 */
using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;

using NHyphenator;

using MetroFramework.Forms;
using TradeWright.UI.Forms;
using MetroFramework.Controls;
using MetroFramework.Components;

using zentaVio;
using valnoLio;
using Magellano.Tools;

namespace Magellano
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Native user32 entry points; the constants below supply the message numbers and
        /// mouse_event flag values that are passed to them.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, IntPtr wp, IntPtr lp);
        [DllImport("user32.dll")]
        public static extern void mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo);
        public const int WM_CLOSE = 0x0010;
        public enum Msg { WM_CLOSE = 0x0010 }
        /// <summary>
        /// Application-defined messages start at WM_USER (0x400), so WM_UPDATER_REQUEST_STATUS is
        /// 0x464 (1124) and WM_SYNC_OPTIONS is 0x465 (1125); any window exchanging these messages
        /// must use the same numbers.
        /// </summary>
        private const int WM_USER = 0X400;
        public const int WM_UPDATER_REQUEST_STATUS = WM_USER + 100;
        public const int WM_SYNC_OPTIONS = WM_USER + 101;
        private const int WM_ACTIVATEAPP = 0x001C;

        /// <summary>
        /// mouse_event flag bits: press and release are separate flags, so a complete click needs a
        /// down flag and the matching up flag.
        /// </summary>
        public const int MOUSEEVENTF_LEFTDOWN = 0x02;
        public const int MOUSEEVENTF_LEFTUP = 0x04;
        public const int MOUSEEVENTF_RIGHTDOWN = 0x08;
        public const int MOUSEEVENTF_RIGHTUP = 0x10;

        private Magellano.Tools.SplashScreen splash;

        private BackgroundWorker splashViewer;
        private Hyphenator hyphenator;

        /// <summary>
        /// Set in Load only when the stored last-connection time equals the fixed date compared
        /// there, and forced to false outside deployed and client installs.
        /// </summary>
        private bool isFirstRun;
        private bool justUpdated;
        private bool closeAfterUpdate;
        private bool bandCheck;

        /// <summary>
        /// Registered as an application-wide message filter in the constructor and removed in
        /// FormClosing, so it sees the application's mouse messages for as long as the form is
        /// open.
        /// </summary>
        private MouseWheelScroller _scroller;

        /// <summary>
        /// Set in Load just after the splash is shown; RunWorkerCompleted keeps the splash up until
        /// three seconds have passed since this moment.
        /// </summary>
        private DateTime startTime;
        private System.Threading.Timer alertTimer;
        /// <summary>
        /// 3,600,000 ms, used as the repeat period of alertTimer, whose first tick fires
        /// immediately when RunWorkerCompleted creates it.
        /// </summary>
        private int alertTimerDuetime = (int)TimeSpan.FromHours(1).TotalMilliseconds; //1 hour

        /// <summary>
        /// Static pair shared across the process; it starts as (false, null).
        /// </summary>
        public static Tuple<bool, Control> disableMouseWheelScroller =
            new Tuple<bool, Control>(false, null);

        private IContainer components;
        private MetroTile MeasureSystem;
        private MetroTile Documentation;
        private MetroTile SelLabel_fc;
        private MetroTile SelLabel_ww;
        private MetroTile SelLabel_aw;
        private MetroTile mUpdate;
        private MetroTile mInfo;
        private MetroTile mOptions;
        private MetroTile mHistory;
        private MetroTile mCloud;
        private MetroContextMenu docMenu;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem openwithToolStripMenuItem;
        private TabControlExtra mainTabControl;
        private TabPage homeTab;
        private ImageList tabImages;
        private MetroTile mSearch;
        private MetroTile CatalogTile;
        private Panel vBanner;
        private ToolStripMenuItem toolStripMenuItem3;
        private Magellano.Tools.AlertBox alertbox;
        private ToolTip toolTip1;
        private MetroTile ExplodeConfigs;
        private MetroTile SelLabel_others;
        private MetroTile EGRtile;
        private MetroTile Certifications;
        private TableLayoutPanel tableLayoutPanel1;
        private FlowLayoutPanel child_middle;
        private FlowLayoutPanel tileColumn_left;
        private FlowLayoutPanel tileGroup_left_1;
        private FlowLayoutPanel tileGroup_left_2;
        private FlowLayoutPanel tileGroup_left_3;
        private FlowLayoutPanel tileColumn_right;
        private FlowLayoutPanel tileGroup_right_1;
        private FlowLayoutPanel tileGroup_right_2;
        private Magellano.Tools.AlertBox wintip;
        private MetroTile WiringDiagrams;

        /// <summary>
        /// The scroller filter must exist before Load because it is added to the message loop here;
        /// the splash is only created now and is shown in Load.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            _scroller = new MouseWheelScroller(this);
            Application.AddMessageFilter(_scroller);
            splash = new Magellano.Tools.SplashScreen();
        }

        /// <summary>
        /// Runs the whole startup sequence while the form is minimized behind the splash; the final
        /// CancelAsync hands control to splashViewer_RunWorkerCompleted for the visible part of
        /// startup.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Flags are cleared before ParseArguments runs below, so whatever that call sets is
            // what the later justUpdated, betaMode and demoMode checks read.
            Common.showSuperUser = false;
            justUpdated = false;
            closeAfterUpdate = false;
            demoMode = false;
            betaMode = false;

            // Opened first so every later startup step, including the migrations and failure
            // paths, can write to the log.
            Logger.Open(Common.GetMyDocumentsFolder(), Common.ApplicationInfo.FileDescription, Common.ApplicationInfo.ProductFullVersion);

            // KeyPreview lets the form receive key presses before the focused control, which
            // form_KeyDown needs for the Ctrl+Shift+R reset.
            this.KeyPreview = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(form_KeyDown);

            // Both notice areas start hidden; the tip is shown again at the end of Load only if a
            // message was chosen.
            alertbox.Visible = false;
            WinTip(false);

            //Start showing splash screen
            this.splashViewer = new BackgroundWorker();
            // Cancellation support is required because the DoWork loop only ends when CancelAsync
            // sets CancellationPending.
            this.splashViewer.WorkerSupportsCancellation = true;
            this.splashViewer.DoWork += new DoWorkEventHandler(splashViewer_DoWork);
            this.splashViewer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(splashViewer_RunWorkerCompleted);

            Common.UpdateDataBaseConnectionStrings();
            Common.UpdateDocumentationPaths();

            this.ParseArguments();

            // isFirstRun is true only when the stored last-connection time is exactly this fixed
            // date.
            isFirstRun = Settings.Updater.LastConnection.CompareTo(new DateTime(1969, 7, 25)) == 0;
            if (!Common.IsDeployed && !Common.IsClient)
                isFirstRun = false; //dev mode

            // Logged after ParseArguments so the values written are the ones used for the rest of
            // startup.
            Logger.WriteLine("isBeta: " + betaMode.ToString(), true);
            Logger.WriteLine("isClient: " + Common.IsClient.ToString(), true);
            Logger.WriteLine("isDeployed: " + Common.IsDeployed.ToString(), true);

            Common.ApplicationInfo.Customize();

            // The splash worker only spins until CancelAsync near the end of Load. Until then the
            // form stays minimized, and the splash window is the only thing the user sees. It stays
            // in the taskbar: Mono rebuilds a shown window whose ShowInTaskbar changes and runs Load
            // again (and hangs if it is minimized).
            if (!this.splashViewer.IsBusy)
            {
                Logger.WriteLine("Starting splash screen", true);
                splash.Show();

                // The form stays minimized until RunWorkerCompleted picks the real window state,
                // so the user sees only the splash during Load.
                this.WindowState = FormWindowState.Minimized;
                this.splashViewer.RunWorkerAsync();
            }

            startTime = DateTime.Now;
            // Localization is applied before the first SetStatus so the splash status text comes
            // from the localized LocMain strings.
            SetLocalization();

            splash.SetStatus = LocMain.splash_init;

            Generic.AldenexSystem.SetAldenexSystem();
            Generic.ConvertInit(null);

            Common.LoadUsymb();

            //load context menu

            this.docMenu.BackColor = Color.WhiteSmoke;
            this.docMenu.ItemClicked += new ToolStripItemClickedEventHandler(docContextMenu_MouseClick);

            // Country info is initialized from the machine location before LoadSettings and is
            // read later by the European catalog check in RunWorkerCompleted.
            Generic.CountryInfo.Initialize(RegionAndLanguageHelper.GetMachineCurrentLocation());

            // Settings must be loaded before the migration block below, which reads and rewrites
            // Settings values.
            LoadSettings();

            try
            {
                //clean wrong docs list
                if (!betaMode && !Common.IsClient)
                {
                    // FormClosingStuff appends corrupted file paths to this list on every deployed
                    // close; here it is deleted once it exceeds 1024*1024*3 = 3,145,728 bytes, so
                    // it cannot grow without limit.
                    string wrongList = Path.Combine(Generic.PRODUCT_DOCUMENTS, "cfiles.txt");
                    if (File.Exists(wrongList) && new FileInfo(wrongList).Length > (1024 * 1024 * 3)) //3MB - 150k lines
                    {
                        File.Delete(wrongList);
                        Logger.WriteLine("Corrupted files list too big: deleted", true);
                    }
                }
            }
            catch
            {
                Logger.WriteLine("Corrupted files list too big: deletion failed", true);
            }

            // Post-update migrations run only on the first deployed start after an update; the
            // else branch handles a start where an update attempt was counted but justUpdated is
            // false.
            if (Common.IsDeployed && justUpdated)
            {
                Version previous = new Version(Settings.Application.PreviousVersion);
                Logger.WriteLine("justUpdated from " + Settings.Application.PreviousVersion, true);

                // remove counter
                Settings.Updater.UpdateAttempts = 0;
                // Written at once so this start's reset counter is saved and the UpdateAttempts >
                // 0 restore branch does not run on later starts.
                Settings.Write();

                // remove old msi files
                try
                {
                    // setup.bak is the previous installer kept during the update; after a
                    // successful update it is removed, while the failure branch below restores it
                    // instead.
                    if (File.Exists(Path.Combine(Generic.PRODUCT_DOCUMENTS, "setup.bak")))
                    {
                        File.Delete(Path.Combine(Generic.PRODUCT_DOCUMENTS, "setup.bak"));
                        Logger.WriteLine("Deleted old setup file", true);
                    }
                }
                catch
                {
                }

                // repair headless mode
                if (Settings.Application.HeadlessMode)
                {
                    // Copies every file from the database folder into DBdata; CopyTo does not
                    // overwrite, so a file that already exists throws and the empty catch ends the
                    // copy loop there.
                    string path = Path.Combine(Generic.PRODUCT_DOCUMENTS, "DBdata");
                    try
                    {
                        if (!Directory.Exists(path))
                            Directory.CreateDirectory(path);
                        DirectoryInfo di = new DirectoryInfo(Common.GetDataBasePath());
                        foreach (FileInfo originalFile in di.GetFiles())
                            originalFile.CopyTo(Path.Combine(path, originalFile.Name));
                    }
                    catch
                    {
                    }

                    if (previous.CompareTo(new Version("7.2.3.0")) < 0)
                    {
                        //write clients.xml credentials
                        try 
                        {
                            XmlNode node;
                            XmlDocument client = new XmlDocument();
                            string client_file = Path.Combine(Generic.PRODUCT_DOCUMENTS, "clients.xml");
                            if (File.Exists(client_file))
                            {
                                client.Load(client_file);
                                XmlNode root_server = client.SelectSingleNode("//headless/server");

                                // For mail, id, level and country the same pattern applies:
                                // existing text is encrypted in place, or a new empty element is
                                // created, encrypted and appended under the server node.
                                node = root_server.SelectSingleNode("mail");
                                bool append = node == null;
                                if (node == null)
                                    node = client.CreateElement("mail");
                                node.InnerText = Encryption.EncryptString(node.InnerText, Settings.Updater.Provider.EncryptionKey);
                                if (append)
                                    root_server.AppendChild(node);

                                node = root_server.SelectSingleNode("id");
                                append = node == null;
                                if (node == null)
                                    node = client.CreateElement("id");
                                node.InnerText = Encryption.EncryptString(node.InnerText, Settings.Updater.Provider.EncryptionKey);
                                if (append)
                                    root_server.AppendChild(node);

                                // vs is handled differently: it is only added when missing, filled
                                // with the current session password, and an existing vs node is
                                // left untouched.
                                node = root_server.SelectSingleNode("vs");
                                if (node == null)
                                {
                                    node = client.CreateElement("vs");
                                    node.InnerText = Encryption.EncryptString(MySession.Current.User.Password, Settings.Updater.Provider.EncryptionKey);
                                    root_server.AppendChild(node);
                                }

                                node = root_server.SelectSingleNode("level");
                                append = node == null;
                                if (node == null)
                                    node = client.CreateElement("level");
                                node.InnerText = Encryption.EncryptString(node.InnerText, Settings.Updater.Provider.EncryptionKey);
                                if (append)
                                    root_server.AppendChild(node);

                                node = root_server.SelectSingleNode("country");
                                append = node == null;
                                if (node == null)
                                    node = client.CreateElement("country");
                                node.InnerText = Encryption.EncryptString(node.InnerText, Settings.Updater.Provider.EncryptionKey);
                                if (append)
                                    root_server.AppendChild(node);

                                // If the headless/server node is missing, root_server is null and
                                // the first SelectSingleNode call throws; the catch below logs the
                                // message and the file is not saved.
                                client.Save(client_file);

                                Logger.WriteLine("Headless mode: updated clients file", true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLine("Headless mode: error updating clients file -> " + ex.Message, true);
                        }

                    }
                }

                if (previous.CompareTo(new Version("6.4.0.0")) < 0)
                {
                    //(temporary fix) ignore "$" symbol in exchange rate
                    if (Settings.Prices.Multiplier == 1)
                        Settings.Prices.Currency = "n.i.";
                    //disable currency exchange
                    Settings.Prices.Show = false;
                    //enable auto-popup wintip
                    Settings.Application.ShowWinTip = true;

                    Settings.Write();
                }
                if (previous.CompareTo(new Version("7.0.0.0")) < 0)
                {
                    //(temporary fix) let symbol $ to be # otherwise linux is not able to load it correctly
                    if (Settings.Prices.Multiplier == 1)
                        Settings.Prices.Currency = "#";
                    Settings.Write();
                    try
                    {
                        // Log files are moved only when the destination does not exist yet,
                        // because File.Move throws when the target file is already present.
                        string fileA = Path.Combine(Common.GetMyDocumentsFolder(), Common.ApplicationInfo.FileDescription + ".log");
                        string fileB = Path.Combine(Logger.GetLogFolder(), Common.ApplicationInfo.FileDescription + ".log");
                        if (File.Exists(fileA) && !File.Exists(fileB))
                            File.Move(fileA, fileB);

                        fileA = Path.Combine(Common.GetMyDocumentsFolder(), "updater.log");
                        fileB = Path.Combine(Logger.GetLogFolder(), "updater.log");
                        if (File.Exists(fileA) && !File.Exists(fileB))
                            File.Move(fileA, fileB);
                    }
                    catch
                    {
                    }
                }

                if (!betaMode && !Common.IsClient)
                {
                    //delete database cache from old versions
                    try
                    {
                        // Recursive delete of the old cache folder; a missing folder throws and is
                        // ignored by the empty catch.
                        Directory.Delete(Path.Combine(Generic.PRODUCT_DOCUMENTS, "caps"), true);
                    }
                    catch
                    {
                    }
                }
            }
            else if (Common.IsDeployed && Settings.Updater.UpdateAttempts > 0)
            {
                //something went wrong, revert all
                try
                {
                    // File.Delete does not throw when setup.msi is absent, so the rename of
                    // setup.bak back to setup.msi still proceeds.
                    if (File.Exists(Path.Combine(Generic.PRODUCT_DOCUMENTS, "setup.bak")))
                    {
                        File.Delete(Path.Combine(Generic.PRODUCT_DOCUMENTS, "setup.msi"));
                        File.Move(Path.Combine(Generic.PRODUCT_DOCUMENTS, "setup.bak"), Path.Combine(Generic.PRODUCT_DOCUMENTS, "setup.msi"));
                        Logger.WriteLine("Something went wrong while updating to new version. Restored the old setup file.", true);
                    }
                }
                catch
                {
                }
            }

            splash.SetStatus = LocMain.splash_load;

            // Tile visibility is set before the banner and before the key handlers, which check
            // mOptions and mSearch visibility.
            UpdateTilesVisibility();

            setVerticalBanner();

            this.CatalogTile.Click += new EventHandler(CatalogTile_Click);
            this.MeasureSystem.Click += new EventHandler(MeasureSystem_Click);
            // ClosingBox on the tip is wired here, after the initial WinTip(false), so that hide
            // call at the start of Load does not reach WinTip_Closing.
            this.wintip.ClosingBox += new EventHandler<EventArgs>(WinTip_Closing);

            // Client installs force all five documentation update flags on; builds without
            // documentation force them off; other installs keep their saved values.
            if (AppFeatures.ShowDocumentation)
            {
                if (Common.IsClient)
                {
                    Settings.Updater.UpdateSHEETS = true;
                    Settings.Updater.UpdateACCEX = true;
                    Settings.Updater.UpdateBIM = true;
                    Settings.Updater.UpdateBOOK = true;
                    Settings.Updater.UpdateDWG = true;
                }
            }
            else
            {
                //disable documentation update
                Settings.Updater.UpdateSHEETS = false;
                Settings.Updater.UpdateACCEX = false;
                Settings.Updater.UpdateBIM = false;
                Settings.Updater.UpdateBOOK = false;
                Settings.Updater.UpdateDWG = false;
            }

            this.showAttentionLabel(false);

            //Load pdf dynamic library 
            Patagames.Pdf.Net.PdfCommon.Initialize("YOUR_PDF_LICENSE_KEY", null);

            // Outside headless mode, warn about limited functionality:
            // 1) demo mode
            // 2) not logged in
            // 3) private user

            if (!Settings.Application.HeadlessMode)
            {
                // The three checks below overwrite each other, so the last one that matches wins:
                // a private user's message replaces the demo message, for example.
                string tipMessage = null;
                bool retry = false;
                Common.AlertColorTypes color = Common.AlertColorTypes.Info;

                if (demoMode)
                {
                    retry = false;
                    color = Common.AlertColorTypes.Warning;
                    if (Settings.Application.ApplicationLanguage == "it")
                        tipMessage = "Non sono state inserite le credenziali nel menu Opzioni. Il programma è in modalità demo con funzionalità limitate. Per registrarti, vai sull'Area Supporto.";
                    else if (Settings.Application.ApplicationLanguage == "fr")
                        tipMessage = "Vous n'avez pas saisi vos identifiants dans le menu Options. Le programme est en mode démo avec des fonctionnalités limitées. Pour vous inscrire, rendez-vous dans la zone d'assistance.";
                    else if (Settings.Application.ApplicationLanguage == "de")
                        tipMessage = "Sie haben Ihre Anmeldedaten nicht im Menü Optionen eingegeben. Das Programm befindet sich im Demomodus mit eingeschränkter Funktionalität. Um sich zu registrieren, gehen Sie zum Support-Bereich.";
                    else if (Settings.Application.ApplicationLanguage == "es")
                        tipMessage = "No ha ingresado sus credenciales en el menú Opciones. El programa está en modo de demostración con funcionalidad limitada. Para registrarse, vaya al Área de Soporte.";
                    else
                        tipMessage = "You have not entered your credentials in the Options menu. The program is in demo mode with limited functionality. To register, go to the Support Area.";
                }

                if (MySession.Current.User.Level == SessionUser.SessionUserLevels.Not_Logged)
                {
                    retry = false;
                    color = Common.AlertColorTypes.Warning;
                    if (Settings.Application.ApplicationLanguage == "it")
                        tipMessage = "Errore di connessione al server o ti sei appena registrato e il tuo profilo è in validazione. Durante questa fase il programma avrà funzionalità limitate.";
                    else if (Settings.Application.ApplicationLanguage == "fr")
                        tipMessage = "Erreur de connexion au serveur ou vous venez de vous inscrire et votre profil est en cours de validation. Pendant cette phase, le programme aura des fonctionnalités limitées.";
                    else if (Settings.Application.ApplicationLanguage == "de")
                        tipMessage = "Serververbindungsfehler oder Sie haben sich gerade registriert und Ihr Profil wird validiert. Während dieser Phase ist die Funktionalität des Programms eingeschränkt.";
                    else if (Settings.Application.ApplicationLanguage == "es")
                        tipMessage = "Error de conexión al servidor o te acabas de registrar y tu perfil está siendo validado. Durante esta fase el programa tendrá una funcionalidad limitada.";
                    else
                        tipMessage = "Server connection error or you have just registered and your profile is being validated. During this phase the program will have limited functionality.";
                }

                if (MySession.Current.User.Level == SessionUser.SessionUserLevels.Privato)
                {
                    retry = false;
                    color = Common.AlertColorTypes.Warning;
                    if (Settings.Application.ApplicationLanguage == "it")
                        tipMessage = "Ti sei registrato come utente privato. Il programma visualizzerà solamente le schede prodotto. Per aggiornare i tuoi dati, vai sull'Area Supporto.";
                    else if (Settings.Application.ApplicationLanguage == "fr")
                        tipMessage = "Vous êtes inscrit en tant qu'utilisateur privé. Le programme affichera uniquement les fiches produits. Pour mettre à jour vos données, accédez à la zone d'assistance.";
                    else if (Settings.Application.ApplicationLanguage == "de")
                        tipMessage = "Sie haben sich als Privatbenutzer registriert. Das Programm zeigt nur die Produktblätter an. Um Ihre Daten zu aktualisieren, gehen Sie zum Support-Bereich.";
                    else if (Settings.Application.ApplicationLanguage == "es")
                        tipMessage = "Te has registrado como usuario privado. El programa sólo mostrará las fichas de producto. Para actualizar tus datos accede al Área de Soporte.";
                    else
                        tipMessage = "You have registered as a private user. The program will only display the product sheets. To update your data, go to the Support Area.";
                }

                // The message and color are set first, then the tip is shown only when one of the
                // checks produced text; a null message leaves it hidden.
                WinTip(tipMessage, color, retry);
                WinTip((!(tipMessage is null)));
            }

            // Ends the busy loop in splashViewer_DoWork; RunWorkerCompleted then runs on the UI
            // thread and continues the startup.
            this.splashViewer.CancelAsync();

            this.mainTabControl.ShowToolTips = true;
            // These handlers are attached at the end of Load, so tab pages already present at that
            // point, such as homeTab, are not processed by MainTabControl_ControlAdded.
            this.mainTabControl.ControlAdded += MainTabControl_ControlAdded;
            this.mainTabControl.TabClosing += MainTabControl_TabClosing;
        }

        /// <summary>
        /// Gives each newly added tab page an icon and a short title: pages without a Tag are left
        /// unchanged.
        /// </summary>
        private void MainTabControl_ControlAdded(object sender, ControlEventArgs e)
        {
            var page = e.Control as TabPage;
            if (page is null || page.Tag is null)
                return;

            // The image key is the page's Tag lowercased, so Tag values must match tabImages keys
            // regardless of case; unknown tags simply get no icon.
            if(tabImages.Images.ContainsKey(page.Tag.ToString().ToLower()))
                page.ImageKey = page.Tag.ToString().ToLower();

            // Titles longer than 18 characters are cut and the full text moves to the tooltip:
            // "Technical documentation" (23 characters) becomes "Technical document...".
            if(!string.IsNullOrEmpty(page.Text) && page.Text.Length > 18)
            {
                page.ToolTipText = page.Text;
                page.Text = page.Text.Substring(0, 18).TrimEnd() + "...";
            }
        }

        /// <summary>
        /// The home tab can never be closed through the tab close button; Escape in ProcessCmdKey
        /// also skips index 0.
        /// </summary>
        private void MainTabControl_TabClosing(object sender, TabControlCancelEventArgs e)
        {
            if(e.TabPage.Name == "homeTab")
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The scroller filter is removed first, so it stops receiving messages even when closing
        /// is postponed below.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_scroller != null)
            {
                Application.RemoveMessageFilter(_scroller);
            }

            // A pending update cancels this close; the flag is cleared first so that the close
            // Updater.ApplyPendingUpdate(true) triggers later is not intercepted a second time.
            if (ApplicationUpdatePendingOnClose)
            {
                e.Cancel = true;
                ApplicationUpdatePendingOnClose = false; // we will run it manually
                Updater.ApplyPendingUpdate(true);
            }
            else
            {
                FormClosingStuff(false);
            }
        }
        /// <summary>
        /// Shared shutdown work for both FormClosing and CloseForm; it returns its argument
        /// unchanged so CloseForm can decide whether to relaunch.
        /// </summary>
        private bool FormClosingStuff(bool relaunchApplication)
        {
            //stop files updater service
            if (Common.IsDeployed)
                Updater.Stop(true);

            //try to dispose other resources, if any
            alertTimer?.Dispose();

            // The collected corrupted PDF paths are appended to cfiles.txt, the list Load deletes
            // once it passes 3 MB, and each path is also written to the log.
            if (Common.IsDeployed && corruptedPDFs.Count > 0 && !Generic.PRODUCT_DOCUMENTS.StartsWith(@"\\fileserver.example") && !betaMode)
            {
                Logger.WriteLine(String.Format("Found {0} corrupted files:", corruptedPDFs.Count), true);
                try
                {
                    using (StreamWriter w = File.AppendText(Path.Combine(Generic.PRODUCT_DOCUMENTS, "cfiles.txt")))
                    {
                        foreach (string file in corruptedPDFs)
                        {
                            Logger.WriteLine("   Corrupted file: " + file, true);
                            w.WriteLine(file);
                        }
                    }
                }
                catch { }
            }
            // The logger is closed before the settings write, so nothing after this point is
            // logged.
            Logger.Close();

            //save window position
            if (this.WindowState == FormWindowState.Maximized)
            {
                // Only the maximized flag is stored for a maximized window, keeping the last
                // normal bounds; a minimized window changes neither value.
                Settings.Application.WindowMaximized = true;
            }
            else if (this.WindowState == FormWindowState.Normal)
            {
                Settings.Application.WindowMaximized = false;
                Settings.Application.WindowPosition = this.DesktopBounds;
            }

            Settings.Write();

            return relaunchApplication;
        }

        /// <summary>
        /// Runs the shutdown steps, starts a new instance of the executable when requested, then
        /// exits; the new process starts before this one has finished exiting.
        /// </summary>
        public void CloseForm(bool relaunchApplication)
        {
            if(FormClosingStuff(relaunchApplication))
                Process.Start(Application.ExecutablePath);
            
            Application.Exit();
        }

        #region Splash

        private void form_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // The bitwise & on two bools requires both Control and Shift to be held, so
            // Ctrl+Shift+R is the only combination acted on.
            if (e.Control & e.Shift)
            {
                if (e.KeyCode == Keys.R)
                {
                    //reset configurations
                    if (splashViewer == null)
                    {
                        //reset Settings only
                        this.splash.BackColor = Color.DarkOrange;
                        // Resets Settings only while splashViewer is still null; once Load has
                        // created the worker this branch is not taken.
                        Settings.Reset();
                    }
                }
            }
        }
        /// <summary>
        /// Keyboard shortcuts handled at form level before controls see them; a handled key returns
        /// true so it goes no further.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                //close the selected tab, home excluded
                if (this.mainTabControl.SelectedIndex > 0)
                {
                    // Worked case: with tab 3 selected, Escape removes it and selects tab 2; index
                    // 0, the home tab, is never removed here.
                    int index = this.mainTabControl.SelectedIndex;
                    this.mainTabControl.TabPages.RemoveAt(index);
                    this.mainTabControl.SelectedIndex = index - 1;
                    return true;
                }
            }
            else
            {
                // Ctrl+O opens a selection from disk and Ctrl+F clicks the search tile, each only
                // while the matching tile is visible.
                if (keyData == (Keys.O | Keys.Control) && this.mOptions.Visible)
                {
                    openSelectionFromDisk(this);
                    return true;
                }
                if (keyData == (Keys.F | Keys.Control) && this.mSearch.Visible)
                {
                    this.mSearch.PerformClick();
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Background loop that does no work and only waits for CancelAsync at the end of Load,
        /// keeping the worker busy while startup runs.
        /// </summary>
        private void splashViewer_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!splashViewer.CancellationPending)
            {
            }

            // Marking the result as cancelled tells RunWorkerCompleted the worker ended through
            // cancellation, not through an error.
            e.Cancel = true;
        }
        /// <summary>
        /// Runs on the UI thread after Load cancels the worker: it finishes the visible part of
        /// startup, and several checks can end the application through CloseForm and return early.
        /// </summary>
        private void splashViewer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            TimeSpan splashTimer;
            do
            {
                // Spins until at least three seconds have passed since startTime; if Load took
                // longer, the loop exits after one pass.
                splashTimer = DateTime.Now.Subtract(startTime);
            }
            while (splashTimer.TotalSeconds < 3);

            splash.Close();

            // closeAfterUpdate is set outside this method; when true, the application closes right
            // after the splash without showing the main window.
            if (closeAfterUpdate)
            {
                CloseForm(false);
                return;
            }

            // Window placement priority: an "S" batch option keeps it minimized, then a saved
            // maximized state, then saved bounds that fit fully inside one screen's working area,
            // otherwise the default location at minimum size.
            if (batchUpdates.Contains("S"))
            {
                WindowState = FormWindowState.Minimized;
            }
            else if (Settings.Application.WindowMaximized)
            {
                WindowState = FormWindowState.Maximized;
            }
            else if (Screen.AllScreens.Any(screen => screen.WorkingArea.Contains(Settings.Application.WindowPosition)))
            {
                // Manual start position is needed so DesktopBounds is honoured rather than
                // replaced by the default location.
                StartPosition = FormStartPosition.Manual;
                DesktopBounds = Settings.Application.WindowPosition;
                // Windows keeps the form to its MinimumSize (a first run's saved position is empty); Mono does not.
                Size = new Size(Math.Max(Width, MinimumSize.Width), Math.Max(Height, MinimumSize.Height));
                WindowState = FormWindowState.Normal;
                
            }
            else
            {
                StartPosition = FormStartPosition.WindowsDefaultLocation;
                Size = MinimumSize;
                WindowState = FormWindowState.Normal;
            }

            // Taskbar display is turned on only here, after the window state is final.
            ShowInTaskbar = true;
            Logger.WriteLine("Loading finished", true);

            this.updateTextAndTilesText();

            // Runs after the window is visible, so any dialogs it raises have the main form on
            // screen behind them.
            CheckLastConnection();

            // In headless mode without a logged-in user, the five credential nodes in clients.xml
            // are blanked; if any node is missing, the null reference is caught and only logged,
            // and the file is not saved.
            if (Settings.Application.HeadlessMode && !MySession.Current.User.isLogged)
            {
                XmlDocument client = new XmlDocument();
                try 
                { 
                    string client_file = Path.Combine(Generic.PRODUCT_DOCUMENTS, "clients.xml");
                    client.Load(client_file);

                    client.SelectSingleNode("//headless/server/mail").InnerText = String.Empty;
                    client.SelectSingleNode("//headless/server/id").InnerText = String.Empty;
                    client.SelectSingleNode("//headless/server/vs").InnerText = String.Empty;
                    client.SelectSingleNode("//headless/server/level").InnerText = String.Empty;
                    client.SelectSingleNode("//headless/server/country").InnerText = String.Empty;

                    client.Save(client_file);

                    Logger.WriteLine("Erased clients file", true);
                }
                catch (Exception ex) 
                { 
                    Logger.WriteLine("Erasing clients file: " + ex.Message, true);
                }
            }

            // Warns for ten seconds, outside headless mode, when the machine is in the European
            // Union but the catalog in use is not the European one.
            if (Generic.CountryInfo.isEuropeanUnion && !Generic.CountryInfo.IsEuropeanCatalog(null) && !Settings.Application.HeadlessMode)
            {
                AutoClosingMessageBox.Show(this
                    , LocMain.Catalog_Alert
                    , LocMain.Catalog
                    , 10
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }

            // Beta runs require a user for whom IsFunzionario is true and a valid folder name;
            // either failure closes the application.
            if (MainForm.betaMode)
            {
                if (!MySession.Current.User.IsFunzionario())
                {
                    MessageBox.Show(this, "You're not eligible to use magobeta!", "magobeta", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    CloseForm(false);
                    return;
                }

                try
                {
                    // Worked case: with ProductVersion "7.3.0" the folder must look like
                    // "7.3.0b12", giving betaNumber 12; a folder named "Debug" gives 0, and any
                    // other name, non-number or value of 0 or less closes the application.
                    string folder = new DirectoryInfo(Environment.CurrentDirectory).Name;
                    string prefix = Common.ApplicationInfo.ProductVersion + "b";
                    
                    int ver = 0;
                    if (folder != "Debug")
                    {
                        if (!folder.Contains(prefix))
                            throw new Exception();
                        if (!int.TryParse(folder.Replace(prefix, ""), out ver))
                            throw new Exception();
                        if (ver <= 0)
                            throw new Exception();
                    }
                    MainForm.betaNumber = ver;
                }
                catch
                {
                    MessageBox.Show(this, "magobeta folder isn't valid!", "magobeta", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    CloseForm(false);
                    return;
                }
            }

            // bandCheck is never set to true in the code shown, so any run that is not deployed,
            // not a client and not beta drops into demo mode here.
            if (!bandCheck && !Common.IsDeployed && !Common.IsClient && !betaMode)
            {
                Logger.WriteLine("Bad installation! Revert to demo mode!", true);

                MessageBox.Show("Bad installation! Revert to demo mode!", Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                MainForm.demoMode = true;
            }

            if (Common.IsClient)
            {
                // A client whose documents folder is unreachable keeps running with the
                // server-based tiles hidden; a reachable server without an email for the user ends
                // the application instead.
                if (!Directory.Exists(Generic.PRODUCT_DOCUMENTS))
                {
                    //server doesn't exists
                    this.mCloud.Visible = false;
                    this.mSearch.Visible = false;
                    this.Documentation.Visible = false;
                    this.SelLabel_fc.Visible = false;

                    Logger.WriteLine("Client cannot start: server is not reachable", true);

                    MessageBox.Show(Common.ResX(LocMain.AdvancedFunctions_ServerNotReachable), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (String.IsNullOrEmpty(MySession.Current.User.Email))
                {
                    //server exists but it's not configured correctly

                    Logger.WriteLine("Client cannot start: missing credentials on server side", true);

                    MessageBox.Show("Magellano server:" + System.Environment.NewLine + LocMain.AdvancedFunctions_UserDesc, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CloseForm(false);
                    return;
                }
            }

            // Fires OnSetAlertBoxEvent immediately and then every hour on a thread-pool thread;
            // the timer is disposed in FormClosingStuff.
            this.alertTimer = new System.Threading.Timer(
                OnSetAlertBoxEvent, 
                null, 
                (int)TimeSpan.Zero.TotalMilliseconds, 
                this.alertTimerDuetime);

            //first run
            Common.ApplicationInfo.SetDetails();
            // The history view opens only on the first start after an update, outside headless
            // mode and when the history feature is enabled.
            if (this.justUpdated && !Settings.Application.HeadlessMode && AppFeatures.ShowHistory)
                this.ShowHistory(true);
        }

        /// <summary>
        /// Renders the product name, or "magobeta" in beta runs, as a vertical strip image for
        /// vBanner when the feature is on; otherwise the panel is hidden.
        /// </summary>
        private void setVerticalBanner()
        {
            if (AppFeatures.ShowVerticalBanner)
            {
                // Text is drawn horizontally on a 2048x500 bitmap and rotated 270 degrees, giving
                // a 500x2048 upright strip that is stretched over the panel.
                Bitmap bmp = new Bitmap(2048, 500);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    Rectangle r = new Rectangle(0, 0, bmp.Width, bmp.Height);
                    // The font is sized for ProductName as written, while the text drawn is the
                    // lowercase name or "magobeta", so the drawn width can differ from the width
                    // the font was fitted to.
                    Font f = GetAdjustedFont(g, Common.ApplicationInfo.ProductName, new Font("Tahoma", 270, FontStyle.Bold, GraphicsUnit.Point), bmp.Width, 512, 10, false);
                    TextRenderer.DrawText(g, (betaMode ? "magobeta" : Common.ApplicationInfo.ProductName.ToLower()), f, r, (betaMode ? Color.DarkSeaGreen : Color.LightGray), TextFormatFlags.HorizontalCenter);
                }
                bmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
                vBanner.BackgroundImage = bmp;
                vBanner.BackgroundImageLayout = ImageLayout.Stretch;
                vBanner.Visible = true;
            }
            else
            {
                vBanner.Visible = false;
            }
        }
        #endregion
    }
}
