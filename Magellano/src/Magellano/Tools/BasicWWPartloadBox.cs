/*
 * Lets the user edit a table of part-load steps, one row each, with load percent, an optional
 * weight, a source-side inlet temperature and a system-side outlet temperature. Columns are
 * addressed by index: 0 holds the delete or lock icon, 1 load, 2 weight, 3 and 4 the temperatures.
 * Temperatures are shown in the unit system held in mSystem_converter. DataRow converts them to
 * and from base units and joins them with the control-wide flow, thermal step, fouling and glycol
 * properties. CellValidating checks each typed value against the limits stored by Setup and marks
 * bad cells with error text rather than holding focus. grid_Validated sorts the rows and raises
 * RowChanged; a row whose icon cell has a non-null Tag is locked, and grid height is adjusted by
 * hand on every add or remove.
 */
using static Aldenex.ChillerSelector.partLoad;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using UnitsConversion;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class BasicWWPartloadBox : UserControl
    {
        /// <summary>
        /// Event data for RowChanged, filled by grid_CellValidating when a cell passes its checks.
        /// </summary>
        public class ValidatingRows : EventArgs
        {
            /// <summary>
            /// Grid indexes of the last accepted cell; column 0 never gets here because validation
            /// returns early for it.
            /// </summary>
            public int Row { get; set; }
            public int Column { get; set; }

            /// <summary>
            /// Snapshot of cells 1 to 4 (load, weight, Ec, Ic) of that row, in that order; an entry
            /// is null where the cell is still empty.
            /// </summary>
            public object[] Values { get; set; }

        }

        // Questo codice è necessario per evitare il malfunzionamento del controllo delle celle della griglia in
        // caso di digitazione del carattere numerico da tastiera tramo tasto "decimal" 
        private bool numPadComma = false;

        /// <summary>
        /// Taken from the culture current at construction and used for all parsing and key
        /// filtering, so a later change of CurrentCulture to another culture is not seen here.
        /// </summary>
        private System.Globalization.NumberFormatInfo numberFormatInfo = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

        /// <summary>
        /// Converts temperatures between unit indexes taken from the measure systems'
        /// WaterTemperature; the one-argument Convert is used here only to get the unit symbol for
        /// headers.
        /// </summary>
        private Unit partload_converter;
        /// <summary>
        /// Unit system the grid displays; it starts as the session's application system and is
        /// reconfigured or replaced by the MeasureSystem setter.
        /// </summary>
        private MeasureSystem mSystem_converter;

        /// <summary>
        /// Inclusive limits for columns 3 and 4 in displayed units, written by Setup; until Setup
        /// runs all four are 0, so a typed 7.0 fails as 7.0 &gt; 0 and only 0 is accepted.
        /// </summary>
        private double ec_minimum, ec_maximum, ic_minimum, ic_maximum;

        /// <summary>
        /// Public delegate field invoked by OnValidated with the last accepted row.
        /// </summary>
        public EventHandler<ValidatingRows> RowChanged;

        /// <summary>
        /// Replaced by a fresh instance at each CellValidating call for columns 1 to 4; Values
        /// stays null when the cell fails or the weight branch returns early, and grid_Validated
        /// then raises nothing.
        /// </summary>
        private ValidatingRows validatedRow = new ValidatingRows();

        public BasicWWPartloadBox()
        {
            // Must run first, since every line below reads or changes the designer-created
            // controls.
            InitializeComponent();

            //localization
            showAverageEfficiency.Text = Selection.PartLoad_showAverageEfficiency;
            this.newrow.Text = Selection.PartLoad_NewRow;
            this.legend.Text = Selection.PartLoad_full_load_conditions;

            // Circuit-wide values start at zero with no glycol; DataRow and DataRaw copy them into
            // every row they build.
            this.OuterWaterFlow = 0;
            this.InnerWaterFlow = 0;
            this.OuterThermalStep = 0;
            this.InnerThermalStep = 0;
            this.OuterFouling = 0;
            this.InnerFouling = 0;
            this.OuterGlycolValue = 0;
            this.OuterGlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.NO_GLYCOL;
            this.InnerGlycolValue = 0;
            this.InnerGlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.NO_GLYCOL;

            partload_converter = new Unit(UnitsConversion.UnitTable.TemperatureTable);
            mSystem_converter = MySession.Current.AppSystem;

            // In the designer this block is skipped, so columns keep their designer headers and no
            // value types are set.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                this.grid.Columns[1].HeaderText = Selection.PartLoad_LoadSteps + Environment.NewLine + Environment.NewLine + "%";
                // Load and weight are integer columns; the temperature columns below hold doubles
                // shown with format "0.0", so 12.34 is displayed as 12.3.
                this.grid.Columns[1].ValueType = typeof(int);

                this.grid.Columns[2].HeaderText = Selection.PartLoad_WeightCoeff + Environment.NewLine + "%";
                this.grid.Columns[2].ValueType = typeof(int);

                // The weight column stays hidden until the checkbox is ticked.
                this.grid.Columns[2].Visible = false;

                // Header has three lines: the localized label, the circuit side in brackets and
                // the symbol of the displayed temperature unit.
                this.grid.Columns[3].HeaderText = Selection.tempWaterIn + Environment.NewLine + "(" + Selection.WaterCircuit_sourceSide + ")" + Environment.NewLine + partload_converter.Convert((int)this.mSystem_converter.WaterTemperature).UnitSymbol;
                this.grid.Columns[3].ValueType = typeof(Double);
                this.grid.Columns[3].DefaultCellStyle.Format = "0.0";

                this.grid.Columns[4].HeaderText = Selection.tempWaterOut + Environment.NewLine + "(" + Selection.WaterCircuit_systemSide + ")" + Environment.NewLine + partload_converter.Convert((int)this.mSystem_converter.WaterTemperature).UnitSymbol;
                this.grid.Columns[4].ValueType = typeof(Double);
                this.grid.Columns[4].DefaultCellStyle.Format = "0.0";
            }
            this.showAverageEfficiency.CheckedChanged += ShowAverageEfficiency_CheckedChanged;

            // With no rows the grid shows only its headers; row heights are added as rows are
            // created, since scrollbars are off.
            this.grid.Height += this.grid.ColumnHeadersHeight;
        }

        private void ShowAverageEfficiency_CheckedChanged(object sender, EventArgs e)
        {
            // A locked row is read-only as a whole, so its weight cell is made editable again
            // whenever the column is toggled.
            this.grid.Columns[2].Visible = this.showAverageEfficiency.Checked;
            DataGridViewRow row = this.grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(o => o.Cells[0].Tag != null);
            if (this.grid.Rows.Count > 0 && row != null)
            {
                this.grid.Rows[row.Index].Cells[2].ReadOnly = false;
            }
        }

        [Browsable(false), ReadOnly(true)]
        public List<WaterToWaterGridRow> DataRow
        {
            get
            {
                Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow row;
                List<Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow> list = new List<Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow>();

                // An invalid grid yields an empty list, which callers cannot tell apart from a
                // grid with no rows.
                if (this.IsValidated())
                {
                    for (int i = 0; i < this.grid.Rows.Count; i++)
                    {
                        row = new Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow();
                        row.Load = Convert.ToInt32(this.grid.Rows[i].Cells["Lp"].Value);
                        // With the checkbox unticked every row reports weight 100, whatever its
                        // hidden cell holds.
                        row.Weight = showAverageEfficiency.Checked ? Convert.ToInt32(this.grid.Rows[i].Cells["wEf"].Value) : 100;

                        //outer values
                        row.OuterWaterIn = this.partload_converter.Convert(
                            double.Parse(this.grid.Rows[i].Cells["Ec"].Value.ToString(), numberFormatInfo),
                            (int)this.mSystem_converter.WaterTemperature, (int)AldenexSystem.WaterTemperature).Value;
                        row.OuterWaterFlow = this.OuterWaterFlow;
                        row.OuterWaterDt = this.OuterThermalStep;
                        row.OuterFouling = this.OuterFouling;
                        row.OuterGlycol = this.OuterGlycolValue;
                        row.OuterGlycolType = this.OuterGlycolType;

                        //inner values
                        row.InnerWaterOut = this.partload_converter.Convert(
                            double.Parse(this.grid.Rows[i].Cells["Ic"].Value.ToString(), numberFormatInfo),
                            (int)this.mSystem_converter.WaterTemperature, (int)AldenexSystem.WaterTemperature).Value;
                        row.InnerWaterFlow = this.InnerWaterFlow;
                        row.InnerWaterDt = this.InnerThermalStep;
                        row.InnerFouling = this.InnerFouling;
                        row.InnerGlycol = this.InnerGlycolValue;
                        row.InnerGlycolType = this.InnerGlycolType;

                        // Locking is read from the icon cell's Tag, the same marker CellClick,
                        // ClearGrid and grid_Validated look for.
                        row.Locked = this.grid.Rows[i].Cells[0].Tag != null;
                        list.Add(row);
                    }
                }

                return list;
            }
            set
            {
                // An empty list leaves the grid untouched; a different count first clears it,
                // though ClearGrid keeps a locked row, so only the rows missing are added to it.
                if (value.Count == 0) { return; }

                if (this.grid.Rows.Count==0)
                {
                    this.grid.Rows.Add(value.Count);
                    // Height grows by count times the first row's height; with 4 rows of 22 px the
                    // grid grows by 88 px.
                    this.grid.Height += this.grid.Rows.Count * this.grid.Rows[0].Height;

                }
                else if(this.grid.Rows.Count!= value.Count)
                {
                    ClearGrid();
                    // ClearGrid may keep rows, so only the difference is added; with 5 incoming
                    // rows and 1 row kept, 4 are added. Rows are then filled by index from the
                    // start.
                    int added = value.Count - this.grid.Rows.Count;
                    if (added > 0)
                    {
                        this.grid.Rows.Add(added);
                        this.grid.Height += added * this.grid.Rows[0].Height;
                    }
                }

                for (int i = 0; i < value.Count; i++)
                {
                    // Entries marked Hide still occupy a grid row, but that row's cells are not
                    // written.
                    if (!value[i].Hide)
                    {
                        this.grid.Rows[i].Cells["Lp"].Value = value[i].Load;
                        this.grid.Rows[i].Cells["wEf"].Value = value[i].Weight;
                        // Temperatures go from base units to displayed units and are stored as the
                        // text of the conversion result, which the getters parse back.
                        this.grid.Rows[i].Cells["Ec"].Value = this.partload_converter.Convert(value[i].OuterWaterIn, (int)AldenexSystem.WaterTemperature, (int)this.mSystem_converter.WaterTemperature).ToString();
                        this.grid.Rows[i].Cells["Ic"].Value = this.partload_converter.Convert(value[i].InnerWaterOut, (int)AldenexSystem.WaterTemperature, (int)this.mSystem_converter.WaterTemperature).ToString();

                        // A locked row is read-only except its weight cell; Tag 1 is the lock
                        // marker and the icon becomes a closed lock.
                        if (value[i].Locked)
                        {
                            this.grid.Rows[i].ReadOnly = true;
                            this.grid.Rows[i].Cells[2].ReadOnly = false;
                            this.grid.Rows[i].Cells[0].Tag = 1;
                            this.grid.Rows[i].Cells[0].Value = Magellano.Properties.Resources.lock_close;
                        }
                        else
                        {
                            // Clearing Tag and restoring the delete icon lets CellClick remove the
                            // row.
                            this.grid.Rows[i].ReadOnly = false;
                            this.grid.Rows[i].Cells[0].Tag = null;
                            this.grid.Rows[i].Cells[0].Value = Magellano.Properties.Resources.delete;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same mapping as DataRow without the IsValidated check; an empty Ec or Ic cell makes
        /// Value.ToString() throw, and text that is not a number in the stored culture makes
        /// double.Parse throw, while an empty load cell gives 0 through Convert.ToInt32.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public List<WaterToWaterGridRow> DataRaw
        {
            get
            {
                Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow row;
                List<Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow> list = new List<Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow>();

                for (int i = 0; i < this.grid.Rows.Count; i++)
                {
                    row = new Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow();
                    row.Load = Convert.ToInt32(this.grid.Rows[i].Cells["Lp"].Value);
                    row.Weight = showAverageEfficiency.Checked ? Convert.ToInt32(this.grid.Rows[i].Cells["wEf"].Value) : 100;

                    //outer values
                    row.OuterWaterIn = this.partload_converter.Convert(
                        double.Parse(this.grid.Rows[i].Cells["Ec"].Value.ToString(), numberFormatInfo),
                        (int)this.mSystem_converter.WaterTemperature, (int)AldenexSystem.WaterTemperature).Value;
                    row.OuterWaterFlow = this.OuterWaterFlow;
                    row.OuterWaterDt = this.OuterThermalStep;
                    row.OuterFouling = this.OuterFouling;
                    row.OuterGlycol = this.OuterGlycolValue;
                    row.OuterGlycolType = this.OuterGlycolType;

                    //inner values
                    row.InnerWaterOut = this.partload_converter.Convert(
                        double.Parse(this.grid.Rows[i].Cells["Ic"].Value.ToString(), numberFormatInfo),
                        (int)this.mSystem_converter.WaterTemperature, (int)AldenexSystem.WaterTemperature).Value;
                    row.InnerWaterFlow = this.InnerWaterFlow;
                    row.InnerWaterDt = this.InnerThermalStep;
                    row.InnerFouling = this.InnerFouling;
                    row.InnerGlycol = this.InnerGlycolValue;
                    row.InnerGlycolType = this.InnerGlycolType;

                    row.Locked = this.grid.Rows[i].Cells[0].Tag != null;
                    list.Add(row);
                }

                return list;
            }
        }

        [Browsable(false)]
        public MeasureSystems MeasureSystem
        {
            get
            {
                // Reports which predefined or user system the displayed units come from.
                return this.mSystem_converter.UsedMeasureSystem;
            }

            set
            {
                // The rows are read in the old unit system before the switch and written back
                // afterwards, so the shown temperatures are reconverted. If any cell is empty or has
                // an error, DataRow is empty and the filled temperature cells are converted one by one.
                Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow[] lastLoad = this.DataRow.ToArray();
                // Saved before the switch, because the cases below change mSystem_converter and
                // the old unit index is still needed to convert limits and cells.
                int oldTemperature = (int)this.mSystem_converter.WaterTemperature;
                switch (value)
                {
                    case MeasureSystems.Aldenex:
                        this.mSystem_converter.SetAldenexSystem();
                        break;
                    case MeasureSystems.User:
                        // The user system replaces the object, while the other cases reconfigure
                        // the current one in place.
                        this.mSystem_converter = MySession.Current.UserSystem;
                        break;
                    case MeasureSystems.Imperial:
                        this.mSystem_converter.SetImperialSystem();
                        break;
                    case MeasureSystems.International:
                        this.mSystem_converter.SetInternationalSystem();
                        break;
                    default:
                        // An unknown value leaves units, headers and limits as they were.
                        return;
                }
                // Headers are rebuilt so they show the new unit symbol.
                this.grid.Columns[3].HeaderText = Selection.tempWaterIn + Environment.NewLine + "(" + Selection.WaterCircuit_sourceSide + ")" + Environment.NewLine + this.partload_converter.Convert((int)this.mSystem_converter.WaterTemperature).UnitSymbol;
                this.grid.Columns[4].HeaderText = Selection.tempWaterOut + Environment.NewLine + "(" + Selection.WaterCircuit_systemSide + ")" + Environment.NewLine + this.partload_converter.Convert((int)this.mSystem_converter.WaterTemperature).UnitSymbol;
                // The limits are kept in the old system's units, so they are brought back to base
                // units before Setup converts them to the new system.
                this.Setup(this.partload_converter.Convert(this.ec_minimum, oldTemperature, (int)AldenexSystem.WaterTemperature).Value,
                    this.partload_converter.Convert(this.ec_maximum, oldTemperature, (int)AldenexSystem.WaterTemperature).Value,
                    this.partload_converter.Convert(this.ic_minimum, oldTemperature, (int)AldenexSystem.WaterTemperature).Value,
                    this.partload_converter.Convert(this.ic_maximum, oldTemperature, (int)AldenexSystem.WaterTemperature).Value);
                if (lastLoad.Length == 0)
                {
                    foreach (DataGridViewRow r in this.grid.Rows)
                    {
                        ConvertTemperatureCell(r.Cells["Ec"], oldTemperature);
                        ConvertTemperatureCell(r.Cells["Ic"], oldTemperature);
                    }
                }
                // When lastLoad is empty the setter returns at once and the per-cell conversion
                // stands; otherwise every row is rewritten from base units into the new system.
                this.DataRow = lastLoad.ToList();
            }
        }

        /// <summary>
        /// Converts one displayed temperature from the given unit index into the current one; empty
        /// or unparsable cells are left as they are, and the result is stored as a double, not
        /// text.
        /// </summary>
        private void ConvertTemperatureCell(DataGridViewCell cell, int fromUnit)
        {
            double v;
            if (cell.Value != null && double.TryParse(cell.Value.ToString(), NumberStyles.Float, numberFormatInfo, out v))
            {
                cell.Value = this.partload_converter.Convert(v, fromUnit, (int)this.mSystem_converter.WaterTemperature).Value;
            }
        }

        /// <summary>
        /// Circuit-wide settings not shown in the grid; the same values are copied into every row
        /// DataRow and DataRaw return.
        /// </summary>
        public Aldenex.ChillerSelector.glycolData.GlycolType OuterGlycolType { get; set; }
        public Aldenex.ChillerSelector.glycolData.GlycolType InnerGlycolType { get; set; }

        public int OuterGlycolValue { get; set; }
        public int InnerGlycolValue { get; set; }

        public int OuterWaterFlow { get; set; }

        public int InnerWaterFlow { get; set; }

        public double OuterThermalStep { get; set; }

        public double InnerThermalStep{ get; set; }

        public double OuterFouling { get; set; }

        public double InnerFouling { get; set; }

        public int GetRowsCount
        {
            get
            {
                // Counts every row, including rows that are not yet valid.
                return this.grid.Rows.Count;
            }
        }

        /// <summary>
        /// When false, DataRow reports weight 100 for each row.
        /// </summary>
        public bool IsWeightedAverageEfficiencyShown { get { return this.showAverageEfficiency.Checked; } }

        /// <summary>
        /// Rows are removed from the last index down to 1, skipping the locked row's index, and
        /// height drops by (count - 1) row heights measured before removal; with 4 rows and the
        /// lock on row 0, rows 3, 2 and 1 go and height drops by 3 rows.
        /// </summary>
        public void ClearGrid()
        {
            DataGridViewRow row = this.grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(o => o.Cells[0].Tag != null);
            if (row!=null)
            {
                if (this.grid.Rows.Count > 1)
                {
                    int height = (this.grid.Rows.Count - 1) * this.grid.Rows[0].Height;
                    for (int i = this.grid.Rows.Count - 1; i > 0; i--)
                    {
                        if (row.Index != i)
                        {
                            this.grid.Rows.RemoveAt(i);
                        }
                    }
                    this.grid.Height -= height;
                }
            }
            else if (this.grid.Rows.Count > 0)
            {
                // Without a locked row every row is removed, so height is measured before Clear,
                // while Rows[0] still exists.
                int height = this.grid.Rows.Count * this.grid.Rows[0].Height;
                this.grid.Rows.Clear();
                this.grid.Height -= height;
            }
        }

        public bool IsValidated()
        {
            // Stops at the first cell in columns 1 to 4 with error text or no value; an empty grid
            // counts as valid.
            for (int i = 0; i < this.grid.Rows.Count; i++)
            {
                for (int j = 1; j < this.grid.Columns.Count; j++)
                {
                    // The weight column is skipped while it is hidden, so empty weights do not
                    // block validation; column 0 holds only the delete or lock icon, which a row
                    // added by the new-row button does not have.
                    if (j == 2 && !showAverageEfficiency.Checked) continue;
                    if (!String.IsNullOrEmpty(this.grid.Rows[i].Cells[j].ErrorText) | this.grid.Rows[i].Cells[j].Value == null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void Setup(double outerWaterMinimum, double outerWaterMaximum, double innerWaterMinimum, double innerWaterMaximum, bool clearGrid)
        {
            // Clearing happens before the new limits are stored.
            if (clearGrid) { ClearGrid(); }
            this.Setup(outerWaterMinimum, outerWaterMaximum, innerWaterMinimum, innerWaterMaximum);
        }

        /// <summary>
        /// Limits come in base units (AldenexSystem) and are kept in the shown unit system, because
        /// CellValidating compares them with what the user typed.
        /// </summary>
        public void Setup(double outerWaterMinimum, double outerWaterMaximum, double innerWaterMinimum, double innerWaterMaximum)
        {
            // Each bound is converted on its own and their order is not checked; if a minimum
            // exceeds its maximum, every typed value falls below the one or above the other and is
            // rejected.
            ec_minimum = this.partload_converter.Convert(outerWaterMinimum,
                    (int)AldenexSystem.WaterTemperature, (int)this.mSystem_converter.WaterTemperature).Value;

            ec_maximum = this.partload_converter.Convert(outerWaterMaximum,
                    (int)AldenexSystem.WaterTemperature, (int)this.mSystem_converter.WaterTemperature).Value;

            ic_minimum = this.partload_converter.Convert(innerWaterMinimum,
                    (int)AldenexSystem.WaterTemperature, (int)this.mSystem_converter.WaterTemperature).Value;

            ic_maximum = this.partload_converter.Convert(innerWaterMaximum,
                    (int)AldenexSystem.WaterTemperature, (int)this.mSystem_converter.WaterTemperature).Value;
        }

        /// <summary>
        /// Lets outside code mark a cell as bad; IsValidated then fails until a later successful
        /// CellValidating on that cell clears the text. Indexes out of range are ignored.
        /// </summary>
        public void RaiseError(int RowIndex, int ColumnIndex, string ErrorText = null)
        {
            if (ErrorText == null)
            {
                // The default message is the same one CellValidating uses for values out of range.
                ErrorText = Selection.PartLoad_BadValues;
            }

            if (RowIndex >= 0 & RowIndex < this.grid.Rows.Count & ColumnIndex >= 0 & ColumnIndex < this.grid.Columns.Count)
            {
                this.grid.Rows[RowIndex].Cells[ColumnIndex].ErrorText = ErrorText;
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter triggers the same sort and RowChanged as losing focus, then the key is passed
            // on so the grid still handles it.
            if (keyData == Keys.Return)
            {
                this.grid_Validated(this.grid, new EventArgs());
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only clicks on the icon column of a data row count; header clicks have RowIndex -1.
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                if (this.grid.Rows[e.RowIndex].Cells[0].Tag == null)
                {
                    // Height is reduced before the removal because Rows[0] must still exist to
                    // give the row height; removing the only row first would leave no Rows[0].
                    // Locked rows are not removed.
                    this.grid.Height -= this.grid.Rows[0].Height;
                    this.grid.Rows.RemoveAt(e.RowIndex);
                }
            }
        }

        private void grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // The icon column holds images and is not validated.
            if (e.ColumnIndex == 0) { return; }
            this.validatedRow = new ValidatingRows();
            double validatedValue;
            // Cancel is used as a failure flag and reset before leaving, so the user can leave a
            // bad cell; if parsing fails, validatedValue is 0 and the range checks below do not
            // undo the failure.
            e.Cancel = !double.TryParse(e.FormattedValue.ToString(), NumberStyles.Float, numberFormatInfo, out validatedValue);

            if (e.ColumnIndex == 1)
            {
                // Load must lie from 1 to 100 inclusive: 0 and 101 fail, 55.6 passes and is stored
                // as 56.
                if (validatedValue < 1 || validatedValue > 100)
                {
                    e.Cancel = true;
                }
            }

            if (e.ColumnIndex == 2 && showAverageEfficiency.Checked)
            {
                // Weights of all rows are summed, using the typed text for the edited row and each
                // other row's formatted value truncated by the int cast; 50, 30 and 20 clear every
                // weight error, 50, 30 and 25 mark all weight cells. The branch returns before the
                // generic error path, so no RowChanged data is captured for weights.
                int sum = 0;
                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    if (i == e.RowIndex)
                    {
                        if (double.TryParse(e.FormattedValue.ToString(), NumberStyles.Float, numberFormatInfo, out validatedValue))
                        {
                            this.grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = Math.Round(validatedValue, 0);
                        }
                    }
                    else
                    {
                        // A weight that does not parse counts as 0, since TryParse sets the value
                        // to 0 on failure.
                        double.TryParse(this.grid.Rows[i].Cells[2].FormattedValue.ToString(), NumberStyles.Float, numberFormatInfo, out validatedValue);
                    }
                    sum += (int)validatedValue;
                }
                for (int r = 0; r < grid.Rows.Count; r++)
                {
                    this.grid.Rows[r].Cells[2].ErrorText = sum == 100 ? string.Empty : Selection.PartLoad_BadWeights;
                }
                return;
            }

            if (e.ColumnIndex == 3)
            {
                // Ec bounds are inclusive and in displayed units, as stored by Setup.
                if (validatedValue < this.ec_minimum || validatedValue > this.ec_maximum)
                {
                    e.Cancel = true;
                }
            }

            if (e.ColumnIndex == 4)
            {
                if (validatedValue < this.ic_minimum || validatedValue > this.ic_maximum)
                {
                    e.Cancel = true;
                }

            }

            if (e.Cancel == true)
            {
                // The value typed stays in the cell with this error text, which keeps IsValidated
                // false and DataRow empty.
                this.grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = Selection.PartLoad_BadValues;
                e.Cancel = false;
                return;
            }

            validatedRow.Row = e.RowIndex;
            validatedRow.Column = e.ColumnIndex;

            if (e.ColumnIndex == 1)
            {
                // Math.Round rounds a midpoint to the even neighbour, so 50.5 becomes 50 and 51.5
                // becomes 52.
                this.grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = (int)Math.Round(validatedValue);
            }
            else
            {
                this.grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = validatedValue;
            }

            // The row is captured after the edited cell is written, so Values holds its new value.
            validatedRow.Values = new object[] {
                this.grid.Rows[e.RowIndex].Cells[1].Value,
                this.grid.Rows[e.RowIndex].Cells[2].Value,
                this.grid.Rows[e.RowIndex].Cells[3].Value,
                this.grid.Rows[e.RowIndex].Cells[4].Value
            };

            // Success clears any error set earlier by this method or by RaiseError.
            this.grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = String.Empty;
        }

        private void grid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Key filtering is attached for columns 2 to 4 only; the load column gets no handlers
            // here.
            if (!(this.grid.CurrentCell.ColumnIndex <= 1))
            {
                // Cast ther instance of the Control to the DataGridViewTextBoxEditingControl
                TextBox tb = e.Control as TextBox;
                // Attach the eventhandlers
                tb.KeyDown += grid_CellKeyDown;
                tb.KeyPress += grid_CellKeyPress;
            }
        }

        //
        // Scatta quando premo un tasto nella cella
        //
        void grid_CellKeyDown(object sender, KeyEventArgs e)
        {
            // Determino se viene premuto il tasto decimal
            this.numPadComma = false;
            // Keys.Decimal is the numeric keypad's decimal key, whose character may not match the
            // culture's separator; the flag is read by the KeyPress that follows.
            if (e.KeyCode == Keys.Decimal)
            {
                this.numPadComma = true;
            }
        }

        //
        // Scatta quando premo un tasto nella cella
        //
        void grid_CellKeyPress(object sender, KeyPressEventArgs e)
        {
            // Raises this control's own KeyPress event with the same arguments before the
            // filtering below.
            base.OnKeyPress(e);

            string strSeparatoreDecimale = this.numberFormatInfo.NumberDecimalSeparator;
            string strSeparatoreMigliaia = this.numberFormatInfo.NumberGroupSeparator;
            string strNegativo = this.numberFormatInfo.NegativeSign;

            string strInput = e.KeyChar.ToString();

            // Se è stato digitato il tasto "decimal" 
            if (this.numPadComma == true)
            {
                // The keypad key is turned into the culture's decimal separator, so in a comma
                // culture it types a comma; char.Parse throws if the separator is longer than one
                // character.
                strInput = strSeparatoreDecimale;
                e.KeyChar = char.Parse(strSeparatoreDecimale);
            }

            // Digits pass; the decimal separator, group separator and minus sign pass, except a
            // decimal separator in the integer columns 1 and 2; backspace (8) passes and every
            // other character is dropped, Ctrl+V (22) among them.
            if (!char.IsDigit(e.KeyChar))
            {
                if (strInput.Equals(strSeparatoreDecimale) || strInput.Equals(strSeparatoreMigliaia) || strInput.Equals(strNegativo))
                {
                    if (
                            (this.grid.CurrentCell.ColumnIndex == 1 || this.grid.CurrentCell.ColumnIndex == 2)
                            &&
                            strInput.Equals(strSeparatoreDecimale)
                       )
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    if (e.KeyChar != 8)
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        //
        // Scatta quando viene rimossa l'evidenziazione da una cella
        //
        private void grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Clears row-level error text only; cell error text set by CellValidating is left as
            // it is.
            this.grid.Rows[e.RowIndex].ErrorText = String.Empty;
        }

        //
        // Scatta quando la griglia perde il focus (pressione del pulsante tab, cursore, ...)
        //
        private void grid_Validated(object sender, EventArgs e)
        {
            // With no rows there is nothing to sort or report.
            if (this.grid.Rows.Count == 0) { return; }

            DataGridViewRow myRow = this.grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(o => o.Cells[0].Tag != null);

            try
            {
                // Rows are compared by load, then Ec, then Ic, all descending and as numbers, and
                // the locked row's index is passed to the comparer. An exception in the sort is
                // logged and the row order is left as it was.
                MultiColumnComparer mCc = new MultiColumnComparer(
                 new List<ColumnSortInfo>()
                {
                        new ColumnSortInfo("Lp", SortOrder.Descending, ColumnSortInfo.ValueConversion.ToNumber),
                        new ColumnSortInfo("Ec", SortOrder.Descending, ColumnSortInfo.ValueConversion.ToNumber),
                        new ColumnSortInfo("Ic", SortOrder.Descending, ColumnSortInfo.ValueConversion.ToNumber),
                }, myRow.Index);
                this.grid.Sort(mCc);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("WW partload error: " + ex.Message, true);
            }

            // validatedRow is not reset here, so another call, such as a second Enter press,
            // raises RowChanged again with the same snapshot.
            if (validatedRow.Values != null)
            {
                OnValidated(validatedRow);
            }
        }

        protected virtual void OnValidated(ValidatingRows e)
        {
            // Does nothing when no handler is attached.
            RowChanged?.Invoke(this, e);
        }

        private void newrow_Click(object sender, EventArgs e)
        {
            // The new row starts with empty load and weight, so IsValidated and DataRow fail until
            // the user fills it.
            this.grid.Rows.Add();
            this.grid.Height += this.grid.Rows[0].Height;
            if (this.grid.Rows.Count > 1)
            {
                // The new row copies both temperatures from the row that was last before it.
                this.grid.Rows[this.grid.Rows.Count - 1].Cells[3].Value = this.grid.Rows[this.grid.Rows.Count - 2].Cells[3].Value;
                this.grid.Rows[this.grid.Rows.Count - 1].Cells[4].Value = this.grid.Rows[this.grid.Rows.Count - 2].Cells[4].Value;
            }
            this.grid.Rows[this.grid.Rows.Count - 1].Selected = true;
            // The row is selected and the grid re-sorted and reported as if it had lost focus.
            this.grid_Validated(this.grid, new EventArgs());
        }
    }
}
