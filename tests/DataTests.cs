using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;
using zentaVio;

/// <summary>The databases the build makes (bin/DBdata, bin/docs), read through Generic as the program sets it up (Magellano's Common).</summary>
public class DataTests
{
    /// <summary>
    /// The static constructor runs before any test of this class, so every test sees Generic's
    /// paths and connection strings pointing at the build's bin folder.
    /// </summary>
    static DataTests()
    {
        // CodeBase is a URI, and LocalPath turns it into a file path. From the folder holding the
        // test assembly this goes two folders up and then into bin.
        string bin = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(DataTests).Assembly.CodeBase).LocalPath), "..", "..", "bin"));
        Generic.DB_DATA = Path.Combine(bin, "DBdata");
        // Builds the connection string for database number n: the file magData.<n>.edb, with
        // Fmt_3d(n) as its password.
        string Db(int n) => "Data Source = " + Path.Combine(Generic.DB_DATA, "magData." + n + ".edb") + "; Password = " + Generic.Fmt_3d(n);
        // Numbers 3 and 8 get no named connection string; attach_DB is their only route.
        Generic.DB_CATALOG = Db(0); Generic.DB_FANCOIL = Db(1); Generic.DB_ENERGY = Db(2); Generic.DB_CHILLER = Db(4);
        Generic.DB_OLDCHILLER = Db(5); Generic.DB_TECHDOC = Db(6); Generic.DB_GULLIVER = Db(7);
        // Range(0, 9) yields 0 to 8, so nine entries of (file, alias "magData<n>", password),
        // aliases magData0 to magData8.
        Generic.attach_DB = Enumerable.Range(0, 9).Select(n => Tuple.Create(Path.Combine(Generic.DB_DATA, "magData." + n + ".edb"), "magData" + n, Generic.Fmt_3d(n))).ToList();
        Generic.PRODUCT_DOCUMENTS = Path.Combine(bin, "docs");
        // The documents table takes its password from Fmt_3d(0.5), unlike the integer numbers used
        // for the data files.
        Generic.DB_DOCUMENTS = "Data Source = " + Path.Combine(Generic.PRODUCT_DOCUMENTS, "docTable.edb") + "; Password = " + Generic.Fmt_3d(0.5);
    }

    [Fact]
    public void UnitFoundInCatalogue()
    {
        Assert.Equal("air_chiller", "NRGI_2002_CO".GetSubType());
        Assert.True("NRGI_2002_CO".IsSelectable());
        // A code counts as selectable only under its own subtype, as the next line shows for the
        // same code under another subtype.
        Assert.True(Generic.IsSelectable("water_heatpump", "NGW_2410_HP"));
        Assert.False(Generic.IsSelectable("air_chiller", "NGW_2410_HP"));
        Assert.Equal("NRGI - inverter air-cooled chiller", Generic.GetUnitFullName("NRGI_2002_CO"));
        Assert.True(Generic.CheckCertification("NRGI_2002_CO", "EUROVENT"));
        // The "UNITLIST_NO-OOP" list holds only units still in production, so NGW_2410_HP is its
        // only code for this subtype.
        Assert.Equal(new[] { "NGW_2410_HP" }, Generic.GetCatalogData("UNITLIST_NO-OOP", "water_heatpump").Rows.Cast<System.Data.DataRow>().Select(r => r["Code"]));
        Assert.Equal(new[] { "air_chiller", "air_heatpump", "air_multifunction" }, Generic.GetCatalogData("SELECTION_FAMILY_LIST", "air").Rows.Cast<System.Data.DataRow>().Select(r => r["SubType"]));
        Assert.True(Generic.IsCommercialCode("NRGI08000A0P1°"));
        Assert.True(Generic.HasConfiguration("NGW_2410_HP"));
        Assert.True(Generic.hasTechnicalDocument("NGW_2410_HP"));
    }

    [Fact]
    public void CodeNotInCatalogue()
    {
        // An unknown code gives an empty subtype rather than null or an exception.
        Assert.Equal("", "XYZ_0000_CO".GetSubType());
        Assert.False("XYZ_0000_CO".IsSelectable());
        Assert.False("XYZ_0000_CO".IsOOP());
        Assert.Empty(Generic.GetUnitCertifications("XYZ_0000_CO"));
        // With no catalogue entry, GetUnitFullName falls back to the code itself.
        Assert.Equal("XYZ_0000_CO", Generic.GetUnitFullName("XYZ_0000_CO"));
        Assert.False(Generic.IsCommercialCode("XYZ0800"));
        // an obsolete, out of production unit is known but not listed nor selectable
        Assert.True("NRL_OLD_CO".IsOOP());
        Assert.False("NRL_OLD_CO".IsSelectable());
        // An unknown code gives null here, not an empty table, so callers must check for null.
        Assert.Null(Generic.GetDocuments("DWG", "XYZ_0000_CO"));
        Assert.False(Generic.hasTechnicalDocument("XYZ_0000_CO"));
    }

    [Fact]
    public void UnitRowsReadByPatternAndRounded()
    {
        var connection = new SQLiteConnection(Generic.DB_CHILLER);
        connection.Open();
        // The connection goes by ref. The row is found by table, code, size, database version and
        // the further keys.
        var dr = Generic.FindUnit(ref connection, "Generic", "NRGI_2002_CO", "0800", Generic.BuildDbVersion("A", "0"), "70", "1");
        Assert.True(dr.Read());
        // The last argument sets the rounding digits. With 0 the stored value comes back as the
        // whole number 6.
        Generic.ReadUnitValue(ref dr, out double oil, "Value_0", 0);
        // A column the row does not fill leaves the out value at its default, 0.
        Generic.ReadUnitValue(ref dr, out int missing, "Value_3");
        Assert.Equal(6, oil);
        Assert.Equal(0, missing);
        dr.Close();
        // An empty version matches without it. Ordering by Capacity makes the first row read the
        // lowest capacity.
        dr = Generic.FindUnit(ref connection, "Performances", "NGW_2410_HP", "0150", "", orderBy: "Capacity");
        Assert.True(dr.Read());
        Generic.ReadUnitValue(ref dr, out string mode, "Mode");
        // With -1 the value is kept as stored, 16.1.
        Generic.ReadUnitValue(ref dr, out double current, "Current", -1);
        Assert.Equal(("cooling", 16.1), (mode, current));
        connection.Close();
        // The diagram is always ten coefficients: three stored, the rest padded with zeros.
        Assert.Equal(new double[] { 0.93, 0.88, 0.81, 0, 0, 0, 0, 0, 0, 0 }, Generic.LoadGenericDiagram("NRGI_2002_CO", "0800", "A", "0", "0"));
        // An unknown version ("99") gives null, not zeros.
        Assert.Null(Generic.LoadGenericDiagram("NRGI_2002_CO", "0800", "A", "99", "0"));
    }

    [Fact]
    public void PolynomialOfTheBranchHoldingTheTemperature()
    {
        // The temperature picks the polynomial branch: 35 gives 1.21 and 20 gives 1.10.
        Assert.Equal(1.21, Generic.LoadPolynomial("NRGI_2002_CO", "0800", "0", "A", Generic.ePolyType.CoolingCapacity, 0, 35)[0]);
        Assert.Equal(1.10, Generic.LoadPolynomial("NRGI_2002_CO", "0800", "0", "A", Generic.ePolyType.CoolingCapacity, 0, 20)[0]);
        Assert.Equal(-0.006, Generic.LoadPolynomial("NRGI_2002_CO", "0800", "0", "A", Generic.ePolyType.CoolingCapacity, 1, 35)[2]);
        Assert.Equal(0.547, Generic.LoadPolynomial("NGW_2410_HP", "0150", "S", "", Generic.ePolyType.HeatingAbsorbed, 0, 10)[0]);
        // 60 falls in no branch, so the result is null.
        Assert.Null(Generic.LoadPolynomial("NRGI_2002_CO", "0800", "0", "A", Generic.ePolyType.CoolingCapacity, 0, 60));
        // A mode the unit has no data for also gives null.
        Assert.Null(Generic.LoadPolynomial("NRGI_2002_CO", "0800", "0", "A", Generic.ePolyType.HeatingCapacity, 0, 35));
    }

    [Fact]
    public void EnvelopesOfAMode()
    {
        var envelopes = Generic.LoadEnvelopes("NRGI_2002_CO", "0800", "A", Generic.eCalcWhere.Cooling);
        // Envelopes keep their stored order, the standard one first.
        Assert.Equal(new[] { "std", "dcp" }, envelopes.Select(e => e.Tag));
        Assert.Equal(6, envelopes[0].Points.Count);
        Assert.True(envelopes[0].Contains(new System.Drawing.PointF(7, 35)));
        Assert.False(envelopes[0].Contains(new System.Drawing.PointF(-5, 35)));
        Assert.Equal(Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature, envelopes[1].Type);
        // A mode with no envelopes gives an empty list, not null.
        Assert.Empty(Generic.LoadEnvelopes("NRGI_2002_CO", "0800", "A", Generic.eCalcWhere.Heating));
        // shown for heating, the standard envelope takes the heating colour
        var heating = Generic.LoadEnvelopes("NGW_2410_HP", "0150", "", Generic.eCalcWhere.Cooling, Generic.eCalcWhere.Heating)[0];
        Assert.Equal(Aldenex.ChillerSelector.Calculator.Envelope.GetSystemColor(Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeColor.Heating), heating.FillColor);
    }

    [Fact]
    public void PumpsOfAPlumbing()
    {
        // Pumps are filtered by plumbing code ("P2") and supply voltage (400).
        var pumps = Generic.LoadPumpList("NRGI_2002_CO", "0800", "0", null, "P2", 400);
        Assert.Equal(2, pumps.Count);
        Assert.All(pumps, p => Assert.Equal(("P80L", 2200, 400, Generic.eCalcMessages.None), (p.SimplifiedName, p.NominalPower, p.UnitVoltage, p.ErrorType)));
        Assert.Single(Generic.LoadPumpList("NGW_2410_HP", "0150", "S", null, "U1", 400));
        Assert.Equal("C32", Generic.LoadPumpList("NGW_2410_HP", "0200", "S", null, "U1", 400)[0].SimplifiedName);
        // A plumbing with no pumps, or a voltage no pump matches, gives an empty list.
        Assert.Empty(Generic.LoadPumpList("NRGI_2002_CO", "0800", "0", null, "00", 400));
        Assert.Empty(Generic.LoadPumpList("NRGI_2002_CO", "0800", "0", null, "P1", 230));
        Assert.True(Generic.HasPumps("NGW_2410_HP"));
        Assert.False(Generic.HasPumps("XYZ_0000_CO"));
    }

    [Fact]
    public void UnitRangeSearchedByCapacity()
    {
        // The capacity bounds are in W. Both the 0800 and 1000 sizes fall within 190000–250000.
        var sizes = Generic.FindUnitRange("NRGI_2002_CO", new[] { "A" }, Tuple.Create(190000, 250000)).Rows.Cast<System.Data.DataRow>().Select(r => r["Size"]);
        Assert.Equal(new[] { "0800", "1000" }, sizes);
        Assert.Single(Generic.FindUnitRange("NRGI_2002_CO", new[] { "A" }, Tuple.Create(220000, 260000)).Rows);
        // both asked capacities must be met
        Assert.Single(Generic.FindUnitRange("NGW_2410_HP", null, Tuple.Create(40000, 60000), Tuple.Create(60000, 70000)).Rows);
        // A range above every size gives an empty table, not null.
        Assert.Empty(Generic.FindUnitRange("NRGI_2002_CO", new[] { "A" }, Tuple.Create(300000, 400000)).Rows);
    }

    [Fact]
    public void DocumentsOfAUnitAndOfAConfiguration()
    {
        Assert.Equal(new[] { "NRGI_2002_IM_en.pdf", "NRGI_2002_en.pdf" }, Generic.GetDocuments("DOCS", "NRGI_2002_CO", "en").Rows.Cast<System.Data.DataRow>().Select(r => r["filename"]));
        Assert.Equal(Tuple.Create("dwg", "NRGI0800.dwg"), Generic.GetCadDocument("NRGI_2002_CO", "DWG", new[] { "0800", "0", "A", "0", "00", "°" }));
        // Size 1000 has no drawing, so the result is null rather than an empty tuple.
        Assert.Null(Generic.GetCadDocument("NRGI_2002_CO", "DWG", new[] { "1000", "0", "A", "0", "00", "°" }));
        string[] wiring = null;
        // The ref array is replaced with one entry per option position, with "" where that
        // position has no diagram.
        Assert.True(Generic.GetWiringDiagrams("NGW_2410_HP", new[] { "0150", "S", "U1", "00", "°", "°" }, ref wiring));
        Assert.Equal(new[] { "NGW_0150_SE", "", "", "", "", "NGW_0150_PU" }, wiring);
        Assert.False(Generic.GetWiringDiagrams("NGW_2410_HP", new[] { "0200", "S", "00", "00", "°", "°" }, ref wiring));
        // The same array variable is reused. It comes back with two entries.
        Assert.True(Generic.GetAntiVibrationKit("NRGI_2002_CO", new[] { "0800", "0", "A" }, ref wiring));
        Assert.Equal(new[] { "AVX_0800", "" }, wiring);
    }

    [Fact]
    public void TechnicalDocumentOfItsOptionsAndValues()
    {
        // Paragraphs are joined with '|', each paragraph concatenating its parts. The capacity and
        // the three temperatures are written into the text.
        string Text(bool xp10) => string.Join("|", Generic.GetTechnicalDocument("en", "NRGI_2002_CO", "model", false, false, xp10, 201540, 35.0, 12.0, 7.0)
            .Select(p => string.Join("", p.Value.Cast<object>())));
        Assert.Equal("Inverter air-cooled chiller with axial fans.|Cooling capacity 201540 W with air at 35.0 °C and water 12.0/7.0 °C.", Text(false));
        // The xp10 flag appends one paragraph at the end.
        Assert.EndsWith("|Compressor sound enclosure (XP10).", Text(true));
        Assert.Empty(Generic.GetTechnicalDocument(language: "en", unitConfig: "XYZ_0000_CO", modelKey: "model", capacity: 10.0));
    }

    [Fact]
    public void FanCoilsHiddenFromOtherUsers()
    {
        string Visible()
        {
            using (var connection = new SQLiteConnection(Generic.DB_FANCOIL))
            {
                connection.Open();
                // FilterTableFromUserID returns a subquery that is spliced inside IN (...), so it
                // must select a single column.
                var sql = "SELECT item FROM RALVANO_unit WHERE item IN (" + Generic.FilterTableFromUserID("item", "item", "RALVANO_unit", Generic.FilterListWhatHide.Selection) + ") ORDER BY item;";
                using (var reader = new SQLiteCommand(sql, connection).ExecuteReader())
                    return string.Join(",", reader.Cast<System.Data.IDataRecord>().Select(r => r.GetString(0)).ToList());
            }
        }
        // User.ID is shared session state. The finally block restores it so later tests see the
        // original user.
        int user = MySession.Current.User.ID;
        try
        {
            MySession.Current.User.ID = 7;
            // User 7 does not see FCZ300; user 1001 does.
            Assert.Equal("FCZ200,FCZ400,UL16P", Visible());
            MySession.Current.User.ID = 1001;
            Assert.Equal("FCZ200,FCZ300,FCZ400,UL16P", Visible());
        }
        finally { MySession.Current.User.ID = user; }
    }
}
