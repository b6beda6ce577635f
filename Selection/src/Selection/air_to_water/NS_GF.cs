/*
 * Configures and calculates one air-cooled glycol-free chiller unit, coded "NS", for the selection
 * program. Init builds or adopts a configuration engine, and Setup fixes the temperature limits,
 * defaults and thermostatic valve table. GetUnitData parses a commercial code only when it changes
 * and fills the shared data set ke with reference temperatures, pumps and voltages.
 * calcWorkingModes then feeds cooling, free-cooling and recovery inputs (polynomials, K
 * coefficients, envelopes) to the AirToWater calculation. loadEnvelopes sets showValveChange,
 * which GetNotes later reads, so notes reflect the latest cooling calculation. Init must run
 * before any other call.
 */
using Aldenex.Configurator;
using System;
using System.Collections.Generic;
using static zentaVio.Generic;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    /// <summary>
    /// Holds state across calls: the last parsed commercial code, the voltages, the pump flag and
    /// the valve table. Each one feeds the next GetUnitData or calculation.
    /// </summary>
    internal class NS_GF : _Base
    {
        /// <summary>
        /// Commercial code last parsed by GetUnitData. It is reset to empty when parsing or data
        /// loading fails, so the next call parses again instead of reusing a half-loaded ke.
        /// </summary>
        string oldComCode = String.Empty;
        /// <summary>
        /// Data version read from the engine after parsing. It is passed to LoadOldValues and
        /// wLetturaCurva so both read the same data version.
        /// </summary>
        string unitVersion;
        /// <summary>
        /// Set from the power_supply key in GetUnitData and passed to the pump list and the
        /// AirToWater calculation. nominalVolt is 400 in every branch.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        eSelectionType selType;
        /// <summary>
        /// Set by loadPlumbingData from the plumbing code. calcWorkingModes uses it to pick curve
        /// column 2 instead of 1 for the K coefficient. For plumbing "00" it keeps its previous
        /// value.
        /// </summary>
        bool doublePump;
        /// <summary>
        /// Valves are looked up by the "application" key. Their Slicers give water-out limits in
        /// UpdateCoolTWout and split points in loadEnvelopes.
        /// </summary>
        Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();
        bool showValveChange;
        #region Public Methods

        /// <summary>
        /// Standalone use: builds a private engine for the unit code. BindToMatches is true only
        /// for Checking selections. Because the engine is not linked, later methods write each
        /// incoming commercial code into it themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NS";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Shared-engine use: the selection type is cast from the engine's BindToMatches (1 when
        /// true, 0 when false). isEngineLinked stops this class from ever overwriting the engine's
        /// commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NS";
            this.selType = (eSelectionType)(engine.BindToMatches ? 1 : 0);
            this.unitConfig = engine;
            this.isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Called by both Init overloads. It sets the operating limits and defaults that the
        /// update, envelope and calculation methods read later.
        /// </summary>
        void Setup()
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

            // Free-cooling water-in limits derive from the cooling limits: min -6 + 3.5 = -2.5,
            // max 15 + 10 = 25.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;

            FREECOOLING_AIR_MIN = -20;
            // With the values above, 25 - 2 gives an air maximum of 23, which is also the top
            // corner of the free-cooling envelope.
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            FREECOOLING_GLYCOLFREE_GLYCOL = 30;
            // This percentage is passed to the AirToWater constructor in calcWorkingModes.
            GlycolFreeSidePercentage = FREECOOLING_GLYCOLFREE_GLYCOL;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 50;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.GlycolFree;

            // Cleared here so no valve note shows before a cooling envelope has been built.
            showValveChange = false;
            // One valve each for applications °, X, Y and W. Other application values, such as Z,
            // find no valve.
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("X", 4, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("Y", 4, 0));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("W", 5, 1));
        }

        /// <summary>
        /// A repeat call with the cached commercial code reuses ke without reparsing. A new code
        /// adopts unitDS as ke, parses it and reloads data, pumps and reference temperatures. Both
        /// paths then zero the glycol and, when CalculateToo is true, run the recovery check and
        /// calcWorkingModes. The caller gets ke back through unitDS. The result is true when ke
        /// holds no error messages.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // UpdateOptions and GetEnvelopes may have put another code into an unlinked engine
                // since the last call, so the cached code is written back before calculating.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    // On this path any message at all stops the call, not only errors as in the
                    // final return. The messages are handed to the caller.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here ke is the caller's object, so all loading below writes straight into
                // it.
                ke = unitDS;
                // The cache is set before parsing and cleared again on either failure below.
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = unitConfig.GetKey("size");

                // A parse error leaves the cache empty and returns false with no calculation.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { oldComCode = String.Empty; return false; }

                unitVersion = unitConfig.ReadDbSearchVersion();

                // Defaults change with the application. W sets free-cooling water in to 25,
                // free-cooling air to 12 and cooling water out to 20; others use 15, 2 and 7. Both
                // branches assign all three, so values from a previously parsed code never linger.
                if (unitConfig.IsValue("application", "W"))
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

                // Power supply "2" or "4" gives a 230 V unit, "5" or "9" gives 500 V, and anything
                // else gives 400 V.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        this.unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "5":
                    case "9":
                        this.unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        this.unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }


                // A load failure adds a non-clearable DataLoading message and clears the cache so
                // the code is retried next time.
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null, null))
                {
                    ke.Messages.Add(new CalculationMessage { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = String.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet reference is outlet plus delta T: 7 + 5 = 12, or 20 + 5 = 25 for
                // application W.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
                // The "_SP" suffix is appended only when the technical space is not empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format(@"Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? string.Empty : @"_SP");

                // Runs after ClearData and LoadOldValues, because it adds pump currents to the
                // electrical data already in ke.
                loadPlumbingData();

                // Coil R or S, and fan group J, each zero both weights.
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
            } //if (oldComCode == unitDS.CommercialCode)

            // Set on both paths, so cooling and free-cooling always go into the calculation with
            // 0% ethylene glycol.
            ke.Results.Cooling.WaterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
            ke.Results.Cooling.WaterExchanger.Glycol = 0;
            ke.Results.FreeCooling.WaterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
            ke.Results.FreeCooling.WaterExchanger.Glycol = 0;

            // Only calcWorkingModes sets this flag back to true. When CalculateToo is false it
            // stays false.
            this.DCPXon = false;
            if (CalculateToo)
            {
                // Partial recovery D with application Y or Z needs a recovery inlet of at least
                // 35. For example, 34 adds an error to unitDS and stops before calculating, while
                // 35 passes with a reminder note.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage { @where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else
                        {
                            ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                        }
                    }
                }

                // Runs only after the recovery check has passed.
                calcWorkingModes();
            } //if (CalculateToo)
            // The caller's reference now points at ke, including any messages the calculation
            // added.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        public override bool hasFanSpeedControl()
        {
            // Fan speed control is reported for fan group J or version E.
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "E"); // AOQ + QE
        }

        /// <summary>
        /// Assumes ctrls holds at least two items: index 0 is the cooling air temperature box and
        /// index 1 is the cooling water-out box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// An unlinked engine takes the requested code first, so the comparison holds and local
        /// envelopes are built. A linked engine showing another code falls back to the base class,
        /// and the extra parameters are not passed on.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns an empty list before any GetUnitData has set ke, and whenever warningOnly is
        /// false.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var e = new List<baseElement>();
            if (ke == null)
                return e;

            if (warningOnly)
            {
                // Same recovery and application condition as the inlet check in GetUnitData.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        e.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                // showValveChange is set by the most recent cooling loadEnvelopes call, so this
                // note follows the last cooling envelope built.
                if (showValveChange)
                    e.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
            }

            return e;
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Sets the air temperature box limits. A value outside them is reset to the default 35,
        /// not clamped: 50 becomes 35, while 40 is kept.
        /// </summary>
        void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double TBSmin = COOLING_AIR_MIN;
            double TBSmax = COOLING_AIR_MAX;
            double TBS = COOLING_AIR;

            // Rounding to 5 decimals keeps tiny float noise from pushing a limit value out of
            // range.
            double originalValue = Math.Round(tbox.value, 5);

            // Under this condition the upper limit drops from 46 to 44, matching the 44 °C
            // envelope tops used for sizes 2802 and 5002 to 5702.
            if (selType == eSelectionType.Checking && unitConfig.IsValue("application", "W") & selType == eSelectionType.Checking && unitConfig.IsSizeEqualTo("2802") | unitConfig.IsSizeEqualToOrGreaterThan("5002") & unitConfig.IsSizeEqualToOrLessThan("5702"))
            {
                TBSmax = 44;
            }

            if (originalValue < TBSmin | originalValue > TBSmax)
                tbox.value = TBS;

            tbox.minimum_value = TBSmin;
            tbox.maximum_value = TBSmax;
        }

        /// <summary>
        /// Sets the water-out limits. They are tightened only for Checking selections, depending on
        /// the application. An out-of-range value gets the default: for example, with no Checking,
        /// 16 lies outside -6..15 and becomes 7.
        /// </summary>
        void UpdateCoolTWout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double TWoutmin = COOLING_WATER_OUT_MIN;
            double TWoutmax = COOLING_WATER_OUT_MAX;
            double TWout = COOLING_WATER_OUT;

            double originalValue = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                if (unitConfig.IsValue("application", "°"))
                {
                    TWoutmin = 4;
                }

                if (unitConfig.IsValue("application", "W"))
                {
                    // For application W, the valve's first slicer becomes the minimum, with
                    // maximum 30 and default 20. The W valve is always registered in Setup.
                    TWoutmin = tValves.Find("W").Slicers[0];
                    TWoutmax = 30;
                    TWout = 20;
                }

                if (unitConfig.IsValue("application", "Y"))
                {
                    // For application Y, the valve's first slicer is both the maximum and the
                    // default.
                    TWoutmax = tValves.Find("Y").Slicers[0];
                    TWout = TWoutmax;
                }
            }

            if (originalValue < TWoutmin | originalValue > TWoutmax)
                tbox.value = TWout;

            tbox.minimum_value = TWoutmin;
            tbox.maximum_value = TWoutmax;
        }

        /// <summary>
        /// Needs ke loaded and doublePump set by GetUnitData. It builds cooling, free-cooling and
        /// recovery inputs, runs the calculation on ke, then copies the DCP state and messages
        /// back.
        /// </summary>
        void calcWorkingModes()
        {
            ISDIAGRAMS PolyCGW;
            // The curve data read here supplies the C entries for the pump K coefficient below.
            wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out PolyCGW, "2", string.Empty);

            // MODALITA' RAFFREDDAMENTO
            Aldenex.ChillerSelector.AirToWater.UnitInfo aw = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo fc = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo hr = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            aw.WaterOut_temperature = COOLING_WATER_OUT;
            aw.DT = COOLING_WATER_DT;
            aw.DT_min = COOLING_WATER_DT_MIN;
            aw.DT_max = COOLING_WATER_DT_MAX;

            // With pumps, K comes from curve entries C[1,1,n] and C[1,2,n], where n is 2 for
            // double pumps and 1 otherwise. Without pumps, the exchanger's own K is used.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                if (doublePump)
                {
                    aw.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)PolyCGW.Curv.C[1, 1, 2], PolyCGW.Curv.C[1, 2, 2]);
                }
                else
                {
                    aw.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)PolyCGW.Curv.C[1, 1, 1], PolyCGW.Curv.C[1, 2, 1]);
                }
            }
            else
            {
                aw.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            aw.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            aw.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // Each coefficient array arrives from loadPolyData already divided by 1000.
            aw.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            aw.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            aw.Capacity = ke.GeneralData.Cooling.Capacity;
            aw.Power = ke.GeneralData.Cooling.Power;
            aw.Current = ke.GeneralData.Cooling.Current;

            aw.Air_temperature = COOLING_AIR;
            // The DCP setpoint is taken from x points 4 and 5 against y points 30 and 20,
            // evaluated at the cooling outlet temperature.
            aw.DCPsetpoint = Aldenex.ChillerSelector.Calculator.InterpolazioneLineare(new double[] { 4, 5 }, new double[] { 30, 20 }, ke.Results.Cooling.WaterExchanger.OutletTemperature);

            // This call also resets and may set showValveChange, so GetNotes follows this
            // calculation.
            aw.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // MODALITA' FREECOOLING
            fc.Kcoefficient = double.NaN;
            // Free cooling uses the free-cooling water-in temperature as its water temperature,
            // and reuses the cooling K coefficient.
            fc.Capacity = ke.GeneralData.FreeCooling.Capacity;
            fc.Power = ke.GeneralData.FreeCooling.Power;
            fc.Air_temperature = FREECOOLING_AIR;
            fc.WaterOut_temperature = FREECOOLING_WATER_IN;
            fc.Kcoefficient = aw.Kcoefficient;
            fc.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            // The free-cooling envelope call leaves showValveChange unchanged.
            fc.envelopes = loadEnvelopes(eCalcWhere.FreeCooling); ;

            // Recovery inputs are filled only when recovery is requested. Partial recovery D gets
            // capacity coefficients only, while other recovery gets both capacity and absorbed
            // coefficients. Otherwise hr stays empty but is still passed on.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    hr.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                }
                else
                {
                    hr.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    hr.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }
                hr.Capacity = ke.GeneralData.Recovery.Capacity;
                hr.Power = ke.GeneralData.Recovery.Power;
                hr.WaterOut_temperature = RECOVERY_WATER_OUT;
                hr.DT = RECOVERY_WATER_DT;
                hr.DT_min = RECOVERY_WATER_DT_MIN;
                hr.DT_max = RECOVERY_WATER_DT_MAX;
                hr.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                hr.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                hr.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            var o = new Aldenex.ChillerSelector.AirToWater(aw, fc, null, hr, GlycolFreeSidePercentage, 0, nominalVolt, unitVolt, ke.CalculationRule);
            // Copies this class's error-status setting into the calculation object.
            o.SkipStatusOnErrors = this.SkipStatusOnErrors;
            o.Run(ke);

            this.DCPXon = o.IsDCPactive;
            // The messages are appended to ke, so the HasErrors check at the end of GetUnitData
            // sees them.
            ke.Messages.AddRange(o.Messages);
        }

        /// <summary>
        /// Picks a ten-coefficient array by polynomial type and, for cooling, by the version and
        /// application keys, then scales it by 1/1000. For example, a leading 910.573828936842
        /// becomes 0.910573828936842. Types with no case body, and the default, return ten zeros.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            double[] a = new double[10];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    // Version checks run in order: °, then L, then A, then everything else. Inside
                    // the A and fallback branches, application W replaces the array that was just
                    // set.
                    if (unitConfig.IsValue("version", "°"))
                    {
                        a = new[] { 910.573828936842, 39.4172632310368, 1.72264724044849, 0.0324647070060892, 0.0655607107545135, -0.218195489999296, 0.000929184515952791, -0.00168466260536238, -0.00646972644013111, 0.00138248252401091 };
                    }
                    else if (unitConfig.IsValue("version", "L")) // not used for NS
                    {
                        a = new[] { 1512.67127228789, 31.4862279099121, -61.1665940687261, -0.075838741306177, 0.374865863177398, 1.81086800780643, 0.00163795141863031, 0.00160934646922369, -0.00822379687114894, -0.0194593726494384 };
                    }
                    else if (unitConfig.IsValue("version", "A")) // LN, LW, NS, NW
                    {
                        a = new[] { 1026.92884106, 35.1378401781765, -9.56874976721755, -0.0130272803931518, 0.371911714348145, 0.118529851547563, 0.00346587818536605, -0.000881790794017999, -0.0114630361957384, -0.00182792055076223 };
                        if (unitConfig.IsValue("application", "W")) // LW, NW
                        {
                            a = new[] { 746.533713299085, 24.07667293851, -4.7019103372825, 0.512515524074986, -0.230715159027553, -0.028556319427196, -0.00738771740237276, 0.000558848691974428, -0.0010753591322103, -4.10823883199894E-05 };
                        }
                    }
                    else // not used for NS
                    {
                        a = new[] { 1374.45242779214, 34.584787474914, -46.2960174448428, -0.0143852637717512, 0.190001450478415, 1.28613375737461, 0.00223298098082253, -0.00116632045467606, -0.00512953026306441, -0.013434639910979 };
                        if (unitConfig.IsValue("application", "W")) // not used for NS
                        {
                            a = new[] { 738.570214237431, 24.6010435055121, -2.91078646671739, 0.515407521292313, -0.313733964852421, -0.134278708093682, -0.00748542006732636, 0.000750324521021666, 0.00115345250758682, 0.00187363821579017 };
                        }
                    }
                    break;

                // Same version and application order as cooling capacity, with absorbed-power
                // arrays.
                case ePolyType.CoolingAbsorbed:
                    if (unitConfig.IsValue("version", "°"))
                    {
                        a = new[] { 192.87866575026, 24.3211819966523, 36.9887316744247, -0.0793200579052777, -1.16197642909315, -0.646459960789652, -0.00282564763642691, 0.00465243058705188, 0.0216550009152671, 0.00552234991043645 };
                    }
                    else if (unitConfig.IsValue("version", "L")) // not used for NS
                    {
                        a = new[] { 745.131262899454, 18.9648171032431, -27.1055786655268, -0.0557905063738006, -0.588668388269001, 1.48648883103854, -0.0016586437024868, 0.00265805898770007, 0.00981471135305475, -0.0164265656714602 };
                    }
                    else if (unitConfig.IsValue("version", "A")) // LN, LW, NW
                    {
                        a = new[] { 280.812572106942, 19.2201176868818, 27.478211851072, -0.191035992354478, -0.655584802391665, -0.38827392831057, 0.00146705342913493, 0.00588147337128376, 0.0116868556432068, 0.00370299282099168 };
                        if (unitConfig.IsValue("application", "W")) // LW, NW
                        {
                            a = new[] { 482.974511696012, 5.34062861237904, 5.03941592194918, 0.188706991835966, -0.00301798429568868, 0.0746333612342905, -0.00148882391995643, 0.00235996692030845, 0.000926843726603211, 0.000814495470059449 };
                        }
                    }
                    else // not used for NS
                    {
                        a = new[] { 740.948896928711, 9.57485861275623, -21.287568245421, -0.0409157229169838, -0.00317932937249986, 1.12444081193672, 7.72294301416489E-06, 0.00108206035174359, 0.00148075034953104, -0.0110127581569425 };
                        if (unitConfig.IsValue("application", "W")) // not used for NS
                        {
                            a = new[] { 471.730724236199, 4.99209609463148, 3.20509142049048, 0.204130343613866, 0.0613510722237664, 0.185419116806756, -0.00159702860481231, 0.00209115585665152, -0.000548813695748113, -0.000879049852505502 };
                        }
                    }
                    break;

                case ePolyType.FreeCoolingCapacity_AirMode:
                    // Free cooling has one array, replaced when the application is W.
                    a = new[] { -0.891937103556104, 75.3533806103411, -75.6161637151739, 0.0924619087628341, -0.22366754846486, 0.0967731468760868, 0.000345973684173168, 0.000295677152512164, 0.00416197391037648, -0.00103706686687356 };
                    if (unitConfig.IsValue("application", "W"))
                    {
                        a = new[] { 66.2287007398701, 59.9285972623101, -71.0895214733603, 1.19220953873424, -0.826883381363269, 0.102293324496707, -0.0233420863358973, 0.0173016567917558, 0.00373104982008586, -0.00102309391000742 };
                    }
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    a = new[] { 3736.48538492631, -77.5177989697168, -25.5456216957933, -0.100658997622128, 1.98332653082614, -0.520096371947085, 0.00366512333920468, -0.0110969387786174, -0.0107244897949145, 0.00951851851871983 };
                    break;

                case ePolyType.TotalRecoveryCapacity:
                    a = new[] { 2872.56141103457, 61.0106203732275, -138.819927237348, 3.09360118507716, -2.3687857276124, 3.32714278006636, -0.103298611047267, 0.00330357150937504, 0.0252857144227165, -0.0277777771852436 };
                    break;

                case ePolyType.TotalRecoveryAbsorbed:
                    a = new[] { -2461.97863008539, -25.5390296573247, 209.107288809279, 0.279563492599098, 1.41178572476456, -4.59619040971242, -0.0118634259095812, 0.00544642854772471, -0.0187142858313368, 0.0366666661555223 };
                    break;
                case ePolyType.FreeCoolingCapacity_ChillerMode:
                    break;
                case ePolyType.FreeCoolingAbsorbed_ChillerMode:
                    break;
                default:
                    break;
            }

            // The loop assumes exactly ten entries, which every array here has.
            for (int i = 0; i <= 9; i++)
            {
                a[i] = a[i] / 1000;
            }

            return a;
        }

        /// <summary>
        /// Plumbing "00" returns at once, leaving the pump list and doublePump untouched. Otherwise
        /// it loads pumps for this size, plumbing and unit voltage. Each pump's maximum input
        /// current is added to FLA and LRA only when they are already positive: FLA 100 with two 5
        /// A pumps gives 110, while 0 stays 0.
        /// </summary>
        void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00")) return;

            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);

            foreach (var item in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += item.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += item.MaximumInputCurrent;
            }

            // These seven plumbing codes mark a double-pump set.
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

            // A non-clearable message is added when the loaded pumps do not match.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Free cooling gets one standard quadrilateral. Every other mode gets a standard cooling
        /// polygon, chosen by application and size, plus a hidden low-temperature polygon. Both
        /// cooling shapes may then be dashed or split by the application's valve.
        /// </summary>
        List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            var envs = new List<Aldenex.ChillerSelector.Calculator.Envelope>();
            Aldenex.ChillerSelector.Calculator.Envelope env;
            // Looked up before branching, but only the cooling branch uses it.
            Aldenex.ChillerSelector.Calculator.ThermostaticValve tValve = tValves.Find(unitConfig.GetKey("application"));

            // Reset on every cooling call, so only a cooling envelope built with valve X can turn
            // the valve note on.
            if (operationMode != eCalcWhere.FreeCooling)
                showValveChange = false;
            if (operationMode == eCalcWhere.FreeCooling)
            {
                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                // Points are (water in, air). With the Setup values they are (-2.5,-20),
                // (-2.5,-4.5), (25,23) and (25,-20).
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                env.LocalizationTag = "std";
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                envs.Add(env, eCalcWhere.FreeCooling);
            }
            else
            {
                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                // For application W, sizes 2802 and 5002 to 5702 top out at 44 and 38 instead of
                // 46 and 40, in line with the 44 limit in UpdateCoolTBS.
                if (unitConfig.IsValue("application", "W"))
                {
                    switch (unitConfig.GetKey("size"))
                    {
                        case "2802":
                        case "5002":
                        case "5202":
                        case "5402":
                        case "5702":
                            env.Add(5, -10);
                            env.Add(5, 44);
                            env.Add(20, 44);
                            env.Add(30, 38);
                            env.Add(30, -10);
                            break;
                        default:
                            env.Add(5, -10);
                            env.Add(5, 46);
                            env.Add(20, 46);
                            env.Add(30, 40);
                            env.Add(30, -10);
                            break;
                    }
                }
                else
                {
                    // Water spans -6 to 15, matching the water-out limits. The air tops are 44 for
                    // sizes 5002 to 5702, 42 for 3002, 3202, 3402 and 1601, and 46 for all others.
                    switch (unitConfig.GetKey("size"))
                    {
                        case "5002":
                        case "5202":
                        case "5402":
                        case "5702":
                            env.Add(-6, -10);
                            env.Add(-6, 38);
                            env.Add(4, 44);
                            env.Add(7, 44);
                            env.Add(15, 40);
                            env.Add(15, -10);
                            break;
                        case "3002":
                        case "3202":
                        case "3402":
                        case "1601":
                            env.Add(-6, -10);
                            env.Add(-6, 36);
                            env.Add(4, 42);
                            env.Add(7, 42);
                            env.Add(15, 38);
                            env.Add(15, -10);
                            break;
                        default:
                            env.Add(-6, -10);
                            env.Add(-6, 40);
                            env.Add(4, 46);
                            env.Add(7, 46);
                            env.Add(15, 42);
                            env.Add(15, -10);
                            break;
                    }
                }

                env.LocalizationTag = "std";
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                envs.Add(env, eCalcWhere.Cooling);

                // A hidden low-temperature envelope tagged "dcp". It allows air up to 30 below a
                // water temperature of 4 and air up to 20 from 5 on.
                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                env.Add(-6, -10);
                env.Add(-6, 30);
                env.Add(4, 30);
                env.Add(5, 20);
                env.Add(15, 20);
                env.Add(15, -10);
                env.LocalizationTag = "dcp";
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
                env.Hide = true;
                envs.Add(env, eCalcWhere.Cooling);


                // An application without a valve (Z) leaves tValve null and the envelopes unsplit.
                if (tValve != null)
                foreach (var item in envs)
                {
                    // For valve X, with ke loaded, a cooling outlet below the valve's first slicer
                    // marks every envelope as dashed and unfilled and turns on the valve note,
                    // instead of splitting. Otherwise each envelope is split at the valve slicers
                    // using its envelope index.
                    if (tValve.Name == "X" && ke != null)
                    {
                        if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < tValve.Slicers[0])
                        {
                            item.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                            item.Fill = false;
                            showValveChange = true;
                        }
                        else
                        {
                            item.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
                        }
                    }
                    else
                    {
                        item.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
                    }
                }
            }
            return envs;
        }

        #endregion
    }
}
