/*
 * Selects and calculates one air-to-water free-cooling chiller family from a configuration engine
 * bound to a commercial code. Init stores the engine, and Setup fixes the default operating
 * limits. GetUnitData then loads the unit tables once per commercial code and runs the AirToWater
 * calculation through calcWorkingModes. Most other members read state left by that load: ke,
 * unitConfig, the voltages set from the power_supply key, and the limits from Setup. So Init must
 * come first, and TechnicalDocument and GetNotes give null or an empty list until GetUnitData has
 * filled ke.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using ZENTAVIO = zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Overrides the _Base hooks. Every database lookup is keyed by unitCode plus option keys read
    /// from unitConfig ("size", "version", "application", "plumbing", "fan_group",
    /// "heat_recovery").
    /// </summary>
    internal class NRB_1811_60HZ_FC : _Base
    {
        //FIELDs
        private string oldComCode = string.Empty;

        /// <summary>
        /// Set in GetUnitData from the power_supply key, always together and to the same value. It
        /// is passed to the pump list lookup and to the AirToWater module.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Only Checking changes behaviour in this class: the input limits in UpdateCoolTBS and
        /// UpdateCoolTWout then come from the loaded envelopes instead of the fixed Setup values.
        /// </summary>
        private ZENTAVIO.eSelectionType selType;

        //number of standby pumps
        private int standby_pumps;

        /// <summary>
        /// The engine receives the full unit_code, but unitCode, which keys every table lookup
        /// here, has ".NA" removed. isEngineLinked false means this class itself pushes commercial
        /// codes into the engine in later calls.
        /// </summary>
        public override void Init(string unit_code, ZENTAVIO.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".NA", string.Empty);
            this.selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            // Binding to matches is switched on only for Checking selections; the engine overload
            // below reverses this mapping to recover selType.
            this.unitConfig.BindToMatches = sel_type == ZENTAVIO.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere. Because isEngineLinked is true, later methods never
        /// overwrite its CommercialCode, so the caller must keep it in step.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            this.selType = engine.BindToMatches ? ZENTAVIO.eSelectionType.Checking : ZENTAVIO.eSelectionType.Quotation;
            this.unitConfig = engine;
            this.isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Runs at the end of both Init overloads. The limits set here are the fallbacks for the
        /// option controls, the reference conditions written into GeneralData and the corners of
        /// the synthetic free-cooling envelope.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            //cooling setups
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 18;
            // With the 5.56 difference below, the reference inlet written in GetUnitData becomes
            // 6.67 + 5.56 = 12.23.
            COOLING_WATER_OUT = 6.67;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;

            //freecooling setups
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            // Derived limits: the inlet minimum is -10 + 3 = -7 and the maximum is 18 + 10 = 28,
            // so the free-cooling air maximum on the next line but one is 28 - 2 = 26.
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            //recovery setups
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // These flags are set on every Setup call. EN14511 handling is switched off for this
            // family.
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Works in two branches keyed on oldComCode. When the commercial code equals the last one
        /// loaded, the data already in ke is reused. Otherwise ke takes the passed dataset and the
        /// tables are reloaded. With CalculateToo, the recovery inlet check and calcWorkingModes
        /// run on either branch. Working weight is then recomputed, ke is handed back through
        /// unitDS, and the result is false on any error message.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                //dati già caricati
                if (CalculateToo)
                {
                    // On the cached branch, any messages left in ke stop the call before
                    // recalculation, and unitDS carries them back.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = this.ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                //carico i dati
                this.ke = unitDS;
                // The code is cleared before any early return below and recorded once the values
                // have loaded, so a failed load is tried again on the next call with the same code.
                this.oldComCode = string.Empty;

                // The engine must hold this code before GetKey, because every key below is parsed
                // from it.
                if (!this.isEngineLinked)
                    this.unitConfig.CommercialCode = this.ke.CommercialCode;

                //identifico e ricalcolo l'accorpamento taglia
                this.ke.UnitSize = this.unitConfig.GetKey("size");

                //wrong commercial code!!
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                //pulisco i dati attuali
                this.ke.ClearData();

                //voltaggio e corrente
                switch (this.unitConfig.GetKey("power_supply"))
                {
                    // Power-supply option code to voltage. Any key not listed, including an
                    // unexpected one, falls to 460 V. Unit and nominal voltage stay equal in every
                    // case.
                    case "6":   //230V-1ph+N-50Hz
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;

                    case "8":   //575V-3g-60Hz
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;

                    case "9":   //208V/3g/60 Hz
                        unitVolt = 208;
                        nominalVolt = 208;
                        break;

                    default:    //460V
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                //carica i dati delle macchine
                if (!ke.LoadValues(
                    ZENTAVIO.BuildDbVersion(
                        this.unitConfig.GetKey("version"),
                        this.unitConfig.GetKey("power_supply")),  //caratteristiche
                    ZENTAVIO.BuildDbVersion(
                        this.unitConfig.GetKey("version"),
                        this.unitConfig.GetKey("power_supply")),  //condensatori-ventilatori
                    ZENTAVIO.BuildDbVersion(
                        this.unitConfig.GetKey("version"),
                        this.unitConfig.GetKey("plumbing")),      //pumps
                    this.unitConfig.IsValue("heat_recovery", "°")
                        ? string.Empty
                        : ZENTAVIO.BuildDbVersion(
                            this.unitConfig.GetKey("heat_recovery"),
                            this.unitConfig.GetKey("version")),       //heat recovery (from GetWorkingModeData))
                    this.unitConfig.GetKey("heat_recovery"),                //part-load data (from GetWorkingModeData)
                    this.unitConfig.GetKey("version"),                      //part-load data (from GetWorkingModeData)
                    ZENTAVIO.BuildDbVersion(
                        this.unitConfig.GetKey("version"),
                        this.unitConfig.GetKey("power_supply"),
                        this.unitConfig.GetKey("plumbing")),      //energy analysis (from sCalculator)
                    this.unitConfig.GetKey("version"),                      //energy analysis (from sCalculator)
                    ZENTAVIO.BuildDbVersion(
                        this.unitConfig.GetKey("heat_recovery"),
                        this.unitConfig.GetKey("version"),
                        this.unitConfig.GetKey("plumbing")),      //energy analysis (from sCalculator)
                    this.unitConfig.GetKey("version")                       //energy analysis (from sCalculator)
                    ))
                    return false;
                // Recorded only after LoadValues succeeded; an earlier false return leaves it
                // empty so the next call reloads.
                this.oldComCode = unitDS.CommercialCode;

                //ambient
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is leaving water plus the design difference: 6.67 + 5.56 =
                // 12.23.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                //drawing
                ke.GeneralData.Dimensions.DrawingName = string.Format(
                    "VBlock_QE{0}{1}.jpg",
                    ke.GeneralData.Cooling.AirExchanger.Number > 8 ? "i" : "e",
                    ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? string.Empty : "_SP"
                    );

                //plumbing
                loadPlumbingData();

                //protections
                if (this.unitConfig.IsValue("coil", "R") || this.unitConfig.IsValue("coil", "S"))
                {
                    // Coil options R and S blank weights and refrigerant and oil charges. A zero
                    // empty weight also disables the working-weight recomputation near the end of
                    // the method.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;

                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
                // Same weight blanking for fan group J. The gas and oil charges are left as
                // loaded.
                if (this.unitConfig.IsValue("fan_group", "J"))
                {
                    //offuscamento peso -> circuiti esterni
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs on both the cached and the fresh branch, so results are recalculated on every
            // call that asks for it.
            if (CalculateToo)
            {
                if (this.unitConfig.IsValue("heat_recovery", "D"))
                {
                    //se applicazione 10%GLY -> check on inlet temp!
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        // For example, an inlet of 34.9 fails with TooLowInletTemp_Recovery, while
                        // 35 passes and only gets the note below.
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new ZENTAVIO.CalculationMessage
                            {
                                where = ZENTAVIO.eCalcWhere.Recovery,
                                message = ZENTAVIO.eCalcMessages.TooLowInletTemp_Recovery
                            });

                            // Returns before calcWorkingModes and before ke is copied back into
                            // unitDS.
                            return false;
                        }

                        ke.Results.Recovery.Messages.Add(new Tuple<ZENTAVIO.ResourceManagers, string>(
                            ZENTAVIO.ResourceManagers.Selection,
                            "note_checkRecoveryInletTemp"));
                    }
                }

                // Reads the requested conditions already held in ke.Results and fills the
                // calculated results back into ke.
                calcWorkingModes();
            }

            //modifica weight con water volume...
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                // Working weight is empty weight plus water content truncated to int, e.g. 1200 +
                // 45.8 gives 1245. With a recovery option fitted, a zero recovery content blanks
                // the working weight instead of adding to it.
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

                //with recovery...
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    //possible SC on recovery
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                        ke.GeneralData.Weight_working = 0;
                    else
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                }
            }

            // Hands the loaded and calculated data back to the caller on every path that reaches
            // here.
            unitDS = ke;

            //ritorno i messaggi (che magari implicano un msg e uno stop)
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Gives the model and version keys used to find polynomial rows. An empty pair means the
        /// class is not initialised or the code does not parse. When not linked, this also sets the
        /// engine's commercial code, so calling it with another code changes what later GetKey
        /// calls return.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;

                //wrong commercial code!!
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string polyModel = unitConfig.GetKey("model");
            string polyVersion = unitConfig.GetKey("version");

            return Tuple.Create(polyModel, polyVersion);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // The controls are read by fixed position: index 0 is the air dry-bulb box and index 1
            // the leaving-water box, so the list needs at least two entries.
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            //cooling
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// When not linked, the assignment makes the comparison below true, so the local envelopes
        /// are always used. A linked engine holding a different code falls back to the base lookup,
        /// and the extra parameters are not passed on.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, ZENTAVIO.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            //use this one only if current commercial code (used to setup default options) is the same of the pointed commercial code!
            //if not, load by default and change the env for matching the pointed unit forcing execution of the next elseif...
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists matching units as (unit code, name plus option string) pairs. The search needs
        /// "air_freecooling" and at least one of the two efficiency version keys. Candidate rows
        /// come from a capacity-range query, and each row is kept with the first application option
        /// that passes both the configuration check and the cooling envelope test.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var units = new List<Tuple<string, string>>();

            //ne solo free-cooling ne solo free-cooling+heat-recovery...
            if (!searchedKeys.Contains("air_freecooling"))
                return units;
            
            // These application codes are only read by the nested loop below; the query itself
            // gets only versList.
            var applList = new List<string>() { "F", "P" }; //-10Gly  // FC
            var versList = new List<string>();
            if (searchedKeys.Contains("version-highefficiency"))
            {
                // Each version key adds its pair of version codes; both keys together give four
                // codes.
                versList.Add("A");   //SC-V   // HE
                versList.Add("U");   //SC
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versList.Add("E");   //SC-V   // LN-HE
                versList.Add("N");   //SC
            }

            if (versList.Count == 0)
                return units;

            var powerList = new List<string>();

            for (int i = 0; i < applList.Count; i++)
            {
                for (int j = 0; j < powerList.Count; j++)
                {
                    versList.Add(ZENTAVIO.BuildDbVersion(applList[i], powerList[j]));
                }
            }

            // A (0, 0) range is passed when no capacity was asked for in that mode.
            var cool_range = new Tuple<int, int>(0, 0);
            var fc_range = new Tuple<int, int>(0, 0);

            // The bounds are the asked capacity scaled down and up by the tolerance percentage.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                cool_range = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                    );

            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
                fc_range = new Tuple<int, int>(
                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)
                    );

            // The null argument leaves that range position unused.
            DataTable dt = zentaVio.Generic.FindUnitRange(this.unitCode, versList.ToArray(), cool_range, null, fc_range);

            if (dt == null || dt.Rows.Count == 0)
                return units;

            // Starts from the options chosen in the engine and rewrites size, model, version and
            // application per row; any other options stay as currently chosen.
            var avail_options = this.unitConfig.GetChosenOptions();
            var found = false;

            foreach (DataRow row in dt.Rows)
            {
                // The Version column is expected to hold the model and version separated by a
                // space; only the first two tokens are used.
                var unit_version = row["Version"].ToString().Split(' ');
                avail_options[0] = row["Size"].ToString();
                avail_options[this.unitConfig.GetKeyIndex("model")] = unit_version[0];
                avail_options[this.unitConfig.GetKeyIndex("version")] = unit_version[1];

                found = false;

                // Application options are tried in the engine's list order. The found flag stops
                // further tries once one fits, so each row adds at most one unit.
                foreach (string appli in this.unitConfig.GetKeyOptionList("application"))
                {
                    if (!found)
                    {
                        avail_options[this.unitConfig.GetKeyIndex("application")] = appli;

                        // Besides the configuration check, the option's cooling envelope must
                        // include the reference leaving-water temperature on its X axis.
                        if (this.unitConfig.CheckConfiguration(avail_options) &&
                            loadEnvelopes(avail_options[this.unitConfig.GetKeyIndex("size")], ZENTAVIO.BuildDbVersion(avail_options[this.unitConfig.GetKeyIndex("application")], avail_options[this.unitConfig.GetKeyIndex("version")], avail_options[this.unitConfig.GetKeyIndex("fan_group")]), ZENTAVIO.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        {
                            // The second item is the unit name followed by every option code
                            // joined with no separator.
                            units.Add(new Tuple<string, string>(this.unitConfig.UnitCode, this.unitConfig.UnitName + string.Join(string.Empty, avail_options.ToArray())));
                            found = true;
                        }
                    }
                }
            }

            return units;
        }

        /// <summary>
        /// Fan speed control is reported for every configuration.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return true;
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Both are needed: ke comes from GetUnitData and unitConfig from Init.
            if (ke == null || unitConfig == null)
                return null;

            // Arguments are positional. Cooling and free-cooling conditions come from the last
            // calculation held in ke, and the trailing null and zeros fill the parameters this
            // family does not supply.
            return ZENTAVIO.GetTechnicalDocument(
                language,
                unitConfig,
                "model", false, false, false,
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
                null, 0, 0, .0, 0, .0,
                mSystem_converter);
        }

        /// <summary>
        /// warningOnly returns text alerts only. Otherwise it returns the part-load EER table, and
        /// only when all four part-load entries of the efficiency diagram are non-zero. An empty
        /// list is returned before any data is loaded.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<baseElement>();

            if (ke == null)
                return notes;

            // Each alert is tested on its own, so several can be returned together.
            if (warningOnly)
            {
                //recovery 10%GLY (checking mode) -> applicabilità recupero calore
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    //se applicazione 10%GLY -> check on inlet temp!
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        notes.Add(new FormattedText(ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }

                //recupero senza heat su capacita
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    notes.Add(new FormattedText(ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                //se la TBS è <-10°C -> accessorio XLA
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    notes.Add(new FormattedText(string.Format(ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));

                //se la configurazione without pumps!!
                if (unitConfig.GetKey("plumbing").EndsWith("I") || unitConfig.GetKey("plumbing").EndsWith("J"))
                    notes.Add(new FormattedText(ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "note_checkConfiguration", language)));
            }
            else
            {
                //EER level
                var eff = ZENTAVIO.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0");

                // Entries 1 to 4 feed the 100, 75, 50 and 25 percent rows; entry 0 is the one
                // calcWorkingModes stores as IPLV.
                if (eff[1] != 0 && eff[2] != 0 && eff[3] != 0 && eff[4] != 0)
                {
                    // One converter serves the whole table. Each Convert call sets the value and
                    // symbol that the next ToString or Symbol read returns, so Convert must come
                    // right before the read.
                    var phisics = new FloatingDot();
                    phisics.SetConversions(mSystem_converter);
                    phisics.SetLocalization(language);
                    phisics.ParseCertifications(ke.Certifications);

                    TableRow tableRow;
                    Table diagram = new Table(ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "PartLoad_Title", language))
                    {
                        Margin = new System.Windows.Forms.Padding(0, 0, 0, 25),
                        BorderedRows = true,
                        ShowHeaderText = true
                    };

                    diagram.Columns.Add(new TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    diagram.Columns.Add(new TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    diagram.Columns.Add(new TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    diagram.Columns.Add(new TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    //intestazioni
                    diagram.Columns[0].HeaderText = ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    diagram.Columns[0].HeaderUnit = ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "MSU_Percentage", language);

                    // Converting 1 here only loads the unit symbol for the air column header; the
                    // same is done for EER below.
                    phisics.Convert(1, FloatingDot.Units.AirTemperature);
                    diagram.Columns[1].HeaderText = ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "tempAir", language);
                    diagram.Columns[1].HeaderUnit = phisics.Symbol;
                    diagram.Columns[2].HeaderText = ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    diagram.Columns[2].HeaderUnit = ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "MSU_Percentage", language);

                    phisics.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    diagram.Columns[3].HeaderText = ZENTAVIO.GetLocalizedString(ZENTAVIO.ResourceManagers.Selection, "EER", language);
                    diagram.Columns[3].HeaderUnit = phisics.Symbol;

                    //linee
                    tableRow = diagram.NewRow();
                    tableRow[0].Cell.Add("100");
                    // The air temperature is converted to the user's unit system; the load step
                    // and weight cells stay as fixed strings.
                    phisics.Convert(35, FloatingDot.Units.AirTemperature);
                    tableRow[1].Cell.Add(phisics.ToString());
                    tableRow[2].Cell.Add("1");
                    phisics.Convert(eff[1], FloatingDot.Units.CoolingCOP_chiller);
                    tableRow[3].Cell.Add(phisics.ToString());
                    diagram.Rows.Add(tableRow);

                    tableRow = diagram.NewRow();
                    tableRow[0].Cell.Add("75");
                    phisics.Convert(26.65, FloatingDot.Units.AirTemperature);
                    tableRow[1].Cell.Add(phisics.ToString());
                    tableRow[2].Cell.Add("42");
                    phisics.Convert(eff[2], FloatingDot.Units.CoolingCOP_chiller);
                    tableRow[3].Cell.Add(phisics.ToString());
                    diagram.Rows.Add(tableRow);

                    tableRow = diagram.NewRow();
                    tableRow[0].Cell.Add("50");
                    phisics.Convert(18.35, FloatingDot.Units.AirTemperature);
                    tableRow[1].Cell.Add(phisics.ToString());
                    tableRow[2].Cell.Add("45");
                    phisics.Convert(eff[3], FloatingDot.Units.CoolingCOP_chiller);
                    tableRow[3].Cell.Add(phisics.ToString());
                    diagram.Rows.Add(tableRow);

                    tableRow = diagram.NewRow();
                    tableRow[0].Cell.Add("25");
                    phisics.Convert(12.8, FloatingDot.Units.AirTemperature);
                    tableRow[1].Cell.Add(phisics.ToString());
                    tableRow[2].Cell.Add("12");
                    phisics.Convert(eff[4], FloatingDot.Units.CoolingCOP_chiller);
                    tableRow[3].Cell.Add(phisics.ToString());
                    diagram.Rows.Add(tableRow);

                    // The table is added as a single note element.
                    notes.Add(diagram);
                }
            }

            return notes;
        }

        //cooling max parameters setup
        private void UpdateCoolTBS(control_item tbox)
        {
            // Defaults come from Setup (-10 to 50, fallback 35). In Checking mode the range
            // becomes the lowest and highest Y of all cooling envelopes, which is the air axis.
            // Rounding to five decimals lets a value such as 50.000000001 count as 50.
            double minTBS = COOLING_AIR_MIN;
            double maxTBS = COOLING_AIR_MAX;
            double ASK = COOLING_AIR;
            double value = Math.Round(tbox.value, 5);

            if (selType == ZENTAVIO.eSelectionType.Checking)
            {
                //ricarico tutti gli envelopes e ne triggero il limite superiore
                List<Envelope> all_envelopes = loadEnvelopes(ZENTAVIO.eCalcWhere.Cooling);

                minTBS = all_envelopes.Min(envelope => { return envelope.MinY(); });
                maxTBS = all_envelopes.Max(envelope => { return envelope.MaxY(); });
            }

            // An out-of-range value is replaced by 35 in both modes; for example 55 with the
            // default limits becomes 35.
            if (value < minTBS | value > maxTBS)
                tbox.value = ASK;

            //value setup
            tbox.minimum_value = minTBS;
            tbox.maximum_value = maxTBS;
        }

        /// <summary>
        /// Same pattern on the X (leaving-water) axis, defaults -10 to 18 with fallback 6.67. In
        /// Checking mode the fallback becomes the envelope maximum, so with envelopes spanning -8
        /// to 20 a value of 25 is reset to 20.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double minLWT = COOLING_WATER_OUT_MIN;
            double maxLWT = COOLING_WATER_OUT_MAX;
            double ASK = COOLING_WATER_OUT;
            double value = Math.Round(tbox.value, 5);

            if (selType == ZENTAVIO.eSelectionType.Checking)
            {
                //ricarico tutti gli envelopes e ne triggero il limite superiore
                List<Envelope> all_envelopes = loadEnvelopes(ZENTAVIO.eCalcWhere.Cooling);

                //max X value...
                minLWT = all_envelopes.Min(envelope => { return envelope.MinX(); });
                maxLWT = all_envelopes.Max(envelope => { return envelope.MaxX(); });
                ASK = maxLWT;
            }

            if (value < minLWT | value > maxLWT)
                tbox.value = ASK;

            //value setup
            tbox.minimum_value = minLWT;
            tbox.maximum_value = maxLWT;
        }

        //Execute calculations
        private void calcWorkingModes()
        {
            // Builds the cooling, free-cooling and recovery inputs from GeneralData, the Setup
            // constants and the polynomials, then runs AirToWater on ke. Afterwards it stores IPLV
            // and, outside Standard mode, runs the AHRI part-load and free-cooling energy
            // analyses. loadPolyData reads the dry temperature already in ke.Results, so the
            // requested conditions must be there before this runs.
            AirToWater speedwater;
            var cooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo freecooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();
            // Stays 1.0 and is only passed to the free-cooling energy analysis.
            var insulation_corrective = 1.0;

            //load cooling data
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
            // Each loadPolyData call also calls PolynomialSearchKeys, which reassigns the engine's
            // commercial code when not linked.
            cooling.coeff_capacity = loadPolyData(ZENTAVIO.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ZENTAVIO.ePolyType.CoolingAbsorbed);
            // The cooling envelopes passed here have the dcp envelope merged in when heat recovery
            // option D is set.
            cooling.envelopes = loadEnvelopes(ZENTAVIO.eCalcWhere.Cooling);

            //forzo il calcolo per mantenere la cap richiesta dal cliente!!
            ke.CalculationRule = CalculationRules.none;

            //load freecooling data
            freecooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
            freecooling.Power = ke.GeneralData.FreeCooling.Power;
            freecooling.Air_temperature = FREECOOLING_AIR;
            freecooling.WaterOut_temperature = FREECOOLING_WATER_IN;
            freecooling.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            freecooling.coeff_capacity = loadPolyData(ZENTAVIO.ePolyType.FreeCoolingCapacity_AirMode);
            // A synthetic envelope built from the free-cooling limits, not the stored one (see
            // loadEnvelopes).
            freecooling.envelopes = loadEnvelopes(ZENTAVIO.eCalcWhere.FreeCooling);

            // Recovery inputs are filled only when recovery was requested; otherwise an empty
            // UnitInfo is passed to AirToWater.
            if (ke.Results.Recovery.ToDo)
            {
                recovery.coeff_capacity = loadPolyData(ZENTAVIO.ePolyType.PartialRecoveryCapacity);

                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20.0;

                //load recovery data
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

            //new calculation module
            speedwater = new AirToWater(
                cooling,
                freecooling,
                null,
                recovery,
                nominalVolt,
                unitVolt,
                ke.CalculationRule
                );
            // V-block layout flag for the calculation module.
            speedwater.IsVBlock = true;
            speedwater.SkipStatusOnErrors = this.SkipStatusOnErrors;

            // Fills ke.Results and may add messages, which are merged into ke.Messages right
            // after.
            speedwater.Run(ke);

            //esito SCROLL + DCP
            DCPXon = speedwater.IsDCPactive;

            //possibili messaggi
            ke.Messages.AddRange(speedwater.Messages);

            //IPLV calculation
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio(0);

            //analisi energetiche...
            if (CalculationMode == SelectionCalculationMode.Standard)
                return;

            // search keys for polynomial!!
            Tuple<string, string> searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

            // [AHRI]
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                //100% load step
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                // The first part-load step is overwritten with the nominal full-load values before
                // the AHRI calculation uses the list.
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;

                part_load.Calculate4AHRI(
                    unitCode,
                    this.unitConfig.GetKey("size"),
                    searchKeys.Item1,                               //model
                    searchKeys.Item2,                               //version
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling
                    );
            }

            // [NON-AHRI]
            // NOTE: 
            // - FREE-COOLING energy analysis only! (AHRI not needed)
            // - HEAT-RECOVERY IGNORED!
            if (ke.Results.FreeCooling.Status == true)
            {
                // Runs only when the free-cooling result status is true. It updates ke by
                // reference using the same search keys as the AHRI step.
                speedwater.Calculate_FreeCooling_EnergyAnalysis(
                    ref ke,
                    unitCode,
                    searchKeys.Item1,
                    searchKeys.Item2,
                    COOLING_WATER_DT,
                    insulation_corrective,
                    freecooling,
                    cooling,
                    nominalVolt,
                    unitVolt
                    );
            }
        }

        /// <summary>
        /// Loads the polynomial coefficients for one curve type. The air dry temperature argument
        /// is the cooling one for cooling and recovery curves, 0 for air-mode free-cooling, and NaN
        /// for any other type.
        /// </summary>
        private double[] loadPolyData(ZENTAVIO.ePolyType unitType)
        {
            double dry_temp;

            Tuple<string, string> searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

            switch (unitType)
            {
                case ZENTAVIO.ePolyType.CoolingCapacity:
                case ZENTAVIO.ePolyType.CoolingAbsorbed:
                    dry_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case ZENTAVIO.ePolyType.FreeCoolingCapacity_AirMode:
                    dry_temp = .0;
                    break;

                case ZENTAVIO.ePolyType.PartialRecoveryCapacity:
                    dry_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                default:
                    dry_temp = double.NaN;
                    break;
            }

            return ZENTAVIO.LoadPolynomial(
                unitCode,
                this.unitConfig.GetKey("size"),
                searchKeys.Item1,
                searchKeys.Item2,
                unitType,
                0,
                dry_temp);
        }

        //pumps
        private void loadPlumbingData()
        {
            // Uses unitVolt, so it must run after the power-supply switch in GetUnitData. The
            // standby count is reset on every load.
            standby_pumps = 0;
            // Plumbing "00" leaves the pump lists as they were and the standby count at zero. No
            // pump-mismatch message is raised in that case.
            if (this.unitConfig.IsValue("plumbing", "00")) //no pump
                return;

            // Pumps are looked up by model and the full plumbing key at the unit voltage.
            ke.Results.Cooling.Pumps = ZENTAVIO.LoadPumpList(this.unitCode, null, this.unitConfig.GetKey("model"), null, this.unitConfig.GetKey("plumbing"), unitVolt);

            // Free-cooling starts from a copy of the cooling pump list.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            //standby pumps numbers
            // Plumbing keys starting with D or B count every loaded pump as standby.
            if (this.unitConfig.GetKey("plumbing").StartsWith("D") || this.unitConfig.GetKey("plumbing").StartsWith("B"))
                standby_pumps = ke.Results.Cooling.Pumps.Count;

            // The mismatch message cannot be cleared, so it keeps GetUnitData returning false.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new ZENTAVIO.CalculationMessage
                {
                    message = ZENTAVIO.eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
        }

        //Envelopes
        private List<Envelope> loadEnvelopes(ZENTAVIO.eCalcWhere operationMode)
        {
            // The envelope version key combines application, version and fan group, in that order.
            return loadEnvelopes(this.unitConfig.GetKey("size"),
                    ZENTAVIO.BuildDbVersion(
                        this.unitConfig.GetKey("application"),
                        this.unitConfig.GetKey("version"),
                        this.unitConfig.GetKey("fan_group")),
                    operationMode);
        }

        /// <summary>
        /// For free-cooling, the stored envelopes are replaced by one standard envelope built from
        /// the Setup limits and split at an X value that depends on the application. For other
        /// modes with heat recovery option D, the dcp envelope is merged into the standard one.
        /// Otherwise the stored list is returned unchanged.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, ZENTAVIO.eCalcWhere operationMode)
        {
            Envelope new_env;
            var all_env = ZENTAVIO.LoadEnvelopes(unitCode, unitSize, unitVersion);

            if (operationMode == ZENTAVIO.eCalcWhere.FreeCooling)
            {
                new_env = new Envelope();

                //punti ambientali sempre attivi (limitati dalla Tacqua)
                new_env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                // Corners with the Setup values: (-7, -20), (-7, -9), (28, 26) and (28, -20), with
                // X as water inlet and Y as air.
                new_env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                new_env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                new_env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);

                new_env.LocalizationTag = "std";
                new_env.Type = Envelope.EnvelopeType.Standard;

                //shift default envel on the right on the basis of the APPLICATION
                if (this.unitConfig != null)
                {
                    // Applications Y and Z split at the standard envelope's maximum X plus 10 with
                    // side 0; all others at its minimum X plus 3 with side 1. Both need a standard
                    // envelope in the loaded list.
                    if (this.unitConfig.IsValue("application", "Y") || this.unitConfig.IsValue("application", "Z"))
                        new_env.SplitFromXvalue(
                            all_env.Find(e => e.Type == Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0);
                    else
                        new_env.SplitFromXvalue(
                            all_env.Find(e => e.Type == Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1);
                }

                // After this, the result holds only the synthetic free-cooling envelope.
                all_env.Clear();
                all_env.Add(new_env, ZENTAVIO.eCalcWhere.FreeCooling);
            }
            else if (this.unitConfig.IsValue("heat_recovery", "D"))
            {
                var dcp_env = all_env.Find(env => env.Tag == "dcp");
                var std_env = all_env.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                // The merge happens only when both envelopes exist, and the dcp envelope is then
                // removed so it is not returned twice.
                if (std_env != null & dcp_env != null)
                {
                    std_env.MergeWith(dcp_env);
                    all_env.Remove(dcp_env);
                }
            }

            return all_env;
        }

        //EER level
        private double GetEfficiencyRatio(int type)
        {
            // Returns one entry of the generic efficiency diagram for the current size and version
            // with both trailing keys "0"; calcWorkingModes uses entry 0 as IPLV.
            return ZENTAVIO.LoadGenericDiagram(unitCode, this.unitConfig.GetKey("size"), this.unitConfig.GetKey("version"), "0", "0")[type];
        }
    }
}
