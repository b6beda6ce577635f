/*
 * Models one air-cooled, cooling-only chiller for selection and checking. Init binds a
 * ConfigEngine and calls Setup, which fixes the reference temperatures and their limits.
 * GetUnitData then loads the database values for a commercial code into ke and runs
 * calcWorkingModes, which feeds an AirToWater solver and then the part-load and IPLV calculations.
 * The instance shares state across calls: ke, unitConfig, oldComCode and the pump and voltage
 * fields. Init must run first, because every other member reads unitCode, unitConfig and the
 * limits it sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using Tuple = System.Tuple;

namespace Selection.air_to_water
{
    internal class NRGI_2205_CO : _Base
    {
        /// <summary>
        /// Holds the commercial code whose data is currently in ke, so repeated GetUnitData calls
        /// with the same code skip the database reload. It is cleared before a reload, so a reload
        /// that returns early leaves no match for the next call.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages are reset to 400 on every reload. They go to the pump lookup and to the
        /// AirToWater solver.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// When this is Checking, the input box limits are taken from the unit's envelopes instead
        /// of the fixed limits set in Setup.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Recomputed by loadPlumbingData on each reload and added to the running pump count in the
        /// technical document.
        /// </summary>
        private int standby_pumps = 0; 

        #region constructors
        public NRGI_2205_CO() : base()
        {
        }
        #endregion

        #region methods
        /// <summary>
        /// The ".UE" suffix is stripped only from the key used for database lookups; the engine
        /// still receives the full unit_code. An unlinked engine means this class pushes every
        /// incoming commercial code into it before reading keys.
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
        /// A linked engine is shared, so no method writes its CommercialCode. The selection type is
        /// inferred from BindToMatches, the inverse of the other Init.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Checked;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Called by both Init overloads. It sets the fixed reference point and limits used for
        /// input validation, for the reference conditions and for the solver. For example, the
        /// reference water inlet is COOLING_WATER_OUT plus COOLING_WATER_DT, that is 7 + 5 = 12.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            string comCode = unitDS.CommercialCode; // storing the old commCode before updated the child
            // Same code as the last successful load: the database values in ke are reused, and
            // only the calculation path below runs again.
            if (oldComCode == comCode)
            {
                if (CalculateToo)
                {
                    // Pumps already selected are kept across this copy. Any message at this point
                    // aborts before recalculating.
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
                // Reload path. ke now refers to the caller's dataset, and the cache key is cleared
                // until the whole load succeeds.
                ke = unitDS;
                oldComCode = string.Empty;
                if (isEngineLinked == false)
                    unitConfig.CommercialCode = ke.CommercialCode;
                ke.UnitSize = unitConfig.GetKey("size");
                // A code that cannot be parsed stops here, before ClearData, so ke keeps whatever
                // it held.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                unitVolt = 400;
                nominalVolt = 400;

                // A heat_recovery value of "°" passes an empty recovery key, so no recovery data
                // is requested. A failed load returns false with oldComCode still empty.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    ""
                )) return false;
                
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is outlet plus the design DT.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Sizes from "382" upward use the inline-fan drawing and smaller sizes the
                // recessed-fan one. The "_SP" suffix is added when the technical space is not
                // empty.
                if (unitConfig.IsSizeEqualToOrGreaterThan("382"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg",ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // Runs after LoadValues because it adds pump currents to FLA and LRA, and only
                // when those loaded values are already positive.
                loadPlumbingData();
                // Update the old commCode
                oldComCode = comCode;
            }
            if(CalculateToo)
            {
                // With recovery option "D", a recovery inlet below 35 rejects the selection
                // outright. Otherwise a note asking to check the inlet temperature is attached to
                // the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    else
                    {
                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // Generate data
                calcWorkingModes();
            }
            
            // If everything is done, set the passed unit equals to the local unit
            unitDS = ke;

            // unitDS is already replaced by ke at this point, so the caller gets the computed data
            // even when this returns false because of errors.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and version keys used to find polynomials and part-load data. Both are
        /// empty if Init has not run or the code cannot be parsed. For an unlinked engine, calling
        /// it also switches the engine's commercial code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            string modelKey = unitConfig.GetKey("model");
            string versionKey = unitConfig.GetKey("version");

            return Tuple.Create(modelKey, versionKey);
        }

        /// <summary>
        /// Expects ctrls[0] to be the air temperature box and ctrls[1] the leaving water
        /// temperature box, so the list needs at least two items.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (isEngineLinked == false)
                unitConfig.CommercialCode = commercial_code;
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// A linked engine holding a different commercial code falls back to the base
        /// implementation. The extra parameters are not forwarded there.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (isEngineLinked == false) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns (unit code, full code) pairs for every database row that builds a valid
        /// configuration. Nothing is returned unless "air_chiller" and at least one of the two
        /// version keys are searched.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var units = new List<Tuple<string, string>>();

            if (searchedKeys.Contains("air_chiller") == false) return units;

            var list_qe = new List<string>();
            if (searchedKeys.Contains("version-highefficiency")) list_qe.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) list_qe.Add("E");
            if (list_qe.Count == 0) return units;

            // Each version letter is converted to its database form before the range query.
            for (int i = 0; i < list_qe.Count; i++) list_qe[i] = Generic.BuildDbVersion(list_qe[i]);

            var PTot_range = new Tuple<int, int>(0, 0);
            // The capacity window is the asked capacity plus or minus its tolerance percentage,
            // truncated to int. For example, 100 asked with 10 % gives (90, 110). With no asked
            // capacity the range stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) PTot_range = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            DataTable dt = Generic.FindUnitRange(unitCode, list_qe.ToArray(), PTot_range, null, null);
            if (dt == null || dt.Rows.Count == 0) return units;

            // The same key list is reused for every row. Only the size in slot 0 and the version
            // slot are overwritten, so all other options stay as currently chosen.
            var keys = unitConfig.GetChosenOptions();
            foreach (DataRow row in dt.Rows)
            {
                keys[0] = row["Size"].ToString();
                keys[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
                if (unitConfig.CheckConfiguration(keys))
                    units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", keys.ToArray())));
            }
            return units;
        }

        public override bool hasFanSpeedControl()
        {
            return true;
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has set ke.
            if (ke == null || unitConfig == null) return null;
            return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// Only the warning request produces notes; asking for all notes returns an empty list.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var ret = new List<baseElement>();
            if (ke == null) return ret;
            if (warningOnly)
            {
                if (unitConfig.IsValue("fan_group", "M"))
                    ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));

                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                // Air below -10, the lowest fixed cooling limit, adds the note that the "XLA"
                // accessory is needed.
                if(ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    ret.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }
            return ret;
        }
        #endregion

        #region local
        /// <summary>
        /// The air temperature is the Y axis of the cooling envelopes. In Checking mode the limits
        /// widen to the extreme envelope bounds. The value is rounded to 5 decimals before
        /// comparing, and an out-of-range value is reset to the default of 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double _default = COOLING_AIR;
            var val = Math.Round(tbox.value, 5);
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinY());
                max = envelopes.Max(envelope => envelope.MaxY());
            }
            if (val < min || val > max) tbox.value = _default;
            tbox.minimum_value = Convert.ToDouble(min);
            tbox.maximum_value = Convert.ToDouble(max);
        }

        /// <summary>
        /// The leaving water temperature is the X axis of the envelopes. Here the default is also
        /// clamped to the envelope maximum: if the envelopes end at 5, an out-of-range value is
        /// reset to 5 instead of 7.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double _default = COOLING_WATER_OUT;
            var val = Math.Round(tbox.value, 5);
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinX());
                max = envelopes.Max(envelope => envelope.MaxX());
                if (_default > max)
                    _default = max;
            }
            if (val < min || val > max) tbox.value = _default;
            tbox.minimum_value = Convert.ToDouble(min);
            tbox.maximum_value = Convert.ToDouble(max);
        }

        /// <summary>
        /// Builds the cooling and recovery inputs from ke and the constants from Setup, runs the
        /// solver on ke, then adds part-load data and the IPLV. It is reached only from
        /// GetUnitData, after ke is loaded.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater unitObj;
            AirToWater.UnitInfo unitInfo = new AirToWater.UnitInfo();
            AirToWater.UnitInfo hrwInfo = new AirToWater.UnitInfo();

            // Setup UnitInfo
            unitInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            unitInfo.Power = ke.GeneralData.Cooling.Power;
            unitInfo.Current = ke.GeneralData.Cooling.Current;
            unitInfo.Air_temperature = COOLING_AIR;
            unitInfo.WaterOut_temperature = COOLING_WATER_OUT;
            unitInfo.DT = COOLING_WATER_DT;
            unitInfo.DT_min = COOLING_WATER_DT_MIN;
            unitInfo.DT_max = COOLING_WATER_DT_MAX;
            unitInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            unitInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            unitInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            unitInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            unitInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            unitInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // SETUP HYDROKIT
            if (unitConfig.IsValue("plumbing", "09"))
            {
                // Plumbing "09" adds the diagram's power, truncated to int, and its current to the
                // unit's own. No pump list is loaded for "09" (see loadPlumbingData).
                double[] hk = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "20", "0");
                unitInfo.Power += (int)hk[0];
                unitInfo.Current += hk[1];
            }

            // SETUP HWR
            if (ke.Results.Recovery.ToDo)
            {
                // Partial recovery "D" uses only a capacity polynomial and stays active only with
                // air at 20 or above. Total recovery loads both capacity and power polynomials.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    hrwInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {
                    hrwInfo.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    hrwInfo.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }
                hrwInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                hrwInfo.Power = ke.GeneralData.Recovery.Power;
                hrwInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                hrwInfo.DT = RECOVERY_WATER_DT;
                hrwInfo.DT_min = RECOVERY_WATER_DT_MIN;
                hrwInfo.DT_max = RECOVERY_WATER_DT_MAX;
                hrwInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                hrwInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                hrwInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Setup unit
            unitObj = new AirToWater(unitInfo, null, null, hrwInfo, nominalVolt, unitVolt, ke.CalculationRule);
            unitObj.SkipStatusOnErrors = SkipStatusOnErrors;

            unitObj.Run(ke);
            DCPXon = unitObj.IsDCPactive;

            // Add messages
            ke.Messages.AddRange(unitObj.Messages);

            // This mode stops after the full-load run, so ke gets neither part-load data nor an
            // IPLV.
            if (CalculationMode == SelectionCalculationMode.OnlyCompleteCalculation)
                return;

            var polyMatches = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The energy analysis needs both a valid cooling result and available part-load data
            // for this size, model and version.
            if (ke.Results.Cooling.Status)
                if (partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyMatches.Item1, polyMatches.Item2, partLoad.OperatingMode.Cooling))
                    unitObj.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyMatches.Item1, polyMatches.Item2, unitInfo.DT, 1, double.NaN);

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with no water DT is given the full-load water flow before the
                // part-load calculation.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                // Pumps are deep-copied here and for the IPLV, so those calculations work on their
                // own pump lists.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyMatches.Item1, polyMatches.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, unitInfo.DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient, 1.0, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule
                );

                // A 100 % first row is overwritten with the full-load results, so it matches the
                // solver output exactly.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Calculate IPLV
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode,
                unitConfig.GetKey("size"),
                polyMatches.Item1,
                polyMatches.Item2,
                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                unitInfo.DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(),
                Generic.AHRI_RULE_FOR_50HZ
            );
        }

        /// <summary>
        /// Looks up polynomial coefficients for the current size, model and version. Cooling and
        /// partial recovery are evaluated at the current air dry temperature; total recovery and
        /// any other type pass NaN.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double tDB;
            var polyMatches = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    tDB = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.TotalRecoveryAbsorbed:
                case Generic.ePolyType.TotalRecoveryCapacity:
                    tDB = double.NaN;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    tDB = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    tDB = double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"),
                polyMatches.Item1, polyMatches.Item2,
                unitType, 0, tDB, 0);
        }

        /// <summary>
        /// Plumbing "00" and "09" load no pumps and skip the pump-missing check below. In every
        /// other case a missing pump selection adds a message that is not clearable.
        /// </summary>
        private void loadPlumbingData()
        {
            this.standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00", "09")) return;
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(
                unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt
            );
            this.standby_pumps = 0;
            if(ke.Results.Cooling.Pumps.Count > 0)
            {
                int standbyValue = 0;
                // The standby count comes from the plumbing key after its first character. "02"
                // gives 2, which is even, so 1 standby pump; "01" gives 0. A non-numeric remainder
                // leaves 0.
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out standbyValue))
                {
                    this.standby_pumps = standbyValue % 2 == 0 ? 1 : 0;
                }
            }
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // electrical data
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// With partial recovery "D", the envelope tagged "dcp" is merged into the standard
        /// envelope and removed, so callers see one combined envelope. If either one is missing,
        /// the list is returned unchanged.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            List<Envelope> envelopes = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode, Generic.eCalcWhere.None);
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Envelope recoveryExt = envelopes.Find(env => env.Tag == "dcp");
                Envelope stdExt = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if (stdExt != null & recoveryExt != null)
                {
                    stdExt.MergeWith(recoveryExt);
                    envelopes.Remove(recoveryExt);
                }
            }
            return envelopes;
        }
        #endregion
    }
}
