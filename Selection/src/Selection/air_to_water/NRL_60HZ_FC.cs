/*
 * Builds and calculates the selection data for a 60 Hz air-cooled chiller with free cooling. One
 * of the two Init overloads must run first: it sets up the configuration engine, and Setup then
 * fixes the temperature limits and the thermostatic valve table. GetUnitData loads rated data into
 * ke once per commercial code, picks pumps, a drawing and plumbing data, and can then run
 * calcWorkingModes, which feeds polynomial coefficients and envelopes to an AirToWater
 * calculation. The flags showValveChange, set by loadEnvelopes, and DCPXon, set after each
 * calculation, are read later by GetNotes. GetNotes also relies on unitVersion, which only a full
 * GetUnitData load sets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using PageDocument.Charting;

namespace Selection.air_to_water
{
    internal class NRL_60HZ_FC : _Base
    {
        #region "Variables"
        /// <summary>
        /// Commercial code of the last full load. It is reset to empty on each failure path in
        /// GetUnitData, so the next call with the same code loads everything again instead of
        /// reusing partial data.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Three curve slots. Slot 0 takes curve "1" read in GetNotes. Slots 1 and 2 take pump
        /// curves "8" and "9" read in GetUnitData, and calcWorkingModes then uses them for the
        /// cooling and free-cooling sides.
        /// </summary>
        private Generic.ISDIAGRAMS[] DVC = new Generic.ISDIAGRAMS[3];
        /// <summary>
        /// Database search version read on each full load and reused for curve and rated-data
        /// lookups.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Supply voltage chosen from the power_supply key; it is passed to the pump list and to
        /// the AirToWater calculation.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Set in the same switch as unitVolt and always equal to it.
        /// </summary>
        private int nominalVolt;

        /// <summary>
        /// Checking mode changes the outlet temperature limits in UpdateCoolTwout.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Written by loadEnvelopes and read by GetNotes, so the alert follows the most recent
        /// envelope build.
        /// </summary>
        private bool showValveChange;

        /// <summary>
        /// Filled in Setup with three entries keyed by application code; UpdateCoolTwout and
        /// loadEnvelopes look them up with Find.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        #endregion

        /// <summary>
        /// Creates a new engine from unit_code, but unitCode stays fixed, so curve, pump and
        /// rated-data lookups always use the same key whatever code is passed.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NRL_60HZ";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // In checking mode the configuration engine is bound to matches.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // False means this class owns the engine, so GetUnitData, UpdateOptions and
            // GetEnvelopes push each commercial code they receive into it.
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Reverse of the first overload: the selection type is read back from the engine's
        /// BindToMatches flag instead of being passed in.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NRL_60HZ";
            // A linked engine already carries its commercial code, so later calls never overwrite
            // it.
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            // True stops every method here from assigning a commercial code to the shared engine.
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Limits are in °C. The free-cooling values are computed from the cooling ones, so the
        /// cooling assignments must come first.
        /// </summary>
        private void Setup()
        {
            // The air range -10 to 44 matches the bottom and the peak of the cooling envelope
            // built in loadEnvelopes.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 44;
            COOLING_AIR = 35;

            // The outlet range -6 to 18 matches the x extent of the cooling envelope;
            // UpdateCoolTwout uses these as its default limits.
            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.7;

            // The rise limits are passed to calcWorkingModes as DT_min and DT_max, and 5.56 is the
            // rated rise.
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;

            // Derived limits: free-cooling water inlet range is -6+3 = -3 to 18+10 = 28, so the
            // air maximum below is 28-2 = 26.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;

            // 2 is the rated free-cooling air temperature used for the reference data and the
            // calculation.
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;


            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
            UnitInfo.DisableEN14511 = true;

            // Starts cleared; only an envelope build with valve X and a low requested outlet sets
            // it.
            showValveChange = false;
            // Valve table used by limits and envelopes, looked up by application code.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }
        /// <summary>
        /// Returns true when ke holds no error messages afterwards. With CalculateToo false, only
        /// the data is loaded and calcWorkingModes is skipped. Either way, unitDS is replaced by ke
        /// on return.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Results are cached per commercial code. On a repeat call only the working data is
            // cleared and recalculated, and pump selections from the earlier load are kept. Any
            // message left on ke after the copy stops this path.
            if (oldComCode == unitDS.CommercialCode)
            {
                // The engine gets the code again, because UpdateOptions or GetEnvelopes may have
                // set another code on it since the last load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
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
                // ke takes the caller's record, and remembering its code routes the next call with
                // the same code to the cached branch.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;
                // The size is read before the parse check below, so it is set even when loading
                // then stops.
                ke.UnitSize = unitConfig.GetKey("size");
                // A commercial code that cannot be parsed ends loading before any data is touched.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // The version is read only once the code has parsed.
                unitVersion = unitConfig.ReadDbSearchVersion();

                ke.ClearData();

                // Supply key "6" gives 230 V and "8" gives 575 V; any other value, including an
                // empty key, falls back to 460 V.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "6":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "8":
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                //Rated Capacities and Performances
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), new double[] { COOLING_WATER_DT, COOLING_WATER_DT, 5, 5 }, new double[] { 9.48, 9.5, 42.5, 52.5 }))
                {
                    // Rated data must load; failure is a non-clearable error.
                    ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.DataLoading, Clearable = false });
                    // Clearing the cached code makes the next call retry the whole load instead of
                    // trusting partly loaded data.
                    oldComCode = string.Empty;
                    return false;
                }

                // Rated cooling point: air 35, water 12.26 in and 6.7 out.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Rated inlet is outlet plus the rated rise: 6.7 + 5.56 = 12.26.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Free-cooling references take the rated air of 2 and the derived air maximum of
                // 26.
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                //Pumps
                string plumb = unitConfig.GetKey("plumbing");
                // Only these four plumbing codes read the two pump curves into DVC[1] and DVC[2].
                if (plumb == "03" || plumb == "04" || plumb == "P3" || plumb == "P4")
                {
                    // Both pump curves must load, or the unit is rejected with a pump pressure
                    // message.
                    if (!Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[1], "8")
                        || !Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[2], "9"))
                    {
                        // A failure on either curve adds this message and ends the load. The ||
                        // short-circuits, so curve "9" is not read when curve "8" fails.
                        ke.Messages.Add(new Generic.CalculationMessage() { @where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.EffectivePressure_Pump });
                        oldComCode = string.Empty;
                        return false;
                    }
                }

                //Dimension
                if (unitConfig.IsSizeEqualToOrLessThan("035"))
                    ke.GeneralData.Dimensions.DrawingName = "Square_RecessedFans_QEe" + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                else if (unitConfig.IsSizeEqualToOrLessThan("075"))
                    ke.GeneralData.Dimensions.DrawingName = "Square_InlineFans_QEe" + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                else if (unitConfig.IsSizeEqualToOrLessThan("125"))
                {
                    // The non-short-circuit | evaluates both checks; the result is the same as ||.
                    // Sizes above 075 up to 125 get exposed fans only in versions A or E.
                    if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
                        ke.GeneralData.Dimensions.DrawingName = "Square_ExposedFans_QEe" + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                    else
                        ke.GeneralData.Dimensions.DrawingName = "Square_InlineFans_QEe" + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                }
                else
                    ke.GeneralData.Dimensions.DrawingName = "Square_ExposedFans_QEe" + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";

                //Load Plumbing data
                loadPlumbingData();

                // Coil options R and S have their empty and working weights zeroed.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Cleared before the optional calculation, so a data-only call never keeps the DCPX
            // note from an earlier calculation.
            DCPXon = false;
            if (CalculateToo)
                calcWorkingModes();

            // Order matters: IPLV takes the value the calculation stored in ESEER, and only then
            // is ESEER cleared. Swapping the two lines would always give IPLV = 0.
            unitDS.GeneralData.Cooling.IPLV = unitDS.GeneralData.Cooling.ESEER;
            unitDS.GeneralData.Cooling.ESEER = 0;

            // Sizes 080 and above drop the AHRI-air-550 certification.
            if (unitConfig.IsSizeEqualToOrGreaterThan("080"))
                ke.Certifications = Generic.RemoveCertification(ke.Certifications, "AHRI-air-550");

            // The caller's record becomes ke, so it receives everything loaded or calculated
            // above.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }
        /// <summary>
        /// This unit never offers part-load calculation.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }
        /// <summary>
        /// Only the first control is read, as the water outlet control; an empty list makes
        /// ctrls[0] throw.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTwout(ctrls[0]);
        }
        /// <summary>
        /// The extra parameters are ignored; envelopes come from the engine's current application
        /// key.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;
            // When a linked engine holds a different code, the base envelopes are returned
            // instead.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }
        /// <summary>
        /// Returns null until a unit has been loaded; | evaluates both null tests, which is
        /// harmless here.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke is null | unitConfig is null)
                return null;

            // The plumbing argument is the key name "plumbing" only when plumbing is not "00", and
            // null otherwise.
            return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false,
                    ke.Results.Cooling.Capacity,
                    ke.Results.Cooling.AirExchanger.DryTemperature,
                    ke.Results.Cooling.WaterExchanger.InletTemperature,
                    ke.Results.Cooling.WaterExchanger.OutletTemperature,

                    ke.Results.FreeCooling.Capacity,
                    ke.Results.FreeCooling.AirExchanger.DryTemperature,
                    ke.Results.FreeCooling.WaterExchanger.InletTemperature,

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
        /// <summary>
        /// With warningOnly, returns at most two alert texts; otherwise returns the part-load table
        /// or nothing.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> result = new List<baseElement>();
            // No loaded unit means no notes; an empty list is returned, never null.
            if (ke is null)
                return result;

            if (warningOnly)
            {
                if (showValveChange)
                    result.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));

                // DCPXon reflects the last calcWorkingModes run.
                if (DCPXon)
                    result.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            }
            else
            {
                // The part-load table is added only when curve "1" for this size and version can
                // be read; otherwise the notes list stays empty.
                if (Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[0], "1"))
                {
                    // One converter handles every unit symbol and value in the table, following
                    // the chosen measurement system and language.
                    FloatingDot t = new FloatingDot();
                    t.SetConversions(mSystem_converter);
                    t.SetLocalization(language);
                    t.ParseCertifications(ke.Certifications);

                    // Cooling
                    Table tabCooling = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    tabCooling.Margin = new Padding(0, 0, 0, 25);
                    tabCooling.BorderedRows = true;
                    tabCooling.ShowHeaderText = true;

                    tabCooling.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                    tabCooling.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                    tabCooling.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                    tabCooling.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

                    tabCooling.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tabCooling.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting the value 1 here only serves to fetch the unit symbol for the
                    // column header.
                    t.Convert(1, FloatingDot.Units.AirTemperature);
                    tabCooling.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    tabCooling.Columns[1].HeaderUnit = t.Symbol;
                    tabCooling.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tabCooling.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    t.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    tabCooling.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    tabCooling.Columns[3].HeaderUnit = t.Symbol;

                    // The part-load rows use fixed load steps, air temperatures and weights (1,
                    // 42, 45, 12). The EER values come from C[1,2,1] to C[1,2,4] of the curve read
                    // into DVC[0].
                    TableRow tabRow = tabCooling.NewRow();

                    tabRow[0].Cell.Add("100");
                    // 35 is the rated cooling air temperature, COOLING_AIR, which pairs with the
                    // full-load row.
                    t.Convert(35, FloatingDot.Units.AirTemperature);
                    tabRow[1].Cell.Add(t.ToString());
                    tabRow[2].Cell.Add("1");
                    t.Convert(DVC[0].Curv.C[1, 2, 1], FloatingDot.Units.CoolingCOP_chiller);
                    tabRow[3].Cell.Add(t.ToString());
                    tabCooling.Rows.Add(tabRow);

                    tabRow = tabCooling.NewRow();

                    tabRow[0].Cell.Add("75");
                    t.Convert(26.65, FloatingDot.Units.AirTemperature);
                    tabRow[1].Cell.Add(t.ToString());
                    tabRow[2].Cell.Add("42");
                    t.Convert(DVC[0].Curv.C[1, 2, 2], FloatingDot.Units.CoolingCOP_chiller);
                    tabRow[3].Cell.Add(t.ToString());
                    tabCooling.Rows.Add(tabRow);

                    tabRow = tabCooling.NewRow();

                    tabRow[0].Cell.Add("50");
                    t.Convert(18.35, FloatingDot.Units.AirTemperature);
                    tabRow[1].Cell.Add(t.ToString());
                    tabRow[2].Cell.Add("45");
                    t.Convert(DVC[0].Curv.C[1, 2, 3], FloatingDot.Units.CoolingCOP_chiller);
                    tabRow[3].Cell.Add(t.ToString());
                    tabCooling.Rows.Add(tabRow);

                    tabRow = tabCooling.NewRow();

                    tabRow[0].Cell.Add("25");
                    t.Convert(12.8, FloatingDot.Units.AirTemperature);
                    tabRow[1].Cell.Add(t.ToString());
                    tabRow[2].Cell.Add("12");
                    t.Convert(DVC[0].Curv.C[1, 2, 4], FloatingDot.Units.CoolingCOP_chiller);
                    tabRow[3].Cell.Add(t.ToString());
                    tabCooling.Rows.Add(tabRow);

                    result.Add(tabCooling);
                }
            }

            return result;
        }
        /// <summary>
        /// Lists the models that match the searched keys. Each model is built by trying every size,
        /// the requested versions, every fan group and every application on one option list.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();

            List<string> unitVersions = new List<string>();

            // Only free-cooling searches for versions A or E can return models; any other search
            // returns an empty list.
            if (!searchedKeys.Contains("air_freecooling"))
                return result;

            // Key "version-highefficiency" maps to version A and "version-lownoise-highefficiency"
            // to version E; both can be requested together.
            if (searchedKeys.Contains("version-highefficiency")) unitVersions.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) unitVersions.Add("E");

            if (unitVersions.Count == 0)
                return result;

            // config is edited in place on every pass, so each check sees the size, version, fan
            // group and application set just before it.
            var config = unitConfig.GetChosenOptions();
            bool found = false;
            foreach (string size in unitConfig.ReadSizeList())
            {
                // Position 0 of the option list is the size key.
                config[0] = size;

                foreach (string vers in unitVersions)
                {
                    // Key positions are looked up by name, while the size is assumed to sit at
                    // index 0.
                    config[unitConfig.GetKeyIndex("version")] = vers;

                    foreach (string fgrp in unitConfig.GetKeyOptionList("fan_group"))
                    {
                        // found is reset for each fan group, so each size/version/fan group
                        // combination is listed at most once: the first application that passes
                        // the configuration and envelope check wins.
                        found = false;

                        config[unitConfig.GetKeyIndex("fan_group")] = fgrp;
                        foreach (string app in unitConfig.GetKeyOptionList("application"))
                        {
                            if (found) break;
                            config[unitConfig.GetKeyIndex("application")] = app;
                            // A combination is listed only if the engine accepts it and the
                            // reference outlet temperature falls within the x range of that
                            // application's cooling envelope.
                            if (unitConfig.CheckConfiguration(config))
                                if (loadEnvelopes(config[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                                {
                                    // The model name is the unit name followed by every option
                                    // value joined with no separator.
                                    result.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", config.ToArray())));
                                    found = true;
                                }
                        }
                    }
                }
            }
            return result;
        }

        #region "_Private"
        /// <summary>
        /// Sets the outlet temperature range on the control and resets an out-of-range value. In
        /// Selection mode the range stays -6 to 18 with default 6.7. In Checking mode, applications
        /// "°", or X with heat recovery D, raise the minimum to 4, so a value of 2 becomes 6.7.
        /// Application Y sets both the maximum and the default to its valve's first slicer.
        /// </summary>
        private void UpdateCoolTwout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double defaultValue = COOLING_WATER_OUT;
            // Rounding to 5 decimals keeps tiny floating-point noise from pushing a limit value
            // out of range.
            double valori = Math.Round(tbox.value, 5);
            if (selType == Generic.eSelectionType.Checking)
            {
                if (unitConfig.IsValue("application", "X") && unitConfig.IsValue("heat_recovery", "D"))
                    min = 4;
                // For Y, a value above the slicer becomes the slicer itself, because the default
                // was set to the same value.
                if (unitConfig.IsValue("application", "Y"))
                    max = defaultValue = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                if (unitConfig.IsValue("application", "°"))
                    min = 4;
            }

            // An out-of-range value is replaced by the default, not clamped to the nearest limit.
            if (valori < min | valori > max)
                tbox.value = defaultValue;

            // Limits are written after the value check, so the control always ends with the range
            // used for that check.
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }
        /// <summary>
        /// Needs a prior full load, because it reads ke's general data, pump lists and the pump
        /// curves in DVC. It runs one AirToWater calculation over the cooling and free-cooling
        /// sides and writes its results back into ke.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater EV;

            //cooling
            AirToWater.UnitInfo coolUnit = new AirToWater.UnitInfo();
            AirToWater.UnitInfo freeUnit = new AirToWater.UnitInfo();

            coolUnit.WaterOut_temperature = COOLING_WATER_OUT;
            coolUnit.DT = COOLING_WATER_DT;
            coolUnit.DT_min = COOLING_WATER_DT_MIN;
            coolUnit.DT_max = COOLING_WATER_DT_MAX;
            // With pumps, the hydraulic coefficient comes from the cooling pump curve read into
            // DVC[1]; without pumps, the water exchanger value is used.
            if (ke.Results.Cooling.Pumps.Count > 0)
                coolUnit.Kcoefficient = Calculator.CalcKcoeff((int)DVC[1].Curv.C[1, 1, 1], DVC[1].Curv.C[1, 2, 1]);
            else
                coolUnit.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            // Flow limits come from the water exchanger's minimum and maximum flow.
            coolUnit.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolUnit.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolUnit.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolUnit.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            coolUnit.Capacity = ke.GeneralData.Cooling.Capacity;
            coolUnit.Power = ke.GeneralData.Cooling.Power;
            coolUnit.Current = ke.GeneralData.Cooling.Current;
            coolUnit.Air_temperature = COOLING_AIR;
            coolUnit.DCPsetpoint = 10;
            // Envelopes are built for the current application, so this call also refreshes
            // showValveChange.
            coolUnit.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
            // The rule is stored on ke first and then handed to the calculation below.
            ke.CalculationRule = Calculator.CalculationRules.none;

            // The free-cooling side uses the second pump curve, DVC[2], in the same way.
            if (ke.Results.FreeCooling.Pumps.Count > 0)
                freeUnit.Kcoefficient = Calculator.CalcKcoeff((int)DVC[2].Curv.C[1, 1, 1], DVC[2].Curv.C[1, 2, 1]);
            else
                freeUnit.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            freeUnit.Capacity = ke.GeneralData.FreeCooling.Capacity;
            // The free-cooling power is passed as fan power.
            freeUnit.FanPower = ke.GeneralData.FreeCooling.Power;
            freeUnit.Air_temperature = FREECOOLING_AIR;
            // The free-cooling water value is passed in the outlet field.
            freeUnit.WaterOut_temperature = FREECOOLING_WATER_IN;
            freeUnit.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);
            freeUnit.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);

            EV = new AirToWater(coolUnit, freeUnit, null, null, nominalVolt, unitVolt, ke.CalculationRule);
            // The base-class setting is copied so the calculation follows the same error handling.
            EV.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run writes its results into ke; DCPX state and messages are read afterwards.
            EV.Run(ke);

            DCPXon = EV.IsDCPactive;
            // Maximum-water-flow-on-pump messages from the calculation are dropped; all other
            // messages are kept.
            ke.Messages.AddRange(EV.Messages.Where(o => o.message != Generic.eCalcMessages.MaxWaterFlow_Pump).ToList());
        }
        /// <summary>
        /// Returns ten coefficients divided by 1000. An unlisted type leaves all ten at zero. For
        /// cooling capacity and absorbed power, the base set is overwritten when the size is above
        /// 035 and the version is E.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double[] coeff = new double[10];

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                    coeff[0] = 1186.37428918913;
                    coeff[1] = 27.479968978547;
                    coeff[2] = -2.83311624826233;
                    coeff[3] = 0.464104756564994;
                    coeff[4] = 0.0223873056565454;
                    coeff[5] = -0.335704606556117;
                    coeff[6] = -0.0139506635144594;
                    coeff[7] = -0.000111532311179156;
                    coeff[8] = -0.0003258992215179;
                    coeff[9] = 0.00259845148939518;
                    // Sizes above 035 in version E use their own capacity coefficients.
                    if (unitConfig.IsSizeGreaterThan("035") & unitConfig.IsValue("version", "E"))
                    {
                        coeff[0] = 1230.53020404231;
                        coeff[1] = 41.791442303753;
                        coeff[2] = -25.8655387023733;
                        coeff[3] = 0.208777493679238;
                        coeff[4] = -0.201964369485873;
                        coeff[5] = 0.528765995606891;
                        coeff[6] = -0.00526245999585591;
                        coeff[7] = 0.000730973170650038;
                        coeff[8] = -0.000797817932745706;
                        coeff[9] = -0.00524444443919264;
                    }
                    break;
                case Generic.ePolyType.CoolingAbsorbed:
                    coeff[0] = 630.890681895341;
                    coeff[1] = 9.19166202221348;
                    coeff[2] = -3.11566584076076;
                    coeff[3] = 0.0027815336087344;
                    coeff[4] = -0.00562616020684312;
                    coeff[5] = 0.416969239279758;
                    coeff[6] = -0.000158451089804721;
                    coeff[7] = 3.76671358211005E-05;
                    coeff[8] = 7.40031211981769E-05;
                    coeff[9] = -0.002246037751503;
                    // Same override rule as the capacity set above.
                    if (unitConfig.IsSizeGreaterThan("035") & unitConfig.IsValue("version", "E"))
                    {
                        coeff[0] = 519.786990273254;
                        coeff[1] = 1.12417182910501;
                        coeff[2] = 26.6035893560681;
                        coeff[3] = 0.0111292961793247;
                        coeff[4] = 0.0341199942420396;
                        coeff[5] = -0.622852293505578;
                        coeff[6] = 0.00033929764892342;
                        coeff[7] = -0.00116841265355377;
                        coeff[8] = 0.00286396181335105;
                        coeff[9] = 0.00634074073759165;
                    }
                    break;
                case Generic.ePolyType.FreeCoolingCapacity_AirMode:
                    // Version A has its own free-cooling coefficients; every other version uses
                    // the second set.
                    if (unitConfig.IsValue("version", "A"))
                    {
                        coeff[0] = -0.891937103556104;
                        coeff[1] = 75.3533806103411;
                        coeff[2] = -75.6161637151739;
                        coeff[3] = 0.0924619087628341;
                        coeff[4] = -0.22366754846486;
                        coeff[5] = 0.0967731468760868;
                        coeff[6] = 0.000345973684173168;
                        coeff[7] = 0.000295677152512164;
                        coeff[8] = 0.00416197391037648;
                        coeff[9] = -0.00103706686687356;
                    }
                    else
                    {
                        coeff[0] = -0.605616884917969;
                        coeff[1] = 75.2738196876885;
                        coeff[2] = -75.52495418294;
                        coeff[3] = 0.0977014755503283;
                        coeff[4] = -0.22459676722342;
                        coeff[5] = 0.0939180727092854;
                        coeff[6] = 0.000258516231388859;
                        coeff[7] = 0.000256558832442291;
                        coeff[8] = 0.00420322839253567;
                        coeff[9] = -0.0012746157336224;
                    }
                    break;
            }

            // Every table is stored scaled by 1000 and divided here, e.g. 1186.37428918913 becomes
            // 1.18637428918913. New coefficient sets must be entered in the same scaled form.
            for (int i = 0; i <= 9; i++)
                coeff[i] = coeff[i] / 1000.0;

            return coeff;
        }
        /// <summary>
        /// Loads the pump list and adds each pump's maximum current to the electrical ratings. For
        /// example, FLA 100 with two pumps of 3.2 A gives 106.4, while an MOP of 0 stays 0.
        /// </summary>
        private void loadPlumbingData()
        {
            // Units without plumbing ("00") get no pump list and no pump current added.
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            // The pump list depends on size, plumbing code and unitVolt, so the power supply
            // switch must run before this call.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            // Free cooling gets its own deep copy, so its pump operating points can change without
            // altering the cooling pump list.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            foreach (pumpData pump in ke.Results.Cooling.Pumps)
            {
                // Pump current is added only to electrical ratings that are present (greater than
                // zero); a zero rating stays zero rather than becoming the pump current alone.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.MCA > 0)
                    ke.GeneralData.Electrics.MCA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.MOP > 0)
                    ke.GeneralData.Electrics.MOP += pump.MaximumInputCurrent;
            }

            // A missing pump match adds a non-clearable message but does not stop loading;
            // GetUnitData's final error check reports it.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }
        #endregion

        #region "Envelopes"
        /// <summary>
        /// Uses the application currently set on the engine.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("application"), operationMode);
        }
        /// <summary>
        /// Builds the envelope for one mode: a single fixed polygon, which for cooling is then cut
        /// or marked according to the application's valve.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitApplication, Generic.eCalcWhere operationMode)
        {
            List<Envelope> allEnvelopes = new List<Envelope>();
            Envelope env;
            ThermostaticValve val = tValves.Find(unitApplication);
            // The flag is reset on every envelope load, so the valve-change warning in GetNotes
            // reflects only the latest envelope build.
            showValveChange = false;

            if (operationMode == Generic.eCalcWhere.FreeCooling)
            {
                env = new Envelope();
                // Free-cooling envelope corners with the derived limits: (-3,-20), (-3,-5),
                // (28,26), (28,-20). Water inlet is on x and air is on y.
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                // Both envelopes are tagged "std" and typed Standard.
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                allEnvelopes.Add(env, Generic.eCalcWhere.FreeCooling);
            }
            else
            {
                env = new Envelope();
                // Cooling envelope: water outlet on x from -6 to 18, and air on y from -10 up to a
                // top edge that peaks at 44 between outlets 0 and 7.
                env.Add(-6, -10);
                env.Add(-6, 36);
                env.Add(0, 44);
                env.Add(7, 44);
                env.Add(18, 42);
                env.Add(18, -10);
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                allEnvelopes.Add(env, Generic.eCalcWhere.Cooling);

                // The list holds only the cooling envelope at this point, so the loop runs once.
                foreach (Envelope e in allEnvelopes)
                {
                    // The ke null test means a build made before any unit is loaded, such as from
                    // GetAvailableUnits, always takes the split branch.
                    if (val.Name == "X" && ke != null)
                    {
                        // With valve X and a requested outlet below the valve's first slicer, the
                        // envelope is drawn dashed and unfilled instead of split, and the warning
                        // is raised.
                        if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < val.Slicers[0])
                        {
                            e.BorderDashStyle = DashStyleType.Dash;
                            e.Fill = false;
                            showValveChange = true;
                        }
                        else
                            e.SplitFromXvalue(val.Slicers, val.EnvelopeIndex);
                    }
                    else
                        e.SplitFromXvalue(val.Slicers, val.EnvelopeIndex);
                }
            }

            return allEnvelopes;
        }
        #endregion
    }
}
