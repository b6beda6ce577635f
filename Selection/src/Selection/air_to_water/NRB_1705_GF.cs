/*
 * Sizes and calculates one glycol-free air-to-water free-cooling chiller family from a
 * configuration engine and per-unit data tables. Init stores the engine and the temperature
 * limits. GetUnitData then loads the unit's data into the shared ke dataset, once per commercial
 * code, and runs calcWorkingModes. That step feeds nominal data, polynomials and envelopes into an
 * AirToWater calculation, followed by part-load and IPLV analysis. Envelopes for cooling come from
 * the unit files, while the free-cooling envelope is built from the limits set in Setup.
 * TechnicalDocument and GetNotes read ke, and the DCPXon flag left by the most recent calculation,
 * so they are meaningful only after GetUnitData has run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static Aldenex.ChillerSelector.partLoad;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;
using Aldenex.Configurator;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    /// <summary>
    /// Fills the shared state inherited from _Base (ke, unitConfig, part_load, the temperature
    /// limits, DCPXon) for this unit family; Init must be called before any other member because
    /// every method reads unitConfig.
    /// </summary>
    class NRB_1705_GF : _Base
    {
        #region PRIVATE FIELDS

        /// <summary>
        /// Both are set to 400 each time a new commercial code is loaded, then passed to pump
        /// loading and to the AirToWater calculation; they are 0 before the first load.
        /// </summary>
        int unitVolt, nominalVolt;

        /// <summary>
        /// Checking narrows the option ranges in UpdateCoolTBS and UpdateCoolTWout to the unit's
        /// own cooling envelopes; other selection types keep the fixed limits.
        /// </summary>
        Generic.eSelectionType selType;

        /// <summary>
        /// Extra pump count reported in the technical document; loadPlumbingData resets it on every
        /// reload.
        /// </summary>
        private int standby_pumps;

        /// <summary>
        /// Commercial code whose data currently sits in ke; GetUnitData reloads from the tables
        /// only when the incoming code differs from it.
        /// </summary>
        private string oldComCode = string.Empty;

        #endregion

        #region PUBLIC INITIALIZATIONS

        /// <summary>
        /// Standalone engine: ".UE" is stripped from the code kept for table lookups, but the
        /// engine receives the full code; BindToMatches is switched on only for Checking
        /// selections.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Linked engine owned by the caller: isEngineLinked stops the other methods from
        /// overwriting its CommercialCode, and the selection type is inferred back from
        /// BindToMatches, mirroring the first overload.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches) ? Generic.eSelectionType.Checking : Generic.eSelectionType.Lineup;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Creates a fresh part-load calculator and sets the defaults and limits used for option
        /// ranges, envelopes and nominal reference conditions.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            // cooling required capacity
            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // freecooling required capacity
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            // With the cooling limits above, the free-cooling inlet range is -8+3 = -5 to 18+10 =
            // 28 and the free-cooling air maximum is 28-2 = 26; loadEnvelopes builds the
            // free-cooling envelope from these values.
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;
            FREECOOLING_GLYCOLFREE_GLYCOL = 30;

            // backward compatibility
            GlycolFreeSidePercentage = FREECOOLING_GLYCOLFREE_GLYCOL;

            // heat recovery required capacity
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // Marks the unit as air-condensed and glycol-free for code that reads UnitInfo.
            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.GlycolFree;
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// On a repeated commercial code the cached ke is reused; on a new one the unit tables are
        /// reloaded into ke. Either way glycol is reset, the recovery inlet is checked and, when
        /// CalculateToo is set, every working mode is recalculated. unitDS is then replaced by ke,
        /// and the call returns true when ke carries no error messages.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // Even on a cache hit a standalone engine is re-pointed at the code, because other
                // calls such as GetAvailableUnits or UpdateOptions may have moved it to a
                // different code.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Passes ke by ref to unitDS.ClearAndCopyDataButKeepingPumps; any messages
                    // left in ke stop the call here and are handed back on unitDS.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0) {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // ke becomes the caller's dataset object, and the cache key is cleared first so
                // that any early return below forces a full reload on the next call.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked) {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                // The size key is read after the code is assigned, so for a standalone engine it
                // reflects the new code.
                ke.UnitSize = unitConfig.GetKey("size");
                
                // A code that cannot be parsed ends the call before ke's data is cleared.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;
                
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // Ten version keys are built from model and version, some extended with fan_group,
                // plumbing or heat_recovery; when heat_recovery equals "°" the recovery version is
                // passed empty. If loading fails the call returns false with the cache key still
                // empty.
                if (!ke.LoadValues(
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("heat_recovery"),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"))))
                        return false;
                // The cache key is recorded only after a successful load, so a failed load is
                // retried in full.
                oldComCode = unitDS.CommercialCode;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet reference is outlet plus delta: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;  // historical
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
                
                // Units with four air exchangers use the 2B drawing, with "00" when plumbing is
                // "00" and "XX" otherwise. Other units use the QE drawing, "i" when dimension C is
                // a multiple of 1190 and "e" otherwise. For example C = 2380 with an empty
                // technical space gives "VBlock_QEi.jpg"; a non-empty technical space appends
                // "_SP".
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_2B{0}{1}.jpg", (unitConfig.IsValue("plumbing", "00") ? "00" : "XX"),
                            (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", (ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e"),
                            (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
                }

                // Must follow LoadValues, because pump currents are added onto the FLA and LRA
                // values that LoadValues fills.
                loadPlumbingData();
                
                // For coil options I, R, S or V the loaded gas and oil charges are dropped.
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            // Runs on both the cached and the reloaded path, so a glycol value left on the dataset
            // by the caller is overwritten with 0 and ethylene.
            ke.Results.Cooling.WaterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
            ke.Results.Cooling.WaterExchanger.Glycol = 0;
            ke.Results.FreeCooling.WaterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
            ke.Results.FreeCooling.WaterExchanger.Glycol = 0;

            if (CalculateToo)
            {
                // Heat recovery D on applications Y or Z needs a recovery inlet of at least 35 °C:
                // a lower value adds an error and stops before any calculation, otherwise a note
                // to check the inlet is attached to the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35d)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // Fills every result block of ke; with CalculateToo false the loaded data is
                // returned uncalculated.
                calcWorkingModes();
            }

            // Hands the caller the dataset that holds the results; warnings alone do not make the
            // result false.
            unitDS = ke;
            return ke.Messages.HasErrors() == false;
        }

        /// <summary>
        /// The polynomial key pair is just the model and version option codes of the given
        /// commercial code; an empty pair is returned when Init has not run or the code fails to
        /// parse. For a standalone engine this call also re-points the engine at that code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked) {
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string model = unitConfig.GetKey("model"),
                    version = unitConfig.GetKey("version");

            return Tuple.Create(model, version);
        }

        /// <summary>
        /// Expects at least two controls: the first is the cooling air temperature, the second the
        /// cooling water outlet temperature.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// The unit's own envelopes are returned when the engine holds the requested code; a linked
        /// engine holding another code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) {
                unitConfig.CommercialCode = commercialCode;
            }

            return (unitConfig.CommercialCode == commercialCode) ? loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists the unit variants that match the searched keys and the reference capacities.
        /// Series G and B are combined with the fan versions picked by the efficiency keys. Rows
        /// returned by FindUnitRange are expanded over every fan group except "M", keeping per fan
        /// group the first application that passes CheckConfiguration and whose cooling envelope
        /// covers the reference outlet temperature.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new List<Tuple<string, string>>();
            DataTable foundUnits;
            List<string> models = new List<string>();
            List<string> serieses = new List<string>();
            List<string> freeCoolingFans = new List<string>();
            Tuple<int, int> CapacityCool_range = new Tuple<int, int>(0, 0), CapacityFreecooling_range = new Tuple<int, int>(0, 0);

            // Without the free-cooling search key this family is never offered.
            if (!searchedKeys.Contains("air_freecooling"))
                return units;

            serieses.Add("G");
            serieses.Add("B");

            if (searchedKeys.Contains("version-highefficiency"))
            {
                freeCoolingFans.Add("A");
                freeCoolingFans.Add("U");
            }

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                freeCoolingFans.Add("E");
                freeCoolingFans.Add("N");
            }

            // Neither efficiency key was searched, so there are no model codes to look up.
            if (freeCoolingFans.Count == 0)
                return units;

            for (int s = 0; s < serieses.Count; s++)
            {
                for (int f = 0; f < freeCoolingFans.Count; f++)
                {
                    models.Add(Generic.BuildDbVersion(serieses[s], freeCoolingFans[f]));
                }
            }

            // A non-positive asked capacity leaves the range at (0, 0). For example, 100 kW asked
            // with 10 % tolerance gives (90, 110) after truncation to int.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                CapacityCool_range = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1d - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)),
                                       (int)(referenceDS.Results.Cooling.Capacity_Asked * (1d + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)));
            }
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                CapacityFreecooling_range = new Tuple<int, int>((int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1d - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100d)),
                                        (int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1d + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100d)));
            }

            foundUnits = Generic.FindUnitRange(unitCode, models.ToArray(), CapacityCool_range, null, CapacityFreecooling_range);

            if (foundUnits == null || foundUnits.Rows.Count == 0)
                return units;

            // The chosen option list is reused and overwritten in place for every candidate row,
            // fan group and application.
            List<string> sks = unitConfig.GetChosenOptions();
            bool found = false;

            foreach (DataRow row in foundUnits.Rows)
            {
                // The Version column is expected to hold model and version separated by a space;
                // index 1 requires at least two parts.
                string[] ss = row["Version"].ToString().Split(new[] { ' ' });

                sks[0] = row["Size"].ToString();
                sks[unitConfig.GetKeyIndex("model")] = ss[0];
                sks[unitConfig.GetKeyIndex("version")] = ss[1];

                foreach (string fan in unitConfig.GetKeyOptionList("fan_group"))
                {
                    if (fan == "M")
                        continue;

                    // Reset per fan group, so each fan group can contribute at most one
                    // application.
                    found = false;

                    sks[unitConfig.GetKeyIndex("fan_group")] = fan;

                    foreach (string app in unitConfig.GetKeyOptionList("application"))
                    {
                        if (found)
                            break;

                        sks[unitConfig.GetKeyIndex("application")] = app;

                        if (!unitConfig.CheckConfiguration(sks))
                            continue;

                        // The candidate's cooling envelopes are loaded with the same application,
                        // model, version and fan_group key order that loadEnvelopes uses for the
                        // current configuration.
                        if (!loadEnvelopes(sks[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(sks[unitConfig.GetKeyIndex("application")], sks[unitConfig.GetKeyIndex("model")], sks[unitConfig.GetKeyIndex("version")], sks[unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            continue;

                        // The unit name is the family name followed by every option code
                        // concatenated without separators.
                        units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", sks.ToArray())));
                        found = true;
                    }
                }
            }

            return units;
        }

        /// <summary>
        /// True when fan group J, heat recovery D, or version E or N is configured.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") ||
                    (unitConfig.IsValue("heat_recovery", "D") ||
                     unitConfig.IsValue("version", "E") ||
                     unitConfig.IsValue("version", "N"));
        }

        #endregion

        #region DOCUMENTS METHODS

        /// <summary>
        /// Returns null until GetUnitData has filled ke. Note 1 needs a fan group other than J plus
        /// any of DCPXon, recovery D or version E or N; note 2 needs DCPXon and none of J, D, E or
        /// N, so whenever note 2 is shown note 1 is too. DCPXon comes from the last
        /// calcWorkingModes run.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            bool
                showNote1 = (!unitConfig.IsValue("fan_group", "J") &&
                            (DCPXon ||
                             unitConfig.IsValue("heat_recovery", "D") ||
                             unitConfig.IsValue("version", "E") ||
                             unitConfig.IsValue("version", "N"))), // noise control motorwork

                showNote2 = (DCPXon &&
                            (!unitConfig.IsValue("fan_group", "J") &&
                             !unitConfig.IsValue("heat_recovery", "D") &&
                             !unitConfig.IsValue("version", "E") &&
                             !unitConfig.IsValue("version", "N")));   // EER control motorwork

            // The pump count includes standby pumps, and the plumbing label is omitted for
            // plumbing "00".
            return Generic.GetTechnicalDocument(language, unitConfig, "model", showNote1, showNote2, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.FreeCooling.Capacity, ke.Results.FreeCooling.AirExchanger.DryTemperature, ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                (unitConfig.IsValue("plumbing", "00") ? null : "plumbing"),
                ke.Results.Cooling.Pumps.Count + standby_pumps, 
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// Without warningOnly the list stays empty. Warnings cover recovery D on applications Y or
        /// Z, recovery D whose recovery step was switched off, and cooling air below -10 °C; for
        /// example -12 °C adds the XLA accessory note.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();
            if (ke == null)
                return notes;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10d)
                {
                    notes.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }
            }

            return notes;
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// In Checking mode the air temperature limits become the lowest and highest Y values over
        /// all cooling envelopes, which requires at least one envelope since Min and Max throw on
        /// an empty sequence. A value outside the limits is reset to 35, after rounding to 5
        /// decimals so that float noise is not treated as out of range.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double tmpMin = COOLING_AIR_MIN,
                   tmpMax = COOLING_AIR_MAX,
                   tmpDef =  COOLING_AIR;

            double tboxValue = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking) {
                var env = loadEnvelopes(Generic.eCalcWhere.Cooling);
                tmpMin = env.Min(envelope => envelope.MinY());
                tmpMax = env.Max(envelope => envelope.MaxY());
            }

            if (tboxValue < tmpMin || tboxValue > tmpMax) {
                tbox.value = tmpDef;
            }

            tbox.minimum_value = tmpMin;
            tbox.maximum_value = tmpMax;
        }

        /// <summary>
        /// Same scheme on the envelopes' X axis for the water outlet. Here the default is also
        /// capped at the envelope maximum: with a maximum of 5 °C an out-of-range value becomes 5
        /// instead of 7.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double tmpMin = COOLING_WATER_OUT_MIN,
                   tmpMax = COOLING_WATER_OUT_MAX,
                   tmpDef = COOLING_WATER_OUT;

            double tboxValue = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking) {
                var env = loadEnvelopes(Generic.eCalcWhere.Cooling);
                tmpMin = env.Min(envelope => envelope.MinX());
                tmpMax = env.Max(envelope => envelope.MaxX());

                if (tmpDef > tmpMax) {
                    tmpDef = tmpMax;
                }
            }

            if (tboxValue < tmpMin || tboxValue > tmpMax) {
                tbox.value = tmpDef;
            }

            tbox.minimum_value = tmpMin;
            tbox.maximum_value = tmpMax;
        }

        /// <summary>
        /// Builds the nominal inputs for cooling, free cooling and, when requested, recovery, then
        /// runs AirToWater on ke. It stores the DCP flag and messages, and unless part-load is
        /// forced off it runs the energy analyses, the part-load table and the IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater unitCalc;

            AirToWater.UnitInfo unit_cooling = new AirToWater.UnitInfo(), unit_freecooling = new AirToWater.UnitInfo(), unit_recovery = new AirToWater.UnitInfo();
            // Stays 1 and is passed to the free-cooling energy analysis and the part-load
            // calculation.
            double df = 1d;

            // Nominal conditions
            unit_cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            unit_cooling.Power = ke.GeneralData.Cooling.Power;
            unit_cooling.Current = ke.GeneralData.Cooling.Current;
            unit_cooling.Air_temperature = COOLING_AIR;
            unit_cooling.WaterOut_temperature = COOLING_WATER_OUT;
            unit_cooling.DT = COOLING_WATER_DT;
            unit_cooling.DT_min = COOLING_WATER_DT_MIN;
            unit_cooling.DT_max = COOLING_WATER_DT_MAX;
            unit_cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            unit_cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            unit_cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            unit_cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            unit_cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            unit_cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            unit_freecooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
            unit_freecooling.Power = ke.GeneralData.FreeCooling.Power;
            unit_freecooling.Air_temperature = FREECOOLING_AIR;
            // The free-cooling inlet reference is supplied through the WaterOut_temperature slot.
            unit_freecooling.WaterOut_temperature = FREECOOLING_WATER_IN;
            unit_freecooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            unit_freecooling.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_GlycolFree);
            unit_freecooling.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);

            // Without recovery the recovery info stays a default instance and is still passed to
            // AirToWater.
            if (ke.Results.Recovery.ToDo)
            {
                unit_recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20d;

                unit_recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                unit_recovery.Power = ke.GeneralData.Recovery.Power;
                unit_recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                unit_recovery.DT = RECOVERY_WATER_DT;
                unit_recovery.DT_min = RECOVERY_WATER_DT_MIN;
                unit_recovery.DT_max = RECOVERY_WATER_DT_MAX;
                unit_recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                unit_recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                unit_recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The free-cooling side glycol (30 from Setup) and the fixed 400 V pair are passed
            // with the unit's calculation rule.
            unitCalc = new AirToWater(unit_cooling, unit_freecooling, null, unit_recovery, GlycolFreeSidePercentage, 0d, nominalVolt, unitVolt, ke.CalculationRule);

            unitCalc.IsVBlock = true;
            unitCalc.SkipStatusOnErrors = SkipStatusOnErrors;

            unitCalc.Run(ke);

            // Read later by TechnicalDocument to choose the motor notes.
            DCPXon = unitCalc.IsDCPactive;
            ke.Messages.AddRange(unitCalc.Messages);

            #region PARTIAL LOAD
            // ForceOff returns before the IPLV below, so IPLV keeps whatever value ke already
            // held.
            if (CalculationMode == SelectionCalculationMode.ForceOff)
                return;

            Tuple<string, string> poly_keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);

            // The cooling energy analysis runs only when cooling succeeded and a part-load
            // polynomial exists for this size, model and version.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2, OperatingMode.Cooling))
                unitCalc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, poly_keys.Item1, poly_keys.Item2, COOLING_WATER_DT, 1d, ke.Results.Cooling.WaterExchanger.InletTemperature);

            if (ke.Results.FreeCooling.Status)
                unitCalc.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, poly_keys.Item1, poly_keys.Item2, COOLING_WATER_DT, df, unit_freecooling, unit_cooling, nominalVolt, unitVolt);

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first point with no water delta gets the full-load exchanger flow before the
                // part-load table is calculated.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0d)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                part_load.Calculate(unitConfig.UnitCode, unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2, ke.Results.Cooling.PartLoadData,
                                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, df, ke.Results.Cooling.Pumps.DeepCopy(), OperatingMode.Cooling, ke.CalculationRule);

                // A 100 % point is overwritten with the main selection results, so the table
                // matches the full-load figures exactly.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // The IPLV uses the AHRI 50 Hz rule regardless of ke.CalculationRule and is computed
            // even when the cooling status is false; a DeepCopy of the pump list is passed rather
            // than ke's own list.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2,
                                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
            #endregion
        }
        #endregion

        #region POLYNOMIALS
        /// <summary>
        /// Loads the coefficients for one polynomial type under the current model and version. The
        /// middle lookup argument is the cooling air temperature for cooling and partial recovery,
        /// 0 for glycol-free free cooling, and NaN for any other type; the other two are 0.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double tmpTC;

            Tuple<string, string> keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    tmpTC = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.FreeCoolingCapacity_GlycolFree:
                    tmpTC = 0;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    tmpTC = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    tmpTC = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType,
                                          0, tmpTC, 0);
        }
        #endregion

        #region PLUMBING DATA

        /// <summary>
        /// load the plumbing data
        /// </summary>
        private void loadPlumbingData()
        {
            // Reset before the early return, so plumbing "00" reports no standby pumps.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            // Free cooling gets its own DeepCopy of the pump list instead of sharing the cooling
            // list object.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // Plumbing codes starting with D count as many standby pumps as duty pumps; two loaded
            // pumps appear as four in the document.
            if (unitConfig.GetKey("plumbing").StartsWith("D"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            foreach (pumpData curPump in ke.Results.Cooling.Pumps)
            {
                // Pump current is added only to values already above zero, so a zero FLA or LRA
                // stays zero.
                if (ke.GeneralData.Electrics.FLA > 0d)
                {
                    ke.GeneralData.Electrics.FLA += curPump.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0d)
                {
                    ke.GeneralData.Electrics.LRA += curPump.MaximumInputCurrent;
                }
            }

            // A missing pump for a plumbed unit adds a message that cannot be cleared.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        #endregion PLUMBING DATA

        #region ENVELOPES

        /// <summary>
        /// load envelopes from their file
        /// </summary>
        /// <param name="operationMode">The Aldenex.ChillerSelector work mode</param>
        /// <returns>returns the list of envelopes</returns>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Uses the current configuration's size and the key order application, model, version,
            // fan_group.
            return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }
        /// <summary>
        /// Cooling envelopes are read from the table for every mode; any mode other than free
        /// cooling returns them as loaded.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            var loadedEnvelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling);

            if (operationMode == Generic.eCalcWhere.FreeCooling)
            {
                var envelopes = new List<Envelope>();
                var freeCoolingEnvelope = new Envelope();

                // The free-cooling envelope corners, as (water inlet, air), are (-5, -20), (-5,
                // -7), (28, 26) and (28, -20) with the Setup limits.
                freeCoolingEnvelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                freeCoolingEnvelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2d));
                freeCoolingEnvelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                freeCoolingEnvelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                freeCoolingEnvelope.LocalizationTag = "std";
                freeCoolingEnvelope.Type = Envelope.EnvelopeType.Standard;

                if (unitConfig != null)
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        // Exactly one standard cooling envelope not tagged "lno" must exist, since
                        // Single throws otherwise. Applications Y and Z split at its maximum X
                        // plus 10, and all other applications split at its minimum X plus 3.
                        freeCoolingEnvelope.SplitFromXvalue(loadedEnvelopes.Single(e => e.Type == Envelope.EnvelopeType.Standard && e.Tag != "lno").MaxX() + COOLING_WATER_DT_MAX, 0);
                    }
                    else
                    {
                        freeCoolingEnvelope.SplitFromXvalue(loadedEnvelopes.Single(e => e.Type == Envelope.EnvelopeType.Standard && e.Tag != "lno").MinX() + COOLING_WATER_DT_MIN, 1);
                    }
                }

                // The returned list holds this single built envelope.
                envelopes.Add(freeCoolingEnvelope, Generic.eCalcWhere.FreeCooling);
                
                return envelopes;
            }
            
            return loadedEnvelopes;
        }
        #endregion ENVELOPES
    }
}
