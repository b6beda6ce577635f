/*
 * Builds an RTF document from a Document's control list and writes it to a string or a file.
 * ConvertToRtf rebuilds the shared rtf field on each call. It seeds the color table and the colors
 * map, then sets page size, margins, fonts, header and footer. It then passes each control not
 * flagged ShowOnScreenOnly to the Parse method for its type, and each Parse method appends to
 * rtf.Contents in control order. Table and box cells refer to colors by table index, so ParseTable
 * registers new colors in both ColorTable and colors before it formats any cell. HTML text goes
 * through the nested HtmlToRtf, which walks an HtmlAgilityPack node tree and returns paragraphs
 * that are appended as one block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using SolvoZa;
using SolvoZa.Rtf;
using zentaVio;

namespace PageDocument.Renderers
{
    /// <summary>
    /// Settings are read only when ConvertToRtf runs, so a changed property affects the next Render
    /// call and not a document already built.
    /// </summary>
    public class RtfRenderer
    {
        // A reference to the RTF output document
        
        private RtfDocument rtf;
        /// <summary>
        /// Maps each Color used so far to its index in rtf.ColorTable. Entries are added in step
        /// with ColorTable, so colors.Count is always the index the next appended table entry will
        /// get.
        /// </summary>
        private Dictionary<Color, int> colors;

        
        /// <summary>
        /// Any value other than Letter, Tabloid or A3 falls to the default branch and gets A4
        /// dimensions.
        /// </summary>
        public PageSize PaperSize {get;set;}

        
        /// <summary>
        /// Read as millimeters when converted to twips, unlike element margins, which are read as
        /// points.
        /// </summary>
        public PageMargins PaperMargins {get;set;}

        
        /// <summary>
        /// Placed after a tab so it sits flush right after the logo; null leaves only the logo.
        /// Used only when ShowHeaderAndFooter is true.
        /// </summary>
        public String Header {get;set;}

        
        /// <summary>
        /// Null suppresses the whole footer, including date and page numbers, even when ShowDate or
        /// ShowPageNumbers is set.
        /// </summary>
        public String Footer {get;set;}

        
        /// <summary>
        /// Base size for all text; runs, captions and paragraphs multiply it by their own FontSize
        /// factor, so 10 with a factor of 1.5 gives 15.
        /// </summary>
        public Single DefaultFontSize {get;set;}

        /// <summary>
        /// Puts the current date, in short date format at conversion time, at the left of the
        /// footer.
        /// </summary>
        public Boolean ShowDate {get;set;}

        /// <summary>
        /// Adds the page number and total after a second tab, at the right stop of the footer.
        /// </summary>
        public Boolean ShowPageNumbers {get;set;}

        /// <summary>
        /// Gate for both header and footer; when false, neither is built regardless of Header and
        /// Footer.
        /// </summary>
        public Boolean ShowHeaderAndFooter {get;set;}

        
        /// <summary>
        /// Defaults are A4, zero margins, no header or footer text and a base size of 10; the three
        /// Show flags keep the bool default of false.
        /// </summary>
        public RtfRenderer()
          : base()
        {
            this.rtf = null;
            this.PaperSize = PageSize.A4;
            this.PaperMargins = new PageMargins() { Bottom = 0, Left = 0, Right = 0, Top = 0 };
            this.Header = null;
            this.Footer = null;
            this.DefaultFontSize = 10;
        }

        // The document to convert
        public string Render(Document document)
        {
            // Conversion runs inside Render, so each call rebuilds rtf from the document's current
            // controls and this object's current properties before RtfWriter serializes it.
            ConvertToRtf(document);

            using (var writer = new StringWriter())
            {
                var rtfWriter = new SolvoZa.Rtf.RtfWriter();
                rtfWriter.Write(writer, rtf);
                return writer.ToString();
            }
        }

        /// <summary>
        /// A StreamWriter opened on a path creates or overwrites the file; disposing it at the end
        /// of the using block flushes the RTF text.
        /// </summary>
        public void Render(Document document, String filePath)
        {
            this.ConvertToRtf(document);

            using (var writer = new StreamWriter(filePath))
            {
                var rtfWriter = new RtfWriter();
                rtfWriter.Write(writer, rtf);
            }
        }

        /// <summary>
        /// Builds a fresh document on every call. An empty control list returns after this.rtf is
        /// replaced, so Render then writes an empty document.
        /// </summary>
        public void ConvertToRtf(Document document)
        {
            // Inizializzo il documento...
            this.rtf = new RtfDocument();

            // E' vuoto...
            if (document.Controls.Count == 0) return;
            // A new map for each conversion, because its indexes must match the new document's
            // ColorTable.
            this.colors = new Dictionary<Color, int>();

            // Aggiungo i colori principali alla tabella dei colori...
            this.rtf.ColorTable[0] = new SolvoZa.Rtf.RtfColor(Color.White);
            // Slot 0 is assigned rather than appended, so White sits at index 0 and the next Add
            // lands at index 1, matching the numbers stored in colors.
            this.colors.Add(Color.White, 0);

            this.rtf.ColorTable.Add(new SolvoZa.Rtf.RtfColor(Color.Black));
            this.colors.Add(Color.Black, 1);

            this.rtf.ColorTable.Add(new SolvoZa.Rtf.RtfColor(Color.WhiteSmoke));
            this.colors.Add(Color.WhiteSmoke, 2);

            // Index 3 holds this RGB color but is keyed by Color.LightGreen. ParseTable uses index
            // 3 directly for the fixed selected row, and indexes 0 and 2 for alternating row
            // shading and box backgrounds.
            this.rtf.ColorTable.Add(new SolvoZa.Rtf.RtfColor(182, 212, 132));
            this.colors.Add(Color.LightGreen, 3);

            // Imposto le dimensioni e i margini del documento...
            switch (this.PaperSize)
            {
                // RTF measures in twips, 1440 per inch, so Letter is 8.5 × 1440 = 12240 twips wide
                // and 11 × 1440 = 15840 high.
                case PageSize.Letter:
                    this.rtf.PageWidth = TwipConverter.ToTwip(8.5f, MetricUnit.Inch);
                    this.rtf.PageHeight = TwipConverter.ToTwip(11f, MetricUnit.Inch);
                    break;
                case PageSize.Tabloid:
                    this.rtf.PageWidth = TwipConverter.ToTwip(11f, MetricUnit.Inch);
                    this.rtf.PageHeight = TwipConverter.ToTwip(17f, MetricUnit.Inch);
                    break;
                case PageSize.A3:
                    this.rtf.PageWidth = TwipConverter.ToTwip(297f, MetricUnit.Millimeter);
                    this.rtf.PageHeight = TwipConverter.ToTwip(420f, MetricUnit.Millimeter);
                    break;
                default: // A4
                    this.rtf.PageWidth = TwipConverter.ToTwip(210f, MetricUnit.Millimeter);
                    this.rtf.PageHeight = TwipConverter.ToTwip(297f, MetricUnit.Millimeter);
                    break;
            }

            // Margins become twips here and are later subtracted from PageWidth to get the content
            // width used for tab stops and table widths.
            this.rtf.MarginTop = TwipConverter.ToTwip(this.PaperMargins.Top, MetricUnit.Millimeter);
            this.rtf.MarginRight = TwipConverter.ToTwip(this.PaperMargins.Right, MetricUnit.Millimeter);
            this.rtf.MarginBottom = TwipConverter.ToTwip(this.PaperMargins.Bottom, MetricUnit.Millimeter);
            this.rtf.MarginLeft = TwipConverter.ToTwip(this.PaperMargins.Left, MetricUnit.Millimeter);

            // Tipi di font...
            this.rtf.FontTable.Add(new RtfFont("Arial"));
            // Insertion order fixes the font indexes: Arial is 0, the index paragraphs and text
            // runs use, and Wingdings 2 is 1, the index used for table check marks.
            this.rtf.FontTable.Add(new RtfFont("Wingdings 2"));

            // Se c'è, aggiungo intestazione e piè di pagina...
            if (this.ShowHeaderAndFooter)
            {
                // Header
                var header = new RtfHeader(new RtfParagraphFormatting(this.DefaultFontSize));
                // Default stops are cleared so the only stop is at the content width. Text after a
                // tab character is pushed flush against the right margin; with A4 and 20 mm side
                // margins the stop is at 170 mm.
                header.Tabs.Clear();
                header.Tabs.Add(new RtfTab(this.rtf.PageWidth - this.rtf.MarginRight - this.rtf.MarginLeft, RtfTabKind.FlushRight));

                // The logo from Generic's Logos source is copied into a Bitmap for RtfImage and
                // given the source image's horizontal and vertical resolution.
                Image imgCompanyLogo = Generic.GetImage(Generic.ImageSource.Logos, "company");
                var imageCompanyLogo = new RtfImage(new System.Drawing.Bitmap(imgCompanyLogo), RtfImageFormat.Png);
                imageCompanyLogo.SetDpi(imgCompanyLogo.HorizontalResolution, imgCompanyLogo.VerticalResolution);
                header.Contents.Add(imageCompanyLogo);

                if (this.Header != null)
                {
                    header.AppendText(new RtfTabCharacter());
                    header.AppendText(this.Header);
                }

                header.AppendText(new RtfLineBreak());

                // The header is added to Contents before any body content.
                this.rtf.Contents.Add(header);

                // Footer
                if (this.Footer != null)
                {
                    // Two stops over the content width: centered at half and flush right at full.
                    // The line reads date, tab, footer text, tab, page numbers. Without a date it
                    // still starts with a tab, so the footer text stays centered.
                    var footer = new RtfFooter(new RtfParagraphFormatting(this.DefaultFontSize));
                    var par = new RtfParagraph();
                    footer.Tabs.Clear();
                    footer.Tabs.Add(new RtfTab((this.rtf.PageWidth - this.rtf.MarginRight - this.rtf.MarginLeft)/2, RtfTabKind.Centered));
                    footer.Tabs.Add(new RtfTab(this.rtf.PageWidth - this.rtf.MarginRight - this.rtf.MarginLeft, RtfTabKind.FlushRight));
                    if (this.ShowDate)
                        par.AppendText(DateTime.Now.ToShortDateString());
                    par.AppendText(new RtfTabCharacter());
                    par.AppendText(this.Footer);
                    if (this.ShowPageNumbers)
                    {
                        par.AppendText(new RtfTabCharacter());
                        par.AppendText(new RtfPageNumber());
                        par.AppendText(" / ");
                        par.AppendText(new RtfTotalPageNumber());
                    }
                    footer.Paragraphs.Add(par);
                    this.rtf.Contents.Add(footer);
                }
            }

            // Scorro tutti i controlli “figli”...
            foreach (Object item in document.Controls)
            {
                // Controlli visibili online...
                if (!(item is Document.baseElement && ((Document.baseElement)item).ShowOnScreenOnly))
                {
                    // These are independent ifs, not else-if, so every Parse method whose type the
                    // item matches runs, and an item matching none is ignored. Items that are not
                    // baseElement always pass the ShowOnScreenOnly filter above.
                    if (item is Document.Box)
                        ParseBox((Document.Box)item);
                    if (item is Document.Chart)
                        ParseChart((Document.Chart)item);
                    if (item is Document.HtmlText)
                        ParseHTML((Document.HtmlText)item);
                    if (item is Document.Image)
                        ParseImage((Document.Image)item, null);
                    // Top-level images and newlines get their own paragraph because null is passed
                    // as the target.
                    if (item is Document.NewLine)
                        ParseNewLine(null);
                    if (item is Document.PageBreak)
                        ParsePageBreak();
                    if (item is Document.Paragraph)
                        ParseParagraph((Document.Paragraph)item);
                    if (item is Document.Section)
                        ParseSection((Document.Section)item);
                    if (item is Document.Table)
                        this.ParseTable((Document.Table)item);
                }
            }
        }

        /// <summary>
        /// Draws a shaded frame as a 3×3 table. Cells are indexed [column, row], and each outer
        /// cell gets borders only on its outer edges, so together they form one rectangle. All
        /// content goes into the center cell [1, 1].
        /// </summary>
        private void ParseBox(Document.Box box)
        {
            // BOX is represented by a table with some preset properties...
            var par = new RtfFormattedParagraph();
            // Create a table with 3x3 cells
            var tab = new RtfTable(RtfTableAlign.Center, 3, 3);
            // Content width minus the box's left and right margin values, which are subtracted as
            // stored.
            tab.Width = rtf.PageWidth - rtf.MarginLeft - rtf.MarginRight - box.Margin.Left - box.Margin.Right;
            // Change some table formatting features
            tab[0, 0].Definition.Style = new RtfTableCellStyle(RtfBorderSetting.Top | RtfBorderSetting.Left, new RtfParagraphFormatting(), RtfTableCellVerticalAlign.Top);
            tab[1, 0].Definition.Style = new RtfTableCellStyle(RtfBorderSetting.Top, new RtfParagraphFormatting(), RtfTableCellVerticalAlign.Top);
            tab[2, 0].Definition.Style = new RtfTableCellStyle(RtfBorderSetting.Top | RtfBorderSetting.Right, new RtfParagraphFormatting(), RtfTableCellVerticalAlign.Top);
            tab[0, 1].Definition.Style = new RtfTableCellStyle(RtfBorderSetting.Left, new RtfParagraphFormatting(), RtfTableCellVerticalAlign.Top);
            tab[1, 1].Definition.Style = new RtfTableCellStyle(RtfBorderSetting.None, new RtfParagraphFormatting(), RtfTableCellVerticalAlign.Top);
            tab[2, 1].Definition.Style = new RtfTableCellStyle(RtfBorderSetting.Right, new RtfParagraphFormatting(), RtfTableCellVerticalAlign.Top);
            tab[0, 2].Definition.Style = new RtfTableCellStyle(RtfBorderSetting.Left | RtfBorderSetting.Bottom, new RtfParagraphFormatting(), RtfTableCellVerticalAlign.Top);
            tab[1, 2].Definition.Style = new RtfTableCellStyle(RtfBorderSetting.Bottom, new RtfParagraphFormatting(), RtfTableCellVerticalAlign.Top);
            tab[2, 2].Definition.Style = new RtfTableCellStyle(RtfBorderSetting.Bottom | RtfBorderSetting.Right, new RtfParagraphFormatting(), RtfTableCellVerticalAlign.Top);
            // Outer columns and rows are 5 mm each. The middle column takes the rest, so a 160 mm
            // table leaves it 150 mm; the middle row has no height set.
            tab.Columns[0].Width = TwipConverter.ToTwip(5f, MetricUnit.Millimeter);
            tab.Columns[1].Width = tab.Width - TwipConverter.ToTwip(10f, MetricUnit.Millimeter);
            tab.Columns[2].Width = TwipConverter.ToTwip(5f, MetricUnit.Millimeter);
            tab.Rows[0].Height = TwipConverter.ToTwip(5f, MetricUnit.Millimeter);
            tab.Rows[2].Height = TwipConverter.ToTwip(5f, MetricUnit.Millimeter);
            // Every cell uses color index 2, the WhiteSmoke entry seeded in ConvertToRtf.
            tab[0, 0].Formatting.BackgroundColorIndex = 2;
            tab[1, 0].Formatting.BackgroundColorIndex = 2;
            tab[2, 0].Formatting.BackgroundColorIndex = 2;
            tab[0, 1].Formatting.BackgroundColorIndex = 2;
            tab[1, 1].Formatting.BackgroundColorIndex = 2;
            tab[2, 1].Formatting.BackgroundColorIndex = 2;
            tab[0, 2].Formatting.BackgroundColorIndex = 2;
            tab[1, 2].Formatting.BackgroundColorIndex = 2;
            tab[2, 2].Formatting.BackgroundColorIndex = 2;
            // Add some content to a particular cell
            if (box.Value.Count > 0)
            {
                // FormattedText, images and newlines are routed to the center cell. Any other item
                // is cast to String, so a different type throws InvalidCastException.
                foreach (var item in box.Value)
                {
                    if (item is Document.FormattedText)
                        this.ParseFormattedText((Document.FormattedText)item, tab[1, 1]);
                    else if (item is Document.Image)
                        this.ParseImage((Document.Image)item, tab[1, 1]);
                    else if (item is Document.NewLine)
                        this.ParseNewLine(tab[1, 1]);
                    else
                        tab[1, 1].AppendText((String)item);
                }
            }
            // Add both to document
            rtf.Contents.AddRange(new RtfDocumentContentBase[] { tab, par });
        }

        /// <summary>
        /// Charts are drawn from their AlternateImage bitmap. With no image nothing is emitted, not
        /// even the values table.
        /// </summary>
        private void ParseChart(Document.Chart chart)
        {
            // Creo il contenitore del grafico...
            var par = new RtfFormattedParagraph();

            if (chart.AlternateImage == null) return;

            // Chart margins are read as points: left and right become indents, top and bottom
            // become space before and after.
            par.Formatting.IndentLeft = TwipConverter.ToTwip(chart.Margin.Left, MetricUnit.Point);
            par.Formatting.IndentRight = TwipConverter.ToTwip(chart.Margin.Right, MetricUnit.Point);
            par.Formatting.SpaceBefore = TwipConverter.ToTwip(chart.Margin.Top, MetricUnit.Point);
            par.Formatting.SpaceAfter = TwipConverter.ToTwip(chart.Margin.Bottom, MetricUnit.Point);
            var img = new RtfImage(new Bitmap(chart.AlternateImage), RtfImageFormat.Png);
            img.SetDpi(chart.AlternateImage.HorizontalResolution, chart.AlternateImage.VerticalResolution);
            // Width is a percentage of the full page width, not the content width, and height is a
            // percentage of that width. For a 12000-twip page, values of 50 and 60 give 6000 by
            // 3600 twips.
            img.Width = (int)(this.rtf.PageWidth * chart.PercentageWidth / 100f);
            img.Height = (int)(img.Width * chart.PercentageHeight / 100f);
            par.AppendText(img);

            this.rtf.Contents.Add(par);

            // The optional values table is built as a Document.Table and rendered by ParseTable,
            // so it gets the same caption, colors and layout as any other table.
            if (chart.AppendValuesTable && chart.Series.Count > 0)
            {
                var table = new Document.Table();
                // A bottom margin of 10 is below ParseTable's threshold of 20, so the end
                // paragraph after this table gets no extra space.
                table.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
                table.AlternateRows = true;
                table.ShowHeaderText = true;

                String[] xAxis;

                // X labels come from the first series only. Numeric values use up to two decimals,
                // so 2.5 stays 2.5 and 3.14159 becomes 3.14.
                if (chart.Series[0].XValueType == typeof(String))
                    xAxis = (String[])chart.Series[0].xValue;
                else
                    xAxis = ((Double[])chart.Series[0].xValue).Select(o => o.ToString("0.##")).ToArray();

                // The caption column takes 20 percent and the value columns share 80 by integer
                // division. With 3 x values each gets 26, a total of 98 percent.
                table.Columns.Add(new Document.TableTextColumn("caption", 20, StringAlignment.Near));
                for (int i = 0; i < xAxis.Length; i++)
                {
                    table.Columns.Add(new Document.TableTextColumn("values_" + xAxis[i].ToString(), 80 / xAxis.Length, StringAlignment.Center) { HeaderText = xAxis[i].ToString() });
                }

                Double[] yAxis = null;
                foreach (var serie in chart.Series)
                {
                    // Each series' y values are read by position against the first series' labels.
                    // Every series needs at least as many y values as there are labels, or the
                    // index throws.
                    yAxis = (Double[])serie.yValue;

                    String[] row = new String[xAxis.Length + 1];
                    // The row label is the legend, plus the Y axis title between dashes when one
                    // is set, for example "Sales - Units -".
                    row[0] = serie.Legend;
                    if (!String.IsNullOrEmpty(chart.AxisYTitle)) row[0] += " - " + chart.AxisYTitle + " -";
                    for (int i = 0; i < xAxis.Length; i++)
                        row[i + 1] = yAxis[i].ToString("0.##");

                    table.NewRow(row);
                }

                this.ParseTable(table);
            }
        }

        /// <summary>
        /// Appends one text run to the given paragraph or cell; box content comes through here.
        /// Null or empty text adds nothing.
        /// </summary>
        private void ParseFormattedText(Document.FormattedText formattedText, RtfParagraphBase paragraph)
        {
            if (String.IsNullOrEmpty(formattedText.Text)) return;
            if (paragraph == null) paragraph = new RtfFormattedParagraph();

            // Normal and NoWrap go in as plain text with the target's formatting. Every other
            // format becomes an RtfFormattedText in font 0, sized DefaultFontSize times the run's
            // FontSize.
            if (formattedText.Format == Document.TextFormat.Normal || formattedText.Format == Document.TextFormat.NoWrap)
            {
                paragraph.AppendText(formattedText.Text);
                return;
            }

            // Bold, Italic and Capitalize pick a character style. LowerCase and UpperCase keep
            // Regular and change the text itself.
            RtfCharacterFormatting format = RtfCharacterFormatting.Regular;
            if (formattedText.Format == Document.TextFormat.Bold)
                format = RtfCharacterFormatting.Bold;
            if (formattedText.Format == Document.TextFormat.Italic)
                format = RtfCharacterFormatting.Italic;
            if (formattedText.Format == Document.TextFormat.Capitalize)
                format = RtfCharacterFormatting.Caps;

            String text;
            if (formattedText.Format == Document.TextFormat.LowerCase) text = formattedText.Text.ToLower();
            else if (formattedText.Format == Document.TextFormat.UpperCase) text = formattedText.Text.ToUpper();
            else text = formattedText.Text;

            paragraph.AppendText(new RtfFormattedText(text, format, 0, (this.DefaultFontSize * formattedText.FontSize)));
        }

        /// <summary>
        /// Returning on empty text also keeps ConvertHtml's null result away from AddRange. A new
        /// converter is made for each call, and its paragraphs are appended in order after the
        /// current Contents.
        /// </summary>
        private void ParseHTML(Document.HtmlText code)
        {
            if (String.IsNullOrEmpty(code.Text)) return;

            var parser = new HtmlToRtf();
            parser.RemoveComments = true;
            parser.DefaultFontSize = this.DefaultFontSize;

            rtf.Contents.AddRange( parser.ConvertHtml(code.Text));
        }

        /// <summary>
        /// With a null target the image gets its own paragraph, with its margins read as points for
        /// indents and spacing, and that paragraph is added to Contents. With a target the image is
        /// appended inline and its margins are ignored. A null Value adds nothing.
        /// </summary>
        private void ParseImage(Document.Image image, RtfParagraphBase paragraph)
        {
            if (image.Value != null)
            {
                var img = new RtfImage(new Bitmap(image.Value), RtfImageFormat.Png);
                img.SetDpi(image.Value.HorizontalResolution, image.Value.VerticalResolution);

                if (paragraph == null)
                {
                    paragraph = new RtfFormattedParagraph();
                    ((RtfFormattedParagraph)paragraph).Formatting.IndentLeft = TwipConverter.ToTwip(image.Margin.Left, MetricUnit.Point);
                    ((RtfFormattedParagraph)paragraph).Formatting.IndentRight = TwipConverter.ToTwip(image.Margin.Right, MetricUnit.Point);
                    ((RtfFormattedParagraph)paragraph).Formatting.SpaceBefore = TwipConverter.ToTwip(image.Margin.Top, MetricUnit.Point);
                    ((RtfFormattedParagraph)paragraph).Formatting.SpaceAfter = TwipConverter.ToTwip(image.Margin.Bottom, MetricUnit.Point);
                    paragraph.AppendText(img);
                    this.rtf.Contents.Add(paragraph);
                }
                else
                {
                    paragraph.AppendText(img);
                }
            }
        }

        /// <summary>
        /// A standalone newline becomes its own paragraph holding a line break. Inside a paragraph
        /// or cell it is appended through AppendParagraph.
        /// </summary>
        private void ParseNewLine(RtfParagraphBase paragraph)
        {
            if (paragraph == null) 
            {
                paragraph = new RtfFormattedParagraph(new RtfLineBreak());
                this.rtf.Contents.Add(paragraph);
            }
            else
                paragraph.AppendParagraph(new RtfLineBreak());
        }

        /// <summary>
        /// Page breaks are always top-level content, even when they come between other controls'
        /// paragraphs.
        /// </summary>
        private void ParsePageBreak()
        {
            this.rtf.Contents.Add(new RtfPageBreak());
        }

        /// <summary>
        /// Builds one Arial paragraph at DefaultFontSize. Its indents and spacing are Margin plus
        /// Padding, read as points: Margin.Left 10 with Padding.Left 5 gives a 15 pt left indent,
        /// which is 300 twips.
        /// </summary>
        private void ParseParagraph(Document.Paragraph paragraph)
        {
            RtfParagraphBase rtfParagraph = new RtfFormattedParagraph();
            ((RtfFormattedParagraph)rtfParagraph).Formatting.FontIndex = 0;
            ((RtfFormattedParagraph)rtfParagraph).Formatting.FontSize = this.DefaultFontSize;

            ((RtfFormattedParagraph)rtfParagraph).Formatting.IndentLeft = TwipConverter.ToTwip((paragraph.Margin.Left + paragraph.Padding.Left), MetricUnit.Point);
            ((RtfFormattedParagraph)rtfParagraph).Formatting.IndentRight = TwipConverter.ToTwip((paragraph.Margin.Right + paragraph.Padding.Right), MetricUnit.Point);
            ((RtfFormattedParagraph)rtfParagraph).Formatting.SpaceBefore = TwipConverter.ToTwip((paragraph.Margin.Top + paragraph.Padding.Top), MetricUnit.Point);
            ((RtfFormattedParagraph)rtfParagraph).Formatting.SpaceAfter = TwipConverter.ToTwip((paragraph.Margin.Bottom + paragraph.Padding.Bottom), MetricUnit.Point);

            // Imposto l'allineamento del testo...
            switch (paragraph.Align)
            {
                // Near, and any value not matched here, maps to left alignment.
                case StringAlignment.Center:
                    ((RtfFormattedParagraph)rtfParagraph).Formatting.Align = RtfTextAlign.Center;
                    break;
                case StringAlignment.Far:
                    ((RtfFormattedParagraph)rtfParagraph).Formatting.Align = RtfTextAlign.Right;
                    break;
                default:
                    ((RtfFormattedParagraph)rtfParagraph).Formatting.Align = RtfTextAlign.Left;
                    break;
            }
            // A paragraph with no items is dropped; this return comes before the paragraph is
            // added to Contents.
            if (paragraph.Value.Count == 0)
                return;

            foreach (var item in paragraph.Value)
            {
                if (item is Document.Image)
                    this.ParseImage((Document.Image)item, rtfParagraph);
                else if (item is Document.NewLine)
                    this.ParseNewLine(rtfParagraph);
                else
                {
                    // Items other than images and newlines are cast to String, so any other type
                    // throws InvalidCastException.
                    String itemText = (String)item;
                    // A leading "- " gives the whole paragraph a hanging indent: the left indent
                    // is raised to at least 8 mm and the first line is pulled back 2.5 mm. With a
                    // 4 mm indent, text starts at 8 mm and the first line at 5.5 mm. The setting
                    // belongs to the paragraph, so one such item affects all of its lines.
                    if (itemText.StartsWith("- "))
                    {
                        if (((RtfFormattedParagraph)rtfParagraph).Formatting.IndentLeft < TwipConverter.ToTwip(8f, MetricUnit.Millimeter))
                        {
                            ((RtfFormattedParagraph)rtfParagraph).Formatting.IndentLeft = TwipConverter.ToTwip(8f, MetricUnit.Millimeter);
                            ((RtfFormattedParagraph)rtfParagraph).Formatting.FirstLineIndent = TwipConverter.ToTwip(-2.5f, MetricUnit.Millimeter);
                        }
                        else
                        {
                            ((RtfFormattedParagraph)rtfParagraph).Formatting.FirstLineIndent = TwipConverter.ToTwip(-2.5f, MetricUnit.Millimeter);
                        }
                    }
                    // The paragraph's Format applies to each of its text items and is mapped as in
                    // ParseFormattedText, with size DefaultFontSize times the paragraph's
                    // FontSize.
                    if (paragraph.Format == Document.TextFormat.Normal || paragraph.Format == Document.TextFormat.NoWrap)
                    {
                        rtfParagraph.AppendText(itemText);
                    }
                    else
                    {
                        RtfCharacterFormatting format = RtfCharacterFormatting.Regular;
                        if (paragraph.Format == Document.TextFormat.Bold)
                            format = RtfCharacterFormatting.Bold;
                        if (paragraph.Format == Document.TextFormat.Italic)
                            format = RtfCharacterFormatting.Italic;
                        if (paragraph.Format == Document.TextFormat.Capitalize)
                            format = RtfCharacterFormatting.Caps;
                        if (paragraph.Format == Document.TextFormat.LowerCase)
                            itemText = itemText.ToLower();
                        else if (paragraph.Format == Document.TextFormat.UpperCase)
                            itemText = itemText.ToUpper();
                        rtfParagraph.AppendText(new RtfFormattedText(itemText, format, 0, (this.DefaultFontSize * paragraph.FontSize)));
                    }
                }
            }

            // Added only after all items, so images and line breaks appended above end up inside
            // it.
            this.rtf.Contents.Add(rtfParagraph);
        }

        /// <summary>
        /// A section becomes a bold paragraph of its text at its FontSize factor. Only Margin is
        /// copied from the section.
        /// </summary>
        private void ParseSection(Document.Section section)
        {
            var par = new Document.Paragraph(section.Text, Document.TextFormat.Bold, section.FontSize);
            par.Margin = section.Margin;
            this.ParseParagraph(par);
        }

        /// <summary>
        /// Emits a caption paragraph, an RTF table and an end paragraph. i is the current RTF row
        /// and is shared by the header pass and the data loop. prevRowSpans and prevColSpan count
        /// the upcoming cells that earlier merges cover and that must be skipped.
        /// </summary>
        private void ParseTable(Document.Table table)
        {
            int i = 0;
            int fixedRow = -1;
            int[] prevRowSpans = new int[table.Columns.Count];
            int prevColSpan = 0;

            // A table without rows produces nothing, not even its caption.
            if (table.Rows.Count == 0) return;

            var caption = new RtfFormattedParagraph();
            caption.Formatting.SpaceAfter = TwipConverter.ToTwip(10, MetricUnit.Point);
            caption.AppendText(new RtfFormattedText(table.Caption, RtfCharacterFormatting.Bold, 0, (this.DefaultFontSize * table.CaptionFontSize)));
            var end = new RtfFormattedParagraph();
            // Only the part of the bottom margin above 20 points becomes space after: 30 gives 10
            // pt, and 20 or less gives none.
            if (table.Margin.Bottom > 20)
                end.Formatting.SpaceAfter = TwipConverter.ToTwip(table.Margin.Bottom - 20, MetricUnit.Point);

            // One extra RTF row is reserved for the header when it is shown.
            var rtfTable = new RtfTable(RtfTableAlign.Center, table.Columns.Count, (table.ShowHeaderText ? table.Rows.Count + 1 : table.Rows.Count));
            // Content width minus the table's left and right margin values, which are subtracted
            // as stored.
            rtfTable.Width = rtf.PageWidth - rtf.MarginLeft - rtf.MarginRight - table.Margin.Left - table.Margin.Right;
            rtfTable.DefaultCellStyle = new RtfTableCellStyle(RtfBorderSetting.None, new RtfParagraphFormatting(this.DefaultFontSize, RtfTextAlign.Left));

            // Compared with the RTF row index i, which includes the header row when ShowHeaderText
            // is true.
            fixedRow = table.FixedSelectedRowIndex;

            // Store colors into Dictionary
            foreach (var tableRow in table.Rows)
            {
                // Every color is registered before any cell uses it, because cell formatting looks
                // colors up with the dictionary indexer, which throws KeyNotFoundException for a
                // missing key. A new color gets colors.Count as its index; after the four seeded
                // colors, the first new one gets 4.
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    var rtfColor = new RtfColor(tableRow[j].Cell.BackgroundColor);
                    if (!this.colors.ContainsKey(tableRow[j].Cell.BackgroundColor))
                    {
                        this.rtf.ColorTable.Add(rtfColor);
                        this.colors.Add(tableRow[j].Cell.BackgroundColor, this.colors.Count);
                    }
                }
            }
            for (int j = 0; j < table.Columns.Count; j++)
            {
                var column = table.Columns[j];
                var rtfColor = new RtfColor(column.HeaderBackgroundColor);
                if (!this.colors.ContainsKey(column.HeaderBackgroundColor))
                {
                    this.rtf.ColorTable.Add(rtfColor);
                    this.colors.Add(column.HeaderBackgroundColor, this.colors.Count);
                }
                // Colore testo header...
                rtfColor = new RtfColor(column.HeaderForeColor);
                if (!this.colors.ContainsKey(column.HeaderForeColor))
                {
                    this.rtf.ColorTable.Add(rtfColor);
                    this.colors.Add(column.HeaderForeColor, this.colors.Count);
                }
                // Each column gets its percentage of the table width, so 25 percent of 9000 twips
                // is 2250.
                rtfTable.Columns[j].Width = (Int32)(rtfTable.Width * column.PercentageWidth / 100f);
            }

            // The header fills row 0 and then advances i to 1.
            if (table.ShowHeaderText)
            {
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    var column = table.Columns[j];
                    var cell = rtfTable[j, i];
                    cell.Formatting = new RtfParagraphFormatting();
                    // Imposto l'allineamento...
                    switch (column.Align)
                    {
                        case StringAlignment.Center:
                            cell.Formatting.Align = RtfTextAlign.Center;
                            break;
                        case StringAlignment.Far:
                            cell.Formatting.Align = RtfTextAlign.Right;
                            break;
                        default:
                            cell.Formatting.Align = RtfTextAlign.Left;
                            break;
                    }
                    // Colore sfondo...
                    cell.Formatting.BackgroundColorIndex = this.colors[column.HeaderBackgroundColor];
                    cell.Formatting.TextColorIndex = this.colors[column.HeaderForeColor];

                    switch (table.Columns[j].VerticalAlign)
                    {
                        case Document.VerticalAlignment.Top:
                            cell.Definition.Style.VerticalAlign = RtfTableCellVerticalAlign.Top;
                            break;
                        case Document.VerticalAlignment.Bottom:
                            cell.Definition.Style.VerticalAlign = RtfTableCellVerticalAlign.Bottom;
                            break;
                        default:
                            cell.Definition.Style.VerticalAlign = RtfTableCellVerticalAlign.Center;
                            break;
                    }

                    cell.Definition.Style.SetBorders(RtfBorderSetting.None);
                    cell.Formatting.FontSize = this.DefaultFontSize;
                    // Header text is wrapped by Generic.WrapText with 16. When a unit is set, it
                    // follows on a new line in brackets, so "Speed" with "km/h" gives "Speed",
                    // then "[km/h]".
                    cell.AppendText(Generic.WrapText(column.HeaderText, 16) + (String.IsNullOrEmpty(column.HeaderUnit) ? String.Empty : Environment.NewLine + "[" + column.HeaderUnit + "]"));
                }
                i++;
            }

            Array.Clear(prevRowSpans, 0, prevRowSpans.Length);

            foreach (var textRow in table.Rows)
            {
                // Hidden rows do not advance i, so the next visible row takes their RTF row.
                if (!textRow.Hide)
                {
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        var textCell = textRow[j].Cell;

                        // A cell under a vertical merge from an earlier row, or right of a
                        // horizontal merge, is skipped and only decrements its counter. Row spans
                        // are checked first; RowSpan 3 at column 1 sets prevRowSpans[1] to 2,
                        // which skips column 1 in the next two visible rows.
                        if (prevRowSpans[j] > 0)
                        {
                            prevRowSpans[j]--;
                        }
                        else if (prevColSpan > 0)
                        {
                            prevColSpan--;
                        }
                        else
                        {
                            var cell = rtfTable[j, i];
                            cell.Formatting = new RtfParagraphFormatting();
                            // Imposto l'allineamento...
                            switch (textRow[j].Align)
                            {
                                case StringAlignment.Center:
                                    cell.Formatting.Align = RtfTextAlign.Center;
                                    break;
                                case StringAlignment.Far:
                                    cell.Formatting.Align = RtfTextAlign.Right;
                                    break;
                                default:
                                    cell.Formatting.Align = RtfTextAlign.Left;
                                    break;
                            }
                            // Colore sfondo...
                            if (table.AlternateRows)
                            {
                                // Alternating rows give even RTF rows index 0 and odd rows index
                                // 2. With a header shown, the first data row is row 1 and is
                                // therefore shaded.
                                if (i % 2 == 0) cell.Formatting.BackgroundColorIndex = 0; else cell.Formatting.BackgroundColorIndex = 2;
                            }
                            else
                            {
                                cell.Formatting.BackgroundColorIndex = this.colors[textCell.BackgroundColor];
                            }
                            // The fixed selected row overrides either background with index 3.
                            if (i == fixedRow)
                            {
                                cell.Formatting.BackgroundColorIndex = 3;
                            }

                            switch (table.Columns[j].VerticalAlign)
                            {
                                case Document.VerticalAlignment.Top:
                                    cell.Definition.Style.VerticalAlign = RtfTableCellVerticalAlign.Top;
                                    break;
                                case Document.VerticalAlignment.Bottom:
                                    cell.Definition.Style.VerticalAlign = RtfTableCellVerticalAlign.Bottom;
                                    break;
                                default:
                                    cell.Definition.Style.VerticalAlign = RtfTableCellVerticalAlign.Center;
                                    break;
                            }

                            cell.Definition.Style.SetBorders(RtfBorderSetting.None);
                            cell.Formatting.FontSize = this.DefaultFontSize;

                            // ColSpan counts cells including this one, so 3 merges this cell with
                            // the next two and sets prevColSpan to 2.
                            if (textRow[j].ColSpan >1 & prevColSpan == 0)
                            {
                                prevColSpan = textRow[j].ColSpan - 1;   // Col span: A value of 1 = 1 cell, no span...
                                rtfTable.MergeCellsHorizontally(j, i, textRow[j].ColSpan);
                            }
                            // RowSpan likewise marks this column to be skipped in the next RowSpan
                            // - 1 visible rows.
                            if (textRow[j].RowSpan > 1)
                            {
                                prevRowSpans[j] = textRow[j].RowSpan - 1;
                                rtfTable.MergeCellsVertically(j, i, textRow[j].RowSpan);
                            }
                            #region Contenuto cella
                            // Image and chart cells insert their bitmap without a SetDpi call.
                            if (textCell is Document.TableImageCell) // Immagine...
                            {
                                cell.AppendText(new RtfImage(new Bitmap(((Document.TableImageCell)textCell).Image().Value), RtfImageFormat.Png));
                            }
                            else if (textCell is Document.TableChartCell) // Chart: its image, when it has one
                            {
                                if (((Document.TableChartCell)textCell).Chart().AlternateImage != null)
                                    cell.AppendText(new RtfImage(new Bitmap(((Document.TableChartCell)textCell).Chart().AlternateImage), RtfImageFormat.Png));
                            }
                            else if (textCell is Document.TableCheckBoxCell) // Checkbox [ò]
                            {
                                // TableRadioButtonCell is tested inside the checkbox branch, so a
                                // radio cell must also be a TableCheckBoxCell to get here. Both
                                // read their checked flag from Get()[0]; a radio cell's Get()[1]
                                // is its group name.
                                if (textCell is Document.TableRadioButtonCell) // Radio button [þ]
                                {
                                    // A checked cell gets character code 80 at size 12 in the font
                                    // at index 1. An unchecked cell stays empty.
                                    if ((Boolean)textCell.Get()[0])
                                        cell.AppendText(new RtfFormattedText(((Char)80).ToString(), 1, 12));
                                }
                                else  // Checkbox
                                {
                                    if ((Boolean)textCell.Get()[0])
                                        cell.AppendText(new RtfFormattedText(((Char)80).ToString(), 1, 12));
                                }
                            }
                            else
                            {
                                // Other cells hold a list of items: NewLine becomes a line break,
                                // and every other item is cast to String.
                                foreach (Object item in textCell.Get())
                                {
                                    if (item is Document.NewLine)
                                        cell.AppendText(new RtfLineBreak());
                                    else
                                        cell.AppendText((String)item);
                                }
                            }
                            #endregion
                        }
                    }
                    i++;
                }
            }

            // Caption, table and end paragraph are added together in that order.
            this.rtf.Contents.AddRange(new RtfDocumentContentBase[] { caption, rtfTable, end });
        }

        /// <summary>
        /// Converts an HTML fragment into a flat list of RTF paragraphs by walking an
        /// HtmlAgilityPack DOM recursively. Entries are added to _list only by elements that create
        /// a paragraph (p, h1 to h7, and ul or ol with no paragraph around them) and by br outside
        /// a paragraph. Text is appended to whichever paragraph the walk is currently inside.
        /// </summary>
        private class HtmlToRtf
        {
            /// <summary>
            /// Output buffer shared across the recursion. ConvertDoc clears it, so an instance
            /// converts one document at a time.
            /// </summary>
            private List<RtfDocumentContentBase> _list;
            // bool value indicating if comments should be parsed or not.
            private bool removeComments;
            /// <summary>
            /// Size given to every text run and list item the converter creates.
            /// </summary>
            private Single _defTextSize;

            public Single DefaultFontSize { get { return this._defTextSize; } set { this._defTextSize = value; } }

            /// <summary>
            /// Gets or sets a boolean value determining wether or not to remove comments when executing conversion from HTML.
            /// </summary>
            /// <example>
            /// Comments would be for instance: &lt;!-- I'm a comment --&gt;
            /// </example>
            public bool RemoveComments
            {
                get { return removeComments; }
                set { removeComments = value; }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="HtmlToRtf"/> class.
            /// </summary>
            public HtmlToRtf()
            {
                this._list = new List<RtfDocumentContentBase>();
                this.removeComments = false;
                this._defTextSize = 10;
            }

            public RtfDocumentContentBase[] ConvertHtml(string html)
            {
                // Empty input returns null rather than an empty array.
                if (string.IsNullOrEmpty(html))
                    return null;
                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(html);

                return this.ConvertDoc(doc);
            }

            public RtfDocumentContentBase[] ConvertDoc(HtmlAgilityPack.HtmlDocument doc)
            {
                // ConvertTo skips comment nodes either way. RemoveComments also strips them from
                // the passed document, so the caller's DOM changes.
                _list.Clear();
                if (removeComments)
                    doc.RemoveComments();

                // The walk starts with no paragraph, so text outside any paragraph-creating
                // element is not emitted.
                ConvertTo(doc.DocumentNode, null);

                return _list.ToArray();
            }

            internal void ConvertContentTo(HtmlAgilityPack.HtmlNode node, RtfFormattedParagraph paragraph, PreceedingDomTextInfo textInfo)
            {
                foreach (HtmlAgilityPack.HtmlNode childNode in node.ChildNodes)
                {
                    ConvertTo(childNode, paragraph, textInfo);
                }
            }

            /// <summary>
            /// Starts a walk with a new text state whose shared first-text flag is false.
            /// </summary>
            private void ConvertTo(HtmlAgilityPack.HtmlNode node, RtfFormattedParagraph paragraph)
            {
                this.ConvertTo(node, paragraph, new PreceedingDomTextInfo(false));
            }

            internal void ConvertTo(HtmlAgilityPack.HtmlNode node, RtfFormattedParagraph paragraph, PreceedingDomTextInfo textInfo)
            {
                string html;

                switch (node.NodeType)
                {
                    case HtmlAgilityPack.HtmlNodeType.Comment:
                        // don't output comments
                        break;

                    case HtmlAgilityPack.HtmlNodeType.Document:
                        ConvertContentTo(node, paragraph, textInfo);
                        break;

                    case HtmlAgilityPack.HtmlNodeType.Text:
                        // script and style must not be output
                        string parentName = node.ParentNode.Name;
                        // Text inside script or style elements is skipped.
                        if ((parentName == "script") || (parentName == "style"))
                            break;

                        // get text
                        html = ((HtmlAgilityPack.HtmlTextNode)node).Text;
                        if (HtmlAgilityPack.HtmlNode.IsOverlappedClosingElement(html))
                            break;
                        // check the text is meaningful and not a bunch of whitespaces
                        if (html.Length == 0)
                            break;

                        // Leading whitespace is dropped for the first text in a state and after
                        // text that ended in whitespace; a node that is only whitespace then adds
                        // nothing. Writing text sets WritePrecedingWhiteSpace, so later nodes in
                        // the same state keep their leading space unless the previous node ended
                        // with one.
                        if (!textInfo.WritePrecedingWhiteSpace || textInfo.LastCharWasSpace)
                        {
                            html = html.TrimStart();
                            if (html.Length == 0)
                                break;

                            // IsFirstTextOfDocWritten is a wrapper object, so setting its Value is
                            // seen by every state created from the same wrapper.
                            textInfo.IsFirstTextOfDocWritten.Value = textInfo.WritePrecedingWhiteSpace = true;
                        }
                        // Text with no current paragraph is dropped, but the flags set above stay
                        // changed.
                        if (paragraph != null)
                        {
                            var format = RtfCharacterFormatting.Regular;
                            // Italic wins when both flags are set, because it is checked last.
                            if (textInfo.Bold) format = RtfCharacterFormatting.Bold;
                            if (textInfo.Italic) format = RtfCharacterFormatting.Italic;
                            // Runs of two or more whitespace characters collapse to one space, and
                            // entities are decoded after collapsing. For example, "a \n  b &amp;
                            // c" becomes "a b & c".
                            if (format == RtfCharacterFormatting.Regular)
                                paragraph.AppendText(new RtfFormattedText(HtmlAgilityPack.HtmlEntity.DeEntitize(
                                                            System.Text.RegularExpressions.Regex.Replace(html.TrimEnd(), @"\s{2,}", " ")), 0, this._defTextSize));
                            else
                                paragraph.AppendText(new RtfFormattedText(HtmlAgilityPack.HtmlEntity.DeEntitize(
                                                            System.Text.RegularExpressions.Regex.Replace(html.TrimEnd(), @"\s{2,}", " ")), format, 0, this._defTextSize));

                            // The check reads the text before TrimEnd. A node ending in whitespace
                            // gets one trailing space appended and makes the next node trim its
                            // leading whitespace, so "foo " followed by " bar" gives "foo bar".
                            textInfo.LastCharWasSpace = char.IsWhiteSpace(html[html.Length - 1]);
                            if (textInfo.LastCharWasSpace)
                                paragraph.AppendText(" ");
                        }
                        break;

                    case HtmlAgilityPack.HtmlNodeType.Element:
                        // dontOutputDescendants skips the children. alreadyAdded makes the
                        // children reuse the parent's state and so inherit its bold, italic and
                        // list index. addParagraph sends the paragraph to the output after the
                        // children.
                        bool dontOutputDescendants = false;
                        bool bold = false;
                        bool italic = false;
                        bool alreadyAdded = false;
                        bool addParagraph = false;
                        int listIndex = 0;
                        switch (node.Name)
                        {
                            // Content inside nav is not output.
                            case "nav":
                                dontOutputDescendants = true;
                                alreadyAdded = false;
                                break;

                            // Links and images are skipped with all their contents, so link text
                            // does not appear.
                            case "a":
                            case "img":
                                dontOutputDescendants = true;
                                alreadyAdded = true;
                                break;

                            // body and div give their children a new state without bold or italic,
                            // which resets formatting from outside; they create no paragraph.
                            case "body":
                            case "div":
                                alreadyAdded = false;
                                break;

                            // em is rendered as bold too. A new state carries only this element's
                            // flag, so i inside b gives italic only.
                            case "strong":
                            case "b":
                            case "em":
                                alreadyAdded = false;
                                bold = true;
                                break;

                            case "i":
                                alreadyAdded = false;
                                italic = true;
                                break;

                            // p replaces the incoming paragraph with its own for its children and
                            // adds it to _list after them. A p nested in another paragraph is
                            // therefore emitted before the outer one, and its text stays out of
                            // the outer paragraph.
                            case "p":
                                paragraph = new RtfFormattedParagraph();
                                paragraph.Formatting.SpaceAfter = TwipConverter.ToTwip(0.5f, MetricUnit.Millimeter);
                                alreadyAdded = false;
                                addParagraph = true;
                                break;

                            // All heading levels look the same: bold Arial at the default size,
                            // with 3 mm before and 0.5 mm after.
                            case "h1":
                            case "h2":
                            case "h3":
                            case "h4":
                            case "h5":
                            case "h6":
                            case "h7":
                                paragraph = new RtfFormattedParagraph();
                                paragraph.Formatting.FontIndex = 0;
                                paragraph.Formatting.FontSize = this._defTextSize;
                                paragraph.Formatting.SpaceAfter = TwipConverter.ToTwip(0.5f, MetricUnit.Millimeter);
                                paragraph.Formatting.SpaceBefore = TwipConverter.ToTwip(3f, MetricUnit.Millimeter);
                                alreadyAdded = false;
                                bold = true;
                                addParagraph = true;
                                break;

                            // Outside a paragraph, br adds an empty paragraph to the output;
                            // inside one, it adds a line break. The next text then has its leading
                            // whitespace trimmed.
                            case "br":
                                // This sets "\par"
                                if (paragraph == null)
                                    this._list.Add(new RtfParagraph(new RtfFormattedText(String.Empty, 0, this._defTextSize)));
                                else
                                    paragraph.AppendText(new RtfLineBreak());
                                dontOutputDescendants = true;
                                textInfo.WritePrecedingWhiteSpace = false;
                                alreadyAdded = true;
                                break;

                            // The item's inner HTML is taken as one string, with whitespace
                            // collapsed and entities decoded, and its children are not walked. A
                            // positive ListIndex means a numbered list and is post-incremented on
                            // the list's shared state, so items number 1, 2, 3. A current
                            // paragraph is required, which ul and ol provide.
                            case "li":
                                html = HtmlAgilityPack.HtmlEntity.DeEntitize(System.Text.RegularExpressions.Regex.Replace(node.InnerHtml, @"\s{2,}", " "));
                                if (textInfo.ListIndex > 0)
                                    paragraph.AppendText(new RtfList((textInfo.ListIndex++), html, 0, this._defTextSize));
                                else
                                    paragraph.AppendText(new RtfList(html, 0, this._defTextSize));

                                alreadyAdded = false;
                                dontOutputDescendants = true;
                                break;

                            // ol falls through to ul with listIndex 1, so the state given to its
                            // items numbers from 1.
                            case "ol":
                                listIndex = 1;
                                goto case "ul";

                            case "ul":
                                alreadyAdded = false;
                                // A list outside a paragraph gets its own paragraph, which is
                                // output after its items. Inside a paragraph, an empty run is
                                // appended as a paragraph break before the items.
                                if (paragraph == null)
                                {
                                    paragraph = new RtfFormattedParagraph();
                                    paragraph.Formatting.FontIndex = 0;
                                    paragraph.Formatting.FontSize = this._defTextSize;
                                    addParagraph = true;
                                }
                                else
                                {
                                    paragraph.AppendParagraph(new RtfFormattedText(String.Empty, 0, this._defTextSize));
                                    dontOutputDescendants = false;
                                }
                                break;

                            // Any other element, such as span or table, passes the parent's state
                            // to its children unchanged and walks them.
                            default:
                                alreadyAdded = true;
                                break;
                        }

                        // output every child
                        if ((!dontOutputDescendants) && (node.HasChildNodes))
                        {
                            PreceedingDomTextInfo info;
                            // A new state shares IsFirstTextOfDocWritten but starts with
                            // WritePrecedingWhiteSpace false, so the first text inside the element
                            // is trimmed at the start.
                            if (alreadyAdded)
                                info = textInfo;
                            else
                            {
                                info = new PreceedingDomTextInfo(textInfo.IsFirstTextOfDocWritten);
                                info.ListIndex = listIndex;
                                info.Bold = bold;
                                info.Italic = italic;
                            }
                            ConvertContentTo(node, paragraph, info);
                        }
                        // Setting paragraph to null changes only this call's copy; the caller
                        // keeps its own paragraph.
                        if (paragraph != null && addParagraph)
                        {
                            this._list.Add(paragraph);
                            paragraph = null;
                        }
                        break;
                }
            }

            /// <summary>
            /// Whitespace, formatting and list state passed down the walk. One object is shared by
            /// an element and every child that reuses it, so flags set while writing one text node
            /// affect its siblings.
            /// </summary>
            internal class PreceedingDomTextInfo
            {
                public readonly HtmlAgilityPack.BoolWrapper IsFirstTextOfDocWritten;
                public PreceedingDomTextInfo(HtmlAgilityPack.BoolWrapper isFirstTextOfDocWritten)
                {
                    this.IsFirstTextOfDocWritten = isFirstTextOfDocWritten;
                }
                public bool WritePrecedingWhiteSpace { get; set; }
                public bool LastCharWasSpace { get; set; }
                public int ListIndex { get; set; }
                public bool Bold { get; set; }
                public bool Italic { get; set; }
            }
        }
    }
}
