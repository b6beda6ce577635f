/*
 * Turns a page model (a Document and its Controls) into a MigraDoc document and renders it to PDF
 * with PDFsharp, or passes the page settings to an RTF renderer for RTF output. ConvertDocument
 * builds a new document, defines its styles and its one content section from the paper, margin,
 * header and footer settings, then sends each control to a Parse method that appends paragraphs,
 * tables and images to the section added last. The Parse methods share the document field, the
 * usable width in millimetres and the base font size, and ConvertDocument sets all three before
 * any of them runs. Text goes through ParseLinksAndTags, which turns the first web or mail address
 * into a hyperlink and hands the rest to ParseSubOrSuperTags for <sub> and <sup> markup. Selection
 * data is stored compressed in the PDF Info dictionary and read back by GetUnitSelection, and
 * nested helpers convert HTML fragments to paragraphs and write images as RTF text.
 */
using HtmlAgilityPack;
using zentaVio;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Filters;
using PdfSharpCore.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using SolvoZa.Rtf;
using Color = MigraDocCore.DocumentObjectModel.Color;
using Column = MigraDocCore.DocumentObjectModel.Tables.Column;
using Font = MigraDocCore.DocumentObjectModel.Font;
using Image = System.Drawing.Image;
using PageSetup = MigraDocCore.DocumentObjectModel.PageSetup;
using Row = MigraDocCore.DocumentObjectModel.Tables.Row;
using Section = MigraDocCore.DocumentObjectModel.Section;
using Style = MigraDocCore.DocumentObjectModel.Style;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;
using Unit = MigraDocCore.DocumentObjectModel.Unit;

namespace PageDocument.Renderers;

/// <summary>
/// One instance can render several pages in turn. Each render call rebuilds the document from the
/// current property values, so changes made between calls apply to the next call, except when a
/// page has no controls.
/// </summary>
public class PdfRenderer
{
    #region constructors and destructors
    /// <summary>
    /// Defaults are A4 paper, 20 mm left, right and bottom margins, a 25 mm top margin, a 10 pt
    /// base font and no header or footer. The usable width is computed here from these defaults
    /// (170 mm) and again in ConvertDocument, so later changes to PaperSize or PaperMargins are
    /// picked up.
    /// </summary>
    public PdfRenderer()
    {
        document = null;

        PaperSize = PageSize.A4;

        PaperMargins = new PageMargins
        {
            Bottom = 20,
            Left = 20,
            Right = 20,
            Top = 25
        };

        Author = null;
        Title = null;
        Keywords = null;
        Comments = null;
        // Name under which Generic.GetImage loads the header logo. It is only used when the header
        // is shown.
        CompanyLogo = "company";
        Producer = null;

        ShowHeaderAndFooter = false;
        ShowDate = false;
        ShowPageNumbers = false;
        Header = null;
        Footer = null;

        DefaultFontSize = 10;
        _fontSize = DefaultFontSize;

        // Sets an ImageSharp-based image loader only when none is set yet. ImageSource.FromFile in
        // SaveImage depends on it, and ??= keeps a loader that was set elsewhere.
        ImageSource.ImageSourceImpl ??= new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();

        DefineAvailablePageWidth();
    }
    #endregion

    #region public properties
    public string Author { get; set; }
    /// <summary>
    /// Base size in points. ConvertDocument multiplies it by the page's FontSize_Default, and each
    /// element's size is a further multiple of that product.
    /// </summary>
    public float DefaultFontSize { get; set; }
    /// <summary>
    /// Text in the middle of the footer line. When it is null or empty, the footnotes, date and
    /// page numbers are left out as well.
    /// </summary>
    public string Footer { get; set; }
    /// <summary>
    /// Lines separated by '|', shown right-aligned beside the logo.
    /// </summary>
    public string Header { get; set; }
    /// <summary>
    /// Values are millimetres. Left and Right also reduce the usable width.
    /// </summary>
    public PageMargins PaperMargins { get; set; }
    public PageSize PaperSize { get; set; }
    /// <summary>
    /// Appended to Author, after " - ", in the PDF Info author field.
    /// </summary>
    public string Producer { get; set; }
    /// <summary>
    /// False by default. When false, no logo, header lines, footer, date or page numbers are added.
    /// </summary>
    public bool ShowHeaderAndFooter { get; set; }
    public bool ShowDate { get; set; }
    public bool ShowPageNumbers { get; set; }
    public string Title { get; set; }
    public string Keywords { get; set; }
    public string Comments { get; set; }
    public string CompanyLogo { get; set; }
    #endregion

    #region public methods
    /// <summary>
    /// Renders the report to a PDF stream. The document is rendered and saved first; when selection
    /// data exists, the saved PDF is reopened from the same stream so the compressed,
    /// Base64-encoded data can be added to the Info dictionary under "/mData", and the stream is
    /// emptied and the PDF saved again in place of the first.
    /// </summary>
    public void RenderPDF(Document page, Stream stream, bool closeStream)
    {
        // The true argument asks the renderer for Unicode text output.
        var renderer = new PdfDocumentRenderer(true);

        // Must run before the renderer takes the document, because it replaces the field with the
        // newly built document.
        ConvertDocument(page);

        renderer.Document = document;
        renderer.RenderDocument();
        // False keeps the stream open, which the reopen below needs.
        renderer.Save(stream, false);

        if (!string.IsNullOrEmpty(page.SelectionData))
        {
            var temp = PdfReader.Open(stream);
            // The selection text is Flate-compressed, then Base64-encoded so it fits in a PDF
            // string. GetUnitSelection undoes the two steps in reverse order.
            temp.Info.Elements.Add("/mData", new PdfString(Convert.ToBase64String(Filtering.FlateDecode.Encode(page.SelectionData))));
            // Open leaves the position inside the first PDF and Save writes at the position, so
            // the stream is emptied (which puts the position at 0) to hold the second PDF alone.
            stream.SetLength(0);
            temp.Save(stream, closeStream);
        }
        else if (closeStream)
        {
            stream.Close();
        }
    }

    /// <summary>
    /// File-path version of the method above. The PDF is written to filePath, and when selection
    /// data exists it is reopened from that path, given the /mData entry and saved over the same
    /// file.
    /// </summary>
    public void RenderPDF(Document page, string filePath)
    {
        var renderer = new PdfDocumentRenderer(true);

        ConvertDocument(page);

        renderer.Document = document;
        renderer.RenderDocument();
        renderer.Save(filePath);

        if (!string.IsNullOrEmpty(page.SelectionData))
        {
            // PdfReader.Open without a mode opens the file for changes, so it can be saved again.
            var temp = PdfReader.Open(filePath);
            temp.Info.Elements.Add("/mData", new PdfString(Convert.ToBase64String(Filtering.FlateDecode.Encode(page.SelectionData))));
            temp.Save(filePath);
        }
    }

    /// <summary>
    /// Returns the RTF as a string: the page is rendered to a new file from GetTempFileName, which
    /// is then read back with code page 1252.
    /// </summary>
    public string RenderRTF(Document page)
    {
        var fileName = Path.GetTempFileName();

        RenderRTF(page, fileName);

        return File.ReadAllText(fileName, Encoding.GetEncoding(1252));
    }

    /// <summary>
    /// RTF output goes through the project's own RTF renderer, with this renderer's page setup,
    /// header, footer and font size.
    /// </summary>
    public void RenderRTF(Document page, string filePath)
    {
        var renderer = new RtfRenderer
        {
            PaperSize = PaperSize,
            PaperMargins = PaperMargins,
            Header = Header,
            Footer = Footer,
            DefaultFontSize = DefaultFontSize,
            ShowDate = ShowDate,
            ShowPageNumbers = ShowPageNumbers,
            ShowHeaderAndFooter = ShowHeaderAndFooter
        };

        renderer.Render(page, filePath);
    }

