/*
 * Edits a part-load table of load percentages and source-side and system-side inlet and outlet
 * water temperatures, shown in the session's display units and checked cell by cell. Setup stores
 * limits given in AldenexSystem units, converts them to display units, and grid_CellValidating
 * checks cells against them. A bad value stays in its cell with error text rather than keeping
 * focus there. DataRow converts checked rows to AldenexSystem units and adds the flow, fouling and
 * glycol settings, and its setter refills the grid. Setup must run before editing, because every
 * limit starts at zero. RowChanged carries the last cell that passed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using UnitsConversion;
using zentaVio;
using static zentaVio.Generic;
using MetroFramework.Controls;
using Magellano.Properties;
using valnoLio;

using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.glycolData;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.partLoad;
using static Aldenex.RalvaNo.PerformanceCalculator;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;
using Message = System.Windows.Forms.Message;


namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    /// <summary>
    /// A user control whose grid columns are, by index, the row icon (0), Lp (1), Gi (2), Go (3),
    /// Wi (4) and Wo (5). The code below addresses cells by these indices as well as by name.
    /// </summary>
    public class BasicWWPartloadBox4AHRI : UserControl
    {
        #region Variables (private)

        /// <summary>
        /// The culture's format is captured once, at construction, and used to parse and format
        /// cell text, so the decimal and group separators follow that culture.
        /// </summary>
        private NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
        /// <summary>
        /// Replaced at the start of every CellValidating. Its Values are filled only when a cell
        /// passes, and grid_Validated raises RowChanged only when Values is non-null.
        /// </summary>
        private ValidatingRows validatedRow = new ValidatingRows();

        /// <summary>
        /// Convert(value, from, to) takes unit ids, which the code gets by casting WaterTemperature
        /// or WaterTemperatureDiff to int. Absolute temperatures and temperature differences use
        /// separate tables.
        /// </summary>
        private Unit temperature_converter;
        private Unit temperatureDiff_converter;
        /// <summary>
        /// Holds the display measure system, which is the unit of every value typed into or shown
        /// by the grid. AldenexSystem is the unit used by DataRow and Setup.
        /// </summary>
        private MeasureSystem mSystem_converter;

        /// <summary>
        /// Outlet temperature limits in display units: the ec pair applies to column 3 (Go) and the
        /// ic pair to column 5 (Wi/Wo side).
        /// </summary>
        private double ec_minimum;
        private double ec_maximum;
        private double ic_minimum;
        private double ic_maximum;

        /// <summary>
        /// Full-load delta-T limits in display difference units. CellValidating scales them by the
        /// row's load fraction.
        /// </summary>
        private double ed_minimum;
        private double ed_maximum;
        private double id_minimum;
        private double id_maximum;

        /// <summary>
        /// Set by KeyDown when the numeric keypad decimal key is pressed, then read by the KeyPress
        /// that follows.
        /// </summary>
        private bool numPadComma;
        /// <summary>
        /// When true, row 0 is read-only, shows the lock icon, cannot be deleted by a click and
        /// survives ClearGrid.
        /// </summary>
        private bool firstRowLocked;

        /// <summary>
        /// These defaults match the fallback that the OuterFouling and InnerFouling setters apply
        /// to out-of-range values.
        /// </summary>
        private double outer_fouling = 0.00005;
        private double inner_fouling = 0.00005;

        /// <summary>
        /// A public delegate field. OnValidated invokes it with this control as sender and the
        /// ValidatingRows snapshot as argument.
        /// </summary>
        public EventHandler<ValidatingRows> RowChanged;
        #endregion

        #region Variables (public)

        //API
        private GlycolType outer_glycol_type;
        private GlycolType inner_glycol_type;

        /// <summary>
        /// Glycol amounts copied into every exported row except row 0, which always gets 0.
        /// </summary>
        private int outer_glycol_value;
        private int inner_glycol_value;

        /// <summary>
        /// Copied unchanged into each exported row's flow fields.
        /// </summary>
        private int outer_water_flow;
        private int inner_water_flow;

        private double outer_thermal_step;
        private double inner_thermal_step;

        #endregion



        /// <summary>
        /// A snapshot of the last cell that passed validation: its row and column, plus the current
        /// values of cells 1 to 5 in that row.
        /// </summary>
        public class ValidatingRows : EventArgs
        {
            public int Row { get; set; }

            public int Column { get; set; }

            public object[] Values { get; set; }
        }

        #region Constructor

        /// <summary>
        /// Captures the display measure system from the session and builds the column headers in
        /// its temperature unit.
        /// </summary>
        public BasicWWPartloadBox4AHRI()
        {
            InitializeComponent();
            
            // Replaces the designer's placeholder texts with localized resource strings.
            newrow.Text = Selection.PartLoad_NewRow;
            legend.Text = Selection.PartLoad_full_load_conditions_AHRI;

            this.temperature_converter = new Unit(UnitTable.TemperatureTable);
            this.temperatureDiff_converter = new Unit(UnitTable.TemperatureDiffTable);
            this.mSystem_converter = MySession.Current.AppSystem;

            // The headers, value types and formats come from runtime resources and the session, so
            // they are applied only outside the designer.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                // Column 1 holds an integer load, and columns 2 to 5 hold doubles shown with one
                // decimal. Each temperature header reads label, circuit side, then unit symbol,
                // one per line.
                grid.Columns[1].HeaderText = Selection.PartLoad_LoadSteps + Environment.NewLine + Environment.NewLine + "%";
                grid.Columns[1].ValueType = typeof(int);

                grid.Columns[2].HeaderText = Selection.tempWaterIn + Environment.NewLine + "(" + Selection.WaterCircuit_sourceSide + ")" + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[2].ValueType = typeof(double);
                grid.Columns[2].DefaultCellStyle.Format = "0.0";

                grid.Columns[3].HeaderText = Selection.tempWaterOut + Environment.NewLine + "(" + Selection.WaterCircuit_sourceSide + ")" + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[3].ValueType = typeof(double);
                grid.Columns[3].DefaultCellStyle.Format = "0.0";

                grid.Columns[4].HeaderText = Selection.tempWaterIn + Environment.NewLine + "(" + Selection.WaterCircuit_systemSide + ")" + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[4].ValueType = typeof(double);
                grid.Columns[4].DefaultCellStyle.Format = "0.0";

                grid.Columns[5].HeaderText = Selection.tempWaterOut + Environment.NewLine + "(" + Selection.WaterCircuit_systemSide + ")" + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[5].ValueType = typeof(double);
                grid.Columns[5].DefaultCellStyle.Format = "0.0";
            }
            // The grid has no scroll bars and its height is sized by hand. The constructor adds
            // the header height, and every added or removed row changes the height by one row
            // height.
            grid.Height += grid.ColumnHeadersHeight;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exports the rows as WaterToWaterGridRow in AldenexSystem units, or an empty list while
        /// any cell is empty or carries error text. The setter clears the grid and rebuilds it from
        /// the list.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public List<WaterToWaterGridRow> DataRow
        {
            get 
            {
                WaterToWaterGridRow r;
                List<WaterToWaterGridRow> data = new List<WaterToWaterGridRow>();

                // An invalid grid yields an empty list, not an exception. MeasureSystem relies on
                // this to choose between rewriting and converting cells in place.
                if (!IsValidated())
                    return data;

                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    r = new WaterToWaterGridRow();

                    r.Load = Convert.ToInt32(grid.Rows[i].Cells["Lp"].Value);
                    r.Weight = 100;
                    
                    // Cell text is parsed with the culture's format and converted from the display
                    // unit to the AldenexSystem unit.
                    r.OuterWaterIn = temperature_converter.Convert(
                                            double.Parse(grid.Rows[i].Cells["Gi"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature,
                                            (int)AldenexSystem.WaterTemperature).Value;

                    r.OuterWaterOut =  temperature_converter.Convert(
                                            double.Parse(grid.Rows[i].Cells["Go"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature,
                                            (int)AldenexSystem.WaterTemperature).Value; 
                    
                    r.OuterWaterFlow = outer_water_flow;

                    // Source-side delta-T is outlet minus inlet in cooling mode and inlet minus
                    // outlet otherwise. Example: cooling, Gi 30 and Go 35 give OuterWaterDt 5.
                    if (OperatingMode == OperatingMode.CoolingMode)
                        r.OuterWaterDt = Math.Round(r.OuterWaterOut - r.OuterWaterIn, 2);
                    else
                        r.OuterWaterDt = Math.Round(r.OuterWaterIn - r.OuterWaterOut, 2);
                    

                    r.OuterFouling = outer_fouling;
                    
                    // Row 0 is always exported with zero glycol, whatever OuterGlycolValue holds.
                    r.OuterGlycol = (i==0) ? 0 : outer_glycol_value;
                    
                    r.OuterGlycolType = outer_glycol_type;

                    r.InnerWaterIn = temperature_converter.Convert(
                                            double.Parse(grid.Rows[i].Cells["Wi"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature,
                                            (int)AldenexSystem.WaterTemperature).Value;

                    r.InnerWaterOut = temperature_converter.Convert(
                                            double.Parse(grid.Rows[i].Cells["Wo"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature,
                                            (int)AldenexSystem.WaterTemperature).Value; 
                    
                    r.InnerWaterFlow = inner_water_flow;

                    
                    // The system side uses the opposite sign to the source side. Example: cooling,
                    // Wi 12 and Wo 7 give InnerWaterDt 5.
                    if (OperatingMode == OperatingMode.CoolingMode)
                        r.InnerWaterDt = Math.Round(r.InnerWaterIn - r.InnerWaterOut, 2);
                    else
                        r.InnerWaterDt = Math.Round(r.InnerWaterOut - r.InnerWaterIn, 2);
                    
                    r.InnerFouling = inner_fouling;

                    r.InnerGlycol = (i == 0) ? 0 : inner_glycol_value;

                    r.InnerGlycolType = inner_glycol_type;


                    data.Add(r); 
                }
                return data;
            }

            // A null list throws at value.Count. An empty list leaves the grid empty, with the
            // lock flag still kept.
            set 
            {
                // The lock is lifted so that ClearGrid removes row 0 too. The flag is then
                // restored, with no row for it to act on, so the loop can re-apply it to the new
                // row 0.
                bool locked = IsFirstRowLocked;

                IsFirstRowLocked = false;

                this.ClearGrid();

                IsFirstRowLocked = locked;

                if (value.Count == 0)
                    return;

                // ClearGrid has just emptied the grid, so one row is created for each list entry,
                // including hidden ones, and the height grows to match.
                if (grid.Rows.Count == 0)
                {
                    grid.Rows.Add(value.Count);
                    grid.Height += grid.Rows.Count * grid.Rows[0].Height;
                }

                for (int i = 0; i < value.Count; i++)
                {
                    // A hidden entry keeps its row index but leaves that row's cells unset. Such a
                    // row makes IsValidated fail.
                    if (value[i].Hide) continue;

                    // The mode is inferred from each visible entry's system-side temperatures, so
                    // the last visible entry decides it. Example: InnerWaterIn 12 and
                    // InnerWaterOut 7 give CoolingMode, while 40 and 45 give HeatingModeWW.
                    if (value[i].InnerWaterOut < value[i].InnerWaterIn)
                        this.OperatingMode = OperatingMode.CoolingMode;
                    else
                        this.OperatingMode = OperatingMode.HeatingModeWW;

                    grid.Rows[i].Cells["Lp"].Value = value[i].Load;

                    //outer
                    grid.Rows[i].Cells["Gi"].Value = temperature_converter.Convert(value[i].OuterWaterIn, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).ToString();
                    grid.Rows[i].Cells["Go"].Value = temperature_converter.Convert(value[i].OuterWaterOut, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).ToString();

                    //inner
                    grid.Rows[i].Cells["Wi"].Value = temperature_converter.Convert(value[i].InnerWaterIn, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).ToString();
                    grid.Rows[i].Cells["Wo"].Value = temperature_converter.Convert(value[i].InnerWaterOut, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).ToString();

                    // The lock is re-applied once row 0 exists and holds its values, which makes
                    // it read-only and shows the lock icon.
                    if (i == 0 && firstRowLocked) 
                        IsFirstRowLocked = true;
                }
            }
        }



        /// <summary>
        /// Performs the same conversion as DataRow but without the IsValidated check. An empty cell
        /// throws on ToString, and text that is not a number throws in double.Parse, so callers
        /// must ensure every cell is filled.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public List<WaterToWaterGridRow> DataRaw 
        {
            get 
            {
                WaterToWaterGridRow r;
                List<WaterToWaterGridRow> data = new List<WaterToWaterGridRow>();

                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    r = new WaterToWaterGridRow();

                    r.Load = Convert.ToInt32(grid.Rows[i].Cells["Lp"].Value);
                    r.Weight = 100;
                    
                    r.OuterWaterIn = temperature_converter.Convert(
                                            double.Parse(grid.Rows[i].Cells["Gi"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature,
                                            (int)AldenexSystem.WaterTemperature).Value;

                    r.OuterWaterOut =  temperature_converter.Convert(
                                            double.Parse(grid.Rows[i].Cells["Go"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature,
                                            (int)AldenexSystem.WaterTemperature).Value; 
                    
                    r.OuterWaterFlow = outer_water_flow;

                    if (OperatingMode == OperatingMode.CoolingMode)
                        r.OuterWaterDt = Math.Round(r.OuterWaterOut - r.OuterWaterIn, 2);
                    else
                        r.OuterWaterDt = Math.Round(r.OuterWaterIn - r.OuterWaterOut, 2);

                    r.OuterFouling = outer_fouling;
                    
                    r.OuterGlycol = (i == 0) ? 0 : outer_glycol_value;
                    
                    r.OuterGlycolType = outer_glycol_type;
                    
                    r.InnerWaterIn = temperature_converter.Convert(
                                            double.Parse(grid.Rows[i].Cells["Wi"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature,
                                            (int)AldenexSystem.WaterTemperature).Value;

                    r.InnerWaterOut = temperature_converter.Convert(
                                            double.Parse(grid.Rows[i].Cells["Wo"].Value.ToString(), numberFormatInfo), (int)mSystem_converter.WaterTemperature,
                                            (int)AldenexSystem.WaterTemperature).Value; 
                    
                    r.InnerWaterFlow = inner_water_flow;

                    if (OperatingMode == OperatingMode.CoolingMode)
                        r.InnerWaterDt = Math.Round(r.InnerWaterIn - r.InnerWaterOut, 2);
                    else
                        r.InnerWaterDt = Math.Round(r.InnerWaterOut - r.InnerWaterIn, 2);
                    
                    r.InnerFouling = inner_fouling;

                    r.InnerGlycol = (i == 0) ? 0 : inner_glycol_value;

                    r.InnerGlycolType = inner_glycol_type;


                    data.Add(r); 
                }
                return data;
            }
        }

        
        /// <summary>
        /// Set only by the DataRow setter, from the data written into the grid. Until then it holds
        /// the enum's default value.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public OperatingMode OperatingMode
        {
            get; private set;
        }

        
        /// <summary>
        /// Switching the system converts the stored limits, the headers and every grid temperature
        /// from the old units to the new ones. An unrecognized value changes nothing.
        /// </summary>
        [Browsable(false)]
        public MeasureSystems MeasureSystem
        {
            get { return mSystem_converter.UsedMeasureSystem; }
            set 
            {
                // The rows are read while the grid is still in the old units. The DataRow getter
                // converts them to AldenexSystem units, so writing them back later yields the new
                // display units.
                List<WaterToWaterGridRow> data = DataRow;

                // The old unit ids are kept so that the limits and cells can be converted from
                // them once the system has changed.
                int oldT = (int)mSystem_converter.WaterTemperature;
                int oldD = (int)mSystem_converter.WaterTemperatureDiff;

                switch (value)
                {
                    case MeasureSystems.Aldenex:         mSystem_converter.SetAldenexSystem(); break;
                    // User takes a copy of the session's user system (a value), while the other cases
                    // change the box's own copy.
                    case MeasureSystems.User:           mSystem_converter = MySession.Current.UserSystem; break;
                    case MeasureSystems.Imperial:       mSystem_converter.SetImperialSystem(); break;
                    case MeasureSystems.International:  mSystem_converter.SetInternationalSystem(); break;

                    default: return;
                }

                // Limits are converted from the old to the new unit. Example: if the old unit is
                // Celsius and the new one Fahrenheit, an outlet limit of 5 becomes 41.
                this.ec_minimum = this.temperature_converter.Convert(ec_minimum, oldT, (int)mSystem_converter.WaterTemperature).Value;
                this.ec_maximum = this.temperature_converter.Convert(ec_maximum, oldT, (int)mSystem_converter.WaterTemperature).Value;
                this.ic_minimum = this.temperature_converter.Convert(ic_minimum, oldT, (int)mSystem_converter.WaterTemperature).Value;
                this.ic_maximum = this.temperature_converter.Convert(ic_maximum, oldT, (int)mSystem_converter.WaterTemperature).Value;
                // Delta limits use the difference table. Under a Celsius-to-Fahrenheit change, a
                // difference of 5 becomes 9 rather than 41.
                this.ed_minimum = this.temperatureDiff_converter.Convert(ed_minimum, oldD, (int)mSystem_converter.WaterTemperatureDiff).Value;
                this.ed_maximum = this.temperatureDiff_converter.Convert(ed_maximum, oldD, (int)mSystem_converter.WaterTemperatureDiff).Value;
                this.id_minimum = this.temperatureDiff_converter.Convert(id_minimum, oldD, (int)mSystem_converter.WaterTemperatureDiff).Value;
                this.id_maximum = this.temperatureDiff_converter.Convert(id_maximum, oldD, (int)mSystem_converter.WaterTemperatureDiff).Value;

                grid.Columns[2].HeaderText = Selection.tempWaterIn + Environment.NewLine + "(" + Selection.WaterCircuit_sourceSide + ")" + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[3].HeaderText = Selection.tempWaterOut + Environment.NewLine + "(" + Selection.WaterCircuit_sourceSide + ")" + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[4].HeaderText = Selection.tempWaterIn + Environment.NewLine + "(" + Selection.WaterCircuit_systemSide + ")" + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;
                grid.Columns[5].HeaderText = Selection.tempWaterOut + Environment.NewLine + "(" + Selection.WaterCircuit_systemSide + ")" + Environment.NewLine + temperature_converter.Convert((int)mSystem_converter.WaterTemperature).UnitSymbol;

                // If the grid was invalid, data is empty and writing it back would clear the grid, so
                // the rows stay and each parseable temperature cell is converted in place.
                if (data.Count == 0)
                {
                    foreach (DataGridViewRow r in grid.Rows)
                        foreach (string name in new[] { "Gi", "Go", "Wi", "Wo" })
                            ConvertCell(r.Cells[name], oldT);
                }
                else
                    DataRow = data;

            }
        }

        /// <summary>
        /// Converts one cell's text from fromUnit to the current display unit. Empty cells and
        /// cells whose text is not a number are left as they are.
        /// </summary>
        private void ConvertCell(DataGridViewCell cell, int fromUnit)
        {
            double v;
            if (cell.Value != null && double.TryParse(cell.Value.ToString(), NumberStyles.Float, numberFormatInfo, out v))
                cell.Value = temperature_converter.Convert(v, fromUnit, (int)mSystem_converter.WaterTemperature).ToString();
        }
        

        //API
        public GlycolType OuterGlycolType
        {
            get { return this.outer_glycol_type; }
            set { this.outer_glycol_type = value; }
        }

        public GlycolType InnerGlycolType
        {
            get { return this.inner_glycol_type; }
            set { this.inner_glycol_type = value; }
        }



        public int OuterGlycolValue
        {
            get { return this.outer_glycol_value; }
            set { this.outer_glycol_value = value; }
        }

        public int InnerGlycolValue
        {
            get { return this.inner_glycol_value; }
            set { this.inner_glycol_value = value; }
        }



        public int OuterWaterFlow
        {
            get { return this.outer_water_flow; }
            set { this.outer_water_flow = value; }
        }
        
        public int InnerWaterFlow
        {
            get { return this.inner_water_flow; }
            set { this.inner_water_flow = value; }
        }



        public double OuterThermalStep
        {
            get { return this.outer_thermal_step; }
            set { this.outer_thermal_step = value; }
        }

        public double InnerThermalStep
        {
            get { return this.inner_thermal_step; }
            set { this.inner_thermal_step = value; }
        }


        /// <summary>
        /// A value outside 5E-05 to 2E-04, or NaN, falls back to 5E-05 rather than being clamped.
        /// Example: 3E-04 is stored as 5E-05.
        /// </summary>
        public double OuterFouling
        {
            get { return this.outer_fouling; }
            set { this.outer_fouling = value >= 5E-05 && value <= 2E-04 ? value : 5E-05; }
        }

        public double InnerFouling
        {
            get { return this.inner_fouling; }
            set { this.inner_fouling = value >= 5E-05 && value <= 2E-04 ? value : 5E-05; }
        }

        
        public int GetRowsCount
        {
            get { return grid.Rows.Count; }
        }


        /// <summary>
        /// The flag is stored even when the grid has no rows, and only an existing row 0 gets the
        /// read-only state and the lock or delete icon in column 0.
        /// </summary>
        public bool IsFirstRowLocked
        {
            get { return this.firstRowLocked; }
            set 
            {
                this.firstRowLocked = value;

                if (grid.Rows.Count > 0)
                {
                    if (value)
                    {
                        grid.Rows[0].ReadOnly = true;
                        grid.Rows[0].Cells[0].Value = Resources.lock_close;
                    }
                    else
                    {
                        grid.Rows[0].ReadOnly = false;
                        grid.Rows[0].Cells[0].Value = Resources.delete;
                    }
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// With the lock on, only row 0 is kept, and rows are removed from the end so that indices
        /// stay valid. Height is reduced by the removed rows times row 0's height. Example: 4 rows
        /// of 22 px leave 1 row and reduce the height by 66.
        /// </summary>
        public void ClearGrid()
        {
            if (IsFirstRowLocked)
            {
                if (grid.Rows.Count > 1)
                {
                    int z = (grid.Rows.Count-1) * grid.Rows[0].Height;

                    for (int i = grid.Rows.Count - 1; i > 0; i--)
                        grid.Rows.RemoveAt(i);

                    grid.Height -= z;
                }
            }
            else
            {
                if (grid.Rows.Count > 0)
                {
                    int z = grid.Rows.Count * grid.Rows[0].Height;

                    grid.Rows.Clear();
                    grid.Height -= z;
                }
            }
        }


        /// <summary>
        /// Returns true for an empty grid. Returns false at the first cell in columns 1 and up that
        /// has error text or no value.
        /// </summary>
        public bool IsValidated()
        {
            for (int i = 0; i < grid.Rows.Count; i++)
            {
                for (int j = 1; j < grid.Columns.Count; j++)
                { 
                    // Any error text or empty cell makes the whole grid invalid; column 0 holds
                    // only the delete or lock icon, which rows added empty do not have.
                    if( !string.IsNullOrEmpty(grid.Rows[i].Cells[j].ErrorText) | grid.Rows[i].Cells[j].Value == null)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs ClearGrid first when clearGrid is true, then sets the limits.
        /// </summary>
        public void Setup(double outerWaterMinimum, double outerWaterMaximum, double innerWaterMinimum, double innerWaterMaximum,
                          double outerDeltaTValue, double outerDeltaTMinimum, double outerDeltaTMaximum, double innerDeltaTValue, double innerDeltaTMinimum, double innerDeltaTMaximum, bool clearGrid)
        {                          
            if (clearGrid)
                ClearGrid();

            Setup(outerWaterMinimum, outerWaterMaximum, innerWaterMinimum, innerWaterMaximum,
                          outerDeltaTValue, outerDeltaTMinimum, outerDeltaTMaximum, innerDeltaTValue, innerDeltaTMinimum, innerDeltaTMaximum);
        }


        /// <summary>
        /// All arguments are in AldenexSystem units. Temperatures are converted with the
        /// temperature table and deltas with the difference table into the current display units.
        /// The outerDeltaTValue and innerDeltaTValue arguments are not stored.
        /// </summary>
        public void Setup(double outerWaterMinimum, double outerWaterMaximum, double innerWaterMinimum, double innerWaterMaximum, 
                          double outerDeltaTValue, double outerDeltaTMinimum, double outerDeltaTMaximum, double innerDeltaTValue, double innerDeltaTMinimum, double innerDeltaTMaximum)
        {
            this.ec_minimum = this.temperature_converter.Convert(outerWaterMinimum, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).Value;
            this.ec_maximum = this.temperature_converter.Convert(outerWaterMaximum, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).Value;

            this.ed_minimum = this.temperatureDiff_converter.Convert(outerDeltaTMinimum, (int)AldenexSystem.WaterTemperatureDiff, (int)mSystem_converter.WaterTemperatureDiff).Value;
            this.ed_maximum = this.temperatureDiff_converter.Convert(outerDeltaTMaximum, (int)AldenexSystem.WaterTemperatureDiff, (int)mSystem_converter.WaterTemperatureDiff).Value;

            this.ic_minimum = this.temperature_converter.Convert(innerWaterMinimum, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).Value;
            this.ic_maximum = this.temperature_converter.Convert(innerWaterMaximum, (int)AldenexSystem.WaterTemperature, (int)mSystem_converter.WaterTemperature).Value;

            this.id_minimum = this.temperatureDiff_converter.Convert(innerDeltaTMinimum, (int)AldenexSystem.WaterTemperatureDiff, (int)mSystem_converter.WaterTemperatureDiff).Value;
            this.id_maximum = this.temperatureDiff_converter.Convert(innerDeltaTMaximum, (int)AldenexSystem.WaterTemperatureDiff, (int)mSystem_converter.WaterTemperatureDiff).Value;
        }


        /// <summary>
        /// Raises an error
        /// </summary>
        public void RaiseError(int RowIndex, int ColumnIndex, string ErrorText = null)
        {
            // A null text falls back to the localized bad-values message. Error text on any cell
            // makes IsValidated fail, so DataRow then returns an empty list.
            if(ErrorText == null)
                ErrorText = Selection.PartLoad_BadValues;

            // Indices outside the grid are ignored silently.
            if ((RowIndex < grid.Rows.Count & RowIndex >= 0) & (ColumnIndex < grid.Columns.Count & ColumnIndex >= 0))
                grid.Rows[RowIndex].Cells[ColumnIndex].ErrorText = ErrorText;
        }

        #endregion

        #region Events

        #region Grid events

        /// <summary>
        /// Enter raises RowChanged with the snapshot present at that moment, before the base class
        /// processes the key.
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
            // A locked row 0 ignores clicks, so its icon cell cannot delete it.
            if(e.RowIndex  == 0 && firstRowLocked)
                return;

            // A click in the icon column deletes that row. Header clicks have RowIndex -1 and are
            // ignored. The height shrinks by one row height taken from row 0.
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                grid.Height -= grid.Rows[0].Height;
                grid.Rows.RemoveAt(e.RowIndex);
            }
        }

        private void grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // A fresh snapshot is created on every validation, so a cell that fails leaves Values
            // null and the next grid_Validated raises nothing.
            validatedRow = new ValidatingRows();

            // The icon column and a locked row 0 are neither checked nor recorded in the snapshot.
            if (e.ColumnIndex == 0 || (firstRowLocked && e.RowIndex == 0))
                return;

            //first validation 
            double v;
            // Text that does not parse cancels the edit and leaves v at 0.
            e.Cancel = !double.TryParse(e.FormattedValue.ToString(), NumberStyles.Float, numberFormatInfo, out v);

            if (this.firstRowLocked)
            {
                // The load must lie between 1 and 999.
                if (e.ColumnIndex == 1 && (v < 1 || v > 999))
                    e.Cancel = true;
            }
            else
            {
                if (e.ColumnIndex == 1 && (v < 1 || v > 999))
                    e.Cancel = true;
            }

            //outer - outlet - compare max e min
            if (e.ColumnIndex == 3)
            {
                if (v < ec_minimum || v > ec_maximum)
                    e.Cancel = true;
            }

            //outer - delta t - compare delta t
            if (e.ColumnIndex == 2)
            {
                
                // The delta check needs the row's load. An empty load cell marks this inlet as
                // bad.
                if (grid.Rows[e.RowIndex].Cells[1].Value == null)
                {
                    e.Cancel = true;
                }
                else
                {
                    // The load becomes a fraction. Example: a load of 50 with a full-load range of
                    // 4 to 6 allows a delta of 2.0 to 3.0 after rounding to one decimal.
                    double pl = (Convert.ToDouble(grid.Rows[e.RowIndex].Cells[1].Value, numberFormatInfo)) / 100;
                    double ew;
                    // The delta is measured against the outlet currently in the row, and an empty
                    // or non-numeric outlet cell marks this inlet as bad. The check runs only when
                    // the inlet is validated, while validating an outlet checks only its range.
                    if (!double.TryParse(grid.Rows[e.RowIndex].Cells[3].FormattedValue.ToString(), out ew)) e.Cancel = true; //Go
                    double d;

                    // The sign follows DataRow: in cooling, Gi 30 and Go 32.5 give d 2.5.
                    if (OperatingMode == OperatingMode.CoolingMode)
                        d = ew - v;
                    else
                        d = v - ew;


                    if (d < Math.Round(ed_minimum * pl, 1) || d > Math.Round(ed_maximum * pl, 1))
                        e.Cancel = true;
                }
            }

            //inner - outlet - compare max e min
            if (e.ColumnIndex == 5)
            {
                if (v < ic_minimum || v > ic_maximum)
                    e.Cancel = true;
            }

            //inner - delta t - compare delta t
            if (e.ColumnIndex == 4)
            {
                if (grid.Rows[e.RowIndex].Cells[1].Value == null)
                {
                    e.Cancel = true;
                }
                else
                {
                    // The same load scaling applies to the system side. Example: load 100, range 3
                    // to 7, cooling, Wi 12 and Wo 7 give d 5, which passes.
                    double pl = (Convert.ToDouble(grid.Rows[e.RowIndex].Cells[1].Value, numberFormatInfo)) / 100;
                    double iw;
                    if (!double.TryParse(grid.Rows[e.RowIndex].Cells[5].FormattedValue.ToString(), out iw)) e.Cancel = true; //Wo
                    double d;

                    if (OperatingMode == OperatingMode.CoolingMode)
                        d = v - iw;
                    else
                        d = iw - v;

                    if (d < Math.Round(id_minimum * pl, 1) || d > Math.Round(id_maximum * pl, 1))
                        e.Cancel = true;
                }
            }

            //raise error in case of e.Cancel = true
            if (e.Cancel)
            {
                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = Selection.PartLoad_BadValues;
                e.Cancel = false;
            }
            else
            {
                validatedRow.Row = e.RowIndex;
                validatedRow.Column = e.ColumnIndex;

                // Loads are stored as rounded integers, and Math.Round rounds halves to even: 75.6
                // becomes 76 and 74.5 becomes 74. Temperatures are stored as the parsed double.
                if (e.ColumnIndex == 1)
                    grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = (int)Math.Round(v, 0);
                else
                    grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = v;

                // The snapshot reads cells 1 to 5 after the new value has been written, so it
                // includes this edit.
                validatedRow.Values = new object[]
                {
                    grid.Rows[e.RowIndex].Cells[1].Value,
                    grid.Rows[e.RowIndex].Cells[2].Value,
                    grid.Rows[e.RowIndex].Cells[3].Value,
                    grid.Rows[e.RowIndex].Cells[4].Value,
                    grid.Rows[e.RowIndex].Cells[5].Value
                };

                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = string.Empty;
            }
        }

        /// <summary>
        /// The key filters are attached only when a temperature column is being edited.
        /// </summary>
        private void grid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (grid.CurrentCell.ColumnIndex > 1)
            {
                var tb = e.Control as TextBox;
                tb.KeyDown += grid_CellKeyDown;
                tb.KeyPress += grid_CellKeyPress;
            }
        }

        private void grid_CellKeyDown(object sender, KeyEventArgs e)
        {
            numPadComma = false;
            // Remembers the numeric keypad decimal key so that KeyPress can translate it.
            if (e.KeyCode == Keys.Decimal)
                numPadComma = true;
        }

        private void grid_CellKeyPress(object sender, KeyPressEventArgs e)
        {
            // Raises this control's own KeyPress with the same arguments before the character is
            // filtered.
            base.OnKeyPress(e);

            string d = numberFormatInfo.NumberDecimalSeparator.ToString();
            string g = numberFormatInfo.NumberGroupSeparator.ToString();
            string s = numberFormatInfo.NegativeSign.ToString();
            string c = e.KeyChar.ToString();

            // The keypad decimal key always types the culture's decimal separator. Example: in a
            // culture whose separator is a comma, it inserts a comma.
            if (numPadComma)
            {
                c = d;
                e.KeyChar = char.Parse(d);
            }

            // Digits, the decimal and group separators, the negative sign and backspace (char 8)
            // pass. Any other character is swallowed.
            if (!Char.IsDigit(e.KeyChar))
            {
                if (!(c.Equals(d) || c.Equals(g) || c.Equals(s)))
                {
                    if (e.KeyChar != (Char)8)
                        e.Handled = true;
                }
                else
                    if (grid.CurrentCell.ColumnIndex == 1 && c.Equals(d))
                    {
                        e.Handled = true;
                    }
            }
        }

        /// <summary>
        /// Clears only the row-level error text. Cell error text set by validation stays.
        /// </summary>
        private void grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            grid.Rows[e.RowIndex].ErrorText = string.Empty;
        }

        /// <summary>
        /// Also wired to this control's Validated event, so leaving the control raises RowChanged
        /// too.
        /// </summary>
        private void grid_Validated(object sender, EventArgs e)
        {
            if (validatedRow.Values != null)
                this.OnValidated(validatedRow);
        }

        protected virtual void OnValidated(ValidatingRows e)
        {
            if(RowChanged != null)
                RowChanged(this, e); 
        }

        #endregion

        #region Button events

        /// <summary>
        /// A new row copies the four temperatures of the previous row but not its load. Its empty
        /// load cell makes IsValidated fail until a load is entered.
        /// </summary>
        private void newrow_Click(object sender, EventArgs e)
        {
            grid.Rows.Add();
            // The height grows by row 0's height to match the hand-sized grid.
            grid.Height += grid.Rows[0].Height;

            if (grid.Rows.Count > 1)
            {
                grid.Rows[grid.Rows.Count - 1].Cells[2].Value = grid.Rows[grid.Rows.Count - 2].Cells[2].Value;
                grid.Rows[grid.Rows.Count - 1].Cells[3].Value = grid.Rows[grid.Rows.Count - 2].Cells[3].Value;
                grid.Rows[grid.Rows.Count - 1].Cells[4].Value = grid.Rows[grid.Rows.Count - 2].Cells[4].Value;
                grid.Rows[grid.Rows.Count - 1].Cells[5].Value = grid.Rows[grid.Rows.Count - 2].Cells[5].Value;
            }
            grid.Rows[grid.Rows.Count - 1].Selected = true;

            // Raises RowChanged with whatever snapshot the last validation left.
            grid_Validated(grid, new EventArgs());
        }

        #endregion

        #endregion

        #region InitializeComponent

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label legend;
        private System.Windows.Forms.Panel newrow_panel;
        private System.Windows.Forms.Button newrow;
        /// <summary>
        /// Users cannot add, delete or resize rows. Rows come only from the new-row button or the
        /// DataRow setter.
        /// </summary>
        private MetroFramework.Controls.MetroGrid grid;
        /// <summary>
        /// Column order here sets the indices 0 to 5 used throughout, and this image column
        /// supplies the delete icon for new rows.
        /// </summary>
        private System.Windows.Forms.DataGridViewImageColumn del;
        private System.Windows.Forms.DataGridViewTextBoxColumn Lp;
        private System.Windows.Forms.DataGridViewTextBoxColumn Gi;
        private System.Windows.Forms.DataGridViewTextBoxColumn Go;
        private System.Windows.Forms.DataGridViewTextBoxColumn Wi;
        private System.Windows.Forms.DataGridViewTextBoxColumn Wo;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container when there is one.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle18 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle19 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle20 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle21 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle22 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle24 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle25 = new DataGridViewCellStyle();
            this.legend = new System.Windows.Forms.Label();
            this.newrow_panel = new System.Windows.Forms.Panel();
            this.newrow = new System.Windows.Forms.Button();
            this.grid = new MetroFramework.Controls.MetroGrid();
            this.del = new System.Windows.Forms.DataGridViewImageColumn();
            this.Lp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Gi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Go = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Wi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Wo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.newrow_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // legend
            // 
            this.legend.Dock = System.Windows.Forms.DockStyle.Top;
            this.legend.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.legend.Location = new System.Drawing.Point(0, 66);
            this.legend.Name = "legend";
            this.legend.Size = new System.Drawing.Size(430, 53);
            this.legend.TabIndex = 3;
            this.legend.Text = "legenda legenda legenda legenda legenda legenda legenda legenda legenda legenda le" +
    "genda legenda legenda ";
            // 
            // newrow_panel
            // 
            this.newrow_panel.Controls.Add(this.newrow);
            this.newrow_panel.Dock = System.Windows.Forms.DockStyle.Top;
            this.newrow_panel.Location = new System.Drawing.Point(0, 20);
            this.newrow_panel.Name = "newrow_panel";
            this.newrow_panel.Size = new System.Drawing.Size(430, 46);
            this.newrow_panel.TabIndex = 2;
            // 
            // newrow
            // 
            this.newrow.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.newrow.AutoSize = true;
            this.newrow.BackColor = System.Drawing.Color.Transparent;
            this.newrow.Location = new System.Drawing.Point(175, 12);
            this.newrow.Name = "newrow";
            this.newrow.Size = new System.Drawing.Size(80, 23);
            this.newrow.TabIndex = 0;
            this.newrow.Text = "nuova riga";
            this.newrow.UseVisualStyleBackColor = false;
            this.newrow.Click += new System.EventHandler(this.newrow_Click);
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeColumns = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.grid.BackgroundColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.grid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.grid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.grid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle18.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle18.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle18.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle18.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle18.SelectionBackColor = System.Drawing.Color.FromArgb(0, 174, 219);
            dataGridViewCellStyle18.SelectionForeColor = System.Drawing.Color.FromArgb(17, 17, 17);
            dataGridViewCellStyle18.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle18;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.del,
            this.Lp,
            this.Gi,
            this.Go,
            this.Wi,
            this.Wo});
            dataGridViewCellStyle19.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle19.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            dataGridViewCellStyle19.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle19.ForeColor = System.Drawing.Color.FromArgb(136, 136, 136);
            dataGridViewCellStyle19.SelectionBackColor = System.Drawing.Color.FromArgb(0, 174, 219);
            dataGridViewCellStyle19.SelectionForeColor = System.Drawing.Color.FromArgb(17, 17, 17);
            dataGridViewCellStyle19.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grid.DefaultCellStyle = dataGridViewCellStyle19;
            this.grid.Dock = System.Windows.Forms.DockStyle.Top;
            this.grid.EnableHeadersVisualStyles = false;
            this.grid.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.grid.GridColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.MultiSelect = false;
            this.grid.Name = "grid";
            this.grid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle20.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle20.BackColor = System.Drawing.Color.FromArgb(0, 174, 219);
            dataGridViewCellStyle20.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle20.ForeColor = System.Drawing.Color.FromArgb(255, 255, 255);
            dataGridViewCellStyle20.SelectionBackColor = System.Drawing.Color.FromArgb(0, 174, 219);
            dataGridViewCellStyle20.SelectionForeColor = System.Drawing.Color.FromArgb(17, 17, 17);
            dataGridViewCellStyle20.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grid.RowHeadersDefaultCellStyle = dataGridViewCellStyle20;
            this.grid.RowHeadersVisible = false;
            this.grid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.grid.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grid.Size = new System.Drawing.Size(430, 20);
            this.grid.TabIndex = 1;
            this.grid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellClick);
            this.grid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellEndEdit);
            this.grid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.grid_CellValidating);
            this.grid.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.grid_EditingControlShowing);
            // 
            // del
            // 
            this.del.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.del.HeaderText = "";
            this.del.Image = global::Magellano.Properties.Resources.delete;
            this.del.MinimumWidth = 20;
            this.del.Name = "del";
            this.del.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.del.Width = 25;
            // 
            // Lp
            // 
            this.Lp.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle21.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle21.NullValue = null;
            this.Lp.DefaultCellStyle = dataGridViewCellStyle21;
            this.Lp.FillWeight = 92.67285F;
            this.Lp.HeaderText = "Lp [%]";
            this.Lp.MaxInputLength = 3;
            this.Lp.MinimumWidth = 20;
            this.Lp.Name = "Lp";
            this.Lp.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Lp.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Gi
            // 
            this.Gi.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle22.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle22.NullValue = null;
            this.Gi.DefaultCellStyle = dataGridViewCellStyle22;
            this.Gi.FillWeight = 99.63814F;
            this.Gi.HeaderText = "Gi [°C]";
            this.Gi.MaxInputLength = 10;
            this.Gi.MinimumWidth = 20;
            this.Gi.Name = "Gi";
            this.Gi.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Go
            // 
            this.Go.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle24.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.Go.DefaultCellStyle = dataGridViewCellStyle24;
            this.Go.FillWeight = 89.0134F;
            this.Go.HeaderText = "Go [°C]";
            this.Go.MaxInputLength = 10;
            this.Go.MinimumWidth = 20;
            this.Go.Name = "Go";
            this.Go.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Wi
            // 
            this.Wi.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle25.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle25.NullValue = null;
            this.Wi.DefaultCellStyle = dataGridViewCellStyle25;
            this.Wi.FillWeight = 102.3965F;
            this.Wi.HeaderText = "Wi [°C]";
            this.Wi.MaxInputLength = 10;
            this.Wi.MinimumWidth = 20;
            this.Wi.Name = "Wi";
            this.Wi.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Wo
            // 
            this.Wo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Wo.FillWeight = 116.2791F;
            this.Wo.HeaderText = "Wo [°C]";
            this.Wo.MaxInputLength = 10;
            this.Wo.MinimumWidth = 20;
            this.Wo.Name = "Wo";
            this.Wo.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // BasicWWPartloadBox4AHRI
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.legend);
            this.Controls.Add(this.newrow_panel);
            this.Controls.Add(this.grid);
            this.MinimumSize = new System.Drawing.Size(430, 2);
            this.Name = "BasicWWPartloadBox4AHRI";
            this.Size = new System.Drawing.Size(430, 119);
            this.Validated += new System.EventHandler(this.grid_Validated);
            this.newrow_panel.ResumeLayout(false);
            this.newrow_panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
