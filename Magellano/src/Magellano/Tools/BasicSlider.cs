/*
 * Pairs a CustomTrackBar with a small value text box, a read-only unit box, a caption and a note,
 * and keeps the bar and the text box in step. Moving the bar runs ctb_ValueChanged, which copies
 * the value into the text box under the _ctbIsUpdating flag and then raises the public
 * ValueChanged. Typing runs TValue_TextChanged, which parses the text, checks it against the range
 * and assigns Value. Most appearance properties keep a backing field and push the same setting
 * into the track bar, and Setup sets the unit, range and value in one call and refreshes the
 * min/max tooltip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools
{
    /// <summary>Questo è la barra scorrevole per selezionare i valori numerici</summary>
    public partial class BasicSlider : UserControl
    {
        /// <summary>
        /// True only while ctb_ValueChanged writes tValue.Text, so TValue_TextChanged skips that
        /// change instead of feeding the bar's own value back through Value.
        /// </summary>
        private bool _ctbIsUpdating;
        /// <summary>
        /// _showCaption and _showNote record the current layout state; their setters compare
        /// against them so a shift is applied only when the state actually flips.
        /// </summary>
        private bool _showCaption = true;
        private bool _showNote = true;
        private bool _EditableValue = true;
        /// <summary>
        /// These getters return the backing fields, not the track bar, so a setting made directly
        /// on ctb is not seen through them.
        /// </summary>
        private Color _barColor = Color.DodgerBlue;
        private int _SliderWidth = 2;
        private CustomTrackBar.eShape _SliderShape = CustomTrackBar.eShape.Rectangle;
        private Size _SliderSize = new Size(9, 15);
        private Color _ColorUp = Color.DodgerBlue;
        private Color _ColorDown = Color.LightGray;
        private Color _ColorHover = Color.DimGray;
        private bool _UpDownShow = true;

        /// <summary>Commutazione valore slider</summary>
        public event EventHandler<EventArgs> ValueChanged;

        /// <summary>Costruttore funzione usata da Visual Design</summary>
        public BasicSlider()
        {
            // Must run first, because every following line uses child controls it creates.
            InitializeComponent();

            tSystem.Font = MetroFramework.MetroFonts.TextBox(MetroFramework.MetroTextBoxSize.Small, MetroFramework.MetroTextBoxWeight.Regular);
            // The text box is synced to the bar's designer value (51) before the handlers are
            // attached, so this assignment does not run TValue_TextChanged.
            tValue.Text = ctb.Value.ToString();
            tValue.TextChanged += TValue_TextChanged;
            tValue.KeyDown += TValue_KeyDown;
            ctb.ValueChanged += ctb_ValueChanged;
        }

        /// <summary>
        /// Always reports this control as sender, whatever sender is passed in.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e) => ValueChanged?.Invoke(this, e);

        #region Custom properties

        /// <summary>Il titolo associato al controllo</summary>
        [Description("Il titolo associato al controllo")]
        public string Caption { get => tCaption.Text; set => tCaption.Text = value; }

        /// <summary>Visualizza o nasconde il titolo del controllo</summary>
        [Description("Visualizza o nasconde il titolo del controllo"), DefaultValue(true)]
        public bool ShowCaption
        {
            get => _showCaption;
            set
            {
                // Height in pixels of the caption row; the unit box and slider panel move by this
                // amount when the caption is shown or hidden.
                int capdimension = 21;
                // Acting only on a change of state keeps repeated assignments from stacking
                // shifts: hiding the caption once moves pSystem from top 26 to 5 and shrinks the
                // height from 82 to 61, and hiding it again does nothing.
                if (value == true & _showCaption == false)
                {
                    pSystem.Top = pSystem.Top + capdimension;
                    pSlider.Top = pSlider.Top + capdimension;
                    tCaption.Visible = true;
                    MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height + capdimension);
                    Height = Height + capdimension;
                }
                if (value == false & _showCaption == true)
                {
                    pSystem.Top = pSystem.Top - capdimension;
                    pSlider.Top = pSlider.Top - capdimension;
                    tCaption.Visible = false;
                    MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - capdimension);
                    Height = Height - capdimension;
                }
                _showCaption = value;
            }
        }

        /// <summary>Assegnazione standard del titolo del controllo</summary>
        [Description("Assegnazione standard del titolo del controllo")]
        public override string Text { get => tValue.Text; set => tCaption.Text = value; }

        /// <summary>Il testo associato alla nota</summary>
        [Description("Il testo associato alla nota")]
        public string NoteText { get => note.Text; set => note.Text = value; }

        /// <summary>Visualizza o noasconde il titolo della nota</summary>
        [Description("Visualizza o noasconde il titolo della nota"), DefaultValue(true)]
        public bool ShowNote
        {
            get => _showNote;
            set
            {
                int capdimension = 21;
                if (value == true & _showNote == false)
                {
                    // Showing the note only raises MinimumSize; the note itself is not moved.
                    note.Visible = true;
                    MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height + capdimension);
                }
                if (value == false & _showNote == true)
                {
                    note.Visible = false;
                    // Hiding also cuts Height by 21, since lowering MinimumSize alone does not
                    // shrink the control.
                    MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - capdimension);
                    Height = Height - capdimension;
                }
                _showNote = value;
            }
        }

        /// <summary>Il valore del cursore</summary>
        [Description("Il valore del cursore"), DefaultValue(51)]
        public int Value
        {
            get => ctb.Value;
            set
            {
                // Clamps to the bar's range, so with 0..100 setting 150 stores 100 and the box
                // shows "100".
                if (value < ctb.MinValue) { value = ctb.MinValue; }
                if (value > ctb.MaxValue) { value = ctb.MaxValue; }
                ctb.Value = value;
                // Text is read back from ctb.Value, so the box shows what the bar actually holds.
                tValue.Text = ctb.Value.ToString();
            }
        }

        /// <summary>Imposta se la casella del valore deve essere editabile o in solo lettura</summary>
        [Description("Imposta se la casella del valore deve essere editabile o in solo lettura"), DefaultValue(true)]
        public bool EditableValue
        {
            get => _EditableValue;
            set
            {
                _EditableValue = value;
                if (value == true)
                {
                    // Editable look: framed ivory box with an I-beam cursor.
                    tpanel.BackColor = Color.Ivory;
                    tpanel.BorderStyle = BorderStyle.FixedSingle;
                    tValue.Location = new Point(tpanel.Padding.Left, tpanel.Padding.Top);
                    tValue.BackColor = Color.Ivory;
                    tValue.Cursor = Cursors.IBeam;
                    tValue.Enabled = true;
                    tValue.ReadOnly = false;
                }
                else
                {
                    // Read-only look: the box takes pSlider's background, loses its border and the
                    // text is moved one pixel right and down. TValue_TextChanged and
                    // TValue_KeyDown also check _EditableValue, so typing is ignored.
                    tpanel.BackColor = pSlider.BackColor;
                    tpanel.BorderStyle = BorderStyle.None;
                    tValue.Location = new Point(tpanel.Padding.Left + 1, tpanel.Padding.Top + 1);
                    tValue.BackColor = pSlider.BackColor;
                    tValue.Cursor = Cursors.Default;
                    tValue.Enabled = false;
                    tValue.ReadOnly = true;
                }
            }
        }

        /// <summary>Il valore minimo della barra scorrevole</summary>
        [Description("Il valore minimo della barra scorrevole"), DefaultValue(0)]
        public int MinimumValue
        {
            get => ctb.MinValue;
            set
            {
                ctb.MinValue = value;
                // Raises the value if it falls below the new minimum, e.g. value 5 with
                // MinimumValue set to 10 becomes 10; the following assignment re-clamps and
                // refreshes the text.
                if (Value < value) { Value = value; }
                Value = ctb.Value;              
                UpdateTooltip();
            }
        }

        /// <summary>Il valore massimo della barra scorrevole</summary>
        [Description("Il valore massimo della barra scorrevole"), DefaultValue(100)]
        public int MaximumValue
        {
            get => ctb.MaxValue;
            set
            {          
                ctb.MaxValue = value;
                string maxval = ctb.MaxValue.ToString();
                // Limits typing to the digit count of the maximum: 100 allows 3 characters, 1500
                // allows 4.
                tValue.MaxLength = maxval.Length;               
                if (Value > value) { Value = value; }
                Value = ctb.Value;
                UpdateTooltip();
            }
        }

        /// <summary>Colore della barra scorrevole</summary>
        [Description("Colore della barra scorrevole"), DefaultValue(typeof(Color), "DodgerBlue")]
        public Color BarColor
        {
            get => _barColor;
            set 
            {
                // Both gradient ends get the same colour, so the filled part of the bar is one
                // flat colour.
                ctb.SliderColorLow.ColorA = value;
                ctb.SliderColorLow.ColorB = value;
                _barColor = value;
            }            
        }

        /// <summary>Spessore della barra scorrevole</summary>
        [Description("Spessore della barra scorrevole"), DefaultValue(2)]
        public int SliderWidth {
            get => _SliderWidth;
            set
            {
                _SliderWidth = value;
                // The same thickness is used on both sides of the cursor.
                ctb.SliderWidthLow = value;
                ctb.SliderWidthHigh = value;
            }
        }        

        /// <summary>Forma del cursore</summary>
        [Description("Forma del cursore"), DefaultValue(typeof(CustomTrackBar.eShape), "Rectangle")]
        public CustomTrackBar.eShape SliderShape { 
            get => _SliderShape;
            set
            {
                _SliderShape = value;
                ctb.SliderShape = value;
            }
        }

        /// <summary>Dimensione del cursore</summary>
        [Description("Dimensione del cursore"), DefaultValue(typeof(Size), "20, 10")]
        public Size SliderSize
        {
            get => _SliderSize;
            set
            {
                _SliderSize = value;
                ctb.SliderSize = value;
            }
        }

        /// <summary>Colore del cursore a riposo</summary>
        [Description("Colore del cursore a riposo"), DefaultValue(typeof(Color), "DodgerBlue")]
        public Color ColorUp
        {
            get => _ColorUp;
            set
            {
                _ColorUp = value;
                // All three parts of the pack get one colour, so the cursor is drawn flat in this
                // state; ColorDown and ColorHover do the same for their states.
                ctb.ColorUp.Border = value;
                ctb.ColorUp.Face = value;
                ctb.ColorUp.Highlight = value;
            }
        }

        /// <summary>Colore del cursore quando è premuto</summary>
        [Description("Colore del cursore quando è premuto"), DefaultValue(typeof(Color), "LightGray")]
        public Color ColorDown
        {
            get => _ColorDown;
            set
            {
                _ColorDown = value;
                ctb.ColorDown.Border = value;
                ctb.ColorDown.Face = value;
                ctb.ColorDown.Highlight = value;
            }
        }

        /// <summary>Colore del cursore quando il mouse è sopra</summary>
        [Description("Colore del cursore quando il mouse è sopra"), DefaultValue(typeof(Color), "DimGray")]
        public Color ColorHover
        {
            get => _ColorHover;
            set
            {
                _ColorHover = value;
                ctb.ColorHover.Border = value;
                ctb.ColorHover.Face = value;
                ctb.ColorHover.Highlight = value;
            }
        }

        /// <summary>Visualizza o nasconde i pulsanti Su e Giù</summary>
        [Description("Visualizza o nasconde i pulsanti Su e Giù"), DefaultValue(true)]
        public bool UpDownShow
        {
            get => _UpDownShow;
            set
            {
                _UpDownShow = value;
                ctb.UpDownShow = value;
            }
        }
        #endregion

        #region Common functions

        /// <summary>Configura la barra usando valori forniti dall'utente</summary>
        /// <param name="value">Il valore da assegnare</param>
        /// <param name="minimum_value">Minimo valore</param>
        /// <param name="maximum_value">Massimo valore</param>
        /// <param name="measure_system">Sistema di unità di misura</param>
        public void Setup(int value, int minimum_value, int maximum_value, string measure_system)
        {
            // Passes a null caption, which the full overload skips, so the current caption is
            // kept.
            Setup(null, value, minimum_value, maximum_value, measure_system);
        }

        /// <summary>Configura la barra usando valori forniti dall'utente</summary>
        /// <param name="caption">Il titolo del controllo (ignorato se vuoto)</param>
        /// <param name="value">Il valore da assegnare</param>
        /// <param name="minimum_value">Minimo valore</param>
        /// <param name="maximum_value">Massimo valore</param>
        /// <param name="measure_system">Sistema di unità di misura</param>
        /// <remarks>Se il valore è fuori dall'intervallo viene assegnato il valore minimo</remarks>
        public void Setup(string caption, int value, int minimum_value, int maximum_value, string measure_system)
        {
            // An empty or null caption leaves the existing one in place.
            if (!string.IsNullOrEmpty(caption)) { this.tCaption.Text = caption;}
            tSystem.Text = measure_system;
            // Writes the range straight into the bar, bypassing MinimumValue and MaximumValue, so
            // tValue.MaxLength and the clamping in those setters are not applied here.
            ctb.MinValue = minimum_value;
            ctb.MaxValue = maximum_value;
            // Unlike the Value setter, an out-of-range value falls back to the minimum rather than
            // the nearest bound: Setup(150, 0, 100, "°C") gives 0, not 100.
            if (value < minimum_value | value > maximum_value) { value = minimum_value; }
            ctb.Value = value;
            tValue.Text = ctb.Value.ToString();
            // Raises ValueChanged once so subscribers see the configured value.
            if (ValueChanged != null) OnValueChanged(this, EventArgs.Empty);
            UpdateTooltip();
        }

        private void UpdateTooltip()
        {
            // The localized format string receives the minimum as argument 0 and the maximum as
            // argument 1; the tooltip sits on the bar, not on the text box.
            string tooltip = string.Format(valnoLio.LocMain.MinMaxTooltip, ctb.MinValue, ctb.MaxValue);
            toolTip1.SetToolTip(ctb, tooltip);
        }
        #endregion 

        #region Event handlers
        private void ctb_ValueChanged(object sender, EventArgs e)
        {
            // The flag wraps only the text write; the event is raised after it, so handlers
            // reading Text already see the new value.
            _ctbIsUpdating = true;
            tValue.Text = ctb.Value.ToString();
            _ctbIsUpdating = false;
            OnValueChanged(this, EventArgs.Empty);
        }

        private void TValue_TextChanged(object sender, EventArgs e)
        {
            // Accepts input only when it parses as an integer, did not come from the bar, the box
            // is editable and the text is at least as long as the minimum's digits. With range
            // 10..100 and value 50, typing "5" waits (1 character < 2), "75" sets Value, and "500"
            // is out of range so the text reverts to "50". Text that does not parse, such as an
            // empty box, is left as typed.
            if (int.TryParse(tValue.Text, out int newval))
                if (_ctbIsUpdating == false && _EditableValue)
                    if (tValue.Text.Length >= MinimumValue.ToString().Length)
                        if (newval >= ctb.MinValue & newval <= ctb.MaxValue)
                        {
                            Value = newval;
                        }
                        else
                            tValue.Text = ctb.Value.ToString();
        }

        private void TValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the bar, taking it away from the text box; nothing happens when
            // the value is read-only.
            if (e.KeyCode == Keys.Enter && _EditableValue) ctb.Focus();
        }

        #endregion
    }
}
