/*
 * A modal dialog for editing a price multiplier and a currency symbol, which callers read from
 * Multiplier and Currency once it closes. Validating the multiplier box and changing the currency
 * box either update these properties or colour the matching panel with errorColor. FormClosing
 * uses those colours to refuse an OK close while either box is invalid. Three preset buttons fill
 * in both values at once. A numeric-keypad decimal key is turned into the current culture's
 * decimal separator.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using valnoLio;
using Aldenex.Configurator;

namespace Magellano.Tools
{
    public partial class FastPrice : Form
    {

        private Color errorColor = Color.LightSalmon;
        /// <summary>
        /// Set in KeyDown and read in the KeyPress that follows for the same keystroke.
        /// </summary>
        private bool numPadComma = new bool();
        /// <summary>
        /// The culture is captured when the form is built and is used both to parse the multiplier
        /// and to supply the decimal separator.
        /// </summary>
        private NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;

        public double Multiplier { get; private set; }
        public string Currency { get; private set; }

        public FastPrice(double multiplier, string currency)
        {

            InitializeComponent();

            this.Text = LocMain.FastPrice;
            this.button_accept.Text = LocMain.button_OK;
            this.button_cancel.Text = LocMain.button_Cancel;

            this.AcceptButton = this.button_accept;
            this.CancelButton = this.button_cancel;
            this.button_accept.DialogResult = DialogResult.OK;
            this.button_cancel.DialogResult = DialogResult.Cancel;

            this.MultiplierCaption.Text = LocMain.PriceMultiplier;
            // "#.00" uses the current culture and drops a leading zero: 1.5 gives "1.50" (or
            // "1,50" in an Italian culture), and 0.5 gives ".50".
            this.MultiplierValue.Text = multiplier.ToString("#.00");
            this.MultiplierValue.KeyDown += this.MultiplierValue_KeyDown;
            this.MultiplierValue.KeyPress += this.MultiplierValue_KeyPress;
            this.MultiplierValue.Validating += this.MultiplierValue_Validating;
            this.Multiplier = multiplier;

            this.CurrencyCaption.Text = LocMain.PriceCurrency;
            this.CurrencyValue.Text = currency;
            this.CurrencyValue.TextChanged += this.CurrencyValue_TextChanged;
            this.Currency = currency;

            this.preset_ni.Click += this.Preset_ni_Click;
            this.preset_ei.Click += this.Preset_ei_Click;
            this.preset_ep.Click += this.Preset_ep_Click;

            this.FormClosing += this.FastPrice_FormClosing;

        }

        private void Preset_ni_Click(object sender, EventArgs e)
        {

            // Pairs 1.0 with "#", the same pairing that MultiplierValue_Validating applies when
            // the multiplier equals 1.
            this.Multiplier = 1.0;
            this.Currency = "#";

            this.MultiplierValue.Text = this.Multiplier.ToString("0.0");
            this.CurrencyValue.Text = this.Currency;

        }

        private void Preset_ei_Click(object sender, EventArgs e)
        {

            // Setting CurrencyValue.Text below fires its TextChanged handler, which stores
            // Currency again and resets the currency panel's colour; the multiplier panel's colour
            // changes only in MultiplierValue_Validating.
            this.Multiplier = (double)ConfigHelpers.GetPriceMultiplier(ConfigHelpers.PriceType.EuroInstallatore);
            this.Currency = "€";

            this.MultiplierValue.Text = this.Multiplier.ToString("0.00");
            this.CurrencyValue.Text = this.Currency;

        }

        private void Preset_ep_Click(object sender, EventArgs e)
        {
            this.Multiplier = (double)ConfigHelpers.GetPriceMultiplier(ConfigHelpers.PriceType.EuroPubblico);
            this.Currency = "€";

            this.MultiplierValue.Text = this.Multiplier.ToString("0.00");
            this.CurrencyValue.Text = this.Currency;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Focus is set after base.OnLoad so that typing starts in the multiplier box.
            this.ActiveControl = this.MultiplierValue;
        }

        private void FastPrice_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close with DialogResult.OK is blocked; Cancel and the window's close box
            // still close the dialog.
            if (this.MultiplierPanel.BackColor == this.errorColor || this.CurrencyPanel.BackColor == this.errorColor)
            {
                if (this.DialogResult == DialogResult.OK)
                    e.Cancel = true;
            }
        }

        private void MultiplierValue_KeyDown(object sender, KeyEventArgs e)
        {
            this.numPadComma = e.KeyCode == Keys.Decimal;
        }

        private void MultiplierValue_KeyPress(object sender, KeyPressEventArgs e)
        {

            if (this.numPadComma)
                e.KeyChar = char.Parse(this.numberFormatInfo.NumberDecimalSeparator);

        }

        private void MultiplierValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {

            double val;
            // Only a decimal point is allowed, so a sign, thousands separators or surrounding
            // spaces make parsing fail: "-2" and " 2" are both marked as errors.
            if (double.TryParse(this.MultiplierValue.Text, NumberStyles.AllowDecimalPoint, this.numberFormatInfo, out val))
            {

                // Both bounds are exclusive: 0 and 20 are rejected, while 19.99 is accepted.
                if (val > 0 && val < 20)
                {

                    this.MultiplierPanel.BackColor = Color.White;
                    this.MultiplierValue.BackColor = Color.White;

                    this.MultiplierValue.Text = val.ToString("#.00");
                    this.Multiplier = val;

                    if (val == 1)
                    {
                        this.CurrencyValue.Text = "#";
                        this.Currency = this.CurrencyValue.Text;
                    }

                    // Moving away from 1 while the currency is "#" clears the currency box. Its
                    // TextChanged handler then marks the empty box as an error, so OK stays
                    // blocked until a currency is typed.
                    if(val != 1 && this.Currency == "#")
                    {
                        this.CurrencyValue.Text = string.Empty;
                        this.Currency = this.CurrencyValue.Text;
                    }

                }
                else
                {
                    this.MultiplierPanel.BackColor = this.errorColor;
                    this.MultiplierValue.BackColor = this.errorColor;
                }

            }
            else
            {
                this.MultiplierPanel.BackColor = this.errorColor;
                this.MultiplierValue.BackColor = this.errorColor;
            }

        }

        private void CurrencyValue_TextChanged(object sender, EventArgs e)
        {

            // Spaces are trimmed first, so an entry made only of spaces counts as empty and is
            // marked as an error.
            this.CurrencyValue.Text = this.CurrencyValue.Text.Trim();
            this.Currency = this.CurrencyValue.Text;

            if (this.CurrencyValue.Text.Length == 0)
            {
                this.CurrencyPanel.BackColor = this.errorColor;
                this.CurrencyValue.BackColor = this.errorColor;
            }
            else
            {
                this.CurrencyPanel.BackColor = Color.White;
                this.CurrencyValue.BackColor = Color.White;
            }

        }

    }

}
