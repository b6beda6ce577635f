/*
 * Selects and calculates one reversible air-to-water heat pump from its commercial code. Init
 * binds a ConfigEngine and Setup fixes the default operating ranges and unit flags. GetUnitData
 * loads the unit's data into the shared field ke, but only when the commercial code changes. It
 * then runs calcWorkingModes, which builds cooling, heating and recovery inputs, runs AirToWater
 * and, unless only nominal values are wanted, the part-load analysis. The other overrides read the
 * same unitConfig and ke for configurator limits, envelopes, candidate-unit search, the technical
 * document and notes, so Init must come first and the document methods need an earlier
 * GetUnitData.
 */
using System.Data;
using System.Linq;
using System;
using System.Collections.Generic;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using static PageDocument.Document;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.Calculator.EnergyData;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;

namespace Selection.air_to_water
{
    class PRM_2402_HP : _Base
    {
        #region "Variables"
        /// <summary>
        /// Commercial code whose data is now in ke; GetUnitData reloads only when the incoming code
        /// differs, and resets this to empty on a parse or load failure so the next call tries
        /// again.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages are set to 400 on every reload, before loadPlumbingData uses unitVolt for
        /// the pump lookup; calcWorkingModes passes both to AirToWater.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Standby pump count worked out by loadPlumbingData and added to the running pumps in
        /// TechnicalDocument.
        /// </summary>
        private int standby_pumps;
        #endregion

        #region "Constructors"
        /// <summary>
        /// unitCode drops ".UE", but the engine gets the full code. Checking binds the engine to
        /// matches. isEngineLinked is false, so later calls push their commercial code into this
        /// engine themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// The selection type is inferred from the shared engine's BindToMatches. Because
        /// isEngineLinked is true, later methods never overwrite this engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Product_Selection);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// These defaults are the reference conditions for GetUnitData and calcWorkingModes. The
        /// cooling water-out bounds are also the fallback limits in UpdateCoolTWout.
        /// </summary>
        private void Setup()
        {
            // PartLoad Analisys's stuffs
            this.part_load = new partLoad();

            // Funzionamento Range
            this.COOLING_AIR_MIN = -10;
            this.COOLING_AIR_MAX = 46;
            this.COOLING_AIR = 35;
            this.COOLING_WATER_OUT_MIN = -10;
            this.COOLING_WATER_OUT_MAX = 20;
            this.COOLING_WATER_OUT = 7;
            this.COOLING_WATER_DT_MIN = 3;
            this.COOLING_WATER_DT_MAX = 13;
            this.COOLING_WATER_DT = 5;
            this.HEATING_AIR_MIN = -20;
            this.HEATING_AIR_MAX = 42;
            this.HEATING_AIR = 7;
            this.HEATING_WATER_OUT_MIN = 25;
            this.HEATING_WATER_OUT_MAX = 75;
            this.HEATING_WATER_OUT = 45;
            this.HEATING_WATER_DT_MIN = 3;
            this.HEATING_WATER_DT_MAX = 13;
            this.HEATING_WATER_DT = 5;
            this.RECOVERY_WATER_OUT_MIN = 35;
            this.RECOVERY_WATER_OUT_MAX = 65;
            this.RECOVERY_WATER_OUT = 45;
            this.RECOVERY_WATER_DT_MIN = 3;
            this.RECOVERY_WATER_DT_MAX = 15;
            this.RECOVERY_WATER_DT = 5;

            // Unit setups
            this.UnitInfo.Family = UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            this.UnitInfo.IsGasReversible = true;
            this.UnitInfo.LockAirGlycol = true;
            this.UnitInfo.MinimumLockCoolingAir = 5;
        }
        #endregion

