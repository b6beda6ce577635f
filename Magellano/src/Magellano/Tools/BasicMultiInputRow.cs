/*
 * A WinForms user control for entering several space-separated numbers beside a unit symbol, with
 * an optional caption above and a wrapped note below. Setup clamps and de-duplicates the given
 * values. It finds a unit conversion for the named measure by reflection, converts the values and
 * limits into the display unit, and writes them into the text box in that unit's format. On
 * validation the text is parsed back, checked against the converted limits, stored and reported
 * through ValueChanged. The pen chosen during validation colours the panel borders and shows the
 * error icon, and Values converts the stored numbers back to the source unit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Magellano.Properties;
using UnitsConversion;
using MeasureSystem = zentaVio.Generic.MeasureSystem;

namespace Magellano.Tools
{
	public class BasicMultiInputRow : UserControl
	{
		#region Constants

		/// <summary>
		/// HEIGHT_STANDARD is the height with no note, HEIGHT_REDUCEDOF is the space given up when
		/// the caption is hidden, and HEIGHT_NOTE_ROW_HEIGHT is added for each estimated note line.
		/// </summary>
		private const int HEIGHT_STANDARD = 61;
		private const int HEIGHT_REDUCEDOF = 21;
		private const int HEIGHT_NOTE_ROW_HEIGHT = 15;

		#endregion

		#region Private fields

		/// <summary>
		/// Set by KeyDown and read by the KeyPress that follows, so it relies on KeyDown firing
		/// first for the same key.
		/// </summary>
		private bool numPadComma;
		private NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
		private Unit MeUnit;
		private string measure_system_table;
		private MeasureSystem measure_system_converter;
		private int convertFrom;
		private int convertTo;
		private double minimum_value;
		private double maximum_value;
		private string format;

		/// <summary>
		/// Entered numbers in the display unit, without duplicates; they are sorted only when every
		/// one is inside the limits.
		/// </summary>
		private List<double> values = new List<double>();
		/// <summary>
		/// Also serves as the error state: Pens.Red marks an out-of-range or unparsable entry, and
		/// panel_Paint reads it to draw the border and show errBox.
		/// </summary>
		private Pen pen = Pens.Black;
		private bool show_caption = true;

		private System.ComponentModel.IContainer components;
		private Label tNote;
		private Panel pSystem;
		private TextBox tSystem;
		private Panel pValue;
		private PictureBox errBox;
		private TextBox tValue;
		private Label tCaption;
		private ToolTip toolTip1;

		#endregion

		#region Public enum and classes

		public enum Errors
		{
			None,
			MinimumValue,
			MaximumValue
		}

		public class ValidatingErrors : EventArgs

		{
			public Errors Error { get; set; }
		}

		#endregion

		#region Public fields

		/// <summary>
		/// Raised after every validation, including a failed parse, in which case Error is still
		/// None.
		/// </summary>
		public EventHandler<ValidatingErrors> ValueChanged;

		#endregion

		#region Constructor and Setup Methods

		public BasicMultiInputRow()
		{
			InitializeComponent();
			tSystem.Font = MetroFramework.MetroFonts.TextBox(MetroFramework.MetroTextBoxSize.Small, MetroFramework.MetroTextBoxWeight.Regular);
			tValue.Font = MetroFramework.MetroFonts.TextBox(MetroFramework.MetroTextBoxSize.Small, MetroFramework.MetroTextBoxWeight.Regular);
			tNote.Text = string.Empty;
			pen = Pens.Black;
			measure_system_converter = zentaVio.MySession.Current.AppSystem;

			tValue.KeyDown += new KeyEventHandler(tValue_KeyDown);
			tValue.KeyPress += new KeyPressEventHandler(tValue_KeyPress);
			pValue.Paint += new PaintEventHandler(panel_Paint);
			pSystem.Paint += new PaintEventHandler(panel_Paint);
			Resize += new EventHandler(BasicMultiInputRow_Resize);
		}

		#endregion

		#region Public properties

		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.ReadOnly(true)]
		public bool HasError { get; private set; }

		public string Caption
		{
			get { return tCaption.Text; }
			set { tCaption.Text = value; }
		}

		public bool ShowCaption
		{
			get { return show_caption; }
			set
			{
				// Each branch compares the new value with the current state, so setting the same
				// value twice does not move the controls twice.
				if (value & !show_caption)
				{
					pSystem.Top += HEIGHT_REDUCEDOF;
					pValue.Top += HEIGHT_REDUCEDOF;
					tNote.Top += HEIGHT_REDUCEDOF;
					tCaption.Visible = true;
					MinimumSize = new System.Drawing.Size(MinimumSize.Width, HEIGHT_STANDARD);
				}

				if (!value & show_caption)
				{
					pSystem.Top -= HEIGHT_REDUCEDOF;
					pValue.Top -= HEIGHT_REDUCEDOF;
					tNote.Top -= HEIGHT_REDUCEDOF;
					tCaption.Visible = false;
					// 40 equals HEIGHT_STANDARD minus HEIGHT_REDUCEDOF (61 - 21).
					MinimumSize = new System.Drawing.Size(MinimumSize.Width, 40);
				}

				show_caption = value;

				// Recomputes the height at once; the handler ignores its arguments, so nulls are
				// accepted.
				BasicMultiInputRow_Resize(null, null);
			}
		}

		/// <summary>
		/// Reading returns the typed value text, while writing sets the caption label.
		/// </summary>
		public override string Text
		{
			get { return tValue.Text; }
			set { tCaption.Text = value; }
		}

		public string Symbol
		{
			get { return tSystem.Text; }
		}

		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.ReadOnly(true)]
		public double[] Values
		{
			get
			{
				if (MeUnit == null)
				{
					return values.ToArray();
				}

				double[] output = new double[values.Count];

				for (int i = 0; i < values.Count; i++)
				{
					// Converts each stored display value back from convertTo to convertFrom and
					// takes Value, whereas Setup took FullValue when converting forward.
					output[i] = MeUnit.Convert(values[i], convertTo, convertFrom).Value;
				}

				return output;
			}
		}

		#endregion

		#region Private Events

		private void BasicMultiInputRow_Resize(object sender, EventArgs e)
		{
			if (tNote.Text.Length == 0)
			{
				Height = HEIGHT_STANDARD - (show_caption ? 0 : HEIGHT_REDUCEDOF);
				return;
			}

			// Estimates the note's line count as measured text width over label width, rounded.
			// For example, 900 px over 410 px gives 2.19, so 2 rows and a height of 67 + 30 = 97,
			// or 76 with the caption hidden. Text under half the label width rounds to 0 and is
			// counted as one row.
			SizeF textSize = CreateGraphics().MeasureString(tNote.Text, tNote.Font);
			int rows = (int)Math.Round(textSize.Width / tNote.Width);
			Height = 67 + (HEIGHT_NOTE_ROW_HEIGHT * (rows == 0 ? 1 : rows)) - (show_caption ? 0 : HEIGHT_REDUCEDOF);

		}
		#endregion

		#region Public methods

		public void ClearValues()
		{
			values.Clear();
			tValue.Text = string.Empty;
		}

		/// <summary>
		/// Sets the caption first so that ShowCaption can shift the layout, then the note, then the
		/// values. Validation is attached only here, so typing before Setup is not checked.
		/// </summary>
		public void Setup(string caption, string note, double[] values, double minimum_value, double maximum_value, string measure_system)
		{
			tCaption.Text = caption;

			ShowCaption = !string.IsNullOrEmpty(caption);

			// A null note becomes empty, and the label is shown only when the trimmed note has
			// text.
			tNote.Text = note == null ? string.Empty : note.Trim();
			tNote.Visible = tNote.Text.Length > 0;

			SetupValue(values, minimum_value, maximum_value, measure_system);

			tValue.Validating += tValue_Validating;
		}

		/// <summary>
		/// Clamping writes back into the caller's array. The limits are stored in the display unit
		/// so that tValue_Validating compares like with like.
		/// </summary>
		private void SetupValue(double[] values, double minimum_value, double maximum_value, string measure_system)
		{
			MeUnit = null;

			measure_system_table = measure_system;

			FieldInfo[] fields = typeof(MeasureSystem).GetFields();

			List<double> first_values = new List<double>();

			// Default format, kept when no unit matches; otherwise the unit's own format replaces
			// it.
			format = "#,##0.0";
			tValue.Text = string.Empty;

			if (values != null)
			{
				for (int i = 0; i < values.Length; i++)
				{
					// With limits 0 and 100, the input {-5, 50, 120, 50} becomes {0, 50, 100}; a
					// duplicate keeps its first position.
					if (values[i] < minimum_value)
					{
						values[i] = minimum_value;
					}

					if (values[i] > maximum_value)
					{
						values[i] = maximum_value;
					}

					if (!first_values.Contains(values[i]))
					{
						first_values.Add(values[i]);
					}
				}
			}

			// Cleared only after clamping, and refilled below either unchanged or converted.
			this.values.Clear();

			// The field of MeasureSystem whose name equals measure_system picks the unit. Its
			// value on AldenexSystem is the source unit and its value on the session's system is
			// the display unit. The field's type name chooses the unit enum. A type outside this
			// list throws.
			for (int i = 0; i < fields.Length; i++)
			{
				if (fields[i].Name == measure_system)
				{
					convertFrom = (int)fields[i].GetValue(zentaVio.Generic.AldenexSystem);
					convertTo = (int)fields[i].GetValue(measure_system_converter);

					switch (fields[i].FieldType.Name)
					{
						case "Efficiency":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.Efficiency)convertFrom, (Unit.Efficiency)convertTo);
							break;

						case "Revolution":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.Revolution)convertFrom, (Unit.Revolution)convertTo);
							break;

						case "Length":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.Length)convertFrom, (Unit.Length)convertTo);
							break;

						case "FlowRate":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.FlowRate)convertFrom, (Unit.FlowRate)convertTo);
							break;

						case "FlowMass":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.FlowMass)convertFrom, (Unit.FlowMass)convertTo);
							break;

						case "Power":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.Power)convertFrom, (Unit.Power)convertTo);
							break;

						case "Pressure":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.Pressure)convertFrom, (Unit.Pressure)convertTo);
							break;

						case "Temperature":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.Temperature)convertFrom, (Unit.Temperature)convertTo);
							break;

						case "TemperatureDiff":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.TemperatureDiff)convertFrom, (Unit.TemperatureDiff)convertTo);
							break;

						case "Volume":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.Volume)convertFrom, (Unit.Volume)convertTo);
							break;

						case "Weight":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.Weight)convertFrom, (Unit.Weight)convertTo);
							break;

						case "Fouling":
							MeUnit = zentaVio.Generic.ConvertTo(0, (Unit.Fouling)convertFrom, (Unit.Fouling)convertTo);
							break;

						default:
							throw new Exception("BasicInputRow: Undefined conversion!");
					}
					break;
				}
			}

			// No field matched: the measure name itself is shown as the symbol, and values and
			// limits are kept in the units given.
			if (MeUnit == null)
			{
				tSystem.Text = measure_system;

                if (values != null)
                { 
                  this.values.AddRange(first_values);
                }

				this.minimum_value = minimum_value;
				this.maximum_value = maximum_value;
			}
			else
			{
				tSystem.Text = MeUnit.UnitSymbol;
				format = MeUnit.UnitFormat;

                if (values != null)
                {
                    for (int i = 0; i < first_values.Count; i++)
                    {
                        // Each clamped value is converted from the source unit to the display
                        // unit.
                        this.values.Add(MeUnit.Convert(first_values[i], convertFrom, convertTo).FullValue);
                    }
                }

				this.minimum_value = MeUnit.Convert(minimum_value, convertFrom, convertTo).FullValue;
				this.maximum_value = MeUnit.Convert(maximum_value, convertFrom, convertTo).FullValue;
			}

			// Values are joined with single spaces, the same delimiter that tValue_Validating
			// splits on.
			if (this.values.Count > 0)
			{
				for (int i = 0; i < this.values.Count; i++)
				{
					tValue.Text += this.values[i].ToString(format) + " ";
				}

				tValue.Text = tValue.Text.Trim();
			}

			// The tooltip shows the allowed range in the display unit and format.
			toolTip1.SetToolTip(tValue, this.minimum_value.ToString(format) + " ~ " + this.maximum_value.ToString(format));
		}

		#endregion

		#region Private events

		private void tValue_KeyDown(object sender, KeyEventArgs e)
		{
			numPadComma = (e.KeyCode == Keys.Decimal);
		}

		private void tValue_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Raises this control's own KeyPress for keys typed into the inner text box.
			base.OnKeyPress(e);

			string ds = numberFormatInfo.NumberDecimalSeparator;
			string gs = numberFormatInfo.NumberGroupSeparator;
			string ns = numberFormatInfo.NegativeSign;

			string c = e.KeyChar.ToString();

			// A numpad decimal key is replaced by the culture's decimal separator, so it works
			// under any culture.
			if (numPadComma)
			{
				c = ds;
				e.KeyChar = char.Parse(ds);
			}

			// Allows digits, the culture's decimal and group separators, the negative sign,
			// backspace (char 8) and space, which separates values. Any other key is suppressed.
			// Malformed text still reaches Double.Parse during validation.
			if (!char.IsDigit(e.KeyChar) && !c.Equals(ds) && !c.Equals(gs) && !c.Equals(ns) && e.KeyChar != (char)8 && e.KeyChar != ' ')
			{
				e.Handled = true;
			}
		}

		private void tValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidatingErrors err = new ValidatingErrors();
			err.Error = Errors.None;

			TextBox tb = (TextBox)sender;

			try
			{
				double v;
				// Splits on single spaces; the empty tokens left by repeated spaces are skipped
				// below.
				string[] all_values = tb.Text.Trim().Split(' ');
				List<double> parsed = new List<double>();
				pen = Pens.Black;

				for (int i = 0; i < all_values.Length; i++)
				{
					if (all_values[i] != "")
					{
						// Parses with the current culture's format. A bad token throws and jumps
						// to the catch block before values is touched.
						v = Double.Parse(all_values[i], numberFormatInfo);

						// A repeated number is dropped, so only its first occurrence is
						// range-checked.
						if (!parsed.Contains(v))
						{
							if (v < minimum_value)
							{
								// Super users still get the red border, but no error code is set,
								// so HasError stays false for them.
								if (!zentaVio.MySession.Current.SuperUser)
								{
									err.Error = Errors.MinimumValue;
								}
								pen = Pens.Red;
							}

							if (v > maximum_value)
							{
								if (!zentaVio.MySession.Current.SuperUser)
								{
									err.Error = Errors.MaximumValue;
								}
								pen = Pens.Red;
							}

							parsed.Add(v);
						}
					}
				}

				values.Clear();
				values.AddRange(parsed);

				// Values are sorted only when all are in range; otherwise the typed order is kept.
				if (pen == Pens.Black)
				{
					values.Sort();
				}

				tb.Text = "";
				foreach (double value in values)
				{
					tb.Text += value.ToString(format) + " ";
				}

				tb.Text = tb.Text.Trim();
			}
			catch
			{
				// On a parse failure the previous values and text stay as they were, and Cancel
				// keeps the focus in the box. Error remains None, so HasError becomes false.
				pen = Pens.Red;
				e.Cancel = true;
			}
			finally
			{
				// Runs on success and on failure, so listeners and the border repaint always see
				// the latest pen.
				OnValidated(err);

				pSystem.Invalidate();
				pValue.Invalidate();
			}

			// Set after the event is raised, so handlers of ValueChanged still see the previous
			// HasError.
			HasError = err.Error != Errors.None;
		}

		protected virtual void OnValidated(ValidatingErrors e)
		{
			// The delegate is copied to a local so that the null check and the call use the same
			// instance.
			EventHandler<ValidatingErrors> handler = ValueChanged;

			if (handler != null)
			{
				handler(this, e);
			}
		}


		/// <summary>
		/// Shared by both panels: draws a one-pixel border inside the client area in the current
		/// pen and updates errBox on each repaint.
		/// </summary>
		private void panel_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.DrawRectangle(pen, 0, 0, ((Panel)sender).ClientSize.Width - 1, ((Panel)sender).ClientSize.Height - 1);
			errBox.Visible = pen == Pens.Red;
		}

		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The constructor then replaces the text box fonts and clears the
		/// placeholder note text set here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tNote = new System.Windows.Forms.Label();
			this.pSystem = new System.Windows.Forms.Panel();
			this.tSystem = new System.Windows.Forms.TextBox();
			this.pValue = new System.Windows.Forms.Panel();
			this.errBox = new System.Windows.Forms.PictureBox();
			this.tValue = new System.Windows.Forms.TextBox();
			this.tCaption = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.pSystem.SuspendLayout();
			this.pValue.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errBox)).BeginInit();
			this.SuspendLayout();
			// 
			// tNote
			// 
			this.tNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tNote.Location = new System.Drawing.Point(10, 62);
			this.tNote.Name = "tNote";
			this.tNote.Size = new System.Drawing.Size(410, 14);
			this.tNote.TabIndex = 18;
			this.tNote.Text = "labelp";
			// 
			// pSystem
			// 
			this.pSystem.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pSystem.Controls.Add(this.tSystem);
			this.pSystem.Location = new System.Drawing.Point(10, 26);
			this.pSystem.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.pSystem.Name = "pSystem";
			this.pSystem.Padding = new System.Windows.Forms.Padding(7);
			this.pSystem.Size = new System.Drawing.Size(96, 29);
			this.pSystem.TabIndex = 17;
			// 
			// tSystem
			// 
			this.tSystem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tSystem.BackColor = System.Drawing.Color.WhiteSmoke;
			this.tSystem.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tSystem.CausesValidation = false;
			this.tSystem.Cursor = System.Windows.Forms.Cursors.Default;
			this.tSystem.Enabled = false;
			this.tSystem.Location = new System.Drawing.Point(9, 7);
			this.tSystem.Margin = new System.Windows.Forms.Padding(0);
			this.tSystem.Name = "tSystem";
			this.tSystem.ReadOnly = true;
			this.tSystem.Size = new System.Drawing.Size(82, 13);
			this.tSystem.TabIndex = 5;
			this.tSystem.Text = "°C";
			this.tSystem.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// pValue
			// 
			this.pValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.pValue.BackColor = System.Drawing.Color.White;
			this.pValue.Controls.Add(this.errBox);
			this.pValue.Controls.Add(this.tValue);
			this.pValue.Location = new System.Drawing.Point(105, 26);
			this.pValue.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.pValue.Name = "pValue";
			this.pValue.Padding = new System.Windows.Forms.Padding(7);
			this.pValue.Size = new System.Drawing.Size(315, 29);
			this.pValue.TabIndex = 16;
			// 
			// errBox
			// 
			this.errBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.errBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.errBox.Image = Resources.not_validated;
			this.errBox.Location = new System.Drawing.Point(292, 7);
			this.errBox.Name = "errBox";
			this.errBox.Size = new System.Drawing.Size(14, 14);
			this.errBox.TabIndex = 11;
			this.errBox.TabStop = false;
			// 
			// tValue
			// 
			this.tValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tValue.Location = new System.Drawing.Point(5, 7);
			this.tValue.Margin = new System.Windows.Forms.Padding(0);
			this.tValue.Name = "tValue";
			this.tValue.Size = new System.Drawing.Size(275, 13);
			this.tValue.TabIndex = 5;
			this.tValue.Text = "35.0";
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
			this.tCaption.TabIndex = 15;
			this.tCaption.Text = "caption";
			// 
			// BasicMultiInputRow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.tNote);
			this.Controls.Add(this.pSystem);
			this.Controls.Add(this.pValue);
			this.Controls.Add(this.tCaption);
			this.Name = "BasicMultiInputRow";
			this.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.Size = new System.Drawing.Size(430, 82);
			this.pSystem.ResumeLayout(false);
			this.pSystem.PerformLayout();
			this.pValue.ResumeLayout(false);
			this.pValue.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
