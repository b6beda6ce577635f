/*
 * Hosts an editable grid of part-load rows and converts them to and from lists of
 * AirToWaterGridRow. Each row holds a load percentage, an optional weight, an air temperature and
 * a water-out temperature. Temperatures are shown in the units held by mSystem_converter; the
 * DataRow and DataRaw getters convert them to the base system through partload_converter, the
 * DataRow setter converts them back, and the MeasureSystem setter re-expresses rows and limits
 * when units change. Bad cells get error text instead of blocking focus. Leaving the grid,
 * pressing Return or adding a row sorts the rows and may raise RowChanged. With no scroll bars,
 * the grid's height is adjusted by hand as rows come and go.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.glycolData;
using static Aldenex.ChillerSelector.partLoad;
using Magellano.Properties;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using UnitsConversion;
using static UnitsConversion.Utilities;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class BasicAWPartloadBox : UserControl
    {
        /// <summary>
        /// Converter over the temperature table; every conversion between display units and
        /// base-system units goes through it.
        /// </summary>
        private Unit partload_converter;
        /// <summary>
        /// Unit codes for the displayed system; the Set methods in the MeasureSystem setter change
        /// this object in place.
        /// </summary>
        private MeasureSystem mSystem_converter;

        /// <summary>
        /// Limits kept in display units, so CellValidating can compare typed values directly. Until
        /// Setup runs they are all zero, and any nonzero temperature is flagged.
        /// </summary>
        private double ec_minimum;
        private double ec_maximum;
        private double ic_minimum;
        private double ic_maximum;

        /// <summary>
        /// Set by the KeyDown of a keystroke and read by the KeyPress of that same keystroke.
        /// </summary>
        bool numPadComma;

        /// <summary>
        /// Culture formatting read once at construction; used for every parse and by the key
        /// filter.
        /// </summary>
        NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
        /// <summary>
        /// Snapshot of the last cell that passed validation; grid_Validated raises RowChanged only
        /// while its Values is set.
        /// </summary>
        ValidatingRows validatedRow = new ValidatingRows();

        #region DataBinding

        /// <summary>
        /// These settings never appear in the grid; both row getters copy them unchanged into every
        /// row they build.
        /// </summary>
        public GlycolType GlycolType { get; set; }

        public int GlycolValue { get; set; }

        public int WaterFlow { get; set; }

        public double ThermalStep { get; set; }

        public double HeightASL { get; set; }

        public double Fouling { get; set; }

        [ReadOnly(true)]
        [Browsable(false)]
        public List<AirToWaterGridRow> DataRow
        {
            get
            {
                // Returns an empty list unless IsValidated passes, so callers get either every row
                // or none.
                AirToWaterGridRow row;
                List<AirToWaterGridRow> DataRow = new List<AirToWaterGridRow>();
                if (IsValidated())
                {
                    for (int i = 0; i < grid.Rows.Count; i++)
                    {
                        row = new AirToWaterGridRow();
                        row.Load = Convert.ToInt32(grid.Rows[i].Cells["Lp"].Value);
                        // With the weight column hidden, each row is treated as weighing 100.
                        row.Weight = showAverageEfficiency.Checked ? Convert.ToInt32(grid.Rows[i].Cells["wEf"].Value) : 100;
                        // Cell text is parsed with the current culture, then converted from
                        // display units to base-system units.
                        row.AirTemperature = partload_converter.Convert(double.Parse(grid.Rows[i].Cells["Ec"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.AirTemperature, (int)AldenexSystem.AirTemperature).Value;
                        row.WaterOut = partload_converter.Convert(double.Parse(grid.Rows[i].Cells["Ic"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature, (int)AldenexSystem.WaterTemperature).Value;
                        row.WaterFlow = WaterFlow;
                        row.WaterDT = ThermalStep;
                        row.Fouling = Fouling;
                        row.HeightASL = HeightASL;
                        row.Glycol = GlycolValue;
                        row.GlycolType = GlycolType;
                        // A non-null Tag on the icon cell marks a locked row.
                        row.Locked = grid.Rows[i].Cells[0].Tag == null ? false : true;

                        DataRow.Add(row);
                    }
                }
                return DataRow;
            }
            set
            {
                // An empty list leaves the grid untouched, which the MeasureSystem setter relies
                // on when DataRow was invalid.
                if (value.Count == 0)
                {
                    return;
                }

                // Each row adds one row height, because the grid never scrolls. For example, three
                // rows of height 22 add 66 pixels.
                if (grid.Rows.Count == 0)
                {
                    grid.Rows.Add(value.Count);
                    grid.Height += grid.Rows.Count * grid.Rows[0].Height;
                }
                else if (grid.Rows.Count != value.Count)
                {
                    // When the count differs, every row is removed, locked or not, and rebuilt
                    // from value, whose Locked flags restore any lock.
                    int height = grid.Rows.Count * grid.Rows[0].Height;
                    grid.Rows.Clear();
                    grid.Height -= height;
                    grid.Rows.Add(value.Count);
                    grid.Height += grid.Rows.Count * grid.Rows[0].Height;
                }

                for (int i = 0; i < value.Count; i++)
                {
                    // For a hidden entry the row is still created or kept, but its cells keep
                    // whatever they held before; new rows stay empty.
                    if (!value[i].Hide)
                    {
                        grid.Rows[i].Cells["Lp"].Value = value[i].Load;
                        grid.Rows[i].Cells["wEf"].Value = value[i].Weight;
                        // The cell receives the string form of the conversion result, in display
                        // units.
                        grid.Rows[i].Cells["Ec"].Value = partload_converter.Convert(value[i].AirTemperature, (int)AldenexSystem.AirTemperature, (int)mSystem_converter.AirTemperature).ToString();
                        grid.Rows[i].Cells["Ic"].Value = partload_converter.Convert(value[i].WaterOut, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).ToString();
                        if (value[i].Locked)
                        {
                            // A locked row is read-only except for its weight cell, and its icon
                            // becomes a lock, which grid_CellClick will not delete.
                            grid.Rows[i].ReadOnly = true;
                            grid.Rows[i].Cells[2].ReadOnly = false;
                            grid.Rows[i].Cells[0].Tag = 1;
                            grid.Rows[i].Cells[0].Value = Resources.lock_close;
                        }
                        else
                        {
                            grid.Rows[i].ReadOnly = false;
                            grid.Rows[i].Cells[0].Tag = null;
                            grid.Rows[i].Cells[0].Value = Resources.delete;
                        }
                    }
                }
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public List<AirToWaterGridRow> DataRaw
        {
            // Builds the same rows as DataRow but skips IsValidated, so every Ec and Ic cell must
            // hold text that parses under the current culture.
            get
            {
                AirToWaterGridRow row;
                List<AirToWaterGridRow> DataRaw = new List<AirToWaterGridRow>();

                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    row = new AirToWaterGridRow();
                    row.Load = Convert.ToInt32(grid.Rows[i].Cells["Lp"].Value);
                    row.Weight = showAverageEfficiency.Checked ? Convert.ToInt32(grid.Rows[i].Cells["wEf"].Value) : 100;
                    row.AirTemperature = partload_converter.Convert(double.Parse(grid.Rows[i].Cells["Ec"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.AirTemperature, (int)AldenexSystem.AirTemperature).Value;
                    row.WaterOut = partload_converter.Convert(double.Parse(grid.Rows[i].Cells["Ic"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature, (int)AldenexSystem.WaterTemperature).Value;
                    row.WaterFlow = WaterFlow;
                    row.WaterDT = ThermalStep;
                    row.Fouling = Fouling;
                    row.HeightASL = HeightASL;
                    row.Glycol = GlycolValue;
                    row.GlycolType = GlycolType;
                    row.Locked = grid.Rows[i].Cells[0].Tag == null ? false : true;

                    DataRaw.Add(row);
                }
                return DataRaw;
            }
        }

        [Browsable(false)]
        public MeasureSystems MeasureSystem
        {
            get
            {
                return mSystem_converter.UsedMeasureSystem;
            }
            set
            {
                // Rows are read in the old unit system before switching, then written back after,
                // so each temperature is converted old system to base to new; if any cell is
                // invalid, DataRow returns an empty list and each parseable temperature cell is
                // converted in place instead.
                List<AirToWaterGridRow> rows = DataRow;
                // The old unit codes are copied as integers before the switch, because the switch
                // changes the object they are read from.
                int oldAir = (int)mSystem_converter.AirTemperature;
                int oldWater = (int)mSystem_converter.WaterTemperature;

                switch (value)
                {
                    case MeasureSystems.ALDENEX_SYSTEM:
                        mSystem_converter.SetAldenexSystem();
                        break;
                    // Only this case swaps in the session's user system object; the others reset
                    // the current object.
                    case MeasureSystems.USER_SYSTEM:
                        mSystem_converter = MySession.Current.UserSystem;
                        break;
                    case MeasureSystems.IMPERIAL:
                        mSystem_converter.SetImperialSystem();
                        break;
                    case MeasureSystems.INTERNATIONAL:
                        mSystem_converter.SetInternationalSystem();
                        break;
                    // An unknown value returns before any header, limit or cell is touched.
                    default:
                        return;
                }

                grid.Columns[3].HeaderText = Selection.tempAirbsExt + Environment.NewLine + partload_converter.Convert((int)mSystem_converter.AirTemperature).UnitSymbol;

                grid.Columns[4].HeaderText = Selection.tempWaterOut + Environment.NewLine + partload_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;

                // Limits were stored in the old display units, so they are converted back to
                // base-system units before being run through Setup again.
                Setup(partload_converter.Convert(ec_minimum, oldAir, (int)AldenexSystem.AirTemperature).Value,
                      partload_converter.Convert(ec_maximum, oldAir, (int)AldenexSystem.AirTemperature).Value,
                      partload_converter.Convert(ic_minimum, oldWater, (int)AldenexSystem.WaterTemperature).Value,
                      partload_converter.Convert(ic_maximum, oldWater, (int)AldenexSystem.WaterTemperature).Value);

                // Fallback for an invalid grid: each temperature cell that parses is converted
                // directly from the old units to the new ones, and the rest are left as typed.
                if (rows.Count == 0)
                {
                    foreach (DataGridViewRow r in grid.Rows)
                    {
                        ConvertCell(r.Cells["Ec"], oldAir, (int)mSystem_converter.AirTemperature);
                        ConvertCell(r.Cells["Ic"], oldWater, (int)mSystem_converter.WaterTemperature);
                    }
                }

                DataRow = rows;
            }
        }

        /// <summary>
        /// The count covers every row, filled or not.
        /// </summary>
        public int GetRowsCount
        {
            get
            {
                return grid.Rows.Count;
            }
        }

        public bool IsWeightedAverageEfficiencyShown
        {
            get
            {
                return showAverageEfficiency.Checked;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Column headers and value types are set only at run time, because they read localized
        /// text and session units that are not available in the designer.
        /// </summary>
        public BasicAWPartloadBox()
        {
            InitializeComponent();

            showAverageEfficiency.Text = Selection.PartLoad_showAverageEfficiency;
            this.newrow.Text = Selection.PartLoad_NewRow;
            legend.Text = Selection.PartLoad_full_load_conditions;

            WaterFlow = 0;
            Fouling = 0;
            HeightASL = 0;
            ThermalStep = 0;
            GlycolValue = 0;
            GlycolType = GlycolType.ETHYL_EG;

            // The converter is created before the session system is read, since the runtime
            // headers below need both.
            partload_converter = new Unit(UnitTable.TemperatureTable);
            mSystem_converter = MySession.Current.AppSystem;

            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                grid.Columns[1].HeaderText = Selection.PartLoad_LoadSteps + Environment.NewLine + "%";
                grid.Columns[1].ValueType = typeof(int);
                grid.Columns[2].HeaderText = Selection.PartLoad_WeightCoeff + Environment.NewLine + "%";
                grid.Columns[2].ValueType = typeof(int);
                // The weight column starts hidden, matching the unchecked box;
                // ShowAverageEfficiency_CheckedChanged toggles it.
                grid.Columns[2].Visible = false;
                grid.Columns[3].HeaderText = Selection.tempAirbsExt + Environment.NewLine + partload_converter.Convert((int)mSystem_converter.AirTemperature).UnitSymbol;
                grid.Columns[3].ValueType = typeof(double);
                // Temperatures display with one decimal, for example 7 shows as 7.0.
                grid.Columns[3].DefaultCellStyle.Format = "0.0";
                grid.Columns[4].HeaderText = Selection.tempWaterOut + Environment.NewLine + partload_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[4].ValueType = typeof(double);
                grid.Columns[4].DefaultCellStyle.Format = "0.0";
            }

            showAverageEfficiency.CheckedChanged += ShowAverageEfficiency_CheckedChanged;

            // Starts the manual height bookkeeping with the header; rows add their own height
            // later.
            grid.Height += grid.ColumnHeadersHeight;
        }

        private void ShowAverageEfficiency_CheckedChanged(object sender, EventArgs e)
        {
            grid.Columns[2].Visible = showAverageEfficiency.Checked;

            // Finds the first row with a Tag, which is a locked row, and reopens its weight cell,
            // since locking makes the whole row read-only.
            var rowUnlocked = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(o => o.Cells[0].Tag != null);
            if (grid.Rows.Count > 0 && rowUnlocked != null)
            {
                grid.Rows[rowUnlocked.Index].Cells[2].ReadOnly = false;
            }
        }

        /// <summary>
        /// Keeps a locked row if there is one. Otherwise it empties the grid and shrinks the height
        /// by every row.
        /// </summary>
        public void ClearGrid()
        {
            // The locked row is held by reference, so its shifting index is re-read on each pass
            // of the loop.
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(o => o.Cells[0].Tag != null);

            if (row != null)
            {
                if (grid.Rows.Count > 1)
                {
                    // The height drops by all rows but one. For example, with three rows and the
                    // lock at index 0, i runs 2 then 1, both are removed, and the grid loses two
                    // row heights.
                    int h = (grid.Rows.Count - 1) * grid.Rows[0].Height;
                    for (int i = grid.Rows.Count - 1; i > 0; i--)
                    {
                        if (row.Index != i)
                        {
                            grid.Rows.RemoveAt(i);
                        }
                    }
                    grid.Height -= h;
                }
            }
            else
            {
                if (grid.Rows.Count > 0)
                {
                    int height = grid.Rows.Count * grid.Rows[0].Height;
                    grid.Rows.Clear();
                    grid.Height -= height;
                }
            }
        }

        /// <summary>
        /// An empty grid passes, so the DataRow getter then returns an empty list.
        /// </summary>
        public bool IsValidated()
        {
            for (int i = 0; i < grid.Rows.Count; i++)
            {
                for (int j = 1; j < grid.Columns.Count; j++)
                {
                    if (j != 2 || showAverageEfficiency.Checked)
                    {
                        // The weight column is only checked while it is shown; a cell fails on
                        // error text or a null value. Column 0 holds only the delete or lock
                        // icon, which a row added by the new-row button does not have.
                        if (!String.IsNullOrEmpty(grid.Rows[i].Cells[j].ErrorText) | grid.Rows[i].Cells[j].Value == null)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A cell that is empty or doesn't parse is left unchanged. A converted cell receives the
        /// numeric value, not a string.
        /// </summary>
        private void ConvertCell(DataGridViewCell cell, int fromUnit, int toUnit)
        {
            double v;
            if (cell.Value != null && double.TryParse(cell.Value.ToString(), NumberStyles.Float, numberFormatInfo, out v))
            {
                cell.Value = partload_converter.Convert(v, fromUnit, toUnit).Value;
            }
        }

        /// <summary>
        /// Clears the grid first when asked, then sets the limits as the four-argument overload
        /// does.
        /// </summary>
        public void Setup(double air_minimum, double air_maximum, double water_minimum, double water_maximum, bool clearGrid)
        {
            if (clearGrid)
            {
                ClearGrid();
            }

            Setup(air_minimum, air_maximum, water_minimum, water_maximum);
        }

        /// <summary>
        /// Arguments are in base-system units and are stored converted to the displayed units. For
        /// example, limits of -10 and 45 stay -10 and 45 while the display uses the base units.
        /// </summary>
        public void Setup(double air_minimum, double air_maximum, double water_minimum, double water_maximum)
        {
            ec_minimum = partload_converter.Convert(air_minimum, (int)AldenexSystem.AirTemperature, (int)mSystem_converter.AirTemperature).Value;
            ec_maximum = partload_converter.Convert(air_maximum, (int)AldenexSystem.AirTemperature, (int)mSystem_converter.AirTemperature).Value;

            ic_minimum = partload_converter.Convert(water_minimum, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).Value;
            ic_maximum = partload_converter.Convert(water_maximum, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).Value;

        }


        /// <summary>
        /// With no text given, the generic bad-values message is used. Indices out of range are
        /// ignored without error.
        /// </summary>
        public void RaiseError(int RowIndex, int ColumnIndex, string ErrorText = null)
        {
            if (ErrorText == null)
            {
                ErrorText = Selection.PartLoad_BadValues;
            }
            if (RowIndex >= 0 && RowIndex < grid.Rows.Count && ColumnIndex >= 0 && ColumnIndex < grid.Columns.Count)
            {
                grid.Rows[RowIndex].Cells[ColumnIndex].ErrorText = ErrorText;
            }
        }

        #endregion

        #region Handled events

        /// <summary>
        /// Return runs the same sort-and-notify step as leaving the grid, then passes the key on
        /// for normal handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                grid_Validated(grid, new EventArgs());
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the icon column of an unlocked row deletes it. A header click has RowIndex -1
            // and is ignored, and locked rows carry a Tag.
            if (e.ColumnIndex == 0 && e.RowIndex >= 0 && grid.Rows[e.RowIndex].Cells[0].Tag == null)
            {
                grid.Height -= grid.Rows[0].Height;
                grid.Rows.RemoveAt(e.RowIndex);
            }
        }

        private void grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                return;
            }

            // Reset on every data-cell validation, so a failed or weight-only edit leaves Values
            // null and suppresses RowChanged.
            validatedRow = new ValidatingRows();

            double value;
            // When the parse fails, value is 0, so a load cell also fails its 1 to 100 range check
            // below.
            e.Cancel = !double.TryParse(e.FormattedValue.ToString(), NumberStyles.Float, numberFormatInfo, out value);

            if (e.ColumnIndex == 1)
            {
                if (value < 1 || value > 100)
                {
                    e.Cancel = true;
                }
            }

            // The weights of all rows must add to 100. The edited cell uses the typed text rounded
            // to a whole number, other rows use their shown text, and any text that doesn't parse
            // counts as 0. For example, 50, 30 and 20 clear the error on every row, while 50, 30
            // and 25 sum to 105 and flag every row.
            if (e.ColumnIndex == 2 && showAverageEfficiency.Checked)
            {
                // control weighedAverage efficiency
                int sum = 0;
                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    if (i == e.RowIndex)
                    {
                        if (double.TryParse(e.FormattedValue.ToString(), NumberStyles.Float, numberFormatInfo, out value))
                        {
                            grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = Math.Round(value, 0);
                        }
                    }
                    else
                    {
                        double.TryParse(grid.Rows[i].Cells[2].FormattedValue.ToString(), NumberStyles.Float, numberFormatInfo, out value);
                    }
                    sum += (int)value;
                }

                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    grid.Rows[i].Cells[2].ErrorText = sum == 100 ? string.Empty : Selection.PartLoad_BadWeights;
                }

                // The weight path returns here, so it never records validatedRow and never runs
                // the shared error handling below.
                return;
            }

            if (e.ColumnIndex == 3)
            {
                if (value < ec_minimum || value > ec_maximum)
                {
                    e.Cancel = true;
                }
            }

            if (e.ColumnIndex == 4)
            {
                if (value < ic_minimum || value > ic_maximum)
                {
                    e.Cancel = true;
                }
            }

            // Cancel is turned into error text and then cleared, so focus can still leave a bad
            // cell. IsValidated later rejects the row through that text.
            if (e.Cancel)
            {
                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = Selection.PartLoad_BadValues;
                e.Cancel = false;
            }
            else
            {
                validatedRow.Row = e.RowIndex;
                validatedRow.Column = e.ColumnIndex;

                if (e.ColumnIndex == 1)
                {
                    // Loads are stored as whole numbers. For example, 42.6 becomes 43.
                    grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = (int)Math.Round(value, 0);
                }
                else
                {
                    grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = value;
                }

                // Snapshot of the four data cells in column order, taken after the new value is
                // written.
                validatedRow.Values = new object[] { grid.Rows[e.RowIndex].Cells[1].Value, grid.Rows[e.RowIndex].Cells[2].Value, grid.Rows[e.RowIndex].Cells[3].Value, grid.Rows[e.RowIndex].Cells[4].Value };

                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = String.Empty;
            }
        }

        private void grid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The key filter is attached only when editing a column past the load column.
            if (grid.CurrentCell.ColumnIndex > 1)
            {
                var txt = e.Control as TextBox;
                txt.KeyDown += new KeyEventHandler(grid_CellKeyDown);
                txt.KeyPress += new KeyPressEventHandler(grid_CellKeyPress);
            }
        }

        private void grid_CellKeyDown(object sender, KeyEventArgs e)
        {
            // Records whether the keystroke came from the numeric keypad decimal key, so KeyPress
            // can substitute the culture's separator.
            numPadComma = false;
            if (e.KeyCode == Keys.Decimal)
            {
                numPadComma = true;
            }
        }

        private void grid_CellKeyPress(object sender, KeyPressEventArgs e)
        {
            // Raises this control's own KeyPress with the same arguments before filtering.
            base.OnKeyPress(e);

            string decimalSeparator = numberFormatInfo.NumberDecimalSeparator;
            string groupSeparator = numberFormatInfo.NumberGroupSeparator;
            string negativeSign = numberFormatInfo.NegativeSign;

            string keyInput = e.KeyChar.ToString();

            if (numPadComma)
            {
                keyInput = decimalSeparator;
                // char.Parse needs the culture's decimal separator to be exactly one character.
                e.KeyChar = char.Parse(decimalSeparator);
            }

            // Accepts digits, the decimal and group separators, the negative sign and backspace;
            // any other key is swallowed by setting Handled.
            if (Char.IsDigit(e.KeyChar))
            {
                // Digits are OK
            }
            else if (keyInput.Equals(decimalSeparator) || keyInput.Equals(groupSeparator) || keyInput.Equals(negativeSign))
            {
                // Decimal separator is OK; not for 1st 2nd column
                if ((grid.CurrentCell.ColumnIndex == 1 || grid.CurrentCell.ColumnIndex == 2) && keyInput.Equals(decimalSeparator))
                {
                    e.Handled = true;
                }
            }
            else if (e.KeyChar == (char)Keys.Back)
            {
                // Backspace key is OK
            }
            else
            {
                // Not OK
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clears only the row-level error text; cell error texts set during validation remain.
        /// </summary>
        private void grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            grid.Rows[e.RowIndex].ErrorText = string.Empty;
        }

        private void grid_Validated(object sender, EventArgs e)
        {
            if (grid.Rows.Count == 0)
            {
                return;
            }

            // The first row with a Tag, meaning a locked row, is passed to the comparer by index.
            DataGridViewRow rowUnlocked = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(o => o.Cells[0].Tag != null);

            try
            {
                // Rows sort by load, then air temperature, then water temperature, each compared
                // as a number in descending order.
                var columnCompare = new List<ColumnSortInfo>
                    {
                        new ColumnSortInfo("Lp", SortOrder.Descending, ColumnSortInfo.ValueConversion.ToNumber),
                        new ColumnSortInfo("Ec", SortOrder.Descending, ColumnSortInfo.ValueConversion.ToNumber),
                        new ColumnSortInfo("Ic", SortOrder.Descending, ColumnSortInfo.ValueConversion.ToNumber)
                    };

                var mcCompare = new MultiColumnComparer(columnCompare, rowUnlocked.Index);

                grid.Sort(mcCompare);
            }
            catch (Exception ex)
            {
                // Any failure while building the comparer or sorting is logged, and the rows keep
                // their current order.
                Logger.WriteLine("AW partload error: " + ex.Message, true);
            }

            // Values is not cleared after raising the event. A later Validated or Return raises
            // RowChanged again with the same snapshot until the next validation replaces it.
            if (validatedRow.Values != null)
            {
                OnValidated(validatedRow);
            }
        }

        /// <summary>
        /// Row and Column are indices from before the sort in grid_Validated, so the row may have
        /// moved by the time handlers run. Values holds the load, weight, air and water cells.
        /// </summary>
        public class ValidatingRows : EventArgs
        {
            public int Row { get; set; }
            public int Column { get; set; }
            public object[] Values { get; set; }
        }

        protected virtual void OnValidated(ValidatingRows e)
        {
            RowChanged?.Invoke(this, e);
        }

        public event EventHandler<ValidatingRows> RowChanged;

        /// <summary>
        /// The new row copies the previous row's temperatures, but its load and weight stay empty,
        /// so IsValidated fails until they are filled in. It is then selected and the usual
        /// sort-and-notify step runs.
        /// </summary>
        private void newrow_Click(object sender, EventArgs e)
        {
            grid.Rows.Add();
            grid.Height += grid.Rows[0].Height;
            if (grid.Rows.Count > 1)
            {
                grid.Rows[grid.Rows.Count - 1].Cells[3].Value = grid.Rows[grid.Rows.Count - 2].Cells[3].Value;
                grid.Rows[grid.Rows.Count - 1].Cells[4].Value = grid.Rows[grid.Rows.Count - 2].Cells[4].Value;
            }
            grid.Rows[grid.Rows.Count - 1].Selected = true;

            grid_Validated(grid, new EventArgs());
        }

        #endregion
    }
}
