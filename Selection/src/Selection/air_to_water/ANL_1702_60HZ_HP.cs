/*
 * Adapts one air-to-water heat pump line to the shared selection engine. It parses a commercial
 * code through a ConfigEngine, loads the matching technical data, pumps, polynomials and
 * envelopes, and runs a combined cooling and heating calculation. Init must run first, because
 * every other method reads unitCode and unitConfig. GetUnitData fills the shared ke dataset and
 * caches it by commercial code, so a repeat call with the same code only recalculates.
 * calcWorkingModes feeds AirToWater and the part-load routine, and leaves DCPXon set for
 * TechnicalDocument and GetNotes, which both read ke and that flag afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using PageDocument;
using static zentaVio.Generic;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    internal class ANL_1702_60HZ_HP : _Base
    {
        /// <summary>
        /// Commercial code of the last dataset loaded without error. GetUnitData resets it to empty
        /// on any failure, so the next call reloads from scratch instead of reusing a half-filled
        /// ke.
        /// </summary>
        private string oldComCode = string.Empty;
        #region Init & I/O Validations
        /// <summary>
        /// Both are set from the power_supply key in GetUnitData ("6" gives 220, any other value
        /// 460) and are passed to AirToWater and LoadPumpList. They stay 0 until a dataset has been
        /// loaded.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        Generic.eSelectionType selType;

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".NA" suffix is stripped only from unitCode, the key used in data lookups; the
            // ConfigEngine still receives the full unit_code.
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // In checking mode the engine is bound to matches, and the overload that takes an
            // engine infers selType back from this same flag.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            // Unlinked means this class owns the engine and may overwrite its CommercialCode
            // whenever a caller passes a code.
            isEngineLinked = false;
            Setup();
        }
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;

            unitConfig = engine;
            // A linked engine is shared, so GetUnitData, PolynomialSearchKeys and GetEnvelopes
            // never set its CommercialCode and work with whatever code it already holds.
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // The MIN/MAX pairs bound the accepted inputs, and the plain values are the rating
            // points. Cooling rates at 35 air with 6.67 water out, and heating at 7 air with 45
            // water out, each with a 5.56 water temperature difference.
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 46.0;
            COOLING_AIR = 35.0;
            COOLING_WATER_OUT_MIN = 04.0;
            COOLING_WATER_OUT_MAX = 18.0;
            COOLING_WATER_OUT = 06.67;
            COOLING_WATER_DT_MIN = 03.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 05.56;

            HEATING_AIR_MIN = -10;
            HEATING_AIR_MAX = 42.0;
            HEATING_AIR = 07.0;
            HEATING_WATER_OUT_MIN = 25.0;
            HEATING_WATER_OUT_MAX = 50.0;
            HEATING_WATER_OUT = 45.0;
            HEATING_WATER_DT_MIN = 03.0;
            HEATING_WATER_DT_MAX = 10.0;
            HEATING_WATER_DT = 05.56;

            RECOVERY_WATER_OUT_MIN = 35.0;
            RECOVERY_WATER_OUT_MAX = 65.0;
            RECOVERY_WATER_OUT = 50.0;
            RECOVERY_WATER_DT_MIN = 03.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 05.0;

            // UnitInfo marks the line as a reversible air-condensed unit that both cools and
            // heats, and switches the EN 14511 handling off.
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // When the code matches the last successful load, the loaded data is kept and only
            // copied back, so the database is not queried again.
            if (oldComCode == unitDS.CommercialCode)
            {
                // The owned engine is pointed at the code again, because PolynomialSearchKeys or
                // GetEnvelopes may have set a different code since the load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Any message left in ke after the copy aborts the call, and those messages
                    // are handed back on the caller's dataset.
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
                // The caller's dataset becomes the working dataset ke. The code is remembered
                // before loading, so each failure path below has to clear it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                { unitConfig.CommercialCode = ke.CommercialCode; }
                ke.UnitSize = unitConfig.GetKey("size");

                // A code the engine cannot parse ends the load with false, and no message is added
                // to ke.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { oldComCode = string.Empty; return false; }
                // Cleared only after the parse check, so a bad code leaves the incoming data
                // untouched.
                ke.ClearData();

                // Define nominal values of volts
                if (unitConfig.GetKey("power_supply") == "6")
                { unitVolt = 220; nominalVolt = 220; }
                else
                { unitVolt = 460; nominalVolt = 460; }


                // Search unit's dimensions and technical data by its 3 main parameters
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"),
                                    @"", 
                                    unitConfig.GetKey("plumbing") /* pipes_layout */, 
                                    @"" /* no_silenced */, 
                                    @"" /* technological_package */,
                                    @"" /* anti_vibrational_mounts */
                                    , BuildDbVersion(unitConfig.GetKey("plumbing"), unitConfig.GetKey("power_supply")) /* water_inlet */, 
                                    @"" /* water_outlet */, 
                                    unitConfig.GetKey("plumbing") /* plumbing */, 
                                    @""))
                { oldComCode = string.Empty; return false; }


                // Add working parameters of the unit
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet water is derived from the rating point: cooling gets 6.67 + 5.56 = 12.23,
                // heating gets 45 - 5.56 = 39.44, and the heating wet bulb is one degree under dry
                // bulb, 7 - 1 = 6.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Choose drawing to show
                ke.GeneralData.Dimensions.DrawingName = $"Square_InlineFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // Add to dataset selected pumps
                loadPlumbingData();
            }

            // Do calculation
            if (CalculateToo)
            { calcWorkingModes(); }
            // Working weight is recomputed only when both empty weight and exchanger content are
            // known, with the content truncated, e.g. 900 + (int)37.8 = 937. Otherwise the loaded
            // value stays. This runs on both the cached and the fresh path.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            { ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content; }


            // Finalize
            unitDS = ke;
            // Returns true unless ke holds an error-level message, so warnings alone still count
            // as success.
            return !ke.Messages.HasErrors();
        }


        /// <summary>
        /// Returns the model key as the polynomial search key, with an empty filter. Both items are
        /// empty when Init has not run or the code cannot be parsed, and callers pass them straight
        /// to the polynomial and part-load lookups.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            { return Tuple.Create(string.Empty, string.Empty); }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { return Tuple.Create(string.Empty, string.Empty); }
            }

            var toRet_key = unitConfig.GetKey("model");
            var toRet_where = string.Empty;

            return Tuple.Create(toRet_key, toRet_where);
        }


        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            { unitConfig.CommercialCode = commercialCode; }

            // The unit's own envelopes are loaded only when the engine now holds the requested
            // code; a linked engine holding another code falls back to the base implementation.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            return base.GetEnvelopes(commercialCode, mode);
        }


        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var toRet = new List<Tuple<string, string>>();
            DataTable results;
            Tuple<int, int> cooling = new Tuple<int, int>(0, 0);
            Tuple<int, int> heating = new Tuple<int, int>(0, 0);

            // Both keys must be among the searched ones for this line to offer anything; otherwise
            // an empty list is returned.
            if (!searchedKeys.Contains("air_heatpump")) 
            { return toRet; }
            if (!searchedKeys.Contains("version-standard")) 
            { return toRet; }


            // Each window is the asked capacity narrowed and widened by its tolerance percentage.
            // A mode with no asked capacity keeps (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                cooling = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                                referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heating = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                                                referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));
            }

            results = FindUnitRange(unitCode, null, cooling, heating, null);
            if (results == null || results.Rows.Count == 0) { return toRet; }


            // The chosen options serve as a template. Position 0 is overwritten with each size
            // from the range, and the plumbing slot with every option letter. Each combination the
            // engine accepts is returned as its unit code, paired with the unit name followed by
            // the joined option values.
            var tempList = unitConfig.GetChosenOptions();
            foreach (DataRow row in results.Rows)
            {
                tempList[0] = row["Size"].ToString();
                foreach (string key_letter in unitConfig.GetKeyOptionList("plumbing"))
                {
                    tempList[unitConfig.GetKeyIndex("plumbing")] = key_letter;

                    if (unitConfig.CheckConfiguration(tempList))
                    { toRet.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", tempList.ToArray()))); }
                }
            }

            return toRet;
        }

        #endregion


        #region Documentation & Matches

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has set ke, because every figure below is read from
            // the last loaded and calculated dataset.
            if (ke == null || unitConfig == null) { return null; }

            // DCPXon comes from the last calcWorkingModes run. Plumbing is passed as an option key
            // only when its value is not "°", the same value that makes loadPlumbingData skip the
            // pumps.
            return GetTechnicalDocument(
                    language,
                    unitConfig,

                    "model",
                    DCPXon,
                    DCPXon,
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
                    unitConfig.IsValue("plumbing", "°") ? null : "plumbing",
                
                    ke.Results.Cooling.Pumps.Count,
                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                    ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                    ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                    mSystem_converter
                    );
        }
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var toRet = new List<Document.baseElement>();
            if (ke == null) { return toRet; }

            // Only the warnings list gets the DCPX accessory note, and only when the last
            // calculation reported DCP active.
            if (warningOnly)
            {
                if (DCPXon)
                { toRet.Add(new Document.FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX"))); }
            }


            return toRet;
        }

        #endregion


        #region calculation methods

        /// <summary>
        /// Builds one UnitInfo per mode from the loaded nominal data, the class rating points and
        /// limits, the exchanger coefficients and flows, and the polynomials and envelopes.
        /// AirToWater then writes its results into ke. Cooling uses Kcoefficient and heating
        /// Kcoefficient2, while both modes share the same flow limits.
        /// </summary>
        void calcWorkingModes()
        {
            var cooling = new AirToWater.UnitInfo();
            var heating = new AirToWater.UnitInfo();
            AirToWater awe;

            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;
            cooling.Air_temperature = COOLING_AIR;
            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT;
            cooling.DT_min = COOLING_WATER_DT_MIN;
            cooling.DT_max = COOLING_WATER_DT_MAX;
            cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // loadPolyData reads air temperatures from ke.Results, so ke must be loaded before
            // this runs.
            cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            heating.Capacity = ke.GeneralData.Heating.Capacity;
            heating.Power = ke.GeneralData.Heating.Power;
            heating.Current = ke.GeneralData.Heating.Current;
            heating.Air_temperature = HEATING_AIR;
            heating.WaterOut_temperature = HEATING_WATER_OUT;
            heating.DT = HEATING_WATER_DT;
            heating.DT_min = HEATING_WATER_DT_MIN;
            heating.DT_max = HEATING_WATER_DT_MAX;
            heating.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heating.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heating.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heating.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            heating.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            heating.envelopes = loadEnvelopes(eCalcWhere.Heating);

            awe = new AirToWater(cooling, null,
                                    heating, null,
                                    nominalVolt, unitVolt,
                                    ke.CalculationRule);

            awe.SkipStatusOnErrors = SkipStatusOnErrors;
            awe.Run(ke);

            // Kept on the instance so that TechnicalDocument and GetNotes can report the DCPX
            // accessory after the run.
            DCPXon = awe.IsDCPactive;

            ke.Messages.AddRange(awe.Messages);

            // IPLV is the first value of the generic diagram loaded for this size and plumbing.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio(0);

            // Fast mode stops here, so the part-load figures are left as AirToWater produced them.
            if (CalculationMode == SelectionCalculationMode.Fast)
            { return; } //no needed to follow for iteration

            var cool_poly = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var heat_poly = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            // Part load
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load point is overwritten with the nominal capacity and power
                // before Calculate4AHRI runs. That routine receives DeepCopy() of the pump list
                // rather than the list held in ke.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                                                                cool_poly.Item1, cool_poly.Item2,
                                                                ke.Results.Cooling.PartLoadData,
                                                                ke.GeneralData.WaterExchanger.Kcoefficient,
                                                                ke.Results.Cooling.Pumps.DeepCopy(),
                                                                Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling);
            }
            if (ke.Results.Heating.PartLoadData.Count > 0)
            {
                ke.Results.Heating.PartLoadData[0].Capacity = ke.GeneralData.Heating.Capacity;
                ke.Results.Heating.PartLoadData[0].Power = ke.GeneralData.Heating.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                                                                heat_poly.Item1, heat_poly.Item2,
                                                                ke.Results.Heating.PartLoadData,
                                                                ke.GeneralData.WaterExchanger.Kcoefficient2,
                                                                ke.Results.Heating.Pumps.DeepCopy(),
                                                                Aldenex.ChillerSelector.partLoad.OperatingMode.Heating);
            }
        }


        /// <summary>
        /// Picks the air temperature for the requested type: cooling dry bulb for cooling and
        /// partial recovery types, heating dry bulb for heating types, and NaN for any other type.
        /// It then loads the polynomial for this size using the model key from
        /// PolynomialSearchKeys.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            Tuple<string, string> cool_poly = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            double dt = unitType == ePolyType.CoolingCapacity || unitType == ePolyType.CoolingAbsorbed || unitType == ePolyType.PartialRecoveryCapacity
                        ? ke.Results.Cooling.AirExchanger.DryTemperature
                        : unitType == ePolyType.HeatingCapacity || unitType == ePolyType.HeatingAbsorbed
                            ? ke.Results.Heating.AirExchanger.DryTemperature
                            : double.NaN;

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), cool_poly.Item1, cool_poly.Item2, unitType, 0, dt);
        }


        private void loadPlumbingData()
        {
            // A plumbing value of "°" means no pumps are loaded and no pump message is raised.
            if (unitConfig.IsValue("plumbing", "°")) { return; }

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null /* silenced */, null /* no_silenced */, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating gets DeepCopy() of the cooling pump list, so the two modes hold separate
            // lists from a single load.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // A missing pump match is logged as a non-clearable message during loading, before any
            // calculation runs.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }


        /// <summary>
        /// Envelopes are keyed by unit code and size only, with an empty third key.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, operationMode, eCalcWhere.None);
        }


        /// <summary>
        /// Index 0 is the only index requested in this class, and the two trailing "0" arguments
        /// are fixed.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("plumbing"), "0", "0")[type];
        }

        #endregion
    }
}
