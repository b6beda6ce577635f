/*
 * Sets up, loads and calculates one air-cooled chiller family with free cooling, driven by a
 * configuration engine that parses commercial codes into keyed options. Init fixes the working
 * temperature limits through Setup. GetUnitData loads database values into the cached data set
 * `ke` only when the commercial code changes, then calls calcWorkingModes. That method builds
 * cooling, free-cooling and recovery inputs from polynomials and envelopes, runs the AirToWater
 * calculation, then runs the energy and part-load analyses. `ke`, oldComCode and DCPXon carry
 * state between calls, so TechnicalDocument and GetNotes return content only after GetUnitData has
 * run.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using Aldenex.Configurator;
using PageDocument;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water {
    /// <summary>
    /// Free-cooling chiller selector: limits come from Setup, data from the configuration engine
    /// and database lookups, and results from AirToWater.
    /// </summary>
    class NSMI_1603_FC : _Base {

        /// <summary>
        /// Both voltages are set to 400 in GetUnitData and passed to the pump lookup and the
        /// AirToWater calculation, so nominal and unit voltage always match here.
        /// </summary>
        private int unitVolt, nominalVolt;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Extra pump count added to the running pump count in TechnicalDocument; loadPlumbingData
        /// sets it to zero, or to the pump count for plumbing codes starting with "D".
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Gas type as loaded from the database, kept so the XP10 option can replace it on each
        /// call and the loaded value comes back when the option is off.
        /// </summary>
        private CoolingCircuitType.GasTypes standardGasType;

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code) {
            // The ".UE" suffix is stripped so database and polynomial lookups use the base unit
            // code.
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // The engine binds to matches only in Checking mode; Init(ConfigEngine) derives the
            // selection type back from this flag.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // Not linked means this class owns the engine and writes the commercial code into it
            // before reading keys.
            this.isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine) {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            this.selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            // Linked means the caller owns the engine, so later calls leave its commercial code
            // alone.
            this.isEngineLinked = true;
            Setup();
        }

        private void Setup() {
            part_load = new partLoad();

            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 15;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // Free-cooling inlet limits come from cooling outlet plus ΔT: minimum -6 + 3.5 = -2.5,
            // maximum 15 + 10 = 25, so the free-cooling air maximum is 25 - 2 = 23.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.FreeCooling;

        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true) {
            // if the unit and the comm code are the same clear and recopy data from the existing data set
            // if not, reinitialize the tables and re create the object with the new chiller and commercial code
            if (oldComCode == unitDS.CommercialCode) {
                // Same commercial code as last time: database data is not reloaded, and `ke` is
                // only refreshed from unitDS with its pumps kept.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo) {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Messages left after the refresh abort the load and are handed back on
                    // unitDS.
                    if (ke.Messages.Count > 0) {
                        unitDS.Messages = ke.Messages;
                        return false; // on errors stop the load
                    }
                }
            } else {
                // New code: `ke` takes the caller's data set, and oldComCode is recorded before
                // parsing so a failure can reset it.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = unitConfig.GetKey("size");
                // On a parse error oldComCode is emptied so the next call with the same code
                // reloads instead of taking the cached path.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                unitVolt = 400;
                nominalVolt = 400;

                //Modificatore per controlli di rendimento DIRECTIVES 2012/27/EU -> Vedi documento RLU A2W - Calc 20140724.docx
                if (!ke.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),  // punti 1
                                                            Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                                            Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), // punti 3
                                                            unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                                            unitConfig.GetKey("heat_recovery"), // punti 4
                                                            Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), // punti 5 -> Delta T evaporatore
                                                            Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), // punti 6
                                                            Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), // punti 7
                                                            Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), // punti 8
                                                            Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")) // punti 9
                                                           )) { oldComCode = string.Empty; return false; }

                // Reference conditions for reports: cooling inlet 7 + 5 = 12 with outlet 7 at 35
                // air.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                // Stored before the XP10 override below so the override never replaces the
                // remembered loaded value.
                standardGasType = ke.GeneralData.CoolingCircuit.GasType;

                // The drawing suffix is "i" when there are more than 10 air exchangers, else "e",
                // plus "_SP" when the technical space isn't empty; for example 12 exchangers with
                // an empty space give VBlock_QEi.jpg.
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e",
                                                                      ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // Runs after LoadValues because it adds pump currents to the FLA and LRA values
                // just loaded.
                loadPlumbingData();

                // Coil options R, S and V zero both weights and clear gas and oil charges; a zero
                // empty weight also stops the working-weight sum further down.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V")) {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
                // Fan group J zeroes the weights only and keeps the gas charge.
                if (unitConfig.IsValue("fan_group", "J")) {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    //NON toltlgo la carica di gas perchè ci sono i compressori quindi è fissa
                }

            }

            // Runs on both paths, so the gas type follows the XP10 option on every call.
            ke.GeneralData.CoolingCircuit.GasType = hasOptionalXP10 ? CoolingCircuitType.GasTypes.R513A : standardGasType;

            if (CalculateToo) {
                // With recovery option D and a cooling outlet below 4, the recovery inlet must be
                // at least 35; below that an error is added and the load stops, otherwise only a
                // note is attached to the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D") && ke.Results.Cooling.WaterExchanger.OutletTemperature < 4) {
                    // RC-997
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35) {
                        unitDS.Messages.Add(new CalculationMessage { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                        return false; // on errors stop the load
                    } else
                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(zentaVio.Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }

                //Modificatore per controlli di rendimento DIRECTIVES 2012/27/EU -> Vedi documento RLU A2W - Calc 20140724.docx
                calcWorkingModes();

            }

            // based on input from SOHR case 104395
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0) {
                // Working weight is the empty weight plus the water content truncated to int, for
                // example 2000 + 150.7 gives 2150.
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°")) {
                    // When recovery is fitted (any option other than "°"), its content is added; a
                    // recovery content of exactly 0 sets the working weight to 0.
                    ke.GeneralData.Weight_working = (ke.GeneralData.RecoveryExchanger.Content == 0) ? 0 : ke.GeneralData.Weight_working + (int)ke.GeneralData.RecoveryExchanger.Content;
                }
            }

            // Hands the cached set back to the caller; the result is true only when `ke` holds no
            // error messages.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode) {

            // Without a unit code or engine, an empty key pair is returned; loadPolyData then
            // passes these empty keys on.
            if (unitCode == null | unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked) {
                unitConfig.CommercialCode = commercialCode;
                // An unparsable code yields empty keys instead of keys left over from a previous
                // code.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            var unitKey = unitConfig.GetKey("model");
            // The polynomial lookup pair is the model key and the version key.
            return Tuple.Create(unitKey, unitConfig.GetKey("version"));
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls) {
            if (!isEngineLinked) {
                unitConfig.CommercialCode = commercial_code;
            }

            // Only the first control is adjusted, as the cooling air dry-bulb box.
            UpdateCoolTBS(ctrls[0]);

        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters) {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            // Envelopes come from this class only when the engine now holds the requested code; a
            // linked engine with a different code falls back to the base implementation.
            return unitConfig.CommercialCode == commercialCode ? loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode);
        }

        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS) {

            List<Tuple<string, string>> units = new List<Tuple<string, string>>();
            DataTable tbl;
            List<string> tmpList1 = new List<string>();
            List<string> tmpList2 = new List<string>();
            List<string> keyList = new List<string>();
            Tuple<int, int> dummyCap = new Tuple<int, int>(0, 0), dummyCapFC = new Tuple<int, int>(0, 0);

            // Only searches that include "air_freecooling" can match this family.
            if (!searchedKeys.Contains("air_freecooling")) return units;

            // Both model letters F and P are always searched.
            tmpList1.Add("F");
            tmpList1.Add("P");

            if (searchedKeys.Contains("version-highefficiency")) {
                keyList.Add("A");
                keyList.Add("U");
            }

            if (searchedKeys.Contains("version-lownoise-highefficiency")) {
                keyList.Add("E");
                keyList.Add("N");
            }

            // With neither efficiency version requested there is nothing to match.
            if (keyList.Count == 0) return units;

            // Cross product of models and version letters; both version flags give 2 × 4 = 8
            // database version strings.
            for (int i = 0; i < tmpList1.Count; i++) {
                for (int j = 0; j < keyList.Count; j++) {
                    tmpList2.Add(Generic.BuildDbVersion(tmpList1[i], keyList[j]));
                }
            }

            // A capacity window is built only when a capacity is asked; otherwise the (0, 0)
            // placeholder is passed.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) {
                dummyCap = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                               referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0) {
                dummyCapFC = new Tuple<int, int>(referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100),
                                                 referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100));
            }

            tbl = Generic.FindUnitRange(unitCode, tmpList2.ToArray(), dummyCap, null, dummyCapFC);

            if (tbl == null || tbl.Rows.Count == 0) return units;

            // One options list is reused and overwritten for every row and fan group; index 0
            // holds the size.
            List<string> arrayChosen = unitConfig.GetChosenOptions();

            foreach (DataRow row in tbl.Rows) {
                // The Version column holds model and version separated by a space, and the two
                // parts fill the model and version slots.
                var versions = row["Version"].ToString().Split(' ');
                arrayChosen[0] = row["Size"].ToString();
                arrayChosen[unitConfig.GetKeyIndex("model")] = versions[0];
                arrayChosen[unitConfig.GetKeyIndex("version")] = versions[1];

                // Each fan group option is tried, so one database row can yield several units.
                foreach (string fanGroup in unitConfig.GetKeyOptionList("fan_group")) {
                    arrayChosen[unitConfig.GetKeyIndex("fan_group")] = fanGroup;

                    // Only configurations the engine accepts are listed, named by the unit name
                    // followed by the concatenated options.
                    if (unitConfig.CheckConfiguration(arrayChosen)) // adding the unit on the list only if it is 100% ok
                        units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", arrayChosen.ToArray())));
                }


            }

            return units;
        }

        public override bool hasFanSpeedControl() {
            // Fan speed control is reported for fan group J or version E.
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "E");
        }

        public override Document.Paragraph[] TechnicalDocument(string language = null) {

            if (ke == null || unitConfig == null) return null;

            // DCPXon is set by calcWorkingModes, so these flags reflect the last calculation. For
            // example, version E without fan group J gives hasRoofbreeze true and isNotRoofbreeze
            // false, while fan group J makes hasRoofbreeze false.
            bool hasRoofbreeze = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "E"));
            bool isNotRoofbreeze = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "E"));

            // The pump count passed is running pumps plus standby_pumps; plumbing "00" passes null
            // for the plumbing tag.
            return Generic.GetTechnicalDocument(language, unitConfig, "model", hasRoofbreeze, isNotRoofbreeze, hasOptionalXP10,
                                                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                                                ke.Results.Cooling.WaterExchanger.InletTemperature,
                                                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                                ke.Results.FreeCooling.Capacity, ke.Results.FreeCooling.AirExchanger.DryTemperature,
                                                ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                                                ke.GeneralData.CoolingCircuit.CircuitNumber,
                                                ke.GeneralData.CoolingCircuit.CompressorNumber,
                                                ke.GeneralData.Cooling.AirExchanger.Number,
                                                ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                                                ke.Results.Cooling.Pumps.Count + standby_pumps,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                                mSystem_converter);
        }

        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null) {
            var list = new List<Document.baseElement>();

            // No notes exist before GetUnitData has filled `ke`; a request with warningOnly false
            // returns an empty list.
            if (ke == null) return list;

            if (warningOnly) {
                // The valve alert follows the same outlet-below-4 limit used for recovery option D
                // in GetUnitData.
                if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < 4)
                    list.Add(new Document.FormattedText(Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_valveX", language)));
                // Recovery option D without recovery results happens when calcWorkingModes
                // switched recovery off for a cooling air temperature below 20.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    list.Add(new Document.FormattedText(Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
            }


            return list;
        }

        #region private calls
        /// <summary>
        /// The empty value forces a full reload on the next GetUnitData call.
        /// </summary>
        private string oldComCode = string.Empty;

        // Update limits on box limits
        private void UpdateCoolTBS(control_item tbox) {

            double minvalue, maxvalue, defvalue;

            // Default inits
            minvalue = COOLING_AIR_MIN;
            // Defaults come from Setup: -20 to 50 with 35 as the reset value.
            maxvalue = COOLING_AIR_MAX;
            defvalue = COOLING_AIR;

            //Round to 5 decimal to avoid floating point error
            double cVal = Math.Round(tbox.value, 5);

            // In Checking mode the limits widen or narrow to the lowest and highest Y values over
            // all cooling envelopes.
            if (selType == Generic.eSelectionType.Checking) {
                // Get overall envelope boundaries as min an max TBS
                var envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling);
                minvalue = envelopes.Min(envelope => envelope.MinY());
                maxvalue = envelopes.Max(envelope => envelope.MaxY());
            }

            // Check bouderies 
            if (cVal < minvalue || cVal > maxvalue) {
                // Update box value 
                tbox.value = defvalue;
            }

            // Update boundaries
            tbox.minimum_value = minvalue;
            // Limits are written after the value check, so a value outside them has already been
            // reset to the default.
            tbox.maximum_value = maxvalue;

        }

        private void calcWorkingModes() {

            AirToWater calc;

            var coolMode = new AirToWater.UnitInfo();
            var FCMode = new AirToWater.UnitInfo();
            var RecoveryMode = new AirToWater.UnitInfo();
            // Stays 1, so the energy and part-load analyses use the cooling ΔT unscaled.
            double DT_multiplier = 1;

            coolMode.WaterOut_temperature = COOLING_WATER_OUT;
            coolMode.DT = COOLING_WATER_DT;
            coolMode.DT_min = COOLING_WATER_DT_MIN;
            coolMode.DT_max = COOLING_WATER_DT_MAX;
            coolMode.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolMode.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolMode.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolMode.Capacity = ke.GeneralData.Cooling.Capacity;
            coolMode.Power = ke.GeneralData.Cooling.Power;
            coolMode.Current = ke.GeneralData.Cooling.Current;
            coolMode.Air_temperature = COOLING_AIR;

            // Both cooling polynomials are loaded at the current cooling air dry temperature via
            // loadPolyData.
            coolMode.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolMode.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            coolMode.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            FCMode.Capacity = ke.GeneralData.FreeCooling.Capacity;
            FCMode.Power = ke.GeneralData.FreeCooling.Power;
            FCMode.Air_temperature = FREECOOLING_AIR;
            FCMode.WaterOut_temperature = FREECOOLING_WATER_IN;
            FCMode.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            FCMode.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);
            FCMode.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);


            // Recovery inputs are prepared only when recovery was requested, and the request is
            // kept only when the cooling air dry temperature is at least 20; for example 18 turns
            // it off while the inputs are still filled.
            if (ke.Results.Recovery.ToDo) {
                RecoveryMode.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);

                RecoveryMode.Capacity = ke.GeneralData.Recovery.Capacity;
                RecoveryMode.Power = ke.GeneralData.Recovery.Power;
                RecoveryMode.WaterOut_temperature = RECOVERY_WATER_OUT;
                RecoveryMode.DT = RECOVERY_WATER_DT;
                RecoveryMode.DT_min = RECOVERY_WATER_DT_MIN;
                RecoveryMode.DT_max = RECOVERY_WATER_DT_MAX;
                RecoveryMode.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                RecoveryMode.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                RecoveryMode.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // No mode is passed in the third slot; the XP10 and skip-on-error flags are copied
            // into the calculation.
            calc = new AirToWater(coolMode, FCMode, null, RecoveryMode, nominalVolt, unitVolt, ke.CalculationRule) {
                IsVBlock = true,
                HasOptionalXP10 = this.hasOptionalXP10,
                SkipStatusOnErrors = this.SkipStatusOnErrors
            };
            calc.Run(ke);
            // Stored for TechnicalDocument, which derives its roof-fan flags from it.
            this.DCPXon = calc.IsDCPactive;
            ke.Messages.AddRange(calc.Messages);

            // Fast calculation stops after the basic run: no energy analysis, part load or IPLV.
            if (CalculationMode == SelectionCalculationMode.FastCalculation) return;

            var polyKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The cooling energy analysis needs a successful cooling result and part-load data for
            // this size and key pair.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, partLoad.OperatingMode.Cooling)) {
                calc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT, DT_multiplier, ke.Results.Cooling.WaterExchanger.InletTemperature);
            }
            // The free-cooling analysis needs only a successful free-cooling result and reuses the
            // cooling ΔT.
            if (ke.Results.FreeCooling.Status) {
                calc.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT, DT_multiplier, FCMode, coolMode, nominalVolt, unitVolt);
            }

            this.part_load.hasOptionalXP10 = this.hasOptionalXP10;
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status) {
                // A first part-load row without a ΔT takes the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity,
                    ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, DT_multiplier, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);
                // A 100 % row is overwritten with the full-load results so the table agrees with
                // the main figures.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100) {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            // IPLV is recalculated on every non-fast run, whatever the cooling status, using the
            // 50 Hz rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);


        }

        private double[] loadPolyData(Generic.ePolyType unitType) {
            double coefT1;

            // Keys come from the engine's current commercial code, so the engine must already hold
            // the code being calculated.
            var polyKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType) {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    // Cooling and recovery polynomials are evaluated at the current cooling air
                    // dry temperature, free cooling at 0, and any other type at NaN.
                    coefT1 = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.FreeCoolingCapacity_AirMode:
                    coefT1 = 0;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    coefT1 = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    coefT1 = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, coefT1, 0);
        }

        private void loadPlumbingData() {

            // Plumbing "00" means no pumps, so the pump list and electrical data stay unchanged
            // and the standby count is zero.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00")) return;

            // re set pump data found on database
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            // FreeCooling pump is equal to cool mode
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            //Modificato per SOHR CASE 69945
            if (unitConfig.GetKey("plumbing").StartsWith("D")) {
                // Plumbing codes starting with "D" count as many standby pumps as running ones, so
                // 2 pumps are reported as 4 in the technical document.
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            // update electricals 
            foreach (var pump in ke.Results.Cooling.Pumps) {

                // Pump currents are added only to FLA and LRA values that are already positive;
                // zero values stay zero.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;

            }

            // A plumbing option without pumps in the results adds a message that can't be cleared.
            if (!ke.Results.hasPumps()) ke.Messages.Add(new CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });

        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode) {

            // The free-cooling envelope is built in code, with water inlet on X and air on Y:
            // (-2.5, -20), (-2.5, -4.5), (25, 23) and (25, -20).
            if (operationMode == Generic.eCalcWhere.FreeCooling) {
                var output = new List<Envelope>();

                var env = new Envelope();

                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                output.Add(env, Generic.eCalcWhere.FreeCooling);
                return output;
            }

            // Other modes read database envelopes keyed by size and the combined model, version
            // and fan-group string.
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode, Generic.eCalcWhere.None);
        }

        #endregion
    }
}
