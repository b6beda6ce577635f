/*
 * Provides a WinForms input row that shows a caption, a unit symbol pane, a value text box and an
 * optional note for one numeric quantity. A Setup overload hands the value and bounds to
 * SetupValue, which matches the measure system name against the fields of MeasureSystem, builds a
 * Unit converter and stores the value and bounds converted into display units. The public getters
 * convert them back to source units. KeyDown and KeyPress filter typing, and Validating parses the
 * text, checks the bounds, picks the border pen and raises ValueChanged. Both panels then repaint
 * with that pen, and a red pen shows an error icon that restores the last accepted value when
 * clicked. The overloads without a measure system name throw until an overload that takes one has
 * run.
 */
using zentaVio;
using MetroFramework;
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using UnitsConversion;
using static zentaVio.Generic;

namespace Magellano.Tools
{
    /// <summary>
    /// The fields value, old_value, minimum_value and maximum_value hold numbers in display units,
    /// after conversion into the current measure system. The public getters turn them back into
    /// source units with Convert(x, convertTo, convertFrom).
    /// </summary>
    public class BasicInputRow : UserControl
    {
        /// <summary>
        /// Read once at construction. Both the key filter and double.Parse use it, so typing and
        /// parsing follow the same culture.
        /// </summary>
        private readonly NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
        /// <summary>
        /// Null means no unit matched the measure system name. Every getter and setter then passes
        /// numbers through unchanged.
        /// </summary>
        private Unit MeUnit;
        /// <summary>
        /// Remembered so that the MeasureSystem setter and the Setup overloads without a name can
        /// rebuild the conversion.
        /// </summary>
        private string measure_system_table;
        private MeasureSystem measure_system_converter;
        /// <summary>
        /// Unit enum values stored as ints. Converting source to display uses (convertFrom,
        /// convertTo), and the reverse uses (convertTo, convertFrom).
        /// </summary>
        private int convertFrom, convertTo;
        private bool isInteger;
        private bool show_symbol = true;
        private bool show_caption = true;
        private bool show_percentage = false;
        /// <summary>
        /// Set by KeyDown and read by the KeyPress that follows it.
        /// </summary>
        private bool numPadComma;
        /// <summary>
        /// The number of digits after '.' in this format gives the decimals that RoundedValue and
        /// GetDecimals report.
        /// </summary>
        private string format;
        private double? value;
        /// <summary>
        /// The last value accepted without a bounds error. ErrBox_Click restores it.
        /// </summary>
        private double? old_value;
        private double? minimum_value;
        private double? maximum_value;
        /// <summary>
        /// True only when SetupValue received a null value. Validation then accepts an empty box as
        /// null instead of trying to parse it.
        /// </summary>
        private bool nullable;
        /// <summary>
        /// The border colour for both panels. panel_Paint shows errBox exactly when this is
        /// Pens.Red.
        /// </summary>
        private Pen pen = Pens.Black;
        private ValidatingErrors validateError = new ValidatingErrors();

        /// <summary>
        /// 61 is the full height with caption, 21 is removed when the caption is hidden (leaving
        /// 40), and 15 is added per note line.
        /// </summary>
        private const int HEIGHT_STANDARD = 61;
        private const int HEIGHT_REDUCEDOF = 21;
        private const int HEIGHT_NOTE_ROW_HEIGHT = 15;
        /// <summary>
        /// Set by RaiseError. It forces a red border in panel_Paint whatever the text validation
        /// found.
        /// </summary>
        private bool raisedError;
        
        /// <summary>
        /// A public delegate field rather than an event, so callers may assign it as well as add to
        /// it. OnValidated invokes it after every validation.
        /// </summary>
        public EventHandler<ValidatingErrors> ValueChanged;
        /// <summary>
        /// UpdateBounds always raises this. SetupValue raises it only when both bounds end up set.
        /// </summary>
        public event EventHandler BoundsChanged;

        public BasicInputRow()
        {
            InitializeComponent();

            tSystem.Font = MetroFonts.TextBox(MetroTextBoxSize.Small, MetroTextBoxWeight.Regular);
            tValue.Font = MetroFonts.TextBox(MetroTextBoxSize.Small, MetroTextBoxWeight.Regular);
            tNote.Text = string.Empty;
            pen = Pens.Black;


            Percentage.Visible = show_percentage;

            // The Set*System calls in the MeasureSystem setter act on this converter object,
            // except Custom, which swaps in the session's user system.
            measure_system_converter = MySession.Current.AppSystem;
            // -1 leaves the format alone. SetupValue overrides the format only for 0 or for values
            // above 1.
            ForceDecimals = -1;

            Resize += BasicInputRow_Resize;
            errBox.Click += ErrBox_Click;
        }

