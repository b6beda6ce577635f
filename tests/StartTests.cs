using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Magellano;
using Microsoft.Win32;
using Xunit;

/// <summary>The program's start under Xvfb: installed as the README's install step leaves it, the main window opens with its tiles.</summary>
public class StartTests
{
    [Fact]
    public void MainWindowLoadsWithItsTiles()
    {
        string bin = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(StartTests).Assembly.CodeBase).LocalPath), "..", "..", "bin"));
        string cwd = Environment.CurrentDirectory;
        using (var key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\ALDENEX\MAGELLANO"))
        {
            object installed = key.GetValue("installed");
            key.SetValue("installed", 1);
            SettingsManager.Settings.FilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "settings.xml");
            SettingsManager.Settings.Application.DocumentationPath = Path.Combine(bin, "docs");
            // no host the code names is called: the web goes through a closed local port
            SettingsManager.Settings.Proxy.Enabled = true;
            SettingsManager.Settings.Proxy.Address = "127.0.0.1";
            SettingsManager.Settings.Proxy.Port = 9;
            Environment.CurrentDirectory = bin;
            try
            {
                // as Main does; checked once the splash has closed (Load and the start's checks done),
                // closed a few seconds later (after the first check for alerts, which the start begins)
                Application.EnableVisualStyles();
                var main = new MainForm();
                var splash = (Form)typeof(MainForm).GetField("splash", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                string[] hidden = null;
                var timer = new Timer { Interval = 500, Enabled = true };
                timer.Tick += (s, e) =>
                {
                    if (!splash.IsDisposed) return;
                    hidden ??= new[] { "mOptions", "mSearch", "mHistory", "mInfo", "mUpdate", "CatalogTile", "MeasureSystem", "SelLabel_fc", "SelLabel_aw", "SelLabel_ww", "Documentation", "WiringDiagrams" }
                        .Where(n => !main.Controls.Find(n, true).Single().Visible).ToArray();
                    if ((timer.Tag = (int)(timer.Tag ?? 0) + 1) is 8) main.Close();
                };
                Application.Run(main);
                Assert.Empty(hidden);
                Assert.True(File.Exists(SettingsManager.Settings.FilePath));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                // the updater's state as the start found it (the start's check left "no internet")
                SettingsManager.Settings.Proxy.Enabled = false;
                Updater.SetProxy();
                typeof(Updater).GetField("_errCode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Updater.ErrorCodes.None);
                if (installed == null) key.DeleteValue("installed"); else key.SetValue("installed", installed);
            }
        }
    }
}
