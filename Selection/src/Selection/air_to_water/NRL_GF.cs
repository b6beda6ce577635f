/*
 * Sets up and calculates a glycol-free, air-cooled chiller with free cooling, from a commercial
 * code read through a configuration engine. One Init overload must run first: it stores the engine
 * and selection type, and Setup fixes the temperature limits and registers three thermostatic
 * valves. GetUnitData fills the shared data set ke from the database only when the commercial code
 * changes. It then resets the water-side glycol and, if asked, runs calcWorkingModes, which feeds
 * polynomial coefficients and envelopes to the calculation engine. loadEnvelopes builds the
 * operating envelopes split by valve, and sets showValveChange, which GetNotes reads for its
 * warning.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using System;
using System.Collections.Generic;
using System.Linq;
using static zentaVio.Generic;
using PageDocument.Charting;
using static PageDocument.Document;
using Aldenex.Configurator;


namespace Selection.air_to_water
{
    class NRL_GF : _Base
    {
        /// <summary>
        /// Commercial code whose data is held in ke. It starts empty and is emptied again whenever
        /// loading fails, so the next call with that code reloads.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Holds the three valves registered in Setup. They are looked up by the "application" key
        /// value in UpdateCoolTwout and loadEnvelopes.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Database version read during loading and needed later by calcWorkingModes for the curve
        /// lookup, so a successful load must come before any calculation.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Both voltages are set together during loading: 230 when the power_supply key is "1",
        /// otherwise 400.
        /// </summary>
        private Int32 unitVolt;
        private Int32 nominalVolt;
        /// <summary>
        /// Decides whether UpdateCoolTwout applies the application-specific outlet temperature
        /// limits, which it does only in Checking mode.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Set only by loadEnvelopes in cooling mode and reset at the start of every loadEnvelopes
        /// call, so it reflects the latest envelope build.
        /// </summary>
        bool showValveChange;

        /// <summary>
        /// The engine is created here and is not linked, so GetUnitData, UpdateOptions and
        /// GetEnvelopes each push the commercial code they receive into it. BindToMatches is on
        /// only for Checking.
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
        /// Uses an engine owned elsewhere: the selection type follows its BindToMatches flag, and
        /// being linked makes the other methods leave its commercial code untouched.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NRL";
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// The free-cooling limits are derived from the cooling ones. With these values the water
        /// inlet range is -8+3 = -5 to 18+10 = 28, and the air maximum is 28-2 = 26.
        /// </summary>
        void Setup()
        {
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 44;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;

            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            FREECOOLING_GLYCOLFREE_GLYCOL = 30;
            // This percentage is passed to the calculation engine as the glycol of the
            // free-cooling side, while both water exchangers are set to zero glycol in
            // GetUnitData.
            GlycolFreeSidePercentage = FREECOOLING_GLYCOLFREE_GLYCOL;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.GlycolFree;

            showValveChange = false;

            // Valve names are matched against the "application" key value; each valve supplies the
            // Slicers and EnvelopeIndex that are read later.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        /// <summary>
        /// Has two paths. If the code matches the cached one, the cached data is reused. Otherwise
        /// ke takes the caller's data set and is loaded, sized and given its reference conditions,
        /// pumps and drawing. Both paths end with the glycol reset, the optional calculation, and
        /// ke being handed back through unitDS.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, Boolean CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // If the copy leaves messages in ke, they are returned at once and neither the
                    // glycol reset nor the calculation runs.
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
                ke = unitDS;
                // The code is recorded before the loading below and cleared again if it fails, so
                // a later call with the same code loads again.
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                // The engine's message is checked after this first key read. On a parsing error
                // the method returns false with the cache emptied and no message added to ke.
                ke.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                unitVersion = unitConfig.ReadDbSearchVersion();
                // Data is cleared before LoadOldValues so that nothing from a previous code
                // survives into the new load.
                ke.ClearData();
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

                // The loading depends on the unit code, database version and heat-recovery key. On
                // failure a non-clearable DataLoading message is added and the cache is emptied.
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
                {
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }
                //if nomial power supply - no FLA, no LRA
                if (unitConfig.IsValue("power_supply", "1"))
                {
                    ke.GeneralData.Electrics.FLA = 0;
                    ke.GeneralData.Electrics.LRA = 0;
                }
                // Reference inlet water is outlet plus the design difference: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                // Picks the drawing by size threshold. Up to 0350 it is recessed fans, up to 0650
                // inline, and up to 1250 exposed for version A or E but otherwise inline; above
                // that it is exposed. For example, size 0900 version E with an empty technical
                // space gives Square_ExposedFans_QEe.jpg, and "_SP" is appended when that space is
                // not empty.
                if (unitConfig.IsSizeEqualToOrLessThan("0350"))
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_RecessedFans_QEe{0}.jpg"
                        , ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("0650"))
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_InlineFans_QEe{0}.jpg"
                        , ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("1250"))
                {
                    if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
                    {
                        ke.GeneralData.Dimensions.DrawingName = String.Format("Square_ExposedFans_QEe{0}.jpg"
                            , ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                    }
                    else
                    {
                        ke.GeneralData.Dimensions.DrawingName = String.Format("Square_InlineFans_QEe{0}.jpg"
                            , ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                    }
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_ExposedFans_QEe{0}.jpg"
                        , ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // Must run after LoadOldValues and the FLA/LRA zeroing, because it adds pump
                // currents onto those values only when they are still positive.
                loadPlumbingData();

                // Coil R or S and fan group J each zero both weights; the two checks are
                // independent.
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
            // Runs on both paths on every call, so both exchangers are always calculated as plain
            // water.
            ke.Results.Cooling.WaterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
            ke.Results.Cooling.WaterExchanger.Glycol = 0;
            ke.Results.FreeCooling.WaterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
            ke.Results.FreeCooling.WaterExchanger.Glycol = 0;
            // Cleared before the optional calculation, so it stays false when CalculateToo is
            // false.
            DCPXon = false;
            if (CalculateToo)
            {
                calcWorkingModes();
            }
            unitDS = ke;
            // Without calculation, only messages raised during loading can make this false.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Always false, so callers do not offer a part-load calculation for this unit.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Only the first control is used, taken as the cooling water outlet box. An empty list
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTwout(ctrls[0]);
            return;
        }

        /// <summary>
        /// When not linked, the assignment makes the comparison true, so this class's envelopes are
        /// always returned. When linked, a code different from the engine's falls back to the base
        /// implementation.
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

        public override bool hasFanSpeedControl()
        {
            return true;
        }

        /// <summary>
        /// Returns null until both ke and the engine exist. Plumbing "00" passes null instead of
        /// the "plumbing" tag, and pump count and hydro-kit data come from ke as last loaded or
        /// calculated.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }
            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, 
                "model",
                true,
                false,
                false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.FreeCooling.Capacity,
                ke.Results.FreeCooling.AirExchanger.DryTemperature,
                ke.Results.FreeCooling.WaterExchanger.InletTemperature,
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
        /// An empty list when nothing is loaded; the valve warning is added only when warningOnly
        /// is set and the last envelope build raised the flag.
        /// </summary>
        public override List<baseElement> GetNotes(Boolean warningOnly, string language = null)
        {
            List<baseElement> ret = new List<baseElement>();
            if (ke == null)
            {
                return ret;
            }
            if (warningOnly && showValveChange)
            {
                ret.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
            }

            return ret;
        }

        /// <summary>
        /// Limits default to -8..18 with reset value 7. In Checking mode, application X raises the
        /// minimum to 4 with heat recovery D, or lowers it to -6 for version ° or L. Application Y
        /// caps the maximum and reset value at valve Y's first slicer. The rounded current value is
        /// reset only if it falls outside the range. For example, Checking, X, D and a value of 2
        /// resets the value to 7.
        /// </summary>
        void UpdateCoolTwout(control_item tbox)
        {
            Double minimum = COOLING_WATER_OUT_MIN;
            Double maximum = COOLING_WATER_OUT_MAX;
            Double val = COOLING_WATER_OUT;
            Double currValue = Math.Round(tbox.value, 5);

            //****************** CHECK *************************
            if (selType == eSelectionType.Checking)
            {
                // The X and Y checks are separate ifs, but the application key can only match one
                // of them.
                if (unitConfig.IsValue("application", "X"))
                {
                    if (unitConfig.IsValue("heat_recovery", "D"))
                    {
                        minimum = 4;
                    }
                    else if (unitConfig.IsValue("version", "°") || unitConfig.IsValue("version", "L"))
                    {
                        minimum = -6;
                    }
                }
                if (unitConfig.IsValue("application", "Y"))
                {
                    // The same valve is found again from the key just tested, so this always takes
                    // valve Y's first slicer.
                    maximum = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    val = maximum;
                    if (unitConfig.IsValue("version", "°") || unitConfig.IsValue("version", "L"))
                    {
                        minimum = -6;
                    }
                }
            }

            // Non-short-circuit operators here only evaluate both comparisons; the result is the
            // same as with ||.
            if (currValue < minimum | currValue > maximum)
            {
                tbox.value = val;
            }
            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;

            return;
        }

        /// <summary>
        /// Reads the performance curve for size and version, fills cooling (calcData1) and
        /// free-cooling (calcData3) input, runs the engine on ke, then copies back the DCP state
        /// and the engine's messages.
        /// </summary>
        void calcWorkingModes()
        {
            ISDIAGRAMS curva; // sconosciuta se questa macchina sia free operation, e sconpsciuta se corretta con IPLV

            Aldenex.ChillerSelector.AirToWater calcEngine;
            Aldenex.ChillerSelector.AirToWater.UnitInfo calcData1 = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo calcData3 = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out curva, "2", string.Empty);
            //calc data
            calcData1.WaterOut_temperature = COOLING_WATER_OUT;
            calcData1.DT = COOLING_WATER_DT;
            calcData1.DT_min = COOLING_WATER_DT_MIN;
            calcData1.DT_max = COOLING_WATER_DT_MAX;
            // With pumps fitted, the coefficient is derived from two curve values by CalcKcoeff;
            // otherwise the exchanger's stored coefficient is used.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                calcData1.Kcoefficient = CalcKcoeff((int)curva.Curv.C[1, 1, 1], curva.Curv.C[1, 2, 1]);
            }
            else
            {
                calcData1.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }

            calcData1.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            calcData1.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            calcData1.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            calcData1.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            calcData1.Capacity = ke.GeneralData.Cooling.Capacity;
            calcData1.Power = ke.GeneralData.Cooling.Power;
            calcData1.Current = ke.GeneralData.Cooling.Current;
            calcData1.Air_temperature = COOLING_AIR;
            calcData1.DCPsetpoint = 10;

            // Building envelopes here resets showValveChange. The free-cooling call after it
            // clears the flag again.
            calcData1.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            calcData3.Kcoefficient = Double.NaN;
            calcData3.Capacity = ke.GeneralData.FreeCooling.Capacity;
            calcData3.Power = ke.GeneralData.FreeCooling.Power;
            calcData3.Air_temperature = FREECOOLING_AIR;
            // The free-cooling water inlet reference is stored in the WaterOut field of the
            // free-cooling data.
            calcData3.WaterOut_temperature = FREECOOLING_WATER_IN;
            // The NaN set above is replaced here, so free cooling uses the same coefficient as
            // cooling.
            calcData3.Kcoefficient = calcData1.Kcoefficient;
            calcData3.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            calcData3.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);

            // The cooling and free-cooling data take the first two slots. These are followed by
            // the glycol-free side percentage, nominal and actual voltage, and the data set's
            // calculation rule.
            calcEngine = new Aldenex.ChillerSelector.AirToWater(calcData1, calcData3, null, null,
                GlycolFreeSidePercentage, 0, nominalVolt, unitVolt, ke.CalculationRule);

            calcEngine.SkipStatusOnErrors = SkipStatusOnErrors;
            calcEngine.Run(ke);
            DCPXon = calcEngine.IsDCPactive;
            ke.Messages.AddRange( calcEngine.Messages);
        }

        /// <summary>
        /// Returns ten coefficients for the requested mode, scaled down by 1000; any other mode
        /// gives all zeros. Cooling capacity and absorbed power switch to a second set for sizes
        /// above 0350 with version L or E, and free cooling picks its set by whether the version is
        /// A.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            double[] coeff = new double[10];
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    //0.0
                    coeff[0] = 1186.37428918913;
                    coeff[1] = 27.479968978547;
                    coeff[2] = - 2.83311624826233;
                    coeff[3] = 0.464104756564994;
                    coeff[4] = 0.0223873056565454;
                    coeff[5] = - 0.335704606556117;
                    coeff[6] = - 0.0139506635144594;
                    coeff[7] = - 0.000111532311179156;
                    coeff[8] = - 0.0003258992215179;
                    coeff[9] = 0.00259845148939518;
                    if (unitConfig.IsSizeGreaterThan("0350") & (unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E")))
                    {
                        // 350 e 650
                        coeff[0] = 1230.53020404231;
                        coeff[1] = 41.791442303753;
                        coeff[2] = -25.8655387023733;
                        coeff[3] = 0.208777493679238;
                        coeff[4] = -0.201964369485873;
                        coeff[5] = 0.528765995606891;
                        coeff[6] = -0.00526245999585591;
                        coeff[7] = 0.000730973170650038;
                        coeff[8] = -0.000797817932745706;
                        coeff[9] = -0.00524444443919264;
                    }
                    break;
                case ePolyType.CoolingAbsorbed:
                    //0.0
                    coeff[0] = 630.890681895341;
                    coeff[1] = 9.19166202221348;
                    coeff[2] = -3.11566584076076;
                    coeff[3] = 0.0027815336087344;
                    coeff[4] = -0.00562616020684312;
                    coeff[5] = 0.416969239279758;
                    coeff[6] = -0.000158451089804721;
                    coeff[7] = 3.76671358211005E-05;
                    coeff[8] = 7.40031211981769E-05;
                    coeff[9] = -0.002246037751503;
                    if (unitConfig.IsSizeGreaterThan("0350") & (unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E")))
                    {
                        // 350 e 650
                        coeff[0] = 519.786990273254;
                        coeff[1] = 1.12417182910501;
                        coeff[2] = 26.6035893560681;
                        coeff[3] = 0.0111292961793247;
                        coeff[4] = 0.0341199942420396;
                        coeff[5] = -0.622852293505578;
                        coeff[6] = 0.00033929764892342;
                        coeff[7] = -0.00116841265355377;
                        coeff[8] = 0.00286396181335105;
                        coeff[9] = 0.00634074073759165;
                    }
                    break;
                case ePolyType.FreeCoolingCapacity_AirMode:
                    if (unitConfig.IsValue("version", "A"))
                    {
                        //0.0
                        coeff[0] = -0.891937103556104;
                        coeff[1] = 75.3533806103411;
                        coeff[2] = -75.6161637151739;
                        coeff[3] = 0.0924619087628341;
                        coeff[4] = -0.22366754846486;
                        coeff[5] = 0.0967731468760868;
                        coeff[6] = 0.000345973684173168;
                        coeff[7] = 0.000295677152512164;
                        coeff[8] = 0.00416197391037648;
                        coeff[9] = -0.00103706686687356;
                    }
                    else
                    {
                        //1.0
                        coeff[0] = -0.605616884917969;
                        coeff[1] = 75.2738196876885;
                        coeff[2] = -75.52495418294;
                        coeff[3] = 0.0977014755503283;
                        coeff[4] = -0.22459676722342;
                        coeff[5] = 0.0939180727092854;
                        coeff[6] = 0.000258516231388859;
                        coeff[7] = 0.000256558832442291;
                        coeff[8] = 0.00420322839253567;
                        coeff[9] = -0.0012746157336224;
                    }
                    break;
            }

            // Scales every coefficient, including the zeros of an unknown mode; for example
            // 1186.37428918913 becomes 1.18637428918913.
            for (Int32 i = 0; i <= 9; i++)
            {
                coeff[i] = coeff[i] / 1000;
            }
            return coeff;
        }

        /// <summary>
        /// Nothing is loaded for plumbing "00". Otherwise the pump list is built from size, model,
        /// plumbing key and unit voltage, and a missing match adds a non-clearable PumpMissedMatch
        /// message.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"),
                unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            foreach (pumpData pmp in ke.Results.Cooling.Pumps)
            {
                // The checks for a positive value keep FLA and LRA at zero for units whose values
                // were zeroed by the power_supply rule.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pmp.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pmp.MaximumInputCurrent;
                }
            }

            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Each envelope point is a water temperature followed by an air temperature. The
        /// free-cooling shape uses the derived Setup limits: (-5,-20), (-5,-7), (28,26) and
        /// (28,-20). The cooling shape is a fixed six-point polygon, split at the slicers of the
        /// valve matching the application key.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            List<Envelope> Envelopes = new List<Envelope>();
            Envelope env;
            ThermostaticValve valveType = tValves.Find(unitConfig.GetKey("application"));
            // Reset in both modes, so only a cooling build can leave the warning set.
            showValveChange = false;

            if (operationMode == eCalcWhere.FreeCooling)
            {
                env = new Envelope();
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                Envelopes.Add(env, eCalcWhere.FreeCooling);
            }
            else
            {
                env = new Envelope();
                env.Add(-6, -10);
                env.Add(-6, 34);
                env.Add(0, 44);
                env.Add(7, 44);
                env.Add(18, 41);
                env.Add(18, -10);
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                Envelopes.Add(env, eCalcWhere.Cooling);

                //find the envelope with the correct LocalizationTag for the valve and split it
                foreach (Envelope envl in Envelopes)
                {
                    //special valve
                    if (valveType.Name == "X" && ke != null)
                    {
                        //down you should use the result of the fullload mode, however on changing TWOUT on inputbox
                        //it could be possible that the line should be dashed before start the calculation, so here
                        //be inproccessed according to what it is now written into the inputbox by the user,
                        //because the primordial target is allow the user to see the "extraordinary behaviour" before 
                        //even push the calc button, anyway the TWOUT will be always updated from the DCP subcooling control
                        //so this policy affect only the user visualization on envelope ,indeed the check is done on calculation
                        if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < valveType.Slicers[0])
                        {
                            //a dashed line should be drawn
                            envl.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                            envl.Fill = false;
                            showValveChange = true;
                        }
                        else
                        {
                            //draw the standard line
                            envl.SplitFromXvalue(valveType.Slicers, valveType.EnvelopeIndex);
                        }
                    }//standard valve
                    else
                    {
                        // Valves other than X, and X before any data exists, always get the
                        // standard split.
                        envl.SplitFromXvalue(valveType.Slicers, valveType.EnvelopeIndex);
                    }
                }
            }

            // The list has one envelope, tagged with the mode it was built for.
            return Envelopes;
        }
    }
}
