/*
 * Selects and rates one range of air-cooled free-cooling chillers. The configuration engine parses
 * a commercial code into keys. GetUnitData then loads the model's database values, pumps and
 * reference conditions into the cached data set ke, and calcWorkingModes runs the cooling,
 * free-cooling and optional recovery calculation, followed by energy analysis, part load and IPLV
 * unless quick mode is on. Init must run first, because Setup fixes the temperature limits that
 * the reference conditions, option boxes and envelopes all read. oldComCode holds the last loaded
 * code, so repeat calls skip the database load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static PageDocument.Document;
using Aldenex.ChillerSelector;
using ChillerSelector = Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Members such as ke, unitConfig, isEngineLinked, DCPXon and the temperature limits are not
    /// declared here and come from _Base. Init must be called before any other member.
    /// </summary>
    class NRG_2307_FC : _Base
    {
        #region Ingegnerizzato

        /// <summary>
        /// Supply voltage of the unit and nominal voltage of its data. GetUnitData sets both to 400
        /// on each fresh load, before they reach the pump lookup and the AirToWater calculation.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking or Selection. In Checking mode the option boxes take their limits from the
        /// unit's envelopes instead of the fixed Setup constants.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// Extra pumps added to the pump total in the technical document. loadPlumbingData resets
        /// it to zero and sets it to the full pump count for plumbing codes starting with D, B, J
        /// or K.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Commercial code last loaded into ke. GetUnitData compares against it to skip reloading,
        /// and clears it after a parse or load failure so that the next call retries in full.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Builds a private ConfigEngine for the code, and stores the unit code with any ".UE" text
        /// removed. BindToMatches is on only in Checking mode. Because isEngineLinked is false,
        /// later calls push their own commercial code into this engine.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".UE", string.Empty);
            this.selType = sel_type;

            this.unitConfig = new ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;

            this.isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Wraps an engine owned by the caller. The selection type is read back from its
        /// BindToMatches flag, and isEngineLinked is set, so later methods never overwrite the
        /// engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", string.Empty);
            this.selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;

            this.unitConfig = engine;
            this.isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Sets the default and limit values for cooling, free cooling and recovery, resets the
        /// part-load helper and marks the unit as an air-condensed free-cooling type.
        /// </summary>
        private void Setup()
        {
            this.part_load = new ChillerSelector.partLoad();

            this.COOLING_AIR_MIN = -10;
            this.COOLING_AIR_MAX = 48;
            this.COOLING_AIR = 35;

            this.COOLING_WATER_OUT_MIN = -10;
            this.COOLING_WATER_OUT_MAX = 20;
            this.COOLING_WATER_OUT = 7;

            this.COOLING_WATER_DT_MIN = 3;
            this.COOLING_WATER_DT_MAX = 10;
            this.COOLING_WATER_DT = 5;

            // Free-cooling inlet water limits are the outlet limits plus the matching ΔT limits:
            // -10 + 3 = -7 and 20 + 10 = 30. The air maximum stays 2 below the inlet maximum,
            // giving 28.
            this.FREECOOLING_WATER_IN_MIN = this.COOLING_WATER_OUT_MIN + this.COOLING_WATER_DT_MIN;
            this.FREECOOLING_WATER_IN_MAX = this.COOLING_WATER_OUT_MAX + this.COOLING_WATER_DT_MAX;
            this.FREECOOLING_AIR_MIN = -20;
            this.FREECOOLING_AIR_MAX = this.FREECOOLING_WATER_IN_MAX - 2;
            this.FREECOOLING_AIR = 2;

            this.RECOVERY_WATER_OUT_MIN = 35;
            this.RECOVERY_WATER_OUT_MAX = 65;
            this.RECOVERY_WATER_OUT = 45;

            this.RECOVERY_WATER_DT_MIN = 3;
            this.RECOVERY_WATER_DT_MAX = 15;
            this.RECOVERY_WATER_DT = 7;

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.FreeCooling;
        }

        /// <summary>
        /// Returns false on a parse error, a failed database load, messages held from the cached
        /// load, or a rejected recovery inlet. Otherwise it returns true unless ke holds error
        /// messages, and unitDS is replaced by ke.
        /// </summary>
        public override bool GetUnitData(ref ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last call: the database load is skipped and the cached ke is reused
            // through ClearAndCopyDataButKeepingPumps. Any messages left in that cached state are
            // returned as a failure.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0) { unitDS.Messages = ke.Messages; return false; }
                }
            }
            else
            {
                // New code: ke takes the caller's data set and is rebuilt from the database.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                #region Imposta i dati del modello
                ke.UnitSize = unitConfig.GetKey("size");
                // A code that cannot be parsed leaves nothing cached, so oldComCode is reset
                // before returning.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // Each database key is built from the parsed model and version, adding fan group
                // or plumbing where that table needs them. The recovery key is empty when
                // heat_recovery is "°". A failed load resets the cache.
                if (!ke.LoadValues(BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                                   BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }),
                                   BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),
                                   unitConfig.IsValue("heat_recovery", "°") ? string.Empty : BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version") }),
                                   unitConfig.GetKey("heat_recovery"),
                                   BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                                   BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                                   BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                                   BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),
                                   BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") })))
                { oldComCode = string.Empty; return false; }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet water is outlet plus ΔT: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
                // Aggiorna il nome del disegno
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4) { ke.GeneralData.Dimensions.DrawingName = $@"VBlock_2B{((unitConfig.IsValue("plumbing", "00")) ? "00" : "XX")}{ (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; }
                else { ke.GeneralData.Dimensions.DrawingName = $@"VBlock_QE{(ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e")}{ (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; }
                // Pumps, standby count and pump currents are added only here, on a fresh load of a
                // code.
                loadPlumbingData();

                // For coil options I, R, S and V the gas and oil charges are set to null, so no
                // figure is carried for them.
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                #endregion
            }

            if (CalculateToo)
            {
                // In caso di recupero "D" bisogna controllare se l'inserimento dell'utente è accettabile
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // With recovery D on application Y or Z, a recovery inlet below 35 stops the
                    // calculation with a message on unitDS. An inlet of 35 or above only adds a
                    // note to the recovery results.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else { ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp")); }
                    }
                }

                // Runs the full calculation on ke and may fill ke.Messages, which decides the
                // return value below.
                calcWorkingModes();
            }

            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Keys for the polynomial lookup: the model letter, and the version joined with the fan
        /// group. Both keys are empty when no unit is set up or the code does not parse. With a
        /// linked engine the commercialCode argument is ignored and the engine's current code is
        /// used.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return Tuple.Create(string.Empty, string.Empty); }
            }

            string model = unitConfig.GetKey("model");
            string version = BuildDbVersion(new[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") });
            return Tuple.Create(model, version);
        }

        /// <summary>
        /// ctrls[0] must be the cooling air temperature box and ctrls[1] the cooling outlet water
        /// box. A list with fewer than two items throws.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// Uses this class's envelopes only when the engine now holds the requested code. When a
        /// linked engine holds a different code, the base implementation answers instead.
        /// </summary>
        public override List<ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }
            if (unitConfig.CommercialCode == commercialCode) { return loadEnvelopes(mode); }
            else { return base.GetEnvelopes(commercialCode, mode); }
        }

        /// <summary>
        /// Returns one pair (unit code, unit name followed by every option joined) for each valid
        /// configuration found. The list is empty when 'air_freecooling' is not searched, no
        /// version key is searched, or no unit fits the capacity ranges.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> availableUnits = new List<Tuple<string, string>>();
            DataTable reducedList;

            List<string> modelList = new List<string>();
            List<string> versionsList = new List<string>();
            List<string> fanList = new List<string>();

            Tuple<int, int> capacity_rng = new Tuple<int, int>(0, 0);
            Tuple<int, int> capacity_FC_rng = new Tuple<int, int>(0, 0);

            //Location A verifica che tra le chiavi di ricerca sia presente 'air_freecooling'
            if (!searchedKeys.Contains("air_freecooling")) { return availableUnits; }

            // Both models, F and P, are always searched.
            modelList.Add("F");
            modelList.Add("P");

            #region aggiunge le versioni
            // Version letters come from the search keys: A and U for high efficiency, E and N for
            // low-noise high efficiency. When both keys are present, all four letters are
            // searched.
            if (searchedKeys.Contains("version-highefficiency"))
            {
                versionsList.Add("A");
                versionsList.Add("U");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versionsList.Add("E");
                versionsList.Add("N");
            }

            if (versionsList.Count == 0) { return availableUnits; }
            #endregion aggiunge le versioni ready to use
            for (int m = 0; m < modelList.Count; m++)
            {
                for (int v = 0; v < fanList.Count; v++)
                {
                    versionsList.Add(BuildDbVersion(new[] { modelList[m], fanList[v] }));
                }
            }

            #region Definisce le tolleranze sulla potenza
            // A range is set only when a capacity is asked, as the asked value reduced and raised
            // by its percentage tolerance. Otherwise the (0, 0) range is passed on unchanged.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacity_rng = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                                   referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                capacity_FC_rng = new Tuple<int, int>(referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100),
                                                      referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100));
            }
            #endregion Definisce le tolleranze sulla potenza

            // Capacity filtering is done by FindUnitRange, which receives the versions, the
            // cooling range, no third range and the free-cooling range.
            reducedList = FindUnitRange(this.unitCode, versionsList.ToArray(), capacity_rng, null, capacity_FC_rng);

            if (reducedList == null || reducedList.Rows.Count == 0) { return availableUnits; }

            // availableOptions is a single list reused for every candidate. Each accepted entry
            // stores a joined string, so later edits to the list do not change entries already
            // added.
            List<string> availableOptions = unitConfig.GetChosenOptions();
            bool unitTagAlreadyAdded = false;
            foreach (DataRow row in reducedList.Rows)
            {
                // The Version column holds model and version separated by a space: the first token
                // goes to model and the second to version. Slot 0 takes the size.
                string[] versionArray = row["Version"].ToString().Split(' ');
                availableOptions[0] = row["Size"].ToString();
                availableOptions[unitConfig.GetKeyIndex("model")] = versionArray[0];
                availableOptions[unitConfig.GetKeyIndex("version")] = versionArray[1];

                #region Cerca la prima configurazione valida all'interno di 'Locali REFRIGERATI'
                // Fan group M is skipped. The flag is reset for each fan group, so a row gives at
                // most one entry per fan group, from the first application that passes.
                foreach (var fan in unitConfig.GetKeyOptionList("fan_group"))
                {
                    if (fan == "M") { continue; }

                    unitTagAlreadyAdded = false;
                    availableOptions[unitConfig.GetKeyIndex("fan_group")] = fan;
                    foreach (var application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (unitTagAlreadyAdded) { continue; } // se ha validato una unità nell'applicazione precedente, segna l'unità come buona perché ho già trovato la giusta configurazione ed esco dal ciclo

                        availableOptions[unitConfig.GetKeyIndex("application")] = application;
                        // A configuration is accepted when the engine validates it and its cooling
                        // envelope, keyed by size and application-model-version-fan group, covers
                        // the reference outlet water temperature on the X axis.
                        if (unitConfig.CheckConfiguration(availableOptions) &&
                            loadEnvelopes(availableOptions[unitConfig.GetKeyIndex("size")], BuildDbVersion(
                                                                                                            availableOptions[unitConfig.GetKeyIndex("application")],
                                                                                                            availableOptions[unitConfig.GetKeyIndex("model")],
                                                                                                            availableOptions[unitConfig.GetKeyIndex("version")],
                                                                                                            availableOptions[unitConfig.GetKeyIndex("fan_group")]),
                                                                                                         eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        {
                            availableUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", availableOptions.ToArray())));
                            unitTagAlreadyAdded = true;
                        }
                    }
                }
                #endregion Cerca la prima configurazione valida all'interno di 'Locali REFRIGERATI'
            }
            return availableUnits;
        }

        /// <summary>
        /// Fan speed control is reported for fan group J, recovery D, or versions E and N.
        /// </summary>
        public override System.Boolean hasFanSpeedControl() { return (unitConfig.IsValue("fan_group", "J") || (unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"))); }
        #endregion Ingegnerizzato
        #region Non Ingegnerizzato
        /// <summary>
        /// Returns null before any data is loaded. DCPXon is set by calcWorkingModes, so the noise
        /// flags reflect the last calculation.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) { return default; }

            // low_noise needs a fan group other than J plus active DCP, recovery D or version E/N.
            // super_low_noise needs active DCP and none of J, D, E or N. So with DCP active and
            // none of those options, both flags are true.
            bool low_noise = (!unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N")));
            bool super_low_noise = (DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N")));

            // The pump count includes standby pumps. Plumbing "00" passes null in place of the
            // plumbing key.
            return GetTechnicalDocument(language, unitConfig, "model", low_noise, super_low_noise, false,
                                        ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                        ke.Results.FreeCooling.Capacity, ke.Results.FreeCooling.AirExchanger.DryTemperature, ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                                        ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                                        (unitConfig.IsValue("plumbing", "00") ? null : "plumbing"),
                                        ke.Results.Cooling.Pumps.Count + standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                        ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                        mSystem_converter);
        }
        /// <summary>
        /// Only warnings are produced. With warningOnly false the list is empty, and it is also
        /// empty before any data is loaded.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> text = new List<baseElement>();
            if (ke == null) { return text; }

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        text.Add(new FormattedText(GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (!ke.Results.Recovery.ToDo) { text.Add(new FormattedText(GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language))); }
                }
            }

            return text;
        }
        #endregion Non Ingegnerizzato
        #region Personalizzati
        /// <summary>
        /// The cooling air value is rounded to 5 decimals and then checked against the range. In
        /// Checking mode the range is the lowest and highest Y over the cooling envelopes, because
        /// air temperature lies on their Y axis.
        /// </summary>
        private void UpdateCoolTBS(ChillerSelector.Calculator.control_item tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double old = COOLING_AIR;
            double tmp = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<ChillerSelector.Calculator.Envelope> el = loadEnvelopes(eCalcWhere.Cooling);
                min = el.Min(envelope => envelope.MinY());
                max = el.Max(envelope => envelope.MaxY());
            }

            // An out-of-range value takes the default, not the nearest limit. For example, 50 with
            // the fixed range -10..48 becomes 35.
            if (tmp < min | tmp > max) { tbox.value = old; }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }
        /// <summary>
        /// Same check for cooling outlet water, using envelope X values. The default 7 is lowered
        /// to the envelope maximum when that is smaller. For example, with a maximum X of 5, a
        /// value of 9 is reset to 5, not 7.
        /// </summary>
        private void UpdateCoolTWout(ChillerSelector.Calculator.control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double old = COOLING_WATER_OUT;
            double tmp = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<ChillerSelector.Calculator.Envelope> el = loadEnvelopes(eCalcWhere.Cooling);
                min = el.Min(envelope => envelope.MinX());
                max = el.Max(envelope => envelope.MaxX());
                if (old > max) { old = max; }
            }

            if (tmp < min | tmp > max) { tbox.value = old; }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Fills cooling, free-cooling and recovery inputs from ke and runs AirToWater on ke.
        /// Unless quick mode is on, it then adds energy analyses, part-load rows and IPLV, all
        /// keyed by the cooling polynomial search keys.
        /// </summary>
        private void calcWorkingModes()
        {
            ChillerSelector.AirToWater unit;
            ChillerSelector.AirToWater.UnitInfo cool = new ChillerSelector.AirToWater.UnitInfo();
            ChillerSelector.AirToWater.UnitInfo FC = new ChillerSelector.AirToWater.UnitInfo();
            ChillerSelector.AirToWater.UnitInfo rec = new ChillerSelector.AirToWater.UnitInfo();

            // deltaT of 1 is passed to the energy analyses and to both part-load calculations.
            double deltaT = 1;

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
            cool.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cool.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cool.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            FC.Capacity = ke.GeneralData.FreeCooling.Capacity;
            FC.Power = ke.GeneralData.FreeCooling.Power;
            FC.Air_temperature = FREECOOLING_AIR;
            FC.WaterOut_temperature = FREECOOLING_WATER_IN;
            FC.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            FC.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            FC.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);

            if (ke.Results.Recovery.ToDo)
            {
                rec.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
                rec.Capacity = ke.GeneralData.Recovery.Capacity;
                rec.Power = ke.GeneralData.Recovery.Power;
                rec.WaterOut_temperature = RECOVERY_WATER_OUT;
                rec.DT = RECOVERY_WATER_DT;
                rec.DT_min = RECOVERY_WATER_DT_MIN;
                rec.DT_max = RECOVERY_WATER_DT_MAX;
                rec.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                rec.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                rec.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The heating input is null. The run writes results and messages into ke, and
            // IsDCPactive is kept in DCPXon for TechnicalDocument.
            unit = new ChillerSelector.AirToWater(cool, FC, null, rec, nominalVolt, unitVolt, ke.CalculationRule) { IsVBlock = true, SkipStatusOnErrors = SkipStatusOnErrors };
            unit.Run(ke);
            this.DCPXon = unit.IsDCPactive;
            ke.Messages.AddRange(unit.Messages);

            // Quick mode stops after the main run, skipping energy analysis, part load and IPLV.
            if (this.CalculationMode == Calculator.SelectionCalculationMode.QuickMode) { return; }

            Tuple<string, string> searchkeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Cooling energy analysis needs a good cooling status and part-load data available for
            // this size and these keys. Free-cooling analysis needs only a good free-cooling
            // status.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), searchkeys.Item1, searchkeys.Item2, partLoad.OperatingMode.Cooling))
            {
                unit.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, searchkeys.Item1, searchkeys.Item2, COOLING_WATER_DT, deltaT, ke.Results.Cooling.WaterExchanger.InletTemperature);
            }
            if (ke.Results.FreeCooling.Status)
            {
                unit.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, searchkeys.Item1, searchkeys.Item2, COOLING_WATER_DT, deltaT, FC, cool, nominalVolt, unitVolt);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with zero ΔT takes the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) { ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow; }
                this.part_load.Calculate(unitCode, unitConfig.GetKey("size"), searchkeys.Item1, searchkeys.Item2,
                                         ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, deltaT,
                                         ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // A first row at 100% load is then overwritten with the full-load results, so it
                // matches the main calculation. Its EER comes from COP() of the cooling results.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // In full mode IPLV is computed even when cooling status failed, using the AHRI 50 Hz
            // rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), searchkeys.Item1, searchkeys.Item2,
                                                         ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                                         ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Coefficients always use the cooling search keys. The varying term is the cooling dry air
        /// temperature for cooling and recovery types, 0 for air-mode free cooling, and NaN for any
        /// other type.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            Tuple<string, string> models = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            double varying_coeff;
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    varying_coeff = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.FreeCoolingCapacity_AirMode:
                    varying_coeff = 0;
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    varying_coeff = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    varying_coeff = double.NaN;
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), models.Item1, models.Item2, unitType, 0, varying_coeff, 0);
        }
        private void loadPlumbingData()
        {
            // Plumbing "00" has no pumps, so FLA and LRA are left as they are and standby_pumps is zero.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00")) { return; }
            // Free cooling gets a deep copy of the pump list, so each mode's pumps can change
            // separately.
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // Plumbing codes starting with D, B, J or K count every loaded pump again as standby.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B") ||
                unitConfig.GetKey("plumbing").StartsWith("J") || unitConfig.GetKey("plumbing").StartsWith("K"))
            { standby_pumps = ke.Results.Cooling.Pumps.Count; }

            // Each pump's maximum current is added to FLA and LRA only when that value is already
            // positive. A value of zero stays zero.
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0) { ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.LRA > 0) { ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent; }
            }

            // A missing pump match adds a message marked not clearable.
            if (!ke.Results.hasPumps()) { ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false }); }
        }

        /// <summary>
        /// Envelopes for the current configuration, keyed by size and application-model-version-fan
        /// group, the same key order GetAvailableUnits builds.
        /// </summary>
        private List<ChillerSelector.Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }
        private List<ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            // Cooling envelopes are always loaded from the database. For any mode other than
            // FreeCooling they are returned as loaded.
            List<ChillerSelector.Calculator.Envelope> tmp = LoadEnvelopes(this.unitCode, unitSize, unitVersion, eCalcWhere.Cooling, eCalcWhere.None);
            // Free cooling uses a shape built here instead of database data. With the Setup limits
            // its points are A(-7,-20), B(-7,-9), C(30,28) and D(30,-20), with water inlet on X
            // and air on Y.
            if (operationMode == eCalcWhere.FreeCooling)
            {
                ChillerSelector.Calculator.Envelope freeCoolingEnvelope = new ChillerSelector.Calculator.Envelope();
                freeCoolingEnvelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN); // Point A: Min water in / Min Air
                freeCoolingEnvelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2)); // Point B: Min water in / Min water in - 2 (considerato che acqua calda buttata nella batteria no ghiacci all'interno dello stesso in caso di temperature ambiente negative)
                freeCoolingEnvelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX); // Point C: Max water in / Max Air
                freeCoolingEnvelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN); // Point D: Max water in / Min Air
                freeCoolingEnvelope.LocalizationTag = "std";
                freeCoolingEnvelope.Type = ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                if (unitConfig != null)
                {
                    // Applications Y and Z split the shape at the standard cooling envelope's
                    // maximum X plus 10, with side 0. Other applications split it at that
                    // envelope's minimum X plus 3, with side 1.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        freeCoolingEnvelope.SplitFromXvalue(tmp.Find(e => e.Type == ChillerSelector.Calculator.Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0);
                    }
                    else { freeCoolingEnvelope.SplitFromXvalue(tmp.Find(e => e.Type == ChillerSelector.Calculator.Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1); }
                }

                // Sostituisce i viluppi della batteria
                tmp.Clear();
                // The returned list then holds only the free-cooling envelope, tagged FreeCooling.
                tmp.Add(freeCoolingEnvelope, eCalcWhere.FreeCooling);
            }

            return tmp;
        }
        #endregion Personalizzati
    }
}
