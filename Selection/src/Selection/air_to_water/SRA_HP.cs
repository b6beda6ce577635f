/*
 * Rates a heating-only air-condensed heat pump from a commercial code: Init binds a configuration
 * engine and Setup fixes the heating limits, then GetUnitData parses the code, loads stored unit
 * data and runs the rating. Parsed data is cached in ke and keyed by oldComCode, so repeated calls
 * with the same code skip parsing and loading. calcWorkingModes feeds fixed polynomial
 * coefficients and one operating envelope into an AirToWater solver. calcPrev then reads a pump
 * curve and checks the resulting water flow. Results and messages come back to the caller through
 * the ref argument.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using Selection.air_to_water;
using System;
using System.Collections.Generic;
using static Aldenex.ChillerSelector.Calculator.sAWchiller;

namespace Selection.air_to_water
{
    class SRA_HP : _Base
    {
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "SRA";
            selType = sel_type;

            // Standalone mode: this class owns its engine, so it sets the engine's commercial code
            // itself in GetUnitData, UpdateOptions and GetEnvelopes.
            unitConfig = new ConfigEngine(unit_code);
            // Matching is bound only when the selection is a check of an existing code.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;
            Setup();
        }
        public override void Init(ConfigEngine engine)
        {
            unitCode = "SRA";
            // Maps the shared engine's BindToMatches flag to enum value 1 or 0, in place of a
            // selection type passed by the caller.
            selType = (eSelectionType)(engine.BindToMatches ? 1 : 0);

            unitConfig = engine;
            // A linked engine is shared, so every later method leaves its commercial code
            // untouched.
            isEngineLinked = true;

            Setup();
        }

        private string unitVersion;
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;

        /// <summary>
        /// These limits feed GetUnitData's reference conditions, calcWorkingModes and UpdateHeatDT,
        /// so they must be set before either runs. Example: outlet 45 and DT 5 give a reference
        /// inlet of 40.
        /// </summary>
        private void Setup()
        {
            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 40;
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
        /// Returns true when the rating ends without error messages; warnings alone still count as
        /// success.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: parsing and data loading are skipped and only
            // the calculation is repeated.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Passes the cached ke by ref; any messages it carries afterwards stop the
                    // call before recalculating.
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
                // New code: ke now refers to the caller's data, and oldComCode is set before
                // parsing; it is cleared again if parsing or loading fails below.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!this.isEngineLinked)
                    this.unitConfig.CommercialCode = ke.CommercialCode;

                // Reading the key triggers the parse, so the parsing-error check must come right
                // after it.
                ke.UnitSize = unitConfig.GetKey("size");

                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    // Clearing the cache key forces a full reparse on the next call.
                    oldComCode = string.Empty;
                    return false;
                }

                this.unitVersion = this.unitConfig.ReadDbSearchVersion();

                ke.ClearData();

                // Power option "M" selects 230 V; any other value, empty included, selects 400 V.
                // Unit and nominal voltages are always equal here.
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

                // Without stored unit data nothing can be rated; the message is not clearable, and
                // the code is forgotten so the next call loads it again.
                if (!ke.LoadOldValues(unitCode, unitVersion, "°"))
                {
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                // Wet bulb is taken as dry bulb minus 1, so 7 gives 6.
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Adds the "_SP" suffix only when technical-space dimensions are present.
                ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // A heater option of "R" fixes the electric heater power; otherwise it keeps
                // whatever ClearData and LoadOldValues left.
                if (unitConfig.IsValue("heaters", "R"))
                    ke.Results.ElectricHeaterPower = 11500;
            }

            // Runs on both the cached and the fresh path; calcPrev relies on the flow set by
            // calcWorkingModes.
            if (CalculateToo)
            {
                calcWorkingModes();
                calcPrev();
            }

            // The caller's reference now points at the cached object, so later edits through
            // either name are shared.
            unitDS = ke;

            return !ke.Messages.HasErrors();
        }
        /// <summary>
        /// Part-load rating is never offered for this unit.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// ctrls must hold at least two items: index 0 is treated as water inlet and index 1 as
        /// water outlet.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
                this.unitConfig.CommercialCode = commercial_code;

            UpdateHeatDT(ctrls[0], ctrls[1]);
        }
        /// <summary>
        /// When the codes match, and without a linked engine they always do after the assignment,
        /// the fixed envelope is returned and mode and parameters are ignored.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!this.isEngineLinked)
                this.unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes();

            return base.GetEnvelopes(commercialCode, mode, Array.Empty<double>());
        }

        /// <summary>
        /// Cache key for ke; empty means nothing valid is loaded.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Reused across calls; calcPrev resets it with Init before adding points.
        /// </summary>
        private PolyCalc polyfit = new PolyCalc();

        private void UpdateHeatDT(control_item tbox_win, control_item tbox_wout)
        {
            // High outlets force the widest temperature difference: outlet 65 gives inlet 55, a DT
            // of 10, equal to HEATING_WATER_DT_MAX.
            if (tbox_wout.value >= 60)
                tbox_win.value = tbox_wout.value - 10;
        }

        /// <summary>
        /// Describes only the heating side from stored exchanger data and the Setup constants, then
        /// runs the solver on ke and appends its messages after any existing ones.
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

            // The coefficient band depends on the dry temperature already held in ke.Results when
            // this runs, before the solver writes new results.
            HP.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            HP.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            HP.envelopes = loadEnvelopes();

            // Only the heating description is supplied; the other unit roles are passed as null.
            s = new AirToWater(null, null, HP, null, nominalVolt, unitVolt);
            s.SkipStatusOnErrors = this.SkipStatusOnErrors;
            s.Run(ke);

            ke.Messages.AddRange(s.Messages);
        }
        private void calcPrev()
        {
            double wf = 0;
            double press = 0;

            // Plumbing option "°" means no pump check: no pump lists are built and no pressure is
            // set.
            if (unitConfig.IsValue("plumbing", "°"))
                return;

            // PRESSIONI
            ke.Results.Cooling.Pumps.Add(new pumpData());

            // The cooling list gets one blank entry while the heating list is loaded for the
            // unit's size, plumbing and voltage.
            ke.Results.Heating.Pumps = LoadPumpList(this.unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);

            ISDIAGRAMS mydata;

            // On a failed curve read a generic message is added and the pressure check is skipped.
            if (!wLetturaCurva(this.unitCode, unitConfig.GetKey("size"), this.unitVersion, out mydata, "1"))
            {
                ke.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.Generic });
                return;
            }

            // Init clears the points of any earlier call before the three curve points are added.
            polyfit.Init();

            // UNITA' ARIA/ACQUA MODALITA' RISCALDAMENTO
            polyfit.XYAdd(mydata.Curv.C[1, 1, 1], mydata.Curv.C[1, 2, 1]);
            polyfit.XYAdd(mydata.Curv.C[1, 1, 2], mydata.Curv.C[1, 2, 2]);
            polyfit.XYAdd(mydata.Curv.C[1, 1, 3], mydata.Curv.C[1, 2, 3]);
            wf = ke.Results.Heating.WaterExchanger.Flow;
            // Out-of-range flows only add messages; the pressure is still computed and stored.
            if (wf < mydata.Curv.XMin[1])
                ke.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.MinWaterFlow_Pump });
            if (wf > mydata.Curv.XMax[1])
                ke.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.MaxWaterFlow_Pump });
            press = polyfit.RegVal(wf);
            // A negative pressure is reported as too much flow, yet the value is still stored.
            if (press < 0)
                ke.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.MaxWaterFlow_Pump });
            ke.Results.Heating.WaterExchanger.EffectivePressure = press;
        }

        /// <summary>
        /// Returns ten coefficients in three dry-temperature bands: below 2, from 2 up to and
        /// including 7, and above 7. Example: 7 takes the middle set and 7.5 the upper one. Any
        /// other type returns ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] r = new double[10];

            if (unitType == ePolyType.HeatingCapacity)
            {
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
                else 
                {
                    if (ke.Results.Heating.AirExchanger.DryTemperature <= 7)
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
            }
            else if (unitType == ePolyType.HeatingAbsorbed)
            {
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
                else 
                {
                    if (ke.Results.Heating.AirExchanger.DryTemperature <= 7)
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
            }
            // Every coefficient is divided by 1000, zeros included, before being returned.
            for (int i = 0; i <= 9; i++)
            {
                r[i] = r[i] / 1000;
            }
            return r;
        }

        /// <summary>
        /// One rectangle spans air -15 to 40 and water outlet 30 to 65, the same bounds Setup sets,
        /// and it is registered for heating only.
        /// </summary>
        private List<Envelope> loadEnvelopes()
        {
            List<Envelope> envelopes = new List<Envelope>();

            Envelope envelope = new Envelope();
            envelope.Add(-15, 30);
            envelope.Add(-15, 65);
            envelope.Add(40, 65);
            envelope.Add(40, 30);
            envelope.Type = Envelope.EnvelopeType.Standard;

            envelopes.Add(envelope, eCalcWhere.Heating);

            return envelopes;
        }
    }
}
