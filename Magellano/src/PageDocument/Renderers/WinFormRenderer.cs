/*
 * Turns a page Document into a flat array of WinForms controls for on-screen display, and later
 * keeps their widths matched to their parent. Render walks the elements in order and hands each to
 * a Parse method. Text, paragraphs, sections and formatted text become HTML labels through
 * HtmlRenderer; boxes become bordered flow panels; charts become BasicChart controls; tables
 * become BasicGrid controls. The controls from the latest Render are kept in a field, so
 * ResizeControls and ClearGridSelection act on that output and should be called after it.
 * Control_UpdateSize computes sizes from the parent's width minus margins and a fixed right gap,
 * either on demand or when a control becomes visible.
 */
using MetroFramework;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using Magellano;
using Magellano.Tools;
using NHyphenator.Language;
using PageDocument.Charting;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Web;
using TheArtOfDev.HtmlRenderer.WinForms;

namespace PageDocument.Renderers
{
    public class WinFormRenderer
    {
        /// <summary>
        /// Pixels kept free to the right of full-width controls; subtracted in Control_UpdateSize
        /// and added to each table's right margin.
        /// </summary>
        const int SPACE_RIGHT = 34;

        /// <summary>
        /// Font whose family name and point size (10) go into the base stylesheet of every HTML
        /// label.
        /// </summary>
        private Font _font = new Font(MetroFonts.Label(MetroLabelSize.Medium, MetroLabelWeight.Regular).FontFamily, 10);
        /// <summary>
        /// Controls produced by the latest Render call, in document order; null until Render has
        /// run.
        /// </summary>
        private List<Control> list;

        /// <summary>
        /// Returns null, not an empty array, for a document with no elements. The list is replaced
        /// before that check, so even then the earlier controls drop out of later resizing.
        /// </summary>
        public Control[] Render(Document document)
        {
            list = new List<Control>();
         
            if (document.Controls.Count == 0)
            {
                return null;
            }

            // Each type test is a separate if rather than an else-if, so an element that matches
            // more than one type yields a control for each match.
            foreach (Document.baseElement e in document.Controls)
            {
                Control control = null;

                // Skip controls to be shown on print only
                if (e.ShowOnPrintOnly)
                {
                    continue;
                }

                if (e is Document.Box)
                {
                    control = ParseBox((Document.Box)e);
                    list.Add(control);
                }

                // A chart's title is taken out and placed above it as a bold paragraph with a
                // 20-pixel bottom margin, then cleared on the chart itself. A chart that
                // ParseChart drops (no series, or no chart control) adds nothing, not even its
                // title.
                if (e is Document.Chart)
                {
                    control = ParseChart((Document.Chart)e);
                   
                    if (control != null)
                    {
                        string text;

                        // Show envelope header text
                        if (control.Name == "envelope_heating" || control.Name == "envelope_cooling")
                        {
                            text = LocMain.Envelope_Title;
                        }
                        else
                        {
                            text = ((BasicChart)control).Titles[0].Text;
                        }

                        Document.Paragraph title = new Document.Paragraph(text, Document.TextFormat.Bold);
                        title.Margin = new Padding(0, 0, 0, 20);

                        Control controlTitle = ParseParagraph(title);
                        list.Add(controlTitle);

                        // Remove title from chart
                        ((BasicChart)control).Titles[0].Text = string.Empty;

                        list.Add(control);
                    }                  
                }

                if (e is Document.FormattedText)
                {
                    control = ParseFormattedText((Document.FormattedText)e);
                    list.Add(control);
                }

                if (e is Document.HtmlText)
                {
                    control = ParseHTML((Document.HtmlText)e);
                    list.Add(control);
                }

                if (e is Document.Image)
                {
                    control = ParseImage((Document.Image)e);
                    list.Add(control);
                }

                // A line break becomes an empty 100 by 25 pixel panel that only adds vertical
                // space.
                if (e is Document.NewLine)
                {
                    var panel = new Panel();
                    panel.Size = new Size(100, 25);
                    list.Add(panel);
                }

                if (e is Document.Paragraph)
                {
                    control = ParseParagraph((Document.Paragraph)e);
                    list.Add(control);
                }

                if (e is Document.Section)
                {
                    control = ParseSection((Document.Section)e);
                    list.Add(control);
                }

                if (e is Document.Table)
                {
                    control = ParseTable((Document.Table)e);
                   
                    // A table with no rows is dropped. Otherwise a non-empty caption is placed
                    // above it as a bold paragraph with 7 pixels above and 3 below.
                    if (control != null)
                    {
                        if (!string.IsNullOrEmpty(((Document.Table)e).Caption))
                        {
                            Document.Paragraph title = new Document.Paragraph(((Document.Table)e).Caption, Document.TextFormat.Bold);
                            title.Margin = new Padding(0, 7, 0, 3);

                            Control controlTitle = ParseParagraph(title);
                            list.Add(controlTitle);
                        }

                        list.Add(control);
                    }   
                }

            }

            return list.ToArray();
        }

