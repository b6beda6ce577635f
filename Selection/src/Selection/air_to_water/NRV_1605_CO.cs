/*
 * Configures and calculates an air-cooled, cooling-only chiller, using the option keys parsed from
 * its commercial code. Either Init overload binds a ConfigEngine and calls Setup, which fixes the
 * temperature limits and the thermostatic valve table. GetUnitData caches by commercial code: a
 * new code is parsed, its database values are loaded into ke and the reference conditions are set,
 * while an unchanged code reuses ke. calcWorkingModes then runs the AirToWater calculation and,
 * outside normal mode, the part-load analysis. Envelopes, polynomials and efficiency diagrams are
 * looked up with keys built from the "size", "version", "fan_group" and "application" options, and
 * DCPXon from the last run feeds TechnicalDocument.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static PageDocument.Document;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System;

namespace Selection.air_to_water
{
    class NRV_1605_CO : _Base
    {
        /// <summary>
        /// Commercial code last parsed into ke; GetUnitData resets it to empty after a parse or
        /// load failure so that the next call parses the code again.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Valve entries that loadEnvelopes looks up by the configured "application" value to split
        /// each envelope; Setup adds them.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Both voltages are set to 400 whenever GetUnitData loads a new commercial code, and are
        /// passed to AirToWater.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// In Checking mode UpdateCoolTBS takes the air temperature limits from the envelopes
        /// instead of the fixed constants.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;

        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // unitCode drops ".UE" for database lookups, while the engine is built from the full
            // unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Matches are bound only in Checking mode; the other Init overload derives selType
            // from this flag the other way round.
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // An unlinked engine belongs to this object, so every public method pushes the
            // commercial code it receives into it before reading keys.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Selecting;
            unitConfig = engine;
            // A linked engine has its commercial code managed by its owner, so the methods below
            // never overwrite it.
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // Shared by both Init overloads: resets the part-load calculator and the default
            // limits used by calcWorkingModes and UpdateCoolTBS.
            part_load = new partLoad();
            COOLING_AIR_MIN = -10; COOLING_AIR_MAX = 48; COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 4; COOLING_WATER_OUT_MAX = 15; COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3; COOLING_WATER_DT_MAX = 10; COOLING_WATER_DT = 5;
            RECOVERY_WATER_OUT_MIN = 40; RECOVERY_WATER_OUT_MAX = 65; RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3; RECOVERY_WATER_DT_MAX = 15; RECOVERY_WATER_DT = 5;
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;

            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
        }

        /// <summary>
        /// Returns false on parse, load or calculation errors; otherwise unitDS receives ke and the
        /// result is true when ke holds no error messages.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // se il codice commerciale è variato, compongo
            // nuovamente la selezione, altrimenti prendo da memoria
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // With an unchanged code the cached configuration is reused and only the
                // calculation input is refreshed; any message stops the run before
                // calcWorkingModes.
                if (CalculateToo)
                { // esegue ogni volta i calcoli
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0) // presenza di errori di calcolo, ferma tutto
                    { unitDS.Messages = ke.Messages; return false; }  // errori di calcolo o pf
                }
            }
            else
            {
                // oldComCode is recorded before parsing, so each failure exit below must clear it
                // again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;
                ke.UnitSize = unitConfig.GetKey("size");

                // On a parse error the cached code is cleared, so the next call with the
                // same code parses it again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { oldComCode = string.Empty; return false; }  // errori di calcolo o pf

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                unitVolt = 400;
                nominalVolt = 400;

                // Ten version keys select the database rows; the fourth is passed empty when
                // heat_recovery is "°" and otherwise combines heat_recovery with version.
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    unitConfig.GetKey("version"),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("version")
                    ))
                { oldComCode = string.Empty; return false; }

                // Inlet water is outlet plus delta T: with the defaults, 7 + 5 gives 12.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // GetEfficiencyRatio returns 0 for fan_group "J", so such units get an ESEER of 0.
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                // A non-empty technical space selects the "_SP" drawing, for example
                // "MonoVBlock_SP.jpg".
                ke.GeneralData.Dimensions.DrawingName = string.Format("MonoVBlock{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // In case of these coil options all data related to refrigerant charge and unit's weight are unavailable
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                { ke.GeneralData.Weight_empty = 0; ke.GeneralData.Weight_working = 0; ke.GeneralData.CoolingCircuit.GasCharge = null; ke.GeneralData.CoolingCircuit.OilCharge = null; }

                // fan_group "J" zeroes only the weights; gas and oil charge stay as loaded.
                if (unitConfig.IsValue("fan_group", "J"))
                { ke.GeneralData.Weight_empty = 0; ke.GeneralData.Weight_working = 0; }
            }

            // Runs on both the cached and the newly parsed path whenever CalculateToo is set.
            if (CalculateToo)
                calcWorkingModes();

            // Working weight is empty weight plus water content, truncated: 1200 + 85.6 gives
            // 1285. Zeroed weights from the coil or fan options skip this block and stay 0.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                // With a heat recovery option chosen, a recovery exchanger content of zero makes
                // the working weight 0; otherwise that content is added as well.
                if (!unitConfig.IsValue("heat_recovery", "°"))
                    if (ke.GeneralData.RecoveryExchanger.Content ==  0)
                        ke.GeneralData.Weight_working = 0;
                    else
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
            }

            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model group and the version for polynomial lookups, or two empty strings
        /// when no engine exists or the code fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { return Tuple.Create(string.Empty, string.Empty); }
            }            
            string modelGrp = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");
            // Only cooling with fan_group "J" combines version and fan_group; every other mode
            // uses the plain version.
            if (mode == partLoad.OperatingMode.Cooling)
                if (unitConfig.IsValue("fan_group", "J"))
                    version = zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            return Tuple.Create(modelGrp, version);
        }

        /// <summary>
        /// Only the first control is handled, as the cooling air temperature box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            UpdateCoolTBS(ctrls[0]);
        }

        /// <summary>
        /// The unit's own envelopes are returned only when the engine holds the requested code;
        /// otherwise the base implementation answers.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists matching configurations only for an "air_chiller" search asking for version "A"
        /// and/or "E"; any other search returns an empty list.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new List<Tuple<string, string>>();
            DataTable dt;
            List<string> versions = new List<string>();
            Tuple<int, int> range = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_chiller")) { return units; }
            if (searchedKeys.Contains("version-highefficiency")) { versions.Add("A"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { versions.Add("E"); }
            if (versions.Count == 0) { return units; }
            for (int i = 0; i < versions.Count; i++) { versions[i] = zentaVio.Generic.BuildDbVersion(versions[i]); }
            // Without an asked capacity the range stays (0, 0); otherwise it spans the asked
            // capacity minus and plus its tolerance percentage.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            { range = new Tuple<int, int>(
                referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
            ); }

            dt = zentaVio.Generic.FindUnitRange(unitCode, versions.ToArray(), range);
            if (dt == null || dt.Rows.Count == 0) { return units; }

            // The chosen options serve as a template that each row overwrites in place; index 0
            // holds the size.
            List<string> keys = unitConfig.GetChosenOptions();
            // Once one application fits for a fan_group, the remaining applications of that
            // fan_group are skipped, so each size, version and fan_group adds at most one unit.
            bool continue_search = false;
            foreach (DataRow row in dt.Rows)
            {
                keys[0] = row["Size"].ToString();
                keys[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (string fan_speed in unitConfig.GetKeyOptionList("fan_group"))
                {
                    continue_search = false;
                    keys[unitConfig.GetKeyIndex("fan_group")] = fan_speed;

                    foreach (string application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (continue_search) { continue; }
                        keys[unitConfig.GetKeyIndex("application")] = application;
                        if (unitConfig.CheckConfiguration(keys))
                        {
                            // Candidate envelopes use the version combined with the candidate
                            // fan_group, as loadEnvelopes does for the current configuration.
                            List<Envelope> envelopes = loadEnvelopes(keys[unitConfig.GetKeyIndex("size")], zentaVio.Generic.BuildDbVersion(keys[unitConfig.GetKeyIndex("version")], keys[unitConfig.GetKeyIndex("fan_group")]), keys[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Cooling);

                            // A candidate is kept only when the requested water outlet temperature
                            // lies inside the envelopes' x range.
                            if (envelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                // The unit name is extended with all option keys concatenated in
                                // order.
                                units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", keys.ToArray())));
                                continue_search = true;
                            }
                        }
                    }
                }
            }
            return units;
        }

        public override bool hasFanSpeedControl()
        {
            // fan_group = J | version = E
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "E");
        }

        /// <summary>
        /// Returns null until GetUnitData has filled ke. Full speed needs fan_group other than "J"
        /// together with an active DCP or version "E"; low speed needs an active DCP with neither
        /// "J" nor "E". DCPXon comes from the last calcWorkingModes run.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) { return null; }

            bool now_full_speed = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "E"));
            bool can_now_low_speed = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "E"));

            return zentaVio.Generic.GetTechnicalDocument(
                language,
                unitConfig,
                "model", now_full_speed, can_now_low_speed, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                (string)null, 0, 0, 0, 0, 0, mSystem_converter
            );
        }

        /// <summary>
        /// The only note is a warning: heat_recovery "D" chosen while recovery is not calculated,
        /// for example after calcWorkingModes disables it below 20°C.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();
            if (ke == null) { return notes; }
            if (warningOnly)
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    notes.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
            return notes;
        }

        /// <summary>
        /// Clamps the cooling air temperature box. A value outside the limits is reset to the
        /// default: 50 against the 48 maximum becomes 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
		{
            double type_min = COOLING_AIR_MIN;
            double type_max = COOLING_AIR_MAX;
            double type_default = COOLING_AIR;
            // Rounding to five decimals keeps floating noise from pushing a boundary value out of
            // range.
            double val = Math.Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                // In Checking mode the limits span the lowest and highest Y values over all
                // cooling envelopes.
                List<Envelope> envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                type_min = envelopes.Min(envelope => envelope.MinY());
                type_max = envelopes.Max(envelope => envelope.MaxY());
            }

            if (val < type_min | val > type_max) { tbox.value = type_default; }
            tbox.minimum_value = type_min;
            tbox.maximum_value = type_max;
        }

        /// <summary>
        /// Funzione che calcola le modalità di esercizio
        /// </summary>
        private new void calcWorkingModes()
		{
            // Cooling-only unit: both heating inputs stay null, and recovery is always created but
            // filled only when recovery is requested.
            AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo hCooling = null;
            AirToWater.UnitInfo hRevCooling = null;
            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();
            // The same value is passed to the energy analysis and to the part-load calculation.
            double deltaT_HMC = 1;

            // input parameters CCBOX1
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
            cooling.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            // input parameter RECOVERY
            if (ke.Results.Recovery.ToDo)
            {
                // The polynomial is loaded before the temperature check, so it is present even
                // when recovery gets switched off.
                recovery.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);

				// Unit cannot do recovery when cooling temperature is lower than 20°C
				if (ke.Results.Cooling.AirExchanger.DryTemperature < 20) { ke.Results.Recovery.ToDo = false; }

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

            AirToWater atw = new AirToWater(cooling, hCooling, hRevCooling, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            atw.IsVBlock = true;
            atw.SkipStatusOnErrors = SkipStatusOnErrors;
            atw.Run(ke);
            // Saved for TechnicalDocument, which derives the fan speed flags from it.
            DCPXon = atw.IsDCPactive;
            ke.Messages.AddRange(atw.Messages);

            // Normal mode stops here; part-load data and IPLV are computed only in the other
            // calculation modes.
            if (CalculationMode == SelectionCalculationMode.Normal) { return; }

            // raffr data on nominalVolt only
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The energy analysis runs only when the cooling result is valid and part-load data
            // exist for this size and key pair.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(
                unitCode, unitConfig.GetKey("size"),
                keys.Item1, keys.Item2,
                partLoad.OperatingMode.Cooling))
            {
                atw.Calculate_Cooling_EnergyAnalysis(ref ke,
                    unitCode,
                    keys.Item1, keys.Item2,
                    COOLING_WATER_DT, deltaT_HMC, double.NaN);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row without water delta T takes the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"),
                    keys.Item1, keys.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, deltaT_HMC, ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling, ke.CalculationRule);
                // The 100 % row is overwritten with the full-load results so that it matches the
                // main calculation exactly.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            // IPLV is recomputed in every non-normal mode, whether or not the part-load block
            // above ran.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"),
                keys.Item1, keys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), zentaVio.Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Cooling and partial recovery polynomials are evaluated at the air dry bulb temperature,
        /// full recovery at the recovery outlet temperature; any other type keeps NaN and empty
        /// keys.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double temp = double.NaN;
            Tuple<string, string> keys = Tuple.Create(string.Empty, string.Empty);

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                case zentaVio.Generic.ePolyType.RecoveryCapacity:
                case zentaVio.Generic.ePolyType.RecoveryAbsorbed:
                    temp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;
            }
            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, temp);
        }

        /// <summary>
        /// Always combines version with fan_group, whereas PolynomialSearchKeys combines them only
        /// for fan_group "J".
        /// </summary>
        private List<Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), unitConfig.GetKey("application"), operationMode);
        }

        /// <summary>
        /// Each envelope is split at the slicers of the valve for the application; with
        /// heat_recovery "D" the "dcp" envelope is merged into the standard one and removed, so a
        /// single envelope is shown.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, zentaVio.Generic.eCalcWhere operationMode)
        {
            List<Envelope> envelopes = zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
            ThermostaticValve tValve = tValves.Find(unitApplication);
            foreach (Envelope item in envelopes)
                item.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);

            // merge DCP envelope to standard one, just one is visualized
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Envelope env_DCPXon = envelopes.Find(env => env.Tag == "dcp");
                Envelope env_regular = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                // Both envelopes must exist; otherwise the list is returned unchanged.
                if (env_regular != null & env_DCPXon != null)
                {
                    env_regular.MergeWith(env_DCPXon);
                    envelopes.Remove(env_DCPXon);
                }
            }
            return envelopes;
        }

        /// <summary>
        /// Reads the diagram entry at index type, keyed by the plain version, and returns 0 for
        /// fan_group "J" without any lookup.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            // fan_group = J
            if (unitConfig.IsValue("fan_group", "J"))
            { return 0; }

            return zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }
    }
}
