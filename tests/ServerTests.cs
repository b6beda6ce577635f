using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Magellano;
using Magellano.CloudingService;
using Newtonsoft.Json.Linq;
using SettingsManager;
using Xunit;

// The servers the program calls, through their stand-ins (stubs/UpdateServer, stubs/CloudService), each started here
// on a free loopback port over a new folder and stopped at the end.
public class ServerTests
{
    static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    static Process Start(string exe, string folder, out string url)
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin", exe);
        var p = Process.Start(new ProcessStartInfo("mono", $"\"{path}\" \"{folder}\" {port}") { UseShellExecute = false, RedirectStandardOutput = true });
        Assert.NotNull(p.StandardOutput.ReadLine());   // its first line comes once it listens
        url = $"http://127.0.0.1:{port}/";
        return p;
    }

    [Fact]
    public void UpdaterFindsTheServedVersionAndDownloadsTheDocumentation()
    {
        string root = NewFolder(), docs = NewFolder();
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

            Assert.Equal(Updater.AvailableUpdateStates.Yes, Updater.IsUpdateAvailable());

            // The documentation update as Run starts it once the server answered (Run itself first needs ping.asp).
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(Updater).GetField("docPending", hidden).SetValue(null, true);
            Task.Run(() =>
            {
                typeof(Updater).GetMethod("InitWorkers", hidden).Invoke(null, null);
                typeof(Updater).GetMethod("UpdateDocumentation", hidden).Invoke(null, null);
            }).Wait();
            Assert.True(SpinWait.SpinUntil(() => !Updater.IsPending, 30000));
            Assert.Equal(Updater.ErrorCodes.None, Updater.ErrorCode);
            Assert.Equal("%PDF sheet", File.ReadAllText(Path.Combine(docs, "schede", "sheet.pdf")));
            Assert.Equal("table", File.ReadAllText(Path.Combine(docs, "docTable.edb")));
        }
        finally { server.Kill(); }
    }

    [Fact]
    public void SelectionSavedToTheCloudIsListedAndReadBack()
    {
        var server = Start("CloudService.exe", NewFolder(), out string url);
        try
        {
            var cloud = new magCloud { Url = url + "service.asmx" };
            int id = cloud.AddSelection("user@example.org", "key", "1.0.0.0", "chiller_air", "NRK", "EU", "NRK0100", "Office", "{\"unit\":\"NRK0100\"}");

            Assert.Contains(JArray.Parse(cloud.GetAvailableSelections("user@example.org", "key")), s => (int)s["ID"] == id && (string)s["Description"] == "Office");
            Assert.Equal("{\"unit\":\"NRK0100\"}", cloud.GetSelection("user@example.org", "key", id));
        }
        finally { server.Kill(); }
    }
}
