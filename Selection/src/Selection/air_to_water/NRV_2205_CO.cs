/*
 * Selects and rates one cooling-only, air-condensed chiller unit. Init sets up a ConfigEngine,
 * either from a unit code or from an engine passed in, and Setup loads default temperature ranges
 * and thermostatic valves. GetUnitData loads catalogue values into the shared dataset `ke` only
 * when the commercial code changes. The code is cached in `oldComCode`. GetUnitData then runs
 * calcWorkingModes, which feeds polynomials and envelopes into an AirToWater calculation and,
 * unless full-load mode is set, into part-load and IPLV analysis. Polynomial and envelope lookups
 * share the same key scheme: size, plus a database version built from version and fan_group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static PageDocument.Document;
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    /// <summary>
    /// Uses fields not declared here (ke, unitConfig, isEngineLinked, the COOLING_/RECOVERY_
    /// limits, DCPXon, part_load), so Init must run before any other member.
    /// </summary>
    class NRV_2205_CO : _Base
    {
        /// <summary>
        /// The {0} placeholder is filled with "" or "_SP", depending on whether the dimensions'
        /// technical space is empty.
        /// </summary>
        private const string MonoVBlockImage = "MonoVBlock{0}.jpg";
        /// <summary>
        /// With this fan group, GetUnitData zeroes the weights and GetEfficiencyRatio returns 0.
        /// </summary>
        private const string GroupJString = "J";

        /// <summary>
        /// Both voltages stay 0 until GetUnitData first loads a code, where both are fixed at 400
        /// before being passed to AirToWater.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// In Checking mode, UpdateCoolTBS narrows the air-temperature limits to the envelope
        /// extents.
        /// </summary>
        private Generic.eSelectionType selType;

        /// <summary>
        /// Only `unitCode` loses the ".UE" suffix; the engine gets the full code. isEngineLinked
        /// false means later calls push each commercial code into the engine themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// The selection type is read back from the engine's BindToMatches. isEngineLinked true
        /// stops later methods from overwriting the engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selecting;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Resets the limits used by UpdateCoolTBS and calcWorkingModes. Each call adds two more
        /// valves to tValves.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            // valori di default
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 48.0;
            COOLING_AIR = 35.0;
            COOLING_WATER_OUT_MIN = 4.0;
            COOLING_WATER_OUT_MAX = 15.0;
            COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;
            RECOVERY_WATER_OUT_MIN = 40.0;
            RECOVERY_WATER_OUT_MAX = 65.0;
            RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;

            // loadEnvelopes looks these valves up by the configuration's "application" value.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
        }
        #region -----------------------------------IUnit--------------------------------------------------------
        /// <summary>
        /// Has two paths. If the code matches `oldComCode`, the cached `ke` is reused and unitDS is
        /// refreshed from it. Otherwise unitDS becomes `ke` and is reloaded from the database.
        /// Either path can then calculate and recompute the working weight. Each load failure
        /// clears `oldComCode`, so the next call with the same code reloads instead of reusing
        /// half-loaded data.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Messages left on the cached dataset abort the call and are handed back to
                    // the caller.
                    if (ke.Messages.Count > 0) { unitDS.Messages = ke.Messages; return false; }
                }
            }
            else
            {
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) { unitConfig.CommercialCode = ke.CommercialCode; }

                // The size is read before the parse result is checked, because the parse error is
                // only visible through unitConfig.Message.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400; // volt fissi per questa unità
                nominalVolt = 400; // volt fissi per questa unità

                // Ten lookup keys are passed in. The fourth is empty when heat_recovery is "°".
                if (!ke.LoadValues(
                        unitConfig.GetKey("version"),
                        Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                        unitConfig.GetKey("version"),
                        unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                        unitConfig.GetKey("heat_recovery"),
                        unitConfig.GetKey("version"),
                        unitConfig.GetKey("version"),
                        Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                        Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                        unitConfig.GetKey("version")
                        )) { oldComCode = string.Empty; return false; }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The entering water is the leaving water plus the delta: with the defaults, 7 + 5
                // = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // Index 0 of the generic diagram; it is 0 for fan group J.
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                // For example "MonoVBlock.jpg", or "MonoVBlock_SP.jpg" when the technical space is
                // not empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format(MonoVBlockImage, ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // For these coil options, weights and gas and oil charges are blanked.
                if (unitConfig.IsValue("coil", "I") ||
                    unitConfig.IsValue("coil", "R") ||
                    unitConfig.IsValue("coil", "S") ||
                    unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
                if (unitConfig.IsValue("fan_group", GroupJString))
                { // senza pesi e baricentri
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }
            // Runs on both the cached and the freshly loaded path.
            if (CalculateToo) { calcWorkingModes(); }

            // Weight_working is reassigned from Weight_empty on every call, so repeated calls do
            // not accumulate. Example: 1200 + 35.7 of water content gives 1235, since the cast
            // truncates.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    // With a heat recovery other than "°", a zero recovery content drops the
                    // working weight to 0 rather than reporting a partial figure.
                    if (ke.GeneralData.RecoveryExchanger.Content == 0d)
                    {
                        ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            unitDS = ke;
            // Warnings alone do not make this false; only error messages do.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns (model, version). In Cooling mode the version is combined with fan_group; other
        /// modes use the plain version. It returns an empty pair when Init has not run or the code
        /// fails to parse. When not linked, it also switches the engine to `commercialCode`.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return Tuple.Create(string.Empty, string.Empty); }
            }
            string m = unitConfig.GetKey("model");
            string v = unitConfig.GetKey("version");
            if (partLoad.OperatingMode.Cooling == mode) { v = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")); }
            return Tuple.Create(m, v);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }
            // Only the first control is used; it is treated as the cooling air-temperature box.
            UpdateCoolTBS(ctrls[0]);
        }

        /// <summary>
        /// When not linked, the engine is set to the code first, so the local envelopes are
        /// normally used. When linked to an engine holding a different code, the base result is
        /// returned and `parameters` are not forwarded.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Walks every size and version row, and for each fan group tries the application options
        /// in turn. The first valid combination whose cooling envelope covers the reference
        /// leaving-water temperature is kept.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> retval_u = new List<Tuple<string, string>>();

            // Only "air_chiller" searches are answered; version families come from the "A" and "E"
            // keys.
            if (!searchedKeys.Contains("air_chiller")) { return retval_u; }

            List<string> fam = new List<string>();
            if (searchedKeys.Contains("version-highefficiency")) { fam.Add("A"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { fam.Add("E"); }
            if (fam.Count == 0) { return retval_u; }
            for (int i = 0; i < fam.Count; i++) { fam[i] = Generic.BuildDbVersion(fam[i]); }

            // Stays (0,0) when no capacity is asked.
            Tuple<int, int> capRange = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }
            DataTable data = Generic.FindUnitRange(unitCode, fam.ToArray(), capRange);
            if (data == null || data.Rows.Count == 0) { return retval_u; }

            // This list is overwritten in place for each candidate. Index 0 is taken as the size
            // slot.
            List<string> cVars = unitConfig.GetChosenOptions();

            // check per ogni size disponibile
            bool FoundComCode;
            foreach (DataRow dr in data.Rows)
            {
                FoundComCode = false;
                cVars[0] = dr["Size"].ToString();
                cVars[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();
                List<string> keysFan = unitConfig.GetKeyOptionList("fan_group").ToList();
                foreach (string K1 in keysFan)
                {
                    // Reset for each fan group, so at most one application is added per size and
                    // fan-group pair.
                    FoundComCode = false;
                    cVars[unitConfig.GetKeyIndex("fan_group")] = K1;
                    List<string> keysApplication = unitConfig.GetKeyOptionList("application").ToList();
                    foreach (string K2 in keysApplication)
                    {
                        if (FoundComCode) { continue; }
                        cVars[unitConfig.GetKeyIndex("application")] = K2;
                        // Invalid option combinations are skipped before any envelope is loaded.
                        if (!unitConfig.CheckConfiguration(cVars)) { continue; }
                        if (!loadEnvelopes(cVars[unitConfig.GetKeyIndex("size")],
                            zentaVio.Generic.BuildDbVersion(cVars[unitConfig.GetKeyIndex("version")],
                            cVars[unitConfig.GetKeyIndex("fan_group")]),
                            cVars[unitConfig.GetKeyIndex("application")],
                            Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature)) { continue; }

                        // The pair is the unit code and the unit name followed by every chosen
                        // option concatenated.
                        retval_u.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", cVars.ToArray())));
                        FoundComCode = true;
                    }
                }
            }
            return retval_u;
        }

        public override bool hasFanSpeedControl()
        {
            // True for fan group J or version E.
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "E");
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) { return null; }

            // Both flags read DCPXon, so they reflect the last calcWorkingModes run. Relief needs
            // a fan group other than J, plus either DCP or version E. Unmounted needs DCP with
            // neither J nor E.
            bool relief = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "E"));
            bool unmounted = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "E"));

            return Generic.GetTechnicalDocument(language, unitConfig, "model", relief, unmounted, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(), null, 0, 0, 0d, 0, 0d, mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> retval = new List<baseElement>();
            if (ke == null) { return retval; }
            // Without warningOnly the list is always empty.
            if (warningOnly)
            {
                if (unitConfig.IsValue("fan_group", "M"))
                {
                    retval.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));
                }
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    retval.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }
            }

            return retval;
        }
        #endregion
        #region ----------------------------------------Prv--------------------------------------------------------
        /// <summary>
        /// Limits default to the Setup range; in Checking mode they come from the min and max Y of
        /// the cooling envelopes. A value outside the limits is reset to the default. Example: with
        /// the defaults, an old value of 50 against a maximum of 48 becomes 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double def = COOLING_AIR;
            // Rounding to 5 decimals keeps floating-point noise from pushing a boundary value out
            // of range.
            double old = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envelopes.Min((Envelope envelope) => { return envelope.MinY(); });
                max = envelopes.Max((Envelope envelope) => { return envelope.MaxY(); });
            }
            if (old < min || old > max) { tbox.value = def; }
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }
        /// <summary>
        /// Cooling inputs come from the loaded data and the Setup defaults. Recovery inputs are
        /// filled only when recovery is requested. After AirToWater runs, part-load results and
        /// IPLV are added unless the mode is full load.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo dsC = new AirToWater.UnitInfo();
            AirToWater.UnitInfo dsR = new AirToWater.UnitInfo();

            dsC.Capacity = ke.GeneralData.Cooling.Capacity;
            dsC.Power = ke.GeneralData.Cooling.Power;
            dsC.Current = ke.GeneralData.Cooling.Current;
            dsC.Air_temperature = COOLING_AIR;
            dsC.WaterOut_temperature = COOLING_WATER_OUT;
            dsC.DT = COOLING_WATER_DT;
            dsC.DT_min = COOLING_WATER_DT_MIN;
            dsC.DT_max = COOLING_WATER_DT_MAX;
            dsC.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            dsC.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            dsC.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // loadPolyData reads the current result's dry air temperature, so `ke.Results` must
            // already hold it.
            dsC.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            dsC.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            dsC.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            if (ke.Results.Recovery.ToDo)
            {
                dsR.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                dsR.Capacity = ke.GeneralData.Recovery.Capacity;
                dsR.Power = ke.GeneralData.Recovery.Power;
                dsR.WaterOut_temperature = RECOVERY_WATER_OUT;
                dsR.DT = RECOVERY_WATER_DT;
                dsR.DT_min = RECOVERY_WATER_DT_MIN;
                dsR.DT_max = RECOVERY_WATER_DT_MAX;
                dsR.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                dsR.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                dsR.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            AirToWater wMode = new AirToWater(dsC, null, null, dsR, nominalVolt, unitVolt, ke.CalculationRule);

            wMode.IsVBlock = true;
            wMode.SkipStatusOnErrors = SkipStatusOnErrors;
            wMode.Run(ke);

            // Stored for TechnicalDocument and its relief and unmounted flags.
            DCPXon = wMode.IsDCPactive;
            ke.Messages.AddRange(wMode.Messages);
            // In full-load mode PartLoadData and IPLV are left as they are.
            if (CalculationMode == SelectionCalculationMode.FullLoad) { return; }

            Tuple<string, string> PolySrcKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // pre-calcolo percentuali di carico a target per calcolo punto nominale output pompa
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), PolySrcKeys.Item1, PolySrcKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                wMode.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, PolySrcKeys.Item1, PolySrcKeys.Item2, COOLING_WATER_DT);
            }
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A zero delta on the first row means no flow was set; it takes the full-load
                // water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), PolySrcKeys.Item1, PolySrcKeys.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // A 100% first row is overwritten with the full-load results, so it matches the
                // main rating exactly.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Computed even when the cooling status is false, using the 50 Hz AHRI rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), PolySrcKeys.Item1, PolySrcKeys.Item2,
                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), zentaVio.Generic.AHRI_RULE_FOR_50HZ);
        }
        /// <summary>
        /// Picks the reference temperature and the search keys for each polynomial type.
        /// Water-recovery types use the recovery leaving-water temperature instead of air. Unlisted
        /// types pass NaN and empty keys.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double airTemperature;
            Tuple<string, string> PolySrcKeys;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    PolySrcKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    PolySrcKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.WaterRecoverySingleHead:
                case Generic.ePolyType.WaterRecoveryBothHeads:
                    airTemperature = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    PolySrcKeys = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    airTemperature = double.NaN;
                    PolySrcKeys = Tuple.Create(string.Empty, string.Empty);
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), PolySrcKeys.Item1, PolySrcKeys.Item2,
                unitType, 0, airTemperature);
        }
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Uses the current configuration, with version and fan_group combined as in
            // PolynomialSearchKeys.
            return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), unitConfig.GetKey("application"), operationMode);
        }
        /// <summary>
        /// Each envelope is split at the valve's slicers for the given application.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, Generic.eCalcWhere operationMode)
        {
            List<Envelope> envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);
            ThermostaticValve tVlv = tValves.Find(unitApplication);
            foreach (Envelope env in envelopes) { env.SplitFromXvalue(tVlv.Slicers, tVlv.EnvelopeIndex); }

            // With heat_recovery "D", the envelope tagged "dcp" is merged into the standard one
            // and removed, so one fewer envelope is returned. Nothing changes if either one is
            // missing.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Envelope dcp = envelopes.Find((Envelope env) => { return env.Tag == "dcp"; });
                Envelope std = envelopes.Find((Envelope env) => { return env.Type == Envelope.EnvelopeType.Standard; });

                if (std != null && dcp != null)
                {
                    std.MergeWith(dcp);
                    envelopes.Remove(dcp);
                }
            }
            return envelopes;
        }
        private double GetEfficiencyRatio(int type)
        {
            if (unitConfig.IsValue("fan_group", "J")) { return 0; }
            // Any other fan group reads the generic diagram and picks the entry at `type`.
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"),"0","0")[type];
        }
        #endregion
        // collezioni
        private string oldComCode = string.Empty;
        /// <summary>
        /// Filled by Setup and searched by application in loadEnvelopes.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
    }
}