        /// <summary>
        /// With forceWidth 0, each control is sized against its own parent's width; a non-zero
        /// value is used as the parent width for all of them. Does nothing before the first Render.
        /// </summary>
        public void ResizeControls(int forceWidth = 0)
        {
            if(list == null)
            {
                return;
            }

            foreach (var control in list)
            {
                Control_UpdateSize(control, forceWidth);
            }
        }

        /// <summary>
        /// Clears the selection only in disabled grids, that is tables rendered without full-row
        /// select, since ParseTable enables a grid just when FullRowSelect is set.
        /// </summary>
        public void ClearGridSelection()
        {
            foreach (var control in list)
            {
                if (control is BasicGrid && !control.Enabled)
                { 
                    ((BasicGrid)control).ClearSelection();
                }
            }
        }

        /// <summary>
        /// Builds a top-down, auto-sizing flow panel holding one label or image per value. The
        /// panel is disabled, so neither it nor its children take input.
        /// </summary>
        public Control ParseBox(Document.Box box)
        {
            var panel = new FlowLayoutPanel();
            panel.Name = box.Name;
            panel.Margin = box.Margin;
            panel.Padding = box.Padding;
            panel.BackColor = box.BackgroundColor;
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.BorderStyle = BorderStyle.None;
            panel.FlowDirection = FlowDirection.TopDown;
            // Border width and colour travel in Tag for Panel_Paint, which draws the border
            // itself, since the panel's own BorderStyle is None.
            panel.Tag = new object[] { box.BorderWidth, box.BorderColor };
            panel.Paint += Panel_Paint;
            // Once visible, the panel gets its minimum and maximum size from its parent's width
            // through Control_VisibleChanged.
            panel.VisibleChanged += Control_VisibleChanged;
            panel.Enabled = false;

            if (box.Value.Count != 0)
            {
                foreach (var v in box.Value)
                {
                    // Values handled: images; line breaks, which add no control; formatted text,
                    // shown as a bold 10-point black label; and anything else, which must be a
                    // string, shown as a regular 10-point black label.
                    if (v is Document.Image)
                    {
                        panel.Controls.Add(ParseImage((Document.Image)v));
                    }
  
                    else if(v is Document.NewLine)
                    {
                        
                    }

                    else if(v is Document.FormattedText)
                    {
                        // Only the text of the formatted value is used, with CRLF pairs turned
                        // into spaces; its own format and colour give way to bold black.
                        var paragraph = new Document.Paragraph(((Document.FormattedText)v).Text.Replace("\r\n", " "));

                        Label label = new Label();
                        label.AutoSize = true;
                        label.Font = new Font(label.Font.FontFamily, 10, FontStyle.Bold);
                        label.ForeColor = Color.Black;

                        // The label text is the paragraph's parts joined by their ToString output.
                        foreach (var item in paragraph.Value)
                        {
                            label.Text += item.ToString();
                        }

                        panel.Controls.Add(label);
                    } 
                    
                    
                    else
                    {
                        var paragraph = new Document.Paragraph(((string)v).Replace("\r\n", " "));

                        Label label = new Label();
                        label.AutoSize = true;
                        label.Font = new Font(label.Font.FontFamily, 10);
                        label.ForeColor = Color.Black;

                        foreach (var item in paragraph.Value)
                        {
                            label.Text += item.ToString();
                        }

                        panel.Controls.Add(label);
                    }

                    // A gap is made by raising the bottom margin of the panel's last control to 16
                    // pixels. The test against the last value is by reference, so the final value
                    // never gets a gap below it.
                    if (v is Document.NewLine || box.GapBetweenValues)
                    { 
                        if (v != (object)box.Value[box.Value.Count - 1] && panel.Controls.Count > 0)
                        {
                            // After a NewLine this is the control of an earlier value; if a
                            // NewLine comes first the panel has no controls and no gap is added.
                            Control control = panel.Controls[panel.Controls.Count - 1];
                            control.Margin = new Padding(control.Margin.Left, control.Margin.Top, control.Margin.Right, 16);
                        }
                    }
                }
            }

            return panel;
        }

