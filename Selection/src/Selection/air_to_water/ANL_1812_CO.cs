/*
 * Configures one cooling-only, air-condensed chiller family from a commercial code, loads its
 * database values, pumps, envelopes and performance polynomials, and runs the air-to-water
 * calculator on the result. One of the two Init overloads must run first: it sets the configurator
 * engine, the selection mode and, through Setup, the reference limits that every later method
 * reads. GetUnitData caches by commercial code in oldComCode. A new code reloads everything into
 * ke, while a repeated code reuses the stored data. With CalculateToo it then calls
 * calcWorkingModes, which sets DCPXon; TechnicalDocument and GetNotes read that flag afterwards.
 * UpdateOptions clamps the input controls, and GetAvailableUnits walks database rows and option
 * combinations to list matching configurations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data; 
using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;
using Show = PageDocument.Document;

namespace Selection.air_to_water
{
    /// <summary>
    /// Holds state between calls (supply voltages, selection mode, last commercial code), so one
    /// instance follows one sequence of Init and GetUnitData calls.
    /// </summary>
    class ANL_1812_CO : _Base
    {
        /// <summary>
        /// Both voltages are set to 400 on each newly loaded code and are passed to the pump lookup
        /// and the calculator; before the first load they are 0.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking mode narrows the limits in UpdateCoolTBS and UpdateCoolTWout to the envelope
        /// bounds instead of the fixed Setup limits.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Starts empty so the first GetUnitData call always takes the full-load branch, and is
        /// reset to empty on every load failure so the same code is parsed again next time.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// The ".UE" suffix is removed only from unitCode, which is used for the database lookups;
        /// the engine still receives the unmodified unit_code, so "X.UE" gives unitCode "X".
        /// BindToMatches is true only for Checking. isEngineLinked false lets later calls push
        /// commercial codes into this engine.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Derives the selection mode from the engine's BindToMatches, the reverse of the mapping
        /// in the other overload. isEngineLinked true means later calls never overwrite the
        /// engine's CommercialCode.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Runs last in both Init overloads. The defaults give a cooling reference inlet of
        /// COOLING_WATER_OUT + COOLING_WATER_DT = 7 + 5 = 12 in GetUnitData, and the min/max pairs
        /// are the fallback limits for the UI controls and the calculator's DT range.
        /// </summary>
        void Setup()
        {
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 44;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 50;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Returns true only when no error messages remain. Whichever branch runs, unitDS is
        /// assigned ke at the end, so the caller gets the loaded and calculated data through the
        /// ref parameter.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // se la chiamata arriva dal foglio web e ha lo stesso codice appena chiamato 
            // allora copio i dati salavati e ricalcolo solo se richiesto in input
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // For a repeated code the stored data is brought back into unitDS; if ke
                    // already carries messages, the call hands them to the caller and returns
                    // false without recalculating.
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
                // The code is remembered before it is parsed, so each failure path below must
                // clear oldComCode again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode; 
                // The size key is read only after CommercialCode is set, so it comes from the new
                // code, and the parse result checked next belongs to that same assignment.
                ke.UnitSize = unitConfig.GetKey("size");
                // A code the configurator cannot parse stops the call here, before ClearData. The
                // previous ke contents are therefore left in place, and oldComCode is cleared so
                // the next call with this code parses it again.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                // Clearing happens only after a successful parse, so a code that does not parse
                // never wipes the data already held.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp; 

                unitVolt = 400;
                nominalVolt = 400;
                // The ten version strings are built from the configured options. When
                // heat_recovery is "°" the fourth is empty, and otherwise it combines
                // heat_recovery with version. A failed load clears oldComCode and returns false.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   unitConfig.IsValue("heat_recovery", "°") ? string.Empty : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                   unitConfig.GetKey("heat_recovery"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   string.Empty))
                { oldComCode = string.Empty; return false; }

                // With the Setup defaults these are 35 air, 12 water in and 7 water out.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                
                // Example: size 340 with an empty technical space gives
                // "Square_RecessedFans_QEe.jpg"; any larger size gives the inline-fan drawing,
                // with "_SP" added when the technical space is not empty.
                if (unitConfig.IsSizeEqualToOrLessThan("340"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? string.Empty : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? string.Empty : "_SP");

                // Must follow LoadValues, because it adds pump currents to the FLA and LRA values
                // that LoadValues filled.
                loadPlumbingData();

                // Coil options R or S, and fan group J below, each set both weights to zero.
                if ((unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S")))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                if (unitConfig.IsValue("fan_group","J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // calcolo dei limiti di ogni modo operativo se richiesto
            if (CalculateToo)
            {
                // Applies only to heat recovery D with application Y or Z. An inlet below 35 adds
                // a TooLowInletTemp_Recovery error and returns before calcWorkingModes. Otherwise
                // a note is attached to the recovery results and the calculation goes on.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery});
                            return false;
                        }
                        else
                        {
                            ke.Results.Recovery.Messages.Add(
                                new System.Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp")
                                );
                        }
                    }
                }
             
                // Runs only when CalculateToo is set; it writes results and messages into ke and
                // updates DCPXon.
                calcWorkingModes();
            }

            unitDS = ke;
            return !unitDS.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the air temperature and index 1 the water
        /// outlet temperature. The code is set first so that Checking-mode envelopes come from it.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// When not linked, the code was just assigned, so the comparison holds and the local
        /// cooling envelopes (with the dcp merge from loadEnvelopes) are returned; a linked engine
        /// holding another code falls back to the base class.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(eCalcWhere.Cooling);
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns an empty list unless "air_chiller" and at least one of the two version keys are
        /// searched. The standard version maps to "°" and the low-noise one to "L".
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var list = new List<Tuple<string, String>>();

            DataTable dataRange;
            List<string> clutchOptions = new();
            Tuple<int, int> capacityRange = new(0, 0);

            if (!searchedKeys.Contains("air_chiller")) return list;

            if (searchedKeys.Contains("version-standard"))
                clutchOptions.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard"))
                clutchOptions.Add("L");
            if (clutchOptions.Count == 0) return list;

            for (int i = 0; i < clutchOptions.Count; i++)
                clutchOptions[i] = BuildDbVersion(clutchOptions[i]);


            // Example: 100 asked with tolerance 10 gives the range (90, 110), truncated to int. A
            // request of 0 or less leaves the range at (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacityRange = new Tuple<int, int>(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)))
                    );
            }


            dataRange = FindUnitRange(unitCode, clutchOptions.ToArray(), capacityRange, null, null);


            if (dataRange == null || dataRange.Rows.Count == 0) return list;

            // technicalCode starts from the current chosen options and is overwritten in place for
            // each combination; index 0 is taken as the size.
            List<string> technicalCode = unitConfig.GetChosenOptions();
            bool foundANewRatedAdjustements = false;
            foreach (DataRow row in dataRange.Rows)
            {

                technicalCode[0] = row["Size"].ToString();
                technicalCode[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (var softOption in unitConfig.GetKeyOptionList("soft_start"))
                {
                    technicalCode[unitConfig.GetKeyIndex("soft_start")] = softOption;

                    foreach (var fanOption in unitConfig.GetKeyOptionList("fan_group"))
                    {
                        // Fan option "M" is never listed. The flag is reset for each fan option,
                        // so at most one application per size, version, soft-start and fan
                        // combination is added: the first one that passes CheckConfiguration and
                        // whose cooling envelope covers the requested outlet temperature on its X
                        // axis.
                        if (fanOption == "M") continue;
                        foundANewRatedAdjustements = false;

                        technicalCode[unitConfig.GetKeyIndex("fan_group")] = fanOption;
                        foreach (var applicationOption in unitConfig.GetKeyOptionList("application"))
                        {

                            if (!foundANewRatedAdjustements)
                            {
                                technicalCode[unitConfig.GetKeyIndex("application")] = applicationOption;

                                if (unitConfig.CheckConfiguration(technicalCode) &&
                                    loadEnvelopes(technicalCode[unitConfig.GetKeyIndex("size")],
                                                  BuildDbVersion(technicalCode[unitConfig.GetKeyIndex("application")],
                                                                 technicalCode[unitConfig.GetKeyIndex("version")],
                                                                 technicalCode[unitConfig.GetKeyIndex("fan_group")]), 
                                                                 eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature)) {
                                    // Each entry pairs the engine's UnitCode with UnitName
                                    // followed by all option values joined without separators.
                                    list.Add(new Tuple<string, string>(unitConfig.UnitCode,
                                                                       unitConfig.UnitName + String.Join("", technicalCode.ToArray())
                                                                       ));
                                    foundANewRatedAdjustements = true;
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        public override bool hasFanSpeedControl()
        {
            // Fan speed control is reported exactly when fan group J is chosen; the same option
            // zeroes the weights in GetUnitData.
            return unitConfig.IsValue("fan_group", "J");
        }

        public override Show.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until an engine exists and ke has been set. DCPXon is passed twice and
            // reflects the last calcWorkingModes run, and the plumbing label is null when the
            // plumbing option is "00".
            if (ke == null || unitConfig == null) return null;

            return GetTechnicalDocument(language, unitConfig, "model", DCPXon, DCPXon, false,
                                        ke.Results.Cooling.Capacity,
                                        ke.Results.Cooling.AirExchanger.DryTemperature,
                                        ke.Results.Cooling.WaterExchanger.InletTemperature,
                                        ke.Results.Cooling.WaterExchanger.OutletTemperature,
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
                                        mSystem_converter
                                        );
        }

        /// <summary>
        /// Notes are produced only for warningOnly; otherwise the list stays empty. The first note
        /// needs heat recovery D with application Y or Z, the second needs the DCPX flag from the
        /// last calculation.
        /// </summary>
        public override List<Show.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Show.baseElement> result = new List<Show.baseElement>();
            if (ke == null) return result;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        result.Add(new Show.FormattedText(
                            GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)
                            ));
                    }
                }
                if (DCPXon)
                {
                    result.Add(new Show.FormattedText(
                        string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")
                        ));
                }
            }
            return result;
        }

        /// <summary>
        /// Air temperature is the envelope Y axis. In Checking mode the limits become the lowest
        /// MinY and highest MaxY over all cooling envelopes. The value is rounded to 5 decimals
        /// before the test, so with the fixed limits -10..44 a value of 50 becomes the default 35.
        /// Minimum and maximum are written in every case.
        /// </summary>
        void UpdateCoolTBS(control_item tbox)
        {
            var amin = COOLING_AIR_MIN;
            var amax = COOLING_AIR_MAX;
            var adef = COOLING_AIR; 

            var val = Math.Round(tbox.value, 5);
            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envs = loadEnvelopes(eCalcWhere.Cooling);
                amin = envs.Min(envelope => envelope.MinY()); 
                amax = envs.Max(envelope => envelope.MaxY());
            }

            if (val < amin || val > amax)
            {
                tbox.value = adef;
            }
            tbox.minimum_value = amin;
            tbox.maximum_value = amax;
        }

        /// <summary>
        /// Water outlet temperature is the envelope X axis. In Checking mode the default is capped
        /// at the envelope maximum, so an envelope topping out at 5 resets an out-of-range value to
        /// 5 instead of 7.
        /// </summary>
        void UpdateCoolTWout(control_item tbox)
        {
            var amin = COOLING_WATER_OUT_MIN;
            var amax = COOLING_WATER_OUT_MAX;
            var adef = COOLING_WATER_OUT;

            var val = Math.Round(tbox.value, 5);
            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envs = loadEnvelopes(eCalcWhere.Cooling);
                amin = envs.Min(envelope => envelope.MinX());
                amax = envs.Max(envelope => envelope.MaxX());
                if (adef > amax)
                {
                    adef = amax;
                }
            }

            if (val < amin || val > amax)
            {
                tbox.value = adef;
            }
            tbox.minimum_value = amin;
            tbox.maximum_value = amax;
        }

        void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater.UnitInfo coolingInfo = new();
            Aldenex.ChillerSelector.AirToWater.UnitInfo recoveryInfo = new();

            //inizializzo le informazioni
            coolingInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingInfo.Power = ke.GeneralData.Cooling.Power;
            coolingInfo.Current = ke.GeneralData.Cooling.Current;
            coolingInfo.Air_temperature = COOLING_AIR;
            coolingInfo.WaterOut_temperature = COOLING_WATER_OUT;
            coolingInfo.DT = COOLING_WATER_DT;
            coolingInfo.DT_min = COOLING_WATER_DT_MIN;
            coolingInfo.DT_max = COOLING_WATER_DT_MAX;

            coolingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            coolingInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            coolingInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            //calcolo dati recupero (se il modello è progettato per fornirlo) 
            if (ke.Results.Recovery.ToDo)
            {
                recoveryInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                recoveryInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfo.DT = RECOVERY_WATER_DT;
                recoveryInfo.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfo.DT_max = RECOVERY_WATER_DT_MAX;

                recoveryInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                recoveryInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
            }

            var calc = new Aldenex.ChillerSelector.AirToWater(coolingInfo, null, null, recoveryInfo, nominalVolt, unitVolt, ke.CalculationRule);
            calc.SkipStatusOnErrors = SkipStatusOnErrors;

            // Run writes into ke directly. IsDCPactive is read afterwards, and the calculator's
            // messages are appended to those already in ke, such as a pump mismatch from
            // loadPlumbingData.
            calc.Run(ke);
            DCPXon = calc.IsDCPactive;

            ke.Messages.AddRange(calc.Messages);
        }

        /// <summary>
        /// Returns ten coefficients per curve type. The cooling capacity and absorbed types switch
        /// to a second set when the size is above 340 and the version is L. Every coefficient is
        /// divided by 1000, so 1186.37428918913 is returned as about 1.18637. A type with no case
        /// returns ten zeros.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            double[] poly = new double[10];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    poly[0] = 1186.37428918913;
                    poly[1] = 27.479968978547;
                    poly[2] = -2.83311624826233;
                    poly[3] = 0.464104756564994;
                    poly[4] = 0.0223873056565454;
                    poly[5] = -0.335704606556117;
                    poly[6] = -0.0139506635144594;
                    poly[7] = -0.000111532311179156;
                    poly[8] = -0.0003258992215179;
                    poly[9] = 0.00259845148939518;

                    if (unitConfig.IsSizeGreaterThan("340") && unitConfig.IsValue("version", "L"))
                    {
                        poly[0] = 1230.53020404231;
                        poly[1] = 41.791442303753;
                        poly[2] = -25.8655387023733;
                        poly[3] = 0.208777493679238;
                        poly[4] = -0.201964369485873;
                        poly[5] = 0.528765995606891;
                        poly[6] = -0.00526245999585591;
                        poly[7] = 0.000730973170650038;
                        poly[8] = -0.000797817932745706;
                        poly[9] = -0.00524444443919264;
                    }
                    break;

                case ePolyType.CoolingAbsorbed:
                    poly[0] = 630.890681895341;
                    poly[1] = 9.19166202221348;
                    poly[2] = -3.11566584076076;
                    poly[3] = 0.0027815336087344;
                    poly[4] = -0.00562616020684312;
                    poly[5] = 0.416969239279758;
                    poly[6] = -0.000158451089804721;
                    poly[7] = 0.0000376671358211005;
                    poly[8] = 0.0000740031211981769;
                    poly[9] = -0.002246037751503;

                    if (unitConfig.IsSizeGreaterThan("340") && unitConfig.IsValue("version", "L"))
                    {
                        poly[0] = 519.786990273254;
                        poly[1] = 1.12417182910501;
                        poly[2] = 26.6035893560681;
                        poly[3] = 0.0111292961793247;
                        poly[4] = 0.0341199942420396;
                        poly[5] = -0.622852293505578;
                        poly[6] = 0.00033929764892342;
                        poly[7] = -0.00116841265355377;
                        poly[8] = 0.00286396181335105;
                        poly[9] = 0.00634074073759165;
                    }
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    poly[0] = 31.9333146746026;
                    poly[1] = -5.84521514124199;
                    poly[2] = 166.69250008687;
                    poly[3] = 0.124234727935255;
                    poly[4] = -4.29212232676972;
                    poly[5] = -0.0668038620857006;
                    poly[6] = 0.000268415082494984;
                    poly[7] = 0.024185228613872;
                    poly[8] = 0.00339422340428412;
                    poly[9] = 0.00815599401315713;
                    break;
            }

            for (int i = 0; i <= 9; i++)
                poly[i] /= 1000.0;

            return poly;
        }

        /// <summary>
        /// The version key combines application, version and fan_group in the same order
        /// GetAvailableUnits uses, so both look up the same envelope rows.
        /// </summary>
        List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"),
                                 BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                 operationMode);
        }

        /// <summary>
        /// With heat recovery D, the envelope tagged "dcp" is merged into the Standard envelope and
        /// removed, so callers see one combined envelope. If either one is missing, the list is
        /// returned unchanged. The heat_recovery check reads the engine's current option, not the
        /// arguments.
        /// </summary>
        List<Envelope> loadEnvelopes(String unitSize, string unitVersion, eCalcWhere operationMode)
        {
            var envelopes = LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, eCalcWhere.None);

            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                var envelope_to_remove = envelopes.Find(env => env.Tag == "dcp");

                var envelope_to_overload = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if (envelope_to_overload != null && envelope_to_remove != null)
                {
                    envelope_to_overload.MergeWith(envelope_to_remove);

                    envelopes.Remove(envelope_to_remove);
                }
            }

            return envelopes;
        }

        /// <summary>
        /// Plumbing option "00" skips the pump lookup entirely. Each pump's maximum input current
        /// is added to FLA and LRA only when those are already positive, so a zero value stays
        /// zero. If no pumps result, a non-clearable PumpMissedMatch message is added.
        /// </summary>
        void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00")) return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage() {  message = eCalcMessages.PumpMissedMatch, Clearable=false });
            }
        }
    }
}
