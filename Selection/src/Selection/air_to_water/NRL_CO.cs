/*
 * Supplies the model of one air-cooled, cooling-only unit to the selection framework: it sets the
 * temperature limits, loads unit data from configuration keys, builds operating envelopes and runs
 * the air-to-water calculation. One of the Init overloads must run first, because every other
 * member reads unitConfig. GetUnitData reloads ke whenever the commercial code changes and caches
 * that code in oldComCode; on a repeated code it reuses ke. When asked to calculate, it calls
 * CalcWorkingModes, which combines polynomial coefficients, pump curves and envelopes and runs the
 * calculator. The DCPXon and showValveChange state left by those calls then drives GetNotes,
 * hasFanSpeedControl and TechnicalDocument.
 */
using Aldenex.Configurator;
using System;
using System.Collections.Generic;
using System.Linq;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.Calculator;
using ChillerSelector = Aldenex.ChillerSelector;

namespace Selection.air_to_water
{
    /// <summary>
    /// The fields below keep per-code state between GetUnitData calls. Init must run before any
    /// public member, since each one dereferences unitConfig.
    /// </summary>
    class NRL_CO : _Base
    {
        /// <summary>
        /// Filled from ReadDbSearchVersion only when the commercial code changes. It is passed with
        /// unitCode and the size key to the data loading and curve lookups.
        /// </summary>
        string unitVersion;
        /// <summary>
        /// Set to 230 when the power_supply key is "1" and to 400 for any other value, including an
        /// empty key. It is used for the pump lookup and is passed to the calculator.
        /// </summary>
        int unitVolt;
        /// <summary>
        /// Every branch of GetUnitData sets this to the same value as unitVolt.
        /// </summary>
        int nominalVolt;
        /// <summary>
        /// Only in Checking mode do UpdateCoolTBS and UpdateCoolTwout narrow their default limits.
        /// </summary>
        eSelectionType selType;
        /// <summary>
        /// When pumps are present, this flag makes the ESEER lookup use third index 3 instead of 2.
        /// </summary>
        bool highPressurePump;
        /// <summary>
        /// Written only by loadEnvelopes and read by GetNotes, so the valve alert reflects the most
        /// recent envelope build.
        /// </summary>
        bool showValveChange;

        /// <summary>
        /// Holds the last commercial code that loaded successfully. An empty value forces a full
        /// reload on the next GetUnitData call.
        /// </summary>
        string oldComCode = string.Empty;

        /// <summary>
        /// Looked up by the value of the application key, both in loadEnvelopes and, for
        /// application Y, in UpdateCoolTwout.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        /// <summary>
        /// Builds a private ConfigEngine. Checking mode makes that engine bind to matches. Because
        /// isEngineLinked is false, later members push each incoming commercial code into this
        /// engine themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NRL";
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Uses a shared engine and derives selType from its BindToMatches flag, the reverse of the
        /// mapping in the other overload. Because isEngineLinked is true, this class never writes
        /// the engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NRL";
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Matching;

            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Each temperature group has a minimum, a maximum and a default. The Update methods clamp
        /// their controls to these values, and GetUnitData derives the reference inlet water from
        /// them as 7 + 5 = 12.
        /// </summary>
        void Setup()
        {
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 46.0;
            COOLING_AIR = 35.0;

            COOLING_WATER_OUT_MIN = -10.0;
            COOLING_WATER_OUT_MAX = 18.0;
            COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;

            RECOVERY_WATER_OUT_MIN = 35.0;
            RECOVERY_WATER_OUT_MAX = 65.0;
            RECOVERY_WATER_OUT = 50.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            UnitInfo.Family = ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;

            showValveChange = false;

            // The three entries are named after the application key values that loadEnvelopes and
            // UpdateCoolTwout look them up with.
            tValves.Add(new ThermostaticValve("°", 4.0, 1));
            tValves.Add(new ThermostaticValve("X", 4.0, 1));
            tValves.Add(new ThermostaticValve("Y", 4.0, 0));
        }

