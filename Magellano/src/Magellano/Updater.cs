/*
 * Downloads and installs new versions of the application, its local SQLite databases and its
 * documentation files for the main form, keeping all of its state in static fields. Run first
 * calls the update server with a pipe-joined, base64-encoded request and reads back a status plus
 * the package, table and list locations. It then starts up to three BackgroundWorkers: one
 * downloads the setup package, one downloads and unzips newer databases, and one fetches the
 * document list, queues outdated files and hands the list to a fourth worker that deletes local
 * orphans. The volatile pending flags link these parts: the UI thread pumps messages with
 * Application.DoEvents until they clear, so documentation starts only after the application and
 * database jobs end. A finished application download ends with msiexec being started and the form
 * closing, either at once or when the form closes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using zentaVio;
using WixToolset.Dtf.WindowsInstaller;
using System.Collections.Generic;
using System.Threading;
using System.Data.SQLite;
using System.Data;
using MetroFramework.Components;
using System.Linq;
using Magellano.Properties;
using valnoLio;
using System.Diagnostics;

#pragma warning disable CS8618
#pragma warning disable CS8602

namespace Magellano
{
    public static class Updater
    {
        #region "PRIVATE MEMBERS"
        /// <summary>
        /// The four workers are created once, and InitWorkers wires them to their handlers; they
        /// are reused on every run, and BackgroundWorker.RunWorkerAsync throws on a worker that is
        /// still busy, so Run refuses to start while IsPending is true.
        /// </summary>
        private static BackgroundWorker applicationWorker = new();
        private static BackgroundWorker databaseWorker = new();
        private static BackgroundWorker documentationWorker = new();
        private static BackgroundWorker orphansCleaner = new();
        /// <summary>
        /// Shared client used by the UI-thread calls and by the database and documentation workers;
        /// Run replaces it with a fresh instance on each call, while ApplicationCheckFor builds a
        /// separate client of its own.
        /// </summary>
        private static WebClient webClient = new WebClient();
        /// <summary>
        /// Relative document folders collected by DocumentationCheckFor and scanned by
        /// OrphanFilesCleaning; OrphanFilesCompleted empties the list again.
        /// </summary>
        private static List<string> docFolders = [];
        /// <summary>
        /// One (remote folder URL, archive name) pair for each database that
        /// IsDataBasesUpdateAvailable found outdated or could not read; DataBasesCheckFor downloads
        /// every pair in turn.
        /// </summary>
        private static List<Tuple<string, string>> dbFiles = [];
        /// <summary>
        /// Guards InitWorkers so each handler is attached only once; attaching it twice would run
        /// the handler twice for each event.
        /// </summary>
        private static bool workersInitialized = false;
        /// <summary>
        /// Holds the five request fields before a server call and the server's reply after it,
        /// because the reply is split on '|' into this same field; after a reply, its length is
        /// whatever the server sent, and later code reads slots 1 to 4 by index.
        /// </summary>
        private static string[] remoteCommand = new string[5];

        /// <summary>
        /// silentUpdater suppresses message boxes; updateOnClose makes ApplicationCompleted flag
        /// MainForm for installation on close instead of launching the setup at once.
        /// </summary>
        private static bool silentUpdater, updateOnClose;
        private static MainForm? form; //The form that started the updater
        /// <summary>
        /// Volatile because worker completion handlers clear these flags while the UI thread spins
        /// in DoEvents loops that read them.
        /// </summary>
        private static volatile bool appPending;
        private static volatile bool dbaPending;
        private static volatile bool docPending;
        private static Queue<string>? downloadUrls; //Queue of document urls
        private static string? tempFolder; //The updating temp root directory.
        private static System.Threading.Timer? timer; //The timer object to keep a scheduled update
        /// <summary>
        /// True only while the scheduler callback is inside Run; Run pumps messages in
        /// WaitForFinish until appPending clears, so ApplicationCompleted still sees true here and
        /// installs at once.
        /// </summary>
        private static bool isScheduled;
        /// <summary>
        /// Set while database files or docTable.edb are being written; Stop waits on it before
        /// cancelling a worker, and MainForm reads it through IsDbLocked.
        /// </summary>
        private static bool waitWhileUpdatingDB;
        private static bool somethingToUpdate;//To notify user if nothing has been updated.
        /// <summary>
        /// msi_path is the fixed setup location under the product documents folder; tmp_msi_path is
        /// a new temp file for each Run, where the download is written before being copied over
        /// msi_path.
        /// </summary>
        private static string? msi_path, tmp_msi_path;//microsoft setup path
        /// <summary>
        /// Filled from the Content-Length response header and used as the denominator of the
        /// application download percentage.
        /// </summary>
        private static long appSize; //Size of update in kb
        /// <summary>
        /// These three percentages start at -1 in Run, meaning no progress yet; UpdateTileText
        /// ignores a job whose percentage is still -1.
        /// </summary>
        private static int appPercentage; //Percentage of app downloaded
        private static int dbaPercentage; //Percentage of databases downloaded
        private static int docPercentage; //Percentage of documents downloaded
        /// <summary>
        /// Bit flags: Run tests each bit with &amp;, so Everything (1|2|4 = 7) selects both the
        /// application and the documentation job.
        /// </summary>
        public enum UpdaterOperations
        {
            None = 0,
            Check = 1,
            Application = 2,
            Documentation = 4,
            Everything = Check | Application | Documentation,
        }
        /// <summary>
        /// Reply of a running copy to WM_UPDATER_REQUEST_STATUS (see MainForm.WndProc).
        /// </summary>
        public enum UpdaterStatus { Inactive = 0 }
        public enum AvailableUpdateStates
        {
            Error = -1,
            No,
            Yes
        }
        /// <summary>
        /// Each code is a distinct bit, so the ErrorCode setter can combine several failures into
        /// one value, for example 0x10 | 0x20 = 0x30.
        /// </summary>
        public enum ErrorCodes
        {
            None = 0x0,
            Running = 0x2,
            UserNotLogged = 0x4,
            ApplicationUpdateError = 0x8,
            ApplicationUpdateAborted = 0x10,
            DocumentationUpdateError = 0x20,
            DocumentationUpdateAborted = 0x40,
            InternetNotAvailable = 0x80,
            DatabaseUpdateError = 0x100,
            DatabaseUpdateAborted = 0x200,
            NoCaller = 0x400,
        }
        /// <summary>
        /// Run assigns this field directly to reset or replace the code; every other path goes
        /// through the ErrorCode setter, which only adds bits.
        /// </summary>
        private static volatile ErrorCodes _errCode;
        public static ErrorCodes ErrorCode
        {
            get => _errCode;
            // The setter ORs in the new value, so bits can only accumulate: after
            // ApplicationUpdateAborted (0x10) and DocumentationUpdateError (0x20) the code reads
            // 0x30, and a later ErrorCode = None leaves it at 0x30.
            private set => _errCode |= value;
        }
        public static WebProxy? Proxy { get; set; }
        /// <summary>
        /// Rebuilds Proxy from the saved proxy settings; callers must invoke it before the next web
        /// call, because each WebClient copies Proxy only when it is created or when a call sets
        /// it.
        /// </summary>
        public static void SetProxy()
        {
            if (Settings.Proxy.Enabled)
            {
                // An enabled proxy without an address also switches the setting off, so it is not
                // rebuilt on the next call.
                if (string.IsNullOrEmpty(Settings.Proxy.Address))
                {
                    Proxy = null;
                    Settings.Proxy.Enabled = false; //Nessuna informazione valida
                    return;
                }
                WebProxy prx = new(Settings.Proxy.Address, Settings.Proxy.Port);
                ICredentials cre;
                // The domain overload of NetworkCredential is used only when a domain is
                // configured.
                if (string.IsNullOrEmpty(Settings.Proxy.Domain))
                    cre = new NetworkCredential(Settings.Proxy.User, Settings.Proxy.Password);
                else
                    cre = new NetworkCredential(Settings.Proxy.User, Settings.Proxy.Password, Settings.Proxy.Domain);
                prx.Credentials = cre;

                Proxy = prx;
            }
            else
                Proxy = null;
        }
        #endregion
        #region "PUBLIC METHODS"

        #region "MAIN FORM USE ONLY"
        /// <summary>
        /// Checks for pending updates.
        /// </summary>
        /// <value>
        /// <c>IsPending</c> gets whether any update is pending.
        /// </value>
        public static bool IsPending => appPending | dbaPending | docPending;
        /// <summary>
        /// Check if the documentation table db is being updated.
        /// </summary>
        /// <value>
        /// <c>IsDbLocked</c> gets the state of docTable.edb locker.
        /// </value>
        public static bool IsDbLocked => waitWhileUpdatingDB;

        /// <summary>
        /// Run an updater.
        /// </summary>
        /// <param name="ownerForm">The application main form.</param>
        /// <param name="operation">The required operation: 1 Check, 2 Application, 4 Documentation.</param>
        public static void Run(MainForm ownerForm, UpdaterOperations operation)
        {
            // Defaults to a silent run that installs at once rather than when the form closes.
            Run(ownerForm, operation, true, false);
        }

        /// <summary>
        /// Run an updater.
        /// </summary>
        /// <param name="ownerForm">The application main form.</param>
        /// <param name="operation">The required operation: 1 Check, 2 Application, 4 Documentation.</param>
        /// <param name="silent">The updater is silent and don't ask to update.</param>
        public static void Run(MainForm ownerForm, UpdaterOperations operation, bool silent)
        {
            // Leaves onClose false, so an application update found here is installed without
            // waiting for the form to close.
            Run(ownerForm, operation, silent, false);
        }

        /// <summary>
        /// Run an updater.
        /// </summary>
        /// <param name="ownerForm">The application main form.</param>
        /// <param name="operation">The required operation: 1 Check, 2 Application, 4 Documentation.</param>
        /// <param name="silent">The updater is silent and don't ask to update.</param>
        /// <param name="onClose">The updater operates at application restart and in a silent manner.</param>
        public static void Run(MainForm ownerForm, UpdaterOperations operation, bool silent, bool onClose)
        {
            // Every call starts from a clean code, including calls that return early below.
            _errCode = ErrorCodes.None;
            if (MainForm.betaMode)
            {
                Logger.WriteLine("No Updates for betas.", true);
                return;
            }

            // The caller form is needed later for dialogs, Invoke and closing; a form stored by an
            // earlier run is accepted when no new one is passed.
            if (form == null && ownerForm == null)
            {
                Logger.WriteLine("Updater: caller form is not defined!", true);
                _errCode = ErrorCodes.NoCaller;
                return;
            }
            // Only one run at a time: a second call while any job is pending just records Running.
            if (IsPending)
            {
                Logger.WriteLine("An Updater is already working.", true);
                _errCode = ErrorCodes.Running;
                return; //Can't run two updates together.
            }
            // If there is no internet connection, disables the updater
            if (!Common.IsInternetAvailable() && !Common.IsClient)
            {
                // Client installs are exempt from this check because ClientUpdater works from a
                // setup file already at msi_path.
                if (!silent)
                    _ = MessageBox.Show(form, Common.ResX(LocMain.noInternetConnection), LocMain.Updater_Title, MessageBoxButtons.OK, MessageBoxIcon.None);
                Logger.WriteLine("Updater cannot connect to Internet", true);
                _errCode = ErrorCodes.InternetNotAvailable;
                return;
            }
            // Only application updates can be deferred to closing, so a plain check or a
            // documentation-only run clears onClose.
            if (operation == UpdaterOperations.Check || operation == UpdaterOperations.Documentation)
                onClose = false;
            //Save global settings
            form = ownerForm;
            silentUpdater = silent;
            updateOnClose = onClose;
            somethingToUpdate = false;
            waitWhileUpdatingDB = false;
            // GetTempFileName creates a new empty file on each call; ApplicationCheckFor later
            // overwrites it with the downloaded setup.
            tmp_msi_path = Path.GetTempFileName();
            msi_path = Path.Combine(Generic.PRODUCT_DOCUMENTS, "setup.msi");
            // Clients never call the server: ClientUpdater compares the version inside the local
            // setup and, if it is newer, launches it.
            if (Common.IsClient)
            {
                Logger.WriteLine("Client is now checking new version", true);
                ClientUpdater();
                return;
            }
            //Check if updater is being used by a Logged Agent
            if (AppFeatures.IsLoginNeeded)
            {
                // After user data has been loaded, a session that is not logged in stops the run
                // with UserNotLogged.
                Common.LoadUserData(true);
                if (!MySession.Current.User.isLogged)
                {
                    _errCode = ErrorCodes.UserNotLogged;
                    return;
                }
            }
            // With documentation disabled, only the application bit counts: Everything (7) becomes
            // Application (2), while Check (1) or Documentation (4) returns without doing
            // anything.
            if (!AppFeatures.ShowDocumentation)
            {
                if ((operation & UpdaterOperations.Application) != UpdaterOperations.Application)
                    return;

                operation = UpdaterOperations.Application;
            }
            InitWorkers();
            // Example: Everything sets both flags, Check sets neither, and the server's reply
            // below can still change both.
            appPending = (operation & UpdaterOperations.Application) == UpdaterOperations.Application;
            docPending = (operation & UpdaterOperations.Documentation) == UpdaterOperations.Documentation;
            // A build that is not deployed never updates the application or the documents; the run
            // goes on as a plain check.
            if (!Common.IsDeployed)
            {
                if (appPending || docPending)
                {
                    Logger.WriteLine("Trying to update a non deployed version.", true);
                    appPending = false;
                    docPending = false;
                }
            }

            //Call home for permissions;
            string cmd;
            // The job name sent to the server is derived from the two flags: app, doc, both, or
            // check when neither is set.
            if (appPending && !docPending)
                cmd = "app";
            else if (!appPending && docPending)
                cmd = "doc";
            else if (appPending && docPending)
                cmd = "both";
            else
                cmd = "check";

            try
            {
                //Build http command string
                BuildRemoteCommand(cmd);
                // A fresh client with the current proxy and a no-cache header, so the server's
                // answer is not taken from an HTTP cache.
                webClient = new WebClient();
                webClient.Proxy = Proxy;
                webClient.Headers.Add(HttpRequestHeader.CacheControl, "no-cache");
                // The request encodes the five fields joined by '|' with this class's
                // base64_encode; the q parameter, a time stamp down to hundredths of a second,
                // makes each URL different.
                Stream s = webClient.OpenRead(Properties.Settings.Default.Magellano_Updater + "foo.asp?ask=" + base64_encode(string.Join("|", remoteCommand)) + "&q=" + DateTime.Now.ToString("HHmmssff"));
                using (StreamReader reader = new StreamReader(s))
                {
                    //After splitting String[] remoteCommand members have the following meaning:
                    //0-> status
                    //1-> xxx_path
                    //2-> xxxtable path
                    //3-> xxxfilter path
                    //4-> version of application xxx_version
                    remoteCommand = base64_decode(reader.ReadToEnd()).Split('|');
                }
                s.Close();
                // The first reply field decides the outcome: busy, stop and skip abort the jobs,
                // run keeps them, force keeps only the application job, and anything else is an
                // error.
                switch (remoteCommand[0])
                {
                    case "busy":
                        //The update server is busy, stop and retry later.
                        Logger.WriteLine("Updater remote response: busy", true);
                        if (!silentUpdater)
                            _ = MessageBox.Show(form, LocMain.Updater_ServerBusy, LocMain.Updater_Title, MessageBoxButtons.OK, MessageBoxIcon.None);
                        _errCode = ErrorCodes.None;
                        appPending = false;
                        docPending = false;
                        return;
                    case "stop":
                        Logger.WriteLine("Updater remote response: stop", true);
                        //The pending updates are aborted
                        appPending = false;
                        docPending = false;
                        // A stop reply aborts the jobs and closes the main form itself.
                        form.Close();
                        return;
                    case "skip":
                        Logger.WriteLine("Updater remote response: skip", true);
                        //The pending updates are aborted silently
                        _errCode = ErrorCodes.None;
                        appPending = false;
                        docPending = false;
                        return;
                    case "run":
                        //Start the updates as planned
                        Logger.WriteLine("Updater remote response: run", true);
                        break;
                    case "force":
                        //Start the updater application update, if any.
                        Logger.WriteLine("Updater remote response: force", true);
                        // force turns on the application job even when only a check was asked for,
                        // and drops documentation.
                        _errCode = ErrorCodes.None;
                        appPending = true;
                        docPending = false;
                        break;
                    default:
                        //Unknown response, the pending updates are aborted
                        Logger.WriteLine("Updater remote response: unknown", true);
                        // An unrecognised status is treated as an application update error, and
                        // nothing is downloaded.
                        _errCode = ErrorCodes.ApplicationUpdateError;
                        appPending = false;
                        docPending = false;
                        return;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Updater remote error: " + ex.Message, true);
                // Any failure in the server call, the decoding or the reading of the reply ends
                // the run with UserNotLogged, and no job is left pending.
                _errCode = ErrorCodes.UserNotLogged;
                appPending = false;
                docPending = false;
                return;
            }
            //If current operation was only simple check, stop here
            if (cmd == "check")
            {
                Logger.WriteLine("Calling home was successful.", true);
                // A check ends here unless the server answered force, which set appPending above,
                // so the run continues into the application update.
                if (remoteCommand[0] != "force")
                    return;
            }
            //Set progress bar to 0
            appPercentage = -1;
            dbaPercentage = -1;
            docPercentage = -1;
            Logger.WriteLine("Updater: silent mode is " + silentUpdater.ToString(), true);
            Logger.WriteLine("Updater: update on close is " + updateOnClose.ToString(), true);

            if (appPending)
            {
                // Compares against the version in reply slot 4; when nothing newer exists, the
                // connection time is saved and the deferred install is cancelled.
                if (IsUpdateAvailable(remoteCommand[4]) == AvailableUpdateStates.Yes)
                    UpdateApplication();
                else //Nothing to do, remember the last check!
                {
                    Settings.Updater.LastConnection = DateTime.Now;
                    Settings.Updater.Write();
                    appPending = false;
                    updateOnClose = false;
                }
            }
            // The database check runs on every run that gets this far, whatever the operation;
            // UpdateDataBases itself waits for the application worker to finish.
            UpdateDataBases(form);
            // UpdateDocumentation blocks until the application and database jobs are done before
            // it starts its own worker.
            if (docPending)
                UpdateDocumentation();

            // WaitForFinish does not wait for documentation; its message pumping lets the
            // completion handlers of the other workers run on this thread.
            WaitForFinish();
            if (!silentUpdater)
            {
                // Silent runs skip both messages; otherwise, with documents pending, the loop
                // below pumps messages until DocumentationCheckFor queues a file or the
                // documentation job ends.
                if (!docPending)
                {
                    Logger.WriteLine("Updater: no docs and no updates available (checking app only)", true);
                    _ = MessageBox.Show(form, LocMain.Updater_NoAvailableUpdates, LocMain.Updater_Title, MessageBoxButtons.OK, MessageBoxIcon.None);
                }
                else
                    do
                    {
                        Application.DoEvents();
                    } while (!somethingToUpdate && docPending);

                // somethingToUpdate is set only by DocumentationCheckFor when it queues at least
                // one file.
                if (!somethingToUpdate)
                {
                    Logger.WriteLine("Updater: no docs and no updates available", true);
                    _ = MessageBox.Show(form, LocMain.Updater_NoAvailableUpdates, LocMain.Updater_Title, MessageBoxButtons.OK, MessageBoxIcon.None);
                }
            }
        }

        /// <summary>
        /// Schedules the updater to be run periodically, according to setting parameters.
        /// </summary>
        /// <param name="ownerForm">The application main form.</param>
        /// <param name="operation">The required operation: 1 Check, 2 Application, 4 Documentation.</param>
        public static void Schedule(MainForm ownerForm, UpdaterOperations operation, int minutesToGo = 0)
        {
            // The delay is the gap between the configured time of day and now, for example 14:00
            // minus 10:30 gives 3h30; Duration turns it into a non-negative due time.
            TimeSpan ts = Settings.Updater.CheckWhen - DateTime.Now.TimeOfDay;
            // A positive minutesToGo replaces the configured time: at 10:00 with 30 minutes, delta
            // is 10:30 and ts is 30 minutes.
            if (minutesToGo > 0)
            {
                DateTime x = DateTime.Now;
                x = x.AddMinutes(minutesToGo);
                TimeSpan delta = x.TimeOfDay;
                ts = delta - DateTime.Now.TimeOfDay;
            }
            // When update checks are disabled, an existing timer is parked with -1, -1, which
            // System.Threading.Timer treats as infinite.
            if (Settings.Updater.CheckUpdates)
            {
                if (timer == null)
                {
                    // The callback runs on a thread-pool thread, so Invoke moves Run onto the
                    // form's thread, where its dialogs, workers and DoEvents loops belong. Only
                    // the first ownerForm and operation are captured; later calls only change the
                    // timing.
                    timer = new System.Threading.Timer((x) =>
                    {
                        ownerForm.Invoke(new MethodInvoker(() =>
                        {
                            Logger.WriteLine("Updater: run update by Scheduler", true);
                            // isScheduled stays true for the whole synchronous Run, which is how
                            // ApplicationCompleted knows it was started by the scheduler.
                            isScheduled = true;
                            Run(ownerForm, operation, true);
                            isScheduled = false;
                        }));
                    }, null, ts.Duration(), TimeSpan.FromDays(1));
                }
                else
                    timer.Change(ts.Duration(), TimeSpan.FromDays(1));
            }
            else
                timer?.Change(-1, -1);
        }

        /// <summary>
        /// Stop and abort running updater.
        /// Doesn't stop the application restart process.
        /// </summary>
        public static void Stop(bool appAbort = true)
        {
            // Clients start no workers, so there is nothing to stop.
            if (Common.IsClient)
                return;

            StopUpdateTileText();
            // appAbort false leaves the application download running; the completion paths call
            // Stop(false) just before launching the setup.
            if (appPending & applicationWorker.IsBusy && appAbort)
            {
                applicationWorker.CancelAsync();
                while (applicationWorker.IsBusy)
                    Application.DoEvents();
            }
            if (dbaPending && databaseWorker.IsBusy)
            {
                // A worker is never cancelled in the middle of a database or docTable.edb copy;
                // the loop pumps messages until the copy clears the lock.
                while (waitWhileUpdatingDB) //Wait while databases are upgraded.
                    Application.DoEvents();
                databaseWorker.CancelAsync();
                while (databaseWorker.IsBusy)
                    Application.DoEvents();
            }
            if (docPending && documentationWorker.IsBusy)
            {
                while (waitWhileUpdatingDB) //Wait while db table is updated.
                    Application.DoEvents();
                documentationWorker.CancelAsync();
                while (documentationWorker.IsBusy)
                    Application.DoEvents();
            }
            if (orphansCleaner.IsBusy)
            {
                orphansCleaner.CancelAsync();
                while (orphansCleaner.IsBusy)
                    Application.DoEvents();
            }

            // The flags are cleared even for workers that were not running, so IsPending is false
            // when this returns.
            appPending = false;
            dbaPending = false;
            docPending = false;
        }

        /// <summary>
        /// Pumps messages at least once and then until the application and database jobs are both
        /// done; documentation is not awaited here.
        /// </summary>
        public static void WaitForFinish()
        {
            do
            {
                Application.DoEvents();
            } while (appPending | dbaPending);
        }
        #endregion

        #region "PRIVATE METHODS"

        #region "WORKERS AND THREADS"
        /// <summary>
        /// Only the first call wires the handlers; later calls do nothing, so calling it from both
        /// Run and UpdateDataBases is harmless.
        /// </summary>
        private static void InitWorkers()
        {
            if (!workersInitialized)
            {
                workersInitialized = true;

                //Applications updater
                applicationWorker.WorkerReportsProgress = true;
                applicationWorker.WorkerSupportsCancellation = true;
                applicationWorker.DoWork += ApplicationCheckFor;
                applicationWorker.ProgressChanged += ApplicationProgress;
                applicationWorker.RunWorkerCompleted += ApplicationCompleted;
                //Databases updater
                databaseWorker.WorkerReportsProgress = true;
                databaseWorker.WorkerSupportsCancellation = true;
                databaseWorker.DoWork += DataBasesCheckFor;
                databaseWorker.ProgressChanged += DataBasesProgress;
                databaseWorker.RunWorkerCompleted += DataBasesCompleted;
                //Documentation updater
                documentationWorker.WorkerReportsProgress = true;  //If true can report progress
                documentationWorker.WorkerSupportsCancellation = true; //If true can cancel
                documentationWorker.DoWork += DocumentationCheckFor;
                documentationWorker.ProgressChanged += DocumentationProgress;
                documentationWorker.RunWorkerCompleted += DocumentationCompleted;
                //Orphan files cleaner
                orphansCleaner.WorkerReportsProgress = false;  //If true can report progress
                orphansCleaner.WorkerSupportsCancellation = true; //If true can cancel
                orphansCleaner.DoWork += OrphanFilesCleaning;
                orphansCleaner.RunWorkerCompleted += OrphanFilesCompleted;
            }
        }
        /// <summary>
        /// Fills the five request slots: the user ID (or "99" in demo mode), the
        /// FingerPrint.Value() result, the OS version string, the requested job and the local
        /// internal version.
        /// </summary>
        private static void BuildRemoteCommand(string what)
        {
            if (MainForm.demoMode)
                remoteCommand[0] = "99";
            else
                remoteCommand[0] = MySession.Current.User.ID.ToString();
            remoteCommand[1] = FingerPrint.Value();
            remoteCommand[2] = Environment.OSVersion.ToString();
            remoteCommand[3] = what; //app, doc, both, check
            remoteCommand[4] = Common.ApplicationInfo.InternalVersion;
        }
        /// <summary>
        /// Passing null to ChangeUpdateTileText asks the form to restore the tile's normal text.
        /// </summary>
        private static void StopUpdateTileText()
        {
            form?.Invoke(new MethodInvoker(() => { form.ChangeUpdateTileText(null); }));
        }
        /// <summary>
        /// The last matching job wins: with the application at 40% and documents at 10%, the tile
        /// shows the documentation text with 10%.
        /// </summary>
        private static void UpdateTileText()
        {
            string newText = LocMain.Updater_Title;
            if (appPending && appPercentage != -1)
                newText = $"{appPercentage}% {LocMain.Updater_UpdateApplication}";
            if (dbaPending && dbaPercentage != -1)
                newText = $"{dbaPercentage}% {LocMain.Updater_UpdateDataBases}";
            if (docPending && docPercentage != -1)
                newText = $"{docPercentage}% {LocMain.Updater_UpdateDocumentation}";

            // Invoke runs the change on the form's thread whichever thread calls this method.
            form?.Invoke(new MethodInvoker(() => { form.ChangeUpdateTileText(newText); }));
        }
        #endregion

        #region "APPLICATION UPDATER"
        /// <summary>
        /// Check if a new version is available
        /// </summary>
        /// <returns>
        /// <c>Yes</c> if a new version is available; <c>No</c> if not; <c>Error</c> if the check failed.
        /// </returns>
        public static AvailableUpdateStates IsUpdateAvailable(string? remote_version = null)
        {
            Version curVer;
            Version avaVer;

            //We can check a new version passing its name or calling home for it.
            if (string.IsNullOrEmpty(remote_version))
            {
                // The server call below overwrites the shared remoteCommand, so a copy is kept and
                // put back if the call fails, leaving Run's slots intact.
                string[] savedCommand = (string[])remoteCommand.Clone();
                try
                {
                    webClient.Proxy = Proxy;
                    BuildRemoteCommand("app");
                    // Once this call succeeds, remoteCommand holds the reply to an app request,
                    // and later readers see that reply.
                    Stream s = webClient.OpenRead(Properties.Settings.Default.Magellano_Updater + "foo.asp?ask=" + base64_encode(string.Join("|", remoteCommand)) + "&r=" + DateTime.Now.Ticks.ToString());
                    using (StreamReader reader = new StreamReader(s))
                    {
                        //After splitting string[] remoteCommand members have the following meaning:
                        //1-> xxx_path
                        //2-> xxxtable path
                        //3-> xxxfilter path
                        //4->version of application xxx_version
                        remoteCommand = base64_decode(reader.ReadToEnd()).Split('|');
                    }
                    s.Close();
                    remote_version = remoteCommand[4];
                }
                catch 
                {
                    remoteCommand = savedCommand;
                    return AvailableUpdateStates.Error;
                }
            }
            //Check versions
            curVer = new Version(Common.ApplicationInfo.InternalVersion);
            avaVer = new Version(remote_version);
            Logger.WriteLine($"Updater: check application version [local {Common.ApplicationInfo.InternalVersion}] [remote {remote_version}]", true);
            if (curVer.CompareTo(avaVer) >= 0)
            {
                // The tile is left alone while documentation is still pending, since that job owns
                // it.
                if (!docPending)
                    StopUpdateTileText();
                return AvailableUpdateStates.No;
            }
            return AvailableUpdateStates.Yes;
        }

        /// <summary>
        /// Starts the application update
        /// </summary>
        private static void UpdateApplication()
        {
            Logger.WriteLine("Updater: start application download.", true);
            // Slot 1 of the server reply is the setup download URL, passed to the worker as its
            // argument.
            applicationWorker.RunWorkerAsync(remoteCommand[1]);
        }
        /// <summary>
        /// Streams the setup in 8 KB chunks into tmp_msi_path while reporting progress, then copies
        /// it over msi_path and keeps the old setup as a .bak file.
        /// </summary>
        private static void ApplicationCheckFor(object? sender, DoWorkEventArgs e)
        {
            Stream s;
            FileStream targetFile;
            int bytesRead = 0;
            long totalBytesRead = 0;
            byte[] buffer = new byte[8192];

            //Apre uno Stream di input
            try
            {
                WebClient webClient = new() { Proxy = Proxy }; //its own: the UI thread goes on with the static one
                s = webClient.OpenRead(e.Argument + "?r=" + DateTime.Now.Ticks.ToString());
                targetFile = new FileStream(tmp_msi_path, FileMode.Create);
                // The size is read after OpenRead, because the response headers exist only once
                // the request has been sent.
                appSize = Convert.ToInt64(webClient.ResponseHeaders["Content-Length"]);
                Logger.WriteLine("Updater: size of new updater -> " + appSize.ToString(), true);

                int lastReportedProgress = -1;
                int percentComplete = 0;
                do
                {
                    Application.DoEvents();
                    bytesRead = s.Read(buffer, 0, 8192);
                    // Cancellation is checked after every read; the partial temp file is closed
                    // and deleted before the worker reports itself cancelled.
                    if (applicationWorker.CancellationPending)
                    {
                        try
                        {
                            s.Close();
                            targetFile.Close();
                            File.Delete(tmp_msi_path);
                        }
                        catch { }
                        e.Cancel = true;
                        return;
                    }
                    if (bytesRead == 0) break;

                    targetFile.Write(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;

                    // Example: 4,096,000 of 8,192,000 bytes gives 50; progress is reported only
                    // when the rounded percent rises, so there are at most about one hundred
                    // reports.
                    percentComplete = (int)Math.Round(((double)totalBytesRead * 100.0) / appSize);
                    if (percentComplete > lastReportedProgress)
                    {
                        lastReportedProgress = percentComplete;
                        applicationWorker.ReportProgress(lastReportedProgress);
                    }
                } while (true);
                s.Close();
                targetFile.Close();

                //copy file over to local
                if (File.Exists(msi_path))
                    File.Copy(msi_path, Path.ChangeExtension(msi_path, ".bak"), true);
                // The download goes to a temp file first, so msi_path is replaced only by a
                // complete file; the earlier setup survives as .bak.
                File.Copy(tmp_msi_path, msi_path, true);
                File.Delete(tmp_msi_path);
                Logger.WriteLine("Updater: new setup copied to destination folder.", true);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Updater: error while downloading setup -> " + ex.Message, true);
                // Download failures are reported as a cancellation, so ApplicationCompleted logs
                // them as aborted rather than as errors.
                e.Cancel = true;
            }
        }
        private static void ApplicationProgress(object? sender, ProgressChangedEventArgs e)
        {
            appPercentage = e.ProgressPercentage;
            UpdateTileText();
        }
        /// <summary>
        /// After a successful download one of four paths runs: batch restart with options, deferred
        /// install on close, immediate install for scheduled runs, or immediate install after
        /// notifying the user.
        /// </summary>
        private static void ApplicationCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            if (!docPending) StopUpdateTileText();
            if (e.Cancelled)
            {
                Logger.WriteLine("Updater: the application download has been cancelled", true);
                // Cancelled and failed downloads add their bit to ErrorCode and clear appPending,
                // releasing WaitForFinish.
                ErrorCode = ErrorCodes.ApplicationUpdateAborted;
                appPending = false;
                return;
            }
            if (e.Error != null)
            {
                Logger.WriteLine("Updater: application download error. " + e.Error.Message, true);
                if (!silentUpdater)
                    _ = MessageBox.Show(form, string.Format(Common.ResX(LocMain.Updater_InstallError), e.Error.Message), LocMain.Updater_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ErrorCode = ErrorCodes.ApplicationUpdateError;
                appPending = false;
                return;
            }
            //This section handle updating databases right after Magellano is restarted.
            if (!string.IsNullOrEmpty(MainForm.batchUpdates))
            {
                // The options passed to the restarted application start with /U: followed by D if
                // documents are pending, S if silent, and C if batchUpdates contains C: for
                // example "/U:DSC".
                string props = "/U:";
                if (docPending)
                    props += "D";
                if (silentUpdater)
                    props += "S";
                if (MainForm.batchUpdates.Contains("C"))
                    props += "C";

                // The other workers are cancelled and the log is flushed before msiexec starts and
                // the form closes.
                Stop(false);
                Logger.Close();
                startMsiSetup(new string[] { props });
            }
            //This section handle updating on application restart
            else if (updateOnClose)
            {
                // In headless mode nothing is flagged; updateOnClose is cleared either way, so the
                // next completion does not defer again.
                if (!Settings.Application.HeadlessMode)
                    MainForm.ApplicationUpdatePendingOnClose = true;
                updateOnClose = false;
            }
            //This section handle updating on scheduled mode
            else if (isScheduled)
            {
                Stop(false);
                Logger.Close();
                startMsiSetup();
            }
            //This section handle updating on automatic update client
            else
                form.Invoke(new MethodInvoker(() =>
                {
                    // The message box is informational only: the installation continues whatever
                    // the user clicks.
                    if (!silentUpdater)
                        _ = MessageBox.Show(form, LocMain.Updater_InstallUpdate, LocMain.Updater_Title, MessageBoxButtons.OK, MessageBoxIcon.Question);
                    Logger.WriteLine("Updater: if any, other instances will be closed.", true);
                    // WM_CLOSE is sent through form.SendMessage before the setup starts, as the
                    // log line above describes.
                    form.SendMessage(MainForm.WM_CLOSE);
                    Logger.WriteLine("Updater: restart the application to install the new version.", true);
                    Logger.NewLine();

                    Stop(false);
                    Logger.Close();
                    startMsiSetup();
                }));
            // appPending is cleared last, so WaitForFinish in Run returns only after the chosen
            // branch has run.
            appPending = false;
        }
        /// <summary>
        /// Needs a setup already at msi_path and a form stored by an earlier Run; onClose
        /// relaunches with "/U:SC".
        /// </summary>
        public static void ApplyPendingUpdate(bool onClose = false)
        {
            if (!File.Exists(msi_path) || form == null)
            {
                Logger.WriteLine("Updater (ApplyPendingUpdate): you must peform a Run before!", true);
                return;
            }
            Settings.Updater.LastConnection = DateTime.Now;
            Settings.Updater.UpdateAttempts++;
            Settings.Updater.Write();

            Logger.WriteLine("Updater: if any, other instances will be closed.", true);
            form.SendMessage(MainForm.WM_CLOSE);
            Logger.WriteLine("Updater: restart the application to install the new version.", true);
            Logger.NewLine();
            //Stop all pending updates
            Stop(false);
            Logger.Close(); //Forzo la scrittura dei dati sul log.
            startMsiSetup(onClose ? new string[] { "/U:SC" } : null);
        }
        /// <summary>
        /// Reads ProductVersion from the Property table of the local setup through the WiX DTF
        /// Database class, then compares it without calling the server, because IsUpdateAvailable
        /// receives the version directly.
        /// </summary>
        private static void ClientUpdater()
        {
            if (!File.Exists(msi_path))
            {
                Logger.WriteLine("Updater (client): setup is missing.", true);
                return;
            }
            string? newver;
            try
            {
                using var database = new Database(msi_path);
                // A setup without that property yields null, which IsUpdateAvailable treats like a
                // missing version and asks the server.
                newver = database.ExecuteScalar("SELECT `Value` FROM `Property` WHERE `Property` = '{0}'", "ProductVersion") as string;
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Updater (client): error retrieving setup version -> " + ex.Message, true);
                return;
            }
            if (IsUpdateAvailable(newver) != AvailableUpdateStates.Yes)
                return;
            // Clients are always shown this message before installing, whether or not the run was
            // silent.
            _ = MessageBox.Show(form, LocMain.Updater_InstallUpdate, LocMain.Updater_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            Logger.WriteLine("Updater (client): starting the updater.", true);
            startMsiSetup();
        }
        /// <summary>
        /// Saves the attempt and the current version, then starts msiexec and closes the form; the
        /// installer process is not awaited.
        /// </summary>
        private static void startMsiSetup(string[]? properties = null) //Ask for and install updates.
        {
            Settings.Updater.LastConnection = DateTime.Now;
            Settings.Updater.UpdateAttempts++;
            Settings.Application.PreviousVersion = Common.ApplicationInfo.InternalVersion;
            Settings.Write();

            Process p = new();
            p.StartInfo.FileName = "msiexec.exe";
            p.StartInfo.Arguments = "/i \"" + msi_path + "\" /passive /l*v \"" + Path.Combine(Logger.GetLogFolder(), "updater.log") + "\" STARTAPP=1 OPTARGS=\"/J";
            if (properties != null && properties.Length > 0)
                p.StartInfo.Arguments += " " + string.Join(" ", properties);
            p.StartInfo.Arguments += "\"";
            if (Common.IsClient)
                p.StartInfo.Arguments += " CLIENTPATH=\"" + Generic.PRODUCT_DOCUMENTS + "\"";

            p.Start();
            form.Close();
        }
        #endregion

        #region "DATABASES UPDATER"
        /// <summary>
        /// Returns true only when the application itself is current and at least one database in
        /// the server manifest is newer locally missing or unreadable; the list of those databases
        /// is left in dbFiles.
        /// </summary>
        public static bool IsDataBasesUpdateAvailable()
        {
            JObject jdbs = null;

            //Databases are updated only in deployed version
            if (!Common.IsDeployed || Common.IsClient || MainForm.demoMode || MainForm.betaMode)
                return false;
            //But at first check if app is updated...
            if (IsUpdateAvailable() != AvailableUpdateStates.No)
                return false; //If the application needs to be updated first.

            // Any answer other than No, including a failed check, postpones database updates until
            // the application is current.
            try
            {
                webClient.Proxy = Proxy;
                // The manifest is JSON with a folder URL and a databases array whose entries each
                // have a name and a version.
                Stream s = webClient.OpenRead(Properties.Settings.Default.Magellano_Updater + "dbVersions.json?r=" + DateTime.Now.Ticks.ToString());
                using (StreamReader reader = new StreamReader(s))
                {
                    jdbs = JObject.Parse(reader.ReadToEnd());
                }
                s.Close();
                // dbFiles is rebuilt on every check, so stale entries from an earlier run are not
                // downloaded.
                dbFiles.Clear();

                Version? curver, remver;
                string dbFolder = Common.GetDataBasePath();
                string url = jdbs["folder"].ToString();
                foreach (JObject o in jdbs["databases"])
                {
                    // Despite the names, curver holds the manifest version and remver the value
                    // read from the local dbVersion table; a database is queued when the manifest
                    // is newer, for example 1.4 against 1.3.
                    curver = new Version(o["version"].ToString());
                    // The local file is the manifest name with its extension replaced by .edb.
                    string localPath = Path.Combine(dbFolder, Path.ChangeExtension(o["name"].ToString(), ".edb"));
                    try
                    {
                        using (var connection = new SQLiteConnection())
                        {
                            // The password comes from the second dot-separated part of the
                            // manifest name, parsed as a number and formatted by Generic.Fmt_3d; a
                            // name without such a part throws and falls into the catch below.
                            connection.ConnectionString = $"Data Source = {localPath}; Password = {Generic.Fmt_3d(double.Parse(o["name"].ToString().Split('.')[1]))}";
                            connection.Open();
                            using (var command = new SQLiteCommand("SELECT current FROM dbVersion;", connection))
                            {
                                remver = new Version(command.ExecuteScalar().ToString());
                                if (curver.CompareTo(remver) > 0)
                                {
                                    dbFiles.Add(new Tuple<string, string>(url, o["name"].ToString()));
                                    Logger.WriteLine($"Updater: local database {o["name"]} is {remver} remote is {curver}", true);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure to open or read the local database queues it for download,
                        // so a missing file is fetched as well.
                        dbFiles.Add(new Tuple<string, string>(url, o["name"].ToString()));
                        Logger.WriteLine("Updater: error checking database " + o["name"].ToString() + " " + ex.Message, true);
                    }
                }
            }
            catch
            {
                // A manifest that cannot be downloaded or parsed means no database update.
                return false;
			}
            return dbFiles.Count() > 0;

        }
        /// <summary>
        /// Can be called on its own or from Run; it needs a known form because the completion
        /// handler may close it or show a dialog.
        /// </summary>
        public static void UpdateDataBases(MainForm ownerForm)
        {
            //Databases are updated only in deployed version
            if (!Common.IsDeployed || Common.IsClient || MainForm.demoMode || MainForm.betaMode)
                return;
            //Can't run without a known owner
            if (form == null && ownerForm == null)
                return;
            if (form == null)
                form = ownerForm;

            if (!IsDataBasesUpdateAvailable())
            {
                Logger.WriteLine("Updater: no databases updates are available.", true);
                return;
            }

            //Wait for app update if any
            while (appPending)
                Application.DoEvents();

            // The temp folder is shared with the documentation job; an existing folder is reused,
            // and otherwise a random name is created under the system temp path.
            if (string.IsNullOrEmpty(tempFolder))
                tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);

            InitWorkers();

            // The open-tabs flag travels through e.Argument and e.Result to DataBasesCompleted,
            // where it decides whether the application restarts.
            bool isFilteredOpened = form.AreThereOpenedTabs();

            Logger.WriteLine("Updater: start databases download.", true);
            // dbaPending is set before the worker starts, so WaitForFinish and UpdateDocumentation
            // cannot miss the job.
            dbaPending = true;
            databaseWorker.RunWorkerAsync(isFilteredOpened);
        }
        /// <summary>
        /// Downloads each queued archive into the temp folder and extracts it there; the .edb files
        /// are copied into place later by DataBasesCompleted on the UI thread.
        /// </summary>
        private static void DataBasesCheckFor(object? sender, DoWorkEventArgs e)
        {
            try
            {
                Uri uri;
                string localDiskFile;
                foreach (var item in dbFiles)
                {
                    // Relative Uri resolution keeps the last folder segment only when the base
                    // ends with '/'; otherwise that segment is replaced by the archive name.
                    uri = new Uri(new Uri(item.Item1), item.Item2);
                    localDiskFile = Path.Combine(tempFolder, item.Item2);
                    webClient.DownloadFile(uri, localDiskFile);
                    Logger.WriteLine("Updater: downloaded database " + item.Item2, true);
                    Thread.Sleep(1000);
                    // ExtractToDirectory throws if an extracted file already exists in the temp
                    // folder, and that ends the job as cancelled through the catch below.
                    System.IO.Compression.ZipFile.ExtractToDirectory(localDiskFile, tempFolder);
                    Logger.WriteLine("Updater: unzipped database " + item.Item2, true);

                    // Cancellation is checked only between archives, so the current download and
                    // extraction always finish first.
                    if (databaseWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Updater: database error. " + ex.Message, true);
                e.Cancel = true;
                return;
            }
            // No result is computed here; the open-tabs flag from e.Argument is only passed
            // through to the completion handler.
            e.Result = e.Argument;
        }
        private static void DataBasesProgress(object? sender, ProgressChangedEventArgs e)
        {
            dbaPercentage = e.ProgressPercentage;
            UpdateTileText();
        }
        /// <summary>
        /// Copies every extracted .edb file over the local databases (and in headless mode to the
        /// shared DBdata folder), deletes the temp folder, then either restarts or offers a
        /// restart.
        /// </summary>
        private static void DataBasesCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                Logger.WriteLine("Updater: databases download aborted by user.", true);
                ErrorCode = ErrorCodes.DatabaseUpdateAborted;
                dbaPending = false;
                return;
            }
            if (e.Error != null)
            {
                Logger.WriteLine("Updater: databases download error. " + e.Error.Message, true);
                ErrorCode = ErrorCodes.DatabaseUpdateError;
                dbaPending = false;
                return;
            }
            try
            {
                string dbFolder = Common.GetDataBasePath();
                string sharedFolder = Path.Combine(Settings.Application.DocumentationPath, "DBdata");

                // The lock spans every copy, so Stop and MainForm.IsDbLocked see the databases as
                // busy until the last file is written.
                waitWhileUpdatingDB = true;
                foreach (var databaseFile in Directory.GetFiles(tempFolder, "*.edb"))
                {
                    File.Copy(databaseFile, Path.Combine(dbFolder, Path.GetFileName(databaseFile)), true);
                    Logger.WriteLine("Updater: copied database " + Path.GetFileName(databaseFile), true);

                    // A failed copy to the shared folder is only logged; the local copy has
                    // already succeeded.
                    if (Settings.Application.HeadlessMode)
                    {
                        try
                        {
                            File.Copy(databaseFile, Path.Combine(sharedFolder, Path.GetFileName(databaseFile)), true);
                            Logger.WriteLine("Updater: server deployed database " + Path.GetFileName(databaseFile) + " to shared folder also", true);
                        }
                        catch (System.Exception ex) 
                        {
                            Logger.WriteLine("Updater: server deploying error. " + ex.Message, true);
                        }
                    }
                }
                waitWhileUpdatingDB = false;
            }
            catch (System.Exception ex)
            {
                Logger.WriteLine("Updater: database copying error. " + ex.Message, true);
                waitWhileUpdatingDB = false;
                dbaPending = false;
                return;
            }

            try
            {
                // tempFolder is reset to null, so UpdateDocumentation, which waits for dbaPending
                // to clear below, creates a fresh folder.
                Directory.Delete(tempFolder, true);
                tempFolder = null;
            }
            catch
            {
                Logger.WriteLine("Updater: error removing temp folder.", true);
            }

            // ApplicationInfo.SetDetails is called again once the new databases are in place.
            Common.ApplicationInfo.SetDetails();
            ErrorCode = ErrorCodes.None;
            dbaPending = false;

            //IF any filtered product is opened, don't reload catalog
            if ((bool)e.Result)
            {
                // Silent and headless runs restart at once; otherwise the user chooses, and
                // answering No keeps the current session.
                if (silentUpdater || Settings.Application.HeadlessMode)
                {
                    Stop(false);
                    Logger.Close();
                    form.CloseForm(true);
                }
                else
                    if (MessageBox.Show(form, Common.ResX(LocMain.Updater_InstallDatabases), LocMain.Updater_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Stop(false);
                    Logger.Close();
                    form.CloseForm(true);
                }
            }
        }
        #endregion

        #region "DOCUMENTATION UPDATER"
        /// <summary>
        /// Runs on the UI thread: it waits for the other jobs, prepares the temp folder, deletes
        /// files listed as corrupted, then starts the documentation worker.
        /// </summary>
        private static void UpdateDocumentation()
        {
            //Wait for other updates.
            while (appPending | dbaPending)
                Application.DoEvents();

            // If Stop or a failure cleared every pending flag during the wait, documentation is
            // not started.
            if (!IsPending)
                return; //Throw away if pending updates are aborted.

            if (string.IsNullOrEmpty(tempFolder))
                tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);

            //We check if there are some files missing from previous update and we delete them.
            string corruptedFiles = Path.Combine(Generic.PRODUCT_DOCUMENTS, "cfiles.txt");
            // Entries from cfiles.txt are merged into MainForm.corruptedPDFs without duplicates; a
            // file that cannot be read is ignored.
            if (File.Exists(corruptedFiles))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(corruptedFiles))
                    {
                        String line = "";
                        while (sr.Peek() >= 0)
                        {
                            line = sr.ReadLine();
                            if (!MainForm.corruptedPDFs.Contains(line))
                                MainForm.corruptedPDFs.Add(line);
                        }
                    }
                }
                catch { }
            }
            if (MainForm.corruptedPDFs.Count > 0)
            {
                Logger.WriteLine("Updater: found corrupted files. Start cleaning:", true);
                try
                {
                    // The list is deduplicated before deleting, since entries may also have been
                    // added outside this method.
                    MainForm.corruptedPDFs = MainForm.corruptedPDFs.Distinct().ToList();
                    foreach (string filename in MainForm.corruptedPDFs)
                    {
                        try
                        {
                            File.Delete(filename);
                            Logger.WriteLine($"  Deleted {filename}", true);
                        }
                        catch
                        {
                            Logger.WriteLine($"  Not deleted {filename}", true);
                        }
                    }
                    // cfiles.txt is removed after the loop; single files that could not be deleted
                    // were only logged.
                    File.Delete(corruptedFiles);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine("Updater: error deleting corrupted files. " + ex.Message, true);
                }
                // The list is emptied whether or not the deletes succeeded.
                MainForm.corruptedPDFs.Clear();
            }

            Logger.WriteLine("Updater: start documentation check.", true);
            documentationWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Worker body: refreshes docTable.edb from slot 2, reads the XML file list from slot 3,
        /// totals sizes per type, queues outdated files for download, starts orphan cleaning, then
        /// downloads the queue while reporting progress.
        /// </summary>
        private static void DocumentationCheckFor(object? sender, DoWorkEventArgs e)
        {
            string baseUri, filePath;
            DataSet magiSet = new();
            // Despite its name, foldersEmpty is true when docFolders already holds folders; only
            // when the list is empty are folders collected and orphan cleaning started.
            bool foldersEmpty = docFolders.Count > 0;
            //SUMMARY folder counts
            long sizeSHEETS = 0;
            long sizeACCSS = 0;
            long sizeBOOKS = 0;
            long sizeDWG = 0;
            long sizeBIM = 0;

            try
            {
                // The lock covers only the docTable.edb download and copy, and it is released
                // before the file list is read.
                waitWhileUpdatingDB = true;
                //Save remote database
                Logger.Write("Updater: saving the remote documentation table... ", true);
                // A failed table download is logged after the "saving" text on the same log line,
                // and the job continues.
                try
                {
                    webClient.DownloadFile(remoteCommand[2], Path.Combine(tempFolder, "docTable.edb"));
                    File.Copy(Path.Combine(tempFolder, "docTable.edb"), Path.Combine(Generic.PRODUCT_DOCUMENTS, "docTable.edb"), true);
                    File.Delete(Path.Combine(tempFolder, "docTable.edb"));
                    Logger.WriteLine("OK", false);
                }
                catch (Exception ex) 
                {
                    Logger.WriteLine(ex.Message, false);
                }
                waitWhileUpdatingDB = false;
                if (documentationWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                //Documentation is checked by xml file on server
                Logger.WriteLine("Updater: reading remote documentation list.", true);
                // Setting XmlResolver to null stops the reader from resolving external resources
                // referenced in the XML.
                using (MemoryStream memoryStream = new(webClient.DownloadData(remoteCommand[3])))
                {
                    System.Xml.XmlTextReader reader = new(memoryStream);
                    reader.XmlResolver = null;
                    magiSet.ReadXml(reader);
                }
                //now read baseurl
                baseUri = magiSet.Tables["Documents"].Rows[0]["BaseUrl"].ToString();
                if (!baseUri.EndsWith("/"))
                    baseUri += "/";
                // The web path setting is written only when the server's base URL has changed.
                if (Settings.Application.DocumentationWebPath != baseUri)
                {
                    Settings.Application.DocumentationWebPath = baseUri;
                    Settings.Application.Write();
                }

                /* The queue will contain all the urls for plant datafiles  
                   that require an update */
                downloadUrls = new Queue<string>();
                foreach (DataRow row in magiSet.Tables["File"].Rows)
                {
                    filePath = row["Path"].ToString();

                    // Sizes are totalled for every row, before the demo and type filters below; a
                    // row whose Type is outside 1 to 5 is not counted.
                    switch ((string)row["Type"])
                    {
                        case "1":
                            sizeSHEETS += long.Parse((string)row["Size"]);
                            break;
                        case "2":
                            sizeACCSS += long.Parse((string)row["Size"]);
                            break;
                        case "3":
                            sizeBOOKS += long.Parse((string)row["Size"]);
                            break;
                        case "4":
                            sizeDWG += long.Parse((string)row["Size"]);
                            break;
                        case "5":
                            sizeBIM += long.Parse((string)row["Size"]);
                            break;
                    }
                    //If demoMode check for SHEET scheda files only
                    if (MainForm.demoMode && (string)row["Type"] != "1")
                        continue;

                    //only the allowed types can get updated, the other ones are just counted
                    if (!Settings.Updater.UpdateSHEETS && (string)row["Type"] == "1")
                        continue;
                    // Each of the five update switches removes its type from the download queue
                    // but not from the size totals above.
                    if (!Settings.Updater.UpdateACCEX && (string)row["Type"] == "2")
                        continue;
                    if (!Settings.Updater.UpdateBIM && (string)row["Type"] == "5")
                        continue;
                    if (!Settings.Updater.UpdateBOOK && (string)row["Type"] == "3")
                        continue;
                    if (!Settings.Updater.UpdateDWG && (string)row["Type"] == "4")
                        continue;

                    //Remote and local document folders are the same.
                    if (long.Parse((string)row["Modified"]) > GetFileLastWrite(filePath))
                        downloadUrls.Enqueue(new Uri(new Uri(baseUri), filePath).ToString());

                    // Only rows that passed the filters add their folder, so orphan cleaning scans
                    // just the folders of downloadable types.
                    if (!foldersEmpty)
                    {
                        //To use later to see if something must be erased.
                        string fld = Path.GetDirectoryName(filePath);
                        if (!string.IsNullOrEmpty(fld) && !docFolders.Contains(fld))
                            docFolders.Add(fld);
                    }
                }

                //remember counters
                Settings.Updater.SizeACCEX = sizeACCSS;
                Settings.Updater.SizeBIM = sizeBIM;
                Settings.Updater.SizeBOOK = sizeBOOKS;
                Settings.Updater.SizeDWG = sizeDWG;
                Settings.Updater.SizeSHEETS = sizeSHEETS;
                Settings.Updater.Write(); //Salvo i dati sulla cache su file.

                if (documentationWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // The cleaner receives the whole DataSet and runs alongside the downloads below.
                if (!foldersEmpty)
                {
                    Logger.WriteLine("Updater: start to clean orphans.", true);
                    orphansCleaner.RunWorkerAsync(magiSet);
                }

                // The flag is only ever switched on here; Run's message loop reads it to decide on
                // the nothing-to-update message.
                if (!somethingToUpdate)
                    somethingToUpdate = downloadUrls.Count > 0;

                Application.DoEvents();

                // With count 0 no file is downloaded and no progress is reported.
                int count = downloadUrls.Count, lastReportedProgress = 0, status;
                float stepProgress = 100.0f / count;
                Logger.WriteLine("Updater: " + downloadUrls.Count.ToString() + " files to be downloaded.", true);
                while (downloadUrls.Count > 0)
                {
                    // DownloadFiles logs and swallows its own errors, so one failed file does not
                    // stop the queue.
                    DownloadFiles(downloadUrls.Dequeue());
                    // Example with four files: step is 25, and after the second file with
                    // docPercentage at 25, status is 25×25/100 + 2×25 = 56.25, rounded to 56; it
                    // is capped at 100.
                    status = (int)Math.Round(((double)(docPercentage * stepProgress / 100.0f) + (count - downloadUrls.Count) * stepProgress));
                    if (status > 100) status = 100;
                    documentationWorker.ReportProgress(status);
                    if (documentationWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Updater: documentation error. " + ex.Message, true);
                e.Cancel = true;
            }
        }
        private static void DocumentationProgress(object? sender, ProgressChangedEventArgs e)
        {
            docPercentage = e.ProgressPercentage;
            UpdateTileText();
        }
        /// <summary>
        /// Runs on the UI thread after the worker ends: it clears the tile unless the application
        /// job is pending, records aborts and errors, deletes the temp folder and may close the
        /// form in batch mode.
        /// </summary>
        private static void DocumentationCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            if (!appPending) StopUpdateTileText();
            if (e.Cancelled)
            {
                Logger.WriteLine("Updater: documentation download aborted by user.", true);
                ErrorCode = ErrorCodes.DocumentationUpdateAborted;
                docPending = false;
                return;
            }
            if (e.Error != null)
            {
                Logger.WriteLine("Updater: documentation installation error. " + e.Error.Message, true);
                if (!silentUpdater)
                    _ = MessageBox.Show(form, String.Format(Common.ResX(LocMain.Updater_InstallError), e.Error.Message), LocMain.Updater_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ErrorCode = ErrorCodes.DocumentationUpdateError;
                docPending = false;
                return;
            }
            //Azzero la cartella temporanea
            try
            {
                // The temp folder goes away with its per-folder download copies; tempFolder is
                // reset so the next job creates a new one.
                Directory.Delete(tempFolder, true);
                tempFolder = null;
            }
            catch
            {
                Logger.WriteLine("Updater: error removing temp folder.", true);
            }

            // Through the OR setter this adds no bit and leaves earlier failures recorded.
            ErrorCode = ErrorCodes.None;
            docPending = false;
            //Se sono in modo bath/headless automatico mi chiudo
            if (MainForm.batchUpdates.Contains("C"))
            {
                // In batch mode with C, the application closes once the documents are done.
                Stop(false);
                Logger.Close();
                form.Close();
            }
        }
        /// <summary>
        /// Lists every file in each collected folder under the product documents, treats as an
        /// orphan any file whose name ends no Path in the list, and deletes those files after the
        /// scan.
        /// </summary>
        private static void OrphanFilesCleaning(object? sender, DoWorkEventArgs e)
        {
            List<string> orphans = [];
            try
            {
                DataSet documentList = (DataSet)e.Argument;
                string fileName;
                foreach (string sourcePath in docFolders)
                {
                    foreach (var row in Directory.GetFiles(Path.Combine(Generic.PRODUCT_DOCUMENTS, sourcePath)))
                    {
                        if (orphansCleaner.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        try
                        {
                            // The name is escaped for a DataTable LIKE filter: quotes are doubled
                            // and [, ], * and % are wrapped in brackets. Brackets go through
                            // ~lb~/~rb~ first so the ] of "[[]" is not escaped again: "a[1].pdf"
                            // becomes "a[[]1[]].pdf". The match is on the end of the path only.
                            fileName = Path.GetFileName(row).Replace("'", "''").Replace("[", "~lb~").Replace("]", "~rb~");
                            fileName = fileName.Replace("~lb~", "[[]").Replace("~rb~", "[]]").Replace("*", "[*]").Replace("%", "[%]");
                            //check if file is to be deleted
                            if (documentList.Tables["File"].Select("Path LIKE '%" + fileName + "'").Length == 0 && !orphans.Contains(row))
                                orphans.Add(row);
                        }
                        catch (System.Exception ex)
                        {
                            Logger.WriteLine("Updater: cleaning up document -> error " + ex.Message, true);
                        }
                    }
                }
                //finally if any, deletes appropriate files
                foreach (var row in orphans)
                {
                    // Deleting starts only after the whole scan, and cancellation is still checked
                    // before each file.
                    if (orphansCleaner.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    try
                    {
                        Logger.WriteLine($"Updater: cleaning up document {row}", true);
                        File.Delete(row);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.WriteLine("Updater: cleaning up document -> error " + ex.Message, true);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLine("Updater: error cleaning orphans -> " + ex.Message, true);
            }
        }
        /// <summary>
        /// Emptying docFolders lets the next documentation pass collect folders and start cleaning
        /// again.
        /// </summary>
        private static void OrphanFilesCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            Logger.WriteLine("Updater: finished to clean orphans.", true);
            docFolders.Clear();
        }
        private static void cancelDoc_Click(object? sender, EventArgs e)
        {
            documentationWorker.CancelAsync();
        }
        /// <summary>
        /// The target folder is only the URL's last folder segment: a file under .../A/B/c.pdf
        /// lands in PRODUCT_DOCUMENTS\B\c.pdf. It is downloaded into the matching temp subfolder
        /// first and then copied over the local file.
        /// </summary>
        private static void DownloadFiles(string url)
        {
            string fil = Path.GetFileName(url);
            string fld = Path.GetFileName(Path.GetDirectoryName(url));
            string dest = Path.Combine(Generic.PRODUCT_DOCUMENTS, fld);
            string temp = Path.Combine(tempFolder, fld);

            try
            {
                if (!Directory.Exists(dest)) Directory.CreateDirectory(dest);
                if (!Directory.Exists(temp)) Directory.CreateDirectory(temp);

                webClient.DownloadFile(url + "?r=" + DateTime.Now.Ticks.ToString(), Path.Combine(temp, fil));
                //Copio il file scaricato nella cartella specifica
                File.Copy(Path.Combine(temp, fil), Path.Combine(dest, fil), true);
                //Cancello il file temporaneo.
                File.Delete(Path.Combine(temp, fil));
            }
            catch (IOException ex)
            {
                // IOException covers copy and delete failures; WebClient download failures raise
                // WebException and reach the general handler.
                Logger.WriteLine($"Updater: error updating downloaded document {fld}\\{fil}. {ex.Message}", true);
            }
            catch (Exception ex)
            {
                Logger.WriteLine($"Updater: error downloading document {fld}\\{fil}. {ex.Message}", true);
            }
        }
        #endregion
        #region "MAIN FORM USE ONLY"
        /// <summary>
        /// Download a remote file to the local machine using custom settings form Settings
        /// </summary>
        /// <param name="url">Absolute path to the remote file to be downloaded.</param>
        /// <param name="forceExtension">Replace the extension of source file, with the given value.</param>
        public static string? DownloadFile(string url, string? forceExtension = null)
        {
            // The file is saved in the system temp folder under the URL's file name, with
            // forceExtension replacing its extension when given; the method returns null if the
            // download fails.
            string localFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(url));
            if (forceExtension != null)
                localFile = Path.ChangeExtension(localFile, forceExtension);

            // docPending is raised for the duration of the download, so IsPending reports busy and
            // Run will not start meanwhile.
            docPending = true;
            try
            {
                webClient.DownloadFile(url + "?r=" + DateTime.Now.Ticks.ToString(), localFile);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Updater: error downloading document '" + localFile + "'. " + ex.Message, true);
                localFile = null;
            }
            docPending = false;
            return localFile;
        }
        #endregion
        /// <summary>
        /// Return the file last write time.
        /// </summary>
        /// <param name="filePath">The absolute path of the file to check.</param>
        private static long GetFileLastWrite(string filePath)
        {
            // Looks the file up the same way DownloadFiles stores it, under its last folder
            // segment. The result is a UTC file time in 100-ns ticks since 1601, compared directly
            // against the list's Modified value; a missing file gives 1601-01-01 and therefore 0,
            // as does any exception, so it is queued whenever Modified is positive.
            try
            {
                //I'm turning everything into local filetime format to be consistent between check for updates time and file modified times
                DateTime time = File.GetLastWriteTimeUtc(Path.Combine(Generic.PRODUCT_DOCUMENTS, Path.GetFileName(Path.GetDirectoryName(filePath)), Path.GetFileName(filePath)));
                return time.ToFileTimeUtc();
            }
            catch { return 0; }
        }
        #endregion

        /// <summary>
        /// Encodes three chars at a time, using each char's code as a byte value, into four
        /// characters of the standard base64 alphabet, then replaces the surplus characters with
        /// '=' padding.
        /// </summary>
        public static string base64_encode(string inData)
        {
            string returnValue = string.Empty;

            for (int i = 0; i < inData.Length; i += 3)
            {
                int chNum;
                //Get the char number of the first byte
                chNum = inData[i] * 65536;
                //Get the char number of the second and third bytes
                if (i + 1 < inData.Length) chNum += inData[i + 1] * 256;
                if (i + 2 < inData.Length) chNum += inData[i + 2];

                //Convert to octal string
                string binStr;
                // Eight octal digits hold 24 bits, and each pair of digits is one 6-bit index:
                // "Man" gives 5071214, octal 23260556, so the indexes 19, 22, 5, 46 produce
                // "TWFu".
                binStr = Convert.ToString(chNum, 8).PadLeft(8, '0');
                //Base64 Encode
                var alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
                var outStr = alphabet.Substring(Convert.ToInt32(binStr.Substring(0, 2), 8), 1) + alphabet.Substring(Convert.ToInt32(binStr.Substring(2, 2), 8), 1) +
                                 alphabet.Substring(Convert.ToInt32(binStr.Substring(4, 2), 8), 1) + alphabet.Substring(Convert.ToInt32(binStr.Substring(6, 2), 8), 1);

                returnValue += outStr;
            }
            //Padding
            switch (inData.Length % 3)
            {
                // One leftover char still produced four characters: "M" encodes to "TQAA", and the
                // last two are replaced to give "TQ==".
                case 1:
                    returnValue = returnValue.Substring(0, returnValue.Length - 2) + @"==";
                    break;
                case 2:
                    returnValue = returnValue.Substring(0, returnValue.Length - 1) + @"=";
                    break;
                default:
                    break;
            }

            return returnValue;
        }
        /// <summary>
        /// Decodes groups of four characters into three chars each, cut down by one for every '='
        /// in the group; a length that is not a multiple of four, or a character outside the
        /// alphabet, returns an empty string.
        /// </summary>
        public static string base64_decode(string inputString)
        {
            int size = inputString.Length;

            if (size % 4 != 0)
                return string.Empty;

            int numBytes = 0;
            int encoding = 0;
            int padding = 0;
            string returnValue = string.Empty;

            for (int i = 0; i < size; i += 4)
            {
                numBytes = 3;
                encoding = 0;

                for (int shiftVal = 0; shiftVal <= 3; shiftVal++)
                {
                    var alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
                    string bchar = inputString.Substring(i + shiftVal, 1);

                    if (bchar == "=")
                    {
                        numBytes -= 1;
                        // padding holds each character's 6-bit value, zero for '='; -1 from
                        // IndexOf means an invalid character.
                        padding = 0;
                    }
                    else
                        padding = alphabet.IndexOf(bchar);

                    if (padding == -1)
                        return string.Empty;

                    encoding = (64 * encoding) + padding;
                }

                string hex, output;
                // Twenty-four bits fit in six hex digits, which split into three byte-sized chars:
                // "TQ==" gives 4D0000 and keeps only the first char, "M".
                hex = encoding.ToString("X").PadLeft(6, '0');
                output = ((char)int.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber)).ToString() +
                         ((char)int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber)).ToString() +
                         ((char)int.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber)).ToString();

                // Each decoded byte becomes one char, so multi-byte UTF-8 text in the reply comes
                // back as one char per byte.
                returnValue += output.Substring(0, numBytes);
            }
            return returnValue;
        }
        #endregion
    }
}
