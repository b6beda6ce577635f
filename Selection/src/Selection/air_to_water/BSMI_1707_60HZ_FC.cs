/*
 * Selects and sizes one range of air-cooled chillers with free cooling, turning a commercial code
 * into unit data, calculated results, operating envelopes, alternative units and printable
 * documents. Init binds a configuration engine and Setup fixes the temperature limits, and both
 * must run before any other member. GetUnitData loads the unit through keys built from the parsed
 * options, then runs calcWorkingModes, which feeds AirToWater with nominal data, polynomials and
 * envelopes. The ke field, unitConfig, the voltages, the saved gas type and DCPXon are shared by
 * every step. TechnicalDocument and GetNotes read the results of the last GetUnitData call.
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
using static PageDocument.Document;
using DataTable = System.Data.DataTable;
using Generic_ = zentaVio.Generic;
using Tuple = System.Tuple;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    // small B-Tech chillers (VBlock)
    // FC @ 4-ways valve
    internal class BSMI_1707_60HZ_FC : _Base
    {
        /// <summary>
        /// Set together with nominalVolt from the power supply option on each full load. Both feed
        /// the pump list lookup and the AirToWater calculation.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        
        /// <summary>
        /// Commercial code of the last full load. It is cleared when parsing or loading fails, so a
        /// retry with the same code goes through the full load again instead of reusing partial
        /// data.
        /// </summary>
        private string oldComCode = string.Empty;
        
        /// <summary>
        /// Checking makes UpdateCoolTBS take its air limits from the unit envelopes instead of the
        /// fixed cooling air range.
        /// </summary>
        private Generic_.eSelectionType selType;

        /// <summary>
        /// Gas type read from the database at the last full load. GetUnitData overwrites the gas
        /// type with R513A when hasOptionalXP10 is set, so this saved value is what restores it
        /// when the option is off, including on calls that reuse loaded data.
        /// </summary>
        private CoolingCircuitType.GasTypes standardGasType;

        /// <summary>
        ///     Initialize the unit engine and prepare the matches in ke
        /// </summary>
        /// <param name="unit_code"> rif. code </param>
        /// <param name="sel_type"> complete or checking purpose </param>
        /// <param name="commercial_code"> commercial code, string format </param>
        public override void Init(string unit_code, Generic_.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Only a Checking selection binds the engine to its matches. The other Init overload
            // reads this flag back, so both overloads agree on the mapping.
            unitConfig.BindToMatches = sel_type == Generic_.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // An unlinked engine is owned here, so every public method pushes its commercial code
            // into it before reading keys.
            isEngineLinked = false;

            // Setup resets the limits and creates a new part-load helper, so each Init starts from
            // the same defaults.
            Setup();
        }

        /// <summary>
        ///     Initialize the unit engine and prepare the matches in ke
        /// </summary>
        /// <param name="engine"> 4 global ConfigEngine </param>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode;
            // A bound engine is treated as Checking and any other as Standard.
            selType = engine.BindToMatches ? Generic_.eSelectionType.Checking : Generic_.eSelectionType.Standard;
            unitConfig = engine;
            // With a linked engine the caller owns the commercial code, and the methods here never
            // write it.
            isEngineLinked = true;

            Setup();
        }

        private void Setup()
        {
            // Replaced on every Init, so the hasOptionalXP10 flag set on it in calcWorkingModes
            // belongs to the current unit only.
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

            // Free cooling inlet limits follow from the cooling limits: minimum -6 + 3.5 = -2.5
            // and maximum 15 + 10 = 25.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            // The free cooling air maximum stays 2 below the maximum inlet, giving 25 - 2 = 23.
            // The free cooling envelope built in loadEnvelopes uses these values.
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // These flags describe the unit to the rest of the selector, and EN14511 handling is
            // switched off for this range.
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
            UnitInfo.DisableEN14511 = true;
        }

        #region Core

        /// <summary>
        /// Takes one of two branches. When the commercial code matches the last full load, the
        /// loaded data is reused and only the results are cleared. Otherwise the code is parsed and
        /// the unit is loaded from scratch. Both branches then set the gas type, optionally
        /// calculate and work out the working weight, before copying ke back to unitDS.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // se il codice commerciale non cambia la seconda volta che entro
            if (oldComCode == unitDS.CommercialCode)
            {
                // The code is pushed again because other methods may have set a different code on
                // the shared engine since the last load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // devo ripulire i risultati, ma devo tenere buona la lista delle pompe ed eventualmente il messaggio di mismatch
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Any message left in ke after the copy stops the call here with a false
                    // result, and the messages are handed back through unitDS without a new
                    // calculation.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // copio i dati nella struttura temporanea
                ke = unitDS;
                // The code is stored before loading, so a later call with the same code takes the
                // reuse branch, unless the code does not parse or this load fails below.
                oldComCode = unitDS.CommercialCode;

                // forzo la costruzione del commerciale senza passare dalla UI unitConfig.build...
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                // prendo la taglia così poi caricando la macchina mi ritorna i match appropriati
                ke.UnitSize = unitConfig.GetKey("size");
                // A code that does not parse gives no usable keys, so the load stops and the saved
                // code is cleared.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { oldComCode = string.Empty; return false; }

                // prepare unit
                ke.ClearData();


                // define the nominal volt and the unit volt from the power supply configurator string
                var volt = unitConfig.GetKey("power_supply");
                // Power supply options "4" and "7" give 440 and any other option gives 380. The
                // unit voltage always equals the nominal one here.
                if (volt == "4" || volt == "7")
                    unitVolt = nominalVolt = 440;
                else
                    unitVolt = nominalVolt = 380;

                // serch for main chiller data
                if (!ke.LoadValues(
                    Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                    Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("heat_recovery"),
                    Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                    Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                    Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                    Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"))))
                { oldComCode = string.Empty; return false; }

                #region set default data

                // Reached only after LoadValues succeeded. The cooling reference inlet is outlet
                // plus difference: 7 + 5 = 12, with 7 out and 35 air.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Free cooling reference air is 2 and its ceiling is the derived 23.
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                // salvo perchè tra poco lo setTo
                standardGasType = ke.GeneralData.CoolingCircuit.GasType;

                // setto le cose grafiche
                ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{(ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // calculate the plumbing list and setup some additional info for VBlock
                loadPlumbingData();

                // Coil options R, S and V have no weight or charge data. With the empty weight at
                // 0 the working weight step below is skipped, so both weights stay 0.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                // Fan group J clears the weights but keeps the gas and oil charges.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
                #endregion
            }

            // Runs on both branches, so the option can change the gas type without a reload. The
            // reuse branch restores the type saved at the last full load.
            if (hasOptionalXP10)
                ke.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
            else
                ke.GeneralData.CoolingCircuit.GasType = standardGasType;



            // Without CalculateToo only the loaded data and the weights are returned, and DCPXon
            // keeps its last value.
            if (CalculateToo)
                calcWorkingModes();

            // when gasCharge is null, weight_empty field remain 0, so weight_working should be 0
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                // The cast drops the fraction of the water content, for example 850 + 12.7 gives
                // 862. When a heat recovery option other than "°" is chosen, a recovery content of
                // 0 clears the working weight, and any other content is added the same way.
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int) ke.GeneralData.WaterExchanger.Content;

                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                        ke.GeneralData.Weight_working = 0;
                    else
                        ke.GeneralData.Weight_working += (int) ke.GeneralData.RecoveryExchanger.Content;
                }
            }

            // Returns true unless any message in ke is an error, so warnings alone do not fail the
            // call.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and version options, which calcWorkingModes and loadPolyData use as
        /// polynomial keys. An empty pair comes back before Init or when the code does not parse,
        /// and the mode argument is not used.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            // forzo la costruzione del commerciale senza passare dalla UI unitConfig.build...
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                // Only checked for an unlinked engine, because a linked engine keeps whatever code
                // its owner set.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            var unit_model = unitConfig.GetKey("model");
            var unit_version = unitConfig.GetKey("version");

            // return result
            return Tuple.Create(unit_model, unit_version);
        }

        /// <summary>
        /// Only the first control is read, and it is handled as the cooling air temperature box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
        }

        #endregion

        #region Process

        /// <summary>
        /// The extra parameters are ignored. The local loader is used only when the engine now
        /// holds the requested code. Its free cooling envelope is built from the fixed limits
        /// instead of the database.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic_.eCalcWhere mode, params double[] parameters)
        {
            // forzo la costruzione del commerciale senza passare dalla UI unitconfig.build...
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            return unitConfig.CommercialCode == commercialCode ? loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists alternative units of this family for a request that needs free cooling, filtered
        /// by the asked capacities and by the requested cooling outlet temperature. Each result
        /// pairs the unit code with a name made of the unit name and the options. The engine's
        /// chosen options are copied once and then rewritten for every candidate.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var retValue = new List<Tuple<string, string>>();

            // only for unit with FC yes
            if (!searchedKeys.Contains("air_freecooling"))
                return retValue;

            // setup finding parameters
            var versions = new List<string> {"F", "P"};
            // Filled with the efficiency versions the request asks for: "A", "E" or both. With
            // neither there is nothing to search, so the method returns early.
            var excluded_versions = new List<string>();
            var plumbings = new List<string>();

            // add all the suitable selection
            if (searchedKeys.Contains("version-highefficiency"))
                excluded_versions.Add("A"); // high efficiency
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                excluded_versions.Add("E"); // high efficiency, low noise

            if (excluded_versions.Count == 0)
                return retValue;

            // add all the other versions
            for (var i = 0; i < versions.Count; i++)
            for (var z = 0; z < plumbings.Count; z++)
                excluded_versions.Add(Generic_.BuildDbVersion(versions[i], plumbings[z]));

            // sets the capacity range
            var coolingCapacityRange = new Tuple<int, int>(0, 0);
            // The range is the asked capacity scaled by one minus and one plus the tolerance
            // percentage. With nothing asked it stays 0 to 0 for FindUnitRange.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                coolingCapacityRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            // Built the same way from the asked free cooling capacity and its own tolerance.
            var freecoolingCapacityRange = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
                freecoolingCapacityRange = new Tuple<int, int>(
                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100));

            // start search of compatible models using nonstandard version
            var res = Generic_.FindUnitRange(unitCode, excluded_versions.ToArray(), coolingCapacityRange, null, freecoolingCapacityRange);

            // Without a matching row there is nothing to configure.
            if (res == null || res.Rows.Count == 0)
                return retValue;

            // now re-initialize the unitConfig to match the new family
            var match = unitConfig.GetChosenOptions();

            foreach (DataRow dr in res.Rows)
            {
                // The Version column holds the model and the version separated by a space. The
                // first part replaces the model option and the second the version option, and the
                // row size goes into the first option slot.
                var strs = dr["Version"].ToString().Split(' ');
                match[0] = dr["Size"].ToString();
                match[unitConfig.GetKeyIndex("model")] = strs[0];
                match[unitConfig.GetKeyIndex("version")] = strs[1];

                // now check for fan grouping code too
                foreach (var fgrp in unitConfig.GetKeyOptionList("fan_group"))
                {
                    match[unitConfig.GetKeyIndex("fan_group")] = fgrp;

                    // Option combinations the engine rejects are skipped before the envelope
                    // lookup.
                    if (!unitConfig.CheckConfiguration(match))
                        continue;

                    // exclude units that cannot satisfy these levels
                    if (!loadEnvelopes(match[unitConfig.GetKeyIndex("size")],
                        Generic_.BuildDbVersion(match[unitConfig.GetKeyIndex("model")], match[unitConfig.GetKeyIndex("version")]), Generic_.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        continue;

                    // get unit description
                    retValue.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", match.ToArray())));
                }
            }

            // Empty when the request lacks free cooling or an efficiency version, or when nothing
            // fits.
            return retValue;
        }
        #endregion

        /// <summary>
        /// True for fan group J or for version E.
        /// </summary>
        public override bool hasFanSpeedControl() { return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "E"); }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Nothing can be printed before a unit is loaded and an engine is bound.
            if (ke == null || unitConfig == null)
                return null;
            // Fan group J gives neither flag. Version E or an active DCPX gives EC; an active DCPX
            // on a unit that is not version E also gives the inverter, so both can be set, as in
            // the sibling models. DCPXon comes from the last calculation.
            var hasEC = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "E"));
            var hasInverter = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "E"));

            // All values come from the last GetUnitData call. The plumbing label is left null for
            // plumbing "00", which also has no pump list.
            return Generic_.GetTechnicalDocument(
                language,
                unitConfig,
                "model",
                hasEC,
                hasInverter,
                hasOptionalXP10,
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
        /// With warningOnly set, only a warning about missing recovery capacity can be added.
        /// Otherwise a part-load efficiency table is built from the diagram stored for size, model,
        /// version and fan group. The list is empty when ke is not loaded yet.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var retValue = new List<baseElement>();

            if (ke == null)
                return retValue;

            if (warningOnly)
            {
                // Heat recovery option D with recovery switched off, for example by
                // calcWorkingModes when the cooling air is below 20, gives the warning.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    retValue.Add(new FormattedText(Generic_.GetLocalizedString(Generic_.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
            }
            else
            {
                // load DMP efficiency data
                var eer = Generic_.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), "0", "0");

                // The table needs all four part-load values at indexes 1 to 4, and a zero in any
                // of them suppresses it. Index 0 is not checked.
                if (eer[1] != 0 && eer[2] != 0 && eer[3] != 0 && eer[4] != 0)
                {
                    // gestione chiller Part load
                    var pl = new FloatingDot();
                    // Conversions and localization have to be set before the first Convert,
                    // because every Symbol and ToString below depends on them.
                    pl.SetConversions(mSystem_converter);
                    pl.SetLocalization(language);
                    pl.ParseCertifications(ke.Certifications);

                    // uso l'helper Table per facilitarmi il lavoro
                    var t = new Table(Generic_.GetLocalizedString(Generic_.ResourceManagers.Selection, "PartLoad_Title", language));
                    t.Margin = new Padding(0, 0, 0, 25);
                    t.BorderedRows = true;
                    t.ShowHeaderText = true;

                    t.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));

                    t.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                    t.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                    t.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

                    t.Columns[0].HeaderText = Generic_.GetLocalizedString(Generic_.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    t.Columns[0].HeaderUnit = Generic_.GetLocalizedString(Generic_.ResourceManagers.Selection, "MSU_Percentage", language);

                    t.Columns[1].HeaderText = Generic_.GetLocalizedString(Generic_.ResourceManagers.Selection, "tempAir", language);
                    // Converting 1 here only serves to read the unit symbol of the current
                    // measuring system for the header.
                    pl.Convert(1, FloatingDot.Units.AirTemperature);
                    t.Columns[1].HeaderUnit = pl.Symbol;

                    t.Columns[2].HeaderText = Generic_.GetLocalizedString(Generic_.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    t.Columns[2].HeaderUnit = Generic_.GetLocalizedString(Generic_.ResourceManagers.Selection, "MSU_Percentage", language);

                    t.Columns[3].HeaderText = Generic_.GetLocalizedString(Generic_.ResourceManagers.Selection, "EER", language);
                    pl.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    t.Columns[3].HeaderUnit = pl.Symbol;

                    var tr = t.NewRow();
                    tr[0].Cell.Add("100");
                    // Air temperatures are stored in one unit and converted for display, so each
                    // row shows them in the chosen measuring system.
                    pl.Convert(35, FloatingDot.Units.AirTemperature);
                    tr[1].Cell.Add(pl.ToString());
                    // The weight column values 1, 42, 45 and 12 add up to 100, matching the
                    // percentage header.
                    tr[2].Cell.Add("1");
                    pl.Convert(eer[1], FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(pl.ToString());
                    t.Rows.Add(tr);

                    tr = t.NewRow();
                    tr[0].Cell.Add("75");
                    pl.Convert(26.65, FloatingDot.Units.AirTemperature);
                    tr[1].Cell.Add(pl.ToString());
                    tr[2].Cell.Add("42");
                    pl.Convert(eer[2], FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(pl.ToString());
                    t.Rows.Add(tr);

                    tr = t.NewRow();
                    tr[0].Cell.Add("50");
                    pl.Convert(18.35, FloatingDot.Units.AirTemperature);
                    tr[1].Cell.Add(pl.ToString());
                    tr[2].Cell.Add("45");
                    pl.Convert(eer[3], FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(pl.ToString());
                    t.Rows.Add(tr);

                    tr = t.NewRow();
                    tr[0].Cell.Add("25");
                    pl.Convert(12.8, FloatingDot.Units.AirTemperature);
                    tr[1].Cell.Add(pl.ToString());
                    tr[2].Cell.Add("12");
                    pl.Convert(eer[4], FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(pl.ToString());
                    t.Rows.Add(tr);

                    retValue.Add(t);
                }
            }

            return retValue;
        }

        #region Private tools

        /// <summary>
        /// Fits the cooling air text box to the allowed range, resetting it to the default of 35
        /// when it is outside. A Checking selection uses the lowest and highest y of the cooling
        /// envelopes instead of -20 to 50. Rounding to 5 decimals keeps stray floating-point digits
        /// from pushing a value just past a limit.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            var envelopeMin = COOLING_AIR_MIN;
            var envelopeMax = COOLING_AIR_MAX;
            var defaultValue = COOLING_AIR;
            var value = Math.Round(tbox.value, 5);

            if (selType == Generic_.eSelectionType.Checking)
            {
                var adeq = loadEnvelopes(Generic_.eCalcWhere.Cooling);
                // Min and Max throw on an empty list, so this needs at least one cooling envelope
                // in the database.
                envelopeMin = adeq.Min(envelope => envelope.MinY());
                envelopeMax = adeq.Max(envelope => envelope.MaxY());
            }

            // check if the value in the control is suitable
            if (value < envelopeMin | value > envelopeMax)
                tbox.value = defaultValue;

            // The limits are written after the check, so the box is always left with the range its
            // value was checked against.
            tbox.minimum_value = envelopeMin;
            tbox.maximum_value = envelopeMax;
        }

        /// <summary>
        /// Fills nominal data, polynomials and envelopes for cooling, free cooling and optional
        /// recovery, runs AirToWater on ke and keeps its messages and DCPX state. Part-load and
        /// free cooling energy analysis follow unless CalculationMode is none. It needs a loaded
        /// ke, so only GetUnitData calls it.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater awUnit;
            var unit = new AirToWater.UnitInfo();
            var freecooling = new AirToWater.UnitInfo();
            var recovery = new AirToWater.UnitInfo();

            // load cooling and recovery nominal information
            unit.WaterOut_temperature = COOLING_WATER_OUT;
            unit.DT = COOLING_WATER_DT;
            unit.DT_min = COOLING_WATER_DT_MIN;
            unit.DT_max = COOLING_WATER_DT_MAX;
            unit.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            unit.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            unit.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            unit.Capacity = ke.GeneralData.Cooling.Capacity;
            unit.Power = ke.GeneralData.Cooling.Power;
            unit.Current = ke.GeneralData.Cooling.Current;
            unit.Air_temperature = COOLING_AIR;
            // The cooling polynomials are looked up at the current cooling air dry temperature in
            // ke, so the results must already hold the asked air temperature.
            unit.coeff_capacity = loadPolyData(Generic_.ePolyType.CoolingCapacity);
            unit.coeff_power = loadPolyData(Generic_.ePolyType.CoolingAbsorbed);
            unit.envelopes = loadEnvelopes(Generic_.eCalcWhere.Cooling);

            // Cleared before the run, matching the rule passed to AirToWater below.
            ke.CalculationRule = CalculationRules.none; // rollback the standard conditions free cooling

            // load free cooling nominal information
            freecooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
            freecooling.Power = ke.GeneralData.FreeCooling.Power;
            freecooling.Air_temperature = FREECOOLING_AIR;
            freecooling.WaterOut_temperature = FREECOOLING_WATER_IN;
            freecooling.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            freecooling.coeff_capacity = loadPolyData(Generic_.ePolyType.FreeCoolingCapacity_AirMode);
            freecooling.envelopes = loadEnvelopes(Generic_.eCalcWhere.FreeCooling);

            // load recovery nominal information
            if (ke.Results.Recovery.ToDo)
            {
                // recupero in modalità può fare solo capacity e QMin/QMax
                recovery.coeff_capacity = loadPolyData(Generic_.ePolyType.PartialRecoveryCapacity);
                // Recovery stays on only when the cooling air dry temperature is at least 20, so
                // 18 switches it off and GetNotes then warns. The recovery data is filled either
                // way.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;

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

            // Uses the voltages set during the last full load, so a reuse call keeps the voltage
            // of that load.
            awUnit = new AirToWater(unit, freecooling, null, recovery, nominalVolt, unitVolt, CalculationRules.none);
            awUnit.IsVBlock = true;
            awUnit.HasOptionalXP10 = hasOptionalXP10;
            awUnit.SkipStatusOnErrors = SkipStatusOnErrors;
            awUnit.Run(ke);
            // Stored for TechnicalDocument, which derives the EC and inverter flags from it.
            DCPXon = awUnit.IsDCPactive;

            // load calculation and polynomials messages
            ke.Messages.AddRange(awUnit.Messages);

            // if the calc mode is set to unitcalculation_none then stop unit calculation with the amost consistent data
            if (CalculationMode == SelectionCalculationMode.none)
                return;

            // Model and version keys shared by the part-load and energy analysis below.
            var polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            part_load.hasOptionalXP10 = hasOptionalXP10;

            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load entry is set to the nominal cooling capacity and power
                // before the part-load calculation runs over the whole list.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;

                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
            }

            // The energy analysis runs only when the free cooling calculation succeeded, and it
            // gets the nominal cooling difference of 5.
            if (ke.Results.FreeCooling.Status)
                awUnit.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT, 1, freecooling, unit, nominalVolt, unitVolt);
        }

        /// <summary>
        /// Picks the ambient temperature for the lookup by type: the current cooling air dry
        /// temperature for cooling and recovery, 0 for free cooling, and NaN for any other type.
        /// The model and version keys come from the current commercial code.
        /// </summary>
        private double[] loadPolyData(Generic_.ePolyType unitType)
        {
            double ambientTemperature;
            var polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic_.ePolyType.CoolingCapacity:
                case Generic_.ePolyType.CoolingAbsorbed:
                    ambientTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic_.ePolyType.FreeCoolingCapacity_AirMode:
                    ambientTemperature = 0; // non è dipendente dalla variazione della temperatura ambiente
                    break;
                case Generic_.ePolyType.PartialRecoveryCapacity:
                    ambientTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    ambientTemperature = double.NaN;
                    break;
            }

            return Generic_.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, ambientTemperature, 0);
        }

        /// <summary>
        /// Loads the pumps for the model and plumbing option at the unit voltage, so it must run
        /// after the voltage is set, as GetUnitData does. Plumbing "00" has no pumps and leaves the
        /// list and currents untouched.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = Generic_.LoadPumpList(
                unitCode,
                null,
                unitConfig.GetKey("model"),
                null,
                unitConfig.GetKey("plumbing"),
                unitVolt);

            // Free cooling receives its own copy of the cooling pump list.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Each pump adds its maximum input current to FLA and LRA, but only when that
                // value is already above 0. For example FLA 40 with two pumps of 3.2 becomes 46.4,
                // and an FLA of 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
 
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // verifico il risultato
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic_.CalculationMessage { message = Generic_.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Uses the size and the model plus version of the current configuration.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic_.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), operationMode);
        }

        /// <summary>
        /// Free cooling envelopes are built from the fixed limits, with water inlet on x and air on
        /// y. The points are (-2.5, -20), (-2.5, -4.5), (25, 23) and (25, -20), and the second y is
        /// the minimum inlet minus 2. Other modes come from the database by size and version.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic_.eCalcWhere operationMode)
        {
            // per mode free cooling lavoro in modo diverso
            if (operationMode == Generic_.eCalcWhere.FreeCooling)
            {
                var envList = new List<Envelope>();
                var envelop = new Envelope();
                envelop.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                envelop.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                envelop.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                envelop.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                envelop.LocalizationTag = "std";
                envelop.Type = Envelope.EnvelopeType.Standard;

                envList.Add(envelop, Generic_.eCalcWhere.FreeCooling);
                return envList;
            }

            return Generic_.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
        }

        /// <summary>
        /// Returns the first value of the diagram for curve and speed "0".
        /// </summary>
        private double GetEfficiencyRatio()
        {
            return GetEfficiencyData("0", "0")[0];
        }

        /// <summary>
        /// Uses the same key as the part-load table in GetNotes: size plus model, version and fan
        /// group.
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            // return value of el. absorption directly at the specified DMP and speed antigelio
            var retValue = Generic_.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), Generic_.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), curve_type, sp_type);

            return retValue;
        }

        #endregion
    }
}
