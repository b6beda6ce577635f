/*
 * Builds one small report and checks what each renderer makes of it: the PDF renderer's file,
 * stream and RTF outputs, the Excel workbook, and the HTML page. The report holds a section, a
 * two-column table, a named chart with a picture and a values table, and a plain image. Each test
 * builds a fresh report through Report and writes to a randomly named file under the temp folder.
 * Most checks read the output back with PdfSharpCore, EPPlus or HtmlAgilityPack instead of relying
 * only on a renderer's return value.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using OfficeOpenXml;
using PageDocument;
using PageDocument.Renderers;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using Xunit;

public class ReportTests
{
    /// <summary>
    /// The optional selection string is stored as SelectionData, which the PDF test later reads
    /// back out of the rendered file. Each call returns a new document, so a test that adds boxes
    /// or tables changes only its own copy.
    /// </summary>
    static Document Report(string selection = null)
    {
        var doc = new Document { Title = "Unit report", SelectionData = selection };
        doc.Add(new Document.Section("Performance"));
        var table = new Document.Table("Data") { ShowHeaderText = true };
        table.Columns.Add(new Document.TableTextColumn("name", 50, StringAlignment.Near) { HeaderText = "Quantity" });
        table.Columns.Add(new Document.TableTextColumn("value", 50, StringAlignment.Far) { HeaderText = "Value" });
        table.NewRow(new object[] { "Cooling capacity", "42.5" });
        doc.Add(table);
        // Name "curve" is what the HTML test finds as the canvas id canvas_of_curve; a chart left
        // without a name makes the HTML render to a file fail.
        var chart = new Document.Chart("Curve", "x", "y", false, false, false) { Name = "curve", AlternateImage = Picture(40, 30), AppendValuesTable = true };
        chart.Series.Add(new zentaVio.Generic.ChartSerie { xValue = new[] { 1.0, 2.0 }, yValue = new[] { 3.0, 4.0 }, Legend = "s1" });
        doc.Add(chart);
        doc.Add(new Document.Image(Picture(20, 10)));
        return doc;
    }

    static Bitmap Picture(int width, int height)
    {
        var picture = new Bitmap(width, height);
        picture.SetResolution(96, 96); // Mono's new bitmaps have none, which EPPlus cannot place
        return picture;
    }

    /// <summary>
    /// A random file name under the temp folder keeps tests from writing to the same path; the
    /// files are left in place afterwards.
    /// </summary>
    static string Temp(string ext) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ext);

    [Fact]
    public void Pdf_HasPages()
    {
        var file = Temp(".pdf");
        new PdfRenderer().RenderPDF(Report(), file);
        // Opening the file read-only proves PdfSharpCore can parse it, and the page count shows
        // rendering produced at least one page.
        Assert.True(PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly).PageCount >= 1);
    }

    [Fact]
    public void Rtf_HasHeaderTableAndValues()
    {
        var rtf = new PdfRenderer().RenderRTF(Report());
        // The RTF must open with the rtf1 group, hold a table row definition (\trowd) and the
        // table's cell text, embed at least one PNG picture (\pict\pngblip), and close with a
        // brace.
        Assert.StartsWith(@"{\rtf1", rtf);
        Assert.Contains(@"\trowd", rtf);
        Assert.Contains("Cooling capacity", rtf);
        Assert.Contains(@"\pict\pngblip", rtf);
        // TrimEnd lets trailing whitespace or line breaks follow the final closing brace.
        Assert.EndsWith("}", rtf.TrimEnd());
    }

    [Fact]
    public void Excel_HasTableCells()
    {
        var file = Temp(".xlsx");
        Assert.True(new ExcelRenderer().Render(Report(), file));
        using (var package = new ExcelPackage(new FileInfo(file)))
        {
            // Every cell text of every worksheet is flattened into one list, so the check does not
            // depend on which sheet or cell the renderer used.
            var cells = package.Workbook.Worksheets.SelectMany(s => s.Cells.Select(c => c.Text)).ToList();
            Assert.Contains("Cooling capacity", cells);
            // Only the prefix "42" is matched, so a renderer that reformats the number "42.5"
            // still passes.
            Assert.Contains(cells, c => c.StartsWith("42"));
        }
    }

    [Fact]
    public void Excel_BoxesAreRectanglesInTheirBackground()
    {
        var report = Report();
        foreach (var preset in new[] { Document.Box.Presets.danger, Document.Box.Presets.warning })   // errors and notes, as a check screen adds them
        {
            var box = new Document.Box { Preset = preset };
            box.Value.Add("Note");
            report.Add(box);
        }
        var file = Temp(".xlsx");
        Assert.True(new ExcelRenderer().Render(report, file));
        using (var package = new ExcelPackage(new FileInfo(file)))
        {
            var shapes = package.Workbook.Worksheets.SelectMany(s => s.Drawings.OfType<OfficeOpenXml.Drawing.ExcelShape>()).ToList();
            // Exactly two shapes: the report's chart and images add no ExcelShape drawings, so
            // each shape is one of the boxes.
            Assert.Equal(2, shapes.Count);
            Assert.All(shapes, s => Assert.Equal(eShapeStyle.Rect, s.Style));
            // Masking with 0xFFFFFF drops the alpha byte, so only the RGB value is compared as six
            // hex digits; the expected colours follow the order the boxes were added, danger then
            // warning.
            Assert.Equal(new[] { "F2DEDE", "FCF8E3" }, shapes.Select(s => (s.Fill.Color.ToArgb() & 0xFFFFFF).ToString("X6")));
        }
    }

    // A radio column (checked flag, group name): only the chosen option carries the mark, in every renderer.
    [Fact]
    public void RadioButtonsMarkOnlyTheChosenOption()
    {
        var report = Report();
        var table = new Document.Table("Choice");
        table.Columns.Add(new Document.TableRadioButtonColumn("pick", 20));
        // Both rows share the group g and only the first is checked, so exactly one mark is
        // expected from each renderer.
        table.NewRow(new object[] { new object[] { true, "g" } });
        table.NewRow(new object[] { new object[] { false, "g" } });
        report.Add(table);
        var file = Temp(".xlsx");
        Assert.True(new ExcelRenderer().Render(report, file));
        // Merged cells can repeat the text P over several columns of one row, so rows are made
        // distinct and exactly one row must hold the mark.
        using (var package = new ExcelPackage(new FileInfo(file)))
            Assert.Single(package.Workbook.Worksheets.SelectMany(s => s.Cells.Where(c => c.Text == "P").Select(c => c.Start.Row)).Distinct());   // merged across columns
        // The PDF render only has to complete without throwing; its output is not inspected.
        new PdfRenderer().RenderPDF(report, Temp(".pdf"));
        // In RTF the mark is the text P in font 1 at \fs24, which is 24 half-points, that is 12
        // points.
        Assert.Contains(@"\f1\fs24 P", new PdfRenderer().RenderRTF(report));
        // In HTML the chosen row becomes a radio input named after its group and carrying the
        // checked attribute, matched with its empty value attribute exactly.
        Assert.Contains("<input type=\"radio\" name=\"g\" value=\"\" checked />", new HtmlRenderer().Render(report));
    }

    [Fact]
    public void Html_HasTable()
    {
        var html = new HtmlRenderer { UseDefaultCSS = true, UseBootstrap = true, UseCharts = true }.Render(Report());
        var page = new HtmlDocument();
        page.LoadHtml(html);
        // SelectNodes gives null when nothing matches, so a page without table cells fails here
        // with an exception instead of an assertion.
        var cells = page.DocumentNode.SelectNodes("//table//td").Select(n => n.InnerText).ToList();
        Assert.Contains("Cooling capacity", cells);
        Assert.NotNull(page.DocumentNode.SelectSingleNode("//canvas[@id='canvas_of_curve']"));
        var nameless = Report();
        nameless.Add(new Document.Chart("Curve", "x", "y", false, false, false) { Series = { new zentaVio.Generic.ChartSerie { xValue = new[] { 1.0 }, yValue = new[] { 2.0 } } } });
        // This overload writes to a file and reports failure by returning false rather than
        // throwing.
        Assert.False(new HtmlRenderer().Render(nameless, Temp(".htm")));   // a chart without a name fails the page
    }

    [Fact]
    public void Pdf_SelectionReadBack_AndForeignPdfRefused()
    {
        var file = Temp(".pdf");
        // Author and Producer are set on the writer only; the reader is a plain PdfRenderer, and
        // the selection text must come back unchanged.
        new PdfRenderer { Author = "Evterix", Producer = "fenlavik v1" }.RenderPDF(Report("<selection unit='A1'/>"), file);
        var reader = new PdfRenderer();
        Assert.True(reader.IsGenuineDocument(file));
        Assert.Equal("<selection unit='A1'/>", reader.GetUnitSelection(file));

        var stream = new MemoryStream(); // the print buttons render to a stream: it must hold one whole PDF
        new PdfRenderer { Author = "Evterix", Producer = "fenlavik v1" }.RenderPDF(Report("<selection unit='A1'/>"), stream, false);
        var streamed = Temp(".pdf");
        File.WriteAllBytes(streamed, stream.ToArray());
        // The bytes are decoded as text only to search for the ASCII header marker, so how other
        // bytes decode does not matter.
        var text = File.ReadAllText(streamed);
        // The output must start with the %PDF- header and contain no second one, which would mean
        // two documents were written into the stream one after the other.
        Assert.True(text.StartsWith("%PDF-") && text.IndexOf("%PDF-", 1) < 0);
        Assert.True(reader.IsGenuineDocument(streamed));
        Assert.Equal("<selection unit='A1'/>", reader.GetUnitSelection(streamed));

        var foreign = Temp(".pdf");
        // A PDF made directly with PdfSharpCore and given the same author is still refused, so
        // being recognised needs more than the Author field, and GetUnitSelection returns null for
        // such a file instead of throwing.
        var other = new PdfDocument();
        other.AddPage();
        other.Info.Author = "Evterix";
        other.Save(foreign);
        Assert.False(reader.IsGenuineDocument(foreign));
        Assert.Null(reader.GetUnitSelection(foreign));
    }
}