        /// <summary>
        /// Returns null when there are no series. On success the chart is plotted and a PNG of it
        /// is stored on the document chart as AlternateImage, which ParseTable reuses for chart
        /// cells.
        /// </summary>
        public Control ParseChart(Document.Chart chart)
        {
            BasicChart control;
            // Mono's chart control makes no titles or legends and adds no element to a chart
            // (NotImplementedException): there the chart is dropped, as one with no series is.
            try { control = new BasicChart(); } catch (Exception) { return null; }
           
            if (chart.Series.Count == 0)
            {
                return null;
            }

            control.Name = chart.Name;
            control.Margin = chart.Margin;

            // Left, Right and Top map directly; any other value, Bottom included, docks the legend
            // at the bottom.
            switch (chart.LegendDocking)
            {
                case Charting.Docking.Left:         control.Legends[0].Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Left; break;
                case Charting.Docking.Right:        control.Legends[0].Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Right; break;
                case Charting.Docking.Top:          control.Legends[0].Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Top; break;
                default:                            control.Legends[0].Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Bottom; break;
            }

            control.Legends[0].Alignment = chart.LegendAlignment;            
            control.ShowCursors = chart.ShowCursors;
            control.VisibleChanged += Control_VisibleChanged;
            control.Enabled = true;
            control.AxisXLabelsAngle = chart.AxisXLabelsAngle;

            // Each axis setting is nullable and overrides the chart's default only when given.
            if(chart.AxisXMajorGridInterval != null)
                control.ChartAreas[0].AxisX.MajorGrid.Interval = (double)chart.AxisXMajorGridInterval;

            if (chart.AxisYMajorGridInterval != null)
                control.ChartAreas[0].AxisY.MajorGrid.Interval = (double)chart.AxisYMajorGridInterval;

            if (chart.AxisXMajorTickMarkInterval != null)
                control.ChartAreas[0].AxisX.MajorTickMark.Interval = (double)chart.AxisXMajorTickMarkInterval;

            if (chart.AxisYMajorTickMarkInterval != null)
                control.ChartAreas[0].AxisY.MajorTickMark.Interval = (double)chart.AxisYMajorTickMarkInterval;

            if (chart.AxisXLabelStyleInterval != null)
                control.ChartAreas[0].AxisX.LabelStyle.Interval = (double)chart.AxisXLabelStyleInterval;

            if (chart.AxisYLabelStyleInterval != null)
                control.ChartAreas[0].AxisY.LabelStyle.Interval = (double)chart.AxisYLabelStyleInterval;

            if (chart.AxisXMinimum != null)
                control.ChartAreas[0].AxisX.Minimum = (double)chart.AxisXMinimum;

            if (chart.AxisYMinimum != null)
                control.ChartAreas[0].AxisY.Minimum = (double)chart.AxisYMinimum;

            if (chart.AxisXMaximum != null)
                control.ChartAreas[0].AxisX.Maximum = (double)chart.AxisXMaximum;

            if (chart.AxisYMaximum != null)
                control.ChartAreas[0].AxisY.Maximum = (double)chart.AxisYMaximum;

            control.SeriesCollection.AddRange(chart.Series.ToArray());
            control.Title = chart.Title;
            control.TitleFontSize = chart.TitleFontSize;
            control.TitleAxisX = chart.AxisXTitle;
            control.TitleAxisY = chart.AxisYTitle;
            control.TitleAxisFontSize = chart.AxisFontSize;            
            // Width and height percentages for Control_UpdateSize: the width is a percentage of
            // the parent's width, and the height a percentage of that width.
            control.Tag = new int[] { chart.PercentageWidth, chart.PercentageHeight };
         
            control.Plot();

            // Saved before Render clears the title, so the image is taken while the chart still
            // carries its title text.
            chart.AlternateImage = control.SaveImage(ChartImageFormat.Png);

            return control;
        }