        /// <summary>
        /// Returns false on a parse error, a data-loading failure, messages left from the first
        /// load, or a recovery inlet that is too low. Otherwise it returns true only if ke ends
        /// without error messages. A new commercial code triggers a full reload into ke. With a
        /// repeated code and CalculateToo set, it hands ke to
        /// unitDS.ClearAndCopyDataButKeepingPumps instead. The pump list is loaded only on a full
        /// reload.
        /// </summary>
        public override bool GetUnitData(ref ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            ISDIAGRAMS Curve;

            // With a repeated code and CalculateToo false, neither branch runs. The cached ke then
            // goes through only the ESEER and DCPX steps before being returned.
            if (oldComCode != unitDS.CommercialCode)
            {
                // From here on, every step fills ke, and unitDS is set to ke at the end.
                ke = unitDS;

                oldComCode = unitDS.CommercialCode;
                // A linked engine already carries the code, so the code is written only into the
                // private engine.
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                // The parse result is checked after this GetKey call, through the third item of
                // unitConfig.Message.
                ke.UnitSize = unitConfig.GetKey("size");
                // If the code cannot be parsed, oldComCode is cleared, so a later call with the
                // same code runs this block again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // The version is read once per code and reused by the curve lookups in later calls
                // with the same code.
                unitVersion = unitConfig.ReadDbSearchVersion();

                // Cleared before loading, so no value from the previous code survives into the new
                // one.
                ke.ClearData();

                string pipeType = unitConfig.GetKey("plumbing");
                // Six plumbing codes count as high-pressure pumps. Any other value clears the
                // flag, so a value left from the previous code cannot carry over.
                if ((pipeType == "03") || (pipeType == "04") || (pipeType == "07") || (pipeType == "08") || (pipeType == "P3") || (pipeType == "P4"))
                {
                    highPressurePump = true;
                }
                else
                {
                    highPressurePump = false;
                }

                if (unitConfig.GetKey("power_supply") == "1")
                {
                    unitVolt = 230;
                    nominalVolt = 230;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }

                // Loading also depends on the heat_recovery key. On failure, a non-clearable
                // DataLoading message goes into ke and oldComCode is cleared, so the next call
                // with this code retries.
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
                {
                    ke.Messages.Add(new CalculationMessage { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                // FLA and LRA are zeroed after the stored values load. loadPlumbingData adds pump
                // current only to values above zero, so for power_supply "1" both stay 0 even with
                // pumps.
                if (unitConfig.IsValue("power_supply", "1"))
                {
                    ke.GeneralData.Electrics.FLA = 0.0;
                    ke.GeneralData.Electrics.LRA = 0.0;
                }

                // Reference conditions: air 35, water inlet 7 + 5 = 12, water outlet 7.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Size limits are tested in rising order and the first match wins. For example,
                // size 0500 fails the 0350 test and passes the 0650 test, so it gets the
                // inline-fans drawing. Every name gets "_SP" when the technical space is not
                // empty.
                if (unitConfig.IsSizeEqualToOrLessThan("0350"))
                {
                    ke.GeneralData.Dimensions.DrawingName = "Square_RecessedFans_QEe" + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("0650"))
                {
                    ke.GeneralData.Dimensions.DrawingName = "Square_InlineFans_QEe" + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("1250"))
                {
                    // For sizes above 0650 up to 1250, versions A and E use the exposed-fans
                    // drawing and other versions use the inline-fans drawing.
                    if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
                    {
                        ke.GeneralData.Dimensions.DrawingName = "Square_ExposedFans_QEe" + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                    }
                    else
                    {
                        ke.GeneralData.Dimensions.DrawingName = "Square_InlineFans_QEe" + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                    }
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = "Square_ExposedFans_QEe" + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                }

                // Must run after the FLA/LRA adjustment above, because it adds pump current to
                // those two values.
                loadPlumbingData();

                // The coil check and the fan group check are independent, so either one alone
                // zeroes both weights.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // pack vuoto
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    // BL inverter
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }
            else if (CalculateToo)
            {
                // UpdateOptions and GetEnvelopes may have moved the private engine to another
                // code, so the code is set back before reuse.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                // Messages kept in ke from the first load, such as PumpMissedMatch, stop every
                // later calculation with this code. They are handed to unitDS and the method
                // returns false.
                if (ke.Messages.Count > 0)
                {
                    unitDS.Messages = ke.Messages;
                    return false;
                }
            }

            if (CalculateToo)
            {
                // For recovery D with application Y or Z, a recovery inlet below 35 puts a message
                // on unitDS and returns before calculating, so unitDS is not replaced by ke. At 35
                // or above, only a note is added.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35.0)
                        {
                            unitDS.Messages.Add(new CalculationMessage { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });

                            return false;
                        }
                        ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                CalcWorkingModes();
            }

            // ESEER is read from curve set "1" only under the EN14511_2013 rule. The third index
            // depends on the pumps: 1 with no pumps, 2 with standard pumps and 3 with
            // high-pressure pumps.
            if (ke.CalculationRule == Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2013)
            {
                wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out Curve, "1");
                if (ke.Results.Cooling.Pumps.Count > 0)
                {
                    if (highPressurePump)
                    {
                        ke.GeneralData.Cooling.ESEER = Curve.Curv.C[1, 2, 3];
                    }
                    else
                    {
                        ke.GeneralData.Cooling.ESEER = Curve.Curv.C[1, 2, 2];
                    }
                }
                else
                {
                    ke.GeneralData.Cooling.ESEER = Curve.Curv.C[1, 2, 1];
                }
            }

            // This runs after CalcWorkingModes may have set DCPXon, so these four conditions
            // always end with it off. The same conditions make hasFanSpeedControl return true.
            if (unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E") | unitConfig.IsValue("heat_recovery", "D"))
            {
                DCPXon = false;
            }

            // Only a call that reaches this line updates unitDS; the early returns leave it as it
            // was passed in.
            unitDS = ke;

            // May return false even though unitDS has already been updated with ke.
            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// ctrls needs at least three items, in this fixed order: air temperature, cooling water
        /// outlet, recovery water outlet. With fewer items, the list indexer throws.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTwout(ctrls[1]);
            UpdateRecTwRange(ctrls[2]);
        }

        /// <summary>
        /// Envelopes are built here only when the engine holds the requested code; otherwise the
        /// base implementation answers. Because loadEnvelopes runs, this call also resets
        /// showValveChange.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes();
            else return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Uses the same four conditions that clear DCPXon in GetUnitData.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E");
        }

        /// <summary>
        /// Returns null until Init and GetUnitData have set unitConfig and ke.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;

            // With fan group J, both are false. DCPX on a unit without D, L or E sets both.
            bool hasHMIPLUS = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E"));
            bool hasHMIPXON = DCPXon && !unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E");

            // Every figure comes from the results and general data in ke from the latest
            // GetUnitData. Plumbing "00" passes null in place of the "plumbing" key name.
            return GetTechnicalDocument(language, unitConfig, "model", hasHMIPLUS, hasHMIPXON, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }

        /// <summary>
        /// Only a warningOnly call produces notes; any other call returns an empty list. The valve
        /// and DCPX alerts depend on flags set by loadEnvelopes and by GetUnitData, so call this
        /// after them.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> returnValue = new List<PageDocument.Document.baseElement>();

            if (ke == null) return returnValue;

            if (warningOnly)
            {
                // This alert applies to fan group M in sizes 0500 to 0700.
                if (unitConfig.IsValue("fan_group", "M") && unitConfig.IsSizeInRange("0500", "0700"))
                {
                    returnValue.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));
                }

                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        returnValue.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                if (showValveChange)
                {
                    returnValue.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
                }

                if (DCPXon)
                {
                    // The localized text is a format string, with "DCPX" filled in as its first
                    // argument.
                    returnValue.Add(new PageDocument.Document.FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Clamps the air control to -10..46, or to -10..42 in Checking mode for versions ° and L.
        /// A value out of range is reset to the default 35, not to the nearest limit. For example,
        /// 44 with version L in Checking mode becomes 35. Rounding to five decimals first keeps a
        /// value such as 46.000000001 inside the range.
        /// </summary>
        void UpdateCoolTBS(control_item tbox)
        {
            double aa = COOLING_AIR_MIN;
            double bb = COOLING_AIR_MAX;
            double cc = COOLING_AIR;
            double dd = Math.Round(tbox.value, 5);

            if (selType==eSelectionType.Checking)
            {
                if (unitConfig.IsValue("version", "°") || unitConfig.IsValue("version", "L"))
                {
                    bb = 42.0;
                }
            }

            if (dd < aa | dd > bb) tbox.value = cc;
            tbox.minimum_value = aa;
            tbox.maximum_value = bb;
        }

        /// <summary>
        /// Starts from the range -10..18 with default 7, and adjusts it only in Checking mode. For
        /// application X without recovery D, or for application Y, sizes above 0750 raise the
        /// minimum to -6, or to -8 for versions A and E. Application Y also replaces the maximum
        /// and the default with valve Y's first slicer. For example, application Y at size 0800
        /// version A gives a minimum of -8, and an out-of-range value is reset to that slicer.
        /// </summary>
        void UpdateCoolTwout(control_item tbox)
        {
            double aa = COOLING_WATER_OUT_MIN;
            double bb = COOLING_WATER_OUT_MAX;
            double cc = COOLING_WATER_OUT;
            double dd = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                if (unitConfig.IsValue("application", "X") & (!unitConfig.IsValue("heat_recovery", "D")))
                {
                    if (unitConfig.IsValue("heat_recovery", "D")) aa = 4.0;
                    else if (unitConfig.IsSizeGreaterThan("0750"))
                    {
                        aa = -6.0;
                        if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
                        {
                            aa = -8.0;
                        }
                    }
                }

                if (unitConfig.IsValue("application", "Y"))
                {
                    if (unitConfig.IsSizeGreaterThan("0750"))
                    {
                        aa = -6.0;
                        if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
                        {
                            aa = -8.0;
                        }
                    }

                    // Setup registers a "Y" entry, so this lookup finds it. Its first slicer
                    // becomes both the maximum and the reset value.
                    bb = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    cc = bb;
                }
            }

            if (dd < aa | dd > bb) tbox.value = cc;
            tbox.minimum_value = aa;
            tbox.maximum_value = bb;
        }

        /// <summary>
        /// Clamps the recovery outlet to 35..65 with default 50. Heat recovery T lowers the maximum
        /// to 55, in both selection types. For example, 60 with recovery T is reset to 50.
        /// </summary>
        void UpdateRecTwRange(control_item tbox)
        {
            double aa = RECOVERY_WATER_OUT_MIN;
            double bb = RECOVERY_WATER_OUT_MAX;
            double cc = RECOVERY_WATER_OUT;
            double dd = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "T"))
            {
                bb = 55.0;
            }

            if (dd < aa | dd > bb) tbox.value = cc;
            tbox.minimum_value = aa;
            tbox.maximum_value = bb;
        }

