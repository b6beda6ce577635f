/*
 * Provides a Windows Forms user control for editing part-load rows in a grid. Each row holds a
 * load percent, an outdoor air temperature, a water inlet temperature and a water outlet
 * temperature. Setup stores the allowed limits in the display units, and CellValidating checks
 * each edited cell against them. A failing cell gets error text instead of a blocked edit, which
 * keeps IsValidated false until it is corrected. DataRow converts between the grid's display units
 * and the base unit system in both directions, and MeasureSystem changes the display units while
 * keeping the rows' values. The grid has no scrollbars, so every method that adds or removes rows
 * also adjusts the grid height by hand.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.glycolData;
using static Aldenex.ChillerSelector.partLoad;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using MetroFramework.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using UnitsConversion;
using static Aldenex.ChillerSelector.Calculator;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;
using Message = System.Windows.Forms.Message;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    /// <summary>
    /// The grid's columns are read both by index (0 icon, 1 Lp, 2 Ec, 3 Wi, 4 Wo) and by name, so
    /// reordering or renaming a column in InitializeComponent breaks validation and the row
    /// conversion.
    /// </summary>
    public class BasicAWPartloadBox4AHRI : UserControl
    {
        #region Fields

        /// <summary>
        /// Converts absolute temperatures between unit codes, which are the measure system's enum
        /// values cast to int. It also supplies the unit symbols shown in the column headers.
        /// </summary>
        private Unit temperature_converter;
        /// <summary>
        /// Used only for the water delta limits dt_minimum and dt_maximum. The grid's absolute
        /// temperatures go through temperature_converter instead.
        /// </summary>
        private Unit temperatureDiff_converter;
        /// <summary>
        /// Current display unit system. MeasureSystem either resets this object to another system
        /// or replaces it with the session's user system.
        /// </summary>
        private MeasureSystem mSystem_converter;
        /// <summary>
        /// All limits are held in the current display units. ec applies to the air column, ic to
        /// the water-out column, and dt to the load-scaled water delta. Until Setup runs they are
        /// all zero, so only a temperature of exactly 0 passes the column 2 and column 4 checks.
        /// </summary>
        private double ec_minimum, ec_maximum, ic_minimum, ic_maximum, dt_minimum, dt_maximum;
        /// <summary>
        /// Set by grid_CellKeyDown and read by grid_CellKeyPress for the same keystroke, which
        /// turns a keypad decimal key into the culture separator.
        /// </summary>
        private bool numPadComma = false;
        /// <summary>
        /// Backing field for IsFirstRowLocked. Assigning it directly skips the row 0 read-only and
        /// icon updates that the property setter performs.
        /// </summary>
        private bool firstRowLocked = false;
        /// <summary>
        /// The glycol, flow, altitude and fouling fields are not shown in the grid. They are copied
        /// into every row built by DataRow and DataRaw.
        /// </summary>
        private GlycolType glycol_type;
        private int glycol_value;
        private int water_flow;
        private double thermal_step;
        private double heightASL;
        private double fouling;

        #endregion Fields

        #region Private Fields

        /// <summary>
        /// The initial instance has null Values, so grid_Validated raises nothing until some cell
        /// has passed validation.
        /// </summary>
        private ValidatingRows validatedRow = new ValidatingRows();
        /// <summary>
        /// Taken from the culture current at construction, so parsing and key filtering keep this
        /// culture even if the thread culture changes later.
        /// </summary>
        private NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Builds the layout, then localizes the button, the legend and the column headers for the
        /// session's display units.
        /// </summary>
        public BasicAWPartloadBox4AHRI()
        {
            // Must run first, because it creates the grid and the columns indexed below.
            InitializeComponent();

            newrow.Text = Selection.PartLoad_NewRow;
            legend.Text = Selection.PartLoad_full_load_conditions_AHRI;

            temperature_converter = new Unit(UnitTable.TemperatureTable);
            temperatureDiff_converter = new Unit(UnitTable.TemperatureDiffTable);
            // The display units start as the session's application system. Setup and DataRow both
            // convert against this object.
            mSystem_converter = MySession.Current.AppSystem;

            // In the designer the header text and cell types from InitializeComponent are kept,
            // and only the height adjustment below runs.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                // Each header is a title and a unit on a second line. The header style wraps text
                // and the header height autosizes, so both lines fit.
                grid.Columns[1].HeaderText = Selection.PartLoad_LoadSteps + Environment.NewLine + "%";
                // Column 1 is typed int and columns 2 to 4 are typed double, matching the values
                // CellValidating writes back after parsing.
                grid.Columns[1].ValueType = typeof(int);

                grid.Columns[2].HeaderText = Selection.tempAirbsExt + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.AirTemperature).UnitSymbol;
                grid.Columns[2].ValueType = typeof(double);
                grid.Columns[2].DefaultCellStyle.Format = "0.0";

                grid.Columns[3].HeaderText = Selection.tempWaterIn + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[3].ValueType = typeof(double);
                grid.Columns[3].DefaultCellStyle.Format = "0.0";

                grid.Columns[4].HeaderText = Selection.tempWaterOut + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[4].ValueType = typeof(double);
                grid.Columns[4].DefaultCellStyle.Format = "0.0";
            }
            // The grid starts 20 pixels tall. Adding the header height here starts the pattern the
            // other methods follow: header height plus one row height per row.
            grid.Height = grid.Height + grid.ColumnHeadersHeight;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Reading converts each grid row from display units to the base system, and writing
        /// performs the reverse conversion. A read followed by a write is how MeasureSystem
        /// re-expresses rows in new units.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public List<AirToWaterGridRow> DataRow
        {
            get
            {
                AirToWaterGridRow rowData;
                List<AirToWaterGridRow> tmp = new List<AirToWaterGridRow>();

                // Returns an empty list while any cell is empty or flagged, so callers never
                // receive partially parsed rows.
                if (this.IsValidated())
                {
                    for (int i = 0; i < grid.Rows.Count; i++)
                    {
                        rowData = new AirToWaterGridRow();
                        // Load cells hold an int after validation or the value written by the
                        // setter. Convert.ToInt32 accepts either form.
                        rowData.Load = Convert.ToInt32(grid.Rows[i].Cells["Lp"].Value);
                        // Every row is given weight 100, whatever its load.
                        rowData.Weight = 100;
                        // Cell text is in the display unit system and is converted back to the
                        // base system; water temperatures are kept to two decimals.
                        rowData.AirTemperature = temperature_converter.Convert(double.Parse(grid.Rows[i].Cells["Ec"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.AirTemperature, (int)AldenexSystem.AirTemperature).Value;
                        rowData.WaterIn = Math.Round(temperature_converter.Convert(double.Parse(grid.Rows[i].Cells["Wi"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature, (int)AldenexSystem.WaterTemperature).FullValue, 2);
                        rowData.WaterOut = Math.Round(temperature_converter.Convert(double.Parse(grid.Rows[i].Cells["Wo"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature, (int)AldenexSystem.WaterTemperature).FullValue, 2);
                        // The same flow value from WaterFlow goes to every row.
                        rowData.WaterFlow = water_flow;
                        // The delta sign follows OperatingMode. In cooling, 12 in and 7 out give
                        // 5; in heating, 40 in and 45 out also give 5. Until the setter runs,
                        // OperatingMode keeps its default enum value.
                        if (this.OperatingMode == OperatingMode.Cooling)
                        {
                            rowData.WaterDT = Math.Round(rowData.WaterIn - rowData.WaterOut, 2);
                        }
                        else
                        {
                            rowData.WaterDT = Math.Round(rowData.WaterOut - rowData.WaterIn, 2);
                        }
                        rowData.Fouling = this.fouling;
                        rowData.HeightASL = this.heightASL;
                        // The first row always reports zero glycol; later rows carry the
                        // configured glycol value.
                        rowData.Glycol = i == 0 ? 0 : glycol_value;
                        rowData.GlycolType = this.glycol_type;

                        tmp.Add(rowData);
                    }

                }

                // The list is also empty when the grid has no rows, so an empty result does not by
                // itself mean a validation failure.
                return tmp;
            }
            // Replaces the whole grid from a list in base units, converting each value to the
            // current display units.
            set
            {
                // ClearGrid keeps row 0 while the lock is on, so the lock is dropped first to
                // empty the grid completely, then restored before rows are refilled.
                bool firstLocked = this.IsFirstRowLocked;
                this.IsFirstRowLocked = false;
                this.ClearGrid();
                this.IsFirstRowLocked = firstLocked;

                // After an empty list the grid has no rows but the lock flag remains set.
                // CellClick and CellValidating read that flag, so they still treat a later row 0
                // as locked.
                if (value.Count == 0)
                {
                    return;
                }

                // Rows are only added when the grid is empty; with at least one row left, indexing
                // value[i] beyond the existing rows would fail.
                if (grid.Rows.Count == 0)
                {
                    // Adds value.Count empty rows in a single call, so the loop below can fill
                    // them by index.
                    grid.Rows.Add(value.Count);
                    // The grid has no scrollbars, so its height grows by one row height per added
                    // row to show every row.
                    this.grid.Height = this.grid.Height + (grid.Rows.Count * grid.Rows[0].Height);
                }

                for (int i = 0; i < value.Count; i++)
                {
                    // A hidden row stays in the grid with null cells. IsValidated therefore fails
                    // and DataRow returns empty until that row is filled or deleted.
                    if (!value[i].Hide)
                    {
                        // The operating mode is inferred from each visible row, so the last
                        // visible row decides the mode used by validation and by DataRow.
                        if (value[i].WaterOut < value[i].WaterIn)
                        {
                            OperatingMode = OperatingMode.Cooling;
                        }
                        else
                        {
                            OperatingMode = OperatingMode.Heating;
                        }
                        // The load is written unconverted, because a percent has no unit system.
                        grid.Rows[i].Cells["Lp"].Value = value[i].Load;
                        // The cells receive the converter result's text. The getters parse that
                        // text back with the current number format, so the round trip depends on
                        // both using the same decimal separator.
                        grid.Rows[i].Cells["Ec"].Value = temperature_converter.Convert(value[i].AirTemperature, (int)AldenexSystem.AirTemperature, (int)mSystem_converter.AirTemperature).ToString();
                        grid.Rows[i].Cells["Wi"].Value = temperature_converter.Convert(value[i].WaterIn, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).ToString();
                        grid.Rows[i].Cells["Wo"].Value = temperature_converter.Convert(value[i].WaterOut, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).ToString();

                        // Re-applying the lock after row 0 is filled makes it read-only and shows
                        // the lock icon on the new content.
                        if (i == 0 && firstRowLocked)
                        {
                            this.IsFirstRowLocked = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same conversion as DataRow but without the validation check, so an empty or unparsable
        /// cell makes this getter throw.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public List<AirToWaterGridRow> DataRaw
        {
            get
            {
                AirToWaterGridRow rowData;
                List<AirToWaterGridRow> tmp = new List<AirToWaterGridRow>();

                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    rowData = new AirToWaterGridRow();
                    rowData.Load = Convert.ToInt32(grid.Rows[i].Cells["Lp"].Value);
                    rowData.Weight = 100;
                    rowData.AirTemperature = temperature_converter.Convert(double.Parse(grid.Rows[i].Cells["Ec"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.AirTemperature, (int)AldenexSystem.AirTemperature).Value;
                    rowData.WaterIn = Math.Round(temperature_converter.Convert(double.Parse(grid.Rows[i].Cells["Wi"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature, (int)AldenexSystem.WaterTemperature).FullValue, 2);
                    rowData.WaterOut = Math.Round(temperature_converter.Convert(double.Parse(grid.Rows[i].Cells["Wo"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature, (int)AldenexSystem.WaterTemperature).FullValue, 2);
                    rowData.WaterFlow = water_flow;
                    if (this.OperatingMode == OperatingMode.Cooling)
                    {
                        rowData.WaterDT = Math.Round(rowData.WaterIn - rowData.WaterOut, 2);
                    }
                    else
                    {
                        rowData.WaterDT = Math.Round(rowData.WaterOut - rowData.WaterIn, 2);
                    }
                    rowData.Fouling = this.fouling;
                    rowData.HeightASL = this.heightASL;
                    // Like DataRow, row 0 reports zero glycol and later rows report glycol_value.
                    rowData.Glycol = i == 0 ? 0 : glycol_value;
                    rowData.GlycolType = this.glycol_type;

                    tmp.Add(rowData);
                }
                return tmp;
            }
        }

        /// <summary>
        /// Only the DataRow setter changes this value. CellValidating and both getters use it to
        /// choose the sign of the water delta.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public OperatingMode OperatingMode { get; private set; }

        /// <summary>
        /// Reading returns the unit system in use. Writing switches the unit system and
        /// re-expresses headers, limits and rows in the new units.
        /// </summary>
        [Browsable(false)]
        public MeasureSystems MeasureSystem
        {
            get { return mSystem_converter.UsedMeasureSystem; }
            set
            {
                // Rows are read in the old unit system before switching and rewritten afterwards,
                // so stored values convert to the new units instead of being reinterpreted.
                List<AirToWaterGridRow> tmp = DataRow;
                // The old unit codes are captured before the switch, because afterwards
                // mSystem_converter reports the new units. These codes are the source units for
                // the limit and cell conversions below.
                int oldAir = (int)mSystem_converter.AirTemperature, oldWater = (int)mSystem_converter.WaterTemperature, oldDiff = (int)mSystem_converter.WaterTemperatureDiff;
                switch (value)
                {
                    case MeasureSystems.Aldenex:
                        mSystem_converter.SetAldenexSystem();
                        break;
                    case MeasureSystems.User:
                        // The user system replaces the reference, unlike the other cases, which
                        // reset the current object in place.
                        mSystem_converter = MySession.Current.UserSystem;
                        break;
                    case MeasureSystems.Imperial:
                        mSystem_converter.SetImperialSystem();
                        break;
                    case MeasureSystems.International:
                        mSystem_converter.SetInternationalSystem();
                        break;
                    default:
                        // An unknown system leaves units, headers and rows unchanged.
                        return;
                }
                // Headers are rebuilt so their unit symbols match the new system.
                grid.Columns[2].HeaderText = Selection.tempAirbsExt + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.AirTemperature).UnitSymbol;
                grid.Columns[3].HeaderText = Selection.tempWaterIn + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[4].HeaderText = Selection.tempWaterOut + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;

                // The limits are kept in the shown units, so they follow the switch too.
                ec_minimum = temperature_converter.Convert(ec_minimum, oldAir, (int)mSystem_converter.AirTemperature).Value;
                ec_maximum = temperature_converter.Convert(ec_maximum, oldAir, (int)mSystem_converter.AirTemperature).Value;
                ic_minimum = temperature_converter.Convert(ic_minimum, oldWater, (int)mSystem_converter.WaterTemperature).Value;
                ic_maximum = temperature_converter.Convert(ic_maximum, oldWater, (int)mSystem_converter.WaterTemperature).Value;
                dt_minimum = temperatureDiff_converter.Convert(dt_minimum, oldDiff, (int)mSystem_converter.WaterTemperatureDiff).Value;
                dt_maximum = temperatureDiff_converter.Convert(dt_maximum, oldDiff, (int)mSystem_converter.WaterTemperatureDiff).Value;

                // While a cell is empty or flagged, DataRow is empty and writing it back would clear
                // the grid, so the rows stay and each parseable temperature cell is converted in place.
                if (tmp.Count == 0)
                {
                    foreach (DataGridViewRow r in grid.Rows)
                    {
                        ConvertCell(r.Cells["Ec"], oldAir, (int)mSystem_converter.AirTemperature);
                        ConvertCell(r.Cells["Wi"], oldWater, (int)mSystem_converter.WaterTemperature);
                        ConvertCell(r.Cells["Wo"], oldWater, (int)mSystem_converter.WaterTemperature);
                    }
                }
                else
                {
                    // Writing back through the setter converts every row into the new units. It
                    // also re-derives OperatingMode and re-applies the first-row lock.
                    this.DataRow = tmp;
                }
            }
        }

        /// <summary>
        /// Converts one cell's displayed value between unit codes. A null or unparsable cell is
        /// left exactly as typed, and its error text is not touched.
        /// </summary>
        private void ConvertCell(DataGridViewCell cell, int fromUnit, int toUnit)
        {
            double v;
            if (cell.Value != null && double.TryParse(cell.Value.ToString(), NumberStyles.Float, numberFormatInfo, out v))
            {
                cell.Value = temperature_converter.Convert(v, fromUnit, toUnit).ToString();
            }
        }

        /// <summary>
        /// These accessors only store values. Nothing is recomputed here, so a change first shows
        /// in the next DataRow or DataRaw read.
        /// </summary>
        public GlycolType GlycolType { get => this.glycol_type; set => this.glycol_type = value; }

        public int GlycolValue { get => this.glycol_value; set => this.glycol_value = value; }

        public int WaterFlow { get => this.water_flow; set => this.water_flow = value; }

        public double ThermalStep { get => this.thermal_step; set => this.thermal_step = value; }

        /// <summary>
        /// Values outside 0 to 7000 are replaced by 0 rather than clamped.
        /// </summary>
        public double HeightASL { get => this.heightASL; set => this.heightASL = value >= 0.0 && value <= 7000 ? value : 0; }

        /// <summary>
        /// Values outside 0 to 0.0002 are replaced by 0 rather than clamped.
        /// </summary>
        public double Fouling { get => this.fouling; set => this.fouling = value >= 0.0 && value <= 0.0002 ? value : 0; }

        /// <summary>
        /// Counts every grid row, including empty or hidden ones. It can therefore be larger than
        /// DataRow.Count, which is zero while any cell is invalid.
        /// </summary>
        public int GetRowsCount => grid.Rows.Count;

        /// <summary>
        /// If true, the row must not be modified nor deleted
        /// </summary>
        public bool IsFirstRowLocked
        {
            get
            {
                return firstRowLocked;
            }

            set
            {
                firstRowLocked = value;
                // With no rows only the flag changes. The icon and read-only state are applied
                // when a setter call finds rows.
                if (this.grid.Rows.Count > 0)
                {
                    if (value)
                    {
                        grid.Rows[0].ReadOnly = true;
                        // A value set in the image column's cell replaces the column's default
                        // delete image for that row only.
                        grid.Rows[0].Cells[0].Value = Properties.Resources.lock_close;
                    }
                    else
                    {
                        grid.Rows[0].ReadOnly = false;
                        grid.Rows[0].Cells[0].Value = Properties.Resources.delete;
                    }
                }

            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Removes rows and shrinks the grid by their height. A locked row 0 survives, while an
        /// unlocked grid is emptied completely.
        /// </summary>
        public void ClearGrid()
        {
            if (IsFirstRowLocked)
            {
                if (grid.Rows.Count > 1)
                {
                    // Row 0's height is used for every row, assuming all rows are equally tall;
                    // the grid shrinks by the removed rows so it still fits its content.
                    int delta = (grid.Rows.Count - 1) * grid.Rows[0].Height;
                    // Removal runs from the last index down, so the indices of rows not yet
                    // removed stay valid.
                    for (int i = grid.Rows.Count - 1; i > 0; i--)
                    {
                        grid.Rows.RemoveAt(i);
                    }
                    this.grid.Height = this.grid.Height - delta;
                }
            }
            else
            {
                if (grid.Rows.Count > 0)
                {
                    // The height delta is computed before Clear, while row 0 still exists to
                    // supply a row height.
                    int delta = grid.Rows.Count * grid.Rows[0].Height;
                    grid.Rows.Clear();
                    this.grid.Height = this.grid.Height - delta;
                }
            }
        }

        /// <summary>
        /// Returns true only if every cell in columns 1 to 4 has a value and no error text. An
        /// empty grid counts as validated.
        /// </summary>
        public bool IsValidated()
        {
            for (int rows = 0; rows < grid.Rows.Count; rows++)
            {
                for (int column = 1; column < grid.Columns.Count; column++)
                {
                    // A single empty cell counts as not validated; column 0 holds only the
                    // delete or lock icon, which rows added empty do not have.
                    if (!String.IsNullOrEmpty(grid.Rows[rows].Cells[column].ErrorText) | grid.Rows[rows].Cells[column].Value == null)
                    {
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Optionally clears the grid, then sets the limits. Rows that stay are not checked again
        /// against the new limits, so their error texts remain as they were.
        /// </summary>
        public void Setup(double air_minimum, double air_maximum, double water_minimum, double water_maximum, double deltaT_value, double deltaT_minimum, double deltaT_maximum, bool clearGrid)
        {
            if (clearGrid)
            {
                ClearGrid();
            }
            Setup(air_minimum, air_maximum, water_minimum, water_maximum, deltaT_value, deltaT_minimum, deltaT_maximum);
        }
        /// <summary>
        /// Limits are given in the base unit system and stored converted to the current display
        /// system, because cell values are compared as displayed; MeasureSystem converts them when
        /// it changes.
        /// </summary>
        public void Setup(double air_minimum, double air_maximum, double water_minimum, double water_maximum, double deltaT_value, double deltaT_minimum, double deltaT_maximum)
        {
            ec_minimum = temperature_converter.Convert(air_minimum, (int)AldenexSystem.AirTemperature, (int)mSystem_converter.AirTemperature).Value;
            ec_maximum = temperature_converter.Convert(air_maximum, (int)AldenexSystem.AirTemperature, (int)mSystem_converter.AirTemperature).Value;
            ic_minimum = temperature_converter.Convert(water_minimum, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).Value;
            ic_maximum = temperature_converter.Convert(water_maximum, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).Value;
            // Deltas go through the difference converter, unlike the absolute temperatures above.
            dt_minimum = temperatureDiff_converter.Convert(deltaT_minimum, (int)AldenexSystem.WaterTemperatureDiff, (int)mSystem_converter.WaterTemperatureDiff).Value;
            dt_maximum = temperatureDiff_converter.Convert(deltaT_maximum, (int)AldenexSystem.WaterTemperatureDiff, (int)mSystem_converter.WaterTemperatureDiff).Value;

        }

        /// <summary>
        /// Out-of-range indices are ignored; a null text falls back to the standard bad-value
        /// message.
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

        #endregion Public Methods


        #region Protected Methods

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter raises the row-change event for the last validated cell even when focus does
            // not leave the control.
            if (keyData == Keys.Enter)
            {
                this.grid_Validated(this.grid, new EventArgs());
            }
            // The report above happens before base processing, so it reflects the last validation
            // completed before this key was handled.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Handles clicks on the icon column to delete a row. Header clicks arrive with RowIndex -1
        /// and are ignored.
        /// </summary>
        private void grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            // A locked first row cannot be deleted through its icon cell.
            if (e.RowIndex == 0 && firstRowLocked)
            {
                return;
            }
            if (e.ColumnIndex == 0)
            {
                // Any row is removed through column 0, the delete icon column, and the grid
                // shrinks by one row height.
                this.grid.Height = this.grid.Height - grid.Rows[0].Height;
                // Only the clicked row is removed. Its cells' error texts go with it, so deleting
                // a bad row can make IsValidated true again.
                grid.Rows.RemoveAt(e.RowIndex);
            }
        }

        /// <summary>
        /// Windows Forms raises this event when a cell loses focus or its edit is committed,
        /// including for cells that were not changed. Each call parses the text, applies the
        /// column's range, and then either flags the cell or stores the parsed value and records
        /// the row for RowChanged.
        /// </summary>
        private void grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // A fresh instance on every validation means only the last cell that passed is
            // reported by grid_Validated; a failed or skipped cell leaves Values null and
            // suppresses the event.
            validatedRow = new ValidatingRows();

            // The delete column and a locked first row are never checked, so they keep their
            // values and no row change is recorded for them.
            if (e.ColumnIndex == 0 || (firstRowLocked && e.RowIndex == 0))
            {
                return;
            }
            double result;

            // A failed parse leaves result at 0. The range checks below still run against 0, but
            // Cancel is already set.
            e.Cancel = !(Double.TryParse(e.FormattedValue.ToString(), NumberStyles.Float, numberFormatInfo, out result));

            // Both branches apply the same 1 to 999 load range, so the lock state does not change
            // the rule for column 1.
            if (firstRowLocked)
            {
                if (e.ColumnIndex == 1 && (result < 1d || result > 999))
                {
                    e.Cancel = true;
                }
            }
            else
            {
                if (e.ColumnIndex == 1)
                {
                    if (result < 1d || result > 999)
                    {
                        e.Cancel = true;
                    }
                }
            }
            // Air entries are compared with limits held in the same display units that the cell
            // shows.
            if (e.ColumnIndex == 2)
            {
                if (result < ec_minimum || result > ec_maximum)
                {
                    e.Cancel = true;
                }
            }

            // The water-out column is range-checked against ic, which holds the water limits from
            // Setup.
            if (e.ColumnIndex == 4)
            {
                if (result < ic_minimum || result > ic_maximum)
                {
                    e.Cancel = true;
                }
            }

            // The water-in column is not range-checked. It is accepted only if its delta to
            // water-out, scaled by the row's load, fits the dt limits.
            if (e.ColumnIndex == 3)
            {
                // The load must be entered before the inlet temperature, because the delta limits
                // depend on it.
                if (grid.Rows[e.RowIndex].Cells[1].Value == null)
                {
                    e.Cancel = true;
                }
                else
                {
                    // The load percent becomes a fraction: 60 gives 0.6.
                    double lp = Convert.ToDouble(grid.Rows[e.RowIndex].Cells[1].Value, numberFormatInfo) / 100.0;
                    // Water-out is read from its formatted text with the current culture; an empty
                    // outlet cell cancels the edit.
                    double tw2;
                    if (!Double.TryParse(grid.Rows[e.RowIndex].Cells[4].FormattedValue.ToString(), out tw2)) e.Cancel = true;

                    double dt;

                    // Cooling means inlet above outlet, so the delta is inlet minus outlet; in
                    // heating it is outlet minus inlet, keeping a valid delta positive in both
                    // modes.
                    if (this.OperatingMode == OperatingMode.Cooling)
                    {
                        // In cooling, an inlet of 12 with an outlet of 7 gives dt 5.
                        dt = result - tw2;
                    }
                    else
                    {
                        dt = tw2 - result;
                    }

                    // The allowed water delta scales with load: dt_maximum 5.0 at 60 % load gives
                    // a limit of Math.Round(3.0, 1) = 3.0, so a 3.5 delta is rejected. Limits are
                    // rounded to one decimal, matching the grid's "0.0" display format.
                    if (dt < Math.Round(dt_minimum * lp, 1) || dt > Math.Round(dt_maximum * lp, 1))
                    {
                        e.Cancel = true;
                    }
                }
            }

            // A failed value is flagged with an error text rather than keeping the cancel, so the
            // user can leave the cell; IsValidated later refuses the grid while any error text
            // remains.
            if (e.Cancel)
            {
                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = Selection.PartLoad_BadValues;
                // Resetting Cancel lets focus move on; the bad value stays in the cell and only
                // the error text marks it.
                e.Cancel = false;
                return;
            }

            // Reached only on success. Row and Column identify the cell that RowChanged will
            // report.
            validatedRow.Row = e.RowIndex;
            validatedRow.Column = e.ColumnIndex;
            if (e.ColumnIndex == 1)
            {
                // Load is stored as a whole percent because column 1 is typed as int; 45.6 becomes
                // 46.
                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = (int)Math.Round(result, 0);
            }
            else
            {
                // Temperatures are stored as parsed doubles, which the column's "0.0" format then
                // shows with one decimal.
                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = result;
            }
            // The snapshot is taken after the store above. Index 0 holds the load, and indices 1
            // to 3 hold the air, inlet and outlet values.
            validatedRow.Values = new object[] { grid.Rows[e.RowIndex].Cells[1].Value, grid.Rows[e.RowIndex].Cells[2].Value, grid.Rows[e.RowIndex].Cells[3].Value, grid.Rows[e.RowIndex].Cells[4].Value };
            // Clears any error text left by an earlier failed value in this cell.
            grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = String.Empty;
        }

        /// <summary>
        /// Adds the key filters when an editor opens on columns 2 to 4.
        /// </summary>
        private void grid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Key filtering is attached only to temperature columns; the load column relies on its
            // three-character input limit and the cell validation.
            if (grid.CurrentCell.ColumnIndex > 1)
            {
                // Text box columns supply a TextBox editor, which the key handlers attach to.
                TextBox tb = e.Control as TextBox;
                // Handlers are added each time an editing control is shown; Windows Forms reuses
                // that TextBox, so the same handler may be attached more than once.
                tb.KeyDown += new KeyEventHandler(grid_CellKeyDown);
                tb.KeyPress += new KeyPressEventHandler(grid_CellKeyPress);
            }
        }

        /// <summary>
        /// The flag is reset on every key, so only a keypad decimal press marks the keystroke that
        /// follows.
        /// </summary>
        private void grid_CellKeyDown(object sender, KeyEventArgs e)
        {
            numPadComma = false;
            // The numeric keypad decimal key is turned into the culture's decimal separator, so it
            // works where that separator is a comma.
            if (e.KeyCode == Keys.Decimal)
            {
                numPadComma = true;
            }
        }

        /// <summary>
        /// Filters characters typed into the cell editor.
        /// </summary>
        private void grid_CellKeyPress(object sender, KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            String nds = numberFormatInfo.NumberDecimalSeparator;
            String ngs = numberFormatInfo.NumberGroupSeparator;
            String ns = numberFormatInfo.NegativeSign;
            String iv = e.KeyChar.ToString();
            if (numPadComma)
            {
                iv = nds;
                // Char.Parse needs a one-character string, so this step assumes the culture's
                // decimal separator is a single character.
                e.KeyChar = Char.Parse(nds);
            }

            // Only digits, the decimal, group and negative signs and Backspace are accepted; all
            // other characters are swallowed.
            if (!char.IsDigit(e.KeyChar))
            {
                // Decimal, group and negative signs pass the filter. The load column refuses the
                // decimal separator, so loads are typed as whole percents.
                if (iv.Equals(nds) || iv.Equals(ngs) || iv.Equals(ns))
                {
                    if (grid.CurrentCell.ColumnIndex == 1 && iv.Equals(nds))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Backspace, which is (char)8, is allowed so typed text can still be
                    // corrected.
                    if (e.KeyChar != (char)Keys.Back)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the row-level error text only. Cell error texts from validation stay until that
        /// cell validates successfully.
        /// </summary>
        private void grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            grid.Rows[e.RowIndex].ErrorText = String.Empty;
        }

        /// <summary>
        /// Runs from the control's Validated event and is also called from ProcessCmdKey and
        /// newrow_Click. It raises RowChanged only when the latest validation succeeded.
        /// </summary>
        private void grid_Validated(object sender, EventArgs e)
        {
            if (validatedRow.Values != null)
            {
                OnValidated(validatedRow);
            }
        }

        /// <summary>
        /// Appends an empty row under the existing ones and grows the grid by one row height.
        /// </summary>
        private void newrow_Click(object sender, EventArgs e)
        {
            grid.Rows.Add();
            // Row 0's height is used as the height of every row.
            this.grid.Height = this.grid.Height + grid.Rows[0].Height;
            if (grid.Rows.Count > 1)
            {
                // A new row copies the previous row's temperatures so only the load usually needs
                // entering; the load cell stays empty until typed.
                grid.Rows[grid.Rows.Count - 1].Cells[2].Value = grid.Rows[grid.Rows.Count - 2].Cells[2].Value;
                grid.Rows[grid.Rows.Count - 1].Cells[3].Value = grid.Rows[grid.Rows.Count - 2].Cells[3].Value;
                grid.Rows[grid.Rows.Count - 1].Cells[4].Value = grid.Rows[grid.Rows.Count - 2].Cells[4].Value;
            }
            // Selecting the new row moves the highlight to it, because the grid uses full-row
            // selection.
            grid.Rows[grid.Rows.Count - 1].Selected = true;
            // The event only fires if an earlier validation succeeded, since the new row has not
            // been validated itself.
            grid_Validated(grid, new EventArgs());
        }

        #endregion Private Methods

        /// <summary>
        /// A public delegate field rather than an event, so outside code can assign or invoke it
        /// directly as well as subscribe.
        /// </summary>
        public EventHandler<ValidatingRows> RowChanged;

        /// <summary>
        /// Raises RowChanged when at least one handler is attached.
        /// </summary>
        protected virtual void OnValidated(ValidatingRows e)
        {
            if (RowChanged != null)

                RowChanged(this, e);
        }

        #region ValidatingRows Class

        /// <summary>
        /// Event data for RowChanged: the edited cell and the row's load and three temperatures,
        /// the new value included.
        /// </summary>
        public class ValidatingRows : EventArgs
        {
            /// <summary>
            /// Row index of the cell that last passed validation.
            /// </summary>
            public int Row { get; set; }
            public int Column { get; set; }
            /// <summary>
            /// Index 0 is the load, and indices 1 to 3 are air, inlet and outlet in display units.
            /// This array is null when the last validation failed or was skipped.
            /// </summary>
            public object[] Values { get; set; }
        }

        #endregion ValidatingRows Class

        #region Components

        private IContainer components;
        private Label legend;
        private Panel newrow_panel;
        private Button newrow;
        private MetroGrid grid;
        private DataGridViewImageColumn dataGridViewImageColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        /// <summary>
        /// These five columns form the grid in order 0 to 4, and their Name values are the keys
        /// used in Cells["Lp"], Cells["Ec"], Cells["Wi"] and Cells["Wo"].
        /// </summary>
        private DataGridViewImageColumn del;
        private DataGridViewTextBoxColumn Lp;
        private DataGridViewTextBoxColumn Ec;
        private DataGridViewTextBoxColumn Wi;
        private DataGridViewTextBoxColumn Wo;

        /// <summary>
        /// Disposes designer-created components when the control is disposed explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All three controls dock to the top. Because the last one added docks first, the grid
        /// sits above the button panel and the legend. The control auto-sizes with GrowAndShrink,
        /// so every manual change to grid.Height moves the button and the legend and resizes the
        /// whole control.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle7 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle8 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle9 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle10 = new DataGridViewCellStyle();
            this.legend = new Label();
            this.newrow_panel = new Panel();
            this.newrow = new Button();
            this.grid = new MetroGrid();
            this.del = new DataGridViewImageColumn();
            this.Lp = new DataGridViewTextBoxColumn();
            this.Ec = new DataGridViewTextBoxColumn();
            this.Wi = new DataGridViewTextBoxColumn();
            this.Wo = new DataGridViewTextBoxColumn();
            this.dataGridViewImageColumn1 = new DataGridViewImageColumn();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            this.newrow_panel.SuspendLayout();
            ((ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // legend
            // 
            this.legend.Dock = System.Windows.Forms.DockStyle.Top;
            this.legend.Font = new Font("Microsoft Sans Serif", 8.25F, (System.Drawing.FontStyle.Italic), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.legend.Location = new Point(0, 66);
            this.legend.Name = "legend";
            this.legend.Size = new Size(430, 59);
            this.legend.TabIndex = 3;
            this.legend.Text = "legenda legenda legenda legenda legenda legenda legenda legenda legenda legenda legenda legenda legenda ";
            // 
            // newrow_panel
            // 
            this.newrow_panel.Controls.Add(this.newrow);
            this.newrow_panel.Dock = System.Windows.Forms.DockStyle.Top;
            this.newrow_panel.Location = new Point(0, 20);
            this.newrow_panel.Name = "newrow_panel";
            this.newrow_panel.Size = new Size(430, 46);
            this.newrow_panel.TabIndex = 2;
            // 
            // newrow
            // 
            this.newrow.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.newrow.AutoSize = true;
            this.newrow.BackColor = System.Drawing.Color.Transparent;
            this.newrow.Location = new Point(175, 12);
            this.newrow.Name = "newrow";
            this.newrow.Size = new Size(80, 23);
            this.newrow.TabIndex = 0;
            this.newrow.Text = "nuova riga";
            this.newrow.UseVisualStyleBackColor = false;
            this.newrow.Click += new EventHandler(this.newrow_Click);
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeColumns = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.grid.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.grid.BorderStyle = BorderStyle.None;
            this.grid.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle1.Font = new Font("Segoe UI", 11F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(174)))), ((int)(((byte)(219)))));
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(17)))), ((int)(((byte)(17)))));
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.Columns.AddRange(new DataGridViewColumn[] {
            this.del,
            this.Lp,
            this.Ec,
            this.Wi,
            this.Wo});
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            dataGridViewCellStyle2.Font = new Font("Segoe UI", 11F, (System.Drawing.FontStyle.Regular), System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(136)))), ((int)(((byte)(136)))));
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(174)))), ((int)(((byte)(219)))));
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(17)))), ((int)(((byte)(17)))));
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.grid.DefaultCellStyle = dataGridViewCellStyle2;
            this.grid.Dock = System.Windows.Forms.DockStyle.Top;
            this.grid.EnableHeadersVisualStyles = false;
            this.grid.Font = new Font("Segoe UI", 11F, (System.Drawing.FontStyle.Regular), System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.grid.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.grid.Location = new Point(0, 0);
            this.grid.MultiSelect = false;
            this.grid.Name = "grid";
            this.grid.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(174)))), ((int)(((byte)(219)))));
            dataGridViewCellStyle3.Font = new Font("Segoe UI", 11F, (System.Drawing.FontStyle.Regular), System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(174)))), ((int)(((byte)(219)))));
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(17)))), ((int)(((byte)(17)))));
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
            this.grid.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.grid.RowHeadersVisible = false;
            this.grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.grid.ScrollBars = ScrollBars.None;
            this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grid.Size = new Size(430, 20);
            this.grid.TabIndex = 1;
            this.grid.CellClick += new DataGridViewCellEventHandler(this.grid_CellClick);
            this.grid.CellEndEdit += new DataGridViewCellEventHandler(this.grid_CellEndEdit);
            this.grid.CellValidating += new DataGridViewCellValidatingEventHandler(this.grid_CellValidating);
            this.grid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.grid_EditingControlShowing);
            // 
            // del
            // 
            this.del.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.del.HeaderText = "";
            this.del.Image = global::Magellano.Properties.Resources.delete;
            this.del.Name = "del";
            this.del.Width = 25;
            // 
            // Lp
            // 
            this.Lp.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.NullValue = null;
            this.Lp.DefaultCellStyle = dataGridViewCellStyle4;
            this.Lp.FillWeight = 101.5228F;
            this.Lp.HeaderText = "Lp [%]";
            this.Lp.MaxInputLength = 3;
            this.Lp.Name = "Lp";
            this.Lp.Resizable = DataGridViewTriState.False;
            this.Lp.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Ec
            // 
            this.Ec.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle5.NullValue = null;
            this.Ec.DefaultCellStyle = dataGridViewCellStyle5;
            this.Ec.FillWeight = 101.5228F;
            this.Ec.HeaderText = "Ec [°C]";
            this.Ec.MaxInputLength = 10;
            this.Ec.Name = "Ec";
            this.Ec.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Wi
            // 
            this.Wi.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle6.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle6.NullValue = null;
            this.Wi.DefaultCellStyle = dataGridViewCellStyle6;
            this.Wi.FillWeight = 101.5228F;
            this.Wi.HeaderText = "Wi [°C]";
            this.Wi.MaxInputLength = 10;
            this.Wi.Name = "Wi";
            this.Wi.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Wo
            // 
            this.Wo.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle7.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.Wo.DefaultCellStyle = dataGridViewCellStyle7;
            this.Wo.FillWeight = 95.43147F;
            this.Wo.HeaderText = "Wo [°C]";
            this.Wo.MaxInputLength = 10;
            this.Wo.Name = "Wo";
            this.Wo.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewImageColumn1
            // 
            this.dataGridViewImageColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewImageColumn1.HeaderText = "";
            this.dataGridViewImageColumn1.Image = global::Magellano.Properties.Resources.delete;
            this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            this.dataGridViewImageColumn1.Resizable = DataGridViewTriState.True;
            this.dataGridViewImageColumn1.Width = 25;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle8.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle8.NullValue = null;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle8;
            this.dataGridViewTextBoxColumn1.HeaderText = "Lp [%]";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Resizable = DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle9.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle9.NullValue = null;
            this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle9;
            this.dataGridViewTextBoxColumn2.HeaderText = "Ec [°C]";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle10.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle10.NullValue = null;
            this.dataGridViewTextBoxColumn3.DefaultCellStyle = dataGridViewCellStyle10;
            this.dataGridViewTextBoxColumn3.HeaderText = "Ic [°C]";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // BasicAWPartloadBox4AHRI
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.legend);
            this.Controls.Add(this.newrow_panel);
            this.Controls.Add(this.grid);
            this.MinimumSize = new Size(430, 2);
            this.Name = "BasicAWPartloadBox4AHRI";
            this.Size = new Size(430, 125);
            this.Validated += new EventHandler(this.grid_Validated);
            this.newrow_panel.ResumeLayout(false);
            this.newrow_panel.PerformLayout();
            ((ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Components
    }
}