        /// <summary>
        /// Converts the text to HTML with HtmlRenderer and shows it in an HTML label, then applies
        /// the text's fore colour and disables the label.
        /// </summary>
        public Control ParseFormattedText(Document.FormattedText formattedText)
        {
            var html = new HtmlRenderer();
            var control = ParseHTML(new Document.HtmlText(html.ParseFormattedText(formattedText)));
            control.ForeColor = formattedText.FontColor;
            control.Enabled = false;
            return control;
        }

        /// <summary>
        /// The label's width is set by Control_UpdateSize, while AutoSizeHeightOnly lets its height
        /// follow the content. The base stylesheet applies _font's family, with a sans-serif
        /// fallback, and its point size to paragraphs, cells, spans, divs and lists. The text is
        /// HTML-decoded first, so entity-encoded markup such as &amp;lt;b&amp;gt; is rendered as
        /// formatting rather than shown literally.
        /// </summary>
        public Control ParseHTML(Document.HtmlText code)
        {
            var label = new HtmlLabel()
            {
                Name = code.Name,
                BaseStylesheet = string.Format("p, td, span, div, ul {{ font-family: {0}, sans-serif; font-size: {1}pt; }}", _font.Name, _font.SizeInPoints),
                Text =  HttpUtility.HtmlDecode(code.Text),
                AutoSize = false,
                AutoSizeHeightOnly = true,
                BackColor = Color.Transparent
            };

            label.VisibleChanged += Control_VisibleChanged;
            label.Enabled = false;          

            return label;
        }

        /// <summary>
        /// Returns null when the image has no bitmap. Vertical alignment is kept in Tag, and the
        /// size comes from the element, not from the bitmap.
        /// </summary>
        public Control ParseImage(Document.Image image)
        {
            var picturebox = new PictureBox();

            if (image.Value == null)
            {
                return null;
            }

            picturebox.Name = image.Name;
            picturebox.Margin = image.Margin;
            picturebox.Tag = image.VerticalAlign;
            picturebox.Size=new Size(image.Width,image.Height);
            picturebox.Image = image.Value;  
            picturebox.Enabled = false;

            return picturebox;
        }

        /// <summary>
        /// A paragraph holding nothing but one chart becomes that chart control, or null if
        /// ParseChart drops it. Any other paragraph goes through HtmlRenderer to an HTML label that
        /// keeps the paragraph's margin and colour.
        /// </summary>
        public Control ParseParagraph(Document.Paragraph paragraph)
        {
            Control control = null;

            if (paragraph.Value.Count == 1 && paragraph.Value[0] is Document.Chart)
            {
                return ParseChart((Document.Chart)paragraph.Value[0]);
            }

            var html = new HtmlRenderer();
            control = ParseHTML(new Document.HtmlText(html.ParseParagraph(paragraph)));
            control.Margin = paragraph.Margin;
            control.ForeColor = paragraph.FontColor;

            control.Enabled = false;

            return control;
        }

        /// <summary>
        /// A section heading is a bold paragraph at the section's font size, with the section's
        /// margin.
        /// </summary>
        public Control ParseSection(Document.Section section)
        {
            var paragraph = new Document.Paragraph(section.Text, Document.TextFormat.Bold, section.FontSize);
            paragraph.Margin = section.Margin;
            return ParseParagraph(paragraph);
        }

