/*
 * Extends DataGridView into a grid that sizes itself to its content, builds typed columns and rows
 * through helper methods, and can export itself as a PageDocument table. A column width given as a
 * percentage is kept in the column Tag, and BasicGrid_Resize reapplies it against the parent's
 * width. A row value passed as an object pair stores a group key in the cell Tag, which
 * CellPainting and CellContentClick use to draw and keep radio groups. A timer delays each click
 * so the public CellClick fires only when no double click follows, and RowPostPaint draws borders
 * from the clicked and hovered row state.
 */
using MetroFramework.Controls;
using static PageDocument.Document;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using DataGridViewRow = System.Windows.Forms.DataGridViewRow;
using Image = PageDocument.Document.Image;

namespace Magellano.Tools
{
	class BasicGrid : DataGridView
	{
		#region Enums
		/// <summary>
		/// Each value is used as an index into the four-entry array in PresetColor, so the order
		/// here must stay aligned with it; a value outside 0 to 3 throws IndexOutOfRangeException.
		/// </summary>
		public enum ColorPresets : int
		{
			Green = 0,
			Blue = 1,
			Red = 2,
			Orange = 3
		}
		#endregion
		#region Variables
		/// <summary>
		/// Holds the pending click in its Tag; it raises the public CellClick only if no double
		/// click stops it first.
		/// </summary>
		Timer cellTimer;
		BasicToolTip basicToolTip1;
		/// <summary>
		/// Set when the pointer enters a data cell and cleared when it leaves the grid;
		/// grid_RowPostPaint draws the hover border only while it is true.
		/// </summary>
		bool _isMouseOn;
		bool _alternateRows;
		bool _borderedRows;
		bool _fullRowSelect;
		/// <summary>
		/// Row last clicked, which grid_RowPostPaint outlines in orange in full-row mode; -1 means
		/// no row, since row indexes start at 0.
		/// </summary>
		int _fixedSelectedRowIndex;
		#endregion
		#region Constructors
		public BasicGrid() : base()
		{
			_isMouseOn = false;
			basicToolTip1 = new BasicToolTip();

			DoubleBuffered = false;
			ResizeRedraw = true;

			Font = new Font(MetroFramework.MetroFonts.Label(MetroFramework.MetroLabelSize.Medium, MetroFramework.MetroLabelWeight.Regular).FontFamily, 10f);

			SelectionMode = DataGridViewSelectionMode.CellSelect;
			BorderStyle = BorderStyle.None;
			CellBorderStyle = DataGridViewCellBorderStyle.None;
			_alternateRows = false;
			_borderedRows = false;
			_fullRowSelect = false;
			_fixedSelectedRowIndex = -1;

			// With scroll bars off, the grid shows all rows by growing itself: BasicGrid_Resize
			// sets its size from the column widths and row heights.
			ScrollBars = ScrollBars.None;
			BackgroundColor = Color.White;
			EnableHeadersVisualStyles = false;
			ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeColumns = false;
			AllowUserToResizeRows = false;
			AutoGenerateColumns = false;

			MultiSelect = false;
			RowHeadersVisible = false;
			ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

			// Selection colors equal the normal ones, so selecting a row changes nothing on
			// screen; the selected and clicked rows are marked instead by borders in
			// grid_RowPostPaint.
			DataGridViewCellStyle rowStyle = new DataGridViewCellStyle();
			rowStyle.SelectionBackColor = Color.White;
			rowStyle.SelectionForeColor = Color.Black;
			rowStyle.ForeColor = Color.Black;
			rowStyle.Padding = new Padding(5);
			RowsDefaultCellStyle = rowStyle;

			ShowCellErrors = false;
			ShowEditingIcon = false;
			ShowRowErrors = false;

			AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
			RowTemplate.Height = 34;

			cellTimer = new Timer();
			// One millisecond under the system double-click time, so a second click that counts as
			// a double click arrives while the timer still runs and can stop it; with a 500 ms
			// setting the wait is 499 ms.
			cellTimer.Interval = SystemInformation.DoubleClickTime - 1;
			cellTimer.Tick += cellTimer_Tick;

			// The base event is subscribed explicitly because the class declares its own CellClick
			// field that hides it; callers using CellClick get the delayed click.
			base.CellClick += grid_CellClick;
			CellDoubleClick += grid_CellDoubleClick;
			CellMouseEnter += grid_CellMouseEnter;
			CellMouseLeave += grid_CellMouseLeave;

			SortCompare += grid_SortCompare;
			RowPostPaint += grid_RowPostPaint;
			CellPainting += grid_CellPainting;
			CellContentClick += grid_CellContentClick;

			Resize += BasicGrid_Resize;
			VisibleChanged += BasicGrid_VisibleChanged;
			MouseLeave += BasicGrid_MouseLeave;
		}
		#endregion
		#region Properties
		public bool AlternateRows
		{
			get
			{
				return _alternateRows;
			}

			set
			{
				_alternateRows = value;

				if (value == true)
				{
					// Rows 0, 2, 4 and so on get WhiteSmoke and rows 1, 3, 5 get White. While this
					// is on, SetRowsColor skips per-row colors so the stripes stay visible.
					RowsDefaultCellStyle.BackColor = Color.WhiteSmoke;
					AlternatingRowsDefaultCellStyle.BackColor = Color.White;
				}
				else
				{
					RowsDefaultCellStyle.BackColor = Color.White;
					AlternatingRowsDefaultCellStyle.BackColor = Color.White;
				}
			}
		}
		public bool BorderedRows
		{
			get
			{
				return _borderedRows;
			}

			set
			{
				_borderedRows = value;

				if (value == true)
				{
					// When on, grid_CellPainting also paints the header and first row itself,
					// adding lines in GridColor.
					CellBorderStyle = DataGridViewCellBorderStyle.RaisedHorizontal;
				}
				else
				{
					CellBorderStyle = DataGridViewCellBorderStyle.None;
				}
			}
		}
		public bool FullRowSelect
		{
			get
			{
				return _fullRowSelect;
			}

			set
			{
				_fullRowSelect = value;
				if (value == true)
				{
					// This also switches on hover selection in grid_CellMouseEnter and the row
					// borders in grid_RowPostPaint, both of which test SelectionMode.
					SelectionMode = DataGridViewSelectionMode.FullRowSelect;
				}
				else
				{
					SelectionMode = DataGridViewSelectionMode.CellSelect;
				}
			}
		}
		/// <summary>
		/// Read by ToTable and grid_RowPostPaint; every data-cell click overwrites it with the
		/// clicked row.
		/// </summary>
		public int FixedSelectedRowIndex
		{
			get
			{
				return _fixedSelectedRowIndex;
			}

			set
			{
				_fixedSelectedRowIndex = value;
			}
		}
		#endregion
		#region Public Methods
		public Color PresetColor(ColorPresets preset)
		{
			Color[] colors = { ColorTranslator.FromHtml("#B6D484"), ColorTranslator.FromHtml("#CBE7FA"), ColorTranslator.FromHtml("#FCDACB"), ColorTranslator.FromHtml("#FBE091") };
			return colors[(int)preset];
		}
		/// <summary>
		/// Converts the grid into a PageDocument table, or returns null when there are no rows.
		/// Column 0 is never exported, so grid column c maps to table column and cell c - 1. Each
		/// column width becomes an integer percentage of the grid width: a 120-pixel column in a
		/// 480-pixel grid gives 25. Text cells must be DataGridViewTextBoxCellEx, as AddTextColumn
		/// makes them, because their row and column spans are copied.
		/// </summary>
		public PageDocument.Document.Table ToTable()
		{
			PageDocument.Document.Table table = new PageDocument.Document.Table();
			if (Rows.Count == 0) return null;
			table.Name = this.Name;
			table.Margin = this.Margin;
			table.AlternateRows = AlternateRows;
			table.FullRowSelect = FullRowSelect;
			table.ShowHeaderText = ColumnHeadersVisible;
			table.FixedSelectedRowIndex = FixedSelectedRowIndex;

			for (int c = 1; c < this.Columns.Count; c++)
			{
				DataGridViewColumn column = this.Columns[c];
				string caption = column.HeaderText;
				TextFormat align = TextFormat.Normal;
				StringAlignment sa = StringAlignment.Center;
				// Any left alignment maps to Near, any right alignment to Far, and the center ones
				// keep Center.
				switch (column.InheritedStyle.Alignment)
				{
					case DataGridViewContentAlignment.TopLeft:
					case DataGridViewContentAlignment.MiddleLeft:
					case DataGridViewContentAlignment.BottomLeft:
						sa = StringAlignment.Near;
						break;

					case DataGridViewContentAlignment.TopRight:
					case DataGridViewContentAlignment.MiddleRight:
					case DataGridViewContentAlignment.BottomRight:
						sa = StringAlignment.Far;
						break;
				}
				int partWidth;
				string pText = (string)column.HeaderCell.Value;
				Color pBackColor = column.HeaderCell.Style.BackColor;
				Color pForeColor = column.HeaderCell.Style.ForeColor;
				partWidth = (column.Width * 100 / this.Width);

				if ((column.InheritedStyle.Font ?? Font).Italic) align |= TextFormat.Italic;
				if ((column.InheritedStyle.Font ?? Font).Bold) align |= TextFormat.Bold;

				// Image, check box and text columns each become the matching table column type;
				// check box columns take no alignment.
				if (column is DataGridViewImageColumnEx)
				{
					table.Columns.Add(new TableImageColumn(column.Name, partWidth, sa) { HeaderText = pText, HeaderBackgroundColor = pBackColor, HeaderForeColor = pForeColor });
				}
				else if (column is DataGridViewCheckBoxColumn)
				{
					table.Columns.Add(new TableCheckBoxColumn(column.Name, partWidth) { HeaderText = pText, HeaderBackgroundColor = pBackColor, HeaderForeColor = pForeColor });
				}
				else
				{
					table.Columns.Add(new TableTextColumn(column.Name, partWidth, sa) { HeaderText = pText, HeaderBackgroundColor = pBackColor, HeaderForeColor = pForeColor });
				}
			}
			foreach (DataGridViewRow row in Rows)
			{
				TableRow newRow = table.NewRow();
				for (int c = 1; c < this.Columns.Count; c++)
				{
					// Each cell starts plain and takes only its own italic and bold.
					TextFormat align = TextFormat.Normal;
					if (row.Cells[c].InheritedStyle.Font.Italic) align |= TextFormat.Italic;
					if (row.Cells[c].InheritedStyle.Font.Bold) align |= TextFormat.Bold;

					if (Columns[c] is DataGridViewImageColumnEx)
						newRow[c - 1].Cell.Add(new PageDocument.Document.Image((Bitmap)row.Cells[c].Value, VerticalAlignment.Bottom));
					else if (Columns[c] is DataGridViewCheckBoxColumn)
					{
                        // An array value is passed on as object[]; any other value is unboxed as
                        // bool, so the cell must hold one or the other.
                        if (row.Cells[c].Value is Array)
                            newRow[c - 1].Cell.Add((object[])row.Cells[c].Value );
                        else
						    newRow[c - 1].Cell.Add((bool)row.Cells[c].Value);
					}
					else
					{
						newRow[c - 1].Cell.Add((string)row.Cells[c].Value);
						newRow[c - 1].RowSpan = ((DataGridViewTextBoxCellEx)row.Cells[c]).RowSpan;
						newRow[c - 1].ColSpan = ((DataGridViewTextBoxCellEx)row.Cells[c]).ColumnSpan;
					}
					newRow[c - 1].Cell.BackgroundColor = row.Cells[c].InheritedStyle.BackColor;
					newRow[c - 1].Cell.ToolTip = row.Cells[c].ToolTipText;
					newRow[c - 1].Cell.Format = align;
				}
				table.Rows.Add(newRow);
			}
			// Hidden columns are exported first and dropped afterwards, going from the last column
			// down so each RemoveAt(c - 1) still hits the column matching grid column c.
			for (int c = this.Columns.Count - 1; c > 0; c--)
			{
				if (!Columns[c].Visible)
					table.Columns.RemoveAt(c - 1);
			}
			return table;
		}
		/// <summary>
		/// A null value or an index out of range is ignored without error.
		/// </summary>
		public void CellValue(object value, int colIndex, int rowIndex)
		{
			if (value == null) return;
			if (colIndex < 0 | colIndex >= Columns.Count) return;
			if (rowIndex < 0 | rowIndex >= Rows.Count) return;
			Rows[rowIndex].Cells[colIndex].Value = value;
		}
		/// <summary>
		/// Returns null when either index is out of range.
		/// </summary>
		public object CellValue(int colIndex, int rowIndex)
		{
			if (colIndex < 0 | colIndex >= Columns.Count) return null;
			if (rowIndex < 0 | rowIndex >= Rows.Count) return null;
			return Rows[rowIndex].Cells[colIndex].Value;
		}
		public void CellColor(Color value, int colIndex, int rowIndex)
		{
			if (colIndex < 0 | colIndex >= Columns.Count) return;
			if (rowIndex < 0 | rowIndex >= Rows.Count) return;
			Rows[rowIndex].Cells[colIndex].Style.BackColor = value;
		}
		/// <summary>
		/// Reads only the cell's own style, so a color inherited from row or grid defaults gives
		/// Color.Empty, as do out-of-range indexes.
		/// </summary>
		public Color CellColor(int colIndex, int rowIndex)
		{
			if (colIndex < 0 | colIndex >= Columns.Count) return Color.Empty;
			if (rowIndex < 0 | rowIndex >= Rows.Count) return Color.Empty;
			return Rows[rowIndex].Cells[colIndex].Style.BackColor;
		}
		public void CellToolTip(string value, int colIndex, int rowIndex)
		{
			if (colIndex < 0 | colIndex >= Columns.Count) return;
			if (rowIndex < 0 | rowIndex >= Rows.Count) return;
			Rows[rowIndex].Cells[colIndex].ToolTipText = value;
		}
		public string CellToolTip(int colIndex, int rowIndex)
		{
			if (colIndex < 0 | colIndex >= Columns.Count) return string.Empty;
			if (rowIndex < 0 | rowIndex >= Rows.Count) return string.Empty;
			return Rows[rowIndex].Cells[colIndex].ToolTipText;
		}
		/// <summary>
		/// Near maps to MiddleLeft, Far to MiddleRight and Center to MiddleCenter; out-of-range
		/// indexes are ignored after the mapping.
		/// </summary>
		public void CellAlign(StringAlignment align, int colIndex, int rowIndex)
		{
			DataGridViewContentAlignment dgvAlign;
			switch (align)
			{
				case StringAlignment.Near:
					dgvAlign = DataGridViewContentAlignment.MiddleLeft;
					break;

				case StringAlignment.Far:
					dgvAlign = DataGridViewContentAlignment.MiddleRight;
					break;

				default:
					dgvAlign = DataGridViewContentAlignment.MiddleCenter;
					break;
			}
			if (colIndex < 0 | colIndex >= Columns.Count) return;
			if (rowIndex < 0 | rowIndex >= Rows.Count) return;
			Rows[rowIndex].Cells[colIndex].Style.Alignment = dgvAlign;
		}
		/// <summary>
		/// Every shorter overload fills in width -1, center alignment, white header background,
		/// black header text and no sorting, then calls the full overload.
		/// </summary>
		public void AddTextColumn(string name, string caption, string unit)
		{
			AddTextColumn(name, caption, unit, -1, StringAlignment.Center, Color.White, Color.Black, false);
		}
		public void AddTextColumn(string name, string caption, string unit, bool enableSort)
		{
			AddTextColumn(name, caption, unit, -1, StringAlignment.Center, Color.White, Color.Black, enableSort);
		}
		public void AddTextColumn(string name, string caption, string unit, StringAlignment align)
		{
			AddTextColumn(name, caption, unit, -1, align, Color.White, Color.Black, false);
		}
		public void AddTextColumn(string name, string caption, string unit, StringAlignment align, bool enableSort)
		{
			AddTextColumn(name, caption, unit, -1, align, Color.White, Color.Black, enableSort);
		}
		public void AddTextColumn(string name, string caption, string unit, Color headerBackColor, Color headerForeColor)
		{
			AddTextColumn(name, caption, unit, -1, StringAlignment.Center, headerBackColor, headerForeColor, false);
		}
		public void AddTextColumn(string name, string caption, string unit, Color headerBackColor, Color headerForeColor, bool enableSort)
		{
			AddTextColumn(name, caption, unit, -1, StringAlignment.Center, headerBackColor, headerForeColor, enableSort);
		}
		public void AddTextColumn(string name, string caption, string unit, StringAlignment align, Color headerBackColor, Color headerForeColor)
		{
			AddTextColumn(name, caption, unit, -1, align, headerBackColor, headerForeColor, false);
		}
		public void AddTextColumn(string name, string caption, string unit, StringAlignment align, Color headerBackColor, Color headerForeColor, bool enableSort)
		{
			AddTextColumn(name, caption, unit, -1, align, headerBackColor, headerForeColor, enableSort);
		}
		public void AddTextColumn(string name, string caption, string unit, int width, StringAlignment align, Color headerBackColor, Color headerForeColor)
		{
			AddTextColumn(name, caption, unit, width, align, headerBackColor, headerForeColor, false);
		}
		/// <summary>
		/// Builds a read-only text column. A width of -1 sizes the column to all its cells; any
		/// other width is a percentage kept in Tag and applied now to the grid's own width, so 25
		/// in a 400-pixel grid gives 100 pixels, then reapplied against the parent on resize. The
		/// header aligns to the top on the same side as the cells.
		/// </summary>
		public void AddTextColumn(string name, string caption, string unit, int width, StringAlignment align, Color headerBackColor, Color headerForeColor, bool enableSort)
		{
			DataGridViewContentAlignment dgvAlign;
			DataGridViewContentAlignment dgvAlignHeader;
			switch (align)
			{
				case StringAlignment.Near:
					dgvAlign = DataGridViewContentAlignment.MiddleLeft;
					dgvAlignHeader = DataGridViewContentAlignment.TopLeft;
					break;
				case StringAlignment.Far:
					dgvAlign = DataGridViewContentAlignment.MiddleRight;
					dgvAlignHeader = DataGridViewContentAlignment.TopRight;
					break;
				default:
					dgvAlign = DataGridViewContentAlignment.MiddleCenter;
					dgvAlignHeader = DataGridViewContentAlignment.TopCenter;
					break;
			}

			DataGridViewTextBoxColumnEx Column = new DataGridViewTextBoxColumnEx();
			Column.Name = name;
			Column.ReadOnly = true;
			Column.DefaultCellStyle.Alignment = dgvAlign;
			// An empty caption leaves the header blank even if a unit is given; with both, the
			// caption goes through zentaVio.Generic.WrapText at 16 and the unit follows on its own
			// line in square brackets.
			if (string.IsNullOrEmpty(caption))
				Column.HeaderText = string.Empty;
			else if (string.IsNullOrEmpty(unit))
				Column.HeaderText = caption;
			else
				Column.HeaderText = zentaVio.Generic.WrapText(caption, 16) + Environment.NewLine + "[" + unit + "]";

			if (width == -1)
			{
				Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			}
			else
			{
				Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
				Column.Tag = width;
				Column.Width = (int)(this.Width * (width / 100f));
			}

			Column.HeaderCell.Style.BackColor = headerBackColor;
			Column.HeaderCell.Style.ForeColor = headerForeColor;
			Column.HeaderCell.Style.Alignment = dgvAlignHeader;
			Column.HeaderCell.Style.Padding = new Padding(5);
			if (enableSort)
				Column.SortMode = DataGridViewColumnSortMode.Automatic;
			else
				Column.SortMode = DataGridViewColumnSortMode.NotSortable;
			// The template makes each cell a DataGridViewTextBoxCellEx, which ToTable relies on
			// when it reads row and column spans.
			Column.CellTemplate = new DataGridViewTextBoxCellEx();

			Columns.Add(Column);
		}

