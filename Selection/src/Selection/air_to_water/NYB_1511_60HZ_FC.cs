/*
 * Models one air-cooled free-cooling chiller series for the selection tool. It reads a commercial
 * code through a ConfigEngine, loads the unit's table values into a cached sAWchiller and runs the
 * cooling, free-cooling and recovery calculations on it. Init, from a code or from an existing
 * engine, must run first; it calls Setup, which fixes the operating limits and the valve table
 * that later steps read. GetUnitData reloads only when the commercial code changes, then calls
 * calcWorkingModes, which gathers polynomials through loadPolyData and envelopes through
 * loadEnvelopes and hands them to an AirToWater solver. The cache ke and the flag DCPXon set by
 * that run are read afterwards by TechnicalDocument and GetNotes.
 */
using Aldenex.Configurator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Selection.air_to_water
{
    /// <summary>
    /// The inherited ke field is the cached unit structure shared by every method here, and
    /// unitConfig parses the commercial code; TechnicalDocument and GetNotes check ke for null, so
    /// they return nothing useful before GetUnitData has run.
    /// </summary>
    class NYB_1511_60HZ_FC : _Base
    {
        /// <summary>
        /// Commercial code of the data now held in ke. Empty means nothing valid is cached, so the
        /// next GetUnitData takes the full reload branch.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set from the power_supply key in GetUnitData and passed with nominalVolt to the
        /// AirToWater solver; every branch of that switch gives both the same value.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking or Selection. In Checking mode UpdateCoolTBS narrows the air temperature limits
        /// to the loaded cooling envelopes.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Valve entries looked up by the application key in loadEnvelopes; filled once in Setup.
        /// </summary>
        private Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();
        /// <summary>
        /// Builds an engine owned by this object, so isEngineLinked is false and later methods push
        /// each incoming commercial code into it before reading keys. BindToMatches is on only for
        /// Checking.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // Replace removes every ".NA" occurrence, so database lookups by unitCode use the code
            // without it.
            unitCode = unit_code.Replace(".NA", string.Empty);

            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Reuses a caller's engine. With isEngineLinked true this class never writes the engine's
        /// commercial code, and the selection type is read back from BindToMatches instead of being
        /// passed in.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);

            selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Fixes the limits every later step reads; it must run before GetUnitData, UpdateOptions
        /// or loadEnvelopes.
        /// </summary>
        private void Setup()
        {
            // A new partLoad object on each Init, used by calcWorkingModes for the part-load
            // calculation.
            part_load = new Aldenex.ChillerSelector.partLoad();

            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 48;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 15;
            COOLING_WATER_OUT = 6.7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;
            // Free-cooling inlet water limits are derived from the cooling ones: minimum 4 + 3 =
            // 7, maximum 15 + 10 = 25; the air maximum below is then 25 − 2 = 23.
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

            // Declares the unit as air-condensed with free cooling and turns off EN 14511 handling
            // for it.
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.FreeCooling;
            UnitInfo.DisableEN14511 = true;
            // Only the "°" application has a valve entry, so loadEnvelopes splits only for this
            // key; with another key, Find returns no entry.
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4, 1));
        }
        /// <summary>
        /// Fills unitDS for its commercial code and returns true when the result carries no errors.
        /// The heavy table load runs only when the code differs from oldComCode; otherwise the
        /// cached ke is reused, and the calculation runs on either path when CalculateToo is set.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: the code matches the last successful load.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refills unitDS from the cached ke while keeping its pumps. Any messages held
                    // by ke after this step are handed back with false, and no calculation runs.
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
                // The incoming structure becomes the cache and its code is remembered only once
                // the values have loaded, so a failure before that forces a reload next time.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;
                // The size is read first because a parse error of the commercial code shows up
                // here; returning then leaves oldComCode empty.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;

                // Clears old values so nothing from a previous code survives a partial load.
                ke.ClearData();

                // Maps the power_supply key to volts: "6" gives 230, "8" 575, "9" 208, and any
                // other key, including an empty one, 460.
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
                    case "9":
                        unitVolt = 208;
                        nominalVolt = 208;
                        break;
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                // Each argument selects a table variant built from configuration keys. With no
                // heat recovery ("°") the L version is passed as empty. A failed load returns
                // false with oldComCode still empty.
                if (!ke.LoadValues(zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")), // version E
                                   zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), // version F
                                   unitConfig.GetKey("version"), // version H
                                   unitConfig.IsValue("heat_recovery", "°") ? "" : zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), // version L
                                   unitConfig.GetKey("heat_recovery"), // files I
                                   unitConfig.GetKey("version"), // files E1-E2
                                   zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply")), // version G
                                   unitConfig.GetKey("version"),  // files F1-F2
                                   zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), // files L1-L2
                                   unitConfig.GetKey("version") // version M
                                   ))
                {
                    return false;
                }
                // The code is stored only after a successful load, so later calls with the same
                // code take the cache branch.
                oldComCode = ke.CommercialCode;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet water is outlet plus temperature difference: 6.7 + 5.56 = 12.26.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
                // Picks "MonoVBlock.jpg", or "MonoVBlock_SP.jpg" when the technical space is not
                // empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format("MonoVBlock{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Sound data is changed only when a positive available pressure is requested; at
                // zero the nominal values stay.
                if (ke.Results.FanRequestedAvailablePressure > 0)
                {
                    // Sound at 0 Pa comes from the nominal data, at 287 Pa from diagram variant
                    // "0" and at 400 Pa from variant "1". Element 0 of each diagram is the total
                    // power and element i + 1 is spectrum band i, so each diagram needs one more
                    // element than the spectrum.
                    double[] Pa = { 0, 287, 400 };
                    double[] dB = new double[3];

                    double[] dataS1 = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "80", "0");
                    double[] dataS2 = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "80", "1");

                    var snd = ke.GeneralData.Cooling.SoundData.Get(Aldenex.ChillerSelector.Calculator.SoundData.SoundTypes.Nominal);

                    dB[0] = snd.Power;
                    dB[1] = dataS1[0];
                    dB[2] = dataS2[0];

                    // The total power and then each band are replaced by InterpolazioneLineare
                    // over the three pressure points at the requested pressure.
                    snd.Power = Aldenex.ChillerSelector.Calculator.InterpolazioneLineare(Pa, dB, ke.Results.FanRequestedAvailablePressure);
                    for (int i = 0; i < snd.Spectrum.spectrum.Length; i++)
                    {
                        dB[0] = snd.Spectrum.spectrum[i];
                        dB[1] = dataS1[i + 1];
                        dB[2] = dataS2[i + 1];

                        snd.Spectrum.spectrum[i] = Aldenex.ChillerSelector.Calculator.InterpolazioneLineare(Pa, dB, ke.Results.FanRequestedAvailablePressure);
                    }

                    // BoxMethod runs after the whole spectrum has been replaced, using the unit
                    // dimensions.
                    snd.BoxMethod(ke.GeneralData.Dimensions);
                }

                // Coil options I, R and S clear both weights and the gas and oil charges. A zero
                // empty weight also stops the working-weight step below from filling it in.
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs on both the reload and the cache-hit path, after the values are in ke.
            if (CalculateToo) calcWorkingModes();

            // il peso all'esercizio è chiaramente il peso da vuoto più il contenuto (in peso se fosse acqua...) dello scambiatore
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                        ke.GeneralData.Weight_working = 0;
                    else
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                }
            }

            // Hands the caller the cached structure itself.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }
        /// <summary>
        /// Returns (model, version) keys for polynomial and part-load lookups, or two empty strings
        /// when Init has not run or the code does not parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            // Only an owned engine is repointed to the given code; a linked engine is read as it
            // stands.
            if (!isEngineLinked)
            {
                // Indirizza la ricerca verso un gruppo specifico
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            string key_series = unitConfig.GetKey("model");
            string key_version = unitConfig.GetKey("version");

            return Tuple.Create<string, string>(key_series, key_version);
        }
        /// <summary>
        /// Expects at least two controls: ctrls[0] gets limits 0 to 400 and ctrls[1] the cooling
        /// air limits.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                // Indirizza la parte di lettura del codice verso un gruppo specifico
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateAirHeads(ctrls[0]);
            UpdateCoolTBS(ctrls[1]);
        }
        /// <summary>
        /// Own envelopes are returned only when the engine holds the requested code; a linked
        /// engine on another code falls back to the base class.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            return base.GetEnvelopes(commercialCode, mode);
        }
        /// <summary>
        /// Lists configurable units of this series whose capacity fits the reference selection.
        /// Free cooling must be among the searched keys, and only the high-efficiency version "A"
        /// is offered; any other key set returns an empty list.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> res = new List<Tuple<string, string>>();
            DataTable dtbl;

            List<string> versions = new List<string>();

            Tuple<int, int> capRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> fcapRange = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_freecooling")) return res;

            if (searchedKeys.Contains("version-highefficiency")) versions.Add("A");

            // if versions is still empty after these controls, no option is possible
            if (versions.Count == 0) return res;

            // Version letters are turned into database version strings before the range query.
            for (int i = 0; i < versions.Count; i++) versions[i] = zentaVio.Generic.BuildDbVersion(versions[i]);

            // The capacity range spans the asked capacity minus and plus its tolerance in percent;
            // with nothing asked it stays (0, 0). The free-cooling range below follows the same
            // rule.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
                fcapRange = new Tuple<int, int>(
                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100));

            // A null or empty result from FindUnitRange gives an empty list.
            dtbl = zentaVio.Generic.FindUnitRange(unitCode, versions.ToArray(), capRange, null, fcapRange);
            if (dtbl == null || dtbl.Rows.Count == 0) return res;

            // One options list is reused for every row: only the size (index 0) and the version
            // are overwritten, so all other options stay as currently chosen.
            var keys = unitConfig.GetChosenOptions();

            foreach (DataRow dr in dtbl.Rows)
            {
                keys[0] = dr["Size"].ToString();
                keys[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();
                // Rows whose size and version fail CheckConfiguration are skipped; the name is
                // UnitName followed by the joined option keys.
                if (unitConfig.CheckConfiguration(keys))
                    res.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", keys.ToArray())));
            }

            return res;
        }
        /// <summary>
        /// True with fan group J or heat recovery D.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D");
        }
        /// <summary>
        /// Builds the technical document from the last results in ke. DCPXon comes from the latest
        /// calcWorkingModes, so the fan-speed flags reflect that run.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;

            // Fan group J clears both flags. Heat recovery D without J gives fanSpeed true and
            // fanSpeedOnly false; DCPXon without J or D gives both true.
            bool fanSpeed = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D"));
            bool fanSpeedOnly = DCPXon && !unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D");

            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", fanSpeed, fanSpeedOnly, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.FreeCooling.Capacity, ke.Results.FreeCooling.AirExchanger.DryTemperature, ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                (string)null, 0, 0, 0d, 0, 0d,
                mSystem_converter);
        }
        /// <summary>
        /// Returns notes for the current unit; an empty list when nothing is loaded.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> res = new List<baseElement>();

            if (ke == null) return res;

            if (warningOnly)
            {
                // Raccomandazioni speciali
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    res.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
            }
            else
            {
                // Curve "1" holds four EER values for the 100, 75, 50 and 25 percent load steps;
                // the table is added only when all four are non-zero.
                double[] prts = GetEfficiencyData("1", "0");
                if (prts[0] != 0 && prts[1] != 0 && prts[2] != 0 && prts[3] != 0)
                {
                    // The converter carries the measurement system and language; each Convert sets
                    // the value and unit that Symbol and ToString then report.
                    zentaVio.FloatingDot unit = new zentaVio.FloatingDot();
                    unit.SetConversions(mSystem_converter);
                    unit.SetLocalization(language);
                    unit.ParseCertifications(ke.Certifications);

                    Table tbl_partLoad = new Table(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    tbl_partLoad.Margin = new Padding(0, 0, 0, 25);
                    tbl_partLoad.BorderedRows = true;
                    tbl_partLoad.ShowHeaderText = true;
                    tbl_partLoad.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                    tbl_partLoad.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                    tbl_partLoad.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                    tbl_partLoad.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

                    tbl_partLoad.Columns[0].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tbl_partLoad.Columns[0].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting 1 here only sets the unit so Symbol gives the air temperature
                    // symbol for the header; the same is done for EER below.
                    unit.Convert(1, zentaVio.FloatingDot.Units.AirTemperature);
                    tbl_partLoad.Columns[1].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "tempAir", language);
                    tbl_partLoad.Columns[1].HeaderUnit = unit.Symbol;
                    tbl_partLoad.Columns[2].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tbl_partLoad.Columns[2].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    unit.Convert(1, zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tbl_partLoad.Columns[3].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "EER", language);
                    tbl_partLoad.Columns[3].HeaderUnit = unit.Symbol;

                    TableRow tr_PartLoad;

                    // Rows hold load step, air temperature, weight and EER: 100 at 35 with weight
                    // 1, 75 at 26.65 with 42, 50 at 18.35 with 45, and 25 at 12.8 with 12.
                    tr_PartLoad = tbl_partLoad.NewRow();

                    tr_PartLoad[0].Cell.Add("100");
                    unit.Convert(35, zentaVio.FloatingDot.Units.AirTemperature);
                    tr_PartLoad[1].Cell.Add(unit.ToString());
                    tr_PartLoad[2].Cell.Add("1");
                    unit.Convert(prts[0], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr_PartLoad[3].Cell.Add(unit.ToString());
                    tbl_partLoad.Rows.Add(tr_PartLoad);

                    tr_PartLoad = tbl_partLoad.NewRow();

                    tr_PartLoad[0].Cell.Add("75");
                    unit.Convert(26.65, zentaVio.FloatingDot.Units.AirTemperature);
                    tr_PartLoad[1].Cell.Add(unit.ToString());
                    tr_PartLoad[2].Cell.Add("42");
                    unit.Convert(prts[1], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr_PartLoad[3].Cell.Add(unit.ToString());
                    tbl_partLoad.Rows.Add(tr_PartLoad);

                    tr_PartLoad = tbl_partLoad.NewRow();

                    tr_PartLoad[0].Cell.Add("50");
                    unit.Convert(18.35, zentaVio.FloatingDot.Units.AirTemperature);
                    tr_PartLoad[1].Cell.Add(unit.ToString());
                    tr_PartLoad[2].Cell.Add("45");
                    unit.Convert(prts[2], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr_PartLoad[3].Cell.Add(unit.ToString());
                    tbl_partLoad.Rows.Add(tr_PartLoad);

                    tr_PartLoad = tbl_partLoad.NewRow();

                    tr_PartLoad[0].Cell.Add("25");
                    unit.Convert(12.8, zentaVio.FloatingDot.Units.AirTemperature);
                    tr_PartLoad[1].Cell.Add(unit.ToString());
                    tr_PartLoad[2].Cell.Add("12");
                    unit.Convert(prts[3], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr_PartLoad[3].Cell.Add(unit.ToString());
                    tbl_partLoad.Rows.Add(tr_PartLoad);

                    res.Add(tbl_partLoad);
                }
            }

            return res;
        }
        #region "———— Local functions"
        /// <summary>
        /// Clamps the control to 0–400 with default 0.
        /// </summary>
        private void UpdateAirHeads(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double minv = 0;
            double maxv = 400;
            double defval = 0;

            // Rounding to five decimals keeps tiny floating-point excess at a limit from counting
            // as out of range.
            double val = Math.Round(tbox.value, 5);

            // The value is also reset when the control had no limits yet, so a fresh control
            // always starts at the default.
            if (val < minv || val > maxv || !tbox.minimum_value.HasValue || !tbox.maximum_value.HasValue) tbox.value = defval;
            tbox.minimum_value = minv; tbox.maximum_value = maxv;
        }
        /// <summary>
        /// Clamps the cooling air control to −10–48 with default 35; unlike UpdateAirHeads, a
        /// control without limits keeps an in-range value.
        /// </summary>
        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            var minv = COOLING_AIR_MIN;
            var maxv = COOLING_AIR_MAX;
            var defval = COOLING_AIR;

            double val = Math.Round(tbox.value, 5);

            // In Checking mode the limits become the lowest and highest Y over all cooling
            // envelopes.
            if (selType == zentaVio.Generic.eSelectionType.Checking) {
                // nel caso del ricalcolo, l'intervallo di funzionamento non potrà essere superiore a quello del ventilatore selezionato
                var envls = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                minv = envls.Min(envelope => envelope.MinY());
                maxv = envls.Max(envelope => envelope.MaxY());
            }

            if (val < minv || val > maxv) tbox.value = defval;
            tbox.minimum_value = minv; tbox.maximum_value = maxv;
        }
        #endregion
        #region "———— Calculation section"
        /// <summary>
        /// Builds the cooling, free-cooling and recovery inputs from ke and the Setup limits, runs
        /// the AirToWater solver on ke and stores its messages, DCPXon and the efficiency ratio. In
        /// Fast mode it stops there; otherwise it adds the part-load and free-cooling energy
        /// results.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater eq;

            Aldenex.ChillerSelector.AirToWater.UnitInfo df_cold = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo df_free = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo df_reco = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            // Dati di riferimento
            df_cold.Capacity = ke.GeneralData.Cooling.Capacity;
            df_cold.Power = ke.GeneralData.Cooling.Power;
            df_cold.Current = ke.GeneralData.Cooling.Current;
            df_cold.Air_temperature = COOLING_AIR;
            df_cold.WaterOut_temperature = COOLING_WATER_OUT;
            df_cold.DT = COOLING_WATER_DT;

            // Dati tolleranze
            df_cold.DT_min = COOLING_WATER_DT_MIN;
            df_cold.DT_max = COOLING_WATER_DT_MAX;

            // Dati scambiatori
            df_cold.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            df_cold.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            df_cold.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // Dati polinomî e inviluppi
            df_cold.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            df_cold.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            df_cold.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            df_cold.coeff_dcpx = loadPolyData(zentaVio.Generic.ePolyType.CapacityByESP);
            df_cold.coeff_psu = loadPolyData(zentaVio.Generic.ePolyType.AbsorbedByESP);
            // Only the free-cooling side gets an air-flow polynomial; the cooling side gets none.
            df_cold.coeff_airflow = null;

            // The rule is set on ke before it is passed to the solver below.
            ke.CalculationRule = Aldenex.ChillerSelector.Calculator.CalculationRules.none;

            df_free.Capacity = ke.GeneralData.FreeCooling.Capacity;
            df_free.Power = ke.GeneralData.FreeCooling.Power;
            df_free.Air_temperature = FREECOOLING_AIR;
            // In free cooling the solver's outlet field receives the inlet water reference.
            df_free.WaterOut_temperature = FREECOOLING_WATER_IN;

            df_free.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;

            df_free.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.FreeCoolingCapacity_AirMode);
            df_free.coeff_dcpx = null;
            df_free.coeff_psu = loadPolyData(zentaVio.Generic.ePolyType.FreeCoolingAbsorbedByESP);
            df_free.coeff_airflow = loadPolyData(zentaVio.Generic.ePolyType.AirFlowByESP);

            df_free.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.FreeCooling);

            // Recovery data is filled only when recovery is requested; otherwise df_reco stays
            // empty.
            if (ke.Results.Recovery.ToDo)
            {
                df_reco.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                // After its polynomial is loaded, recovery stays requested only at air
                // temperatures of 20 or more; at 18 it turns off, which later triggers the
                // GetNotes warning for option D.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                df_reco.Capacity = ke.GeneralData.Recovery.Capacity;
                df_reco.Power = ke.GeneralData.Recovery.Power;
                df_reco.WaterOut_temperature = RECOVERY_WATER_OUT;

                df_reco.DT = RECOVERY_WATER_DT;
                df_reco.DT_min = RECOVERY_WATER_DT_MIN;
                df_reco.DT_max = RECOVERY_WATER_DT_MAX;

                df_reco.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                df_reco.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                df_reco.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The third mode is passed as null and the fifth argument as 0; pressure and the two
            // voltages come from ke and GetUnitData.
            eq = new Aldenex.ChillerSelector.AirToWater(df_cold,
                                                       df_free,
                                                       null,
                                                       df_reco,
                                                       0,
                                                       ke.Results.FanRequestedAvailablePressure, nominalVolt, unitVolt, ke.CalculationRule);

            eq.IsVBlock = true;
            // Fan group M switches the solver to a ducted axial fan.
            if (unitConfig.IsValue("fan_group", "M"))
            {
                eq.DuctedFan = true;
                eq.IsAxialDucted = true;
            }

            eq.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run writes its results into ke.
            eq.Run(ke);

            // Kept for TechnicalDocument's fan-speed flags.
            DCPXon = eq.IsDCPactive;

            ke.Messages.AddRange(eq.Messages);

            // Taken from the first value of efficiency diagram "0", "0".
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // Fast mode skips part-load and free-cooling energy work.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Fast)
                return;

            var keys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load point is reset to the nominal capacity and power before the
                // part-load calculation uses the list.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;

                // A deep copy of the pumps goes in, so that calculation works on its own pump
                // objects.
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling);
            }

            // Disponibilità idrauliche derivate dal freecooling!
            if (ke.Results.FreeCooling.Status)
                eq.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, keys.Item1, keys.Item2,
                                                        COOLING_WATER_DT,
                                                        1, df_free, df_cold, nominalVolt, unitVolt);
        }
        /// <summary>
        /// Loads the polynomial of the given type for this size and the (model, version) keys. The
        /// extra argument depends on the type: current air temperature for cooling and recovery, 0
        /// for free-cooling capacity, requested pressure for the pressure types and NaN for any
        /// other.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double airTempOpt;
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    airTempOpt = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case zentaVio.Generic.ePolyType.FreeCoolingCapacity_AirMode:
                    airTempOpt = 0;
                    break;

                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                case zentaVio.Generic.ePolyType.TotalRecoveryCapacity:
                    airTempOpt = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case zentaVio.Generic.ePolyType.CapacityByESP:
                case zentaVio.Generic.ePolyType.AbsorbedByESP:
                case zentaVio.Generic.ePolyType.FreeCoolingAbsorbedByESP:
                case zentaVio.Generic.ePolyType.AirFlowByESP:
                    airTempOpt = ke.Results.FanRequestedAvailablePressure;
                    break;
                default:
                    airTempOpt = double.NaN;
                    break;
            }

            // For an owned engine this call also rewrites the engine's commercial code with its
            // current value.
            var keys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, airTempOpt);
        }
        /// <summary>
        /// Returns envelopes for the mode. The cooling envelopes are loaded in every mode; free
        /// cooling replaces them with one built quadrilateral, and cooling with heat recovery D
        /// merges the "dcp" envelope into the standard one.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            // Cooling envelopes are read even for free cooling, since the free-cooling split below
            // uses the standard one's X range.
            List<Aldenex.ChillerSelector.Calculator.Envelope> res = zentaVio.Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), zentaVio.Generic.eCalcWhere.Cooling);

            // Evita l'utilizzo di un inviluppo se l'unità attuale non lo supporta
            var t_valve = tValves.Find(unitConfig.GetKey("application"));
            // Split only when the application key has a valve entry, using that entry's slicers
            // and envelope index.
            if (t_valve != null)
                foreach (Aldenex.ChillerSelector.Calculator.Envelope e in res)
                    e.SplitFromXvalue(t_valve.Slicers, t_valve.EnvelopeIndex);

            // Points with water inlet as X and air as Y: (7, −20), (7, 5), (25, 23), (25, −20);
            // the second point's air value is 7 − 2 = 5.
            if (operationMode == zentaVio.Generic.eCalcWhere.FreeCooling)
            {
                Aldenex.ChillerSelector.Calculator.Envelope env = new Aldenex.ChillerSelector.Calculator.Envelope();
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                env.LocalizationTag = "std";
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                if (unitConfig != null)
                {
                    // Applications Y and Z split at the standard envelope's maximum X plus 10 and
                    // keep index 0; others split at its minimum X plus 3 and keep index 1.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        env.SplitFromXvalue(res.Find(e => e.Type == Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0);
                    else
                        env.SplitFromXvalue(res.Find(e => e.Type == Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1);
                }
                // The loaded cooling envelopes are dropped, so free cooling returns only the built
                // envelope.
                res.Clear();
                res.Add(env, zentaVio.Generic.eCalcWhere.FreeCooling);
            }
            else
            {
                // Only when both the "dcp" and the standard envelope exist is "dcp" merged in and
                // removed; otherwise the list is returned unchanged.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    Aldenex.ChillerSelector.Calculator.Envelope custom = res.Find(env => env.Tag == "dcp");
                    Aldenex.ChillerSelector.Calculator.Envelope standard = res.Find(env => env.Type == Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard);
                    if (standard != null & custom != null)
                    {
                        standard.MergeWith(custom);
                        res.Remove(custom);
                    }
                }

            }

            return res;
        }
        /// <summary>
        /// Returns the first value of efficiency diagram "0", "0", stored in calcWorkingModes as
        /// the IPLV.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            return GetEfficiencyData("0", "0")[0];
        }
        /// <summary>
        /// Reads a generic diagram for this unit's size and version; curve "1" supplies GetNotes'
        /// part-load EER values.
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), curve_type, sp_type);
        }
        #endregion
    }
}
