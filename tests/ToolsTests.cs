using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aldenex.Configurator;
using Magellano;
using Magellano.Tools;
using Xunit;
using zentaVio;

/// <summary>The main window's tools on the built databases: the search, the configurator, the quick price, the documents, EGR, the price list and impersonation.</summary>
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
        using (var accessories = new Accessories { engine = config.engine, UnitAccessories = ConfigHelpers.Accessory.LoadAccessories("NRGI_2002_CO", config.CommercialCode) })
        {
            // an accessory's rule: each "_" stands for the key's own character
            Assert.True((bool)typeof(Accessories).GetMethod("ExecuteRules", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(accessories, new object[] { 0, Tuple.Create("", "size == _0_0", false) }));
            // AVX ticked, its factory box ticked, then AVX unticked: the factory request goes with it
            accessories.FillList();
            accessories.Show();
            void Tick(string name, bool on, string handler)
            {
                var box = (CheckBox)accessories.Controls.Find(name, true)[0];
                box.Checked = on;
                typeof(Accessories).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(accessories, new object[] { box, EventArgs.Empty });
            }
            Tick("AVX", true, "ControlBox_Click");
            Tick("fb_AVX", true, "FactoryBox_Click");
            Tick("AVX", false, "ControlBox_Click");
            Assert.False(Assert.Single(accessories.UnitAccessories).RequestFactoryInstallation);
        }

        var grid = new BasicPriceGrid();
        grid.Setup(1, 0, "#");
        grid.Row("unit", config.CommercialCode, 1, 1, false, false, config.UnitRateIta, 0D, config.UnitRatePartial);
        var price = new FastPrice(grid.Multiplier, grid.Currency);
        typeof(FastPrice).GetMethod("Preset_ei_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(price, new object[] { null, EventArgs.Empty });
        grid.UpdateInfo(price.Multiplier, price.Currency);
        Assert.Equal("€", grid.Currency);
        Assert.Equal(58800 * 0.62, grid.GrandTotal, 6);            // (55900 + plumbing P1 2900) x installer multiplier

        // a wrong multiplier typed, then put right: its error mark goes, so OK can close the box
        var multiplier = Field<TextBox>(price, "MultiplierValue");
        var validating = typeof(FastPrice).GetMethod("MultiplierValue_Validating", BindingFlags.NonPublic | BindingFlags.Instance);
        multiplier.Text = "x";
        validating.Invoke(price, new object[] { multiplier, new System.ComponentModel.CancelEventArgs() });
        multiplier.Text = "2";
        validating.Invoke(price, new object[] { multiplier, new System.ComponentModel.CancelEventArgs() });
        Assert.Equal(System.Drawing.Color.White, Field<Panel>(price, "MultiplierPanel").BackColor);
    }

    // A discount typed on a "#"-linked row goes into the unit row's combined subtotal, and one typed on the unit row keeps
    // the linked rows in it, so the grand total counts each row once
    [Fact]
    public void DiscountEditKeepsLinkedRowsInTheUnitSubtotal()
    {
        var grid = new BasicPriceGrid();
        grid.Setup(1, 0, "#");
        grid.Row("unit", "unit", 1, 1, false, false, 1000D);
        grid.Row("#kit", "kit", 1, 1, false, false, 100D);
        Assert.Equal(1100, grid.GrandTotal, 6);
        var validating = typeof(BasicPriceGrid).GetMethod("CellGrid_Validating", BindingFlags.NonPublic | BindingFlags.Instance);
        void Discount(int row, string percent) => validating.Invoke(grid, new object[] { null, Activator.CreateInstance(typeof(DataGridViewCellValidatingEventArgs), BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new object[] { 4, row, percent }, null) });
        Discount(1, "10");
        Assert.Equal(1000 + 90, grid.GrandTotal, 6);
        Discount(0, "10");
        Assert.Equal(900 + 90, grid.GrandTotal, 6);
        Discount(1, "x");       // refused: the kit keeps its 10 %
        Assert.Equal(900 + 90, grid.GrandTotal, 6);
        grid.UpdateInfo(1.234, "#");        // a multiplier from the dialog: the kit stays in the unit row, rounded as the edits round
        Assert.Equal(1110.6 + 111.1, grid.GetItems()[0].Item6, 6);
        Assert.Equal(1110.6 + 111.1, grid.GrandTotal, 6);
        // print prices unticked, then prices shown: still not printed
        SettingsManager.Settings.Prices.Show = true;
        grid = new BasicPriceGrid();
        grid.Controls.OfType<CheckBox>().Single().Checked = false;
        grid.ShowPrices = true;
        SettingsManager.Settings.Prices.Show = false;
        Assert.False(grid.ShowPricesOnPrintOutput);
    }

    // A grid's rows exported for a sheet: a cell takes its own italic or bold, not those of the cells before it
    [Fact]
    public void ExportedCellKeepsItsOwnFontStyle()
    {
        var grid = (DataGridView)Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Magellano.Tools.BasicGrid"));
        foreach (var name in new[] { "key", "a", "b" })
            grid.GetType().GetMethod("AddTextColumn", new[] { typeof(string), typeof(string), typeof(string) }).Invoke(grid, new object[] { name, name, "" });
        grid.GetType().GetMethod("AddRow", new[] { typeof(object[]) }).Invoke(grid, new object[] { new object[] { "k", "italic", "plain" } });
        grid.Rows[0].Cells[1].Style.Font = new System.Drawing.Font(grid.Font, System.Drawing.FontStyle.Italic);
        grid.Width = 300;       // the grid takes its columns' width
        var table = (PageDocument.Document.Table)grid.GetType().GetMethod("ToTable").Invoke(grid, null);
        Assert.Equal(PageDocument.Document.TextFormat.Italic, table.Rows[0][0].Cell.Format);
        Assert.Equal(PageDocument.Document.TextFormat.Normal, table.Rows[0][1].Cell.Format);
    }

    // Radio rows whose group key is an equal string built apart: a radio checked, added or clicked, clears the others
    [Fact]
    public void RadioGroupKeysComparedByValue()
    {
        var grid = (DataGridView)Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Magellano.Tools.BasicGrid"));
        grid.GetType().GetMethod("AddRadioColumn", new[] { typeof(string) }).Invoke(grid, new object[] { "radio" });
        foreach (var on in new[] { true, true, false })
            grid.GetType().GetMethod("AddRow", new[] { typeof(object[]) }).Invoke(grid, new object[] { new object[] { new object[] { on, new string('g', 1) } } });
        Assert.False((bool)grid.Rows[0].Cells[0].Value);
        grid.GetType().GetMethod("grid_CellContentClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { grid, new DataGridViewCellEventArgs(0, 2) });
        Assert.Equal(new[] { false, false, true }, grid.Rows.Cast<DataGridViewRow>().Select(r => (bool)r.Cells[0].Value));
    }

    // Two cells compared for a sort, one holding no value, as .NET's grid asks (Mono's grid sorts by itself): left to the text order
    [Fact]
    public void GridSortComparesACellWithNoValue()
    {
        var grid = (DataGridView)Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Magellano.Tools.BasicGrid"));
        grid.Columns.Add("n", "n");
        var compare = new DataGridViewSortCompareEventArgs(grid.Columns[0], null, "9", 0, 1);
        grid.GetType().GetMethod("grid_SortCompare", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { grid, compare });
        Assert.False(compare.Handled);
    }

    [Fact]
    public void UnitDocumentsListedByKind()
    {
        SettingsManager.Settings.FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName(), "settings.xml");
        SettingsManager.Settings.Reset();      // a first start's settings
        MainForm.demoMode = false;             // signed in: demo mode lists the sheets alone
        using (var main = new MainForm())
        {
            var rows = main.FillUnitDocumentation("NRGI_2002_CO", "en");
            Assert.Equal(new[] { "istr Label", "schede Label", "accex Label" }, rows.OfType<MetroFramework.Controls.MetroLabel>().Select(l => l.Text));
            var sheet = Assert.Single(main.FillUnitDocumentation("FCZ", "en").OfType<Button>());     // the fan coils' sheet, where the update server keeps the sheets
            Assert.Equal("url://" + SettingsManager.Settings.Application.DocumentationWebPath + "schede/FCZ.pdf", sheet.Tag);
            Application.RemoveMessageFilter((IMessageFilter)typeof(MainForm).GetField("_scroller", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main));
        }
    }

    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    [Fact]
    public void EgrPricedWhileTheForeignListIsChosen()
    {
        SettingsManager.Settings.Prices.Which = Generic.IndexNumbers.FOREIGN;      // as the EGR tile shows
        Generic.CountryInfo.Initialize("IT");
        MySession.Current.User.Level = SessionUser.SessionUserLevels.Agente;
        try
        {
            var egr = new CalcEGR();
            Field<TextBox>(egr, "unitCode").Text = "NRGI_2002_CO";
            Field<BasicInputRow>(egr, "unitRate").InputValue = 50000;
            Field<BasicInputRow>(egr, "compressors").InputValue = 2;
            typeof(CalcEGR).GetMethod("Calculate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(egr, null);
            var first = Field<ListView>(egr, "prices").Items[0];
            Assert.Equal((50000 * 0.62 * 0.35 / 100).ToString("N2"), first.SubItems[1].Text);      // EGRbase1: installer price x parts %
        }
        finally { MySession.Current.User.Reset(); }
    }

    // A water temperature row shown in °F: its error marker puts back the last accepted value, and a cleared row is an error
    [Fact]
    public void InputRowInImperialUnitsRestoresItsValue()
    {
        using (var form = new Form())
        {
            var row = new BasicInputRow();
            form.Controls.Add(row);
            form.Show();
            row.Setup(12.0, 5.0, 20.0, "WaterTemperature");
            row.MeasureSystem = Generic.MeasureSystems.Imperial;
            Field<TextBox>(row, "tValue").Text = "100";                 // °F, above 68 °F (20 °C)
            row.ReCheck();
            row.Refresh();
            typeof(BasicInputRow).GetMethod("ErrBox_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(row, new object[] { null, EventArgs.Empty });
            Assert.Equal(12, row.InputValue.Value, 1);
            Assert.False(row.HasError);
            Field<TextBox>(row, "tValue").Text = "";
            row.ReCheck();
            Assert.True(row.HasError);
        }
    }

    [Fact]
    public void ForeignPriceListSavedByOptions()
    {
        SettingsManager.Settings.FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName(), "settings.xml");
        SettingsManager.Settings.Prices.Which = Generic.IndexNumbers.Italy;
        using (var options = new Options())
        {
            options.Show();
            Field<RadioButton>(options, "NI_foreign").Checked = true;
            options.Close();
        }
        Assert.Equal(Generic.IndexNumbers.FOREIGN, SettingsManager.Settings.Prices.Which);
    }

    // The headless clients saved while a row just added with the Add button has no id yet: the other rows are kept
    [Fact]
    public void ClientsSavedBesideARowWithNoId()
    {
        var docs = Generic.PRODUCT_DOCUMENTS;
        Generic.PRODUCT_DOCUMENTS = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName())).FullName;
        try
        {
            using (var options = new Options())
            {
                var grid = Field<DataGridView>(options, "clientsGrid");
                grid.Rows.Add("ACME", false, true, true);
                grid.Rows.Add();
                typeof(Options).GetMethod("clientsGrid_Save", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(options, null);
            }
            Assert.Contains("id=\"ACME\"", System.IO.File.ReadAllText(System.IO.Path.Combine(Generic.PRODUCT_DOCUMENTS, "clients.xml")));
        }
        finally { Generic.PRODUCT_DOCUMENTS = docs; }
    }

    [Fact]
    public void ImpersonatedLevelKeptWhenTheProfileIsReloaded()
    {
        SettingsManager.Settings.Updater.UserData = "7|Ann|Tester|ACME|Milano|it|ann@example.com|1";   // head office
        try
        {
            // as the search box's ">impersonate --agente" and "--reset" do
            Common.ApplicationInfo.Customize();
            Assert.True(MySession.Current.User.Impersonate("agente"));
            Common.ApplicationInfo.Customize();
            Assert.True(MySession.Current.User.IsAgente());
            Assert.True(MySession.Current.User.Impersonate("reset"));
            Common.ApplicationInfo.Customize();
            Assert.True(MySession.Current.User.isMe());
        }
        finally
        {
            SettingsManager.Settings.Updater.UserData = string.Empty;
            MySession.Current.User.Reset();
            AppFeatures.Reset();
        }
    }
}
