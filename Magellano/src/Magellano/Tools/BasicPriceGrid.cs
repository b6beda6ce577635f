/*
 * Shows a list of priced items in a grid that grows by one row height per item. Each row's
 * subtotal comes from two base values, the quantity, a shared multiplier and a percent discount,
 * and a grand total is kept below the grid. Callers fill the grid through Setup and then Row or
 * Add, and read it back with GetItems and GrandTotal. User edits of discount and quantity pass
 * through CellBeginEdit, CellValidating and CellEndEdit in that order. Most paths that add or edit
 * rows reprice the row, call CheckQuantities to fold rows coded with "#" into the row coded
 * "unit", and then call UpdateGrandTotal. The Columns enum indexes every cell, so its order is
 * shared by the designer setup, Add's value array and all readers.
 */
using valnoLio;
using MetroFramework.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    /// <summary>
    /// Public calls are expected in this order: Setup sets the multiplier, default discount and
    /// currency and empties the grid, then Row is called for each item. ShowPrices and IsPartial
    /// only toggle what is displayed; they never change prices or totals.
    /// </summary>
    public class BasicPriceGrid : UserControl
    {
        #region Public Properties
        /// <summary>
        /// Currency text used in the subtotal and grand total headers; set by the constructor,
        /// Setup and UpdateInfo.
        /// </summary>
        [Browsable( false )] public string Currency { get; private set; }
        /// <summary>
        /// Default discount, in percent, given to rows that Row creates; rows already present keep
        /// their own PercentOff cell.
        /// </summary>
        [Browsable( false )] public int PercentOff { get; private set; }
        /// <summary>
        /// Factor applied to every subtotal by UpdateSubTotal; it starts at 1, so a fresh grid
        /// prices items at their base values.
        /// </summary>
        [Browsable( false )] public double Multiplier { get; private set; }
        /// <summary>
        /// Sum of the SubTotal cells as last computed by UpdateGrandTotal; it is not recalculated
        /// on read.
        /// </summary>
        [Browsable( false )] public double GrandTotal { get; private set; }
        /// <summary>
        /// Starts false and changes only through ShowPrices, so IsPartial cannot make the alert
        /// visible until ShowPrices has been set to true.
        /// </summary>
        private bool showPrices;
        [Browsable( false )]
        public bool ShowPrices
        {
            get { return showPrices; }
            set
            {
                showPrices = value;
                // Setting true also makes the partial-price alert visible, whatever IsPartial was
                // before, so IsPartial must be set after ShowPrices to hold its intended value.
                grid.Columns[(int)Columns.PercentOff].Visible = value;
                grid.Columns[(int)Columns.SubTotal].Visible = value;
                GrandTotalLabel.Visible = value;
                GrandTotalValue.Visible = value;
                cb_PrintPrices.Visible = value;
                PriceAlert.Visible = value;
                multiplierLabel.Visible = value;

                // The prices are printed only when the print checkbox (which starts from the
                // user setting) and ShowPrices both allow it.
                ShowPricesOnPrintOutput = cb_PrintPrices.Checked & value;
            }
        }
        /// <summary>
        /// Read by callers that print. It starts from the Prices.Show setting; afterwards
        /// ShowPrices and the checkbox keep it equal to the checkbox state and-ed with showPrices.
        /// </summary>
        [Browsable( false )] public bool ShowPricesOnPrintOutput { get; private set; }
        [Browsable( false )]
        public bool IsPartial
        {
            // IsPartial is stored nowhere else; it is read back from the alert label's visibility.
            get { return PriceAlert.Visible; }
            // The alert can only become visible while prices are shown.
            set { PriceAlert.Visible = value && showPrices; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Column value types, headers and visibility depend on the Columns enum index order, which
        /// must match the order the columns are added in InitializeComponent.
        /// </summary>
        public BasicPriceGrid() : base()
        {
            // Must run first, because every statement below reaches the grid columns and labels it
            // creates.
            InitializeComponent();

            // defaults
            Multiplier = 1;
            // Replaced later by Setup or UpdateInfo; until then the headers built below use this
            // configured value.
            Currency = Settings.Prices.Currency;

            // Localised texts and settings are left out while the designer hosts the control.
            if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
            {
                // Text, Width, ReadOnly, Resizable and SortMode set in Designer!
                grid.Columns[(int)Columns.Code].ValueType = typeof( string );
                // ValueType tells the grid how to parse and format typed text; the header texts
                // come from localised resources.
                grid.Columns[(int)Columns.Description].HeaderText = LocMain.Cloud_Description;
                grid.Columns[(int)Columns.Description].ValueType = typeof( string );
                grid.Columns[(int)Columns.Description].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;

                grid.Columns[(int)Columns.NIndex].ValueType = typeof( double );
                grid.Columns[(int)Columns.NIndex].ValueType = typeof( double );

                // The percent header ends with a unit symbol looked up by index in Common.Usymb.
                grid.Columns[(int)Columns.PercentOff].HeaderText = LocMain.PricePercentOff + " [" + Common.Usymb[(int)Common.ForceUnits.Percentage] + "]";
                // Typed as int so that edited discount text is stored as an integer, which the
                // (int) casts in the pricing code rely on.
                grid.Columns[(int)Columns.PercentOff].ValueType = typeof( int );

                grid.Columns[(int)Columns.Quantity].HeaderText = valnoLio.Selection.Quantity + " [" + Common.Usymb[(int)Common.ForceUnits.n] + "]";
                grid.Columns[(int)Columns.Quantity].ValueType = typeof( int );

                // The DefaultQuantity and flag columns are hidden in the designer and only carry
                // data read by the linking and rescaling code.
                grid.Columns[(int) Columns.DefaultQuantity].ValueType = typeof( int );
                grid.Columns[(int) Columns.NotSettable].ValueType = typeof( bool );
                grid.Columns[(int) Columns.QuantityLocked].ValueType = typeof( bool );

                // Subtotals display with grouping and one decimal in the current culture; for
                // example 1234.56 shows as 1,234.6 with comma grouping.
                grid.Columns[(int) Columns.SubTotal].HeaderText = LocMain.PriceSubTotal + " [" + Currency + "]";
                grid.Columns[(int) Columns.SubTotal].ValueType = typeof( double );
                grid.Columns[(int) Columns.SubTotal].DefaultCellStyle.Format = "#,##0.0";
            }

            // Turns on the tooltips that the designer switched off; Grid_CellFormatting supplies
            // their texts per cell.
            grid.ShowCellToolTips = true;

            GrandTotalLabel.Text = LocMain.PriceGrandTotal + " [" + Currency + "]";

            cb_PrintPrices.Text = LocMain.PriceDescription;
            PriceAlert.Text = valnoLio.Selection.alert_PartialRateIndex;
            // Set before the CheckedChanged handler is attached further down, so no handler runs
            // here and the print flag is set directly on the next line.
            cb_PrintPrices.Checked = Settings.Prices.Show;

            // Mirrors the checkbox value just set; later updates through ShowPrices and the
            // checkbox and-ed it with the price visibility.
            ShowPricesOnPrintOutput = Settings.Prices.Show;
            // The multiplier is shown with two decimals, so the default 1 appears as 1.00.
            multiplierLabel.Text = LocMain.PriceMultiplier + " [" + Multiplier.ToString( "#0.00" ) + "]";

            // Double-clicking the multiplier label is how the user changes multiplier and currency
            // from within this control.
            multiplierLabel.DoubleClick += MultiplierLabel_DoubleClick;

            // A cell edit passes through these in order: begin edit records the old quantity,
            // validating checks and prices the typed value, and end edit reports a zero quantity.
            grid.CellBeginEdit += Grid_CellBeginEdit;
            grid.CellValidating += CellGrid_Validating;
            grid.CellEndEdit += Grid_CellEndEdit;
            grid.CellFormatting += Grid_CellFormatting;

            // Attached last, after the checkbox state has been set from the settings.
            cb_PrintPrices.CheckedChanged += Cb_PrintPrices_CheckedChanged;
        }

        /// <summary>
        /// Opens the FastPrice dialog seeded with the current multiplier and currency. Only OK
        /// applies the new values, through UpdateInfo, which reprices every row.
        /// </summary>
        private void MultiplierLabel_DoubleClick( object sender, EventArgs e )
        {
            FastPrice dlg = new FastPrice( Multiplier, Currency );
            if( dlg.ShowDialog( this ) == DialogResult.OK )
                UpdateInfo( dlg.Multiplier, dlg.Currency );
        }

        /// <summary>
        /// Load rewrites the caption with the localised text, so a Caption assigned before the
        /// control loads is replaced.
        /// </summary>
        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );
            // Hides the partial-price alert on load; callers set IsPartial again afterwards when
            // it is needed.
            IsPartial = false;
            tCaption.Text = LocMain.PriceCaption;
        }

        /// <summary>
        /// Gets or sets the caption label text shown above the grid.
        /// </summary>
        public string Caption { get { return tCaption.Text; } set { tCaption.Text = value; } }

        /// <summary>
        /// Tuple order is code, description, NI, discount, quantity, subtotal. Casts assume every
        /// row was filled by Add or Row.
        /// </summary>
        public List<Tuple<string, string, double, int, int, double>> GetItems()
        {
            // The tuple leaves out NImount, DefaultQuantity and the flags. A "#"-linked row
            // reports a subtotal of 0, because CheckQuantities has moved its amount into the unit
            // row.
            List<Tuple<string, string, double, int, int, double>> items = new List<Tuple<string, string, double, int, int, double>>();
            foreach( DataGridViewRow row in grid.Rows )
                items.Add( new Tuple<string, string, double, int, int, double>(
                    (string)row.Cells[(int)Columns.Code].Value,
                    (string)row.Cells[(int)Columns.Description].Value,
                    (double)row.Cells[(int)Columns.NIndex].Value,
                    Convert.ToInt32( row.Cells[(int)Columns.PercentOff].Value ),
                    (int)row.Cells[(int)Columns.Quantity].Value,
                    (double)row.Cells[(int)Columns.SubTotal].Value ) );

            return items;
        }

        /// <summary>
        /// Resets the pricing parameters and removes all rows; a null currency falls back to the
        /// configured one.
        /// </summary>
        public void Setup( double multiplier, int percentOff, string currency = null )
        {
            // Unlike UpdateInfo, Setup also changes PercentOff and empties the grid, so it starts
            // a new list rather than repricing the current one.
            Multiplier = multiplier;
            PercentOff = percentOff;
            Currency = currency == null ? Settings.Prices.Currency : currency;
            grid.Columns[(int)Columns.SubTotal].HeaderText = LocMain.PriceSubTotal + " [" + Currency + "]";
            GrandTotalLabel.Text = LocMain.PriceGrandTotal + " [" + Currency + "]";
            multiplierLabel.Text = LocMain.PriceMultiplier + " [" + Multiplier.ToString( "#0.00" ) + "]";
            // Clear shrinks the control back and sets the grand total to zero; rows must then be
            // added again with Row or Add.
            Clear();
            grid.ClearSelection();
        }

        /// <summary>
        /// As in the edit paths, subtotals recomputed here are rounded to one decimal.
        /// </summary>
        public void UpdateInfo( double multiplier, string currency )
        {
            // Keeps the rows and their own discounts; unlike Setup, a null currency is stored as
            // it is.
            Multiplier = multiplier;
            Currency = currency;
            grid.Columns[(int)Columns.SubTotal].HeaderText = LocMain.PriceSubTotal + " [" + Currency + "]";
            GrandTotalLabel.Text = LocMain.PriceGrandTotal + " [" + Currency + "]";
            multiplierLabel.Text = LocMain.PriceMultiplier + " [" + Multiplier.ToString( "#0.00" ) + "]";
            // Every row is recomputed, then CheckQuantities moves the "#"-linked rows into the
            // combined unit subtotal, as the edit paths do.
            foreach( DataGridViewRow row in grid.Rows )
                row.Cells[(int)Columns.SubTotal].Value = Math.Round( UpdateSubTotal( (double)row.Cells[(int)Columns.NIndex].Value, (double)row.Cells[(int)Columns.NIMountIndex].Value, (int)row.Cells[(int)Columns.Quantity].Value, (int)row.Cells[(int)Columns.PercentOff].Value ), 1, MidpointRounding.AwayFromZero );
            // Runs after the loop because each linked row's subtotal was just recomputed and must
            // be zeroed again once its amount is folded into the unit row.
            CheckQuantities();
            UpdateGrandTotal();
        }

        public void Clear()
        {
            // The grid and the control grow by one row height per row in Add, so they shrink by
            // the same amount here before the rows are removed.
            grid.Height -= grid.RowTemplate.Height * grid.Rows.Count;
            // Uses the row count from before Rows.Clear; with no rows, both heights stay
            // unchanged.
            Height -= grid.RowTemplate.Height * grid.Rows.Count;
            
            grid.Rows.Clear();
            // With no rows the total becomes 0 and shows as 0.0.
            UpdateGrandTotal();
        }

        // with no list every row but the unit ones is an orphan
        public void CleanOrphans() => CleanOrphans( new string[0] );

        /// <summary>
        /// A null list leaves the grid untouched, while an empty list removes every row whose code
        /// does not start with unit. Codes are read from cell 0, which is the Code column.
        /// </summary>
        public void CleanOrphans( string[] legit )
        {
            if( legit == null || grid.Rows.Count == 0 )
                return;

            // Matching against the list is exact, so "#"-linked rows are removed unless their code
            // is listed.
            List<DataGridViewRow> orphans = new List<DataGridViewRow>();
            for( int i = 0; i < grid.Rows.Count; i++ )
            {
                DataGridViewRow row = grid.Rows[i];
                // Rows whose code starts with "unit" are always kept, whatever is in legit.
                if( !row.Cells[0].Value.ToString().StartsWith( "unit" ) && !legit.Contains( row.Cells[0].Value.ToString() ) )
                    orphans.Add( row );
            }
            // Removal is done after the scan so the indices walked above do not shift.
            orphans.ForEach( row =>
            {
                // Each removed row shrinks both heights by one row height, mirroring Add.
                grid.Height -= grid.RowTemplate.Height;
                Height -= grid.RowTemplate.Height;
                grid.Rows.Remove( row );
            } );

            // Refreshes the grand total from the subtotals of the remaining rows.
            UpdateGrandTotal();
        }

        /// <summary>
        /// Appends a row without checking the discount or quantity ranges, and stores the subtotal
        /// computed here unrounded until a later call reprices the row. notSettable is stored, but
        /// the quantity cell is not marked read-only here; Grid_CellBeginEdit still refuses edits
        /// because of the flag.
        /// </summary>
        public void Add( string code, string item, int discount, int quantity, int defaultQuantity, bool notSettable, bool lockedQuantity, double NI, double NImount, bool MissingNI, string tooltip = null )
        {
            // A null code or description adds nothing and leaves the size and totals as they are.
            if( code == null || item == null )
                return;

            // Codes are kept unique; a repeated code is ignored without touching the existing row.
            if( RowsExists( code ) != -1 )
                return; // should never happen!

            // The object array must follow the Columns enum order.
            grid.Rows.Add( new object[] { code, item, NI, NImount, discount, quantity, defaultQuantity, notSettable, lockedQuantity, UpdateSubTotal( NI, NImount, quantity, discount ) } );
            // GetLastRow with no state filter gives the index of the last row, which is the one
            // just added, or -1 if there is none.
            int lastRowIndex = grid.Rows.GetLastRow( DataGridViewElementStates.None );

            if( lastRowIndex != -1 )
            {
                // Red text marks a row added with MissingNI; Row applies the same colours when it
                // updates a row.
                if( MissingNI )
                    grid.Rows[lastRowIndex].DefaultCellStyle.ForeColor = Color.Red;
                else
                    grid.Rows[lastRowIndex].DefaultCellStyle.ForeColor = Color.Black;

                // The tooltip is kept in the row Tag, not in the cells; null means no tooltip.
                grid.Rows[lastRowIndex].Tag = tooltip;
            }

            // The grid has no scroll bars, so its height and the control's must grow with every
            // added row.
            grid.Height += grid.RowTemplate.Height;
            Height += grid.RowTemplate.Height;

            // Leaves no cell selected after the add.
            grid.ClearSelection();

            // Called on every add, so a new "#" row or a new unit row links at once; when no unit
            // row exists, it does nothing.
            CheckQuantities();
            UpdateGrandTotal();
        }

        /// <summary>
        /// Adds the row if its code is new, using PercentOff from Setup as the discount. Otherwise
        /// it updates the row in place and keeps the row's own discount. A null tooltip clears the
        /// existing one.
        /// </summary>
        public void Row( string code, string item, int quantity, int defaultQuantity, bool notSettable, bool lockedQuantity, double NI, double NImount = 0, bool MissingNI = false, string tooltip = null )
        {
            if( code == null || item == null ) 
                return;

            int i = RowsExists( code );
            if( i == -1 )
                Add( code, item, PercentOff, quantity, defaultQuantity, notSettable, lockedQuantity, NI, NImount, MissingNI, tooltip );
            else
            {
                DataGridViewRow row = grid.Rows[ i ];
                row.Tag = tooltip;
                row.Cells[(int)Columns.Description].Value = item;
                row.Cells[(int)Columns.NIndex].Value = NI;
                row.Cells[(int)Columns.NIMountIndex].Value = NImount;
                row.Cells[(int)Columns.Quantity].Value = quantity;
                row.Cells[(int)Columns.DefaultQuantity].Value = defaultQuantity;
                row.Cells[(int) Columns.NotSettable].Value = notSettable;
                // ReadOnly is only ever set here, never cleared, so a later call with notSettable
                // false leaves the cell read-only.
                if( notSettable )
                    row.Cells[ ( int ) Columns.Quantity ].ReadOnly = true;
                row.Cells[ ( int ) Columns.QuantityLocked ].Value = lockedQuantity;
                // Priced with the discount already in the row, not with the PercentOff property.
                row.Cells[(int)Columns.SubTotal].Value = Math.Round( UpdateSubTotal( NI, NImount, quantity, (int)row.Cells[(int)Columns.PercentOff].Value ), 1, MidpointRounding.AwayFromZero );
                if( MissingNI )
                    row.DefaultCellStyle.ForeColor = Color.Red;
                else
                    row.DefaultCellStyle.ForeColor = Color.Black;
                // Only this branch calls CheckQuantities, because Add already does so for new
                // rows.
                CheckQuantities();
            }

            UpdateGrandTotal();
        }

        /// <summary>
        /// Sets quantity and discount from code without the 0 to 999 and 0 to 100 checks that user
        /// edits get; an unknown or null code does nothing.
        /// </summary>
        public void UpdateRow( string code, int quantity, int percent )
        {
            int i = RowsExists( code );
            if( i == -1 )
                return;

            DataGridViewRow row = grid.Rows[ i ];
            row.Cells[ ( int ) Columns.Quantity ].Value = quantity;
            row.Cells[ ( int ) Columns.PercentOff ].Value = percent;
            row.Cells[ ( int ) Columns.SubTotal ].Value = Math.Round( UpdateSubTotal( (double) row.Cells[ ( int ) Columns.NIndex ].Value, (double) row.Cells[ ( int ) Columns.NIMountIndex ].Value, quantity, percent ), 1, MidpointRounding.AwayFromZero );
            CheckQuantities();

            UpdateGrandTotal();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Compares the code with the text of each Code cell using ordinal, case-sensitive string
        /// equality, scanning every row.
        /// </summary>
        private int RowsExists( string code )
        {
            int i = -1;
            // Returns the index of the last row whose code matches, or -1 for a null or empty
            // code.
            if( !string.IsNullOrEmpty(code) )
                for( int x = 0; x < grid.Rows.Count; x++ )
                    if( grid.Rows[ x ].Cells[ ( int ) Columns.Code ].Value.ToString() == code )
                        i = x;
            return i;
        }

        private double UpdateSubTotal( double NI, double NImount, int quantity, int local_percent_off )
        {
            // Subtotal is (NI + NImount) * quantity * Multiplier, minus a discount on only one of
            // the two: NI when it is non-zero, otherwise NImount. Example: NI 100, NImount 20,
            // quantity 2, Multiplier 1.5, 10% off gives 120*2*1.5 - 100*2*1.5*0.1 = 360 - 30 =
            // 330. The result is not rounded here; callers round to one decimal where they store
            // it.
            return ( NI + NImount ) * quantity * Multiplier - ( NI == 0 ? NImount : NI ) * quantity * Multiplier * (double)local_percent_off / 100d;
        }

        /// <summary>
        /// The grand total is the plain sum of the stored subtotals, so linked rows must hold zero
        /// to avoid double counting.
        /// </summary>
        private void UpdateGrandTotal()
        {
            // Casts every SubTotal cell to double, so each row must hold a double there, as Add,
            // Row and the edit paths store it.
            double value = 0;
            
            for( int i = 0; i < grid.Rows.Count; i++ )
                value += (double) grid.Rows[ i ].Cells[ ( int ) Columns.SubTotal ].Value;
            
            GrandTotal = value;

            // Shown with grouping and one decimal, the same format as the subtotal column.
            GrandTotalValue.Text = value.ToString( "#,##0.0" );
        }

        /// <summary>
        /// Rows whose code starts with "#" follow the "unit" row: each gets DefaultQuantity times
        /// the unit quantity, its rounded subtotal is added to the unit row's subtotal, and its own
        /// subtotal is set to zero so the grand total counts it only once. Does nothing when there
        /// is no "unit" row.
        /// </summary>
        private void CheckQuantities()
        {
            // Refresh just the subtotal...
            int k = RowsExists( "unit" );
            if( k == -1 )
                return;

            // EditedFormattedValue is read so that a quantity still being edited in the unit row
            // is already used while validating; unparsable text leaves every row unchanged.
            if( !int.TryParse( grid.Rows[ k ].Cells[ (int) Columns.Quantity ].EditedFormattedValue.ToString(), NumberStyles.Integer, CultureInfo.CurrentCulture.NumberFormat, out int units ) )
                return;

            // The unit row's own NImount is passed as zero, so only its NI is priced and
            // discounted here.
            double subtotal = UpdateSubTotal( (double) grid.Rows[ k ].Cells[ (int) Columns.NIndex ].Value, 0 , units, (int) grid.Rows[ k ].Cells[ ( int ) Columns.PercentOff ].Value );
            // RowCount equals Rows.Count here because the grid does not let the user add rows.
            for( int i = 0; i < grid.RowCount; i++ )
            {
                if( i != k && grid.Rows[ i ].Cells[ ( int ) Columns.Code ].Value.ToString().StartsWith( "#" ) )
                {
                    // Example: DefaultQuantity 3 with 4 units gives a quantity of 12.
                    grid.Rows[ i ].Cells[ ( int ) Columns.Quantity ].Value = (int) grid.Rows[ i ].Cells[ ( int ) Columns.DefaultQuantity ].Value * units;
                    // Each linked subtotal is rounded before it is added, so the unit total is a
                    // sum of one-decimal amounts. Example: a unit row with NI 50 and 4 units at
                    // multiplier 1 and no discount gives 200; a "#" row with NI 10, NImount 0 and
                    // DefaultQuantity 3 gets quantity 12 and 120, so the unit row shows 320 and
                    // the "#" row shows 0.
                    subtotal += Math.Round( UpdateSubTotal( (double) grid.Rows[ i ].Cells[ ( int ) Columns.NIndex ].Value, (double) grid.Rows[ i ].Cells[ ( int ) Columns.NIMountIndex ].Value, (int) grid.Rows[ i ].Cells[ ( int ) Columns.Quantity ].Value, (int) grid.Rows[ i ].Cells[ ( int ) Columns.PercentOff ].Value ), 1, MidpointRounding.AwayFromZero );
                    // Zeroing stops UpdateGrandTotal from counting the linked amount twice;
                    // GetItems also reports this zero.
                    grid.Rows[ i ].Cells[ ( int ) Columns.SubTotal ].Value = 0d;
                }
            }

            // Overwrites whatever subtotal the caller stored for the unit row.
            grid.Rows[ k ].Cells[ ( int ) Columns.SubTotal ].Value = Math.Round( subtotal, 1, MidpointRounding.AwayFromZero );
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Refuses editing of a not-settable quantity and remembers the old quantity of any other
        /// row whose quantity is being edited.
        /// </summary>
        private void Grid_CellBeginEdit( object sender, DataGridViewCellCancelEventArgs e )
        {
            if( e.ColumnIndex == (int) Columns.Quantity )
            {
                // It is a read only cell...
                if( (bool) grid.Rows[ e.RowIndex ].Cells[ (int) Columns.NotSettable ].Value == true )
                {
                    e.Cancel = true;
                    return;
                }
                // Kept so that after the unit quantity changes, linked rows still at
                // DefaultQuantity times this old value can be recognised and scaled.
                previousQuantity = (int)grid.Rows[ e.RowIndex ].Cells[ (int) Columns.Quantity ].Value;
            }
        }
        /// <summary>
        /// Shared between Grid_CellBeginEdit and CellGrid_Validating. It holds the quantity of the
        /// row most recently put into edit, which is the unit row's old quantity when the rescale
        /// prompt uses it.
        /// </summary>
        private int previousQuantity;

        /// <summary>
        /// Runs before the typed text is committed, so the row's cells still hold the old values
        /// and the new value is read from FormattedValue.
        /// </summary>
        private void CellGrid_Validating( object sender, DataGridViewCellValidatingEventArgs e )
        {
            if( e.ColumnIndex == (int) Columns.PercentOff )
            {
                // An unparsable or out-of-range value is refused and flagged, leaving the
                // subtotals as they were.
                e.Cancel = !int.TryParse( e.FormattedValue.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture.NumberFormat, out int percentage );
                if( e.Cancel || percentage < 0 || percentage > 100 )
                {
                    // Cancelling keeps the user in the cell until a valid value is entered.
                    e.Cancel = true;
                    grid.Rows[ e.RowIndex ].Cells[ e.ColumnIndex ].ErrorText = valnoLio.Selection.PartLoad_BadValues;
                    return;
                }

                double subtotal = UpdateSubTotal( (double)grid.Rows[ e.RowIndex ].Cells[ (int) Columns.NIndex ].Value, (double) grid.Rows[ e.RowIndex ].Cells[ (int)Columns.NIMountIndex ].Value, (int) grid.Rows[ e.RowIndex ].Cells[ (int)Columns.Quantity ].Value, percentage );

                grid.Rows[ e.RowIndex ].Cells[ (int)Columns.SubTotal ].Value = Math.Round( subtotal, 1, MidpointRounding.AwayFromZero );
                // Clears a message left by an earlier refused value.
                grid.Rows[ e.RowIndex ].Cells[ e.ColumnIndex ].ErrorText = string.Empty;
                // As in UpdateRow: the new discount is in the cell before CheckQuantities moves a
                // "#"-linked row's subtotal into the unit row and sums the unit row again.
                grid.Rows[ e.RowIndex ].Cells[ e.ColumnIndex ].Value = percentage;
                CheckQuantities();

                UpdateGrandTotal();
            }

            if( e.ColumnIndex == (int) Columns.Quantity )
            {
                // When parsing fails, quantity is 0 and Cancel is already true, so the edit stays
                // refused even if the range test below passes.
                e.Cancel = !int.TryParse( e.FormattedValue.ToString(), NumberStyles.Integer, CultureInfo.CurrentCulture.NumberFormat, out int quantity );
                int k = RowsExists( "unit" );

                // Accepted range is 0 to 999, and the "unit" row may not be set to zero.
                if( quantity < 0 || quantity > 999 || (k == e.RowIndex && quantity == 0) )
                {
                    e.Cancel = true;
                    grid.Rows[ e.RowIndex ].Cells[ e.ColumnIndex ].ErrorText = valnoLio.Selection.PartLoad_BadValues;
                    return;
                }

                // A quantity of zero updates no subtotal here; Grid_CellEndEdit raises ItemChanged
                // for it instead.
                if( quantity > 0 )
                {
                    // Priced with the row's current discount and the typed quantity.
                    double subtotal = UpdateSubTotal( (double)grid.Rows[ e.RowIndex ].Cells[ (int) Columns.NIndex ].Value, (double) grid.Rows[ e.RowIndex ].Cells[ (int)Columns.NIMountIndex ].Value, quantity, (int)grid.Rows[ e.RowIndex ].Cells[ (int)Columns.PercentOff ].Value );
                    int shares = 0;
                    // Counts rows other than the unit row that are not "#"-linked; the question to
                    // rescale them is asked only if at least one exists.
                    for( int i = 0; i < grid.RowCount; i++ )
                        if( i != k && !grid.Rows[ i ].Cells[ (int) Columns.Code ].Value.ToString().StartsWith( "#" ) )
                            shares++;

                    grid.Rows[ e.RowIndex ].Cells[ (int)Columns.SubTotal ].Value = Math.Round( subtotal, 1, MidpointRounding.AwayFromZero );
                    grid.Rows[ e.RowIndex ].Cells[ e.ColumnIndex ].ErrorText = string.Empty;

                    // Must run after the row's subtotal is written, because when the edited row is
                    // the unit row CheckQuantities replaces that subtotal with the combined one.
                    CheckQuantities();

                    // The question is asked only when the edited row is the unit row. Example:
                    // with a previous unit quantity of 2 and a new one of 5, an unlocked row with
                    // DefaultQuantity 3 and quantity 6 becomes 15 and is repriced, while a row at
                    // 7 stays as it is.
                    if( k == e.RowIndex && shares > 0 && MessageBox.Show( this, Common.ResX(Configurator.Alert_UpdateQuantities), Common.ApplicationInfo.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
                    {
                        // Only rows that are unlocked, not "#"-linked and whose quantity still
                        // equals DefaultQuantity times the previous unit quantity are rescaled, so
                        // values the user changed by hand are left alone.
                        for( int i = 0; i < grid.RowCount; i++ )
                            if( i != k && !(bool)grid.Rows[ i ].Cells[ (int) Columns.QuantityLocked ].Value && !grid.Rows[ i ].Cells[ (int) Columns.Code ].Value.ToString().StartsWith( "#" ) && (int)grid.Rows[ i ].Cells[ (int) Columns.DefaultQuantity ].Value * previousQuantity == (int) grid.Rows[ i ].Cells[ (int) Columns.Quantity ].Value )
                            {
                                grid.Rows[ i ].Cells[ (int) Columns.Quantity ].Value = (int) grid.Rows[ i ].Cells[ (int) Columns.DefaultQuantity ].Value * quantity;
                                grid.Rows[ i ].Cells[ (int) Columns.SubTotal ].Value = Math.Round( UpdateSubTotal( (double) grid.Rows[ i ].Cells[ (int) Columns.NIndex ].Value, (double) grid.Rows[ i ].Cells[ (int) Columns.NIMountIndex ].Value, (int) grid.Rows[ i ].Cells[ (int) Columns.Quantity ].Value, (int) grid.Rows[ i ].Cells[ (int) Columns.PercentOff ].Value ), 1, MidpointRounding.AwayFromZero );
                            }
                    }

                    // Reached only for a non-zero quantity, after any rescaled rows were repriced.
                    UpdateGrandTotal();
                }
            }
        }

        /// <summary>
        /// Index of each grid column; Code must stay 0 because CleanOrphans reads cell 0 directly.
        /// </summary>
        private enum Columns
        {
            Code = 0,
            Description,
            /// <summary>
            /// NIndex and NIMountIndex hold the two double base values that UpdateSubTotal adds
            /// before applying quantity, multiplier and discount.
            /// </summary>
            NIndex,
            NIMountIndex,
            PercentOff,
            Quantity,
            DefaultQuantity,
            NotSettable,
            QuantityLocked,
            SubTotal
        }

        /// <summary>
        /// A public delegate field rather than an event. It receives the row code, and assigning to
        /// it instead of using += replaces every earlier subscriber.
        /// </summary>
        public EventHandler<string> ItemChanged;

        private void Grid_CellEndEdit( object sender, DataGridViewCellEventArgs e )
        {
            if( e.ColumnIndex == (int) Columns.Quantity )
            {
                // The out variable named code holds the quantity, read from the cell's formatted
                // text now that the value is committed.
                int.TryParse( grid.Rows[ e.RowIndex ].Cells[ e.ColumnIndex ].FormattedValue.ToString(), NumberStyles.Integer, CultureInfo.CurrentCulture.NumberFormat, out int code );
                // Fires ItemChanged with the row code when the committed quantity is zero or
                // cannot be parsed.
                if( code == 0 )
                    OnItemChanged( grid.Rows[ e.RowIndex ].Cells[ (int) Columns.Code ].Value.ToString() );
            }
        }

        /// <summary>
        /// Every cell of a row gets the same tooltip, taken from the row Tag.
        /// </summary>
        private void Grid_CellFormatting( object sender, DataGridViewCellFormattingEventArgs e )
        {
            if( grid.Rows.Count == 0 )
                return;
            // Tooltips come from the row Tag set in Add or Row.
            if( string.IsNullOrEmpty( (string) grid.Rows[ e.RowIndex ].Tag ) )
                grid.Rows[ e.RowIndex ].Cells[ e.ColumnIndex ].ToolTipText = null;
            else
                grid.Rows[ e.RowIndex ].Cells[ e.ColumnIndex ].ToolTipText = grid.Rows[ e.RowIndex ].Tag.ToString();
        }

        private void Cb_PrintPrices_CheckedChanged( object sender, EventArgs e )
        {
            // The checkbox only enables printing while prices are shown.
            ShowPricesOnPrintOutput = cb_PrintPrices.Checked & showPrices;
        }
        /// <summary>
        /// Raises ItemChanged only when it has subscribers; a derived class can override it.
        /// </summary>
        protected virtual void OnItemChanged( string item )
        {
            ItemChanged?.Invoke( this, item );
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Not assigned by InitializeComponent, so it stays null and Dispose leaves the child
        /// controls to the base class.
        /// </summary>
        private IContainer components;
        private Label tCaption;
        /// <summary>
        /// A MetroFramework grid whose columns are the ten added in InitializeComponent, in Columns
        /// enum order.
        /// </summary>
        private MetroGrid grid;
        private Label GrandTotalValue;
        private Label GrandTotalLabel;
        private CheckBox cb_PrintPrices;
        private Label PriceAlert;
        private Label multiplierLabel;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private DataGridViewTextBoxColumn Code;
        private DataGridViewTextBoxColumn item;
        private DataGridViewTextBoxColumn ni;
        private DataGridViewTextBoxColumn niMount;
        private DataGridViewTextBoxColumn discount;
        private DataGridViewTextBoxColumn quantity;
        private DataGridViewTextBoxColumn DefaultQuantity;
        private DataGridViewTextBoxColumn NotSettable;
        private DataGridViewTextBoxColumn LockedQuantity;
        private DataGridViewTextBoxColumn subtotal;

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the layout. The grid has no scroll bars and starts just taller than its 25-pixel
        /// header, which is why Add and Clear resize it per row. The control auto-sizes with a
        /// minimum of 430 by 101.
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
            DataGridViewCellStyle dataGridViewCellStyle11 = new DataGridViewCellStyle();
            this.tCaption = new Label();
            this.grid = new MetroGrid();
            this.Code = new DataGridViewTextBoxColumn();
            this.item = new DataGridViewTextBoxColumn();
            this.ni = new DataGridViewTextBoxColumn();
            this.niMount = new DataGridViewTextBoxColumn();
            this.discount = new DataGridViewTextBoxColumn();
            this.quantity = new DataGridViewTextBoxColumn();
            this.DefaultQuantity = new DataGridViewTextBoxColumn();
            this.NotSettable = new DataGridViewTextBoxColumn();
            this.LockedQuantity = new DataGridViewTextBoxColumn();
            this.subtotal = new DataGridViewTextBoxColumn();
            this.GrandTotalValue = new Label();
            this.GrandTotalLabel = new Label();
            this.cb_PrintPrices = new CheckBox();
            this.PriceAlert = new Label();
            this.multiplierLabel = new Label();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn5 = new DataGridViewTextBoxColumn();
            ( (ISupportInitialize) this.grid ).BeginInit();
            this.SuspendLayout();
            // 
            // tCaption
            // 
            this.tCaption.AutoSize = true;
            this.tCaption.BackColor = Color.Transparent;
            this.tCaption.Font = new Font( "Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ( (byte) ( 0 ) ) );
            this.tCaption.ForeColor = Color.SteelBlue;
            this.tCaption.Location = new Point( 7, 4 );
            this.tCaption.Name = "tCaption";
            this.tCaption.Size = new Size( 54, 17 );
            this.tCaption.TabIndex = 1;
            this.tCaption.Text = "caption";
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeColumns = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.Anchor = ( (AnchorStyles) ( ( ( AnchorStyles.Top | AnchorStyles.Left ) | AnchorStyles.Right ) ) );
            this.grid.BackgroundColor = Color.FromArgb( ( (int) ( ( (byte) ( 255 ) ) ) ), ( (int) ( ( (byte) ( 255 ) ) ) ), ( (int) ( ( (byte) ( 255 ) ) ) ) );
            this.grid.BorderStyle = BorderStyle.None;
            this.grid.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle1.BackColor = Color.FromArgb( ( (int) ( ( (byte) ( 0 ) ) ) ), ( (int) ( ( (byte) ( 174 ) ) ) ), ( (int) ( ( (byte) ( 219 ) ) ) ) );
            dataGridViewCellStyle1.Font = new Font( "Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Pixel );
            dataGridViewCellStyle1.ForeColor = Color.FromArgb( ( (int) ( ( (byte) ( 255 ) ) ) ), ( (int) ( ( (byte) ( 255 ) ) ) ), ( (int) ( ( (byte) ( 255 ) ) ) ) );
            dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb( ( (int) ( ( (byte) ( 0 ) ) ) ), ( (int) ( ( (byte) ( 198 ) ) ) ), ( (int) ( ( (byte) ( 247 ) ) ) ) );
            dataGridViewCellStyle1.SelectionForeColor = Color.FromArgb( ( (int) ( ( (byte) ( 17 ) ) ) ), ( (int) ( ( (byte) ( 17 ) ) ) ), ( (int) ( ( (byte) ( 17 ) ) ) ) );
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            this.grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grid.ColumnHeadersHeight = 25;
            this.grid.Columns.AddRange( new DataGridViewColumn[] {
            this.Code,
            this.item,
            this.ni,
            this.niMount,
            this.discount,
            this.quantity,
            this.DefaultQuantity,
            this.NotSettable,
            this.LockedQuantity,
            this.subtotal} );
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.FromArgb( ( (int) ( ( (byte) ( 255 ) ) ) ), ( (int) ( ( (byte) ( 255 ) ) ) ), ( (int) ( ( (byte) ( 255 ) ) ) ) );
            dataGridViewCellStyle2.Font = new Font( "Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Pixel );
            dataGridViewCellStyle2.ForeColor = Color.FromArgb( ( (int) ( ( (byte) ( 136 ) ) ) ), ( (int) ( ( (byte) ( 136 ) ) ) ), ( (int) ( ( (byte) ( 136 ) ) ) ) );
            dataGridViewCellStyle2.SelectionBackColor = Color.FromArgb( ( (int) ( ( (byte) ( 0 ) ) ) ), ( (int) ( ( (byte) ( 198 ) ) ) ), ( (int) ( ( (byte) ( 247 ) ) ) ) );
            dataGridViewCellStyle2.SelectionForeColor = Color.FromArgb( ( (int) ( ( (byte) ( 17 ) ) ) ), ( (int) ( ( (byte) ( 17 ) ) ) ), ( (int) ( ( (byte) ( 17 ) ) ) ) );
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.grid.DefaultCellStyle = dataGridViewCellStyle2;
            this.grid.EnableHeadersVisualStyles = false;
            this.grid.Font = new Font( "Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Pixel );
            this.grid.GridColor = Color.FromArgb( ( (int) ( ( (byte) ( 255 ) ) ) ), ( (int) ( ( (byte) ( 255 ) ) ) ), ( (int) ( ( (byte) ( 255 ) ) ) ) );
            this.grid.Location = new Point( 10, 24 );
            this.grid.MultiSelect = false;
            this.grid.Name = "grid";
            this.grid.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = Color.FromArgb( ( (int) ( ( (byte) ( 0 ) ) ) ), ( (int) ( ( (byte) ( 174 ) ) ) ), ( (int) ( ( (byte) ( 219 ) ) ) ) );
            dataGridViewCellStyle3.Font = new Font( "Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Pixel );
            dataGridViewCellStyle3.ForeColor = Color.FromArgb( ( (int) ( ( (byte) ( 255 ) ) ) ), ( (int) ( ( (byte) ( 255 ) ) ) ), ( (int) ( ( (byte) ( 255 ) ) ) ) );
            dataGridViewCellStyle3.SelectionBackColor = Color.FromArgb( ( (int) ( ( (byte) ( 0 ) ) ) ), ( (int) ( ( (byte) ( 198 ) ) ) ), ( (int) ( ( (byte) ( 247 ) ) ) ) );
            dataGridViewCellStyle3.SelectionForeColor = Color.FromArgb( ( (int) ( ( (byte) ( 17 ) ) ) ), ( (int) ( ( (byte) ( 17 ) ) ) ), ( (int) ( ( (byte) ( 17 ) ) ) ) );
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
            this.grid.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.grid.RowHeadersVisible = false;
            this.grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.grid.ScrollBars = ScrollBars.None;
            this.grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.grid.ShowCellToolTips = false;
            this.grid.ShowEditingIcon = false;
            this.grid.ShowRowErrors = false;
            this.grid.Size = new Size( 468, 27 );
            this.grid.TabIndex = 2;
            // 
            // Code
            // 
            this.Code.HeaderText = "Code";
            this.Code.Name = "Code";
            this.Code.Visible = false;
            // 
            // item
            // 
            this.item.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.item.DefaultCellStyle = dataGridViewCellStyle4;
            this.item.HeaderText = "Item";
            this.item.Name = "item";
            this.item.ReadOnly = true;
            this.item.Resizable = DataGridViewTriState.False;
            this.item.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ni
            // 
            this.ni.HeaderText = "ni";
            this.ni.Name = "ni";
            this.ni.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.ni.Visible = false;
            this.ni.Width = 50;
            // 
            // niMount
            // 
            this.niMount.HeaderText = "niMount";
            this.niMount.Name = "niMount";
            this.niMount.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.niMount.Visible = false;
            this.niMount.Width = 50;
            // 
            // discount
            // 
            dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle5.BackColor = Color.LightGoldenrodYellow;
            this.discount.DefaultCellStyle = dataGridViewCellStyle5;
            this.discount.HeaderText = "Discount";
            this.discount.MaxInputLength = 3;
            this.discount.Name = "discount";
            this.discount.Resizable = DataGridViewTriState.False;
            this.discount.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.discount.Width = 130;
            // 
            // quantity
            // 
            dataGridViewCellStyle6.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.quantity.DefaultCellStyle = dataGridViewCellStyle6;
            this.quantity.HeaderText = "Quantity";
            this.quantity.MaxInputLength = 3;
            this.quantity.Name = "quantity";
            this.quantity.Resizable = DataGridViewTriState.False;
            this.quantity.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.quantity.Width = 130;
            // 
            // DefaultQuantity
            // 
            this.DefaultQuantity.HeaderText = "DefaultQuantity";
            this.DefaultQuantity.Name = "DefaultQuantity";
            this.DefaultQuantity.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.DefaultQuantity.Visible = false;
            this.DefaultQuantity.Width = 50;
            // 
            // NotSettable
            // 
            this.NotSettable.HeaderText = "NotSettable";
            this.NotSettable.Name = "NotSettable";
            this.NotSettable.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.NotSettable.Visible = false;
            this.NotSettable.Width = 50;
            // 
            // LockedQuantity
            // 
            this.LockedQuantity.HeaderText = "LockedQuantity";
            this.LockedQuantity.Name = "LockedQuantity";
            this.LockedQuantity.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.LockedQuantity.Visible = false;
            this.LockedQuantity.Width = 50;
            // 
            // subtotal
            // 
            dataGridViewCellStyle7.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.subtotal.DefaultCellStyle = dataGridViewCellStyle7;
            this.subtotal.HeaderText = "SubTotal";
            this.subtotal.Name = "subtotal";
            this.subtotal.ReadOnly = true;
            this.subtotal.Resizable = DataGridViewTriState.False;
            this.subtotal.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.subtotal.Width = 130;
            // 
            // GrandTotalValue
            // 
            this.GrandTotalValue.Anchor = ( (AnchorStyles) ( ( AnchorStyles.Bottom | AnchorStyles.Right ) ) );
            this.GrandTotalValue.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ( (byte) ( 0 ) ) );
            this.GrandTotalValue.Location = new Point( 322, 57 );
            this.GrandTotalValue.Name = "GrandTotalValue";
            this.GrandTotalValue.Size = new Size( 156, 18 );
            this.GrandTotalValue.TabIndex = 3;
            this.GrandTotalValue.Text = "0";
            this.GrandTotalValue.TextAlign = ContentAlignment.MiddleRight;
            // 
            // GrandTotalLabel
            // 
            this.GrandTotalLabel.Anchor = ( (AnchorStyles) ( ( AnchorStyles.Bottom | AnchorStyles.Right ) ) );
            this.GrandTotalLabel.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ( (byte) ( 0 ) ) );
            this.GrandTotalLabel.Location = new Point( 200, 60 );
            this.GrandTotalLabel.Name = "GrandTotalLabel";
            this.GrandTotalLabel.Size = new Size( 128, 13 );
            this.GrandTotalLabel.TabIndex = 4;
            this.GrandTotalLabel.Text = "Grand Total:";
            this.GrandTotalLabel.TextAlign = ContentAlignment.TopRight;
            // 
            // cb_PrintPrices
            // 
            this.cb_PrintPrices.Anchor = ( (AnchorStyles) ( ( AnchorStyles.Bottom | AnchorStyles.Left ) ) );
            this.cb_PrintPrices.AutoSize = true;
            this.cb_PrintPrices.Location = new Point( 10, 59 );
            this.cb_PrintPrices.Name = "cb_PrintPrices";
            this.cb_PrintPrices.Size = new Size( 78, 17 );
            this.cb_PrintPrices.TabIndex = 5;
            this.cb_PrintPrices.Text = "Print prices";
            this.cb_PrintPrices.UseVisualStyleBackColor = true;
            // 
            // PriceAlert
            // 
            this.PriceAlert.Anchor = ( (AnchorStyles) ( ( AnchorStyles.Bottom | AnchorStyles.Left ) ) );
            this.PriceAlert.AutoSize = true;
            this.PriceAlert.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ( (byte) ( 0 ) ) );
            this.PriceAlert.ForeColor = Color.OrangeRed;
            this.PriceAlert.Location = new Point( 7, 83 );
            this.PriceAlert.Name = "PriceAlert";
            this.PriceAlert.Size = new Size( 75, 13 );
            this.PriceAlert.TabIndex = 6;
            this.PriceAlert.Text = "Price is partial!";
            // 
            // multiplierLabel
            // 
            this.multiplierLabel.Anchor = ( (AnchorStyles) ( ( AnchorStyles.Bottom | AnchorStyles.Right ) ) );
            this.multiplierLabel.Location = new Point( 228, 83 );
            this.multiplierLabel.Name = "multiplierLabel";
            this.multiplierLabel.Size = new Size( 100, 13 );
            this.multiplierLabel.TabIndex = 7;
            this.multiplierLabel.Text = "Multiplier:";
            this.multiplierLabel.TextAlign = ContentAlignment.TopRight;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle8.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle8;
            this.dataGridViewTextBoxColumn1.HeaderText = "Item";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Resizable = DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "ni";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn2.Visible = false;
            this.dataGridViewTextBoxColumn2.Width = 50;
            // 
            // dataGridViewTextBoxColumn3
            // 
            dataGridViewCellStyle9.Alignment = DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle9.BackColor = Color.LightGoldenrodYellow;
            this.dataGridViewTextBoxColumn3.DefaultCellStyle = dataGridViewCellStyle9;
            this.dataGridViewTextBoxColumn3.HeaderText = "Discount";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.Resizable = DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn3.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn3.Width = 130;
            // 
            // dataGridViewTextBoxColumn4
            // 
            dataGridViewCellStyle10.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.dataGridViewTextBoxColumn4.DefaultCellStyle = dataGridViewCellStyle10;
            this.dataGridViewTextBoxColumn4.HeaderText = "Quantity";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            this.dataGridViewTextBoxColumn4.Resizable = DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn4.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn4.Width = 130;
            // 
            // dataGridViewTextBoxColumn5
            // 
            dataGridViewCellStyle11.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.dataGridViewTextBoxColumn5.DefaultCellStyle = dataGridViewCellStyle11;
            this.dataGridViewTextBoxColumn5.HeaderText = "SubTotal";
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            this.dataGridViewTextBoxColumn5.ReadOnly = true;
            this.dataGridViewTextBoxColumn5.Resizable = DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn5.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn5.Width = 130;
            // 
            // BasicPriceGrid
            // 
            this.AutoScaleDimensions = new SizeF( 6F, 13F );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add( this.multiplierLabel );
            this.Controls.Add( this.PriceAlert );
            this.Controls.Add( this.cb_PrintPrices );
            this.Controls.Add( this.GrandTotalLabel );
            this.Controls.Add( this.GrandTotalValue );
            this.Controls.Add( this.grid );
            this.Controls.Add( this.tCaption );
            this.MinimumSize = new Size( 430, 101 );
            this.Name = "BasicPriceGrid";
            this.Size = new Size( 488, 101 );
            ( (ISupportInitialize) this.grid ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
        #endregion
    }
}