        #region "Data retriever"
        /// <summary>
        /// On a new commercial code it reloads ke from the database, filters its energy data and
        /// adds pumps. On the same code it only refreshes unitDS from ke. With CalculateToo it then
        /// checks recovery and runs the calculations. It returns true only if ke has no error
        /// messages.
        /// </summary>
        public override bool GetUnitData(ref Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as last time: the loaded data in ke is reused and nothing is read from the
            // database.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Copies ke into unitDS while keeping unitDS's pumps. Messages already on ke
                    // abort the call before any calculation.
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
                // New code: unitDS becomes the working set, and oldComCode is set before loading,
                // so each failure path below must clear it.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = unitConfig.GetKey("size");
                // A code that fails to parse gives up before ke.ClearData, so ke keeps its earlier
                // contents and oldComCode is cleared so the next call loads the data again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // Set before loadPlumbingData, which reads unitVolt for the pump list.
                unitVolt = 400;
                nominalVolt = 400;
                // Each lookup key is built from configuration keys. A heat_recovery value of "°"
                // passes an empty recovery key, so no recovery data is looked up. A failed load
                // clears oldComCode and returns false.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                    BuildDbVersion(new string[] {
                        unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")
                    }),
                    BuildDbVersion(new string[] {
                        unitConfig.GetKey("version"), unitConfig.GetKey("plant_type"), unitConfig.GetKey("plumbing")}),
                    (unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version") })),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    string.Empty)) { oldComCode = string.Empty; return false; }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // With the defaults the cooling reference water is 7 + 5 = 12 in and 7 out.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // With the defaults the heating reference is 7 dry bulb and 6 wet bulb air, and 45
                // - 5 = 40 in, 45 out water.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Disegni del prodotto
                ke.GeneralData.Dimensions.DrawingName = $"MonoLongVBlock{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                ke.GeneralData.SecurityArea.DrawingName = $"PRM_security.jpg";

                // Runs only on reload, so pump currents are added to FLA and LRA once per
                // commercial code, not on every call.
                loadPlumbingData();
                { // Rimuove l'extra per l'esecuzione standard
                    // Plumbing "00" drops the extras that are neither variable-flow nor "_A". If
                    // the main energy data is one of those, the first remaining extra takes its
                    // place.
                    if (unitConfig.IsValue("plumbing", "00"))
                    {
                        ke.EnergyData.Extras.RemoveAll(m => !m.PlantVariableFlow && m.MODENE != "_A");
                        if (!ke.EnergyData.PlantVariableFlow && ke.EnergyData.MODENE != "_A") ke.EnergyData.MoveFromExtra(0);
                    }
                    else
                    {
                        // Any other plumbing drops the variable-flow extras and, if the main entry
                        // is variable-flow, replaces it with the first remaining extra.
                        ke.EnergyData.Extras.RemoveAll(m => m.PlantVariableFlow);
                        if (ke.EnergyData.PlantVariableFlow) ke.EnergyData.MoveFromExtra(0);
                    }
                }
            }

