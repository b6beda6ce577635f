/*
 * Converts a PageDocument.Document into an .xlsx workbook through EPPlus and writes it to a stream
 * or a file. ConvertToExcel walks the document's controls in order and sends each one to a Parse
 * method. Each Section starts a new worksheet. All Parse methods share one write cursor (rowIndex,
 * columnIndex), the current worksheet and usableColumns, and each moves rowIndex past what it
 * wrote. When no worksheet exists yet, most handlers first create a "Section N" sheet through
 * ParseSection. The nested HtmlToExcel class turns HTML fragments into one cell per paragraph,
 * ExcelHelper converts between pixels, column widths, row heights and drawing units, and IsNumeric
 * decides whether table text becomes a formatted number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PageDocument;
using zentaVio;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Drawing.Chart;
using OfficeOpenXml.Style;

using HtmlAgilityPack;

namespace PageDocument.Renderers
{
	/// <summary>
	/// Renders the PageDocument object to an Excel (.xlsx) file.
	/// </summary>
	public class ExcelRenderer
	{
		/// <summary>
		/// Package that every handler writes into. It is created anew over the target stream on
		/// each Render call, so one instance should not render two documents at the same time.
		/// </summary>
		private ExcelPackage renderer;
		/// <summary>
		/// Sheet currently being written. It stays null until a Section or an auto-created section
		/// adds one, and handlers test it to decide whether to call ParseSection first.
		/// </summary>
		private ExcelWorksheet worksheet;
		/// <summary>
		/// One-based column of the next write. ParseSection resets it to 2, leaving column 1 as a
		/// narrow margin.
		/// </summary>
		private int columnIndex;
		/// <summary>
		/// One-based row of the next write. Every handler leaves it on the first free row below its
		/// output.
		/// </summary>
		private int rowIndex;
		/// <summary>
		/// Only Size (11) is read, as the base that FontSize multipliers in paragraphs, text and
		/// captions scale.
		/// </summary>
		private Font cellFont = new Font("Calibri", 11);
		/// <summary>
		/// Number of extra cells that merged text ranges span to the right of columnIndex, and the
		/// budget that table column widths are shared from. It is reset to 16 for each Section and
		/// raised for wider tables.
		/// </summary>
		private int usableColumns;

		public string Author { get; set; }
		public string Comments { get; set; }
		public string Company { get; set; }
		public string Title { get; set; }
		public string Keywords { get; set; }
		/// <summary>
		/// Key passed to the logo image lookup when the first sheet is stamped. It defaults to
		/// "company".
		/// </summary>
		public string CompanyLogo { get; set; }
		/// <summary>
		/// Lines written beside the first sheet's logo, separated by '|'. When it is null or empty,
		/// no header lines are written.
		/// </summary>
		public string Header { get; set; }

		/// <summary>
		/// Initializes a new file converter.
		/// </summary>
		public ExcelRenderer()
		{
			this.renderer	= null;
			this.worksheet	= null;
			this.columnIndex = 0;
			this.rowIndex	= 0;
			this.usableColumns = 16;
			this.Author		= null;
			this.Comments	= null;
			this.Keywords	= null;
			this.Company	= null;
			this.CompanyLogo= "company";
			this.Title		= null;
		}

		/// <summary>
		/// Renders a document.
		/// </summary>
		/// <param name="document">Document to render.</param>
		/// <param name="stream">Target stream.</param>
		/// <returns>True if successful, otherwise False.</returns>
		public bool Render(PageDocument.Document document, Stream stream)
		{
			bool b				= false;

			try
			{
				// The package is opened over the same stream that SaveAs later writes into. Any
				// exception from conversion or saving is caught, and the method returns false
				// without rethrowing.
				this.renderer	= new ExcelPackage(stream);
				this.ConvertToExcel(document);
				this.renderer.SaveAs(stream);
				b				= true;
			}
			catch (Exception)
			{
				b				= false;
			}
			return b;
		}

		public bool Render(PageDocument.Document document, String filePath)
		{
			bool b				= false;
			try
			{
				// FileMode.Create makes a new file or truncates an existing one. The inner Render
				// catches its own exceptions, so Close is still reached when conversion fails.
				Stream stream	= new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
				b				= this.Render(document, stream);
				stream.Close();
			}
			catch(Exception)
			{
				b				= false;
			}
			return b;
		}

		/// <summary>
		/// Note: An excel paragraph, differently from it's PDF/ RFT relative, may only contain a SINGLE custom style format.
		/// If there is a mix of normal and bold text, either everything will be written in bold or nothing will be.
		/// The same applies for blocks of text written using different font sizes/ colors.
		/// </summary>
		private void ConvertToExcel(PageDocument.Document document)
		{
            // A document without controls returns here, before any workbook property or worksheet
            // is set.
            if (document.Controls.Count == 0) { return; }
            // String concatenation treats null as empty, so with Company null and Author "Ann" the
            // author becomes " - Ann".
            this.renderer.Workbook.Properties.Author = this.Company + " - " + this.Author;
            this.renderer.Workbook.Properties.Comments = this.Comments;
            this.renderer.Workbook.Properties.Company = this.Company;
            this.renderer.Workbook.Properties.Created = DateTime.Now;
            this.renderer.Workbook.Properties.Title = this.Title;
            this.renderer.Workbook.Properties.Keywords = this.Keywords;
			
            // The type tests below are separate ifs, not else-ifs, so a control that matches
            // several types runs every matching handler in the order written.
            foreach (Object c in document.Controls)
			{
				// Elements flagged ShowOnScreenOnly are skipped. Objects that are not baseElement
				// are always processed.
				if (!(c is PageDocument.Document.baseElement) || !((PageDocument.Document.baseElement)c).ShowOnScreenOnly)
				{
					if (c is PageDocument.Document.Box)
					{
						this.ParseBox((PageDocument.Document.Box)c);
					}
					if (c is PageDocument.Document.Chart)
					{
						this.ParseChart((PageDocument.Document.Chart)c);
					}
					if (c is PageDocument.Document.FormattedText)
					{
						this.ParseFormattedText((PageDocument.Document.FormattedText)c);
					}
					if (c is PageDocument.Document.HtmlText)
					{
						this.ParseHTML((PageDocument.Document.HtmlText)c);
					}
					if (c is PageDocument.Document.Image)
					{
						this.ParseImage((PageDocument.Document.Image)c);
					}
					if (c is PageDocument.Document.NewLine)
					{
						this.ParseNewLine();
					}
					if (c is PageDocument.Document.PageBreak)
					{
						this.ParsePageBreak();
					}
					if (c is PageDocument.Document.Paragraph)
					{
						this.ParseParagraph((PageDocument.Document.Paragraph)c);
					}
					if (c is PageDocument.Document.Section)
					{
						//Setting the usable columns for the new "Section of an excel worksheet"
						this.usableColumns			= 16;//Default
						// Scans forward from this section to the next Section and widens
						// usableColumns to the largest table column count found. For example,
						// tables of 12 and 20 columns give 20, while tables of 12 and 14 keep 16.
						// IndexOf returns the first occurrence of this object.
						for (int i					= document.Controls.IndexOf(c) + 1; i < document.Controls.Count; i++)
						{
							if (document.Controls[i] is PageDocument.Document.Section) { break; }
							if (document.Controls[i] is PageDocument.Document.Table)
							{
								this.usableColumns	= Math.Max(((PageDocument.Document.Table)document.Controls[i]).Columns.Count, this.usableColumns);
							}
						}
						//Parsing
						this.ParseSection((PageDocument.Document.Section)c);
						//End of first page, stamping euroventfootnote and disclaimerfootnote.
						if (this.renderer.Workbook.Worksheets.Count == 1)
						{
							// The logo is drawn at half its stored width and height.
							Document.Image logo = new PageDocument.Document.Image(Generic.GetImage(Generic.ImageSource.Logos, CompanyLogo));
							logo.Width		= logo.Width / 2;
							logo.Height		= logo.Height / 2;
							// Header lines start two rows below the cursor as it was before the
							// logo. ParseImage then moves both rowIndex and columnIndex past the
							// picture.
							int dirNameRowIndex = this.rowIndex+2;
							this.ParseImage(logo);
							if(!string.IsNullOrEmpty(Header))
							{
								// Header lines go four columns to the right of where the logo left
								// columnIndex, one '|' part per row. For example, from row 2 three
								// parts land in rows 4, 5 and 6.
								this.columnIndex = this.columnIndex + 4;
								var names					= Header.Split('|');
								for (int i = 0; i < names.Length; i++)
								{
									this.worksheet.Cells[dirNameRowIndex++, this.columnIndex].Value	= names[i];
								}
								// The cursor moves below the header lines only when they end lower
								// than the logo. In the example above, rowIndex becomes 7 if the
								// logo ended above row 7.
								if (dirNameRowIndex > this.rowIndex){this.rowIndex					= dirNameRowIndex;}
							}
							// Back to the standard left column for the footnotes that follow.
							this.columnIndex							= 2;
							// Optimal style of excel header for documents.
							this.ParseNewLine();
							this.ParseNewLine();
							if (!string.IsNullOrEmpty(document.PrintEuroventFootNote))
							{
								// The footnote text is split on '#', and a fixed web address is
								// placed between the first two parts. Text without '#' makes
								// footnote[1] throw, and text after a second '#' is dropped.
								var footnote				= document.PrintEuroventFootNote.Split('#');
								this.worksheet.Cells[this.rowIndex, this.columnIndex].Value	= footnote[0] + "https://www.eurovent-certification.com" + footnote[1];
								this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
								this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.WrapText	= true;
								// The pre-increment makes the merged range two rows tall and
								// leaves rowIndex on its second row, so the ParseNewLine that
								// follows moves below the merge. The range covers usableColumns +
								// 1 columns.
								this.worksheet.Cells[this.rowIndex, this.columnIndex, ++this.rowIndex, this.columnIndex + this.usableColumns].Merge = true;
								this.ParseNewLine();
							}
							if (!string.IsNullOrEmpty(document.PrintEuroventFootNote))
							{
								// The disclaimer uses the same two-row merged, wrapped and
								// left-aligned layout as the footnote above.
								this.worksheet.Cells[this.rowIndex, this.columnIndex].Value	= document.PrintDisclaimerFootNote;
								this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
								this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.WrapText	= true;
								this.worksheet.Cells[this.rowIndex, this.columnIndex, ++this.rowIndex, this.columnIndex + this.usableColumns].Merge = true;
								this.ParseNewLine();
							}
							this.ParseNewLine();
						}
					}
					if (c is PageDocument.Document.Table)
					{
						this.ParseTable((PageDocument.Document.Table)c);
					}
				}
			}
		}

		/// <summary>
		/// An Excel "box" is defined to be a VERY un-collapsable yellow Shape. Note that when a Shape is put on an Excel sheet, its position will be anchored
		/// and other elements in the file will overlap it. To prevent overlapping and permit for a shape that can resize to perfectly fit its content,
		/// print boxes (which are normally feeded with plenty structured and relevant data) will be the last part of each datasheet page.
		/// </summary>
		private void ParseBox(PageDocument.Document.Box box)
		{
            // An empty box, like a missing worksheet, starts a new "Section N" sheet, where N is
            // the current sheet count plus one. The shape is still drawn on that sheet.
            if (box.Value.Count == 0 || this.worksheet == null) { this.ParseSection(new PageDocument.Document.Section("Section " + (this.renderer.Workbook.Worksheets.Count + 1).ToString())); }
			// The drawing count makes each shape name unique within the sheet.
			ExcelShape shape						= this.worksheet.Drawings.AddShape("txtShape" + this.worksheet.Drawings.Count.ToString(), eShapeStyle.Rect);
			shape.Border.LineCap					= eLineCap.Round;
			shape.Border.LineStyle					= eLineStyle.Solid;
			shape.Border.Width						= box.BorderWidth;
			shape.Border.Fill.Color					= box.BorderColor;
			shape.Border.Fill.Style					= eFillStyle.SolidFill;
			shape.Fill.Style						= eFillStyle.SolidFill;
			shape.Fill.Color						= box.BackgroundColor;
			shape.TextAlignment						= eTextAlignment.Justified;
			shape.TextAnchoring						= eTextAnchoringType.Center;
			shape.TextAnchoringControl				= false;
			shape.TextVertical						= eTextVerticalType.Horizontal;

			foreach(Object o in box.Value)
			{
				if(o is PageDocument.Document.FormattedText)
				{
					PageDocument.Document.FormattedText res	= (PageDocument.Document.FormattedText)o;
                    string Value;
                    // Capitalize lowercases the whole text first, so ToTitleCase also turns "ABC
                    // DEF" into "Abc Def".
                    if (res.Format== PageDocument.Document.TextFormat.Capitalize) { Value = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(res.Text.ToLower()); }
                    else if (res.Format== PageDocument.Document.TextFormat.LowerCase) { Value = res.Text.ToLower(); }
                    else if (res.Format== PageDocument.Document.TextFormat.UpperCase) { Value = res.Text.ToUpper(); }
                    else { Value = res.Text; }
                    shape.RichText.Add(Value);
				}
				else if (o is PageDocument.Document.NewLine)
				{
					shape.RichText.Add(System.Environment.NewLine);
				}
				else
				{
					// Any other entry is cast to String. A value of another type throws
					// InvalidCastException, which Render reports as false.
					shape.RichText.Add((String)o);
				}
				// With GapBetweenValues set, a blank line is added after each value except NewLine
				// entries and the last value. The object comparison is by reference, so an earlier
				// entry that is the same object as the last one also gets no gap.
				if(box.GapBetweenValues && !(o is PageDocument.Document.NewLine) && o != box.Value[box.Value.Count-1])
				{
					shape.RichText.Add(System.Environment.NewLine);
					shape.RichText.Add(System.Environment.NewLine);
				}
			}
			// The text is drawn in ForeColor, set on each run; the shape's own style gives white text.
			foreach (ExcelParagraph run in shape.RichText) { run.Color = box.ForeColor; }
			// SetPosition takes zero-based row and column indexes, hence the minus one. The
			// offsets inset the shape by 7 pixels from the cell's corner.
			shape.SetPosition(this.rowIndex-1, 7, this.columnIndex-1, 7);
			// Width is 16 times the current column's width in pixels. Height is the current row's
			// height in pixels times (value count + 4). For example, a 20-pixel row and 3 values
			// give 140 pixels.
			shape.SetSize(ExcelHelper.ColumnWidth2Pixel(this.worksheet, this.worksheet.Column(this.columnIndex).Width)*16, ExcelHelper.RowHeight2Pixel(this.worksheet.Row(this.rowIndex).Height) * (box.Value.Count+4));
			// This simplifies to shape.To.Row + 3. The cursor jumps three rows past the row index
			// where the shape ends, so later output does not start under the anchored shape.
			this.rowIndex							= this.rowIndex + (shape.To.Row - rowIndex) + 3;
		}

		private void ParseChart(PageDocument.Document.Chart chart)
		{
			// A chart without series returns before any sheet is created.
			if (chart.Series.Count == 0) { return; }
            if (this.worksheet == null) { this.ParseSection(new PageDocument.Document.Section("Section " + (this.renderer.Workbook.Worksheets.Count + 1).ToString())); }
			eChartType type	= eChartType.XYScatterLines;
			// Only the first series' type chooses the chart type for every series. Spline becomes
			// a smoothed scatter, Bar becomes stacked columns, and everything else becomes a
			// scatter with lines.
			switch (chart.Series[0].ChartType)
			{
				case PageDocument.Charting.SeriesChartType.Spline:
					type	= eChartType.XYScatterSmooth;
					break;
				case PageDocument.Charting.SeriesChartType.Bar:
					type	= eChartType.ColumnStacked;
					break;
				case PageDocument.Charting.SeriesChartType.Point:
				default:
					type	= eChartType.XYScatterLines;
					break;
			}
			//Parsing the chart object
			ExcelChart eChart			= this.worksheet.Drawings.AddChart(chart.Name, type);
			eChart.Title.Text			= chart.Title;
			eChart.EditAs				= eEditAs.OneCell;
			eChart.Axis[0].Crosses		= eCrosses.Min;
			eChart.Axis[1].Crosses		= eCrosses.Min;
			// The chart is anchored at the cursor and sized 600 by 400 pixels. It moves with its
			// top-left cell only.
			eChart.SetPosition(this.rowIndex - 1, 0, this.columnIndex - 1, 0);
			eChart.SetSize(600, 400);
			int addRowIndex				= 0;
			bool ShowLegend				= false;
			for (int s = 0; s < chart.Series.Count; s++)
			{
				// The y values must be boxed doubles for Cast<double>. The y array is indexed by
				// the x count, so a y list shorter than the x list throws.
				object[] xValues		= chart.Series[s].xValue.Cast<object>().ToArray();
				double[] yValues		= chart.Series[s].yValue.Cast<double>().ToArray();
				for (int i = 0; i < xValues.Length; i++)
				{
                    // Source data goes 100 columns right of the cursor, with x in one row and y in
                    // the row below, and two rows per series. For example, from row 5 and column
                    // 2, series 0 fills rows 5 and 6 and series 1 fills rows 7 and 8, both from
                    // column 102 onward.
                    this.worksheet.Cells[this.rowIndex + addRowIndex, this.columnIndex + 100 + i].Value		= xValues[i];
                    this.worksheet.Cells[this.rowIndex + addRowIndex + 1, this.columnIndex + 100 + i].Value	= yValues[i];
				}
				// Series.Add takes the y range first and the x range second.
				eChart.Series.Add(ExcelRange.GetAddress(this.rowIndex + addRowIndex + 1, this.columnIndex + 100, this.rowIndex + addRowIndex + 1, this.columnIndex + 100 + xValues.Length - 1),
										ExcelRange.GetAddress(this.rowIndex + addRowIndex, this.columnIndex + 100, this.rowIndex + addRowIndex, this.columnIndex + 100 + xValues.Length - 1));
				// The legend is kept if at least one series has a legend text.
				ShowLegend			|= !string.IsNullOrEmpty(chart.Series[s].Legend);
				// White font hides the source numbers on the sheet. The range runs from the
				// chart's first data row, so it recolours earlier series again as well.
				this.worksheet.Cells[this.rowIndex, this.columnIndex + 100, this.rowIndex + addRowIndex + 1, this.columnIndex + 100 + xValues.Length - 1].Style.Font.Color.SetColor(Color.White);
				eChart.Series[s].Header						= chart.Series[s].Legend;
				eChart.Series[s].Border.LineStyle			= eLineStyle.Solid;
				eChart.Series[s].Border.Fill.Color			= chart.Series[s].Color;
				// Marker settings exist only on scatter series. Column charts skip the cast.
				if (type == eChartType.XYScatterLines || type == eChartType.XYScatterSmooth)
				{
					((ExcelScatterChartSerie)eChart.Series[s]).MarkerColor		= chart.Series[s].Color;
					((ExcelScatterChartSerie)eChart.Series[s]).MarkerLineColor	= chart.Series[s].Color;
					((ExcelScatterChartSerie)eChart.Series[s]).MarkerSize		= chart.Series[s].MarkerSize;
					((ExcelScatterChartSerie)eChart.Series[s]).Marker			= ExcelHelper.ConvertMarkerStyle(chart.Series[s].MarkerStyle);
				}
				addRowIndex					+= 2;
			}
			if (!ShowLegend){ eChart.Legend.Remove(); }
			// The cursor moves down by the number of rows the chart's anchor spans.
			this.rowIndex					+= (eChart.To.Row -eChart.From.Row + 1);
		}

		private void ParseFormattedText(PageDocument.Document.FormattedText formattedText)
		{
            // Empty text also starts a new sheet, and then writes an empty value there.
            if (string.IsNullOrEmpty(formattedText.Text) || this.worksheet == null) { this.ParseSection(new PageDocument.Document.Section("Section " + (this.renderer.Workbook.Worksheets.Count + 1).ToString())); }
			// Normal and NoWrap text is written as a plain value, with no merge, wrap or font
			// change.
			if (formattedText.Format == PageDocument.Document.TextFormat.Normal || formattedText.Format == PageDocument.Document.TextFormat.NoWrap)
			{
				this.worksheet.Cells[this.rowIndex, this.columnIndex].Value		= formattedText.Text;
			}
			else
			{
                string Value;
                if (formattedText.Format== PageDocument.Document.TextFormat.Capitalize) { Value = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(formattedText.Text.ToLower()); }
                else if (formattedText.Format== PageDocument.Document.TextFormat.LowerCase) { Value = formattedText.Text.ToLower(); }
                else if (formattedText.Format== PageDocument.Document.TextFormat.UpperCase) { Value = formattedText.Text.ToUpper(); }
                else { Value = formattedText.Text; }
                this.worksheet.Cells[this.rowIndex, this.columnIndex].Value		= Value;
                this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.WrapText	= true;
				// The merged range spans usableColumns + 1 columns, so wrapped text flows over the
				// section's width.
				this.worksheet.Cells[this.rowIndex, this.columnIndex, this.rowIndex, this.columnIndex + this.usableColumns].Merge = true;
				this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Bold	= formattedText.Format == PageDocument.Document.TextFormat.Bold;
				this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Italic = formattedText.Format == PageDocument.Document.TextFormat.Italic;
				// FontSize is a multiplier on 11. For example, 1.5 gives 16.5 points.
				this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Size	= this.cellFont.Size * formattedText.FontSize;
				this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Color.SetColor(formattedText.FontColor);
			}
			this.rowIndex++;
		}

		private void ParseHTML(PageDocument.Document.HtmlText code)
		{
			// Empty HTML returns before any sheet is created.
			if (string.IsNullOrEmpty(code.Text)) { return; }
            if (this.worksheet == null) { this.ParseSection(new PageDocument.Document.Section("Section " + (this.renderer.Workbook.Worksheets.Count + 1).ToString())); }
			// The converter writes from row 2, column 2 of the sheet on its own cursor. It neither
			// reads nor moves this renderer's rowIndex.
			var renderer				= new HtmlToExcel(this.worksheet);
			renderer.RemoveComments		= true;
			renderer.DefaultFontSize	= this.cellFont.Size;
			renderer.ConvertHtml(code.Text);
		}

		private void ParseImage(PageDocument.Document.Image image)
		{
            ExcelPicture pic = null;
			// An image without data adds nothing and creates no sheet.
			if (image.Value != null)
			{
                if (this.worksheet == null) { this.ParseSection(new PageDocument.Document.Section("Section " + (this.renderer.Workbook.Worksheets.Count + 1).ToString())); }
                pic						= this.worksheet.Drawings.AddPicture("pic" + this.rowIndex.ToString() + this.columnIndex.ToString(), image.Value);
				// From.Column and From.Row are zero-based. The column is converted with minus one,
				// while the one-based rowIndex is used unchanged, so the picture's top sits in the
				// row below the cursor.
				pic.From.Column			= this.columnIndex-1;
				pic.From.Row			= this.rowIndex;
				// Both offsets are 2 pixels, converted to drawing units (19050).
				pic.From.ColumnOff		= ExcelHelper.Pixel2MTU(2);
				pic.From.RowOff			= ExcelHelper.Pixel2MTU(2);
                pic.SetSize(image.Width, image.Height);
				pic.EditAs				= eEditAs.OneCell;
				// After the picture, columnIndex moves by the number of columns it spans and
				// rowIndex moves below its last row. Callers that need the column back must
				// restore it themselves.
				this.columnIndex		+= (pic.To.Column -pic.From.Column);
				this.rowIndex			+= (pic.To.Row - pic.From.Row + 1);
			}
		}

		/// <summary>
		/// An empty row serves as vertical spacing.
		/// </summary>
		private void ParseNewLine()
		{
			this.rowIndex++;
		}

		/// <summary>
		/// Page breaks add nothing to the sheet.
		/// </summary>
		private void ParsePageBreak()
		{
		}

		private void ParseParagraph(PageDocument.Document.Paragraph paragraph)
		{
            // An empty paragraph also starts a new sheet, then only adds its margin and trailing
            // rows there.
            if (paragraph.Value.Count == 0 || this.worksheet == null) { this.ParseSection(new PageDocument.Document.Section("Section " + (this.renderer.Workbook.Worksheets.Count + 1).ToString())); }
			// Any top margin or padding, whatever its size, becomes exactly one blank row.
			if (paragraph.Margin.Top + paragraph.Padding.Top > 0) { this.rowIndex++; }
			foreach (Object obj in paragraph.Value)
			{
				// The merged, wrapped and aligned range is prepared on the current row for every
				// entry, including images and new lines that write no text into it.
				ExcelRange cell						= this.worksheet.Cells[this.rowIndex, this.columnIndex, this.rowIndex, this.columnIndex  + this.usableColumns];
				cell.Merge							= true;
				cell.Style.WrapText					= true;
				// Excel indent is all or nothing here. Any left margin or padding gives indent 1.
				cell.Style.Indent					= paragraph.Margin.Left + paragraph.Padding.Left > 0 ? 1 : 0;
				switch (paragraph.Align)
				{
					case StringAlignment.Far:
						cell.Style.HorizontalAlignment	= ExcelHorizontalAlignment.Right;
						break;
					case StringAlignment.Center:
						cell.Style.HorizontalAlignment	= ExcelHorizontalAlignment.Center;
						break;
					case StringAlignment.Near:
					default:
						cell.Style.HorizontalAlignment	= ExcelHorizontalAlignment.Left;
						break;
				}
				if (obj is PageDocument.Document.Image)
				{
					int wi						= this.columnIndex;
					// Images are pushed about a third of the way across. With 16 usable columns,
					// the image starts 4 columns right of the cursor. The column is restored
					// afterwards, while the rows ParseImage added remain.
					this.columnIndex			+= (this.usableColumns / 3) - 1;
					this.ParseImage((PageDocument.Document.Image)obj);
					this.columnIndex			= wi;
				}
				else if (obj is PageDocument.Document.Chart)
				{
				}
                else if (obj is PageDocument.Document.NewLine)
                {
                    this.ParseNewLine();
                }
				else
				{
                    string Value;
                    // Entries that are not Image, Chart or NewLine are cast to string, so another
                    // type throws.
                    if (paragraph.Format== PageDocument.Document.TextFormat.Capitalize) { Value = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(((string)obj).ToLower()); }
                    else if (paragraph.Format== PageDocument.Document.TextFormat.LowerCase) { Value = ((string)obj).ToLower(); }
                    else if (paragraph.Format== PageDocument.Document.TextFormat.UpperCase) { Value = ((string)obj).ToUpper(); }
                    else { Value = (string)obj; }

					cell.Value						= Value;
					cell.Style.Font.Bold			= paragraph.Format == PageDocument.Document.TextFormat.Bold;
					cell.Style.Font.Italic			= paragraph.Format == PageDocument.Document.TextFormat.Italic;
					cell.Style.Font.Size			= this.cellFont.Size * paragraph.FontSize;
					cell.Style.Font.Color.SetColor(paragraph.FontColor);
					// Each text entry takes its own row. A paragraph mixing styles therefore gets
					// one style for all its rows, as noted above the class method.
					this.rowIndex++;
				}
			}
			if (paragraph.Margin.Bottom + paragraph.Padding.Bottom > 0) { this.rowIndex++; }
			// One blank row always follows a paragraph, with a second one when there is a bottom
			// margin or padding.
			this.rowIndex++;
		}

		private void ParseSection(PageDocument.Document.Section section)
		{
			// Every new sheet starts its cursor at row 2, column 2.
			this.rowIndex					= 2;
			this.columnIndex				= 2;
			// The section text names the sheet, so it must satisfy Excel's sheet-name rules.
			this.worksheet					= this.renderer.Workbook.Worksheets.Add(section.Text);
			this.worksheet.Name				= section.Text;
			this.worksheet.View.ShowGridLines = false;
			// Column 1 is kept narrow as a left margin.
			this.worksheet.Column(1).Width	= 3;
		}

		private void ParseTable(PageDocument.Document.Table table)
		{
			// Start row of the table on the sheet. The selected-row test below measures row
			// offsets from here.
			int iStartSelection			= this.rowIndex;
			int rowIndexSelection		= -1;
			int[] rowSpanControl		= new int[table.Columns.Count];
			int[] colWidths				= new int[table.Columns.Count];
			int colSpanControl			= 0;
            // A table with a caption and no rows writes only the caption, bold and merged across
            // usableColumns cells, then returns. This path does not create a sheet.
            if (!string.IsNullOrEmpty(table.Caption) && table.Rows.Count == 0)
            {
					this.worksheet.Cells[this.rowIndex, this.columnIndex, this.rowIndex, this.columnIndex + this.usableColumns - 1].Merge	= true;
					this.worksheet.Cells[this.rowIndex, this.columnIndex].Value		= table.Caption;
					this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.WrapText	= false;
					this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Bold	= true;
					this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Size	= this.cellFont.Size * table.CaptionFontSize;
					this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
					this.worksheet.Row(this.rowIndex).Height							= this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Size + 14;
					this.rowIndex++;
					rowIndexSelection++;
                return;
            }
            // A table with no rows and no caption starts a new "Section N" sheet and continues
            // with its header there.
            if (table.Rows.Count == 0 || this.worksheet == null) { this.ParseSection(new PageDocument.Document.Section("Section " + (this.renderer.Workbook.Worksheets.Count + 1).ToString())); }
            // The selected row index counts from the first table row. It is moved up once for the
            // caption, once for the header row and once for its unit row, then compared with the
            // offset from the table's start row.
            rowIndexSelection = table.FixedSelectedRowIndex;
            
			int columns = 0;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				if(!table.Columns[i].Hide) {columns++;}
			}
			// The section's usableColumns only grows, so wide tables also widen later paragraphs
			// and text on the same sheet.
			if (this.usableColumns < columns) { this.usableColumns = columns; }
			if (table.FullRowSelect || table.RawTable)
			{
				// Raw and full-row-select tables give each column exactly one sheet cell.
				colWidths = Enumerable.Repeat(1, colWidths.Length).ToArray();
			}
            else
			{
				// Column 0 takes what remains after every other column's rounded share. For
				// example, with 16 usable columns made odd to 17 and columns 1 and 2 at 30% and
				// 40%, column 2 gets round(6.4) = 6, column 1 gets round(4.8) = 5, and column 0
				// gets 17 − 6 − 5 = 6.
				colWidths[0]	= this.usableColumns;
				if (this.usableColumns % 2 == 0){colWidths[0]++;}	//Ensuring it's odd to center the table.

                for (int i = colWidths.Length-1; i > 0; i--)
				{
					// Column 0's own PercentageWidth is never read. Hidden columns still subtract
					// their share. Math.Round rounds halves to even, so 2.5 becomes 2.
					colWidths[i]	= (int)Math.Round(this.usableColumns * table.Columns[i].PercentageWidth/100d, 0);
					colWidths[0]	-= colWidths[i];
				}
			}
			// If the other shares use up the whole width, column 0 is still given one cell.
			if (colWidths[0] < 1) { colWidths[0] = 1; }
			//Adding table caption
			if (!string.IsNullOrEmpty(table.Caption))
			{
				this.worksheet.Cells[this.rowIndex, this.columnIndex, this.rowIndex, this.columnIndex + this.usableColumns - 1].Merge	= true;
				this.worksheet.Cells[this.rowIndex, this.columnIndex].Value		= table.Caption;
				this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.WrapText	= false;
				this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Bold	= true;
				this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Size	= this.cellFont.Size * table.CaptionFontSize;
				this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
				this.worksheet.Row(this.rowIndex).Height							= this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Size + 14;
				this.rowIndex++;
				rowIndexSelection++;
			}
			//Adding table header
			if (table.ShowHeaderText)
			{
				// c1 and c2 track the first and last sheet column of the current table column.
				// Each visible column starts right after the previous one's c2. Hidden columns
				// take no cells.
				int c1						= this.columnIndex;
				int c2						= this.columnIndex - 1;
				bool UnitFound				= false;
				for (int c = 0; c < table.Columns.Count; c++)
				{
					PageDocument.Document.TableColumn Col	= table.Columns[c];
                    if (!Col.Hide)
					{
						c1					= c2 + 1;
						c2					= c1 + colWidths[c] - 1;

						ExcelRange cell						= this.worksheet.Cells[this.rowIndex, c1, this.rowIndex, c2];
						if (!table.RawTable)
						{
							cell.Merge							= true;
							cell.Style.Indent					= 1;	//Give some space at the left
						}
						cell.Style.Fill.PatternType			= ExcelFillStyle.Solid;
						// With alternate row shading, white headers become WhiteSmoke so they
						// stand out from white data rows.
						if(table.AlternateRows && Col.HeaderBackgroundColor == Color.White)
						{
							cell.Style.Fill.BackgroundColor.SetColor(Color.WhiteSmoke);
						}
						else
						{
							cell.Style.Fill.BackgroundColor.SetColor(Col.HeaderBackgroundColor);
						}
						cell.Style.Font.Color.SetColor(Col.HeaderForeColor);
                        cell.Style.Font.Bold				= Col.HeaderFormat == PageDocument.Document.TextFormat.Bold;
						cell.Style.Font.Italic				= Col.HeaderFormat == PageDocument.Document.TextFormat.Italic;
						cell.Style.WrapText					= !table.RawTable;
						cell.Style.HorizontalAlignment		= GetTableCellHorizontalAlignment(table.Columns[c].Align);
						cell.Style.VerticalAlignment		= GetTableCellVerticalAlignment(table.Columns[c].VerticalAlign);
						cell.Value							= Col.HeaderText;
						// The unit row is added only when a visible column has a unit text.
						UnitFound							|= !string.IsNullOrEmpty(Col.HeaderUnit);
					}
				}
				//Writing table measure unit
				if (UnitFound) 
				{
					// The unit row repeats the header styling, with each column's unit in place of
					// its title.
					this.rowIndex++;
					rowIndexSelection++;
					c1										= this.columnIndex;
					c2										= this.columnIndex - 1;
					for (int c = 0; c < table.Columns.Count; c++)
					{
						PageDocument.Document.TableColumn Col	= table.Columns[c];
						if (!Col.Hide)
						{
							c1					= c2 + 1;
							c2					= c1 + colWidths[c] - 1;
							ExcelRange cell						= this.worksheet.Cells[this.rowIndex, c1, this.rowIndex, c2];
							if (!table.RawTable)
							{
								cell.Merge							= true;
								cell.Style.Indent					= 1;	//Give some space at the left
							}
							cell.Style.Fill.PatternType			= ExcelFillStyle.Solid;
							if (table.AlternateRows && Col.HeaderBackgroundColor == Color.White)
							{
								cell.Style.Fill.BackgroundColor.SetColor(Color.WhiteSmoke);
							}
							else
							{
								cell.Style.Fill.BackgroundColor.SetColor(Col.HeaderBackgroundColor);
							}
							cell.Style.Font.Color.SetColor(Col.HeaderForeColor);
                            cell.Style.Font.Bold				= Col.HeaderFormat == PageDocument.Document.TextFormat.Bold;
							cell.Style.Font.Italic				= Col.HeaderFormat == PageDocument.Document.TextFormat.Italic;
							cell.Style.WrapText					= !table.RawTable;
							cell.Style.HorizontalAlignment		= GetTableCellHorizontalAlignment(table.Columns[c].Align);
							cell.Style.VerticalAlignment		= GetTableCellVerticalAlignment(table.Columns[c].VerticalAlign);
							cell.Value							= Col.HeaderUnit;
						}
					}
				}
				this.rowIndex++;
				// Each header or unit row also raises rowIndexSelection, keeping the selected-row
				// offset in step with the extra rows.
				rowIndexSelection++;
			}
			//Writing table cells
            Array.Clear(rowSpanControl, 0, rowSpanControl.Length);
			int addRowIndex						= 0;
			foreach(PageDocument.Document.TableRow row in table.Rows)
			{
				if(!row.Hide)
				{
					int c1							= this.columnIndex;
					int c2							= this.columnIndex - 1;
					// r2 is the last sheet row the current cell covers. It differs from rowIndex
					// only when a cell has a row span.
					int r2							= this.rowIndex;
					//define the height of the row
					for (int c = 0; c < table.Columns.Count; c++)
					{
						if (!table.Columns[c].Hide)
						{
							//If the cell is covered by a RowSpan, this cell is not to be written and the rowSpan tick is decremented
							if (rowSpanControl[c] > 0)
							{
								rowSpanControl[c]--;
								c2						+= colWidths[c];
							}
							//If the cell is covered by a ColSpan, this cell is not to be written and the colSpan tick is decremented
							else if (colSpanControl > 0)
							{
								colSpanControl--;
							}
							else
							{
								PageDocument.Document.TableCell cell	= row[c].Cell;
								c1						= c2 + 1;
								c2						= c1 + colWidths[c] - 1;
								r2						= this.rowIndex;
								//First let's determine the Cell extents on the excel spreadsheet
								//A cell with ColSpan > 1 will span on columns
								if (row[c].ColSpan > 1 & colSpanControl == 0)
								{
									// The spanning cell extends c2 by the widths of the columns it
									// covers. For example, with widths [6,5,6] from column 2, a
									// ColSpan of 2 in column 0 covers sheet columns 2 to 12, and
									// column 2 then takes columns 13 to 18.
									colSpanControl = row[c].ColSpan - 1;
									for (int cs = c; cs < (c + colSpanControl); cs++)
									{
										c2					+= colWidths[cs + 1];
									}
								}
								//A cell with a RowSpan > 1 will create a mirror (only for xls, not for xlsx) in the following row.
								if (row[c].RowSpan > 1)
								{
									rowSpanControl[c]		= row[c].RowSpan - 1;
									r2						+= rowSpanControl[c];
								}
								//Then, let's write on the ExcelWorksheet object the cell.
								ExcelRange eCell				= this.worksheet.Cells[this.rowIndex, c1, r2, c2];
								if (!table.RawTable)
								{
									eCell.Merge					= true;
									eCell.Style.Indent			= 1;	//Give some space at the left
								}
								eCell.Style.Fill.PatternType	= ExcelFillStyle.Solid;
								if(table.AlternateRows)
								{
									// Shading follows the sheet row: even rows are white and odd
									// rows are WhiteSmoke.
									eCell.Style.Fill.BackgroundColor.SetColor(this.rowIndex % 2 == 0 ? Color.White : Color.WhiteSmoke);
								}
								else
								{
									eCell.Style.Fill.BackgroundColor.SetColor(cell.BackgroundColor);
								}
								//If selected row, color it differently
								if(this.rowIndex-iStartSelection == rowIndexSelection)
								{
									eCell.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(182, 212, 132));
								}
								//Prepare font settings
								if (table.Columns[c] is PageDocument.Document.TableCheckBoxColumn || table.Columns[c] is PageDocument.Document.TableRadioButtonColumn)
								{
									// Check box and radio button columns use the Wingdings 2
									// symbol font at 12 points.
									eCell.Style.Font.Name				= "Wingdings 2";
									eCell.Style.Font.Size				= this.cellFont.Size+1;
								}
								//Prepare alignments
								eCell.Style.HorizontalAlignment	= GetTableCellHorizontalAlignment(cell.Align);
								eCell.Style.VerticalAlignment		= GetTableCellVerticalAlignment(row[c].VerticalAlign);
								//Then, write the cell, trough a distributed switch
								if (cell is PageDocument.Document.TableImageCell) 
								{
									PageDocument.Document.Image image		= ((PageDocument.Document.TableImageCell)cell).Image();
									// The column index c is appended to the name so that several
									// image cells in one row get distinct names.
									ExcelPicture pic						= this.worksheet.Drawings.AddPicture("pic" + this.rowIndex.ToString() + this.columnIndex.ToString() + "_" + c.ToString(), image.Value);
									pic.SetSize(image.Width, image.Height);
									pic.SetPosition(this.rowIndex - 1, 0, c1 - 1, 0);
									pic.EditAs				= eEditAs.OneCell;
									// The column and row are resized to the image's pixel size
									// through the ExcelHelper conversions.
									this.worksheet.Column(c1).Width	= ExcelHelper.Pixel2ColumnWidth(this.worksheet, image.Width);
									this.worksheet.Row(this.rowIndex).Height	= ExcelHelper.Pixel2RowHeight(image.Height);
								}
								else if (cell is PageDocument.Document.TableChartCell) 
								{
									int wi							= this.columnIndex;
									int wr							= this.rowIndex;
									// The chart is drawn at columnIndex + c1. The rows it takes
									// are collected in addRowIndex and added after the whole
									// table, so the table's rows keep their positions.
									this.columnIndex				+= c1;
									this.ParseChart(((PageDocument.Document.TableChartCell)cell).Chart());
									addRowIndex						+= this.rowIndex - wr;
									this.columnIndex				= wi;
									this.rowIndex					= wr;
								}
								else if (cell is PageDocument.Document.TableCheckBoxCell)
								{
                                    if (cell is PageDocument.Document.TableRadioButtonCell)
									{
										if ((bool)cell.Get()[(int)PageDocument.Document.TableRadioButtonState.Checked])
										{
											// A checked radio button writes a single fixed glyph
											// from the symbol font. An unchecked one leaves the
											// cell empty.
											eCell.Value				= System.Convert.ToChar(80).ToString();
										}
										else
										{
											eCell.Value				= string.Empty;
										}
									}
								}
								else
								{
                                    // Cell values are joined into one text. NewLine entries add a
                                    // line break, and "<!>" is stripped from a piece while also
                                    // keeping that piece from being treated as a number.
                                    string val						= "";
                                    foreach (Object o in cell.Get())
									{
										if (o is PageDocument.Document.NewLine) { val += System.Environment.NewLine; continue; }
										if (((string)o).Contains("<!>")) { val += ((string)o).Replace("<!>", ""); continue; }
                                        Tuple<bool, double, string> ret			= IsNumeric((string)o);
										// The first piece that parses as a number makes the cell
										// numeric with IsNumeric's format. Text gathered so far
										// and any later pieces are dropped.
										if (ret.Item1)
										{
											eCell.Style.Numberformat.Format		= ret.Item3;
											eCell.Value							= ret.Item2;
                                            val									= null;
											break;
										}
										val										+= (string)o;
                                    }
									if (val != null) { eCell.Value					= val; }
								}
								eCell.Style.WrapText				= !table.RawTable;
								eCell.Style.Font.Bold				= cell.Format == PageDocument.Document.TextFormat.Bold;
								eCell.Style.Font.Italic				= cell.Format == PageDocument.Document.TextFormat.Italic;
							}
						}
					}
					//Row height for text cells.
					if (!table.RawTable)
					{
						// Row height is the font size of the row's first cell plus 12 points, so
						// every cell in the row shares that height.
						this.worksheet.Row(this.rowIndex).Height	= this.worksheet.Cells[this.rowIndex, this.columnIndex].Style.Font.Size + 12;
					}
					this.rowIndex++;
				}
			}
			// Rows taken by chart cells are added only after all table rows are written.
			this.rowIndex				+= addRowIndex;
			//AutoFitting Column width of the worksheet
			for (int c = 1; c < 99; c++)
			{
				// Columns 1 to 98 are auto-fitted after each table, which also reaches columns
				// written by earlier elements on the sheet.
				this.worksheet.Column(c).AutoFit();
			}
			//close the table
			if (table.Margin.Bottom > 0){this.rowIndex++;}
		}

		/// <summary>
		/// Far maps to right, Center to center, and Near or any other value to left.
		/// </summary>
		private ExcelHorizontalAlignment GetTableCellHorizontalAlignment(StringAlignment align)
		{
			switch (align)
			{
				case StringAlignment.Far:
					return ExcelHorizontalAlignment.Right;
				case StringAlignment.Center:
					return ExcelHorizontalAlignment.Center;
				case StringAlignment.Near:
				default:
					return ExcelHorizontalAlignment.Left;
			}
		}

        /// <summary>
        /// Values other than Top, Middle and Bottom fall back to centered.
        /// </summary>
        private ExcelVerticalAlignment GetTableCellVerticalAlignment(PageDocument.Document.VerticalAlignment align)
		{
			switch (align)
			{
                case PageDocument.Document.VerticalAlignment.Top:
                    return ExcelVerticalAlignment.Top;
                case PageDocument.Document.VerticalAlignment.Middle:
                    return ExcelVerticalAlignment.Center;
                case PageDocument.Document.VerticalAlignment.Bottom:
                    return ExcelVerticalAlignment.Bottom;
                default:
                    return ExcelVerticalAlignment.Center;
			}
		}

        /// <summary>
        /// Writes an HTML fragment down column 2 of a sheet, one cell per paragraph. A cell's bold
        /// and italic come from the last text run added to it, so mixed formatting inside one
        /// paragraph is not kept.
        /// </summary>
        private class HtmlToExcel
        {
            private ExcelWorksheet wsheet;
            private bool removeComments;
            private float _defTextSize;
            private int rowIndex;
            private int columnIndex;
            private int cellIndent;
            /// <summary>
            /// Text of the open paragraph. Null means no paragraph is open, and text nodes met in
            /// that state are not written.
            /// </summary>
            private string paragraphText;
            /// <summary>
            /// Bold and italic for the open paragraph. Element tags set them, text nodes overwrite
            /// them from their text info, and CloseParagraph clears them.
            /// </summary>
            private bool bold;
            private bool italic;
            public float DefaultFontSize { get { return _defTextSize; } set { _defTextSize = value; } }
            public bool RemoveComments { get { return removeComments; } set { removeComments = value; } }
            public HtmlToExcel(ExcelWorksheet worksheet)
            {
                this.wsheet = worksheet;
                this.removeComments = false;
                this.rowIndex = 2;
                this.columnIndex = 2;
                this.cellIndent = 0;
                // Column 2 is widened to 16 times its current width on every construction, so each
                // HTML block on a sheet widens it again.
                this.wsheet.Column(this.columnIndex).Width*=16;
                this._defTextSize = 10;
            }
            public void ConvertHtml(string html)
            {
                if (string.IsNullOrEmpty(html)) { return; }
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(html);
                this.ConvertDoc(doc);
            }
            public void ConvertDoc(HtmlDocument doc)
            {
                if (this.removeComments) { doc.RemoveComments(); }
                // The walk starts with a text info whose first-text flag is false, and the last
                // paragraph is flushed once the walk ends.
                ConvertTo(doc.DocumentNode, new PreceedingDomTextInfo(false));
                this.CloseParagraph();
            }
            internal void ConvertContentTo(HtmlNode node, PreceedingDomTextInfo textInfo)
            {
                foreach (HtmlNode subnode in node.ChildNodes)
                    ConvertTo(subnode, textInfo);
            }
            private void ConvertTo(HtmlNode node)
            {
                this.ConvertTo(node, new PreceedingDomTextInfo(false));
            }
            internal void ConvertTo(HtmlNode node, PreceedingDomTextInfo textInfo)
            {
                switch (node.NodeType)
                {
                    case HtmlNodeType.Comment:
                        break;
                    case HtmlNodeType.Document:
                        this.ConvertContentTo(node, textInfo);
                        break;
                    case HtmlNodeType.Text:
                        string parentName = node.ParentNode.Name;
                        if ((parentName != "script") && (parentName != "style"))
                        {
                            string html = ((HtmlTextNode)node).Text;
                            if (!HtmlNode.IsOverlappedClosingElement(html) && (html.Length != 0))
                            {
                                // Leading whitespace is trimmed when preceding whitespace must not
                                // be written or the previous text ended in a space. A text node
                                // that is all whitespace is then skipped.
                                if (!textInfo.WritePrecedingWhiteSpace || textInfo.LastCharWasSpace)
                                {
                                    html = html.TrimStart();
                                    if (html.Length == 0) { break; }
                                    // After the first text is written, later nodes keep their
                                    // leading space unless a br or a trailing space intervenes.
                                    textInfo.IsFirstTextOfDocWritten.Value = textInfo.WritePrecedingWhiteSpace = true;
                                }
                                if (this.paragraphText != null)
                                {
                                    this.bold = textInfo.Bold;
                                    this.italic = textInfo.Italic;
                                    // Runs of two or more whitespace characters collapse to a
                                    // single space, and entities such as &amp; are decoded. One
                                    // trailing space is kept when the source node ended in
                                    // whitespace.
                                    this.paragraphText += HtmlEntity.DeEntitize(Regex.Replace(html.TrimEnd(), @"\s{2,}", " "));
                                    if (textInfo.LastCharWasSpace = char.IsWhiteSpace(html[html.Length - 1]))
                                        this.paragraphText += " ";
                                }
                            }
                        }
                        break;
                    case HtmlNodeType.Element:
                        bool doConvertAtEnd = false;
                        bool keepTextInfo;
                        {
                            // Elements decide three things: whether their children are skipped
                            // (doConvertAtEnd), whether children share the parent's text info
                            // (keepTextInfo), and whether a paragraph is closed or opened.
                            switch (node.Name)
                            {
                                case "nav":
                                    // A nav element closes the open paragraph, and its contents
                                    // are not converted.
                                    doConvertAtEnd = true;
                                    keepTextInfo = false;
                                    this.CloseParagraph();
                                    break;
                                case "img":
                                case "a":
                                    doConvertAtEnd = true;
                                    keepTextInfo = true;
                                    // The children of img and a elements, including link text, are
                                    // skipped. If a paragraph is open, it is written out and a
                                    // fresh empty one is opened.
                                    if (this.paragraphText != null) { this.CloseParagraph(); this.paragraphText = string.Empty; }
                                    break;
                                case "div":
                                case "body":
                                    // Block containers close the open paragraph without opening a
                                    // new one, so their direct text is not collected until a p,
                                    // heading or similar element opens a paragraph.
                                    keepTextInfo = false;
                                    this.CloseParagraph();
                                    break;
                                case "strong":
                                case "em":
                                // em is treated as bold here, not italic.
                                case "b":
                                    keepTextInfo = false;
                                    this.bold = true;
                                    break;
                                case "i":
                                    keepTextInfo = false;
                                    this.italic = true;
                                    break;
                                case "p":
                                    this.CloseParagraph();
                                    // A p element writes out the previous paragraph and opens an
                                    // empty one, so its text starts a new cell on the next row.
                                    this.paragraphText = string.Empty;
                                    keepTextInfo = false;
                                    break;
                                case "h1":
                                case "h2":
                                case "h3":
                                case "h4":
                                case "h5":
                                case "h6":
                                case "h7":
                                    this.CloseParagraph();
                                    this.paragraphText = string.Empty;
                                    keepTextInfo = false;
                                    // Headings open a new paragraph in bold. Their size stays at
                                    // DefaultFontSize.
                                    this.bold = true;
                                    break;
                                case "br":
                                    doConvertAtEnd = true;
                                    // After a br, the next text node has its leading whitespace
                                    // trimmed.
                                    textInfo.WritePrecedingWhiteSpace = false;
                                    keepTextInfo = true;
                                    if (this.paragraphText != null) { this.CloseParagraph(); this.paragraphText = string.Empty; }
                                    break;
                                case "li":
                                    this.CloseParagraph();
                                    // List items are written as a separate cell with indent 2.
                                    // CloseParagraph then leaves no paragraph open, so text after
                                    // the item is dropped until another element opens one.
                                    this.cellIndent = 2;
                                    // A list item takes its inner text at once, tags removed,
                                    // and is not walked any further.
                                    this.paragraphText = HtmlEntity.DeEntitize(Regex.Replace(node.InnerText, @"\s{2,}", " "));
                                    this.CloseParagraph();
                                    doConvertAtEnd = true;
                                    keepTextInfo = false;
                                    break;
                                case "ol":
                                case "ul":
                                    keepTextInfo = false;
                                    break;
                                default:
                                    keepTextInfo = true;
                                    break;
                            }
                        }
                        if (!doConvertAtEnd && node.HasChildNodes)
                        {
                            PreceedingDomTextInfo newTextInfo;
                            // A fresh text info carries the current bold and italic to the
                            // children but shares the same first-text flag object. Inline default
                            // elements pass the parent's info through unchanged.
                            if (!keepTextInfo)
                            {
                                newTextInfo = new PreceedingDomTextInfo(textInfo.IsFirstTextOfDocWritten);
                                newTextInfo.Bold = this.bold;
                                newTextInfo.Italic = this.italic;
                            }
                            else
                            {
                                newTextInfo = textInfo;
                            }
                            this.ConvertContentTo(node, newTextInfo);
                        }
                        break;
                }
            }
            internal void CloseParagraph()
            {
                // Nothing is written, and nothing is reset, when the paragraph is null or empty.
                if (string.IsNullOrEmpty(this.paragraphText)) { return; }
                ExcelRange currentCell              = this.wsheet.Cells[this.rowIndex, this.columnIndex];
                currentCell.Style.WrapText          = true;
                // The whole paragraph goes into one wrapped cell at the default font size. The
                // cursor then moves down one row, and the indent, bold and italic reset.
                currentCell.Value                   = this.paragraphText;
                currentCell.Style.Font.Bold		    = this.bold;
                currentCell.Style.Font.Italic		= this.italic;
                currentCell.Style.Font.Size		    = this._defTextSize;
                currentCell.Style.Indent		    = this.cellIndent;
                this.paragraphText = null;
                this.rowIndex++;
                this.cellIndent = 0;
                this.bold = false;
                this.italic = false;
            }
            internal class PreceedingDomTextInfo
            {
                /// <summary>
                /// Shared by reference between parent and child text infos, so setting its Value in
                /// one subtree is seen by every later text node.
                /// </summary>
                public readonly BoolWrapper IsFirstTextOfDocWritten;
                public PreceedingDomTextInfo(BoolWrapper isFirstTextOfDocWritten)
                {
                    IsFirstTextOfDocWritten = isFirstTextOfDocWritten;
                }
                public bool WritePrecedingWhiteSpace { get; set; }
                public bool LastCharWasSpace { get; set; }
                public bool Bold { get; set; }
                public bool Italic { get; set; }
            }
        }

        private static class ExcelHelper
        {
            /// <summary>
            /// Drawing units per screen pixel at 96 DPI (914400 per inch divided by 96).
            /// </summary>
            public const int MTU_PER_PIXEL = 9525;

            /// <summary>
            /// Excel records it's column width as C*256 + remainder where C is the number of zero characters and remainder is a pixeling of the width
            /// This method returns the pixel width of an excel column.
            /// </summary>
            /// <param name="ws">An ExcelWorksheet (required to reference the MaxDigitWidth)</param>
            /// <param name="excelColumnWidth">The width of the column in Excel files</param>
            /// <returns>The real pixeled width of the column</returns>
            public static int ColumnWidth2Pixel(ExcelWorksheet ws, double excelColumnWidth)
            {
                // The conversion uses the workbook's widest digit width. For example, with a width
                // of 7 and an Excel width of 8.43: (2158.08 + 18) / 256 × 7 ≈ 59.5, which
                // truncates to 59 pixels.
                decimal MaxDigitWidth = ws.Workbook.MaxFontWidth;
                return Convert.ToInt32(decimal.Truncate(
                    (new decimal(256) * ((decimal)excelColumnWidth) + decimal.Truncate(new decimal(128) / MaxDigitWidth))
                        /
                    new decimal(256) * MaxDigitWidth
                    ));
            }

            /// <summary>
            /// Excel records it's column width as C*256 + remainder where C is the number of zero characters and remainder is a pixeling of the width.
            /// This method returns the excel column width given a number of pixels in input
            /// </summary>
            /// <param name="ws">An ExcelWorksheet (required to reference the MaxDigitWidth)</param>
            /// <param name="pixels">The width of the column in pixels</param>
            /// <returns></returns>
            public static double Pixel2ColumnWidth(ExcelWorksheet ws, int pixels)
            {
                decimal MaxDigitWidth = ws.Workbook.MaxFontWidth;
                // This reverses the column-width conversion with 5 pixels of padding and
                // two-decimal rounding, snapped down to 1/256 of a character. For example, 64
                // pixels at a digit width of 7 give 843 hundredths, then 64.01 / 7 × 256 truncated
                // to 2340, and 2340 / 256 = 9.140625.
                return Convert.ToDouble(decimal.Truncate(
                    (decimal.Truncate((((decimal)(pixels - 5) / MaxDigitWidth) * 100) + new decimal(0.5))
                    / 100 * MaxDigitWidth + new decimal(5))
                    / MaxDigitWidth * 256) / 256);
            }

            /// <summary>
            /// Excel row heights are in points (1/72 of an inch), this methods converts from excel height to pixels
            /// </summary>
            /// <param name="excelRowHeight">Height in points</param>
            /// <returns></returns>
            public static int RowHeight2Pixel(double excelRowHeight)
            {
                // Points divided by 0.75 give pixels, truncated. For example, 15 points give 20
                // pixels.
                return Convert.ToInt32(decimal.Truncate((decimal)(excelRowHeight / 0.75)));
            }

            /// <summary>
            /// Excel row heights are in points (1/72 of an inch), this methods converts from pixel height to points height
            /// </summary>
            /// <param name="pixels">Height in pixels</param>
            /// <returns></returns>
            public static double Pixel2RowHeight(int pixels)
            {
                // Pixels times 0.75 give points. For example, 20 pixels give 15 points.
                return (double)pixels * 0.75;
            }

            /// <summary>
            /// Returns the pixel measurement from MTU (MTU: use this if you are dealing with OOXML drawings)
            /// </summary>
            /// <param name="mtus">MTU value</param>
            /// <returns></returns>
            public static int MTU2Pixel(int mtus)
            {
                // Integer division by 9525, truncated. For example, 19050 drawing units give 2
                // pixels.
                return Convert.ToInt32(decimal.Truncate((decimal)mtus / MTU_PER_PIXEL));
            }

            /// <summary>
            /// Returns the MTU measurement from pixels (MTU: use this if you are dealing with OOXML drawings)
            /// </summary>
            /// <param name="pixels"></param>
            /// <returns></returns>
            public static int Pixel2MTU(int pixels)
            {
                // For example, 2 pixels give 19050 drawing units.
                return pixels * MTU_PER_PIXEL;
            }

			public static eMarkerStyle ConvertMarkerStyle(PageDocument.Charting.MarkerStyle style)
			{
				switch (style)
				{
					case PageDocument.Charting.MarkerStyle.Circle:
						return eMarkerStyle.Circle;
					case PageDocument.Charting.MarkerStyle.Cross:
						// Cross maps to X, all four star variants map to Star, and any other style
						// has no marker.
						return eMarkerStyle.X;
					case PageDocument.Charting.MarkerStyle.Diamond:
						return eMarkerStyle.Diamond;
					case PageDocument.Charting.MarkerStyle.Square:
						return eMarkerStyle.Square;
					case PageDocument.Charting.MarkerStyle.Star10:
					case PageDocument.Charting.MarkerStyle.Star4:
					case PageDocument.Charting.MarkerStyle.Star5:
					case PageDocument.Charting.MarkerStyle.Star6:
						return eMarkerStyle.Star;
					case PageDocument.Charting.MarkerStyle.Triangle:
						return eMarkerStyle.Triangle;
					default:
						return eMarkerStyle.None;
				}
			}
		}

        /// <summary>
        /// Returns whether the text parses as a double, the parsed value and the number format to
        /// apply. The format is chosen from the session's separators, while double.TryParse uses
        /// the current thread culture.
        /// </summary>
        private static Tuple<bool, double, string> IsNumeric(string Expression)
        {
            double retNum = 0;
            int DecimalNum = 0;
            string DecimalFormat;
            // Null or empty text is never numeric.
            if (string.IsNullOrEmpty(Expression)) 
			{
				return new Tuple<bool, double, string>(false, retNum, string.Empty);
			}
            string symbol = MySession.Current.DecimalSeparator;
            if (Expression.Contains(symbol))
            {
                // The decimal count is the number of characters after the first decimal separator.
                // For example, "3.125" gives 3 and the format "0.000", and "12.5" gives "0.0".
                // "12." still gives "0.0", because PadRight never shortens the text.
                DecimalNum	= Expression.Length - (Expression.IndexOf(symbol) + 1);
                DecimalFormat = "0.0".PadRight(DecimalNum + 2, '0');
            }
            else
            {
                symbol = MySession.Current.ThousandSeparator;
                if (Expression.ToString().Contains(symbol))
                {
                    // Text with a thousands separator and no decimal separator gets the "0,000"
                    // format. Otherwise whole numbers use "0".
                    DecimalFormat = "0,000";
                }
                else
                {
                    DecimalFormat = "0";
                }
            }
            
            if (double.TryParse(Expression, out retNum))
            {
                return new Tuple<bool, double, string>(true, retNum, DecimalFormat);
            }
            // Text that does not parse returns false, zero and an empty format, and the caller
            // then keeps it as text.
            return new Tuple<bool, double, string>(false, 0d, string.Empty);
        }

    }
}
