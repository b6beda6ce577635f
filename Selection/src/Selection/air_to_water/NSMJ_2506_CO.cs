/*
 * Selects and calculates an air-cooled, cooling-only chiller from a commercial code. Init stores
 * the unit code without ".UE", the configuration engine and the selection type, then Setup fixes
 * the temperature limits and defaults. GetUnitData keeps the parsed unit data in ke, keyed by
 * oldComCode. It reloads database values, reference temperatures, the drawing name and pumps only
 * when the code changes, and then, on request, runs calcWorkingModes. That method feeds
 * polynomials and envelopes into the AirToWater calculator and, outside Standard mode, adds
 * part-load results and IPLV. When the engine is not linked, most overrides first write the
 * commercial code into it, so key reads reflect that code. Init must run before any other member.
 */
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ChillerSelector = Aldenex.ChillerSelector;

namespace Selection.air_to_water
{
    internal class NSMJ_2506_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data is held in ke. An empty value means nothing valid is cached,
        /// so the next GetUnitData does a full reload.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set to 400 only in GetUnitData's reload branch and stays 0 until then. It is passed to
        /// LoadPumpList and to the AirToWater constructor.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// In Checking mode, UpdateCoolTBS and UpdateCoolTWout narrow their ranges to the unit's
        /// envelopes instead of the fixed constants.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Added to the running pump count in TechnicalDocument. It is nonzero only when the
        /// plumbing key starts with "D", and then it equals the loaded pump count.
        /// </summary>
        private int standby_pumps;

