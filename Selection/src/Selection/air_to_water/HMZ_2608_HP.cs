/*
 * Describes one air-to-water unit that both cools and heats, plugging into the selector framework
 * through overrides of _Base. Init binds a configuration engine and fixes the default design
 * conditions. GetUnitData then fills the shared data set ke, either rebuilding it from the engine
 * when the commercial code changes or reusing the previous one, and then runs calcWorkingModes.
 * That step feeds full-load performance tables and envelopes into an AirToWater calculator and, at
 * fixed rating points, replaces its figures with declared values. The fields ke, unitConfig,
 * oldComCode and the two voltages carry state between calls, so Init has to run before any method
 * that reads unitConfig.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water
{
    /// <summary>
    /// State is built in two steps: Init binds the engine, then the first GetUnitData for a
    /// commercial code loads ke. Later methods read what those steps left behind.
    /// </summary>
    class HMZ_2608_HP : _Base
    {
        #region PRIVATE PROPERTIES

        /// <summary>
        /// Supply voltage used for pump loading and by the calculator. It is set only in the full
        /// reload path of GetUnitData and is kept unchanged while the commercial code repeats.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Passed to AirToWater next to unitVolt; this class always gives both the same value.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// Commercial code of the last reload. It starts empty, so the first GetUnitData takes the
        /// full path. It is emptied again after a parsing or LoadValues failure, so the next call
        /// retries instead of reusing half-loaded data.
        /// </summary>
        private string oldComCode = string.Empty;
        private eSelectionType selType;

        #endregion

        #region COMMON OVERRIDINGS

        /// <summary>
        /// unitCode drops the twin suffix, yet the engine is built from the full unit_code.
        /// BindToMatches is on only for Checking. isEngineLinked false lets later calls push their
        /// commercial code into this engine.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unit_code);
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }
        /// <summary>
        /// Adopts an engine created elsewhere and derives the selection type back from its
        /// BindToMatches. isEngineLinked true stops GetUnitData and GetEnvelopes from overwriting
        /// its CommercialCode.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(engine.UnitCode);
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }
        /// <summary>
        /// Runs at the end of both Init overloads and creates a fresh partLoad. Cooling limits are
        /// air -15 to 48 (default 35), water out 5 to 25 (7) and step 3 to 10 (5). Heating limits
        /// are air -25 to 35 (7), water out 20 to 80 (45) and the same step range.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -15;
            COOLING_AIR_MAX = +48;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = 5;
            COOLING_WATER_OUT_MAX = 25;
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            HEATING_AIR_MIN = -25;
            HEATING_AIR_MAX = 35;
            HEATING_AIR = 7;

            HEATING_WATER_OUT_MIN = 20;
            HEATING_WATER_OUT_MAX = 80;
            HEATING_WATER_OUT = 45;

            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }
        /// <summary>
        /// Returns true when ke ends without error messages, and unitDS receives ke on every path
        /// that reaches the end. With CalculateToo false the data is loaded, but calcWorkingModes
        /// is skipped.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // *********************Manage last results data validity *************** //
            if (oldComCode == unitDS.CommercialCode)
            {
                // Cached path: the code matches the last reload, so the engine is not parsed
                // again. Only an engine owned by this class is kept in step with the caller's
                // code.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // ke is passed by ref to unitDS.ClearAndCopyDataButKeepingPumps. Any messages
                    // left in ke after that call are copied to unitDS, and the method returns
                    // false before any calculation.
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
                // Full reload: ke takes the caller's data set, and oldComCode records its code
                // before the engine is read. The failure branches below empty it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (! isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // UNIT SIZE ANALYSIS
                ke.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse leaves nothing usable. The cache key is cleared
                // and false is returned before ClearData runs.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                // Data is cleared only after the size key has parsed, and then both rates are read
                // from the engine.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Example: a power_supply key of T gives 400 for both voltages; any other value
                // keeps 230.
                unitVolt = 230;
                nominalVolt = 230;
                if (unitConfig.IsValue("power_supply", "T"))
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }
                // The power_supply key goes in the first and seventh positions, with every other
                // argument empty. A false result ends the reload as a critical error.
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                                  unitConfig.GetKey("power_supply"), string.Empty, string.Empty, string.Empty))
                {
                    oldComCode = string.Empty;
                    return false; // required stop elaboration for critical errors
                }

                // FABRICATION PARAMETERS
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference temperatures come from the defaults. Cooling inlet is 7 + 5 = 12 with
                // outlet 7, heating inlet is 45 - 5 = 40 with outlet 45, and the heating wet bulb
                // is one degree below the dry bulb, 7 - 1 = 6.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;
                // The drawing gets the _SP suffix only when IsTechnicalSpaceEmpty returns false.
                ke.GeneralData.Dimensions.DrawingName = $"FrontFans_One{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                ke.GeneralData.SecurityArea.DrawingName = "HMZ_security.jpg";

                // PLUMBING
                loadPlumbingData();

                // ENERGY DATA
                ke.EnergyData.IsLowHeatCertified = false;
                // The low-heat flag is cleared on the main energy data and on every entry of
                // Extras.
                foreach (var e in ke.EnergyData.Extras) e.IsLowHeatCertified = false;
            }

            // RESULTS 
            if (CalculateToo) calcWorkingModes();

            // Working weight is set only when both empty weight and exchanger content are
            // positive. The content is truncated to int, so 300 plus 12.7 gives 312; otherwise it
            // is not assigned here.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
            }

            // The ref parameter hands ke back to the caller on both the cached and the full path.
            unitDS = ke;

            return !ke.Messages.HasErrors(); // return good value if no errors are stored
        }
        public override bool CanPartload() => false;
        /// <summary>
        /// An engine owned by this class is first switched to the requested code, so the local
        /// envelopes are used. A linked engine holding another code falls back to the base
        /// implementation, which receives commercialCode and mode but not parameters.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        #endregion

        #region SELECTION SPECIFIC

        /// <summary>
        /// Offers nothing unless searchedKeys contains both air_heatpump and version-standard. For
        /// each asked capacity above zero, a range is formed from the asked value and its
        /// percentage tolerance; an unasked capacity keeps the range (0, 0). Each size returned by
        /// FindUnitRange becomes a pair of unit code and commercial code.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var ret = new List<Tuple<string, string>>();

            DataTable fromDB;

            var requestedResults_Cooling = new Tuple<int, int>(0, 0);
            var requestedResults_Heating = new Tuple<int, int>(0, 0);

            if (! searchedKeys.Contains("air_heatpump")) return ret;
            if (!searchedKeys.Contains("version-standard")) return ret;

            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                requestedResults_Cooling =
                    new Tuple<int, int>(
                        referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                        referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                requestedResults_Heating =
                    new Tuple<int, int>(
                        referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)),
                        referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));
            }
            fromDB = FindUnitRange(unitCode: unitCode, null, requestedResults_Cooling, requestedResults_Heating);
            // A missing table or one with no rows yields an empty list.
            if (fromDB == null || fromDB.Rows.Count == 0) return ret;

            string currentComCode = unitConfig.CommercialCode;
            foreach (DataRow r in fromDB.Rows)
            {
                // Forcing each size onto the shared engine changes its current size, so after the
                // loop unitConfig is set back to its previous commercial code.
                unitConfig.ForceKey("size", r["Size"].ToString());

                // The pair is read from the engine right after ForceKey, so it reflects that row's
                // Size.
                ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.CommercialCode));
            }
            unitConfig.CommercialCode = currentComCode;
            return ret;
        }
        public override bool hasFanSpeedControl() => true;

        #endregion

        #region PRINTING

        /// <summary>
        /// Returns null until both ke and unitConfig exist. Otherwise it passes the "model" key,
        /// ke's cooling and heating results, circuit and exchanger counts, and hydro kit figures,
        /// together with mSystem_converter.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null) =>
            ke == null || unitConfig == null ? null : GetTechnicalDocument(language, unitConfig, "model",
                false, false, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), null,
                ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);

        /// <summary>
        /// Yields an empty list in every case, whether or not ke is set; warningOnly and language
        /// are not read.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var ret = new List<baseElement>();
            if (ke == null) return ret;

            return ret;
        }

        #endregion

        #region GENERICS

        /// <summary>
        /// Looks up the diagram for the engine's current size and power supply. Any exception is
        /// swallowed and null is returned, so callers must handle null; mode is not used.
        /// </summary>
        public override double[] GetGenericDiagram(string mainTag, string subTag, eCalcWhere mode = eCalcWhere.None)
        {
            try
            {
                return LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), mainTag, subTag);
            }
            catch { }
            return null;
         }
        /// <summary>
        /// Returns 1 only for main tag 11300 and 0 for any other; subTag and mode are not read.
        /// </summary>
        public override double GetGenericDiagramValue(string mainTag, string subTag, eCalcWhere mode)
        {
            if (mainTag == "11300") return 1;
            return 0;
        }

        #endregion

        #region CALCULATOR SPECIFIC

        /// <summary>
        /// Each integer value, turned into a string, is the main tag that GetDeclaredData looks up.
        /// The OperatingMode value supplies the sub tag.
        /// </summary>
        enum DeclaredData { Standard = 80, Floor = 81, HighTemperature = 82 }

        /// <summary>
        /// Needs ke already loaded by GetUnitData, since both input sets read its general data and
        /// the calculator writes its results back into ke. The declared overrides must follow
        /// cal.Run because they replace figures that Run produced.
        /// </summary>
        private void calcWorkingModes()
        {
            //*********************Create Input Data set***********************//
            var cooling_data = new AirToWater.UnitInfo();
            // Nominal capacity, power and current come from ke's general data; temperatures and
            // step limits come from the defaults fixed in Setup.
            cooling_data.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling_data.Power = ke.GeneralData.Cooling.Power;
            cooling_data.Current = ke.GeneralData.Cooling.Current;

            cooling_data.Air_temperature = COOLING_AIR;
            cooling_data.WaterOut_temperature = COOLING_WATER_OUT;
            cooling_data.DT = COOLING_WATER_DT;
            cooling_data.DT_min = COOLING_WATER_DT_MIN;
            cooling_data.DT_max = COOLING_WATER_DT_MAX;
            cooling_data.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling_data.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling_data.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // *******Performance Tables for Graph and Partializations********
            cooling_data.pt_capacity = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, ePolyType.CoolingCapacity, PerformanceTables.LoadingType.FullLoad);
            // Only full-load tables are loaded for capacity and absorbed power, and CanPartload
            // reports false.
            cooling_data.pt_power = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, ePolyType.CoolingAbsorbed, PerformanceTables.LoadingType.FullLoad);

            // Envelopes are loaded per mode for the engine's current size through loadEnvelopes.
            cooling_data.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            //*********************Create Input Data set***********************//
            var heating_data = new AirToWater.UnitInfo();
            heating_data.Capacity = ke.GeneralData.Heating.Capacity;
            heating_data.Power = ke.GeneralData.Heating.Power;
            heating_data.Current = ke.GeneralData.Heating.Current;

            heating_data.Air_temperature = HEATING_AIR;
            heating_data.WaterOut_temperature = HEATING_WATER_OUT;
            heating_data.DT = HEATING_WATER_DT;
            heating_data.DT_min = HEATING_WATER_DT_MIN;
            heating_data.DT_max = HEATING_WATER_DT_MAX;
            // Heating uses the same water exchanger Kcoefficient and flow limits as cooling.
            heating_data.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            heating_data.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heating_data.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // *******Performance Tables for Graph and Partializations******** //
            heating_data.pt_capacity = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, ePolyType.HeatingCapacity, PerformanceTables.LoadingType.FullLoad);
            heating_data.pt_power = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, ePolyType.HeatingAbsorbed, PerformanceTables.LoadingType.FullLoad);

            heating_data.envelopes = loadEnvelopes(eCalcWhere.Heating);

            //**********************Create Calculator**************************//
            var cal = new AirToWater(cooling_data, null, heating_data, null, nominalVolt, unitVolt, ke.CalculationRule);
            // The calculator gets the cooling and heating sets, null in two other slots, both
            // voltages and ke's calculation rule. It is told to use the performance tables and the
            // framework's SkipStatusOnErrors setting.
            cal.HasPerformanceTable = true;
            cal.SkipStatusOnErrors = SkipStatusOnErrors;

            //***********************Start Calculation************************//
            cal.Run(ke);
            // The DCP state is copied into DCPXon. The calculator's messages are appended to ke,
            // so GetUnitData's error check sees them.
            DCPXon = cal.IsDCPactive;

            //*********************Check Warnings/Errors**********************//
            ke.Messages.AddRange(cal.Messages);

            // DECLARED CAPACITIES 
            if (ke.Results.Cooling.AirExchanger.DryTemperature == COOLING_AIR && ke.Results.Cooling.WaterExchanger.ThermalStep == 5
                && ke.Results.Cooling.WaterExchanger.Glycol == 0 && ke.Results.Cooling.WaterExchanger.OutletTemperature == 7)
            {
                // Cooling at air 35, step 5, no glycol and outlet 7 takes the Standard values.
                // Capacity and power come from the first two entries, truncated to int. The third
                // entry becomes the effective pressure after the computed one has moved into
                // PressureDrops. Each lookup expects at least three values.
                var declared = GetDeclaredData(DeclaredData.Standard, OperatingMode.Cooling);
                ke.Results.Cooling.Capacity = (int)declared[0];
                ke.Results.Cooling.Power = (int)declared[1];
                ke.Results.Cooling.WaterExchanger.PressureDrops = ke.Results.Cooling.WaterExchanger.EffectivePressure;
                ke.Results.Cooling.WaterExchanger.EffectivePressure = declared[2];
            }
            if (ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR && ke.Results.Heating.WaterExchanger.ThermalStep == 5
                && ke.Results.Heating.WaterExchanger.Glycol == 0)
            {
                // Heating at air 7, step 5 and no glycol picks Floor for outlet 35 and Standard
                // for outlet 45. Other outlets keep the calculated figures.
                if (ke.Results.Heating.WaterExchanger.OutletTemperature == 35)
                {
                    var declared = GetDeclaredData(DeclaredData.Floor, OperatingMode.Heating);
                    ke.Results.Heating.Capacity = (int)declared[0];
                    ke.Results.Heating.Power = (int)declared[1];
                    ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
                    ke.Results.Heating.WaterExchanger.EffectivePressure = declared[2];
                }
                else if (ke.Results.Heating.WaterExchanger.OutletTemperature == 45)
                {
                    var declared = GetDeclaredData(DeclaredData.Standard, OperatingMode.Heating);
                    ke.Results.Heating.Capacity = (int)declared[0];
                    ke.Results.Heating.Power = (int)declared[1];
                    ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
                    ke.Results.Heating.WaterExchanger.EffectivePressure = declared[2];
                }
            }
            if (ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR && ke.Results.Heating.WaterExchanger.ThermalStep == 8
                && ke.Results.Heating.WaterExchanger.Glycol == 0 && ke.Results.Heating.WaterExchanger.OutletTemperature == 55)
            {
                // Step 8 with outlet 55 takes the HighTemperature values. ThermalStep cannot be
                // both 5 and 8, so at most one heating override applies.
                var declared = GetDeclaredData(DeclaredData.HighTemperature, OperatingMode.Heating);
                ke.Results.Heating.Capacity = (int)declared[0];
                ke.Results.Heating.Power = (int)declared[1];
                ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
                ke.Results.Heating.WaterExchanger.EffectivePressure = declared[2];
            }
        }
        /// <summary>
        /// Loads pumps for unitCode at unitVolt, so it must follow the voltage choice in
        /// GetUnitData. Heating gets a DeepCopy of the cooling list. If hasPumps is false, a
        /// non-clearable PumpMissedMatch message is added.
        /// </summary>
        private void loadPlumbingData()
        {
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, null, null, null, unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }
        /// <summary>
        /// Uses unitCode as set by Init, the engine's current size and an empty third argument.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, operationMode);
        }
        /// <summary>
        /// The main tag is the DeclaredData integer as a string, so Floor gives "81", and the sub
        /// tag is the integer of mode. Size and power supply come from the engine's current keys.
        /// </summary>
        private double[] GetDeclaredData(DeclaredData whichData, OperatingMode mode)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), ((int)whichData).ToString(), ((int)mode).ToString());
        }

        #endregion
    }
}
