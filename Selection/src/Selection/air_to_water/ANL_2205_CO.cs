/*
 * Sets up and runs the cooling-only, air-condensed chiller selection for one unit family. Init
 * must run first, since it fixes unitCode, unitConfig, the selection type and, through Setup, the
 * default and limit temperatures that later methods read. GetUnitData parses the commercial code
 * with the configuration engine and loads unit data, pumps and drawing into the shared data set
 * ke. It then runs the air-to-water calculation on ke. oldComCode caches which code ke holds, so a
 * repeat call skips the reload. Envelopes loaded by size and version bound the option boxes,
 * filter the unit search and feed the calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Selection.air_to_water
{
    internal class ANL_2205_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data currently sits in ke. It is set before a reload and reset to
        /// empty when a reload step fails, so the next GetUnitData call loads again.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Set to 400 together with nominalVolt on each reload; passed to the pump list lookup and,
        /// with nominalVolt, to the air-to-water calculation.
        /// </summary>
        private int unitVolt;

        private int nominalVolt;

        /// <summary>
        /// When this is Checking, UpdateCoolTBS and UpdateCoolTWout take their limits from the
        /// loaded envelopes instead of the fixed Setup values.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;

        /// <summary>
        /// The ".UE" suffix is stripped only from unitCode, used for database lookups, while the
        /// engine is built from the full unit_code. isEngineLinked false marks the engine as owned
        /// here, so later methods push each commercial code into it themselves.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Reverse of the other Init: the selection type is read back from the engine's
        /// BindToMatches. isEngineLinked true leaves the engine's commercial code to the caller, so
        /// GetUnitData, UpdateOptions and GetEnvelopes never overwrite it.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Selection);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Each default lies inside its min..max pair. GetUnitData derives the reference water
        /// inlet as COOLING_WATER_OUT + COOLING_WATER_DT, that is 7 + 5 = 12.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 44.0;
            COOLING_AIR = 35.0;
            COOLING_WATER_OUT_MIN = -10.0;
            COOLING_WATER_OUT_MAX = 18.0;
            COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;
            RECOVERY_WATER_OUT_MIN = 35.0;
            RECOVERY_WATER_OUT_MAX = 55.0;
            RECOVERY_WATER_OUT = 50.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Has two paths chosen by oldComCode. For a repeated code the cached ke is reused; for a
        /// new code ke is rebuilt from unitDS and reloaded. When CalculateToo is set, either path
        /// then runs the recovery check and calcWorkingModes. The method finally hands ke back
        /// through unitDS and returns true unless the messages hold errors.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes unitDS from the cached ke. If ke then carries any message, those
                    // messages go to unitDS and the call fails before any calculation.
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
                // A new commercial code rebuilds ke from unitDS. oldComCode is updated before any
                // loading step and cleared again if a later step in this branch fails.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                // The size key is read first, because a parse error on the commercial code shows
                // up in the engine's Message after this call.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                unitVolt = 400;
                nominalVolt = 400;
                // All database variants are built from engine keys. When heat_recovery is "°" the
                // fourth argument is an empty string instead of a built version. A failed load
                // clears oldComCode, so the next call retries the load.
                if (!ke.LoadValues(unitConfig.GetKey("version"), zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), unitConfig.IsValue("heat_recovery", "°") ? "" : zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("version"), unitConfig.GetKey("version"), zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), string.Empty))
                {
                    oldComCode = string.Empty;
                    return false;
                }
                // Reference point for the loaded data: air 35, water in 12 (7 + 5), water out 7.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // Sizes up to "340" use the recessed-fan drawing, larger ones the inline-fan
                // drawing. "_SP" is appended when the technical space is not empty. For example,
                // size 340 with an empty technical space gives "Square_RecessedFans_QEe.jpg".
                if (unitConfig.IsSizeEqualToOrLessThan("340"))
                {
                    ke.GeneralData.Dimensions.DrawingName = $"Square_RecessedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = $"Square_InlineFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                // Must follow LoadValues, because it adds pump currents onto the FLA and LRA
                // values that load filled in.
                loadPlumbingData();
                // Coil R or S, or fan_group J, sets both weights to 0.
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
                // For heat recovery D with application Y or Z, a recovery inlet below 35.0 adds an
                // error to unitDS and returns false before ke is copied back. Otherwise only a
                // note asking to check the inlet temperature is attached to the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D") && (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35.0)
                    {
                        unitDS.Messages.Add(new zentaVio.Generic.CalculationMessage
                        {
                            where = zentaVio.Generic.eCalcWhere.Recovery,
                            message = zentaVio.Generic.eCalcMessages.TooLowInletTemp_Recovery
                        });
                        return false;
                    }
                    ke.Results.Recovery.Messages.Add(new Tuple<zentaVio.Generic.ResourceManagers, string>(zentaVio.Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }
                calcWorkingModes();
            }
            // Only messages counted by HasErrors make this false, so a result that carries
            // warnings or notes still returns true.
            unitDS = ke; return !unitDS.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// ctrls must hold at least two items: index 0 is the cooling air temperature box and index
        /// 1 the cooling water outlet box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// Always returns cooling envelopes whatever mode or parameters are asked. The base method
        /// is used only when the engine's code differs from commercialCode, which can happen when
        /// the engine is linked and holds another code.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns nothing unless "air_chiller" is searched. "version-standard" maps to version "°"
        /// and "version-lownoise-standard" to "L". Matching rows are crossed with every soft_start
        /// and fan_group option. For each such pair, the first application that passes
        /// CheckConfiguration and whose cooling envelope's X range holds the reference outlet
        /// temperature adds one entry.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();
            if (!searchedKeys.Contains("air_chiller"))
            {
                return list;
            }
            List<string> list2 = new List<string>();
            if (searchedKeys.Contains("version-standard"))
            {
                list2.Add("°");
            }
            if (searchedKeys.Contains("version-lownoise-standard"))
            {
                list2.Add("L");
            }
            if (list2.Count == 0)
            {
                return list;
            }
            for (int num = 0; num < list2.Count; num++)
            {
                list2[num] = zentaVio.Generic.BuildDbVersion(list2[num]);
            }
            // The capacity window is (0, 0) when no capacity is asked. For example, 100 asked with
            // 10 % tolerance gives (90, 110); both bounds are cut to int.
            Tuple<int, int> item = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                item = new Tuple<int, int>((int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), (int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            }
            System.Data.DataTable dataTable = zentaVio.Generic.FindUnitRange(unitCode, list2.ToArray(), item);
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return list;
            }
            // chosenOptions is overwritten in place for each combination. Index 0 receives the
            // size, and the other slots are looked up by key name.
            List<string> chosenOptions = unitConfig.GetChosenOptions();
            bool flag = false;
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
                chosenOptions[0] = row["Size"].ToString();
                chosenOptions[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
                foreach (string keyOption in unitConfig.GetKeyOptionList("soft_start"))
                {
                    chosenOptions[unitConfig.GetKeyIndex("soft_start")] = keyOption;
                    foreach (string keyOption2 in unitConfig.GetKeyOptionList("fan_group"))
                    {
                        // Reset for each fan_group, so each soft_start/fan_group pair can add at
                        // most one application.
                        flag = false;
                        chosenOptions[unitConfig.GetKeyIndex("fan_group")] = keyOption2;
                        foreach (string keyOption3 in unitConfig.GetKeyOptionList("application"))
                        {
                            // Once an application matched for this pair, the remaining
                            // applications are skipped.
                            if (flag)
                            {
                                continue;
                            }
                            chosenOptions[unitConfig.GetKeyIndex("application")] = keyOption3;
                            // Envelopes are built from the combination being tried, not from the
                            // engine's current keys. The outlet temperature is cast to float for
                            // the X range test.
                            if (unitConfig.CheckConfiguration(chosenOptions) && loadEnvelopes(chosenOptions[unitConfig.GetKeyIndex("size")], zentaVio.Generic.BuildDbVersion(chosenOptions[unitConfig.GetKeyIndex("application")], chosenOptions[unitConfig.GetKeyIndex("version")], chosenOptions[unitConfig.GetKeyIndex("fan_group")]), zentaVio.Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                // The entry text is the unit name followed by all chosen options
                                // joined with no separator.
                                list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
                                flag = true;
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Only fan_group J counts as having fan speed control.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Returns null until GetUnitData has filled ke. Plumbing "00" passes null instead of
        /// "plumbing", and DCPXon from the last calculation is passed twice.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }
            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", DCPXon, DCPXon, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }

        /// <summary>
        /// Only the warning request produces entries; with warningOnly false, or before any load,
        /// the list is empty. DCPXon reflects the most recent calcWorkingModes run.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> list = new List<PageDocument.Document.baseElement>();
            if (ke == null)
            {
                return list;
            }
            if (warningOnly)
            {
                if (unitConfig.IsValue("fan_group", "M") && unitConfig.IsSizeEqualToOrGreaterThan("580"))
                {
                    list.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));
                }
                if (unitConfig.IsValue("heat_recovery", "D") && (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
                {
                    list.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }
                if (DCPXon)
                {
                    list.Add(new PageDocument.Document.FormattedText(string.Format(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }
            return list;
        }

        /// <summary>
        /// The box value is rounded to 5 decimals before it is compared. In checking mode the
        /// limits are the lowest MinY and highest MaxY over all cooling envelopes, and Min and Max
        /// throw on an empty list. An out-of-range value resets to COOLING_AIR, which here is not
        /// fitted to the envelope. For example, with Y from -5 to 46, an entry of 50 becomes 35.
        /// </summary>
        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double num = COOLING_AIR_MIN;
            double num2 = COOLING_AIR_MAX;
            double cOOLING_AIR = COOLING_AIR;
            double num3 = Math.Round(tbox.value, 5);
            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                List<Aldenex.ChillerSelector.Calculator.Envelope> list = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                num = list.Min((Aldenex.ChillerSelector.Calculator.Envelope envelope) => envelope.MinY());
                num2 = list.Max((Aldenex.ChillerSelector.Calculator.Envelope envelope) => envelope.MaxY());
            }
            if (num3 < num || num3 > num2)
            {
                tbox.value = cOOLING_AIR;
            }
            tbox.minimum_value = num;
            tbox.maximum_value = num2;
        }

        /// <summary>
        /// Same as the air box but with the envelopes' X extents. In checking mode the reset value
        /// is also capped at the highest MaxX: with MaxX 5, an out-of-range entry becomes 5 instead
        /// of 7.
        /// </summary>
        private void UpdateCoolTWout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double num = COOLING_WATER_OUT_MIN;
            double num2 = COOLING_WATER_OUT_MAX;
            double cOOLING_WATER_OUT = COOLING_WATER_OUT;
            double num3 = Math.Round(tbox.value, 5);
            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                List<Aldenex.ChillerSelector.Calculator.Envelope> list = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                num = list.Min((Aldenex.ChillerSelector.Calculator.Envelope envelope) => envelope.MinX());
                num2 = list.Max((Aldenex.ChillerSelector.Calculator.Envelope envelope) => envelope.MaxX());
                if (cOOLING_WATER_OUT > num2)
                {
                    cOOLING_WATER_OUT = num2;
                }
            }
            if (num3 < num || num3 > num2)
            {
                tbox.value = cOOLING_WATER_OUT;
            }
            tbox.minimum_value = num;
            tbox.maximum_value = num2;
        }

        /// <summary>
        /// Builds the cooling input from ke's general data, the Setup defaults and the coefficients
        /// and envelopes below. Recovery data is filled only when the results ask for recovery;
        /// otherwise an empty UnitInfo is passed. After Run has written its results into ke, the
        /// DCP flag and the calculation's messages are copied back.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater.UnitInfo unitInfo = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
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
            // The capacity and absorbed-power coefficients come from loadPolyData, so they follow
            // the engine's current size and version keys.
            unitInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            unitInfo.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            unitInfo.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
            Aldenex.ChillerSelector.AirToWater.UnitInfo recovery_info = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            if (ke.Results.Recovery.ToDo)
            {
                recovery_info.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery_info.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery_info.DT = RECOVERY_WATER_DT;
                recovery_info.DT_min = RECOVERY_WATER_DT_MIN;
                recovery_info.DT_max = RECOVERY_WATER_DT_MAX;
                recovery_info.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery_info.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery_info.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                recovery_info.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
            }
            Aldenex.ChillerSelector.AirToWater aldenex_utility = new Aldenex.ChillerSelector.AirToWater(unitInfo, null, null, recovery_info, nominalVolt, unitVolt, ke.CalculationRule)
            {
                SkipStatusOnErrors = SkipStatusOnErrors
            };
            aldenex_utility.Run(ke);
            DCPXon = aldenex_utility.IsDCPactive;
            ke.Messages.AddRange(aldenex_utility.Messages);
        }

        /// <summary>
        /// Always returns ten coefficients. The two cooling sets are replaced for sizes above "340"
        /// with version "L". All values are divided by 1000 at the end, so 1186.37428918913 is
        /// returned as 1.18637428918913. Any other poly type returns ten zeros.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double[] array = new double[10];
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                    array[0] = 1186.37428918913;
                    array[1] = 27.479968978547;
                    array[2] = -2.83311624826233;
                    array[3] = 0.464104756564994;
                    array[4] = 0.0223873056565454;
                    array[5] = -0.335704606556117;
                    array[6] = -0.0139506635144594;
                    array[7] = -0.000111532311179156;
                    array[8] = -0.0003258992215179;
                    array[9] = 0.00259845148939518;
                    if (unitConfig.IsSizeGreaterThan("340") && unitConfig.IsValue("version", "L"))
                    {
                        array[0] = 1230.53020404231;
                        array[1] = 41.791442303753;
                        array[2] = -25.8655387023733;
                        array[3] = 0.208777493679238;
                        array[4] = -0.201964369485873;
                        array[5] = 0.528765995606891;
                        array[6] = -0.00526245999585591;
                        array[7] = 0.000730973170650038;
                        array[8] = -0.000797817932745706;
                        array[9] = -0.00524444443919264;
                    }
                    break;
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    array[0] = 630.890681895341;
                    array[1] = 9.19166202221348;
                    array[2] = -3.11566584076076;
                    array[3] = 0.0027815336087344;
                    array[4] = -0.00562616020684312;
                    array[5] = 0.416969239279758;
                    array[6] = -0.000158451089804721;
                    array[7] = 3.76671358211005E-05;
                    array[8] = 7.40031211981769E-05;
                    array[9] = -0.002246037751503;
                    if (unitConfig.IsSizeGreaterThan("340") && unitConfig.IsValue("version", "L"))
                    {
                        array[0] = 519.786990273254;
                        array[1] = 1.12417182910501;
                        array[2] = 26.6035893560681;
                        array[3] = 0.0111292961793247;
                        array[4] = 0.0341199942420396;
                        array[5] = -0.622852293505578;
                        array[6] = 0.00033929764892342;
                        array[7] = -0.00116841265355377;
                        array[8] = 0.00286396181335105;
                        array[9] = 0.00634074073759165;
                    }
                    break;
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    array[0] = 31.9333146746026;
                    array[1] = -5.84521514124199;
                    array[2] = 166.69250008687;
                    array[3] = 0.124234727935255;
                    array[4] = -4.29212232676972;
                    array[5] = -0.0668038620857006;
                    array[6] = 0.000268415082494984;
                    array[7] = 0.024185228613872;
                    array[8] = 0.00339422340428412;
                    array[9] = 0.00815599401315713;
                    break;
            }
            // Applied after the switch, so every branch, including the replaced sets, is scaled
            // the same way.
            for (int i = 0; i <= 9; i++)
            {
                array[i] /= 1000.0;
            }
            return array;
        }

        /// <summary>
        /// Uses the engine's current keys. The version is built in the order application, version,
        /// fan_group, the same order GetAvailableUnits uses for its candidates.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }

        /// <summary>
        /// With heat recovery D, the envelope tagged "dcp" is merged into the Standard envelope and
        /// removed, so callers see one envelope fewer. If either envelope is missing, the list is
        /// returned as loaded.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, zentaVio.Generic.eCalcWhere operationMode)
        {
            List<Aldenex.ChillerSelector.Calculator.Envelope> list = zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, zentaVio.Generic.eCalcWhere.None);
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Aldenex.ChillerSelector.Calculator.Envelope envelope = list.Find((Aldenex.ChillerSelector.Calculator.Envelope env) => env.Tag == "dcp");
                Aldenex.ChillerSelector.Calculator.Envelope envelope2 = list.Find((Aldenex.ChillerSelector.Calculator.Envelope env) => env.Type == Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard);
                if (envelope2 != null && envelope != null)
                {
                    envelope2.MergeWith(envelope);
                    list.Remove(envelope);
                }
            }
            return list;
        }

        /// <summary>
        /// Plumbing "00" loads no pumps and leaves ke untouched. Otherwise each pump's
        /// MaximumInputCurrent is added to FLA and LRA, but only when these are already above zero:
        /// an FLA of 80 with two 3.5 A pumps becomes 87.
        /// </summary>
        private void loadPlumbingData()
        {
            if (!unitConfig.IsValue("plumbing", "00"))
            {
                ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
                foreach (Aldenex.ChillerSelector.pumpData pump in ke.Results.Cooling.Pumps)
                {
                    if (ke.GeneralData.Electrics.FLA > 0.0)
                    {
                        ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                    }
                    if (ke.GeneralData.Electrics.LRA > 0.0)
                    {
                        ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                    }
                }
                // An empty pump match adds a PumpMissedMatch message that is marked not clearable.
                if (!ke.Results.hasPumps())
                {
                    ke.Messages.Add(new zentaVio.Generic.CalculationMessage
                    {
                        message = zentaVio.Generic.eCalcMessages.PumpMissedMatch,
                        Clearable = false
                    });
                }
            }
        }
    }
}
