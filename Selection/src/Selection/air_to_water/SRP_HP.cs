/*
 * Selects and rates a heating-only air-to-water unit from its commercial code. One of the two Init
 * overloads must run first: it sets the configurator engine and the heating limits, and the rest
 * of the class reads both. GetUnitData parses the code, loads the stored unit data, sets the
 * supply voltage, reference conditions, drawing and heater power, then rates the unit through
 * AirToWater. The rating uses hard-coded polynomial sets picked by outdoor dry bulb and one fixed
 * envelope. The last code loaded successfully is held in oldComCode with its data in ke, so a
 * repeat call for the same code only recalculates.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using Selection.air_to_water;
using System.Collections.Generic;
using static Aldenex.ChillerSelector.Calculator.sAWchiller;
using System;

namespace Selection.air_to_water
{
    /// <summary>
    /// Same flow as SRA_HP with a wider air range and size-dependent heaters, but no pump pressure
    /// check.
    /// </summary>
    class SRP_HP : _Base
    {
        /// <summary>
        /// Standalone init with its own ConfigEngine; the commercial code is pushed into it on
        /// later calls.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // unitCode is the key that GetUnitData passes to LoadOldValues to fetch the stored
            // data for this unit.
            unitCode = "SRP";
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // The linked Init reads this flag back as the selection type, as 1 when set and 0 when
            // not.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Shared engine: isEngineLinked stops this class from overwriting the engine's commercial
        /// code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "SRP";
            // The selection type comes from the shared engine's BindToMatches flag: true gives
            // enum value 1, false gives 0.
            selType = (eSelectionType)(engine.BindToMatches ? 1 : 0);

            unitConfig = engine;
            isEngineLinked = true;

            // Setup runs on both init paths, so the limits and UnitInfo flags are the same
            // whichever overload is used.
            Setup();
        }

        /// <summary>
        /// unitVersion is read again on each fresh load and used both to load the stored data and
        /// to look up the version-specific data.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// unitVolt and nominalVolt are always assigned together in GetUnitData and both go to the
        /// AirToWater constructor.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;

        private void Setup()
        {
            // Air limits -20..42 must match the corners in loadEnvelopes.
            HEATING_AIR_MIN = -20;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7.0;
            HEATING_WATER_OUT_MIN = 30;
            HEATING_WATER_OUT_MAX = 65;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.HeatingOnly;
            UnitInfo.DisableEN14511 = true;
            UnitInfo.NotAllowedOperatingMode = UnitInfos.NotAllowedOperatingModes.Cooling;
        }

        /// <summary>
        /// A repeat of the same commercial code reuses cached ke and only recalculates.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // A cache hit needs the same code as the last fresh load that was not cleared again on
            // a failure.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes ke from the caller's data and keeps the pump list. Any message
                    // left in ke afterwards stops the call before calculating.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        // On this early return unitDS is not replaced by ke, so the messages are
                        // copied onto the caller's data.
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                ke = unitDS;
                // oldComCode is stored before parsing and cleared again if the code fails to
                // parse.
                oldComCode = unitDS.CommercialCode;

                if (!this.isEngineLinked)
                    this.unitConfig.CommercialCode = ke.CommercialCode;

                // The size key is read only after the new code is in the engine, so it belongs to
                // this code.
                ke.UnitSize = unitConfig.GetKey("size");

                // A parse error returns before ClearData and LoadOldValues, so the data already in
                // ke stays as it was.
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // The version is read only after a successful parse, and the LoadOldValues call
                // below depends on it.
                this.unitVersion = this.unitConfig.ReadDbSearchVersion();

                // ClearData runs before the voltage and data loading, so nothing from the previous
                // code remains.
                ke.ClearData();

                // Anything but "M" is rated at 400 V.
                if (unitConfig.GetKey("power_supply") == "M")
                {
                    unitVolt = 230;
                    nominalVolt = 230;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }

                // The message is not clearable, and oldComCode is reset so the next call tries to
                // load this code again.
                if (!ke.LoadOldValues(unitCode, unitVersion, "°"))
                {
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                // Reference conditions come from the Setup defaults: 7 dry bulb gives 6 wet bulb,
                // with outlet 45 and inlet 40.
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // Wet bulb is one degree below dry bulb; inlet is outlet minus delta T, e.g. 45 -
                // 5 = 40.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // With a non-empty technical space the name becomes
                // Square_RecessedFans_QEe_SP.jpg; otherwise the suffix is left out.
                ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Heater power is set only when the heaters key is "R", and only on a fresh load;
                // the cached path does not change it.
                if (unitConfig.IsValue("heaters", "R"))
                {
                    // Only sizes 10, 14 and 19 get a heater power; other sizes leave the value
                    // unchanged.
                    switch (unitConfig.GetKey("size"))
                    {
                        case "10": ke.Results.ElectricHeaterPower = 8200; break;
                        case "14": ke.Results.ElectricHeaterPower = 11500; break;
                        case "19": ke.Results.ElectricHeaterPower = 15500; break;
                    }
                }
            }

            // This class does no pump pressure step, so the rating from calcWorkingModes is the
            // whole calculation.
            if (CalculateToo)
                calcWorkingModes();

            // Gives the working copy back through the ref parameter on every path that gets this
            // far.
            unitDS = ke;

            // Returns false whenever ke's messages contain errors, including those added by
            // AirToWater during the rating.
            return !ke.Messages.HasErrors();
        }
        /// <summary>
        /// Part-load calculation is not offered for this unit.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// In standalone mode the engine takes the new code before the water limits are adjusted; a
        /// linked engine keeps its own code.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
                this.unitConfig.CommercialCode = commercial_code;

            // ctrls[0] is the inlet and ctrls[1] the outlet; at least two items are required.
            UpdateHeatDT(ctrls[0], ctrls[1]);
        }
        /// <summary>
        /// In standalone mode the code is pushed first, so the comparison below checks it against
        /// the value just set.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!this.isEngineLinked)
                this.unitConfig.CommercialCode = commercialCode;

            // The local envelope is returned only for the code this unit is bound to.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes();

            // Unlike the local path, the caller's mode and parameters are passed through unchanged
            // to the base.
            return base.GetEnvelopes(commercialCode, mode, parameters);
        }

        private string oldComCode = string.Empty;

        /// <summary>
        /// Below an outlet of 60 the inlet box is left as the user set it.
        /// </summary>
        private void UpdateHeatDT(control_item tbox_win, control_item tbox_wout)
        {
            // An outlet of 60 or more forces the inlet 10 below, e.g. 65 gives 55.
            if (tbox_wout.value >= 60)
                tbox_win.value = tbox_wout.value - 10;
        }

        /// <summary>
        /// Builds the heating-only input from the loaded GeneralData and the Setup defaults, then
        /// runs the rating on ke.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater s;

            AirToWater.UnitInfo HP = new AirToWater.UnitInfo();
            HP.Capacity = ke.GeneralData.Heating.Capacity;
            HP.Power = ke.GeneralData.Heating.Power;
            HP.Current = ke.GeneralData.Heating.Current;
            HP.Air_temperature = HEATING_AIR;
            HP.WaterOut_temperature = HEATING_WATER_OUT;
            HP.DT = HEATING_WATER_DT;
            HP.DT_min = HEATING_WATER_DT_MIN;
            HP.DT_max = HEATING_WATER_DT_MAX;
            HP.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            HP.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            HP.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // The band is chosen from ke.Results.Heating.AirExchanger.DryTemperature as it stands
            // before Run, both for capacity and for absorbed power.
            HP.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            HP.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            // The same envelope that GetEnvelopes returns is also given to the rating.
            HP.envelopes = loadEnvelopes();

            // Heating data goes in the third slot; the two voltages set in GetUnitData come last.
            s = new AirToWater(null, null, HP, null, nominalVolt, unitVolt);
            // The base class's SkipStatusOnErrors setting is forwarded so the rating handles
            // errors the same way.
            s.SkipStatusOnErrors = this.SkipStatusOnErrors;
            s.Run(ke);

            // The rating's messages are added to ke so the HasErrors check in GetUnitData sees
            // them.
            ke.Messages.AddRange(s.Messages);
        }

        /// <summary>
        /// Bands are below 2, 2 up to but not including 7, and 7 or more; an unknown type returns
        /// zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            // The array starts at all zeros, so a type that is neither heating capacity nor
            // absorbed power returns ten zeros after scaling.
            double[] r = new double[10];

            if (unitType == ePolyType.HeatingCapacity)
            {
                // Example: a dry bulb of 1.9 uses this set, 2 uses the middle set and 7 uses the
                // upper set.
                if (ke.Results.Heating.AirExchanger.DryTemperature < 2)
                {
                    r[0] = 7.048690649477560E+002;
                    r[1] = 1.577901110258710E+001;
                    r[2] = 3.766446032230910E+000;
                    r[3] = -2.508905182947890E-001;
                    r[4] = 9.772330364423420E-003;
                    r[5] = -6.618936360043230E-002;
                    r[6] = -2.062557692868640E-002;
                    r[7] = 1.868273399908340E-004;
                    r[8] = -5.674232513520440E-005;
                    r[9] = 4.126984125987580E-004;
                }
                else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                {
                    r[0] = 742.548111808386;
                    r[1] = -64.0145216598494;
                    r[2] = 5.35659089882849;
                    r[3] = 22.5554558506967;
                    r[4] = 0.578667753611077;
                    r[5] = -0.111517352725882;
                    r[6] = -1.60595238094958;
                    r[7] = -0.0218234027290041;
                    r[8] = -0.00418079096027965;
                    r[9] = 0.000777777777919267;
                }
                else
                {
                    r[0] = 7.358156357508080E+002;
                    r[1] = 2.208971828961960E+001;
                    r[2] = 7.469716555871460E+000;
                    r[3] = -4.220698811385870E-001;
                    r[4] = -4.046206071719140E-002;
                    r[5] = -1.280501660876890E-001;
                    r[6] = 7.227891156565620E-003;
                    r[7] = -2.320717651018280E-004;
                    r[8] = 5.161435314257900E-004;
                    r[9] = 7.222222224309680E-004;
                }
            }
            else if (unitType == ePolyType.HeatingAbsorbed)
            {
                // Absorbed power uses the same three bands as capacity, so both curves always come
                // from the same temperature range.
                if (ke.Results.Heating.AirExchanger.DryTemperature < 2)
                {
                    r[0] = 1.363286527795470E+003;
                    r[1] = 7.127826522136090E-001;
                    r[2] = -4.555119543674180E+001;
                    r[3] = -5.198306075486140E-001;
                    r[4] = -6.310182125349080E-002;
                    r[5] = 1.224923453505730E+000;
                    r[6] = -1.077301870516280E-002;
                    r[7] = 2.501205139450640E-003;
                    r[8] = 1.189586114800260E-003;
                    r[9] = -7.142857142939340E-003;
                }
                else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                {
                    r[0] = 1633.84647707429;
                    r[1] = -81.1867092665107;
                    r[2] = -56.7189526761507;
                    r[3] = 7.20270997749473;
                    r[4] = 2.34488995615156;
                    r[5] = 1.35687651324805;
                    r[6] = -0.314285714230842;
                    r[7] = -0.0554827709935072;
                    r[8] = -0.0163518966904153;
                    r[9] = -0.00755555555511102;
                }
                else
                {
                    r[0] = 1.043226890621370E+003;
                    r[1] = 5.157339365832020E+001;
                    r[2] = -3.961273606459190E+001;
                    r[3] = -1.083728519009490E+000;
                    r[4] = -8.009073224429320E-001;
                    r[5] = 1.236009688607470E+000;
                    r[6] = 8.869047618860040E-003;
                    r[7] = 8.688856094689230E-003;
                    r[8] = 3.386770544631810E-003;
                    r[9] = -7.555555555503370E-003;
                }
            }
            // Coefficients are scaled down by 1000 before use, e.g. 1633.8 becomes 1.6338.
            for (int i = 0; i <= 9; i++)
            {
                r[i] = r[i] / 1000;
            }
            return r;
        }

        /// <summary>
        /// One standard heating envelope with corners at air -20 and 42 and water 30 and 65.
        /// </summary>
        private List<Envelope> loadEnvelopes()
        {
            // A new list is built on every call, so callers can change the result without
            // affecting later calls.
            List<Envelope> envelopes = new List<Envelope>();

            Envelope envelope = new Envelope();
            envelope.Add(-20, 30);
            envelope.Add(-20, 65);
            envelope.Add(42, 65);
            envelope.Add(42, 30);
            envelope.Type = Envelope.EnvelopeType.Standard;

            // The envelope is registered for heating only, which matches the cooling mode blocked
            // in Setup.
            envelopes.Add(envelope, eCalcWhere.Heating);

            return envelopes;
        }
    }
}
