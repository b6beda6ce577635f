/*
 * Rates an air-cooled cooling-and-heating unit with unit code "NRL" for a commercial code chosen
 * by the caller. Init binds a configuration engine and Setup sets the temperature limits.
 * GetUnitData then decodes the code into the cached result object ke, loading pumps, reference
 * conditions, drawing and weights only when the code changes, and on each call runs
 * calcWorkingModes, which passes polynomial coefficients and operating envelopes to an AirToWater
 * calculation. The DCPXon flag from that calculation, together with the fan, version and recovery
 * options, later drives TechnicalDocument and GetNotes. UpdateOptions clamps three input controls
 * to the same limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Selection.air_to_water
{
    class NRL_HP : _Base
    {
        
        /// <summary>
        /// Commercial code whose data is currently cached in ke. GetUnitData compares against it to
        /// skip reloading, and sets it back to empty on any load failure so the next call starts
        /// over.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Read from the engine once per new code and passed, with unit code and size, to both
        /// curve reads (the ESEER override and calcWorkingModes).
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Both voltages are 230 when the power_supply key is "1" and 400 otherwise. unitVolt also
        /// selects the pump list, and both go to AirToWater.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Only the Checking value changes behaviour here, by narrowing limits in UpdateCoolTBS and
        /// UpdateHeatTwout.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Set from the plumbing code on each new commercial code. It picks which ESEER curve entry
        /// is used when the unit has pumps.
        /// </summary>
        private bool highPressurePump;
        /// <summary>
        /// Filled by Setup. loadEnvelopes looks up one entry by the application key and uses its
        /// slicers to split the cooling envelopes.
        /// </summary>
        private Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();
        /// <summary>
        /// Builds a private engine from unit_code and gives it the commercial code. With
        /// isEngineLinked false, later methods keep pushing each new code into it. BindToMatches is
        /// on only for Checking selections.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NRL";
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere. With isEngineLinked true, GetUnitData, UpdateOptions
        /// and GetEnvelopes never overwrite its CommercialCode. The selection type is taken from
        /// BindToMatches by numeric value: 1 when set, 0 otherwise.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = "NRL";
            selType = (zentaVio.Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets the limits and defaults that every other method reads: a minimum, maximum and
        /// default for air temperature, water outlet and water temperature difference in each mode.
        /// They feed the reference conditions in GetUnitData, the control clamping and the UnitInfo
        /// records built in calcWorkingModes.
        /// </summary>
        private void Setup()
        {
            base.COOLING_AIR_MIN = -10.0;
            base.COOLING_AIR_MAX = 46.0;
            base.COOLING_AIR = 35.0;
            base.COOLING_WATER_OUT_MIN = 4.0;
            base.COOLING_WATER_OUT_MAX = 18.0;
            base.COOLING_WATER_OUT = 7.0;
            base.COOLING_WATER_DT_MIN = 3.0;
            base.COOLING_WATER_DT_MAX = 10.0;
            base.COOLING_WATER_DT = 5.0;
            base.HEATING_AIR_MIN = -15.0;
            base.HEATING_AIR_MAX = 42.0;
            base.HEATING_AIR = 7.0;
            base.HEATING_WATER_OUT_MIN = 25.0;
            base.HEATING_WATER_OUT_MAX = 55.0;
            base.HEATING_WATER_OUT = 45.0;
            base.HEATING_WATER_DT_MIN = 3.0;
            base.HEATING_WATER_DT_MAX = 10.0;
            base.HEATING_WATER_DT = 5.0;
            base.RECOVERY_WATER_OUT_MIN = 35.0;
            base.RECOVERY_WATER_OUT_MAX = 65.0;
            base.RECOVERY_WATER_OUT = 50.0;
            base.RECOVERY_WATER_DT_MIN = 3.0;
            base.RECOVERY_WATER_DT_MAX = 15.0;
            base.RECOVERY_WATER_DT = 5.0;
            base.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            base.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            base.UnitInfo.IsGasReversible = true;
            // These two entries are the only ones that the application key can match in
            // loadEnvelopes.
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("X", 4, 1));
        }

        /// <summary>
        /// Fills unitDS for its commercial code and returns true when ke holds no error messages. A
        /// repeat call with the same code reuses ke, while a new code reloads everything. With
        /// CalculateToo false no working modes are calculated, but the ESEER override and DCPXon
        /// clearing still run, and unitDS always ends up referring to ke.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            zentaVio.Generic.ISDIAGRAMS sDiag;
            // Same code as the last successful load: the cached ke is reused, and the engine's
            // code is only refreshed when the engine is privately owned.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Copies the cached data into unitDS while keeping its pumps. If ke already
                    // carries messages, they are handed to unitDS and the call stops before any
                    // calculation.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // New code: unitDS becomes the cached object and its code becomes the cache key
                // before anything is loaded, so each early return below has to clear oldComCode
                // again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                // populate the Config Engine
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Reading the size is also the first parse of the code. A ParsingCodeError here
                // leaves nothing loaded and forces a reload on the next call.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // get the specific instructions for that model
                unitVersion = unitConfig.ReadDbSearchVersion();

                ke.ClearData();
                // Plumbing codes 03, 04, 07, 08, P3 and P4 set the high-pressure flag. Any other
                // code, including 00 for no pumps, clears it.
                string plumbing = unitConfig.GetKey("plumbing");
                if (plumbing == "03" | plumbing == "04" | plumbing == "07" | plumbing == "08" | plumbing == "P3" | plumbing == "P4")
                {
                    highPressurePump = true;
                }
                else
                    highPressurePump = false;




                if (unitConfig.GetKey("power_supply") == "1")
                {
                    unitVolt = 230;
                    nominalVolt = 230;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }


                // Loads stored data for the unit code, version and heat_recovery key. On failure a
                // non-clearable DataLoading message is added, the cache key is reset and false is
                // returned.
                if (ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null, null) == false)
                {
                    ke.Messages.Add(new zentaVio.Generic.CalculationMessage { message = zentaVio.Generic.eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }



                // A "1" power supply zeroes FLA and LRA. This must come before loadPlumbingData,
                // which adds pump currents only to values already above zero, so here they stay
                // zero.
                if (unitConfig.IsValue("power_supply", "1"))
                {
                    ke.GeneralData.Electrics.FLA = 0;
                    ke.GeneralData.Electrics.LRA = 0;
                }



                // set reference conditions
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Derived reference water temperatures: cooling inlet 7 + 5 = 12 with outlet 7;
                // heating inlet 45 − 5 = 40 with outlet 45. The heating wet-bulb air temperature
                // on the next lines is 7 − 1 = 6.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // The drawing is chosen by size band: up to 0350 recessed fans, up to 0650 inline,
                // up to 1250 exposed for version A or E and inline otherwise, and exposed above
                // that. "_SP" is appended when the technical space is not empty, so size 0800,
                // version E, empty space gives "Square_ExposedFans_QEe.jpg".
                if (unitConfig.IsSizeEqualToOrLessThan("0350"))
                { ke.GeneralData.Dimensions.DrawingName = $"Square_RecessedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; } 
                else if (unitConfig.IsSizeEqualToOrLessThan("0650"))
                { ke.GeneralData.Dimensions.DrawingName = $"Square_InlineFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; }
                else if (unitConfig.IsSizeEqualToOrLessThan("1250"))
                {
                    if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
                    { ke.GeneralData.Dimensions.DrawingName = $"Square_ExposedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; }
                    else
                    { ke.GeneralData.Dimensions.DrawingName = $"Square_InlineFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; }
                }
                else
                { ke.GeneralData.Dimensions.DrawingName = $"Square_ExposedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; }

                

                // Pumps are loaded here, before calcWorkingModes and the ESEER override, because
                // both branch on the number of cooling pumps.
                loadPlumbingData();

                // Coil R or S, and separately fan_group J, zero both the empty and the working
                // weight.
                if ((unitConfig.IsValue("coil", "R") | unitConfig.IsValue("coil", "S")))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs on both the cached and the fresh path, and overwrites DCPXon each time.
            if(CalculateToo)
                calcWorkingModes();

            // Under EN14511_2013 the ESEER comes from curve "1": entry [1,2,3] with a
            // high-pressure pump, [1,2,2] with other pumps, and [1,2,1] when there are no cooling
            // pumps.
            if(ke.CalculationRule == Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2013)
            {
                zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out sDiag, "1", string.Empty);
                // override the ESEER
                if (ke.Results.Cooling.Pumps.Count > 0)
                {
                    if (highPressurePump)
                        ke.GeneralData.Cooling.ESEER = sDiag.Curv.C[1, 2, 3];
                    else
                        ke.GeneralData.Cooling.ESEER = sDiag.Curv.C[1, 2, 2];
                }
                else
                    ke.GeneralData.Cooling.ESEER = sDiag.Curv.C[1, 2, 1];
            }

            // These four options clear DCPXon after the calculation, so it can only stay set on
            // units that have none of them. hasFanSpeedControl tests the same four options.
            if(unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("version","L") | unitConfig.IsValue("version", "E") | unitConfig.IsValue("heat_recovery","D"))
            {
                DCPXon = false;
            }

            unitDS = ke;
            // Only error messages make this false; other messages in the list still allow success.
            return (ListExtensions.HasErrors(ke.Messages) == false);

        }



        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Updates the engine's code if it is private, then clamps ctrls[0] as cooling air,
        /// ctrls[1] as cooling water outlet and ctrls[2] as heating water outlet. The list needs at
        /// least three items or the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if(isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTwout(ctrls[1]);
            UpdateHeatTwout(ctrls[2]);
        }

        /// <summary>
        /// After pushing the code into a private engine, this builds its own envelopes only when
        /// the engine's code equals the requested one; otherwise it falls back to the base.
        /// parameters is not used by either branch.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// True when any of fan_group J, heat_recovery D, version L or version E is set, which are
        /// the same options that clear DCPXon in GetUnitData.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("heat_recovery", "D") | unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E");
        }

        /// <summary>
        /// Returns null when ke or the engine is missing. Because GetUnitData clears DCPXon
        /// whenever one of the four fan options is set, after that call removeFanSpeedControlTree
        /// simply equals DCPXon. For example, version L without fan_group J gives hasElectronicFan
        /// true and removeFanSpeedControlTree false.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;
  
            bool hasElectronicFan = (
                !unitConfig.IsValue("fan_group", "J") &&
                (DCPXon | unitConfig.IsValue("heat_recovery", "D") | unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E"))
                );

            bool removeFanSpeedControlTree = DCPXon &
                !unitConfig.IsValue("fan_group", "J") &
                !unitConfig.IsValue("heat_recovery", "D") &
                !unitConfig.IsValue("version", "L") &
                !unitConfig.IsValue("version", "E");
                

            // The "plumbing" key name is passed only when plumbing is not 00, and null otherwise.
            // The pump count comes from the cooling list.
            return zentaVio.Generic.GetTechnicalDocument(language,unitConfig,
                "model",
                hasElectronicFan,
                removeFanSpeedControlTree,
                false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity,
                ke.Results.Heating.AirExchanger.DryTemperature,
                ke.Results.Heating.AirExchanger.WetTemperature,
                ke.Results.Heating.WaterExchanger.InletTemperature,
                ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                (unitConfig.IsValue("plumbing","00"))? null : "plumbing",
                ke.Results.Cooling.Pumps.Count,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
	            mSystem_converter);
        }

        /// <summary>
        /// Produces only warnings: with warningOnly false, or with ke null, the returned list is
        /// empty.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> lines = new List<PageDocument.Document.baseElement>();

            if (ke == null) return lines;

            if (warningOnly)
            {
                // Warns when application is X, cooling is requested and the cooling outlet is
                // below 4, for example 3.5.
                if(unitConfig.IsValue("application","X") && ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < 4)
                    lines.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_valveX", language)));
                // Adds the accessory note with "DCPX" filled into the localized format whenever
                // DCPXon is set.
                if (DCPXon)
                    lines.Add(new PageDocument.Document.FormattedText(String.Format(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            }

            return lines;
        }

        #region "private methods and fuctions"

        /// <summary>
        /// Clamps the cooling air control to −10…46 with default 35. In Checking mode, versions "°"
        /// and L lower the maximum to 42. The value is rounded to five decimals only for the test:
        /// an in-range value is left as entered, an out-of-range one is reset to the default, and
        /// the limits are always written back. For example, 44 in Checking with version L becomes
        /// 35 with maximum 42.
        /// </summary>
        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            var mini = COOLING_AIR_MIN;
            var maxi = COOLING_AIR_MAX;
            var default_value = COOLING_AIR;
            double value = Math.Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                if (unitConfig.IsValue("version", new string[] { "°", "L" }))
                {
                    maxi = 42;
                }
            }

            if (value < mini | value > maxi)
            {
                tbox.value = default_value;
            }
            tbox.minimum_value = mini;
            tbox.maximum_value = maxi;
        }

        /// <summary>
        /// Clamps the cooling water outlet to 4…18 with default 7. Unlike the other two controls,
        /// nothing depends on selection type or options.
        /// </summary>
        private void UpdateCoolTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double mini = COOLING_WATER_OUT_MIN;
            double maxi = COOLING_WATER_OUT_MAX;
            var default_value = COOLING_WATER_OUT;
            double value = Math.Round(tbox.value, 5);


            if (value < mini | value > maxi)
            {
                tbox.value = default_value;
            }
            tbox.minimum_value = mini;
            tbox.maximum_value = maxi;
        }

        /// <summary>
        /// Clamps the heating water outlet to 25…55 with default 45. In Checking mode, versions "°"
        /// and L cap it at 50, and sizes above 1800 set the minimum to 25. For example, 52 in
        /// Checking with version "°" becomes 45.
        /// </summary>
        private void UpdateHeatTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double mini = HEATING_WATER_OUT_MIN;
            double maxi = HEATING_WATER_OUT_MAX;
            var default_value = HEATING_WATER_OUT;
            double value = Math.Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                if (unitConfig.IsValue("version", new string[] { "°", "L" }))
                {
                    maxi = 50;
                }
                if(unitConfig.IsSizeGreaterThan("1800"))
                {
                    mini = 25;
                }
            }

            if (value < mini | value > maxi)
            {
                tbox.value = default_value;
            }
            tbox.minimum_value = mini;
            tbox.maximum_value = maxi;
        }

        /// <summary>
        /// Builds the cooling, heating and optional recovery records from ke and the Setup limits,
        /// runs AirToWater on ke, stores IsDCPactive in DCPXon and appends the calculation messages
        /// to ke. Curve "2" read here supplies the K coefficients.
        /// </summary>
        private void calcWorkingModes()
        {
            zentaVio.Generic.ISDIAGRAMS sDiag;
            Aldenex.ChillerSelector.AirToWater at = null;
            Aldenex.ChillerSelector.AirToWater.UnitInfo coolingInfo = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo heatingInfo = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo regenerationInfo = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            // read original curve
            zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out sDiag, "2", string.Empty);

            coolingInfo.WaterOut_temperature = COOLING_WATER_OUT;
            coolingInfo.DT = COOLING_WATER_DT;
            coolingInfo.DT_min = COOLING_WATER_DT_MIN;
            coolingInfo.DT_max = COOLING_WATER_DT_MAX;
            // With pumps, K comes from CalcKcoeff over curve entries [1,1,1] (truncated to int)
            // and [1,2,1]; without pumps it is the water exchanger's own coefficient. Heating
            // below follows the same rule but falls back to Kcoefficient2.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                coolingInfo.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)sDiag.Curv.C[1, 1, 1], sDiag.Curv.C[1, 2, 1]);
            }
            else
                coolingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolingInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);

            coolingInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingInfo.Power = ke.GeneralData.Cooling.Power;
            coolingInfo.Current = ke.GeneralData.Cooling.Current;
            coolingInfo.Air_temperature = COOLING_AIR;
            coolingInfo.DCPsetpoint = 10;
            coolingInfo.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);


            heatingInfo.Capacity = ke.GeneralData.Heating.Capacity;
            heatingInfo.Power = ke.GeneralData.Heating.Power;
            heatingInfo.Current = ke.GeneralData.Heating.Current;
            heatingInfo.Air_temperature = HEATING_AIR;
            heatingInfo.DCPsetpoint = 30;

            heatingInfo.WaterOut_temperature = HEATING_WATER_OUT;
            heatingInfo.DT = HEATING_WATER_DT;
            heatingInfo.DT_min = HEATING_WATER_DT_MIN;
            heatingInfo.DT_max = HEATING_WATER_DT_MAX;
            if (ke.Results.Heating.Pumps.Count > 0)
            {
                heatingInfo.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)sDiag.Curv.C[1, 1, 1], sDiag.Curv.C[1, 2, 1]);
            }
            else
                heatingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heatingInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heatingInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heatingInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
            heatingInfo.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);
            heatingInfo.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);

            // Recovery data is filled only when recovery is requested; otherwise regenerationInfo
            // stays as constructed but is still passed on. heat_recovery D loads only a capacity
            // polynomial, with no power polynomial.
            if (ke.Results.Recovery.ToDo)
            {
                
                if(unitConfig.IsValue("heat_recovery","D"))
                    regenerationInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                else
                {
                    regenerationInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryCapacity);
                    regenerationInfo.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryAbsorbed);
                }

                regenerationInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                regenerationInfo.Power = ke.GeneralData.Recovery.Power;
                regenerationInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                regenerationInfo.DT = RECOVERY_WATER_DT;
                regenerationInfo.DT_min = RECOVERY_WATER_DT_MIN;
                regenerationInfo.DT_max = RECOVERY_WATER_DT_MAX;
                regenerationInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                regenerationInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                regenerationInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            

            // SkipStatusOnErrors is copied before Run. DCPXon is read afterwards, and GetUnitData
            // may still clear it.
            at = new Aldenex.ChillerSelector.AirToWater(coolingInfo, null, heatingInfo, regenerationInfo, this.nominalVolt, unitVolt, ke.CalculationRule);
            at.SkipStatusOnErrors = SkipStatusOnErrors;
            at.Run(ke);
            DCPXon = at.IsDCPactive;
            ke.Messages.AddRange(at.Messages);

        }

        /// <summary>
        /// Returns ten polynomial coefficients for the requested type, each divided by 1000 before
        /// return, so 1186.37428918913 becomes about 1.18637. Both cooling types switch to a second
        /// set when the size is above 0350 and the version is L or E.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double[] data = new double[10];
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                    data[0] = 1186.37428918913;
                    data[1] = 27.479968978547;
                    data[2] = -2.83311624826233;
                    data[3] = 0.464104756564994;
                    data[4] = 0.0223873056565454;
                    data[5] = -0.335704606556117;
                    data[6] = -0.0139506635144594;
                    data[7] = -0.000111532311179156;
                    data[8] = -0.0003258992215179;
                    data[9] = 0.00259845148939518;
                    if (unitConfig.IsSizeGreaterThan("0350") & (unitConfig.IsValue("version", new string[] { "L", "E" })))
                    {
                        data[0] = 1230.53020404231;
                        data[1] = 41.791442303753;
                        data[2] = -25.8655387023733;
                        data[3] = 0.208777493679238;
                        data[4] = -0.201964369485873;
                        data[5] = 0.528765995606891;
                        data[6] = -0.00526245999585591;
                        data[7] = 0.000730973170650038;
                        data[8] = -0.000797817932745706;
                        data[9] = -0.00524444443919264;
                    }
                    break;
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    data[0] = 630.890681895341;
                    data[1] = 9.19166202221348;
                    data[2] = -3.11566584076076;
                    data[3] = 0.0027815336087344;
                    data[4] = -0.00562616020684312;
                    data[5] = 0.416969239279758;
                    data[6] = -0.000158451089804721;
                    data[7] = 0.0000376671358211005;
                    data[8] = 0.0000740031211981769;
                    data[9] = -0.002246037751503;
                    if (unitConfig.IsSizeGreaterThan("0350") & (unitConfig.IsValue("version", new string[] { "L", "E" })))
                    {
                        data[0] = 519.786990273254;
                        data[1] = 1.12417182910501;
                        data[2] = 26.6035893560681;
                        data[3] = 0.0111292961793247;
                        data[4] = 0.0341199942420396;
                        data[5] = -0.622852293505578;
                        data[6] = 0.00033929764892342;
                        data[7] = -0.00116841265355377;
                        data[8] = 0.00286396181335105;
                        data[9] = 0.00634074073759165;
                    }
                    break;
                case zentaVio.Generic.ePolyType.HeatingCapacity:
                    // The heating capacity set depends on the air dry temperature already stored
                    // in ke's results: above 5 picks the first set, above 2 the second, otherwise
                    // the third. So 7 picks the first, 3 the second and exactly 2 the third.
                    // Heating absorbed below has only two sets, split at 5.
                    if (ke.Results.Heating.AirExchanger.DryTemperature > 5)
                    {
                        data[0] = 918.335761888297;
                        data[1] = 45.6189944930384;
                        data[2] = -6.21545591131078;
                        data[3] = -1.3646001588328;
                        data[4] = 0.102713514106275;
                        data[5] = 0.113265303892334;
                        data[6] = 0.0142978607310214;
                        data[7] = -0.00110621982340229;
                        data[8] = -0.000612244890135402;
                        data[9] = -0.00177777776228696;
                    }
                    else if (ke.Results.Heating.AirExchanger.DryTemperature > 2)
                    {
                        data[0] = 652.116793180272;
                        data[1] = 40.0968199080802;
                        data[2] = -2.38631648725801;
                        data[3] = 8.06305303029908;
                        data[4] = -0.218551632175472;
                        data[5] = 0.0520656384220829;
                        data[6] = 0.36208333333329;
                        data[7] = -0.0213363636362931;
                        data[8] = -0.00247104247077162;
                        data[9] = -0.00100000001000727;
                    }
                    else
                    {
                        data[0] = 656.29016717697;
                        data[1] = 14.5510549824852;
                        data[2] = 2.16795552316531;
                        data[3] = 1.10222593512835;
                        data[4] = 0.199543603066286;
                        data[5] = 0.00209325685832283;
                        data[6] = 0.00282980599901198;
                        data[7] = -0.0199256433644285;
                        data[8] = -0.00676587301571167;
                        data[9] = -0.00100000002137778;
                    }
                    break;
                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    if (ke.Results.Heating.AirExchanger.DryTemperature > 5)
                    {
                        data[0] = -395.743070535742;
                        data[1] = 0.174961698704707;
                        data[2] = 65.7201023579214;
                        data[3] = 0.0954823732108099;
                        data[4] = -0.00976278744291037;
                        data[5] = -1.2597550045069;
                        data[6] = -0.00224884666178873;
                        data[7] = -0.000164318387676329;
                        data[8] = 0.000188080239899625;
                        data[9] = 0.0108000105173802;
                    }
                    else
                    {
                        data[0] = -408.192581157641;
                        data[1] = 2.88348360920318;
                        data[2] = 64.3013430725925;
                        data[3] = 0.677568181833568;
                        data[4] = 0.0349286333849151;
                        data[5] = -1.2342857142583;
                        data[6] = 0.0316666666666666;
                        data[7] = -0.000501515151856319;
                        data[8] = -0.000408163266597864;
                        data[9] = 0.0106666666664312;
                    }
                    break;
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    data[0] = 31.9333146746026;
                    data[1] = -5.84521514124199;
                    data[2] = 166.69250008687;
                    data[3] = 0.124234727935255;
                    data[4] = -4.29212232676972;
                    data[5] = -0.0668038620857006;
                    data[6] = 0.000268415082494984;
                    data[7] = 0.024185228613872;
                    data[8] = 0.00339422340428412;
                    data[9] = 0.00815599401315713;
                    break;
            }
            // The scaling applies to every type, including the branch-selected sets above.
            for (int i = 0; i <= 9; i++)
                data[i] = data[i] / 1000.0;
            return data;
        }


        /// <summary>
        /// Loads pumps into both cooling and heating results and adds their currents to FLA and
        /// LRA. Plumbing 00, 09 and 10 return at once, so no pumps are loaded and no
        /// PumpMissedMatch message is raised.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", new string[] { "00", "09", "10" }))
                return;

            // pumps are shared between cooling and heating data
            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating receives its list through DeepCopy of the cooling list rather than the same
            // reference, so both modes start from the same pumps.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy<List<Aldenex.ChillerSelector.pumpData>>();


            // Only the cooling list is summed. For example, FLA 40 with two pumps of 3.5 each
            // becomes 47, while an FLA of 0 (a "1" supply) stays 0.
            foreach (Aldenex.ChillerSelector.pumpData pump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            // Adds a non-clearable PumpMissedMatch message when the lookup returned no usable
            // pumps.
            if (ke.Results.hasPumps() == false)
            {
                ke.Messages.Add(new zentaVio.Generic.CalculationMessage { message = zentaVio.Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Builds a standard envelope plus a "dcp" envelope for the mode, splits the cooling ones
        /// by the valve matched to the application key, and merges the two when fan_group is J.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            List<Aldenex.ChillerSelector.Calculator.Envelope> envelopes = new List<Aldenex.ChillerSelector.Calculator.Envelope>();
            Aldenex.ChillerSelector.Calculator.Envelope envelope;
            Aldenex.ChillerSelector.Calculator.ThermostaticValve check = tValves.Find(unitConfig.GetKey("application"));
            if (operationMode == zentaVio.Generic.eCalcWhere.Heating)
            {
                // For heating, versions "°" and L top the standard polygon at 50, and other
                // versions at 55. The "dcp" rectangle shares the standard polygon's edge at first
                // value 30 and extends it to 42.
                if (unitConfig.IsValue("version", new string[] { "°", "L" }))
                {
                    envelope = new Aldenex.ChillerSelector.Calculator.Envelope();
                    envelope.Add(-15, 25);
                    envelope.Add(-15, 35);
                    envelope.Add(-3, 50);
                    envelope.Add(30, 50);
                    envelope.Add(30, 25);
                    envelope.LocalizationTag = "std";
                    envelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                    envelopes.Add(envelope, operationMode);
                    envelope = new Aldenex.ChillerSelector.Calculator.Envelope();
                    envelope.Add(30, 25);
                    envelope.Add(30, 50);
                    envelope.Add(42, 50);
                    envelope.Add(42, 25);
                    envelope.LocalizationTag = "dcp";
                    envelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.HighTemperature;
                    envelopes.Add(envelope, operationMode);
                }
                else
                {
                    envelope = new Aldenex.ChillerSelector.Calculator.Envelope();
                    envelope.Add(-15, 25);
                    envelope.Add(-15, 40);
                    envelope.Add(-3, 55);
                    envelope.Add(30, 55);
                    envelope.Add(30, 25);
                    envelope.LocalizationTag = "std";
                    envelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                    envelopes.Add(envelope, operationMode);
                    envelope = new Aldenex.ChillerSelector.Calculator.Envelope();
                    envelope.Add(30, 25);
                    envelope.Add(30, 55);
                    envelope.Add(42, 55);
                    envelope.Add(42, 25);
                    envelope.LocalizationTag = "dcp";
                    envelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.HighTemperature;
                    envelopes.Add(envelope, operationMode);
                }
            }
            else // op Mode= Cooling
            {
                // For cooling, versions "°" and L depend on size: below 2000 the polygon peaks at
                // second value 42, and from 2000 at 46. Other versions start at first value −8
                // instead of −6 and peak at 46.
                if (unitConfig.IsValue("version", new string[] { "°", "L" }))
                {
                    envelope = new Aldenex.ChillerSelector.Calculator.Envelope();
                    if (unitConfig.IsSizeLessThan("2000"))
                    {
                        envelope.Add(-6, 10);
                        envelope.Add(-6, 33);
                        envelope.Add(0, 42);
                        envelope.Add(7, 42);
                        envelope.Add(18, 38);
                        envelope.Add(18, 10);
                    }
                    else
                    {
                        envelope.Add(-6, 10);
                        envelope.Add(-6, 37);
                        envelope.Add(0, 46);
                        envelope.Add(7, 46);
                        envelope.Add(18, 42);
                        envelope.Add(18, 10);
                    }
                    envelope.LocalizationTag = "std";
                    envelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                    envelopes.Add(envelope, operationMode);
                    // The low-temperature "dcp" rectangle covers second values −10…10, directly
                    // beneath the standard polygon's lower edge at 10.
                    envelope = new Aldenex.ChillerSelector.Calculator.Envelope();
                    envelope.Add(-6, -10);
                    envelope.Add(-6, 10);
                    envelope.Add(18, 10);
                    envelope.Add(18, -10);
                    envelope.LocalizationTag = "dcp";
                    envelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
                    envelopes.Add(envelope, operationMode);
                    
                }
                else
                {
                    envelope = new Aldenex.ChillerSelector.Calculator.Envelope();
                    envelope.Add(-8, 10);
                    envelope.Add(-8, 33);
                    envelope.Add(0, 46);
                    envelope.Add(7, 46);
                    envelope.Add(18, 42);
                    envelope.Add(18, 10);
                    envelope.LocalizationTag = "std";
                    envelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                    envelopes.Add(envelope, operationMode);
                    envelope = new Aldenex.ChillerSelector.Calculator.Envelope();
                    envelope.Add(-8, -10);
                    envelope.Add(-8, 10);
                    envelope.Add(18, 10);
                    envelope.Add(18, -10);
                    envelope.LocalizationTag = "dcp";
                    envelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
                    envelopes.Add(envelope, operationMode);
                    
                }

                // Only cooling envelopes are split by the valve slicers; heating envelopes are
                // returned unsplit.
                foreach (Aldenex.ChillerSelector.Calculator.Envelope env in envelopes)
                    env.SplitFromXvalue(check.Slicers, check.EnvelopeIndex);
            }

            // fan_group=J: merge the operating ranges
            if (unitConfig.IsValue("fan_group", "J"))
            {
                // Both mode branches add exactly two envelopes, so index 1 exists. The standard
                // envelope at index 0 absorbs the "dcp" one, which is then removed, leaving a
                // single entry.
                envelopes[0].MergeWith(envelopes[1]);
                envelopes.RemoveAt(1);
            }

            return envelopes;
        }
        #endregion



    }
}
