using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aldenex.Configurator;
using Magellano;
using Magellano.Tools;
using Xunit;
using zentaVio;

/// <summary>The main window's tools on the built databases: the search, the configurator and the quick price.</summary>
public class ToolsTests
{
    static ToolsTests()
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DataTests).TypeHandle);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ConfigTests).TypeHandle);
        Common.LoadUsymb();
    }

    [Fact]
    public void CommercialCodeSearchListsItsUnit()
    {
        using (var main = new MainForm())
        {
            var search = new SearchResults();
            main.Controls.Add(search);
            Assert.True(search.Search("NRGI08000A0P1°"));
            var boxes = search.Controls.OfType<Control>().SelectMany(c => c.Controls.OfType<UnitBox>()).ToList();
            Assert.Equal("NRGI_2002_CO", Assert.Single(boxes).UnitCode);
            // the window's wheel filter goes as its closing would take it
            Application.RemoveMessageFilter((IMessageFilter)typeof(MainForm).GetField("_scroller", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main));
        }
    }

    [Fact]
    public void ConfiguredUnitBuiltAndPriced()
    {
        var config = new ConfigBuilder("NRGI_2002_CO");
        Assert.True(config.SetKey("size", "1000"));
        Assert.True(config.SetKey("plumbing", "P1"));
        Assert.Equal("NRGI10000A0P1°", config.CommercialCode);

        var grid = new BasicPriceGrid();
        grid.Setup(1, 0, "#");
        grid.Row("unit", config.CommercialCode, 1, 1, false, false, config.UnitRateIta, 0D, config.UnitRatePartial);
        var price = new FastPrice(grid.Multiplier, grid.Currency);
        typeof(FastPrice).GetMethod("Preset_ei_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(price, new object[] { null, EventArgs.Empty });
        grid.UpdateInfo(price.Multiplier, price.Currency);
        Assert.Equal("€", grid.Currency);
        Assert.Equal(58800 * 0.62, grid.GrandTotal, 6);            // (55900 + plumbing P1 2900) x installer multiplier
    }
}
