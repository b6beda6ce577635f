/*
 * Central static helper for a WinForms app. ApplicationInfo reads version data from the executing
 * assembly, and after login Customize rebrands the app and switches feature flags in AppFeatures
 * for the current user. The path functions pick the database and documentation folders and write
 * connection strings into zentaVio.Generic and ConfigHelpers statics. LoadUserData fills
 * MySession.Current.User from one of three sources: the server, stored settings or clients.xml.
 * Other helpers localize texts and calculation messages, render a Document to PDF, RTF or XLS and
 * mail it, and adjust WinForms and MetroFramework controls. In client mode
 * UpdateDocumentationPaths must run before LoadUserData, because clients.xml is read from
 * Generic.PRODUCT_DOCUMENTS.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using zentaVio;
using valnoLio;
using MetroFramework;
using PageDocument;
using PageDocument.Renderers;
using UnitsConversion;
using Aldenex.Configurator;


namespace Magellano
{
    using Selection = valnoLio.Selection;
    public static class Common
    {
        #region ApplicationInfo

        /// <summary>
        /// Values here are read once, when the class is first used, from the version resource of
        /// the executing assembly. CompanyName, ProductName and the splash and document fields are
        /// writable so that Customize can change them after the user is known.
        /// </summary>
        public static class ApplicationInfo
        {
            public enum SplashIconColors { White, Gray, Black };

            /// <summary>
            /// Shared source for every version and description field below; it is read from the
            /// file of the executing assembly, not of a calling library.
            /// </summary>
            private static System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            public static readonly string FileDescription = info.FileDescription;
            public static string CompanyName = info.CompanyName;
            public static readonly string LegalTrademarks = info.LegalTrademarks;
            public static string ProductName = info.ProductName;

            public static readonly int ProductMajorPart = info.ProductMajorPart;
            public static readonly int ProductMinorPart = info.ProductMinorPart;
            public static readonly int ProductBuildPart = info.ProductBuildPart;
            public static readonly int ProductRevisionPart = info.ProductPrivatePart;

            public static readonly string InternalVersion = info.ProductVersion;
            public static readonly string ProductVersion = string.Format("{0}.{1}.{2}", info.ProductMajorPart, info.ProductMinorPart, info.ProductBuildPart);
            public static string ProductFullVersion { get { return string.Format("{0}.{1}.{2}{3}",
                ProductMajorPart,
                ProductMinorPart,
                ProductBuildPart,
                MainForm.betaMode? "b" + MainForm.betaNumber.ToString() : "." + ProductRevisionPart.ToString()
                ); } }

            public static int CompareVersionWith(int major, int minor, int build)
            {
                // 1 if the current version is higher
                // 0 if equal
                // 2 if the current version is lower
                int current = int.Parse(string.Format("{0:000}{1:000}{2:000}", ProductMajorPart, ProductMinorPart, ProductBuildPart));
                int param   = int.Parse(string.Format("{0:000}{1:000}{2:000}", major, minor, build));
                // Each part is zero-padded to three digits and joined, so 1.2.3 becomes 001002003,
                // which parses as 1002003, and 1.10.0 becomes 1010000. Comparing the two integers
                // orders versions part by part as long as each part stays below 1000. A parameter
                // lower than the current version means the current version is higher, so the
                // method returns 1.
                if (param < current)
                    return 1;
                else if (param > current)
                    return 2;
                else
                    return 0;
            }

            public static string SupportMail = "magellano@vendor.example";
            public static string SupportTweet = "https://twitter.com/home/?status=@ProductSupport";

            public static string SplashCompanyLogo = null;
            public static string SplashProductLogo = null;
            public static Color SplashBackColor = Color.OliveDrab;
            public static Color SplashForeColor = Color.White;
            public static bool  SplashShowBorder = false;

            public static bool  SplashShowMail = true;
            public static bool  SplashShowTweet = false;

            /// <summary>
            /// An empty initializer gives the enum's default value, which is its first member,
            /// White.
            /// </summary>
            public static SplashIconColors SplashIconColor = new SplashIconColors() { };

            /// <summary>
            /// Name of the logo passed as CompanyLogo to the PDF, RTF and Excel renderers below;
            /// Customize can replace it for some users.
            /// </summary>
            public static string DocumentLogo = "company";
            

            /// <summary>
            /// Adjusts branding and AppFeatures for the logged user. Rules later in the method
            /// overwrite earlier ones, so the demo-level block at the end wins over everything
            /// before it.
            /// </summary>
            public static void Customize()
            {
                // The documentation path must be set before LoadUserData, because in client mode
                // LoadUserData reads clients.xml from Generic.PRODUCT_DOCUMENTS.
                if (Common.IsClient) // we take the documentation path from the headless settings
                    Common.UpdateDocumentationPaths();

                // we'll take the user info from clients.xml if we're a client or from tblUserProducts if we're here
                LoadUserData(false);
                
                // When a login is required and has not happened, none of the per-user rules below
                // run, and the flags keep whatever LoadUserData left.
                if (AppFeatures.IsLoginNeeded && !MySession.Current.User.isLogged)
                    return;

                // we're running on user machine so we customize his experience
                showSuperUser = MySession.Current.User.isMe();

                // check these features only for an accepted geographical area
                AppFeatures.ShowTS11300 = MySession.Current.User.Country == "it" && Generic.CountryInfo.IsEuropeanCatalog(Settings.Application.Catalog);
                // These assignments run after LoadUserData, so they overwrite any ts11300,
                // detfisc, ct or valcee entries that came from the user's extra feature list.
                AppFeatures.ShowDetFisc = MySession.Current.User.Country == "it" && Generic.CountryInfo.IsEuropeanCatalog(Settings.Application.Catalog);
                AppFeatures.ShowContoTermico = MySession.Current.User.Country == "it" && Generic.CountryInfo.IsEuropeanCatalog(Settings.Application.Catalog);
                AppFeatures.ShowValCEE = MySession.Current.User.IsFunzionario() && Generic.CountryInfo.IsEuropeanCatalog(Settings.Application.Catalog);
                // Users from this country list on a European catalog get ShowValCEE only if they
                // are a distributor or their email matches one of the listed addresses or domains;
                // everyone else keeps the value set just above.
                if (new string[] { "fr", "gf", "gp", "mq", "yt", "re" }.Contains(MySession.Current.User.Country) && Generic.CountryInfo.IsEuropeanCatalog(Settings.Application.Catalog))
                    // in francia sblocco per tutti i funzionari o utenze collegate
                    if (MySession.Current.User.Email == "first.user@mail.example" || 
                        MySession.Current.User.Email == "second.user@partner-one.example" ||
                        MySession.Current.User.Email == "third.user@partner-two.example" ||
                        MySession.Current.User.Email.EndsWith("@vendor-fr.example") ||
                        MySession.Current.User.Email.EndsWith("@partner-three.example") ||
                        MySession.Current.User.Email.EndsWith("@partner-four.example") ||
                        MySession.Current.User.Email.EndsWith("@partner-five.example") ||
                        MySession.Current.User.Email.EndsWith("@partner-six.example") ||
                        MySession.Current.User.IsDistributore()
                        )
                        AppFeatures.ShowValCEE = true;

                // we change logo and company name if Argentina or if email is from argentina (.ar)
                if (MySession.Current.User.Country == "ar" || MySession.Current.User.Email.EndsWith(".ar"))
                {
                    // Users from this country, or with an email ending in ".ar", get a changed
                    // company name, which also appears in PDF authors and footers, and different
                    // splash and document logo names.
                    ApplicationInfo.CompanyName = "Contoso by " + ApplicationInfo.LegalTrademarks;
                    ApplicationInfo.SplashCompanyLogo = "trox_splash";
                    ApplicationInfo.DocumentLogo = "trox_doc";
                }


                // NEW CATALOGS AND DOCUMENTATION HANDLING

                // for AHRI, no Calculate-on-the-cloud , no OOP
                if(MySession.Current.User.IsAHRI())
                {
                    AppFeatures.ShowCloud = false;
                    AppFeatures.ShowOOP = false;
                    // Limits the catalogs that can be chosen. Settings.Application.Write persists
                    // ShowOOP = false so the option stays off in the saved settings, not only in
                    // this session.
                    Generic.CountryInfo.SetAvailableCatalogsTo = new[] { "CAT_60HZ_NA", "CAT_60HZ_SA" };
                    Settings.Application.ShowOOP = false;
                    Settings.Application.Write();
                }
                if (MySession.Current.User.IsEurovent())
                {
                    AppFeatures.ShowDocumentation = false;
                    AppFeatures.ShowCloud = false;
                    AppFeatures.ShowOOP = false;
                    AppFeatures.ShowValCEE = false;
                    Generic.CountryInfo.SetAvailableCatalogsTo = new[] { "CAT_50HZ", "CAT_50HZ_UE" };
                    Settings.Application.ShowOOP = false;
                    Settings.Application.Write();
                }

                // Levels 0 and 12 are the demo levels, as LoadUserData also uses them to set
                // MainForm.demoMode. Because this block runs last, it turns off selection, search,
                // cloud, OOP, ValCEE and history whatever earlier rules or extras set.
                if (MySession.Current.User.Level == 0 || MySession.Current.User.Level == 12)
                {
                    // Demo access (included 'Utente Web')
                    AppFeatures.ShowSelection = false;
                    AppFeatures.ShowSearch = false;
                    AppFeatures.ShowCloud = false;
                    AppFeatures.ShowOOP = false;
                    AppFeatures.ShowValCEE = false;
                    AppFeatures.ShowHistory = false;
                    Settings.Application.ShowOOP = false;
                    Settings.Application.Write();
                }
            }

            /// <summary>
            /// Diagnostic lines of the form "label: value", rebuilt from scratch by each SetDetails
            /// call.
            /// </summary>
            public static List<string> ApplicationDetails = new List<string>();
            public static void SetDetails()
            {
                ApplicationDetails.Clear();
                // Each entry can throw (registry, file version, database open). The empty catch
                // stops at the first failure, so the list keeps only the lines gathered before it.
                try {
                    ApplicationDetails.Add("OS: " + getOsDescription());
                    ApplicationDetails.Add("64 bit: " + Environment.Is64BitOperatingSystem.ToString().ToLower());
                    ApplicationDetails.Add(".NET: " + System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription.Replace(".NET",string.Empty));
                    ApplicationDetails.Add("Magellano: " + ProductFullVersion.ToString());
                    ApplicationDetails.Add("zentaVio: " + GetFileVersion("zentaVio.dll"));
                    ApplicationDetails.Add("valnoLio: " + GetFileVersion("valnoLio.dll"));
                    // Lists the nine databases magData.0.edb to magData.8.edb, the same set
                    // UpdateDataBaseConnectionStrings attaches.
                    for (int i = 0; i < 9; i++)
                        ApplicationDetails.Add("magData" + i.ToString() + ": " + GetDatabaseVersion("magData." + i.ToString() + ".edb"));
                }
                catch
                {
                }
            }

            private static string getOsDescription()
            {
                Microsoft.Win32.RegistryKey localKey;
                // Opens the registry view that matches the operating system's bitness, so a 32-bit
                // process on 64-bit Windows still reads the 64-bit CurrentVersion key.
                if (Environment.Is64BitOperatingSystem)
                    localKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                else
                    localKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                if (localKey != null)
                    return localKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion").GetValue("ProductName").ToString();
                else
                    return string.Empty;
            }

            private static string GetFileVersion(string filename)
            {
                if (string.IsNullOrEmpty(filename))
                    return string.Empty;
                // Looks for the file in the folder of the executing assembly, not in the current
                // directory, and formats the four product version parts as "a.b.c.d".
                FileVersionInfo vi = System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), filename));
                return string.Format("{0}.{1}.{2}.{3}", vi.ProductMajorPart, vi.ProductMinorPart, vi.ProductBuildPart, vi.ProductPrivatePart);
            }

            private static string GetDatabaseVersion(string filename)
            {
                string versionNumber = string.Empty;
                if (string.IsNullOrEmpty(filename))
                    return versionNumber;
                // The password is Fmt_3d of the number between the first two dots of the file
                // name; "magData.3.edb" gives Fmt_3d(3), matching the strings built in
                // UpdateDataBaseConnectionStrings. GetDataBasePath also resets Generic.DB_DATA as
                // a side effect.
                using (System.Data.SQLite.SQLiteConnection connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + Path.Combine(Common.GetDataBasePath(), filename) + "; Password = " + zentaVio.Generic.Fmt_3d(double.Parse(filename.Split('.')[1])) + ";"))
                {
                    connection.Open();
                    using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand("SELECT current FROM dbVersion;", connection))
                    {
                        // Reads a single value, the column current of the dbVersion table; a
                        // missing table or null result throws, which ends SetDetails early.
                        versionNumber = cmd.ExecuteScalar().ToString();
                    }
                }
                return versionNumber;
            }
        }
        #endregion

        /// <summary>
        /// Set by Customize from User.isMe().
        /// </summary>
        public static bool showSuperUser = false;
        public static int MAX_PAGINATION_UNITS = 12;

        /// <summary>
        /// Localized unit symbols indexed by the integer value of ForceUnits members; null until
        /// LoadUsymb runs.
        /// </summary>
        public static List<string> Usymb;

        #region path functions
        /// <summary>
        /// set up data and documentation paths
        /// </summary>
        public static string GetDataBasePath()
        {
            // DB_DATA is reset to the installed folder on every call before the client override is
            // checked, so each call recomputes it from the current settings.
            zentaVio.Generic.DB_DATA = Path.Combine(Environment.CurrentDirectory, "DBdata");

            // check if I'm a client
            if (IsClient && !MainForm.betaMode) // get shared folder
            {
                // get correct shared data path
                string shared = Path.Combine(Settings.Application.DocumentationPath, "DBdata");
                // A client outside beta mode uses DocumentationPath\DBdata only if that folder
                // exists and holds at least one entry; otherwise it keeps the installed databases
                // and logs the fallback.
                if (Directory.Exists(shared) && Directory.EnumerateFileSystemEntries(shared).Any())
                {
                    zentaVio.Generic.DB_DATA = Path.Combine(Settings.Application.DocumentationPath, "DBdata");
                    Logger.WriteLine("Client: using shared databases", true);
                }
                else
                {
                    Logger.WriteLine("Client: miss shared databases reverting to installed ones", true);
                }
            }
            string dataPath = zentaVio.Generic.DB_DATA;

            // A path that starts with two backslashes gets two more, so "\\server\share\DBdata" is
            // returned as "\\\\server\share\DBdata". Generic.DB_DATA itself keeps the single
            // prefix.
            if (dataPath.StartsWith(@"\\"))
            {
                dataPath = @"\\" + dataPath;
            }
            return dataPath;
        }

        /// <summary>
        /// uses the current DB_DATA to properly set connection strings
        /// call this when data path changes
        /// </summary>
        public static void UpdateDataBaseConnectionStrings()
        {
            // The DB_* connection strings use the returned path, including the extra backslashes
            // for network paths, while attach_DB and the ConfigHelpers attach tuples below combine
            // with Generic.DB_DATA, which keeps the unchanged prefix.
            string path = Common.GetDataBasePath();
            zentaVio.Generic.DB_CATALOG = "Data Source = " + Path.Combine(path, "magData.0.edb")
                    + "; Password = "
                    + zentaVio.Generic.Fmt_3d(0);
            zentaVio.Generic.DB_FANCOIL = "Data Source = " + Path.Combine(path, "magData.1.edb")
                                    + "; Password = "
                                    + zentaVio.Generic.Fmt_3d(1);
            zentaVio.Generic.DB_ENERGY = "Data Source = " + Path.Combine(path, "magData.2.edb")
                                    + "; Password = "
                                    + zentaVio.Generic.Fmt_3d(2);
            zentaVio.Generic.DB_CHILLER = "Data Source = " + Path.Combine(path, "magData.4.edb")
                                    + "; Password = "
                                    + zentaVio.Generic.Fmt_3d(4);
            zentaVio.Generic.DB_OLDCHILLER = "Data Source = " + Path.Combine(path, "magData.5.edb")
                                    + "; Password = "
                                    + zentaVio.Generic.Fmt_3d(5);
            zentaVio.Generic.DB_TECHDOC = "Data Source = " + Path.Combine(path, "magData.6.edb")
                                    + "; Password = "
                                    + zentaVio.Generic.Fmt_3d(6);
            zentaVio.Generic.DB_GULLIVER = "Data Source = " + Path.Combine(path, "magData.7.edb")
                                    + "; Password = "
                                    + zentaVio.Generic.Fmt_3d(7);
            // The attach list is replaced, not appended to, so calling this again after a path
            // change does not leave duplicate entries. Each tuple holds the file path, an alias
            // "magDataN" and the password Fmt_3d(N).
            zentaVio.Generic.attach_DB = new List<Tuple<string, string, string>>();
            zentaVio.Generic.attach_DB.Add(new Tuple<string, string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.0.edb"), "magData0", zentaVio.Generic.Fmt_3d(0)));
            zentaVio.Generic.attach_DB.Add(new Tuple<string, string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.1.edb"), "magData1", zentaVio.Generic.Fmt_3d(1)));
            zentaVio.Generic.attach_DB.Add(new Tuple<string, string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.2.edb"), "magData2", zentaVio.Generic.Fmt_3d(2)));
            zentaVio.Generic.attach_DB.Add(new Tuple<string, string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.3.edb"), "magData3", zentaVio.Generic.Fmt_3d(3)));
            zentaVio.Generic.attach_DB.Add(new Tuple<string, string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.4.edb"), "magData4", zentaVio.Generic.Fmt_3d(4)));
            zentaVio.Generic.attach_DB.Add(new Tuple<string, string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.5.edb"), "magData5", zentaVio.Generic.Fmt_3d(5)));
            zentaVio.Generic.attach_DB.Add(new Tuple<string, string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.6.edb"), "magData6", zentaVio.Generic.Fmt_3d(6)));
            zentaVio.Generic.attach_DB.Add(new Tuple<string, string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.7.edb"), "magData7", zentaVio.Generic.Fmt_3d(7)));
            zentaVio.Generic.attach_DB.Add(new Tuple<string, string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.8.edb"), "magData8", zentaVio.Generic.Fmt_3d(8)));
            // Files 3 and 8 have their connection strings built only for the Configurator. They
            // are not assigned to any zentaVio.Generic.DB_* field.
            Aldenex.Configurator.ConfigHelpers.DB_CONFIG = "Data Source = " + Path.Combine(path, "magData.3.edb")
                        + "; Password = "
                        + zentaVio.Generic.Fmt_3d(3);
            Aldenex.Configurator.ConfigHelpers.DB_RATES = "Data Source = " + Path.Combine(path, "magData.8.edb")
                        + "; Password = "
                        + zentaVio.Generic.Fmt_3d(8);
            // Attach data for the Configurator: the file path and the password for databases 0 and
            // 8.
            Aldenex.Configurator.ConfigHelpers.DB_ATTACHED_UNITS = new Tuple<string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.0.edb"), zentaVio.Generic.Fmt_3d(0));
            Aldenex.Configurator.ConfigHelpers.DB_ATTACHED_RATES = new Tuple<string, string>(
                Path.Combine(zentaVio.Generic.DB_DATA, "magData.8.edb"), zentaVio.Generic.Fmt_3d(8));
        }

        /// <summary>
        /// updates the static value zentaVio.Generic.PRODUCT_DOCUMENTS and zentaVio.Generic.DB_DOCUMENTS
        /// </summary>
        public static void UpdateDocumentationPaths()
        {
            // The non-short-circuit | evaluates both checks; Directory.Exists returns false for
            // null or empty, so an unset path and a missing folder both lead to the fallback.
            if (string.IsNullOrEmpty(Settings.Application.DocumentationPath) | !Directory.Exists(Settings.Application.DocumentationPath))
            {
                // no other choice than default: MyDocumentExtendibleMagellano
                string target = GetMyDocumentsFolder();
                try
                {
                    if (!Directory.Exists(target))
                        Directory.CreateDirectory(target);
                    // Only a non-client saves the fallback folder into its settings. A client
                    // keeps its configured DocumentationPath even when it is empty or missing, and
                    // PRODUCT_DOCUMENTS below takes that value.
                    if (!IsClient)
                        Settings.Application.DocumentationPath = target;
                }
                catch
                {
                }
            }
            zentaVio.Generic.PRODUCT_DOCUMENTS = Settings.Application.DocumentationPath;
            // The documents database is docTable.edb inside the documentation folder, with the
            // password Fmt_3d(0.5).
            zentaVio.Generic.DB_DOCUMENTS = "Data Source = " + Path.Combine(zentaVio.Generic.PRODUCT_DOCUMENTS, "docTable.edb")
                        + "; Password = "
                        + zentaVio.Generic.Fmt_3d(0.5);
            // Network paths get the same doubled leading backslashes as GetDataBasePath, but only
            // inside the connection string; PRODUCT_DOCUMENTS keeps the single prefix.
            if (zentaVio.Generic.PRODUCT_DOCUMENTS.StartsWith(@"\\"))
            {
                zentaVio.Generic.DB_DOCUMENTS = @"Data Source = \\" + Path.Combine(zentaVio.Generic.PRODUCT_DOCUMENTS, "docTable.edb")
                        + "; Password = "
                        + zentaVio.Generic.Fmt_3d(0.5);
            }
            if (MainForm.betaMode)
            {
                // redirect to DB
                if (Environment.CurrentDirectory.Contains(@"\\buildhost.example") || Environment.CurrentDirectory.Contains(@"X:\"))
                {
                    // Goes two folders up from the working directory and appends bin\docs\. For
                    // example, X:\proj\bin\Release becomes X:\proj\bin\docs\. Only the connection
                    // string gets the doubled prefix.
                    string standby = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Environment.CurrentDirectory)), @"bin\docs\");
                    zentaVio.Generic.PRODUCT_DOCUMENTS = standby;
                    if (standby.StartsWith(@"\\"))
                    {
                        standby = @"\\" + standby;
                    }
                    zentaVio.Generic.DB_DOCUMENTS = @"Data Source = " + Path.Combine(standby, "docTable.edb")
                        + "; Password = "
                        + zentaVio.Generic.Fmt_3d(0.5);
                    Logger.WriteLine("checked a beta, new doc path: " + zentaVio.Generic.PRODUCT_DOCUMENTS, true);
                }
            }
        }

        /// <summary>
        /// gets the CurrentUser MyDocuments
        /// </summary>
        public static string GetMyDocumentsFolder()
        {
            // Builds Personal\LegalTrademarks\FileDescription from the assembly's version
            // resource. The folder may not exist yet; UpdateDocumentationPaths creates it.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                              , Common.ApplicationInfo.LegalTrademarks, Common.ApplicationInfo.FileDescription);
        }

        /// <summary>
        /// Checks if running unattended (it means it's deployed)
        /// </summary>
        public static bool IsDeployed
        {
            get
            {
                // The registry key is read again on each access. The value "installed" must be 1,
                // and a client never counts as deployed.
                using (var check = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ALDENEX\MAGELLANO"))
                {
                    // messo IsClient
                    return (check != null && (int)check.GetValue("installed", 0) == 1 && !Common.IsClient);
                }
            }
        }

        /// <summary>
        /// Checks if running headless (it means it's a "client")
        /// </summary>
        public static bool IsClient
        {
            get
            {
                using (var check = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ALDENEX\MAGELLANO"))
                {
                    // A missing key or a missing IsClient value both mean false, because GetValue
                    // falls back to 0.
                    return (check != null && (int)check.GetValue("IsClient", 0) == 1);
                }
            }
        }

        /// <summary>
        /// verifies if Internet Connection is available
        /// </summary>
        public static bool IsInternetAvailable()
        {
            try
            {
                // Calls ping.asp with the current time down to hundredths of a second in the
                // query, so each call uses a different URL, and routes it through Updater.Proxy.
                var wwwrequest = System.Net.WebRequest.Create(Properties.Settings.Default.Magellano_Login + "ping.asp?q=" + DateTime.Now.ToString("HHmmssff"));
                wwwrequest.Proxy = Updater.Proxy;
                var result = (System.Net.HttpWebResponse)wwwrequest.GetResponse();
                var stream = result.GetResponseStream();
                var reader = new System.IO.StreamReader(stream);
                var line   = reader.ReadToEnd();

                reader.Close();
                stream.Close();
                result.Close();
                // Only a response body of exactly "1" counts as online. Any exception, such as a
                // timeout, DNS failure or HTTP error, is logged and gives false.
                return line == "1";
            }
            catch (Exception e)
            {
                Logger.WriteLine("IsInternetAvailable: " + e.Message, true);
                return false;
            }
        }

        /// <summary>
        /// uses Resources to load a group of UM
        /// </summary>
        public enum ForceUnits
        {
            /// <summary>
            /// Declaration order is significant: LoadUsymb fills Usymb in this order, so
            /// Usymb[(int)ForceUnits.kW] holds the localized "MSU_kW". Adding a member in the
            /// middle shifts the index of every later symbol.
            /// </summary>
            W, kW, TON, BTU, W_W, BTU_W, kWh, kcal_h, Mcal_h,
            l, m_s, m3_s, m3_h, l_s, l_h, gal_min,
            rps, rpm,
            Pa, kPa, mmCA, mCA, bar, PSI,
            A, kA, V, Hz,
            // Others commonly used
            mm, cm, m, inch, foot, g, kg, t, m2, dm3,
            // Miscellaneous
            dB, dBA, Celsius, Fahrenheit, Percentage, Diameter,
            // Useless - just to have letter 'n', 'h' & 's' available for IntelliSense
            n, h, s
        };
        // Other names the screens use for members of ForceUnits (indexes into Usymb).
        public enum Usymbol { meter = ForceUnits.m, footus = ForceUnits.foot, Percentage = ForceUnits.Percentage, dBA = ForceUnits.dBA, Frequency = ForceUnits.Hz, Ampere = ForceUnits.A }
        public enum USymbols { meter = ForceUnits.m, feet = ForceUnits.foot, percent = ForceUnits.Percentage, decibA = ForceUnits.dBA, ratio = ForceUnits.W_W }
        public enum eUsymb { dB = ForceUnits.dB, kw = ForceUnits.kW, watts = ForceUnits.W, temperature_DT = ForceUnits.Celsius }
        public enum measure { dBunits = ForceUnits.dB, LRunits = ForceUnits.Celsius, Cu = ForceUnits.kW, Vu = ForceUnits.W }

        // Resource sets under the names some screens use.
        public const Generic.ResourceManagers ToolsResources = Generic.ResourceManagers.LocMain;
        public const Generic.ResourceManagers CatalogResources = Generic.ResourceManagers.LocMain;
        public static class ResM
        {
            public const Generic.ResourceManagers Defs = Generic.ResourceManagers.GeneralData;
            public const Generic.ResourceManagers Lang = Generic.ResourceManagers.LocMain;
        }

        /// <summary>
        /// Reply of a running copy to WM_UPDATER_REQUEST_STATUS while its updater works.
        /// </summary>
        public enum AppStatus { ApplyingUpdate = 2 }

        /// <summary>
        /// loads from Resources the units symbols and inserts them in an array
        /// </summary>
        public static void LoadUsymb()
        {
            // Enum.GetNames returns the names in order of their values, which for these implicit
            // values is declaration order, so list index i matches ForceUnits value i.
            string[] names = Enum.GetNames(typeof(ForceUnits));
            Usymb = new List<string>();
            for (int i = 0; i < names.Length; i++)
            {
                // Each symbol comes from the resource key "MSU_" plus the enum name, for example
                // "MSU_m3_h" for m3_h. A missing key adds whatever GetLocalizedString returns, so
                // the list still keeps one entry per member.
                Usymb.Add(Generic.GetLocalizedString(Generic.ResourceManagers.MagellanoGlobalResources, "MSU_" + names[i]));
            }
        }
        #endregion

        #region resource related
        /// <summary>
        /// returns the localized texts of a list of calculation messages
        /// </summary>
        public static List<string> GetErrorText(List<Generic.CalculationMessage> MessageList, string language = null, bool doWarning = false, bool asCSV = false)
        {
            // Turns calculation messages into localized lines, each optionally prefixed with the
            // calculation section in parentheses. Messages whose kind has no case below are
            // dropped.
            var returned = new List<string>();
            string message, title;
            foreach (Generic.CalculationMessage m in MessageList)
            {
                // Together with the inner test this chooses exactly one group. With doWarning
                // false, only non-warnings pass. With doWarning true, the outer test lets
                // everything through and the inner test rejects non-warnings, so only warnings
                // pass.
                if (m.IsWarning == false || doWarning)
                {
                    // unimportant warning
                    if (!(m.IsWarning == false && doWarning))
                    {
                        message = string.Empty;
                        title = string.Empty;

                        // The section title becomes a "(title) " prefix. Sections without a case
                        // here give no prefix.
                        switch (m.where)
                        {
                            case Generic.eCalcWhere.Cooling:
                                title = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "Cooling", language);
                                break;
                            case Generic.eCalcWhere.FreeCooling:
                                title = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "FreeCooling", language);
                                break;
                            case Generic.eCalcWhere.Heating:
                                title = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "Heating", language);
                                break;
                            case Generic.eCalcWhere.CPS_MediumHeating:
                                title = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "CPS_MediumHeating", language);
                                break;
                            case Generic.eCalcWhere.CPS_HighHeating:
                                title = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "CPS_HighHeating", language);
                                break;
                            case Generic.eCalcWhere.GroupRec:
                                title = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "GroupRec", language);
                                break;
                            case Generic.eCalcWhere.WST:
                                title = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "WST_title", language);
                                break;
                            default:
                                title = string.Empty;
                                break;
                        }

                        switch (m.message)
                        {
                            case Generic.eCalcMessages.AbsorbedPower:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_absPower", language);
                                break;
                            case Generic.eCalcMessages.AbsorbedPowerPump:
                                // Pump variants reuse the base message behind a "PumpKit" prefix,
                                // for example "<PumpKit>: <calcErr_absPower>".
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "PumpKit", language) + ": " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_absPower", language);
                                break;
                            case Generic.eCalcMessages.AirFlowRates:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_airFlow", language);
                                break;
                            case Generic.eCalcMessages.Capacity:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_reqPower", language);
                                break;
                            case Generic.eCalcMessages.dataLoading:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_dataLoading", language);
                                break;
                            case Generic.eCalcMessages.dataLoadingPump:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "PumpKit", language) + ": " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_dataLoading", language);
                                break;
                            case Generic.eCalcMessages.missingMatchPump:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "PumpKit", language) + ": " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_missingMatch", language);
                                break;
                            case Generic.eCalcMessages.DeltaT:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_deltaT", language);
                                break;
                            case Generic.eCalcMessages.EffPressure:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_effPressure", language);
                                break;
                            case Generic.eCalcMessages.EffPressurePump:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "PumpKit", language) + ": " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_effPressure", language);
                                break;
                            case Generic.eCalcMessages.minAirFlow:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_minAirFlow", language);
                                break;
                            case Generic.eCalcMessages.maxAirFlow:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_maxAirFlow", language);
                                break;
                            case Generic.eCalcMessages.minWatFlow:
                                // Water flow limits add a hint after a space: "DeltaT_decrease"
                                // for minimum flow and "DeltaT_increase" for maximum flow, with
                                // the _Recovery variants for recovery.
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_minWaterFlow", language) + " " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "DeltaT_decrease", language);
                                break;
                            case Generic.eCalcMessages.minWatFlow_Condenser:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_minWaterFlow_Condenser", language) + " " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "DeltaT_decrease", language);
                                break;
                            case Generic.eCalcMessages.minWatFlow_Evaporator:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_minWaterFlow_Evaporator", language) + " " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "DeltaT_decrease", language);
                                break;
                            case Generic.eCalcMessages.minWatFlowPump:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "PumpKit", language) + ": " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_minWaterFlow", language) + " " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "DeltaT_decrease", language);
                                break;
                            case Generic.eCalcMessages.minWatFlowRecovery:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_minWaterFlow", language) + " " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "DeltaT_decrease_Recovery", language);
                                break;
                            case Generic.eCalcMessages.NeedFlowControl:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "note_flowControl", language);
                                break;
                            case Generic.eCalcMessages.maxWatFlow:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_maxWaterFlow", language) + " " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "DeltaT_increase", language);
                                break;
                            case Generic.eCalcMessages.maxWatFlow_Condenser:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_maxWaterFlow_Condenser", language) + " " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "DeltaT_increase", language);
                                break;
                            case Generic.eCalcMessages.maxWatFlow_Evaporator:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_maxWaterFlow_Evaporator", language) + " " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "DeltaT_increase", language);
                                break;
                            case Generic.eCalcMessages.maxWatFlowPump:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "PumpKit", language) + ": " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_maxWaterFlow", language) + " " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "DeltaT_increase", language);
                                break;
                            case Generic.eCalcMessages.maxWatFlowRecovery:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_maxWaterFlow", language) + " " + ResX(Generic.ResourceManagers.MagellanoGlobalResources, "DeltaT_increase_Recovery", language); ;
                                break;
                            case Generic.eCalcMessages.rangeOut:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_workRange", language);
                                // The first AdditionalInfo entry is itself a resource key; its
                                // localized text is added in parentheses after the work range
                                // message.
                                if (m.AdditionalInfo != null)
                                {
                                    message += " (" + ResX(Generic.ResourceManagers.MagellanoGlobalResources, m.AdditionalInfo[0], language) + ")";
                                }
                                break;
                            case Generic.eCalcMessages.RipartAcqu:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_pressureDrops", language);
                                break;
                            case Generic.eCalcMessages.WaterFlow:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_waterFlow", language);
                                break;
                            case Generic.eCalcMessages.SoundPower:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_soundPower", language);
                                break;
                            case Generic.eCalcMessages.PartLoadLowTempCondenser:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_partLoadLowTemp_Condenser", language); 
                                break;
                            case Generic.eCalcMessages.PartLoadPointOutOfEnvelope:
                                message = string.Format(ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_partLoadPointOutOfEnvelope", language), m.AdditionalInfo);
                                break;
                            case Generic.eCalcMessages.EvaporatorTooLowOutletTemperature:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_EvaporatorTooLowOutletTemperature", language);
                                break;
                            case Generic.eCalcMessages.ExcessiveGlycol_forPump:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_ExcessiveGlycol_Pump", language);
                                break;
                            case Generic.eCalcMessages.RecoveryMinimumTemperature:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_RecoveryMinimumTemperature", language);
                                break;
                            case Generic.eCalcMessages.RoomTemperatureLowerThanPrimary:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_RoomTempLowerThanPrimary", language);
                                break;
                            case Generic.eCalcMessages.RoomTemperatureGreaterThanPrimary:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_RoomTempGreaterThanPrimary", language);
                                break;
                            case Generic.eCalcMessages.NozzleDropsTooHigh:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_NozzleDropsTooHigh", language);
                                break;
                            case Generic.eCalcMessages.DewAlert:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_DewAlert", language);
                                break;
                            case Generic.eCalcMessages.Cascade:
                                // Cascade messages are not looked up in resources; the
                                // AdditionalInfo entries are shown as they are, one per line.
                                message = string.Join(Environment.NewLine, m.AdditionalInfo);
                                break;
                            case Generic.eCalcMessages.reachedMaxFeeders:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_ReachedMaxFeeders", language);
                                break;
                            case Generic.eCalcMessages.usingMaxAllowedFeeder:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_UsingMaxAllowedFeeder", language);
                                break;
                            case Generic.eCalcMessages.tooLessGlycol:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_TooLessGlycol", language);
                                break;
                            case Generic.eCalcMessages.frostAlert:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_FrostAlert", language);
                                break;
                            case Generic.eCalcMessages.evaporatorAirflowIncompatible:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "calcErr_WaterFlowOrTemperature", language);
                                break;
                            case Generic.eCalcMessages.FansTooHot:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "alert_FansTooHot", language);
                                break;
                            case Generic.eCalcMessages.CheckOperatingConditions:
                                message = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "alert_checkOperatingConditions", language);
                                break;
                            // An empty message is skipped by the check below, so message kinds
                            // without a case produce no line even when they have a title.
                            default:
                                message = string.Empty;
                                break;
                        }

                        // For example, a Cooling message "calcErr_deltaT" becomes "(<Cooling>)
                        // <calcErr_deltaT>".
                        if (!string.IsNullOrEmpty(message))
                        {
                            if (string.IsNullOrEmpty(title))
                                returned.Add(message);
                            else
                                returned.Add("(" + title + ") " + message);
                        }
                    }
                }
            }

            // asCSV gives the texts as one comma-separated entry (one grid cell).
            return asCSV ? new List<string> { string.Join(", ", returned) } : returned;
        }

        /// <summary>
        /// EXACTLY THE SAME AS ABOVE, but this returns a localized string for an item
        /// </summary>
        public static string ResX(string item)
        {
            // Null or empty input gives an empty string. Otherwise the two-character sequence
            // backslash-n, as stored in resource texts, becomes Environment.NewLine.
            if (string.IsNullOrEmpty(item))
                return string.Empty;
            return item.Replace("\\n", Environment.NewLine);
        }
        public static string ResX(Generic.ResourceManagers resource, string item, string language = null)
        {
            // Looks up the item in the given resource set and language, then applies the newline
            // replacement above.
            return ResX(Generic.GetLocalizedString(resource, item, language));
        }

        /// <summary>
        /// uses POST to get UserData
        /// </summary>
        public static string GetUserRawData(string userMail, string userPassword)
        {
            string method = "POST";
            // Form-encoded body; both values are escaped, so characters such as '&', '=' or '+' in
            // the mail or password cannot split the fields.
            string requestBody = "mail=" + Uri.EscapeDataString(userMail) + "&pass=" + Uri.EscapeDataString(userPassword);
            byte[] requestBodyBytes = System.Text.Encoding.UTF8.GetBytes(requestBody);
            string requestUrl = Properties.Settings.Default.Magellano_Login + "gus.asp?q=" + DateTime.Now.ToString("HHmmssff");
            string contentType = "application/x-www-form-urlencoded";
            string responseString = null;

            var webrequest = System.Net.WebRequest.Create(requestUrl);
            // Missing credentials give an empty string before any network I/O. LoadUserData then
            // fails to parse the empty string and clears the stored user.
            if (string.IsNullOrEmpty(userMail) | string.IsNullOrEmpty(userPassword))
            {
                return string.Empty;
            }
            try
            {
                webrequest.Method = method;
                webrequest.Proxy = Updater.Proxy;
                webrequest.ContentType = contentType;
                webrequest.ContentLength = requestBodyBytes.Length;

                System.IO.Stream requeststream = webrequest.GetRequestStream();
                requeststream.Write(requestBodyBytes, 0, requestBodyBytes.Length);
                requeststream.Close();

                var result = webrequest.GetResponse();
                var stream = result.GetResponseStream();
                var reader = new System.IO.StreamReader(stream);
                responseString = reader.ReadToEnd();

                reader.Close();
                stream.Close();
                result.Close();
            }
            catch
            {
                // Any network or protocol failure gives an empty string, not null, so the caller
                // always gets a string to split.
                responseString = string.Empty;
            }

            return responseString;
        }

        /// <summary>
        /// loads data from the server or from the settings, fills zentaVio.Users.CurrentUser information and details
        /// </summary>
        public static void LoadUserData(bool forceFromInternet)
        {
            // Fills MySession.Current.User and AppFeatures from one of three sources: clients.xml
            // in client mode, the server when forceFromInternet is true and a connection is
            // available, or the response saved in Settings.Updater.UserData.
            bool success;
            // extended headless
            try
            {
                string UD;
                if (IsClient)
                {
                    try
                    {
                        bool[] flags = null;
                        string extras = null;
                        XmlDocument clientsXml = new XmlDocument();
                        // Requires Generic.PRODUCT_DOCUMENTS to be set already, which Customize
                        // does by calling UpdateDocumentationPaths first in client mode.
                        clientsXml.Load(Path.Combine(Generic.PRODUCT_DOCUMENTS, "clients.xml"));
                        foreach (XmlNode client in clientsXml.SelectNodes(@"//headless/clients/client"))
                        {
                            // The key attribute is decoded by ShiftText with offset -9 and split
                            // at ';'. Its first three entries are parsed as booleans below.
                            string[] keys = Generic.sidKey.ShiftText(client.Attributes["key"].Value, -9, out success).Split(';');
                            // A node matches when its id is "default" or equals this machine's
                            // MachineId. Each match overwrites flags, so the last matching node in
                            // document order wins; extras is overwritten only when that node has
                            // an extra attribute.
                            if ((client.Attributes["id"].Value == "default") || (client.Attributes["id"].Value == Settings.Application.MachineId))
                            {
                                flags = new[] { bool.Parse(keys[0]), bool.Parse(keys[1]), bool.Parse(keys[2]) };
                                if (client.Attributes["extra"] != null)
                                    extras = Generic.sidKey.ShiftText(client.Attributes["extra"].Value, -9, out success);
                            }
                        }
                        // The server section supplies the identity through DecryptString with the
                        // updater provider key; name, surname, company and city are cleared
                        // because the file does not store them.
                        MySession.Current.User.ID = int.Parse(zentaVio.Encryption.DecryptString(clientsXml.SelectSingleNode(@"//headless/server/id").InnerText, Settings.Updater.Provider.EncryptionKey));
                        MySession.Current.User.Name = string.Empty;
                        MySession.Current.User.Surname = string.Empty;
                        MySession.Current.User.Company = string.Empty;
                        MySession.Current.User.City = string.Empty;
                        MySession.Current.User.Country = zentaVio.Encryption.DecryptString(clientsXml.SelectSingleNode(@"//headless/server/country").InnerText, Settings.Updater.Provider.EncryptionKey);
                        MySession.Current.User.Email   = zentaVio.Encryption.DecryptString(clientsXml.SelectSingleNode(@"//headless/server/mail").InnerText, Settings.Updater.Provider.EncryptionKey);
                        MySession.Current.User.Password = zentaVio.Encryption.DecryptString(clientsXml.SelectSingleNode(@"//headless/server/vs").InnerText, Settings.Updater.Provider.EncryptionKey);
                        MySession.Current.User.Level = int.Parse(zentaVio.Encryption.DecryptString(clientsXml.SelectSingleNode(@"//headless/server/level").InnerText, Settings.Updater.Provider.EncryptionKey));
                        // If no client node matched, flags is still null and this line throws. The
                        // inner catch logs and returns, leaving ID, Country, Email, Password and
                        // Level already assigned.
                        MySession.Current.User.ShowIndexes = flags[0];
                        // set default value if setting is unknown
                        if (Settings.Prices.Which == Generic.IndexNumbers.none)
                            Settings.Prices.Which = MySession.Current.User.Country == "it" ? Generic.IndexNumbers.euro : Generic.IndexNumbers.dollar;

                        // Flag 1 controls documentation; flag 2 controls both selection and the
                        // cloud calculation.
                        AppFeatures.ShowDocumentation = flags[1];
                        AppFeatures.ShowSelection = flags[2];
                        AppFeatures.ShowCloud = flags[2];

                        DecodeUserExtraFeatures(extras);

                        // Turns off the login page for clients, so the login check in Customize
                        // does not stop the per-user rules.
                        AppFeatures.IsLoginNeeded = false; // disables login page
                        return;
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine("Loading clients grid: " + e.Message, true);
                        return;
                    }
                }
                
                if (forceFromInternet)
                {
                    // Without a connection the request falls back to the stored response, and the
                    // later settings write is skipped because forceFromInternet is now false.
                    if (!IsInternetAvailable())
                        forceFromInternet = false;
                }
                if (forceFromInternet)
                {
                    UD = GetUserRawData(Settings.Updater.UserMail, Settings.Updater.UserPassword);
                }
                else
                {
                    // With nothing stored, the user is reset and the method returns before
                    // anything is marked as logged.
                    UD = Settings.Updater.UserData;
                    if (string.IsNullOrEmpty(UD))
                    {
                        MySession.Current.User.Reset();
                        return;
                    }
                }

                // ex.: id|name|surname|company|city|country|mail|level|extras
                var S = UD.Split('|');
                MySession.Current.User.ID       = int.Parse(S[0]);
                MySession.Current.User.Name     = S[1];
                MySession.Current.User.Surname  = S[2];
                MySession.Current.User.Company  = S[3];
                MySession.Current.User.City     = S[4];
                MySession.Current.User.Country  = S[5].ToLower();
                MySession.Current.User.Email    = S[6];
                // The password is never read from the response; it is the one kept in the updater
                // settings.
                MySession.Current.User.Password = Settings.Updater.UserPassword;
                MySession.Current.User.Level    = int.Parse(S[7]);

                // compatibilities support
                if (MySession.Current.User.IsAgente() || MySession.Current.User.IsSat())
                {
                    // Agents, service users and officials default the price index to euro,
                    // distributors to dollar, and only when no index is set yet.
                    MySession.Current.User.ShowIndexes = true;
                    if (Settings.Prices.Which == Generic.IndexNumbers.none)
                        Settings.Prices.Which = Generic.IndexNumbers.euro;
                }
                else if (MySession.Current.User.IsDistributore())
                {
                    MySession.Current.User.ShowIndexes = true;
                    if (Settings.Prices.Which == Generic.IndexNumbers.none)
                        Settings.Prices.Which = Generic.IndexNumbers.dollar;
                }
                else if (MySession.Current.User.IsFunzionario())
                {
                    MySession.Current.User.ShowIndexes = true;
                    if (Settings.Prices.Which == Generic.IndexNumbers.none)
                        Settings.Prices.Which = Generic.IndexNumbers.euro;
                }
                else
                {
                    // Any other role loses price indexes, and the stored index choice is cleared,
                    // not just defaulted.
                    MySession.Current.User.ShowIndexes = false;
                    Settings.Prices.Which = Generic.IndexNumbers.none;
                }

                // demo mode
                if (MySession.Current.User.Level == 0 || MySession.Current.User.Level == 12) // Utente demo or 'Utente Web'
                    MainForm.demoMode = true;

                // The optional ninth field is the comma-separated feature list; it is applied
                // after the role defaults, so it can override them.
                if (S.Length > 8) // customize features based on rights provided
                    DecodeUserExtraFeatures(S[8]);

                MySession.Current.User.isLogged = true;


                // headless only
                if (Settings.Application.HeadlessMode)
                {
                    // In headless mode the server section of clients.xml is rewritten with the
                    // encrypted mail, id, password and country of the logged user, which the
                    // client branch above reads back. Level is not rewritten.
                    XmlDocument clientsXml = new XmlDocument();
                    try
                    {
                        string xmlFile = Path.Combine(Generic.PRODUCT_DOCUMENTS, "clients.xml");
                        clientsXml.Load(xmlFile);

                        clientsXml.SelectSingleNode(@"//headless/server/mail").InnerText = zentaVio.Encryption.EncryptString(MySession.Current.User.Email, Settings.Updater.Provider.EncryptionKey);
                        clientsXml.SelectSingleNode(@"//headless/server/id").InnerText = zentaVio.Encryption.EncryptString(MySession.Current.User.ID.ToString(), Settings.Updater.Provider.EncryptionKey);
                        clientsXml.SelectSingleNode(@"//headless/server/vs").InnerText = zentaVio.Encryption.EncryptString(MySession.Current.User.Password, Settings.Updater.Provider.EncryptionKey);
                        clientsXml.SelectSingleNode(@"//headless/server/country").InnerText = zentaVio.Encryption.EncryptString(MySession.Current.User.Country, Settings.Updater.Provider.EncryptionKey);

                        clientsXml.Save(xmlFile);
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine("LoadUserData error in updating clients.xml: " + e.Message, true);
                    }
                }


                // save settings
                Settings.Updater.UserData = UD;
                // The raw response is kept in memory in every case but saved to disk only when it
                // came from the server.
                if (forceFromInternet)
                    Settings.Updater.Write();
            }
            catch (Exception e)
            {
                // Any parse or lookup failure resets the user and clears and saves the stored
                // response. For example, an empty server reply splits into one empty field,
                // int.Parse fails, and the next start without internet finds nothing stored.
                Logger.WriteLine("LoadUserData error: " + e.Message, true);
                MySession.Current.User.Reset();
                Settings.Updater.UserData = string.Empty;
                Settings.Updater.Write();
            }
        }

        /// <summary>
        /// enable or not application' features based on online user profile, takes an input string with options separated by comma in a '+option' or '-option' fashion
        /// available options: documentation, selection, oop, search, catalog, cloud, measures, ts11300, detfisc, ct, valcee, prices, beta_units
        /// </summary>
        public static void DecodeUserExtraFeatures(string featuresList)
        {
            try
            {
                // Null or empty input leaves every flag unchanged.
                if (string.IsNullOrEmpty(featuresList))
                    return;
                foreach (string feat in featuresList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Only a leading '+' enables; any other first character, not just '-',
                    // disables. Entries are applied in order, so in "+cloud,-cloud" the later
                    // entry wins.
                    bool value = feat.StartsWith("+");
                    // The first character is always removed before matching, so "cloud" without a
                    // sign is read as "loud" and ignored, like any unknown name.
                    switch (feat.Substring(1))
                    {
                        case "documentation":
                            AppFeatures.ShowDocumentation = value;
                            break;
                        case "selection":
                            AppFeatures.ShowSelection = value;
                            break;
                        case "oop":
                            AppFeatures.ShowOOP = value;
                            break;
                        case "search":
                            AppFeatures.ShowSearch = value;
                            break;
                        case "catalog":
                            AppFeatures.ShowCatalog = value;
                            break;
                        case "cloud":
                            AppFeatures.ShowCloud = value;
                            break;
                        case "measures":
                            AppFeatures.ShowMeasures = value;
                            break;
                        case "ts11300":
                            AppFeatures.ShowTS11300 = value;
                            break;
                        case "detfisc":
                            AppFeatures.ShowDetFisc = value;
                            break;
                        case "ct":
                            AppFeatures.ShowContoTermico = value;
                            break;
                        case "valcee":
                            AppFeatures.ShowValCEE = value;
                            break;
                        case "history":
                            AppFeatures.ShowHistory = value;
                            break;
                        case "beta_units":
                            AppFeatures.ShowBetaUnits = value;
                            break;
                        case "prices":
                            MySession.Current.User.ShowIndexes = value;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine("DecodeUserExtraFeatures error: " + e.Message, true);
            }
        }
        #endregion

        #region common widgets functions

        /// <summary>
        /// load for one control and for all the children the text from resource file
        /// </summary>
        public static void ApplyResourceToControl(Generic.ResourceManagers resource, Control control)
        {
            // The control's Name is the resource key. When the lookup is empty, the control keeps
            // its current text.
            string localized = Generic.GetLocalizedString(resource, control.Name);
            if (!string.IsNullOrEmpty(localized))
                control.Text = localized.Replace(@"\n", Environment.NewLine);
            // Recurses into every nested child, so a whole form can be localized with one call on
            // the form.
            foreach (Control child in control.Controls)
            {
                ApplyResourceToControl(resource, child);
            }
        }

        /// <summary>
        /// resize combobox' dropdownlist width to fit the longest language
        /// </summary>
        public static void SetDropDownListWidth(this System.Windows.Forms.ComboBox combobox)
        {
            // loop through the collection of items finding the max width
            int maxWidth = combobox.DropDownWidth;
            using (Graphics graphics = combobox.CreateGraphics())
            {
                foreach (string item in combobox.Items)
                {
                    // The width starts at the current DropDownWidth and only grows to the widest
                    // measured item; it never shrinks. Items are enumerated as strings, so a
                    // non-string item throws.
                    Size constraintSize = new Size(maxWidth, combobox.DropDownHeight);
                    Size textSize = TextRenderer.MeasureText(graphics, item, combobox.Font, constraintSize, TextFormatFlags.VerticalCenter | TextFormatFlags.LeftAndRightPadding);
                    maxWidth = Math.Max(maxWidth, textSize.Width);
                }
            }
            combobox.DropDownWidth = maxWidth;
        }
        public static void SetDropDownListWidth(this MetroFramework.Controls.MetroComboBox combobox)
        {
            // loop through the collection of items finding the max width
            int maxWidth = combobox.DropDownWidth;
            using (Graphics graphics = combobox.CreateGraphics())
            {
                foreach (string item in combobox.Items)
                {
                    Size constraintSize = new Size(maxWidth, combobox.DropDownHeight);
                    // Measures with the font MetroFonts builds from the control's FontSize and
                    // FontWeight, not with the Font property.
                    Size textSize = TextRenderer.MeasureText(graphics, item, MetroFramework.MetroFonts.ComboBox(combobox.FontSize, combobox.FontWeight), constraintSize, TextFormatFlags.VerticalCenter | TextFormatFlags.LeftAndRightPadding);
                    maxWidth = Math.Max(maxWidth, textSize.Width);
                }
            }
            combobox.DropDownWidth = maxWidth;
        }

        public static void EnableCheckBox(CheckBox checkbox, bool enable)
        {
            // Disabling also unchecks, so a disabled box never stays selected; enabling leaves the
            // checked state unchanged.
            checkbox.Enabled = enable;
            if (!enable)
            {
                checkbox.Checked = false;
            }
        }
        public static void EnableCheckBox(MetroFramework.Controls.MetroCheckBox checkbox, bool enable)
        {
            checkbox.Enabled = enable;
            if (!enable)
            {
                checkbox.Checked = false;
            }
        }
        public static void EnableToggle(Magellano.Tools.BasicToggleRow toggle, bool enable)
        {
            toggle.Enabled = enable;
            if (!enable)
            {
                toggle.Checked = false;
            }
        }

        /// <summary>
        /// gets the property' name of a label via Linq
        /// </summary>
        public static string GetMemberName<T>(System.Linq.Expressions.Expression<Func<T>> memberExpression)
        {
            // The lambda body must be a member access. For example, () => settings.Width gives
            // "Width"; a method call or constant throws an InvalidCastException.
            System.Linq.Expressions.MemberExpression expressionBody = (System.Linq.Expressions.MemberExpression)memberExpression.Body;
            return expressionBody.Member.Name;
        }

        /// <summary>
        /// returns bootstrap color for each possible result
        /// </summary>
        public static System.Drawing.Color GetResultColor(Aldenex.RalvaNo.AttributeResult result)
        {
            System.Drawing.Color returned;
            // Background colours for each result kind; any other value gives white.
            switch (result)
            {
                case Aldenex.RalvaNo.AttributeResult.Bad:
                    returned = ColorTranslator.FromHtml("#f2dede");
                    break;
                case Aldenex.RalvaNo.AttributeResult.Good:
                    returned = ColorTranslator.FromHtml("#dff0d8");
                    break;
                case Aldenex.RalvaNo.AttributeResult.Compliant:
                    returned = ColorTranslator.FromHtml("#fcf8e3");
                    break;
                case Aldenex.RalvaNo.AttributeResult.Oversized:
                    returned = ColorTranslator.FromHtml("#d9edf7");
                    break;
                default:
                    returned = Color.White;
                    break;
            }
            return returned;
        }

        /// <summary>
        /// returns Result as string with no reference to units
        /// </summary>
        public static string GetResultName(Aldenex.RalvaNo.AttributeResult result)
        {
            string returned;
            // Text comes from static fields of valnoLio.Selection; an unlisted result gives an
            // empty string.
            switch (result)
            {
                case Aldenex.RalvaNo.AttributeResult.Bad:
                    returned = valnoLio.Selection.results_color_bad;
                    break;
                case Aldenex.RalvaNo.AttributeResult.Good:
                    returned = valnoLio.Selection.results_color_good;
                    break;
                case Aldenex.RalvaNo.AttributeResult.Compliant:
                    returned = valnoLio.Selection.results_color_compliant;
                    break;
                case Aldenex.RalvaNo.AttributeResult.Oversized:
                    returned = valnoLio.Selection.results_color_oversized;
                    break;
                default:
                    returned = string.Empty;
                    break;
            }
            return returned;
        }

        /// <summary>
        /// makes return string to chilled water units uniform
        /// </summary>
        public static string GetEN14511label(Aldenex.ChillerSelector.Calculator.CalculationRules rule, string language = null)
        {
            // A language the session does not support, including null, falls back to the
            // application language before the lookup.
            if (!MySession.Current.oLang.IsSupported(language))
                language = MySession.Current.oLang.Application;

            string returned;
            switch (rule)
            {
                case Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2004:
                    returned = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "EN14511_2004", language);
                    break;
                case Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2011:
                    returned = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "EN14511_2011", language);
                    break;
                case Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2013:
                    returned = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "EN14511_2013", language);
                    break;
                case Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2018:
                    returned = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "EN14511_2018", language);
                    break;
                case Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2022:
                    returned = ResX(Generic.ResourceManagers.MagellanoGlobalResources, "EN14511_2022", language);
                    break;
                default:
                    returned = string.Empty;
                    break;
            }
            return returned;
        }

        /// <summary>
        /// true when the text is one of the values
        /// </summary>
        public static bool IsWithin(this string text, params string[] values) => Array.IndexOf(values, text) >= 0;

        /// <summary>
        /// wrap function to get the window form containing the calling control
        /// </summary>
        public static T FindControl<T>(object obj) where T : Control
        {
            // cast param to System.Windows.Forms.Control
            var control = obj as Control;
            // Walks up the Parent chain and returns the control itself or its nearest ancestor of
            // type T. It returns null when obj is not a Control or no ancestor matches.
            if (control == null)
                return null;
            // try casting
            var ret = control as T;
            // if we failed go up in the hierarchy
            if (ret == null && control.Parent != null)
                return FindControl<T>(control.Parent);

            return ret;
        }
        #endregion

        #region PDF & Mail functions
        /// <summary>
        /// saves a document as PDF
        /// </summary>
        public static bool SavePDF(string filePath, string title, Document document)
        {
            try
            {
                var oPDF = new PdfRenderer();

                // An empty document throws inside the try, so it is logged and reported as false
                // like any other rendering failure.
                if (document.IsEmpty())
                {
                    throw new Exception("Output document is empty");
                }

                oPDF.PaperSize = (PageSize)Settings.Printer.PaperSize;
                // Each margin from the printer settings is multiplied by 0.254 and truncated; for
                // example, 100 becomes 25.
                oPDF.PaperMargins = new PageMargins() { Bottom = (int)(Settings.Printer.MarginBottom * 0.254), Left = (int)(Settings.Printer.MarginLeft * 0.254), Right = (int)(Settings.Printer.MarginRight * 0.254), Top = (int)(Settings.Printer.MarginTop * 0.254) };
                oPDF.ShowDate = document.PrintDate;
                oPDF.ShowPageNumbers = document.PrintPageNumbers;
                oPDF.ShowHeaderAndFooter = document.PrintHeaderAndFooter;

                oPDF.Author = ApplicationInfo.CompanyName;
                oPDF.Producer = GetProductNameAndVersion();
                oPDF.Title = title;
                // The document's sidCode goes into the PDF comments, and null becomes an empty
                // string.
                oPDF.Comments = document.sidCode ?? string.Empty;
                oPDF.Header = document.CustomizeHeaderSection;
                // The footer reads "<company> - <product> v<version>", so it follows any
                // rebranding Customize applied.
                oPDF.Footer = ApplicationInfo.CompanyName + " - " + oPDF.Producer;
                oPDF.CompanyLogo = ApplicationInfo.DocumentLogo;

                oPDF.RenderPDF(document, filePath);
            }
            catch (Exception error)
            {
                Logger.WriteLine("Error saving file: " + error.Message, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// saves a document as memory stream
        /// </summary>
        public static bool SavePDF(System.IO.Stream stream, bool closeStream,
            string title, Document document)
        {
            try
            {
                var oPDF = new PdfRenderer();

                if (document.IsEmpty())
                {
                    throw new Exception("Output document is empty");
                }

                oPDF.PaperSize = (PageSize)Settings.Printer.PaperSize;
                oPDF.PaperMargins = new PageMargins() { Bottom = (int)(Settings.Printer.MarginBottom * 0.254), Left = (int)(Settings.Printer.MarginLeft * 0.254), Right = (int)(Settings.Printer.MarginRight * 0.254), Top = (int)(Settings.Printer.MarginTop * 0.254) };
                oPDF.ShowDate = document.PrintDate;
                oPDF.ShowPageNumbers = document.PrintPageNumbers;
                oPDF.ShowHeaderAndFooter = document.PrintHeaderAndFooter;

                oPDF.Author = ApplicationInfo.CompanyName;
                oPDF.Producer = GetProductNameAndVersion();
                oPDF.Title = title;
                oPDF.Comments = document.sidCode ?? string.Empty; ;
                oPDF.Header = document.CustomizeHeaderSection; ;
                oPDF.Footer = ApplicationInfo.CompanyName + " - " + oPDF.Producer;
                oPDF.CompanyLogo = ApplicationInfo.DocumentLogo;

                // The renderer decides whether to close the stream, based on closeStream.
                oPDF.RenderPDF(document, stream, closeStream);
            }
            catch (Exception error)
            {
                Logger.WriteLine("Error saving stream: " + error.Message, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// saves a document as RTF
        /// </summary>
        public static bool SaveRTF(string filePath, string title, Document document)
        {
            try
            {
                var oPDF = new PdfRenderer();

                if (document.IsEmpty())
                {
                    throw new Exception("Output document is empty");
                }

                oPDF.PaperSize = (PageSize)Settings.Printer.PaperSize;
                oPDF.PaperMargins = new PageMargins() { Bottom = (int)(Settings.Printer.MarginBottom * 0.254), Left = (int)(Settings.Printer.MarginLeft * 0.254), Right = (int)(Settings.Printer.MarginRight * 0.254), Top = (int)(Settings.Printer.MarginTop * 0.254) };
                oPDF.ShowDate = document.PrintDate;
                // RTF output never shows page numbers, whatever the document asks for.
                oPDF.ShowPageNumbers = false;
                oPDF.ShowHeaderAndFooter = document.PrintHeaderAndFooter;

                oPDF.Author = ApplicationInfo.CompanyName;
                oPDF.Producer = GetProductNameAndVersion();
                oPDF.Title = title;
                oPDF.Comments = document.sidCode ?? string.Empty;
                oPDF.Header = document.CustomizeHeaderSection;
                oPDF.Footer = ApplicationInfo.CompanyName + " - " + oPDF.Producer;
                oPDF.CompanyLogo = ApplicationInfo.DocumentLogo;

                oPDF.RenderRTF(document, filePath);
            }
            catch (Exception error)
            {
                Logger.WriteLine("Error saving file: " + error.Message, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// saves a document as RTF
        /// </summary>
        public static string SaveRTF(string title, Document document)
        {
            try
            {
                var oPDF = new PdfRenderer();

                if (document.IsEmpty())
                {
                    throw new Exception("Output document is empty");
                }

                oPDF.PaperSize = (PageSize)Settings.Printer.PaperSize;
                oPDF.PaperMargins = new PageMargins() { Bottom = (int)(Settings.Printer.MarginBottom * 0.254), Left = (int)(Settings.Printer.MarginLeft * 0.254), Right = (int)(Settings.Printer.MarginRight * 0.254), Top = (int)(Settings.Printer.MarginTop * 0.254) };
                oPDF.ShowDate = document.PrintDate;
                oPDF.ShowPageNumbers = false;
                oPDF.ShowHeaderAndFooter = document.PrintHeaderAndFooter;

                oPDF.Author = ApplicationInfo.CompanyName;
                oPDF.Producer = GetProductNameAndVersion();
                oPDF.Title = title;
                oPDF.Comments = document.sidCode ?? string.Empty;
                oPDF.Header = document.CustomizeHeaderSection;
                oPDF.Footer = ApplicationInfo.CompanyName + " - " + oPDF.Producer;
                oPDF.CompanyLogo = ApplicationInfo.DocumentLogo;

                // Returns the RTF text itself; any failure, including an empty document, gives an
                // empty string.
                return oPDF.RenderRTF(document);
            }
            catch (Exception error)
            {
                Logger.WriteLine("Error saving file: " + error.Message, true);
                return string.Empty;
            }
        }

        /// <summary>
        /// saves a document as XLS
        /// </summary>
        public static bool SaveXLS(string filePath, string title, Document document)
        {
            try
            {
                var oXls = new PageDocument.Renderers.ExcelRenderer();

                if (document.IsEmpty())
                {
                    throw new Exception("Output document is empty");
                }

                oXls.Author = GetProductNameAndVersion();
                oXls.Company = ApplicationInfo.CompanyName;
                oXls.CompanyLogo = ApplicationInfo.DocumentLogo;
                oXls.Title = title;
                oXls.Comments = document.sidCode ?? string.Empty;
                oXls.Header = document.CustomizeHeaderSection;
                // Returns the renderer's own result, so a false from ExcelRenderer passes through
                // without being logged.
                return oXls.Render(document, filePath);
            }
            catch (Exception error)
            {
                Logger.WriteLine("Error saving file: " + error.Message, true);
                return false;
            }
        }

        /// <summary>
        /// save a document as XLS (memory stream)
        /// </summary>
        public static bool SaveXLS(System.IO.Stream stream, bool closeStream,
            string title, Document document)
        {
            try
            {
                var oXls = new PageDocument.Renderers.ExcelRenderer();

                if (document.IsEmpty())
                {
                    throw new Exception("Output document is empty");
                }

                oXls.Author = GetProductNameAndVersion();
                oXls.Company = ApplicationInfo.CompanyName;
                oXls.CompanyLogo = ApplicationInfo.DocumentLogo;
                oXls.Title = title;
                oXls.Comments = document.sidCode ?? string.Empty;
                oXls.Header = document.CustomizeHeaderSection;

                bool success = oXls.Render(document, stream);
                // The stream is closed only after a render that did not throw; if rendering
                // throws, the stream stays open for the caller.
                if (closeStream)
                    stream.Close();
                return success;
            }
            catch (Exception error)
            {
                Logger.WriteLine("Error saving stream: " + error.Message, true);
                return false;
            }
        }


        /// <summary>
        /// just the product name and version separated by 'v'
        /// </summary>
        public static string GetProductNameAndVersion()
        {
            return string.Format("{0} v{1}", (ApplicationInfo.ProductName), ApplicationInfo.ProductFullVersion);
        }

        /// <summary>
        /// opens a new mail with 'title' as subject and 'filePath' as attachment
        ///
        /// if sendTo is null the default mail client will prompt to the user a receiver' mail
        /// </summary>
        public static bool SendViaMail(string title, string filePath, string sendTo = null)
        {
            // Opens a mail in the default client with the attachment and recipient only when they
            // are given. Without a recipient, the mail client asks the user for one.
            var mail = new Tools.SimpleMapi();
            if (!string.IsNullOrEmpty(filePath))
                mail.Attach(filePath);
            if (!string.IsNullOrEmpty(sendTo))
                mail.AddRecipient(sendTo);

            // The subject always starts with the product name and a colon.
            if (!mail.Send(ApplicationInfo.ProductName + ": " + title, string.Empty, true))
            {
                Logger.WriteLine("Send mail error: " + mail.Error(), true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// same as above, but with a 'body'
        /// </summary>
        public static bool SendViaMail(string title, string body, string filePath, string sendTo = null)
        {
            var mail = new Tools.SimpleMapi();
            if (!string.IsNullOrEmpty(filePath))
                mail.Attach(filePath);
            if (!string.IsNullOrEmpty(sendTo))
                mail.AddRecipient(sendTo);

            if (!mail.Send(ApplicationInfo.ProductName + ": " + title, body, true))
            {
                Logger.WriteLine("Send mail error: " + mail.Error(), true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// creates a PDF with a 'title' from a 'document' and attaches it to a mail
        /// </summary>
        public static bool SendViaMail(string title, Document document, string sendTo = null)
        {
            // The PDF is written to the temp folder as "<title>.pdf", so a second call with the
            // same title overwrites the earlier file.
            var filePath = Path.Combine(Path.GetTempPath(), title + ".pdf");
            try
            {
                if (SavePDF(filePath, title, document))
                {
                    var mail = new Tools.SimpleMapi();
                    mail.Attach(filePath);

                    if (sendTo != null)
                        mail.AddRecipient(sendTo);

                    // A failed send is only logged, and a failed SavePDF skips the mail. In both
                    // cases the method returns true; only an exception gives false.
                    if (!mail.Send(ApplicationInfo.ProductName + ": " + title, string.Empty, true))
                        Logger.WriteLine("Send mail error: " + mail.Error(), true);
                }
            }
            catch (Exception error)
            {
                Logger.WriteLine("Error attaching file to mail: " + error.Message, true);
                return false;
            }
            return true;
        }
        #endregion

        #region MetroFramework widgets

        /// <summary>
        /// MetroFramework Tile Control wraps text adding Environment.NewLine at the middle word
        /// </summary>
        public static void MetroTileWrap(MetroFramework.Controls.MetroTile tile, string text)
        {
            // Pixel margin taken from the tile width before deciding whether the text fits on one
            // line.
            int paddingFudge = 6;

            // Requirements for operation:
            if (tile == null)
                return;
            if (text == null)
            {
                tile.Text = string.Empty;
                return;
            }

            // Existing line breaks, both the literal backslash-n and real newlines, become spaces
            // so the text can be re-wrapped from scratch.
            text = text.Replace(@"\n", " ");
            text = text.Replace(Environment.NewLine, " ");

            // Only one word? We can't wrap. Could truncate, let MetroFrameWork handle this
            if (!text.Contains(" "))
            {
                tile.Text = text;
                return;
            }

            var words = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // This holds all our word lengths
            int[] lengths = new int[words.Length];

            // This will calculate the width of each word and keep it in an integer array.
            // I attempt to add each words length because it wont be the same width when they are appended together.
            using (System.Drawing.Graphics graphics = tile.CreateGraphics())
            {
                var font = MetroFramework.MetroFonts.Tile(tile.TileTextFontSize, tile.TileTextFontWeight);
                for (int i = 0; i < words.Length; i++)
                {
                    // Every word except the last two is measured with a trailing space, and the
                    // widths are added to estimate the width of the whole line.
                    System.Drawing.Size constraintSize
                        = TextRenderer.MeasureText(graphics, words[i] + ((i < words.Length - 2) ? " " : ""), font);
                    lengths[i] = constraintSize.Width;
                }
            }
            // If we are lucky, we don't need to wrap, add padding for each word space, since we're at the end of the words, no need to add padding
            if (lengths.Sum() < (tile.Width - paddingFudge))
            {
                // The estimated total fits inside the tile, so the text is shown on one line.
                tile.Text = text;
                return;
            }

            // Simple, take the two words, assign one to each line.
            if (words.Length == 2)
            {
                // Two words always go one per line.
                tile.Text = string.Join(Environment.NewLine, words);
                return;
            }
            /* Do the math to determine where we need to split the text by keeping track of the widths and look for the median back through the width array.
             */

            // Here in the loop we find the middle of our word arrays and use System.Linq to take that many elements from each end to create strings to evaluate the widths again
            int limit = 0;
            // Counts how many leading words stay on the first line. The loop grows limit until the
            // first limit+1 widths reach or pass the rest; the first line then gets limit words.
            // For widths [30,40,20,50], limit=0 gives 30 < 110, then limit=1 gives 70 < 70, which
            // is false, so the first line holds one word and the second three. A result of 0 is
            // raised to 1 so the first line is never empty.
            while (lengths.Take(limit + 1).Sum() < lengths.Skip(limit + 1).Sum())
            {
                limit++;
            }
            // Fix just in case we're too close to the beginning
            if (limit == 0)
                limit++;

            // Simple build our return value now
            tile.Text = string.Join(" ", words.Take(limit).ToArray()) + Environment.NewLine + string.Join(" ", words.Skip(limit).ToArray());
        }
        #endregion

        #region Bootstrap colors helper functions
        public enum AlertColorElements { Background, Border, Text, };
        public enum AlertColorTypes { Primary, Secondary, Success, Danger, Warning, Info };

        /// <summary>
        /// Returns the colour for one element (background, border or text) of an alert type. Each
        /// element has its own table, and only the matching block assigns a value.
        /// </summary>
        public static Color AlertColorsToRGB(AlertColorTypes type, AlertColorElements element)
        {
            // An element or type outside the tables keeps this black default.
            Color returned = Color.Black;
            if (element == AlertColorElements.Border)
                switch (type)
                {
                    case AlertColorTypes.Primary:
                        returned = Color.FromArgb(184, 218, 255);
                        break;
                    case AlertColorTypes.Secondary:
                        returned = Color.FromArgb(214, 216, 219);
                        break;
                    case AlertColorTypes.Success:
                        returned = Color.FromArgb(195, 230, 203);
                        break;
                    case AlertColorTypes.Danger:
                        returned = Color.FromArgb(245, 198, 203);
                        break;
                    case AlertColorTypes.Warning:
                        returned = Color.FromArgb(255, 238, 186);
                        break;
                    case AlertColorTypes.Info:
                        returned = Color.FromArgb(190, 229, 235);
                        break;
                }
            if (element == AlertColorElements.Background)
                switch (type)
                {
                    case AlertColorTypes.Primary:
                        returned = Color.FromArgb(204, 229, 255);
                        break;
                    case AlertColorTypes.Secondary:
                        returned = Color.FromArgb(226, 227, 229);
                        break;
                    case AlertColorTypes.Success:
                        returned = Color.FromArgb(212, 237, 218);
                        break;
                    case AlertColorTypes.Danger:
                        returned = Color.FromArgb(248, 215, 218);
                        break;
                    case AlertColorTypes.Warning:
                        returned = Color.FromArgb(255, 243, 205);
                        break;
                    case AlertColorTypes.Info:
                        returned = Color.FromArgb(209, 236, 241);
                        break;
                }
            if (element == AlertColorElements.Text)
                switch (type)
                {
                    case AlertColorTypes.Primary:
                        returned = Color.FromArgb(0, 64, 133);
                        break;
                    case AlertColorTypes.Secondary:
                        returned = Color.FromArgb(56, 61, 65);
                        break;
                    case AlertColorTypes.Success:
                        returned = Color.FromArgb(21, 87, 36);
                        break;
                    case AlertColorTypes.Danger:
                        returned = Color.FromArgb(114, 28, 36);
                        break;
                    case AlertColorTypes.Warning:
                        returned = Color.FromArgb(133, 100, 4);
                        break;
                    case AlertColorTypes.Info:
                        returned = Color.FromArgb(12, 84, 96);
                        break;
                }
            return returned;
        }

        #endregion
    }
}
