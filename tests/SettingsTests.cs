using System.IO;
using SettingsManager;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void WrittenSettingsAreReadBackAndResetRestoresDefaults()
    {
        // A fresh random folder per run, so no earlier settings file is read; Write has to create
        // the folder itself.
        Settings.FilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "settings.xml");
        Settings.Prices.Multiplier = 1.25;
        Settings.Printer.ContactInfos = "a|b";
        Settings.Updater.CheckWhen = new System.TimeSpan(7, 30, 0);
        Settings.Write();
        Assert.Contains("<Multiplier>1.25</Multiplier>", File.ReadAllText(Settings.FilePath));

        // Read is private and static, so reflection reaches it; it returns what the file holds,
        // not the live sections.
        var read = typeof(Settings).GetMethod("Read", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        var sections = (Settings.Sections)read.Invoke(null, null);
        Assert.Equal(1.25, sections.Prices.Multiplier);
        Assert.Equal("a|b", sections.Printer.ContactInfos);
        Assert.Equal(new System.TimeSpan(7, 30, 0), sections.Updater.CheckWhen);

        // Reset writes the defaults back to the same file, so the 1.25 has to leave the file as
        // well as memory.
        Settings.Reset();
        Assert.Equal(1.0, Settings.Prices.Multiplier);
        Assert.DoesNotContain("1.25", File.ReadAllText(Settings.FilePath));
    }
}
