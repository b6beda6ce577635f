/*
 * Selection and checking logic for one air-to-water reversible heat pump family. It binds a
 * configuration engine, loads catalogue data for a commercial code, runs the full-load
 * air-to-water calculation and, at standard test points, replaces the calculated results with
 * declared data. One of the Init overloads must run first, since both set the engine, the link
 * flag and the default conditions through Setup. GetUnitData caches the loaded data in the shared
 * ke field, keyed by the last commercial code, so a later call with the same code only
 * recalculates. TechnicalDocument, GetNotes and GetGenericDiagramValue read that same ke, so they
 * reflect the last GetUnitData call.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    class HMG_2307_HP: _Base
    {
        //private
        private string oldComCode = string.Empty;
        /// <summary>
        /// Supply voltage for the calculation and the pump lookup. It is set only when GetUnitData
        /// loads a new commercial code, so it is zero until then.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Nominal voltage passed to AirToWater together with unitVolt; both are set in the same
        /// place.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// In the engine overload of Init it is derived from BindToMatches: Checking when the
        /// engine is bound, Selection otherwise.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Each value, turned into its integer text, is the main tag that GetDeclaredData uses to
        /// load a declared-data diagram.
        /// </summary>
        private enum DeclaredData
        {
            Standard = 80,
            Floor = 81,
            HighTemperature = 82,
        }
        //public
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // unitCode holds the code with the twin suffix removed, while the engine is built from
            // the unmodified unit_code.
            unitCode = ConfigHelpers.RemoveTwinSuffix(unit_code);
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // The engine binds to matches only when checking. The other Init overload reverses
            // this mapping to recover selType.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            // An unlinked engine is owned by this object, so GetUnitData and GetEnvelopes push
            // each requested commercial code into it.
            isEngineLinked = false;

            Setup();
        }
        public override void Init(ConfigEngine engine)
        {
            unitCode = ConfigHelpers.RemoveTwinSuffix(engine.UnitCode);
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;

            // A linked engine comes from outside, and its commercial code is left untouched by
            // GetUnitData and GetEnvelopes.
            isEngineLinked = true;

            Setup();
        }

        private void Setup()
        {
            part_load = new partLoad();
            // Limits and defaults in °C for air and leaving water, and in K for the water
            // temperature step. calcWorkingModes and GetUnitData read the defaults as the
            // reference conditions.
            COOLING_AIR_MIN = -15;
            COOLING_AIR_MAX = 52;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 5;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
            HEATING_AIR_MIN = -20;
            HEATING_AIR_MAX = 40;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 35;
            HEATING_WATER_OUT_MAX = 50;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            // The unit is declared air-condensed, cooling and heating, and reversible on the
            // refrigerant side.
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }
        public override Boolean GetUnitData(ref sAWchiller unitDS, Boolean CalculateToo = true)
        {
            // Cache hit: ke already holds this code's data, so loading is skipped and only the
            // engine code and, when requested, the calculation are refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes the data from the cached ke while keeping pumps. If ke carries any
                    // messages, they are handed to unitDS and the call returns false before
                    // calculating.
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
                // The caller's structure becomes the cached ke, is filled below and is returned
                // through unitDS at the end.
                ke = unitDS;
                // Stored before loading and cleared again if parsing or loading fails, so the next
                // call with this code takes the cached branch only once it has loaded.
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The size key read from the engine drives every table lookup that follows. A
                // parsing error on the commercial code clears the cache key and stops.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // The voltages must be set before loadPlumbingData, because the pump lookup uses
                // unitVolt.
                unitVolt = 400;
                nominalVolt = 400;

                // Catalogue values load with every filter empty. On failure the cache key is
                // cleared so the next call retries the load.
                if (!ke.LoadValues("", "", "", "", "", "", "", "", "", ""))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Cooling reference: air 35, water out 7 and in 7 + 5 = 12 with the defaults from
                // Setup.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Heating reference: wet bulb one below dry bulb (7 gives 6), and water in 45 - 5
                // = 40.
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Example: a size of at least "1000" with a non-empty technical space gives
                // "HMG_ExposedFans_SP.jpg", and a smaller size with an empty technical space gives
                // "HMG.jpg".
                ke.GeneralData.Dimensions.DrawingName = $"HMG{(unitConfig.IsSizeEqualToOrGreaterThan("1000") ? "_ExposedFans" : "")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                loadPlumbingData();
            }
            // Runs on both the cached and the fresh branch, so each call with CalculateToo
            // recalculates the working modes.
            if (CalculateToo) calcWorkingModes();

            // Working weight is the empty weight plus the truncated water content, for example 850
            // + 42.7 gives 892. It is left as is when either value is not positive.
            if (ke.GeneralData.Weight_empty>0 && ke.GeneralData.WaterExchanger.Content>0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int) ke.GeneralData.WaterExchanger.Content;
            }
            unitDS = ke;
            // Success depends on ke.Messages.HasErrors, not on the plain message count that the
            // cached branch checks.
            return !ke.Messages.HasErrors();
        }
        public override Boolean CanPartload()
        {
            // Part-load selection is not offered for this family.
            return false;
        }
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            // For an unlinked engine the requested code is pushed first. Envelopes for the current
            // size come back only when the engine then holds that code; otherwise the base
            // implementation answers.
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);
            return base.GetEnvelopes(commercialCode, mode);
        }
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> unitList = new List<Tuple<string, string>>();

            Tuple<int, int> coolingCapacity = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatingCapacity = new Tuple<int, int>(0, 0);
            // Only searches that include both the heat pump key and the standard version key can
            // match; any other search returns an empty list.
            if (!searchedKeys.Contains("air_heatpump")) return unitList; 
            if (!searchedKeys.Contains("version-standard")) return unitList; 
            // A capacity window is built only for a positive asked capacity, from the asked value
            // and its percentage tolerance. A mode that was not asked keeps the (0, 0) pair.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) coolingCapacity = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1-(referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)), referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            if (referenceDS.Results.Heating.Capacity_Asked > 0) heatingCapacity = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)), referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));

            // A null or empty range table ends the search with an empty list.
            DataTable dt = FindUnitRange(unitCode, null, coolingCapacity, heatingCapacity);
            if (dt == null || dt.Rows.Count == 0) return unitList;

            string currentComCode = unitConfig.CommercialCode;
            foreach (DataRow dr in dt.Rows)
            {
                // Forcing the size rewrites the engine codes, so each row reads its unit and
                // commercial code right after, and the previous code is set back after the loop.
                unitConfig.ForceKey("size", dr["Size"].ToString());
                // Each entry pairs the unit code with the commercial code produced for that row's
                // size.
                unitList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.CommercialCode));
            }
            unitConfig.CommercialCode = currentComCode;

            return unitList;
        }


        public override bool hasFanSpeedControl()
        {
            // Reports that fan speed control is available.
            return true;
        }

        #region ---Overrides----

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // No document is built before data is loaded or while no engine is bound.
            if (ke == null || unitConfig == null) return null; 

            // The model label and the three flags are fixed. Every other value comes from the last
            // results in ke, and the pump count is taken from the cooling list, which heating
            // copies.
            return GetTechnicalDocument(language,
                                        unitConfig,
                                        "model",
                                        false,
                                        false,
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
                                        null,
                                        ke.Results.Cooling.Pumps.Count,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                        ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                        ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                        mSystem_converter);
        }
        public override List<baseElement> GetNotes(Boolean warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();
            // No notes are produced for this unit, so the list is empty whether or not data is
            // loaded.
            if (ke == null) return notes;

            return notes;
        }

        public override double[] GetGenericDiagram(string mainTag, string subTag, eCalcWhere mode = eCalcWhere.None)
        {
            try
            {
                // Loads the diagram for the current size. Any exception is swallowed, and null is
                // returned instead.
                return LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), string.Empty, mainTag, subTag);
            }
            catch { }
            return null;
        }
        public override double GetGenericDiagramValue(string mainTag, string subTag, eCalcWhere mode)
        {
            //chiave DX pompa di calore...
            if (mainTag == "11300") return 1;

            // Returns 1 only at the declared test points. For example, cooling at the reference
            // air, step 5, no glycol and outlet 18 gives 1; heating at step 5 with outlet 35, 45
            // or 55 also gives 1. Any other case gives 0.
            if (ke != null)
            {
                if (mode == eCalcWhere.Cooling && ke.Results.Cooling.AirExchanger.DryTemperature == COOLING_AIR && ke.Results.Cooling.WaterExchanger.ThermalStep == 5 && ke.Results.Cooling.WaterExchanger.Glycol == 0)
                {
                    if ((ke.Results.Cooling.WaterExchanger.OutletTemperature == 7)  || (ke.Results.Cooling.WaterExchanger.OutletTemperature == 18)) return 1;
                }
                if (mode == eCalcWhere.Heating && ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR && ke.Results.Heating.WaterExchanger.ThermalStep == 5 && ke.Results.Heating.WaterExchanger.Glycol == 0)
                {
                    if ((ke.Results.Heating.WaterExchanger.OutletTemperature == 35) || (ke.Results.Heating.WaterExchanger.OutletTemperature == 45) || (ke.Results.Heating.WaterExchanger.OutletTemperature == 55)) return 1;
                }
            }

            return 0;
        }
        #endregion

        #region ---Private-method---

        private void calcWorkingModes()
        {
            // eseguo la selezione con le soli modalità operative passate
            AirToWater.UnitInfo cool = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heat = new AirToWater.UnitInfo();
            // --- COOLING WORKING MODE
            cool.Capacity = ke.GeneralData.Cooling.Capacity;
            cool.Power = ke.GeneralData.Cooling.Power;
            cool.Current = ke.GeneralData.Cooling.Current;
            cool.Air_temperature = COOLING_AIR;
            cool.WaterOut_temperature = COOLING_WATER_OUT;
            cool.DT = COOLING_WATER_DT;
            cool.DT_min = COOLING_WATER_DT_MIN;
            cool.DT_max = COOLING_WATER_DT_MAX;
            cool.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cool.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cool.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // Capacity and absorbed-power tables are loaded at full load for the current size;
            // heating loads its own pair below.
            cool.pt_capacity = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, ePolyType.CoolingCapacity, PerformanceTables.LoadingType.FullLoad);
            cool.pt_power = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, ePolyType.CoolingAbsorbed, PerformanceTables.LoadingType.FullLoad);

            cool.envelopes = loadEnvelopes(eCalcWhere.Cooling);
            // --- HEATING WORKING MODE
            heat.Capacity = ke.GeneralData.Heating.Capacity;
            heat.Power = ke.GeneralData.Heating.Power;
            heat.Current = ke.GeneralData.Heating.Current;
            heat.Air_temperature = HEATING_AIR;
            heat.WaterOut_temperature = HEATING_WATER_OUT;
            heat.DT = HEATING_WATER_DT;
            heat.DT_min = HEATING_WATER_DT_MIN;
            heat.DT_max = HEATING_WATER_DT_MAX;
            heat.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            heat.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heat.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            heat.pt_capacity = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, ePolyType.HeatingCapacity, PerformanceTables.LoadingType.FullLoad);
            heat.pt_power = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, ePolyType.HeatingAbsorbed, PerformanceTables.LoadingType.FullLoad);

            heat.envelopes = loadEnvelopes(eCalcWhere.Heating);

            AirToWater AW = new AirToWater(cool, null, heat, null, nominalVolt, unitVolt, ke.CalculationRule);
            // Marks that performance tables are supplied to the calculator.
            AW.HasPerformanceTable = true;
            AW.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run writes the results into ke. The calculator's messages are appended, so messages
            // already in ke stay.
            AW.Run(ke);
            // DCPXon takes the calculator's IsDCPactive state after the run.
            DCPXon = AW.IsDCPactive;
            ke.Messages.AddRange(AW.Messages);

            // At the cooling test point the calculated results are replaced by declared data:
            // data[0] is capacity, data[1] is power (both truncated to int) and data[2] is
            // effective pressure. The old effective pressure moves to PressureDrops before it is
            // overwritten, so swapping these two lines would copy the declared value into both
            // fields.
            if (ke.Results.Cooling.AirExchanger.DryTemperature == COOLING_AIR && ke.Results.Cooling.WaterExchanger.ThermalStep == 5 && ke.Results.Cooling.WaterExchanger.Glycol == 0 && ke.Results.Cooling.WaterExchanger.OutletTemperature == 7)
            {
                //raffreddamento standard a 35°C e 7°C
                Double[] data = GetDeclaredData(DeclaredData.Standard, OperatingMode.Cooling);
                ke.Results.Cooling.Capacity = (int)data[0];
                ke.Results.Cooling.Power = (int)data[1];
                ke.Results.Cooling.WaterExchanger.PressureDrops = ke.Results.Cooling.WaterExchanger.EffectivePressure;
                ke.Results.Cooling.WaterExchanger.EffectivePressure = data[2];
            }
            // Heating at step 5 picks the declared set from the outlet temperature: 35 uses Floor
            // (tag 81) and 45 uses Standard (tag 80). Any other outlet keeps the calculated
            // values.
            if (ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR && ke.Results.Heating.WaterExchanger.ThermalStep == 5 && ke.Results.Heating.WaterExchanger.Glycol == 0)
            {
                if (ke.Results.Heating.WaterExchanger.OutletTemperature == 35)
                {
                    //riscaldamento a pavimento a 7°C e 35°C richiesta utenza
                    Double[] data = GetDeclaredData(DeclaredData.Floor, OperatingMode.Heating);
                    ke.Results.Heating.Capacity = (int)data[0];
                    ke.Results.Heating.Power = (int)data[1];
                    ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
                    ke.Results.Heating.WaterExchanger.EffectivePressure = data[2];
                }
                else if (ke.Results.Heating.WaterExchanger.OutletTemperature == 45)
                {
                    //riscaldamento ventilconvettori a 7°C e 45°C richiesta utenza
                    Double[] data = GetDeclaredData(DeclaredData.Standard, OperatingMode.Heating);
                    ke.Results.Heating.Capacity = (int)data[0];
                    ke.Results.Heating.Power = (int)data[1];
                    ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
                    ke.Results.Heating.WaterExchanger.EffectivePressure = data[2];
                }
            }
            // The high-temperature point needs step 8 and outlet 55, and uses tag 82. The same
            // pressure swap order applies.
            if (ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR && ke.Results.Heating.WaterExchanger.ThermalStep == 8 && ke.Results.Heating.WaterExchanger.Glycol == 0 && ke.Results.Heating.WaterExchanger.OutletTemperature == 55)
            {
                //riscaldamento ventilconvettori alta temperatura richiesta
                Double[] data = GetDeclaredData(DeclaredData.HighTemperature, OperatingMode.Heating);
                ke.Results.Heating.Capacity = (int)data[0];
                ke.Results.Heating.Power = (int)data[1];
                ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
                ke.Results.Heating.WaterExchanger.EffectivePressure = data[2];
            }
        }
        private void loadPlumbingData()
        {
            // The pump list depends on the size and on unitVolt, so unitVolt must be set before
            // this call.
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null, unitVoltage: unitVolt);

            // Heating gets a deep copy, so later changes to one mode's pumps leave the other
            // mode's list alone.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // An empty pump result adds a non-clearable PumpMissedMatch message, which the cached
            // branch of GetUnitData later reports as a failure.
            if (!ke.Results.hasPumps()) ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }
        /// <summary>
        /// selezione degli inviluppi operativi
        /// </summary>
        /// <param name="operationMode"></param>
        /// <returns></returns>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // Envelopes are looked up by unit code and current size with an empty third filter.
            // calcWorkingModes and GetEnvelopes share this helper.
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), "", operationMode);
        }
        /// <summary>
        /// restituisce i dati dichiarati per la verifica in base al tipo di combinazione di condizioni operative
        /// </summary>
        /// <returns></returns>
        private Double[] GetDeclaredData(DeclaredData whichData, OperatingMode mode)
        {
            // The main tag is the enum's integer text (for example "81" for Floor) and the sub tag
            // is the operating mode's integer text. The result is read by index 0 to 2 in
            // calcWorkingModes.
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, ((int)whichData).ToString(), ((int)mode).ToString());
        }
        #endregion
    }
}
