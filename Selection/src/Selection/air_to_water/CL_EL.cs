/*
 * Selects and rates the ducted, evaporator-less air-condensed CL unit by decoding its commercial
 * code through a ConfigEngine and running an AirToWater cooling calculation. Init sets the engine
 * and fixed reference temperatures, and must run before the other methods. GetUnitData then loads
 * the unit data once per commercial code into the shared ke field, picks the supply voltages,
 * air-head limit and drawing, and calls calcWorkingModes, which feeds built-in polynomial
 * coefficients and a single cooling envelope into AirToWater. UpdateOptions and getAirHeads bound
 * the requested fan static pressure, and TechnicalDocument reuses the last results held in ke.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using System;
using System.Collections.Generic;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    internal class CL_EL : _Base
    {
        /// <summary>
        /// Commercial code whose data is currently loaded into ke; it starts empty and is reset to
        /// empty on a parsing or loading failure, so the next GetUnitData call reloads instead of
        /// reusing bad data.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Database search version read from the engine when a new code is loaded, and passed to
        /// LoadOldValues.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Both voltages are set from the power_supply key on each reload and passed to AirToWater;
        /// until the first load they hold the int default of 0.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;

        /// <summary>
        /// In the linked Init this is derived from the engine's BindToMatches; getAirHeads returns
        /// its wide default limits whenever this is FreeSelection.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// Standalone path: builds a private engine for unit_code, so isEngineLinked is false and
        /// later methods push each incoming commercial code into it. BindToMatches is true only for
        /// a Checking selection.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = "CL";
            this.selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;

            this.isEngineLinked = false;
            this.Setup();
        }

        /// <summary>
        /// Shared-engine path: the caller owns the engine and its commercial code, so
        /// isEngineLinked is true and the other methods never overwrite that code. The selection
        /// type is read back from BindToMatches, the reverse of the other Init.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = "CL";
            this.selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.FreeSelection;
            this.unitConfig = engine;
            this.isEngineLinked = true;
            this.Setup();
        }

        /// <summary>
        /// Fixed cooling reference values and unit flags; COOLING_AIR and COOLING_EVAPORATING are
        /// later used as the reference temperatures in GetUnitData and as the operating point in
        /// calcWorkingModes.
        /// </summary>
        private void Setup()
        {
            this.COOLING_AIR_MIN = -10;
            this.COOLING_AIR_MAX = 46;
            this.COOLING_AIR = 35.0;
            this.COOLING_EVAPORATING_MIN = -6;
            this.COOLING_EVAPORATING_MAX = 15;
            this.COOLING_EVAPORATING = 5;

            this.UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = Calculator.UnitInfos.Types.EvaporatorLess;

            this.UnitInfo.DisableEN14511 = true;
            this.UnitInfo.IsDucted = true;
            this.UnitInfo.HasAirStaticPressure = true;
        }

        /// <summary>
        /// Returns true when the cooling calculation leaves no error messages. A repeated
        /// commercial code reuses the data cached in ke, while a new code rebuilds it. In both
        /// cases calcWorkingModes runs only when CalculateToo is true, and unitDS ends up referring
        /// to ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Cached path: nothing is reloaded. When calculating, unitDS is refreshed from ke, and
            // any message already on ke aborts with false before a new calculation is attempted.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo == true)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        //errore di verifica
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // New commercial code: unitDS becomes the cache and everything below is reloaded;
                // oldComCode is updated before the loading can fail, so a later call with this
                // code takes the cached branch unless the code could not be parsed or loaded.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (this.isEngineLinked == false)
                {
                    this.unitConfig.CommercialCode = ke.CommercialCode;
                }
                // Reading a key makes the engine parse the code, so the parsing-error check below
                // must follow this call.
                ke.UnitSize = this.unitConfig.GetKey("size");

                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    //errore di verifica
                    oldComCode = string.Empty;
                    return false;
                }

                

                // The version must be read before LoadOldValues, which uses it to find the stored
                // unit data.
                this.unitVersion = this.unitConfig.ReadDbSearchVersion();
                ke.ClearData();
                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;

                // alimentazione
                switch (this.unitConfig.GetKey("power_supply"))
                {
                    case "M":
                        this.unitVolt = 230;
                        this.nominalVolt = 230;
                        break;

                    case "3":
                        this.unitVolt = 230;
                        this.nominalVolt = 400;
                        break;

                    default:
                        this.unitVolt = 400;
                        this.nominalVolt = 400;
                        break;
                }

                // A load failure adds a non-clearable DataLoading message and clears oldComCode,
                // so the next call retries the load.
                if (ke.LoadOldValues(this.unitCode, this.unitVersion, string.Empty) == false)
                {
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceCondensingTemperature = this.COOLING_EVAPORATING;
                ke.GeneralData.Cooling.referenceAirTemperatureDB = this.COOLING_AIR;

                // Only the maximum (Item3) is stored here; for example, a size below "050" in a
                // Checking selection stores 300.
                var tuple = getAirHeads();
                ke.GeneralData.Cooling.AirExchanger.MaximumStaticPressure = tuple.Item3;


                // Example: size "100" with a non-empty technical space gives "CL_2_SP.jpg"; size
                // "090" with an empty space gives "CL_1.jpg".
                if (this.unitConfig.IsSizeEqualToOrLessThan("090") == true)
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("CL_1{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("CL_2{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // Coil option R or S zeroes both the empty and the working weight stored for the
                // unit.
                if (this.unitConfig.IsValue("coil", "R") == true || this.unitConfig.IsValue("coil", "S") == true)
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            if (CalculateToo == true)
            {
                // Runs on ke for both branches, after any reload, so results always match the code
                // held in oldComCode.
                this.calcWorkingModes();
            }

            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// The CL unit reports no part-load capability.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Expects at least one control: ctrls[0] is the fan static pressure and an empty list
        /// makes the index throw. Its bounds are always rewritten from getAirHeads, and its value
        /// is reset to the default when out of range or when either bound was still null. Example:
        /// size "100" in Checking mode with value 450 gives bounds 0 to 400 and a value reset to
        /// 80.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (this.isEngineLinked == false)
            {
                this.unitConfig.CommercialCode = commercial_code;
            }

            control_item item;

            double minValue = 0;
            double maxValue = 0;
            double defValue = 0;
            double value = 0;


            var tuple = getAirHeads();


            item = ctrls[0];
            defValue = tuple.Item1;
            minValue = tuple.Item2;
            maxValue = tuple.Item3;


            // Rounding to 5 decimals keeps tiny floating-point noise from pushing a value exactly
            // at a bound out of range.
            value = Math.Round(item.value, 5);

            if (value < minValue ||
                value > maxValue ||
                item.minimum_value == null ||
                item.maximum_value == null)
            {
                item.value = defValue;
            }

            item.minimum_value = minValue;
            item.maximum_value = maxValue;

        }

        /// <summary>
        /// Returns (default, minimum, maximum) static pressure. With no loaded engine or in a
        /// FreeSelection it returns (0, 0, 400) without reading the size. Otherwise the minimum is
        /// always 0: size "150" and up gives default 100, "050" up to below "150" gives 80, and
        /// smaller sizes give default 50 with maximum 300.
        /// </summary>
        private Tuple<double, double, double> getAirHeads()
        {
            double minAir = 0;
            double maxAir = 400;
            double defAir = 0;


            if (unitConfig == null || unitConfig.isLoaded == false || this.selType == eSelectionType.FreeSelection)

            {
                return new Tuple<double, double, double>(defAir, minAir, maxAir);
            }

            if (unitConfig.IsSizeEqualToOrGreaterThan("150") == true)
            {
                defAir = 100;
            }
            else if (unitConfig.IsSizeEqualToOrGreaterThan("050") == true)
            {
                defAir = 80;
            }
            else
            {
                maxAir = 300;
                defAir = 50;
            }
            return new Tuple<double, double, double>(defAir, minAir, maxAir);

        }


        /// <summary>
        /// Only this unit's own envelope is returned when the engine holds commercialCode. With a
        /// linked engine holding another code, the base class handles it and the extra parameters
        /// are not forwarded.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (this.isEngineLinked == false)
            {
                this.unitConfig.CommercialCode = commercialCode;
            }

            if (this.unitConfig.CommercialCode == commercialCode)
            {
                return this.loadEnvelopes();
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Returns null until data has been loaded into ke. Otherwise the capacity, temperatures
        /// and circuit counts come from the last results stored there, with DCPXon taken from the
        /// last calculation.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", DCPXon, DCPXon, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.EvaporatingTemperature, ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), this.mSystem_converter);
        }


        /// <summary>
        /// Assembles the cooling inputs from ke and the coefficient tables, runs AirToWater with
        /// only the cooling side (the other three inputs are null), writes results into ke, and
        /// appends the run's messages to ke.Messages.
        /// </summary>
        void calcWorkingModes()
        {
            this.ke.CalculationRule = CalculationRules.none;

            var cooling = new AirToWater.UnitInfo()
            {
                //water
                Evaporating_temperature = COOLING_EVAPORATING,

                coeff_capacity = loadPolyData(ePolyType.EvaporatingCapacity, eCalcWhere.Cooling),
                coeff_power = loadPolyData(ePolyType.EvaporatingAbsorbed, eCalcWhere.Cooling),

                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                FanPower = ke.GeneralData.FreeCooling.Power,
                Current = ke.GeneralData.Cooling.Current,

                //air
                AirFlow = ke.GeneralData.FreeCooling.Capacity,
                Air_temperature = COOLING_AIR,

                coeff_dcpx = loadPolyData(ePolyType.CoolingDcpxFanAbsorbed, eCalcWhere.Cooling),
                coeff_psu = loadPolyData(ePolyType.CoolingPsuFanAbsorbed, eCalcWhere.Cooling),
                coeff_airflow = loadPolyData(ePolyType.FanAirFlow, eCalcWhere.Cooling),

                envelopes = loadEnvelopes(),

            };

            // A negative requested pressure means none was set, so the default from getAirHeads is
            // used. Example: size "070" in a Checking selection gives 80.
            if (this.ke.Results.FanRequestedAvailablePressure < 0)
            {
                this.ke.Results.FanRequestedAvailablePressure = getAirHeads().Item1;
            }

            var run = new AirToWater(cooling, null, null, null,
               0, this.ke.Results.FanRequestedAvailablePressure,
               this.nominalVolt, this.unitVolt, this.ke.CalculationRule);
            run.DuctedFan = true;
            run.SkipStatusOnErrors = SkipStatusOnErrors;
            run.Run(ke);

            // Kept for TechnicalDocument, which passes it with the results of this same run.
            DCPXon = run.IsDCPactive;

            ke.Messages.AddRange(run.Messages);
        }

        /// <summary>
        /// Always returns ten coefficients; entries that a case does not set stay 0, and any type
        /// or size without a case returns an all-zero array. Heating types are listed only to
        /// return zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType, eCalcWhere calcWhere)
        {
            var res = new double[10];

            switch (unitType)
            {
                case ePolyType.EvaporatingCapacity:
                    res[0] = 1.05313780635871E+03;
                    res[1] = 46.1070775609968;
                    res[2] = 3.01101386820443;
                    res[3] = 0.40973179639844;
                    res[4] = -1.03236376876322E-01;
                    res[5] = -0.460947033334594;
                    res[6] = -2.27587035650266E-02;
                    res[7] = -8.69043458237534E-04;
                    res[8] = -2.26349539805551E-03;
                    res[9] = 4.66613046563644E-03;

                    // Each of the ten coefficients is scaled down by 1000, e.g. 1053.13780635871
                    // becomes 1.05313780635871; the absorbed-power table below is scaled the same
                    // way.
                    for (int idx = 0; idx <= 9; idx++)
                    {
                        res[idx] /= 1000.0;
                    }
                    break;

                case ePolyType.EvaporatingAbsorbed:
                    res[0] = 554.416569372854;
                    res[1] = -1.97595790515315;
                    res[2] = 3.45498482476125;
                    res[3] = 0.233893168668659;
                    res[4] = 0.567851624957471;
                    res[5] = 0.238201026724941;
                    res[6] = -1.64841804002368E-02;
                    res[7] = 6.50986843782964E-04;
                    res[8] = -7.21208789473327E-03;
                    res[9] = -3.86971783809599E-04;

                    for (int idx = 0; idx <= 9; idx++)
                    {
                        res[idx] /= 1000.0;
                    }
                    break;

                // In Cooling only the first six coefficients are set and the rest stay 0; any
                // other calcWhere uses the full ten-term set.
                case ePolyType.CoolingDcpxFanAbsorbed:
                    if (calcWhere == eCalcWhere.Cooling)
                    {
                        res[0] = -6.27524E-3;
                        res[1] = 0.119437;
                        res[2] = -0.0148304;
                        res[3] = 9.28018E-4;
                        res[4] = -2.68453E-5;
                        res[5] = 2.94901E-07;
                    }
                    else
                    {
                        res[0] = -22620.0568771478;
                        res[1] = 667.086785024917;
                        res[2] = 1169.10520575155;
                        res[3] = -4.88893081053922;
                        res[4] = -21.5511461998014;
                        res[5] = -18.750984717926;
                        res[6] = -8.01666513643302E-04;
                        res[7] = 0.110045796347924;
                        res[8] = 0.141285906336775;
                        res[9] = 1.01327887079645E-01;
                    }
                    break;

                case ePolyType.CoolingPsuFanAbsorbed:
                    // Both keys are read from the engine's current commercial code, so this case
                    // depends on the code set by GetUnitData or the linked engine.
                    string version = this.unitConfig.GetKey("version");

                    // Sizes 025, 030 and 040 share one coefficient pair, as do 150 and 200; within
                    // each size, version "L" selects its own set. Any other size leaves all
                    // coefficients at 0.
                    switch (this.unitConfig.GetKey("size"))
                    {
                        case "025":
                        case "030":
                            if (version == "L")
                            {
                                res[0] = 0.740241;
                                res[1] = 0.0051261;
                                res[2] = 1.18532E-6;
                                res[3] = 2.78166E-9;
                            }
                            else
                            {
                                res[0] = 0.869806;
                                res[1] = 0.00243177;
                                res[2] = 3.44744E-6;
                                res[3] = -7.68262E-10;
                            }
                            break;
                        case "040":
                            if (version == "L")
                            {
                                res[0] = 0.740241;
                                res[1] = 0.0051261;
                                res[2] = 1.18532E-6;
                                res[3] = 2.78166E-9;
                            }
                            else
                            {
                                res[0] = 0.869806;
                                res[1] = 0.00243177;
                                res[2] = 3.44744E-6;
                                res[3] = -7.68262E-10;
                            }
                            break;
                        case "050":
                        case "070":
                        case "080":
                            if (version == "L")
                            {
                                res[0] = 0.423627;
                                res[1] = 0.00737614;
                                res[2] = -3.22574E-06;
                                res[3] = 5.53296E-09;
                            }
                            else
                            {
                                res[0] = 0.658817;
                                res[1] = 0.00446014;
                                res[2] = -2.85735E-06;
                                res[3] = 4.71527E-09;
                            }
                            break;
                        case "090":
                            if (version == "L")
                            {
                                res[0] = 0.650231;
                                res[1] = 0.00361292;
                                res[2] = 1.04155E-05;
                                res[3] = -1.64338E-08;
                            }
                            else
                            {
                                res[0] = 0.754856;
                                res[1] = 0.00286921;
                                res[2] = 1.58036E-6;
                                res[3] = -1.82869E-09;
                            }
                            break;
                        case "100":
                            if (version == "L")
                            {
                                res[0] = 0.262866;
                                res[1] = 0.00915145;
                                res[2] = 5.41505E-7;
                                res[3] = 4.60269E-9;
                            }
                            else
                            {
                                res[0] = 0.683662;
                                res[1] = 0.00378256;
                                res[2] = 2.50444E-6;
                                res[3] = -2.55783E-09;
                            }
                            break;
                        case "150":
                            if (version == "L")
                            {
                                res[0] = 0.62763;
                                res[1] = 0.00352876;
                                res[2] = 2.34181E-6;
                                res[3] = -1.63078E-09;
                            }
                            else
                            {
                                res[0] = 0.758036;
                                res[1] = 0.00249069;
                                res[2] = -1.3292E-06;
                                res[3] = 5.28007E-09;
                            }
                            break;
                        case "200":
                            if (version == "L")
                            {
                                res[0] = 0.62763;
                                res[1] = 0.00352876;
                                res[2] = 2.34181E-6;
                                res[3] = -1.63078E-09;
                            }
                            else
                            {
                                res[0] = 0.758036;
                                res[1] = 0.00249069;
                                res[2] = -1.3292E-06;
                                res[3] = 5.28007E-09;
                            }
                            break;
                    }
                    break;

                case ePolyType.FanAirFlow:
                    // In Cooling, sizes up to "040" use one four-term set and larger sizes
                    // another. Any other calcWhere uses three terms.
                    if (calcWhere == eCalcWhere.Cooling)
                    {
                        if (this.unitConfig.IsSizeEqualToOrLessThan("040") == true)
                        {
                            //-- AIR FLOW SIZE 25-40
                            res[0] = 4.82278E-2;
                            res[1] = 9.93001E-3;
                            res[2] = -5.94866E-4;
                            res[3] = 3.07485E-5;
                        }
                        else
                        {
                            res[0] = -1.59414E-4;
                            res[1] = 0.055508;
                            res[2] = -2.13494E-3;
                            res[3] = 3.8932E-5;
                        }
                    }
                    else
                    {
                        res[0] = -2.96641E-3;
                        res[1] = 1.26506;
                        res[2] = -0.256928;
                    }
                    break;

                case ePolyType.HeatingDcpxFanAbsorbed:
                    break;

                case ePolyType.HeatingPsuFanAbsorbed:
                    break;
            }
            return res;
        }

        /// <summary>
        /// Builds one six-point standard polygon tagged "std" and registers it for Cooling only.
        /// Its second coordinate runs from -10 to 46, the same span as COOLING_AIR_MIN and
        /// COOLING_AIR_MAX, and its first runs from -6 to 18.
        /// </summary>
        private List<Envelope> loadEnvelopes()
        {
            var list = new List<Envelope>();

            var envelope = new Envelope();
            envelope.AddRange(new[]
            {
                new System.Drawing.PointF(-6, -10),
                new System.Drawing.PointF(-6, 40),
                new System.Drawing.PointF(4, 46),
                new System.Drawing.PointF(9, 46),
                new System.Drawing.PointF(18, 40),
                new System.Drawing.PointF(18, -10),
            });
            envelope.LocalizationTag = "std";
            envelope.Type = Envelope.EnvelopeType.Standard;

            list.Add(envelope, eCalcWhere.Cooling);

            return list;
        }
    }
}