		public void AddImageColumn(string name, string caption)
		{
			AddImageColumn(name, caption, -1, StringAlignment.Center, Color.White, Color.Black);
		}
		public void AddImageColumn(string name, string caption, StringAlignment align)
		{
			AddImageColumn(name, caption, -1, align, Color.White, Color.Black);
		}
		public void AddImageColumn(string name, string caption, StringAlignment align, Color headerBackColor, Color headerForeColor)
		{
			AddImageColumn(name, caption, -1, align, headerBackColor, headerForeColor);
		}
		/// <summary>
		/// Same sizing and header alignment as the text columns, with no unit and no sorting;
		/// images are drawn at their own size rather than stretched to the cell.
		/// </summary>
		public void AddImageColumn(string name, string caption, int width, StringAlignment align, Color headerBackColor, Color headerForeColor)
		{
			DataGridViewContentAlignment dgvAlign;
			DataGridViewContentAlignment dgvAlignHeader;
			switch (align)
			{
				case StringAlignment.Near:
					dgvAlign = DataGridViewContentAlignment.MiddleLeft;
					dgvAlignHeader = DataGridViewContentAlignment.TopLeft;
					break;
				case StringAlignment.Far:
					dgvAlign = DataGridViewContentAlignment.MiddleRight;
					dgvAlignHeader = DataGridViewContentAlignment.TopRight;
					break;
				default:
					dgvAlign = DataGridViewContentAlignment.MiddleCenter;
					dgvAlignHeader = DataGridViewContentAlignment.TopCenter;
					break;
			}

			DataGridViewImageColumnEx Column = new DataGridViewImageColumnEx();
			Column.Name = name;
			Column.ReadOnly = true;
			Column.DefaultCellStyle.Alignment = dgvAlign;
			Column.ImageLayout = DataGridViewImageCellLayout.Normal;
			Column.SortMode = DataGridViewColumnSortMode.NotSortable;
			if (string.IsNullOrEmpty(caption))
				Column.HeaderText = string.Empty;
			else
				Column.HeaderText = zentaVio.Generic.WrapText(caption, 16);

			if (width == -1)
			{
				Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			}
			else
			{
				Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
				Column.Tag = width;
				Column.Width = (int)(this.Width * (width / 100f));
			}

			Column.HeaderCell.Style.BackColor = headerBackColor;
			Column.HeaderCell.Style.ForeColor = headerForeColor;
			Column.HeaderCell.Style.Alignment = dgvAlignHeader;
			Column.HeaderCell.Style.Padding = new Padding(5);

			Columns.Add(Column);
		}