            // Calcoli da eseguire
            if (CalculateToo)
            {
                { // Verifica il recupero totale, solamente se la scelta permette il recupero
                    // Only heat_recovery "D" is checked. A recovery inlet below 35 adds an error
                    // to unitDS and stops before any calculation. Otherwise a note to check the
                    // inlet temperature is attached.
                    if (unitConfig.IsValue("heat_recovery", "D"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }
                // Fills ke.Results from the data and reference conditions set above.
                calcWorkingModes();
            }

            // Hands the working set back to the caller. The result is false whenever ke holds an
            // error message, including ones added by calcWorkingModes.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }
        /// <summary>
        /// The mode argument is not used, so cooling and heating get the same (model,
        /// version+fan_group) pair. When the engine is not linked, setting the commercial code here
        /// changes unitConfig for every later call.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }
            {
                string skey1 = unitConfig.GetKey("model");
                string skey2 = BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") });
                return Tuple.Create(skey1, skey2);
            }
        }

        #endregion

        #region "Configurator control"
        /// <summary>
        /// Only the first control is handled, as the cooling water-out setting, so ctrls must hold
        /// at least one item.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            UpdateCoolTWout(ctrls[0]); 
        }
        /// <summary>
        /// With a linked engine the code is not pushed, so a code that differs from the engine's
        /// falls back to the base envelopes. parameters is ignored here.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);
            return base.GetEnvelopes(commercialCode, mode);
        }
        #endregion

        #region "Bonus null functions"
        /// <summary>
        /// Finds configurations of this model that match the searched keys, the asked capacities
        /// and the reference water outlets. It returns (unit code, unit name plus joined option
        /// keys) pairs, and an empty list when nothing qualifies.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Calculator.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> results = new List<Tuple<string, string>>();
            DataTable dt;
            List<string> versions = new List<string>();
            Tuple<int, int> coolMinMaxRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatMinMaxRange = new Tuple<int, int>(0, 0);

            // Only the heat pump search is served. "version-highefficiency" takes precedence, so
            // at most one version is searched.
            if (!searchedKeys.Contains("air_heatpump")) return results;
            if (searchedKeys.Contains("version-highefficiency"))
            {
                versions.Add("A");
            }
            else if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versions.Add("E");
            }
            else return results;
            for (int i = 0; i < versions.Count; i++)
            {
                versions[i] = BuildDbVersion(new string[] { versions[i] });
            }
            // A range left at (0, 0) means that mode's capacity was not asked.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                coolMinMaxRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                    );
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatMinMaxRange = new Tuple<int, int>(
                    referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)
                    );
            }
            dt = FindUnitRange(unitCode, versions.ToArray(), coolMinMaxRange, heatMinMaxRange);
            if (dt == null || dt.Rows.Count == 0) return results;
            {
                // A template made from the current choices is overwritten in place for each
                // candidate. Index 0 is written as the size.
                List<string> unitKeys = unitConfig.GetChosenOptions();
                bool bfound = false;
                foreach (DataRow dr in dt.Rows)
                {
                    unitKeys[0] = dr["Size"].ToString();
                    unitKeys[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();

                    foreach (string fan_group in unitConfig.GetKeyOptionList("fan_group"))
                    {
                        // Reset for each fan group, so each database row and fan group adds at
                        // most one result: the first application whose configuration is valid and
                        // whose envelopes fit.
                        bfound = false;
                        unitKeys[unitConfig.GetKeyIndex("fan_group")] = fan_group;

                        foreach (string application in unitConfig.GetKeyOptionList("application"))
                        {
                            if (bfound) break;
                            else unitKeys[unitConfig.GetKeyIndex("application")] = application;

                            if (unitConfig.CheckConfiguration(unitKeys))
                            {
                                var allEnvCool = loadEnvelopes(unitKeys[unitConfig.GetKeyIndex("size")], BuildDbVersion(new string[] { unitKeys[unitConfig.GetKeyIndex("application")], unitKeys[unitConfig.GetKeyIndex("version")], unitKeys[unitConfig.GetKeyIndex("fan_group")] }), eCalcWhere.Cooling);
                                var allEnvHeat = loadEnvelopes(unitKeys[unitConfig.GetKeyIndex("size")], BuildDbVersion(new string[] { unitKeys[unitConfig.GetKeyIndex("application")], unitKeys[unitConfig.GetKeyIndex("version")], unitKeys[unitConfig.GetKeyIndex("fan_group")] }), eCalcWhere.Heating);
                                // The cooling outlet is tested on the envelope X axis and the
                                // heating outlet on the Y axis.
                                if (allEnvCool.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature)
                                    && allEnvHeat.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                                {
                                    results.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", unitKeys.ToArray())));
                                    bfound = true;
                                }
                            }
                        }
                    }
                }
            }
            return results;
        }
        /// <summary>
        /// Always reports fan speed control.
        /// </summary>
        public override bool hasFanSpeedControl() { return true; }
        #endregion

        #region "Document builder"
        /// <summary>
        /// Returns null before any data is loaded. The fan-related flag is false only for fan_group
        /// "J". DCPXon comes from the last calculation. The pump count adds standby pumps to
        /// running ones, and plumbing "00" sends no plumbing label.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;
            return GetTechnicalDocument(language, unitConfig, "model", (!unitConfig.IsValue("fan_group", "J")), DCPXon, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature,
                ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature,
                ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                (unitConfig.IsValue("plumbing", "00") ? null : "plumbing"), (ke.Results.Cooling.Pumps.Count + standby_pumps),
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }
        /// <summary>
        /// The recovery warning appears only in warning-only mode, for heat_recovery "D" when
        /// recovery was not calculated. The seven security notes go into ke's security area, not
        /// the returned list. Clearing them first keeps repeated calls from stacking copies, and
        /// the last call's language wins.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var results = new List<baseElement>();
            if (ke == null) return results;

            {
                if (warningOnly && unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo) results.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
            }
            {
                ke.GeneralData.SecurityArea.Notes.Clear();
                ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note1", language)));
                ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note2", language)));
                ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note3", language)));
                ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note4", language)));
                ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note5", language)));
                ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note6", language)));
                ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note7", language)));
            }
            return results;
        }
        #endregion

        #region "Private utils"
        /// <summary>
        /// Outside Checking, the limits are the fixed cooling range -10 to 20 with default 7. In
        /// Checking they span the cooling envelopes' X extents and the default is capped at the
        /// upper one. For example, envelopes spanning -5 to 18 reset a value of 20 to 7, while a
        /// top of 5 resets it to 5.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double defValue = COOLING_WATER_OUT;
            double currValue = Math.Round(tbox.value, 5);
            {
                if (selType == eSelectionType.Checking)
                {
                    var allEnv = loadEnvelopes(eCalcWhere.Cooling);
                    min = allEnv.Min(envelope => envelope.MinX());
                    max = allEnv.Max(envelope => envelope.MaxX());
                    if (defValue > max) defValue = max;
                }
                if (currValue < min | currValue > max) tbox.value = defValue;
                tbox.minimum_value = min;
                tbox.maximum_value = max;
            }
        }
        /// <summary>
        /// Builds the cooling, heating and recovery inputs from ke and the reference ranges, then
        /// runs AirToWater on ke. Unless only nominal values are wanted, it also runs part-load
        /// energy analysis, part-load points and IPLV, all with the same polynomial keys.
        /// </summary>
        private void calcWorkingModes()
        {
            {
                var cool_mode = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
                var heat_mode = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
                var reco_mode = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

                #region "setups"
                cool_mode.Capacity = ke.GeneralData.Cooling.Capacity;
                cool_mode.Power = ke.GeneralData.Cooling.Power;
                cool_mode.Current = ke.GeneralData.Cooling.Current;
                cool_mode.Air_temperature = COOLING_AIR;
                cool_mode.WaterOut_temperature = COOLING_WATER_OUT;
                cool_mode.DT = COOLING_WATER_DT;
                cool_mode.DT_min = COOLING_WATER_DT_MIN;
                cool_mode.DT_max = COOLING_WATER_DT_MAX;
                cool_mode.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
                cool_mode.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
                cool_mode.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
                cool_mode.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
                cool_mode.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
                cool_mode.envelopes = loadEnvelopes(eCalcWhere.Cooling);

                heat_mode.Capacity = ke.GeneralData.Heating.Capacity;
                heat_mode.Power = ke.GeneralData.Heating.Power;
                heat_mode.Current = ke.GeneralData.Heating.Current;
                heat_mode.Air_temperature = HEATING_AIR;
                heat_mode.WaterOut_temperature = HEATING_WATER_OUT;
                heat_mode.DT = HEATING_WATER_DT;
                heat_mode.DT_min = HEATING_WATER_DT_MIN;
                heat_mode.DT_max = HEATING_WATER_DT_MAX;
                // Heating uses the water exchanger's second coefficient; cooling uses the first.
                heat_mode.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
                heat_mode.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
                heat_mode.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
                heat_mode.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
                heat_mode.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
                heat_mode.envelopes = loadEnvelopes(eCalcWhere.Heating);
                heat_mode.checkMinimumFlowEnvelope = true;
                // Plumbing "09" has no pump list; instead a generic diagram for this size adds its
                // power and current to both modes. The power is truncated to int, so 850.7 adds
                // 850.
                if (unitConfig.IsValue("plumbing", "09"))
                {
                    double[] pumpl = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "20", "0");
                    cool_mode.Power += (int)pumpl[0];
                    cool_mode.Current += pumpl[1];
                    heat_mode.Power += (int)pumpl[0];
                    heat_mode.Current += pumpl[1];
                }
                // Recovery inputs are filled only when recovery is requested. The flag is then
                // reset to whether the cooling air is at least 20, so 35 keeps it and 15 clears it
                // before AirToWater runs.
                if (ke.Results.Recovery.ToDo)
                {
                    reco_mode.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    reco_mode.Capacity = ke.GeneralData.Recovery.Capacity;
                    reco_mode.Power = ke.GeneralData.Recovery.Power;
                    reco_mode.WaterOut_temperature = RECOVERY_WATER_OUT;
                    reco_mode.DT = RECOVERY_WATER_DT;
                    reco_mode.DT_min = RECOVERY_WATER_DT_MIN;
                    reco_mode.DT_max = RECOVERY_WATER_DT_MAX;
                    reco_mode.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                    reco_mode.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                    reco_mode.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                    ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
                }
                #endregion

                #region "Calcoli"
                // Passes null in the second mode slot. Run writes results into ke, and the DCP
                // state is kept for TechnicalDocument.
                Aldenex.ChillerSelector.AirToWater ac = new Aldenex.ChillerSelector.AirToWater(cool_mode, null, heat_mode, reco_mode, nominalVolt, unitVolt, ke.CalculationRule);
                ac.SkipStatusOnErrors = SkipStatusOnErrors;
                ac.Run(ke);
                DCPXon = ac.IsDCPactive;
                ke.Messages.AddRange(ac.Messages);
                // In nominal-only mode the results end here, with no part-load data or IPLV.
                if (this.CalculationMode == SelectionCalculationMode.OnlyNominal) return;
                var cool_rules = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
                var heat_rules = PolynomialSearchKeys(partLoad.OperatingMode.Heating, this.unitConfig.CommercialCode);
                // Energy analysis runs per mode only if that mode's nominal calculation succeeded
                // and part-load data exist for these keys.
                if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), cool_rules.Item1, cool_rules.Item2, partLoad.OperatingMode.Cooling))
                {
                    ac.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, cool_rules.Item1, cool_rules.Item2, COOLING_WATER_DT);
                }
                if (ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), heat_rules.Item1, heat_rules.Item2, partLoad.OperatingMode.Heating))
                {
                    ac.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, heat_rules.Item1, heat_rules.Item2, HEATING_WATER_DT);
                }
                if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
                {
                    // A first point without a water DT takes the nominal water flow.
                    if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0.0) ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"),
                        cool_rules.Item1, cool_rules.Item2, ke.Results.Cooling.PartLoadData,
                        ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1, ke.Results.Cooling.Pumps.DeepCopy(),
                        partLoad.OperatingMode.Cooling, ke.CalculationRule);
                    // A first point at 100 % load is overwritten with the nominal results, so the
                    // table matches the full-load figures.
                    if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                    {
                        ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                        ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                        ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                    }
                }
                if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
                {
                    if (ke.Results.Heating.PartLoadData[0].WaterDT == 0.0) ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"),
                        heat_rules.Item1, heat_rules.Item2, ke.Results.Heating.PartLoadData,
                        ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power, HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient2, 1, ke.Results.Heating.Pumps.DeepCopy(),
                        partLoad.OperatingMode.Heating, ke.CalculationRule);
                    if (ke.Results.Heating.PartLoadData[0].Load == 100)
                    {
                        ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                        ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                        ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                    }
                }
                // IPLV is computed even if cooling failed, from nominal cooling data under the
                // AHRI rule for 50 Hz.
                ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"),
                    cool_rules.Item1, cool_rules.Item2, ke.GeneralData.Cooling.Capacity,
                    ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
                #endregion
            }
        }
        /// <summary>
        /// Always uses the cooling search keys. It reads the air temperature from ke.Results as it
        /// stands before AirToWater runs; types it does not list get NaN.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            var cool_rules = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            double tempCalc;
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                    tempCalc = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.HeatingAbsorbed:
                case ePolyType.HeatingCapacity:
                    tempCalc = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                default: tempCalc = double.NaN; break;
            }
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"),
                cool_rules.Item1, cool_rules.Item2, unitType, 0, tempCalc);
        }
        /// <summary>
        /// Plumbing "00" and "09" load no pumps and leave standby at 0. Other codes load one pump
        /// list, and heating gets its own deep copy so the two modes can be changed apart.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", new string[] { "00", "09" })) return;
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, null, null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            int pumps_stby;
            // Every character after the first is parsed: a key ending in "2" gives 1 standby pump,
            // one ending in "3" gives 0, and a non-numeric tail leaves 0.
            if (ke.Results.Cooling.Pumps.Count > 0 && int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out pumps_stby))
            {
                standby_pumps = (pumps_stby % 2 == 0 ? 1 : 0);
            }
            foreach (pumpData pump in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added only to FLA and LRA values that are already
                // positive.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }
            // A missing pump match adds a message that cannot be cleared, which later makes
            // GetUnitData's same-code path return false.
            if (!ke.Results.hasPumps()) { ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false }); }
        }
        /// <summary>
        /// The envelope version combines application, version and fan_group from the current
        /// configuration.
        /// </summary>
        private List<Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), BuildDbVersion(new string[] { unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }), operationMode);
        }
        /// <summary>
        /// Lets GetAvailableUnits test candidate sizes and versions without changing unitConfig.
        /// </summary>
        private List<Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            return LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
        }
        #endregion
    }
}
