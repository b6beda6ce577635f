/*
 * Selects and calculates a water-to-water cooling and heating unit from a configuration engine.
 * Init binds an engine, and Setup fills the default temperature ranges, the unit info and three
 * thermostatic valves. GetUnitData loads the data set for a commercial code once and caches it by
 * code in oldComCode. When asked, it then runs calcWorkingModes, which feeds polynomials,
 * exchanger limits and envelopes into a WaterToWater calculator and then into the part-load
 * calculation. The loaded data set DS and the EERs array are shared state read later by IsTooLong,
 * TechnicalDocument and GetNotes, so an Init overload and then GetUnitData must run before those
 * return data. The valve chosen by the application option cuts or dashes the envelopes and also
 * limits the user outlet temperature control.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using PageDocument.Charting;
using static PageDocument.Document;
using zentaVio;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    internal class BXW_1804_60HZ_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data DS currently holds; empty means nothing is cached. It is
        /// cleared before a reload and set only after every load step succeeds, so a failed load
        /// forces a fresh load on the next call.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages come from the power_supply key in GetUnitData and always hold the same
        /// value; they go to the WaterToWater calculator and to the pump lookup.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Set by both Init overloads; the shared-engine overload derives it from the engine's
        /// BindToMatches flag.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Set to true by loadEnvelopes when an X-valve envelope is drawn dashed. calcWorkingModes
        /// clears it before each run, and GetNotes reads it to add the valve alert.
        /// </summary>
        private bool showValveChange;

        /// <summary>
        /// Valves found by the application option value in loadEnvelopes and UpdateCoolUsrTwout,
        /// which use their Slicers; an application with no matching valve gets no envelope cut.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Refilled by LoadGenericDiagram on each fresh load. Index 0 can replace the cooling IPLV,
        /// and indexes 1 to 4 fill the part-load table in GetNotes, so that table needs at least
        /// five entries.
        /// </summary>
        private double[] EERs; // Efficiency Energy Rate of the unit
        /// <summary> The <see cref="_Base.Init"/> method has couse to be called before. Must not be called in four fold chiller selector! </summary>
        /// <param name="unit_code"> unit family code code. </param>
        /// <param name="sel_type"> is it a new selection or just a check? </param>
        /// <param name="commercial_code"> must be null unless a check selection: it is user's chosen configuration to check </param>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Standalone engine: isEngineLinked is false, so every other method repoints this
            // engine at the commercial code it is given before reading keys.
            unitCode = unit_code;
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // In a check selection the engine binds to matches; the shared-engine overload reads
            // this flag back to derive selType.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            // Setup runs on every Init, so each Init restores the default ranges and unit info.
            Setup();
        }

        /// <summary> The <see cref="_Base.Init"/> method has couse to be called before. Will be called in four fold chiller selector! </summary>
        /// <param name="engine"> shared engine object, Configuration should contains already a set commercial code. </param>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            // Shared engine: with isEngineLinked true, GetUnitData, PolynomialSearchKeys,
            // UpdateOptions and GetEnvelopes all skip setting CommercialCode and use whatever code
            // the engine already holds.
            unitCode = engine.UnitCode;
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Normal;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        private void Setup()
        {
            // A fresh part-load calculator; calcWorkingModes uses it after the main calculation
            // unless the mode is Datasheet.
            part_load = new partLoad();

            // Cooling mode, geo side (fed to the outer exchanger): outlet 25 to 55 with default
            // 35, temperature difference 3 to 20 with default 5.
            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;

            // Cooling mode, user side (fed to the inner exchanger): outlet -10 to 18 with default
            // 7, temperature difference 3 to 15 with default 5.
            COOLING_USR_WATER_OUT_MIN = -10;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 15;
            COOLING_USR_WATER_DT = 5;

            // Heating limits reuse the cooling limits crosswise. The heating geo side takes the
            // cooling user limits (-10 to 18, difference 3 to 15), and the heating user side takes
            // the cooling geo limits (25 to 55, difference 3 to 20). These lines read the cooling
            // values above, so they must stay after them.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 5;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 5;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45.0;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5.0;

            // Recovery outlet 25 to 60 with default 50; UpdateRecoveryTwout lowers the maximum to
            // 55 when heat_recovery is T.
            RECOVERY_WATER_OUT_MIN = 25;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 50;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;

            // setup for PRINTING purpose only
            showValveChange = false;

            // Only the application values °, X and Y have a valve; loadEnvelopes treats X apart
            // from the other two.
            tValves.Add(new ThermostaticValve("°", 4.0, 1));
            tValves.Add(new ThermostaticValve("X", 4.0, 1));
            tValves.Add(new ThermostaticValve("Y", 4.0, 0));
        }
        /// <summary>
        /// Returns true when the data set, loaded and calculated if asked, holds no errors, and
        /// hands it back through unitDS. A repeated call with the same commercial code skips the
        /// database load and reuses DS, while a new code reparses, clears and reloads everything.
        /// With CalculateToo false only the load and the IPLV step run.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // Repoints a standalone engine, since PolynomialSearchKeys, UpdateOptions or
                // GetEnvelopes may have moved it to another code since the load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Cached path: unitDS is refreshed against the cached DS through
                    // ClearAndCopyDataButKeepingPumps with no database access. Messages left in DS
                    // are handed to the caller, and the call fails.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);

                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // DS becomes the caller's data set, and the cache key is cleared first, so every
                // early return below leaves nothing cached and the next call reloads.
                DS = unitDS;
                oldComCode = string.Empty;

                // check data coherence
                if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;
                // The size key is stored on DS before the parse check, so it is set even when the
                // code fails to parse.
                DS.UnitSize = unitConfig.GetKey("size");
                // A code that cannot be parsed stops here, before DS.ClearData. oldComCode is
                // only updated once the data has loaded.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return false;

                DS.ClearData();

                // Only the values 6 and 7 pick 220 or 460; any other value, an empty key included,
                // falls to 380.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "6": // 60F - 220V
                        unitVolt = 220;
                        nominalVolt = 220;
                        break;

                    case "7": // 60F - 460V
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;

                    default:  // 50F - 380V
                        unitVolt = 380;
                        nominalVolt = 380;
                        break;
                }

                // loads base data also for SL configurations
                if (!DS.LoadValues(unitConfig.GetKey("power_supply"), unitConfig.GetKey("pump_geo"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("heat_recovery"), string.Empty, unitConfig.GetKey("power_supply"), unitConfig.GetKey("version"), BuildDbVersion(new string[4] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo") }), string.Empty))
                    return false;

                // The _SP suffix is added only when the technical space is not empty, giving
                // WaterFrames_Small_SP.jpg, otherwise WaterFrames_Small.jpg.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Runs after LoadValues so that the FLA and LRA values from the loaded data are
                // present for the pump currents to be added to them.
                loadPlumbingData();

                // oldComCode is written only here, after every load step has returned, which marks
                // the cache valid for this code.
                EERs = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
                oldComCode = unitDS.CommercialCode;
            }

            // Runs on both the cached and the fresh path, so every calculation starts from the
            // loaded base data.
            if (CalculateToo)
            {
                // Recovery : application checks
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // With partial recovery D and application Y or Z, a recovery inlet below 35
                    // fails the call with TooLowInletTemp_Recovery before any calculation. For
                    // example, 30 fails, while 35 passes and only gets a note asking to check the
                    // inlet.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            // Returning here skips the unitDS = DS hand-back at the end of the
                            // method.
                            return false;
                        }

                        DS.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                calcWorkingModes();
            }

            // Setup the correct EER for the unit (termostatic valve "°" and no special pump)
            if (EERs[0] != 0 && unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
            {
                unitDS.GeneralData.Cooling.IPLV = EERs[0]; // we use as IPRF the EER of Full load, mantaining coherense with above description
            }

            // On the fresh path DS already is the caller's set; on the cached path this hands the
            // cached DS back. Messages that HasErrors does not count leave the result true.
            unitDS = DS;
            return !(DS.Messages.HasErrors());
        }

        /// <summary>
        /// Returns the model key with an empty version. An unset unit or engine, or a code that
        /// fails to parse in a standalone engine, gives two empty strings. A standalone engine is
        /// left pointing at commercialCode afterwards.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            var model = unitConfig.GetKey("model");
            var version = string.Empty; // CV units do not have a regression for each version

            return Tuple.Create(model, version);
        }

        /// <summary>
        /// ctrls must hold the cooling user outlet control at index 0 and the recovery outlet
        /// control at index 1; both are clamped against the options of the given code.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            UpdateCoolUsrTwout(ctrls[0]);
            UpdateRecoveryTwout(ctrls[1]);
        }

        /// <summary>
        /// For the code the engine holds, builds envelopes locally with parameters[0] as the outlet
        /// temperature, so at least one parameter is needed. A linked engine holding a different
        /// code falls back to the base class.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode, parameters[0]);
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists, as unit code and full configuration name, each size and version from the database
        /// range whose first valid application keeps the requested outlet temperatures inside the
        /// envelopes. Returns an empty list unless water_chiller and at least one of the two
        /// version keys are searched.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> chosenModels = new List<Tuple<string, string>>();
            DataTable subFamilyModelRange;
            List<string> versionSelectorList = new List<string>();
            List<string> versionDBList = new List<string>();
            Tuple<int, int> coolingCapRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatingCapRange = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("water_chiller")) return chosenModels;

            // The database range is queried only with the standard version °, even when only the
            // low-noise L version is searched; L takes part only in the configuration check below.
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-lownoise-standard"))
                versionDBList.Add("°");

            if (searchedKeys.Contains("version-standard")) versionSelectorList.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard")) versionSelectorList.Add("L");
            if (versionDBList.Count == 0) return chosenModels;

            // Cooling and heating capacity check for version and applications
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                coolingCapRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                                      referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                heatingCapRange = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                                                      referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));

            // A null table or a table with no rows both end the search with an empty list.
            subFamilyModelRange = FindUnitRange(unitCode, versionDBList.ToArray(), coolingCapRange, heatingCapRange);
            if (subFamilyModelRange == null) return chosenModels;
            if (subFamilyModelRange.Rows.Count == 0) return chosenModels;

            // The chosen options serve as a scratch list. Size, version and application are
            // overwritten in place for each candidate, and the other options keep their chosen
            // values.
            var configurationList = unitConfig.GetChosenOptions();
            List<Envelope> coolingEnvelopes;
            List<Envelope> heatingEnvelopes;
            var compatibleVersionFounded = false;

            foreach (DataRow tmpRow in subFamilyModelRange.Rows)
            {
                // Size is written at position 0 but read back through GetKeyIndex("size"), so both
                // address the same slot only when size is the engine's first key.
                configurationList[0] = tmpRow["Size"].ToString();

                foreach (string tmpVersion in versionSelectorList)
                {
                    configurationList[unitConfig.GetKeyIndex("version")] = tmpVersion;

                    // if this combination of versions and sizes has given no result at all (within the above cap. range), it will not get into this foreach!
                    compatibleVersionFounded = false;

                    foreach (string tmpApplication in unitConfig.GetKeyOptionList("application"))
                    {
                        // Once an application fits, the remaining ones are skipped, so each size
                        // and version pair adds at most one entry.
                        if (compatibleVersionFounded) continue;
                        configurationList[unitConfig.GetKeyIndex("application")] = tmpApplication;

                        if (unitConfig.CheckConfiguration(configurationList))
                        {
                            // Get the envelop ranges for that version with the specified capacity range
                            // to be able to check the output temperatures simultaneosly the unit's envelope limits
                            coolingEnvelopes = loadEnvelopes(configurationList[unitConfig.GetKeyIndex("size")], string.Empty, configurationList[unitConfig.GetKeyIndex("application")],
                                                             eCalcWhere.Cooling, referenceDS.Results.Cooling.InnerExchanger.OutletTemperature);
                            // DS may be null here when no data has been loaded yet; loadEnvelopes
                            // then leaves X-valve envelopes uncut.
                            heatingEnvelopes = loadEnvelopes(configurationList[unitConfig.GetKeyIndex("size")], string.Empty, configurationList[unitConfig.GetKeyIndex("application")],
                                                             eCalcWhere.Heating, referenceDS.Results.Heating.InnerExchanger.OutletTemperature);

                            // The cooling user outlet must lie in the X range of the cooling
                            // envelopes, and the heating geo outlet in the Y range of the heating
                            // envelopes.
                            if (coolingEnvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature)
                             && heatingEnvelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                            {
                                // The name is UnitName followed by every option value joined with
                                // no separator.
                                chosenModels.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configurationList.ToArray())));
                                compatibleVersionFounded = true;
                            }
                        }
                    }
                }
            }

            return chosenModels;
        }

        /// <summary>
        /// Compares dimension C with maxLength scaled by 1000 in metric mode and by 304.8
        /// otherwise, the millimetres in a metre and in a foot. For example, maxLength 3 gives
        /// limits of 3000 and 914.4. A C of zero is never too long. This needs a loaded DS.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int drawingWidth = DS.GeneralData.Dimensions.C;
            if (drawingWidth == 0) return false;

            if (MySession.Current.AppSystem.IsMetricLength()) return drawingWidth > maxLength * 1000;
            else return drawingWidth > (maxLength * 304.8);
        }

        /// <summary>
        /// Returns null before a load. A pump key name is passed only when that pump option is not
        /// °, and null is passed otherwise.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null) return null;

            return GetTechnicalDocument(language, unitConfig,
                                        "model", false,
                                        DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                        DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                                        DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                                        DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                                        unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo", DS.Results.Cooling.OuterPumps.Count, DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity, 0, 0,
                                        unitConfig.IsValue("pump_user", "°") ? null : "pump_user", DS.Results.Cooling.InnerPumps.Count, DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity, 0, 0,
                                        mSystem_converter);
        }

        /// <summary>
        /// With warningOnly, returns alert texts; otherwise it returns the part-load EER table.
        /// Returns an empty list while no data is loaded.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> toReturn = new List<baseElement>();
            if (DS == null) return toReturn;

            if (warningOnly)
            {
                // Recovery : application checks
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // Repeats the recovery condition checked in GetUnitData, so configurations
                    // that passed the inlet check there still get an operating-field alert.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        toReturn.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));

                }

                // The flag reflects envelope loads since calcWorkingModes last cleared it, so this
                // alert depends on a calculation having run.
                if (showValveChange)
                    toReturn.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
            }
            else
            {
                // The table appears only when EERs 1 to 4 are all non-zero and both pump options
                // are °, the same pump condition under which GetUnitData writes EERs[0] as the
                // IPLV.
                if (EERs[1] != 0 && EERs[2] != 0 && EERs[3] != 0 && EERs[4] != 0
                 && unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
                {
                    FloatingDot dotConverter = new FloatingDot();
                    dotConverter.SetConversions(mSystem_converter);
                    dotConverter.SetLocalization(language);
                    dotConverter.ParseCertifications(DS.Certifications);

                    Table tmpTable = new Table(GetLocalizedString(ResourceManagers.Selection, "PartLoad_TitleIPLV", language));
                    tmpTable.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                    tmpTable.BorderedRows = true;
                    tmpTable.ShowHeaderText = true;

                    tmpTable.Columns.Add(new TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    tmpTable.Columns.Add(new TableTextColumn("water", 25, System.Drawing.StringAlignment.Center));
                    tmpTable.Columns.Add(new TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    tmpTable.Columns.Add(new TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    tmpTable.Columns[0].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tmpTable.Columns[0].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting a dummy 1.0 sets the converter's unit, so its Symbol can label
                    // the header; the same step gives the EER unit below.
                    dotConverter.Convert(1.0, FloatingDot.Units.WaterTemperature);
                    tmpTable.Columns[1].HeaderText = GetLocalizedString(ResourceManagers.Selection, "tempWaterIn", language);
                    tmpTable.Columns[1].HeaderUnit = dotConverter.Symbol;
                    tmpTable.Columns[2].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tmpTable.Columns[2].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
                    dotConverter.Convert(1.0, FloatingDot.Units.CoolingCOP_chiller);
                    tmpTable.Columns[3].HeaderText = GetLocalizedString(ResourceManagers.Selection, "EER", language);
                    tmpTable.Columns[3].HeaderUnit = dotConverter.Symbol;

                    TableRow tmpRow;

                    // Four fixed steps: 100, 75, 50 and 25 percent load, water at 30, 24.5, 19 and
                    // 19, and weights 1, 42, 45 and 12, which add up to 100. The EER of each row
                    // comes from EERs[1] to EERs[4] in that order.
                    tmpRow = tmpTable.NewRow();
                    tmpRow[0].Cell.Add("100");
                    // Each temperature goes through the converter, so it prints in the session's
                    // unit system.
                    dotConverter.Convert(30, FloatingDot.Units.WaterTemperature);
                    tmpRow[1].Cell.Add(dotConverter.ToString());
                    tmpRow[2].Cell.Add("1");
                    dotConverter.Convert(EERs[1], FloatingDot.Units.CoolingCOP_chiller);
                    tmpRow[3].Cell.Add(dotConverter.ToString());
                    tmpTable.Rows.Add(tmpRow);

                    tmpRow = tmpTable.NewRow();
                    tmpRow[0].Cell.Add("75");
                    dotConverter.Convert(24.5, FloatingDot.Units.WaterTemperature);
                    tmpRow[1].Cell.Add(dotConverter.ToString());
                    tmpRow[2].Cell.Add("42");
                    dotConverter.Convert(EERs[2], FloatingDot.Units.CoolingCOP_chiller);
                    tmpRow[3].Cell.Add(dotConverter.ToString());
                    tmpTable.Rows.Add(tmpRow);

                    tmpRow = tmpTable.NewRow();
                    tmpRow[0].Cell.Add("50");
                    dotConverter.Convert(19, FloatingDot.Units.WaterTemperature);
                    tmpRow[1].Cell.Add(dotConverter.ToString());
                    tmpRow[2].Cell.Add("45");
                    dotConverter.Convert(EERs[3], FloatingDot.Units.CoolingCOP_chiller);
                    tmpRow[3].Cell.Add(dotConverter.ToString());
                    tmpTable.Rows.Add(tmpRow);

                    tmpRow = tmpTable.NewRow();
                    tmpRow[0].Cell.Add("25");
                    dotConverter.Convert(19, FloatingDot.Units.WaterTemperature);
                    tmpRow[1].Cell.Add(dotConverter.ToString());
                    tmpRow[2].Cell.Add("12");
                    dotConverter.Convert(EERs[4], FloatingDot.Units.CoolingCOP_chiller);
                    tmpRow[3].Cell.Add(dotConverter.ToString());
                    tmpTable.Rows.Add(tmpRow);

                    toReturn.Add(tmpTable);
                }
            }

            return toReturn;
        }
        #region "Control routines" ==================================================================================

        /// <summary>
        /// Sets the range of the cooling user outlet control from the application and recovery
        /// options. Application ° or recovery T raises the minimum to the first slicer of the °
        /// valve. Otherwise, application Y lowers the maximum to the Y valve's first slicer and
        /// makes it the default. Every other case keeps -10 to 18 with default 7.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double currMin = COOLING_USR_WATER_OUT_MIN;
            double currMax = COOLING_USR_WATER_OUT_MAX;
            double currDef = COOLING_USR_WATER_OUT;
            // Rounding to five places first means, for example, 18.000000001 counts as 18 and
            // stays in a range that ends at 18.
            var currTvalue = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "°") || unitConfig.IsValue("heat_recovery", "T"))
            {   // if valve different from Y and Z, temperature range is limited by basic one
                currMin = tValves.Find("°").Slicers[0];
            }
            else if (unitConfig.IsValue("application", "Y"))
            {
                currMax = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                currDef = currMax;
            }


            // A value outside the range is replaced by the default instead of being clamped, so 25
            // in a -10 to 18 range becomes 7.
            if (currTvalue < currMin | currTvalue > currMax) tbox.value = currDef;

            tbox.minimum_value = currMin;
            tbox.maximum_value = currMax;
        }

        /// <summary>
        /// Range 25 to 60, or 25 to 55 with recovery T. For example, 58 under T is reset to 50,
        /// while 58 without T is kept.
        /// </summary>
        private void UpdateRecoveryTwout(control_item tbox)
        {
            double currMin = RECOVERY_WATER_OUT_MIN;
            double currMax = RECOVERY_WATER_OUT_MAX;
            double currDef = RECOVERY_WATER_OUT;
            var currTvalue = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "T")) currMax = 55;

            if (currTvalue < currMin | currTvalue > currMax) tbox.value = currDef;

            tbox.minimum_value = currMin;
            tbox.maximum_value = currMax;
        }

        #endregion ==================================================================================================

        #region "Structural routines" ===============================================================================

        /// <summary>
        /// Builds the calculator inputs for each mode from the setup constants and the loaded DS,
        /// runs the WaterToWater calculation on DS, and then, outside Datasheet mode, runs the
        /// part-load calculation on the cooling and heating part-load lists. It needs GetUnitData
        /// to have loaded DS first.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater Unit;
            WaterToWater.UnitInfo coolingInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo heatingInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo recoveryInfo = new WaterToWater.UnitInfo();

            // Cleared here so that only envelopes loaded during this run can raise the valve
            // alert.
            showValveChange = false; // for PRINTING purpose only

            // Prepare coolingInfos
            coolingInfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            coolingInfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            coolingInfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            coolingInfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            coolingInfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            coolingInfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            coolingInfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            coolingInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            coolingInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            coolingInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            coolingInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            coolingInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            coolingInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            coolingInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // Each polynomial is looked up by an outlet water value derived from the current
            // geo-side results; see loadPolyData.
            coolingInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            coolingInfo.Capacity = DS.GeneralData.Cooling.Capacity;
            coolingInfo.Power = DS.GeneralData.Cooling.Power;
            coolingInfo.Current = DS.GeneralData.Cooling.Current;

            // The user outlet temperature decides whether an X-valve envelope is cut or drawn
            // dashed.
            coolingInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);

            // Heating and Recovery parameters are optional
            if (DS.Results.Heating.ToDo)
            {
                // Heating starts from a copy of the cooling info, keeping its exchanger settings,
                // capacity, power and current, and replaces only the polynomials and the
                // envelopes.
                heatingInfo = coolingInfo.DeepCopy();

                heatingInfo.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
                heatingInfo.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);

                heatingInfo.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.OutletTemperature);
            }

            if (DS.Results.Recovery.ToDo)
            {
                // Partial recovery D uses the partial-recovery polynomial with Power -1; every
                // other recovery value uses the total-recovery polynomial and leaves Power unset.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recoveryInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    // power is avbailable only if there is no cooling/heating simultaneously
                    recoveryInfo.Power = -1;
                }
                else
                {
                    recoveryInfo.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                }

                recoveryInfo.Capacity = DS.GeneralData.Recovery.Capacity;

                // Only the inner exchanger is filled for recovery, from the recovery constants and
                // the recovery exchanger data.
                recoveryInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
                recoveryInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryInfo.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryInfo.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryInfo.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // create the calculator 
            Unit = new WaterToWater(coolingInfo, null, heatingInfo, recoveryInfo, null, nominalVolt, unitVolt, DS.CalculationRule);
            // The same reversible flag is passed to both part-load calculations below.
            Unit.IsWaterReversible = true;
            Unit.SkipStatusOnErrors = SkipStatusOnErrors;
            Unit.Run(DS);
            DS.Messages.AddRange(Unit.Messages);
            // Datasheet mode stops after the main calculation, leaving PartLoadData without the
            // full-load row or the part-load results.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Datasheet) return; // +++++ EXIT POINT +++++

            // The keys depend only on the model, so one lookup serves both the cooling and the
            // heating part load.
            var searchedKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            if (DS.Results.Cooling.PartLoadData.Count > 0)
            {
                // Adds the Full-Load data from main calc to the PartLoad dataset
                DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;

                // Slot 0 was overwritten above with the full-load capacity and power, so the
                // part-load steps run alongside the main calculation's full-load result.
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), searchedKeys.Item1, searchedKeys.Item2,
                                         DS.Results.Cooling.PartLoadData,
                                         DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                                         DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                         DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), Unit.IsWaterReversible, partLoad.OperatingMode.Cooling);
            }

            if (DS.Results.Heating.PartLoadData.Count > 0)
            {
                // Adds the Full-Load data from main calc to the PartLoad dataset
                DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;

                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), searchedKeys.Item1, searchedKeys.Item2,
                                         DS.Results.Heating.PartLoadData,
                                         DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                                         DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                         DS.Results.Heating.OuterPumps.DeepCopy(), DS.Results.Heating.InnerPumps.DeepCopy(), Unit.IsWaterReversible, partLoad.OperatingMode.Heating);
            }
        }

        /// <summary>
        /// Builds the outlet water key from the geo-side results, then loads the polynomial for the
        /// current size and model. Cooling and both recovery types use the cooling results and the
        /// cooling geo difference; the heating types use the heating results and
        /// HEATING_GEO_WATER_DT.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double keyOutletWater;

            var searchedKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                case ePolyType.TotalRecoveryCapacity:
                    keyOutletWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature,
                                                                                 DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT,
                                                                                 DS.Results.Cooling.OuterExchanger.ThermalStep, OperatingMode.Cooling);
                    break;

                case ePolyType.HeatingCapacity:
                    // The heating types are remapped to their cooling counterparts, so the heating
                    // polynomial is found under the cooling type and told apart only by the
                    // heating key value.
                    unitType = ePolyType.CoolingCapacity;
                    keyOutletWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                                 DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT,
                                                                                 DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;

                case ePolyType.HeatingAbsorbed:
                    unitType = ePolyType.CoolingAbsorbed;
                    keyOutletWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                                 DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT,
                                                                                 DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;

                // Any other type gets NaN as its key.
                default: keyOutletWater = Double.NaN; break;
            }

            // Version 0 is fixed here; searchedKeys.Item2 is always empty for this unit.
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchedKeys.Item1, searchedKeys.Item2, unitType, 0, keyOutletWater);
        }
        /// <summary>
        /// Loads the pump lists and raises the full-load and locked-rotor currents by each pump's
        /// maximum input current. It returns at once, leaving the pump lists as loaded, when both
        /// pump options are °.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°")) return;

            DS.Results.Cooling.InnerPumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("pump_geo"), unitVolt);
            // Heating reuses the cooling pump lists, so the current loops below count only the
            // cooling lists and each pump is added once.
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            // In all heat pumps electrical data are for Cooling working mode (or the unique one!). So add the heating pump absorption if Heating is at least calculated
            foreach (pumpData tmpPump in DS.Results.Cooling.InnerPumps)
            {
                // A current is raised only when already above zero. For example, FLA 40 with two
                // pumps of 2.5 becomes 45, while an FLA of 0 stays 0.
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += tmpPump.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += tmpPump.MaximumInputCurrent;
            }
            foreach (pumpData tmpPump in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += tmpPump.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += tmpPump.MaximumInputCurrent;
            }

            // The message is not clearable, so it stays with the data set and is reported again on
            // the cached path of GetUnitData.
            if (!DS.Results.hasPumps())
                DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }
        /// <summary>
        /// Uses the configured size and application with an empty version.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode, double outletTemperature)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), string.Empty, unitConfig.GetKey("application"), operationMode, outletTemperature);
        }
        /// <summary>
        /// Loads the envelopes for the mode and applies the valve picked by unitApplication. X
        /// either dashes the envelopes or splits them at the valve slicers, depending on the outlet
        /// temperature; ° and Y always split; any other value leaves them as loaded.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, eCalcWhere operationMode, double outletTemperature)
        {
            var envsList = LoadEnvelopes(unitCode, unitSize, unitVersion, eCalcWhere.Cooling, operationMode);

            var currvalve = tValves.Find(unitApplication);
            if (currvalve != null && currvalve.Name == "X")
            {
                // With no DS loaded, as in GetAvailableUnits before a first load, X-valve
                // envelopes are returned unchanged.
                if (DS != null)
                {
                    // An outlet below the first slicer shows every envelope dashed and unfilled
                    // and raises showValveChange. The flag rises only when the list has at least
                    // one envelope.
                    if (outletTemperature < currvalve.Slicers[0])
                    {
                        foreach (var tmpEnv in envsList)
                        {
                            tmpEnv.BorderDashStyle = DashStyleType.Dash;
                            tmpEnv.Fill = false;
                            showValveChange = true;
                        }
                    }
                    else
                    {
                        // At or above the first slicer, each envelope is split at the valve
                        // slicers using the valve's EnvelopeIndex.
                        foreach (var tmpEnv in envsList)
                            tmpEnv.SplitFromXvalue(currvalve.Slicers, currvalve.EnvelopeIndex);
                    }
                }
            }
            else if (currvalve != null)
            {
                foreach (var tmpEnv in envsList)
                    tmpEnv.SplitFromXvalue(currvalve.Slicers, currvalve.EnvelopeIndex);
            }

            return envsList;
        }
        #endregion ==================================================================================================
    }
}
