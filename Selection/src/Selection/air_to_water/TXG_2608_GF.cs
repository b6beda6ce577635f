/*
 * Selects and rates one air-to-water, glycol-free chiller with free cooling, built on _Base. Init,
 * in either overload, must run first: it binds the config engine and calls Setup, which sets the
 * temperature limits and the part_load object that every later method reads. GetUnitData loads
 * unit data for a commercial code into the cached ke, reloading only when the code changes, and
 * can then run calcWorkingModes. calcWorkingModes feeds polynomials and envelopes from
 * loadPolyData and loadEnvelopes into the AirToWater calculator, then runs the part-load and IPLV
 * steps. The engine is shared state: when it is not linked, public methods reassign its
 * CommercialCode before reading keys from it.
 */
using Aldenex.Configurator;
using System.Collections.Generic;
using System;
using System.Data;
using System.Linq;
using static System.Math;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using static PageDocument.Document;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
namespace Selection.air_to_water
{
    internal class TXG_2608_GF : _Base
    {
        /// <summary>
        /// Commercial code whose data is now held in ke. It is reset to empty after a parse or load
        /// failure, so the next GetUnitData call reloads instead of reusing half-filled data.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set to 400 together with nominalVolt on each reload, so the calculator always receives
        /// equal nominal and unit voltages.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// Checking mode makes the engine bind to matches and makes UpdateCoolTbsTwout take its
        /// limits from the envelopes instead of the fixed constants.
        /// </summary>
        Generic.eSelectionType selType;
        /// <summary>
        /// Only unitCode has ".UE" removed; the engine is built from the full unit_code. An
        /// unlinked engine is owned here, so later methods set its CommercialCode themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// With an external engine, selType is rebuilt from BindToMatches. Later methods never
        /// overwrite a linked engine's CommercialCode.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Normal);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        private void Setup()
        {
            // A new partLoad is created on each Setup, so part-load state does not carry over from
            // an earlier Init.
            part_load = new partLoad();

            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 45;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 5;
            COOLING_WATER_OUT_MAX = 25;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 15;
            COOLING_WATER_DT = 5;
            
            // Free-cooling inlet range follows from the cooling limits: 5+3 = 8 up to 25+15 = 40.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            // With the inlet maximum at 40, the free-cooling air maximum becomes 38.
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;
            
            FREECOOLING_GLYCOLFREE_GLYCOL = 30;
            // Glycol percentage on the glycol-free side. It is passed to the AirToWater
            // constructor in calcWorkingModes.
            GlycolFreeSidePercentage = FREECOOLING_GLYCOLFREE_GLYCOL;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.GlycolFree;
        }
        /// <summary>
        /// Returns false on parse, load or calculation errors. On success, unitDS ends up referring
        /// to ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the cached one, so the database load is skipped. Only the engine code
            // is refreshed and, if asked, the data is recalculated.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Earlier messages on ke abort the call and are handed back to the caller in
                    // unitDS.
                    if (ke.Messages.Count > 0) { unitDS.Messages = ke.Messages; return false; }
                }
            }
            else
            {
                // New code: ke takes the caller's object and oldComCode records its code before
                // loading starts.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                ke.UnitSize = unitConfig.GetKey("size");
                // A code that fails to parse clears the cache marker, so a later call does not
                // treat this code as loaded.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                unitVolt = 400;
                nominalVolt = 400;
                // Several sources use combined keys: model with version, and version with
                // plumbing. Version alone is passed three times and the rest are empty. A failed
                // load clears the cache marker.
                if (!ke.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                    "",
                                    "",
                                    "",
                                    "",
                                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                    unitConfig.GetKey("version"),
                                    unitConfig.GetKey("version"),
                                    unitConfig.GetKey("version"),
                                    ""
                                    ))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is outlet plus DT: 7+5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                // The drawing name gets an "_SP" suffix whenever the technical space is not empty.
                ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{"i"}{((ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP")}.jpg";
                // For coil options R or V, the weights are zeroed and the gas and oil charges are
                // cleared.
                if ((unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "V")))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }
            // With CalculateToo false, the caller gets the loaded data without any working-mode
            // results.
            if (CalculateToo)
            {
                calcWorkingModes();
            }
            unitDS = ke;
            // Success means no error messages; warnings alone do not fail the call.
            return !ke.Messages.HasErrors();
        }
        /// <summary>
        /// Returns the (model, version) pair used as polynomial and part-load keys. An empty pair
        /// is returned when Init has not run or when the code fails to parse on an unlinked engine.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return Tuple.Create(string.Empty, string.Empty); }
            }
            string model = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");
            return Tuple.Create(model, version);
        }
        /// <summary>
        /// Expects at least two controls: the air dry-bulb box first, then the leaving-water box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTbsTwout(ctrls[0], ctrls[1]);
        }
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            // For an unlinked engine the codes always match after the assignment above. A linked
            // engine holding another code falls back to the base envelopes.
            if (unitConfig.CommercialCode == commercialCode) { return loadEnvelopes(mode); }
            return base.GetEnvelopes(commercialCode, mode);
        }
        /// <summary>
        /// Returns nothing unless "air_freecooling" is searched and at least one version key maps
        /// to "A" or "E".
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> results = new List<Tuple<string, string>>();
            if (!searchedKeys.Contains("air_freecooling")) { return results; }
            List<string> versFilterList = new List<string>();
            if (searchedKeys.Contains("version-highefficiency")) { versFilterList.Add("A"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { versFilterList.Add("E"); }
            if (versFilterList.Count == 0) { return results; }
            for (int i = 0; i < versFilterList.Count; i++) { versFilterList[i] = Generic.BuildDbVersion(versFilterList[i]); }
            DataTable dt;
            Tuple<int, int> capRange = new Tuple<int, int>(0, 0);
            // Without a requested capacity the range stays (0, 0) and is passed to FindUnitRange
            // that way.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                               referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }
            List<string> selOptions;
            dt = Generic.FindUnitRange(unitCode, versFilterList.ToArray(), capRange, null, null);
            if (dt == null || dt.Rows.Count == 0) { return results; }
            // The same option list is reused for every row. Slot 0 is overwritten with the size
            // and the version slot with the row's version, so each row is checked as a full
            // configuration.
            selOptions = unitConfig.GetChosenOptions();
            foreach (DataRow row in dt.Rows)
            {
                selOptions[0] = row["Size"].ToString();
                selOptions[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
                if (unitConfig.CheckConfiguration(selOptions))
                {
                    // A valid row adds the unit code and the unit name followed by the
                    // concatenated option values.
                    results.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", selOptions.ToArray())));
                }
            }
            return results;
        }
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has filled ke.
            if (ke == null || unitConfig == null) { return null; }
            return Generic.GetTechnicalDocument(language,
                                                unitConfig,
                                                "model",
                                                false,
                                                false,
                                                false,
                                                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                                ke.Results.FreeCooling.Capacity, ke.Results.FreeCooling.AirExchanger.DryTemperature, ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                                                ke.GeneralData.CoolingCircuit.CircuitNumber,
                                                ke.GeneralData.CoolingCircuit.CompressorNumber,
                                                ke.GeneralData.Cooling.AirExchanger.Number,
                                                ke.GeneralData.WaterExchanger.Connections(),
                                                unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                                                ke.Results.Cooling.Pumps.Count,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                                mSystem_converter);
        }
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> retItems = new List<baseElement>();
            if (ke == null) { return retItems; }
            // The glycol warning appears only when warnings are requested and the leaving glycol
            // share is above 20.
            if (warningOnly && ke.Results.Cooling.WaterExchanger.Glycol > 20) { retItems.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language))); }
            return retItems;
        }
        #region private
        /// <summary>
        /// Air bounds come from the envelopes' Y extent and water-out bounds from their X extent in
        /// Checking mode, otherwise from the fixed limits. An out-of-range air value resets to the
        /// default 35, while water-out is clamped. For example, 30 with a maximum of 25 becomes 25.
        /// </summary>
        private void UpdateCoolTbsTwout(control_item tbox, control_item wout_tbox)
        {
            double minTbs = COOLING_AIR_MIN; double maxTbs = COOLING_AIR_MAX; double tbsASK = COOLING_AIR;
            double minTwOut = COOLING_WATER_OUT_MIN; double maxTwOut = COOLING_WATER_OUT_MAX; double twOutASK = 0;
            if (selType == Generic.eSelectionType.Checking)
            {
                var envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                minTbs = envs.Min(envelope => envelope.MinY()); maxTbs = envs.Max(envelope => envelope.MaxY());
                minTwOut = envs.Min(envelope => envelope.MinX());maxTwOut = envs.Max(envelope => envelope.MaxX());
            }
            // Values are rounded to five decimals before comparison. twOutASK temporarily holds
            // the air value here.
            twOutASK = Round(tbox.value, 5);
            if (twOutASK < minTbs || twOutASK > maxTbs) { tbox.value = tbsASK; }
            tbox.minimum_value = minTbs; tbox.maximum_value = maxTbs;

            twOutASK = Round(wout_tbox.value, 5); 
            if (twOutASK < minTwOut) { wout_tbox.value = minTwOut; }
            if (twOutASK > maxTwOut) { wout_tbox.value = maxTwOut; }
            wout_tbox.minimum_value = minTwOut; wout_tbox.maximum_value = maxTwOut;
        }
        /// <summary>
        /// Order matters: the calculator runs, then target capacity, then free cooling when a
        /// capacity is asked. After that comes an early exit in CalculationOnly mode, then energy
        /// analyses, part-load and IPLV, each reading results written by the steps before.
        /// </summary>
        private void calcWorkingModes()
        {
            #region cooling
            AirToWater calculator;
            AirToWater.UnitInfo ah20_cooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo ah20_freecooling = new AirToWater.UnitInfo();

            ah20_cooling.WaterOut_temperature = COOLING_WATER_OUT;
            ah20_cooling.DT = COOLING_WATER_DT;
            ah20_cooling.DT_min = COOLING_WATER_DT_MIN;
            ah20_cooling.DT_max = COOLING_WATER_DT_MAX;
            ah20_cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            ah20_cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            ah20_cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            ah20_cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            ah20_cooling.Power = ke.GeneralData.Cooling.Power;
            ah20_cooling.Current = ke.GeneralData.Cooling.Current;
            ah20_cooling.Air_temperature = COOLING_AIR;
            // The cooling polynomials are loaded with the current air dry temperature from
            // ke.Results (see loadPolyData), so they depend on what is already in ke.
            ah20_cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            ah20_cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            ah20_cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            ah20_freecooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
            ah20_freecooling.Power = ke.GeneralData.FreeCooling.Power;
            ah20_freecooling.Air_temperature = FREECOOLING_AIR;
            ah20_freecooling.WaterOut_temperature = FREECOOLING_WATER_IN;
            ah20_freecooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            ah20_freecooling.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);
            ah20_freecooling.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);
            ah20_freecooling.Evaporating_temperature = -1;

            // The two null arguments leave those inputs unset. The glycol-free percentage,
            // voltages and the unit's calculation rule complete the setup.
            calculator = new AirToWater(ah20_cooling,
                                        ah20_freecooling,
                                        null,
                                        null,
                                        GlycolFreeSidePercentage,
                                        0,
                                        nominalVolt,
                                        unitVolt,
                                        ke.CalculationRule);
            calculator.IsVBlock = true;
            calculator.HighPerformanceFan = true;
            calculator.SkipStatusOnErrors = SkipStatusOnErrors;
            calculator.Run(ke);
            // DCPXon keeps the calculator's DCP state after Run, and the calculator's messages are
            // merged into ke.
            DCPXon = calculator.IsDCPactive;
            ke.Messages.AddRange(calculator.Messages);
            // Part-load keys are read from the engine's current commercial code.
            var partLoadKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            calculator.Calculate_TargetCapacity(selType, ke, partLoadKeys.Item1, partLoadKeys.Item2);

            // Free cooling is recalculated here only when a target capacity was requested.
            if (ke.Results.Cooling.Capacity_Asked > 0) {
                calculator.Calculate_FreeCooling(ah20_freecooling, ah20_cooling,
                                                 ke,
                                                 0,
                                                 nominalVolt, unitVolt,
                                                 ke.Results.HeightASL);
            }
            // CalculationOnly stops before energy analysis, part-load and IPLV, so those results
            // keep whatever values they had before.
            if (CalculationMode == SelectionCalculationMode.CalculationOnly) { return; }

            // Cooling energy analysis needs a successful cooling result, no requested capacity,
            // and part-load data available for this size and keys.
            if (ke.Results.Cooling.Status && ke.Results.Cooling.Capacity_Asked == 0 && 
                partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), partLoadKeys.Item1, partLoadKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                calculator.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, partLoadKeys.Item1, partLoadKeys.Item2, COOLING_WATER_DT);
            }
            if (ke.Results.FreeCooling.Status && ke.Results.Cooling.Capacity_Asked == 0) {
                calculator.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, partLoadKeys.Item1, partLoadKeys.Item2, COOLING_WATER_DT,
                                                                1,
                                                                ah20_freecooling,
                                                                ah20_cooling,
                                                                nominalVolt,
                                                                unitVolt);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first point without a water DT takes the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) { ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow; }

                // Without a requested capacity the standard part-load table is computed. Otherwise
                // it is computed around the achieved capacity and tolerance.
                if (ke.Results.Cooling.Capacity_Asked == 0)
                {
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"), partLoadKeys.Item1, partLoadKeys.Item2,
                                    ke.Results.Cooling.PartLoadData,
                                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                    COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                    1, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling,
                                    ke.CalculationRule
                                    );
                }
                else
                {
                    part_load.CalculateWithTargetCapacity(ke.Results.Cooling.Capacity_Asked_Tolerance, ke.Results.Cooling.Capacity,
                                                          unitCode, unitConfig.GetKey("size"), partLoadKeys.Item1, partLoadKeys.Item2,
                                                          ke.Results.Cooling.PartLoadData,
                                                          ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                                          COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                                          1, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling,
                                                          ke.CalculationRule
                                                       );
                }
                // A 100% first point is overwritten with the main cooling results, so the table's
                // full-load row matches them, with EER taken from COP().
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            // IPLV is computed whenever CalculationOnly did not return early, even if cooling
            // failed, and always under the 50 Hz AHRI rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), partLoadKeys.Item1, partLoadKeys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                                         COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(),
                                                         Generic.AHRI_RULE_FOR_50HZ);
            #endregion
        }
        /// <summary>
        /// Air temperature depends on the type: both cooling types use the current cooling dry
        /// temperature, air-mode free cooling uses 0, and any other type uses NaN. Water
        /// temperature and the other numeric argument are always 0.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double tempWater = 0;
            var partLoadKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            double airTemp;
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    airTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.FreeCoolingCapacity_AirMode:
                    airTemp = 0;
                    break;
                default:
                    airTemp = double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), partLoadKeys.Item1, partLoadKeys.Item2, unitType, 0, airTemp, tempWater);
        }
        /// <summary>
        /// The database is always queried for cooling envelopes, keyed by size and application with
        /// version. Cooling mode returns them unchanged.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            var retEnvelopes = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version")), Generic.eCalcWhere.Cooling);
            if (operationMode == Generic.eCalcWhere.FreeCooling)
            {
                // The free-cooling envelope starts from four points: (8, -20), (8, 6), (40, 38)
                // and (40, -20), where 6 is the inlet minimum less 2.
                var envFreeCooling = new Envelope();
                envFreeCooling.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                envFreeCooling.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                envFreeCooling.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                envFreeCooling.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                envFreeCooling.LocalizationTag = "std"; envFreeCooling.Type = Envelope.EnvelopeType.Standard;
                if (unitConfig != null)
                {
                    // The split point comes from the standard cooling envelope: for application
                    // "°" it is its maximum X plus 15, otherwise its minimum X plus 3. The second
                    // argument is 0 or 1 for the two branches.
                    if (unitConfig.IsValue("application", "°")) { envFreeCooling.SplitFromXvalue(retEnvelopes.Find(e => e.Type == Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0); }
                    else { envFreeCooling.SplitFromXvalue(retEnvelopes.Find(e => e.Type == Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1); }
                }
                // In free-cooling mode the cooling envelopes are dropped, so only the built
                // envelope is returned.
                retEnvelopes.Clear();
                retEnvelopes.Add(envFreeCooling, Generic.eCalcWhere.FreeCooling);
            }
            return retEnvelopes;
        }
        #endregion
    }
}