        /// <summary>
        /// Fills a BasicGrid in two passes. The first adds the visible columns and one grid row per
        /// visible table row; the second sets cell fonts, spans and alignment once those cells
        /// exist. Hidden columns and rows are skipped, so table and grid indexes differ: p and i
        /// track table positions, while j and k track grid positions. Returns null for a table with
        /// no rows.
        /// </summary>
        public Control ParseTable(Document.Table table)
        {
            var control = new BasicGrid();
            int[] rows = new int[table.Rows.Count];
            int i = 0;
            int k = 0;
            int j = 0;

            if (table.Rows.Count == 0)
            {
                return null;
            }

            control.Name = table.Name;

            // The top margin is always 0, and SPACE_RIGHT is added to the right margin.
            control.Margin = new Padding(table.Margin.Left, 0, table.Margin.Right + SPACE_RIGHT, table.Margin.Bottom);
            control.AlternateRows = table.AlternateRows;
            control.BorderedRows = table.BorderedRows;
            control.FullRowSelect = table.FullRowSelect;
            control.ColumnHeadersVisible = table.ShowHeaderText;
            control.FixedSelectedRowIndex = table.FixedSelectedRowIndex;
            control.Anchor = control.Anchor | AnchorStyles.Right;
            // Only full-row-select tables are enabled and so take clicks. The others are inert,
            // and those are the grids ClearGridSelection clears.
            control.Enabled = table.FullRowSelect;

            control.SuspendLayout();

            j = 0;
            k = 0;

            // k counts visible columns and is the grid index of the column just added, so each
            // header font lands on the matching grid column. j counts visible chart columns.
            for (i = 0; i < table.Columns.Count; i++)
            {
                Document.TableColumn column = table.Columns[i];
                string headerText = column.HeaderText;
                FontStyle fs = FontStyle.Regular;

                if (!column.Hide)
                {
                    // The values are not flags, so each format is matched whole.
                    if (column.HeaderFormat == Document.TextFormat.LowerCase) { headerText = column.HeaderText.ToLower(); }
                    if (column.HeaderFormat == Document.TextFormat.UpperCase) { headerText = column.HeaderText.ToUpper(); }
                    if (column.HeaderFormat == Document.TextFormat.Capitalize) { headerText = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(column.HeaderText.ToLower()); }
                    if (column.HeaderFormat == Document.TextFormat.Italic) { fs = fs | FontStyle.Italic; }
                    if (column.HeaderFormat == Document.TextFormat.Bold) { fs = fs | FontStyle.Bold; }

                    if (column is Document.TableImageColumn)
                    {
                        control.AddImageColumn(column.ColumnName, headerText, column.PercentageWidth, column.Align, column.HeaderBackgroundColor, column.HeaderForeColor);
                    }
                    else if (column is Document.TableChartColumn)
                    {
                        j += 1;
                        control.AddImageColumn(column.ColumnName, headerText, column.PercentageWidth, column.Align, column.HeaderBackgroundColor, column.HeaderForeColor);
                    }
                    else if (column is Document.TableCheckBoxColumn)
                    {
                        if (column is Document.TableRadioButtonColumn)
                        {
                            control.AddRadioColumn(column.ColumnName, column.PercentageWidth, column.HeaderBackgroundColor, column.HeaderForeColor);
                        }
                        else
                        {
                            control.AddCheckColumn(column.ColumnName, column.PercentageWidth, column.HeaderBackgroundColor, column.HeaderForeColor);
                        }
                    }
                    else
                    {
                        control.AddTextColumn(column.ColumnName, headerText, column.HeaderUnit, column.PercentageWidth, column.Align, column.HeaderBackgroundColor, column.HeaderForeColor, column.IsSortable);
                    }

                    control.Columns[k].HeaderCell.Style.Font = new Font(control.Font.FontFamily, control.Font.Size, fs);
                    k++;
                }

            }

            // Rows grow to fit their cells only when every table column is a visible chart column;
            // with 3 columns, j must reach 3.
            if (j == table.Columns.Count)
            {
                control.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            }

            i = 0;
            k = 0;

            foreach (Document.TableRow row in table.Rows)
            {
                // Arrays sized to the grid's columns and filled in visible-column order through j.
                object[] objects = new object[control.Columns.Count];
                Color[] backgroundColors = new Color[control.Columns.Count];
                string[] tool_tips = new string[control.Columns.Count];

                // Maps each table row to its grid row, or -1 if hidden: for rows hidden as false,
                // true, false it holds 0, -1, 1.
                rows[i] = row.Hide ? -1 : k;

                i++;

                if (!row.Hide)
                {
                    k++;
                    j = 0;

                    for (int p = 0; p < table.Columns.Count; p++)
                    {
                        if (!table.Columns[p].Hide)
                        {
                            Document.TableCell cell = row[p].Cell;
                            // Transparent cell backgrounds are shown as white.
                            backgroundColors[j] = cell.BackgroundColor != Color.Transparent ? cell.BackgroundColor : Color.White;
                            tool_tips[j] = cell.ToolTip;

                            if (cell is Document.TableImageCell)
                            {
                                objects[j] = ((Document.TableImageCell)cell).Image().Value;
                            }
                            else if (cell is Document.TableChartCell)
                            {
                                // ParseChart runs here only to refresh the chart's AlternateImage,
                                // which becomes the cell's value; the control it returns is
                                // discarded. A cell with no chart leaves null in that column.
                                if (((Document.TableChartCell)cell).Chart() != null)
                                {
                                    ParseChart(((Document.TableChartCell)cell).Chart());
                                    objects[j] = ((Document.TableChartCell)cell).Chart().AlternateImage;
                                }
                            }
                            else if (cell is Document.TableCheckBoxCell)
                            {
                                // Radio cells pass their first two values, plain check cells only
                                // the first.
                                if (cell is Document.TableRadioButtonCell)
                                {
                                    objects[j] = new object[] { cell.Get()[0], cell.Get()[1] };
                                }
                                else
                                {
                                    objects[j] = new object[] { cell.Get()[0] };
                                }
                            }
                            else
                            {
                                // Text parts are joined, with NewLine parts becoming
                                // Environment.NewLine, and every "<!>" marker is then removed from
                                // the result.
                                string text = string.Empty;

                                foreach (var o in cell.Get())
                                {
                                    if(o is Document.NewLine)
                                    {
                                        text += Environment.NewLine;
                                        continue;
                                    }

                                    // Non-NewLine parts must be strings; the case format is
                                    // matched whole.
                                    if (cell.Format == Document.TextFormat.LowerCase) { text += ((string)o).ToLower(); }
                                    else if (cell.Format == Document.TextFormat.UpperCase) { text += ((string)o).ToUpper(); }
                                    else if (cell.Format == Document.TextFormat.Capitalize) { text += CultureInfo.CurrentCulture.TextInfo.ToTitleCase(((string)o).ToLower()); }
                                    else { text += (string)o; }
                                }

                                objects[j] = text.Replace("<!>", "");
                            }

                            j++;
                        }
                    }

                    control.AddRow(objects, backgroundColors, tool_tips);
                }
            }

            foreach (Document.TableRow row in table.Rows)
            {
                // Grid row for this table row, looked up in the map built by the first pass.
                int index2 = rows[table.Rows.IndexOf(row)];
                
                if (!row.Hide)
                {
                    j = 0;

                    for (int p = 0; p < table.Columns.Count; p++)
                    {
                        Document.TableCell cell = row[p].Cell;

                        if (!table.Columns[p].Hide)
                        {
                            // Only the Bold and Italic cell formats change the font; case formats
                            // were already applied to the text in the first pass.
                            if (cell is Document.TableTextCell)
                            {
                                FontStyle fs = FontStyle.Regular;
                                if (cell.Format == Document.TextFormat.Italic) { fs |= FontStyle.Italic; }
                                if (cell.Format == Document.TextFormat.Bold) { fs |= FontStyle.Bold; }
                                control.Rows[index2].Cells[j].Style.Font = new Font(control.Font.FontFamily, control.Font.Size, fs);
                            }

                            // Spans are copied onto the extended grid cells, and alignment is set
                            // per cell only where it differs from the column's.
                            if (control.Rows[index2].Cells[j] is DataGridViewTextBoxCellEx)
                            {
                                ((DataGridViewTextBoxCellEx)control.Rows[index2].Cells[j]).RowSpan = row[p].RowSpan;
                                ((DataGridViewTextBoxCellEx)control.Rows[index2].Cells[j]).ColumnSpan = row[p].ColSpan;

                                if (row[p].Align != table.Columns[p].Align)
                                {
                                    control.CellAlign(row[p].Align, j, index2);
                                }
                            }

                            if (control.Rows[index2].Cells[j] is DataGridViewImageCellEx)
                            {
                                ((DataGridViewImageCellEx)control.Rows[index2].Cells[j]).RowSpan = row[p].RowSpan;
                                ((DataGridViewImageCellEx)control.Rows[index2].Cells[j]).ColumnSpan = row[p].ColSpan;

                                if (row[p].Align != table.Columns[p].Align)
                                {
                                    control.CellAlign(row[p].Align, j, index2);
                                }
                            }

                            j++;
                        }
                    }
                }
            }

            // Layout resumes once, after all columns, rows and styles are in place.
            control.ResumeLayout();

            return control;
        }