        /// <summary>
        /// Requires GetUnitData to have loaded ke and unitVersion. It builds the cooling inputs,
        /// and the recovery inputs only when recovery is requested, then runs the calculator on ke.
        /// Afterwards it copies the calculator's DCP state into DCPXon and appends its messages to
        /// ke. When recovery is off, hinfo is passed with its default values.
        /// </summary>
        void CalcWorkingModes()
        {
            ISDIAGRAMS Curves;
            ChillerSelector.AirToWater calc;

            ChillerSelector.AirToWater.UnitInfo cinfo = new ChillerSelector.AirToWater.UnitInfo(); // cooling
            ChillerSelector.AirToWater.UnitInfo hinfo = new ChillerSelector.AirToWater.UnitInfo(); // heating

            // This uses curve set "2"; the ESEER lookup in GetUnitData uses set "1".
            wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out Curves, "2");

            cinfo.WaterOut_temperature = COOLING_WATER_OUT;
            cinfo.DT = COOLING_WATER_DT;
            cinfo.DT_min = COOLING_WATER_DT_MIN;
            cinfo.DT_max = COOLING_WATER_DT_MAX;
            // With pumps, the coefficient comes from CalcKcoeff applied to two curve values.
            // Without pumps, the water exchanger's stored coefficient is used.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                cinfo.Kcoefficient = ChillerSelector.Calculator.CalcKcoeff((int)Curves.Curv.C[1, 1, 1], Curves.Curv.C[1, 2, 1]);
            }
            else
            {
                cinfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            cinfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cinfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // loadPolyData returns each coefficient already divided by 1000.
            cinfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cinfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            cinfo.Capacity = ke.GeneralData.Cooling.Capacity;
            cinfo.Power = ke.GeneralData.Cooling.Power;
            cinfo.Current = ke.GeneralData.Cooling.Current;
            cinfo.Air_temperature = COOLING_AIR;
            cinfo.DCPsetpoint = 10;

            // The envelopes are built before calc.Run, so the valve check inside them uses the
            // cooling outlet temperature already in ke. This call also recomputes showValveChange.
            cinfo.envelopes = loadEnvelopes();

            if (ke.Results.Recovery.ToDo)
            {
                // Recovery D gets only a capacity polynomial, so coeff_power is left at its
                // default. Other recovery types get both a capacity and an absorbed polynomial.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    hinfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                }
                else
                {
                    hinfo.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    hinfo.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }

                hinfo.Capacity = ke.GeneralData.Recovery.Capacity;
                hinfo.Power = ke.GeneralData.Recovery.Power;
                hinfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                hinfo.DT = RECOVERY_WATER_DT;
                hinfo.DT_min = RECOVERY_WATER_DT_MIN;
                hinfo.DT_max = RECOVERY_WATER_DT_MAX;
                hinfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                hinfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                hinfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            calc = new ChillerSelector.AirToWater(cinfo, null, null, hinfo, nominalVolt, unitVolt, ke.CalculationRule);

            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(ke);
            // DCPXon keeps this value unless GetUnitData then clears it for fan group J, versions
            // L or E, or recovery D.
            DCPXon = calc.IsDCPactive;
            ke.Messages.AddRange(calc.Messages);
        }

        /// <summary>
        /// Returns ten coefficients divided by 1000; for example, cooling capacity c[0] of
        /// 1186.374... becomes 1.186374.... For cooling capacity and cooling absorbed, sizes above
        /// 0350 with version L or E replace the whole set. A type with no case returns ten zeros.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            double[] c = new double[10];

            switch(unitType)
            {
                case ePolyType.CoolingCapacity:
                    c[0] = 1186.37428918913; c[1] = 27.479968978547; c[2] = -2.83311624826233; c[3] = 0.464104756564994; c[4] = 0.0223873056565454;
                    c[5] = -0.335704606556117; c[6] = -0.0139506635144594; c[7] = -0.000111532311179156; c[8] = -0.0003258992215179; c[9] = 0.00259845148939518;

                    if (unitConfig.IsSizeGreaterThan("0350") & (unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E")))
                    {
                        c[0] = 1230.53020404231; c[1] = 41.791442303753; c[2] = -25.8655387023733; c[3] = 0.208777493679238; c[4] = -0.201964369485873;
                        c[5] = 0.528765995606891; c[6] = -0.00526245999585591; c[7] = 0.000730973170650038; c[8] = -0.000797817932745706; c[9] = -0.00524444443919264;
                    }
                    break;
                case ePolyType.CoolingAbsorbed:
                    c[0] = 630.890681895341; c[1] = 9.19166202221348; c[2] = -3.11566584076076; c[3] = 0.0027815336087344; c[4] = -0.00562616020684312;
                    c[5] = 0.416969239279758; c[6] = -0.000158451089804721; c[7] = 3.76671358211005E-05; c[8] = 7.40031211981769E-05; c[9] = -0.002246037751503;

                    if (unitConfig.IsSizeGreaterThan("0350") & (unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E")))
                    {
                        c[0] = 519.786990273254; c[1] = 1.12417182910501; c[2] = 26.6035893560681; c[3] = 0.0111292961793247; c[4] = 0.0341199942420396;
                        c[5] = -0.622852293505578; c[6] = 0.00033929764892342; c[7] = -0.00116841265355377; c[8] = 0.00286396181335105; c[9] = 0.00634074073759165;
                    }
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    c[0] = 31.9333146746026; c[1] = -5.84521514124199; c[2] = 166.69250008687; c[3] = 0.124234727935255; c[4] = -4.29212232676972;
                    c[5] = -0.0668038620857006; c[6] = 0.000268415082494984; c[7] = 0.024185228613872; c[8] = 0.00339422340428412; c[9] = 0.00815599401315713;
                    break;
                case ePolyType.TotalRecoveryCapacity:
                    c[0] = 1386.20872582574; c[1] = 23.3001436294446; c[2] = -21.4566239155702; c[3] = 0.348771622433566; c[4] = -0.0156081100464357;
                    c[5] = 0.345647458789333; c[6] = -0.0106717601265157; c[7] = -8.51307035466567E-05; c[8] = 0.000173883394604055; c[9] = -0.00279999999144343;
                    break;
                case ePolyType.TotalRecoveryAbsorbed:
                    c[0] = 692.160108533713; c[1] = 9.04025432876405; c[2] = -9.90110463199716; c[3] = 0.00349690449810757; c[4] = -0.0109747960906903;
                    c[5] = 0.343127515015211; c[6] = 0.00012105882795635; c[7] = -0.000119809201424835; c[8] = 0.000134674394817687; c[9] = -0.000933333337204823;
                    break;
            }

            // Scaling applies to whichever set was chosen, including the replacement sets.
            for(int i=0; i<=9; i++)
            {
                c[i] /= 1000.0;
            }

            return c;
        }

        /// <summary>
        /// Plumbing 00, 09 and 10 load no pumps and add no message. Any other plumbing value loads
        /// the pump list into the cooling results. If that list leaves the results without pumps,
        /// the non-clearable PumpMissedMatch message makes later GetUnitData calls with the same
        /// code return false.
        /// </summary>
        void loadPlumbingData()
        {
            // controllo della presenza del gruppo di pompaggio
            if (unitConfig.IsValue("plumbing", "00", "09", "10"))
            {
                return;
            }

            // Pump#0
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            foreach (ChillerSelector.pumpData d in ke.Results.Cooling.Pumps)
            {
                // Current is added only where the value is already above zero. For example, two
                // pumps at 3.0 each raise an FLA of 20.0 to 26.0, while an FLA of 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0.0)
                {
                    ke.GeneralData.Electrics.FLA += d.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0.0)
                {
                    ke.GeneralData.Electrics.LRA += d.MaximumInputCurrent;
                }
            }

            // se non ho trovato il corretto gruppo pompe
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Builds the cooling envelopes for the current size, version and fan group, then applies
        /// the valve for the current application. The first coordinates span -10..18, the cooling
        /// water outlet limits from Setup. Every branch adds a standard envelope. Every branch
        /// except the last fan-group-J one also adds a low-temperature "dcp" envelope.
        /// </summary>
        List<Envelope> loadEnvelopes()
        {
            List<Envelope> returnValue = new List<Envelope>();
            Envelope currentEnv;
            // The valve is chosen by the value of the application key.
            ThermostaticValve tv = tValves.Find(unitConfig.GetKey("application"));

            // Reset on every call, so the flag reflects only the latest build.
            showValveChange = false;

            currentEnv = new Envelope();
            // Units up to 0350 of version E, and units 0500–0750 of version A, share this branch.
            // Inside it, fan group ° is tested before the size split.
            if ((unitConfig.IsSizeEqualToOrLessThan("0350") && unitConfig.IsValue("version", "E")) ||
                (unitConfig.IsSizeInRange("0500", "0750") && unitConfig.IsValue("version", "A")))
            {
                if (unitConfig.IsValue("fan_group", "°"))
                {
                    currentEnv.Add(-10.0F, -10.0F);
                    currentEnv.Add(-10.0F, 30.0F);
                    currentEnv.Add(0.0F, 46.0F);
                    currentEnv.Add(7.0F, 46.0F);
                    currentEnv.Add(18.0F, 42.0F);
                    currentEnv.Add(18.0F, -10.0F);
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("0350"))
                {
                    // Up to 0350, fan group M uses second coordinates 38, 48, 48 and 44 in place
                    // of 30, 46, 46 and 42.
                    if (unitConfig.IsValue("fan_group", "M"))
                    {
                        currentEnv.Add(-10.0F, -10.0F);
                        currentEnv.Add(-10.0F, 38.0F);
                        currentEnv.Add(0.0F, 48.0F);
                        currentEnv.Add(7.0F, 48.0F);
                        currentEnv.Add(18.0F, 44.0F);
                        currentEnv.Add(18.0F, -10.0F);
                    }
                    else
                    {
                        currentEnv.Add(-10.0F, -10.0F);
                        currentEnv.Add(-10.0F, 30.0F);
                        currentEnv.Add(0.0F, 46.0F);
                        currentEnv.Add(7.0F, 46.0F);
                        currentEnv.Add(18.0F, 42.0F);
                        currentEnv.Add(18.0F, -10.0F);
                    }
                }
                else
                {
                    // This case covers sizes 0500–0750 of version A without fan group °, which
                    // always get the larger shape.
                    currentEnv.Add(-10.0F, -10.0F);
                    currentEnv.Add(-10.0F, 38.0F);
                    currentEnv.Add(0.0F, 48.0F);
                    currentEnv.Add(7.0F, 48.0F);
                    currentEnv.Add(18.0F, 44.0F);
                    currentEnv.Add(18.0F, -10.0F);
                }
                currentEnv.LocalizationTag = "std";
                currentEnv.Type = Envelope.EnvelopeType.Standard;
                returnValue.Add(currentEnv, eCalcWhere.Cooling);
                currentEnv = new Envelope();
                currentEnv.Add(-10.0F, -10.0F);
                currentEnv.Add(-10.0F, 10.0F);
                currentEnv.Add(18.0F, 10.0F);
                currentEnv.Add(18.0F, -10.0F);
                currentEnv.LocalizationTag = "dcp";
                currentEnv.Type = Envelope.EnvelopeType.LowTemperature;
                // The dcp envelope is still added but hidden for fan group J.
                currentEnv.Hide = unitConfig.IsValue("fan_group", "J");
                returnValue.Add(currentEnv, eCalcWhere.Cooling);
            }
            else if (unitConfig.IsValue("version", "°") | unitConfig.IsValue("version", "L"))
            {
                // With fan group J, the standard envelope reaches down to -10 and the dcp envelope
                // is always hidden. Sizes below 2000 use the lower upper points 33, 42, 42 and 38.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    if (unitConfig.IsSizeLessThan("2000"))
                    {
                        currentEnv.Add(-6.0F, -10.0F);
                        currentEnv.Add(-6.0F, 33.0F);
                        currentEnv.Add(0.0F, 42.0F);
                        currentEnv.Add(7.0F, 42.0F);
                        currentEnv.Add(18.0F, 38.0F);
                        currentEnv.Add(18.0F, -10.0F);
                    }
                    else
                    {
                        currentEnv.Add(-6.0F, -10.0F);
                        currentEnv.Add(-6.0F, 37.0F);
                        currentEnv.Add(0.0F, 46.0F);
                        currentEnv.Add(7.0F, 46.0F);
                        currentEnv.Add(18.0F, 42.0F);
                        currentEnv.Add(18.0F, -10.0F);
                    }

                    currentEnv.LocalizationTag = "std";
                    currentEnv.Type = Envelope.EnvelopeType.Standard;
                    returnValue.Add(currentEnv, eCalcWhere.Cooling);

                    currentEnv = new Envelope();
                    currentEnv.Add(-6.0F, -10.0F);
                    currentEnv.Add(-6.0F, 10.0F);
                    currentEnv.Add(18.0F, 10.0F);
                    currentEnv.Add(18.0F, -10.0F);
                    currentEnv.LocalizationTag = "dcp";
                    currentEnv.Type = Envelope.EnvelopeType.LowTemperature;
                    currentEnv.Hide = true;
                    returnValue.Add(currentEnv, eCalcWhere.Cooling);
                }
                else
                {
                    // Without fan group J, the standard envelope starts at 10 and the visible dcp
                    // envelope covers -10..10 below it.
                    if (unitConfig.IsSizeLessThan("2000"))
                    {
                        currentEnv.Add(-6.0F, 10.0F);
                        currentEnv.Add(-6.0F, 33.0F);
                        currentEnv.Add(0.0F, 42.0F);
                        currentEnv.Add(7.0F, 42.0F);
                        currentEnv.Add(18.0F, 38.0F);
                        currentEnv.Add(18.0F, 10.0F);
                    }
                    else
                    {
                        currentEnv.Add(-6.0F, 10.0F);
                        currentEnv.Add(-6.0F, 37.0F);
                        currentEnv.Add(0.0F, 46.0F);
                        currentEnv.Add(7.0F, 46.0F);
                        currentEnv.Add(18.0F, 42.0F);
                        currentEnv.Add(18.0F, 10.0F);
                    }

                    currentEnv.LocalizationTag = "std";
                    currentEnv.Type = Envelope.EnvelopeType.Standard;
                    returnValue.Add(currentEnv, eCalcWhere.Cooling);

                    currentEnv = new Envelope();
                    currentEnv.Add(-6.0F, -10.0F);
                    currentEnv.Add(-6.0F, 10.0F);
                    currentEnv.Add(18.0F, 10.0F);
                    currentEnv.Add(18.0F, -10.0F);
                    currentEnv.LocalizationTag = "dcp";
                    currentEnv.Type = Envelope.EnvelopeType.LowTemperature;
                    returnValue.Add(currentEnv, eCalcWhere.Cooling);
                }
            }
            else if (unitConfig.IsValue("fan_group", "J"))
            {
                // Any other version with fan group J gets a single standard envelope down to -10
                // and no dcp envelope.
                currentEnv.Add(-8.0F, -10.0F);
                currentEnv.Add(-8.0F, 33.0F);
                currentEnv.Add(0.0F, 46.0F);
                currentEnv.Add(7.0F, 46.0F);
                currentEnv.Add(18.0F, 42.0F);
                currentEnv.Add(18.0F, -10.0F);
                currentEnv.LocalizationTag = "std";
                currentEnv.Type = Envelope.EnvelopeType.Standard;
                returnValue.Add(currentEnv, eCalcWhere.Cooling);
            }
            else
            {
                // The remaining case splits the same area at 10: a standard envelope above and a
                // dcp envelope below.
                currentEnv.Add(-8.0F, 10.0F);
                currentEnv.Add(-8.0F, 33.0F);
                currentEnv.Add(0.0F, 46.0F);
                currentEnv.Add(7.0F, 46.0F);
                currentEnv.Add(18.0F, 42.0F);
                currentEnv.Add(18.0F, 10.0F);
                currentEnv.LocalizationTag = "std";
                currentEnv.Type = Envelope.EnvelopeType.Standard;
                returnValue.Add(currentEnv, eCalcWhere.Cooling);
                currentEnv = new Envelope();
                currentEnv.Add(-8.0F, -10.0F);
                currentEnv.Add(-8.0F, 10.0F);
                currentEnv.Add(18.0F, 10.0F);
                currentEnv.Add(18.0F, -10.0F);
                currentEnv.LocalizationTag = "dcp";
                currentEnv.Type = Envelope.EnvelopeType.LowTemperature;
                returnValue.Add(currentEnv, eCalcWhere.Cooling);
            }

            // With valve X, cooling requested and an outlet below the first slicer, every envelope
            // is drawn dashed and unfilled, and showValveChange is set. In every other case,
            // including when ke is still null, each envelope is split at the valve slicers.
            foreach (Envelope env in returnValue)
            {
                if (tv.Name == "X" && ke != null)
                {
                    if ((ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < tv.Slicers[0]))
                    {
                        // imposto la trasparenza
                        env.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                        env.Fill = false;
                        
                        showValveChange = true;
                    }
                    else
                    {
                        env.SplitFromXvalue(tv.Slicers, tv.EnvelopeIndex);
                    }
                }
                else
                {
                    env.SplitFromXvalue(tv.Slicers, tv.EnvelopeIndex);
                }
            }

            return returnValue;
        }
    }
}
