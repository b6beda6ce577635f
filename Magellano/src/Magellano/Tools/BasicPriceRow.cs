/*
 * Implements a Windows Forms row that shows an index number, a multiplier and a percent discount,
 * and derives a price from them. Values come in through the public properties, the Setup
 * overloads, or three text boxes. The KeyPress handlers of those boxes filter characters, and
 * their Validating handlers parse the text with the stored culture format. Each change to the
 * index, the multiplier, the percent or the checkbox ends in UpdatePrice, which overwrites both
 * the price field and its text box. The numPadComma flag links KeyDown to the next KeyPress, and
 * IsPartial grows or shrinks the row to show an alert line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Magellano.Tools
{
    public class BasicPriceRow : UserControl
    {
        /// <summary>
        /// Read once when the row is built, so parsing and separator checks keep using this format
        /// object even if CurrentCulture is replaced later.
        /// </summary>
        private System.Globalization.NumberFormatInfo numberFormatInfo = 
            System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
        /// <summary>
        /// Multiplier starts at 1, so a fresh row with index 0 computes 0 * 1 * 1 = 0.
        /// </summary>
        private double index_number = 0, price = 0, multiplier = 1;
        private int percent_off = 0;
        /// <summary>
        /// Groups thousands and shows at most two decimals, so 1234.567 displays as 1,234.57 where
        /// the group separator is a comma, and 5 displays as 5 with no trailing zeros.
        /// </summary>
        private string price_format = "#,##0.##";
        /// <summary>
        /// Tracks whether the row's height currently includes the 21-pixel alert line, and mirrors
        /// IndexNumber_Alert visibility.
        /// </summary>
        private bool is_partial = false;

        /// <summary>
        /// Set by textbox_KeyDown, then read by the next KeyPress. Only the multiplier and price
        /// boxes hook KeyDown, and only those two KeyPress handlers read the flag.
        /// </summary>
        bool numPadComma = false;

        public BasicPriceRow()
        {
            // Must run first, because every later step in the constructor uses the controls it
            // creates.
            InitializeComponent();
            
            // Replaces the designer font of the price and currency boxes, which is why this comes
            // after InitializeComponent.
            Price_Value.Font = MetroFramework.MetroFonts.TextBox(
                MetroFramework.MetroTextBoxSize.Small, 
                MetroFramework.MetroTextBoxWeight.Regular);

            Price_Symbol.Font = MetroFramework.MetroFonts.TextBox(
                MetroFramework.MetroTextBoxSize.Small, 
                MetroFramework.MetroTextBoxWeight.Regular);   

            #region Attached Events
            Multiplier_Value.KeyDown += new KeyEventHandler(textbox_KeyDown);
            Multiplier_Value.KeyPress += new KeyPressEventHandler(Multiplier_Value_KeyPress);
            Multiplier_Value.Validating += new CancelEventHandler(Multiplier_Value_Validating);

            PercentOff_Value.KeyPress += new KeyPressEventHandler(PercentOff_Value_KeyPress);
            PercentOff_Value.Validating += new CancelEventHandler(PercentOff_Value_Validating);

            Price_Value.KeyDown += new KeyEventHandler(textbox_KeyDown);
            Price_Value.KeyPress += new KeyPressEventHandler(Price_Value_KeyPress);
            Price_Value.Validating += new CancelEventHandler(Price_Value_Validating);

            // Both panels share one Paint handler that frames them in black.
            pSystem.Paint += new PaintEventHandler(panel_Paint);
            pValue.Paint += new PaintEventHandler(panel_Paint);

            Price_Check.CheckedChanged += new EventHandler(Price_Check_CheckedChanged);
            // Runs once with null arguments so the enabled state and colours match the checkbox's
            // initial state.
            Price_Check_CheckedChanged(null, null);
            #endregion 

            // Label texts come from valnoLio.Selection and valnoLio.LocMain and replace the
            // designer placeholders.
            IndexNumber_Label.Text = valnoLio.Selection.IndexNumber;
            Multiplier_Label.Text = valnoLio.LocMain.PriceMultiplier;
            PercentOff_Label.Text = valnoLio.LocMain.PricePercentOff;
            IndexNumber_Alert.Text = valnoLio.Selection.alert_PartialRateIndex;
            IndexNumber_Alert.Visible = false;

            // The designer size already includes the 21-pixel alert line; remove it here because
            // the alert starts hidden, and IsPartial adds it back only while the alert is visible.
            Height = Height - 21;
        }

        #region Properties
        public string Caption { get { return tCaption.Text; } set { tCaption.Text = value; } }
        public double IndexNumber
        {
            get { return index_number; }
            set
            {
                // Negative index values are clamped to zero.
                if (value < 0)
                    value = 0;
                index_number = value;
                // Formatted with price_format, so an index of 12.5 shows as 12.5 and 3 shows as 3.
                IndexNumber_Value.Text = value.ToString(price_format);
                UpdatePrice();
            }
        }
        /// <summary>
        /// Only stores the value; the text box is not refreshed, and the next UpdatePrice call
        /// replaces the stored price.
        /// </summary>
        public double Price { get { return price; } set { price = value; } }
        /// <summary>
        /// When Checked actually changes, CheckedChanged fires, which sets colours and enabled
        /// state and calls UpdatePrice.
        /// </summary>
        public bool ShowPrice { get { return Price_Check.Checked; } set { Price_Check.Checked = value;  } }
        public bool IsPartial
        {
            get { return is_partial; }
            // Height changes only when visibility actually flips, so setting the same value twice
            // never grows or shrinks the row twice.
            set
            {
                if (value)
                {
                    if (!is_partial)
                        Height = Height + 21;
                }
                else
                {
                    if (is_partial)
                        Height = Height - 21;
                }
                is_partial = value;
                IndexNumber_Alert.Visible = value;
            }
        }
        public string Currency
        {
            get { return Price_Symbol.Text; }
            set { 
                // Null or empty falls back to the euro sign, which is also the designer default.
                if (String.IsNullOrEmpty(value))
                    value = "€";
                Price_Symbol.Text = value;
            }
        }

        public int PercentOff
        {
            get { return percent_off; }
            set
            {
                // Out-of-range values reset to 0 instead of clamping, so 150 becomes 0, not 99.
                if (value < 0 | value > 99)
                    value = 0;
                percent_off = value;
                PercentOff_Value.Text = value.ToString();
                UpdatePrice();
            }
        }
        public double Multiplier
        {
            get { return multiplier; }
            set
            {
                // Out-of-range values reset to 1 instead of clamping, so 0.5 becomes 1.
                if (value < 1 | value > 99)
                    value = 1;
                multiplier = value;
                // Always shows two decimals, so 2 displays as 2.00 with the culture's decimal
                // separator.
                Multiplier_Value.Text = value.ToString("0.00");
                UpdatePrice();
            }
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// Leaves the multiplier, percent and currency as they were.
        /// </summary>
        public void Setup(double indexNumber, bool isPartial)
        {
            IndexNumber = indexNumber;
            IsPartial = isPartial;
            // Each property setter already calls UpdatePrice; this final call covers the case
            // where none of them changed the price.
            UpdatePrice();
        }
        /// <summary>
        /// Leaves the index and the partial flag unchanged.
        /// </summary>
        public void Setup(double multiplier, int percentOff, string currency)
        {
            Multiplier = multiplier;
            PercentOff = percentOff;
            Currency = currency;
            UpdatePrice();
        }
        /// <summary>
        /// Each setter recomputes the price from the values set so far; the last UpdatePrice gives
        /// the result from all of them, since IsPartial does not recompute.
        /// </summary>
        public void Setup(double indexNumber, double multiplier, int percentOff, string currency, bool isPartial)
        {
            IndexNumber = indexNumber;
            Multiplier = multiplier;
            PercentOff = percentOff;
            Currency = currency;
            IsPartial = isPartial;
            UpdatePrice();
        }

        /// <summary>
        /// Price is zero whenever the checkbox is cleared, so a manually typed price is replaced on
        /// any change to index, multiplier, percent or checkbox.
        /// </summary>
        void UpdatePrice()
        {
            double idx = index_number, mul = multiplier;
            // Example: index 200, multiplier 1.5 and percent 20 give 200 * 1.5 * (1 - 0.2) = 240.
            // Dividing by 100.0 keeps the percent in floating point, because integer 20 / 100
            // would be 0.
            if (Price_Check.Checked)
                price = idx * mul * (1 - (percent_off / 100.0));
            else
                price = 0;
            // The text is rewritten even when the box is disabled, so an unchecked row shows 0.
            Price_Value.Text = price.ToString(price_format);
        }
        #endregion 

        #region Events

        void textbox_KeyDown(object sender, KeyEventArgs e)
        {
            // Records whether the numeric keypad's decimal key produced the next KeyPress, so that
            // key types the culture's separator even on layouts where it sends a period or comma.
            numPadComma = e.KeyCode == Keys.Decimal;
        }

        void Multiplier_Value_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Calls the control's own OnKeyPress rather than the textbox's, so KeyPress listeners
            // on this row also see keys typed in the field.
            base.OnKeyPress(e);
            string NumberDecimalSeparator = numberFormatInfo.NumberDecimalSeparator;
            // Rewrites the keypad decimal key to the current culture's separator before the
            // character filter runs below.
            if (numPadComma)
                e.KeyChar = char.Parse(NumberDecimalSeparator);
            // The filter sees one character at a time and lets through digits, the culture's
            // decimal separator and backspace. Everything else is swallowed by setting Handled,
            // and the final number is judged by the parse in Validating.
            if (!Char.IsDigit(e.KeyChar))
            {
                if (!e.KeyChar.ToString().Equals(NumberDecimalSeparator))
                {
                    // Character 8 is backspace; it must pass the filter or the user could not
                    // delete text.
                    if (e.KeyChar != 8)
                        e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Only digits and backspace pass, so no sign or separator can be typed into the percent
        /// box.
        /// </summary>
        void PercentOff_Value_KeyPress(object sender, KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!Char.IsDigit(e.KeyChar))
            {
                if (e.KeyChar != 8)
                     e.Handled = true;
            }
        }
        void Price_Value_KeyPress(object sender, KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            string NumberDecimalSeparator = numberFormatInfo.NumberDecimalSeparator;
            string NumberGroupSeparator = numberFormatInfo.NumberGroupSeparator;
            if (numPadComma)
                e.KeyChar = char.Parse(NumberDecimalSeparator);

            if (!Char.IsDigit(e.KeyChar))
            {
                if (!e.KeyChar.ToString().Equals(NumberDecimalSeparator))
                {
                    // The price field also accepts the group separator because the displayed price
                    // is formatted with "#,##0.##" and may be edited in place.
                    if (!e.KeyChar.ToString().Equals(NumberGroupSeparator))
                    {
                        if (e.KeyChar != 8)
                            e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when focus leaves the multiplier box. It writes the field directly rather than
        /// through the Multiplier setter, then reformats the text. Example: 150 becomes 1.00, and
        /// 2,5 in a comma-decimal culture becomes 2.50.
        /// </summary>
        void Multiplier_Value_Validating(object sender, CancelEventArgs e)
        {
            double d = multiplier;
            TextBox tb = (TextBox)sender;
            // Clears the keypad flag so a stale value cannot rewrite a later key typed without
            // KeyDown.
            numPadComma = false;
            try
            {
                // On a parse failure d keeps the previous multiplier, and focus stays in the box
                // because Cancel is set. Values outside 1 to 99 reset to 1, as in the Multiplier
                // setter.
                d = double.Parse(tb.Text, numberFormatInfo);
            }catch
            {
                e.Cancel = true;
            }
            if (d < 1 | d > 99)
                d = 1;
            tb.Text = d.ToString("0.00");
            multiplier = d;
            UpdatePrice();
        }
        /// <summary>
        /// int.Parse rejects separators and signs that KeyPress could not block. The parsed value
        /// goes straight into percent_off without passing through the setter's range check.
        /// </summary>
        void PercentOff_Value_Validating(object sender, CancelEventArgs e)
        {
            int i = percent_off;
            TextBox tb = (TextBox)sender;
            try
            {
                // Only digits reach this box and MaxLength is 2, so a value that parses is 0 to
                // 99, while the PercentOff setter allows at most 99 anyway. Empty text fails to
                // parse and keeps the old value.
                i = int.Parse(tb.Text, numberFormatInfo);

            }catch
            {
                e.Cancel = true;
            }
            // Reformats the text, so a typed 07 becomes 7.
            tb.Text = i.ToString("0");
            percent_off = i;
            UpdatePrice();
        }
        /// <summary>
        /// double.Parse with a format provider allows thousands separators, so 1,234.5 parses as
        /// 1234.5 where comma is the group separator; this matches the characters the price
        /// KeyPress accepts.
        /// </summary>
        void Price_Value_Validating(object sender, CancelEventArgs e)
        {
            numPadComma = false;
            try
            {
                double d = double.Parse(Price_Value.Text, numberFormatInfo);
                // A typed price is kept as entered and is not recomputed from index, multiplier
                // and percent until one of those changes.
                price = d;

            }catch
            {
                e.Cancel = true;
            }
            // On a parse failure the text reverts to the last stored price, while Cancel keeps
            // focus in the box.
            Price_Value.Text = price.ToString(price_format);
        }
        /// <summary>
        /// The constructor also calls this handler directly with null arguments, so it must not use
        /// sender or e.
        /// </summary>
        void Price_Check_CheckedChanged(object sender, EventArgs e)
        {
            if (Price_Check.Checked)
            {
                Price_Value.Enabled = true;
                Price_Symbol.Enabled = true;

                Price_Value.BackColor = Color.White;
                Price_Symbol.BackColor = Color.White;
                pValue.BackColor = Color.White;
            }
            else
            {
                Price_Value.Enabled = false;
                Price_Symbol.Enabled = false;

                Price_Value.BackColor = Color.WhiteSmoke;
                Price_Symbol.BackColor = Color.WhiteSmoke;
                pValue.BackColor = Color.WhiteSmoke;
            }
            UpdatePrice();
        }
        /// <summary>
        /// Casts sender to Panel, so it can only be attached to panels, as pSystem and pValue are.
        /// </summary>
        void panel_Paint(object sender, PaintEventArgs e)
        {
            // Width and height are reduced by one so the right and bottom edges of the border fall
            // inside the client area.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, ((Panel)sender).ClientSize.Width - 1, ((Panel)sender).ClientSize.Height - 1);
        }

        #endregion 

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                } 
            } 
            // Base disposal also disposes the child controls added to Controls.
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tCaption = new System.Windows.Forms.Label();
            this.IndexNumber_Label = new System.Windows.Forms.Label();
            this.IndexNumber_Value = new System.Windows.Forms.Label();
            this.pValue = new System.Windows.Forms.Panel();
            this.Price_Symbol = new System.Windows.Forms.TextBox();
            this.Price_Value = new System.Windows.Forms.TextBox();
            this.pSystem = new System.Windows.Forms.Panel();
            this.Price_Check = new System.Windows.Forms.CheckBox();
            this.IndexNumber_Alert = new System.Windows.Forms.Label();
            this.Multiplier_Label = new System.Windows.Forms.Label();
            this.Multiplier_Symbol = new System.Windows.Forms.Label();
            this.PercentOff_Symbol = new System.Windows.Forms.Label();
            this.PercentOff_Label = new System.Windows.Forms.Label();
            this.Multiplier_Value = new System.Windows.Forms.TextBox();
            this.PercentOff_Value = new System.Windows.Forms.TextBox();
            this.pValue.SuspendLayout();
            this.pSystem.SuspendLayout();
            this.SuspendLayout();
            // 
            // tCaption
            // 
            this.tCaption.AutoSize = true;
            this.tCaption.BackColor = System.Drawing.Color.Transparent;
            this.tCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tCaption.ForeColor = System.Drawing.Color.SteelBlue;
            this.tCaption.Location = new System.Drawing.Point(7, 4);
            this.tCaption.Name = "tCaption";
            this.tCaption.Size = new System.Drawing.Size(54, 17);
            this.tCaption.TabIndex = 0;
            this.tCaption.Text = "caption";
            // 
            // IndexNumber_Label
            // 
            this.IndexNumber_Label.AutoSize = true;
            this.IndexNumber_Label.BackColor = System.Drawing.Color.Transparent;
            this.IndexNumber_Label.Location = new System.Drawing.Point(7, 26);
            this.IndexNumber_Label.Name = "IndexNumber_Label";
            this.IndexNumber_Label.Size = new System.Drawing.Size(70, 13);
            this.IndexNumber_Label.TabIndex = 1;
            this.IndexNumber_Label.Text = "IndexNumber";
            this.IndexNumber_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // IndexNumber_Value
            // 
            this.IndexNumber_Value.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.IndexNumber_Value.BackColor = System.Drawing.Color.White;
            this.IndexNumber_Value.Location = new System.Drawing.Point(328, 26);
            this.IndexNumber_Value.Name = "IndexNumber_Value";
            this.IndexNumber_Value.Size = new System.Drawing.Size(92, 19);
            this.IndexNumber_Value.TabIndex = 2;
            this.IndexNumber_Value.Text = "#";
            this.IndexNumber_Value.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pValue
            // 
            this.pValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pValue.BackColor = System.Drawing.Color.White;
            this.pValue.Controls.Add(this.Price_Symbol);
            this.pValue.Controls.Add(this.Price_Value);
            this.pValue.Location = new System.Drawing.Point(61, 93);
            this.pValue.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.pValue.Name = "pValue";
            this.pValue.Padding = new System.Windows.Forms.Padding(7);
            this.pValue.Size = new System.Drawing.Size(359, 29);
            this.pValue.TabIndex = 10;
            // 
            // Price_Symbol
            // 
            this.Price_Symbol.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Price_Symbol.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Price_Symbol.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.Price_Symbol.Location = new System.Drawing.Point(270, 8);
            this.Price_Symbol.MaxLength = 10;
            this.Price_Symbol.Name = "Price_Symbol";
            this.Price_Symbol.Size = new System.Drawing.Size(79, 13);
            this.Price_Symbol.TabIndex = 1;
            this.Price_Symbol.Text = "€";
            this.Price_Symbol.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // Price_Value
            // 
            this.Price_Value.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Price_Value.Location = new System.Drawing.Point(10, 8);
            this.Price_Value.MaxLength = 20;
            this.Price_Value.Name = "Price_Value";
            this.Price_Value.Size = new System.Drawing.Size(236, 13);
            this.Price_Value.TabIndex = 0;
            this.Price_Value.Text = "0";
            // 
            // pSystem
            // 
            this.pSystem.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pSystem.Controls.Add(this.Price_Check);
            this.pSystem.Location = new System.Drawing.Point(10, 93);
            this.pSystem.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.pSystem.Name = "pSystem";
            this.pSystem.Padding = new System.Windows.Forms.Padding(7);
            this.pSystem.Size = new System.Drawing.Size(52, 29);
            this.pSystem.TabIndex = 9;
            // 
            // Price_Check
            // 
            this.Price_Check.BackColor = System.Drawing.Color.Transparent;
            this.Price_Check.Location = new System.Drawing.Point(18, 2);
            this.Price_Check.Name = "Price_Check";
            this.Price_Check.Size = new System.Drawing.Size(17, 24);
            this.Price_Check.TabIndex = 0;
            this.Price_Check.UseVisualStyleBackColor = false;
            // 
            // IndexNumber_Alert
            // 
            this.IndexNumber_Alert.AutoSize = true;
            this.IndexNumber_Alert.BackColor = System.Drawing.Color.Transparent;
            this.IndexNumber_Alert.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.IndexNumber_Alert.Location = new System.Drawing.Point(10, 128);
            this.IndexNumber_Alert.Name = "IndexNumber_Alert";
            this.IndexNumber_Alert.Size = new System.Drawing.Size(54, 13);
            this.IndexNumber_Alert.TabIndex = 11;
            this.IndexNumber_Alert.Text = "IndexAlert";
            this.IndexNumber_Alert.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // Multiplier_Label
            // 
            this.Multiplier_Label.AutoSize = true;
            this.Multiplier_Label.BackColor = System.Drawing.Color.Transparent;
            this.Multiplier_Label.Location = new System.Drawing.Point(7, 46);
            this.Multiplier_Label.Name = "Multiplier_Label";
            this.Multiplier_Label.Size = new System.Drawing.Size(48, 13);
            this.Multiplier_Label.TabIndex = 3;
            this.Multiplier_Label.Text = "Multiplier";
            this.Multiplier_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Multiplier_Symbol
            // 
            this.Multiplier_Symbol.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Multiplier_Symbol.BackColor = System.Drawing.Color.Transparent;
            this.Multiplier_Symbol.Location = new System.Drawing.Point(339, 46);
            this.Multiplier_Symbol.Name = "Multiplier_Symbol";
            this.Multiplier_Symbol.Size = new System.Drawing.Size(29, 19);
            this.Multiplier_Symbol.TabIndex = 4;
            this.Multiplier_Symbol.Text = "#";
            this.Multiplier_Symbol.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PercentOff_Symbol
            // 
            this.PercentOff_Symbol.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PercentOff_Symbol.BackColor = System.Drawing.Color.Transparent;
            this.PercentOff_Symbol.Location = new System.Drawing.Point(339, 67);
            this.PercentOff_Symbol.Name = "PercentOff_Symbol";
            this.PercentOff_Symbol.Size = new System.Drawing.Size(29, 19);
            this.PercentOff_Symbol.TabIndex = 7;
            this.PercentOff_Symbol.Text = "%";
            this.PercentOff_Symbol.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PercentOff_Label
            // 
            this.PercentOff_Label.AutoSize = true;
            this.PercentOff_Label.BackColor = System.Drawing.Color.Transparent;
            this.PercentOff_Label.Location = new System.Drawing.Point(7, 67);
            this.PercentOff_Label.Name = "PercentOff_Label";
            this.PercentOff_Label.Size = new System.Drawing.Size(58, 13);
            this.PercentOff_Label.TabIndex = 6;
            this.PercentOff_Label.Text = "PercentOff";
            this.PercentOff_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Multiplier_Value
            // 
            this.Multiplier_Value.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Multiplier_Value.Location = new System.Drawing.Point(373, 46);
            this.Multiplier_Value.MaxLength = 5;
            this.Multiplier_Value.Name = "Multiplier_Value";
            this.Multiplier_Value.Size = new System.Drawing.Size(47, 20);
            this.Multiplier_Value.TabIndex = 5;
            this.Multiplier_Value.Text = "0";
            this.Multiplier_Value.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // PercentOff_Value
            // 
            this.PercentOff_Value.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PercentOff_Value.Location = new System.Drawing.Point(373, 68);
            this.PercentOff_Value.MaxLength = 2;
            this.PercentOff_Value.Name = "PercentOff_Value";
            this.PercentOff_Value.Size = new System.Drawing.Size(47, 20);
            this.PercentOff_Value.TabIndex = 8;
            this.PercentOff_Value.Text = "0";
            this.PercentOff_Value.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // BasicPriceRow
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.PercentOff_Value);
            this.Controls.Add(this.Multiplier_Value);
            this.Controls.Add(this.PercentOff_Symbol);
            this.Controls.Add(this.PercentOff_Label);
            this.Controls.Add(this.Multiplier_Symbol);
            this.Controls.Add(this.Multiplier_Label);
            this.Controls.Add(this.IndexNumber_Alert);
            this.Controls.Add(this.pValue);
            this.Controls.Add(this.pSystem);
            this.Controls.Add(this.IndexNumber_Value);
            this.Controls.Add(this.IndexNumber_Label);
            this.Controls.Add(this.tCaption);
            this.MinimumSize = new System.Drawing.Size(430, 129);
            this.Name = "BasicPriceRow";
            this.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Size = new System.Drawing.Size(430, 150);
            this.pValue.ResumeLayout(false);
            this.pValue.PerformLayout();
            this.pSystem.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label tCaption;
        private System.Windows.Forms.Label IndexNumber_Label;
        private System.Windows.Forms.Label IndexNumber_Value;
        /// <summary>
        /// Holds the price and currency boxes; its background follows the checkbox along with
        /// theirs.
        /// </summary>
        private System.Windows.Forms.Panel pValue;
        private System.Windows.Forms.TextBox Price_Value;
        /// <summary>
        /// Holds only the checkbox, on a fixed light background.
        /// </summary>
        private System.Windows.Forms.Panel pSystem;
        private System.Windows.Forms.CheckBox Price_Check;
        /// <summary>
        /// A borderless text box limited to 10 characters, read and written through the Currency
        /// property.
        /// </summary>
        private System.Windows.Forms.TextBox Price_Symbol;
        private System.Windows.Forms.Label IndexNumber_Alert;
        private System.Windows.Forms.Label Multiplier_Label;
        private System.Windows.Forms.Label Multiplier_Symbol;
        private System.Windows.Forms.Label PercentOff_Symbol;
        private System.Windows.Forms.Label PercentOff_Label;
        private System.Windows.Forms.TextBox Multiplier_Value;
        /// <summary>
        /// Limited to two characters, so together with the digits-only filter a typed value stays
        /// between 0 and 99.
        /// </summary>
        private System.Windows.Forms.TextBox PercentOff_Value;
        #endregion
    }
}
