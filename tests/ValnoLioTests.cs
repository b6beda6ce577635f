using System.ComponentModel;
using Xunit;

public class ValnoLioTests
{
    // Each resource class reads its own embedded set under the baseName its Designer names.
    [Fact]
    public void KeysResolveThroughTheirResourceClass()
    {
        Assert.Equal("Closed", valnoLio.Configurator.ResourceManager.GetString("Flanges_Closed"));
        Assert.Equal("Water", valnoLio.RalvaNo.ResourceManager.GetString("WaterCoil"));
        Assert.Equal("Envelope std", new ComponentResourceManager(typeof(valnoLio.LocMain)).GetString("Envelope_std"));
        Assert.Equal("Part Load Title", valnoLio.Selection.ResourceManager.GetString("PartLoad_Title"));
        Assert.Equal("Security R290 note1", valnoLio.GeneralData.ResourceManager.GetString("Security_R290_note1"));
    }
}
