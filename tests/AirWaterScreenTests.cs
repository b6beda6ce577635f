using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Magellano;
using Magellano.Tools;
using OfficeOpenXml;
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
            screen = FanCoilCoolerScreenTests.Open<T>(main, unitCode);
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

    // The search by features (versions A and E, 12/7 °C water, ± 10 %): none of 250 kW at 45 °C air ends in "no Selection",
    // 200 kW at 35 °C lists NRGI0800A, and the list's Export saves it; a search still busy after 30 s is cancelled, as its
    // Cancel button would
    [Fact]
    public void SearchByFeaturesEnds()
    {
        using (FanCoilCoolerScreenTests.ShownTab(out TabPage tab))
        {
            var search = new Calc_AW();
            search.Show(tab);
            foreach (var version in new[] { "toggle_highEfficiency", "toggle_highEfficiencyLownoise" })    // NRGI's A and E
                FanCoilCoolerScreenTests.Field<CheckBox>(search, version).Checked = true;
            var cooling = FanCoilCoolerScreenTests.Field<BasicAWbox>(search, "Cooling");
            cooling.OutCapacity.Percentage.SelectedIndex = 0;
            (cooling.AirTemperature.InputValue, cooling.OutCapacity.InputValue) = (45, 250000);
            Assert.Equal(valnoLio.Selection.noSelection, CalculatedInTime(search));
            (cooling.AirTemperature.InputValue, cooling.OutCapacity.InputValue) = (35, 200000);
            Assert.Null(FanCoilCoolerScreenTests.Calculate(search));
            var results = tab.Controls.OfType<BackPanel>().Single(p => p.Name == "calc_results");
            var grid = results.data_container.Controls.OfType<DataGridView>().Single();
            Assert.Equal("NRGI08000A000°", grid.Rows[0].Cells[1].Value);
            Exported(results);
        }
    }

    // An air-to-water by-size list where every size is longer than 1 m ends with no selection (one still busy after 30 s
    // is cancelled, as its Cancel button would)
    [Fact]
    public void ListByUnitWithNoSizeShortEnoughEnds()
    {
        using (FanCoilCoolerScreenTests.ShownTab(out TabPage tab))
        {
            var screen = new CalcByUnit_AW();
            screen.Show(tab);
            FanCoilCoolerScreenTests.Field<BasicSlider>(screen, "LengthCheck").Value = 1;
            Assert.Equal(valnoLio.Selection.noSelection, CalculatedInTime(screen));
        }
    }

    // Calculates a search screen; one still busy after 30 s is cancelled, as its Cancel button would, and fails the test
    static string CalculatedInTime(BackPanel screen)
    {
        var worker = FanCoilCoolerScreenTests.Field<System.ComponentModel.BackgroundWorker>(screen, "bWorker");
        bool busy = false;
        var end = DateTime.Now.AddSeconds(30);
        using (var watch = new Timer { Interval = 1000, Enabled = true })
        {
            watch.Tick += (s, e) => { if (DateTime.Now > end && worker.IsBusy) { busy = true; worker.CancelAsync(); } };
            var message = FanCoilCoolerScreenTests.Calculate(screen);
            Assert.False(busy);
            return message;
        }
    }

    // the list's Export, saved through the Save As dialog: the file holds the list's headers and rows as the screen shows
    // them, and a picture in each icon cell
    internal static void Exported(BackPanel results)
    {
        var grid = results.data_container.Controls.OfType<DataGridView>().Single();
        var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".xlsx");
        var save = new Timer { Interval = 300, Enabled = true };
        save.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f =>
            { save.Dispose(); f.Controls.OfType<ComboBox>().Single(c => c.Text == results.Title).Text = file; f.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick(); });
        results.BottomButtonPerformClick(BackPanel.BottomButtons.SaveToDisk);
        var shown = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).ToList();
        using (var excel = new OfficeOpenXml.ExcelPackage(new System.IO.FileInfo(file)))
        {
            var sheet = excel.Workbook.Worksheets.Single();
            Assert.Equal((grid.RowCount + 2, shown.Count + 1), (sheet.Dimension.End.Row, sheet.Dimension.End.Column));
            Assert.Equal(shown.Select(c => c.HeaderCell.Value), sheet.Cells[2, 2, 2, shown.Count + 1].Select(c => c.Text));
            foreach (DataGridViewRow row in grid.Rows)
                Assert.Equal(shown.Select(c => row.Cells[c.Index].Value is System.Drawing.Image ? "" : row.Cells[c.Index].Value), sheet.Cells[row.Index + 3, 2, row.Index + 3, shown.Count + 1].Select(c => c.Text));
            Assert.Equal(from DataGridViewRow row in grid.Rows from c in shown where row.Cells[c.Index].Value is System.Drawing.Image select (row.Index + 2, shown.IndexOf(c) + 1),
                sheet.Drawings.Select(d => (d.From.Row, d.From.Column)));      // 0-based
        }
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

    // The open-with box of a listed water-to-water unit with a pump kit: no pump tool takes it, so its pump tile is greyed
    [Fact]
    public void WaterToWaterPumpTileGreyed()
    {
        using (var openWith = new Calc_OpenWith { UnitData = new Aldenex.ChillerSelector.Calculator.sWWchiller { UnitCode = "NGW_2410_HP" } })
            Assert.False(FanCoilCoolerScreenTests.Field<Control>(openWith, "hydro").Enabled);
    }

    // A water-to-water selection saved with ethylene glycol opens again with it: the same flow once calculated.
    [Fact]
    public void WaterToWaterSelectionOpensAgainWithItsGlycol()
    {
        using (var main = new MainForm())
        {
            var screen = FanCoilCoolerScreenTests.Open<Check_WW>(main, "NGW_2410_HP");
            screen.Cooling.OuterGlycol.InputValue = 30;                      // % of ethylene, the first glycol, on the source side
            Assert.Null(FanCoilCoolerScreenTests.Calculate(screen));
            var reopened = FanCoilCoolerScreenTests.OpenedAgain(main, screen);
            Assert.Null(FanCoilCoolerScreenTests.Calculate(reopened));
            Assert.Equal(screen.UnitData.Results.Cooling.OuterExchanger.Flow, reopened.UnitData.Results.Cooling.OuterExchanger.Flow);
        }
    }

    // The part-load grid: a saved list of three rows takes the place of the default locked row, and the limits follow the
    // measure system there and back
    [Fact]
    public void PartloadGridTakesSavedRowsAndUnits()
    {
        using (var box = new BasicAWPartloadBox { MeasureSystem = zentaVio.Generic.MeasureSystems.International })
        {
            box.Setup(-10, 46, 5, 18);
            Aldenex.ChillerSelector.partLoad.AirToWaterGridRow Row(int load) => new Aldenex.ChillerSelector.partLoad.AirToWaterGridRow { Load = load, AirTemperature = 35, WaterOut = 7, Locked = load == 100 };
            box.DataRow = new[] { Row(100) }.ToList();
            box.DataRow = new[] { Row(100), Row(75), Row(50) }.ToList();
            Assert.Equal(new[] { 100, 75, 50 }, box.DataRow.Select(r => r.Load));
            typeof(BasicAWPartloadBox).GetMethod("newrow_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { null, EventArgs.Empty });
            FanCoilCoolerScreenTests.Field<DataGridView>(box, "grid").Rows[3].Cells[1].Value = 25;      // the added row, filled
            Assert.Equal(new[] { 100, 75, 50, 25 }, box.DataRow.Select(r => r.Load));
            box.DataRow = new[] { Row(100), Row(75), Row(50) }.ToList();
            box.MeasureSystem = zentaVio.Generic.MeasureSystems.Imperial;
            box.MeasureSystem = zentaVio.Generic.MeasureSystems.International;
            Assert.Equal(46, FanCoilCoolerScreenTests.Field<double>(box, "ec_maximum"), 1);     // °C
        }
    }

    // The AHRI part-load grid with its first row not locked: rows set through DataRow, and a row added by the new-row
    // button and filled, are read back, also after a switch of measure system while the added row was still empty
    [Fact]
    public void AhriPartloadGridReadsUnlockedRows()
    {
        using (var box = new BasicAWPartloadBox4AHRI { MeasureSystem = zentaVio.Generic.MeasureSystems.International })
        {
            box.Setup(-10, 46, 5, 18, 5, 2, 8);
            Aldenex.ChillerSelector.partLoad.AirToWaterGridRow Row(int load) => new Aldenex.ChillerSelector.partLoad.AirToWaterGridRow { Load = load, AirTemperature = 35, WaterIn = 12, WaterOut = 7 };
            box.DataRow = new[] { Row(100), Row(75) }.ToList();
            Assert.Equal(new[] { 100, 75 }, box.DataRow.Select(r => r.Load));
            typeof(BasicAWPartloadBox4AHRI).GetMethod("newrow_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { null, EventArgs.Empty });
            box.MeasureSystem = zentaVio.Generic.MeasureSystems.Imperial;          // while the added row's load is empty: the rows stay, in °F
            box.MeasureSystem = zentaVio.Generic.MeasureSystems.International;
            FanCoilCoolerScreenTests.Field<DataGridView>(box, "grid").Rows[2].Cells[1].Value = 50;
            Assert.Equal(new[] { 100, 75, 50 }, box.DataRow.Select(r => r.Load));
            Assert.Equal(35, box.DataRow[2].AirTemperature, 1);
        }
        using (var box = new BasicWWPartloadBox4AHRI())      // the water-to-water one, the same
        {
            box.DataRow = new[] { 100, 75 }.Select(load => new Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow { Load = load, OuterWaterIn = 30, OuterWaterOut = 35, InnerWaterIn = 12, InnerWaterOut = 7 }).ToList();
            Assert.Equal(new[] { 100, 75 }, box.DataRow.Select(r => r.Load));
            typeof(BasicWWPartloadBox4AHRI).GetMethod("newrow_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { null, EventArgs.Empty });
            box.MeasureSystem = zentaVio.Generic.MeasureSystems.Imperial;
            Assert.Equal(3, FanCoilCoolerScreenTests.Field<DataGridView>(box, "grid").Rows.Count);
        }
    }

    // The search by pump kit, by features or by size of a user of the customized system (its capacity in tons) opens in
    // that system: SI picked there shows SI units, the water inlets' as the outlets'
    [Theory]
    [InlineData(typeof(CalcByPump_AW))]
    [InlineData(typeof(Calc_AW))]
    [InlineData(typeof(CalcByUnit_AW))]
    public void PumpSearchOfCustomizedSystemSwitchesToSI(Type kind)
    {
        var (index, app, user) = (SettingsManager.Settings.MeasureSystem.SystemIndex, zentaVio.MySession.Current.AppSystem, zentaVio.MySession.Current.UserSystem);
        try
        {
            SettingsManager.Settings.MeasureSystem.SystemIndex = zentaVio.Generic.MeasureSystem.Systems.Customized;
            zentaVio.MySession.Current.AppSystem = zentaVio.MySession.Current.UserSystem = new zentaVio.Generic.MeasureSystem(zentaVio.Generic.MeasureSystems.Imperial);
            using (FanCoilCoolerScreenTests.ShownTab(out TabPage tab))
            {
                var screen = (BackPanel)Activator.CreateInstance(kind);
                screen.Show(tab);
                kind.GetMethod("BottomButtons_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { screen,
                    new BackPanel.ButtonsArgs { FiredButton = BackPanel.BottomButtons.ChangeMeasureSystem, Data = zentaVio.Generic.MeasureSystems.International } });
                Assert.Equal(new zentaVio.Generic.MeasureSystem().CoolingCapacity_Chiller, FanCoilCoolerScreenTests.Field<zentaVio.Generic.MeasureSystem>(screen, "mSystem_converter").CoolingCapacity_Chiller);
                foreach (var box in new[] { "Cooling", "Heating" }.Select(n => FanCoilCoolerScreenTests.Field<BasicAWbox>(screen, n)))
                    Assert.Equal(box.WaterOutTemperature.Symbol, box.WaterInTemperature.Symbol);
            }
        }
        finally
        {
            (SettingsManager.Settings.MeasureSystem.SystemIndex, zentaVio.MySession.Current.AppSystem, zentaVio.MySession.Current.UserSystem) = (index, app, user);
        }
    }

    // A by-size or by-pump list saved by a user who is not shown the index numbers: the sheet leaves out the hidden index
    // column and keeps every other column of the list, Dimension B among them.
    [Theory]
    [InlineData(typeof(CalcByUnit_AW))]
    [InlineData(typeof(CalcByUnit_WW))]
    [InlineData(typeof(CalcByPump_AW))]
    public void ListSavedWithoutIndexesKeepsItsColumns(Type kind)
    {
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        bool showIndexes = zentaVio.MySession.Current.User.ShowIndexes;
        using (FanCoilCoolerScreenTests.ShownTab(out TabPage tab))
        using (var timer = new Timer { Interval = 300 })
        {
            zentaVio.MySession.Current.User.ShowIndexes = false;
            var screen = (BackPanel)Activator.CreateInstance(kind);
            screen.Show(tab);
            if (screen is CalcByUnit_WW) FanCoilCoolerScreenTests.Field<BasicComboRow>(screen, "calc_UnitModel").SelectedIndex = 1;  // the heat pumps, NGW
            if (screen is CalcByPump_AW) FanCoilCoolerScreenTests.Field<BasicInputRow>(screen, "PlantDrops").InputValue = 50;     // kPa
            Assert.Null(FanCoilCoolerScreenTests.Calculate(screen));
            timer.Tick += (s, e) =>     // the folder chosen in the folder dialog, the box of the save closed
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    if (box.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) is FolderBrowserDialog dialog)
                        (dialog.SelectedPath, box.DialogResult) = (folder, DialogResult.OK);
                    else
                        box.Close();
                }
            };
            timer.Start();
            tab.Controls.OfType<BackPanel>().Single(p => p.GetType() == typeof(BackPanel)).BottomButtonPerformClick(BackPanel.BottomButtons.SaveToDisk);
            zentaVio.MySession.Current.User.ShowIndexes = showIndexes;
        }
        using (var package = new ExcelPackage(new FileInfo(Directory.GetFiles(folder).Single())))
        {
            var header = package.Workbook.Worksheets[1].Cells["A2:Z2"].Select(c => c.Text.Split('\n')[0]).ToList();
            Assert.Contains(valnoLio.GeneralData.Dimension_B, header);
            Assert.DoesNotContain(valnoLio.Selection.IndexNumber, header);
        }
    }
}