    /// <summary>
    /// Reads back the selection text that RenderPDF writes. The /mData string is Base64-decoded and
    /// then Flate-decoded to text. A path not ending in .pdf (in any letter case) gives null, and
    /// so does any failure, such as a missing file, a PDF without /mData or invalid Base64.
    /// </summary>
    public string GetUnitSelection(string filePath)
    {
        if (!filePath.ToLower().EndsWith(".pdf"))
        {
            return null;
        }

        try
        {
            var doc = PdfReader.Open(filePath, PdfDocumentOpenMode.ReadOnly);
            return Filtering.FlateDecode.DecodeToString(Convert.FromBase64String(((PdfString)((PdfDictionary)doc.Info).Elements["/mData"]).Value), new FilterParms(null));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Checks only the PDF Info metadata: the author must contain a fixed marker string, the
    /// creator "MigraDoc" and the producer "PDFsharp". The author text comes from the Author
    /// property, which ConvertDocument writes into the Info author. A non-.pdf path or any
    /// exception while opening or reading gives false.
    /// </summary>
    public bool IsGenuineDocument(string filePath)
    {
        if (!filePath.ToLower().EndsWith(".pdf"))
        {
            return false;
        }

        try
        {
            var doc = PdfReader.Open(filePath, PdfDocumentOpenMode.ReadOnly);

            if (!doc.Info.Author.Contains("Evterix"))
            {
                return false;
            }

            if (!doc.Info.Creator.Contains("MigraDoc"))
            {
                return false;
            }

            if (!doc.Info.Producer.Contains("PDFsharp"))
            {
                return false;
            }
        }
        catch
        {
            return false;
        }

        return true;
    }
    #endregion

    #region private methods
    /// <summary>
    /// Rebuilds the document field from the page. A page with no controls returns before a new
    /// document is created, so the field keeps what it held. The order matters: the font size and
    /// usable width are set before DefineStyles, which sizes styles and tab stops from them, and
    /// the content section must exist before any Parse method adds to LastSection.
    /// </summary>
    private void ConvertDocument(Document page)
    {
        if (page.Controls.Count == 0)
        {
            return;
        }

        document = new MigraDocCore.DocumentObjectModel.Document();

        document.Info.Title = Title;
        document.Info.Subject = Comments ?? string.Empty;
        // With Author "A" and Producer null, this gives "A - ".
        document.Info.Author = Author + " - " + Producer;
        document.Info.Keywords = Keywords;

        // Example: DefaultFontSize 10 and a page factor of 0.9 give a 9 pt base for every later
        // size.
        _fontSize = DefaultFontSize * page.FontSize_Default;

        DefineAvailablePageWidth();
        DefineStyles();
        DefineContentSection(page.PrintEuroventFootNote, page.PrintDisclaimerFootNote);

        // Controls are added in list order. A control type with no case below is skipped without
        // output.
        foreach (var control in page.Controls)
        {
            // Elements marked ShowOnScreenOnly never reach the PDF.
            if (control is Document.baseElement && ((Document.baseElement)control).ShowOnScreenOnly)
            {
                continue;
            }

            switch (control)
            {
                case Document.Box box:
                    ParseBox(box);
                    break;

                case Document.Chart chart:
                    ParseChart(chart, null);
                    break;

                case Document.FormattedText text:
                    ParseFormattedText(text, null);
                    break;

                case Document.HtmlText text:
                    ParseHTML(text);
                    break;

                case Document.Image image:
                    ParseImage(image, null);
                    break;

                case Document.NewLine:
                    ParseNewLine(null);
                    break;

                case Document.PageBreak:
                    ParsePageBreak();
                    break;

                case Document.Paragraph paragraph:
                    ParseParagraph(paragraph);
                    break;

                case Document.Section section:
                    ParseSection(section);
                    break;

                case Document.Table table:
                    ParseTable(table);
                    break;
            }
        }
    }

    /// <summary>
    /// Draws a one-cell table with a border and fills it with the box's values. A FormattedText
    /// becomes bold text, an image is placed inline, a NewLine becomes a line break and any other
    /// value is cast to string. An empty value list adds nothing, and a value of another type fails
    /// the string cast.
    /// </summary>
    private void ParseBox(Document.Box box)
    {
        if (box.Value.Count == 0)
        {
            return;
        }

        Paragraph paragraph;

        var table = document.LastSection.AddTable();

        // A positive top margin adds an empty paragraph whose exact line spacing is that many
        // points, used as a vertical spacer. KeepWithNext keeps it on the same page as the
        // paragraph that follows.
        if (box.Margin.Top > 0)
        {
            paragraph = document.LastSection.AddParagraph();
            paragraph.Format.LineSpacing = new Unit(box.Margin.Top, UnitType.Point);
            paragraph.Format.LineSpacingRule = LineSpacingRule.Exactly;
            paragraph.Format.KeepWithNext = true;
        }

        table.Format.Font.Color = TranslateColor(box.ForeColor);
        table.Borders.Visible = true;
        // The border is 2 pt wide. The column below subtracts this width (about 0.71 mm) so the
        // box fits the usable width.
        table.Borders.Width = new Unit(2, UnitType.Point);
        table.Borders.Color = TranslateColor(box.BorderColor);
        table.BottomPadding = "8pt";
        table.LeftPadding = "8pt";
        table.RightPadding = "8pt";
        table.TopPadding = "8pt";
        table.Rows.LeftIndent = new Unit(-2, UnitType.Point); //no idea why this is needed, but it is

        // Example: with 170 mm usable, the column is about 169.29 mm wide.
        table.AddColumn(new Unit(_availableWidth - table.Borders.Width.Millimeter, UnitType.Millimeter));

        var row = table.AddRow();
        row[0].Shading.Color = TranslateColor(box.BackgroundColor);
        row[0].VerticalAlignment = VerticalAlignment.Center;

        paragraph = row[0].AddParagraph();

        foreach (var value in box.Value)
        {
            if (value is Document.FormattedText)
            {
                // Only the Text of a FormattedText is used here. Its font, colour and format are
                // ignored, and the text is bold.
                ParseLinksAndTags(((Document.FormattedText)value).Text, paragraph, null, TextFormat.Bold);
            }
            else if (value is Document.Image)
            {
                paragraph.AddImage(SaveImage(((Document.Image)value).Value));
            }
            else if (value is Document.NewLine)
            {
                paragraph.AddLineBreak();
            }
            else
            {
                ParseLinksAndTags((string)value, paragraph, null, TextFormat.NotBold);
            }

            // With GapBetweenValues, a line break separates the values. No break follows a
            // NewLine, which already ended the line, or the list's last entry, which is found by
            // reference comparison.
            if (box.GapBetweenValues && !(value is Document.NewLine) && (value != box.Value[box.Value.Count - 1]))
            {
                paragraph.AddLineBreak();
            }
        }

        paragraph = document.LastSection.AddParagraph();
        // The bottom spacer is always added; it is 1 pt high when no bottom margin is set.
        paragraph.Format.LineSpacing = new Unit(box.Margin.Bottom > 0 ? box.Margin.Bottom : 1, UnitType.Point);
        paragraph.Format.LineSpacingRule = LineSpacingRule.Exactly;
    }

    /// <summary>
    /// A chart is drawn only through its AlternateImage bitmap; without one, nothing is added. When
    /// ParseParagraph passes its paragraph, the chart's margins and centre alignment overwrite that
    /// paragraph's format.
    /// </summary>
    private void ParseChart(Document.Chart chart, Paragraph paragraph)
    {
        if (chart.AlternateImage == null)
        {
            return;
        }

        if (paragraph == null)
        {
            paragraph = document.LastSection.AddParagraph();
        }

        paragraph.Format.LeftIndent = new Unit(chart.Margin.Left, UnitType.Point);
        paragraph.Format.RightIndent = new Unit(chart.Margin.Right, UnitType.Point);
        paragraph.Format.SpaceBefore = new Unit(chart.Margin.Top, UnitType.Point);
        paragraph.Format.SpaceAfter = new Unit(chart.Margin.Bottom, UnitType.Point);
        paragraph.Format.Alignment = ParagraphAlignment.Center;

        var image = paragraph.AddImage(SaveImage(chart.AlternateImage));
        // The width is a percentage of the usable width: 170 mm at 50 gives 85 mm. LockAspectRatio
        // makes the height follow.
        image.Width = new Unit(_availableWidth * chart.PercentageWidth / 100d, UnitType.Millimeter);
        image.LockAspectRatio = true;
    }

    /// <summary>
    /// Builds a font with the paragraph's font name, at _fontSize times the element's FontSize
    /// factor and in the element's colour. It adds bold or italic (Format holds one value, so never
    /// both), changes the letter case when asked, and passes the text with that font to
    /// ParseLinksAndTags.
    /// </summary>
    private void ParseFormattedText(Document.FormattedText formattedText, Paragraph paragraph)
    {
        if (string.IsNullOrEmpty(formattedText.Text))
        {
            return;
        }

        if (paragraph == null)
        {
            paragraph = document.LastSection.AddParagraph();
        }

        string text;

        var font = new Font(paragraph.Format.Font.Name, _fontSize * formattedText.FontSize)
        {
            Color = TranslateColor(formattedText.FontColor)
        };

        if (formattedText.Format == Document.TextFormat.Bold)
        {
            font.Bold = true;
        }

        if (formattedText.Format == Document.TextFormat.Italic)
        {
            font.Italic = true;
        }

        if (formattedText.Format == Document.TextFormat.Capitalize)
        {
            // The text is lowercased first because ToTitleCase leaves all-capital words as they
            // are. "HELLO world" becomes "Hello World".
            text = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(formattedText.Text.ToLower());
        }
        else if (formattedText.Format == Document.TextFormat.LowerCase)
        {
            text = formattedText.Text.ToLower();
        }
        else if (formattedText.Format == Document.TextFormat.UpperCase)
        {
            text = formattedText.Text.ToUpper();
        }
        else
        {
            text = formattedText.Text;
        }

        ParseLinksAndTags(text, paragraph, font);
    }

    /// <summary>
    /// The nested HtmlToPdf class converts the HTML straight into the current section, after
    /// removing HTML comments.
    /// </summary>
    private void ParseHTML(Document.HtmlText code)
    {
        if (string.IsNullOrEmpty(code.Text))
        {
            return;
        }

        var htmlParser = new HtmlToPdf { RemoveComments = true };

        htmlParser.ConvertHtml(code.Text, document.LastSection);
    }

    /// <summary>
    /// Adds the bitmap inline. When no paragraph is given, a new one uses the top and bottom
    /// margins as space before and after. When ParseParagraph passes its paragraph, those two
    /// margins are not applied. The left and right margins become half that many spaces around the
    /// image, so a margin of 10 gives 5 spaces.
    /// </summary>
    private void ParseImage(Document.Image image, Paragraph paragraph)
    {
        if (image.Value != null)
        {
            if (paragraph == null)
            {
                paragraph = document.LastSection.AddParagraph();
                paragraph.Format.SpaceBefore = new Unit(image.Margin.Top, UnitType.Point);
                paragraph.Format.SpaceAfter = new Unit(image.Margin.Bottom, UnitType.Point);
            }

            if (image.Margin.Left > 0)
            {
                paragraph.AddSpace(image.Margin.Left / 2);
            }

            var imageBox = paragraph.AddImage(SaveImage(image.Value));

            if (image.Margin.Right > 0)
            {
                paragraph.AddSpace(image.Margin.Right / 2);
            }

            // MaxWidth and MaxHeight are in millimetres. When both are set, both are applied with
            // the aspect ratio locked. A zero value leaves that size to the image.
            if (image.MaxWidth != 0)
            {
                imageBox.Width = image.MaxWidth + "mm";
                imageBox.LockAspectRatio = true;
            }

            if (image.MaxHeight != 0)
            {
                imageBox.Height = image.MaxHeight + "mm";
                imageBox.LockAspectRatio = true;
            }
        }
    }

    /// <summary>
    /// Without a paragraph, a new one is created only to hold the break.
    /// </summary>
    private void ParseNewLine(Paragraph paragraph)
    {
        if (paragraph == null)
        {
            paragraph = document.LastSection.AddParagraph();
        }

        paragraph.AddLineBreak();
    }

    /// <summary>
    /// The break goes into the section, so the next element starts on a new page.
    /// </summary>
    private void ParsePageBreak()
    {
        document.LastSection.AddPageBreak();
    }

    /// <summary>
    /// Maps one page paragraph to one MigraDoc paragraph. Margin and padding add up to indents and
    /// spacing in points, size and colour come from the element, and the values are appended in
    /// order. Images, charts and NewLine are placed inline. Any other value is treated as a string
    /// and goes through list detection and case changes before link and tag parsing.
    /// </summary>
    private void ParseParagraph(Document.Paragraph paragraph)
    {
        if (paragraph.Value.Count == 0)
        {
            return;
        }

        var docPrg = document.LastSection.AddParagraph();
        // Example: a left margin of 10 and a left padding of 4 give a 14 pt left indent.
        docPrg.Format.LeftIndent = new Unit(paragraph.Margin.Left + paragraph.Padding.Left, UnitType.Point);
        docPrg.Format.RightIndent = new Unit(paragraph.Margin.Right + paragraph.Padding.Right, UnitType.Point);
        docPrg.Format.SpaceBefore = new Unit(paragraph.Margin.Top + paragraph.Padding.Top, UnitType.Point);
        docPrg.Format.SpaceAfter = new Unit(paragraph.Margin.Bottom + paragraph.Padding.Bottom, UnitType.Point);
        docPrg.Format.Font.Size = _fontSize * paragraph.FontSize;
        docPrg.Format.Font.Color = TranslateColor(paragraph.FontColor);
        docPrg.Format.KeepWithNext = paragraph.KeepWithNext;

        // Near, and any other value, give left alignment.
        switch (paragraph.Align)
        {
            case StringAlignment.Center:
                docPrg.Format.Alignment = ParagraphAlignment.Center;
                break;
            case StringAlignment.Far:
                docPrg.Format.Alignment = ParagraphAlignment.Right;
                break;
            default:
                docPrg.Format.Alignment = ParagraphAlignment.Left;
                break;
        }

        foreach (var value in paragraph.Value)
        {
            switch (value)
            {
                case Document.Image doc:
                    ParseImage(doc, docPrg);
                    continue;
                case Document.Chart doc:
                    ParseChart(doc, docPrg);
                    continue;
                case Document.NewLine:
                    ParseNewLine(docPrg);
                    continue;
            }

            string text = (string)value;

            // A value that starts with "- " turns the paragraph into a list line with a hanging
            // indent. The left indent becomes at least 8 mm and the first line moves back 2.5 mm,
            // so the dash sits left of the text. The format belongs to the whole paragraph, so one
            // such value changes it for every value in it. AvoidAutomaticListLines turns this off.
            if (text.StartsWith("- ") && !paragraph.AvoidAutomaticListLines)
            {
                // LeftIndent was set in points. A 14 pt indent is about 4.94 mm, which is below 8,
                // so it is raised to 8 mm.
                if (docPrg.Format.LeftIndent.Millimeter < 8)
                {
                    docPrg.Format.LeftIndent = new Unit(8, UnitType.Millimeter);
                    docPrg.Format.FirstLineIndent = new Unit(-2.5, UnitType.Millimeter);
                }
                else
                {
                    docPrg.Format.FirstLineIndent = new Unit(-2.5, UnitType.Millimeter);
                }
            }

            // NoWrap has no effect in the PDF and renders like Normal.
            if ((paragraph.Format == Document.TextFormat.Normal) || (paragraph.Format == Document.TextFormat.NoWrap))
            {
                ParseLinksAndTags(text, docPrg, null, TextFormat.NotBold);
            }
            else
            {
                // Bold and Italic exclude each other. The case formats keep normal weight.
                var format = TextFormat.NotBold;

                if (paragraph.Format == Document.TextFormat.Bold)
                {
                    format = TextFormat.Bold;
                }

                if (paragraph.Format == Document.TextFormat.Italic)
                {
                    format = TextFormat.Italic;
                }

                if (paragraph.Format == Document.TextFormat.Capitalize)
                {
                    // Title case starts from the raw value, as in ParseFormattedText.
                    text = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(((string)value).ToLower());
                }

                if (paragraph.Format == Document.TextFormat.LowerCase)
                {
                    text = text.ToLower();
                }
                else if (paragraph.Format == Document.TextFormat.UpperCase)
                {
                    text = text.ToUpper();
                }

                ParseLinksAndTags(text, docPrg, null, format);
            }
        }
    }

    /// <summary>
    /// Renders a section heading as a one-cell table with rules above and below, shaded with the
    /// background colour, with bold text at _fontSize times the element's factor. It sits between
    /// spacer paragraphs whose exact line spacing equals the top and bottom margins in points.
    /// Unlike ParseBox, there is no positive-margin check, so both spacers are always added.
    /// </summary>
    private void ParseSection(Document.Section section)
    {
        var docPrg = document.LastSection.AddParagraph();
        docPrg.Format.LineSpacing = new Unit(section.Margin.Top, UnitType.Point);
        docPrg.Format.LineSpacingRule = LineSpacingRule.Exactly;

        var table = document.LastSection.AddTable();
        table.Borders.Top.Visible = true;
        table.Borders.Bottom.Visible = true;
        // Padding values are points, given as strings such as "4pt".
        table.BottomPadding = section.Padding.Bottom + "pt";
        table.LeftPadding = section.Padding.Left + "pt";
        table.RightPadding = section.Padding.Right + "pt";
        table.TopPadding = section.Padding.Top + "pt";

        // The column takes the full usable width. The table has no side borders, so nothing is
        // subtracted here as in ParseBox.
        var column = table.AddColumn(new Unit(_availableWidth, UnitType.Millimeter));
        column.Format.Alignment = ParagraphAlignment.Left;

        var row = table.AddRow();
        row[0].Shading.Color = TranslateColor(section.BackgroundColor);
        row[0].VerticalAlignment = VerticalAlignment.Center;

        docPrg = row[0].AddParagraph();
        docPrg.Format.Font.Size = _fontSize * section.FontSize;
        ParseLinksAndTags(section.Text, docPrg, null, TextFormat.Bold);

        docPrg = document.LastSection.AddParagraph();
        docPrg.Format.LineSpacing = new Unit(section.Margin.Bottom, UnitType.Point);
        docPrg.Format.LineSpacingRule = LineSpacingRule.Exactly;
    }

    /// <summary>
    /// Converts a page table to a MigraDoc table. Hidden columns and rows are left out, so MigraDoc
    /// cells are addressed by columnIndex, which counts only visible columns, while the page model
    /// is addressed by i. A caption, when set, becomes either its own table (when there are no
    /// rows) or a merged first row. A header row may follow, then the data rows with shading,
    /// merges, borders and content. At the end, the first row is kept with the rows after it to
    /// limit page breaks inside the table.
    /// </summary>
    private void ParseTable(Document.Table table)
    {
        var lines = 0;
        int i;
        // Per page column, how many more rows are covered by a cell merged down from above. Those
        // positions get no content of their own.
        var rowSpan = new int[table.Columns.Count];
        // How many more visible cells of the current row are covered by a cell merged to the
        // right.
        var colSpan = 0;

        // Table caption
        if (table.Margin.Top > 0)
        {
            var paragraph = document.LastSection.AddParagraph();
            paragraph.Format.LineSpacing = new Unit(table.Margin.Top, UnitType.Point);
            paragraph.Format.LineSpacingRule = LineSpacingRule.Exactly;
            paragraph.Format.KeepWithNext = true;
        }

        // With a caption and no rows, the caption becomes a separate one-column table with rules
        // above and below. A spacer of the bottom margin, or 1 pt, follows, and the method returns
        // below.
        if (!string.IsNullOrEmpty(table.Caption) && (table.Rows.Count == 0))
        {
            var docTab = document.LastSection.AddTable();
            docTab.Borders.Top.Visible = true;
            docTab.Borders.Bottom.Visible = true;
            docTab.BottomPadding = "3pt";
            docTab.LeftPadding = "2pt";
            docTab.RightPadding = "2pt";
            docTab.TopPadding = "3pt";

            var column = docTab.AddColumn(new Unit(_availableWidth, UnitType.Millimeter));
            column.Format.Alignment = ParagraphAlignment.Left;

            var row = docTab.AddRow();
            row[0].Shading.Color = TranslateColor(table.CaptionBackgroundColor);
            row[0].VerticalAlignment = VerticalAlignment.Center;

            var paragraph = row[0].AddParagraph();
            paragraph.Format.Font.Size = _fontSize * table.CaptionFontSize;

            // The caption may contain <br> separators, and each non-empty piece becomes a bold
            // line: "Air<br>Water" gives two lines.
            if (table.Caption.Contains("<br>"))
            {
                var cells = table.Caption.Split(new[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);

                for (i = 0; i < cells.Length; i++)
                {
                    if (i > 0)
                    {
                        paragraph.AddLineBreak();
                    }

                    paragraph.AddFormattedText(cells[i], TextFormat.Bold);
                }
            }
            else
            {
                paragraph.AddFormattedText(table.Caption, TextFormat.Bold);
            }

            paragraph = document.LastSection.AddParagraph();
            paragraph.Format.LineSpacing = new Unit(table.Margin.Bottom > 0 ? table.Margin.Bottom : 1, UnitType.Point);
            paragraph.Format.LineSpacingRule = LineSpacingRule.Exactly;
        }

        if (table.Rows.Count == 0)
        {
            return;
        }

        // The side margins only narrow the width shared among the columns; no indent is set.
        var maxTableWidth = _availableWidth - table.Margin.Left - table.Margin.Right;

        var docTable = document.LastSection.AddTable();
        docTable.Borders.Visible = false;
        docTable.Borders.Top.Visible = table.Borders.Top.Value;
        docTable.Borders.Bottom.Visible = table.Borders.Bottom.Value;
        docTable.Borders.Left.Visible = table.Borders.Left.Value;
        docTable.Borders.Right.Visible = table.Borders.Right.Value;

        if (!string.IsNullOrEmpty(table.RenderingStyle))
        {
            docTable.Style = table.RenderingStyle;
        }

        docTable.BottomPadding = "1.4pt";
        docTable.LeftPadding = "2pt";
        docTable.RightPadding = "2pt";
        docTable.TopPadding = "1.4pt";

        var fixedSelectedIndex = table.FixedSelectedRowIndex;

        for (i = 0; i < table.Columns.Count; i++)
        {
            var col = table.Columns[i];

            if (col.Hide)
            {
                continue; // skip hidden columns
            }

            // Each visible column gets its percentage of the table width: 160 mm at 25 gives 40
            // mm. The percentages of hidden columns are not shared out among the others.
            var column = docTable.AddColumn(new Unit(maxTableWidth * col.PercentageWidth / 100d, UnitType.Millimeter));

            switch (col.Align)
            {
                case StringAlignment.Center:
                    column.Format.Alignment = ParagraphAlignment.Center;
                    break;
                case StringAlignment.Far:
                    column.Format.Alignment = ParagraphAlignment.Right;
                    break;
                default:
                    column.Format.Alignment = ParagraphAlignment.Left;
                    break;
            }

            // Check box and radio columns use the Wingdings 2 font at 2 pt above the base size.
            // The single character written into true cells below is shown in this font.
            if (col is Document.TableCheckBoxColumn or Document.TableRadioButtonColumn)
            {
                column.Format.Font = new Font("Wingdings 2", new Unit(_fontSize + 2, UnitType.Point));
            }
        }

        // With rows present, the caption becomes the first table row. It is merged across the
        // visible TableColumn entries (MergeRight is their count minus one, so 4 columns give 3).
        // The table's top border is turned on and copied as the bottom border of this cell.
        if (!string.IsNullOrEmpty(table.Caption) && (table.Rows.Count > 0))
        {
            var row = docTable.AddRow();
            row.BottomPadding = "3pt";
            row.TopPadding = "3pt";
            docTable.Borders.Top.Visible = true;
            row[0].Borders.Bottom = docTable.Borders.Top.Clone();
            row[0].MergeRight = table.Columns.OfType<Document.TableColumn>().Where(o => !o.Hide).ToArray().Count() - 1;
            row[0].Format.Alignment = ParagraphAlignment.Left;
            row[0].Shading.Color = TranslateColor(table.CaptionBackgroundColor);
            row[0].VerticalAlignment = VerticalAlignment.Center;

            var docPrg = row[0].AddParagraph();
            docPrg.Format.Font.Size = _fontSize * table.CaptionFontSize;

            if (table.Caption.Contains("<br>"))
            {
                var cells = table.Caption.Split(new[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);

                for (i = 0; i < cells.Length; i++)
                {
                    if (i > 0)
                    {
                        docPrg.AddLineBreak();
                    }

                    docPrg.AddFormattedText(cells[i], TextFormat.Bold);
                }
            }
            else
            {
                docPrg.AddFormattedText(table.Caption, TextFormat.Bold);
            }
        }

        // Header cells use the column's header colours. With AlternateRows, a white header
        // background becomes WhiteSmoke to match the striped rows.
        if (table.ShowHeaderText)
        {
            var row = docTable.AddRow();
            var columnIndex = 0;

            for (i = 0; i < table.Columns.Count; i++)
            {
                var col = table.Columns[i];

                if (col.Hide)
                {
                    continue; // skip hidden columns
                }

                if (table.AlternateRows && (col.HeaderBackgroundColor == System.Drawing.Color.White))
                {
                    row[columnIndex].Shading.Color = Colors.WhiteSmoke;
                }
                else
                {
                    row[columnIndex].Shading.Color = TranslateColor(col.HeaderBackgroundColor);
                }

                row[columnIndex].Format.Font.Color = TranslateColor(col.HeaderForeColor);

                switch (table.Columns[i].VerticalAlign)
                {
                    case Document.VerticalAlignment.Top:
                        row[columnIndex].VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case Document.VerticalAlignment.Bottom:
                        row[columnIndex].VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                    default:
                        row[columnIndex].VerticalAlignment = VerticalAlignment.Center;
                        break;
                }

                Paragraph paragraph = row[columnIndex].AddParagraph();
                // The header text goes through Generic.WrapText with 16. A unit, when set, is
                // added on a new line in brackets, so unit "kW" adds "[kW]" below the header.
                ParseLinksAndTags(Generic.WrapText(col.HeaderText, 16) + (string.IsNullOrEmpty(col.HeaderUnit) ? string.Empty : Environment.NewLine + "[" + col.HeaderUnit + "]"), paragraph);

                columnIndex++; // only increase when visible
            }
        }

        // rowSpan starts at zero for the data rows.
        Array.Clear(rowSpan, 0, rowSpan.Length);

        foreach (var tableRow in table.Rows)
        {
            if (tableRow.Hide)
            {
                continue; // skip hidden rows
            }

            var row = docTable.AddRow();
            var columnIndex = 0;

            for (i = 0; i < table.Columns.Count; i++)
            {
                // The cell is read before the hidden-column check, so each page row needs an entry
                // for every column, hidden or not.
                var cell = tableRow[i].Cell;

                if (table.Columns[i].Hide)
                {
                    continue; // skip hidden columns
                }

                // A position covered by a merge from above is skipped, but columnIndex still
                // advances because MigraDoc keeps the covered cell in its grid. Example: RowSpan 3
                // sets rowSpan[i] and MergeDown to 2, and the next two visible rows skip column i.
                if (rowSpan[i] > 0)
                {
                    rowSpan[i]--;
                    columnIndex++;
                    continue;
                }

                // The same applies to a merge to the right: ColSpan 3 sets colSpan and MergeRight
                // to 2, and the next two visible cells of the row are skipped.
                if (colSpan > 0)
                {
                    colSpan--;
                    columnIndex++;
                    continue;
                }

                // AlternateRows shades whole rows by the count of rows written so far, white then
                // WhiteSmoke, and ignores every cell colour. Otherwise the column, row-cell and
                // cell colours apply in that order, and each later non-transparent colour replaces
                // the earlier one.
                if (table.AlternateRows)
                {
                    row.Shading.Color = (lines % 2) == 0 ? Colors.White : Colors.WhiteSmoke;
                }
                else
                {
                    if (table.Columns[i].CellBackgroundColor != System.Drawing.Color.Transparent)
                    {
                        row[columnIndex].Shading.Color = TranslateColor(table.Columns[i].CellBackgroundColor);
                    }

                    if (tableRow[i].CellBackgroundColor != System.Drawing.Color.Transparent)
                    {
                        row[columnIndex].Shading.Color = TranslateColor(tableRow[i].CellBackgroundColor);
                    }

                    if (cell.BackgroundColor != System.Drawing.Color.Transparent)
                    {
                        row[columnIndex].Shading.Color = TranslateColor(cell.BackgroundColor);
                    }
                }

                // The fixed selected row is matched by its position in the full Rows list, hidden
                // rows included. It gets a fixed shade that replaces any other colour.
                if (table.Rows.IndexOf(tableRow) == fixedSelectedIndex)
                {
                    row[columnIndex].Shading.Color = new Color(223, 240, 216);
                }

                switch (table.Columns[i].VerticalAlign)
                {
                    case Document.VerticalAlignment.Top:
                        row[columnIndex].VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case Document.VerticalAlignment.Bottom:
                        row[columnIndex].VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                    default:
                        row[columnIndex].VerticalAlignment = VerticalAlignment.Center;
                        break;
                }

                if ((tableRow[i].ColSpan > 1) && (colSpan == 0))
                {
                    colSpan = tableRow[i].ColSpan - 1;
                    row[columnIndex].MergeRight = colSpan;
                }

                if (tableRow[i].RowSpan > 1)
                {
                    rowSpan[i] = tableRow[i].RowSpan - 1;
                    row[columnIndex].MergeDown = rowSpan[i];
                }

                // Cell border flags are nullable. Only the sides that have a value override the
                // table's borders.
                if (tableRow[i].Cell.Borders.HasValues())
                {
                    if (tableRow[i].Cell.Borders.Bottom.HasValue)
                    {
                        row[columnIndex].Borders.Bottom.Visible = tableRow[i].Cell.Borders.Bottom.Value;
                    }

                    if (tableRow[i].Cell.Borders.Left.HasValue)
                    {
                        row[columnIndex].Borders.Left.Visible = tableRow[i].Cell.Borders.Left.Value;
                    }

                    if (tableRow[i].Cell.Borders.Right.HasValue)
                    {
                        row[columnIndex].Borders.Right.Visible = tableRow[i].Cell.Borders.Right.Value;
                    }

                    if (tableRow[i].Cell.Borders.Top.HasValue)
                    {
                        row[columnIndex].Borders.Top.Visible = tableRow[i].Cell.Borders.Top.Value;
                    }
                }

                // In image cells, when neither MaxWidth nor MaxHeight is set, the picture takes
                // 90% of the column width, so 40 mm gives 36 mm. Otherwise the millimetre limits
                // apply as in ParseImage.
                if (cell is Document.TableImageCell)
                {
                    var paragraph = row[columnIndex].AddParagraph();
                    var image = ((Document.TableImageCell)cell).Image();
                    var picture = paragraph.AddImage(SaveImage(image.Value));

                    if ((image.MaxWidth == 0) && (image.MaxHeight == 0))
                    {
                        picture.Width = (double)docTable.Columns[columnIndex].Width * 0.9;
                        picture.LockAspectRatio = true;
                    }
                    else
                    {
                        if (image.MaxWidth != 0)
                        {
                            picture.Width = image.MaxWidth + "mm";
                            picture.LockAspectRatio = true;
                        }

                        if (image.MaxHeight != 0)
                        {
                            picture.Height = image.MaxHeight + "mm";
                            picture.LockAspectRatio = true;
                        }
                    }
                }
                else if (cell is Document.TableChartCell)
                {
                    // A chart without its image is skipped, as in ParseChart.
                    if (((Document.TableChartCell)cell).Chart().AlternateImage != null)
                    {
                        row[columnIndex].Format.Alignment = ParagraphAlignment.Center;
                        var picture = row[columnIndex].AddParagraph().AddImage(SaveImage(((Document.TableChartCell)cell).Chart().AlternateImage));
                        picture.Width = (double)docTable.Columns[columnIndex].Width * 0.9;
                        picture.LockAspectRatio = true;
                    }
                }
                else if (cell is Document.TableCheckBoxCell)
                {
                    if (cell is Document.TableRadioButtonCell)
                    {
                        // A radio cell holds its checked flag at index 0 and its group name at
                        // index 1, like a plain check box's flag at index 0. False cells stay blank.
                        if ((bool)cell.Get()[0]) // only display the radio buttons that are true
                        {
                            // The character relies on the column's Wingdings 2 font set above, and
                            // the cell is centred.
                            row[columnIndex].AddParagraph(Convert.ToChar(0x50).ToString());
                            row[columnIndex].Format.Alignment = ParagraphAlignment.Center;
                        }
                    }
                    else if ((bool)cell.Get()[0]) // only display the checkbox if it's true
                    {
                        row[columnIndex].AddParagraph(Convert.ToChar(0x50).ToString());
                        row[columnIndex].Format.Alignment = ParagraphAlignment.Center;
                    }
                }
                else
                {
                    // The cell's alignment overrides the column's only when the two differ.
                    // Otherwise the column format applies.
                    if (tableRow[i].Cell.Align != table.Columns[i].Align)
                    {
                        switch (tableRow[i].Cell.Align)
                        {
                            case StringAlignment.Center:
                                row[columnIndex].Format.Alignment = ParagraphAlignment.Center;
                                break;
                            case StringAlignment.Far:
                                row[columnIndex].Format.Alignment = ParagraphAlignment.Right;
                                break;
                            default:
                                row[columnIndex].Format.Alignment = ParagraphAlignment.Left;
                                break;
                        }
                    }

                    var paragraph = row[columnIndex].AddParagraph();

                    // Values must be strings or NewLine. Any other type fails the cast below, and
                    // the exception leaves the table conversion.
                    foreach (var value in cell.Get())
                    {
                        if (value is Document.NewLine)
                        {
                            paragraph.AddLineBreak();
                        }
                        else
                        {
                            TextFormat format = TextFormat.NotBold;
                            // The "<!>" marker is removed from the text.
                            string text = ((string)value).Replace("<!>", "");

                            if (cell.Format == Document.TextFormat.Bold)
                            {
                                format = TextFormat.Bold;
                            }

                            if (cell.Format == Document.TextFormat.Italic)
                            {
                                format = TextFormat.Italic;
                            }

                            if (cell.Format == Document.TextFormat.Capitalize)
                            {
                                text = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(((string)value).ToLower());
                            }

                            if (cell.Format == Document.TextFormat.LowerCase)
                            {
                                text = text.ToLower();
                            }
                            else if (cell.Format == Document.TextFormat.UpperCase)
                            {
                                text = text.ToUpper();
                            }

                            ParseLinksAndTags(text, paragraph, null, format);
                        }
                    }
                }

                columnIndex++;
            }

            lines++;
        }

        // With five or more rows and DontBreak unset, the first row stays with the next three, so
        // a caption or header row is not left alone. Otherwise KeepWith covers every row, which
        // asks MigraDoc to keep the whole table together.
        if (docTable.Rows.Count >= 5 && !table.DontBreak)
        {
            docTable.Rows[0].KeepWith = 3;
        }
        else
        {
            docTable.Rows[0].KeepWith = docTable.Rows.Count - 1;
        }

        // Bottom margin
        if (table.Margin.Bottom > 0)
        {
            var paragraph = document.LastSection.AddParagraph();
            paragraph.Format.LineSpacing = new Unit(table.Margin.Bottom, UnitType.Point);
            paragraph.Format.LineSpacingRule = LineSpacingRule.Exactly;
        }
    }

    /// <summary>
    /// Sets up the styles that the Parse methods and the header and footer use, sized from
    /// _fontSize, so it must run after _fontSize is set for the page. It adds the styles BulletList
    /// (used for HTML list items), WingDings, Notes, HyperLink (links in body text) and
    /// HyperLinkNotes (links in footnotes).
    /// </summary>
    private void DefineStyles()
    {
        var style = document.Styles[StyleNames.Normal];
        style.Font.Name = "Arial";
        style.Font.Size = new Unit(_fontSize, UnitType.Point);

        // Heading 1
        style = document.Styles[StyleNames.Heading1];
        style.Font.Name = "Arial";
        // Example: a 10 pt base gives 12 pt Heading 1 text.
        style.Font.Size = new Unit(_fontSize * 1.2, UnitType.Point);
        style.Font.Bold = true;
        style.ParagraphFormat.PageBreakBefore = false;
        style.ParagraphFormat.SpaceAfter = 6;
        style.ParagraphFormat.KeepWithNext = true;

        // Heading 2
        style = document.Styles[StyleNames.Heading2];
        style.Font.Size = new Unit(_fontSize, UnitType.Point);
        style.ParagraphFormat.PageBreakBefore = false;
        style.ParagraphFormat.SpaceBefore = 9;
        style.ParagraphFormat.SpaceAfter = 3;

        // Header
        var docTabStop = document.Styles[StyleNames.Header];
        // Right tab stop at the right edge of the usable width.
        docTabStop.ParagraphFormat.AddTabStop(_availableWidth + "mm", TabAlignment.Right);

        // Footer
        var docFooter = document.Styles[StyleNames.Footer];
        // Footer tab stops: centred at half the usable width and right-aligned at its edge, which
        // is 85 mm and 170 mm with the A4 defaults. The footer line places the date, the footer
        // text and the page numbers on them. The half uses integer division, so 171 gives 85.
        docFooter.ParagraphFormat.AddTabStop((_availableWidth / 2) + "mm", TabAlignment.Center);
        docFooter.ParagraphFormat.AddTabStop(_availableWidth + "mm", TabAlignment.Right);

        // List Item
        var docStyle = document.Styles.AddStyle("BulletList", "Normal");
        // Hanging indent: the text starts at 2.5 cm and the bullet 0.5 cm to its left.
        docStyle.ParagraphFormat.RightIndent = 12;
        docStyle.ParagraphFormat.TabStops.ClearAll();
        docStyle.ParagraphFormat.TabStops.AddTabStop(Unit.FromCentimeter(2.5), TabAlignment.Left);
        docStyle.ParagraphFormat.LeftIndent = "2.5cm";
        docStyle.ParagraphFormat.FirstLineIndent = "-0.5cm";
        docStyle.ParagraphFormat.SpaceBefore = 0;
        docStyle.ParagraphFormat.SpaceAfter = 0;

        // WingDings legacy font
        style = document.Styles.AddStyle("WingDings", "Normal");
        style.Font.Name = "WingDings 2";

        // Notes
        style = document.Styles.AddStyle("Notes", "Normal");
        // Footnote text is 80% of the base size, so a 10 pt base gives 8 pt.
        style.Font.Size = _fontSize * FOOTER_NOTES_SIZE;

        // Hyperlinks
        style = document.Styles.AddStyle("HyperLink", "Normal");
        style.Font.Name = "Arial";
        style.Font.Color = new Color(32, 32, 255);

        style = document.Styles.AddStyle("HyperLinkNotes", "Notes");
        style.Font.Name = "Arial";
        style.Font.Size = _fontSize * FOOTER_NOTES_SIZE;
        style.Font.Color = new Color(32, 32, 255);
    }

    /// <summary>
    /// Adds the single section that all content goes into, with paper format and margins taken from
    /// the properties. When header and footer are shown, it adds the logo and header lines. When
    /// Footer text also exists, it adds footnotes and a footer line. In both cases it raises the
    /// margins to make room.
    /// </summary>
    private void DefineContentSection(string PrintEuroventFootNote, string PrintDisclaimerFootNote)
    {
        var section = document.AddSection();
        section.PageSetup.OddAndEvenPagesHeaderFooter = false;

        // Any other size falls back to A4. Tabloid maps to MigraDoc's 11x17 format.
        switch (PaperSize)
        {
            case PageSize.Letter:
                section.PageSetup.PageFormat = PageFormat.Letter;
                break;
            case PageSize.Tabloid:
                section.PageSetup.PageFormat = PageFormat.P11x17;
                break;
            case PageSize.A3:
                section.PageSetup.PageFormat = PageFormat.A3;
                break;
            default:
                section.PageSetup.PageFormat = PageFormat.A4;
                break;
        }

        section.PageSetup.TopMargin = new Unit(PaperMargins.Top, UnitType.Millimeter);
        section.PageSetup.RightMargin = new Unit(PaperMargins.Right, UnitType.Millimeter);
        section.PageSetup.BottomMargin = new Unit(PaperMargins.Bottom, UnitType.Millimeter);
        section.PageSetup.LeftMargin = new Unit(PaperMargins.Left, UnitType.Millimeter);

        if (document.Sections.Count == 0)
        {
            section.PageSetup.StartingNumber = 1;
        }

        // Without header and footer, the section keeps exactly the margins from PaperMargins.
        if (!ShowHeaderAndFooter)
        {
            return;
        }

        Paragraph paragraph;

        var table = section.Headers.Primary.AddTable();
        table.Borders.Visible = false;

        // Header table: 60% of the width for the logo and 40% for the header text.
        table.AddColumn(new Unit(_availableWidth * (1 - 0.4) /* 60% */, UnitType.Millimeter));
        table.AddColumn(new Unit(_availableWidth * 0.4, UnitType.Millimeter));

        // TopMargin was set in millimetres, so Value is in millimetres. It is raised to at least
        // 34 mm to leave room for the header table.
        if (section.PageSetup.TopMargin.Value < 34)
        {
            section.PageSetup.TopMargin = new Unit(34, UnitType.Millimeter);
        }

        var row = table.AddRow();
        row.VerticalAlignment = VerticalAlignment.Center;

        // The logo image is loaded through Generic.GetImage under the CompanyLogo name and scaled
        // to 16 mm high.
        var picture = row.Cells[0].AddImage(SaveImage(Generic.GetImage(zentaVio.Generic.ImageSource.Logos, CompanyLogo)));
        picture.Height = "16mm";
        picture.LockAspectRatio = true;

        if (!string.IsNullOrEmpty(Header))
        {
            paragraph = row.Cells[1].AddParagraph();
            paragraph.Format.Alignment = ParagraphAlignment.Right;

            // Each '|'-separated piece becomes a line ending in a line break, the last one
            // included: "Project|Rev 2" gives two lines.
            var lines = Header.Split('|');

            foreach (var line in lines)
            {
                ParseLinksAndTags(line, paragraph);
                paragraph.AddLineBreak();
            }
        }

        // Without Footer text, the footnotes, date and page numbers are not added either.
        if (string.IsNullOrEmpty(Footer))
        {
            return;
        }

        // This changes the document's default page setup, not only this section.
        document.DefaultPageSetup.FooterDistance = "0cm";

        if (section.PageSetup.BottomMargin.Value < 25)
        {
            section.PageSetup.BottomMargin = new Unit(25, UnitType.Millimeter);
        }

        var textframe = section.Footers.Primary.AddTextFrame();
        textframe.Width = _availableWidth + "mm";

        // The bottom margin ends at 30 mm whenever a footer is drawn, whatever PaperMargins.Bottom
        // was.
        section.PageSetup.BottomMargin = new Unit(30, UnitType.Millimeter);

        paragraph = textframe.AddParagraph();
        paragraph.Format.SpaceAfter = new Unit(5, UnitType.Millimeter);
        paragraph.Format.Font.Size = _fontSize * FOOTER_NOTES_SIZE;

        if (section.PageSetup.BottomMargin.Value < 30)
        {
            section.PageSetup.BottomMargin = new Unit(30, UnitType.Millimeter);
        }

        if (!string.IsNullOrEmpty(PrintEuroventFootNote))
        {
            // The first footnote must contain a '#'. The text before it comes before a fixed
            // hyperlink and the text after it follows the link. Without a '#', index 1 throws and
            // the render fails, and text after a second '#' is not output.
            var PrintEuroventFootNoteTab = PrintEuroventFootNote.Split('#');
            paragraph.AddText(PrintEuroventFootNoteTab[0]);
            paragraph.AddHyperlink("https://www.eurovent-certification.com", HyperlinkType.Web);
            paragraph.AddFormattedText("https://www.eurovent-certification.com", "HyperLinkNotes");
            paragraph.AddText(PrintEuroventFootNoteTab[1]);
            paragraph.AddLineBreak();
        }

        if (!string.IsNullOrEmpty(PrintDisclaimerFootNote))
        {
            paragraph.AddText(PrintDisclaimerFootNote);
        }

        // The second paragraph of the frame uses the Footer style and its centre and right tab
        // stops: date, tab, Footer text, tab, then page number and page count.
        paragraph = textframe.AddParagraph();
        paragraph.Style = StyleNames.Footer;

        if (ShowDate)
        {
            // Uses the current culture's short date format at render time.
            paragraph.AddText(DateTime.Now.ToShortDateString());
        }

        paragraph.AddTab();
        paragraph.AddText(Footer);

        if (!ShowPageNumbers)
        {
            return;
        }

        paragraph.AddTab();
        // MigraDoc fills in these fields at render time, giving for example "3 / 12".
        paragraph.AddPageField();
        paragraph.AddText(" / ");
        paragraph.AddNumPagesField();
    }

    /// <summary>
    /// Splits text around its first web or mail address. The parts before and after go through
    /// ParseSubOrSuperTags with the same font or format, and the address becomes a hyperlink shown
    /// in the HyperLink style. Only one address per call is linked, and a second address in the
    /// rest stays plain text. A font takes precedence over format, and NotBold adds plain text. Any
    /// exception is caught and ignored, leaving what was already added, and a null paragraph adds
    /// nothing.
    /// </summary>
    private void ParseLinksAndTags(string text, Paragraph paragraph, Font font = null, TextFormat format = TextFormat.NotBold)
    {
        if (paragraph == null)
        {
            return;
        }

        try
        {
            int i, j;

            if (text.Contains("http"))
            {
                i = text.IndexOf("http");
                j = text.IndexOf(" ", i);

                if (j == -1)
                {
                    j = text.Length;
                }

                if (font != null)
                {
                    ParseSubOrSuperTags(text.Substring(0, i), paragraph, font);
                }
                else if (format != TextFormat.NotBold)
                {
                    ParseSubOrSuperTags(text.Substring(0, i), paragraph, null, format);
                }
                else
                {
                    ParseSubOrSuperTags(text.Substring(0, i), paragraph);
                }

                paragraph.AddHyperlink(text.Substring(i, j - i), HyperlinkType.Web);
                paragraph.AddFormattedText(text.Substring(i, j - i), "HyperLink");

                if (font != null)
                {
                    ParseSubOrSuperTags(text.Substring(j), paragraph, font);
                }
                else if (format != TextFormat.NotBold)
                {
                    ParseSubOrSuperTags(text.Substring(j), paragraph, null, format);
                }
                else
                {
                    ParseSubOrSuperTags(text.Substring(j), paragraph);
                }
            }
            else if (text.Contains("@"))
            {
                i = text.IndexOf("@");
                j = text.IndexOf(" ", i);
                i = text.LastIndexOf(" ", i); // find previous space from email sign

                if (i == -1)
                {
                    i = 0; // not a single space; full line is email
                }

                if (j == -1)
                {
                    j = text.Length; // last line
                }

                if (font != null)
                {
                    ParseSubOrSuperTags(text.Substring(0, i), paragraph, font);
                }
                else if (format != TextFormat.NotBold)
                {
                    ParseSubOrSuperTags(text.Substring(0, i), paragraph, null, format);
                }
                else
                {
                    ParseSubOrSuperTags(text.Substring(0, i), paragraph);
                }

                paragraph.AddHyperlink("mailto:" + text.Substring(i, j - i), HyperlinkType.Web);
                paragraph.AddFormattedText(text.Substring(i, j - i), "HyperLink");

                if (font != null)
                {
                    ParseSubOrSuperTags(text.Substring(j), paragraph, font);
                }
                else if (format != TextFormat.NotBold)
                {
                    ParseSubOrSuperTags(text.Substring(j), paragraph, null, format);
                }
                else
                {
                    ParseSubOrSuperTags(text.Substring(j), paragraph);
                }
            }
            else if (font != null)
            {
                ParseSubOrSuperTags(text, paragraph, font);
            }
            else if (format != TextFormat.NotBold)
            {
                ParseSubOrSuperTags(text, paragraph, null, format);
            }
            else
            {
                ParseSubOrSuperTags(text, paragraph);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Splits the text into the part before the first address, the address and the rest, as
    /// ParseLinksAndTags does, but adds the pieces directly, so &lt;sub&gt; and &lt;sup&gt; markup
    /// stays literal text.
    /// </summary>
    private void ParseParagraphLinks(string text, Paragraph paragraph, Font font = null, TextFormat format = TextFormat.NotBold)
    {
        if (paragraph == null)
        {
            return;
        }

        try
        {
            int i, j;

            if (text.Contains("http"))
            {
                i = text.IndexOf("http");
                j = text.IndexOf(" ", i);

                if (j == -1)
                {
                    j = text.Length;
                }

                if (font != null)
                {
                    paragraph.AddFormattedText(text.Substring(0, i), font);
                }
                else if (format != TextFormat.NotBold)
                {
                    paragraph.AddFormattedText(text.Substring(0, i), format);
                }
                else
                {
                    paragraph.AddText(text.Substring(0, i));
                }

                paragraph.AddHyperlink(text.Substring(i, j - i), HyperlinkType.Web);
                paragraph.AddFormattedText(text.Substring(i, j - i), "HyperLink");

                if (font != null)
                {
                    paragraph.AddFormattedText(text.Substring(j), font);
                }
                else if (format != TextFormat.NotBold)
                {
                    paragraph.AddFormattedText(text.Substring(j), format);
                }
                else
                {
                    paragraph.AddText(text.Substring(j));
                }
            }
            else if (text.Contains("@"))
            {
                i = text.IndexOf("@");
                j = text.IndexOf(" ", i);
                i = text.LastIndexOf(" ", i); // find previous space from email sign

                if (i == -1)
                {
                    i = 0; // not a single space; full line is email
                }

                if (j == -1)
                {
                    j = text.Length; // last line
                }

                if (font != null)
                {
                    paragraph.AddFormattedText(text.Substring(0, i), font);
                }
                else if (format != TextFormat.NotBold)
                {
                    paragraph.AddFormattedText(text.Substring(0, i), format);
                }
                else
                {
                    paragraph.AddText(text.Substring(0, i));
                }

                paragraph.AddHyperlink("mailto:" + text.Substring(i, j - i), HyperlinkType.Web);
                paragraph.AddFormattedText(text.Substring(i, j - i), "HyperLink");

                if (font != null)
                {
                    paragraph.AddFormattedText(text.Substring(j), font);
                }
                else if (format != TextFormat.NotBold)
                {
                    paragraph.AddFormattedText(text.Substring(j), format);
                }
                else
                {
                    paragraph.AddText(text.Substring(j));
                }
            }
            else if (font != null)
            {
                paragraph.AddFormattedText(text, font);
            }
            else if (format != TextFormat.NotBold)
            {
                paragraph.AddFormattedText(text, format);
            }
            else
            {
                paragraph.AddText(text);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Adds text to the paragraph and turns each &lt;sub&gt;...&lt;/sub&gt; and
    /// &lt;sup&gt;...&lt;/sup&gt; span into subscript or superscript text. j holds the index of the
    /// last closing tag, and each pass starts again after it. Example "H&lt;sub&gt;2&lt;/sub&gt;O":
    /// the first pass adds "H", then "2" as subscript (i is 1, j is 7). The second pass starts at
    /// 13, finds no tag and adds "O".
    /// </summary>
    private void ParseSubOrSuperTags(string text, Paragraph paragraph, Font font = null, TextFormat format = TextFormat.NotBold)
    {
        int i = 0, j = 0;

        if (paragraph == null)
        {
            return;
        }

        try
        {
            while (i != -1)
            {
                // On the first pass j is 0 and nothing is skipped. On later passes j points at a
                // closing tag, which is six characters long.
                var start = j + (j == 0 ? 0 : 6);

                // A <sup> tag is looked for only when no further <sub> tag exists.
                i = text.IndexOf("<sub>", j);

                if (i != -1)
                {
                    // An opening tag without its closing tag sets j to -1. The Substring calls
                    // below then throw, and the catch drops the rest of the text.
                    j = text.IndexOf("</sub>", i);
                }

                if (i == -1)
                {
                    i = text.IndexOf("<sup>", j);

                    if (i != -1)
                    {
                        j = text.IndexOf("</sup>", i);
                    }
                }

                if (i == -1)
                {
                    if (font != null)
                    {
                        paragraph.AddFormattedText(text.Substring(start), font);
                    }
                    else if (format != TextFormat.NotBold)
                    {
                        paragraph.AddFormattedText(text.Substring(start), format);
                    }
                    else
                    {
                        paragraph.AddText(text.Substring(start));
                    }
                }
                else
                {
                    if (font != null)
                    {
                        paragraph.AddFormattedText(text.Substring(start, i - start), font);
                    }
                    else if (format != TextFormat.NotBold)
                    {
                        paragraph.AddFormattedText(text.Substring(start, i - start), format);
                    }
                    else
                    {
                        paragraph.AddText(text.Substring(start, i - start));
                    }

                    FormattedText formattedText;

                    if (font != null)
                    {
                        // i + 5 skips the five-character opening tag.
                        formattedText = paragraph.AddFormattedText(text.Substring(i + 5, j - (i + 5)), font);
                    }
                    else if (format != TextFormat.NotBold)
                    {
                        formattedText = paragraph.AddFormattedText(text.Substring(i + 5, j - (i + 5)), format);
                    }
                    else
                    {
                        formattedText = paragraph.AddFormattedText(text.Substring(i + 5, j - (i + 5)));
                    }

                    if (text.Substring(i, 5) == "<sub>")
                    {
                        formattedText.Subscript = true;
                    }

                    if (text.Substring(i, 5) == "<sup>")
                    {
                        formattedText.Superscript = true;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Usable width in whole millimetres: the paper width minus the side margins, so A4 gives 210 −
    /// 20 − 20 = 170. Letter and Tabloid use their widths rounded down to whole millimetres.
    /// </summary>
    private void DefineAvailablePageWidth()
    {
        switch (PaperSize)
        {
            case PageSize.A3:
                _availableWidth = 297;
                break;
            case PageSize.A4:
                _availableWidth = 210;
                break;
            case PageSize.Letter:
                _availableWidth = 215;
                break;
            case PageSize.Tabloid:
                _availableWidth = 279;
                break;
        }

        _availableWidth -= PaperMargins.Left;
        _availableWidth -= PaperMargins.Right;
    }

    /// <summary>
    /// Encodes an image as PNG in Base64 with a "base64:" prefix. A null image or a failed save
    /// gives an empty string.
    /// </summary>
    private string GetImageBase64(Image image)
    {
        if (image == null)
        {
            return string.Empty;
        }

        byte[] buffer;

        try
        {
            using var memory = new MemoryStream();
            image.Save(memory, ImageFormat.Png);
            buffer = memory.ToArray();
        }
        catch
        {
            return string.Empty;
        }

        return "base64:" + Convert.ToBase64String(buffer);
    }

    /// <summary>
    /// Writes the image to a uniquely named temp file, keeping its format, and returns it as
    /// MigraDoc's image source, because MigraDoc loads images from files. A format not listed
    /// gives null, as does a null image. The files are not deleted.
    /// </summary>
    private ImageSource.IImageSource SaveImage(Image image)
    {
        string file = Path.GetTempPath() + Guid.NewGuid().ToString();

        if (image == null)
        {
            return null;
        }

        if (ImageFormat.Bmp.Equals(image.RawFormat))
        {
            file += ".bmp";
            image.Save(file, ImageFormat.Bmp);
        }
        else if (ImageFormat.Gif.Equals(image.RawFormat))
        {
            file += ".gif";
            image.Save(file, ImageFormat.Gif);
        }
        else if (ImageFormat.Jpeg.Equals(image.RawFormat))
        {
            file += ".jpg";
            image.Save(file, ImageFormat.Jpeg);
        }
        else if (ImageFormat.MemoryBmp.Equals(image.RawFormat))
        {
            // A bitmap built in memory has no file format of its own, so it is written as PNG.
            file += ".png";
            image.Save(file, ImageFormat.Png);
        }
        else if (ImageFormat.Png.Equals(image.RawFormat))
        {
            file += ".png";
            image.Save(file, ImageFormat.Png);
        }
        else if (ImageFormat.Tiff.Equals(image.RawFormat))
        {
            file += ".tif";
            image.Save(file, ImageFormat.Tiff);
        }
        else
        {
            return null; // format not handled
        }

        return ImageSource.FromFile(file);
    }

    /// <summary>
    /// System.Drawing and MigraDoc colours both use 8-bit ARGB channels, so the values are copied
    /// one to one, alpha included, and Transparent stays transparent.
    /// </summary>
    private Color TranslateColor(System.Drawing.Color color)
    {
        return new Color(color.A, color.R, color.G, color.B);
    }
    #endregion

    #region private fields
    /// <summary>
    /// Built anew by ConvertDocument for each render, and reached by every Parse method through
    /// LastSection.
    /// </summary>
    private MigraDocCore.DocumentObjectModel.Document document;
    /// <summary>
    /// Width between the side margins in whole millimetres. Column, image and tab stop sizes are
    /// computed from it.
    /// </summary>
    private int _availableWidth;
    /// <summary>
    /// Base font size in points for the current page: DefaultFontSize times the page factor.
    /// </summary>
    private float _fontSize;

    /// <summary>
    /// Size factor for footnote text relative to the base size.
    /// </summary>
    private const double FOOTER_NOTES_SIZE = 0.8;

    /// <summary>
    /// Writes an image as RTF text by reflecting over an RtfImage from the RTF library. Attributes
    /// on the type and its members say which control words, braces and text each one produces.
    /// Output collects in sb, with line breaks added once a line passes 128 characters, and
    /// ConvertImageToRTF starts a new builder on each call.
    /// </summary>
    class ImageRtfConverter
    {
        /// <summary>
        /// Target line length, in characters, for the RTF text.
        /// </summary>
        private const int preferredWidth = 128;

        private StringBuilder sb;
        /// <summary>
        /// Position in sb where the current line starts. The line-length checks subtract it from
        /// sb.Length.
        /// </summary>
        private int lastNewLineIndex;
        private Encoding _encoding = Encoding.GetEncoding(1252); // 1252 = ANSI

        public string ConvertImageToRTF(Image image)
        {
            sb = new StringBuilder();

            // The image is copied into a Bitmap and stored as PNG data, and its resolution is
            // passed to SetDpi.
            var imageFile = new RtfImage(new Bitmap(image), RtfImageFormat.Png);

            imageFile.SetDpi(image.HorizontalResolution, image.VerticalResolution);
            Reflect(imageFile);

            return sb.ToString();
        }

        /// <summary>
        /// Writes one object in this order: an opening brace when the type asks for braces, its
        /// control word, each member in the order RtfDocumentInfo gives, then an optional
        /// semicolon, an end control word and the closing brace.
        /// </summary>
        private void Reflect(object instance)
        {
            var instanceType = instance.GetType();
            var info = RtfDocumentInfo.GetAttributeInfo(instanceType);

            var controlWord = info.ControlWordAttribute != null ? @"\" + info.ControlWordAttribute.Name : string.Empty;
            var controlWordEnd = info.ControlWordDenotingEndAttribute != null ? @"\" + info.ControlWordDenotingEndAttribute.Name : string.Empty;
            var surroundWithBraces = info.EnclosingBracesAttribute != null && info.EnclosingBracesAttribute.Braces;
            var closingSemicolon = info.EnclosingBracesAttribute != null && info.EnclosingBracesAttribute.ClosingSemicolon;

            if (surroundWithBraces)
            {
                Append('{');
            }

            if (!string.IsNullOrEmpty(controlWord))
            {
                Append(controlWord);
            }

            var members = RtfDocumentInfo.GetTypeMembers(instanceType);

            foreach (var member in members)
            {
                ReflectMember(member, instance);
            }

            if (closingSemicolon)
            {
                Append(';');
            }

            if (!string.IsNullOrEmpty(controlWordEnd))
            {
                Append(controlWordEnd);
            }

            if (surroundWithBraces)
            {
                Append('}');
            }
        }

        /// <summary>
        /// Members without RTF attributes, or with an ignore attribute, add nothing, and an include
        /// attribute can make output depend on a bool member. A member with a control word
        /// attribute becomes a control word. Otherwise a text data attribute writes the member's
        /// value, optionally after a space and inside quotes.
        /// </summary>
        private void ReflectMember(MemberInfo member, object instance)
        {
            var info = RtfDocumentInfo.GetAttributeInfo(member);

            if (!info.HasAttributes)
            {
                return; // nothing to parse
            }

            if (info.IgnoreAttribute != null)
            {
                return;
            }

            var includeMember = true;

            if (info.IncludeAttribute != null)
            {
                includeMember = GetCondition(instance, info.IncludeAttribute);
            }

            if (!includeMember)
            {
                return;
            }

            var memberType = GetMemberType(member);
            var memberValue = GetMemberValue(member, instance);

            if (info.ControlWordAttribute != null)
            {
                // Create the control word
                Append(GetControlWord(member, memberType, memberValue, info.ControlWordAttribute.Name));
                return;
            }

            if (info.TextDataAttribute != null)
            {
                if (info.TextDataAttribute.SpaceBefore)
                {
                    Append(' ');
                }

                if (info.TextDataAttribute.Quotes)
                {
                    Append('"');
                }

                Append(EncodeText(memberValue.ToString(), info.TextDataAttribute.TextDataType));

                if (info.TextDataAttribute.Quotes)
                {
                    Append('"');
                }

                return;
            }
        }

        /// <summary>
        /// Returns the first attribute whose type matches exactly, so subclasses do not match.
        /// Returns null when none matches.
        /// </summary>
        private object GetAttribute(object[] attributes, Type type)
        {
            foreach (var attribute in attributes)
            {
                if (attribute.GetType() == type)
                {
                    return attribute;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the enum rule or the plain rule. A result that is only a backslash, meaning a
        /// control word with no name, becomes empty.
        /// </summary>
        private string GetControlWord(MemberInfo member, Type memberType, object memberValue, string attributeControlWord)
        {
            if (memberType is null)
            {
                throw new ArgumentNullException("Type cannot be null");
            }

            var returnString = string.Empty;

            if (memberType.IsEnum)
            {
                returnString = GetEnumControlWord(member, memberType, memberValue, attributeControlWord);
            }
            else
            {
                returnString = GetMemberControlWord(member, memberType, memberValue, attributeControlWord);
            }

            if (returnString == @"\")
            {
                return string.Empty;
            }

            return returnString;
        }

        /// <summary>
        /// Builds "\" plus the attribute's name, or the member name in lower case. An int adds its
        /// value ("\x" with 5 gives "\x5"), except that an int marked with an index attribute is
        /// dropped when negative. A false bool drops the word, and a true one gives the name alone.
        /// Other primitives add their ToString value, and non-primitive types give the name alone.
        /// </summary>
        private string GetMemberControlWord(MemberInfo member, Type memberType, object memberValue, string attributeControlWord)
        {
            if (memberType is null)
            {
                throw new ArgumentNullException("Type cannot be null");
            }

            if (memberType.IsEnum)
            {
                throw new ArgumentException("Type cannot be enum");
            }

            var segment = @"\";

            if (!string.IsNullOrEmpty(attributeControlWord))
            {
                segment = segment + attributeControlWord;
            }
            else
            {
                segment = segment + member.Name.ToLower();
            }

            if (memberType.IsPrimitive)
            {
                if (memberType == typeof(int))
                {
                    if (RtfDocumentInfo.GetAttributeInfo(member).IndexAttribute != null)
                    {
                        if ((int)memberValue >= 0)
                        {
                            segment = segment + memberValue.ToString();
                        }
                        else
                        {
                            segment = string.Empty;
                        }
                    }
                    else
                    {
                        segment = segment + memberValue.ToString();
                    }
                }
                else if (memberType == typeof(bool))
                {
                    if (!(bool)memberValue)
                    {
                        segment = string.Empty;
                    }
                }
                else
                {
                    segment = segment + memberValue.ToString();
                }
            }

            return segment;
        }

        /// <summary>
        /// Needs an EnumAsControlWord attribute on the enum type, or the result is empty. The word
        /// is "\" plus the given name or the attribute's prefix. Depending on Conversion, it is
        /// followed by the enum member's own control word attribute, the numeric value, or the
        /// member name in lower case (prefix "x" with member Left gives "\xleft").
        /// </summary>
        private string GetEnumControlWord(MemberInfo member, Type memberType, object memberValue, string attributeControlWord)
        {
            // Bail out if we are given a bad value
            var info = RtfDocumentInfo.GetAttributeInfo(memberType);

            if (memberType == null)
            {
                throw new ArgumentNullException("Type cannot be null");
            }

            if (!memberType.IsEnum)
            {
                throw new ArgumentException("Type cannot be enum");
            }

            if (info.EnumAsControlWordAttribute == null)
            {
                return string.Empty;
            }

            // Add the prefix to the control word
            var segment = @"\";

            if (!string.IsNullOrEmpty(attributeControlWord))
            {
                segment = segment + attributeControlWord;
            }
            else
            {
                segment = segment + info.EnumAsControlWordAttribute.Prefix;
            }

            // Apply rules to what that value should be
            switch (info.EnumAsControlWordAttribute.Conversion)
            {
                case RtfEnumConversion.UseAttribute:

                    var members = memberType.GetMember(memberValue.ToString());

                    if (members != null && (members.Length > 0))
                    {
                        var info2 = RtfDocumentInfo.GetAttributeInfo(members[0]);

                        if (info2.ControlWordAttribute != null)
                        {
                            segment = segment + info2.ControlWordAttribute.Name;
                        }
                    }

                    break;
                case RtfEnumConversion.UseValue:
                    if (memberValue == null)
                    {
                        throw new ArgumentNullException(string.Format("Type {0} cannot take null as a value", memberType.Name));
                    }

                    segment = segment + ((int)memberValue).ToString();
                    break;
                case RtfEnumConversion.UseName:
                default:
                    segment = segment + ((Enum)memberValue).ToString().ToLower();
                    break;
            }

            return segment;
        }

        /// <summary>
        /// An include condition names a member of the instance. The RTF member is written only when
        /// that named member is a single bool field or property whose value equals the attribute's
        /// Value. An unknown name, several members with that name, or a non-bool member exclude it.
        /// </summary>
        private bool GetCondition(object instance, RtfIncludeAttribute includeAttribute)
        {
            if (string.IsNullOrEmpty(includeAttribute.ConditionMember))
            {
                return true; // always include
            }

            var members = instance.GetType().GetMember(includeAttribute.ConditionMember);

            if (members.Length == 1)
            {
                var member = members[0];

                if (member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field)
                {
                    return GetMemberType(member) == typeof(bool) && includeAttribute.Value == (bool)GetMemberValue(member, instance);
                }
            }

            // If the condition is not satisfied we bail out
            return false;
        }

        /// <summary>
        /// True when the type implements the non-generic IEnumerable. The for step records the
        /// match for index i before i is incremented, and the loop condition stops at the first
        /// match.
        /// </summary>
        private bool TypeIsEnumerable(Type memberType)
        {
            var isEnumerable = false;
            var interfaces = memberType.GetInterfaces();

            for (int i = 0; !isEnumerable && i < interfaces.Length; isEnumerable = interfaces[i] == typeof(System.Collections.IEnumerable), i++)
            {
            }

            return isEnumerable;
        }

        /// <summary>
        /// Only fields and properties are supported; any other member kind throws
        /// ArgumentException.
        /// </summary>
        private Type GetMemberType(MemberInfo member)
        {
            Type memberType = null;

            if (member.MemberType == MemberTypes.Field)
            {
                memberType = ((FieldInfo)member).FieldType;
            }
            else if (member.MemberType == MemberTypes.Property)
            {
                memberType = ((PropertyInfo)member).PropertyType;
            }
            else
            {
                throw new ArgumentException("Method cannot take members other than fields and properties as arguments");
            }

            return memberType;
        }

        /// <summary>
        /// Reads the value the same way GetMemberType reads the type, with the same restriction to
        /// fields and properties.
        /// </summary>
        private object GetMemberValue(MemberInfo member, object instance)
        {
            object value = null;

            if (member.MemberType == MemberTypes.Field)
            {
                value = ((FieldInfo)member).GetValue(instance);
            }
            else if (member.MemberType == MemberTypes.Property)
            {
                value = ((PropertyInfo)member).GetValue(instance, null);
            }
            else
            {
                throw new ArgumentException("Method cannot take members other than fields and properties as arguments");
            }

            return value;
        }

        private string EncodeText(string text, RtfTextDataType type)
        {
            if (type == RtfTextDataType.Raw)
            {
                return text;
            }

            if (type == RtfTextDataType.HyperLink)
            {
                return Uri.EscapeUriString(text);
            }

            var result = new StringBuilder();
            var data = _encoding.GetBytes(text);

            for (var i = 0; i < data.Length; i++)
            {
                // Code page 1252 turns a character it cannot encode into '?', so this comparison
                // fails for such a character unless the character is '?' itself.
                if (text[i] == Encoding.ASCII.GetChars(data, i, 1)[0])
                {
                    if (text[i] == '\\' || text[i] == '{' || text[i] == '}')
                    {
                        result.Append('\\');
                    }

                    result.Append(text[i]);
                }
                else if (text[i] == _encoding.GetChars(data, i, 1)[0])
                {
                    // Bytes that reach this branch are 0x80 or above, so Convert.ToString always
                    // gives two hex digits.
                    result.Append('\\').Append('\'').Append(Convert.ToString(data[i], 16));
                }
                else
                {
                    var value = Encoding.Unicode.GetBytes(text[i].ToString());
                    result.Append('\\').Append('u').Append(BitConverter.ToUInt16(value, 0).ToString()).Append('?');
                }

                // Line breaks can fall inside the encoded text. The line length counts the builder
                // plus the text encoded so far.
                if (sb.Length + result.Length - lastNewLineIndex > preferredWidth)
                {
                    result.AppendLine();
                    lastNewLineIndex = sb.Length + result.Length;
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Before a backslash, which starts a control word, a line already longer than 128
        /// characters is ended.
        /// </summary>
        private void Append(char value)
        {
            if (value == '\\' && sb.Length - lastNewLineIndex > preferredWidth)
            {
                AppendLine();
            }

            sb.Append(value);
        }

        /// <summary>
        /// A string moves to a new line when it starts a control word on a line that is already too
        /// long, or when adding it would pass 128 characters. A single string longer than 128
        /// characters still stays on one line.
        /// </summary>
        private void Append(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value[0] == '\\' && sb.Length - lastNewLineIndex > preferredWidth)
                {
                    AppendLine();
                }
                else if ((sb.Length - lastNewLineIndex + value.Length) > preferredWidth)
                {
                    AppendLine();
                }
            }

            sb.Append(value);
        }

        /// <summary>
        /// Never adds an empty line: nothing happens while the current line is empty.
        /// </summary>
        private void AppendLine()
        {
            if (lastNewLineIndex != sb.Length)
            {
                sb.AppendLine();
                lastNewLineIndex = sb.Length;
            }
        }
    }

    /// <summary>
    /// Converts an HTML fragment into MigraDoc paragraphs added to one section. The node tree is
    /// walked recursively. Block tags (p, h1 to h7, li) create paragraphs, inline tags (b, strong,
    /// em, i, sub, sup) set the formatting of their text, and text that is not inside a paragraph
    /// is dropped. PreceedingDomTextInfo objects carry the whitespace state from one node to the
    /// next.
    /// </summary>
    class HtmlToPdf
    {
        /// <summary>
        /// Text state for one scope: the formatting flags of the enclosing inline tag, whether
        /// whitespace before the next text is kept, and whether the last text ended in a space.
        /// IsFirstTextOfDocWritten is a shared wrapper, so every scope built from it sees the same
        /// flag.
        /// </summary>
        internal class PreceedingDomTextInfo
        {
            public PreceedingDomTextInfo(BoolWrapper isFirstTextOfDocWritten)
            {
                IsFirstTextOfDocWritten = isFirstTextOfDocWritten;
            }

            public readonly BoolWrapper IsFirstTextOfDocWritten;
            public bool WritePrecedingWhiteSpace { get; set; }
            public bool LastCharWasSpace { get; set; }
            public bool Bold { get; set; }
            public bool Italic { get; set; }
            public bool Subscript { get; set; }
            public bool Superscript { get; set; }
        }

        private bool _removeComments = false;
        /// <summary>
        /// Set by ol and ul and cloned for each li. An li reached before any ol or ul finds it
        /// null, and Clone throws.
        /// </summary>
        private ListInfo _listinfo;
        /// <summary>
        /// Target section of the current conversion, set by ConvertDoc.
        /// </summary>
        private Section _section;

        public bool RemoveComments
        {
            get
            {
                return _removeComments;
            }
            set
            {
                _removeComments = value;
            }
        }

        /// <summary>
        /// Null or empty HTML adds nothing. Otherwise HtmlAgilityPack parses it and the result is
        /// converted.
        /// </summary>
        public void ConvertHtml(string html, Section section)
        {
            if (string.IsNullOrEmpty(html))
            {
                return;
            }

            var doc = new HtmlDocument();

            doc.LoadHtml(html);

            ConvertDoc(doc, section);
        }

        /// <summary>
        /// When RemoveComments is set, comments are removed from the parsed tree before the walk.
        /// The walk starts without a paragraph, so text appears only inside a block tag.
        /// </summary>
        public void ConvertDoc(HtmlDocument doc, Section section)
        {
            if (_removeComments)
            {
                doc.RemoveComments();
            }

            _section = section;

            ConvertTo(doc.DocumentNode, null);
        }

        internal void ConvertContentTo(HtmlNode node, Paragraph paragraph, PreceedingDomTextInfo textInfo)
        {
            foreach (var childNode in node.ChildNodes)
            {
                ConvertTo(childNode, paragraph, textInfo);
            }
        }

        /// <summary>
        /// Starts a fresh text state for a root call.
        /// </summary>
        private void ConvertTo(HtmlNode node, Paragraph paragraph)
        {
            ConvertTo(node, paragraph, new PreceedingDomTextInfo(false));
        }

        /// <summary>
        /// Handles one node. paragraph is the current target and is local to this call: a block tag
        /// replaces it only for its own children, and callers keep their own.
        /// </summary>
        internal void ConvertTo(HtmlNode node, Paragraph paragraph, PreceedingDomTextInfo textInfo)
        {
            ParagraphFormat save2 = null;

            switch (node.NodeType)
            {
                case HtmlNodeType.Document:
                    ConvertContentTo(node, paragraph, textInfo);
                    break;

                case HtmlNodeType.Text:

                    // script and style must not be output
                    var parentName = node.ParentNode.Name;

                    if ((parentName == "script") || (parentName == "style"))
                    {
                        break;
                    }

                    // get text
                    var html = ((HtmlTextNode)node).Text;

                    // is it in fact a special closing node output as text?
                    if (HtmlNode.IsOverlappedClosingElement(html))
                    {
                        break;
                    }

                    // check the text is meaningful and not a bunch of whitespaces
                    if (html.Length == 0)
                    {
                        break;
                    }

                    // Leading whitespace is trimmed when the scope does not keep it or the
                    // previous text already ended in a space. Text that was only whitespace is
                    // dropped.
                    if (!textInfo.WritePrecedingWhiteSpace || textInfo.LastCharWasSpace)
                    {
                        html = html.TrimStart();

                        if (html.Length == 0)
                        {
                            break;
                        }

                        textInfo.WritePrecedingWhiteSpace = textInfo.IsFirstTextOfDocWritten.Value = true;
                    }

                    // Text outside a p, heading or other paragraph is not written.
                    if (paragraph == null)
                    {
                        break;
                    }

                    // When both flags are set, italic wins over bold.
                    var format = TextFormat.NotBold;

                    if (textInfo.Bold)
                    {
                        format = TextFormat.Bold;
                    }

                    if (textInfo.Italic)
                    {
                        format = TextFormat.Italic;
                    }

                    // Trailing whitespace is trimmed, runs of two or more whitespace characters
                    // become one space, and entities are decoded: "a  &amp;\n b" gives "a & b".
                    var formattedText = paragraph.AddFormattedText(HtmlEntity.DeEntitize(Regex
                        .Replace(html.TrimEnd(), "\\s{2,}", " ")), format);

                    if (textInfo.Subscript)
                    {
                        formattedText.Subscript = true;
                    }

                    if (textInfo.Superscript)
                    {
                        formattedText.Superscript = true;
                    }

                    // Checked on the untrimmed text. A trailing space is written once as " " and
                    // recorded, so the next text trims its leading whitespace.
                    textInfo.LastCharWasSpace = char.IsWhiteSpace(html[html.Length - 1]);

                    if (textInfo.LastCharWasSpace)
                    {
                        paragraph.AddText(" ");
                    }

                    break;

                case HtmlNodeType.Element:

                    var bold = false;
                    var italic = false;
                    var subscript = false;
                    var superscript = false;
                    var ignore = false;
                    var newParagraph = false;

                    bool writePrecedingWhiteSpace;

                    // ignore skips the children entirely, so nav, img and a output none of their
                    // content, and br and li produce their own output. Note that em is handled as
                    // bold.
                    switch (node.Name)
                    {
                        case "nav":
                            ignore = true;
                            writePrecedingWhiteSpace = false;
                            break;
                        case "img":
                        case "a":
                            ignore = true;
                            writePrecedingWhiteSpace = true;
                            break;
                        case "div":
                        case "body":
                            writePrecedingWhiteSpace = false;
                            break;
                        case "strong":
                        case "em":
                        case "b":
                            writePrecedingWhiteSpace = false;
                            bold = true;
                            break;
                        case "i":
                            writePrecedingWhiteSpace = false;
                            italic = true;
                            break;
                        case "sub":
                            writePrecedingWhiteSpace = false;
                            subscript = true;
                            break;
                        case "sup":
                            writePrecedingWhiteSpace = false;
                            superscript = true;
                            break;
                        // Paragraphs get 0.5 mm of space after. Headings also get 3 mm before and
                        // bold text.
                        case "p":
                            paragraph = _section.AddParagraph();
                            paragraph.Format.SpaceAfter = new Unit(0.5, UnitType.Millimeter);
                            writePrecedingWhiteSpace = false;
                            newParagraph = true;
                            break;
                        case "h1":
                        case "h2":
                        case "h3":
                        case "h4":
                        case "h5":
                        case "h6":
                        case "h7":
                            paragraph = _section.AddParagraph();
                            paragraph.Format.SpaceAfter = new Unit(0.5, UnitType.Millimeter);
                            paragraph.Format.SpaceBefore = new Unit(3, UnitType.Millimeter);
                            writePrecedingWhiteSpace = false;
                            bold = true;
                            newParagraph = true;
                            break;
                        case "br":
                            if (paragraph == null)
                            {
                                _section.AddParagraph().AddLineBreak();
                            }
                            else
                            {
                                paragraph.AddLineBreak();
                            }

                            ignore = true;
                            textInfo.WritePrecedingWhiteSpace = false;
                            writePrecedingWhiteSpace = true;
                            break;
                        // The item's inner HTML, with whitespace collapsed and entities decoded,
                        // is added as one plain text run in the BulletList style, so its child
                        // nodes are not converted. After the first item, ContinuePreviousList is
                        // set so the later items continue the same list.
                        case "li":
                            var line = HtmlEntity.DeEntitize(Regex.Replace(node.InnerHtml, "\\s{2,}", " "));
                            paragraph = _section.AddParagraph();
                            paragraph.Style = "BulletList";
                            paragraph.Format.ListInfo = _listinfo.Clone();
                            paragraph.AddText(line);
                            _listinfo.ContinuePreviousList = true;
                            writePrecedingWhiteSpace = newParagraph = false;
                            ignore = true;
                            break;
                        // A new ListInfo with ContinuePreviousList false starts the numbering
                        // again. When the list sits inside a paragraph, that paragraph's format is
                        // kept in save2 for the step after the children.
                        case "ol":
                            _listinfo = new ListInfo
                            {
                                ContinuePreviousList = false,
                                ListType = ListType.NumberList1
                            };

                            writePrecedingWhiteSpace = false;

                            if (paragraph != null)
                            {
                                save2 = paragraph.Format;
                                newParagraph = false;
                            }

                            break;
                        case "ul":
                            _listinfo = new ListInfo
                            {
                                ContinuePreviousList = false,
                                ListType = ListType.BulletList1
                            };

                            writePrecedingWhiteSpace = false;

                            if (paragraph != null)
                            {
                                save2 = paragraph.Format;
                                newParagraph = false;
                            }

                            break;
                        // baseUL keeps the enclosing paragraph format like the list tags do, but
                        // sets no ListInfo.
                        case "baseUL":
                            writePrecedingWhiteSpace = false;

                            if (paragraph != null)
                            {
                                save2 = paragraph.Format;
                                newParagraph = false;
                            }

                            break;
                        default:
                            writePrecedingWhiteSpace = true;
                            break;
                    }

                    // indicate whether the node has at least 1 child, and if so recursively translate the inner DOM
                    if (!ignore && node.HasChildNodes)
                    {
                        // When writePrecedingWhiteSpace is false, the children get a fresh text
                        // state that carries this tag's formatting. When it is true, the parent's
                        // state passes on unchanged, so tags without a case, such as span, inherit
                        // its formatting.
                        ConvertContentTo(node, paragraph, !writePrecedingWhiteSpace
                            ? new PreceedingDomTextInfo(textInfo.IsFirstTextOfDocWritten)
                            {
                                Bold = bold,
                                Italic = italic,
                                Subscript = subscript,
                                Superscript = superscript
                            }
                            : textInfo);
                    }

                    // check if a paragraph is necessary and clear the reference
                    if ((paragraph != null) && newParagraph)
                    {
                        paragraph = null;
                    }

                    if (save2 != null)
                    {
                        // This runs after the children, so the added empty paragraph, which has a
                        // clone of the saved format, comes after the list items in the section.
                        paragraph = _section.AddParagraph();
                        paragraph.Format = save2.Clone();
                        save2 = null;
                    }

                    break;
            }
        }
    }
    #endregion
}
