/*
 * A stacked panel of room-air, fresh-air and water-side inputs under a title, in which a two-item
 * combo picks whether the water side is entered as a thermal step or as a mass flow. The
 * constructor fills in localized captions, then wires up and sets up that combo. The Preset setter
 * and the combo's change handler each show one of those two water rows. HasError and ReCheck act
 * only on visible input rows among the direct children, so a hidden water row is never counted or
 * rechecked.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public partial class BasicCBbox : UserControl
    {
        /// <summary>
        /// Default preset is for cooling
        /// </summary>
        public enum Presets
        {
            Cooling,
            Heating
        }

        /// <summary>
        /// True when at least one visible input row reports an error; hidden rows are ignored.
        /// </summary>
        public bool HasError()
        {
            return (Controls.OfType<BasicInputRow>().Where(delegate(BasicInputRow o)
            {
                return o.HasError && o.Visible;
            })).Count() > 0;
        }

        public Presets Preset
        {
            set
            {
                // The title is made taller than the designer's 25 pixels once a preset is applied.
                this.title.Height = 43;
                if (value == Presets.Cooling)
                {
                    this.title.Text = valnoLio.Selection.Cooling;
                }

                if (value == Presets.Heating)
                {
                    this.title.Text = valnoLio.Selection.Heating;
                }

                this.RoomTemperature.Visible = true;
                this.RoomHumidity.Visible = true;

                this.FreshFlow.Visible = true;
                this.FreshTemperature.Visible = true;

                this.WaterInTemperature.Visible = true;

                this.WaterCalculationMethod.Visible = true;
                // Index 0 (thermal step) or 1 (mass flow) shows exactly one row; an index of -1,
                // the designer default, would hide both.
                this.WaterThermalStep.Visible = this.WaterCalculationMethod.SelectedIndex == 0;
                this.WaterMassFlow.Visible = this.WaterCalculationMethod.SelectedIndex == 1;
            }
        }

        public BasicCBbox()
        {
            InitializeComponent();

            RoomConditions.Text = valnoLio.Selection.GroupRoomAirSide;
            RoomTemperature.Caption = valnoLio.Selection.tempAirbsIn;
            RoomHumidity.Caption = valnoLio.Selection.relHumidityIn;

            FreshConditions.Text = valnoLio.Selection.GroupFreshAirSide;
            FreshFlow.Caption = valnoLio.Selection.AirFlow;
            FreshTemperature.Caption = valnoLio.Selection.tempAirbsIn;

            WaterConditions.Text = valnoLio.Selection.GroupWaterSide;
            WaterInTemperature.Caption = valnoLio.Selection.tempWaterIn;
            WaterCalculationMethod.Caption = valnoLio.Selection.Use4Calc;
            WaterThermalStep.Caption = valnoLio.Selection.DeltaT;
            WaterMassFlow.Caption = valnoLio.Selection.MassFlow;

            // Subscribed before Setup, so any ItemChanged raised while selecting index 0 already
            // reaches the handler.
            WaterCalculationMethod.ItemChanged += WaterCalculationMethod_ItemChanged;
            WaterCalculationMethod.Setup(new[] { valnoLio.Selection.DeltaT, valnoLio.Selection.MassFlow }, 0);
        }

        public void ReCheck()
        {
            foreach (var item in this.Controls)
            {
                if (item is BasicInputRow && ((Control)item).Visible)
                {
                    ((BasicInputRow)item).ReCheck();
                }
            }
        }

        /// <summary>
        /// This mapping must match the item order given to Setup: DeltaT at 0, MassFlow at 1.
        /// </summary>
        private void WaterCalculationMethod_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            this.WaterThermalStep.Visible = e.NewIndex == 0;
            this.WaterMassFlow.Visible = e.NewIndex == 1;
        }
    }
}