		public void AddCheckColumn(string name)
		{
			AddCheckColumn(name, -1, Color.White, Color.Black);
		}
		public void AddCheckColumn(string name, Color headerBackColor, Color headerForeColor)
		{
			AddCheckColumn(name, -1, headerBackColor, headerForeColor);
		}
		/// <summary>
		/// Builds the editable check column that radio columns also use. After the sizing branch
		/// Width is set to 32; with width -1 the AllCells mode sizes the column to its cells, and a
		/// percentage in Tag takes over on the next BasicGrid_Resize.
		/// </summary>
		public void AddCheckColumn(string name, int width, Color headerBackColor, Color headerForeColor)
		{
			DataGridViewCheckBoxColumn Column = new DataGridViewCheckBoxColumn();
			DataGridViewCellStyle style = new DataGridViewCellStyle();
			style.Alignment = DataGridViewContentAlignment.MiddleCenter;
			style.BackColor = Color.White;
			style.ForeColor = Color.Black;
			// Cells without a value display as unchecked.
			style.NullValue = false;

			if (width == -1)
			{
				Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			}
			else
			{
				Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
				Column.Tag = width;
				Column.Width = (int)(this.Width * (width / 100f));
			}
			Column.DefaultCellStyle = style;
			Column.ReadOnly = false;
			Column.HeaderText = string.Empty;
			Column.Resizable = DataGridViewTriState.False;
			Column.SortMode = DataGridViewColumnSortMode.NotSortable;
			Column.Width = 32;
			Column.Name = name;
			Column.HeaderCell.Style.BackColor = headerBackColor;
			Column.HeaderCell.Style.ForeColor = headerForeColor;

			Columns.Add(Column);
		}

