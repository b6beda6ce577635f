/*
 * Builds selection data for one air-to-water heat pump family, and checks its operating limits,
 * from a ConfigEngine that decodes a commercial code. Init stores the engine and sets default and
 * limit temperatures through Setup. GetUnitData loads unit data once per commercial code into the
 * cached field ke and re-applies options on every call. It then calls calcWorkingModes, which
 * builds cooling, heating and recovery inputs from loadPolyData, loadEnvelopes and the pump curves
 * and runs the AirToWater calculation on ke. UpdateOptions, GetEnvelopes, GetAvailableUnits and
 * GetNotes read the same engine, so its commercial code must match the unit being asked about.
 */
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex;
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;

namespace Selection.air_to_water
{
    /// <summary>
    /// Unit handler registered under the code "NS"; every public entry point works on the shared
    /// unitConfig engine and the cached ke data set.
    /// </summary>
    internal class NS_HP : _Base
    {
        /// <summary>
        /// Init with a code string: the handler creates and owns its engine, so later calls push
        /// their commercial code into it themselves (isEngineLinked false).
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NS";

            this.selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            // Checking selections bind the engine to matches; Init(ConfigEngine) reverses this
            // mapping to recover the selection type.
            this.unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Init with an outside engine: the engine is shared, so later methods never overwrite its
        /// commercial code, and the selection type is inferred from BindToMatches.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = "NS";

            this.selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Installation;
            this.unitConfig = engine;

            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Fills unitDS for its commercial code and returns true only if no error messages remain;
        /// with CalculateToo false the performance calculation and its message check are skipped.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: the same code as the last successful load reuses ke instead of reloading
            // from the database.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // On the cached path any message left in ke, error or not, makes the call
                    // fail, unlike the final return, which fails only on errors.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref this.ke);
                    if (this.ke.Messages.Count > 0)
                    {
                        unitDS.Messages = this.ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // Both the data set and the code are cached before loading. A failed parse or
                // load clears the code again.
                this.ke = unitDS;
                this.oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = this.ke.CommercialCode;
                }

