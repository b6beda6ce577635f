/*
 * Configures and evaluates one family of reversible air-to-water heat pump units for the selection
 * program. The program calls one of the Init overloads first; it sets the configuration engine and
 * the default design limits. GetUnitData then fills the shared data set ke from the database using
 * option keys from unitConfig, picks the pumps, adjusts the weights and, on request, runs
 * calcWorkingModes to compute full-load and part-load results. The remaining overrides read the
 * same unitConfig and ke state to clamp user inputs, return envelopes, search candidate units, and
 * build technical documents and notes. Call them after GetUnitData so that ke, the voltages, the
 * standby pump count and DCPXon reflect the current unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using static Aldenex.ChillerSelector.AirToWater.UnitInfo;
using static Aldenex.ChillerSelector.Calculator.Envelope;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static Aldenex.ChillerSelector.partLoad;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;
using static zentaVio.FloatingDot;
using static zentaVio.Generic;
using static PageDocument.Document;
using Units = zentaVio.FloatingDot.Units;

namespace Selection.air_to_water
{
    /// <summary>
    /// Unit handler that keeps the last loaded data set in the inherited ke field and keeps its
    /// option state in unitConfig.
    /// </summary>
    internal class NRB_1811_60HZ_HP : _Base
    {
        /// <summary>
        /// Commercial code of the last data set that loaded successfully. GetUnitData empties it
        /// before reloading and sets it again only after LoadValues succeeds, so after a failed
        /// load the next call reloads from the database.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Supply voltage chosen from the power_supply option in GetUnitData. It is passed to the
        /// pump lookup and, together with nominalVolt, to the AirToWater calculation.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Always set to the same value as unitVolt by the power_supply switch in GetUnitData.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// Only the Checking value has an effect here: it makes the Update* methods narrow the
        /// input ranges to the unit's envelopes.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Number of extra pumps counted in the technical document. loadPlumbingData sets it to the
        /// running pump count when the plumbing option starts with D or B, and to zero otherwise.
        /// </summary>
        private int standby_pumps;

        // //////////////////////////////////////////////////////////////
        // ***********************************************************  //
        // ***********************************************************  //
        // ***************** INIZIALIZZAZIONE UNITA' *****************  //
        // ***********************************************************  //
        // ***********************************************************  //
        // //////////////////////////////////////////////////////////////

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The ".NA" suffix is removed only from unitCode, which feeds the database lookups;
            // the engine is still created with the full unit_code.
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // The engine binds to matches only for checking selections; the other Init overload
            // reads this flag back to recover the selection type.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // An unlinked engine belongs to this instance, so later calls write their commercial
            // code into it. A linked engine is never given a commercial code by this class.
            isEngineLinked = false;

            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            // Any engine that is not bound to matches maps to the default selection type, so only
            // Checking survives this round trip.
            selType = engine.BindToMatches ? eSelectionType.Checking : default(eSelectionType);
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        private void Setup()
        {
            // A new part-load calculator on every Setup; calcWorkingModes uses it when the
            // calculation mode is not full load.
            part_load = new partLoad();

            // Cooling limits and defaults. The reference entering water is OUT plus DT, which with
            // these values is 6.67 + 5.56 = 12.23.
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 50.0;
            COOLING_AIR = 35.0;
            COOLING_WATER_OUT_MIN = 4.0;
            COOLING_WATER_OUT_MAX = 18.0;
            COOLING_WATER_OUT = 6.670;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.56;

            // Heating limits and defaults. The reference entering water is OUT minus DT, which
            // gives 45 − 5 = 40, and the wet-bulb reference is 7 − 1 = 6.
            HEATING_AIR_MIN = -15.0;
            HEATING_AIR_MAX = 42.0;
            HEATING_AIR = 7.0;
            HEATING_WATER_OUT_MIN = 25.0;
            HEATING_WATER_OUT_MAX = 55.0;
            HEATING_WATER_OUT = 45.0;
            HEATING_WATER_DT_MIN = 3.0;
            HEATING_WATER_DT_MAX = 10.0;
            HEATING_WATER_DT = 5.0;

            // Recovery limits and defaults. calcWorkingModes uses them only when a recovery
            // calculation is requested.
            RECOVERY_WATER_OUT_MIN = 35.0;
            RECOVERY_WATER_OUT_MAX = 65.0;
            RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            // ----------------------------------------------------------
            //      CARATTERISTICHE GENERALI UNITA'
            // ----------------------------------------------------------

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            // The unit is declared gas reversible with EN14511 handling disabled; the flags are
            // set through the static UnitInfo properties.
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
        }

        // //////////////////////////////////////////////////////////////
        // ***********************************************************  //
        // ***********************************************************  //
        // ******************** LETTURA DATI UNITA' ******************  //
        // ***********************************************************  //
        // ***********************************************************  //
        // //////////////////////////////////////////////////////////////

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // se il set di dati in ingresso è lo stesso da cui sono partito
            // allora replico i dati mantenendo le pompe.
            // Altrimenti leggo le caratteristiche dal database
            if (oldComCode == unitDS.CommercialCode)
            {
                // Cached path for a commercial code that is already loaded: no database read
                // happens, and only an unlinked engine is given the code again.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // ke is passed by reference, so ke may be replaced by this call. Any messages
                    // ke then holds are copied into unitDS, and the method fails before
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
                // The incoming data set becomes the shared ke. oldComCode is cleared so that any
                // early return below leaves the cache invalid.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Reading a key parses the commercial code. A ParsingCodeError ends the method
                // with false before ke is cleared.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                // Clears the previous unit's data before the new values are loaded into the same
                // object.
                ke.ClearData();

                // definisco la tensione di alimentazione per determinare
                // la tensione di alimentazione della pompa.
                switch (unitConfig.GetKey("power_supply"))
                {
                    // Maps power_supply codes to volts: "6" gives 230, "8" gives 575 and "9" gives
                    // 208. Any other code, including an empty one, falls to 460.
                    case "6":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;

                    case "8":
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;

                    case "9":
                        unitVolt = 208;
                        nominalVolt = 208;
                        break;

                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                // LoadValues receives version strings built by BuildDbVersion from different
                // groups of option keys. A heat_recovery value of "°" passes an empty string in
                // place of the recovery version. A false result leaves oldComCode empty.
                bool check1 =
                    ke.LoadValues(
                        BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"),
                            unitConfig.GetKey("power_supply")),
                        BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"),
                            unitConfig.GetKey("power_supply")),
                        BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                        unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"),
                            unitConfig.GetKey("version")),
                        unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), BuildDbVersion(
                            unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"),
                            unitConfig.GetKey("power_supply"), unitConfig.GetKey("plumbing")),
                        unitConfig.GetKey("version"), BuildDbVersion(unitConfig.GetKey("heat_recovery"),
                            unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                        unitConfig.GetKey("version"));
                if (!check1)
                {
                    return false;
                }
                // Set only after a successful load, so the cached path above is taken only for
                // fully loaded data.
                oldComCode = unitDS.CommercialCode;

                // ----------------------------------------------------------
                //      CONDIZIONI DI TARATURA UNITA'
                // ----------------------------------------------------------

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference conditions come from the defaults in Setup, not from the user's
                // inputs: cooling water goes in at 12.23 and out at 6.67.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // identify the correct drawing for the technical space option or not
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    // With exactly 4 air exchangers the drawing is VBlock_2B followed by 00 or XX
                    // depending on whether plumbing is "00". A non-empty technical space adds _SP.
                    // For example, plumbing 00 with an empty technical space gives
                    // VBlock_2B00.jpg.
                    ke.GeneralData.Dimensions.DrawingName = $"VBlock_2B{(unitConfig.IsValue("plumbing", "00") ? "00" : "XX")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else
                {
                    // With any other exchanger count, a count above 8 selects "i" and any other
                    // count selects "e". For example, 10 exchangers with a technical space give
                    // VBlock_QEi_SP.jpg, and 6 exchangers without one give VBlock_QEe.jpg.
                    ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{(ke.GeneralData.Cooling.AirExchanger.Number > 8 ? "i" : "e")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }

                // ----------------------------------------------------------
                //          SELEZIONE POMPA
                // ----------------------------------------------------------
                loadPlumbingData();

                // ----------------------------------------------------------
                //          PESO UNITÀ
                // ----------------------------------------------------------

                // HCOIL=R, HCOPPER=S. Questi due optional, il primo per serpentine in rame/rame,
                // il secondo per serpentine in rame/alluminio, non
                // sono compatibili con NRB: i pesi vengono azzerati
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // Zero weights also turn off the working-weight computation further down,
                    // because it requires Weight_empty > 0.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                // FANS_GROUP=J. Questo optional non è compatibile con NRB: i pesi vengono azzerati
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    // Same handling as the coil options: with fan_group J, the loaded weights are
                    // dropped to zero.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            if (CalculateToo)
            {
                // Runs on both the cached and the reload path, so a repeated call with the same
                // code still recalculates.
                calcWorkingModes();
            }

            // se il peso a vuoto è > 0 allora calcolo il peso totale,
            // aggiungendo il contenuto del recuperatore se presente.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0.0)
            {
                // The water content is truncated to an int and added to the empty weight; for
                // example, 1500 + 120.7 gives 1620. If the water content is 0, the loaded
                // Weight_working is kept.
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty +
                                                (int)ke.GeneralData.WaterExchanger.Content;
                // With any heat recovery option other than "°", a zero recovery content sets the
                // working weight to 0; otherwise the recovery content is added, also truncated.
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0.0)
                    {
                        ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            // The caller receives ke. Success means no error messages, including any added by the
            // pump lookup or by calcWorkingModes.
            unitDS = ke;
            return !unitDS.Messages.HasErrors();
        }

        public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)
        {
            // Before Init has run, there are no keys to return, so both parts come back empty.
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
                // Only an unlinked engine is re-parsed with the requested code. A parse error
                // returns empty keys rather than keys from the previous code.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            // The size part comes from the "model" key, while the envelope and pump lookups use
            // "size" or "model" as each one does.
            string size = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");

            // FANS_GROUP[J] - UTA + Quite LOW Noise.
            if (unitConfig.IsValue("fan_group", "J"))
            {
                // Only fan_group J changes the version key, combining version and fan group; for
                // every other fan group the version is used alone.
                version = BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
            }

            return new Tuple<string, string>(size, version);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            // The control list must have at least three entries, in this order: cooling air,
            // cooling leaving water, heating leaving water.
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateHeatTWout(ctrls[2]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // If the engine now holds the requested code, this unit's envelopes are returned.
            // Otherwise, as can happen with a linked engine holding another code, the base
            // implementation is called without parameters.
            return unitConfig.CommercialCode == commercialCode ? loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode, new double[0]);
        }

        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> returnValue = new List<Tuple<string, string>>();

            DataTable results;

            List<string> vers = new List<string>();
            Tuple<int, int> cool_vals = new Tuple<int, int>(0, 0);
            Tuple<int, int> heat_vals = new Tuple<int, int>(0, 0);

            // Se non ha la pompa di calore esce subito
            if (!searchedKeys.Contains("air_heatpump"))
            {
                // Units are searched only when the heat pump key is present; otherwise the result
                // list is empty.
                return returnValue;
            }

            // lista versioni
            if (searchedKeys.Contains("version-standard"))
            {
                // Each version search key maps to one version code: standard to "°", high
                // efficiency to "A", low-noise standard to "L" and low-noise high efficiency to
                // "E". With no version key, the list stays empty.
                vers.Add("°");
            }

            if (searchedKeys.Contains("version-highefficiency"))
            {
                vers.Add("A");
            }

            if (searchedKeys.Contains("version-lownoise-standard"))
            {
                vers.Add("L");
            }

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                vers.Add("E");
            }

            for (int i = 0; i < vers.Count; i++)
            {
                vers[i] = BuildDbVersion(vers[i]);
            }

            // Calcolo range massimo di potenza per la ricerca dalla potenza dell'utente
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                // The search bounds are the asked capacity scaled by one minus and one plus the
                // tolerance percentage. When no capacity is asked, the bounds stay (0, 0).
                cool_vals = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked *
                          (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked *
                          (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heat_vals = new Tuple<int, int>(
                    referenceDS.Results.Heating.Capacity_Asked *
                          (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Heating.Capacity_Asked *
                          (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));
            }

            // Database search for sizes and versions of this unit code that match the versions and
            // capacity bounds.
            results = FindUnitRange(unitCode, vers.ToArray(), cool_vals, heat_vals);

            if (results == null || results.Rows.Count == 0)
            {
                return returnValue;
            }

            // The chosen options are reused as a working list. Each candidate overwrites size at
            // index 0 and the version, fan group and application at their key indexes before the
            // configuration is validated.
            List<string> currentOptions = unitConfig.GetChosenOptions();
            List<Envelope> cool_envelopes;
            List<Envelope> heat_envelopes;

            bool found = false;
            foreach (DataRow row in results.Rows)
            {
                currentOptions[0] = row["Size"].ToString();
                currentOptions[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                // per ogni taglia e versione rilevo le caratteristiche CHE MESSE DENTRO IL CC cambiano
                // il range di temperatura dell'unità
                foreach (string fan_group in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Fan group "M" is never offered as a candidate.
                    if (fan_group == "M")
                    {
                        continue;
                    }

                    // found is reset for each fan group, so at most one application is added per
                    // size, version and fan group; later applications are skipped once one has
                    // fit.
                    found = false;
                    currentOptions[unitConfig.GetKeyIndex("fan_group")] = fan_group;

                    foreach (string application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (found)       // se ho già trovato una combinazione che va bene, inutile cercarne altre
                        {
                            continue;
                        }

                        currentOptions[unitConfig.GetKeyIndex("application")] = application;

                        // Invalid option combinations are skipped before any envelope is loaded.
                        if (!unitConfig.CheckConfiguration(currentOptions))
                        {
                            continue;
                        }

                        // The version key is built in the same order as in
                        // loadEnvelopes(eCalcWhere): application, version, fan group. The dcp
                        // merge inside still follows the engine's current heat_recovery value, not
                        // the candidate's.
                        cool_envelopes = loadEnvelopes(currentOptions[unitConfig.GetKeyIndex("size")],
                            BuildDbVersion(currentOptions[unitConfig.GetKeyIndex("application")],
                                currentOptions[unitConfig.GetKeyIndex("version")],
                                currentOptions[unitConfig.GetKeyIndex("fan_group")]), eCalcWhere.Cooling);
                        heat_envelopes = loadEnvelopes(currentOptions[unitConfig.GetKeyIndex("size")],
                            BuildDbVersion(currentOptions[unitConfig.GetKeyIndex("application")],
                                currentOptions[unitConfig.GetKeyIndex("version")],
                                currentOptions[unitConfig.GetKeyIndex("fan_group")]), eCalcWhere.Heating);

                        // ho trovato un configurazione che va bene, salvo quindi le chiavi di configurazione
                        // con il commercial code relativo
                        if (!cool_envelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger
                                .OutletTemperature)
                            || !heat_envelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                        {
                            continue;
                        }

                        // The second item is the unit name followed by all option codes joined
                        // with no separator, which forms a full commercial code for the candidate.
                        returnValue.Add(new Tuple<string, string>(unitConfig.UnitCode,
                            unitConfig.UnitName + string.Join("", currentOptions.ToArray())));
                        found = true;
                    }
                }
            }

            return returnValue;
        }

        public override bool hasFanSpeedControl()
        {
            // Reports fan speed control for fan_group J, heat_recovery D or version E.
            return unitConfig.IsValue("fan_group", "J") ||
                   unitConfig.IsValue("heat_recovery", "D") ||
                   unitConfig.IsValue("version", "E");
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // For the document, fan_group J rules out fan speed control. Otherwise it is shown
            // when DCPX was active in the last calculation, or with recovery D or version E.
            bool hasFanSpeedControl = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E"));
            // The DCPX accessory is listed only when DCPX was active and none of J, D or E already
            // applies.
            bool needsDCPXaccessory = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "E"));

            // The pump count passed includes the standby pumps; a plumbing option of "00" passes
            // null instead of the plumbing key.
            return GetTechnicalDocument(language,
                unitConfig, "model", hasFanSpeedControl, needsDCPXaccessory, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature,
                ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count + standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> returnValue = new List<baseElement>();

            // Before GetUnitData has set ke, there are no notes to give.
            if (ke == null)
            {
                return returnValue;
            }

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    returnValue.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                if (DCPXon)
                {
                    returnValue.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }

                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10.0)
                {
                    returnValue.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }

                if (unitConfig.GetKey("plumbing").EndsWith("I") || unitConfig.GetKey("plumbing").EndsWith("J"))
                {
                    returnValue.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_checkConfiguration", language)));
                }
            }
            else
            {
                // The generic diagram array holds the full-load and part-load EER at indexes 1 to
                // 4; index 0 is read as IPLV in GetEfficiencyRatio. The same keys are used there.
                double[] generic_dati = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"),
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), "0", "0");
                if (generic_dati[1] == 0
                    || generic_dati[2] == 0
                    || generic_dati[3] == 0
                    || generic_dati[4] == 0)
                {
                    // If any of the four EER values is zero, no part-load table is produced and
                    // the list stays empty.
                    return returnValue;
                }

                // A single converter handles every cell. It uses the selected measurement system
                // and language, and the unit's certifications.
                FloatingDot x = new FloatingDot();

                x.SetConversions(mSystem_converter);
                x.SetLocalization(language);
                x.ParseCertifications(ke.Certifications);

                TableRow temp;
                // This local table is named part_load and hides the part-load calculator field
                // within this block.
                Table part_load = new Table(GetLocalizedString(ResourceManagers.Selection, "PartLoad_Title", language));
                part_load.Margin = new Padding(0, 0, 0, 25);
                part_load.BorderedRows = true;
                part_load.ShowHeaderText = true;
                part_load.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                part_load.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                part_load.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                part_load.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));
                part_load.Columns[0].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                part_load.Columns[0].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
                // Converting 1.0 here only fetches the unit symbol for the header; the cells are
                // converted separately.
                x.Convert(1.0, Units.AirTemperature);
                part_load.Columns[1].HeaderText = GetLocalizedString(ResourceManagers.Selection, "tempAir", language);
                part_load.Columns[1].HeaderUnit = x.Symbol;
                part_load.Columns[2].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                part_load.Columns[2].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
                x.Convert(1.0, Units.CoolingCOP_chiller);
                part_load.Columns[3].HeaderText = GetLocalizedString(ResourceManagers.Selection, "EER", language);
                part_load.Columns[3].HeaderUnit = x.Symbol;
                // Four rows: 100% load at 35 air with weight 1, 75% at 26.65 with 42, 50% at 18.35
                // with 45, and 25% at 12.8 with 12. The weights add up to 100, and each air
                // temperature is converted to the selected system.
                temp = part_load.NewRow();
                temp[0].Cell.Add("100");
                x.Convert(35.0, Units.AirTemperature);
                temp[1].Cell.Add(x.ToString());
                temp[2].Cell.Add("1");
                x.Convert(generic_dati[1], Units.CoolingCOP_chiller);
                temp[3].Cell.Add(x.ToString());
                part_load.Rows.Add(temp);
                temp = part_load.NewRow();
                temp[0].Cell.Add("75");
                x.Convert(26.65, Units.AirTemperature);
                temp[1].Cell.Add(x.ToString());
                temp[2].Cell.Add("42");
                x.Convert(generic_dati[2], Units.CoolingCOP_chiller);
                temp[3].Cell.Add(x.ToString());
                part_load.Rows.Add(temp);
                temp = part_load.NewRow();
                temp[0].Cell.Add("50");
                x.Convert(18.35, Units.AirTemperature);
                temp[1].Cell.Add(x.ToString());
                temp[2].Cell.Add("45");
                x.Convert(generic_dati[3], Units.CoolingCOP_chiller);
                temp[3].Cell.Add(x.ToString());
                part_load.Rows.Add(temp);
                temp = part_load.NewRow();
                temp[0].Cell.Add("25");
                x.Convert(12.8, Units.AirTemperature);
                temp[1].Cell.Add(x.ToString());
                temp[2].Cell.Add("12");
                x.Convert(generic_dati[4], Units.CoolingCOP_chiller);
                temp[3].Cell.Add(x.ToString());
                part_load.Rows.Add(temp);
                returnValue.Add(part_load);
            }

            return returnValue;
        }

        /// <summary>
        /// Clamps the cooling air input. In checking mode, the range spans the lowest and highest Y
        /// value over all cooling envelopes.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double min_val = COOLING_AIR_MIN;
            double max_val = COOLING_AIR_MAX;
            double def_val = COOLING_AIR;

            // Rounding to 5 decimals keeps values equal to the limits except for floating noise
            // from being reset.
            double userval = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> env = loadEnvelopes(eCalcWhere.Cooling);
                min_val = env.Min(envelope => envelope.MinY());
                max_val = env.Max(envelope => envelope.MaxY());
            }

            // se il valore impostato dall'utente è fuori dal range ridefinito, metto quello predefinito
            if ((userval < min_val) | (userval > max_val))
            {
                // An out-of-range value is replaced by the default 35, and the new limits are then
                // stored on the control.
                tbox.value = def_val;
            }

            tbox.minimum_value = min_val;
            tbox.maximum_value = max_val;
        }

        /// <summary>
        /// Clamps the cooling leaving water. In checking mode, only the minimum is narrowed, to the
        /// smallest X value over all cooling envelopes, and the maximum stays 18.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min_val = COOLING_WATER_OUT_MIN;
            double max_val = COOLING_WATER_OUT_MAX;
            double def_val = COOLING_WATER_OUT;

            double userval = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                min_val = loadEnvelopes(eCalcWhere.Cooling).Min(envelope => envelope.MinX());
            }

            // se il valore impostato dall'utente è fuori dal range ridefinito, metto quello predefinito
            if ((userval < min_val) | (userval > max_val))
            {
                tbox.value = def_val;
            }

            tbox.minimum_value = min_val;
            tbox.maximum_value = max_val;
        }

        /// <summary>
        /// Clamps the heating leaving water. In checking mode, both limits come from the Y extremes
        /// of the heating envelopes; otherwise the range is 25 to 55 with a default of 45.
        /// </summary>
        private void UpdateHeatTWout(control_item tbox)
        {
            double min_val = HEATING_WATER_OUT_MIN;
            double max_val = HEATING_WATER_OUT_MAX;
            double def_val = HEATING_WATER_OUT;

            double userval = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> env = loadEnvelopes(eCalcWhere.Heating);
                min_val = env.Min(envelope => envelope.MinY());
                max_val = env.Max(envelope => envelope.MaxY());
            }

            // se il valore impostato dall'utente è fuori dal range ridefinito, metto quello predefinito
            if (userval < min_val || userval > max_val)
            {
                tbox.value = def_val;
            }

            tbox.minimum_value = min_val;
            tbox.maximum_value = max_val;
        }

        /// <summary>
        /// Builds cooling, heating and recovery inputs from the loaded data and the Setup defaults,
        /// then runs AirToWater on ke. The polynomials are selected with the current result air
        /// temperatures, so ke.Results must already hold them.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heating;
            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();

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
            // loadPolyData reads the cooling dry-bulb temperature from ke.Results for the design
            // temperature of these coefficients.
            cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            heating = new AirToWater.UnitInfo
            {
                Capacity = ke.GeneralData.Heating.Capacity,
                Power = ke.GeneralData.Heating.Power,
                Current = ke.GeneralData.Heating.Current,
                Air_temperature = HEATING_AIR,
                WaterOut_temperature = HEATING_WATER_OUT,
                DT = HEATING_WATER_DT,
                DT_min = HEATING_WATER_DT_MIN,
                DT_max = HEATING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                coeff_capacity = loadPolyData(ePolyType.HeatingCapacity),
                coeff_power = loadPolyData(ePolyType.HeatingAbsorbed),
                envelopes = loadEnvelopes(eCalcWhere.Heating),
            };

            // Recovery inputs are filled only when recovery is requested; otherwise an empty
            // UnitInfo is passed.
            if (ke.Results.Recovery.ToDo)
            {
                recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                // Recovery stays on only when the cooling air is at least 20. For example, 18
                // turns it off, which GetNotes then reports for option D.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20.0;

                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The calculation receives nominal and supply voltage from the power_supply mapping
            // and writes its results into ke through Run.
            AirToWater myCalculation = new AirToWater(cooling, null, heating, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            myCalculation.IsVBlock = true;
            myCalculation.SkipStatusOnErrors = SkipStatusOnErrors;
            myCalculation.Run(ke);

            // Stored for TechnicalDocument and GetNotes, which read it after this call.
            DCPXon = myCalculation.IsDCPactive;

            ke.Messages.AddRange(myCalculation.Messages);
            // IPLV is taken from the generic diagram, not from the calculation run above.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio(0);

            if (CalculationMode == SelectionCalculationMode.FullLoad)
            {
                // In full-load mode, no part-load points are computed.
                return;
            }

            Tuple<string, string> cool_search_keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> heat_search_keys = PolynomialSearchKeys(OperatingMode.Heating, unitConfig.CommercialCode);

            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load point is forced to the nominal capacity and power before the
                // AHRI part-load calculation.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                // Copies of the pump lists are passed, so the lists passed in are not the ones
                // kept in ke.Results.
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), cool_search_keys.Item1,
                    cool_search_keys.Item2, ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(),
                    OperatingMode.Cooling);
            }

            if (ke.Results.Heating.PartLoadData.Count > 0)
            {
                ke.Results.Heating.PartLoadData[0].Capacity = ke.GeneralData.Heating.Capacity;
                ke.Results.Heating.PartLoadData[0].Power = ke.GeneralData.Heating.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), heat_search_keys.Item1,
                    heat_search_keys.Item2, ke.Results.Heating.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Heating.Pumps.DeepCopy(),
                    OperatingMode.Heating);
            }
        }

        /// <summary>
        /// Loads polynomial coefficients for one quantity. Search keys are requested in Cooling
        /// mode for every type; the shown PolynomialSearchKeys returns the same keys for either
        /// mode.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double designTemp;
            Tuple<string, string> searchKeys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                // Cooling and partial recovery use the cooling air dry-bulb temperature, heating
                // types use the heating one, and any other type gets NaN.
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    designTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case ePolyType.HeatingAbsorbed:
                case ePolyType.HeatingCapacity:
                    designTemp = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    designTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                default:
                    designTemp = double.NaN;
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1,
                searchKeys.Item2, unitType, 0, designTemp, 0);
        }

        /// <summary>
        /// Called from GetUnitData after the power_supply switch, because the pump lookup needs
        /// unitVolt.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            // Plumbing "00" means no pumps. The pump lists are left untouched and standby_pumps
            // stays at zero.
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            // The pump lookup uses the "model" key and the full plumbing code.
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null,
                unitConfig.GetKey("model"),
                null,
                unitConfig.GetKey("plumbing"), unitVolt);

            // Heating gets its own deep copy of the cooling pumps, so changes to one list do not
            // affect the other.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B"))
            {
                // For plumbing codes starting with D or B, each running pump has a standby; for
                // example, 2 pumps give 2 standby and the document shows 4.
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            if (!ke.Results.hasPumps())
            {
                // The message is marked not clearable, and GetUnitData checks ke.Messages for
                // errors at its end.
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Envelopes for the current configuration, with the version key built from application,
        /// version and fan group.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"),
                BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"),
                    unitConfig.GetKey("fan_group")), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            List<Envelope> returnValue = LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
            // The dcp merge depends on the engine's current heat_recovery option, including when
            // envelopes are loaded for search candidates.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // con il recupero totale [heat_recovery = D] l'envelope 'dcp'
                // viene unito a quello standard e rimosso dalla lista.
                Envelope dcp_env = returnValue.Find(env => env.Tag == "dcp");
                Envelope standard_env = returnValue.Find(env => env.Type == EnvelopeType.Standard);
                // Both envelopes must exist; if either is missing, the list is returned as loaded.
                if (standard_env != null & dcp_env != null)
                {
                    standard_env.MergeWith(dcp_env);
                    returnValue.Remove(dcp_env);
                }
            }

            return returnValue;
        }

        private double GetEfficiencyRatio(int type)
        {
            // Reads one value of the generic diagram by index with the same keys as GetNotes;
            // index 0 gives the value stored as IPLV.
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), "0", "0")[type];
        }
    }
}
