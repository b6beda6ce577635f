/*
 * Sets up and maintains the input rows of a three-circuit check panel (Cooling, Recovery, Booster)
 * and redraws its results. FillUpData gives every row its default, minimum, maximum and unit, most
 * of them taken from the uCalc instance, so uCalc must be set before it runs. UpdateMeasureSystem
 * reconfigures mSystem_converter, converts the distance box when the length unit changes, pushes
 * mSystem into every row and then rebuilds the result view through buildResults. BIR_ValueChanged
 * reacts to each edit by clamping related values, refreshing the glycol combos, rechecking the
 * water temperature pairs and copying the current conditions into the first partload row.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using PageDocument;
using PageDocument.Renderers;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public partial class Check_UP : Magellano.Tools.BackPanel
    {

        /// <summary>
        /// Gives each circuit's rows their starting value and range; call it before the rows are
        /// edited, because later handlers read these values without null checks.
        /// </summary>
        private void FillUpData()
        {
            // The certification list chooses the fouling default and ceiling that all three
            // circuits share below.
            string[] certifications = zentaVio.Generic.GetUnitCertifications(UnitCode);
            // Without a matching certification, fouling starts at 0 and may go up to 0.0002.
            double defaultFouling = 0d;
            double maxFouling = 0.0002;

            // Both checks run in sequence, so a unit that holds both certifications ends up with
            // the values of the second check.
            if (zentaVio.Generic.CheckCertification(certifications, "AHRI-air-550"))
            {
                defaultFouling = 1.76110194E-05;
                maxFouling = 0.00017611;
            }
            if (zentaVio.Generic.CheckCertification(certifications, "AHRI-air-551"))
            {
                defaultFouling = 1.8E-05;
                maxFouling = 0.00018;
            }

            // The distance box is set up in the length unit the converter currently uses: in
            // metres it defaults to 10 within 1 to 99.
            if (mSystem_converter.IsMetricLength())
                BoxMethod.Setup(10, 1, 99, Common.Usymb[(int)Common.ForceUnits.m]);

            else
            {
                // For non-metric lengths the 10 m default is converted to feet, and the bounds
                // come from calling Convert on that result with 1 and 99.
                UnitsConversion.Unit distance = zentaVio.Generic.ConvertTo(10, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot);
                double distanceDefault = distance.Value;
                double distanceMin = distance.Convert(1, (int)UnitsConversion.Unit.Length.Foot).Value;
                double distanceMax = distance.Convert(99, (int)UnitsConversion.Unit.Length.Foot).Value;
                BoxMethod.Setup((double?)distanceDefault, (double?)distanceMin, (double?)distanceMax, distance.UnitSymbol);
            }

            // Each temperature row takes its value and bounds from the matching uCalc members, and
            // its quantity name from GetMemberName so the row knows which unit family to display.
            Cooling.AirTemperature.Setup(uCalc.COOLING_AIR, uCalc.COOLING_AIR_MIN, uCalc.COOLING_AIR_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            Cooling.WaterInTemperature.Setup(uCalc.COOLING_WATER_IN, uCalc.COOLING_WATER_IN_MIN, uCalc.COOLING_WATER_IN_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Cooling.WaterOutTemperature.Setup(uCalc.COOLING_WATER_OUT, uCalc.COOLING_WATER_OUT_MIN, uCalc.COOLING_WATER_OUT_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            // Water flow starts at 0 with no upper bound (null maximum), and its note shows the
            // glycol-water flow text.
            Cooling.WaterFlow.Setup(0d, 0d, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
            Cooling.WaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
            Cooling.Glycol.Tag = false;
            // Glycol percentage starts at 0 and is limited to 0 to 55.
            Cooling.Glycol.Setup(0, 0, 55, "%");
            // Fouling uses the certification-dependent default and ceiling chosen above, with 0 as
            // the floor.
            Cooling.Fouling.Setup(defaultFouling, 0d, maxFouling, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.Fouling));
            // Low air temperature defaults to 5 and may range from -40 to 5; BIR_ValueChanged also
            // keeps it no higher than the cooling air temperature.
            Cooling.LowAirTemperature.Setup(5d, -40d, 5d, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));


            Recovery.AirTemperature.Setup(uCalc.RECOVERY_AIR, uCalc.RECOVERY_AIR_MIN, uCalc.RECOVERY_AIR_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            // The wet-bulb default comes from Calculator's wet-bulb function applied to the
            // recovery air default, while its bounds come from the Generic helper applied to the
            // dry-bulb minimum and maximum.
            Recovery.AirTemperatureWB.Setup(Calculator.CalculateWetBulbAirTemperature(uCalc.RECOVERY_AIR), zentaVio.Generic.CalculateWetAirTemperature(uCalc.RECOVERY_AIR_MIN), zentaVio.Generic.CalculateWetAirTemperature(uCalc.RECOVERY_AIR_MAX), Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            Recovery.WaterInTemperature.Setup(uCalc.RECOVERY_WATER_IN, uCalc.RECOVERY_WATER_IN_MIN, uCalc.RECOVERY_WATER_IN_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Recovery.WaterOutTemperature.Setup(uCalc.RECOVERY_WATER_OUT, uCalc.RECOVERY_WATER_OUT_MIN, uCalc.RECOVERY_WATER_OUT_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Recovery.WaterFlow.Setup(0d, 0d, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
            Recovery.WaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
            Recovery.Glycol.Tag = false;
            Recovery.Glycol.Setup(0, 0, 55, "%");
            Recovery.Fouling.Setup(defaultFouling, 0d, maxFouling, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.Fouling));

            // Booster has no air temperature rows; it receives only water, glycol and fouling
            // inputs set up like the other circuits.
            Booster.WaterInTemperature.Setup(uCalc.BOOSTER_WATER_IN, uCalc.BOOSTER_WATER_IN_MIN, uCalc.BOOSTER_WATER_IN_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Booster.WaterOutTemperature.Setup(uCalc.BOOSTER_WATER_OUT, uCalc.BOOSTER_WATER_OUT_MIN, uCalc.BOOSTER_WATER_OUT_MAX, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Booster.WaterFlow.Setup(0d, 0d, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
            Booster.WaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
            Booster.Glycol.Tag = false;
            Booster.Glycol.Setup(0, 0, 55, "%");
            Booster.Fouling.Setup(defaultFouling, 0d, maxFouling, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.Fouling));

        }

        /// <summary>
        /// Switches the panel to the measure system held in mSystem, converting the distance box
        /// only when the length unit actually changes, and then redraws the results.
        /// </summary>
        private void UpdateMeasureSystem()
        {
            // This is read before the switch so the old length unit can be compared with the new
            // one afterwards.
            bool wasMetricLength = mSystem_converter.IsMetricLength();
            switch (mSystem)
            {
                case MeasureSystems.Aldenex:
                    mSystem_converter.SetAldenexSystem();
                    break;
                case MeasureSystems.UserDefined:
                    // For the user system, a copy of the session's user system (a value) replaces the
                    // current one instead of being reconfigured.
                    mSystem_converter = MySession.Current.UserSystem;
                    break;
                case MeasureSystems.Imperial:
                    mSystem_converter.SetImperialSystem();
                    break;
                case MeasureSystems.International:
                    mSystem_converter.SetInternationalSystem();
                    break;
                // An unknown system leaves everything untouched, including the rows and the
                // results.
                default:
                    return;
            }

            if (uCalc != null)
                uCalc.MeasureSystem = mSystem;

            // The distance box is converted only when the length unit flips between metric and
            // non-metric. A switch that keeps the same length unit leaves the entered distance as
            // it is.
            if (wasMetricLength != mSystem_converter.IsMetricLength())
            {
                if (mSystem_converter.IsMetricLength())
                {
                    // Converts the entered value from feet to metres. For example, 33 ft becomes
                    // about 10.06 m. The range is then reset to 0 to 99 in the new unit. This
                    // reads InputValue.Value, so the box must hold a value.
                    UnitsConversion.Unit distance = zentaVio.Generic.ConvertTo(BoxMethod.InputValue.Value, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter);
                    BoxMethod.Setup(distance.Value, 0, 99, Common.Usymb[(int)Common.ForceUnits.m]);
                }
                else
                {
                    // This is the opposite direction: metres become feet, so 10 m is about 32.8
                    // ft, and the range again becomes 0 to 99.
                    UnitsConversion.Unit distance = zentaVio.Generic.ConvertTo(BoxMethod.InputValue.Value, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot);
                    BoxMethod.Setup(distance.Value, 0, 99, Common.Usymb[(int)Common.ForceUnits.foot]);
                }
            }
            // Every row that shows a physical quantity, including each PartloadBox, gets the new
            // system so its display and limits follow the change.
            Cooling.AirTemperature.MeasureSystem = mSystem;
            Cooling.WaterInTemperature.MeasureSystem = mSystem;
            Cooling.WaterOutTemperature.MeasureSystem = mSystem;
            Cooling.WaterFlow.MeasureSystem = mSystem;
            Cooling.Fouling.MeasureSystem = mSystem;
            Cooling.LowAirTemperature.MeasureSystem = mSystem;
            Cooling.PartloadBox.MeasureSystem = mSystem;

            Recovery.AirTemperature.MeasureSystem = mSystem;
            Recovery.AirTemperatureWB.MeasureSystem = mSystem;
            Recovery.WaterInTemperature.MeasureSystem = mSystem;
            Recovery.WaterOutTemperature.MeasureSystem = mSystem;
            Recovery.WaterFlow.MeasureSystem = mSystem;
            Recovery.Fouling.MeasureSystem = mSystem;
            Recovery.PartloadBox.MeasureSystem = mSystem;


            Booster.WaterInTemperature.MeasureSystem = mSystem;
            Booster.WaterOutTemperature.MeasureSystem = mSystem;
            Booster.WaterFlow.MeasureSystem = mSystem;
            Booster.Fouling.MeasureSystem = mSystem;
            Booster.PartloadBox.MeasureSystem = mSystem;


            // The results are rebuilt last so the document is generated with the new system in
            // effect.
            buildResults();
        }

        /// <summary>
        /// Regenerates the result document and replaces whatever control currently shows it. It
        /// does nothing until show_results exists.
        /// </summary>
        private void buildResults()
        {
            if (show_results == null)
            {
                return;
            }

            // A new document is built on each call, and the CompactOutput button state selects the
            // compact or full layout.
            result_document = new PageDocument.Document();
            BuildDocument(result_document, BottomButtonState(BottomButtons.CompactOutput));

            winRender = new WinFormRenderer2();
            Control control = winRender.Render(result_document, null);
            control.Dock = DockStyle.Fill;

            // The old first child is captured before Clear so that it can be disposed once it is
            // out of the container.
            WebBrowser webBrowser = null;
            if (show_results.control_container.Controls.Count > 0)
            {
                webBrowser = (WebBrowser)show_results.control_container.Controls[0];
            }

            show_results.Clear();
            if (webBrowser != null)
            {
                webBrowser.Dispose();
            }

            // The new rendered control fills the container, and ResizeControls is called after it
            // has been added.
            show_results.Add(control);

            winRender.ResizeControls(0);

            // When the session forces HTML output, the first child's full HTML is written to a
            // fixed file name on the desktop, using the browser document's own encoding.
            if (MySession.Current.forceHTML)
            {
                webBrowser = (WebBrowser)show_results.control_container.Controls[0];
                System.IO.File.WriteAllText(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "goofy.html"), webBrowser.Document.Body.Parent.OuterHtml, System.Text.Encoding.GetEncoding(webBrowser.Document.Encoding));
            }
        }

        /// <summary>
        /// Asks uCalc to recompute the values and bounds of the given rows, writes the results back
        /// into those same rows, and then refreshes the glycol combos of each circuit that was
        /// affected.
        /// </summary>
        private void UpdateBasicInputRows(params BasicInputRow[] args)
        {
            List<control_item> list = new List<control_item>();
            bool coolingTouched = false;
            bool recoveryTouched = false;
            bool boosterTouched = false;


            // The list is built in argument order, and the write-back below reads it by the same
            // index, so args[j] and list[j] must stay aligned. Each row must hold a value, because
            // casting a null InputValue to double throws.
            foreach (BasicInputRow basicInputRow in args)
            {
                list.Add(new Aldenex.ChillerSelector.Calculator.control_item
                {
                    value = (double)basicInputRow.InputValue,
                    decimals = basicInputRow.GetDecimals,
                    minimum_value = basicInputRow.MinimumValue,
                    maximum_value = basicInputRow.MaximumValue
                });
            }

            // UpdateOptions takes the commercial code and the list, and the loop below reads each
            // item's value and bounds back out of that list.
            uCalc.UpdateOptions(config.CommercialCode, list);
            for (int j = 0; j < list.Count; j++)
            {
                // In super-user mode only the bounds change and the typed value is kept. Otherwise
                // the value is replaced as well.
                if (BottomButtonState(BottomButtons.SuperUser))
                {
                    args[j].UpdateBounds(list[j].minimum_value, list[j].maximum_value);
                }
                else
                {
                    args[j].Setup(list[j].value, list[j].minimum_value, list[j].maximum_value);
                }

                // These flags collect which circuits owned at least one updated row, so each
                // circuit's glycol combos are refreshed at most once.
                coolingTouched = (args[j].Parent == Cooling || coolingTouched);
                recoveryTouched = (args[j].Parent == Recovery || recoveryTouched);
                boosterTouched = (args[j].Parent == Booster || boosterTouched);
            }

            if (coolingTouched)
            {
                // NaN is passed here in place of a glycol percentage, and the flag is false, as in
                // the other calls that follow an update.
                UpdateGlycolCombos(eCalcWhere.AxW, double.NaN, false);
            }

            if (recoveryTouched)
            {
                UpdateGlycolCombos(eCalcWhere.AxR, double.NaN, false);
            }

            if (boosterTouched)
            {
                UpdateGlycolCombos(eCalcWhere.HR, double.NaN, false);
            }
        }

        /// <summary>
        /// Any change in a glycol combo refreshes all three circuits, passing NaN and true.
        /// </summary>
        private void Glycols_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            UpdateGlycolCombos(eCalcWhere.AxW, double.NaN, true);
            UpdateGlycolCombos(eCalcWhere.AxR, double.NaN, true);
            UpdateGlycolCombos(eCalcWhere.HR, double.NaN, true);
        }

        /// <summary>
        /// Handles a change in any input row. The per-row checks run only when sender is a
        /// BasicInputRow, but the wet-bulb and partload sync at the end run for any sender,
        /// including null.
        /// </summary>
        private void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
        {
            if (sender is BasicInputRow basicInputRow)
            {
                // Keeps the low air temperature at or below the cooling air temperature. If air
                // drops to 2 while the low value is 5, the low value becomes 2. If the low value
                // is raised to 8 while air is 6, it is pulled back to 6.
                if (basicInputRow == Cooling.AirTemperature && Cooling.AirTemperature.InputValue < Cooling.LowAirTemperature.InputValue)
                {
                    Cooling.LowAirTemperature.InputValue = Cooling.AirTemperature.InputValue;
                }

                if (basicInputRow == Cooling.LowAirTemperature && Cooling.LowAirTemperature.InputValue > Cooling.AirTemperature.InputValue)
                {
                    Cooling.LowAirTemperature.InputValue = Cooling.AirTemperature.InputValue;
                }

                // Editing a glycol row by hand sets WarningManualGlycol. That flag is set only
                // here.
                if (basicInputRow == Cooling.Glycol)
                {
                    WarningManualGlycol = true;
                }

                // Any edit to a cooling row refreshes the cooling glycol combos with the current
                // glycol percentage. This cast needs Glycol to hold a value.
                if (basicInputRow.Parent == Cooling)
                {
                    UpdateGlycolCombos(eCalcWhere.AxW, (double)Cooling.Glycol.InputValue, false);
                }

                if (basicInputRow == Recovery.Glycol)
                {
                    WarningManualGlycol = true;
                }

                if (basicInputRow.Parent == Recovery)
                {
                    UpdateGlycolCombos(eCalcWhere.AxR, (double)Recovery.Glycol.InputValue, false);
                }

                if (basicInputRow == Booster.Glycol)
                {
                    WarningManualGlycol = true;
                }

                if (basicInputRow.Parent == Booster)
                {
                    UpdateGlycolCombos(eCalcWhere.HR, (double)Booster.Glycol.InputValue, false);
                }

                // Rows listed in updateOnChange are recomputed through uCalc after every edit.
                if (updateOnChange != null)
                {
                    UpdateBasicInputRows(updateOnChange);
                }

                // The pair checks run only when calculation method 0 is selected. In cooling, the
                // inlet must lie between outlet plus DT_MIN and outlet plus DT_MAX. With DT_MIN 3
                // and DT_MAX 10, an outlet of 7 accepts inlets from 10 to 17, and an inlet of 9 is
                // flagged.
                if (Cooling.CalculationMethod.SelectedIndex == 0)
                {
                    if (basicInputRow == Cooling.WaterInTemperature)
                    {
                        double? inlet = Cooling.WaterInTemperature.RoundedValue;
                        double? outlet = Cooling.WaterOutTemperature.RoundedValue;
                        // If either rounded value is null, both lifted comparisons are false, so
                        // deltaOutOfRange is false and any error is cleared.
                        bool deltaOutOfRange = inlet < outlet + uCalc.COOLING_WATER_DT_MIN || inlet > outlet + uCalc.COOLING_WATER_DT_MAX;
                        // The delta error is raised only when neither row already has an error, so
                        // an existing range error is not overwritten.
                        if (!Cooling.WaterInTemperature.HasError && !Cooling.WaterOutTemperature.HasError)
                        {
                            Cooling.WaterInTemperature.RaiseError(deltaOutOfRange ? BasicInputRow.Errors.DeltaTemperatureOutOfRange : BasicInputRow.Errors.None);
                        }

                        // Once the pair is in range, this row is cleared. The partner row is
                        // cleared only if its own value is within its bounds, so its range error
                        // can still stand.
                        if (!deltaOutOfRange)
                        {
                            Cooling.WaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Cooling.WaterOutTemperature.IsInRange())
                            {
                                Cooling.WaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            }
                        }
                    }

                    // This is the same check started from the outlet row, so the pair is validated
                    // whichever of the two the user edited.
                    if (basicInputRow == Cooling.WaterOutTemperature)
                    {
                        double? inlet = Cooling.WaterInTemperature.RoundedValue;
                        double? outlet = Cooling.WaterOutTemperature.RoundedValue;
                        bool deltaOutOfRange = inlet < outlet + uCalc.COOLING_WATER_DT_MIN || inlet > outlet + uCalc.COOLING_WATER_DT_MAX;
                        if (!Cooling.WaterOutTemperature.HasError && !Cooling.WaterInTemperature.HasError)
                        {
                            Cooling.WaterOutTemperature.RaiseError(deltaOutOfRange ? BasicInputRow.Errors.DeltaTemperatureOutOfRange : BasicInputRow.Errors.None);
                        }

                        if (!deltaOutOfRange)
                        {
                            Cooling.WaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Cooling.WaterInTemperature.IsInRange())
                            {
                                Cooling.WaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            }
                        }
                    }
                }

                // Recovery water heats up, so the bounds are subtracted from the outlet. With
                // DT_MIN 3 and DT_MAX 10, an outlet of 45 accepts inlets from 35 to 42.
                if (Recovery.CalculationMethod.SelectedIndex == 0)
                {
                    if (basicInputRow == Recovery.WaterInTemperature)
                    {
                        double? inlet = Recovery.WaterInTemperature.RoundedValue;
                        double? outlet = Recovery.WaterOutTemperature.RoundedValue;
                        bool deltaOutOfRange = inlet < outlet - uCalc.RECOVERY_WATER_DT_MAX || inlet > outlet - uCalc.RECOVERY_WATER_DT_MIN;
                        if (!Recovery.WaterInTemperature.HasError && !Recovery.WaterOutTemperature.HasError)
                        {
                            Recovery.WaterInTemperature.RaiseError(deltaOutOfRange ? BasicInputRow.Errors.DeltaTemperatureOutOfRange : BasicInputRow.Errors.None);
                        }

                        if (!deltaOutOfRange)
                        {
                            Recovery.WaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Recovery.WaterOutTemperature.IsInRange())
                            {
                                Recovery.WaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            }
                        }
                    }

                    if (basicInputRow == Recovery.WaterOutTemperature)
                    {
                        double? inlet = Recovery.WaterInTemperature.RoundedValue;
                        double? outlet = Recovery.WaterOutTemperature.RoundedValue;
                        bool deltaOutOfRange = inlet < outlet - uCalc.RECOVERY_WATER_DT_MAX || inlet > outlet - uCalc.RECOVERY_WATER_DT_MIN;
                        if (!Recovery.WaterOutTemperature.HasError && !Recovery.WaterInTemperature.HasError)
                        {
                            Recovery.WaterOutTemperature.RaiseError(deltaOutOfRange ? BasicInputRow.Errors.DeltaTemperatureOutOfRange : BasicInputRow.Errors.None);
                        }

                        if (!deltaOutOfRange)
                        {
                            Recovery.WaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Recovery.WaterInTemperature.IsInRange())
                            {
                                Recovery.WaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            }
                        }
                    }
                }

                // Booster uses the same inlet-below-outlet window as Recovery, built from its own
                // DT bounds.
                if (Booster.CalculationMethod.SelectedIndex == 0)
                {
                    if (basicInputRow == Booster.WaterInTemperature)
                    {
                        double? inlet = Booster.WaterInTemperature.RoundedValue;
                        double? outlet = Booster.WaterOutTemperature.RoundedValue;
                        bool deltaOutOfRange = inlet < outlet - uCalc.BOOSTER_WATER_DT_MAX || inlet > outlet - uCalc.BOOSTER_WATER_DT_MIN;
                        if (!Booster.WaterInTemperature.HasError && !Booster.WaterOutTemperature.HasError)
                        {
                            Booster.WaterInTemperature.RaiseError(deltaOutOfRange ? BasicInputRow.Errors.DeltaTemperatureOutOfRange : BasicInputRow.Errors.None);
                        }

                        if (!deltaOutOfRange)
                        {
                            Booster.WaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Booster.WaterOutTemperature.IsInRange())
                            {
                                Booster.WaterOutTemperature.RaiseError(deltaOutOfRange ? BasicInputRow.Errors.DeltaTemperatureOutOfRange : BasicInputRow.Errors.None);
                            }
                        }
                    }

                    if (basicInputRow == Booster.WaterOutTemperature)
                    {
                        double? inlet = Booster.WaterInTemperature.RoundedValue;
                        double? outlet = Booster.WaterOutTemperature.RoundedValue;
                        bool deltaOutOfRange = inlet < outlet - uCalc.BOOSTER_WATER_DT_MAX || inlet > outlet - uCalc.BOOSTER_WATER_DT_MIN;
                        if (!Booster.WaterOutTemperature.HasError && !Booster.WaterInTemperature.HasError)
                        {
                            Booster.WaterOutTemperature.RaiseError(deltaOutOfRange ? BasicInputRow.Errors.DeltaTemperatureOutOfRange : BasicInputRow.Errors.None);
                        }

                        if (!deltaOutOfRange)
                        {
                            Booster.WaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Booster.WaterInTemperature.IsInRange())
                            {
                                Booster.WaterInTemperature.RaiseError(deltaOutOfRange ? BasicInputRow.Errors.DeltaTemperatureOutOfRange : BasicInputRow.Errors.None);
                            }
                        }
                    }
                }
            }

            // The wet-bulb value follows the recovery dry-bulb temperature, but only while the
            // recovery circuit is visible.
            if (Recovery.Visible && sender == Recovery.AirTemperature)
            {
                Recovery.AirTemperatureWB.InputValue = Calculator.CalculateWetBulbAirTemperature(Recovery.AirTemperature.InputValue.Value);
            }
            // The first partload row mirrors the current air and leaving water temperatures. Both
            // inputs must hold values for the casts, and assigning the list back to DataRow passes
            // the edit through the property setter.
            if (Cooling.PartloadToggle.Checked && Cooling.PartloadBox.DataRow.Count > 0)
            {
                List<Aldenex.ChillerSelector.partLoad.AirToWaterGridRow> list = Cooling.PartloadBox.DataRow;
                list[0].AirTemperature = (double)Cooling.AirTemperature.InputValue;
                list[0].WaterOut = (double)Cooling.WaterOutTemperature.InputValue;
                Cooling.PartloadBox.DataRow = list;
            }


            // Recovery's partload row is synced only while the circuit is visible, the toggle is
            // on and the grid has rows.
            if (Recovery.Visible && Recovery.PartloadToggle.Checked && Recovery.PartloadBox.DataRow.Count > 0)
            {
                List<Aldenex.ChillerSelector.partLoad.AirToWaterGridRow> list = Recovery.PartloadBox.DataRow;
                list[0].AirTemperature = (double)Recovery.AirTemperature.InputValue;
                list[0].WaterOut = (double)Recovery.WaterOutTemperature.InputValue;
                Recovery.PartloadBox.DataRow = list;
            }

            // Booster's first partload row is refreshed under the same toggle and row-count
            // conditions, without a visibility check.
            if (Booster.PartloadToggle.Checked && Booster.PartloadBox.DataRow.Count > 0)
            {
                List<Aldenex.ChillerSelector.partLoad.AirToWaterGridRow> list = Booster.PartloadBox.DataRow;
                list[0].AirTemperature = (double)Recovery.AirTemperature.InputValue;
                list[0].WaterOut = (double)Booster.WaterOutTemperature.InputValue;
                Booster.PartloadBox.DataRow = list;
            }
        }

        /// <summary>
        /// Turning partload on calls the change handler with a null sender. That skips the per-row
        /// block and runs only the wet-bulb and partload sync, so the new grid's first row picks up
        /// the current conditions.
        /// </summary>
        private void partloadToggle_CheckedChange(object sender, BasicToggleRow.ToggledItem e)
        {
            if (e.Checked)
            {
                BIR_ValueChanged(null, null);
            }
        }

    }
}
