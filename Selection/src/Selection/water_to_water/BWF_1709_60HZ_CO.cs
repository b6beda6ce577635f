/*
 * Selects and rates one water-to-water cooling and heating unit whose configuration comes from a
 * commercial code parsed by a ConfigEngine. Init either builds its own engine or adopts a caller's
 * engine, then Setup fixes the default and limit water temperatures and the unit flags.
 * GetUnitData loads catalogue data into the shared data set DS once per commercial code, applies
 * the gas type, and runs calcWorkingModes. calcWorkingModes feeds polynomials from loadPolyData
 * and envelopes from loadEnvelopes into a WaterToWater engine, then runs part-load steps.
 * GetNotes, TechnicalDocument and IsTooLong then read DS and the EERs array that GetUnitData
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using zentaVio;
using static zentaVio.Generic;
using static PageDocument.Document;
using System.Windows.Forms;

namespace Selection.water_to_water
{
    /// <summary>
    /// Holds the state for one unit between calls: the engine, DS and the fields below are reused
    /// across calls, so every public method works on whatever commercial code was set last.
    /// </summary>
    internal class BWF_1709_60HZ_CO : _Base
    {
        /// <summary>
        /// Commercial code whose catalogue data is currently in DS. An empty value matches no
        /// loaded unit, so the next GetUnitData call reloads everything.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Set together from the power_supply key in GetUnitData and passed to the WaterToWater
        /// engine. Every branch gives both the same value.
        /// </summary>
        private int unitVolt, nominalVolt;

        /// <summary>
        /// Checking when the engine binds to matches, Matching otherwise; Init(ConfigEngine)
        /// derives it back from BindToMatches.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// Gas type as read from the catalogue. It is kept so that a cached GetUnitData call can
        /// restore it after the XP10 option has replaced it with R513A.
        /// </summary>
        private CoolingCircuitType.GasTypes standardGasType;

        /// <summary>
        /// Diagram values from LoadGenericDiagram. Index 0 becomes the cooling IPLV, and indices 1
        /// to 4 fill the EER column of the part-load table in GetNotes.
        /// </summary>
        private double[] EERs;

        /// <summary>
        /// Builds a private engine for the unit code. With isEngineLinked false, every later method
        /// pushes its commercial code into this engine before reading keys.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Only a Checking selection binds the engine to matches; Matching leaves it unbound.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine owned by the caller. With isEngineLinked true, the methods below never
        /// overwrite its commercial code, so the caller must keep that code current.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode;
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Matching;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Called by both Init overloads, so the limits are reset each time a unit is initialised.
        /// </summary>
        void Setup()
        {
            // A new part-load calculator per Init, so no part-load state carries over from a
            // previous unit.
            part_load = new partLoad();

            // chiller-specific calculation setup

            COOLING_GEO_WATER_OUT_MIN = 20.0;
            COOLING_GEO_WATER_OUT_MAX = 50.0;
            COOLING_GEO_WATER_OUT = 35.0;
            COOLING_GEO_WATER_DT_MIN = 3.0;
            COOLING_GEO_WATER_DT_MAX = 20.0;
            COOLING_GEO_WATER_DT = 5.0;
            COOLING_USR_WATER_OUT_MIN = -6.0;
            COOLING_USR_WATER_OUT_MAX = 16.0;
            COOLING_USR_WATER_OUT = 7.0;
            COOLING_USR_WATER_DT_MIN = 3.0;
            COOLING_USR_WATER_DT_MAX = 15.0;
            COOLING_USR_WATER_DT = 5.0;
            // Heating swaps the sides: the source side in heating uses the cooling user-side range
            // of -6 to 16, and the user side uses the cooling source-side range of 20 to 50. Only
            // the default outlets differ, for example 45 on the heating user side.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 5.0;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 5.0;
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45.0;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5.0;
            // Recovery outlet limits of 40 to 60; UpdateRecoveryTwout lowers the maximum to 50
            // when heat_recovery is D.
            RECOVERY_WATER_OUT_MIN = 40.0;
            RECOVERY_WATER_OUT_MAX = 60.0;
            RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            // Water-condensed unit that both cools and heats, not reversible on the gas side, with
            // EN 14511 handling disabled.
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Returns false when the code does not parse, catalogue loading fails, a cached refresh
        /// leaves messages, or DS holds errors. A new code loads catalogue values, where no
        /// recovery data is loaded when heat_recovery is °. It picks the WF_Small drawing for sizes
        /// up to 2430 and WF_Big otherwise, adding _SP when the technical space is not empty, and
        /// loads the EERs diagram. A repeated code reuses all of this.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as last time: catalogue data is already in DS, so only the calculation
            // inputs are refreshed from the caller's object.
            if (oldComCode == unitDS.CommercialCode)
            {
                // Keeps a private engine on this code, since other methods may have moved it to
                // another code in the meantime.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Any message left after the refresh is handed back to the caller, and the
                    // call stops before calculating.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // DS now refers to the caller's data set, and everything below fills it directly.
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;
                // Read before the parse check, so UnitSize is set even when the code then fails to
                // parse.
                DS.UnitSize = unitConfig.GetKey("size");
                // oldComCode stays empty until the data has loaded, so after a failed parse or load
                // the next call with the same code reloads instead of taking the cached branch.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                // Clears values left from the previous code before the catalogue reload.
                DS.ClearData();

                // Maps the power_supply key to volts: 5 or 6 gives 220, 4 or 7 gives 460, and any
                // other value, including an empty one, gives 380.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "5":
                    case "6":
                        this.unitVolt = 220;
                        this.nominalVolt = 220;
                        break;
                    case "4":
                    case "7":
                        this.unitVolt = 460;
                        this.nominalVolt = 460;
                        break;
                    default:
                        this.unitVolt = 380;
                        this.nominalVolt = 380;
                        break;
                }

                // catalogue data loading
                if (!DS.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                                unitConfig.GetKey("version"),
                                unitConfig.GetKey("version"),
                                unitConfig.IsValue("heat_recovery", "°") ? String.Empty : Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery")),
                                unitConfig.GetKey("heat_recovery"),
                                String.Empty,
                                Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                                String.Empty,
                                unitConfig.GetKey("version"),
                                string.Empty, false))
                    return false;

                // keeps track of the standard gas type, for later use
                standardGasType = DS.GeneralData.CoolingCircuit.GasType;

                // dimensional drawing selection
                if (unitConfig.IsSizeEqualToOrLessThan("2430"))
                    DS.GeneralData.Dimensions.DrawingName =
                        string.Format("WF_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    DS.GeneralData.Dimensions.DrawingName =
                        string.Format("WF_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // diagram data
                EERs = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0");
                // From here on, calls with this code take the first branch and skip the catalogue,
                // drawing and diagram loading.
                oldComCode = unitDS.CommercialCode;
            }

            // xp10 check (changes the gas type)
            if (hasOptionalXP10)
                DS.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
            else
                DS.GeneralData.CoolingCircuit.GasType = standardGasType;

            // With CalculateToo false, only the gas type, weight and IPLV are refreshed, and the
            // results from the last calculation stay in DS.
            if (CalculateToo)
                calcWorkingModes();

            // working weight calculation
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
            {
                // Exchanger contents are truncated to whole units before adding, for example 1200
                // + 35.7 + 20.4 gives 1255. With a recovery option, a recovery content of 0 sets
                // the working weight to 0 rather than giving a total without that exchanger.
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (DS.GeneralData.RecoveryExchanger.Content == 0d)
                        DS.GeneralData.Weight_working = 0;
                    else
                        DS.GeneralData.Weight_working = DS.GeneralData.Weight_working + (int)DS.GeneralData.RecoveryExchanger.Content;
                }
            }

            // IPLV assignment
            if (EERs[0] != 0d)
                unitDS.GeneralData.Cooling.IPLV = EERs[0];

            // The caller's reference now points to DS. Success depends only on DS having no error
            // messages, not on warnings.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and version keys that select polynomial data. It returns an empty pair
        /// when there is no unit or engine, or when a private engine cannot parse the code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            string model, version;

            // no data to work with
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            // config update (if necessary)
            if (!isEngineLinked)
            {
                // A side effect on a private engine: later GetKey calls in other methods also see
                // this code.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            // searches
            model = unitConfig.GetKey("model");
            version = unitConfig.GetKey("version");

            return Tuple.Create(model, version);
        }

        /// <summary>
        /// Updates Engine options
        /// </summary>
        /// <param name="commercial_code">Commercial code to update options of</param>
        /// <param name="ctrls">Option controls to update</param>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // Only the first control is used, and it is treated as the recovery outlet temperature
            // box, so the list must not be empty.
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateRecoveryTwout(ctrls[0]);
        }

        /// <summary>
        /// Uses this unit's envelopes only when the engine holds the requested code; a linked
        /// engine set to another code falls back to the base class. The requested mode is passed as
        /// the envelope set to use.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Maps the searched keys to size rows and option sets. Version keys choose setups (°
        /// standard, A high efficiency) that filter the size rows, and the same keys choose the
        /// setup option value (° normal, L low noise) tried on each row. Only combinations that
        /// pass CheckConfiguration are returned as pairs of unit code and full name.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> rv = new List<Tuple<string, string>>();
            DataTable sizes;
            List<string> units = new List<string>(),
                         setups = new List<string>();
            Tuple<int, int> cooling_range = new Tuple<int, int>(0, 0),
                            heating_range = new Tuple<int, int>(0, 0);

            // water chiller is the only supported general type
            if (!searchedKeys.Contains("water_chiller")) return rv;

            // unit version
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-lownoise-standard")) setups.Add("°");
            // A search can ask for both families, in which case both setups are passed to
            // FindUnitRange.
            if (searchedKeys.Contains("version-highefficiency") || searchedKeys.Contains("version-lownoise-highefficiency")) setups.Add("A");

            // unit type
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency")) units.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency")) units.Add("L");

            // ranges
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                cooling_range = new Tuple<int, int>((int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)),
                                                    (int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)));
            // The capacity asked, plus or minus its tolerance percent, is truncated to integers;
            // for example, 100 at 10% gives a range of 90 to 110. A mode with no capacity asked
            // keeps the range 0 to 0.
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                heating_range = new Tuple<int, int>((int)((double)referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100d)),
                                                    (int)((double)referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100d)));

            // unit size
            sizes = FindUnitRange(unitCode, setups.ToArray(),
                                  cooling_range,
                                  heating_range);
            // No matching sizes gives an empty list, the same as an unsupported search.
            if (sizes == null || sizes.Rows.Count == 0) return rv;

            // final configuration
            List<string> options = unitConfig.GetChosenOptions();
            foreach (DataRow r in sizes.Rows)
            {
                // Assumes the size is the first option in the chosen options. The list is changed
                // in place for each row, so options not overwritten here keep the values of the
                // current configuration.
                options[0] = r["Size"].ToString();
                options[unitConfig.GetKeyIndex("version")] = r["Version"].ToString();

                foreach (string u in units)
                {
                    options[unitConfig.GetKeyIndex("setup")] = u;
                    // Each setup value is checked separately; a row gives one entry for each valid
                    // setup value.
                    if (unitConfig.CheckConfiguration(options))
                        rv.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
                }
            }

            return rv;
        }

        /// <summary>
        /// B is compared in millimetres. maxLength is in metres for metric systems (3 gives 3000)
        /// and in feet otherwise (10 gives 3048). A B of 0 means no dimension is loaded and is
        /// never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int b = DS.GeneralData.Dimensions.B;

            if (b == 0)
                return false;

            if (MySession.Current.AppSystem.IsMetricLength())
                return b > maxLength * 1000;
            else
                return b > maxLength * 304.8;
        }

        /// <summary>
        /// Returns null before any data or engine exists. Otherwise it passes the cooling and
        /// heating capacities, the inlet and outlet temperatures of both exchangers, the circuit
        /// and compressor counts and the connections to the shared document builder.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
                return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
                DS.Results.Cooling.Capacity,
                DS.Results.Cooling.OuterExchanger.InletTemperature,
                DS.Results.Cooling.OuterExchanger.OutletTemperature,
                DS.Results.Cooling.InnerExchanger.InletTemperature,
                DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity,
                DS.Results.Heating.InnerExchanger.InletTemperature,
                DS.Results.Heating.InnerExchanger.OutletTemperature,
                DS.Results.Heating.OuterExchanger.InletTemperature,
                DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber,
                DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.OuterExchanger.Connections(),
                DS.GeneralData.InnerExchanger.Connections(),
                mSystem_converter);
        }

        /// <summary>
        /// In warning mode, it returns only the valve alert, when a requested cooling or heating
        /// run has a user-side outlet below 4.0. Otherwise it returns only the IPLV table, which is
        /// added when EERs 1 to 4 are all non-zero. The EERs array must already be loaded by
        /// GetUnitData.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> rv = new List<baseElement>();
            if (DS == null) return rv;

            // alert_valveX
            if (warningOnly)
            {
                if ((DS.Results.Cooling.ToDo && DS.Results.Cooling.InnerExchanger.OutletTemperature < 4.0) ||
                    (DS.Results.Heating.ToDo && DS.Results.Heating.InnerExchanger.OutletTemperature < 4.0))
                    rv.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
                return rv;
            }

            // IPLV table
            if (EERs[1] != 0 && EERs[2] != 0 && EERs[3] != 0 && EERs[4] != 0)
            {
                // One converter formats every cell and header in the chosen measurement system and
                // language.
                FloatingDot eer = new FloatingDot();
                eer.SetConversions(mSystem_converter);
                eer.SetLocalization(language);
                eer.ParseCertifications(DS.Certifications);

                // blank table
                Table t = new Table(GetLocalizedString(ResourceManagers.Selection, "PartLoad_TitleIPLV", language));
                TableRow tr;
                t.Margin = new Padding(0, 0, 0, 25);
                t.BorderedRows = true;
                t.ShowHeaderText = true;

                t.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                t.Columns.Add(new TableTextColumn("water", 25, StringAlignment.Center));
                t.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                t.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

                t.Columns[0].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                t.Columns[0].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);

                // Converting 1 only sets the unit so that the header can take its symbol; the
                // value is not shown.
                eer.Convert(1, FloatingDot.Units.WaterTemperature);
                t.Columns[1].HeaderText = GetLocalizedString(ResourceManagers.Selection, "tempWaterIn", language);
                t.Columns[1].HeaderUnit = eer.Symbol;

                t.Columns[2].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                t.Columns[2].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);

                eer.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                t.Columns[3].HeaderText = GetLocalizedString(ResourceManagers.Selection, "EER", language);
                t.Columns[3].HeaderUnit = eer.Symbol;

                // filling in
                tr = t.NewRow();
                // Four load steps of 100, 75, 50 and 25 percent, with entering water of 30, 24.5,
                // 19 and 19 and weights of 1, 42, 45 and 12 percent, which sum to 100. Each row
                // shows the matching EERs entry.
                tr[0].Cell.Add("100");
                eer.Convert(30, FloatingDot.Units.WaterTemperature);
                tr[1].Cell.Add(eer.ToString());
                tr[2].Cell.Add("1");
                eer.Convert(EERs[1], FloatingDot.Units.CoolingCOP_chiller);
                tr[3].Cell.Add(eer.ToString());
                t.Rows.Add(tr);

                tr = t.NewRow();
                tr[0].Cell.Add("75");
                eer.Convert(24.5, FloatingDot.Units.WaterTemperature);
                tr[1].Cell.Add(eer.ToString());
                tr[2].Cell.Add("42");
                eer.Convert(EERs[2], FloatingDot.Units.CoolingCOP_chiller);
                tr[3].Cell.Add(eer.ToString());
                t.Rows.Add(tr);

                tr = t.NewRow();
                tr[0].Cell.Add("50");
                eer.Convert(19, FloatingDot.Units.WaterTemperature);
                tr[1].Cell.Add(eer.ToString());
                tr[2].Cell.Add("45");
                eer.Convert(EERs[3], FloatingDot.Units.CoolingCOP_chiller);
                tr[3].Cell.Add(eer.ToString());
                t.Rows.Add(tr);

                tr = t.NewRow();
                tr[0].Cell.Add("25");
                eer.Convert(19, FloatingDot.Units.WaterTemperature);
                tr[1].Cell.Add(eer.ToString());
                tr[2].Cell.Add("12");
                eer.Convert(EERs[4], FloatingDot.Units.CoolingCOP_chiller);
                tr[3].Cell.Add(eer.ToString());
                t.Rows.Add(tr);

                rv.Add(t);
            }

            return rv;
        }

        /// <summary>
        /// Clamps the recovery outlet control. An out-of-range value is replaced by the default of
        /// 45, not by the nearest limit; for example, 55 with heat_recovery D (maximum 50) becomes
        /// 45. The value is rounded to five decimals before comparing, so floating noise at a limit
        /// does not reset it.
        /// </summary>
        private void UpdateRecoveryTwout(control_item tbox)
        {
            double w_out_min = RECOVERY_WATER_OUT_MIN,
                   w_out_max = RECOVERY_WATER_OUT_MAX,
                   w_out = RECOVERY_WATER_OUT;
            double current_w_out = Math.Round(tbox.value, 5);

            // limit change
            if (unitConfig.IsValue("heat_recovery", "D"))
                w_out_max = 50.0;

            // value update
            if (current_w_out < w_out_min || current_w_out > w_out_max)
                tbox.value = w_out;

            // control-specific values
            tbox.minimum_value = w_out_min;
            // Limits are written after the value check, so the control ends with bounds that match
            // the value just set.
            tbox.maximum_value = w_out_max;
        }

        /// <summary>
        /// Builds the cooling inputs from the class limits and catalogue data. Heating and recovery
        /// inputs are built only when those modes are requested, and otherwise stay default. The
        /// WaterToWater engine then writes its results and messages into DS, and part-load steps
        /// follow unless the calculation mode is Standard.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater WWengine;

            // cooling
            WaterToWater.UnitInfo cInfo = new WaterToWater.UnitInfo();

            cInfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            cInfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            cInfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            cInfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            cInfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cInfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cInfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            cInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            cInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cInfo.Capacity = DS.GeneralData.Cooling.Capacity;
            cInfo.Power = DS.GeneralData.Cooling.Power;
            cInfo.Current = DS.GeneralData.Cooling.Current;
            cInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // heating
            WaterToWater.UnitInfo hInfo = new WaterToWater.UnitInfo();

            // When heating is not requested, hInfo stays a default UnitInfo, which the engine
            // receives as is.
            if (DS.Results.Heating.ToDo)
            {
                // A deep copy, so replacing the heating polynomials and envelopes leaves cInfo
                // untouched. The heating run therefore keeps the cooling exchanger limits and
                // nominal values.
                hInfo = cInfo.DeepCopy();

                hInfo.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
                hInfo.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
                hInfo.envelopes = loadEnvelopes(eCalcWhere.Heating);
            }

            // recovery
            WaterToWater.UnitInfo rInfo = new WaterToWater.UnitInfo();

            // Partial recovery (D) uses a non-reversed capacity polynomial and a Power of -1.
            // Total recovery uses a reversed polynomial and keeps the default Power.
            if (DS.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    rInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    rInfo.hasReversedPolinomial = false;
                    rInfo.Power = -1;
                }
                else
                {
                    rInfo.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    rInfo.hasReversedPolinomial = true;
                }
                rInfo.Capacity = DS.GeneralData.Recovery.Capacity;

                rInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                rInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
                rInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                rInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                rInfo.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                rInfo.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                rInfo.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // performance calculation
            WWengine = new WaterToWater(cInfo, heating: hInfo, recovery: rInfo, nominalVolt: nominalVolt, unitVolt: unitVolt, calculationRule: DS.CalculationRule);
            // Set on the engine before Run, and also passed to both part-load calculations below.
            WWengine.IsWaterReversible = true;
            WWengine.HasOptionalXP10 = hasOptionalXP10;
            WWengine.SkipStatusOnErrors = SkipStatusOnErrors;
            WWengine.Run(DS);
            DS.Messages.AddRange(WWengine.Messages);
            // Standard mode ends here, so part-load data is calculated only in other modes.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Standard)
                return;

            // load steps
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            part_load.hasOptionalXP10 = hasOptionalXP10;

            if (DS.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load step is set to the nominal cooling capacity and power before
                // the AHRI calculation uses the list.
                DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.Results.Cooling.PartLoadData,
                    DS.GeneralData.OuterExchanger.Kcoefficient,
                    DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    null, null, WWengine.IsWaterReversible,
                    partLoad.OperatingMode.Cooling);
            }
            if (DS.Results.Heating.PartLoadData.Count > 0)
            {
                DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.Results.Heating.PartLoadData,
                    DS.GeneralData.OuterExchanger.Kcoefficient,
                    DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    null, null, WWengine.IsWaterReversible,
                    partLoad.OperatingMode.Heating);
            }
        }

        /// <summary>
        /// Maps the requested type to a polynomial table and a modifier derived from the water
        /// temperatures already in DS. Heating capacity and heating absorbed power read the cooling
        /// tables with a heating source-side modifier. Cooling and partial recovery use the cooling
        /// source side, and total recovery uses the recovery exchanger in heating mode.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] rv; Tuple<string, string> searches;
            double modifier;

            // Calling this also resets a private engine to its current code, which leaves it
            // unchanged.
            searches = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.HeatingCapacity:
                    // The type is replaced, so LoadPolynomial receives a cooling type and the
                    // heating difference is carried only by the modifier.
                    unitType = ePolyType.CoolingCapacity;
                    modifier = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                           DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                                           HEATING_GEO_WATER_DT,
                                                                           DS.Results.Heating.OuterExchanger.ThermalStep,
                                                                           OperatingMode.Heating);
                    break;
                case ePolyType.HeatingAbsorbed:
                    unitType = ePolyType.CoolingAbsorbed;
                    modifier = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                           DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                                           HEATING_GEO_WATER_DT,
                                                                           DS.Results.Heating.OuterExchanger.ThermalStep,
                                                                           OperatingMode.Heating);
                    break;
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                    modifier = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature,
                                                                           DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                                                           COOLING_GEO_WATER_DT,
                                                                           DS.Results.Cooling.OuterExchanger.ThermalStep,
                                                                           OperatingMode.Cooling);
                    break;
                case ePolyType.TotalRecoveryCapacity:
                    modifier = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Recovery.InnerExchanger.InletTemperature,
                                                                           DS.Results.Recovery.InnerExchanger.OutletTemperature,
                                                                           RECOVERY_WATER_DT,
                                                                           DS.Results.Recovery.InnerExchanger.ThermalStep,
                                                                           OperatingMode.Heating);
                    break;
                default:
                    // Any other type passes NaN as the modifier to LoadPolynomial.
                    modifier = double.NaN;
                    break;
            }

            rv = LoadPolynomial(unitCode, unitConfig.GetKey("size"),
                                searches.Item1, searches.Item2,
                                unitType, 0, modifier);

            return rv;
        }

        /// <summary>
        /// Loads all available envelopes for calculations
        /// </summary>
        /// <param name="useAs">The envelope-set to use for calculations</param>
        private List<Envelope> loadEnvelopes(eCalcWhere useAs)
        {
            // The fourth argument is always Cooling; only useAs changes with the caller, choosing
            // whether the set is used for cooling or heating.
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, eCalcWhere.Cooling, useAs);
        }
    }
}
