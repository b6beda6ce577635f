using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Forms;
using Magellano;
using Magellano.CloudingService;
using Magellano.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SettingsManager;
using zentaVio;
using Xunit;
using static FanCoilCoolerScreenTests;

// The servers the program calls, through their stand-ins (stubs/UpdateServer, stubs/CloudService), each started here
// on a free loopback port over a new folder and stopped at the end.
public class ServerTests
{
    static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    static Process Start(string exe, string folder, out string url)
    {
        // Port 0 lets the system pick a free port. The listener is stopped so the server can bind
        // it.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin", exe);
        // The server gets the folder and the port as arguments. Output is redirected so its ready
        // line can be read.
        var p = Process.Start(new ProcessStartInfo("mono", $"\"{path}\" \"{folder}\" {port}") { UseShellExecute = false, RedirectStandardOutput = true });
        // ReadLine blocks until the server writes. Null means it exited first.
        Assert.NotNull(p.StandardOutput.ReadLine());   // its first line comes once it listens
        url = $"http://127.0.0.1:{port}/";
        return p;
    }

    [Fact]
    public void UpdaterFindsTheServedVersionAndDownloadsTheDocumentation()
    {
        string root = NewFolder(), docs = NewFolder();
        // A version folder above any installed version makes the update available.
        Directory.CreateDirectory(Path.Combine(root, "app", "999.0.0.0"));
        File.WriteAllText(Path.Combine(root, "app", "999.0.0.0", "setup.msi"), "msi");
        Directory.CreateDirectory(Path.Combine(root, "doc", "schede"));
        File.WriteAllText(Path.Combine(root, "doc", "docTable.edb"), "table");
        File.WriteAllText(Path.Combine(root, "doc", "schede", "sheet.pdf"), "%PDF sheet");
        var server = Start("UpdateServer.exe", root, out string url);
        try
        {
            // The address setting (internal Properties.Settings), the documentation folder and the sheets option.
            var settings = typeof(Updater).Assembly.GetType("Magellano.Properties.Settings");
            ((System.Configuration.SettingsBase)settings.GetProperty("Default").GetValue(null))["Magellano_Updater"] = url;
            zentaVio.Generic.PRODUCT_DOCUMENTS = docs;
            Settings.Updater.UpdateSHEETS = true;

            // The check while the application download is under way (its request held here, unanswered), as Run goes on
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
            // This listener accepts the download request but never answers, keeping the download
            // under way.
            var setup = new TcpListener(IPAddress.Loopback, 0);
            setup.Start();
            typeof(Updater).GetField("remoteCommand", hidden).SetValue(null, new[] { "run", $"http://127.0.0.1:{((IPEndPoint)setup.LocalEndpoint).Port}/setup.msi", "", "", "" });
            // Wait covers only the start calls; the workers keep running.
            Task.Run(() =>
            {
                typeof(Updater).GetMethod("InitWorkers", hidden).Invoke(null, null);
                typeof(Updater).GetMethod("UpdateApplication", hidden).Invoke(null, null);
            }).Wait();
            // Disposing the client and stopping the listener drops the held request. The updater
            // reports that as ApplicationUpdateAborted.
            using (setup.AcceptTcpClient())
                Assert.Equal(Updater.AvailableUpdateStates.Yes, Updater.IsUpdateAvailable());
            setup.Stop();
            Assert.True(SpinWait.SpinUntil(() => Updater.ErrorCode == Updater.ErrorCodes.ApplicationUpdateAborted, 30000));
            // The error code is reset so the documentation step starts from None.
            typeof(Updater).GetField("_errCode", hidden).SetValue(null, Updater.ErrorCodes.None);

            // The documentation update as Run starts it once the server answered (Run itself first needs ping.asp).
            typeof(Updater).GetField("docPending", hidden).SetValue(null, true);
            Task.Run(() =>
            {
                typeof(Updater).GetMethod("InitWorkers", hidden).Invoke(null, null);
                typeof(Updater).GetMethod("UpdateDocumentation", hidden).Invoke(null, null);
            }).Wait();
            // IsPending clears once the workers end, with a 30 s limit.
            Assert.True(SpinWait.SpinUntil(() => !Updater.IsPending, 30000));
            Assert.Equal(Updater.ErrorCodes.None, Updater.ErrorCode);
            Assert.Equal("%PDF sheet", File.ReadAllText(Path.Combine(docs, "schede", "sheet.pdf")));
            Assert.Equal("table", File.ReadAllText(Path.Combine(docs, "docTable.edb")));
        }
        finally { server.Kill(); }
    }

    // An address setting of the program (internal Properties.Settings)
    static void SetAddress(string name, string url) =>
        ((System.Configuration.SettingsBase)typeof(Updater).Assembly.GetType("Magellano.Properties.Settings").GetProperty("Default").GetValue(null))[name] = url;

    [Fact]
    public void SignInLoadsTheRegisteredUserAndAWrongPasswordNone()
    {
        string root = NewFolder();
        Directory.CreateDirectory(Path.Combine(root, "users"));
        // The first line is the password; the second holds the pipe-separated user fields.
        File.WriteAllLines(Path.Combine(root, "users", "user@example.org"), new[] { "key", "7|Anna|Rossi|Evterix|Padova|IT|user@example.org|3" });
        var server = Start("UpdateServer.exe", root, out string url);
        try
        {
            SetAddress("Magellano_Login", url);
            // A settings file in a new folder leaves any existing one untouched.
            Settings.FilePath = Path.Combine(NewFolder(), "settings.xml");
            Settings.Updater.UserMail = "user@example.org";
            Settings.Updater.UserPassword = "key";
            Common.LoadUserData(true);
            Assert.True(MySession.Current.User.isLogged);
            // The stored country "IT" is read back lower case.
            Assert.Equal((7, "Rossi", "it", 3), (MySession.Current.User.ID, MySession.Current.User.Surname, MySession.Current.User.Country, MySession.Current.User.Level));

            Settings.Updater.UserPassword = "wrong";
            Common.LoadUserData(true);
            // A wrong password leaves the user signed out, with no exception.
            Assert.False(MySession.Current.User.isLogged);
        }
        finally { server.Kill(); MySession.Current.User.Reset(); }
    }

