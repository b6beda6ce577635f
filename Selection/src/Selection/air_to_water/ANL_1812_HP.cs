/*
 * Configures and calculates one air-to-water heat pump model with gas reversal for the selection
 * program. Init binds a configuration engine, either built here from a unit code or passed in
 * already linked, and Setup fills the temperature limits and defaults inherited from _Base.
 * GetUnitData reads the general data for a commercial code into the shared ke data set and caches
 * it under that code. When asked, it then runs calcWorkingModes, which feeds polynomial
 * coefficients and operating envelopes into an AirToWater calculator. The remaining overrides read
 * ke, unitConfig and DCPXon afterwards, so they reflect the most recent GetUnitData call.
 */
using Aldenex;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selection.air_to_water
{
    /// <summary>
    /// Holds one cached unit data set (ke) per commercial code and the configuration engine that
    /// decodes that code. Every override reads unitConfig, which in this class only Init assigns.
    /// </summary>
    internal class ANL_1812_HP : _Base
    {
        /// <summary>
        /// Commercial code whose data ke currently holds. Empty means nothing is cached. Each
        /// reading failure resets it to empty, so the next call reads again instead of reusing
        /// partly filled data.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set to 400 on each fresh read, together with nominalVolt. It is passed to the pump list
        /// lookup and to the AirToWater calculator. It stays 0 until the first fresh read.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking makes UpdateCoolTBS and UpdateCoolTWout take their limits from the cooling
        /// envelopes instead of the fixed constants.
        /// </summary>
        private Generic.eSelectionType selType;

        #region Public methods
        /// <summary>
        /// Stores the unit code without ".UE", but passes the full unit_code to the engine.
        /// BindToMatches is true only for Checking selections. isEngineLinked false means this
        /// class owns the engine and writes each incoming commercial code into it in later calls.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Works the selection type back from the engine: BindToMatches true gives Checking,
        /// anything else gives WhatIf. Marking the engine linked stops every later method from
        /// overwriting its CommercialCode.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.WhatIf;

            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Each default lies inside its range: cooling air 35 within -10..44, cooling outlet 7
        /// within 4..18, heating outlet 45 within 25..50, recovery outlet 45 within 35..65. These
        /// values drive the reference conditions in GetUnitData, the fallbacks in the input
        /// controls and the UnitInfo objects in calcWorkingModes.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 44;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 50;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;

            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Returns true only when ke ends with no error messages. On success the caller's unitDS is
        /// replaced by ke, so the caller and the cache share one object. The early-return paths
        /// leave unitDS unassigned.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // A repeated commercial code skips all database reading. The code is still pushed into
            // an unlinked engine, so the configuration tests below see the right code.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // no need to read the deails of the unit while, so reuse old stuff
                if (CalculateToo)
                {
                    // usefull keep pumps data, but clear all previous working modes only
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Any message left after the copy is handed to the caller as its message list,
                    // and the call fails before any calculation runs.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here the caller's object becomes the cache. Later calls with the same code
                // work on this same instance.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Read after the commercial code is set, so the size refers to the new code.
                ke.UnitSize = unitConfig.GetKey("size");

                // A code the engine cannot parse aborts the read. Clearing oldComCode makes even
                // the same code retry next time.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                { oldComCode = string.Empty; return false; }

                #region General data reading
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // This model uses 400 for both values, so the calculator receives equal nominal
                // and unit voltages.
                unitVolt = 400;
                nominalVolt = 400;

                // Every database version argument is assembled from configuration keys. The fourth
                // argument is empty when heat_recovery has the value "°", and otherwise combines
                // the recovery and version keys. A failed load clears the cache marker and returns
                // false.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                   unitConfig.GetKey("heat_recovery"),
                                   unitConfig.GetKey("version"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("soft_start")),
                                   unitConfig.GetKey("version"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), string.Empty))
                { oldComCode = string.Empty; return false; }
                #endregion

                // Reference conditions follow from the Setup defaults. Cooling takes air 35, water
                // in 7 + 5 = 12 and out 7. Heating takes dry air 7, wet air 7 - 1 = 6, water in 45
                // - 5 = 40 and out 45.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Sizes up to "340" use the recessed-fan drawing and larger sizes the inline-fan
                // one. "_SP" is appended when the technical space is not empty.
                if (unitConfig.IsSizeEqualToOrLessThan("340"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg",
                                                                          ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_Two{0}.jpg",
                                                                          ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // Runs after the general data is loaded, so pump currents are added to the FLA and
                // LRA already in ke. It runs only on a fresh read, so the currents are added once
                // per commercial code.
                loadPlumbingData();

                // output zero as weight for these configurations
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                // The fan group "J" option also zeroes both weights. The same option makes
                // hasFanSpeedControl return true.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs on both the cached and the fresh path. On the cached path the copy step has
            // already refreshed ke from the caller's object.
            if (CalculateToo)
            {
                // With heat_recovery "D" and application Y or Z, a recovery inlet below 35.0 stops
                // the call before calcWorkingModes runs. For example, 34.9 is rejected and 35.0
                // passes with only a note. The rejection message goes to unitDS, not ke.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35.0d)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else
                        {
                            ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                        }
                    }
                }

                calcWorkingModes();
            }

            // Reached only when no early return fired. This hands the cached, calculated object
            // back to the caller.
            unitDS = ke;

            // Success depends on ke.Messages. That includes the messages calcWorkingModes copies
            // from the calculator and any pump mismatch message.
            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Expects ctrls[0] to be the cooling air temperature control and ctrls[1] the cooling
        /// water outlet control. A list with fewer than two items throws
        /// ArgumentOutOfRangeException. The commercial code is set first because Checking limits
        /// come from envelopes built from the current configuration.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// With an unlinked engine the code was just assigned, so the comparison always matches and
        /// this model's envelopes are returned. A linked engine holding a different code falls back
        /// to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Returns null when nothing has been read yet or no engine exists. Otherwise it passes the
        /// results of the last calculation, with DCPXon in two places. The plumbing argument is
        /// null for plumbing "00" and the literal "plumbing" otherwise.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if ((ke == null) || (unitConfig == null))
                return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", DCPXon, DCPXon, false,
                                                ke.Results.Cooling.Capacity,
                                                ke.Results.Cooling.AirExchanger.DryTemperature,
                                                ke.Results.Cooling.WaterExchanger.InletTemperature,
                                                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                                ke.Results.Heating.Capacity,
                                                ke.Results.Heating.AirExchanger.DryTemperature,
                                                ke.Results.Heating.AirExchanger.WetTemperature,
                                                ke.Results.Heating.WaterExchanger.InletTemperature,
                                                ke.Results.Heating.WaterExchanger.OutletTemperature,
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
                                                mSystem_converter);
        }

        /// <summary>
        /// Notes exist only in warning mode. With warningOnly false, or with no data read, the list
        /// comes back empty. The three checks are independent, so up to three notes can be
        /// returned.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> f = new List<baseElement>();

            if (ke == null)
                return f;

            if (warningOnly)
            {
                // Matches the recovery condition that GetUnitData checks against the 35 inlet
                // limit, and adds an operating field alert.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        f.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                if (unitConfig.IsValue("application", "X"))
                {
                    // The valve alert needs application X, a cooling calculation, and a cooling
                    // outlet below 4. For example, 3.5 raises it and 4.0 does not.
                    if (ke.Results.Cooling.ToDo)
                    {
                        if (ke.Results.Cooling.WaterExchanger.OutletTemperature < 4)
                        {
                            f.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
                        }
                    }
                }

                // DCPXon comes from the last calcWorkingModes run, so this note follows the most
                // recent calculation.
                if (DCPXon)
                {
                    f.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }

            return f;
        }
        #endregion

        #region Vunerabilities
        /// <summary>
        /// Rounds the input to five decimals before the range check. In Checking mode the limits
        /// are the smallest MinY and largest MaxY across all cooling envelopes. An empty envelope
        /// list there throws from Min. An out-of-range value is reset to 35 rather than clamped: in
        /// WhatIf mode, 46 exceeds 44 and becomes 35.
        /// </summary>
        void UpdateCoolTBS(control_item tbox)
        {
            var low_lim = COOLING_AIR_MIN;
            var high_lim = COOLING_AIR_MAX;
            var default_value = COOLING_AIR;

            var v = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                low_lim = envs.Min(envelope => envelope.MinY());
                high_lim = envs.Max(envelope => envelope.MaxY());
            }

            if (v < low_lim || v > high_lim)
            {
                tbox.value = default_value;
            }

            tbox.minimum_value = low_lim;
            tbox.maximum_value = high_lim;
        }

        /// <summary>
        /// Same pattern as UpdateCoolTBS, but on the envelopes' X range. In Checking mode the
        /// default is also capped at the upper limit. If the envelopes top out at 6, the default 7
        /// becomes 6, so a reset value still lies inside the range.
        /// </summary>
        void UpdateCoolTWout(control_item tbox)
        {
            var low_lim = COOLING_WATER_OUT_MIN;
            var high_lim = COOLING_WATER_OUT_MAX;
            var default_value = COOLING_WATER_OUT;

            var v = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                low_lim = envs.Min(envelope => envelope.MinX());
                high_lim = envs.Max(envelope => envelope.MaxX());

                if (default_value > high_lim)
                    default_value = high_lim;
            }

            if (v < low_lim || v > high_lim)
            {
                tbox.value = default_value;
            }

            tbox.minimum_value = low_lim;
            tbox.maximum_value = high_lim;
        }
        #endregion

        #region Calculations
        /// <summary>
        /// Builds one UnitInfo each for cooling, heating and recovery. Recovery is filled only when
        /// its calculation is requested; otherwise an empty UnitInfo is passed. The second
        /// calculator argument is null. The calculator then runs on ke, and its DCP state and
        /// messages are copied back.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heating = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();

            #region Cooling
            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;

            cooling.Air_temperature = COOLING_AIR;
            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT;
            cooling.DT_min = COOLING_WATER_DT_MIN;
            cooling.DT_max = COOLING_WATER_DT_MAX;

            // Cooling uses Kcoefficient while heating uses Kcoefficient2. Both modes share the
            // same water exchanger's minimum and maximum flow.
            cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
            #endregion

            #region Heating
            heating.Capacity = ke.GeneralData.Heating.Capacity;
            heating.Power = ke.GeneralData.Heating.Power;
            heating.Current = ke.GeneralData.Heating.Current;

            heating.Air_temperature = HEATING_AIR;
            heating.WaterOut_temperature = HEATING_WATER_OUT;
            heating.DT = HEATING_WATER_DT;
            heating.DT_min = HEATING_WATER_DT_MIN;
            heating.DT_max = HEATING_WATER_DT_MAX;

            heating.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heating.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heating.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // Heating coefficient sets are chosen from ke's heating dry air temperature as it
            // stands before the calculator runs.
            heating.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            heating.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            heating.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
            #endregion

            #region Partial Recovery
            if (ke.Results.Recovery.ToDo)
            {
                recovery.Capacity = ke.GeneralData.Recovery.Capacity;

                // Recovery gets a fixed outlet of 50 and the recovery DT limits 3 to 15 with
                // default 5. Only capacity coefficients are set for it, with no power curve or air
                // temperature.
                recovery.WaterOut_temperature = 50;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;

                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
            }
            #endregion

            var awc = new AirToWater(cooling, null, heating, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            // Copies the base class's SkipStatusOnErrors setting so the calculator follows the
            // same policy.
            awc.SkipStatusOnErrors = SkipStatusOnErrors;
            awc.Run(ke);
            // Read later by GetNotes and TechnicalDocument.
            DCPXon = awc.IsDCPactive;
            ke.Messages.AddRange(awc.Messages);
        }

        /// <summary>
        /// Extract the <see href="PolyCoeffitients"> coefficienti del diagramma polinomiale
        /// </summary>
        /// <param name="unitType"></param>
        /// <returns></returns>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // Always returns ten coefficients divided by 1000. A type outside the switch returns
            // ten zeros.
            double[] _out = new double[10];

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                    _out[0] = 1186.37428918913; _out[1] = 27.479968978547; _out[2] = -2.83311624826233; _out[3] = 0.464104756564994; _out[4] = 0.0223873056565454; _out[5] = -0.335704606556117;
                    _out[6] = -0.0139506635144594; _out[7] = -0.000111532311179156; _out[8] = -0.0003258992215179; _out[9] = 0.00259845148939518;

                    // Both sides of the single & are evaluated. When the size is above "340" and
                    // the version is "L", the whole default set is overwritten in place.
                    if (unitConfig.IsSizeGreaterThan("340") & unitConfig.IsValue("version", "L"))
                    {
                        _out[0] = 1230.53020404231; _out[1] = 41.791442303753; _out[2] = -25.8655387023733; _out[3] = 0.208777493679238; _out[4] = -0.201964369485873; _out[5] = 0.528765995606891;
                        _out[6] = -0.00526245999585591; _out[7] = 0.000730973170650038; _out[8] = -0.000797817932745706; _out[9] = -0.00524444443919264;
                    }
                    break;

                case Generic.ePolyType.CoolingAbsorbed:
                    _out[0] = 630.890681895341; _out[1] = 9.19166202221348; _out[2] = -3.11566584076076; _out[3] = 0.0027815336087344; _out[4] = -0.00562616020684312; _out[5] = 0.416969239279758;
                    _out[6] = -0.000158451089804721; _out[7] = 3.76671358211005E-05; _out[8] = 7.40031211981769E-05; _out[9] = -0.002246037751503;

                    if (unitConfig.IsSizeGreaterThan("340") & unitConfig.IsValue("version", "L"))
                    {
                        _out[0] = 519.786990273254; _out[1] = 1.12417182910501; _out[2] = 26.6035893560681; _out[3] = 0.0111292961793247; _out[4] = 0.0341199942420396; _out[5] = -0.622852293505578;
                        _out[6] = 0.00033929764892342; _out[7] = -0.00116841265355377; _out[8] = 0.00286396181335105; _out[9] = 0.00634074073759165;
                    }
                    break;

                case Generic.ePolyType.HeatingCapacity:
                    // Three bands of dry air temperature: above 5, above 2 up to 5, and 2 or
                    // below. For example, 7 selects the first set, 3 the second and 2 the third.
                    if (ke.Results.Heating.AirExchanger.DryTemperature > 5)
                    {
                        _out[0] = 918.335761888297; _out[1] = 45.6189944930384; _out[2] = -6.21545591131078; _out[3] = -1.3646001588328; _out[4] = 0.102713514106275; _out[5] = 0.113265303892334;
                        _out[6] = 0.0142978607310214; _out[7] = -0.00110621982340229; _out[8] = -0.000612244890135402; _out[9] = -0.00177777776228696;
                    }
                    else if (ke.Results.Heating.AirExchanger.DryTemperature > 2)
                    {
                        _out[0] = 652.116793180272; _out[1] = 40.0968199080802; _out[2] = -2.38631648725801; _out[3] = 8.06305303029908; _out[4] = -0.218551632175472; _out[5] = 0.0520656384220829;
                        _out[6] = 0.36208333333329; _out[7] = -0.0213363636362931; _out[8] = -0.00247104247077162; _out[9] = -0.00100000001000727;
                    }
                    else
                    {
                        _out[0] = 656.29016717697; _out[1] = 14.5510549824852; _out[2] = 2.16795552316531; _out[3] = 1.10222593512835; _out[4] = 0.199543603066286; _out[5] = 0.00209325685832283;
                        _out[6] = 0.00282980599901198; _out[7] = -0.0199256433644285; _out[8] = -0.00676587301571167; _out[9] = -0.00100000002137778;
                    }
                    break;

                case Generic.ePolyType.HeatingAbsorbed:
                    // Absorbed power has only two bands: above 5, and 5 or below.
                    if (ke.Results.Heating.AirExchanger.DryTemperature > 5)
                    {
                        _out[0] = -395.743070535742; _out[1] = 0.174961698704707; _out[2] = 65.7201023579214; _out[3] = 0.0954823732108099; _out[4] = -0.00976278744291037; _out[5] = -1.2597550045069;
                        _out[6] = -0.00224884666178873; _out[7] = -0.000164318387676329; _out[8] = 0.000188080239899625; _out[9] = 0.0108000105173802;
                    }
                    else
                    {
                        _out[0] = -408.192581157641; _out[1] = 2.88348360920318; _out[2] = 64.3013430725925; _out[3] = 0.677568181833568; _out[4] = 0.0349286333849151; _out[5] = -1.2342857142583;
                        _out[6] = 0.0316666666666666; _out[7] = -0.000501515151856319; _out[8] = -0.000408163266597864; _out[9] = 0.0106666666664312;
                    }
                    break;

                case Generic.ePolyType.PartialRecoveryCapacity:
                    _out[0] = 31.9333146746026; _out[1] = -5.84521514124199; _out[2] = 166.69250008687; _out[3] = 0.124234727935255; _out[4] = -4.29212232676972; _out[5] = -0.0668038620857006;
                    _out[6] = 0.000268415082494984; _out[7] = 0.024185228613872; _out[8] = 0.00339422340428412; _out[9] = 0.00815599401315713;
                    break;
            }

            // Every chosen set is scaled once here, so a stored coefficient of 1000 reaches the
            // calculator as 1.
            for (int i = 0; i <= 9; i++)
            {
                _out[i] /= 1000;
            }

            return _out;
        }

        /// <summary>
        /// Restituisce l'insiemer delle curve di performance del chiller 
        /// </summary>
        /// <returns></returns>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // The envelope version combines the application, version and fan group keys. The same
            // list feeds GetEnvelopes, the Checking limits of the input controls and the
            // calculator.
            var envlps = Generic.LoadEnvelopes(unitCode, 
                                               unitConfig.GetKey("size"),
                                               Generic.BuildDbVersion(unitConfig.GetKey("application"),
                                                                      unitConfig.GetKey("version"),
                                                                      unitConfig.GetKey("fan_group")),
                                               operationMode,
                                               Generic.eCalcWhere.None);

            // With heat_recovery "D", the first envelope tagged "dcp" is merged into the first
            // Standard envelope and then removed, so callers see one combined operating range. If
            // either envelope is missing, the list stays as loaded.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                var dcpexp = envlps.Find(env => env.Tag == "dcp");
                var mainEnv = envlps.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                if ((mainEnv != null) & (dcpexp != null))
                {
                    mainEnv.MergeWith(dcpexp);

                    envlps.Remove(dcpexp);
                }
            }

            return envlps;
        }

        /// <summary>
        /// Plumbing "00" means no pumps are loaded, and the FLA and LRA stay untouched. Otherwise
        /// the pump list is fetched for this size, model and plumbing at unitVolt.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, 
                                                            unitConfig.GetKey("size"),
                                                            unitConfig.GetKey("model"),
                                                            null,
                                                            unitConfig.GetKey("plumbing"), 
                                                            unitVolt);

            // Heating gets its own deep copy, so changes to one mode's pump objects do not reach
            // the other mode.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            //somma al fla corrente max delle singole pompe
            foreach (pumpData p in ke.Results.Cooling.Pumps)
            {
                // Only values already above zero are increased. For example, FLA 50 with two pumps
                // of 3 gives 56, while an FLA of 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                }

                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
            }

            // When ke reports no pumps after loading, a PumpMissedMatch message is recorded. It is
            // marked not clearable, so it persists, and if it counts as an error, GetUnitData
            // returns false.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }
        #endregion
    }
}