        /// <summary>
        /// Reverts to the last accepted value and re-runs validation, which clears the red border
        /// and raises ValueChanged. It does nothing while the icon is hidden.
        /// </summary>
        private void ErrBox_Click(object sender, EventArgs e)
        {
            if (errBox.Visible)
            {
                value = old_value;
                // old_value is already in display units, so the text is formatted from it directly.
                tValue.Text = value == null ? string.Empty : ((double)value).ToString(format);
                tValue_Validating(tValue, new System.ComponentModel.CancelEventArgs());
            }
        }

        /// <summary>
        /// Sizes the control to fit the note. Example: with the caption shown and a note measuring
        /// 600 px on a 410 px label, 600/410 = 1.46, which rounds to 1 row, so Height = 61 + 6 + 15
        /// = 82. With no note the height is 61, or 40 without the caption.
        /// </summary>
        private void BasicInputRow_Resize(object sender, EventArgs e)
        {
            if (tNote.Text.Length == 0)
            {
                Height = HEIGHT_STANDARD - (show_caption ? 0 : HEIGHT_REDUCEDOF);
                return;
            }

            SizeF size = CreateGraphics().MeasureString(tNote.Text, tNote.Font);
            // Math.Round goes to the nearest whole number, so a note 1.4 label-widths long counts
            // as one row rather than two.
            int rows = (int)Math.Round(size.Width / tNote.Width);
            // Explicit line breaks replace the width estimate, and blank lines are not counted.
            if (tNote.Text.Contains("\r\n"))
                rows = tNote.Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length;
            if (rows < 1)
                rows = 1;

            tNote.Height = HEIGHT_NOTE_ROW_HEIGHT * rows;
            Height = HEIGHT_STANDARD + 6 + HEIGHT_NOTE_ROW_HEIGHT * (rows == 0 ? 1 : rows) - (show_caption ? 0 : HEIGHT_REDUCEDOF);
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public bool HasError => raisedError || validateError.Error != Errors.None;

        /// <summary>
        /// Hiding the symbol pane moves the value panel left onto it and widens it by the same
        /// amount, with a 1 px overlap. From the designer, 10 + 96 - 1 = 105 is the value panel's
        /// Left. The inequality guard keeps repeated sets from shifting the panel twice.
        /// </summary>
        public bool ShowSymbolPane
        {
            get
            {
                return show_symbol;
            }
            set
            {
                if (show_symbol != value)
                {
                    if (value)
                    {
                        pValue.Left = pSystem.Left + pSystem.Width - 1;
                        pValue.Width -= pSystem.Width - 1;
                    }
                    else
                    {
                        pValue.Left = pSystem.Left;
                        pValue.Width += pSystem.Width - 1;
                    }

                    show_symbol = value;
                    pSystem.Visible = value;
                }
            }
        }

        public bool ShowPercentage
        {
            get
            {
                return show_percentage;
            }
            set
            {
                show_percentage = value;
                Percentage.Visible = value;
            }
        }

        public string Caption { get { return tCaption.Text; } set { tCaption.Text = value; } }

        /// <summary>
        /// Shifts the panels and the note by 21 px only on a real change, adjusts MinimumSize, then
        /// recomputes the height for the new layout.
        /// </summary>
        public bool ShowCaption
        {
            get { return show_caption; }
            set
            {
                if (value && !show_caption)
                {
                    pSystem.Top += HEIGHT_REDUCEDOF;
                    pValue.Top += HEIGHT_REDUCEDOF;
                    tNote.Top += HEIGHT_REDUCEDOF;
                    tCaption.Visible = true;

                    MinimumSize = new Size(MinimumSize.Width, HEIGHT_STANDARD);
                }
                if (!value && show_caption)
                {
                    pSystem.Top -= HEIGHT_REDUCEDOF;
                    pValue.Top -= HEIGHT_REDUCEDOF;
                    tNote.Top -= HEIGHT_REDUCEDOF;
                    tCaption.Visible = false;

                    MinimumSize = new Size(MinimumSize.Width, HEIGHT_STANDARD - HEIGHT_REDUCEDOF);
                }
                
                show_caption = value;

                // it's important to adjust for the height accordingly
                BasicInputRow_Resize(null, null);
            }
        }

        /// <summary>
        /// The getter returns the typed value text, but the setter writes the caption.
        /// </summary>
        public override string Text
        {
            get { return tValue.Text; }
            set { tCaption.Text = value; }
        }

        public string TextNote { 
            get { return tNote.Text; }
            set { 
                // Literal backslash-n pairs in the text become real line breaks, which the Resize
                // handler then counts as rows. Example: "a\\nb" becomes two lines.
                string c = value != null ? value.Replace("\\n", Environment.NewLine).Trim() : string.Empty;
                tNote.Text = c;
                tNote.Visible = tNote.Text.Length > 0;
                // Raises Resize, so BasicInputRow_Resize recomputes the height for the new note.
                OnResize(EventArgs.Empty);
            }
        }

        public string Symbol { get { return tSystem.Text; } }

        /// <summary>
        /// Returns the stored bound converted back from display units into source units, or the raw
        /// bound when no unit applies.
        /// </summary>
        public double? MinimumValue
        {
            get
            {
                double? Ret = minimum_value;
                if(MeUnit != null)
                    if (Ret != null)

                        Ret = MeUnit.Convert(Ret.Value, convertTo, convertFrom).FullValue;

                return Ret;
            }
        }

        public double? MaximumValue
        {
            get
            {
                double? Ret = maximum_value;
                if (MeUnit != null)
                    if (Ret != null)
                        Ret = MeUnit.Convert(Ret.Value, convertTo, convertFrom).FullValue;

                return Ret;
            }
        }

        /// <summary>
        /// The getter converts the value into source units. The setter converts source to display,
        /// then silently drops values outside the stored bounds unless the session is a super user.
        /// A null value clears the box.
        /// </summary>
        public double? InputValue
        {
            get
            {
                double? Ret = value;
                if (MeUnit != null)
                    if (Ret != null)
                        Ret = MeUnit.Convert(Ret.Value, convertTo, convertFrom).FullValue;

                return Ret;    
            }
            set 
            {
                if (value != null)
                {
                    double? newValue;

                    if (MeUnit == null)
                        newValue = value;
                    else
                        newValue = MeUnit.Convert(value.Value, convertFrom, convertTo).FullValue;

                    // Both sides are in display units here, because the bounds were stored already
                    // converted.
                    if (!MySession.Current.SuperUser && minimum_value.HasValue && newValue < minimum_value.Value) return;
                    if (!MySession.Current.SuperUser && maximum_value.HasValue && newValue > maximum_value.Value) return;

                    this.value = newValue;
                    // A value set from code also becomes the value that the error icon restores.
                    old_value = newValue;
                    tValue.Text = ((double)this.value).ToString(format);

                    return;
                }

                this.value = null;
                tValue.Text = string.Empty;
            }
        }

        /// <summary>
        /// Without a unit, rounds to the digits after '.' in the format (for example, "#,##0.00"
        /// rounds 3.14159 to 3.14). With a unit, returns the Value of the back conversion instead
        /// of FullValue.
        /// </summary>
        public double? RoundedValue
        {
            get
            {
                double? Ret = value;
                if (MeUnit == null && Ret != null)
                    Ret = Math.Round((double)Ret, format.Substring(format.IndexOf('.') + 1).Length);

                if (MeUnit != null && Ret != null)
                    Ret = MeUnit.Convert(Ret.Value, convertTo, convertFrom).Value;

                return Ret;
            }
        }

        /// <summary>
        /// Counts the characters after '.' in the format. For example, "#,##0.000" gives 3. It
        /// gives 0 with no format or no dot.
        /// </summary>
        public int GetDecimals
        {
            get
            {
                if (format == null) return 0;
                if (!format.Contains(".")) return 0;

                return format.Substring(format.IndexOf('.') + 1).Length;
            }
        }

        public int ForceDecimals { get; set; }

        /// <summary>
        /// After switching the converter, the setter re-runs SetupValue with the current value and
        /// bounds. The arguments are read through the getters before SetupValue resets MeUnit, so
        /// they come back in source units with the old conversion and are reconverted into the new
        /// system. An unlisted system is logged and nothing changes.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MeasureSystems MeasureSystem
        {
            get { return measure_system_converter.UsedMeasureSystem; }
            set 
            {
                switch (value)
                {
                    case MeasureSystems.Aldenex:
                        measure_system_converter.SetAldenexSystem();
                        break;
                    case MeasureSystems.Custom:
                        measure_system_converter = MySession.Current.UserSystem;
                        break;
                    case MeasureSystems.Imperial:
                        measure_system_converter.SetImperialSystem();
                        break;
                    case MeasureSystems.International:
                        measure_system_converter.SetInternationalSystem();
                        break;
                    default:
                        Logger.WriteLine(Name + ": unspecified measure systems are not allowed.", true);
                        return;
                }

                SetupValue(InputValue, MinimumValue, MaximumValue, measure_system_table);
             }
        }

        /// <summary>
        /// Reuses the measure system name stored by an earlier call. The isInteger flag set here
        /// can still be overwritten by SetupValue when a unit supplies its own format.
        /// </summary>
        public void Setup(int? value, int? minimum_value, int? maximum_value)
        {
            if (measure_system_table == null) throw new Exception("Undefined measure system!");

            isInteger = true;
            SetupValue(value == null ? (double?) null : (double)value.Value,
                minimum_value == null ? (double?) null : (double)minimum_value.Value,
                maximum_value == null ? (double?) null : (double)maximum_value.Value,
                measure_system_table);
        }

        public void Setup(int? value, int? minimum_value, int? maximum_value, string measure_system)
        {
            isInteger = true;
            SetupValue(value == null ? (double?)null : (double)value.Value,
                minimum_value == null ? (double?)null : (double)minimum_value.Value,
                maximum_value == null ? (double?)null : (double)maximum_value.Value, 
                measure_system);
        }

        public void Setup(double? value, double? minimum_value = null, double? maximum_value = null)
        {
            if (measure_system_table == null) throw new Exception("Undefined measure system!");

            isInteger = false;
            SetupValue(value, minimum_value, maximum_value, measure_system_table);
        }

        public void Setup(double? value, double? minimum_value, double? maximum_value, string measure_system)
        {
            isInteger = false;
            SetupValue(value, minimum_value, maximum_value, measure_system);
        }

        /// <summary>
        /// Same as the integer overload with a name, but it also sets the caption first.
        /// </summary>
        public void Setup(string caption, int? value, int? minimum_value, int? maximum_value, string measure_system)
        {
            isInteger = true;
            tCaption.Text = caption;
            SetupValue(value == null ? (double?)null : (double)value.Value, 
                minimum_value == null ? (double?)null : (double)minimum_value.Value,
                maximum_value == null ? (double?)null : (double)maximum_value.Value, 
                measure_system);
        }

        public void Setup(string caption, double? value, double? minimum_value, double? maximum_value, string measure_system)
        {
            isInteger = false;
            tCaption.Text = caption;
            SetupValue(value, minimum_value, maximum_value, measure_system);
        }

        /// <summary>
        /// Converts each non-null bound into display units, stores it, and pulls the current value
        /// onto it when the value lies outside (skipped for super users). A null argument keeps the
        /// previous bound. Then it refreshes the tooltip and always raises BoundsChanged.
        /// </summary>
        public void UpdateBounds(int? minimum_value, int? maximum_value)
        {
            if (measure_system_table == null) throw new Exception("Undefined measure system!");

            isInteger = true;
            double? temp;

            if (minimum_value != null)
            {
                temp = minimum_value;

                if (MeUnit != null && temp != null)
                    temp = MeUnit.Convert(temp.Value, convertFrom, convertTo).Value;
                this.minimum_value = temp;

                // A lifted comparison with a null value is false, so an empty value is never
                // clamped.
                if (value < temp && !MySession.Current.SuperUser)
                {
                    value = temp;
                    tValue.Text = ((double)value).ToString(format);
                }
            }
            if (maximum_value != null)
            {
                temp = maximum_value;
                if (MeUnit != null && temp != null)
                    temp = MeUnit.Convert(temp.Value, convertFrom, convertTo).Value;
                this.maximum_value = temp;

                if (value > temp && !MySession.Current.SuperUser)
                {
                    value = temp;
                    tValue.Text = ((double)value).ToString(format);
                }
            }

            if (this.minimum_value != null && this.maximum_value != null)
                toolTip1.SetToolTip(tValue, this.minimum_value.Value.ToString(format) + " ~ " + this.maximum_value.Value.ToString(format));
            else
                toolTip1.SetToolTip(tValue, string.Empty);

            BoundsChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The same steps as the integer overload, but it marks the row as decimal.
        /// </summary>
        public void UpdateBounds(double? minimum_value, double? maximum_value)
        {
            if (measure_system_table == null) throw new Exception("Undefined measure system!");

            isInteger = false;
            if (minimum_value != null)
            {
                double? temp = minimum_value;
                if (MeUnit != null && temp != null)
                    temp = MeUnit.Convert(temp.Value, convertFrom, convertTo).Value;
                this.minimum_value = temp;

                if (value < temp && !MySession.Current.SuperUser)
                {
                    value = temp;
                    tValue.Text = ((double)value).ToString(format);
                }
            }
            if (maximum_value != null)
            {
                double? temp = maximum_value;
                if (MeUnit != null && temp != null)
                    temp = MeUnit.Convert(temp.Value, convertFrom, convertTo).Value;
                this.maximum_value = temp;
                
                if (value > temp && !MySession.Current.SuperUser)
                {
                    value = temp;
                    tValue.Text = ((double)value).ToString(format);
                }
            }

            if (this.minimum_value != null && this.maximum_value != null)
                toolTip1.SetToolTip(tValue, this.minimum_value.Value.ToString(format) + " ~ " + this.maximum_value.Value.ToString(format));
            else
                toolTip1.SetToolTip(tValue, string.Empty);

            BoundsChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// True when either bound or the value is missing. Otherwise it compares the stored
        /// display-unit numbers directly.
        /// </summary>
        public bool IsInRange()
        {
            if (MinimumValue == null || MaximumValue == null || value == null) return true;
            return value.Value >= minimum_value.Value && value.Value <= maximum_value.Value;
        }

        /// <summary>
        /// The argument is in source units and is converted into display units before the
        /// comparison with the stored bounds.
        /// </summary>
        public bool IsInRange(double value)
        {
            if (MinimumValue == null || MaximumValue == null) return true;

            var newValue = MeUnit == null ? value : MeUnit.Convert(value, convertFrom, convertTo).Value;

            return newValue >= minimum_value.Value && newValue <= maximum_value.Value;
        }

        /// <summary>
        /// Re-validates the current text, which updates the border and raises ValueChanged.
        /// </summary>
        public void ReCheck()
        {
            tValue_Validating(tValue, new System.ComponentModel.CancelEventArgs());
        }

        /// <summary>
        /// Lets the caller flag an error apart from validation. The pen turns black only when both
        /// the new error and the validation error are None. Invalidating both panels makes
        /// panel_Paint redraw the border and toggle errBox.
        /// </summary>
        public void RaiseError(Errors error)
        {
            if (error == Errors.None && validateError.Error == Errors.None)
                pen = Pens.Black;
            else
                pen = Pens.Red;

            pSystem.Invalidate();
            pValue.Invalidate();

            raisedError = error != Errors.None;
        }


        #region PRIVATE METHODS 

        /// <summary>
        /// The first value is clamped into the bounds while still in source units. temp then seeds
        /// the converter, with 0 standing in for a null value, so that MeUnit.FullValue holds the
        /// converted value.
        /// </summary>
        private void SetupValue(double? value, double? minimum_value, double? maximum_value, string measure_system)
        {
            MeUnit = null;
            measure_system_table = measure_system;
            FieldInfo[] fi = typeof(MeasureSystem).GetFields();
            double temp = 0;
            
            // A one-decimal default that a unit format or ForceDecimals can replace below.
            format = "#,##0.0";
            nullable = true;
            if (value != null)
	        {
                if (minimum_value != null && value < minimum_value)
                    value = minimum_value.Value;
                if (maximum_value != null && value > maximum_value)
                    value = maximum_value.Value;

                temp = (double)value;
                nullable = false;
	        }

            // The measure system name is matched against the field names of MeasureSystem. The
            // field read from AldenexSystem gives the source unit, and the same field read from
            // the current converter gives the display unit. If no field matches, MeUnit stays null
            // and the name itself is shown as the symbol with no conversion.
            for (int i = 0; i < fi.Length; i++)
            {
                // Field names are unique, so at most one field matches.
                if (fi[i].Name == measure_system)
                {
                    convertFrom = (int)fi[i].GetValue(AldenexSystem);
                    convertTo = (int)fi[i].GetValue(measure_system_converter);

                    // The field's type name picks the Unit enum to cast the codes to. A matching
                    // field of an unlisted type throws.
                    switch (fi[i].FieldType.Name)
                    {
                        case "Efficiency": MeUnit = ConvertTo(temp, (Unit.Efficiency)convertFrom, (Unit.Efficiency)convertTo); break;
                        case "Revolution": MeUnit = ConvertTo(temp, (Unit.Revolution)convertFrom, (Unit.Revolution)convertTo); break;
                        case "Length": MeUnit = ConvertTo(temp, (Unit.Length)convertFrom, (Unit.Length)convertTo); break;
                        case "FlowRate": MeUnit = ConvertTo(temp, (Unit.FlowRate)convertFrom, (Unit.FlowRate)convertTo); break;
                        case "FlowMass": MeUnit = ConvertTo(temp, (Unit.FlowMass)convertFrom, (Unit.FlowMass)convertTo); break;
                        case "Power": MeUnit = ConvertTo(temp, (Unit.Power)convertFrom, (Unit.Power)convertTo); break;
                        case "Pressure": MeUnit = ConvertTo(temp, (Unit.Pressure)convertFrom, (Unit.Pressure)convertTo); break;
                        case "Temperature": MeUnit = ConvertTo(temp, (Unit.Temperature)convertFrom, (Unit.Temperature)convertTo); break;
                        case "TemperatureDiff": MeUnit = ConvertTo(temp, (Unit.TemperatureDiff)convertFrom, (Unit.TemperatureDiff)convertTo); break;
                        case "Volume": MeUnit = ConvertTo(temp, (Unit.Volume)convertFrom, (Unit.Volume)convertTo); break;
                        case "Weight": MeUnit = ConvertTo(temp, (Unit.Weight)convertFrom, (Unit.Weight)convertTo); break;
                        case "Fouling": MeUnit = ConvertTo(temp, (Unit.Fouling)convertFrom, (Unit.Fouling)convertTo); break;
                        default: throw new Exception("BasicInputRow: Undefined conversion!");
                    }
                }
            }

            // With no unit, the name itself becomes the symbol and the numbers are stored exactly
            // as passed.
            if (MeUnit == null)
            {
                tSystem.Text = measure_system;
                this.value = value;
                old_value = value;
                this.minimum_value = minimum_value;
                this.maximum_value = maximum_value;
            }
            else
            {
                tSystem.Text = MeUnit.UnitSymbol;
                format = MeUnit.UnitFormat;
                // The unit format decides integer mode: a format with no '.' makes the row
                // integer, whatever the Setup overload set.
                isInteger = (format.IndexOf('.') == -1);
                if (value != null)
                {
                    // FullValue is temp converted into display units, because ConvertTo was seeded
                    // with temp.
                    this.value = MeUnit.FullValue;
                    old_value = this.value;
                }
                if (minimum_value != null)
                    this.minimum_value = MeUnit.Convert(minimum_value.Value, convertFrom, convertTo).FullValue;
                if (maximum_value != null)
                    this.maximum_value = MeUnit.Convert(maximum_value.Value, convertFrom, convertTo).FullValue;
            }
            
            // Integer rows, or ForceDecimals 0, use "#,##0". ForceDecimals 3 gives "#,##0.000".
            // Values -1 and 1 keep the format chosen above.
            if (isInteger)
                format = "#,##0";
            else
                if (ForceDecimals == 0)
                    format = "#,##0";
                else if (ForceDecimals > 1)
                    format = "#,##0." + "".PadRight(ForceDecimals, '0');

            if (value != null)
                tValue.Text = ((double)this.value).ToString(format);
            else

            {
                this.value = null;
                tValue.Text = string.Empty;
            }

            // A null bound passed in clears any bound kept from before.
            if (minimum_value == null)
                this.minimum_value = null;
            if (maximum_value == null)
                this.maximum_value = null;

            // The tooltip shows the range in display units, for example "10.0 ~ 90.0". It is
            // cleared when either bound is missing.
            if (this.minimum_value != null && this.maximum_value != null)
            {
                toolTip1.SetToolTip(tValue, ((double)this.minimum_value).ToString(format) + " ~ " + ((double)this.maximum_value).ToString(format));
                BoundsChanged?.Invoke(this, new EventArgs());
            }
            else
                toolTip1.SetToolTip(tValue, string.Empty);


            // Only while an error is active is the pen recomputed from the new value against the
            // new bounds, so new bounds that contain the value turn the border black again.
            if (HasError)
            {
                pen = Pens.Black;
                if (this.minimum_value != null && this.value < this.minimum_value)
                    pen = Pens.Red;
                if (this.maximum_value != null && this.value > this.maximum_value)
                    pen = Pens.Red;

                pSystem.Invalidate();
                pValue.Invalidate();
            }
        }

        #endregion
        #region GUI EVENTS 

        private void tValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Remembers whether the numeric keypad decimal key was pressed, so the KeyPress that
            // follows can replace its character.
            numPadComma = (e.KeyCode == Keys.Decimal);
        }

        /// <summary>
        /// Lets digits, the culture's decimal, group and negative signs, and backspace (char 8)
        /// through. Every other character is swallowed, and integer rows also reject the decimal
        /// separator.
        /// </summary>
        private void tValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            string sep = numberFormatInfo.NumberDecimalSeparator;
            string group = numberFormatInfo.NumberGroupSeparator;
            string neg = numberFormatInfo.NegativeSign;
            string str = e.KeyChar.ToString();

            if (numPadComma)
            {
                str = sep;
                // With a comma culture, for example, the keypad '.' is inserted as ','.
                e.KeyChar = Char.Parse(sep);
            }

            if (!Char.IsDigit(e.KeyChar))
            {
                if (str.Equals(sep) || str.Equals(group) || str.Equals(neg))
                {
                    // does not allow the separation for integers.
                    if (isInteger && str.Equals(sep))
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    if (e.KeyChar != (char)8)
                        e.Handled = true;
                }

            }
        }

        /// <summary>
        /// Never sets e.Cancel, so focus always leaves the box. The outcome is reported through the
        /// pen, validateError and ValueChanged.
        /// </summary>
        private void tValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            validateError.Error = Errors.None;
            double num = 0;

            try
            {
                // An empty box counts as null only when the row was set up with a null value.
                // Otherwise the empty text fails to parse and reports WrongValue.
                if (nullable && tValue.Text.Trim().Length == 0)
                {
                    pen = Pens.Black;
                    value = null;
                    tValue.Text = string.Empty;
                }
                else
                {
                    // Parsing uses the current culture, so group separators typed in are accepted.
                    // Text that fails to parse lands in the catch, turns the border red and
                    // reports WrongValue.
                    num = double.Parse(tValue.Text, numberFormatInfo);
                    pen = Pens.Black;
                    if (minimum_value !=  null && num < minimum_value.Value)
                    {
                        pen = Pens.Red;
                        validateError.Error = Errors.MinimumValue;
                    }
                    // If both checks fail, the maximum check runs last and its code wins.
                    if (maximum_value != null && num > maximum_value.Value)
                    {
                        pen = Pens.Red;
                        validateError.Error = Errors.MaximumValue;
                    }

                    // An out-of-range number is still stored and shown. Only an error-free number
                    // becomes the value the error icon restores.
                    value = num;
                    if (validateError.Error == Errors.None)
                        old_value = num;
                    tValue.Text = ((double)value).ToString(format);
                }

            }
            catch(Exception)
            {
                pen = Pens.Red;
                validateError.Error = Errors.WrongValue;
            }
            finally
            {
                // ValueChanged fires before the recheck below, so handlers see the error code as
                // set above.
                OnValidated(validateError);
                // This block is skipped while an external error from RaiseError is active or the
                // text failed to parse.
                // Otherwise the code keeps the error only if the stored value really lies outside
                // a bound, and clears it in every other case.
                if (validateError.Error != Errors.None && validateError.Error != Errors.WrongValue && !raisedError)
                {
                    pen = Pens.Black;
                    if (minimum_value != null && value < minimum_value)
                    {
                        pen = Pens.Red;
                        goto suspend_button;
                    }
                    if (maximum_value != null && value > maximum_value)
                    {
                        pen = Pens.Red;
                        goto suspend_button;
                    }

                    validateError.Error = Errors.None;
                }
            
                // The goto targets land here so that both panels repaint whichever branch ran.
                suspend_button:
                
                pSystem.Invalidate();
                pValue.Invalidate();
            }
        }
        
