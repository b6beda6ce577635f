/*
 * Handles the price settings on the options form. The Validating handlers parse a text box with
 * the form's numberFormatInfo, fall back to the stored value when the input is empty or can't be
 * parsed, and write the result straight into Settings.Prices. The key handlers filter what can be
 * typed. tValue_KeyDown records whether the keypad decimal key was pressed so that the next
 * KeyPress can turn it into the culture's decimal separator. A multiplier of exactly 1 locks the
 * currency field to "#".
 */
using MetroFramework.Controls;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using WixToolset.Dtf.WindowsInstaller;


namespace Magellano.Tools {
    public partial class Options : Form {

        /// <summary>
        /// Float with AllowThousands accepts a sign, exponents and group separators. After parsing,
        /// the box is rewritten with two decimals, so an input parsed as 1.5 is shown as 1.50 in
        /// the current culture's format.
        /// </summary>
        private void price_multiplier_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            double val;
            TextBox tb = (TextBox)sender;
            if (tb.Text.Trim().Length == 0) {
                val = Settings.Prices.Multiplier;
            } else {
                if (!double.TryParse(tb.Text, NumberStyles.Float | NumberStyles.AllowThousands, numberFormatInfo, out val)) {
                    val = Settings.Prices.Multiplier;
                }
            }
            Settings.Prices.Multiplier = val;
            // A multiplier of exactly 1 forces the currency to "#" and disables the field. The
            // forced value is also stored in the settings here.
            if (val == 1) {
                IN_currency.Text = "#";
                IN_currency.Enabled = false;
                Settings.Prices.Currency = IN_currency.Text;
            } else {
                IN_currency.Enabled = true;
            }
            tb.Text = val.ToString("#0.00");
        }

        private void price_currency_TextChanged(object sender, System.EventArgs e)
        {
            Settings.Prices.Currency = IN_currency.Text;
        }

        /// <summary>
        /// Unparsable text falls back to the stored value and then goes through the range check.
        /// Any value outside 0..100 becomes 0, for example 150 or -5, rather than the stored value.
        /// Empty input skips the check. The text box itself is never reformatted.
        /// </summary>
        private void price_percentOff_FC_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int val;
            TextBox tb = (TextBox)sender;
            if (tb.Text.Trim().Length == 0) {
                val = Settings.Prices.PercentOff_FC;
            } else {
                if (!int.TryParse(tb.Text, System.Globalization.NumberStyles.Integer, numberFormatInfo, out val)) {
                    val = Settings.Prices.PercentOff_FC;
                }
                if ((val < 0) | (val > 100)) {
                    val = 0;
                }
            }
            Settings.Prices.PercentOff_FC = val;
        }

        /// <summary>
        /// Same parsing and range rules as the FC field, applied to PercentOff_AW.
        /// </summary>
        private void price_percentOff_AW_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int val;
            TextBox tb = (TextBox)sender;
            if (tb.Text.Trim().Length == 0) {
                val = Settings.Prices.PercentOff_AW;
            } else {
                if (!int.TryParse(tb.Text, System.Globalization.NumberStyles.Integer, numberFormatInfo, out val)) {
                    val = Settings.Prices.PercentOff_AW;
                }
                if ((val < 0) | (val > 100)) {
                    val = 0;
                }
            }
            Settings.Prices.PercentOff_AW = val;
        }

        /// <summary>
        /// Same parsing and range rules as the FC field, applied to PercentOff_WW.
        /// </summary>
        private void price_percentOff_WW_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int val;
            TextBox tb = (TextBox)sender;
            if (tb.Text.Trim().Length == 0) {
                val = Settings.Prices.PercentOff_WW;
            } else {
                if (!int.TryParse(tb.Text, System.Globalization.NumberStyles.Integer, numberFormatInfo, out val)) {
                    val = Settings.Prices.PercentOff_WW;
                }
                if ((val < 0) | (val > 100)) {
                    val = 0;
                }
            }
            Settings.Prices.PercentOff_WW = val;
        }

        /// <summary>
        /// Sets Which without reading the checked state or the sender.
        /// </summary>
        private void NI_foreign_CheckedChanged(object sender, System.EventArgs e)
        {
            Settings.Prices.Which = zentaVio.Generic.IndexNumbers.FOREIGN;
        }
        private void NI_italy_CheckedChanged(object sender, System.EventArgs e) {
            Settings.Prices.Which = zentaVio.Generic.IndexNumbers.Italy;
        }


        /// <summary>
        /// Marks every character that isn't a digit as handled, so the box drops it.
        /// </summary>
        private void TextBox_NumericOnly(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            e.Handled = !char.IsDigit(e.KeyChar);
        }

        /// <summary>
        /// KeyDown comes before the KeyPress of the same key, so this flag describes the key now
        /// being typed.
        /// </summary>
        private void tValue_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Decimal) {
                numPadComma = true;
            } else {
                numPadComma = false;
            }
        }

        private void tValue_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            string decimalSeparator = numberFormatInfo.NumberDecimalSeparator;
            string groupSeparator = numberFormatInfo.NumberGroupSeparator;
            string negativeSign = numberFormatInfo.NegativeSign;

            string keyInput = e.KeyChar.ToString();

            // Replaces the keypad key's character with the culture's separator, for example ',' in
            // a comma-decimal culture. char.Parse needs the separator to be a single character.
            if (numPadComma) {
                keyInput = decimalSeparator;
                e.KeyChar = char.Parse(decimalSeparator);
            }
            // Digits, the decimal separator and backspace pass; everything else is rejected.
            // Percent fields, recognised by "percentOff" in the sender's name, also reject the
            // separator because they only take integers.
            if (char.IsDigit(e.KeyChar)) {
                // Digits are OK
            } else if (keyInput.Equals(decimalSeparator)) {
                // Decimal separator is OK
                if (((Control)sender).Name.Contains("percentOff")) e.Handled = true;
                // decimal separator not allowed here
            } else if (e.KeyChar == (char)Keys.Back) {
                // Backspace key is OK
            } else {
                // Notify Windows that this keypress was not handled
                e.Handled = true;
            }
        }

        /// <summary>
        /// Disposes the designer's components container before calling the base Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
