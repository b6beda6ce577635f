/*
 * Reads the operating-condition controls of the Check_WW panel and writes them into the unit data
 * passed in, plus the XP10 flag and the water-station data held on uCalc. The data falls into
 * cooling (or condenserless), heating and recovery sections, and each section gets a fresh Data
 * object, so nothing from a previous call survives. For each exchanger the code stores rounded
 * temperatures, a thermal step, a glycol type and percentage, and fouling. It then chooses a
 * calculation method and clears the fields that method leaves to be calculated. Part-load rows are
 * taken from one of two part-load boxes, depending on isAHRI, and their unused fields are cleared
 * to match. A single local glycolData helper is reused for every flow conversion, so its
 * percentage is always reset just before it is used.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;
using System.Data;

using MetroFramework.Controls;
using MetroFramework;

using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.partLoad;
using static Aldenex.ChillerSelector.Calculator;

namespace Magellano.Tools
{
    public partial class Check_WW : BackPanel
    {
        /// <summary>
        /// Fills unitDS from the current control values. It reads only the form and the session,
        /// and writes unitDS and uCalc. The heating block picks one of two side mappings, using
        /// isGasReversible and isHeatingOnly, and the recovery outer side is filled only when
        /// isPolyvalent is set.
        /// </summary>
        private void SetOperatingData(Calculator.sWWchiller unitDS)
        {
            // One glycol type, taken from the Glycol combo, is stamped on every exchanger in every
            // section.
            glycolData.GlycolType glycolType;
            // This helper is shared by all exchangers. Before each GetFlowCoefficient call its
            // GlycolPercentage is overwritten with the percentage of the exchanger being filled,
            // so the order of these assignments matters.
            glycolData glycolData = new glycolData();

            unitDS.Description = Description_Text.Text;

            // Index 1 selects glycol. Every other index, including -1 when nothing is selected,
            // means water.
            glycolType = Glycol.SelectedIndex == 1 ? glycolData.GlycolType.Glycol : glycolData.GlycolType.Water;
            glycolData.Glycol = glycolType;

            // When the EN14511 bottom button is active, the rule comes from the session's
            // whichEN14511. Otherwise LegacyAHRI is used.
            if (BottomButtonState(BottomButtons.EN14511)) unitDS.CalculationRule = zentaVio.MySession.Current.whichEN14511;
            else unitDS.CalculationRule = Calculator.CalculationRules.LegacyAHRI;

            // A metric entry is stored as it is. An imperial entry is treated as feet and
            // converted to meters. Both paths truncate to int: for example, 30 ft becomes 9.144 m,
            // which is stored as 9.
            if (mSystem_converter.IsMetricLength()) unitDS.Results.SoundPressureDistance = (int)this.BoxMethod.InputValue.Value;
            else unitDS.Results.SoundPressureDistance = (int)zentaVio.Generic.ConvertTo(BoxMethod.InputValue.Value, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter).Value;

            // When the gas option combo is hidden, the XP10 option is forced off, so a selection
            // left in the hidden control has no effect.
            if (optionalGasChoose.Visible) uCalc.hasOptionalXP10 = optionalGasChoose.SelectedIndex == 1;
            else uCalc.hasOptionalXP10 = false;

            // The new Data object replaces any cooling data left from an earlier call, including
            // its part-load list.
            unitDS.Results.Cooling = new WaterToWaterResults.Data();
            unitDS.Results.Cooling.ToDo = Cooling.Visible || this.CondenserLess.Visible;
            if (Cooling.Visible)
            {
                // Both temperatures are rounded to five decimals before the thermal step is
                // computed from them.
                unitDS.Results.Cooling.OuterExchanger.InletTemperature = Math.Round(this.Cooling.OuterWaterInTemperature.InputValue.Value, 5);
                unitDS.Results.Cooling.OuterExchanger.OutletTemperature = Math.Round(this.Cooling.OuterWaterOutTemperature.InputValue.Value, 5);
                // On the cooling outer side the step is outlet minus inlet: inlet 30 and outlet 35
                // give 5. The inner side below uses inlet minus outlet, so both steps are positive
                // when the outer water warms and the inner water cools.
                unitDS.Results.Cooling.OuterExchanger.ThermalStep = Math.Round(unitDS.Results.Cooling.OuterExchanger.OutletTemperature - unitDS.Results.Cooling.OuterExchanger.InletTemperature, 5);
                unitDS.Results.Cooling.OuterExchanger.GlycolType = glycolType;
                // The glycol entry is truncated to int and copied into glycolData, so the flow
                // conversion below uses this side's concentration.
                unitDS.Results.Cooling.OuterExchanger.Glycol = (int)this.Cooling.OuterGlycol.InputValue.Value;
                glycolData.GlycolPercentage = unitDS.Results.Cooling.OuterExchanger.Glycol;
                unitDS.Results.Cooling.OuterExchanger.Fouling = this.Cooling.OuterFouling.InputValue.Value;
                // Index 1 means the flow was entered. Any other index falls to the thermal branch.
                if (Cooling.OuterCalculationMethod.SelectedIndex == 1)
                {
                    unitDS.Results.Cooling.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                    unitDS.Results.Cooling.OuterExchanger.Flow = (int)this.Cooling.OuterWaterFlow.InputValue.Value;
                    // Converts the entered flow to an equivalent water flow by dividing by the
                    // coefficient at the outlet temperature. That temperature is still the entered
                    // value here, because it is cleared only on the next lines. For example, flow
                    // 1000 with coefficient 1.05 gives 952.38, truncated to 952. With 0% glycol
                    // the flow is copied unchanged.
                    if (glycolData.GlycolPercentage > 0) unitDS.Results.Cooling.OuterExchanger.Flow_no_glycol = (int)(unitDS.Results.Cooling.OuterExchanger.Flow / glycolData.GetFlowCoefficient(unitDS.Results.Cooling.OuterExchanger.OutletTemperature, true));
                    else unitDS.Results.Cooling.OuterExchanger.Flow_no_glycol = unitDS.Results.Cooling.OuterExchanger.Flow;
                    // In flow mode the outer outlet temperature and the step are cleared to 0.
                    // Only the inlet temperature and the flow remain as inputs.
                    unitDS.Results.Cooling.OuterExchanger.OutletTemperature = 0;
                    unitDS.Results.Cooling.OuterExchanger.ThermalStep = 0;
                }
                else
                {
                    unitDS.Results.Cooling.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Thermal;
                    // In thermal mode both flow fields are zeroed, so only the temperatures are
                    // carried.
                    unitDS.Results.Cooling.OuterExchanger.Flow = 0;
                    unitDS.Results.Cooling.OuterExchanger.Flow_no_glycol = 0;
                }
                // The inner exchanger repeats the outer steps with its own controls. glycolData
                // now takes the inner glycol percentage.
                unitDS.Results.Cooling.InnerExchanger.InletTemperature = Math.Round(this.Cooling.InnerWaterInTemperature.InputValue.Value, 5);
                unitDS.Results.Cooling.InnerExchanger.OutletTemperature = Math.Round(this.Cooling.InnerWaterOutTemperature.InputValue.Value, 5);
                unitDS.Results.Cooling.InnerExchanger.ThermalStep = Math.Round(unitDS.Results.Cooling.InnerExchanger.InletTemperature - unitDS.Results.Cooling.InnerExchanger.OutletTemperature, 5);
                unitDS.Results.Cooling.InnerExchanger.GlycolType = glycolType;
                unitDS.Results.Cooling.InnerExchanger.Glycol = (int)this.Cooling.InnerGlycol.InputValue.Value;
                glycolData.GlycolPercentage = unitDS.Results.Cooling.InnerExchanger.Glycol;
                unitDS.Results.Cooling.InnerExchanger.Fouling = this.Cooling.InnerFouling.InputValue.Value;
                if (Cooling.InnerCalculationMethod.SelectedIndex == 1)
                {
                    unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                    unitDS.Results.Cooling.InnerExchanger.Flow = (int)this.Cooling.InnerWaterFlow.InputValue.Value;
                    // The coefficient again uses the outlet temperature. On the inner side that
                    // value is kept, because flow mode clears the inlet instead.
                    if (glycolData.GlycolPercentage > 0) unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = (int)(unitDS.Results.Cooling.InnerExchanger.Flow / glycolData.GetFlowCoefficient(unitDS.Results.Cooling.InnerExchanger.OutletTemperature, true));
                    else unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = unitDS.Results.Cooling.InnerExchanger.Flow;
                    // The inner side in flow mode keeps its outlet temperature and clears the
                    // inlet and step, the reverse of the outer side.
                    unitDS.Results.Cooling.InnerExchanger.InletTemperature = 0;
                    unitDS.Results.Cooling.InnerExchanger.ThermalStep = 0;
                }
                else
                {
                    unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Thermal;
                    unitDS.Results.Cooling.InnerExchanger.Flow = 0;
                    unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = 0;
                }
                // The requested capacity is written only when its box is shown. Otherwise
                // Capacity_Asked keeps whatever the new Data object starts with.
                if (this.Cooling.OutCapacity.Visible)
                {
                    unitDS.Results.Cooling.Capacity_Asked = (int)this.Cooling.OutCapacity.InputValue.Value;
                    unitDS.Results.Cooling.Capacity_Asked_Tolerance = 0;
                }
                // The list is cleared first, so with the part-load toggle off no rows are left.
                unitDS.Results.Cooling.PartLoadData.Clear();
                if (Cooling.PartloadToggle.Checked)
                {
                    // isAHRI chooses the part-load box. The AHRI box receives glycol and fouling
                    // only. The other box also receives a flow or a thermal step for each side.
                    if (isAHRI)
                    {
                        Cooling.PartloadBox4AHRI.OuterGlycolType = glycolType;
                        Cooling.PartloadBox4AHRI.OuterGlycolValue = unitDS.Results.Cooling.OuterExchanger.Glycol;
                        Cooling.PartloadBox4AHRI.OuterFouling = unitDS.Results.Cooling.OuterExchanger.Fouling;
                        Cooling.PartloadBox4AHRI.InnerGlycolType = glycolType;
                        Cooling.PartloadBox4AHRI.InnerGlycolValue = unitDS.Results.Cooling.InnerExchanger.Glycol;
                        Cooling.PartloadBox4AHRI.InnerFouling = unitDS.Results.Cooling.InnerExchanger.Fouling;
                        // The DataRow list is assigned directly. The writes below go to its first
                        // element, so DataRow must return at least one row here.
                        unitDS.Results.Cooling.PartLoadData = Cooling.PartloadBox4AHRI.DataRow;

                        // Row 0 takes fouling_source on the outer side and fouling_user on the
                        // inner side, replacing whatever the box supplied.
                        unitDS.Results.Cooling.PartLoadData[0].OuterFouling = fouling_source;
                        unitDS.Results.Cooling.PartLoadData[0].InnerFouling = fouling_user;
                    }
                    else
                    {
                        Cooling.PartloadBox.OuterGlycolType = glycolType;
                        Cooling.PartloadBox.OuterGlycolValue = unitDS.Results.Cooling.OuterExchanger.Glycol;
                        Cooling.PartloadBox.OuterFouling = unitDS.Results.Cooling.OuterExchanger.Fouling;
                        // Uses the same index test as the full-load side. Flow mode passes the
                        // glycol-free flow, and thermal mode passes the thermal step.
                        if (Cooling.OuterCalculationMethod.SelectedIndex == 1) Cooling.PartloadBox.OuterWaterFlow = unitDS.Results.Cooling.OuterExchanger.Flow_no_glycol;
                        else Cooling.PartloadBox.OuterThermalStep = unitDS.Results.Cooling.OuterExchanger.ThermalStep;
                        Cooling.PartloadBox.InnerGlycolType = glycolType;
                        Cooling.PartloadBox.InnerGlycolValue = unitDS.Results.Cooling.InnerExchanger.Glycol;
                        Cooling.PartloadBox.InnerFouling = unitDS.Results.Cooling.InnerExchanger.Fouling;
                        // For the inner side the flow given to the box is also the glycol-free
                        // value, never the raw entry.
                        if (Cooling.InnerCalculationMethod.SelectedIndex == 1) Cooling.PartloadBox.InnerWaterFlow = unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol;
                        else Cooling.PartloadBox.InnerThermalStep = unitDS.Results.Cooling.InnerExchanger.ThermalStep;
                        unitDS.Results.Cooling.PartLoadData = Cooling.PartloadBox.DataRow;
                        // The rows are cleared to match the full-load data. A non-thermal outer
                        // side loses its step and outlet, and a non-thermal inner side loses its
                        // step and inlet.
                        if (unitDS.Results.Cooling.OuterExchanger.CalcMethod != WaterExchangerResultsData.CalcWith.Thermal)
                            unitDS.Results.Cooling.PartLoadData.ForEach(f => { f.OuterWaterDt = 0; f.OuterWaterOut = 0; });
                        if (unitDS.Results.Cooling.InnerExchanger.CalcMethod != WaterExchangerResultsData.CalcWith.Thermal)
                            unitDS.Results.Cooling.PartLoadData.ForEach(f => { f.InnerWaterDt = 0; f.InnerWaterIn = 0; });
                    }
                }
            }
            // In the condenserless layout the outer exchanger gets only a condensing temperature,
            // read from the OuterEvaporatingTemperature control. The inner exchanger is rewritten
            // from the CondenserLess controls; if Cooling is also visible, these values replace
            // the ones it wrote.
            if (CondenserLess.Visible)
            {
                unitDS.Results.Cooling.OuterExchanger.CondensingTemperature = Math.Round(this.CondenserLess.OuterEvaporatingTemperature.InputValue.Value, 5);
                unitDS.Results.Cooling.InnerExchanger.InletTemperature = Math.Round(this.CondenserLess.InnerWaterInTemperature.InputValue.Value, 5);
                unitDS.Results.Cooling.InnerExchanger.OutletTemperature = Math.Round(this.CondenserLess.InnerWaterOutTemperature.InputValue.Value, 5);
                // The inner step is inlet minus outlet, as in the cooling block: inlet 12 and
                // outlet 7 give 5.
                unitDS.Results.Cooling.InnerExchanger.ThermalStep = Math.Round(unitDS.Results.Cooling.InnerExchanger.InletTemperature - unitDS.Results.Cooling.InnerExchanger.OutletTemperature, 5);
                unitDS.Results.Cooling.InnerExchanger.GlycolType = glycolType;
                unitDS.Results.Cooling.InnerExchanger.Glycol = (int)this.CondenserLess.InnerGlycol.InputValue.Value;
                glycolData.GlycolPercentage = unitDS.Results.Cooling.InnerExchanger.Glycol;
                unitDS.Results.Cooling.InnerExchanger.Fouling = this.CondenserLess.InnerFouling.InputValue.Value;
                // The same flow or thermal handling as the cooling inner side. Flow mode converts
                // using the outlet temperature, then clears the inlet and step.
                if (CondenserLess.InnerCalculationMethod.SelectedIndex == 1)
                {
                    unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                    unitDS.Results.Cooling.InnerExchanger.Flow = (int)this.CondenserLess.InnerWaterFlow.InputValue.Value;
                    if (glycolData.GlycolPercentage > 0) unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = (int)(unitDS.Results.Cooling.InnerExchanger.Flow / glycolData.GetFlowCoefficient(unitDS.Results.Cooling.InnerExchanger.OutletTemperature, true));
                    else unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = unitDS.Results.Cooling.InnerExchanger.Flow;
                    unitDS.Results.Cooling.InnerExchanger.InletTemperature = 0;
                    unitDS.Results.Cooling.InnerExchanger.ThermalStep = 0;
                }
                else
                {
                    unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Thermal;
                    unitDS.Results.Cooling.InnerExchanger.Flow = 0;
                    unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = 0;
                }
            }

            unitDS.Results.Heating = new WaterToWaterResults.Data();
            unitDS.Results.Heating.ToDo = Heating.Visible;
            if (unitDS.Results.Heating.ToDo)
            {
                // This branch maps the Heating outer controls to OuterExchanger and the inner
                // controls to InnerExchanger. The else branch swaps the two sides.
                if (isGasReversible || isHeatingOnly)
                {
                    unitDS.Results.Heating.OuterExchanger.InletTemperature = Math.Round(this.Heating.OuterWaterInTemperature.InputValue.Value, 5);
                    unitDS.Results.Heating.OuterExchanger.OutletTemperature = Math.Round(this.Heating.OuterWaterOutTemperature.InputValue.Value, 5);
                    // Heating reverses the cooling signs: here the outer step is inlet minus
                    // outlet (10 in, 7 out gives 3), and the inner step below is outlet minus
                    // inlet.
                    unitDS.Results.Heating.OuterExchanger.ThermalStep = Math.Round(unitDS.Results.Heating.OuterExchanger.InletTemperature - unitDS.Results.Heating.OuterExchanger.OutletTemperature, 5);
                    unitDS.Results.Heating.OuterExchanger.GlycolType = glycolType;
                    unitDS.Results.Heating.OuterExchanger.Glycol = (int)this.Heating.OuterGlycol.InputValue.Value;
                    glycolData.GlycolPercentage = unitDS.Results.Heating.OuterExchanger.Glycol;
                    unitDS.Results.Heating.OuterExchanger.Fouling = this.Heating.OuterFouling.InputValue.Value;
                    // Heating offers a third method. Index 1 is flow, index 2 is condensing
                    // temperature, and anything else is thermal.
                    if (Heating.OuterCalculationMethod.SelectedIndex == 1)
                    {
                        unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                        unitDS.Results.Heating.OuterExchanger.Flow = (int)this.Heating.OuterWaterFlow.InputValue.Value;
                        // The coefficient is taken at the entered outlet temperature, before it is
                        // cleared below.
                        if (glycolData.GlycolPercentage > 0) unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = (int)(unitDS.Results.Heating.OuterExchanger.Flow / glycolData.GetFlowCoefficient(unitDS.Results.Heating.OuterExchanger.OutletTemperature, true));
                        else unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = unitDS.Results.Heating.OuterExchanger.Flow;
                        unitDS.Results.Heating.OuterExchanger.OutletTemperature = 0;
                        unitDS.Results.Heating.OuterExchanger.ThermalStep = 0;
                    }
                    else if(Heating.OuterCalculationMethod.SelectedIndex == 2)
                    {
                        // Condensing-temperature mode clears the outlet temperature and step as
                        // flow mode does. No flow is read, so Flow and Flow_no_glycol keep the new
                        // Data object's values.
                        unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.CondensingTemperature;
                        unitDS.Results.Heating.OuterExchanger.OutletTemperature = 0;
                        unitDS.Results.Heating.OuterExchanger.ThermalStep = 0;
                    }
                    else
                    {
                        unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Thermal;
                        unitDS.Results.Heating.OuterExchanger.Flow = 0;
                        unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = 0;
                    }

                    unitDS.Results.Heating.InnerExchanger.InletTemperature = Math.Round(this.Heating.InnerWaterInTemperature.InputValue.Value, 5);
                    unitDS.Results.Heating.InnerExchanger.OutletTemperature = Math.Round(this.Heating.InnerWaterOutTemperature.InputValue.Value, 5);
                    // The inner step is outlet minus inlet: 40 in and 45 out give 5.
                    unitDS.Results.Heating.InnerExchanger.ThermalStep = Math.Round(unitDS.Results.Heating.InnerExchanger.OutletTemperature - unitDS.Results.Heating.InnerExchanger.InletTemperature, 5);
                    unitDS.Results.Heating.InnerExchanger.GlycolType = glycolType;
                    unitDS.Results.Heating.InnerExchanger.Glycol = (int)this.Heating.InnerGlycol.InputValue.Value;
                    glycolData.GlycolPercentage = unitDS.Results.Heating.InnerExchanger.Glycol;
                    unitDS.Results.Heating.InnerExchanger.Fouling = this.Heating.InnerFouling.InputValue.Value;
                    if (Heating.InnerCalculationMethod.SelectedIndex == 1)
                    {
                        unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                        unitDS.Results.Heating.InnerExchanger.Flow = (int)this.Heating.InnerWaterFlow.InputValue.Value;
                        if (glycolData.GlycolPercentage > 0) unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = (int)(unitDS.Results.Heating.InnerExchanger.Flow / glycolData.GetFlowCoefficient(unitDS.Results.Heating.InnerExchanger.OutletTemperature, true));
                        else unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = unitDS.Results.Heating.InnerExchanger.Flow;
                        // As on the cooling inner side, flow mode keeps the outlet temperature and
                        // clears the inlet.
                        unitDS.Results.Heating.InnerExchanger.InletTemperature = 0;
                        unitDS.Results.Heating.InnerExchanger.ThermalStep = 0;
                    }
                    else if (Heating.InnerCalculationMethod.SelectedIndex == 2)
                    {
                        // On the inner side, condensing mode clears the inlet rather than the
                        // outlet, matching the inner flow case.
                        unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.CondensingTemperature;
                        unitDS.Results.Heating.InnerExchanger.InletTemperature = 0;
                        unitDS.Results.Heating.InnerExchanger.ThermalStep = 0;
                    }
                    else
                    {
                        unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Thermal;
                        unitDS.Results.Heating.InnerExchanger.Flow = 0;
                        unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = 0;
                    }
                    // The list is cleared so no rows remain when the toggle is off.
                    unitDS.Results.Heating.PartLoadData.Clear();
                    if (Heating.PartloadToggle.Checked)
                    {
                        if (isAHRI)
                        {
                            // In heating, the AHRI box receives only glycol type and value.
                            // Fouling arrives through row 0 below.
                            Heating.PartloadBox4AHRI.OuterGlycolType = glycolType;
                            Heating.PartloadBox4AHRI.OuterGlycolValue = unitDS.Results.Heating.OuterExchanger.Glycol;
                            Heating.PartloadBox4AHRI.InnerGlycolType = glycolType;
                            Heating.PartloadBox4AHRI.InnerGlycolValue = unitDS.Results.Heating.InnerExchanger.Glycol;
                            unitDS.Results.Heating.PartLoadData = Heating.PartloadBox4AHRI.DataRow;

                            // Row 0 gets fouling_source on the outer side and fouling_user on the
                            // inner side, the same as cooling.
                            unitDS.Results.Heating.PartLoadData[0].OuterFouling = fouling_source;
                            unitDS.Results.Heating.PartLoadData[0].InnerFouling = fouling_user;
                        }
                        else
                        {
                            Heating.PartloadBox.OuterGlycolType = glycolType;
                            Heating.PartloadBox.OuterGlycolValue = unitDS.Results.Heating.OuterExchanger.Glycol;
                            // Only index 1 passes the flow. Index 2 falls to the else branch and
                            // passes ThermalStep, which condensing mode has set to 0.
                            if (Heating.OuterCalculationMethod.SelectedIndex == 1) Heating.PartloadBox.OuterWaterFlow = unitDS.Results.Heating.OuterExchanger.Flow_no_glycol;
                            else Heating.PartloadBox.OuterThermalStep = unitDS.Results.Heating.OuterExchanger.ThermalStep;
                            Heating.PartloadBox.InnerGlycolType = glycolType;
                            Heating.PartloadBox.InnerGlycolValue = unitDS.Results.Heating.InnerExchanger.Glycol;
                            if (Heating.InnerCalculationMethod.SelectedIndex == 1) Heating.PartloadBox.InnerWaterFlow = unitDS.Results.Heating.InnerExchanger.Flow_no_glycol;
                            else Heating.PartloadBox.InnerThermalStep = unitDS.Results.Heating.InnerExchanger.ThermalStep;
                            unitDS.Results.Heating.PartLoadData = Heating.PartloadBox.DataRow;
                            // This clearing covers both flow and condensing modes, because it
                            // tests only for a method other than Thermal.
                            if (unitDS.Results.Heating.OuterExchanger.CalcMethod != WaterExchangerResultsData.CalcWith.Thermal)
                                unitDS.Results.Heating.PartLoadData.ForEach(f => { f.OuterWaterDt = 0; f.OuterWaterOut = 0; });
                            if (unitDS.Results.Heating.InnerExchanger.CalcMethod != WaterExchangerResultsData.CalcWith.Thermal)
                                unitDS.Results.Heating.PartLoadData.ForEach(f => { f.InnerWaterDt = 0; f.InnerWaterIn = 0; });
                        }
                    }
                }
                else
                {
                    // Swapped mapping: the Heating inner controls fill OuterExchanger, and the
                    // outer controls fill InnerExchanger. Each exchanger follows the method combo
                    // of the control side it was read from.
                    unitDS.Results.Heating.OuterExchanger.InletTemperature = Math.Round(this.Heating.InnerWaterInTemperature.InputValue.Value, 5);
                    unitDS.Results.Heating.OuterExchanger.OutletTemperature = Math.Round(this.Heating.InnerWaterOutTemperature.InputValue.Value, 5);
                    // The step is outlet minus inlet, the inner-side rule, because these values
                    // come from the inner controls.
                    unitDS.Results.Heating.OuterExchanger.ThermalStep = Math.Round(unitDS.Results.Heating.OuterExchanger.OutletTemperature - unitDS.Results.Heating.OuterExchanger.InletTemperature, 5);
                    unitDS.Results.Heating.OuterExchanger.GlycolType = glycolType;
                    unitDS.Results.Heating.OuterExchanger.Glycol = (int)Heating.InnerGlycol.InputValue.Value;
                    glycolData.GlycolPercentage = unitDS.Results.Heating.OuterExchanger.Glycol;
                    unitDS.Results.Heating.OuterExchanger.Fouling = this.Heating.InnerFouling.InputValue.Value;
                    if (Heating.InnerCalculationMethod.SelectedIndex == 1)
                    {
                        unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                        unitDS.Results.Heating.OuterExchanger.Flow = (int)this.Heating.InnerWaterFlow.InputValue.Value;
                        // The coefficient uses the outlet temperature, which this branch keeps,
                        // because flow mode clears the inlet.
                        if (glycolData.GlycolPercentage > 0) unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = (int)(unitDS.Results.Heating.OuterExchanger.Flow / glycolData.GetFlowCoefficient(unitDS.Results.Heating.OuterExchanger.OutletTemperature, true));
                        else unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = unitDS.Results.Heating.OuterExchanger.Flow;
                        // Following the inner-side pattern, OuterExchanger clears its inlet and
                        // step and keeps its outlet.
                        unitDS.Results.Heating.OuterExchanger.InletTemperature = 0;
                        unitDS.Results.Heating.OuterExchanger.ThermalStep = 0;
                    }
                    else if (Heating.InnerCalculationMethod.SelectedIndex == 2)
                    {
                        unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.CondensingTemperature;
                        unitDS.Results.Heating.OuterExchanger.InletTemperature = 0;
                        unitDS.Results.Heating.OuterExchanger.ThermalStep = 0;
                    }
                    else
                    {
                        unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Thermal;
                        unitDS.Results.Heating.OuterExchanger.Flow = 0;
                        unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = 0;
                    }

                    // InnerExchanger is filled from the Heating outer controls. Its step is inlet
                    // minus outlet, the outer-side rule.
                    unitDS.Results.Heating.InnerExchanger.InletTemperature = Math.Round(this.Heating.OuterWaterInTemperature.InputValue.Value, 5);
                    unitDS.Results.Heating.InnerExchanger.OutletTemperature = Math.Round(this.Heating.OuterWaterOutTemperature.InputValue.Value, 5);
                    unitDS.Results.Heating.InnerExchanger.ThermalStep = Math.Round(unitDS.Results.Heating.InnerExchanger.InletTemperature - unitDS.Results.Heating.InnerExchanger.OutletTemperature, 5);
                    unitDS.Results.Heating.InnerExchanger.GlycolType = glycolType;
                    unitDS.Results.Heating.InnerExchanger.Glycol = (int)Heating.OuterGlycol.InputValue.Value;
                    glycolData.GlycolPercentage = unitDS.Results.Heating.InnerExchanger.Glycol;
                    unitDS.Results.Heating.InnerExchanger.Fouling = this.Heating.OuterFouling.InputValue.Value;
                    if (Heating.OuterCalculationMethod.SelectedIndex == 1)
                    {
                        unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                        unitDS.Results.Heating.InnerExchanger.Flow = (int)this.Heating.OuterWaterFlow.InputValue.Value;
                        if (glycolData.GlycolPercentage > 0) unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = (int)(unitDS.Results.Heating.InnerExchanger.Flow / glycolData.GetFlowCoefficient(unitDS.Results.Heating.InnerExchanger.OutletTemperature, true));
                        else unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = unitDS.Results.Heating.InnerExchanger.Flow;
                        // Following the outer-side pattern, flow mode clears the outlet and step
                        // and keeps the inlet.
                        unitDS.Results.Heating.InnerExchanger.OutletTemperature = 0;
                        unitDS.Results.Heating.InnerExchanger.ThermalStep = 0;
                    }
                    else if(Heating.OuterCalculationMethod.SelectedIndex == 2)
                    {
                        unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.CondensingTemperature;
                        unitDS.Results.Heating.InnerExchanger.OutletTemperature = 0;
                        unitDS.Results.Heating.InnerExchanger.ThermalStep = 0;
                    }
                    else
                    {
                        unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Thermal;
                        unitDS.Results.Heating.InnerExchanger.Flow = 0;
                        unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = 0;
                    }

                    // The list is cleared so a toggle left off yields no rows.
                    unitDS.Results.Heating.PartLoadData.Clear();
                    if (Heating.PartloadToggle.Checked)
                    {
                        if (isAHRI)
                        {
                            // The box is filled in the form's orientation: its outer side gets
                            // InnerExchanger's glycol and its inner side gets OuterExchanger's.
                            // SwapExchangers then turns the rows into unitDS orientation.
                            Heating.PartloadBox4AHRI.OuterGlycolType = glycolType;
                            Heating.PartloadBox4AHRI.OuterGlycolValue = unitDS.Results.Heating.InnerExchanger.Glycol;
                            Heating.PartloadBox4AHRI.InnerGlycolType = glycolType;
                            Heating.PartloadBox4AHRI.InnerGlycolValue = unitDS.Results.Heating.OuterExchanger.Glycol;
                            unitDS.Results.Heating.PartLoadData = Heating.PartloadBox4AHRI.DataRow.SwapExchangers();
                            // Only rows with Load == 100 keep InnerWaterOut, set to
                            // InnerExchanger.OutletTemperature. Every other row gets NaN.
                            unitDS.Results.Heating.PartLoadData.Where(o => o.Load == 100).ToList().ForEach(f => f.InnerWaterOut = unitDS.Results.Heating.InnerExchanger.OutletTemperature);
                            unitDS.Results.Heating.PartLoadData.Where(o => o.Load != 100).ToList().ForEach(f => f.InnerWaterOut = double.NaN);

                            // The fouling is swapped as well: outer takes fouling_user and inner
                            // takes fouling_source, the reverse of cooling.
                            unitDS.Results.Heating.PartLoadData[0].OuterFouling = fouling_user;
                            unitDS.Results.Heating.PartLoadData[0].InnerFouling = fouling_source;
                        }
                        else
                        {
                            Heating.PartloadBox.OuterGlycolType = glycolType;
                            Heating.PartloadBox.OuterGlycolValue = unitDS.Results.Heating.InnerExchanger.Glycol;
                            // The test uses the inner method combo, which governs OuterExchanger
                            // in this branch, and checks != 0, so both flow and condensing modes
                            // pass a flow. That flow is the raw OuterWaterFlow entry cast to int,
                            // not a glycol-free value.
                            if (Heating.InnerCalculationMethod.SelectedIndex != 0) Heating.PartloadBox.OuterWaterFlow = (int)Heating.OuterWaterFlow.InputValue.Value;
                            else Heating.PartloadBox.OuterThermalStep = unitDS.Results.Heating.OuterExchanger.ThermalStep;
                            Heating.PartloadBox.InnerGlycolType = glycolType;
                            Heating.PartloadBox.InnerGlycolValue = unitDS.Results.Heating.OuterExchanger.Glycol;
                            // The same pattern for the box's inner side: a non-zero outer method
                            // passes the raw InnerWaterFlow entry, and index 0 passes
                            // InnerExchanger's step.
                            if (Heating.OuterCalculationMethod.SelectedIndex != 0) Heating.PartloadBox.InnerWaterFlow = (int)Heating.InnerWaterFlow.InputValue.Value;
                            else Heating.PartloadBox.InnerThermalStep = unitDS.Results.Heating.InnerExchanger.ThermalStep;
                            // Swapping brings the rows into unitDS orientation before the clearing
                            // below, so the clearing follows the exchangers as stored.
                            unitDS.Results.Heating.PartLoadData = Heating.PartloadBox.DataRow.SwapExchangers();
                            // This clearing follows what was zeroed above in this branch. A
                            // non-thermal OuterExchanger drops its step and inlet, and a
                            // non-thermal InnerExchanger drops its step and outlet.
                            if (unitDS.Results.Heating.OuterExchanger.CalcMethod != WaterExchangerResultsData.CalcWith.Thermal)
                                unitDS.Results.Heating.PartLoadData.ForEach(f => { f.OuterWaterDt = 0; f.OuterWaterIn = 0; });
                            if (unitDS.Results.Heating.InnerExchanger.CalcMethod != WaterExchangerResultsData.CalcWith.Thermal)
                                unitDS.Results.Heating.PartLoadData.ForEach(f => { f.InnerWaterDt = 0; f.InnerWaterOut = 0; });
                        }
                    }
                }
            }

            unitDS.Results.Recovery = new WaterToWaterResults.Data();
            unitDS.Results.Recovery.ToDo = Recovery.Visible;
            if (unitDS.Results.Recovery.ToDo)
            {
                // The outer side is filled only when isPolyvalent is set. Otherwise OuterExchanger
                // keeps what the new Data object starts with.
                if (isPolyvalent)
                {
                    unitDS.Results.Recovery.OuterExchanger.InletTemperature = Math.Round(this.Recovery.OuterWaterInTemperature.InputValue.Value, 5);
                    unitDS.Results.Recovery.OuterExchanger.OutletTemperature = Math.Round(this.Recovery.OuterWaterOutTemperature.InputValue.Value, 5);
                    // The outer step is inlet minus outlet, as in heating.
                    unitDS.Results.Recovery.OuterExchanger.ThermalStep = Math.Round(unitDS.Results.Recovery.OuterExchanger.InletTemperature - unitDS.Results.Recovery.OuterExchanger.OutletTemperature, 5);
                    unitDS.Results.Recovery.OuterExchanger.GlycolType = glycolType;
                    unitDS.Results.Recovery.OuterExchanger.Glycol = (int)this.Recovery.OuterGlycol.InputValue.Value;
                    glycolData.GlycolPercentage = unitDS.Results.Recovery.OuterExchanger.Glycol;
                    unitDS.Results.Recovery.OuterExchanger.Fouling = this.Recovery.OuterFouling.InputValue.Value;
                    if (Recovery.OuterCalculationMethod.SelectedIndex == 1)
                    {
                        unitDS.Results.Recovery.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                        unitDS.Results.Recovery.OuterExchanger.Flow = (int)this.Recovery.OuterWaterFlow.InputValue.Value;
                        // The coefficient is read at the entered outlet temperature, before that
                        // temperature is cleared on the next line.
                        if (glycolData.GlycolPercentage > 0) unitDS.Results.Recovery.OuterExchanger.Flow_no_glycol = (int)(unitDS.Results.Recovery.OuterExchanger.Flow / glycolData.GetFlowCoefficient(unitDS.Results.Recovery.OuterExchanger.OutletTemperature, true));
                        else unitDS.Results.Recovery.OuterExchanger.Flow_no_glycol = unitDS.Results.Recovery.OuterExchanger.Flow;
                        unitDS.Results.Recovery.OuterExchanger.OutletTemperature = 0;
                        unitDS.Results.Recovery.OuterExchanger.ThermalStep = 0;
                    }
                    else
                    {
                        unitDS.Results.Recovery.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Thermal;
                        unitDS.Results.Recovery.OuterExchanger.Flow = 0;
                        unitDS.Results.Recovery.OuterExchanger.Flow_no_glycol = 0;
                    }
                }

                // The inner side is always filled whenever recovery is to be done.
                unitDS.Results.Recovery.InnerExchanger.InletTemperature = Math.Round(this.Recovery.InnerWaterInTemperature.InputValue.Value, 5);
                unitDS.Results.Recovery.InnerExchanger.OutletTemperature = Math.Round(this.Recovery.InnerWaterOutTemperature.InputValue.Value, 5);
                // The step is outlet minus inlet: 40 in and 45 out give 5.
                unitDS.Results.Recovery.InnerExchanger.ThermalStep = Math.Round(unitDS.Results.Recovery.InnerExchanger.OutletTemperature - unitDS.Results.Recovery.InnerExchanger.InletTemperature, 5);
                // This raw flow assignment is temporary. Both branches below overwrite
                // Flow_no_glycol.
                unitDS.Results.Recovery.InnerExchanger.Flow_no_glycol = (int)this.Recovery.InnerWaterFlow.InputValue.Value;
                unitDS.Results.Recovery.InnerExchanger.GlycolType = glycolType;
                unitDS.Results.Recovery.InnerExchanger.Glycol = (int)this.Recovery.InnerGlycol.InputValue.Value;
                glycolData.GlycolPercentage = unitDS.Results.Recovery.InnerExchanger.Glycol;
                unitDS.Results.Recovery.InnerExchanger.Fouling = this.Recovery.InnerFouling.InputValue.Value;
                if (Recovery.InnerCalculationMethod.SelectedIndex == 1)
                {
                    // Unlike the other inner sides, flow mode here keeps the inlet temperature and
                    // the step.
                    unitDS.Results.Recovery.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                    unitDS.Results.Recovery.InnerExchanger.Flow = (int)this.Recovery.InnerWaterFlow.InputValue.Value;
                    // glycolData now holds the recovery inner glycol. With 0% glycol the flow is
                    // copied unchanged.
                    if (glycolData.GlycolPercentage > 0) unitDS.Results.Recovery.InnerExchanger.Flow_no_glycol = (int)(unitDS.Results.Recovery.InnerExchanger.Flow / glycolData.GetFlowCoefficient(unitDS.Results.Recovery.InnerExchanger.OutletTemperature, true));
                    else unitDS.Results.Recovery.InnerExchanger.Flow_no_glycol = unitDS.Results.Recovery.InnerExchanger.Flow;
                }
                else
                {
                    unitDS.Results.Recovery.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Thermal;
                    unitDS.Results.Recovery.InnerExchanger.Flow = 0;
                    unitDS.Results.Recovery.InnerExchanger.Flow_no_glycol = 0;
                }
            }

            uCalc.WSTdata = new Calculator.sWaterStation();
            uCalc.WSTdata.ToDo = WST_title.Checked;
            if(uCalc.WSTdata.ToDo)
            {
                uCalc.WSTdata.Results.FreeCooling.DryCooler.InletTemperature = Math.Round(this.WaterStation.OuterWaterInTemperature.InputValue.Value, 5);
                uCalc.WSTdata.Results.FreeCooling.DryCooler.OutletTemperature = Math.Round(this.WaterStation.OuterWaterOutTemperature.InputValue.Value, 5);
                // The dry-cooler step is inlet minus outlet, e.g. 15 in and 10 out give 5.
                uCalc.WSTdata.Results.FreeCooling.DryCooler.ThermalStep = Math.Round(uCalc.WSTdata.Results.FreeCooling.DryCooler.InletTemperature - uCalc.WSTdata.Results.FreeCooling.DryCooler.OutletTemperature, 5);
                uCalc.WSTdata.Results.FreeCooling.DryCooler.GlycolType = glycolType;
                // The glycol percentages come from the Cooling outer and inner glycol controls,
                // not from WaterStation. No flow conversion is done here.
                uCalc.WSTdata.Results.FreeCooling.DryCooler.Glycol = (int)Cooling.OuterGlycol.InputValue.Value;
                // The plant side gets only an inlet temperature and glycol. Its outlet and step
                // are not set here.
                uCalc.WSTdata.Results.FreeCooling.Plant.InletTemperature = Math.Round(this.WaterStation.InnerWaterInTemperature.InputValue.Value, 5);
                uCalc.WSTdata.Results.FreeCooling.Plant.GlycolType = glycolType;
                uCalc.WSTdata.Results.FreeCooling.Plant.Glycol = (int)Cooling.InnerGlycol.InputValue.Value;
                // backupPump is 1 without a backup pump and 2 with one, and it is added to both
                // pump codes.
                int backupPump = 1;
                if (withBackupPump.Checked) backupPump = 2;
                // Each code is the pump combo index times 2 plus backupPump. With user pump index
                // 1, dry pump index 0 and a backup, the string becomes "WST xx F°P4D2". Without a
                // backup it becomes "WST xx F°P3D1".
                uCalc.WSTdata.UnitCode = string.Format("WST xx F°P{0}D{1}", (WST_usrPump.SelectedIndex * 2) + backupPump, (WST_dryPump.SelectedIndex * 2) + backupPump);
            }
        }
    }
}
