/*
 * Sets up and runs the selection calculation for an air-condensed free-cooling chiller family. An
 * Init overload binds a ConfigEngine, and Setup fixes the temperature ranges and the
 * thermostatic-valve table. GetUnitData then reads the configured code and loads stored data,
 * pumps and reference conditions into the shared ke structure; when asked, it also runs
 * calcWorkingModes. calcWorkingModes builds cooling, free-cooling and optional recovery inputs
 * from the loaded data, the polynomials of loadPolyData and the polygons of loadEnvelopes, and
 * hands them to the AirToWater calculator. GetUnitData caches on the commercial code, so a repeat
 * call with the same code skips reloading, and GetNotes turns flags left by earlier calls into
 * warning text.
 */
namespace Selection.air_to_water
{
    using Aldenex.Configurator;
    using PageDocument.Charting;
    using static PageDocument.Document;
    using System;
    using System.Collections.Generic;
    using Aldenex.ChillerSelector;
    using static Aldenex.ChillerSelector.Calculator;
    using zentaVio;
    using ConfigEngine = Aldenex.Configurator.ConfigEngine;
    using static zentaVio.Generic;

    /// <summary>
    /// Relies on members not declared here (unitConfig, ke, isEngineLinked, the range constants,
    /// DCPXon); one of the Init overloads must run before anything else, since each creates or
    /// attaches unitConfig and calls Setup.
    /// </summary>
    class NS_FC : _Base
    {
        /// <summary>
        /// Version string read from the engine in GetUnitData; it keys both LoadOldValues and the
        /// curve lookup in calcWorkingModes.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Supply voltage chosen from the power_supply key: 230, 500 or 400.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Set to 400 in every branch of the power_supply switch; passed with unitVolt to the
        /// AirToWater calculator.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// Checking narrows the input limits in UpdateCoolTBS and UpdateCoolTWout; Selection keeps
        /// the Setup ranges.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Set by loadPlumbingData from the plumbing key; it selects which column of curve data
        /// feeds the cooling K coefficient.
        /// </summary>
        private bool doublePump;
        /// <summary>
        /// Commercial code of the last completed load; an empty value forces the next GetUnitData
        /// to reload everything.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Raised by loadEnvelopes when a valve X unit's cooling outlet temperature lies below the
        /// valve's first slicer; read by GetNotes.
        /// </summary>
        private bool showValveChange;
        /// <summary>
        /// Valve table filled in Setup and searched by name; the Slicers and EnvelopeIndex of the
        /// found entry cut the cooling envelopes.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        /// <summary>
        /// Init method for manual setup
        /// </summary>
        /// <example>
        /// <code>
        /// Init("1701E508AIOPK15111", eSelectionType.Selection);
        /// </code>
        /// </example>
        /// <param name="unit_code">The unit size code (a string of 3 numeric digits)</param>
        /// <param name="sel_type">The selection type</param>
        /// <param name="commercial_code">The configurator's compilation string</param>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {

            // Fixed family code later passed to LoadOldValues, wLetturaCurva and LoadPumpList.
            unitCode = "NS";

            // initialize form's state
            this.selType = sel_type;

            // initialize the core
            unitConfig = new ConfigEngine(unit_code)
            {
                BindToMatches = (sel_type == eSelectionType.Checking),
                CommercialCode = commercial_code
            };
            // Unlinked means this class owns the engine and pushes each incoming commercial code
            // into it in GetUnitData, UpdateOptions and GetEnvelopes.
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Init method for embedded setup
        /// </summary>
        /// <example>
        /// <code>
        /// Init(Program.unitEngine);
        /// </code>
        /// </example>
        /// <param name="engine">The object of a <see cref="Aldenex.Configurator.ConfigEngine"/></param>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NS";

            // initialize form's state
            this.selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;