        #region Init
        /// <summary>
        /// Only unitCode has ".UE" removed for database lookups; the engine is built from the full
        /// unit_code. Checking selection turns on BindToMatches. With isEngineLinked false, this
        /// class owns the engine and sets its CommercialCode before reading keys.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;
            this.unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// The selection type is inferred from the engine's BindToMatches, the reverse of the other
        /// overload. Because the engine is linked, this class never writes its CommercialCode, so
        /// the caller must keep it set to the code being calculated.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            this.selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Performance;
            this.unitConfig = engine;
            this.isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Each quantity gets a minimum, a maximum and a default. The defaults also feed
        /// calculations: cooling water out 7 with DT 5 gives the reference inlet 12 in GetUnitData.
        /// part_load is recreated, so earlier part-load state is dropped on every Init.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();
            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 15;
            COOLING_WATER_DT = 5;
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns false on parse or load failure, on messages already held by a cached ke, or on a
        /// too-low recovery inlet. Otherwise it returns true unless ke's messages contain errors.
        /// With CalculateToo false, only the unit data is loaded or reused and no calculation runs.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // A repeated code skips parsing and database loads entirely. A cached ke that already
            // holds messages makes the call fail before any calculation.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) this.unitConfig.CommercialCode = unitDS.CommercialCode;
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
                // The caller's structure becomes the cache, and oldComCode is set before the
                // parsing check. A code that fails to parse clears oldComCode again, so the next
                // call parses it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                    this.unitConfig.CommercialCode = ke.CommercialCode;
                // The size key is read before the parse check. The check inspects the engine's
                // last message, which setting CommercialCode above produced.
                ke.UnitSize = this.unitConfig.GetKey("size");
                if (this.unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();
                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;
                // Both voltages are fixed, so the pump list and the calculator always see 400 for
                // this unit.
                unitVolt = 400;
                nominalVolt = 400;
                // A heat_recovery value of "°" is passed as an empty string in that argument
                // position. A load failure clears oldComCode, so the next call retries the full
                // reload.
                if (!ke.LoadValues(this.unitConfig.GetKey("fan_group"), this.unitConfig.GetKey("fan_group"), this.unitConfig.GetKey("plumbing"), this.unitConfig.IsValue("heat_recovery", "°") ? "" : this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("heat_recovery"), null, this.unitConfig.GetKey("fan_group"), Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("fan_group")), this.unitConfig.GetKey("fan_group"), null))
                { oldComCode = string.Empty; return false; }
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The inlet reference is derived from the defaults: 7 out plus DT 5 gives 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // More than 10 air exchangers selects "i", otherwise "e". A non-empty technical
                // space appends "_SP". For example, 12 exchangers with a technical space gives
                // "VBlock_QEi_SP.jpg".
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
                                                                    ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e",
                                                                    ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // Runs after LoadValues because it adds pump currents to the electrical FLA and
                // LRA that LoadValues filled.
                loadPlumbingData();
            }
            if (CalculateToo)
            {
                // Applies only with recovery option "D" and a cooling outlet below 4. For example,
                // an outlet of 3 with a recovery inlet of 30 adds an error to unitDS and returns
                // false, while an inlet of 40 only attaches a note and calculation continues.
                if (this.unitConfig.IsValue("heat_recovery", "D") && ke.Results.Cooling.WaterExchanger.OutletTemperature < 4)
                {
                    // Caso nosense: Temperatura dell'acqua di recupero troppo bassa ed effetto recupero sul lato acqua raffreddata attivo
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new zentaVio.Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    else
                    {
                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }
                // Relies on ke's current air temperature, recovery flag and pumps, so it must
                // follow the loading and recovery checks above.
                calcWorkingModes();
            }
            // The caller receives the cached ke, including any messages added during calculation.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }
        /// <summary>
        /// Returns the engine's "model" and "fan_group" keys as the polynomial lookup pair. An
        /// empty pair means the class is not initialised or, for an owned engine, the code failed
        /// to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null || this.unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }
            if (!isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }
            string searchKey_unit = this.unitConfig.GetKey("model");
            string searchKey_group = this.unitConfig.GetKey("fan_group");
            return Tuple.Create(searchKey_unit, searchKey_group);
        }
        /// <summary>
        /// Assumes ctrls holds at least two items: index 0 is the cooling air temperature and index
        /// 1 the cooling water outlet.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
                this.unitConfig.CommercialCode = commercial_code;
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }
        /// <summary>
        /// Envelopes come from this unit's size and fan group only when the engine's code equals
        /// the requested one. A linked engine set to a different code falls back to the base
        /// implementation, and parameters are not forwarded.
        /// </summary>
        public override System.Collections.Generic.List<ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                this.unitConfig.CommercialCode = commercialCode;
            if (this.unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }
        /// <summary>
        /// Yields nothing unless "air_chiller" and at least one of the two version keys are
        /// searched; these map to versions "A" and "E". When no capacity is asked, the range stays
        /// (0,0). Each matched database row is tried with every fan_group option by overwriting
        /// size (index 0), version and fan group in the engine's current option list. Only
        /// combinations that CheckConfiguration accepts are returned, as pairs of unit code and
        /// unit name plus the joined codes.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            DataTable units_matched = null;
            List<string> version_selected = new List<string>();
            Tuple<int, int> capacityRange = Tuple.Create(0, 0);
            List<string> complete_codes;

            if (!searchedKeys.Contains("air_chiller")) return result;
            if (searchedKeys.Contains("version-highefficiency")) version_selected.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) version_selected.Add("E");

            if (version_selected.Count == 0) return result;
            for (int i = 0; i < version_selected.Count; i++) version_selected[i] = Generic.BuildDbVersion(version_selected[i]);

            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacityRange = Tuple.Create(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)), referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            units_matched = Generic.FindUnitRange(unitCode, version_selected.ToArray(), capacityRange);
            if (units_matched == null || units_matched.Rows.Count == 0) return result;

            complete_codes = unitConfig.GetChosenOptions();

            foreach (DataRow unit in units_matched.Rows)
            {
                // complete_codes is one list reused for every row and group. The remaining options
                // keep the engine's current choices.
                complete_codes[0] = unit["Size"].ToString();
                complete_codes[this.unitConfig.GetKeyIndex("version")] = unit["Version"].ToString();
                foreach (string group in this.unitConfig.GetKeyOptionList("fan_group"))
                {
                    complete_codes[this.unitConfig.GetKeyIndex("fan_group")] = group;
                    if (this.unitConfig.CheckConfiguration(complete_codes))
                    {
                        result.Add(Tuple.Create(this.unitConfig.UnitCode, this.unitConfig.UnitName + string.Join("", complete_codes.ToArray())));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Fan speed control is reported as available for every configuration.
        /// </summary>
        public override bool hasFanSpeedControl() => true;
        /// <summary>
        /// Returns null until GetUnitData has filled ke. The pump count includes standby pumps, and
        /// the plumbing entry is null when plumbing is "00". Silent-level flags are always false
        /// for this unit.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || this.unitConfig == null) return null;
            bool hasSilentLevel = false;
            bool hasOptionalSilentLevel = false;
            return Generic.GetTechnicalDocument(language, this.unitConfig, "model", hasSilentLevel, hasOptionalSilentLevel,
                hasOptionalXP10,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                this.unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count + this.standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }
        /// <summary>
        /// Returns an empty list when warningOnly is false or no data is loaded. The two warnings
        /// are: recovery option "D" whose recovery was not calculated, and fan group "K" with an
        /// air temperature below -10, which asks for the XLA accessory.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> result = new List<PageDocument.Document.baseElement>();
            if (ke == null)
                return result;
            if (warningOnly)
            {
                if (this.unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    result.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                if (this.unitConfig.IsValue("fan_group", "K") && ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    result.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }
            return result;
        }
        #endregion


        #region private methods
        /// <summary>
        /// The range starts at -20..50. In Checking mode it is taken from the Y extent of the
        /// cooling envelopes, and heat recovery "T" raises the minimum to 0. The value is rounded
        /// to 5 decimals only for the comparison. An out-of-range value is replaced by the default
        /// 35; for example, -5 with option "T" becomes 35. The control's limits are always
        /// overwritten.
        /// </summary>
        private void UpdateCoolTBS(ChillerSelector.Calculator.control_item tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double def = COOLING_AIR;

            double val = Math.Round(tbox.value, 5);

            if (this.selType == Generic.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinY());
                max = envelopes.Max(envelope => envelope.MaxY());
            }
            if (this.unitConfig.IsValue("heat_recovery", "T"))
                min = 0;

            // The non-short-circuit | evaluates both comparisons; the result is the same as ||.
            if (val < min | val > max)
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }
        /// <summary>
        /// Works like UpdateCoolTBS but on the X extent of the envelopes, from a base range of
        /// -10..20. In Checking mode the default is clipped to the envelope maximum; for example,
        /// an envelope maximum of 5 makes an out-of-range value reset to 5 instead of 7.
        /// </summary>
        private void UpdateCoolTWout(ChillerSelector.Calculator.control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double def = COOLING_WATER_OUT;

            double val = Math.Round(tbox.value, 5);

            if (this.selType == Generic.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinX());
                max = envelopes.Max(envelope => envelope.MaxX());
                if (def > max)
                    def = max;
            }

            if (val < min | val > max)
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }
        /// <summary>
        /// Builds the cooling input from the default temperatures, water exchanger limits,
        /// polynomials evaluated at the current air temperature, and envelopes. The recovery input
        /// stays empty unless recovery is requested. After the run, DCPXon and the calculator's
        /// messages are copied back. In Standard mode nothing more is done. Otherwise part-load
        /// points and IPLV are added.
        /// </summary>
        private void calcWorkingModes()
        {
            ChillerSelector.AirToWater.UnitInfo una;
            ChillerSelector.AirToWater ciller;
            ChillerSelector.AirToWater.UnitInfo una2 = new ChillerSelector.AirToWater.UnitInfo();
            // Factor passed unchanged to the energy analysis and to part_load.Calculate.
            double f = 1.0;

            una = new ChillerSelector.AirToWater.UnitInfo()
            {
                WaterOut_temperature = COOLING_WATER_OUT,
                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = COOLING_AIR,
                coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed),
                envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling),
            };
            if (ke.Results.Recovery.ToDo)
            {
                // righe aggiunte per leggere i dati parzializzati del recupero
                una2.Capacity = ke.GeneralData.Recovery.Capacity;
                una2.Power = ke.GeneralData.Recovery.Power;
                una2.WaterOut_temperature = RECOVERY_WATER_OUT;
                una2.DT = RECOVERY_WATER_DT;
                una2.DT_min = RECOVERY_WATER_DT_MIN;
                una2.DT_max = RECOVERY_WATER_DT_MAX;
                una2.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                una2.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                una2.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                una2.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                // Sotto i 20 di temp sfavourevoli il recupero diventa inefficiente
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
            }

            ciller = new ChillerSelector.AirToWater(una, null, null, una2, nominalVolt, unitVolt, ke.CalculationRule);
            ciller.IsVBlock = true;
            ciller.HighPerformanceFan = this.unitConfig.IsValue("fan_group", "K");
            ciller.SkipStatusOnErrors = SkipStatusOnErrors;
            ciller.Run(ke);
            DCPXon = ciller.IsDCPactive;
            ke.Messages.AddRange(ciller.Messages);

            if (CalculationMode == SelectionCalculationMode.Standard)
                return;


            //PARTIALIZZATI
            Tuple<string, string> searchingKey = this.PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            // The energy analysis runs only when full-load cooling succeeded and part-load data
            // exists for this size and key pair.
            if (ke.Results.Cooling.Status && ChillerSelector.partLoad.CanPartload(this.unitCode, this.unitConfig.GetKey("size"), searchingKey.Item1, searchingKey.Item2, ChillerSelector.partLoad.OperatingMode.Cooling))
                ciller.Calculate_Cooling_EnergyAnalysis(ref ke, this.unitCode, searchingKey.Item1, searchingKey.Item2, COOLING_WATER_DT, f, double.NaN);
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first part-load point with DT 0 takes the full-load water flow before
                // part_load.Calculate uses the list.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                part_load.Calculate(this.unitCode, this.unitConfig.GetKey("size"), searchingKey.Item1, searchingKey.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    f, ke.Results.Cooling.Pumps.DeepCopy(), ChillerSelector.partLoad.OperatingMode.Cooling, ke.CalculationRule);
                // A 100% load point is overwritten with the full-load capacity, power and COP, so
                // the table matches the main results.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            // Runs in every non-Standard calculation, even when the part-load steps above were
            // skipped. It uses the 50 Hz AHRI rule rather than ke.CalculationRule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(this.unitCode, this.unitConfig.GetKey("size"), searchingKey.Item1, searchingKey.Item2,
                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }
        /// <summary>
        /// All three handled polynomial types are evaluated at the current cooling air dry
        /// temperature, and any other type at NaN. The key pair is built from the engine's current
        /// commercial code, which for an owned engine is written back unchanged.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double TDB;
            Tuple<string, string> searchingKey = this.PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    TDB = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    TDB = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    TDB = double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), searchingKey.Item1, searchingKey.Item2, unitType, 0, TDB);
        }
        private void loadPlumbingData()
        {
            // Plumbing "00" means no pumps. The pump list and electrics are then left as they
            // are, and the standby count is zero.
            this.standby_pumps = 0;
            // The "00" return also skips the mismatch message at the end.
            if (this.unitConfig.IsValue("plumbing", "00")) return;
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(this.unitCode, this.unitConfig.GetKey("size"), this.unitConfig.GetKey("model"), null, this.unitConfig.GetKey("plumbing"), this.unitVolt);
            // A plumbing key starting with "D" counts every loaded pump as standby, which
            // TechnicalDocument adds to the running count.
            if (this.unitConfig.GetKey("plumbing").StartsWith("D"))
                this.standby_pumps = ke.Results.Cooling.Pumps.Count;
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added to FLA and LRA only when those values are
                // already positive. A zero value stays zero.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // Marked non-clearable, so the mismatch stays in ke's messages.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }
        /// <summary>
        /// Envelopes are chosen by size and fan group for the given mode, with no secondary mode.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(this.unitCode, this.unitConfig.GetKey("size"), this.unitConfig.GetKey("fan_group"), operationMode, Generic.eCalcWhere.None);
        }
        #endregion
    }
}
