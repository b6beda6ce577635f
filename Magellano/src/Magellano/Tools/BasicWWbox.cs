/*
 * Lays out and drives a panel of inputs for two water circuits, outer and inner, plus a title, a
 * capacity row, an envelope button and two part-load grids. Assigning Preset decides which rows
 * and labels are visible and which texts the title and labels show. On each side the
 * calculation-method combo switches between the inlet-temperature row and the flow row, both when
 * a preset is applied and whenever the selection changes. The part-load toggle shows one of the
 * two grids, chosen by IsAHRI, and clears both when unchecked. HasError and ReCheck look only at
 * visible BasicInputRow controls placed directly in this panel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using static zentaVio.Generic;

namespace Magellano.Tools
{
    public partial class BasicWWbox : UserControl
    {
        public System.Windows.Forms.Label title;
        public BasicInputRow OuterEvaporatingTemperature;
        public BasicInputRow OuterWaterOutTemperature;
        public BasicInputRow OuterGlycol;
        public BasicInputRow OuterWaterFlow;
        public BasicComboRow OuterCalculationMethod;
        public BasicInputRow InnerWaterOutTemperature;
        public BasicInputRow InnerGlycol;
        public BasicInputRow InnerWaterFlow;
        public BasicComboRow InnerCalculationMethod;
        public BasicToggleRow PartloadToggle;
        public BasicInputRow OutCapacity;
        public BasicInputRow OuterWaterInTemperature;
        public BasicInputRow InnerWaterInTemperature;
        public BasicInputRow OuterFouling;
        public BasicInputRow InnerFouling;
        public BasicWWPartloadBox PartloadBox;
        public System.Windows.Forms.Label OuterLabel;
        public System.Windows.Forms.Label InnerLabel;
        public BasicButton EnvelopeCheck;
        public BasicWWPartloadBox4AHRI PartloadBox4AHRI;
        /// <summary>
        /// Backing field for Preset; it starts as Cooling, the first member, but the Cooling layout
        /// is only applied once the Preset setter actually runs.
        /// </summary>
        private Presets preset;

        /// <summary>
        /// Each member has its own block in the Preset setter; a value outside these members
        /// matches no block.
        /// </summary>
        public enum Presets
        {
            Cooling,
            Heating,
            CondenserLess,
            WaterStation,
            PartialRecovery,
            TotalRecovery
        };

        /// <summary>
        /// The blocks are separate if statements, but since value equals at most one member only
        /// one runs. Every block sets the visibility of all outer and inner rows, so the result
        /// does not depend on the previous preset, except for label texts a block does not assign.
        /// </summary>
        public Presets Preset
        {
            get { return preset; }
            set
            {
                // The title height is forced to 43 on every assignment, replacing the 25 set in
                // the designer.
                title.Height = 43;

                preset = value;

                // Both section labels are shown first; only the two recovery presets hide them
                // again below.
                OuterLabel.Visible = true;
                InnerLabel.Visible = true;

                if (value == Presets.Cooling)
                {
                    title.Text = valnoLio.Selection.Cooling;
                    OuterLabel.Text = valnoLio.Selection.WaterCircuit_sourceSide;

                    OuterEvaporatingTemperature.Visible = false;
                    OuterWaterOutTemperature.Visible = true;
                    OuterCalculationMethod.Visible = true;
                    // Index 0 shows the inlet-temperature row and index 1 the flow row; any other
                    // index hides both. For example, with index 2 from AddFlowAsCooling, or -1
                    // with nothing selected, neither row is visible.
                    OuterWaterInTemperature.Visible = this.OuterCalculationMethod.SelectedIndex == 0;
                    OuterWaterFlow.Visible = this.OuterCalculationMethod.SelectedIndex == 1;
                    OuterGlycol.Visible = true;
                    OuterFouling.Visible = true;

                    InnerWaterOutTemperature.Visible = true;
                    InnerCalculationMethod.Visible = true;
                    InnerWaterInTemperature.Visible = this.InnerCalculationMethod.SelectedIndex == 0;
                    InnerWaterFlow.Visible = this.InnerCalculationMethod.SelectedIndex == 1;     
                    InnerGlycol.Visible = true;
                    InnerFouling.Visible = true;

                    // Cooling and Heating are the only presets that show the part-load toggle; all
                    // the others hide it, which also unchecks it.
                    this.HidePartload = false;
                }

                if (value == Presets.Heating)
                {
                    title.Text = valnoLio.Selection.Heating;
                    OuterLabel.Text = valnoLio.Selection.WaterCircuit_sourceSide;

                    OuterEvaporatingTemperature.Visible = false;
                    OuterWaterOutTemperature.Visible = true;
                    OuterCalculationMethod.Visible = true;
                    OuterWaterInTemperature.Visible = this.OuterCalculationMethod.SelectedIndex == 0;
                    OuterWaterFlow.Visible = this.OuterCalculationMethod.SelectedIndex == 1;
                    OuterGlycol.Visible = true;
                    OuterFouling.Visible = true;

                    InnerLabel.Text = valnoLio.Selection.WaterCircuit_systemSide;

                    InnerWaterOutTemperature.Visible = true;
                    InnerCalculationMethod.Visible = true;
                    InnerWaterInTemperature.Visible = this.InnerCalculationMethod.SelectedIndex == 0;
                    InnerWaterFlow.Visible = this.InnerCalculationMethod.SelectedIndex == 1;
                    InnerGlycol.Visible = true;
                    InnerFouling.Visible = true;

                    this.HidePartload = false;
                }

                if (value == Presets.CondenserLess)
                {
                    this.title.Text = valnoLio.Selection.Cooling;
                    this.OuterLabel.Text = valnoLio.Selection.WaterCircuit_gasSide;

                    // Only the evaporating-temperature row remains on the outer side, so the outer
                    // combo selection is ignored here.
                    OuterEvaporatingTemperature.Visible = true;
                    OuterWaterOutTemperature.Visible = false;
                    OuterCalculationMethod.Visible = false;
                    OuterWaterInTemperature.Visible = false;
                    OuterWaterFlow.Visible = false;
                    OuterGlycol.Visible = false;
                    OuterFouling.Visible = false;

                    InnerWaterOutTemperature.Visible = true;
                    InnerCalculationMethod.Visible = true;
                    InnerWaterInTemperature.Visible = this.InnerCalculationMethod.SelectedIndex == 0;
                    InnerWaterFlow.Visible = this.InnerCalculationMethod.SelectedIndex == 1;
                    InnerGlycol.Visible = true;
                    InnerFouling.Visible = true;

                    this.HidePartload = true;
                }

                if (value == Presets.WaterStation)
                {
                    // Inlet and outlet temperature are both fixed visible on the outer side, and
                    // only the inlet temperature on the inner side; the combos are hidden, so
                    // their selection has no effect on this layout.
                    title.Text = valnoLio.Selection.WST_title;
                    this.OuterLabel.Text = valnoLio.Selection.WST_dryConditions;

                    OuterEvaporatingTemperature.Visible = false;
                    OuterWaterOutTemperature.Visible = true;
                    OuterCalculationMethod.Visible = false;
                    OuterWaterInTemperature.Visible = true;
                    OuterWaterFlow.Visible = false;
                    OuterGlycol.Visible = false;
                    OuterFouling.Visible = false;

                    InnerWaterOutTemperature.Visible = false;
                    InnerCalculationMethod.Visible = false;
                    InnerWaterInTemperature.Visible = true;
                    InnerWaterFlow.Visible = false;
                    InnerGlycol.Visible = false;
                    InnerFouling.Visible = false;


                    this.HidePartload = true;
                }

                if (value == Presets.PartialRecovery)
                {
                    title.Text = valnoLio.Selection.Rec_Partial;

                    // The labels are hidden but their texts are still assigned. Cooling and
                    // CondenserLess never set InnerLabel.Text, so they show whatever text was
                    // assigned last, here or in the constructor.
                    OuterLabel.Visible = false;
                    InnerLabel.Visible = false;

                    OuterLabel.Text = valnoLio.Selection.WaterCircuit_sourceSide;

                    OuterEvaporatingTemperature.Visible = false;
                    OuterWaterOutTemperature.Visible = false;
                    OuterCalculationMethod.Visible = false;
                    OuterWaterInTemperature.Visible = false;
                    OuterWaterFlow.Visible = false;
                    OuterGlycol.Visible = false;
                    OuterFouling.Visible = false;

                    InnerLabel.Text = valnoLio.Selection.WaterCircuit_systemSide;

                    InnerWaterOutTemperature.Visible = true;
                    InnerCalculationMethod.Visible = true;
                    InnerWaterInTemperature.Visible = this.InnerCalculationMethod.SelectedIndex == 0;
                    InnerWaterFlow.Visible = this.InnerCalculationMethod.SelectedIndex == 1;
                    InnerGlycol.Visible = true;
                    InnerFouling.Visible = true;

                    this.HidePartload = true;
                }

                if (value == Presets.TotalRecovery)
                {
                    title.Text = valnoLio.Selection.Rec_Total;

                    OuterLabel.Visible = false;
                    InnerLabel.Visible = false;

                    OuterLabel.Text = valnoLio.Selection.WaterCircuit_sourceSide;

                    OuterEvaporatingTemperature.Visible = false;
                    OuterWaterOutTemperature.Visible = false;
                    OuterCalculationMethod.Visible = false;
                    OuterWaterInTemperature.Visible = false;
                    OuterWaterFlow.Visible = false;
                    OuterGlycol.Visible = false;
                    OuterFouling.Visible = false;

                    InnerLabel.Text = valnoLio.Selection.WaterCircuit_systemSide;

                    InnerWaterOutTemperature.Visible = true;
                    InnerCalculationMethod.Visible = true;
                    InnerWaterInTemperature.Visible = this.InnerCalculationMethod.SelectedIndex == 0;
                    InnerWaterFlow.Visible = this.InnerCalculationMethod.SelectedIndex == 1;
                    InnerGlycol.Visible = true;
                    InnerFouling.Visible = true;

                    this.HidePartload = true;
                }
            }
        }

        /// <summary>
        /// Write-only; nothing in this class reads the capacity row's visibility back.
        /// </summary>
        public bool ShowCapacityRow
        {
            set
            {
                OutCapacity.Visible = value;
            }
        }
        /// <summary>
        /// Kept in no field of its own: it is derived from the toggle's Visible. In Windows Forms
        /// Visible reads false while any parent is hidden, so this also reads true whenever the
        /// whole panel is hidden.
        /// </summary>
        public bool HidePartload
        {
            get
            {
                return !PartloadToggle.Visible;
            }

            set
            {
                PartloadToggle.Visible = !value;

                if (value)
                {
                    // Hiding the toggle also unchecks it, so it never stays checked while the user
                    // cannot see or change it.
                    PartloadToggle.Checked = false;
                }
            }
        }
        /// <summary>
        /// Only direct children of type BasicInputRow count, and only visible ones, so errors on
        /// rows hidden by the preset or the combo are ignored. Because Visible reads false under a
        /// hidden parent, a hidden panel reports no error. The combo, toggle and part-load grids
        /// are not inspected.
        /// </summary>
        public bool HasError()
        {
            return this.Controls.OfType<BasicInputRow>().Where(o => { return o.HasError && o.Visible; }).Count() > 0;
        }

        /// <summary>
        /// Read only when the toggle changes; switching it while the toggle is checked leaves the
        /// current grid visible until the next toggle.
        /// </summary>
        public bool IsAHRI { get; set; }

        /// <summary>
        /// Captions and label texts are set after InitializeComponent, replacing the designer's
        /// placeholder texts. No preset is applied here, so row visibility stays as in the designer
        /// until Preset is assigned.
        /// </summary>
        public BasicWWbox()
        {
            InitializeComponent();
            EnvelopeCheck.Visible = false;

            this.OuterLabel.Text = valnoLio.Selection.WaterCircuit_sourceSide;

            this.OuterEvaporatingTemperature.Caption = valnoLio.Selection.tempCondens;
            this.OuterWaterOutTemperature.Caption = valnoLio.Selection.tempWaterOut;
            this.OuterWaterInTemperature.Caption = valnoLio.Selection.tempWaterIn;
            this.OuterCalculationMethod.Caption = valnoLio.Selection.Use4Calc;
            this.OuterWaterFlow.Caption = valnoLio.Selection.WaterFlow;
            this.OuterGlycol.Caption = valnoLio.Selection.Glycol;
            this.OuterFouling.Caption = valnoLio.Selection.FoulingFactor;

            this.InnerLabel.Text = valnoLio.Selection.WaterCircuit_systemSide;

            this.InnerWaterOutTemperature.Caption = valnoLio.Selection.tempWaterOut;
            this.InnerWaterInTemperature.Caption = valnoLio.Selection.tempWaterIn;
            this.InnerCalculationMethod.Caption = valnoLio.Selection.Use4Calc;
            this.InnerWaterFlow.Caption = valnoLio.Selection.WaterFlow;
            this.InnerGlycol.Caption = valnoLio.Selection.Glycol;
            this.InnerFouling.Caption = valnoLio.Selection.FoulingFactor;

            this.EnvelopeCheck.Setup(valnoLio.LocMain.Envelope_Title, valnoLio.LocMain.Envelope_Show);

            this.OutCapacity.Caption = valnoLio.Selection.CapacityPower;

            // The handler is attached before Setup, so any selection change Setup itself reports
            // also updates the inlet and flow rows. Both combos start with two options and index
            // 0.
            this.OuterCalculationMethod.ItemChanged += OuterCalculationMethod_ItemChanged;
            this.OuterCalculationMethod.Setup(new string[] { $"{valnoLio.Selection.tempWaterIn} + {valnoLio.Selection.tempWaterOut}", valnoLio.Selection.WaterFlow }, 0);

            this.InnerCalculationMethod.ItemChanged += InnerCalculationMethod_ItemChanged;
            this.InnerCalculationMethod.Setup(new string[] { $"{valnoLio.Selection.tempWaterIn} + {valnoLio.Selection.tempWaterOut}", valnoLio.Selection.WaterFlow }, 0);

            this.PartloadToggle.Caption = valnoLio.Selection.PartLoad_Title;
            this.PartloadToggle.ToggleChanged += PartloadToggle_Toggle;
            // The toggle starts unchecked, so the part-load grids are not shown by any toggle
            // change here.
            this.PartloadToggle.Checked = false;

        }
        /// <summary>
        /// Like HasError, only visible BasicInputRow controls that are direct children are
        /// rechecked.
        /// </summary>
        public void ReCheck()
        {
            foreach (Control c in this.Controls)
                if (c is BasicInputRow && c.Visible)
                    ((BasicInputRow)c).ReCheck();
        }

        /// <summary>
        /// Adds a third option at index 2 to both combos while passing back the current selection.
        /// Choosing it hides both the inlet and the flow row, because the handlers only match 0 and
        /// 1.
        /// </summary>
        public void AddFlowAsCooling()
        {
            this.OuterCalculationMethod.Setup(new string[] { $"{valnoLio.Selection.tempWaterIn} + {valnoLio.Selection.tempWaterOut}", valnoLio.Selection.WaterFlow, valnoLio.Selection.AsCoolingFlow}, this.OuterCalculationMethod.SelectedIndex);

            this.InnerCalculationMethod.Setup(new string[] { $"{valnoLio.Selection.tempWaterIn} + {valnoLio.Selection.tempWaterOut}", valnoLio.Selection.WaterFlow, valnoLio.Selection.AsCoolingFlow}, this.InnerCalculationMethod.SelectedIndex);
        }

        /// <summary>
        /// Restores the two-option list on both combos, passing the current index back to Setup.
        /// </summary>
        public void RemoveFlowAsCooling()
        {
            this.OuterCalculationMethod.Setup(new string[] { $"{valnoLio.Selection.tempWaterIn} + {valnoLio.Selection.tempWaterOut}", valnoLio.Selection.WaterFlow }, this.OuterCalculationMethod.SelectedIndex);

            this.InnerCalculationMethod.Setup(new string[] { $"{valnoLio.Selection.tempWaterIn} + {valnoLio.Selection.tempWaterOut}", valnoLio.Selection.WaterFlow }, this.InnerCalculationMethod.SelectedIndex);
        }

        /// <summary>
        /// Same mapping as in the Preset setter: 0 shows the inlet-temperature row, 1 the flow row,
        /// anything else neither.
        /// </summary>
        private void OuterCalculationMethod_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            this.OuterWaterInTemperature.Visible = e.NewIndex == 0;
            this.OuterWaterFlow.Visible = e.NewIndex == 1;
        }

        /// <summary>
        /// Mirrors the outer handler for the inner circuit; it changes visibility only and leaves
        /// the rows' values as they are.
        /// </summary>
        private void InnerCalculationMethod_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            this.InnerWaterInTemperature.Visible = e.NewIndex == 0;
            this.InnerWaterFlow.Visible = e.NewIndex == 1;
        }

        /// <summary>
        /// At most one grid is visible: the AHRI grid when IsAHRI is set, otherwise the standard
        /// one. Unchecking hides it and clears both grids whatever IsAHRI is, so data entered in
        /// either grid is lost.
        /// </summary>
        private void PartloadToggle_Toggle(object sender, BasicToggleRow.ToggledItem e)
        {
            if (IsAHRI)
            {
                PartloadBox.Visible = false;
                PartloadBox4AHRI.Visible = e.Checked;
            }
            else
            {
                PartloadBox.Visible = e.Checked;
                PartloadBox4AHRI.Visible = false;
            }

            if (!e.Checked)
            {
                PartloadBox.ClearGrid();
                PartloadBox4AHRI.ClearGrid();
            }
        }
    }
}