        /// <summary>
        /// Draws the box border from the Tag set in ParseBox. The rectangle is inset by half the
        /// pen width because the pen is centred on the line: with width 4 and a 200 by 100 client
        /// area it is drawn at (2, 2) with size 196 by 96, keeping the whole stroke inside. Any
        /// exception, such as a Tag of another shape, skips the border.
        /// </summary>
        private void Panel_Paint(object sender, PaintEventArgs e)
        {
            Control panel = (Control)sender;
            int w = 0;

            try
            {
                object[] tag = (object[])panel.Tag;
                w = (int)tag[0];

                using (Pen pen = new Pen((Color)tag[1], w))
                {
                    e.Graphics.DrawRectangle(pen, new Rectangle(w / 2, w / 2, panel.ClientSize.Width - w, panel.ClientSize.Height - w));
                }
            }
            catch { }
        }

        /// <summary>
        /// Resizes a control against its parent's width whenever its visibility changes. Errors are
        /// ignored, so a failed resize never interrupts showing the control.
        /// </summary>
        private void Control_VisibleChanged(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            try
            {
                Control_UpdateSize(control, 0);
            }
            catch { }

        }

        /// <summary>
        /// A parentWidth of 0 means the control's own parent width. Nothing happens while the
        /// control has no parent or is hidden.
        /// </summary>
        private void Control_UpdateSize(Control control, int parentWidth)
        {
            if(control == null)
            {
                return;
            }

            if (parentWidth == 0 && control.Parent != null)
            {
                parentWidth = control.Parent.Width;
            }

            if (control.Parent != null & control.Visible)
            {
                if (control is BasicChart)
                {
                    BasicChart chart = (BasicChart)control;

                    // With a parent width of 800 and Tag {50, 60}, the chart becomes 400 wide and
                    // 240 high.
                    if(chart.Tag is int[])
                    {
                        int[] size = (int[])chart.Tag;

                        chart.Width = (int)(parentWidth * (size[0] / 100f));
                        chart.Height = (int)(chart.Width * (size[1] / 100f));
                    }

                    // A chart with no left margin is centred: (800 - 400) / 2 places it at 200.
                    if (chart.Margin.Left == 0)
                    {
                        chart.Left = (parentWidth - chart.Width) / 2;
                    }
                }
                else  if (control is FlowLayoutPanel)
                {
                    // Boxes are fixed to the available width but may grow in height from 20 up to
                    // 900 pixels as their content needs.
                    control.MinimumSize = new System.Drawing.Size(parentWidth - control.Margin.Left - control.Margin.Right - SPACE_RIGHT, 20);
                    control.MaximumSize = new System.Drawing.Size(parentWidth - control.Margin.Left - control.Margin.Right - SPACE_RIGHT, 900);
                }
                else
                {
                    // Other controls take the parent width less their margins and SPACE_RIGHT: 800
                    // with margins of 10 and 10 gives 746.
                    control.Width = parentWidth - control.Margin.Left - control.Margin.Right - SPACE_RIGHT;
                }
            }
        }

    }
}
