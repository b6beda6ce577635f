using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Magellano;
using Magellano.Tools;
using Xunit;

/// <summary>The air-to-water and water-to-water check screens, opened by the main window and calculated with their Calculate button.</summary>
public class AirWaterScreenTests
{
    static AirWaterScreenTests()
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ToolsTests).TypeHandle);
    }

    // opens the unit in a tab as the main window's lists do, types the inputs, presses Calculate; returns the results panel's title
    static string Calculated<T>(string unitCode, Action<T> inputs, out T screen) where T : BackPanel
    {
        using (var main = new MainForm())
        {
            Application.RemoveMessageFilter((IMessageFilter)typeof(MainForm).GetField("_scroller", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main));
            var tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(new TabPage());
            var host = new Form { Width = 1200, Height = 900 };
            host.Controls.Add(tabs);
            host.Show();
            main.openSelection(tabs.TabPages[0], unitCode);
            screen = Assert.Single(tabs.TabPages[0].Controls.OfType<T>());
            inputs(screen);
            screen.BottomButtonPerformClick(BackPanel.BottomButtons.Calculate);
            return ((BackPanel)typeof(T).GetField("show_results", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen)).Title;
        }
    }

    [Fact]
    public void AirToWaterUnitChecked()
    {
        Assert.Equal("BSM1500A°00°°", Calculated<Check_AW>("BSM_1501_60HZ_CO", s => { s.Cooling.AirTemperature.InputValue = 43; s.Cooling.WaterOutTemperature.InputValue = 12; }, out var screen));
        var cooling = screen.UnitData.Results.Cooling;
        Assert.Equal(44405, cooling.Capacity_no_glycol);                    // the model at 43 °C air, 12 °C water out
        Assert.Equal(17, cooling.WaterExchanger.InletTemperature, 3);
        Assert.Equal((44320, 14903), (cooling.Capacity, cooling.Power));    // EN 14511 (50 Hz, European catalogue): the pump share moved
    }

    [Fact]
    public void SampleFamilyChecked()
    {
        Assert.Equal("NRGI08000A000°", Calculated<Check_AW>("NRGI_2002_CO", s => { s.Cooling.AirTemperature.InputValue = 35; s.Cooling.WaterOutTemperature.InputValue = 7; }, out var screen));
        Assert.Equal(201500, screen.UnitData.Results.Cooling.Capacity_no_glycol);   // its data in W, inside its envelope, at its nominal flow
        Assert.Empty(screen.UnitData.Messages);
    }

    [Fact]
    public void WaterToWaterUnitChecked()
    {
        Assert.Equal("NGW0150S0000°°", Calculated<Check_WW>("NGW_2410_HP", s => s.Cooling.InnerWaterOutTemperature.InputValue = 8, out var screen));
        var results = screen.UnitData.Results;
        Assert.Equal((12, 8), (results.Cooling.InnerExchanger.InletTemperature, results.Cooling.InnerExchanger.OutletTemperature));
        Assert.Equal(42181, results.Cooling.Capacity_no_glycol);            // above the rated 41200 at 8 °C water out, less for a 4 K step in place of 5
        Assert.Equal(48900, results.Heating.Capacity_no_glycol);            // cooling + heating, the heating box at its rated point
        Assert.Equal(49023, results.Heating.Capacity);
    }
}