            // initialize the core
            unitConfig = engine;
            // Linked means the caller owns the engine and its code; every write of CommercialCode
            // in this class is guarded by isEngineLinked, so it is never overwritten here.
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fixes the limits read by UpdateCoolTBS, UpdateCoolTWout and loadEnvelopes; GetUnitData
        /// later overrides FREECOOLING_AIR and COOLING_WATER_OUT depending on the application key.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 15;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // Derived bounds: -6 + 3.5 = -2.5 and 15 + 10 = 25, the water-inlet span of the
            // free-cooling envelope.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            // 25 - 2 = 23, the highest air temperature and top corner of the free-cooling
            // envelope.
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 50;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.FreeCooling;

            showValveChange = false;
            // Entries are matched by name through tValves.Find: loadEnvelopes looks up the
            // application key, and UpdateCoolTWout reads W and Y directly.
            tValves.Add(new ThermostaticValve("°", 4.0, 1));
            tValves.Add(new ThermostaticValve("X", 4.0, 1));
            tValves.Add(new ThermostaticValve("Y", 4.0, 0));
            tValves.Add(new ThermostaticValve("W", 5.0, 1));
        }

        /// <summary>
        /// Returns false on a code parse error, a data-loading failure, a recovery inlet below 35,
        /// or cached messages on the fast path; otherwise it writes ke back into unitDS and returns
        /// whether ke holds errors. With CalculateToo false, only the load runs and DCPXon stays
        /// false.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {

            // Cache hit: this code was fully loaded before, so only the engine code and, when
            // calculating, the data exchange with ke are refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Exchanges data between unitDS and ke by reference; if ke then holds
                    // messages, they are placed on unitDS and the call fails before any
                    // calculation.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    // error messages are transferred to the unit structure
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
                // exit with no errors, nothing has been calculated yet
            }
            else
            {
                // clear the data redoing the calculation each time
                ke = unitDS;
                // Cleared before loading so that any early return below leaves no cached code and
                // the next call reloads.
                oldComCode = string.Empty;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                ke.UnitSize = unitConfig.GetKey("size");
                // Item3 of the engine's message tuple flags a parse failure of the code; the call
                // then fails with nothing loaded past the size.
                if (unitConfig.Message.Item3.Equals(ConfigEngine.MessageTypes.ParsingCodeError))
                {
                    return false;
                }

                unitVersion = unitConfig.ReadDbSearchVersion();


                // Application W uses warmer reference points (free cooling 25 water in with 12
                // air, cooling outlet 20) instead of 15, 2 and 7; FREECOOLING_WATER_IN is first
                // set here, not in Setup.
                if (unitConfig.IsValue("application",  "W"))
                {
                    FREECOOLING_WATER_IN = 25;
                    FREECOOLING_AIR = 12;
                    COOLING_WATER_OUT = 20;
                }
                else
                {
                    FREECOOLING_WATER_IN = 15;
                    FREECOOLING_AIR = 2;
                    COOLING_WATER_OUT = 7;
                }

                ke.ClearData();

                // Only unitVolt varies: keys 2 and 4 give 230, keys 5 and 9 give 500, and any
                // other key gives 400.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":     // 230V/1ph/50Hz
                    case "4":     // 230V/1ph/60Hz
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "5":     // 500V/3ph/50Hz
                    case "9":     // 500V/3ph/60Hz
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // LoadOldValues
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
                {
                    // A non-clearable DataLoading message; oldComCode stays empty, so the next
                    // call retries the load.
                    ke.Messages.Add(new CalculationMessage()
                    {
                        message = eCalcMessages.DataLoading,
                        Clearable = false
                    });
                    return false;
                }

                // COOLING REFERENCE CONDITIONS
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet equals outlet plus DT, e.g. 7 + 5 = 12 by default, or 20 + 5 = 25 for
                // application W.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // FREE COOLING REFERENCE CONDITIONS
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
                // The _SP suffix is added to the drawing name only when the technical space data
                // is not empty.
                ke.GeneralData.Dimensions.DrawingName =
                    string.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Must follow LoadOldValues, because it adds pump currents to the loaded FLA and
                // LRA; it also sets doublePump, which calcWorkingModes reads.
                loadPlumbingData();

                // no data for unit with TC-fan coil or TCJ-fan group
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                // Store the code after loading so that only a fully loaded code takes the cached
                // branch on the next call.
                oldComCode = unitDS.CommercialCode;
            }

            // Reset on each call, so a load-only call never reports an active DCP left over from
            // an earlier calculation.
            DCPXon = false;
            if (CalculateToo)
            {
                // Operator precedence makes this heat_recovery D and (application Y or Z); such
                // units need a recovery inlet of at least 35, and below that the call fails before
                // calcWorkingModes runs.
                if (unitConfig.IsValue("heat_recovery", "D") && unitConfig.IsValue("application", "Y") | unitConfig.IsValue("application", "Z"))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new CalculationMessage()
                        {
                            where = eCalcWhere.Recovery,
                            message = eCalcMessages.TooLowInletTemp_Recovery
                        });
                        return false;
                    }
                    // note to add later
                    ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }

                // Calculation of each mode
                calcWorkingModes();
            }

            // the original data is no more needed
            // I need to preserve pumps informations
            unitDS = ke;
            // The result comes from ke's messages, which by now include those appended from the
            // AirToWater calculator.
            return !(ke.Messages.HasErrors());
        }

        public override bool CanPartload()
        {
            // This family reports no part-load support.
            return false;
        }

        public override bool hasFanSpeedControl()
        {
            // True for fan group J or version E; both sides are evaluated because | does not
            // short-circuit.
            return unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("version", "E");
        }

        /// <summary>
        /// ctrls must hold at least two items, with index 0 the cooling air temperature box and
        /// index 1 the cooling water outlet box; a shorter list throws.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            // Both updates read unitConfig, so the code is set first for the Checking limits to
            // match the current configuration.
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// Builds envelopes for the given mode from the current configuration; parameters is not
        /// read in this override.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // Only a linked engine can hold a different code at this point; the base
            // implementation then answers, called without parameters.
            if (unitConfig.CommercialCode != commercialCode)
            {
                return base.GetEnvelopes(commercialCode, mode);
            }

            return loadEnvelopes(mode);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();

            // Nothing loaded yet, so there are no notes.
            if (ke == null) { return notes; }

            // With warningOnly false, the list is returned empty.
            if (warningOnly)
            {
                // Same condition as the recovery inlet check in GetUnitData.
                if (unitConfig.IsValue("heat_recovery", "D") && (unitConfig.IsValue("application",  "Y") | unitConfig.IsValue("application", "Z")))
                {
                    // note to add later
                    notes.Add(new FormattedText(
                        GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }
                // showValveChange is set by the last cooling loadEnvelopes call, so the warning
                // reflects the most recent cooling envelope build.
                if (showValveChange)
                {
                    // warning to show
                    notes.Add(new FormattedText(
                        GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
                }
            }
            return notes;
        }

        /// <summary>
        /// Sets the air temperature box limits (-10 to 46 by default) and resets an out-of-range
        /// value to 35. Rounding to five decimals stops float noise from failing the check; for
        /// example, 46.000001 becomes 46 and is kept.
        /// </summary>
        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double minumum_limit = COOLING_AIR_MIN;
            double maximum_limit = COOLING_AIR_MAX;
            double default_value = COOLING_AIR;
            double current_value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                // Precedence reads as application W and (size 2802 or size 5002 to 5702), the same
                // sizes whose DHW envelope in loadEnvelopes tops out at 44 air.
                if (unitConfig.IsValue("application", "W") && unitConfig.IsSizeEqualTo("2802")
                    | unitConfig.IsSizeEqualToOrGreaterThan("5002") & unitConfig.IsSizeEqualToOrLessThan("5702"))
                {
                    maximum_limit = 44;
                }
            }

            // min/max manually checking
            if (current_value > maximum_limit | current_value < minumum_limit)
            {
                // Only the value is reset; the limits are written to the box whether or not the
                // value was in range.
                tbox.value = default_value;
            }
            tbox.minimum_value = minumum_limit;
            tbox.maximum_value = maximum_limit;
        }

        /// <summary>
        /// Applies the same clamp to the water outlet box, -6 to 15 by default; in Checking mode,
        /// the application key adjusts the bounds and default.
        /// </summary>
        private void UpdateCoolTWout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double minumum_limit = COOLING_WATER_OUT_MIN;
            double maximum_limit = COOLING_WATER_OUT_MAX;
            // COOLING_WATER_OUT holds whatever the last GetUnitData set (20 for W, 7 otherwise),
            // so the default depends on call order.
            double default_value = COOLING_WATER_OUT;
            double current_value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                if (unitConfig.IsValue("application", "°"))
                {
                    minumum_limit = 4;
                }
                if (unitConfig.IsValue("application", "W"))
                {
                    // Lower limit taken from the first slicer of the W valve registered in Setup.
                    minumum_limit = tValves.Find("W").Slicers[0];
                    maximum_limit = 30;
                    default_value = 20;
                }
                if (unitConfig.IsValue("application", "Y"))
                {
                    maximum_limit = tValves.Find("Y").Slicers[0];
                    // For Y, the upper limit is the Y valve's first slicer, and a rejected value
                    // snaps to that limit.
                    default_value = maximum_limit;
                }
            }

            // min/max manually checking
            if (current_value > maximum_limit | current_value < minumum_limit)
            {
                tbox.value = default_value;
            }

            tbox.minimum_value = minumum_limit;
            tbox.maximum_value = maximum_limit;
        }

        /// <summary>
        /// Needs the load in GetUnitData to have run first, since it reads ke, unitVersion, the
        /// voltages and doublePump; it then runs the AirToWater calculator on ke and records DCPXon
        /// and its messages.
        /// </summary>
        private void calcWorkingModes()
        {
            ISDIAGRAMS DatiInterpolazione;
            Aldenex.ChillerSelector.AirToWater AWCalc;
            Aldenex.ChillerSelector.AirToWater.UnitInfo ChillerMode = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo FreecoolingMode = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo RecoveryMode = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            // Curve data for this size and version; in this method it is used only for the cooling
            // K coefficient below.
            wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion,
                out DatiInterpolazione, "2", string.Empty);

            // COOLING DATA
            ChillerMode.WaterOut_temperature = COOLING_WATER_OUT;
            ChillerMode.DT = COOLING_WATER_DT;
            ChillerMode.DT_min = COOLING_WATER_DT_MIN;
            ChillerMode.DT_max = COOLING_WATER_DT_MAX;
            // With pumps, K comes from the curve data, using third index 2 for double pumps and 1
            // for single pumps; without pumps, the water exchanger's own K is used.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                if (doublePump)
                {
                    ChillerMode.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff(
                        (int)DatiInterpolazione.Curv.C[1, 1, 2],
                        DatiInterpolazione.Curv.C[1, 2, 2]);
                }
                else
                {
                    ChillerMode.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff(
                        (int)DatiInterpolazione.Curv.C[1, 1, 1],
                        DatiInterpolazione.Curv.C[1, 2, 1]);
                }
            }
            else
            {
                ChillerMode.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            ChillerMode.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            ChillerMode.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // The polynomial coefficients arrive already divided by 1000 by loadPolyData.
            ChillerMode.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            ChillerMode.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            ChillerMode.Capacity = ke.GeneralData.Cooling.Capacity;
            ChillerMode.Power = ke.GeneralData.Cooling.Power;
            ChillerMode.Current = ke.GeneralData.Cooling.Current;
            ChillerMode.Air_temperature = COOLING_AIR;
            // The points (4, 30) and (5, 20) are the same corners as the hidden dcp envelope built
            // in loadEnvelopes.
            ChillerMode.DCPsetpoint = Aldenex.ChillerSelector.Calculator.InterpolazioneLineare(
                new double[] { 4, 5 },
                new double[] { 30, 20 },
                ke.Results.Cooling.WaterExchanger.OutletTemperature);
            // This call also resets showValveChange and may raise it again.
            ChillerMode.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // FREE COOLING DATA
            FreecoolingMode.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            FreecoolingMode.Capacity = ke.GeneralData.FreeCooling.Capacity;
            FreecoolingMode.FanPower = ke.GeneralData.FreeCooling.Power;
            FreecoolingMode.Air_temperature = FREECOOLING_AIR;
            // Free-cooling mode takes the free-cooling water inlet value as its water temperature.
            FreecoolingMode.WaterOut_temperature = FREECOOLING_WATER_IN;
            FreecoolingMode.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            FreecoolingMode.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);

            // Without recovery, RecoveryMode stays default-constructed and is still passed to the
            // calculator.
            if (ke.Results.Recovery.ToDo)
            {
                // RECOVERY DATA
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // Partial recovery (heat_recovery D) supplies only capacity coefficients; any
                    // other recovery option gets both total capacity and total power coefficients.
                    RecoveryMode.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                }
                else
                {
                    RecoveryMode.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    RecoveryMode.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }

                RecoveryMode.Capacity = ke.GeneralData.Recovery.Capacity;
                RecoveryMode.Power = ke.GeneralData.Recovery.Power;

                RecoveryMode.WaterOut_temperature = RECOVERY_WATER_OUT;
                RecoveryMode.DT = RECOVERY_WATER_DT;
                RecoveryMode.DT_min = RECOVERY_WATER_DT_MIN;
                RecoveryMode.DT_max = RECOVERY_WATER_DT_MAX;
                RecoveryMode.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                RecoveryMode.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                RecoveryMode.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The third mode slot is passed as null for this family.
            AWCalc = new Aldenex.ChillerSelector.AirToWater(ChillerMode, FreecoolingMode, null, RecoveryMode, nominalVolt, unitVolt, ke.CalculationRule)
            {
                SkipStatusOnErrors = this.SkipStatusOnErrors
            };
            AWCalc.Run(ke);
            // Read after Run, so the calculator's outcome replaces the reset done in GetUnitData.
            DCPXon = AWCalc.IsDCPactive;
            ke.Messages.AddRange(AWCalc.Messages);
        }

        /// <summary>
        /// Picks a ten-term coefficient set by poly type, the version key and, for some types,
        /// application W, then divides every term by 1000. Types without a table here (the two
        /// ChillerMode types or any other value) return ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] polyCoeffs = new double[10];
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    // Version checks run in the order °, L, A, then any other version; application
                    // W swaps in its own set only within the A branch and the fallback branch.
                    if (unitConfig.IsValue("version", "°"))
                    {
                        polyCoeffs = new[] {
                            910.573828936842, 39.4172632310368, 1.72264724044849, 0.0324647070060892, 0.0655607107545135,
                            -0.218195489999296, 0.000929184515952791, -0.00168466260536238, -0.00646972644013111,
                            0.00138248252401091 };
                    }
                    else if (unitConfig.IsValue("version", "L"))
                    {
                        polyCoeffs = new[] {
                            1512.67127228789, 31.4862279099121, -61.1665940687261, -0.075838741306177, 0.374865863177398,
                            1.81086800780643, 0.00163795141863031, 0.00160934646922369, -0.00822379687114894,
                            -0.0194593726494384 };
                    }
                    else if (unitConfig.IsValue("version", "A"))
                    {
                        polyCoeffs = new[] {
                            1026.92884106, 35.1378401781765, -9.56874976721755, -0.0130272803931518, 0.371911714348145,
                            0.118529851547563, 0.00346587818536605, -0.000881790794017999, -0.0114630361957384,
                            -0.00182792055076223 };
                        // SWW heat pump (integrative solution)
                        if (unitConfig.IsValue("application", "W"))
                        {
                            polyCoeffs = new[] { 746.533713299085, 24.07667293851, -4.7019103372825, 0.512515524074986, -0.230715159027553,
                                -0.028556319427196, -0.00738771740237276, 0.000558848691974428, -0.0010753591322103, -4.10823883199894E-05 };
                        }
                    }
                    else
                    {
                        polyCoeffs = new[] {
                            1374.45242779214, 34.584787474914, -46.2960174448428, -0.0143852637717512, 0.190001450478415,
                            1.28613375737461, 0.00223298098082253, -0.00116632045467606, -0.00512953026306441,
                            -0.013434639910979 };
                        // SWW heat pump (integrative solution)
                        if (unitConfig.IsValue("application", "W"))
                        {
                            polyCoeffs = new[] {
                                738.570214237431, 24.6010435055121, -2.91078646671739, 0.515407521292313, -0.313733964852421,
                                -0.134278708093682, -0.00748542006732636, 0.000750324521021666, 0.00115345250758682, 0.00187363821579017 };
                        }
                    }
                    break;
                case ePolyType.CoolingAbsorbed:
                    if (unitConfig.IsValue("version", "°"))
                    {
                        polyCoeffs = new[] {
                            192.87866575026, 24.3211819966523, 36.9887316744247, -0.0793200579052777, -1.16197642909315,
                            -0.646459960789652, -0.00282564763642691, 0.00465243058705188, 0.0216550009152671,
                            0.00552234991043645 };
                    }
                    else if (unitConfig.IsValue("version", "L"))
                    {
                        polyCoeffs = new[] {
                            745.131262899454, 18.9648171032431, -27.1055786655268, -0.0557905063738006, -0.588668388269001,
                            1.48648883103854, -0.0016586437024868, 0.00265805898770007, 0.00981471135305475,
                            -0.0164265656714602 };
                    }
                    else if (unitConfig.IsValue("version", "A"))
                    {
                        polyCoeffs = new[] {
                            280.812572106942, 19.2201176868818, 27.478211851072, -0.191035992354478, -0.655584802391665,
                            -0.38827392831057, 0.00146705342913493, 0.00588147337128376, 0.0116868556432068,
                            0.00370299282099168 };
                        // SWW heat pump (integrative solution)
                        if (unitConfig.IsValue("application", "W"))
                        {
                            polyCoeffs = new[] { 482.974511696012, 5.34062861237904, 5.03941592194918, 0.188706991835966, -0.00301798429568868,
                                0.0746333612342905, -0.00148882391995643, 0.00235996692030845, 0.000926843726603211,
                                0.000814495470059449 };
                        }
                    }
                    else
                    {
                        polyCoeffs = new[] {
                            740.948896928711, 9.57485861275623, -21.287568245421, -0.0409157229169838, -0.00317932937249986,
                            1.12444081193672, 7.72294301416489E-06, 0.00108206035174359, 0.00148075034953104,
                            -0.0110127581569425};
                        // SWW heat pump (integrative solution)
                        if (unitConfig.IsValue("application", "W"))
                        {
                            polyCoeffs = new[] { 471.730724236199, 4.99209609463148, 3.20509142049048, 0.204130343613866, 0.0613510722237664,
                                0.185419116806756, -0.00159702860481231, 0.00209115585665152, -0.000548813695748113, -0.000879049852505502 };
                        }
                    }
                    break;
                case ePolyType.FreeCoolingCapacity_AirMode:
                    polyCoeffs = new[] {
                        -0.891937103556104, 75.3533806103411, -75.6161637151739, 0.0924619087628341, -0.22366754846486,
                        0.0967731468760868, 0.000345973684173168, 0.000295677152512164, 0.00416197391037648,
                        -0.00103706686687356 };
                    // SWW heat pump (integrative solution)
                    if (unitConfig.IsValue("application", "W"))
                    {
                        polyCoeffs = new[] { 66.2287007398701, 59.9285972623101, -71.0895214733603, 1.19220953873424, -0.826883381363269,
                            0.102293324496707, -0.0233420863358973, 0.0173016567917558, 0.00373104982008586, -0.00102309391000742 };
                    }
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    polyCoeffs = new[] {
                        3736.48538492631, -77.5177989697168, -25.5456216957933, -0.100658997622128, 1.98332653082614,
                        -0.520096371947085, 0.00366512333920468, -0.0110969387786174, -0.0107244897949145,
                        0.00951851851871983 };
                    break;
                case ePolyType.TotalRecoveryCapacity:
                    polyCoeffs = new[] {
                        2872.56141103457, 61.0106203732275, -138.819927237348, 3.09360118507716, -2.3687857276124,
                        3.32714278006636, -0.103298611047267, 0.00330357150937504, 0.0252857144227165, -0.0277777771852436 };
                    break;
                case ePolyType.TotalRecoveryAbsorbed:
                    polyCoeffs = new[] {
                        -2461.97863008539, -25.5390296573247, 209.107288809279, 0.279563492599098, 1.41178572476456,
                        -4.59619040971242, -0.0118634259095812, 0.00544642854772471, -0.0187142858313368, 0.0366666661555223 };
                    break;
                case ePolyType.FreeCoolingCapacity_ChillerMode:
                    break;
                case ePolyType.FreeCoolingAbsorbed_ChillerMode:
                    break;
            }
            // converting to kw
            for (int i = 0; i <= 9; i++)
            {
                // Indexes 0 to 9, so every array assigned above must hold at least ten terms.
                polyCoeffs[i] /= 1000;
            }
            return polyCoeffs;
        }

        /// <summary>
        /// Plumbing 00 returns at once, so no pump list is loaded, no currents are added and
        /// doublePump keeps its earlier value.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            // matching pumps
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null,
                unitConfig.GetKey("plumbing"), unitVolt);
            // Free cooling gets its own deep copy, so changes to one mode's pumps do not reach the
            // other.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum input current is added only when FLA or LRA already holds a
                // positive value, so a zero stays zero; e.g. an FLA of 100 with two 5 A pumps
                // becomes 110.
                if (ke.GeneralData.Electrics.FLA > 0) { ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.LRA > 0) { ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent; }
            }

            // These plumbing codes mark double-pump sets; any other code counts as a single pump.
            switch (unitConfig.GetKey("plumbing"))
            {
                case "PB":
                case "PD":
                case "PF":
                case "PH":
                case "PK":
                case "PO":
                case "PQ":
                    doublePump = true;
                    break;
                default:
                    doublePump = false;
                    break;
            }

            // Adds a non-clearable PumpMissedMatch message when no pumps matched, but loading
            // continues.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage()
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }

        /// <summary>
        /// Returns one free-cooling polygon, or two cooling polygons (a standard one and a hidden
        /// dcp one) with valve slicing; in each point, the first value is water temperature and the
        /// second is air temperature.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            List<Envelope> F1envelopes = new List<Envelope>();
            Envelope F1env;

            // Null when the application key has no entry in tValves, in which case no slicing
            // happens.
            ThermostaticValve valveInstalled = tValves.Find(unitConfig.GetKey("application"));

            // Reset on every cooling build. Only the slicing loop below can set it again.
            if (operationMode != eCalcWhere.FreeCooling) { showValveChange = false; }

            if (operationMode == eCalcWhere.FreeCooling)
            {
                F1env = new Envelope();

                // With the Setup values, the corners are (-2.5, -20), (-2.5, -4.5), (25, 23) and
                // (25, -20); the sloped top edge keeps air 2 degrees under the water inlet.
                F1env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                F1env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                F1env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                F1env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);

                F1env.LocalizationTag = "std";
                F1env.Type = Envelope.EnvelopeType.Standard;
                F1envelopes.Add(F1env, eCalcWhere.FreeCooling);
            }
            else
            {
                F1env = new Envelope();
                // Application W spans water 5 to 30, while other applications span -6 to 15; in
                // both, the top air limit depends on the size group.
                switch (unitConfig.GetKey("application"))
                {
                    case "W": // DHW application
                        switch (unitConfig.GetKey("size"))
                        {
                            case "2802":
                            case "5002": case "5202": case "5402": case "5702":
                                // Sizes 2802 and 5002 to 5702 top out at 44 air, matching the
                                // Checking limit in UpdateCoolTBS; other sizes reach 46.
                                F1env.Add(5, -10); F1env.Add(5, 44); F1env.Add(20, 44); F1env.Add(30, 38); F1env.Add(30, -10);
                                break;
                            default:
                                F1env.Add(5, -10); F1env.Add(5, 46); F1env.Add(20, 46); F1env.Add(30, 40); F1env.Add(30, -10);
                                break;
                        }
                        break;
                    default:
                        switch (unitConfig.GetKey("size"))
                        {
                            case "5002": case "5202": case "5402": case "5702":
                                // Sizes 5002 to 5702 peak at 44 and sizes 3002, 3202, 3402 and
                                // 1601 at 42, against 46 for all other sizes.
                                F1env.Add(-6, -10); F1env.Add(-6, 38); F1env.Add(4, 44); F1env.Add(7, 44); F1env.Add(15, 40); F1env.Add(15, -10);
                                break;
                            case "3002": case "3202": case "3402": case "1601":
                                F1env.Add(-6, -10); F1env.Add(-6, 36); F1env.Add(4, 42); F1env.Add(7, 42); F1env.Add(15, 38); F1env.Add(15, -10);
                                break;
                            default:
                                F1env.Add(-6, -10); F1env.Add(-6, 40); F1env.Add(4, 46); F1env.Add(7, 46); F1env.Add(15, 42); F1env.Add(15, -10);
                                break;
                        }
                        break;
                }
                F1env.LocalizationTag = "std";
                F1env.Type = Envelope.EnvelopeType.Standard;
                F1envelopes.Add(F1env, eCalcWhere.Cooling);

                // Hidden low-temperature envelope whose corners (4, 30) and (5, 20) are the points
                // used for the DCP setpoint in calcWorkingModes.
                F1env = new Envelope();
                F1env.Add(-6, -10);
                F1env.Add(-6, 30);
                F1env.Add(4, 30);
                F1env.Add(5, 20);
                F1env.Add(15, 20);
                F1env.Add(15, -10);

                F1env.LocalizationTag = "dcp";
                F1env.Type = Envelope.EnvelopeType.LowTemperature;
                F1env.Hide = true;
                F1envelopes.Add(F1env, eCalcWhere.Cooling);

                // add envelope slices
                foreach (var item in F1envelopes)
                {
                    // Slicing applies to both cooling envelopes. A valve X unit with a cooling
                    // outlet below the first slicer gets dashed, unfilled, unsliced envelopes and
                    // raises showValveChange; with ke null, the check is skipped and the envelopes
                    // are sliced.
                    if (valveInstalled != null && valveInstalled.Name == "X" && ke != null)
                    {
                        if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < valveInstalled.Slicers[0])
                        {
                            // slices must be skipped
                            item.BorderDashStyle = DashStyleType.Dash;
                            item.Fill = false;
                            // alert message must be shown
                            showValveChange = true;
                        }
                        else
                        {
                            item.SplitFromXvalue(valveInstalled.Slicers, valveInstalled.EnvelopeIndex);
                        }
                    }
                    else if (valveInstalled != null)
                    {
                        item.SplitFromXvalue(valveInstalled.Slicers, valveInstalled.EnvelopeIndex);
                    }
                }
            }
            return F1envelopes;
        }
    }
}