        /// <summary>
        /// Virtual so that a derived control can act on, or suppress, the notification.
        /// </summary>
        protected virtual void OnValidated(ValidatingErrors e)
        {
            ValueChanged?.Invoke(this, e);
        }

        #endregion
        #region GRAPHICS 

        /// <summary>
        /// Both panels share this handler. Percentage spans x 262 to 305 and errBox spans x 292 to
        /// 306, so they overlap, and the percentage box is hidden while the error icon shows.
        /// </summary>
        private void panel_Paint(object sender, PaintEventArgs e)
        {
            if (raisedError)
                pen = Pens.Red;

            e.Graphics.DrawRectangle(pen, 0, 0, ((Panel)sender).ClientSize.Width - 1, ((Panel)sender).ClientSize.Height - 1);

            errBox.Visible = (pen == Pens.Red);
            if (show_percentage) Percentage.Visible = !(pen == Pens.Red);
        }

        #endregion
        #region DESIGNER 

        private IContainer components;
        private Panel pSystem;
        private TextBox tSystem;
        private Panel pValue;
        private TextBox tValue;
        private Label tCaption;
        private ToolTip toolTip1;
        private PictureBox errBox;
        /// <summary>
        /// Public, unlike the other child controls, so callers can reach the percentage selector
        /// directly.
        /// </summary>
        public PlusMinComboBox Percentage;
        private Label tNote;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the symbol panel on the left and the value panel on the right, which holds the
        /// text box, error icon and percentage box. The note label sits at HEIGHT_STANDARD below
        /// them. Sample texts such as "35.0" are replaced by Setup and the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            pSystem = new Panel();
            tSystem = new TextBox();
            pValue = new Panel();
            Percentage = new PlusMinComboBox();
            errBox = new PictureBox();
            tValue = new TextBox();
            tCaption = new Label();
            toolTip1 = new ToolTip(components);
            tNote = new Label();
            pSystem.SuspendLayout();
            pValue.SuspendLayout();
            ((ISupportInitialize)errBox).BeginInit();
            SuspendLayout();
            // 
            // pSystem
            // 
            pSystem.BackColor = Color.WhiteSmoke;
            pSystem.Controls.Add(tSystem);
            pSystem.Location = new Point(10, 26);
            pSystem.Margin = new Padding(3, 3, 0, 3);
            pSystem.Name = "pSystem";
            pSystem.Padding = new Padding(7);
            pSystem.Size = new Size(96, 29);
            pSystem.TabIndex = 10;
            pSystem.Paint += panel_Paint;
            // 
            // tSystem
            // 
            tSystem.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tSystem.BackColor = Color.WhiteSmoke;
            tSystem.BorderStyle = BorderStyle.None;
            tSystem.CausesValidation = false;
            tSystem.Cursor = Cursors.Default;
            tSystem.Enabled = false;
            tSystem.Location = new Point(7, 8);
            tSystem.Margin = new Padding(0);
            tSystem.Name = "tSystem";
            tSystem.ReadOnly = true;
            tSystem.Size = new Size(82, 13);
            tSystem.TabIndex = 5;
            tSystem.Text = "°C";
            tSystem.TextAlign = HorizontalAlignment.Center;
            // 
            // pValue
            // 
            pValue.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pValue.BackColor = Color.White;
            pValue.Controls.Add(Percentage);
            pValue.Controls.Add(errBox);
            pValue.Controls.Add(tValue);
            pValue.Location = new Point(105, 26);
            pValue.Margin = new Padding(0, 3, 3, 3);
            pValue.Name = "pValue";
            pValue.Padding = new Padding(7);
            pValue.Size = new Size(315, 29);
            pValue.TabIndex = 9;
            pValue.Paint += panel_Paint;
            // 
            // Percentage
            // 
            Percentage.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            Percentage.BackColor = Color.Transparent;
            Percentage.ForeColor = Color.CornflowerBlue;
            Percentage.Location = new Point(262, 8);
            Percentage.Name = "Percentage";
            Percentage.SelectedIndex = 0;
            Percentage.SelectedItem = 10;
            Percentage.Size = new Size(43, 12);
            Percentage.TabIndex = 12;
            // 
            // errBox
            // 
            errBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            errBox.BackgroundImageLayout = ImageLayout.None;
            errBox.Image = Properties.Resources.not_validated;
            errBox.Location = new Point(292, 8);
            errBox.Name = "errBox";
            errBox.Size = new Size(14, 14);
            errBox.TabIndex = 11;
            errBox.TabStop = false;
            // 
            // tValue
            // 
            tValue.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tValue.BorderStyle = BorderStyle.None;
            tValue.Location = new Point(7, 8);
            tValue.Margin = new Padding(0);
            tValue.Name = "tValue";
            tValue.Size = new Size(301, 13);
            tValue.TabIndex = 5;
            tValue.Text = "35.0";
            tValue.KeyDown += tValue_KeyDown;
            tValue.KeyPress += tValue_KeyPress;
            tValue.Validating += tValue_Validating;
            // 
            // tCaption
            // 
            tCaption.AutoSize = true;
            tCaption.BackColor = Color.Transparent;
            tCaption.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tCaption.ForeColor = Color.SteelBlue;
            tCaption.Location = new Point(7, 4);
            tCaption.Name = "tCaption";
            tCaption.Size = new Size(54, 17);
            tCaption.TabIndex = 8;
            tCaption.Text = "caption";
            // 
            // tNote
            // 
            tNote.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tNote.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, 0);
            tNote.Location = new Point(10, HEIGHT_STANDARD);
            tNote.Name = "tNote";
            tNote.Size = new Size(410, HEIGHT_NOTE_ROW_HEIGHT);
            tNote.TabIndex = 11;
            tNote.Text = "label1p";
            // 
            // BasicInputRow
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            Controls.Add(tNote);
            Controls.Add(pSystem);
            Controls.Add(pValue);
            Controls.Add(tCaption);
            Name = "BasicInputRow";
            Padding = new Padding(7, 16, 7, 7);
            Size = new Size(430, 82);
            pSystem.ResumeLayout(false);
            pSystem.PerformLayout();
            pValue.ResumeLayout(false);
            pValue.PerformLayout();
            ((ISupportInitialize)errBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// A single instance, held in validateError, is reused for every validation. Its Error is
        /// changed again after each ValueChanged call.
        /// </summary>
        public class ValidatingErrors : EventArgs
        {
            public Errors Error { get; set; }
        }

        /// <summary>
        /// The aliases share numeric values with the main members, so for example Errors.OK ==
        /// Errors.None compares true.
        /// </summary>
        public enum Errors
        {
            None,
            MinimumValue,
            MaximumValue,
            WrongValue,
            /// <summary>
            /// The validation in this control never sets this. It can only arrive through
            /// RaiseError.
            /// </summary>
            DeltaTemperatureOutOfRange,
            // the other names the screens use for the same errors
            NoError = None, OK = None, InputError = WrongValue,
            ActualError = DeltaTemperatureOutOfRange, Deltatemp = DeltaTemperatureOutOfRange, LargerThanMinimum = DeltaTemperatureOutOfRange,
            OutOfRange = DeltaTemperatureOutOfRange, OutOfTheRange = DeltaTemperatureOutOfRange
        }
    }
}
