using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Magellano;
using Magellano.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using zentaVio;

/// <summary>The fan-coil, dry-cooler, remote-condenser, chilled-beam and heat-recovery screens, opened as the main window opens them and calculated.</summary>
public class FanCoilCoolerScreenTests
{
    static FanCoilCoolerScreenTests()
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ToolsTests).TypeHandle);
    }

    internal static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

    // a tab on a plain shown window, which the caller disposes (the main window is not shown here: its own loading reads
    // the installation's settings)
    internal static Form ShownTab(out TabPage page)
    {
        var tabs = new TabControl { Dock = DockStyle.Fill };
        tabs.TabPages.Add(page = new TabPage());
        var host = new Form { Size = new System.Drawing.Size(1000, 800) };
        host.Controls.Add(tabs);
        host.Show();
        return host;
    }

    // such a tab, its window disposed with the main window
    static TabPage ShownTab(MainForm main)
    {
        var host = ShownTab(out TabPage page);
        main.Disposed += (s, e) => host.Dispose();
        return page;
    }

    // opens the unit's screen in a tab, as the main window's unit list does
    internal static T Open<T>(MainForm main, string unitCode) where T : BackPanel
    {
        Application.RemoveMessageFilter((IMessageFilter)typeof(MainForm).GetField("_scroller", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main));
        var page = ShownTab(main);
        main.openSelection(page, unitCode);
        Application.DoEvents();
        return Assert.Single(page.Controls.OfType<T>());
    }

    // the screen's saved selection in a new screen of its kind, as the main window's Open (openSelectionFromData) makes it
    internal static T OpenedAgain<T>(MainForm main, T screen) where T : BackPanel
    {
        var saved = JsonConvert.DeserializeObject<List<JToken>>((string)typeof(T).GetMethod("SaveSelectionData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, null));
        var reopened = (T)Activator.CreateInstance(typeof(T), saved);
        reopened.Show(ShownTab(main));
        Application.DoEvents();
        return reopened;
    }

    // clicks the screen's Calculate button; a message box it shows is closed and its text returned (a search's
    // progress bar stays: it closes when the search ends)
    internal static string Calculate(BackPanel screen)
    {
        string message = null;
        var timer = new Timer { Interval = 300, Enabled = true };
        timer.Tick += (s, e) =>
        {
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !(f is ProgressBarForm)).ToList())
            {
                message = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) as string ?? box.Text;
                box.Close();
            }
        };
        typeof(BackPanel).GetMethod("BottomButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new[] { typeof(BackPanel).GetField("bbCalculate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen), EventArgs.Empty });
        timer.Dispose();
        return message;
    }

    [Fact]
    public void DryCoolerCheckedInItsScreen()
    {
        using (var main = new MainForm())
        {
            var screen = Open<Check_DC>(main, "WDR");
            screen.AirTemperature.InputValue = 35;
            screen.WaterInTemperature.InputValue = 45;
            screen.WaterOutTemperature.InputValue = 40;
            Assert.Null(Calculate(screen));
            var unit = Field<Aldenex.RCDCSelector.Calculator.sRCDC>(screen, "UnitData");
            Assert.Equal("WDR0821", Field<BackPanel>(screen, "show_results").Title);     // the results shown, first size listed
            Assert.InRange(unit.Results.Capacity, 55000, 75000);
            Assert.InRange(unit.Results.Exchangers.Flow, unit.Results.Capacity / (4186 * 5.0) * 3600 * 1.02, 20000); // 30 % glycol by default
            Field<BasicComboRow>(screen, "CalculationMethod").SelectedIndex = 1;   // by a flow of the glycol mixture: the plain water's is less
            Field<BasicInputRow>(screen, "WaterFlow").InputValue = 10000;
            Assert.Null(Calculate(screen));
            Assert.InRange(Field<Aldenex.RCDCSelector.Calculator.sRCDC>(screen, "UnitData").Results.Exchangers.Flow, 9000, 9999);
        }
    }

    // The dry coolers' search: a water outlet typed down to -10 °C raises the glycol to its minimum for that water
    [Fact]
    public void DryCoolerSearchRaisesGlycolForColdWater()
    {
        using (ShownTab(out TabPage tab))
        {
            var search = new Calc_DC();
            search.Show(tab);
            search.GlycolValue.InputValue = 0;
            var waterOut = Field<BasicInputRow>(search, "WaterOutTemperature");
            Field<TextBox>(waterOut, "tValue").Text = "-10";
            waterOut.ReCheck();
            Assert.Equal(Aldenex.ChillerSelector.glycolData.GetMinimumGlycolByWater(-10, Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene), search.GlycolValue.InputValue);
        }
    }

    [Fact]
    public void RemoteCondenserCheckedInItsScreen()
    {
        using (var main = new MainForm())
        {
            var screen = Open<Check_RC>(main, "CDR");
            screen.AirTemperature.InputValue = 35;
            Field<BasicInputRow>(screen, "CondensingTemperature").InputValue = 50;
            Assert.Null(Calculate(screen));
            var unit = Field<Aldenex.RCDCSelector.Calculator.sRCDC>(screen, "UnitData");
            Assert.Equal("CDR0821", Field<BackPanel>(screen, "show_results").Title);
            Assert.Equal(Aldenex.RCDCSelector.Calculator.RefrigerantTypes.R410A, unit.Refrigerant);   // the first of the list
            Assert.InRange(unit.Results.Capacity, 100000, 140000);
        }
    }

    [Fact]
    public void FanCoilCheckedInItsScreen()
    {
        using (var main = new MainForm())
        {
            var screen = Open<Check_FC>(main, "FCZ");
            Assert.Null(Calculate(screen));                                  // at the rated 27/19 °C air, 7/12 °C water, heating 20 °C, 45/40 °C
            Assert.Equal("FCZ200", Field<BackPanel>(screen, "show_results").Title);
            var runsets = Field<System.Collections.Generic.List<Aldenex.RalvaNo.PerformanceResults>>(screen, "performanceResults")[0].runsets;
            Assert.Equal(new[] { 200.0, 300, 380 }, runsets.Where(r => r.attributes.usable).Select(r => r.airFlow.value));   // the speeds the unit has
            Assert.Equal(1900, runsets[2].cool.powerTotal.value, 6);       // 5 W per m3/h at the top speed
            Assert.Equal(1520, runsets[2].cool.powerSensible.value, 6);
            Assert.Equal(2280, runsets[2].heat.power.value, 6);
            Assert.Equal(1900 / (4186 * 5.0) * 3600, runsets[2].cool.waterFlow, 0);
        }
    }

    // The search by features lists its units, for 1900 and 3000 W of cooling, and its list's Export saves them
    [Fact]
    public void FanCoilSearchByFeaturesListsItsUnits()
    {
        using (ShownTab(out TabPage tab))
        {
            var search = new Calc_FC();
            search.Show(tab);                                           // as the selection panel's search by features
            Field<BasicComboRow>(search, "FanMotorType").SelectedIndex = 1;
            foreach (var (cooling, first) in new[] { (1900, "FCZ200 (VCZ)"), (3000, "FCZ400") })
            {
                search.Cooling.OutTotalCapacity.InputValue = cooling;
                Assert.Null(Calculate(search));
                var results = tab.Controls.OfType<BackPanel>().First(p => p.Name == "calc_results");    // the newest, in front
                Assert.Equal(first, results.data_container.Controls.OfType<DataGridView>().Single().Rows[0].Cells["Code"].Value);
                AirWaterScreenTests.Exported(results);
                Assert.Equal(new Aldenex.Utilities.RelativeHumidityCalculator().CalculateTemperatureWB(20, 50), Field<List<Aldenex.RalvaNo.PerformanceResults>>(search, "performanceResults")[0].room.heat.temperatureAirWetBulb);   // its heating air, 20 °C 50 %
            }
        }
    }

    // The search and the by-size list calculate a heating by its water flow (its outlet, 0 then, is no drop past the
    // limit), and keep a cooling glycol apart from the heating's
    [Fact]
    public void FanCoilHeatingByWaterFlowWithItsOwnGlycol()
    {
        using (ShownTab(out TabPage tab))
        {
            BackPanel search = new Calc_FC(), bySize = new CalcByUnit_FC();
            search.Show(tab);
            Field<BasicComboRow>(search, "FanMotorType").SelectedIndex = 1;
            ((Calc_FC)search).Cooling.OutTotalCapacity.InputValue = 1900;
            bySize.Show(tab);
            foreach (var screen in new[] { search, bySize })
            {
                BasicFCbox cooling = Field<BasicFCbox>(screen, "Cooling"), heating = Field<BasicFCbox>(screen, "Heating");
                heating.WaterCalculationMethod.SelectedIndex = 1;
                heating.WaterFlow.InputValue = 400;
                cooling.Glycol.InputValue = 10;
                heating.Glycol.InputValue = 20;
                Assert.Null(Calculate(screen));
                var room = Field<List<Aldenex.RalvaNo.PerformanceResults>>(screen, "performanceResults")[0].room;
                Assert.Equal(new[] { 10.0, 20 }, new[] { room.cool.glycol.Percentage, room.heat.glycol.Percentage });
            }
        }
    }

    [Fact]
    public void DryCoolerReportWithItsSoundChartSaved()
    {
        using (var main = new MainForm())
        {
            var screen = Open<Check_DC>(main, "WDR");
            Assert.Null(Calculate(screen));                                  // at the screen's own conditions
            var report = Field<PageDocument.Document>(screen, "result_document");   // its sound chart in a table cell, with no image under Mono
            string pdf = System.IO.Path.GetTempFileName() + ".pdf", rtf = System.IO.Path.GetTempFileName() + ".rtf";
            Assert.True(Common.SavePDF(pdf, "WDR0821", report));
            Assert.True(PdfSharpCore.Pdf.IO.PdfReader.Open(pdf, PdfSharpCore.Pdf.IO.PdfDocumentOpenMode.ReadOnly).PageCount >= 1);
            Assert.True(Common.SaveRTF(rtf, "WDR0821", report));
            Assert.Contains("WDR0821", System.IO.File.ReadAllText(rtf));
        }
    }

    // A fan-coil selection, as saved to the cloud or into its PDF, opens again in its own screen (found by the screen's name).
    [Fact]
    public void FanCoilSelectionOpensAgain()
    {
        using (var main = new MainForm())
        {
            var screen = Open<Check_FC>(main, "FCZ");
            Assert.Null(Calculate(screen));
            var timer = new Timer { Interval = 300, Enabled = true };    // closes the box of an error
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
            main.openSelectionFromData(main, (string)typeof(Check_FC).GetMethod("SaveSelectionData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, null));
            var reopened = Assert.Single(Field<TabControl>(main, "mainTabControl").SelectedTab.Controls.OfType<Check_FC>());
            Assert.Equal("FCZ200", Field<System.Collections.Generic.List<Aldenex.RalvaNo.PerformanceResults>>(reopened, "performanceResults")[0].unitSetPerformance.unit.item);
            // the by-size list on the same defaults: its FCZ200 heats the air as the check screen does, and its PDF (its
            // DirectSave, the screen not shown) names the unit and opens again on it
            var bySize = new CalcByUnit_FC();
            bySize.Show(ShownTab(main));
            Assert.Null(Calculate(bySize));
            var listed = Field<List<Aldenex.RalvaNo.PerformanceResults>>(bySize, "performanceResults").Single(r => r.unitSetPerformance.unit.item.Trim() == "FCZ200");
            var heat = Field<List<Aldenex.RalvaNo.PerformanceResults>>(screen, "performanceResults")[0].runsets[2].heat;
            Assert.Equal(new[] { heat.outletTemperatureAirDB, heat.outletTemperatureAirWB }, new[] { listed.runsets[2].heat.outletTemperatureAirDB, listed.runsets[2].heat.outletTemperatureAirWB });
            var saved = new Check_FC(listed).DirectSave(MySession.Current.AppSystem, MySession.Current.oLang.Application);
            Assert.Equal("FCZ200", saved.Title);
            main.openSelectionFromData(main, saved.SelectionData);
            var again = Assert.Single(Field<TabControl>(main, "mainTabControl").SelectedTab.Controls.OfType<Check_FC>());
            Assert.NotSame(reopened, again);
            Assert.Equal(1900, Field<List<Aldenex.RalvaNo.PerformanceResults>>(again, "performanceResults")[0].runsets[2].cool.powerTotal.value, 6);
            timer.Dispose();
        }
    }

    // A chilled beam's report carries its selection, which opens again in the chilled-beam screen; the screen names its tab and
    // tells of a field out of its range.
    [Fact]
    public void ChilledBeamReportOpensAgain()
    {
        using (var main = new MainForm())
        {
            BasicInputRow Cooling(Check_CB s, int row) => Field<System.Collections.Generic.Dictionary<Generic.eCalcWhere, BasicInputRow[]>>(s, "inputs")[Generic.eCalcWhere.Cooling][row];
            BasicInputRow FreshAir(Check_CB s) => Cooling(s, 2);
            var screen = Open<Check_CB>(main, "EHT_2003");
            FreshAir(screen).InputValue = 10;   // m3/h
            Assert.Null(Calculate(screen));
            Assert.Equal(Generic.GetUnitFullName("EHT_2003"), screen.Parent.Text);
            Assert.True(screen.UnitData.Results.Cooling.CapacityWater > 0);
            string pdf = System.IO.Path.GetTempFileName() + ".pdf";
            Assert.True(Common.SavePDF(pdf, "EHT2012A", (PageDocument.Document)typeof(Check_CB).GetMethod("BuildDocument", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, null)));
            var timer = new Timer { Interval = 300, Enabled = true };    // closes the box of an error
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
            main.openSelectionFromData(main, new PageDocument.Renderers.PdfRenderer().GetUnitSelection(pdf));
            timer.Dispose();
            var reopened = Assert.Single(Field<TabControl>(main, "mainTabControl").SelectedTab.Controls.OfType<Check_CB>());
            Assert.Equal(10, FreshAir(reopened).InputValue);
            var waterIn = Cooling(screen, 4);
            Field<TextBox>(waterIn, "tValue").Text = "30";   // °C, out of its range, as typed
            waterIn.ReCheck();
            Assert.Equal(valnoLio.LocMain.Selection_MaskErrors, Calculate(screen));
        }
    }

    // A heat-recovery check calculates on its first size's defaults; the F7 filter chosen changes its figures; a selection
    // of its second size with F7 and a plenum cooling (fresh air 32 °C, its air 2 K above the recovery's) opens again on
    // that size, that filter and plenum, and those figures.
    [Fact]
    public void HeatRecoverySelectionOpensAgainOnItsSize()
    {
        using (var main = new MainForm())
        {
            var screen = Open<Check_RP>(main, "REPURO");
            Assert.Null(Calculate(screen));
            Assert.InRange(screen.UnitData.Efficiency, 1, 100);               // on its defaults, the top of the fan curve
            ((ComboBox)screen.Controls.Find("cbo_size", true).Single()).SelectedIndex = 1;
            screen.ExhaustAir.AirFlow.InputValue = screen.FreshAir.AirFlow.InputValue = 500;
            Assert.Null(Calculate(screen));
            var g4 = screen.UnitData.AbsorbedPower;
            Field<BasicComboRow>(screen, "FreshFilter").SelectedIndex = 1;
            Assert.Null(Calculate(screen));
            Assert.NotEqual(g4, screen.UnitData.AbsorbedPower);
            Field<BasicComboRow>(screen, "DeliveryPlenum").SelectedIndex = 1;
            screen.FreshAir.AirTemperature.InputValue = 32;
            screen.FreshAir.AirTemperature.ValueChanged(null, null);
            screen.WaterPlenum.DeltaT.InputValue = 2;
            Assert.Null(Calculate(screen));
            var again = OpenedAgain(main, screen);
            Assert.Equal("REP170", Field<ConfigBuilder>(again, "config").CommercialCode);
            Assert.Equal(new[] { 1, 1 }, new[] { Field<BasicComboRow>(again, "FreshFilter").SelectedIndex, Field<BasicComboRow>(again, "DeliveryPlenum").SelectedIndex });
            Assert.Null(Calculate(again));
            Assert.Equal(screen.UnitData.AbsorbedPower, again.UnitData.AbsorbedPower);
            Func<string, string> label = caption => Field<PageDocument.Document>(again, "result_document").Controls.OfType<PageDocument.Document.Table>().SelectMany(t => t.Rows.Cast<PageDocument.Document.TableRow>()).Where(r => string.Concat(r[0].Cell.Get()) == Common.ResX(Generic.ResourceManagers.Report_Offer, caption)).Select(r => string.Concat(r[1].Cell.Get())).Single();
            Assert.Equal(new[] { label("RecHeatingPower"), Common.Usymb[0] + " / " + Common.Usymb[12] }, new[] { label("AbsorbedPower"), label("RecoverySFP") });   // the report's absorbed power in W as its heating power, its SFP in W per m³/h
            Assert.Equal(screen.UnitData.Plenum.results.runsets[0].cool.powerTotal.value, again.UnitData.Plenum.results.runsets[0].cool.powerTotal.value);
            typeof(Check_RP).GetMethod("BottomButtons_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { screen,
                new BackPanel.ButtonsArgs { FiredButton = BackPanel.BottomButtons.ChangeMeasureSystem, Data = Generic.MeasureSystems.Imperial } });
            Assert.Equal("°F", OpenedAgain(main, screen).FreshAir.AirTemperature.Symbol);     // saved in imperial units, it opens again in them
        }
    }

}
