/*
 * Holds the inputs for one or two cycled parameters and turns them into value lists. Row 1 and row
 * 2 have the same set of input rows, and SetupRow1/SetupRow2 load their ranges, defaults and
 * units. UpdateVisibility chooses which inputs are shown and then restacks them through
 * UpdateOrder. Callers then read HasErrors and the RowN properties, and the RowNCycleValues
 * properties build a sorted array from the from/to/step range plus the fixed values. The
 * constructor starts with only row 1's cycle panel visible.
 */
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;

namespace Magellano.Tools {
    using Selection = valnoLio.Selection;
    public partial class CapacityCyclerMode : UserControl {

        /// <summary>
        /// True when any shown input reports an error; a hidden row's error is ignored, so hiding a
        /// row with bad input clears the result.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public bool HasErrors {
            get {
                bool value = false;

                if (this.row1_full.Visible)
                    value |= row1_full.HasError;

                // row1_from, row1_to and row1_step sit inside the row1_cycle panel, so the panel's
                // visibility decides whether all three are checked.
                if (this.row1_cycle.Visible) {
                    value |= row1_from.HasError;
                    value |= row1_to.HasError;
                    value |= row1_step.HasError;
                }

                if (this.row1_fixedvalues.Visible)
                    value |= row1_fixedvalues.HasError;

                if (this.row1_secondValue.Visible)
                    value |= row1_secondValue.HasError;

                if (this.row1_minGlycol.Visible)
                    value |= row1_minGlycol.HasError;

                if (this.row2_full.Visible)
                    value |= row2_full.HasError;

                if (this.row2_cycle.Visible) {
                    value |= row2_from.HasError;
                    value |= row2_to.HasError;
                    value |= row2_step.HasError;
                }

                if (this.row2_fixedvalues.Visible)
                    value |= row2_fixedvalues.HasError;

                if (this.row2_secondValue.Visible)
                    value |= row2_secondValue.HasError;

                if (this.row2_minGlycol.Visible)
                    value |= row2_minGlycol.HasError;

                return value;
            }
        }

