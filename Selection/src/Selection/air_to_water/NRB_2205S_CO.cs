/*
 * Models one air-cooled, cooling-only chiller family for the selection program. The two Init
 * overloads bind a configuration engine and fix the default and limit temperatures. GetUnitData
 * loads catalog values for a commercial code into the shared data set ke, caching it under
 * oldComCode. It then runs calcWorkingModes, which hands nominal values, polynomial coefficients
 * and envelopes to an AirToWater performer and then computes part-load figures and IPLV. The
 * control-update, unit-search, notes and technical-document overrides read the same engine and ke.
 * The notes and document overrides return empty or null until a load has filled ke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using PageDocument;

namespace Selection.air_to_water
{
    /// <summary>
    /// Keeps the last loaded data set in the inherited ke and reuses it while the commercial code
    /// stays the same, so repeated calculations skip the database reads.
    /// </summary>
    class NRB_2205S_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data ke currently holds; empty means nothing valid is cached and
        /// the next GetUnitData call reloads.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Both are 400 unless power_supply is "1", which sets unitVolt to 220 and leaves
        /// nominalVolt at 400; both go to the performer, and unitVolt also goes to the pump lookup.
        /// </summary>
        int unitVolt, nominalVolt;
        /// <summary>
        /// Checking mode makes the control updates take their limits from the loaded envelopes
        /// instead of the fixed constants.
        /// </summary>
        zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Set by loadPlumbingData and added to the running pump count in the technical document.
        /// </summary>
        int standby_pumps;

        #region Initialization/setup
        // Versione usata dalla finestra principale
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped only for the database lookups that use unitCode; the
            // engine below still receives the full code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // BindToMatches follows the selection type here, and the engine-based Init derives
            // selType back from the same flag.
            unitConfig.BindToMatches = (sel_type == zentaVio.Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // When not linked, this class owns the engine and writes every incoming commercial
            // code into it; the linked overload leaves the code to the caller.
            isEngineLinked = false;

            Setup();
        }

        // Versione usata dagli MLA
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // BindToMatches true maps to Checking; otherwise selType is the zero value of the
            // enum.
            selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : 0;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Both Init overloads end here, so the part-load helper is recreated and the limit
        /// constants are identical whichever entry point was used.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            // Cooling defaults are air 35 within -10..50, leaving water 7 within -8..18 and water
            // DT 5 within 3..10; GetUnitData derives the reference entering water as 7 + 5 = 12.
            COOLING_AIR_MIN = -10; COOLING_AIR_MAX = 50; COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -8; COOLING_WATER_OUT_MAX = 18; COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3; COOLING_WATER_DT_MAX = 10; COOLING_WATER_DT = 5;

            // Recovery leaving water defaults to 45 within 35..65; UpdateRecTwRange lowers the
            // maximum to 55 for heat_recovery "T".
            RECOVERY_WATER_OUT_MIN = 35; RECOVERY_WATER_OUT_MAX = 65; RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3; RECOVERY_WATER_DT_MAX = 15; RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }
        #endregion

        #region Unit configuration and data calculation
        /// <summary>
        /// Returns false when the code fails to parse, when the values fail to load, when cached
        /// data already carries messages or when the recovery inlet check fails. Otherwise it
        /// returns ke to the caller and reports whether ke has error messages. With CalculateToo
        /// false, data is loaded or refreshed but no calculation runs.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // An unchanged commercial code takes the cached path, with no database reads.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Aggiorno con gli eventuali messaggi
                    if (ke.Messages.Count > 0)
                    {
                        // Messages already held in ke are passed to the caller and stop the call
                        // before any recalculation.
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // A new commercial code rebinds the cached data set to the caller's object and
                // reloads everything; the code is cleared here and stored once loading succeeds so
                // the next call with the same code takes the cached path.
                ke = unitDS;
                oldComCode = string.Empty;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                // The size is read before the parse check. On a parse error the method returns
                // with oldComCode still empty, so the next call tries the full load again.
                ke.UnitSize = unitConfig.GetKey("size");
                
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                // Elimino gli eventuali messaggi di errore
                ke.ClearData();

                // Tutti i rimasugli delle opzioni da configurazione ecc...
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // The power supply option only changes the unit voltage; the nominal reference
                // voltage stays 400 in both cases.
                unitVolt = 400;
                nominalVolt = 400;
                if (unitConfig.IsValue("power_supply", "1"))
                {
                    unitVolt = 220;
                    nominalVolt = 400;
                }

                // Ten lookup keys are built from the version, alone or combined with fan group,
                // plumbing or heat recovery; the heat-recovery key is empty when heat_recovery is
                // "°". A failed load returns false and leaves the cache empty.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                    unitConfig.IsValue("heat_recovery", "°") ? "" : zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                    unitConfig.GetKey("heat_recovery"),
                                    unitConfig.GetKey("version"),
                                    unitConfig.GetKey("version"),
                                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                    unitConfig.GetKey("version"),
                                    ""))
                    return false;

                // Reference conditions come from the defaults: air 35, water in 7 + 5 = 12, water
                // out 7.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // ESEER is read from index 0 of the generic diagram for this size and version.
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                // The inline-fan drawing is chosen for size 0352 with version U or N, or for any
                // size from 0502 up; any other case uses the recessed-fan drawing. "_SP" is
                // appended when the technical space is not empty. Example: size 0352, version A
                // gives the recessed drawing.
                if (unitConfig.IsSizeEqualTo("0352") && ((unitConfig.IsValue("version", "U") || unitConfig.IsValue("version", "N"))) || unitConfig.IsSizeEqualToOrGreaterThan("0502"))
                    ke.GeneralData.Dimensions.DrawingName = $"Square_InlineFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                else
                    ke.GeneralData.Dimensions.DrawingName = $"Square_RecessedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // Pumps are loaded after the catalog values because their currents are added to
                // the FLA and LRA that LoadValues filled. The code is cached only after every step
                // has succeeded.
                loadPlumbingData();
                oldComCode = unitDS.CommercialCode;
            }

            // Configurazione e calcolo delle diverse modalità di funzionamento del gruppo
            if (CalculateToo)
            {
                // For heat_recovery "D" with application Y or Z, a recovery inlet below 35 adds a
                // message to the caller's data set and returns false. At 35 or above, a reminder
                // note is attached to the recovery results instead.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // per il Recupero non devo controllare la temperatura massima, ma la minima a 35°C
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new zentaVio.Generic.CalculationMessage()
                            {
                                where = zentaVio.Generic.eCalcWhere.Recovery,
                                message = zentaVio.Generic.eCalcMessages.TooLowInletTemp_Recovery
                            });
                            return false;
                        }

                        ke.Results.Recovery.Messages.Add(new Tuple<zentaVio.Generic.ResourceManagers, string>(zentaVio.Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // Runs the performer and part-load steps, writing all results into ke.
                calcWorkingModes();
            }

            // The caller receives ke whether or not calculation ran; success means that no error
            // messages were collected.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns (model, version), or (model, version combined with fan group) for cooling. The
        /// pair is empty when the object is not initialised or the code fails to parse. When not
        /// linked, it also overwrites the engine's commercial code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            var _key1 = unitConfig.GetKey("model");
            var _key2 = unitConfig.GetKey("version");
            if (mode == partLoad.OperatingMode.Cooling)
                _key2 = zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            return Tuple.Create(_key1, _key2);
        }
        #endregion

        #region Update del tag <options> esterno
        /// <summary>
        /// The controls are taken by position: air temperature, cooling leaving water and recovery
        /// leaving water, so the list needs at least three entries.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateRecTwRange(ctrls[2]);
        }

        /// <summary>
        /// Local envelopes, with the merge done for heat_recovery "D", are used only when the
        /// engine holds the requested code; otherwise the base implementation answers.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Works only when "air_chiller" is requested. Version search keys map to version codes,
        /// and database rows are found within the capacity window. For each row and each fan group,
        /// the first application that gives a valid configuration with a cooling envelope covering
        /// the reference leaving water temperature is listed.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var retList = new List<Tuple<string, string>>();
            DataTable dt;
            List<string> vers = new List<string>();
            // Stays (0, 0) when no capacity was asked, and is passed that way to the range search.
            Tuple<int, int> capacity_range = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_chiller"))
                return retList;

            if (searchedKeys.Contains("version-standard"))
                vers.Add("°");
            if (searchedKeys.Contains("version-highefficiency"))
            { vers.Add("A"); vers.Add("U"); }
            if (searchedKeys.Contains("version-lownoise-standard"))
                vers.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            { vers.Add("E"); vers.Add("N"); }
            for (int i = 0; i < vers.Count; i++)
                vers[i] = zentaVio.Generic.BuildDbVersion(vers[i]);

            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacity_range = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                                     referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            dt = zentaVio.Generic.FindUnitRange(unitCode, vers.ToArray(), capacity_range, null, null);
            if (dt == null || dt.Rows.Count == 0)
                return retList;

            // One options array is reused and overwritten for every candidate, so each listed name
            // reflects the options at the moment it was added.
            var options = unitConfig.GetChosenOptions();
            var foundOne = false;
            foreach (DataRow r in dt.Rows)
            {
                options[0] = r["Size"].ToString();
                options[unitConfig.GetKeyIndex("version")] = r["Version"].ToString();
                foreach (string vfan in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Reset per fan group, so each fan group contributes at most one application
                    // per row.
                    foundOne = false;
                    options[unitConfig.GetKeyIndex("fan_group")] = vfan;
                    foreach (string a in unitConfig.GetKeyOptionList("application"))
                    {
                        if (!foundOne)
                        {
                            options[unitConfig.GetKeyIndex("application")] = a;
                            if (unitConfig.CheckConfiguration(options))
                            {
                                var curEnvelopes = loadEnvelopes(options[unitConfig.GetKeyIndex("size")],
                                                                 zentaVio.Generic.BuildDbVersion(options[unitConfig.GetKeyIndex("application")],
                                                                                                 options[unitConfig.GetKeyIndex("version")],
                                                                                                 options[unitConfig.GetKeyIndex("fan_group")]),
                                                                 zentaVio.Generic.eCalcWhere.Cooling);

                                // The X axis of the cooling envelopes is the leaving water
                                // temperature, the same axis UpdateCoolTWout reads with MinX and
                                // MaxX.
                                if (curEnvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                                {
                                    // Each entry pairs the unit code with the unit name followed
                                    // by all option codes joined without separators.
                                    retList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
                                    foundOne = true;
                                }
                            }
                        }
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Versions L, E and N qualify above size 0352, and at 0352 only N qualifies; fan_group "J"
        /// or heat_recovery "D" qualify at any size. Example: version E at size 0352 gives false
        /// unless J or D is set.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            bool _ret = false;

            if (unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"))
            {
                _ret = unitConfig.IsSizeGreaterThan("0352") ||
                             (unitConfig.IsSizeEqualTo("0352") && unitConfig.IsValue("version", "N"));
            }

            _ret |= (unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D"));

            return _ret;
        }

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Before any load there is nothing to document.
            if (ke == null || unitConfig == null)  return null;

            // DCPX state comes from the last calculation; fan speed control also marks it unless
            // fan_group is "J".
            var withDCP = DCPXon || (hasFanSpeedControl() && !unitConfig.IsValue("fan_group", "J"));

            // The pump count shown is the running pumps plus the standby pump computed by
            // loadPlumbingData.
            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model",
                                                        withDCP, DCPXon, false,
                                                        ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                                                        ke.Results.Cooling.WaterExchanger.InletTemperature,
                                                        ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                                        ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
                                                        ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                                                        unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                                                        ke.Results.Cooling.Pumps.Count + standby_pumps,
                                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                                        ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                                        ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                                        mSystem_converter);
        }

        /// <summary>
        /// Notes are produced only when warningOnly is true; otherwise the list is empty.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var _ret = new List<Document.baseElement>();

            if (ke == null)
                return _ret;

            if (warningOnly)
            {
                // The fan_group "M" alert uses the same size and version rule as the inline-fan
                // drawing choice: size 0502 and up, or 0352 with U or N.
                if (unitConfig.IsValue("fan_group", "M") && unitConfig.IsSizeEqualToOrGreaterThan("0502"))
                    _ret.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));

                if (unitConfig.IsValue("fan_group", "M") && unitConfig.IsSizeEqualTo("0352"))
                {
                    if (unitConfig.IsValue("version", "U") || unitConfig.IsValue("version", "N"))
                        _ret.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));
                }

                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        _ret.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }

                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (!ke.Results.Recovery.ToDo)
                        _ret.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                if (DCPXon)
                    _ret.Add(new Document.FormattedText(string.Format(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));

                // Air below -10, the fixed minimum of the air range, adds an accessory note.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    _ret.Add(new Document.FormattedText(string.Format(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }

            return _ret;
        }
        #endregion

        #region parameter control function
        /// <summary>
        /// Clamps the air temperature control. In Checking mode the range comes from the envelopes'
        /// Y extremes, and heat_recovery "T" raises the minimum to 0. The value is rounded to 5
        /// decimals before the bounds test. Example: 55 against -10..50 is reset to 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double _min = COOLING_AIR_MIN,
                   _max = COOLING_AIR_MAX,
                   _def = COOLING_AIR,
                   value = Math.Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                var envelops = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                _min = envelops.Min(envelope => envelope.MinY());
                _max = envelops.Max(envelope => envelope.MaxY());
            }
            if (unitConfig.IsValue("heat_recovery", "T"))
                _min = 0;

            if (value < _min || value > _max)
                tbox.value = _def;

            tbox.minimum_value = _min;
            tbox.maximum_value = _max;
        }

        /// <summary>
        /// Works like UpdateCoolTBS on the X axis. In Checking mode the default is lowered to the
        /// envelope maximum, so a reset value lands inside the range. Example: maximum 5 makes the
        /// default 5 instead of 7.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double _min = COOLING_WATER_OUT_MIN,
                   _max = COOLING_WATER_OUT_MAX,
                   _def = COOLING_WATER_OUT,
                   value = Math.Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                var envelops = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                _min = envelops.Min(envelope => envelope.MinX());
                _max = envelops.Max(envelope => envelope.MaxX());
                if (_def > _max)
                    _def = _max;
            }

            if (value < _min || value > _max)
                tbox.value = _def;

            tbox.minimum_value = _min;
            tbox.maximum_value = _max;
        }

        /// <summary>
        /// Uses only the fixed limits, with no envelope lookup. Example: with heat_recovery "T", 60
        /// exceeds 55 and is reset to 45.
        /// </summary>
        private void UpdateRecTwRange(control_item tbox)
        {
            double _min = RECOVERY_WATER_OUT_MIN,
                   _max = RECOVERY_WATER_OUT_MAX,
                   _def = RECOVERY_WATER_OUT,
                   value = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "T"))
                _max = 55;

            if (value < _min || value > _max)
                tbox.value = _def;

            tbox.minimum_value = _min;
            tbox.maximum_value = _max;
        }
        #endregion

        #region Calc logic functions
        /// <summary>
        /// Builds the cooling and optional recovery inputs, runs the performer on ke and then adds
        /// part-load results and IPLV unless only the main data set is wanted.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater perfomer;
            AirToWater.UnitInfo cooling = new AirToWater.UnitInfo(), recovery = new AirToWater.UnitInfo();

            #region Calculation of unit-specific parameters
            // Cooling
            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;
            cooling.Air_temperature = COOLING_AIR;
            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT; cooling.DT_min = COOLING_WATER_DT_MIN; cooling.DT_max = COOLING_WATER_DT_MAX;
            cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow; cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            cooling.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);

            // Envelopes come from the merging overload, so heat_recovery "D" units pass one
            // standard envelope that includes the DCP area.
            cooling.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
            #endregion

            // Aggiungo l'assorbimento delle terminali: saranno scalati ai fini della potenza/corrente assorbite dalla centrale
            if (unitConfig.IsValue("plumbing", "09"))
            {
                var res = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "20", "0");
                cooling.Power += (int)res[0];
                cooling.Current += res[1];
            }

            // Recuperi
            if (ke.Results.Recovery.ToDo)
            {
                // "D" loads only a capacity polynomial and keeps recovery only when the air dry
                // temperature is at least 20. The other recovery types load both capacity and
                // power polynomials.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {
                    recovery.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryCapacity);
                    recovery.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryAbsorbed);
                }
                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT; recovery.DT_min = RECOVERY_WATER_DT_MIN; recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow; recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // When no recovery is needed, recovery is passed with only its default-constructed
            // values.
            perfomer = new AirToWater(cooling, null, null, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            perfomer.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run writes its results into ke, and the DCPX flag and messages are read back from
            // the performer afterwards.
            perfomer.Run(ke);

            // DCPx deve essere evidenziato solo in cooling
            DCPXon = perfomer.IsDCPactive;

            // Copia dei messaggi interni
            ke.Messages.AddRange(perfomer.Messages);

            // In OnlyMainDS mode, part-load results and IPLV are skipped.
            if (CalculationMode == SelectionCalculationMode.OnlyMainDS)
                return;

            #region Calcolo dei consumi in partlaod
            // The same cooling search keys drive the part-load check, the energy analysis,
            // Calculate and IPLV.
            var searchKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Cooling
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                perfomer.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, searchKeys.Item1, searchKeys.Item2, COOLING_WATER_DT);
            }
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with a zero water DT takes its flow from the full-load calculation
                // before Calculate runs.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2,
                                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                                    ke.GeneralData.WaterExchanger.Kcoefficient, 1, ke.Results.Cooling.Pumps.DeepCopy(),
                                    partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // Aggiustamenti se richiesto carico al 100%
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            #endregion

            // IPLV is computed even when the cooling status failed or part-load was skipped, using
            // the 50 Hz rule constant.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2,
                                                        ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                                                        ke.GeneralData.WaterExchanger.Kcoefficient,
                                                        ke.Results.Cooling.Pumps.DeepCopy(), zentaVio.Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Chooses a temperature and search keys for each polynomial type. Cooling and partial
        /// recovery use the air dry temperature; total recovery uses the recovery leaving water
        /// temperature. Any other type gets NaN and empty keys.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double airT;
            Tuple<string, string> searchKeys;

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    airT = ke.Results.Cooling.AirExchanger.DryTemperature;
                    searchKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    airT = ke.Results.Cooling.AirExchanger.DryTemperature;
                    searchKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                case zentaVio.Generic.ePolyType.TotalRecoveryCapacity:
                case zentaVio.Generic.ePolyType.TotalRecoveryAbsorbed:
                    airT = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    searchKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    airT = double.NaN;
                    searchKeys = Tuple.Create(string.Empty, string.Empty);
                    break;
            }

            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, 0, airT);
        }

        private void loadPlumbingData()
        {
            // Codes "00" and "09" carry no pump list, so the standby count is reset and the pump
            // list and pump currents are left as they are.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00", "09"))
                return;

            // The lookup uses the unit voltage, so a 220 supply can return different pumps.
            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            // Considero l'assorbimento delle pompe
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                var old_n_pumps = 0;
                // The plumbing code after its first character is parsed as a number; an even
                // number means one standby pump, an odd one none. Example: 4 gives 1 and 3 gives
                // 0. A failed parse leaves the count at 0.
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out old_n_pumps))
                    standby_pumps = (old_n_pumps % 2) == 0 ? 1 : 0;
            }

            // Each pump's maximum current is added only to FLA and LRA values that are already
            // positive, so a zero value stays zero.
            foreach (var pData in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pData.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pData.MaximumInputCurrent;
            }

            // Considero l'errore sull'accoppiamento erroneo pompa-configurazione idraulica
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// The version key is built in the order application, version, fan group, matching the
        /// order GetAvailableUnits uses.
        /// </summary>
        private List<Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"),
                                 zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                 operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, zentaVio.Generic.eCalcWhere operationMode)
        {
            var loaded = zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

            // The standard and DCP envelopes are merged only when both exist; otherwise the list
            // is returned unchanged.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // Per i partializzati devo unire assieme le envelope di cooling e DCP: è possibile perchè sono condivisi gli assi
                var DCPenv = loaded.Find(env => env.Tag == "dcp");
                var Stdenv = loaded.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if (Stdenv != null & DCPenv != null)
                {
                    Stdenv.MergeWith(DCPenv);
                    loaded.Remove(DCPenv);
                }
            }

            return loaded;
        }

        /// <summary>
        /// The type is an index into the generic diagram row for this size and version; GetUnitData
        /// uses 0 for ESEER.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }
        #endregion
    }
}
