/*
 * Configures, loads and calculates one air-to-water heat pump family for a selection tool, on top
 * of shared behaviour from _Base. One of the two Init overloads must run first: it sets the unit
 * code, the configuration engine and the working limits through Setup. GetUnitData then decodes a
 * commercial code, loads unit values, pumps and reference conditions into ke, and runs
 * calcWorkingModes for the cooling, heating and optional recovery results plus part-load figures.
 * The other overrides read the same configuration engine to answer queries on envelopes,
 * polynomial keys, available units, fan control and technical text.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using Newtonsoft.Json.Linq;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static Aldenex.ChillerSelector.partLoad;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    internal class NRK_1507_HP : _Base
    {
        /// <summary>
        /// Commercial code whose data was last loaded into ke; it is reset to empty whenever a load
        /// fails, so the next GetUnitData call retries the full load instead of reusing half-built
        /// data.
        /// </summary>
        string oldComCode = string.Empty;

        /// <summary>
        /// Both are set to 400 on every reload; unitVolt goes to the pump list and both go to the
        /// AirToWater calculator.
        /// </summary>
        int unitVolt, nominalVolt;
        Generic.eSelectionType selType;

        /// <summary>
        /// Extra pumps counted on top of the loaded pump list in the technical document; worked out
        /// in loadPlumbingData.
        /// </summary>
        int standby_pumps;

        /// <summary>
        /// The config engine gets the full unit_code, while unitCode drops ".UE" for the database
        /// lookups. A Checking selection makes the engine bind to matches. The engine is owned here
        /// (isEngineLinked false), so later calls push each commercial code into it themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Uses an engine owned by the caller; the selection type is read back from its
        /// BindToMatches flag, and isEngineLinked stops later calls from overwriting its commercial
        /// code.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Creates the part-load helper used by calcWorkingModes and sets the min, max and default
        /// working limits; for example, cooling leaving water is allowed from 4 to 18 with a
        /// default of 7, and a default difference of 5.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -10; COOLING_AIR_MAX = 48.0; COOLING_AIR = 35.0;

            COOLING_WATER_OUT_MIN = 4.0; COOLING_WATER_OUT_MAX = 18.0; COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0; COOLING_WATER_DT_MAX = 10.0; COOLING_WATER_DT = 5.0;

            HEATING_AIR_MIN = -20.0; HEATING_AIR_MAX = 42.0; HEATING_AIR = 7.0;

            HEATING_WATER_OUT_MIN = 25.0; HEATING_WATER_OUT_MAX = 65.0; HEATING_WATER_OUT = 45.0;
            HEATING_WATER_DT_MIN = 3.0; HEATING_WATER_DT_MAX = 10.0; HEATING_WATER_DT = 5.0;

            RECOVERY_WATER_OUT_MIN = 35.0; RECOVERY_WATER_OUT_MAX = 65.0; RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0; RECOVERY_WATER_DT_MAX = 15.0; RECOVERY_WATER_DT = 5.0;

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Full reload happens only when the commercial code differs from the cached one; the same
        /// code skips decoding and database loads. Returns false on a parse or load failure, on
        /// messages after the copy, or when ke ends up with error messages.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode != unitDS.CommercialCode)
            {
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                // The code has to be parsed before the size is read; the parse result is checked
                // right after, and a parse error leaves the cache empty and ends the call.
                ke.UnitSize = unitConfig.GetKey("size");
                if(unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                // Old values in ke are cleared before LoadValues fills it, and before the sale
                // rates from the engine are stored.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400; nominalVolt = 400;
                // Every table key is built from the configured version, combined with fan group,
                // plumbing or heat recovery where needed. When heat_recovery has the value "°", an
                // empty string is passed for that table instead.
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version")))
                {
                    oldComCode = string.Empty;
                    return false;
                }
                // Reference conditions are taken from the defaults set in Setup. Cooling inlet
                // water is outlet plus difference, 7 + 5 = 12; heating inlet is outlet minus
                // difference, 45 - 5 = 40.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // The wet-bulb reference is one degree below dry bulb, so 7 gives 6.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Index 0 of the generic diagram is stored as ESEER.
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // Sizes from "0350" up use the inline-fan drawing and smaller ones the
                // recessed-fan drawing; "_SP" is appended when a technical space is present, so a
                // large unit with one gets "Square_InlineFans_QEe_SP.jpg".
                if (unitConfig.IsSizeEqualToOrGreaterThan("0350"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                loadPlumbingData();
            }
            else
            {
                // The same code is already loaded, so ke is not rebuilt. When calculating,
                // ClearAndCopyDataButKeepingPumps runs between unitDS and ke, and any messages ke
                // then holds go to the caller with a false result.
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

            // Cleared on every call so it only reflects a calculation that ran in this call.
            DCPXon = false;
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // The caller receives ke through the ref parameter, whether or not a calculation ran.
            unitDS = ke;

            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Sizes up to "0150" never allow part load, whatever partLoad reports; without a
        /// configuration engine the answer is false.
        /// </summary>
        public override bool CanPartload()
        {
            if (unitConfig != null)
            {
                if (unitConfig.IsSizeEqualToOrLessThan("0150"))
                {
                    return false;
                }
                return partLoad.CanPartload(unitCode);
            }
            return false;
        }

        /// <summary>
        /// Returns an empty pair when the unit is not set up or the code fails to parse; otherwise
        /// the "model" and "version" keys of the current configuration. An engine-linked instance
        /// keeps its own code and ignores commercialCode.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }
            string psk = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");
            return Tuple.Create(psk, version);
        }

        /// <summary>
        /// Expects at least two controls: ctrls[0] is the recovery leaving-water box to clamp and
        /// ctrls[1] the box whose value sets its upper limit.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateRecTwOut(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// Envelopes are loaded here only when the engine holds the requested code; with a linked
        /// engine showing another code, the base implementation answers.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Builds (unit code, full code) pairs for every size and version in the capacity range and
        /// every fan group except "M" that passes the configuration check. An empty list is
        /// returned when heat pumps are not searched, no version key matches, or no range row is
        /// found.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var out_list = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("air_heatpump"))
            {
                return out_list;
            }
            List<string> unitVersions = new List<string>();
            if (searchedKeys.Contains("version-standard")) unitVersions.Add("°");
            if (searchedKeys.Contains("version-highefficiency")) unitVersions.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) unitVersions.Add("E");
            if (unitVersions.Count == 0)
            {
                return out_list;
            }
            for (int i = 0; i < unitVersions.Count; i++)
            {
                unitVersions[i] = Generic.BuildDbVersion(unitVersions[i]);
            }

            // A (0, 0) pair is passed when no cooling capacity is asked. Otherwise the bounds are
            // asked capacity minus and plus the tolerance percent, truncated to int: 100 with 10%
            // gives (90, 110).
            Tuple<int, int> rCoolingCap = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                rCoolingCap = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            }
            Tuple<int, int> rHeatingCap = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                rHeatingCap = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)));
            }

            System.Data.DataTable ranges = Generic.FindUnitRange(unitCode, unitVersions.ToArray(), rCoolingCap, rHeatingCap);
            if (ranges == null || ranges.Rows.Count == 0)
            {
                return out_list;
            }
            // One options array is reused for every candidate: slot 0 takes the size and the
            // version and fan group slots are overwritten, so each candidate differs from the
            // chosen configuration only in those slots.
            var usedConfig = unitConfig.GetChosenOptions();
            foreach (DataRow range in ranges.Rows)
            {
                usedConfig[0] = range["Size"].ToString();
                usedConfig[unitConfig.GetKeyIndex("version")] = range["Version"].ToString();
                foreach (var fan_group in unitConfig.GetKeyOptionList("fan_group"))
                {
                    if (fan_group == "M")
                    {
                        continue;
                    }
                    usedConfig[unitConfig.GetKeyIndex("fan_group")] = fan_group;

                    if (unitConfig.CheckConfiguration(usedConfig))
                    {
                        // The full code is the unit name followed by all option values joined
                        // without separators.
                        out_list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", usedConfig)));
                    }
                }
            }
            return out_list;
        }

        /// <summary>
        /// Only fan group "J" counts as having fan speed control.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Returns null until both the configuration and ke exist. The pump count given includes
        /// standby pumps, and "plumbing" is passed only when the plumbing option is not "00".
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }
            return Generic.GetTechnicalDocument(language, unitConfig, "model", !unitConfig.IsValue("fan_group", "J"), false, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count + this.standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }
        #region Support
        /// <summary>
        /// Clamps the recovery leaving-water value into range and sets the box limits. The upper
        /// limit drops from 65 to 60 when the other box reads below 25: recovery 63 with cooling 20
        /// becomes 60. Values are rounded to 5 decimals before comparing, which keeps tiny float
        /// errors from moving a value already on a limit.
        /// </summary>
        void UpdateRecTwOut(control_item tbox, control_item cool_tbox)
        {
            double minVal = RECOVERY_WATER_OUT_MIN;
            double maxVal = RECOVERY_WATER_OUT_MAX;
            double twOut = Math.Round(tbox.value, 5);
            if (Math.Round(cool_tbox.value, 5) < 25.0)
            {
                maxVal = 60.0;
            }
            if (twOut < minVal) tbox.value = minVal;
            if (twOut > maxVal) tbox.value = maxVal;
            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }

        /// <summary>
        /// Builds cooling, heating and, when asked, recovery inputs from ke and the Setup limits,
        /// then runs the main calculation. Simple mode stops there. Otherwise it runs energy
        /// analysis and part load for each mode whose main result succeeded, and finally the
        /// cooling IPLV.
        /// </summary>
        void calcWorkingModes()
        {
            AirToWater.UnitInfo coolingUnit = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heatingUnit = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recoveryUnit = new AirToWater.UnitInfo();
            // Passed as 1.0 to every part-load call below.
            double part_load_as_full = 1.0;
            coolingUnit.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingUnit.Power = ke.GeneralData.Cooling.Power;
            coolingUnit.Current = ke.GeneralData.Cooling.Current;
            coolingUnit.Air_temperature = COOLING_AIR;
            coolingUnit.WaterOut_temperature = COOLING_WATER_OUT;
            coolingUnit.DT = COOLING_WATER_DT;
            coolingUnit.DT_min = COOLING_WATER_DT_MIN;
            coolingUnit.DT_max = COOLING_WATER_DT_MAX;
            coolingUnit.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingUnit.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingUnit.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolingUnit.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolingUnit.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            coolingUnit.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
            heatingUnit.Capacity = ke.GeneralData.Heating.Capacity;
            heatingUnit.Power = ke.GeneralData.Heating.Power;
            heatingUnit.Current = ke.GeneralData.Heating.Current;
            heatingUnit.Air_temperature = HEATING_AIR;
            heatingUnit.WaterOut_temperature = HEATING_WATER_OUT;
            heatingUnit.DT = HEATING_WATER_DT;
            heatingUnit.DT_min = HEATING_WATER_DT_MIN;
            heatingUnit.DT_max = HEATING_WATER_DT_MAX;
            heatingUnit.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heatingUnit.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heatingUnit.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heatingUnit.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            heatingUnit.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            heatingUnit.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

            // Recovery inputs stay at their defaults unless recovery is requested; unlike cooling
            // and heating, no power coefficients are loaded for it.
            if (ke.Results.Recovery.ToDo)
            {
                recoveryUnit.Capacity = ke.GeneralData.Recovery.Capacity;
                recoveryUnit.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryUnit.DT = RECOVERY_WATER_DT;
                recoveryUnit.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryUnit.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryUnit.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryUnit.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryUnit.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                recoveryUnit.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
            }

            // The second unit slot is passed as null; all calculator messages are appended to ke
            // after the run.
            Aldenex.ChillerSelector.AirToWater aec = new Aldenex.ChillerSelector.AirToWater(coolingUnit, (AirToWater.UnitInfo)null, heatingUnit, recoveryUnit, nominalVolt, unitVolt, ke.CalculationRule);
            aec.SkipStatusOnErrors = SkipStatusOnErrors;
            aec.Run(ke);
            this.DCPXon = aec.IsDCPactive;
            ke.Messages.AddRange(aec.Messages);
            if (CalculationMode == SelectionCalculationMode.Simple)
            {
                return;
            }
            // Keys come from the current engine code; the same pair feeds the energy analysis,
            // part load and IPLV calls below.
            Tuple<string, string> cool_load_keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> hot_load_keys = PolynomialSearchKeys(OperatingMode.Heating, unitConfig.CommercialCode);
            // Energy analysis runs only if the main cooling result succeeded and partLoad allows
            // this size and key pair for cooling.
            if (this.ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), cool_load_keys.Item1, cool_load_keys.Item2, OperatingMode.Cooling))
            {
                aec.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, cool_load_keys.Item1, cool_load_keys.Item2, COOLING_WATER_DT, part_load_as_full);
            }
            if (this.ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), hot_load_keys.Item1, hot_load_keys.Item2, OperatingMode.Heating))
            {
                aec.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, hot_load_keys.Item1, hot_load_keys.Item2, HEATING_WATER_DT, part_load_as_full, OperatingMode.Heating);
            }
            // A first part-load row with zero water difference gets the main exchanger flow before
            // part load is calculated.
            if (this.ke.Results.Cooling.PartLoadData.Count > 0 && this.ke.Results.Cooling.Status)
            {
                if (this.ke.Results.Cooling.PartLoadData[0].WaterDT == 0.0)
                {
                    this.ke.Results.Cooling.PartLoadData[0].WaterFlow = this.ke.Results.Cooling.WaterExchanger.Flow;
                }
                this.part_load.Calculate(unitCode, unitConfig.GetKey("size"), cool_load_keys.Item1, cool_load_keys.Item2, this.ke.Results.Cooling.PartLoadData, this.ke.GeneralData.Cooling.Capacity, this.ke.GeneralData.Cooling.Power, COOLING_WATER_DT, this.ke.GeneralData.WaterExchanger.Kcoefficient, part_load_as_full, ke.Results.Cooling.Pumps.DeepCopy(), OperatingMode.Cooling, ke.CalculationRule);
                // A first row at 100% load is overwritten with the full-load results, so the
                // part-load table and the main results agree at full load.
                if (this.ke.Results.Cooling.PartLoadData[0].Load == 100.0)
                {
                    this.ke.Results.Cooling.PartLoadData[0].Capacity = this.ke.Results.Cooling.Capacity;
                    this.ke.Results.Cooling.PartLoadData[0].Power = this.ke.Results.Cooling.Power;
                    this.ke.Results.Cooling.PartLoadData[0].EER = this.ke.Results.Cooling.COP();
                }
            }
            // Same steps as the cooling block, with heating data and the heating difference.
            if (this.ke.Results.Heating.PartLoadData.Count > 0 && this.ke.Results.Heating.Status)
            {
                if (this.ke.Results.Heating.PartLoadData[0].WaterDT == 0.0)
                {
                    this.ke.Results.Heating.PartLoadData[0].WaterFlow = this.ke.Results.Heating.WaterExchanger.Flow;
                }
                // Heating part load uses the heating K coefficient, as the main heating run does.
                this.part_load.Calculate(unitCode, unitConfig.GetKey("size"), hot_load_keys.Item1, hot_load_keys.Item2, this.ke.Results.Heating.PartLoadData, this.ke.GeneralData.Heating.Capacity, this.ke.GeneralData.Heating.Power, HEATING_WATER_DT, this.ke.GeneralData.WaterExchanger.Kcoefficient2, part_load_as_full, ke.Results.Heating.Pumps.DeepCopy(), OperatingMode.Heating, ke.CalculationRule);
                if (this.ke.Results.Heating.PartLoadData[0].Load == 100.0)
                {
                    this.ke.Results.Heating.PartLoadData[0].Capacity = this.ke.Results.Heating.Capacity;
                    this.ke.Results.Heating.PartLoadData[0].Power = this.ke.Results.Heating.Power;
                    this.ke.Results.Heating.PartLoadData[0].EER = this.ke.Results.Heating.COP();
                }
            }
            // IPLV is computed in every non-simple run, even when cooling failed or part load was
            // skipped, using cooling data and the 50 Hz AHRI rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), cool_load_keys.Item1, cool_load_keys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Search keys always come from cooling mode. The reference temperature is the dry air
        /// temperature of the matching result: cooling for cooling, absorbed power and partial
        /// recovery, heating for heating, and NaN for any other type.
        /// </summary>
        double[] loadPolyData(Generic.ePolyType unitType)
        {
            Tuple<string, string> load_keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
            double rT;
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    rT = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    rT = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    rT = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    rT = Double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), load_keys.Item1, load_keys.Item2, unitType, temperature: rT);
        }

        void loadPlumbingData()
        {
            // Plumbing "00" means no pumps; pump lists keep their earlier values and the standby
            // count is zero.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }
            // Heating gets a DeepCopy of the cooling list, so both modes start from the same
            // pumps.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int wpN;
                // Pumps present: standby is 1 when the plumbing key after its first character
                // parses to an even number, 0 when odd. With 4 it is 1, with 3 it is 0; a value
                // that does not parse leaves it 0.
                if (Int32.TryParse(unitConfig.GetKey("plumbing").Substring(1), out wpN))
                {
                    standby_pumps = (wpN % 2 == 0) ? 1 : 0;
                }
            }
            // Each pump's maximum input current is added to FLA and LRA, but only where those
            // totals are already positive, so a missing rating stays zero.
            foreach (pumpData p_el in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += p_el.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += p_el.MaximumInputCurrent;
                }
            }
            // A non-clearable message is added when the results report no pumps after loading.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Envelopes depend on unit code, size, version and mode; both calcWorkingModes and
        /// GetEnvelopes use this.
        /// </summary>
        List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode);
        }

        /// <summary>
        /// type indexes the array from the generic diagram; GetUnitData uses index 0.
        /// </summary>
        double GetEfficiencyRatio(int type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }
        #endregion

    }
}