    [Fact]
    public void DatabasesAreOfferedOnlyWhenTheServedVersionIsNewer()
    {
        string root = NewFolder(), cwd = Environment.CurrentDirectory;
        Directory.CreateDirectory(Path.Combine(root, "db", "1.0.0"));
        File.WriteAllText(Path.Combine(root, "db", "1.0.0", "magData.3.zip"), "zip");
        var server = Start("UpdateServer.exe", root, out string url);
        using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\ALDENEX\MAGELLANO"))
        {
            // The previous value is kept so finally can restore or delete it.
            object installed = key.GetValue("installed");
            key.SetValue("installed", 1);
            try
            {
                SetAddress("Magellano_Updater", url);
                MainForm.demoMode = false;      // signed in (an earlier test may have left demo mode)
                // The updater finds magData.3.edb by a relative path, so the current directory
                // must be bin.
                Environment.CurrentDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin");
                // magData.3.edb here is 1.0.0, as served
                Assert.False(Updater.IsDataBasesUpdateAvailable());
                Directory.CreateDirectory(Path.Combine(root, "db", "1.1.0"));
                File.WriteAllText(Path.Combine(root, "db", "1.1.0", "magData.3.zip"), "zip");
                // 1.1.0 is newer than the local 1.0.0.
                Assert.True(Updater.IsDataBasesUpdateAvailable());
            }
            finally
            {
                server.Kill();
                Environment.CurrentDirectory = cwd;
                if (installed == null) key.DeleteValue("installed"); else key.SetValue("installed", installed);
            }
        }
    }

    [Fact]
    public void SelectionSavedToTheCloudIsListedAndReadBack()
    {
        var server = Start("CloudService.exe", NewFolder(), out string url);
        try
        {
            var cloud = new magCloud { Url = url + "service.asmx" };
            // The returned ID is the key the list and the read use.
            int id = cloud.AddSelection("user@example.org", "key", "1.0.0.0", "chiller_air", "NRK", "EU", "NRK0100", "Office", "{\"unit\":\"NRK0100\"}");

            // The list comes back as a JSON array.
            Assert.Contains(JArray.Parse(cloud.GetAvailableSelections("user@example.org", "key")), s => (int)s["ID"] == id && (string)s["Description"] == "Office");
            Assert.Equal("{\"unit\":\"NRK0100\"}", cloud.GetSelection("user@example.org", "key", id));
        }
        finally { server.Kill(); }
    }

    [Fact]
    public void SelectionSavedFromACheckScreenIsListedAndOpenedAgain()
    {
        var server = Start("CloudService.exe", NewFolder(), out string url);
        try
        {
            var settings = typeof(Updater).Assembly.GetType("Magellano.Properties.Settings");
            ((System.Configuration.SettingsBase)settings.GetProperty("Default").GetValue(null))["Magellano_CloudingService_magCloud"] = url + "service.asmx";
            // the user as Common.LoadUserData leaves it after a login
            MySession.Current.User.Email = "user@example.org";
            MySession.Current.User.Password = "key";
            MySession.Current.User.isLogged = true;
            using (var main = new MainForm())
            {
                var screen = Open<Check_DC>(main, "WDR");
                screen.AirTemperature.InputValue = 35;
                Assert.Null(Calculate(screen));
                var results = Field<BackPanel>(screen, "show_results");

                // the results' cloud button, answering yes to its question (and closing any box the steps below show)
                string message = null;
                // A Forms timer ticks on the UI thread even while a modal box runs. It answers
                // every modal box with Yes and records its text.
                var timer = new System.Windows.Forms.Timer { Interval = 300, Enabled = true };
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        message = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) as string;
                        box.DialogResult = DialogResult.Yes;
                    }
                };
                // The click handler is invoked with the cloud button as sender, as a real click
                // would pass it.
                typeof(BackPanel).GetMethod("BottomButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(results, new object[] { results.Controls.Find("bbCloudUpload", true).Single(), EventArgs.Empty });
                // message holds the text of the last box shown.
                Assert.Equal(valnoLio.LocMain.Cloud_SaveOk, message);

                using (var list = new CloudList())
                {
                    // Showing the form loads its list.
                    list.Show();
                    var row = Assert.Single(list.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>());
                    Assert.Equal("WDR0821", row.Cells["CommercialCode"].Value);
                    CloudList.OpenSelection(main, Convert.ToInt32(row.Cells["ID"].Value));
                }
                var tabs = Field<TabControl>(main, "mainTabControl");
                var reopened = Assert.Single(tabs.SelectedTab.Controls.OfType<Check_DC>());
                // The reopened screen must hold the same unit data, compared as JSON.
                Assert.Equal(JsonConvert.SerializeObject(Field<Aldenex.RCDCSelector.Calculator.sRCDC>(screen, "UnitData")), JsonConvert.SerializeObject(Field<Aldenex.RCDCSelector.Calculator.sRCDC>(reopened, "UnitData")));
                // The timer is disposed before the main form so it stops answering boxes.
                timer.Dispose();
            }
        }
        finally { server.Kill(); MySession.Current.User.Reset(); }
    }
}
