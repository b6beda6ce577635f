/*
 * Shows a column of input rows for a unit's operating conditions and switches which rows are
 * visible for each operating mode. The Preset setter sets the title and every row's visibility in
 * one pass. The calculation-method combo then decides at run time whether the
 * water-inlet-temperature row or the water-flow row is shown. The part-load toggle reveals one of
 * two part-load grids, picked by IsAHRI at the moment it changes, and empties both grids when
 * switched off. HasError and ReCheck only look at input rows that are direct children of this
 * control and currently visible, so what they check depends on the active preset.
 */
using static Aldenex.ChillerSelector.glycolData;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class BasicAWbox : UserControl
    {
        /// <summary>
        /// Operating modes that Preset maps to a title and a set of visible rows; the numeric
        /// values are fixed explicitly.
        /// </summary>
        public enum Presets
        {
            Cooling = 0,
            Heating = 1,
            EvaporatorLess = 2,
            FreeCooling = 3,
            GlycolFree = 4,
            PartialRecovery = 5,
            TotalRecovery = 6
        }
        private Presets preset;
        /// <summary>
        /// Each assignment re-applies the whole layout for the new mode, so rows hidden by an
        /// earlier preset come back when a later one needs them.
        /// </summary>
        public Presets Preset
        {
            get { return preset; }
            set
            {
                // The title grows from its designer height of 25 to 43 whenever any preset is
                // applied.
                title.Height = 43;
                preset = value;
                if (value == Presets.Cooling)
                {
                    title.Text = Selection.Cooling;
                    AirTemperature.Visible = true;
                    AirTemperatureWB.Visible = false;
                    CondensingTemperature.Visible = false;
                    CalculationMethod.Visible = true;
                    // Index 0 shows the inlet-temperature row and index 1 the flow row; any other
                    // index, such as -1 or the third item added by AddFlowAsCooling, hides both.
                    WaterInTemperature.Visible = CalculationMethod.SelectedIndex == 0;
                    WaterFlow.Visible = CalculationMethod.SelectedIndex == 1;
                    WaterOutTemperature.Visible = true;
                    Glycol.Visible = true;
                    Fouling.Visible = true;
                    HeightASL.Visible = true;
                    LowAirTemperature.Visible = true;
                    // Only Cooling and Heating leave the part-load toggle visible; the other
                    // presets hide it, which also unchecks it.
                    HidePartload = false;
                }
                if (value == Presets.Heating)
                {
                    title.Text = Selection.Heating;
                    AirTemperature.Visible = true;
                    AirTemperatureWB.Visible = true;
                    CondensingTemperature.Visible = false;
                    CalculationMethod.Visible = true;
                    WaterInTemperature.Visible = CalculationMethod.SelectedIndex == 0;
                    WaterFlow.Visible = CalculationMethod.SelectedIndex == 1;
                    WaterOutTemperature.Visible = true;
                    Glycol.Visible = true;
                    Fouling.Visible = true;
                    HeightASL.Visible = false;
                    LowAirTemperature.Visible = false;
                    HidePartload = false;
                }
                if (value == Presets.EvaporatorLess)
                {
                    // EvaporatorLess reuses the Cooling title but swaps the water rows for the
                    // condensing-temperature row and hides the calculation-method combo.
                    title.Text = Selection.Cooling;
                    AirTemperature.Visible = true;
                    AirTemperatureWB.Visible = false;
                    CondensingTemperature.Visible = true;
                    CalculationMethod.Visible = false;
                    WaterInTemperature.Visible = false;
                    WaterFlow.Visible = false;
                    WaterOutTemperature.Visible = false;
                    Glycol.Visible = false;
                    Fouling.Visible = false;
                    HeightASL.Visible = false;
                    LowAirTemperature.Visible = false;
                    HidePartload = true;
                }
                if (value == Presets.FreeCooling)
                {
                    title.Text = Selection.FreeCooling;
                    AirTemperature.Visible = true;
                    AirTemperatureWB.Visible = false;
                    CondensingTemperature.Visible = false;
                    CalculationMethod.Visible = false;
                    WaterInTemperature.Visible = false;
                    WaterFlow.Visible = false;
                    WaterOutTemperature.Visible = false;
                    Glycol.Visible = false;
                    Fouling.Visible = false;
                    HeightASL.Visible = false;
                    LowAirTemperature.Visible = false;
                    HidePartload = true;
                }
                if (value == Presets.GlycolFree)
                {
                    title.Text = Selection.FreeCooling;
                    AirTemperature.Visible = true;
                    AirTemperatureWB.Visible = false;
                    CondensingTemperature.Visible = false;
                    CalculationMethod.Visible = false;
                    WaterInTemperature.Visible = false;
                    WaterFlow.Visible = false;
                    WaterOutTemperature.Visible = false;
                    Glycol.Visible = false;
                    // Only this branch assigns Glycol.Caption; other presets do not set it back,
                    // so the GlycolFree caption stays until it is assigned again elsewhere.
                    Glycol.Caption = Selection.Glycol_GF;
                    Fouling.Visible = false;
                    HeightASL.Visible = false;
                    LowAirTemperature.Visible = false;
                    HidePartload = true;
                }
                if (value == Presets.PartialRecovery)
                {
                    title.Text = Selection.Rec_Partial;
                    AirTemperature.Visible = false;
                    AirTemperatureWB.Visible = false;
                    CondensingTemperature.Visible = false;
                    CalculationMethod.Visible = true;
                    WaterInTemperature.Visible = CalculationMethod.SelectedIndex == 0;
                    WaterFlow.Visible = CalculationMethod.SelectedIndex == 1;
                    WaterOutTemperature.Visible = true;
                    Glycol.Visible = true;
                    Fouling.Visible = true;
                    HeightASL.Visible = false;
                    LowAirTemperature.Visible = false;
                    HidePartload = true;
                }
                if (value == Presets.TotalRecovery)
                {
                    title.Text = Selection.Rec_Total;
                    AirTemperature.Visible = false;
                    AirTemperatureWB.Visible = false;
                    CondensingTemperature.Visible = false;
                    CalculationMethod.Visible = true;
                    WaterInTemperature.Visible = CalculationMethod.SelectedIndex == 0;
                    WaterFlow.Visible = CalculationMethod.SelectedIndex == 1;
                    WaterOutTemperature.Visible = true;
                    Glycol.Visible = true;
                    Fouling.Visible = true;
                    HeightASL.Visible = false;
                    LowAirTemperature.Visible = false;
                    HidePartload = true;
                }
            }
        }

        /// <summary>
        /// Write-only switch for the output-capacity row; no preset touches this row.
        /// </summary>
        public bool ShowCapacityRow { set { OutCapacity.Visible = value; } }
        /// <summary>
        /// The getter reads the toggle's visibility. Setting it to true hides the toggle and also
        /// forces it unchecked, so a hidden toggle is never left checked.
        /// </summary>
        public bool HidePartload { get { return !this.PartloadToggle.Visible; }
            set
            {
                this.PartloadToggle.Visible = !value;
                if (value)
                {
                    this.PartloadToggle.Checked = false;
                }
            }
        }

        public BasicAWbox()
        {
            InitializeComponent();

            // The envelope button starts hidden, and nothing else here makes it visible.
            EnvelopeCheck.Visible = false;
            

            AirTemperature.Caption = Selection.tempAirbsExt;
            AirTemperatureWB.Caption = Selection.tempAirbuExt;
            CondensingTemperature.Caption = Selection.tempEvap;
            CalculationMethod.Caption = Selection.Use4Calc;
            WaterInTemperature.Caption = Selection.tempWaterIn;
            WaterFlow.Caption = Selection.WaterFlow;
            WaterOutTemperature.Caption = Selection.tempWaterOut;
            EnvelopeCheck.Setup(valnoLio.LocMain.Envelope_Title, valnoLio.LocMain.Envelope_Show);
            Glycol.Caption = Selection.Glycol;
            Fouling.Caption = Selection.FoulingFactor;
            HeightASL.Caption = Selection.HeightASL;
            LowAirTemperature.Caption = Selection.tempAirMinExt;
            OutCapacity.Caption = Selection.CapacityPower;

            // The first item joins the two temperature captions, for example "<inlet> + <outlet>",
            // and index 0 is selected so the inlet row starts visible.
            CalculationMethod.Setup(new string[] { string.Format("{0} + {1}", Selection.tempWaterIn, Selection.tempWaterOut), Selection.WaterFlow },
                            0);
            // Keeps the water-row visibility in step with the combo after construction; the Preset
            // setter applies the same index rule when a mode is chosen.
            CalculationMethod.ItemChanged += calculationMethod_ItemChanged;

            PartloadToggle.Caption = Selection.PartLoad_Title;
            PartloadToggle.ToggleChanged += partloadToggle_Toggle;
            PartloadToggle.Checked = false;
            // The wet-bulb row can be shown by the Heating preset, but it is disabled here.
            AirTemperatureWB.Enabled = false;
        }

        public bool HasError()
        {
            // Only direct BasicInputRow children count, so the combo, the toggle and the part-load
            // grids never report errors. A row hidden by the current preset is ignored even if it
            // holds an invalid value.
            return this.Controls.OfType<BasicInputRow>().Count(o => o.HasError && o.Visible) > 0;
        }

        public void ReCheck()
        {
            // Same scope as HasError: only visible input rows that are direct children are
            // re-validated.
            foreach (Control c in this.Controls)
            {
                if (c is BasicInputRow && c.Visible)
                {
                    ((BasicInputRow)c).ReCheck();
                }
            }
        }

        /// <summary>
        /// Rebuilds the combo with a third item while keeping the current selection. Choosing that
        /// item (index 2) hides both the inlet and flow rows.
        /// </summary>
        public void AddFlowAsCooling()
        {
            CalculationMethod.Setup(new string[] { string.Format("{0} + {1}", Selection.tempWaterIn, Selection.tempWaterOut), Selection.WaterFlow, Selection.AsCoolingFlow },
                            CalculationMethod.SelectedIndex);
        }

        /// <summary>
        /// Rebuilds the two-item list and passes the current SelectedIndex through unchanged.
        /// </summary>
        public void RemoveFlowAsCooling()
        {
            CalculationMethod.Setup(new string[] { string.Format("{0} + {1}", Selection.tempWaterIn, Selection.tempWaterOut), Selection.WaterFlow },
                            CalculationMethod.SelectedIndex);
        }

        #region Events Handling
        private void calculationMethod_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Mirrors the index rule in the Preset setter: index 0 shows the inlet row, index 1
            // the flow row, and any other index hides both.
            WaterInTemperature.Visible = e.NewIndex == 0;
            WaterFlow.Visible = e.NewIndex == 1;
        }

        /// <summary>
        /// Read only when the toggle changes, so set it before the user toggles. Changing it later
        /// does not swap the visible grid until the next toggle.
        /// </summary>
        public bool IsAHRI { get; set; }
        private void partloadToggle_Toggle(object sender, BasicToggleRow.ToggledItem e)
        {
            // At most one of the two part-load grids is visible, and in AHRI mode the standard
            // grid is always hidden.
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
            // Turning part-load off clears both grids whichever one was shown, so stale rows do
            // not reappear when it is switched back on.
            if (!e.Checked)
            {
                PartloadBox.ClearGrid();
                PartloadBox4AHRI.ClearGrid();
            }
        }
        #endregion
    }
}