		/// <summary>
		/// A radio column is an ordinary check column; it acts as a radio group only for cells
		/// given a group key through an object pair in AddRow. The two shorter overloads pass width
		/// -1.
		/// </summary>
		public void AddRadioColumn(string name)
		{
			AddCheckColumn(name, -1, Color.White, Color.Black);
		}
		public void AddRadioColumn(string name, Color headerBackColor, Color headerForeColor)
		{
			AddCheckColumn(name, -1, headerBackColor, headerForeColor);
		}
		public void AddRadioColumn(string name, int width, Color headerBackColor, Color headerForeColor)
		{
			AddCheckColumn(name, width, headerBackColor, headerForeColor);
		}
		public void AddRow(object[] values)
		{
			AddRow(values, null);
		}

		public void AddRow(object[] values, Color[] backColors)
		{
			AddRow(values, backColors, null);
		}

		/// <summary>
		/// Appends one row. values must have one entry per column, or an exception is thrown before
		/// any row is added. An entry that is an array must be an object[] of at least two items:
		/// item 0 becomes the cell value and item 1 its Tag, the key radio cells are grouped by.
		/// Colors and tooltips are applied last, to the new row.
		/// </summary>
		public void AddRow(object[] values, Color[] backColors, string[] tooltips)
		{
			if (values.Length != Columns.Count)
				throw new Exception("Row values array doesn't match the grid columns count.");

			Rows.Add();
			for (int c = 0; c < Columns.Count; c++)
			{
				// A missing image becomes a 1×1 32-bit ARGB bitmap, so ToTable's Bitmap cast gets
				// a bitmap rather than null.
				if (Columns[c] is DataGridViewImageColumnEx & values[c] == null)
					values[c] = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
				if (values[c] is Array)
				{
					object[] rowValues = ((object[])values[c]);
					Rows[Rows.Count - 1].Cells[c].Value = rowValues[0];
					Rows[Rows.Count - 1].Cells[c].Tag = rowValues[1];
					if (Columns[c] is DataGridViewCheckBoxColumn && (bool)rowValues[0])
					{
						// Adding a checked radio unchecks the earlier rows of that column with the
						// same group key, so one stays checked per group. The keys are compared
						// by value.
						for (int r = 0; r < Rows.Count - 1; r++)
						{
							if (Equals(Rows[r].Cells[c].Tag, rowValues[1]))
								Rows[r].Cells[c].Value = false;
						}
					}
				}
				else
					Rows[Rows.Count - 1].Cells[c].Value = values[c];
			}

			SetRowsColor(backColors, Rows[Rows.Count - 1]);
			SetRowsTooltip(tooltips, Rows[Rows.Count - 1]);
		}

