/*
 * Builds a panel of captioned input rows, stacked top to bottom, for one operating mode and
 * decides which rows are visible. The constructor fills captions from valnoLio.Selection and binds
 * two choice rows, each of which picks which of two alternative input rows is shown. Setting
 * Preset switches among a cooling layout, a heating layout and a reduced heating layout, and
 * records the heating flag that ShowCapacityRow later reads, so Preset should be set before
 * ShowCapacityRow. HasError checks only the input rows currently shown.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public partial class BasicFCbox : UserControl
    {
        /// <summary>
        /// Set only by the Preset setter, so it stays false until a preset is applied and
        /// ShowCapacityRow behaves as in cooling until then.
        /// </summary>
        private bool heatingMode;

        public BasicFCbox()
        {
            InitializeComponent();

            this.AirTemperature.Caption = valnoLio.Selection.tempAirbsIn;
            this.AirCalculationMethod.Caption = valnoLio.Selection.Use4Calc;
            this.WetAirTemperature.Caption = valnoLio.Selection.tempAirbuIn;
            this.RelativeHumidity.Caption = valnoLio.Selection.relHumidityIn;
            this.WaterInTemperature.Caption = valnoLio.Selection.tempWaterIn;
            this.WaterCalculationMethod.Caption = valnoLio.Selection.Use4Calc;
            this.WaterOutTemperature.Caption = valnoLio.Selection.tempWaterOut;
            this.WaterFlow.Caption = valnoLio.Selection.WaterFlow_noGLycol;
            this.Glycol.Caption = valnoLio.Selection.Glycol;
            this.OutTotalCapacity.Caption = valnoLio.Selection.ReqPower;
            this.OutSensibleCapacity.Caption = valnoLio.Selection.ReqSensPower;

            // The handler is attached before Setup, so any ItemChanged raised while Setup selects
            // index 0 already updates row visibility.
            this.AirCalculationMethod.ItemChanged += AirCalculationMethod_ItemChanged;
            // Item order matters: index 0 is the relative humidity choice and index 1 the choice
            // captioned like WetAirTemperature, matching the tests in
            // AirCalculationMethod_ItemChanged.
            this.AirCalculationMethod.Setup(new[] { valnoLio.Selection.relHumidityIn, valnoLio.Selection.tempAirbuIn }, 0);

            this.WaterCalculationMethod.ItemChanged += WaterCalculationMethod_ItemChanged;
            // Index 0 selects WaterOutTemperature and index 1 selects WaterFlow, as tested in
            // WaterCalculationMethod_ItemChanged; the item text differs from the WaterFlow row's
            // own caption.
            this.WaterCalculationMethod.Setup(new[] { valnoLio.Selection.tempWaterOut, valnoLio.Selection.WaterFlow }, 0);
        }

        /// <summary>
        /// Shows exactly one of the two air rows: NewIndex 0 shows RelativeHumidity and 1 shows
        /// WetAirTemperature, while any other index hides both.
        /// </summary>
        private void AirCalculationMethod_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            this.RelativeHumidity.Visible = (e.NewIndex == 0);
            this.WetAirTemperature.Visible = (e.NewIndex == 1);
        }

        /// <summary>
        /// NewIndex 0 shows WaterOutTemperature and 1 shows WaterFlow; any other index hides both.
        /// </summary>
        private void WaterCalculationMethod_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            this.WaterOutTemperature.Visible = (e.NewIndex == 0);
            this.WaterFlow.Visible = (e.NewIndex == 1);
        }

        public bool HasError()
        {
            // Looks only at direct BasicInputRow children, so choice rows and the title never
            // count, and a row hidden by the current choice is ignored even with an error; Visible
            // also reads false while this control itself is hidden.
            return this.Controls.OfType<BasicInputRow>().Where(o => o.HasError && o.Visible).Count() > 0;
        }

        public enum Presets
        {
            Cooling,
            Heating,
            Heating_RX
        }

        /// <summary>
        /// Write-only, and each assignment rebuilds the whole layout: Cooling follows the current
        /// choice rows, Heating forces RelativeHumidity and hides the air choice, and Heating_RX
        /// keeps only AirTemperature and RelativeHumidity; every preset hides both capacity rows.
        /// </summary>
        public BasicFCbox.Presets Preset
        {
            set
            {
                // The title grows from the designer's 25 pixels to 43 for every preset.
                this.title.Height = 43;

                if (value == BasicFCbox.Presets.Cooling)
                {
                    this.heatingMode = false;
                    this.title.Text = valnoLio.Selection.Cooling;
                    this.AirTemperature.Visible = true;
                    this.AirCalculationMethod.Visible = true;
                    // Reusing the current selection means switching back to Cooling restores
                    // whichever alternative the user last picked.
                    this.RelativeHumidity.Visible = (this.AirCalculationMethod.SelectedIndex == 0);
                    this.WetAirTemperature.Visible = (this.AirCalculationMethod.SelectedIndex == 1);
                    this.WaterInTemperature.Visible = true;
                    this.WaterCalculationMethod.Visible = true;
                    this.WaterOutTemperature.Visible = (this.WaterCalculationMethod.SelectedIndex == 0);
                    this.WaterFlow.Visible = (this.WaterCalculationMethod.SelectedIndex == 1);
                    this.Glycol.Visible = true;
                    this.OutTotalCapacity.Visible = false;
                    this.OutSensibleCapacity.Visible = false;
                }
                if (value == BasicFCbox.Presets.Heating)
                {
                    this.heatingMode = true;
                    this.title.Text = valnoLio.Selection.Heating;
                    this.AirTemperature.Visible = true;
                    this.AirCalculationMethod.Visible = false;
                    this.WetAirTemperature.Visible = false;
                    // With the air choice hidden, relative humidity is always the air input
                    // whatever the choice row still holds.
                    this.RelativeHumidity.Visible = true;
                    this.WaterInTemperature.Visible = true;
                    this.WaterCalculationMethod.Visible = true;
                    this.WaterOutTemperature.Visible = (this.WaterCalculationMethod.SelectedIndex == 0);
                    this.WaterFlow.Visible = (this.WaterCalculationMethod.SelectedIndex == 1);
                    this.Glycol.Visible = true;
                    this.OutTotalCapacity.Visible = false;
                    this.OutSensibleCapacity.Visible = false;
                }
                if (value == BasicFCbox.Presets.Heating_RX)
                {
                    this.heatingMode = true;
                    this.title.Text = valnoLio.Selection.Heating;
                    this.AirTemperature.Visible = true;
                    this.AirCalculationMethod.Visible = false;
                    this.WetAirTemperature.Visible = false;
                    this.RelativeHumidity.Visible = true;
                    this.WaterInTemperature.Visible = false;
                    this.WaterCalculationMethod.Visible = false;
                    this.WaterOutTemperature.Visible = false;
                    this.WaterFlow.Visible = false;
                    this.Glycol.Visible = false;
                    this.OutTotalCapacity.Visible = false;
                    this.OutSensibleCapacity.Visible = false;
                }
                // A visible choice row already names the selected input, so the alternative rows
                // drop their own caption; in Heating, AirCalculationMethod is hidden, so
                // RelativeHumidity.ShowCaption becomes true.
                this.RelativeHumidity.ShowCaption = !AirCalculationMethod.Visible;
                this.WetAirTemperature.ShowCaption = !AirCalculationMethod.Visible;
                this.WaterOutTemperature.ShowCaption = !WaterCalculationMethod.Visible;
                this.WaterFlow.ShowCaption = !WaterCalculationMethod.Visible;
            }
        }

        /// <summary>
        /// Write-only and meant to follow Preset: total capacity follows the value, sensible
        /// capacity only in cooling, so Heating with true shows OutTotalCapacity alone.
        /// </summary>
        public bool ShowCapacityRow
        {
            set
            {
                this.OutTotalCapacity.Visible = value;
                if (this.heatingMode)
                {
                    this.OutSensibleCapacity.Visible = false;
                }
                else
                {
                    this.OutSensibleCapacity.Visible = value;
                }
                
            }
        }
    }
}