        public string Title {
            get { return title.Text; }
            set { title.Text = value; }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public eCalcWhere OperationMode { get; set; }

        [Browsable(false)]
        [ReadOnly(true)]
        public eCalcWhere LinkModeTo { get; set; }


        [Browsable(false)]
        [ReadOnly(true)]
        public double Row1Full { get { return row1_full.InputValue.Value; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public double Row1From { get { return row1_from.InputValue.Value; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public double Row1To { get { return row1_to.InputValue.Value; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public double Row1Step { get { return row1_step.InputValue.Value; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public double[] Row1Fixed { get { return row1_fixedvalues.Values; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public double Row1SecondValue { get { return row1_secondValue.InputValue.Value; } }

        /// <summary>
        /// The input's value is cast to int, which truncates toward zero, so 12.7 gives 12.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public int Row1MinGlycol { get { return (int)row1_minGlycol.InputValue.Value; } }

        /// <summary>
        /// Builds the cycle points from the smaller of from/to up to the larger in step increments,
        /// adds the larger end if the stepping missed it, merges in the fixed values and sorts the
        /// result. For example, from 10, to 25 and step 4 give 10, 14, 18, 22; then 25 is added.
        /// Fixed values 12 and 14 add only 12, and sorting gives 10, 12, 14, 18, 22, 25.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public double[] Row1CycleValues {
            get {
                List<double> list = new List<double>();

                // The ascending branch starts at from; the else branch swaps the ends, so from 25
                // to 10 gives the same points as from 10 to 25.
                if (row1_from.InputValue.Value < row1_to.InputValue.Value) {
                    for (double cp = row1_from.InputValue.Value; cp <= row1_to.InputValue.Value; cp += row1_step.InputValue.Value) {
                        list.Add(cp);
                    }
                    // The end value is added only when no step landed exactly on it, so an exact
                    // hit such as 10 to 22 by 4 does not duplicate 22.
                    if(list.Last() != row1_to.InputValue.Value) { list.Add(row1_to.InputValue.Value); }
                } else {
                    for (double cp = row1_to.InputValue.Value; cp <= row1_from.InputValue.Value; cp += row1_step.InputValue.Value) {
                        list.Add(cp);
                    }
                    if (list.Last() != row1_from.InputValue.Value) { list.Add(row1_from.InputValue.Value); }
                }

                // Values already present from the stepped range are skipped, so a fixed value
                // never creates a duplicate. Because of the sort, fixed values outside the range
                // still end up in order.
                for (int i = 0; i < row1_fixedvalues.Values.Length; i++) {
                    if (!list.Contains(row1_fixedvalues.Values[i]))
                        list.Add(row1_fixedvalues.Values[i]);
                }

                list.Sort();
                return list.ToArray();
            }
        }



        [Browsable(false)]
        [ReadOnly(true)]
        public double Row2Full { get { return row2_full.InputValue.Value; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public double Row2From { get { return row2_from.InputValue.Value; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public double Row2To { get { return row2_to.InputValue.Value; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public double Row2Step { get { return row2_step.InputValue.Value; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public double[] Row2Fixed { get { return row2_fixedvalues.Values; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public double Row2SecondValue { get { return row2_secondValue.InputValue.Value; } }

        [Browsable(false)]
        [ReadOnly(true)]
        public int Row2MinGlycol { get { return (int)row2_minGlycol.InputValue.Value; } }

        /// <summary>
        /// Same construction as Row1CycleValues, using row 2's from, to, step and fixed-value
        /// inputs.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public double[] Row2CycleValues {
            get {
                List<double> list = new List<double>();

                if (row2_from.InputValue.Value < row2_to.InputValue.Value) {
                    for (double cp = row2_from.InputValue.Value; cp <= row2_to.InputValue.Value; cp += row2_step.InputValue.Value) {
                        list.Add(cp);
                    }
                    if (list.Last() != row2_to.InputValue.Value) { list.Add(row2_to.InputValue.Value); }
                } else {
                    for (double cp = row2_to.InputValue.Value; cp <= row2_from.InputValue.Value; cp += row2_step.InputValue.Value) {
                        list.Add(cp);
                    }
                    if (list.Last() != row2_from.InputValue.Value) { list.Add(row2_from.InputValue.Value); }
                }

                for (int i = 0; i < row2_fixedvalues.Values.Length; i++) {
                    if (!list.Contains(row2_fixedvalues.Values[i]))
                        list.Add(row2_fixedvalues.Values[i]);
                }

                list.Sort();
                return list.ToArray();
            }
        }


        /// <summary>
        /// Both notes start empty, and all row 2 inputs start hidden until UpdateVisibility is
        /// called.
        /// </summary>
        public CapacityCyclerMode() {
            InitializeComponent();

            this.OperationMode = eCalcWhere.Unknown;
            this.LinkModeTo = eCalcWhere.Unknown;

            row1_note.Text = string.Empty;
            row2_note.Text = string.Empty;

            row1_full.Visible = false;
            row1_cycle.Visible = true;
            row1_fixedvalues.Visible = false;
            row1_secondValue.Visible = false;
            row1_minGlycol.Visible = false;

            row2_full.Visible = false;
            row2_cycle.Visible = false;
            row2_fixedvalues.Visible = false;
            row2_secondValue.Visible = false;
            row2_minGlycol.Visible = false;

            row1_minGlycol.Text = Selection.Glycol_minValue;
            row2_minGlycol.Text = Selection.Glycol_minValue;
        }//--------------------------------------------------------------------

        /// <summary>
        /// Configures every row 1 input from one range. The full input gets full_value as its
        /// default, from defaults to minimum_value and to defaults to maximum_value. The
        /// fixed-values input shares the same bounds, and the glycol input is limited to 0 through
        /// 55.
        /// </summary>
        public void SetupRow1(string caption, string note, string fixed_caption, string fixed_note, double minimum_value, double maximum_value, double full_value, double[] fixed_values,
                double step_value, double step_minimum_value, double step_maximum_value, string measure_system) {
            row1_caption.Text = caption;
            row1_full.Setup(caption, full_value, minimum_value, maximum_value, measure_system);
            row1_from.Setup(minimum_value, minimum_value, maximum_value, measure_system);
            row1_to.Setup(maximum_value, minimum_value, maximum_value, measure_system);
            // When the measure system name contains Temperature, the step is set up with that name
            // plus Diff, so it uses a different unit key from the range values it steps through.
            row1_step.Setup(step_value, step_minimum_value, step_maximum_value, measure_system + ((measure_system.Contains("Temperature")) ? "Diff" : ""));
            // A null note becomes empty text; any other note is trimmed.
            row1_note.Text = (note == null)? string.Empty:note.Trim();
            row1_fixedvalues.Setup(fixed_caption, fixed_note, fixed_values, minimum_value, maximum_value, measure_system);
            // The unit is taken from Common.Usymb at the Percentage index instead of from
            // measure_system.
            row1_minGlycol.Setup(0, 0, 55, Common.Usymb[(int)Common.ForceUnits.Percentage]);
        }//----------------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// Mirrors SetupRow1 for the row 2 inputs, with the same defaults, bounds and step-unit
        /// rule.
        /// </summary>
        public void SetupRow2(string caption, string note, string fixed_caption, string fixed_note, double minimum_value, double maximum_value, double full_value, double[] fixed_values,
               double step_value, double step_minimum_value, double step_maximum_value, string measure_system) {
            row2_caption.Text = caption;
            row2_full.Setup(caption, full_value, minimum_value, maximum_value, measure_system);
            row2_from.Setup(minimum_value, minimum_value, maximum_value, measure_system);
            row2_to.Setup(maximum_value, minimum_value, maximum_value, measure_system);
            row2_step.Setup(step_value, step_minimum_value, step_maximum_value, measure_system + ((measure_system.Contains("Temperature")) ? "Diff" : ""));
            row2_note.Text = (note == null) ? string.Empty : note.Trim();
            row2_fixedvalues.Setup(fixed_caption, fixed_note, fixed_values, minimum_value, maximum_value, measure_system);
            row2_minGlycol.Setup(0, 0, 55, Common.Usymb[(int)Common.ForceUnits.Percentage]);
        }//----------------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// The second value is configured separately from SetupRow1, with its own caption, bounds
        /// and unit.
        /// </summary>
        public void SetupRow1SecondValue(string caption, double value, double minimum_value, double maximum_value, string measure_system) {
            row1_secondValue.Setup(caption, value, minimum_value, maximum_value, measure_system);
        }//----------------------------------------------------------------------

        public void SetupRow2SecondValue(string caption, double value, double minimum_value, double maximum_value, string measure_system) {
            row2_secondValue.Setup(caption, value, minimum_value, maximum_value, measure_system);
        }//----------------------------------------------------------------------

        public void SetupRow1GlycolCaption(string caption) {
            row1_minGlycol.Text = caption;
        }//---------------------------------------------------------------------

        public void SetupRow2GlycolCaption(string caption) {
            row2_minGlycol.Text = caption;
        }//---------------------------------------------------------------------

        /// <summary>
        /// A null argument leaves that input's visibility as it was, so callers can change only
        /// some inputs. The order of the inputs is restored at the end.
        /// </summary>
        public void UpdateVisibility(bool? R1_full, bool? R1_cycle, bool? R1_fixedvalues, bool? R1_second, bool? R1_minglycol,
                        bool? R2_full, bool? R2_cycle, bool? R2_fixedvalues, bool? R2_second, bool? R2_minglycol) {

            if (R1_full != null) this.row1_full.Visible = (bool)R1_full;
            if (R1_cycle != null) this.row1_cycle.Visible = (bool)R1_cycle;

            // Fixed values follow the argument only when the current user passes IsFunzionario.
            // Otherwise the input is hidden and ClearValues is called on it, whatever the
            // argument.
            if (MySession.Current.User.IsFunzionario()) {
                if (R1_fixedvalues != null) this.row1_fixedvalues.Visible = (bool)R1_fixedvalues;
            } else {
                this.row1_fixedvalues.Visible = false;
                row1_fixedvalues.ClearValues();
            }

            if (R1_second != null) this.row1_secondValue.Visible = (bool)R1_second;
            if (R1_minglycol != null) this.row1_minGlycol.Visible  = (bool)R1_minglycol;

            if (R2_full != null) this.row2_full.Visible = (bool)R2_full;
            if (R2_cycle != null) this.row2_cycle.Visible = (bool)R2_cycle;

            if (MySession.Current.User.IsFunzionario()) {
                if (R2_fixedvalues != null) this.row2_fixedvalues.Visible = (bool)R2_fixedvalues;
            } else {
                this.row2_fixedvalues.Visible = false;
                row2_fixedvalues.ClearValues();
            }

            if (R2_second != null) this.row2_secondValue.Visible = (bool)R2_second;
            if (R2_minglycol != null) this.row2_minGlycol.Visible = (bool)R2_minglycol;

            // Inputs hidden and later shown again would otherwise keep the z-order they had, so
            // the stacking is rebuilt after every visibility change.
            UpdateOrder();
        }//------------------------------------------------------------------

        /// <summary>
        /// Every input is docked to the top, and WinForms docks controls from the back of the
        /// z-order to the front. Each BringToFront moves a control to the front, so the last one
        /// called ends up lowest on screen. Calling them from title down to row2_minGlycol gives
        /// that top-to-bottom layout.
        /// </summary>
        private void UpdateOrder() {
            title.BringToFront();

            row1_full.BringToFront();
            row1_cycle.BringToFront();
            row1_fixedvalues.BringToFront();
            row1_secondValue.BringToFront();
            row1_minGlycol.BringToFront();

            row2_full.BringToFront();
            row2_cycle.BringToFront();
            row2_fixedvalues.BringToFront();
            row2_secondValue.BringToFront();
            row2_minGlycol.BringToFront();
        }//------------------------------------------------------------------

    }
}
