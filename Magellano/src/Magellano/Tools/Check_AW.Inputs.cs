/*
 * Sets up, re-units and refreshes the input rows of the Check_AW panel, and redraws its results
 * view. FillUpData gives every row its starting value, bounds and unit, and the two combos their
 * entries. UpdateMeasureSystem swaps the unit converter and pushes the chosen system to the
 * calculator and to each row, converting the two length boxes when metric and imperial trade
 * places, and then calls buildResults. buildResults renders a fresh document into a control that
 * replaces whatever the results container held. UpdateBasicInputRows sends row values and bounds
 * to the calculator, writes its answer back and refreshes glycol combos; the combo handlers
 * forward to config_Changed or to the glycol refresh.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using PageDocument.Renderers;
using static zentaVio.Generic;
using UnitsConversion;

namespace Magellano.Tools
{
    public partial class Check_AW : BackPanel
    {
        private void FillUpData()
        {
            // The gas combo gets two entries, the first being the standard version of one gas
            // type, and the last argument is 0.
            optionalGasChoose.Setup(
                valnoLio.GeneralData.GasType,
                new string[] { valnoLio.GeneralData.GasType_4 + " - " + valnoLio.Selection.Version_Standard, valnoLio.GeneralData.GasType_7 },
                0
                );

            // Index 2 here points at the combined Cooling + Heating entry of the three-item array.
            operationMode.Setup(valnoLio.Selection.GroupOperation,
                        new string[] { valnoLio.Selection.Cooling, valnoLio.Selection.Heating, valnoLio.Selection.Cooling + " + " + valnoLio.Selection.Heating },
                        2);

            // In metric the length box starts at 10 m with a range of 1 to 99 m; otherwise 10 m is
            // converted to feet first, so the box starts near 32.8 ft.
            if ( this.mSystem_converter.IsMetricLength() ) {
                BoxMethod.Setup(10, 1, 99, Common.Usymb[(int)Common.ForceUnits.m]);
            }
            else {
                // The bounds are taken from this same quantity's Convert with 1 and 99, and the
                // label from its own unit symbol rather than from Common.Usymb.
                var q = zentaVio.Generic.ConvertTo( 10, Unit.Length.Meter, Unit.Length.Foot );
                double u = q.Value;
                double min = q.Convert(1, (int)Unit.Length.Foot).Value;
                double max = q.Convert(99, (int)Unit.Length.Foot).Value;
                BoxMethod.Setup( u, min, max, q.UnitSymbol );
            }

            // The required pressure row has no minimum or maximum; its last argument names an
            // AldenexSystem member instead of a literal unit symbol.
            RequiredPressure.Setup(0d, null, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirEffectivePressure));

            Cooling.AirTemperature.Setup(uCalc.COOLING_AIR, uCalc.COOLING_AIR_MIN, uCalc.COOLING_AIR_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            Cooling.WaterInTemperature.Setup(uCalc.COOLING_WATER_IN, uCalc.COOLING_WATER_IN_MIN, uCalc.COOLING_WATER_IN_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Cooling.WaterOutTemperature.Setup(uCalc.COOLING_WATER_OUT, uCalc.COOLING_WATER_OUT_MIN, uCalc.COOLING_WATER_OUT_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            // Water flow starts at 0 with a floor of 0 and no ceiling, and carries a note text;
            // Heating and Recovery repeat this setup.
            Cooling.WaterFlow.Setup(0d, 0d, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
            Cooling.WaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
            // Tag is set to false before each glycol row gets its 0 to 55 % range; Heating and
            // Recovery do the same.
            Cooling.Glycol.Tag = false;
            Cooling.Glycol.Setup(0, 0, 55, "%");
            Cooling.Fouling.Setup(fouling_value, 0, fouling_max, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.Fouling));

            // Height above sea level spans 0 to 2000 m in metric or 0 to 6500 ft otherwise, about
            // the same altitude, since 2000 m is roughly 6562 ft.
            if (this.mSystem_converter.IsMetricLength() ) {
                Cooling.HeightASL.Setup(0d, 0d, 2000d, Common.Usymb[(int)Common.ForceUnits.m]);
            }
            else {
                Cooling.HeightASL.Setup(0d, 0d, 6500d, Common.Usymb[(int)Common.ForceUnits.foot]);
            }
            // The default of 5 is also the maximum, so this row can only be moved down, as far as
            // -40.
            Cooling.LowAirTemperature.Setup( 5d, -40d, 5d, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));

            EvaporatorLess.AirTemperature.Setup(uCalc.COOLING_AIR, uCalc.COOLING_AIR_MIN, uCalc.COOLING_AIR_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            EvaporatorLess.CondensingTemperature.Setup(uCalc.COOLING_EVAPORATING, uCalc.COOLING_EVAPORATING_MIN, uCalc.COOLING_EVAPORATING_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            FreeCooling.AirTemperature.Setup(uCalc.FREECOOLING_AIR, uCalc.FREECOOLING_AIR_MIN, uCalc.FREECOOLING_AIR_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));

            Heating.AirTemperature.Setup(uCalc.HEATING_AIR, uCalc.HEATING_AIR_MIN, uCalc.HEATING_AIR_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            Heating.AirTemperatureWB.Setup(Aldenex.ChillerSelector.Calculator.CalculateWetBulbAirTemperature(uCalc.HEATING_AIR), zentaVio.Generic.CalculateWetAirTemperature(uCalc.HEATING_AIR_MIN), zentaVio.Generic.CalculateWetAirTemperature(uCalc.HEATING_AIR_MAX), Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            Heating.WaterInTemperature.Setup(uCalc.HEATING_WATER_IN, uCalc.HEATING_WATER_IN_MIN, uCalc.HEATING_WATER_IN_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Heating.WaterOutTemperature.Setup(uCalc.HEATING_WATER_OUT, uCalc.HEATING_WATER_OUT_MIN, uCalc.HEATING_WATER_OUT_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Heating.WaterFlow.Setup(0d, 0d, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
            Heating.WaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
            Heating.Glycol.Tag = false;
            Heating.Glycol.Setup(0, 0, 55, "%");
            Heating.Fouling.Setup(fouling_value, 0, fouling_max, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.Fouling));
            // The heating height row is always labelled in metres with no bounds, and
            // UpdateMeasureSystem never converts it, unlike Cooling.HeightASL.
            Heating.HeightASL.Setup(0d, null, null, Common.Usymb[(int)Common.ForceUnits.m] );

            // Only for this one unit code, the heating calculation method starts on its third
            // entry.
            if( unit_code == "ANKI_1903_60HZ_HP" ) {
                    Heating.CalculationMethod.SelectedIndex = 2;
            }

            Recovery.AirTemperature.Setup(uCalc.HEATING_AIR, uCalc.HEATING_AIR_MIN, uCalc.HEATING_AIR_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            Recovery.AirTemperatureWB.Setup(zentaVio.Generic.CalculateWetAirTemperature(uCalc.HEATING_AIR), zentaVio.Generic.CalculateWetAirTemperature(uCalc.HEATING_AIR_MIN), zentaVio.Generic.CalculateWetAirTemperature(uCalc.HEATING_AIR_MAX), Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            Recovery.WaterInTemperature.Setup(uCalc.RECOVERY_WATER_IN, uCalc.RECOVERY_WATER_IN_MIN, uCalc.RECOVERY_WATER_IN_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Recovery.WaterOutTemperature.Setup(uCalc.RECOVERY_WATER_OUT, uCalc.RECOVERY_WATER_OUT_MIN, uCalc.RECOVERY_WATER_OUT_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Recovery.WaterFlow.Setup(0d, 0d, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
            Recovery.WaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
            Recovery.Glycol.Tag = false;
            Recovery.Glycol.Setup(0, 0, 55, "%");
            Recovery.Fouling.Setup(fouling_value, 0, fouling_max, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.Fouling));
        }

        /// <summary>
        /// Applies the current mSystem. For a value the switch does not list, it returns before any
        /// row or result is touched.
        /// </summary>
        void UpdateMeasureSystem()
        {
            // Read before the switch so that the check further down can tell whether the length
            // unit flipped between metric and imperial.
            bool eMetric = this.mSystem_converter.IsMetricLength();
            switch (mSystem)
            {
                case MeasureSystems.Aldenex: this.mSystem_converter.SetAldenexSystem(); break;
                // The custom system replaces the converter with a copy of the session's user system
                // (a value). The other systems change the screen's own converter.
                case MeasureSystems.Custom: this.mSystem_converter = zentaVio.MySession.Current.UserSystem; break;
                case MeasureSystems.Imperial: this.mSystem_converter.SetImperialSystem(); break;
                case MeasureSystems.International: this.mSystem_converter.SetInternationalSystem(); break;
                default: return;
            }

            // The calculator may not exist yet; the rows are updated either way.
            if (this.uCalc != null)
                this.uCalc.MeasureSystem = this.mSystem;

            this.RequiredPressure.MeasureSystem = mSystem;
            Cooling.AirTemperature.MeasureSystem = this.mSystem;
            Cooling.WaterInTemperature.MeasureSystem = this.mSystem;
            Cooling.WaterOutTemperature.MeasureSystem = this.mSystem;
            Cooling.WaterFlow.MeasureSystem = this.mSystem;
            Cooling.Fouling.MeasureSystem = this.mSystem;
            // The length box and the cooling height are labelled by unit symbol, not by
            // MeasureSystem, so they are converted and set up again only on a flip. For example,
            // 10 m becomes about 32.8 ft with a range of 0 to 99 ft.
            if (eMetric != this.mSystem_converter.IsMetricLength() ) {
                if (this.mSystem_converter.IsMetricLength()) {
                    var q = BoxMethod.InputValue.Value.ConvertTo( Unit.Length.Foot, Unit.Length.Meter );
                    BoxMethod.Setup( q.Value, 0, 99, Common.Usymb[(int)Common.ForceUnits.m] );
                    q = Cooling.HeightASL.InputValue.Value.ConvertTo(Unit.Length.Foot, Unit.Length.Meter);
                    Cooling.HeightASL.Setup(q.Value, 0, 2000, Common.Usymb[(int)Common.ForceUnits.m]);
                }
                else {
                    var q = BoxMethod.InputValue.Value.ConvertTo(Unit.Length.Meter, Unit.Length.Foot);
                    BoxMethod.Setup(q.Value, 0, 99, Common.Usymb[(int)Common.ForceUnits.foot]);
                    q = Cooling.HeightASL.InputValue.Value.ConvertTo(Unit.Length.Meter, Unit.Length.Foot);
                    Cooling.HeightASL.Setup(q.Value, 0, 6500, Common.Usymb[(int)Common.ForceUnits.foot]);
                }

            }
            Cooling.LowAirTemperature.MeasureSystem = this.mSystem;
            Cooling.PartloadBox.MeasureSystem = this.mSystem;
            Cooling.PartloadBox4AHRI.MeasureSystem = this.mSystem;
            // The output capacity row is updated only while it is visible.
            if (Cooling.OutCapacity.Visible)
                Cooling.OutCapacity.MeasureSystem = this.mSystem;

            // EL.
            EvaporatorLess.AirTemperature.MeasureSystem = this.mSystem;
            EvaporatorLess.CondensingTemperature.MeasureSystem = this.mSystem;

            // FC
            FreeCooling.AirTemperature.MeasureSystem = this.mSystem;

            // Heating
            Heating.AirTemperature.MeasureSystem = this.mSystem;
            Heating.AirTemperatureWB.MeasureSystem = this.mSystem;
            Heating.WaterInTemperature.MeasureSystem = this.mSystem;
            Heating.WaterOutTemperature.MeasureSystem = this.mSystem;
            Heating.WaterFlow.MeasureSystem = this.mSystem;
            Heating.Fouling.MeasureSystem = this.mSystem;

            Heating.PartloadBox.MeasureSystem = this.mSystem;
            Heating.PartloadBox4AHRI.MeasureSystem = this.mSystem;

            // Recovery
            Recovery.AirTemperature.MeasureSystem = this.mSystem;
            Recovery.AirTemperatureWB.MeasureSystem = this.mSystem;
            Recovery.WaterInTemperature.MeasureSystem = this.mSystem;
            Recovery.WaterOutTemperature.MeasureSystem = this.mSystem;
            Recovery.WaterFlow.MeasureSystem = this.mSystem;
            Recovery.Fouling.MeasureSystem = this.mSystem;

            // Redraws the results so that they show the new units.
            buildResults();
        }

        /// <summary>
        /// Does nothing until show_results exists. Each call builds a new document and a new
        /// renderer, and the compact-output button state decides the layout.
        /// </summary>
        void buildResults()
        {
            if (show_results == null)
                return;

            result_document = new PageDocument.Document();
            this.BuildDocument(result_document, this.BottomButtonState(BottomButtons.CompactOutput));
            this.winRender = new WinFormRenderer2();
            Control q = this.winRender.Render( result_document, null );
            q.Dock = DockStyle.Fill;

            // The old first control is taken before Clear so it can be disposed once removed; the
            // cast expects a WebBrowser and throws InvalidCastException for any other control
            // type.
            WebBrowser wb_old = null;
            if ( show_results.control_container.Controls.Count > 0) {
                wb_old = (WebBrowser)show_results.control_container.Controls[0];
            }
            show_results.Clear();
            if( wb_old != null)
                wb_old.Dispose();
            show_results.Add(q);
            // Sizing runs after the rendered control is in the container.
            this.winRender.ResizeControls(0);
            // When the session's forceHTML flag is set, the rendered page's HTML is written to a
            // file on the desktop in the page's own encoding; this again casts the first control
            // to WebBrowser.
            if( zentaVio.MySession.Current.forceHTML ) {
                wb_old = (WebBrowser)show_results.control_container.Controls[0];
                System.IO.File.WriteAllText( System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.Desktop ), "goofy.html" ), wb_old.Document.Body.Parent.OuterHtml, Encoding.GetEncoding( wb_old.Document.Encoding ) );
            }
        }

        /// <summary>
        /// items is kept parallel to args by index. UpdateOptions gets the whole list with the
        /// commercial code, and the loop below reads the values and bounds back from the same list.
        /// </summary>
        private void UpdateBasicInputRows(params BasicInputRow[] args)
        {
            List<Aldenex.ChillerSelector.Calculator.control_item> items = new List<Aldenex.ChillerSelector.Calculator.control_item>();
            bool updateGlycol_COOL = false;
            bool updateGlycol_HEAT = false;

            foreach (var q in args)
                items.Add(new Aldenex.ChillerSelector.Calculator.control_item()
                {
                    value = q.InputValue.Value,
                    decimals = q.GetDecimals,
                    minimum_value = q.MinimumValue,
                    maximum_value = q.MaximumValue
                });

            this.uCalc.UpdateOptions(config.CommercialCode, items);

            for (int i = 0; i < items.Count; i++) {
                // For a super user only the bounds change and the typed value stays; otherwise the
                // value returned by the calculator replaces it as well.
                if (this.BottomButtonState(BottomButtons.SuperUser))
                    args[i].UpdateBounds(items[i].minimum_value, items[i].maximum_value);
                else
                    args[i].Setup(items[i].value, items[i].minimum_value, items[i].maximum_value);
                // The flags become true if any row belongs to the Cooling or Heating section;
                // Recovery rows never set either flag.
                updateGlycol_COOL |= args[i].Parent == Cooling;
                updateGlycol_HEAT |= args[i].Parent == Heating;
            }

            // Each section's glycol combos are refreshed once, after all rows, with that section's
            // current glycol percentage and false.
            if (updateGlycol_COOL)
                UpdateGlycolCombos(eCalcWhere.AHU_Cooling, Cooling.Glycol.InputValue.Value, false);

            if (updateGlycol_HEAT)
                UpdateGlycolCombos(eCalcWhere.AHU_Heating, Heating.Glycol.InputValue.Value, false);
        }

        /// <summary>
        /// A change of the gas option reaches config_Changed only while the gas combo is visible,
        /// and it passes a null sender with empty OptionArgs.
        /// </summary>
        private void optionalXP10_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            if( this.optionalGasChoose.Visible ) { 
                this.config_Changed(null, new ConfigBuilder.OptionArgs());
            }
        }

        /// <summary>
        /// A glycol type change refreshes the cooling and heating combos with NaN and true, where
        /// UpdateBasicInputRows passes the current percentage and false.
        /// </summary>
        private void Glycols_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            this.UpdateGlycolCombos(eCalcWhere.AHU_Cooling, double.NaN, true);
            this.UpdateGlycolCombos(eCalcWhere.AHU_Heating, double.NaN, true);
        }
    }
}