                // Reading the size key is the first use of the new code, so a parse error reported
                // by the engine stops here before any data is loaded.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    this.oldComCode = string.Empty;
                    return false;
                }
                // The database version is needed later by LoadOldValues and by the curve read in
                // calcWorkingModes.
                unitVersion = unitConfig.ReadDbSearchVersion();

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // Power supply key picks the real supply voltage; nominal voltage is always 400.
                // For example "4" gives 230 V, "9" gives 500 V and any other key 400 V; unitVolt
                // must be set before loadPlumbingData, which selects pumps by voltage.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        unitVolt = 230;
                        this.nominalVolt = 400;
                        break;
                    case "5":
                    case "9":
                        unitVolt = 500;
                        this.nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        this.nominalVolt = 400;
                        break;
                }
                // A failed load adds a message that cannot be cleared and forgets the code, so the
                // next call with it loads again.
                if (!ke.LoadOldValues(this.unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
                {
                    ke.Messages.Add(new Generic.CalculationMessage() {message = Generic.eCalcMessages.DataLoading, Clearable = false});
                    this.oldComCode = string.Empty;
                    return false;
                }

                // Reference conditions come from the Setup defaults: cooling water in is 7 + 5 =
                // 12 with 35 air.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Heating references: wet bulb is one degree under dry bulb (7 gives 6) and water
                // in is 45 − 5 = 40.
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Certification and gas type are captured once per load so the option block below
                // can restore them after the XP10 option has replaced them on an earlier call.
                this.isEuroventCertified = Generic.CheckCertification(ke.Certifications, "EUROVENT");

                this.standardGasType = ke.GeneralData.CoolingCircuit.GasType;
                // Adds the "_SP" suffix to the drawing name only when the technical space is not
                // empty.
                ke.GeneralData.Dimensions.DrawingName = $"Square_ExposedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                loadPlumbingData();
            }

            // This block runs on every call, cached or not, so switching the XP10 option on and
            // off is reflected without a reload.
            if (this.hasOptionalXP10)
            {
                ke.GeneralData.CoolingCircuit.GasType = Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes.R513A;
                ke.Certifications = Generic.RemoveCertification(ke.Certifications, "EUROVENT");
            }
            else
            {
                ke.GeneralData.CoolingCircuit.GasType = this.standardGasType;
                if (this.isEuroventCertified)
                {
                    ke.Certifications = Generic.AddCertification(ke.Certifications, "EUROVENT");
                }

                // Coil R or S and fan group J zero both weights; this is done only when XP10 is
                // off.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            if (CalculateToo)
            {
                calcWorkingModes();
                
            }

            // ESEER is read only under the EN14511_2013 rule, from the curve read with "1",
            // choosing the last index 2 when cooling pumps exist and 1 otherwise.
            if (this.ke.CalculationRule == CalculationRules.EN14511_2013)
            {
                Generic.ISDIAGRAMS papd;
                Generic.wLetturaCurva(this.unitCode, unitConfig.GetKey("size"), string.Empty, out papd, "1", string.Empty);
                if (this.ke.Results.Cooling.Pumps.Count > 0)
                {
                    this.ke.GeneralData.Cooling.ESEER = papd.Curv.C[1, 2, 2];
                }
                else
                {
                    this.ke.GeneralData.Cooling.ESEER = papd.Curv.C[1, 2, 1];
                }
            }

            // Overrides the DCPXon value set by calcWorkingModes, so no DCPX note is produced for
            // these options; all four checks are evaluated because the operator is the
            // non-short-circuit |.
            if (unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E") | unitConfig.IsValue("heat_recovery", "D"))
            {
                this.DCPXon = false;
            }

            unitDS = this.ke;
            return !this.ke.Messages.HasErrors();
        }

        /// <summary>
        /// Part-load calculation is not offered for this family.
        /// </summary>
        public override bool CanPartload() => false;

        /// <summary>
        /// Fan speed control exists only with fan group J or version E.
        /// </summary>
        public override bool hasFanSpeedControl() => (unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "E"));

        /// <summary>
        /// ctrls must hold at least three items, in this order: cooling air, heating air, cooling
        /// water outlet; each is clamped against the current configuration.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTBS(ctrls[0]);
            UpdateHeatTBS(ctrls[1]);
            UpdateCoolTWout(ctrls[2]);
        }

        /// <summary>
        /// parameters[1] is passed on as the cooling outlet temperature, so callers must supply at
        /// least two values.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // With a linked engine the code is not assigned above, so a request for a different
            // code falls back to the base implementation, which receives no parameters.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode, parameters[1]);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Lists every size and version combination the engine accepts, returning an empty list
        /// unless "air_heatpump" is searched. For example, searching "air_heatpump" and
        /// "version-lownoise-standard" tries each size with version "L" only.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            List<string> versions = new List<string>();

            if (!searchedKeys.Contains("air_heatpump"))
            {
                return result;
            }

            if (searchedKeys.Contains("version-standard")) versions.Add("°");
            if (searchedKeys.Contains("version-highefficiency")) versions.Add("A");
            if (searchedKeys.Contains("version-lownoise-standard")) versions.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) versions.Add("E");

            // The chosen-options list is reused and changed in place across all iterations; index
            // 0 is taken as the size position, while the version position is looked up by key.
            List<string> chosenOptions = unitConfig.GetChosenOptions();

            foreach (string sizeKey in unitConfig.ReadSizeList())
            {
                chosenOptions[0] = sizeKey;
                foreach (string versionKey in versions)
                {
                    chosenOptions[unitConfig.GetKeyIndex("version")] = versionKey;
                    if (unitConfig.CheckConfiguration(chosenOptions))
                    {
                        // The display name appends every chosen option key with no separator.
                        result.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only warning notes are produced; with warningOnly false, or before any data is loaded,
        /// the list is empty.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> result = new List<PageDocument.Document.baseElement>();
            if (this.ke == null)
            {
                return result;
            }
            if (warningOnly)
            {
                // The valve alert needs application X, an active cooling calculation and an outlet
                // temperature under 4: 3.5 adds it, 4 does not.
                if (unitConfig.IsValue("application", "X") && this.ke.Results.Cooling.ToDo 
                    && this.ke.Results.Cooling.WaterExchanger.OutletTemperature < 4)
                {
                    result.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }

                // DCPXon comes from the last calcWorkingModes run as overridden in GetUnitData.
                if (this.DCPXon)
                {
                    result.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }
            return result;
        }

        #region PRIVATE
        /// <summary>
        /// Database search version read for the current commercial code.
        /// </summary>
        private string unitVersion;
        private int unitVolt;
        private int nominalVolt;
        private Generic.eSelectionType selType;
        private bool isEuroventCertified;
        private Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes standardGasType;
        /// <summary>
        /// Set by loadPlumbingData for plumbing codes with two pumps; it chooses the last curve
        /// index when K coefficients are read.
        /// </summary>
        private bool doublePump;
        /// <summary>
        /// Commercial code of the data held in ke; it is set to empty whenever a load fails so the
        /// next call retries.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Each default value lies inside its own min and max; the Update methods reset
        /// out-of-range inputs to these defaults.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10d; COOLING_AIR_MAX = 48d; COOLING_AIR = 35d;
            COOLING_WATER_OUT_MIN = -6d; COOLING_WATER_OUT_MAX = 15d; COOLING_WATER_OUT = 7d;
            COOLING_WATER_DT_MIN = 3.5d; COOLING_WATER_DT_MAX = 10d; COOLING_WATER_DT = 5d;
            HEATING_AIR_MIN = -7d; HEATING_AIR_MAX = 42d; HEATING_AIR = 7d;
            HEATING_WATER_OUT_MIN = 25d; HEATING_WATER_OUT_MAX = 55d; HEATING_WATER_OUT = 45d;
            HEATING_WATER_DT_MIN = 3d; HEATING_WATER_DT_MAX = 10d; HEATING_WATER_DT = 5d;
            RECOVERY_WATER_OUT_MIN = 40d; RECOVERY_WATER_OUT_MAX = 55d; RECOVERY_WATER_OUT = 50d;
            RECOVERY_WATER_DT_MIN = 3d; RECOVERY_WATER_DT_MAX = 15d; RECOVERY_WATER_DT = 5d;

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Cooling air input is reset to the default 35 when it falls outside the limits, and the
        /// limits are written back to the control.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double min, max, median, value;
            min = COOLING_AIR_MIN;
            max = COOLING_AIR_MAX;
            median = COOLING_AIR;
            // Rounding to five decimals keeps floating noise from pushing a boundary value such as
            // 48.0000001 out of range.
            value = Math.Round(tbox.value, 5);

            // In Checking mode, versions ° and L lower the maximum to 44, matching the cooling
            // envelope for those versions. For example 46 is reset to 35 there but kept during
            // Installation, where the maximum is 48.
            if(selType == Generic.eSelectionType.Checking)
            {
                if (unitConfig.IsValue("version", "°") || unitConfig.IsValue("version", "L"))
                {
                    max = 44d;
                }
            }

            if (value < min || value > max)
            {
                tbox.value = median;
            }
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Heating air follows the same rule; in Checking mode versions ° and L raise the minimum
        /// to −3, so −5 is reset to 7.
        /// </summary>
        private void UpdateHeatTBS(control_item tbox)
        {
            double min, max, median, value;
            min = HEATING_AIR_MIN;
            max = HEATING_AIR_MAX;
            median = HEATING_AIR;
            value = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                if (unitConfig.IsValue("version", "°") || unitConfig.IsValue("version", "L"))
                {
                    min = -3d;
                }
            }

            if (value < min || value > max)
            {
                tbox.value = median;
            }
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Cooling water outlet has no version-dependent limit: any value outside −6 to 15 becomes
        /// 7.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min, max, median, value;
            min = COOLING_WATER_OUT_MIN;
            max = COOLING_WATER_OUT_MAX;
            median = COOLING_WATER_OUT;
            value = Math.Round(tbox.value, 5);
            if(value < min || value > max)
            {
                tbox.value = median;
            }
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Builds the three working-mode inputs, runs AirToWater on ke and then takes back the DCP
        /// state and its messages. It reads ke results set before this call, such as the cooling
        /// outlet temperature, the heating dry air temperature and the pump lists.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater unitManager;
            AirToWater.UnitInfo coolingMode = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heatingMode = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recoveryMode = new AirToWater.UnitInfo();
            Generic.ISDIAGRAMS papd;

            // Curve set "2" for this size and version supplies the pump K coefficients below.
            Generic.wLetturaCurva(this.unitCode, unitConfig.GetKey("size"), this.unitVersion, out papd, "2");

            coolingMode.WaterOut_temperature = COOLING_WATER_OUT;
            coolingMode.DT = COOLING_WATER_DT;
            coolingMode.DT_min = COOLING_WATER_DT_MIN;
            coolingMode.DT_max = COOLING_WATER_DT_MAX;
            // With pumps, K comes from the curve at the last index 2 for double pumps and 1 for
            // single pumps; without pumps the exchanger's own coefficient is used.
            if(this.ke.Results.Cooling.Pumps.Count > 0)
            {
                if (this.doublePump)
                {
                    coolingMode.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)papd.Curv.C[1, 1, 2], papd.Curv.C[1, 2, 2]);
                }
                else
                {
                    coolingMode.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)papd.Curv.C[1, 1, 1], papd.Curv.C[1, 2, 1]);

                }
            }
            else
            {
                coolingMode.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            coolingMode.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingMode.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;
            coolingMode.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolingMode.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            coolingMode.Capacity = this.ke.GeneralData.Cooling.Capacity;
            coolingMode.Power = this.ke.GeneralData.Cooling.Power;
            coolingMode.Current = this.ke.GeneralData.Cooling.Current;
            coolingMode.Air_temperature = COOLING_AIR;
            // Setpoint is interpolated between outlet 4 (30) and 5 (20), so an outlet of 4.5 gives
            // 25.
            coolingMode.DCPsetpoint = Aldenex.ChillerSelector.Calculator.InterpolazioneLineare(new double[] { 4, 5 }, new double[] { 30, 20 }, this.ke.Results.Cooling.WaterExchanger.OutletTemperature);
            // The cooling outlet temperature decides how loadEnvelopes splits the cooling
            // envelopes at 4.
            coolingMode.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, this.ke.Results.Cooling.WaterExchanger.OutletTemperature);

            heatingMode.Capacity = this.ke.GeneralData.Heating.Capacity;
            heatingMode.Power = this.ke.GeneralData.Heating.Power;
            heatingMode.Current = this.ke.GeneralData.Heating.Current;
            heatingMode.Air_temperature = HEATING_AIR;
            heatingMode.DCPsetpoint = 24.5;
            heatingMode.WaterOut_temperature = HEATING_WATER_OUT;
            heatingMode.DT = HEATING_WATER_DT;
            heatingMode.DT_min = HEATING_WATER_DT_MIN;
            heatingMode.DT_max = HEATING_WATER_DT_MAX;
            if (this.ke.Results.Heating.Pumps.Count > 0)
            {
                if (this.doublePump)
                {
                    heatingMode.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)papd.Curv.C[1, 1, 2], papd.Curv.C[1, 2, 2]);
                }
                else
                {
                    heatingMode.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)papd.Curv.C[1, 1, 1], papd.Curv.C[1, 2, 1]);

                }
            }
            else
            {
                // Without pumps, heating uses the exchanger's second K coefficient rather than the
                // one used for cooling.
                heatingMode.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient2;
            }
            heatingMode.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            heatingMode.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;
            heatingMode.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            heatingMode.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            // Heating envelopes do not depend on an outlet temperature, so NaN is passed.
            heatingMode.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating, double.NaN);

            // Recovery inputs are filled only when recovery is requested; otherwise an empty
            // UnitInfo is passed on.
            if (this.ke.Results.Recovery.ToDo)
            {
                recoveryMode.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                recoveryMode.Capacity = this.ke.GeneralData.Recovery.Capacity;
                recoveryMode.Power = this.ke.GeneralData.Recovery.Power;
                recoveryMode.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryMode.DT = RECOVERY_WATER_DT;
                recoveryMode.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryMode.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryMode.Kcoefficient = this.ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryMode.Qmin = this.ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryMode.Qmax = this.ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The second mode slot is passed as null.
            unitManager = new Aldenex.ChillerSelector.AirToWater(coolingMode, null, heatingMode, recoveryMode, this.nominalVolt, unitVolt, this.ke.CalculationRule);
            unitManager.HasOptionalXP10 = this.hasOptionalXP10;
            unitManager.SkipStatusOnErrors = this.SkipStatusOnErrors;
            unitManager.Run(this.ke);

            this.DCPXon = unitManager.IsDCPactive;

            // Calculation messages are appended to those from loading, so load-time pump warnings
            // stay in ke.
            this.ke.Messages.AddRange(unitManager.Messages);
        }

        /// <summary>
        /// Returns ten polynomial coefficients, each divided by 1000 before returning; a type with
        /// no case gives ten zeros.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double[] result = new double[10];

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                    // Cooling sets depend only on the version: ° and A share one set, every other
                    // version uses the second.
                    if (unitConfig.IsValue("version", "°") | unitConfig.IsValue("version", "A"))
                    {
                        result = new double[] { 1086.41622888584, 27.9999959176894, 9.90909703987119, 2.48507665455845e-07, 1.05591285529816e-07, -0.844005749695199, -3.29182670546603e-09, -4.37769810986071e-09, -3.4352446203629e-10, 0.00935177810896642 };
                    }
                    else
                    {
                        result = new double[] { 1107.74794842938, 42.7392846372217, -10.755223756197, -0.296871980674487, -0.204538140309654, -0.0665722576182259, 0.00869868998790106, 0.00163827897993641, -0.00123037898600912, 0.00257633287596412 };
                    }
                    break;
                case Generic.ePolyType.CoolingAbsorbed:
                    if (unitConfig.IsValue("version", "°") | unitConfig.IsValue("version", "A"))
                    {
                        result = new double[] { 633.294436540776, 10.999988787118, -34.6202010713698, 1.35818372530176e-06, -2.83946585009009e-08, 2.01387661234581, -4.92367070169506e-08, 1.60315319290521e-09, -3.58684866170256e-11, -0.0223142166734458 };
                    }
                    else
                    {
                        result = new double[] { 353.169190748241, 9.54379149881006, 6.39133643785865, -0.0425640913780511, -0.265082730765798, 0.724794643575351, 0.0005725656018777, -7.31316037018128e-05, 0.00621234442431352, -0.0119031015258722 };
                    }
                    break;
                case Generic.ePolyType.HeatingCapacity:
                    // Heating sets are chosen by dry air temperature bands: above 10, above 1 up
                    // to 10, and 1 or below. For example 7 and 10 both use the middle set and 1
                    // uses the last.
                    if (this.ke.Results.Heating.AirExchanger.DryTemperature > 10)
                    {
                        result = new double[] { 933.496635669231, 9.76740189142655, -0.928679772146916, -0.26441465719546, 0.00577522760327325, 0.0702472920493831, 0.00234788359788252, -3.31520886298638e-05, -4.59840590126032e-05, -0.00072222222218868 };
                    }
                    else if (this.ke.Results.Heating.AirExchanger.DryTemperature > 1)
                    {
                        result = new double[] { 427.477899983278, 147.191966800964, 0.403646031243426, -13.5935148679888, -0.0561493879943869, 0.0451279591378087, 0.446626983958342, 0.00992219717558762, -0.00209264660890853, -0.000333333358325557 };
                    }
                    else
                    {
                        result = new double[] { 555.362084459214, 37.8144482952782, 2.25059149424787, 3.07482993197495, 0.0860415864335762, -0.0132614555205122, 0.153514739229009, 0.0112244897958616, -0.000161725067234865, 0.000111111111071803 };
                    }
                    break;
                case Generic.ePolyType.HeatingAbsorbed:
                    if (this.ke.Results.Heating.AirExchanger.DryTemperature > 10)
                    {
                        result = new double[] { 27.8742344221463, 0.220379126129498, 36.8872939549024, 0.0545234755202095, 0.0197922383051034, -0.625774939309051, -0.00108713611753302, -0.000177984634743363, -9.36711892698888e-05, 0.00638888906787612 };
                    }
                    else if (this.ke.Results.Heating.AirExchanger.DryTemperature > 1)
                    {
                        result = new double[] { -165.05052901719, 43.3117768962092, 36.5719952477138, -0.225899882972981, -0.761721778399764, -0.53434402040542, -0.170238095384553, 0.043236782857346, 0.00174927111249737, 0.00538888886606716 };
                    }
                    else
                    {
                        result = new double[] { -45.6769910903322, 14.1561845394357, 29.8041398275762, 1.45578230981241, -0.206722503443859, -0.380884979446053, 0.0736961450608935, -0.00561224483602157, 0.00193171612452251, 0.0041111109799812 };
                    }
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    // Partial recovery uses one set for every configuration.
                    result = new double[] { 3736.48538492631, -77.5177989697168, -25.5456216957933, -0.100658997622128, 1.98332653082614, -0.520096371947085, 0.00366512333920468, -0.0110969387786174, -0.0107244897949145, 0.00951851851871983 };
                    break;
            }

            for (int i = 0; i <= 9; i++) result[i] = result[i] / 1000;

            return result;
        }

        /// <summary>
        /// Loads pumps for the plumbing code unless it is "00", in which case pump lists,
        /// electrical data and doublePump are left as they are.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(this.unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating gets a deep copy so changes to heating pump results do not touch the cooling
            // list.
            ke.Results.Heating.Pumps = this.ke.Results.Cooling.Pumps.DeepCopy();

            foreach (pumpData pump in ke.Results.Cooling.Pumps)
            {
                // Pump currents are added only to a nonzero FLA or LRA. For example FLA 50 with
                // two pumps of 3 gives 56, while 0 stays 0; this runs once per load, so cached
                // calls do not add them again.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            switch (unitConfig.GetKey("plumbing"))
            {
                // These plumbing codes are treated as double-pump configurations.
                case "PB":
                case "PD":
                case "PF":
                case "PH":
                case "PK":
                case "PO":
                case "PQ":
                    this.doublePump = true;
                    break;
                default:
                    this.doublePump = false;
                    break;
            }

            // A plumbing code whose pumps could not be matched leaves a message that cannot be
            // cleared.
            if(!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Builds a standard envelope and a DCP envelope for the mode, merging them into one for
        /// fan group J or heat recovery D. Each Add takes an x value first and a y value second.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double outletTemperature)
        {
            List<Envelope> result = new List<Envelope>();
            Envelope temp;
            if (operationMode == Generic.eCalcWhere.Heating)
            {
                temp = new Envelope();
                // For versions ° and L the heating x values start at −3 instead of −7, matching
                // the Checking minimum set in UpdateHeatTBS.
                if (unitConfig.IsValue("version", "°") | unitConfig.IsValue("version", "L"))
                {
                    temp.Add(-3.0f, 25.0f);
                    temp.Add(-3.0f, 55.0f);
                    temp.Add(7.0f, 55.0f);
                    temp.Add(24.5f, 52.0f);
                    temp.Add(24.5f, 27.0f);
                    temp.Add(20.0f, 25.0f);
                }
                else
                {
                    temp.Add(-7.0f, 25.0f);
                    temp.Add(-7.0f, 50.0f);
                    temp.Add(-4.0f, 55.0f);
                    temp.Add(7.0f, 55.0f);
                    temp.Add(24.5f, 52.0f);
                    temp.Add(24.5f, 27.0f);
                    temp.Add(20.0f, 25.0f);
                }
                temp.LocalizationTag = "std";
                temp.Type = Envelope.EnvelopeType.Standard;
                result.Add(temp, operationMode);

                // The high-temperature envelope shares the edge at 24.5 between 27 and 52 with the
                // standard one, extending it up to 42.
                temp = new Envelope();
                temp.Add(24.5f, 27.0f);
                temp.Add(24.5f, 52.0f);
                temp.Add(42.0f, 52.0f);
                temp.Add(42.0f, 27.0f);
                temp.LocalizationTag = "dcp";
                temp.Type = Envelope.EnvelopeType.HighTemperature;
                result.Add(temp, operationMode);

                // After a merge, result holds a single envelope.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    result[0].MergeWith(result[1]);
                    result.RemoveAt(1);
                }
                else if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    result[0].MergeWith(result[1]);
                    result.RemoveAt(1);
                }
            }
            else
            {
                temp = new Envelope();
                // Cooling x values span the cooling water outlet range, −6 to 15; for versions °
                // and L the y maximum is 44 instead of 48, matching UpdateCoolTBS.
                if (unitConfig.IsValue("version", "°") | unitConfig.IsValue("version", "L"))
                {
                    temp.Add(-6.0f, 30.0f);
                    temp.Add(-6.0f, 44.0f);
                    temp.Add(7.0f, 44.0f);
                    temp.Add(15.0f, 42.0f);
                    temp.Add(15.0f, 20.0f);
                    temp.Add(5.0f, 20.0f);
                    temp.Add(4.0f, 30.0f);
                }
                else
                {
                    temp.Add(-6.0f, 30.0f);
                    temp.Add(-6.0f, 48.0f);
                    temp.Add(7.0f, 48.0f);
                    temp.Add(15.0f, 44.0f);
                    temp.Add(15.0f, 20.0f);
                    temp.Add(5.0f, 20.0f);
                    temp.Add(4.0f, 30.0f);
                }
                temp.LocalizationTag = "std";
                temp.Type = Envelope.EnvelopeType.Standard;
                result.Add(temp, operationMode);

                // The low-temperature envelope runs along the standard envelope's lower edge, from
                // (−6, 30) through (4, 30) and (5, 20) to (15, 20), and extends down to −10.
                temp = new Envelope();
                temp.Add(-6.0f, -10.0f);
                temp.Add(-6.0f, 30.0f);
                temp.Add(4.0f, 30.0f);
                temp.Add(5.0f, 20.0f);
                temp.Add(15.0f, 20.0f);
                temp.Add(15.0f, -10.0f);
                temp.LocalizationTag = "dcp";
                temp.Type = Envelope.EnvelopeType.LowTemperature;
                result.Add(temp, operationMode);

                if (unitConfig.IsValue("fan_group", "J"))
                {
                    result[0].MergeWith(result[1]);
                    result.RemoveAt(1);
                }
                else if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    result[0].MergeWith(result[1]);
                    result.RemoveAt(1);
                }

                // Only cooling splits the envelopes at x 4: an outlet under 4, such as 3.5, passes
                // 0, and 4 or more passes 1. Other modes that are not heating get no split.
                if (operationMode == Generic.eCalcWhere.Cooling)
                {
                    foreach (Envelope item in result)
                    {
                        if (outletTemperature < 4)
                        {
                            item.SplitFromXvalue(4, 0);
                        }
                        else
                        {
                            item.SplitFromXvalue(4, 1);
                        }
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