		public void SetRowsColor(Color[] backColors, int rowIndex)
		{
			if (rowIndex < 0 | rowIndex >= Rows.Count) throw new Exception("Row index out of range.");
			SetRowsColor(backColors, Rows[rowIndex]);
		}

		/// <summary>
		/// Does nothing when backColors is null or AlternateRows is on. Columns beyond the array's
		/// length are set to White: with three columns and one color, the cells become that color,
		/// White, White.
		/// </summary>
		public void SetRowsColor(Color[] backColors, DataGridViewRow row)
		{
			if (backColors == null | _alternateRows) return;
			int tot = backColors.Length;
			for (int c = 0; c < Columns.Count; c++)
			{
				if (c < backColors.Length)
					row.Cells[c].Style.BackColor = backColors[c];
				else
					row.Cells[c].Style.BackColor = Color.White;
			}
		}

		/// <summary>
		/// A row not in this grid gives index -1, which the int overload rejects with an exception.
		/// </summary>
		public void SetRowsTooltip(string[] tooltips, DataGridViewRow row)
		{
			SetRowsTooltip(tooltips, Rows.IndexOf(row));
		}

		/// <summary>
		/// Unlike SetRowsColor, a shorter array leaves the remaining cells' tooltips as they were.
		/// The index is checked before the null test, so a bad index throws even with no tooltips.
		/// </summary>
		public void SetRowsTooltip(string[] tooltips, int rowIndex)
		{
			if (rowIndex < 0 | rowIndex >= Rows.Count) throw new Exception("Row index out of range.");
			if (tooltips == null) return;
			int tot = tooltips.Length;
			for (int c = 0; c < Columns.Count; c++)
			{
				if (c < tooltips.Length)
					Rows[rowIndex].Cells[c].ToolTipText = tooltips[c];
			}
		}
		/// <summary>
		/// Runs the same fitting as a Resize event, recomputing percentage columns and the grid
		/// size.
		/// </summary>
		public void ResizeWidth()
		{
			BasicGrid_Resize(this, new EventArgs());
		}
		#endregion
		#region Events
		/// <summary>
		/// Showing or hiding refits the size, and clears any selection unless full-row selection is
		/// on and the grid is enabled.
		/// </summary>
		void BasicGrid_VisibleChanged(object sender, EventArgs e)
		{
			ResizeWidth();
			if (!_fullRowSelect || !Enabled) ClearSelection();
		}
		/// <summary>
		/// Leaving the grid drops the hover selection and the flag, so the blue border is no longer
		/// drawn.
		/// </summary>
		void BasicGrid_MouseLeave(object sender, EventArgs e)
		{
			ClearSelection();
			_isMouseOn = false;
		}
		/// <summary>
		/// Header clicks (row -1) are ignored. The clicked row becomes the outlined row at once and
		/// the grid repaints, while the public CellClick waits for cellTimer; a double click within
		/// that time stops the timer before it fires.
		/// </summary>
		void grid_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex == -1) return;
			_fixedSelectedRowIndex = e.RowIndex;
			Invalidate();
			cellTimer.Tag = e;
			cellTimer.Start();
		}
		void grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			cellTimer.Stop();
		}

		/// <summary>
		/// Header cells are ignored. In full-row mode hovering selects the row, which with
		/// _isMouseOn drives the blue border.
		/// </summary>
		void grid_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex == -1) return;
			_isMouseOn = true;
			if (SelectionMode == DataGridViewSelectionMode.FullRowSelect) Rows[e.RowIndex].Selected = true;

			// The cell's tooltip is shown through basicToolTip1 in the parent's coordinates, at
			// the cell's horizontal middle and 3 pixels below it, and the cell's own ToolTipText
			// is blanked; grid_CellMouseLeave puts it back. Without a parent nothing is shown and
			// the text stays.
			if (Parent != null)
			{
				Rectangle rect = GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
				Point p = rect.Location;
				p.X += this.Left + rect.Width / 2;
				p.Y += this.Top + rect.Height + 3;
				basicToolTip1.Show(Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText, Parent, p);
				Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = string.Empty;
			}
		}

		void grid_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
		{
			if (Parent != null)
			{
				// The text is copied back from basicToolTip1 for the parent, undoing the blanking
				// done on entry; the tooltip is hidden even for header cells.
				if (e.RowIndex != -1) Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = basicToolTip1.GetToolTip(this.Parent);
				basicToolTip1.Hide(this.Parent);
			}
		}

		void grid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
		{
			double n1;
			double n2;
			// Both values must parse as numbers, so the single & that evaluates both parses does
			// no harm; otherwise the default text order applies. A cell with no value does not
			// parse, so it takes the text order too.
			if (double.TryParse(e.CellValue1?.ToString(), out n1) &
				(double.TryParse(e.CellValue2?.ToString(), out n2)))
			{
				// For "9" and "10" the text order puts "10" first; the numeric order gives 9 then
				// 10.
				e.SortResult = (n1).CompareTo(n2);
				e.Handled = true;
			}

		}

		/// <summary>
		/// Hides the base CellClick with a delegate field; it is raised only from cellTimer_Tick,
		/// after the double-click wait.
		/// </summary>
		public new EventHandler<DataGridViewCellEventArgs> CellClick;

		protected virtual void OnClickedCell(DataGridViewCellEventArgs e)
		{
			CellClick?.Invoke(this, e);
		}

		void cellTimer_Tick(object sender, EventArgs e)
		{
			cellTimer.Stop();
			// The Tag was set by grid_CellClick before the timer started, so it holds the last
			// single click; fresh arguments are built from its indexes.
			DataGridViewCellEventArgs evArgs = (DataGridViewCellEventArgs)cellTimer.Tag;
			this.OnClickedCell(new DataGridViewCellEventArgs(evArgs.ColumnIndex, evArgs.RowIndex));
		}

		void grid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
		{
			//Draws border around the selected and focused row
			int scrollAdj = 0;
			// When the parent is a MetroPanel with its vertical scroll bar showing, the border is
			// narrowed by the scroll bar's size.
			if (Parent != null && Parent is MetroPanel)
			{
				MetroPanel p = (MetroPanel)Parent;
				if (p.VerticalScroll.Visible)
				{
					scrollAdj = p.VerticalScrollbarSize;
				}
			}

			if (SelectionMode == DataGridViewSelectionMode.FullRowSelect)
			{
				if (_fixedSelectedRowIndex == e.RowIndex)
				{
					using (Pen p = new Pen(Color.Orange))
					{
						// With a 2-pixel pen centered on the path, insetting by 1 and shrinking by
						// 2 keeps the stroke inside the row: a 300×34 row at (0, 0) with no scroll
						// bar gets a 298×32 rectangle at (1, 1).
						int weight = 2;
						p.Width = weight;
						int x = e.RowBounds.Left + weight / 2;
						int y = e.RowBounds.Top + weight / 2;
						int width = e.RowBounds.Width - weight - scrollAdj;
						int height = e.RowBounds.Height - weight;

						e.Graphics.DrawRectangle(p, x, y, width, height);
					}
				}
				// Drawn after the orange border, so a clicked row that is also hovered shows blue.
				if (Rows[e.RowIndex].Selected && _isMouseOn)
				{
					using (Pen p = new Pen(Color.CornflowerBlue))
					{
						int weight = 2;
						p.Width = weight;
						int x = e.RowBounds.Left + weight / 2;
						int y = e.RowBounds.Top + weight / 2;
						int width = e.RowBounds.Width - weight - scrollAdj;
						int height = e.RowBounds.Height - weight;

						e.Graphics.DrawRectangle(p, x, y, width, height);
					}
				}
			}

		}


		/// <summary>
		/// The maximum width is the parent's width less the grid's left and right margins, or 0
		/// with no parent. Each visible column with an int Tag takes that percentage of it: parent
		/// 600 and margins 3 and 3 give 594, and Tag 25 gives 148. The width becomes the sum of
		/// visible column widths, the height the header height plus every row's height, and the
		/// size is left alone when docked to fill.
		/// </summary>
		private void BasicGrid_Resize(object sender, EventArgs e)
		{
			int width = 0;
			int height = 0;
			int maxWidth = 0;
			if (Parent != null) maxWidth = Parent.Width - Margin.Left - Margin.Right;
			if (ColumnHeadersVisible) height = ColumnHeadersHeight;
			foreach (DataGridViewColumn c in Columns)
			{
				if (c.Visible)
				{
					if (c.Tag is int)
						c.Width = (int)(maxWidth * ((int)c.Tag / 100f));
					width += c.Width;
				}
			}
			foreach (DataGridViewRow r in Rows)
			{
				height += r.Height;
			}
			if (Dock != DockStyle.Fill) Size = new Size(width, height);
		}

		/// <summary>
		/// A header click only clears the selection, and only with AlternateRows on. A click on a
		/// tagged check cell makes it the only checked cell among rows with an equal Tag in that
		/// column: with rows 0 and 2 keyed the same, clicking row 2 sets row 0 false and row 2
		/// true, and rows with other keys are untouched.
		/// </summary>
		private void grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex == -1)
			{
				if (_alternateRows) ClearSelection();
				return;
			}
			if (Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null & Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
			{
				for (int r = 0; r < Rows.Count; r++)
				{
					if (Equals(Rows[r].Cells[e.ColumnIndex].Tag, Rows[e.RowIndex].Cells[e.ColumnIndex].Tag))
						Rows[r].Cells[e.ColumnIndex].Value = (r == e.RowIndex);
				}
			}
		}

		private void grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// & binds tighter than &&, so the row test runs first and keeps header cells from
			// indexing Rows with -1. Only tagged cells of check columns are drawn as radio
			// buttons.
			if (e.RowIndex != -1 && Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null & Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
			{
				e.PaintBackground(e.ClipBounds, true);

				// A 14×14 radio centered in the cell: in a 32×34 cell at (0, 0) it sits at (9,
				// 10).
				Rectangle newRect = default(Rectangle);
				newRect.Width = 14;
				newRect.Height = 14;
				newRect.X = e.CellBounds.X + (e.CellBounds.Width - newRect.Width) / 2;
				newRect.Y = e.CellBounds.Y + (e.CellBounds.Height - newRect.Height) / 2;

				// A DBNull value is drawn unchecked; any other value is unboxed as bool.
				if (e.Value == DBNull.Value || !((bool)e.Value))
				{
					ControlPaint.DrawRadioButton(e.Graphics, newRect, ButtonState.Normal);
				}
				else
				{
					ControlPaint.DrawRadioButton(e.Graphics, newRect, ButtonState.Checked);
				}

				// Only the focus rectangle is left to the grid's painting; Handled stops the
				// default check box from being drawn.
				e.Paint(e.ClipBounds, DataGridViewPaintParts.Focus);

				e.Handled = true;
			}

			// With BorderedRows on, the header row (-1) and the first row (0) are painted here:
			// background and content, then a line along the top edge, and for row 0 also one along
			// the bottom. This also runs for a radio cell already painted above.
			if (e.RowIndex < 1 && _borderedRows)
			{
				e.Graphics.FillRectangle(new SolidBrush(e.CellStyle.BackColor), e.CellBounds);
				e.PaintContent(e.ClipBounds);
				e.Graphics.DrawLine(new Pen(new SolidBrush(GridColor)), e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Right - 1, e.CellBounds.Top);
				if (e.RowIndex == 0) e.Graphics.DrawLine(new Pen(new SolidBrush(GridColor)), e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);

				e.Handled = true;
			}

		}
		#endregion
	}
}
