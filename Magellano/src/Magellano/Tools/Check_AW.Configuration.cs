/*
 * Reacts to a change of a configurator option on the air-to-water check panel: it recomputes
 * per-unit flags from the unit info and the chosen options, refreshes accessories, prices, EGR
 * item texts and download buttons, then shows or hides the cooling, heating, free-cooling,
 * evaporator-less and recovery sections and rebuilds their part-load grids. All of this happens in
 * one pass through config_Changed, and e.FiredKey decides which parts run. The value "calculation"
 * skips the accessory, price and part-load rebuilds, while "heat_recovery", "size" and "fan_group"
 * trigger specific resets. The flags are members of the partial class and are first set from the
 * unit info. The large unit switch may then override them, and it must run before the visibility
 * block, because that block reads the flags it sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Resources;
using Aldenex;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.partLoad;
using zentaVio;
using valnoLio;
using Patagames.Pdf.Net;
using System.Windows.Forms;
using static Aldenex.ChillerSelector.Calculator;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class Check_AW : BackPanel
    {
        /// <summary>
        /// Event handler for an option change coming from ConfigBuilder. e.FiredKey names the key
        /// that fired, and the rest of the method compares it against fixed key names.
        /// </summary>
        private void config_Changed(object sender, ConfigBuilder.OptionArgs e)
        {
            // Set true only by the few unit cases in the switch that offer an alternative gas. At
            // the end it decides whether optionalGasChoose is shown.
            bool hasOptionalGas = false;
            // Two copies of the chosen options. kitOptions goes to the anti-vibration kit lookup and
            // wiringOptions to the wiring diagram lookup. Both have a fixed 12 slots, so more than 12
            // chosen options would overflow the copy loop below.
            string[] kitOptions = new string[12];
            string[] wiringOptions = new string[12];


            // The panel title follows the commercial code, so it changes whenever the
            // configuration produces a new code.
            Title = config.CommercialCode;
            // Cleared on every call, so only the unit cases in the switch that assign a new array
            // keep a list of rows to update. Without this, the list from an earlier unit would
            // carry over.
            updateOnChange = null;

            #region Variables set up
            /* 
             * 
             * Utilizzate sicuramente prima di e) che viene utilizzato solo quando selezionano un'opzione
             */

            hideCooling = !uCalc.UnitInfo.HasCoolingMode();
            // Both flags are inverted capabilities: a unit without a cooling mode gets hideCooling
            // true, and that later hides the Cooling section and the operation mode selector.
            hideHeating = !uCalc.UnitInfo.HasHeatingMode();

            isEvaporatorLess = uCalc.UnitInfo.Type == UnitInfos.Types.EvaporatorLess;
            // GlycolFree units also count as free-cooling here, so they get the free-cooling low
            // air note below as well as the glycol-free handling.
            isFreeCooling = uCalc.UnitInfo.Type == UnitInfos.Types.FreeCooling ||
                            uCalc.UnitInfo.Type == UnitInfos.Types.GlycolFree;
            isGlycolFree = uCalc.UnitInfo.Type == UnitInfos.Types.GlycolFree;
            // The inverter heat pump type is grouped with the plain heat pump, so both show the
            // Heating section and the operation mode selector.
            isHeatPump = uCalc.UnitInfo.Type == UnitInfos.Types.HeatPump ||
                         uCalc.UnitInfo.Type == UnitInfos.Types.HeatPumpInverter;

            // Starts false on each call. Only the unit cases that check the "plumbing" option can
            // set it true.
            hasDoubleRing = false;
            // "D" on heat_recovery means partial and "T" means total in this code. Several unit
            // cases in the switch overwrite hasPartialRecovery from the "application" option
            // instead.
            hasPartialRecovery = config.IsValue("heat_recovery", "D");
            hasTotalRecovery = config.IsValue("heat_recovery", "T");

            isDucted = uCalc.UnitInfo.IsDucted;
            showRequiredPressure = uCalc.UnitInfo.HasAirStaticPressure;
            hasElectricHeater = false;

            isPolyvalent = uCalc.UnitInfo.Type == UnitInfos.Types.Polyvalent;

            // Read once here; if set, it later strips the T28 to T31 buttons from ShowButtons.
            disableEN14511 = uCalc.UnitInfo.DisableEN14511;
            hasAHRIHeatingValues = false;

            // Set true on every call by this method; nothing below changes it.
            disableEnvelopeLegend = true;

            // Defaults to true. The polyvalent unit cases replace it with the partial recovery
            // flag.
            syncGlycols = true;
            #endregion

            #region Unit based ON CONFIGURATION CHANGED #####################################################################
            // Skipped when the event comes from a calculation, so accessories, prices and EGR
            // texts are rebuilt only on a real option change.
            if (e.FiredKey != "calculation")
            {
                // Accessories
                BottomButtonEnable(BottomButtons.Accessories, Aldenex.Configurator.ConfigHelpers.Accessory.HasAccessories(this.config.UnitCode, this.config.CommercialCode));
                // Replaces the accessory list of the previous configuration with the one for the
                // current unit and commercial code, passing null as the third argument.
                this.UnitAccessories = Aldenex.Configurator.ConfigHelpers.Accessory.LoadAccessories(this.config.UnitCode, this.config.CommercialCode, null);

                // Price
                UpdatePrices();

                // EGR item texts carry a "#" placeholder from the Defs resources, which is
                // replaced either with nothing or with a price.
                if (this.EGR.Visible)
                {
                    // With no Italian unit rate, or with a partial rate, prices are not shown and
                    // any price suffix is taken out. Otherwise a per-item price is computed.
                    if (this.config.UnitRateIta == 0 || this.config.UnitRatePartial)
                    {
                        // Strips prices only if the last item already shows a "€", so the texts
                        // are not rewritten on every change when they are already plain.
                        if (this.EGR.Items[this.EGR.Items.Count() - 1].Contains("€")) // Rimuovi prezzi
                        {
                            // Starts at index 1, so the first item's text is never rewritten in
                            // either branch.
                            for (int i = 1; i < EGR.Value.Length; i++)
                            {
                                string val = EGR.Value[i].ToString();
                                // Rebuilds the text from the resource rather than editing the
                                // shown text; for example a resource "X#" becomes "X".
                                EGR.SetItemTextByIndex(Common.ResX(Common.ResM.Defs, val, null).Replace("#", string.Empty), i);
                            }
                        }
                    }
                    else
                    {
                        // Costo EGR al metro
                        if (UnitData == null)
                            UnitData = new sAWchiller();

                        // UnitData is kept between calls, so its codes are refreshed here before
                        // GetUnitData fills it by reference.
                        UnitData.UnitCode = this.unit_code;
                        UnitData.CommercialCode = this.config.CommercialCode;

                        // When GetUnitData returns false, the EGR texts are left as they were and
                        // no price is computed.
                        if (this.uCalc.GetUnitData(ref UnitData, false))
                        {
                            for (int i = 1; i < EGR.Value.Length; i++)
                            {
                                string val = EGR.Value[i].ToString();
                                // The price depends on the unit code, the rate, the compressor
                                // count from the freshly loaded unit data, and the item value. For
                                // a price of 120, "X#" is shown as "X (120 €)".
                                double price = Aldenex.ChillerSelector.Calculator.GetEGRprice(this.unit_code, this.config.UnitRateIta, this.UnitData.GeneralData.CoolingCircuit.CompressorNumber, val);
                                EGR.SetItemTextByIndex(Common.ResX(Common.ResM.Defs, val, null).Replace("#", " (" + price.ToString() + " €)"), i);
                            }
                        }
                    }

                }
            }
            #endregion

            #region Changed Early ON CONFIGURATION #####################################################################

            // The recovery preset switches only when heat_recovery itself fired. Any value other
            // than "D" selects the TotalRecovery preset.
            if (e.FiredKey == "heat_recovery")
            {
                if (hasPartialRecovery)
                    Recovery.Preset = BasicAWbox.Presets.PartialRecovery;
                else
                    Recovery.Preset = BasicAWbox.Presets.TotalRecovery;
            }

            // Niente if su size==20 perchè sono 2 modelli con max 27bar e una che imposta 20bar di static pressure
            if (RequiredPressure.Visible && e.FiredKey == "size")
            {
                // Visible here is still the value from the previous call, because
                // RequiredPressure.Visible is only reassigned further down. A size change resets
                // the pressure input to 0.
                RequiredPressure.Setup(0);
            }
            #endregion

            #region Calculation ON CONFIGURATION CHANGED #####################################################################
            // One counter fills both arrays in step, so kitOptions and wiringOptions hold the same
            // options in the same slots before the plumbing edit.
            int counter = 0;
            foreach (string et in config.GetChosenOptions())
            {
                kitOptions[counter] = et;
                wiringOptions[counter++] = et;
            }

            // A two-character plumbing code other than "00" is cut to its first character for the
            // wiring diagram lookup only. For example, "09" becomes "0" in wiringOptions while kitOptions
            // keeps "09". This assumes GetKeyIndex matches the position in GetChosenOptions.
            if (config.GetKey("plumbing").Length == 2 && !config.IsValue("plumbing", "00"))
            {
                wiringOptions[config.GetKeyIndex("plumbing")] = config.GetKey("plumbing").Substring(0, 1);
            }

            // Pads the unused slots with empty strings so both lookups receive no null entries.
            // With 7 chosen options, slots 7 to 11 become empty. With exactly 12, nothing is
            // padded.
            if (counter < kitOptions.Length)
            {
                for (; counter < kitOptions.Length; counter++)
                {
                    kitOptions[counter] = string.Empty;
                    wiringOptions[counter] = string.Empty;
                }
            }

            // The switch uses the result of ConfigHelpers.RemoveTwinSuffix(unit_code). Most cases
            // pass to UpdateBasicInputRows the input rows that this unit needs. Some also set
            // flags or presets. A code with no case changes nothing here.
            switch (ConfigHelpers.RemoveTwinSuffix(unit_code))
            {
                case "ANK_1812_HP":
                case "ANL_1811_CO":
                case "ANL_1811_HP":
                case "ANL_1903_CO":
                case "ANL_1903_HP":
                    UpdateBasicInputRows(Cooling.WaterOutTemperature);
                    break;
                case "ANKI_1603_HP":
                    UpdateBasicInputRows(Heating.AirTemperature, Heating.WaterOutTemperature);
                    break;
                case "ANKI_1903_60HZ_HP":

                    // Only on a size change: the delta_factor item is passed in a list to
                    // UpdateOptions for the commercial code, and its value is then read. When the
                    // first calculation method is selected, heating water in is derived as water
                    // out minus that value. For example, 45 minus 5 gives 40.
                    if (e.FiredKey == "size")
                    {
                        control_item delta_factor = new control_item();

                        uCalc.UpdateOptions(config.CommercialCode, new List<Aldenex.ChillerSelector.Calculator.control_item> { delta_factor });

                        if (Heating.CalculationMethod.SelectedIndex == 0)
                        {
                            Heating.WaterInTemperature.InputValue = Heating.WaterOutTemperature.InputValue - delta_factor.value;
                        }
                    }

                    // Set on every call for this unit, whatever key fired.
                    hasAHRIHeatingValues = true;
                    break;
                case "ANL_1812_CO": //One
                case "ANL_2205_CO":
                case "ANL_1812_HP":
                case "ANL_1910_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "ANLI_HP":     //One
                    UpdateBasicInputRows(Cooling.WaterOutTemperature, Heating.AirTemperature, Heating.WaterOutTemperature);
                    break;
                case "BNS_60HZ_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    hasOptionalGas = true;
                    break;
                case "BRB_1504_60HZ_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "BRB_1504_60HZ_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);
                    break;
                case "BRL_60HZ_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "BRL_60HZ_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);
                    break;
                case "BRP_60HZ_PO":
                    // For this unit, partial recovery comes from the "application" option being
                    // "2", replacing the value taken from heat_recovery.
                    hasPartialRecovery = config.IsValue("application", "2");
                    break;
                case "BSG_2012_60HZ_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "BSM_1501_60HZ_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    hasOptionalGas = true;
                    break;
                case "BSM_2607_60HZ_CO":
                    // Forces the TotalRecovery preset on every call for this unit, not only when
                    // heat_recovery fires.
                    Recovery.Preset = BasicAWbox.Presets.TotalRecovery;
                    break;
                case "BSM_2607_60HZ_FC":
                    UpdateBasicInputRows(Cooling.AirTemperature);
                    break;
                case "BSMI_1707_60HZ_CO":
                case "BSMI_1707_60HZ_FC":
                    UpdateBasicInputRows(Cooling.AirTemperature);
                    hasOptionalGas = true;
                    break;
                case "CL_CO":
                case "CL_HP":
                    UpdateBasicInputRows(RequiredPressure, Cooling.WaterOutTemperature);
                    break;
                case "CL_EL":
                    UpdateBasicInputRows(RequiredPressure);
                    break;
                case "NLC_1508_CO":
                case "NLC_1707_60HZ_CO":     // Twin
                    UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    // The rows to update on change are the same three that were just refreshed.
                    updateOnChange = new BasicInputRow[] { RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature };
                    break;
                case "NLC_1503_HP":
                case "NLC_1707_60HZ_HP":     // Twin
                    UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);
                    updateOnChange = new BasicInputRow[] { RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature };
                    break;
                case "NPG_2303_PO":
                    Recovery.HidePartload = false;
                    // syncGlycols is taken from hasPartialRecovery before the next line overwrites
                    // it. Here it reflects heat_recovery "D", while the NRP cases copy it after
                    // reading "application".
                    syncGlycols = hasPartialRecovery;
                    hasPartialRecovery = config.IsValue("application", "2");
                    UpdateBasicInputRows(Cooling.AirTemperature, Heating.WaterOutTemperature, Recovery.WaterOutTemperature);
                    break;
                case "NRB_1803_CO":
                case "NRB_2205S_CO":
                case "NRB_2502S_60HZ_CO":
                case "NRG_2002_CO":
                case "NRG_2205S_CO":
                case "NRGI_2002_CO":
                case "NRGI_2205_CO":
                    // Double ring applies here only when plumbing is "09".
                    hasDoubleRing = config.IsValue("plumbing", "09");
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);
                    break;
                case "NRG_2101_FC":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "NRB_1910_EL":
                case "NRB_2205S_EL":
                case "NRB_1411_EL":
                case "NRB_2205L_EL":
                    UpdateBasicInputRows(EvaporatorLess.AirTemperature, EvaporatorLess.CondensingTemperature);
                    break;
                case "NRB_1411_CO":
                case "NRB_2205L_CO":
                case "NRB_1704_ST_CO":
                case "NRB_2205_ST_CO":
                case "NRB_1811_60HZ_CO":    // Arcade
                case "NRG_2106_CO":        // Delta
                case "NRG_2205L_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);
                    break;
                case "NRB_1704_FC":
                case "NRB_1705_GF":
                case "NRB_1811_60HZ_FC":    // Arcade
                case "NRG_2307_FC":
                case "NRG_2307_GF":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "NRB_1809_HP":
                case "NRB_2412S_60HZ_HP":
                case "NRB_1412_HP":
                case "NRB_1811_60HZ_HP":    // Arcade
                case "NRG_2002_HP":
                case "NRG_2109_HP":
                case "NRG_2607_HP":        // Delta
                case "NRGI_2002_HP":
                    hasDoubleRing = config.IsValue("plumbing", "09");
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);
                    break;
                case "NRB_1704_ST_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);
                    break;
                case "NRC_CO":
                case "NRC_HP":
                    UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "NRK_1507_HP":
                case "NRK_1706_60HZ_HP":
                    // These units set only the rows to update on change and do not call
                    // UpdateBasicInputRows.
                    updateOnChange = new BasicInputRow[] { Recovery.WaterOutTemperature, Cooling.AirTemperature };
                    break;
                case "NRL_CO":
                case "NRL_60HZ_CO":
                    // Either plumbing "09" or "10" gives a double ring for these units. Both
                    // checks run because of the non-short-circuit |.
                    hasDoubleRing = config.IsValue("plumbing", "09") | config.IsValue("plumbing", "10");
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);
                    break;
                case "NRL_EL":
                    UpdateBasicInputRows(EvaporatorLess.AirTemperature);
                    break;
                case "NRL_HP":
                case "NRL_60HZ_HP":
                    hasDoubleRing = config.IsValue("plumbing", "09") | config.IsValue("plumbing", "10");
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);
                    break;
                case "NRL_FC":
                case "NRL_GF":
                case "NRL_60HZ_FC":
                    UpdateBasicInputRows(Cooling.WaterOutTemperature);
                    break;
                case "NRP_PO":
                case "NRP_60HZ_PO":
                    hasPartialRecovery = config.IsValue("application", "2");
                    syncGlycols = hasPartialRecovery;
                    break;
                case "NRP_1907_PO":
                case "NRP_1907_ST_PO":
                    // Enabling the recovery part-load here lets the recovery grid block below
                    // build its grid for this unit.
                    Recovery.HidePartload = false;

                    hasPartialRecovery = config.IsValue("application", "2");
                    syncGlycols = hasPartialRecovery;
                    UpdateBasicInputRows(Cooling.AirTemperature);
                    break;
                case "NRV_1605_CO":
                case "NRV_2205_CO":
                case "NRV_1605_FC":
                    UpdateBasicInputRows(Cooling.AirTemperature);
                    break;
                case "NS_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "NS_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Heating.AirTemperature, Cooling.WaterOutTemperature);
                    hasOptionalGas = true;
                    break;
                case "NS_FC":
                case "NS_GF":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "NSG_1609_CO":     // Delta
                case "NSG_2205_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);
                    break;
                case "NSM_1407_CO":     // Arcade
                case "NSM_2205_CO":
                case "NSM_1505_FC":
                case "NSM_1505_GF":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    hasOptionalGas = true;
                    break;
                case "NSM_2610_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "NSMI_1603_CO":        // Arcade
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    hasOptionalGas = true;
                    break;
                case "NSMI_2610_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "NSMI_1603_FC":        // Arcade
                    UpdateBasicInputRows(Cooling.AirTemperature);
                    hasOptionalGas = true;
                    break;
                case "NSMJ_2506_CO":        // Arcade Delta
                case "NSMJ_2506_FC":        // Arcade Delta
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "NYB_1511_60HZ_CO":
                    // A fan_group change resets the required pressure input to 0 before the rows
                    // are refreshed.
                    if (e.FiredKey == "fan_group")
                    {
                        RequiredPressure.Setup(0);
                    }

                    UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    // This overrides the HasAirStaticPressure value from the unit info: the
                    // pressure row is shown only for fan group "M".
                    showRequiredPressure = config.IsValue("fan_group", "M"); // solo M, non più ST e MA.
                    break;
                case "NYB_1511_60HZ_FC":
                    if (e.FiredKey == "fan_group")
                    {
                        RequiredPressure.Setup(0);
                    }
                    UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature);
                    showRequiredPressure = config.IsValue("fan_group", "M"); // solo M, non più ST e MA.
                    break;
                case "NYBI_2104_60HZ_CO":
                case "NYBI_2104_60HZ_FC":
                    if (e.FiredKey == "fan_group")
                    {
                        RequiredPressure.Setup(0);
                    }

                    UpdateBasicInputRows(RequiredPressure);
                    showRequiredPressure = config.IsValue("fan_group", "M"); // M Medium, A High Static Press.
                    break;
                case "NYG_2308_60HZ_CO":
                case "NYG_2308_60HZ_FC":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "NYG_2307_60HZ_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.AirTemperature);
                    break;
                case "NYGM_2310_60HZ_CO":
                case "NYGM_2310_60HZ_FC":
                    UpdateBasicInputRows(Cooling.WaterOutTemperature);
                    break;
                case "NYGM_2310_60HZ_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature,
                        Heating.AirTemperature, Heating.WaterOutTemperature);
                    break;
                case "NYP_2307_60HZ_PO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Heating.AirTemperature);
                    break;
                case "PNP_2607_PO":     // Arcade Delta
                    Recovery.HidePartload = false;
                    hasPartialRecovery = config.IsValue("application", "2");
                    syncGlycols = hasPartialRecovery;
                    break;
                case "PRG_2406_HP":
                    hasDoubleRing = config.IsValue("plumbing", "09");

                    UpdateBasicInputRows(Cooling.WaterOutTemperature, Heating.AirTemperature);
                    break;
                case "PRGI_2605_HP":
                    hasDoubleRing = config.IsValue("plumbing", "09");

                    UpdateBasicInputRows(Cooling.WaterOutTemperature);
                    break;
                case "PRM_2402_HP":
                    hasDoubleRing = config.IsValue("plumbing", "09");

                    UpdateBasicInputRows(Cooling.WaterOutTemperature);
                    break;
                case "SRA_HP":
                case "SRP_HP":
                    // The electric heater flag follows the "heaters" option being "R".
                    hasElectricHeater = config.IsValue("heaters", "R");
                    UpdateBasicInputRows(Heating.WaterInTemperature, Heating.WaterOutTemperature);
                    updateOnChange = new BasicInputRow[] { Heating.WaterInTemperature, Heating.WaterOutTemperature };
                    break;
                case "TBA_1903_CO":
                case "TBA_1904_FC":
                case "TBG_1904_CO":
                case "TBG_1904_FC":
                case "TBA_2507_CO":
                case "TBA_2507_FC":
                case "TBG_2507_CO":
                case "TBG_2507_FC":
                case "TBA_2412_60HZ_CO":
                case "TBA_2501_60HZ_FC":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                case "TXA_2608_CO":
                case "TXA_2608_FC":
                case "TXA_2608_GF":
                case "TXG_2608_CO":
                case "TXG_2608_FC":
                case "TXG_2608_GF":
                    // setTargetCapacity runs before the rows are refreshed for these units.
                    setTargetCapacity();
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
                    break;
                default:
                    break;
            }

            // Runs once per switch into glycol-free. After the preset becomes GlycolFree, later
            // calls skip this, so the glycol rows are not hidden again.
            if (isGlycolFree && FreeCooling.Preset != BasicAWbox.Presets.GlycolFree)
            {
                Glycol.Visible = false;
                Cooling.Glycol.Visible = false;
                FreeCooling.Preset = BasicAWbox.Presets.GlycolFree;
            }

            // The note is set only while it is empty, so a note already present is not replaced.
            if (isFreeCooling && string.IsNullOrEmpty(Cooling.LowAirTemperature.TextNote))
            {
                Cooling.LowAirTemperature.TextNote = Common.ResX(Common.ResM.Lang, "FreeCoolingLowAirTemp_Analysis", null);
            }

            // Downloads
            BottomButtonEnable(BottomButtons.AntivibrationKits, Generic.GetAntiVibrationKit(this.unit_code, kitOptions, ref anti_vibrations));
            // Always enabled. The diagram list is filled separately, using the shortened plumbing
            // code in wiringOptions.
            BottomButtonEnable(BottomButtons.WiringDiagrams, true); // Wiring diagram download by size (test weight)
            // wiring_diagrams is filled by reference from wiringOptions, the copy where a
            // two-character plumbing code is shortened.
            Generic.GetWiringDiagrams(this.unit_code, wiringOptions, ref wiring_diagrams);
            // Each CAD export button is enabled only when a document is found. BIM uses the full
            // chosen options, while DWG uses the list from GetDwgConfig.
            BottomButtonEnable(BottomButtons.exportBIM, Generic.GetCadDocument(this.unit_code, "BIM", config.GetChosenOptions().ToArray()) != null);
            BottomButtonEnable(BottomButtons.exportDWG, Generic.GetCadDocument(this.unit_code, "DWG", GetDwgConfig()) != null);

            // The operation mode selector is shown only for heat pumps that also have a cooling
            // mode. The polyvalent block below can still hide it.
            operationMode.Visible = isHeatPump & !hideCooling;
            optionalGasChoose.Visible = hasOptionalGas;
            #endregion

            if (disableEN14511)
            {
                // Clears the T28 to T31 bits and keeps all others. A ShowButtons value holding T28
                // and TechnicalDoc ends with only TechnicalDoc.
                this.ShowButtons &= ~BottomButtons.T28 & ~BottomButtons.T29 & ~BottomButtons.T30 & ~BottomButtons.T31;
            }
        
            BottomButtonEnable(BottomButtons.TechnicalDoc, Generic.hasTechnicalDocument(this.unit_code));

            #region UI visible prop setup ##############################

            // Visibility
            RequiredPressure.Visible = showRequiredPressure;
            // Assigned after the switch because several cases change the flags these lines read.
            // Cooling is hidden for evaporator-less units and for units without a cooling mode.
            Cooling.Visible = !isEvaporatorLess & !hideCooling;
            EvaporatorLess.Visible = isEvaporatorLess;
            FreeCooling.Visible = isFreeCooling | isGlycolFree;
            // Heating is shown for heat pumps and polyvalent units, even though hideHeating was
            // computed above.
            Heating.Visible = isHeatPump | isPolyvalent;
            // Recovery is shown when either recovery flag is set, including a partial flag taken
            // from the "application" option.
            Recovery.Visible = hasPartialRecovery | hasTotalRecovery;

            #endregion

            // Index 1 cannot be combined with partial recovery here. The user is warned and the
            // selection moves to index 2, even if the selector is hidden.
            if (operationMode.SelectedIndex == 1 && hasPartialRecovery)
            {
                MessageBox.Show(this.FindForm(), Selection.alert_DesuperHeaterWithCooling, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                operationMode.SelectedIndex = 2;
            }

            if (isHeatPump)
            {
                // Heat pumps never show the height above sea level input in the Cooling section.
                Cooling.HeightASL.Visible = false;
            }

            #region Calculation prepare ON CONFIGURATION CHANGED #####################################################################

            // Part-load grids are rebuilt only for a visible section and only when the event is
            // not a calculation. A hidden section always gets its part-load hidden.
            if (Cooling.Visible)
            {
                if (e.FiredKey != "calculation") // Rebuild Partload Module
                {
                    if (uCalc.CanPartload())
                    {
                        Cooling.HidePartload = false;
                        // isAHRI picks the grid variant. The AHRI grid takes water delta limits
                        // and a locked first row, while the plain grid takes a thermal step.
                        if (isAHRI)
                        {
                            Cooling.PartloadBox4AHRI.IsFirstRowLocked = true;
                            // The fifth argument is the default water delta, derived from the
                            // maximum water in minus the maximum water out.
                            Cooling.PartloadBox4AHRI.Setup(Cooling.AirTemperature.MinimumValue.Value,
                                                        Cooling.AirTemperature.MaximumValue.Value,
                                                        Cooling.WaterOutTemperature.MinimumValue.Value,
                                                        Cooling.WaterOutTemperature.MaximumValue.Value,
                                                        Cooling.WaterInTemperature.MaximumValue.Value - Cooling.WaterOutTemperature.MaximumValue.Value,
                                                        uCalc.COOLING_WATER_DT_MIN,
                                                        uCalc.COOLING_WATER_DT_MAX, false);

                            // A default row is added only when the grid is empty, so rows entered
                            // by the user survive a reconfiguration.
                            if (Cooling.PartloadBox4AHRI.DataRow.Count == 0)
                            {
                                var defaultRows = new List<AirToWaterGridRow>();
                                // The cooling default row returns warmer water: water in is water
                                // out plus the delta. For example, 7 plus 5 gives 12.
                                defaultRows.Add(new AirToWaterGridRow { Load = 100, AirTemperature = uCalc.COOLING_AIR, WaterIn = uCalc.COOLING_WATER_OUT + uCalc.COOLING_WATER_DT, WaterOut = uCalc.COOLING_WATER_OUT });
                                Cooling.PartloadBox4AHRI.WaterFlow = 0;
                                Cooling.PartloadBox4AHRI.DataRow = defaultRows;
                            }
                        }
                        else
                        {
                            Cooling.PartloadBox.Setup(Cooling.AirTemperature.MinimumValue.Value,
                                                        Cooling.AirTemperature.MaximumValue.Value,
                                                        Cooling.WaterOutTemperature.MinimumValue.Value,
                                                        Cooling.WaterOutTemperature.MaximumValue.Value, false);

                            if (Cooling.PartloadBox.DataRow.Count == 0)
                            {
                                var defaultRows = new List<AirToWaterGridRow>();
                                defaultRows.Add(new AirToWaterGridRow
                                {
                                    Load = 100,
                                    AirTemperature = Cooling.AirTemperature.InputValue.Value,
                                    WaterOut = Cooling.WaterOutTemperature.InputValue.Value,
                                    Locked = true
                                });

                                // The cooling thermal step uses the maximum values, while heating
                                // and recovery use the current input values.
                                Cooling.PartloadBox.ThermalStep = Cooling.WaterInTemperature.MaximumValue.Value - Cooling.WaterOutTemperature.MaximumValue.Value;
                                Cooling.PartloadBox.DataRow = defaultRows;
                            }
                        }
                    }
                    else
                    {
                        Cooling.HidePartload = true;
                    }

                    // Compares the raw unit_code, not the twin-stripped one. It hides cooling
                    // part-load for users who are neither IsFunzionario nor IsDistributore, even
                    // if it was just enabled.
                    if (unit_code == "ANKI_1603_HP" && !MySession.Current.User.IsFunzionario() && !MySession.Current.User.IsDistributore())
                    {
                        Cooling.HidePartload = true;
                    }
                }
            }
            else
            {
                Cooling.HidePartload = true;
            }

            if (Heating.Visible)
            {
                if (e.FiredKey != "calculation") // Rebuild Partload Module
                {
                    if (uCalc.CanPartload())
                    {
                        Heating.HidePartload = false;
                        if (isAHRI)
                        {
                            Heating.PartloadBox4AHRI.IsFirstRowLocked = true;
                            // The heating water delta comes from the current inputs, water out
                            // minus water in. For example, 45 minus 40 gives 5.
                            Heating.PartloadBox4AHRI.Setup(Heating.AirTemperature.MinimumValue.Value,
                                                        Heating.AirTemperature.MaximumValue.Value,
                                                        Heating.WaterOutTemperature.MinimumValue.Value,
                                                        Heating.WaterOutTemperature.MaximumValue.Value,
                                                        Heating.WaterOutTemperature.InputValue.Value - Heating.WaterInTemperature.InputValue.Value,
                                                        uCalc.HEATING_WATER_DT_MIN,
                                                        uCalc.HEATING_WATER_DT_MAX, false);

                            if (Heating.PartloadBox4AHRI.DataRow.Count == 0)
                            {
                                var defaultRows = new List<AirToWaterGridRow>();
                                // The heating default row is the reverse of cooling: water in is
                                // water out minus the delta.
                                defaultRows.Add(new AirToWaterGridRow { Load = 100, AirTemperature = uCalc.HEATING_AIR, WaterIn = uCalc.HEATING_WATER_OUT - uCalc.HEATING_WATER_DT, WaterOut = uCalc.HEATING_WATER_OUT });
                                Heating.PartloadBox4AHRI.WaterFlow = 0;
                                Heating.PartloadBox4AHRI.DataRow = defaultRows;
                            }
                        }
                        else
                        {
                            Heating.PartloadBox.Setup(Heating.AirTemperature.MinimumValue.Value,
                                                        Heating.AirTemperature.MaximumValue.Value,
                                                        Heating.WaterOutTemperature.MinimumValue.Value,
                                                        Heating.WaterOutTemperature.MaximumValue.Value, false);

                            if (Heating.PartloadBox.DataRow.Count == 0)
                            {
                                var defaultRows = new List<AirToWaterGridRow>();
                                defaultRows.Add(new AirToWaterGridRow
                                {
                                    Load = 100,
                                    AirTemperature = Heating.AirTemperature.InputValue.Value,
                                    WaterOut = Heating.WaterOutTemperature.InputValue.Value,
                                    Locked = true
                                });

                                Heating.PartloadBox.ThermalStep = Heating.WaterOutTemperature.InputValue.Value - Heating.WaterInTemperature.InputValue.Value;
                                Heating.PartloadBox.DataRow = defaultRows;
                            }
                        }
                    }
                    else
                    {
                        Heating.HidePartload = true;
                    }

                    // With no cooling section shown, the heating section drops its flow-as-cooling
                    // option.
                    if (!Cooling.Visible)
                        Heating.RemoveFlowAsCooling();

                    if (unit_code == "ANKI_1603_HP" && !MySession.Current.User.IsFunzionario() && !MySession.Current.User.IsDistributore())
                    {
                        Heating.HidePartload = true;
                    }
                }
            }
            else
            {
                Heating.HidePartload = true;
            }

            // Recovery part-load is built only for polyvalent units with a visible recovery
            // section, on a non-calculation event, and only while the plain recovery grid is still
            // empty. That emptiness check also gates the AHRI path.
            if (Recovery.PartloadBox.DataRow.Count == 0 & isPolyvalent && e.FiredKey != "calculation" && Recovery.Visible)
            {
                // Recovery.HidePartload is cleared only by some unit cases in the switch. For
                // other units it keeps its earlier value, which can block the build and lead to
                // the else branch.
                if (uCalc.CanPartload() & !Recovery.HidePartload)
                {
                    if (isAHRI)
                    {
                        Recovery.PartloadBox4AHRI.IsFirstRowLocked = true;
                        Recovery.PartloadBox4AHRI.Setup(Recovery.AirTemperature.MinimumValue.Value,
                                                    Recovery.AirTemperature.MaximumValue.Value,
                                                    Recovery.WaterOutTemperature.MinimumValue.Value,
                                                    Recovery.WaterOutTemperature.MaximumValue.Value,
                                                    Recovery.WaterOutTemperature.InputValue.Value - Recovery.WaterInTemperature.InputValue.Value,
                                                    uCalc.RECOVERY_WATER_DT_MIN,
                                                    uCalc.RECOVERY_WATER_DT_MAX, false);

                        if (Recovery.PartloadBox4AHRI.DataRow.Count == 0)
                        {
                            var defaultRows = new List<AirToWaterGridRow>();
                            defaultRows.Add(new AirToWaterGridRow { Load = 100, AirTemperature = uCalc.RECOVERY_AIR, WaterIn = uCalc.RECOVERY_WATER_OUT - uCalc.RECOVERY_WATER_DT, WaterOut = uCalc.RECOVERY_WATER_OUT });
                            Recovery.PartloadBox4AHRI.WaterFlow = 0;
                            Recovery.PartloadBox4AHRI.DataRow = defaultRows;
                        }
                    }
                    else
                    {
                        Recovery.PartloadBox.Setup(Recovery.AirTemperature.MinimumValue.Value,
                                                    Recovery.AirTemperature.MaximumValue.Value,
                                                    Recovery.WaterOutTemperature.MinimumValue.Value,
                                                    Recovery.WaterOutTemperature.MaximumValue.Value, false);

                        if (Recovery.PartloadBox.DataRow.Count == 0)
                        {
                            var defaultRows = new List<AirToWaterGridRow>();
                            defaultRows.Add(new AirToWaterGridRow
                            {
                                Load = 100,
                                AirTemperature = Recovery.AirTemperature.InputValue.Value,
                                WaterOut = Recovery.WaterOutTemperature.InputValue.Value,
                                Locked = true
                            });

                            Recovery.PartloadBox.ThermalStep = Recovery.WaterOutTemperature.InputValue.Value - Recovery.WaterInTemperature.InputValue.Value;
                            Recovery.PartloadBox.DataRow = defaultRows;
                        }

                    }
                }
                else
                {
                    Recovery.HidePartload = true;
                }

                // Runs whether or not the part-load grid was built.
                Recovery.RemoveFlowAsCooling();
            }

            // Polyvalent units relabel the recovery section as DHWside, show its air inputs and
            // force operation mode index 2. The selector is then hidden, so the user cannot change
            // that mode.
            if (isPolyvalent)
            {
                Heating.RemoveFlowAsCooling();
                this.Recovery.title.Text = Selection.DHWside;
                this.Recovery.AirTemperature.Visible = true;
                this.Recovery.AirTemperatureWB.Visible = true;
                if (operationMode.Visible)
                {
                    operationMode.SelectedIndex = 2;
                    operationMode.Visible = false;
                }
            }

            // Re-runs the selection handler with the current item, so the sections that depend on
            // the operation mode match the configuration just applied. This is skipped when the
            // selector is hidden.
            if (operationMode.Visible)
            {
                operationMode_ItemChanged(operationMode, new BasicComboRow.SelectedItem { NewIndex = operationMode.SelectedIndex, NewText = operationMode.SelectItem, NewValue = operationMode.SelectedValue });
            }

        }

        #endregion
    }
}
