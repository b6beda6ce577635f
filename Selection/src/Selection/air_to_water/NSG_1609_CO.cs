/*
 * Handles selection for an air-cooled, cooling-only chiller family. It parses a commercial code
 * through a ConfigEngine, loads the unit's catalogue data into the cached data set ke, and runs
 * the nominal, part-load and IPLV calculations through AirToWater and partLoad. It also filters
 * candidate units for a search, builds technical documents and warning notes, and clamps GUI
 * temperature inputs to the unit's limits. One of the Init overloads must run first, because Setup
 * fills the limits and defaults that everything else reads. GetUnitData must run before
 * TechnicalDocument and GetNotes, because it fills ke, the supply voltages and, through
 * calcWorkingModes, DCPXon. oldComCode caches the last parsed code so that repeated calls with the
 * same code skip the database loading.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water
{
    /// <summary>
    /// Uses unitCode, unitConfig, ke, isEngineLinked, part_load and the temperature limit fields
    /// from _Base. This class only assigns them and reads them back.
    /// </summary>
    internal class NSG_1609_CO : _Base
    {
        /// <summary>
        /// Set from the power_supply option in GetUnitData. loadPlumbingData and the AirToWater
        /// calculation both read it, so the reload path must set it before they run.
        /// </summary>
        int unitVolt;
        /// <summary>
        /// Always 400 in the shown switch. It is passed with unitVolt to AirToWater.
        /// </summary>
        int nominalVolt;
        /// <summary>
        /// Checking mode swaps the fixed air-temperature limits for envelope-derived ones. In
        /// Checking mode with application Z it also narrows the water outlet range.
        /// </summary>
        Generic.eSelectionType selType;
        /// <summary>
        /// An empty value forces the next GetUnitData call down the full reload path. Every failure
        /// on that path resets it to empty so a bad code is not treated as cached.
        /// </summary>
        private string oldComCode = string.Empty;

        override public void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Every occurrence of ".UE" is stripped for the database lookups. The ConfigEngine
            // still receives the full unit_code.
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // Only Checking selections bind the engine to matches. The other Init overload reads
            // this flag back to recover the selection type.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // An unlinked engine is owned here, so later methods push each incoming commercial
            // code into it before reading options.
            isEngineLinked = false;

            Setup();
        }

        override public void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // A bound engine becomes enum value 1 and an unbound one becomes 0.
            selType = (Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            // With a linked engine the caller controls the commercial code, and the methods below
            // never assign it.
            isEngineLinked = true;

            Setup();
        }

        private void Setup()
        {
            // Each Init creates a new partLoad, so part-load state does not carry over between
            // units.
            part_load = new partLoad();

            // Each group holds a minimum, a maximum and a default. The Update methods clamp GUI
            // values to these limits, and calcWorkingModes uses the defaults as the nominal rating
            // conditions.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = 0;
            COOLING_WATER_OUT_MAX = 15;
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        override public bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // A cache hit reuses the data already in ke and skips parsing and database loading.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                // Other methods such as PolynomialSearchKeys, UpdateOptions and GetEnvelopes may
                // have pushed another code into an owned engine. Reassigning the code here keeps
                // the engine's options consistent with unitDS.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Pumps are kept, so a pump choice made on the reused data survives the copy.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    // Any message left on ke aborts the reused path and hands those messages to
                    // the caller.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                ke = unitDS;
                // The cache key is stored before parsing. A parse error then resets it to empty.
                this.oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;
                // The parse result is checked only after GetKey, through the engine's Message
                // triple.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    this.oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();

                // Both the Italian and the export rates come from the engine, not from the
                // database load.
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                
                // For example, power_supply "2" or "4" gives unitVolt 230, "5" or "9" gives 500,
                // and any other value gives 400. nominalVolt stays 400 in every case.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        this.unitVolt = 230;
                        this.nominalVolt = 400;
                        break;
                    case "5":
                    case "9":
                        this.unitVolt = 500;
                        this.nominalVolt = 400;
                        break;
                    default:
                        this.unitVolt = 400;
                        this.nominalVolt = 400;
                        break;
                }

                // Each argument is a database version string built from one or more options. When
                // heat_recovery is "°", the recovery version is passed as an empty string. A false
                // result clears the cache key and stops the load.
                if (!ke.LoadValues(unitConfig.GetKey("version"), //electric board
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), //fan section
                                   Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), //hydraulic circuit
                                   unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), //recovery
                                   unitConfig.GetKey("heat_recovery"), //exchanger
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("coil")), //coil
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"), // version recovery
                                   Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                   unitConfig.GetKey("version")))
                { this.oldComCode = string.Empty; return false; }

                // The inlet reference is the outlet plus the design DT, so 7 + 5 gives 12.
                ke.GeneralData.Cooling.referenceAirTemperatureDB    = (COOLING_AIR);
                ke.GeneralData.Cooling.referenceWaterTemperatureIN  = (COOLING_WATER_OUT + COOLING_WATER_DT);
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = (COOLING_WATER_OUT);
                // GetEfficiencyRatio(0) returns 0 when fan_group is J. The drawing name that
                // follows uses "i" when there are more than 10 air exchangers and "e" otherwise,
                // and appends "_SP" when the technical space is not empty. For example, 12
                // exchangers with a technical space give VBlock_QEi_SP.jpg.
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                //--- Drawing

                ke.GeneralData.Dimensions.DrawingName = string.Format(
                    "VBlock_QE{0}{1}.jpg",
                    ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e",
                    ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"
                );

                // This must come after the power_supply switch, because pump lists are loaded for
                // unitVolt. It also comes before the weight resets below, so coil R/S/V and fan
                // group J zero the totals including the hydraulic additions.
                loadPlumbingData();

                // remove totally the weights for this components
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    // For coils R, S and V the weights are zeroed and the gas and oil charges are
                    // set to null.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                // remove only weights for this component
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    // Fan group J keeps the refrigerant charges and zeroes only the weights.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            //--- Data check & calculation ---//

            if (CalculateToo)
            {
                // Partial recovery with application Y or Z requires a recovery inlet of at least
                // 35. A lower inlet adds an error and returns before any calculation runs. An
                // acceptable inlet only adds a note.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }

                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // Runs on both the cached path and the reload path whenever CalculateToo is set.
                calcWorkingModes();
            }

            unitDS = ke;
            // Success means no error-level message, so warnings do not fail the call.
            return !unitDS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and version keys used to find polynomials and part-load data, or an
        /// empty pair when the unit is not initialized or the code fails to parse. For an owned
        /// engine it also reassigns the commercial code as a side effect. The cooling version gains
        /// the fan group only when fan_group is J.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            var unit_key = unitConfig.GetKey("model");
            var unit_version = unitConfig.GetKey("version");

            if (mode == partLoad.OperatingMode.Cooling && unitConfig.IsValue("fan_group", "J"))
                unit_version = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            return Tuple.Create(unit_key, unit_version);
        }

        /// <summary>
        /// ctrls must hold at least three items in this order: the air temperature, the cooling
        /// water outlet and the recovery water outlet.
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
        /// A linked engine that holds a different code falls back to the base envelopes. Only an
        /// engine holding the requested code uses loadEnvelopes.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns a code and name pair for each size, version and fan group whose configuration is
        /// valid and whose cooling envelope covers the requested water outlet temperature. Requests
        /// without the "air_chiller" key get an empty list.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var result = new List<Tuple<string, string>>();
            DataTable foundUnits;

            var VersionSByDb = new List<string>();
            var CoolCapRange = new Tuple<int, int>(0, 0);

            //--- Search filters, where applicable

            if (!searchedKeys.Contains("air_chiller"))
                return result;

            // Each search key adds one or two version letters. These are converted to database
            // form before the search.
            if (searchedKeys.Contains("version-standard"))
                VersionSByDb.Add("°");
            if (searchedKeys.Contains("version-highefficiency"))
            {
                VersionSByDb.Add("A");
                VersionSByDb.Add("U");
            }
            if (searchedKeys.Contains("version-lownoise-standard"))
                VersionSByDb.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                VersionSByDb.Add("E");
                VersionSByDb.Add("N");
            }

            for (int i = 0; i < VersionSByDb.Count; i++)
                VersionSByDb[i] = Generic.BuildDbVersion(VersionSByDb[i]);

            // For example, an asked capacity of 100 with a 10 percent tolerance gives the range
            // (90, 110). Values are truncated to int. Without an asked capacity the range stays
            // (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                CoolCapRange = new Tuple<int, int>(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))
                );
            }

            //--- Search the units ---//

            foundUnits = Generic.FindUnitRange(this.unitCode, VersionSByDb.ToArray(), CoolCapRange, null, null);
            // A missing table or a table with no rows yields an empty result.
            if (foundUnits == null || foundUnits.Rows.Count == 0)
                return result;

            //--- For each found unit, verify his envelopes
            //      and get an "actual unit code" for each.
            //    The logics: we take the ConfigEngine we have already loaded and,
            //    using the "fan_group" and "applications" options (the dimensions)
            //    that are the biggest ones, we vary the configurations we use,
            //    to get all the results available; also, removing the "Mono fan" option,
            //    which we know being the biggest one, we'll avoid code duplicates.

            //--- first of all, create the keys list we'll use.

            var unitKeys = unitConfig.GetChosenOptions();
            // Set when a fan group has produced a match, so the remaining applications for that
            // group are skipped. It is reset for each fan group, which allows at most one result
            // per fan group and row.
            var exitFields = false;

            foreach (DataRow row in foundUnits.Rows)
            {
                // unitKeys is reused across rows. Index 0 takes the size, and the other slots keep
                // the options chosen on the engine unless overwritten below.
                unitKeys[0] = row["Size"].ToString();
                unitKeys[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (var fGroup in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Fan group "M" is skipped to avoid duplicate codes.
                    if (fGroup == "M")
                        continue;

                    exitFields = false;
                    unitKeys[unitConfig.GetKeyIndex("fan_group")] = fGroup;

                    foreach (var application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (exitFields)
                            continue;

                        unitKeys[unitConfig.GetKeyIndex("application")] = application;

                        // Only configurations the engine accepts are checked against the
                        // envelopes.
                        if (unitConfig.CheckConfiguration(unitKeys))
                        {
                            // The merge of the "dcp" envelope inside loadEnvelopes follows the
                            // engine's current heat_recovery option, not the candidate keys.
                            var wateroutlet_temp = loadEnvelopes(unitKeys[unitConfig.GetKeyIndex("size")],
                                                                 Generic.BuildDbVersion(unitKeys[unitConfig.GetKeyIndex("application")],
                                                                                        unitKeys[unitConfig.GetKeyIndex("version")],
                                                                                        unitKeys[unitConfig.GetKeyIndex("fan_group")]),
                                                                 Generic.eCalcWhere.Cooling);

                            // The requested cooling water outlet temperature is tested against the
                            // x axis of the candidate's envelopes.
                            if (wateroutlet_temp.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                result.Add(new Tuple<string, string>(
                                        unitConfig.UnitCode,
                                        unitConfig.UnitName + string.Join("", unitKeys.ToArray())
                                ));
                                exitFields = true;
                            }
                        }
                    }
                }
            }

            //----//

            return result;
        }

        public override bool hasFanSpeedControl()
        {
            // True for fan group J or for versions L, E and N.
            return unitConfig.IsValue("fan_group", "J") || 
                   (unitConfig.IsValue("version", "L") ||
                    unitConfig.IsValue("version", "E") ||
                    unitConfig.IsValue("version", "N"));
        }

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has filled ke.
            if (ke == null || unitConfig == null)
                return null;

            // With fan group J both flags are false. With versions L, E or N (no J), _inv is true
            // and _dcp false. For any other version both flags equal DCPXon, which
            // calcWorkingModes sets.
            var _inv = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
            var _dcp = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N"));

            return Generic.GetTechnicalDocument(
                language, 
                unitConfig, 
                "model",
                _inv, _dcp, false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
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
                mSystem_converter
            );
        }

        /// <summary>
        /// Returns the warning notes only when warningOnly is set. Otherwise, and before ke is
        /// loaded, it returns an empty list.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var result = new List<Document.baseElement>();

            if (ke == null)
                return result;

            if (warningOnly)
            {
                // Applications Y and Z always get the valve alert. With partial recovery D they
                // also get the operating-field alert.
                if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    result.Add(new Document.FormattedText(
                        Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)
                    ));

                if (unitConfig.IsValue("heat_recovery", "D"))
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        result.Add(new Document.FormattedText(
                            Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)
                        ));

                // This note appears when partial recovery is configured but calcWorkingModes
                // switched it off, for air below 20.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    result.Add(new Document.FormattedText(
                        Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)
                    ));

                if (DCPXon)
                    result.Add(new Document.FormattedText(
                        string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")
                    ));

                // Air below -10 falls under COOLING_AIR_MIN and calls for the XLA accessory note.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    result.Add(new Document.FormattedText(
                        string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")
                    ));

                // Total recovery T combined with any hydronic kit other than "00" raises an alert.
                if (unitConfig.IsValue("heat_recovery", "T") && !unitConfig.IsValue("plumbing", "00"))
                    result.Add(new Document.FormattedText(
                        Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_TotalRecoveryAndHydronicKit", language)
                    ));
            }

            return result;
        }

        public override double[] GetGenericDiagram(string mainTag, string subTag, Generic.eCalcWhere mode = Generic.eCalcWhere.None)
        {
            double[] result;

            // The diagram version combines the version and fan group options, as the cooling
            // polynomial keys do for fan group J.
            var version = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            // Any exception during loading yields an empty array instead of propagating.
            try { result = Generic.LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), version, mainTag, subTag); }
            catch (Exception) { result = new double[0]; }

            return result;
        }

        //-----------------------------------------------------------------------//
        //       Change parameters on GUI controls, resulting from options       //
        //-----------------------------------------------------------------------//

        private void UpdateCoolTBS(control_item tbox)
        {
            // In Checking mode the air limits come from the Y range across all cooling envelopes.
            // Total recovery T then lowers the minimum to 0. A value outside the range, compared
            // after rounding to 5 decimals, is reset to the default of 35. For example, 52 against
            // a maximum of 50 becomes 35.
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;

            double def = COOLING_AIR;
            double current = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var TempEnvelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

                min = TempEnvelopes.Min(envelope => envelope.MinY());
                max = TempEnvelopes.Max(envelope => envelope.MaxY());
            }

            if (unitConfig.IsValue("heat_recovery", "T"))   // Total recovery
                min = 0;

            if (current < min || current > max)
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        private void UpdateCoolTWout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;

            double def = COOLING_WATER_OUT;
            double current = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                // In Checking mode, application Z narrows the range to -8..0 and lowers the
                // default from 7 to 0, so a reset value stays inside the range.
                if (unitConfig.IsValue("application", "Z")) //vano tecnico
                {
                    min = -8;
                    max = 0;

                    if (def > max)
                        def = max;
                }
            }

            if (current < min || current > max)
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        private void UpdateRecTwRange(control_item tbox)
        {
            double min = RECOVERY_WATER_OUT_MIN;
            double max = RECOVERY_WATER_OUT_MAX;

            double def = RECOVERY_WATER_OUT;
            double current = Math.Round(tbox.value, 5);

            // Partial recovery D lowers the maximum from 60 to 55. For example, 58 is reset to the
            // default of 45.
            if (unitConfig.IsValue("heat_recovery", "D"))
                max = 55;

            if (current < min || current > max)
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        //-------------------------------------------------------------------------//
        //               Some completions for the main calculations                //
        //-------------------------------------------------------------------------//

        // calculate the nominal unit working mode & set all other parameters
        private void calcWorkingModes()
        {
            // rec_uf stays empty unless recovery is requested. The polynomials load at the current
            // air dry temperature or recovery outlet temperature, so ke must already carry those
            // results.
            var rec_uf = new AirToWater.UnitInfo();
            AirToWater chiller;

            var cool_uf = new AirToWater.UnitInfo
            {
                WaterOut_temperature = COOLING_WATER_OUT,

                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,

                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,

                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = COOLING_AIR,

                coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed),

                envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling)
            };


            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D")) //partial
                {
                    rec_uf.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else //total
                {
                    // Total recovery needs both capacity and absorbed-power polynomials, keyed on
                    // the recovery water outlet.
                    rec_uf.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    rec_uf.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }

                rec_uf.Capacity = ke.GeneralData.Recovery.Capacity;
                rec_uf.Power = ke.GeneralData.Recovery.Power;

                rec_uf.WaterOut_temperature = RECOVERY_WATER_OUT;

                rec_uf.DT = RECOVERY_WATER_DT;
                rec_uf.DT_min = RECOVERY_WATER_DT_MIN;
                rec_uf.DT_max = RECOVERY_WATER_DT_MAX;

                rec_uf.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                rec_uf.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                rec_uf.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Both voltages come from the power_supply switch in GetUnitData.
            chiller = new AirToWater(cool_uf, null, null, rec_uf, nominalVolt, unitVolt, ke.CalculationRule);
            chiller.IsVBlock = true;
            chiller.SkipStatusOnErrors = SkipStatusOnErrors;
            chiller.Run(ke);
            // DCPXon is read only after Run. TechnicalDocument and GetNotes depend on it, so they
            // reflect the last calculation.
            DCPXon = chiller.IsDCPactive;

            ke.Messages.AddRange(chiller.Messages);

            // NominalOnly skips the energy analysis, part-load and IPLV steps.
            if (CalculationMode == SelectionCalculationMode.NominalOnly)
                return;

            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The energy analysis runs only when the nominal cooling status is good and part-load
            // data exists for these keys.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, partLoad.OperatingMode.Cooling))
                chiller.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, keys.Item1, keys.Item2, COOLING_WATER_DT, 1, double.NaN);

            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                if (ke.Results.Cooling.Status)
                {
                    // A first row with a zero water DT takes the nominal water flow.
                    if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                        ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                    part_load.Calculate(
                        unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
                        ke.Results.Cooling.PartLoadData,
                        ke.GeneralData.Cooling.Capacity,
                        ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                        ke.GeneralData.WaterExchanger.Kcoefficient, 1,
                        ke.Results.Cooling.Pumps.DeepCopy(),
                        partLoad.OperatingMode.Cooling,
                        ke.CalculationRule
                    );

                    // A 100 percent load row is overwritten with the nominal results, so it
                    // matches the full-load figures exactly.
                    if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                    {
                        ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                        ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                        ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                    }
                }
            }

            // IPLV is computed whenever the mode is not NominalOnly, even if the cooling status
            // failed. It uses the AHRI 50 Hz rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(
                unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
                ke.GeneralData.Cooling.Capacity,
                ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(),
                Generic.AHRI_RULE_FOR_50HZ
            );
        }

        /// <summary>
        /// Picks the x variable and the search keys for each polynomial type. Cooling and partial
        /// recovery use the air dry temperature. Total recovery uses the recovery water outlet. Any
        /// other type gets NaN and empty keys. The recovery modes never get the fan_group J
        /// version.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double lwt;
            Tuple<string, string> uTest;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    lwt = ke.Results.Cooling.AirExchanger.DryTemperature;
                    uTest = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    lwt = ke.Results.Cooling.AirExchanger.DryTemperature;
                    uTest = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.TotalRecoveryCapacity:
                case Generic.ePolyType.TotalRecoveryAbsorbed:
                    lwt = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    uTest = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    lwt = double.NaN;
                    uTest = Tuple.Create(string.Empty, string.Empty);
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), uTest.Item1, uTest.Item2, unitType, 0, lwt, 0);
        }

        private void loadPlumbingData()
        {
            // Plumbing "00" means no hydronic kit, so pumps and hydraulic weights are skipped.
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(
                unitCode,
                unitConfig.GetKey("size"),
                unitConfig.GetKey("model"),
                unitConfig.GetKey("version"),
                unitConfig.GetKey("plumbing"),
                unitVolt
            );

            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Pump currents are added only to FLA and LRA values above zero, so a missing
                // value stays zero. For example, FLA 100 with two pumps at 3 each becomes 106.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // The flags are captured before any addition, so a weight of zero is never raised by
            // the hydraulic parts.
            var hyraulicWeight_empty = ke.GeneralData.Weight_empty > 0;
            var hyraulicWeight_working = ke.GeneralData.Weight_working > 0;
            try
            {
                // Elements 0 and 1 add the empty and working weights once. They are added a second
                // time for two exchangers with two circuits. Elements 2 and 3 are added instead
                // for two exchangers with three circuits. For example, an empty weight of 1000
                // with element 0 at 40 on two exchangers and two circuits gives 1080.
                double[] bfWeight = Generic.LoadGenericDiagram_NoCatch(unitCode, string.Empty, string.Empty, "50", unitConfig.GetKey("plumbing"));

                if (hyraulicWeight_empty)
                    ke.GeneralData.Weight_empty += (int)bfWeight[0];

                if (hyraulicWeight_working)
                    ke.GeneralData.Weight_working += (int)bfWeight[1];
                
                // repeated only if needed (2 loops)
                if (ke.GeneralData.WaterExchanger.Number == 2 && ke.GeneralData.CoolingCircuit.CircuitNumber == 2)
                {
                    if (hyraulicWeight_empty)
                        ke.GeneralData.Weight_empty += (int)bfWeight[0];

                    if (hyraulicWeight_working)
                        ke.GeneralData.Weight_working += (int)bfWeight[1];
                }

                if (ke.GeneralData.WaterExchanger.Number == 2 && ke.GeneralData.CoolingCircuit.CircuitNumber == 3)
                {
                    if (hyraulicWeight_empty)
                        ke.GeneralData.Weight_empty += (int)bfWeight[2];

                    if (hyraulicWeight_working)
                        ke.GeneralData.Weight_working += (int)bfWeight[3];
                }
            }
            catch (Exception)
            {
                // Any failure, including an index outside the returned array, zeroes both weights
                // instead of leaving a partial sum.
                ke.GeneralData.Weight_empty = 0;
                ke.GeneralData.Weight_working = 0;
            }

            // A missing pump adds a message that cannot be cleared.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage()
                {
                    message = Generic.eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Builds the version from the application, version and fan_group options of the
            // current code.
            return loadEnvelopes(
                unitConfig.GetKey("size"),
                Generic.BuildDbVersion(unitConfig.GetKey("application"),
                                       unitConfig.GetKey("version"),
                                       unitConfig.GetKey("fan_group")),
                operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            var result = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);

            // With partial recovery D, the envelope tagged "dcp" is merged into the standard one
            // and removed. This happens only when both exist, so a single combined envelope
            // remains.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                var rec_envelope = result.Find(env => env.Tag == "dcp");
                var std_envelope = result.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                if (std_envelope != null && rec_envelope != null)
                {
                    std_envelope.MergeWith(rec_envelope);
                    result.Remove(rec_envelope);
                }
            }

            return result;
        }

        private double GetEfficiencyRatio(int type)
        {
            // Fan group J always gets 0. Otherwise element type of diagram "0"/"0" is returned,
            // and an index outside the array throws.
            if (unitConfig.IsValue("fan_group", "J"))
                return 0;

            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }
    }
}
