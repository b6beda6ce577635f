global using Settings = SettingsManager.Settings;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using zentaVio;
using Magellano;

namespace SettingsManager
{
    /// <summary>
    /// The user's settings, by section, kept in one XML file in the user's application data.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// XmlSerializer saves the public fields. The initializers are the values used when the
        /// file or an element is missing.
        /// </summary>
        public class ApplicationSection
        {
            public string ApplicationLanguage = "en";
            public string DocumentationLanguage = "en";
            public string Catalog = string.Empty;
            public string DocumentationPath = string.Empty;
            /// <summary>
            /// Built from the updater address in the application settings each time a section is
            /// created.
            /// </summary>
            public string DocumentationWebPath = Magellano.Properties.Settings.Default.Magellano_Updater + "doc/";
            public string PreviousVersion = "0.0.0.0";
            public bool HeadlessMode;
            public bool ShowOOP;
            public bool ShowWinTip;
            public bool UseInternalPdfViewer = true;
            public bool WindowMaximized;
            public Rectangle WindowPosition;
            /// <summary>
            /// Not saved; it is computed again on every read.
            /// </summary>
            [XmlIgnore] public string MachineId => FingerPrint.Value();
            /// <summary>
            /// Saves every section, not just this one.
            /// </summary>
            public void Write() => Settings.Write();
        }

        public class ProviderSection
        {
            public string EncryptionKey = "fenlavik";
        }

        public class UpdaterSection
        {
            public bool CheckUpdates = true;
            /// <summary>
            /// XmlSerializer does not store a TimeSpan's value, so it is kept as ticks under the
            /// element name CheckWhen. For example, 12 h is 432,000,000,000.
            /// </summary>
            [XmlIgnore] public TimeSpan CheckWhen = new TimeSpan(12, 0, 0);
            [XmlElement("CheckWhen")] public long CheckWhenTicks { get => CheckWhen.Ticks; set => CheckWhen = new TimeSpan(value); }
            public DateTime LastConnection = new DateTime(1969, 7, 25);
            public int UpdateAttempts;
            public bool UpdateACCEX, UpdateBIM, UpdateBOOK, UpdateDWG, UpdateSHEETS;
            public long SizeACCEX, SizeBIM, SizeBOOK, SizeDWG, SizeSHEETS;
            public string UserMail = string.Empty;
            public string UserPassword = string.Empty;
            public string UserData = string.Empty;
            public ProviderSection Provider = new ProviderSection();
            public void Write() => Settings.Write();
        }

        public class PricesSection
        {
            public bool Show;
            public double Multiplier = 1.0;
            public string Currency = "#";
            public int PercentOff_AW, PercentOff_FC, PercentOff_WW;
            [XmlIgnore] public Generic.IndexNumbers Which = Generic.IndexNumbers.NONE;
            /// <summary>
            /// The enum is stored as its integer, so renaming members does not break saved files.
            /// An integer matching no member is accepted as it is.
            /// </summary>
            [XmlElement("Which")] public int WhichValue { get => (int)Which; set => Which = (Generic.IndexNumbers)value; }
        }

        public class MeasureSystemSection
        {
            [XmlIgnore] public Generic.MeasureSystem.Systems SystemIndex = Generic.MeasureSystem.Systems.INTERNATIONAL_SYSTEM;
            /// <summary>
            /// Stored as an integer for the same reason as Prices.Which.
            /// </summary>
            [XmlElement("SystemIndex")] public int SystemIndexValue { get => (int)SystemIndex; set => SystemIndex = (Generic.MeasureSystem.Systems)value; }
            public string CustomSettings = string.Empty;
        }

        public class PrinterSection
        {
            public int PaperSize = -1;
            public int MarginTop = 40, MarginRight = 40, MarginBottom = 40, MarginLeft = 40;
            public bool ShowHeaderFooter = true;
            public bool ShowPageNumbers = true;
            public string ContactImage = string.Empty;
            public string ContactInfos = string.Empty;
        }

        public class ProxySection
        {
            public bool Enabled;
            public string Address = string.Empty;
            public int Port = 8080;
            public string User = string.Empty;
            public string Password = string.Empty;
            public string Domain = string.Empty;
        }

        /// <summary>
        /// The whole file: one element a section.
        /// </summary>
        public class Sections
        {
            public ApplicationSection Application = new ApplicationSection();
            public UpdaterSection Updater = new UpdaterSection();
            public PricesSection Prices = new PricesSection();
            public MeasureSystemSection MeasureSystem = new MeasureSystemSection();
            public PrinterSection Printer = new PrinterSection();
            public ProxySection Proxy = new ProxySection();
        }

        /// <summary>
        /// The settings file: %APPDATA%\&lt;program&gt;\settings.xml.
        /// </summary>
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Path.GetFileNameWithoutExtension((Assembly.GetEntryAssembly() ?? typeof(Settings).Assembly).Location), "settings.xml");

        /// <summary>
        /// Static fields initialize in text order, so FilePath and serializer must stay above
        /// current, because Read uses both.
        /// </summary>
        static readonly XmlSerializer serializer = new XmlSerializer(typeof(Sections));
        static Sections current = Read();

        /// <summary>
        /// These return the live section objects. After Reset, references obtained earlier point at
        /// sections that are no longer saved.
        /// </summary>
        public static ApplicationSection Application => current.Application;
        public static UpdaterSection Updater => current.Updater;
        public static PricesSection Prices => current.Prices;
        public static MeasureSystemSection MeasureSystem => current.MeasureSystem;
        public static PrinterSection Printer => current.Printer;
        public static ProxySection Proxy => current.Proxy;

        /// <summary>
        /// The saved settings; the defaults when there is no file or it cannot be read.
        /// </summary>
        static Sections Read()
        {
            try
            {
                // A missing file yields the defaults without any log entry.
                if (File.Exists(FilePath))
                    using (var stream = File.OpenRead(FilePath))
                        return (Sections)serializer.Deserialize(stream);
            }
            catch (Exception ex)
            {
                // Malformed XML or an unreadable file falls back to the defaults; the next Write
                // replaces the file.
                Logger.WriteLine("Settings: cannot read " + FilePath + ": " + ex.Message, true);
            }
            return new Sections();
        }

        public static void Write()
        {
            // Creates the program's folder on first save, and does nothing if it exists. I/O
            // errors from here on reach the caller.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
                serializer.Serialize(stream, current);
        }

        /// <summary>
        /// Back to the defaults, written to the file.
        /// </summary>
        public static void Reset()
        {
            // The previous section objects are discarded, not reset in place.
            current = new Sections();
            Write();
        }
    }
}
