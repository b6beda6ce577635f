/*
 * Supplies the selection calculator with the limits, stored data and performance polynomials for
 * the ducted, gas-reversible air-to-water heat pumps with unit code "CL". Init either creates a
 * configuration engine or adopts a caller's engine, and then Setup fixes the temperature limits
 * and registers three thermostatic valves. GetUnitData decodes a commercial code once into the
 * shared object ke (voltages, stored values, reference conditions and pumps) and reuses it while
 * the code stays the same. calcWorkingModes then builds cooling, heating and recovery inputs from
 * loadPolyData and loadEnvelopes and runs the air-to-water calculator on ke. UpdateOptions,
 * GetAvailableUnits and TechnicalDocument read the same engine and limits for controls, searches
 * and documents.
 */
using PageDocument;

using System;
using System.Collections.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Fields such as ke, unitConfig, unitCode, isEngineLinked and the limit values are not
    /// declared here, so they come from _Base. Init must run first, because most members read
    /// unitConfig without a null check.
    /// </summary>
    internal class CL_HP : _Base
    {
        /// <summary>
        /// Data version read from the engine for the current commercial code. It selects which
        /// stored values LoadOldValues reads and which curves wLetturaCurva reads, so it is valid
        /// only after GetUnitData has decoded a code.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Set together with nominalVolt from the power_supply key. unitVolt selects the pump list,
        /// and both values go to the calculator, with nominalVolt passed first.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Commercial code already decoded into ke. GetUnitData reuses ke while the incoming code
        /// matches, and resets this to empty on a parse or load failure so the next call decodes
        /// again.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Checking when the engine binds to matches. It gates getAirHeads (Default gives the fixed
        /// 0 to 400 range) and the valve-based water limits in UpdateOptions.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Valves keyed by the application option value, filled by Setup and looked up in
        /// UpdateOptions and loadEnvelopes.
        /// </summary>
        private Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();

        #region    INIT ***********************************************

        /// <summary>
        /// Builds a private engine from unit_code, so isEngineLinked is false and later calls push
        /// their commercial code into it. Only Checking selections bind the engine to matches.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "CL";
            this.selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned by the caller. With isEngineLinked true, no later call writes a
        /// commercial code into it, so every member works on whatever code the engine already
        /// holds. The selection type is read back from BindToMatches, the inverse of the mapping in
        /// the other overload.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = "CL";
            this.selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Default;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets the default, minimum and maximum of each air temperature, water outlet temperature
        /// and water temperature difference, sets the unit flags and registers the valves. The
        /// limits match the envelopes: cooling water outlet -8 to 18 and air -10 to 46 bound the
        /// cooling polygon, while heating air -15 to 42 and water 25 to 60 bound the heating
        /// polygon.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10D;
            COOLING_AIR_MAX = 46D;
            COOLING_AIR = 35D;
          
            COOLING_WATER_OUT_MIN = -8D;
            COOLING_WATER_OUT_MAX = 18D;
            COOLING_WATER_OUT = 7D;
          
            COOLING_WATER_DT_MIN = 3D;
            COOLING_WATER_DT_MAX = 10D;
            COOLING_WATER_DT = 5D;
            //---------------------------------
            HEATING_AIR_MIN = -15D;
            HEATING_AIR_MAX = 42D;
            HEATING_AIR = 7D;
           
            HEATING_WATER_OUT_MIN = 25D;
            HEATING_WATER_OUT_MAX = 60D;
            HEATING_WATER_OUT = 45D;
           
            HEATING_WATER_DT_MIN = 3D;
            HEATING_WATER_DT_MAX = 10D;
            HEATING_WATER_DT = 5D;
            //---------------------------------
            RECOVERY_WATER_OUT_MIN = 35D;
            RECOVERY_WATER_OUT_MAX = 65D;
            RECOVERY_WATER_OUT = 50D;
          
            RECOVERY_WATER_DT_MIN = 3D;
            RECOVERY_WATER_DT_MAX = 15D;
            RECOVERY_WATER_DT = 5D;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.IsDucted = true;
            UnitInfo.HasAirStaticPressure = true;


            // The keys "°", "Y" and "Z" are values of the application option. The numeric
            // arguments feed each valve's Slicers and EnvelopeIndex, which UpdateOptions uses as
            // water outlet limits and loadEnvelopes uses as split points.
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4D, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("Y", 0D, 0));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("Z", new double[] { 0D, 4D }, 1));
        }

        #endregion INIT
        #region    GET_UNIT_DATA ***********************************************


        /// <summary>
        /// Returns true when ke ends without error messages, and hands ke back through unitDS. The
        /// first call for a commercial code decodes it and loads stored data. A later call with the
        /// same code skips decoding; with CalculateToo false it only rereads the ESEER. Working
        /// modes are recalculated in both paths when CalculateToo is true.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            zentaVio.Generic.ISDIAGRAMS curves;

            // Same code as the last call: ke already holds the decoded unit, so no decoding or
            // loading happens here.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // ke is passed by reference. If ke carries any message after this call, the
                    // method returns false before calculating, and the caller receives ke's
                    // messages.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages; return false;
                    }
                }
            }
            else
            {
                // New code: the incoming object becomes the cached one, and its code is remembered
                // before decoding, so each failure path below clears oldComCode again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!this.isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = unitConfig.GetKey("size");
                // An unparsable code returns false and forgets the code, so the same code is
                // decoded again on the next call.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }
                unitVersion = unitConfig.ReadDbSearchVersion();


                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Key "M" gives 230 V for both values, and "3" gives a 230 V unit on a 400 V
                // nominal supply. Any other value, including an empty key, gives 400 V for both.
                // unitVolt must be set here, before loadPlumbingData selects pumps with it.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "M":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "3":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // Loading fails when no stored data exists for this unit, version and
                // heat-recovery key. The message is not clearable, and the code is forgotten so
                // the next call loads it again.
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null, null))
                {
                    ke.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                // Reference conditions come from the Setup defaults. Cooling water enters at 7 + 5
                // = 12 and leaves at 7 with 35 air. Heating water enters at 45 - 5 = 40 and leaves
                // at 45 with 7 dry bulb and 6 wet bulb.
                ke.GeneralData.Cooling.AirExchanger.Efficiency = 0.62D;
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.AirExchanger.Efficiency = 0.62D;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Item3 is the top of the static pressure range. Without a loaded engine or
                // outside Checking it is 400; otherwise it is 300 for sizes below "040" and 400
                // above.
                var ahead = getAirHeads();
                ke.GeneralData.Cooling.AirExchanger.MaximumStaticPressure = ahead.Item3;
                ke.GeneralData.Heating.AirExchanger.MaximumStaticPressure = ahead.Item3;

                // Sizes up to "090" use drawing CL_1 and larger sizes use CL_2. A non-empty
                // technical space adds "_SP", for example CL_2_SP.jpg.
                if (unitConfig.IsSizeEqualToOrLessThan("090"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("CL_1{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");


                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("CL_2{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Must run after the voltage switch, because the pump list depends on unitVolt. It
                // also runs before calcWorkingModes, whose K coefficient and ESEER choices depend
                // on the pump count.
                loadPlumbingData();

                // Coil options "R" and "S" zero both weights after the stored values have been
                // loaded.
                if (unitConfig.IsValue("coil","R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs after both branches. With CalculateToo false, the cached or newly loaded data
            // is returned without a new calculation.
            if (CalculateToo) calcWorkingModes();

            // Curve set "1" is read after both branches, even when nothing was recalculated, so
            // ESEER follows the current pump count and calculation rule.
            zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out curves, "1");

            // Under EN14511_2013, one of two curve values is used, depending on whether cooling
            // pumps are present. Under any other rule, ESEER is set only for units with pumps and
            // otherwise keeps its loaded value.
            if (ke.CalculationRule == Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2013) //EU 813/2013 
            {
                if (ke.Results.Cooling.Pumps.Count > 0)
                    ke.GeneralData.Cooling.ESEER = curves.Curv.C[1, 2, 3];
                else
                    ke.GeneralData.Cooling.ESEER = curves.Curv.C[1, 2, 2];
            }
            else
            {
                if (ke.Results.Cooling.Pumps.Count > 0)
                    ke.GeneralData.Cooling.ESEER = curves.Curv.C[1, 2, 1];
            }

            // The caller receives the cached object. The result depends only on what HasErrors
            // counts, so other messages still give true.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }


        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Clamps up to two controls in order: ctrls[0] is the air static pressure and ctrls[1],
        /// when present, is the cooling water outlet temperature. A value out of its range is reset
        /// to the default, and the bounds are written back onto the control. The list must hold at
        /// least one control.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            double min_value = 0D;
            double max_value = 0D;
            double default_value = 0D;
            double actual_value = 0D;

            if (!this.isEngineLinked) unitConfig.CommercialCode = commercial_code;

            var ahead = getAirHeads();

            var ctrl = ctrls[0];

            default_value = ahead.Item1;
            min_value = ahead.Item2;
            max_value = ahead.Item3;

            // Rounding to 5 decimals is used only for the comparison, and an in-range value keeps
            // its digits. A control whose bounds were never set is reset to the default even if
            // its value fits. For size "030" in a Checking selection, the range is 0 to 300 with
            // default 50, so 350 becomes 50.
            actual_value = Math.Round(ctrl.value, 5);

            if (actual_value < min_value | actual_value > max_value | (!ctrl.minimum_value.HasValue | !ctrl.maximum_value.HasValue))
                ctrl.value = default_value;

            ctrl.minimum_value = min_value;
            ctrl.maximum_value = max_value;

            // With a single control the method ends here, so the water outlet limits apply only
            // when a second control is given.
            if (ctrls.Count == 1) return;

            ctrl = ctrls[1];
            // Water outlet limits start from the Setup values: -8 to 18, default 7. Only Checking
            // selections narrow them by the application valve.
            min_value = COOLING_WATER_OUT_MIN; max_value = COOLING_WATER_OUT_MAX; default_value = COOLING_WATER_OUT;
            actual_value = Math.Round(ctrl.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                // For "Z", set up from {0, 4}, the minimum is 0, the maximum 4 and the default 4,
                // so a stored 7 is reset to 4. "Y" keeps the minimum of -8 and sets maximum and
                // default to its first slicer. Any other application only raises the minimum to 4,
                // giving 4 to 18.
                if (unitConfig.IsValue("application", "Z"))
                {
                    min_value = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    max_value = tValves.Find(unitConfig.GetKey("application")).Slicers[1];
                    default_value = max_value;
                }
                else if (unitConfig.IsValue("application", "Y"))
                {
                    max_value = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    default_value = max_value;
                }
                else
                    min_value = 4D;
            }

            if (Math.Round(actual_value, 5) < min_value | Math.Round(actual_value, 5) > max_value)
                ctrl.value = default_value;

            ctrl.minimum_value = min_value;
            ctrl.maximum_value = max_value;
        }

        /// <summary>
        /// Returns (default, minimum, maximum) static pressure. Without a loaded engine or outside
        /// Checking it is (0, 0, 400). Otherwise sizes from "150" get default 100 and sizes from
        /// "040" get 80; smaller sizes get 50 with the maximum cut to 300. The minimum stays 0, so
        /// size "040" gives (80, 0, 400).
        /// </summary>
        private Tuple<double, double, double> getAirHeads()
        {
            double min = 0.0D;
            double max = 400;
            double default_value = 0.0D;

            if (this.unitConfig == null || !this.unitConfig.isLoaded || this.selType == zentaVio.Generic.eSelectionType.Default)
                return new Tuple<double, double, double>(default_value, min, max);

            if (unitConfig.IsSizeEqualToOrGreaterThan("150"))
                default_value = 100;

            else if (unitConfig.IsSizeEqualToOrGreaterThan("040"))
                default_value = 80;

            else
            {
                max = 300;
                default_value = 50;
            }

            return new Tuple<double, double, double>(default_value, min, max);
        }

        /// <summary>
        /// When the engine is not linked, the code is pushed into it first. Envelopes are built
        /// locally only when the engine then holds this code; otherwise the base class builds them.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) this.unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists one name per size and plumbing option whose envelopes contain the reference water
        /// outlet temperatures. A search that lacks either "air_heatpump" or "version-standard"
        /// gets an empty list. Combinations are tried by writing into the chosen-options list in
        /// place: index 0 takes the size, and the plumbing and application slots are looked up by
        /// key.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> tmps = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("air_heatpump")) return tmps;
            if (!searchedKeys.Contains("version-standard")) return tmps;

            List<string> List = unitConfig.GetChosenOptions();


            foreach (string key_size in unitConfig.ReadSizeList())
            {
                List[0] = key_size;

                foreach (string key_heat_recovery in unitConfig.GetKeyOptionList("plumbing"))
                {
                    List[unitConfig.GetKeyIndex("plumbing")] = key_heat_recovery;

                    // The first application option that passes CheckConfiguration and both
                    // envelope tests wins. findGoodCombo then ends the application loop, so each
                    // size and plumbing pair adds at most one entry.
                    var findGoodCombo = false;
                    foreach (string key_version in unitConfig.GetKeyOptionList("application"))
                    {
                        if (findGoodCombo) break;

                        List[unitConfig.GetKeyIndex("application")] = key_version;

                        if (unitConfig.CheckConfiguration(List))
                        {
                            var envelopes_cooling = loadEnvelopes(List[unitConfig.GetKeyIndex("size")], List[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Cooling);
                            var envelopes_heating = loadEnvelopes(List[unitConfig.GetKeyIndex("size")], List[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Heating);

                            // Cooling envelopes put water outlet on X and heating envelopes put it
                            // on Y, so each test checks its own mode's reference outlet
                            // temperature, cast to float.
                            if (envelopes_cooling.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature)
                                && envelopes_heating.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                            {
                                // The name joins the option keys as they are at this moment, so
                                // later writes to List in the loops do not change entries already
                                // added.
                                tmps.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", List.ToArray())));
                                findGoodCombo = true;
                            }
                        }
                    }
                }
            }

            return tmps;
        }

        #endregion GET_UNIT_DATA

        #region    Techical Documentation ***********************************************

        /// <summary>
        /// Returns null until ke and the engine exist. Plumbing is passed as a key name only when
        /// the plumbing option is not "°", the same case in which loadPlumbingData loads pumps.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;

            return zentaVio.Generic.GetTechnicalDocument(language,
                                                               unitConfig,
                                                               "model",
                                                               DCPXon,
                                                               DCPXon,
                                                               false,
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
                                                               unitConfig.IsValue("plumbing","°")?null:"plumbing",
                                                               ke.Results.Cooling.Pumps.Count,
                                                               ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                                               ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                                               ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                                               ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                                               mSystem_converter
                                                               );

        }

        #endregion Techical Documentation

        #region    LOAD_DATA ***********************************************

        /// <summary>
        /// Builds three input sets from ke and this class's limits, then runs the air-to-water
        /// calculator on ke. It depends on GetUnitData having set the version, voltages and pumps.
        /// Polynomial choices in loadPolyData read temperatures from ke.Results before the run,
        /// that is, the values ke carries into this call.
        /// </summary>
        private void calcWorkingModes()
        {
            zentaVio.Generic.ISDIAGRAMS curves;
            Aldenex.ChillerSelector.AirToWater calculus;

            Aldenex.ChillerSelector.AirToWater.UnitInfo Cooling_Output = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo Heating_Output = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo Recovery_Output = new Aldenex.ChillerSelector.AirToWater.UnitInfo();


            // Curve set "2" for the current size and data version. Only C[1,1,1] and C[1,2,1] are
            // read here, for the K coefficient of units with pumps.
            zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out curves, "2");

            Cooling_Output.WaterOut_temperature = COOLING_WATER_OUT;
            Cooling_Output.DT = COOLING_WATER_DT;
            Cooling_Output.DT_min = COOLING_WATER_DT_MIN;
            Cooling_Output.DT_max = COOLING_WATER_DT_MAX;

            // With pumps, the K coefficient is computed from the curve. Without pumps, the
            // exchanger's stored value is used: Kcoefficient for cooling and Kcoefficient2 for
            // heating.
            if (ke.Results.Cooling.Pumps.Count > 0)
                Cooling_Output.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)curves.Curv.C[1, 1, 1], curves.Curv.C[1, 2, 1]);
            else
                Cooling_Output.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;

            Cooling_Output.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            Cooling_Output.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            Cooling_Output.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity, zentaVio.Generic.eCalcWhere.Cooling);
            Cooling_Output.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed, zentaVio.Generic.eCalcWhere.Cooling);

            Cooling_Output.Capacity = ke.GeneralData.Cooling.Capacity;
            Cooling_Output.Power = ke.GeneralData.Cooling.Power;
            Cooling_Output.FanPower = ke.GeneralData.FreeCooling.Power;
            Cooling_Output.Current = ke.GeneralData.Cooling.Current;
            Cooling_Output.AirFlow = ke.GeneralData.FreeCooling.Capacity;
            Cooling_Output.Air_temperature = COOLING_AIR;

            Cooling_Output.coeff_dcpx = loadPolyData(zentaVio.Generic.ePolyType.CoolingDcpxFanAbsorbed, zentaVio.Generic.eCalcWhere.Cooling);
            Cooling_Output.coeff_psu = loadPolyData(zentaVio.Generic.ePolyType.CoolingPsuFanAbsorbed, zentaVio.Generic.eCalcWhere.Cooling);
            Cooling_Output.coeff_airflow = loadPolyData(zentaVio.Generic.ePolyType.FanAirFlow, zentaVio.Generic.eCalcWhere.Cooling);

            // Envelopes for the engine's current size and application; the cooling ones are
            // already split at the valve slicers.
            Cooling_Output.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            Heating_Output.Capacity = ke.GeneralData.Heating.Capacity;
            Heating_Output.Power = ke.GeneralData.Heating.Power;
            Heating_Output.FanPower = ke.GeneralData.FreeCooling.Power;
            Heating_Output.Current = ke.GeneralData.Heating.Current;
            Heating_Output.AirFlow = ke.GeneralData.FreeCooling.Capacity;
            Heating_Output.Air_temperature = HEATING_AIR;
            Heating_Output.WaterOut_temperature = HEATING_WATER_OUT;
            Heating_Output.DT = HEATING_WATER_DT;
            Heating_Output.DT_min = HEATING_WATER_DT_MIN;
            Heating_Output.DT_max = HEATING_WATER_DT_MAX;

            if (ke.Results.Heating.Pumps.Count > 0)
                Heating_Output.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)curves.Curv.C[1, 1, 1], curves.Curv.C[1, 2, 1]);
            else
                Heating_Output.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;

            Heating_Output.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            Heating_Output.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // The heating capacity and absorbed sets depend on ke.Results.Heating dry-bulb
            // temperature as it stands now, before Run updates the results.
            Heating_Output.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity, zentaVio.Generic.eCalcWhere.Heating);
            Heating_Output.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed, zentaVio.Generic.eCalcWhere.Heating);
            Heating_Output.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);

            Heating_Output.coeff_dcpx = loadPolyData(zentaVio.Generic.ePolyType.CoolingDcpxFanAbsorbed, zentaVio.Generic.eCalcWhere.Heating);
            Heating_Output.coeff_psu = loadPolyData(zentaVio.Generic.ePolyType.CoolingPsuFanAbsorbed, zentaVio.Generic.eCalcWhere.Heating);
            Heating_Output.coeff_airflow = loadPolyData(zentaVio.Generic.ePolyType.FanAirFlow, zentaVio.Generic.eCalcWhere.Heating);


            // Recovery inputs are filled only when recovery is requested. Otherwise an empty
            // UnitInfo, not null, is passed to the calculator.
            if (ke.Results.Recovery.ToDo)
            {
                Recovery_Output.Capacity = ke.GeneralData.Recovery.Capacity;
                Recovery_Output.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                Recovery_Output.WaterOut_temperature = RECOVERY_WATER_OUT;
                Recovery_Output.DT = RECOVERY_WATER_DT;
                Recovery_Output.DT_min = RECOVERY_WATER_DT_MIN;
                Recovery_Output.DT_max = RECOVERY_WATER_DT_MAX;
                Recovery_Output.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                Recovery_Output.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                Recovery_Output.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity, zentaVio.Generic.eCalcWhere.Recovery);
            }

            // A negative requested pressure is replaced by the default static pressure. For size
            // "040" in a Checking selection it becomes 80; outside Checking it becomes 0.
            if (ke.Results.FanRequestedAvailablePressure < 0) ke.Results.FanRequestedAvailablePressure = getAirHeads().Item1;

            // nominalVolt is passed before unitVolt. DuctedFan matches the IsDucted flag set in
            // Setup.
            calculus = new Aldenex.ChillerSelector.AirToWater(Cooling_Output, null, Heating_Output, Recovery_Output, 0, ke.Results.FanRequestedAvailablePressure, nominalVolt, unitVolt, ke.CalculationRule);

            calculus.DuctedFan = true;
            calculus.SkipStatusOnErrors = SkipStatusOnErrors;
            calculus.Run(ke);

            // DCPXon keeps the calculator's IsDCPactive for TechnicalDocument. The calculator's
            // messages are appended after any already on ke.
            DCPXon = calculus.IsDCPactive;
            this.ke.Messages.AddRange(calculus.Messages);

        }


        /// <summary>
        /// Returns ten coefficients for the requested polynomial; slots not set stay 0, and a type
        /// without a case returns all zeros. Capacity, absorbed and recovery sets are divided by
        /// 1000 after being set, while the fan and air-flow sets are used as written. Several sets
        /// depend on temperatures in ke.Results or on the size and version keys.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType, zentaVio.Generic.eCalcWhere calcWhere)
        {
            double[] L = new double[10];

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                    L[0] = 925.439446620128D; L[1] = 38.2530781555308D; L[2] = 4.67513956676699D; L[3] = -0.00453245086097964D; L[4] = -0.293084430714499D; L[5] = -0.28415280770702D; L[6] = 4.38297395437361E-05D; L[7] = 4.40460865284773E-05D; L[8] = 0.00191123386570596D; L[9] = 0.00099410036760411D;
                    for (int c = 0; c <= 9; c++) L[c] /= 1000.0D;
                    break;

                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    L[0] = 858.078552019554D; L[1] = 4.5789559871985D; L[2] = -5.08465405165494D; L[3] = 0.0141830773745932D; L[4] = 0.0221321610860231D; L[5] = 0.185508658072467D; L[6] = -0.000481374204808389D; L[7] = 0.000107652788396039D; L[8] = 6.50710357266073E-05D; L[9] = 0.00124937239774091D;
                    for (int c = 0; c <= 9; c++) L[c] /= 1000.0D;
                    break;

                case zentaVio.Generic.ePolyType.HeatingCapacity:
                    // The set depends on the heating dry-bulb air temperature: above 7 the first
                    // set applies, and at 7 or below the second.
                    if (ke.Results.Heating.AirExchanger.DryTemperature > 7D)
                    {
                        L[0] = 735.061024691719D; L[1] = 24.1375087728526D; L[2] = 15.1963369877283D; L[3] = -0.572606895113537D; L[4] = 0.0740093679846222D; L[5] = -0.389445850206588D; L[6] = 0.00439639725354478D; L[7] = -0.00025255992911967D; L[8] = -0.000615025301605498D; L[9] = 0.00229629629707643D;
                    }
                    else
                    {
                        L[0] = 549.398143505488D; L[1] = 31.7276964723575D; L[2] = 14.5451749352049D; L[3] = 2.02441143722735D; L[4] = -0.375682622954112D; L[5] = -0.298004602122334D; L[6] = 0.0939215662971816D; L[7] = -0.00417152713367127D; L[8] = 0.0047531596127004D; L[9] = 0.00112589887861684D;
                    }
                    for (int c = 0; c <= 9; c++) L[c] /= 1000.0D;
                    break;

                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    // Below 2 dry bulb the first set applies; from 2 upward the second.
                    if (ke.Results.Heating.AirExchanger.DryTemperature < 2D)
                    {
                        L[0] = 47.7634252164125D; L[1] = 14.4422971185794D; L[2] = 26.5145121025665D; L[3] = 0.964438125968419D; L[4] = -0.527872326651796D; L[5] = -0.231437908196855D; L[6] = 0.0285312273060041D; L[7] = -0.0132759056599085D; L[8] = 0.00453314659253082D; L[9] = 0.00196296296090301D;
                    }
                    else
                    {
                        L[0] = 332.228423747289D; L[1] = 11.2848865307852D; L[2] = 6.33391636344889D; L[3] = -0.272445314464073D; L[4] = 0.0148010060265173D; L[5] = 0.209765359721891D; L[6] = 0.00347998619738181D; L[7] = -6.58783094261036E-05D; L[8] = -0.000117748515839339D; L[9] = -0.00122222222149151D;
                    }
                    for (int c = 0; c <= 9; c++) L[c] /= 1000.0D;
                    break;

                case zentaVio.Generic.ePolyType.CoolingDcpxFanAbsorbed:
                    // Cooling uses a six-term set, leaving slots 6 to 9 at zero; heating uses all
                    // ten.
                    if (calcWhere == zentaVio.Generic.eCalcWhere.Cooling)
                    {
                        L[0] = -0.00627524D; L[1] = 0.119437D; L[2] = -0.0148304D; L[3] = 0.000928018D; L[4] = -2.68453E-05D; L[5] = 2.94901E-07D;
                    }
                    else
                    {
                        L[0] = -22620.0568771478D; L[1] = 667.086785024917D; L[2] = 1169.10520575155D; L[3] = -4.88893081053922D; L[4] = -21.5511461998014D; L[5] = -18.750984717926D; L[6] = -0.000801666513643302D; L[7] = 0.110045796347924D; L[8] = 0.141285906336775D; L[9] = 0.101327887079645D;
                    }
                    break;

                case zentaVio.Generic.ePolyType.CoolingPsuFanAbsorbed:
                    // Four coefficients by size and version key. "L" takes the first set of each
                    // size, and any other version takes the second. A size without a case leaves
                    // every slot at zero. Each break inside leaves only the inner switch.
                    string vers = unitConfig.GetKey("version");

                    switch (unitConfig.GetKey("size"))
                    {
                        case "025":
                        case "030":
                            if (vers == "L")
                            {
                                L[0] = 0.740241D; L[1] = 0.0051261D; L[2] = 1.18532E-06D; L[3] = 2.78166E-09D;
                                break;
                            }
                            else
                            {
                                L[0] = 0.869806D; L[1] = 0.00243177D; L[2] = 3.44744E-06D; L[3] = -7.68262E-10D;
                                break;
                            }
                        case "040":
                            if (vers == "L")
                            {
                                L[0] = 0.740241D; L[1] = 0.0051261D; L[2] = 1.18532E-06D; L[3] = 2.78166E-09D;
                                break;
                            }
                            else
                            {
                                L[0] = 0.658817D; L[1] = 0.00446014D; L[2] = -2.85735E-06D; L[3] = 4.71527E-09D;
                                break;
                            }
                        case "050":
                        case "070":
                        case "080":
                            if (vers == "L")
                            {
                                L[0] = 0.423627D; L[1] = 0.00737614D; L[2] = -3.22574E-06D; L[3] = 5.53296E-09D;
                                break;
                            }
                            else
                            {
                                L[0] = 0.658817D; L[1] = 0.00446014D; L[2] = -2.85735E-06D; L[3] = 4.71527E-09D;
                                break;
                            }
                        case "090":
                            if (vers == "L")
                            {
                                L[0] = 0.650231D; L[1] = 0.00361292D; L[2] = 1.04155E-05D; L[3] = -1.64338E-08D;
                                break;
                            }
                            else
                            {
                                L[0] = 0.754856D; L[1] = 0.00286921D; L[2] = 1.58036E-06D; L[3] = -1.82869E-09D;
                                break;
                            }
                        case "100":
                            if (vers == "L")
                            {
                                L[0] = 0.262866D; L[1] = 0.00915145D; L[2] = 5.41505E-07D; L[3] = 4.60269E-09D;
                                break;
                            }
                            else
                            {
                                L[0] = 0.683662D; L[1] = 0.00378256D; L[2] = 2.50444E-06D; L[3] = -2.55783E-09D;
                                break;
                            }
                        case "150":
                            if (vers == "L")
                            {
                                L[0] = 0.62763D; L[1] = 0.00352876D; L[2] = 2.34181E-06D; L[3] = -1.63078E-09D;
                                break;
                            }
                            else
                            {
                                L[0] = 0.758036D; L[1] = 0.00249069D; L[2] = -1.3292E-06D; L[3] = 5.28007E-09D;
                                break;
                            }
                        case "200":
                            if (vers == "L")
                            {
                                L[0] = 0.62763D; L[1] = 0.00352876D; L[2] = 2.34181E-06D; L[3] = -1.63078E-09D;
                                break;
                            }
                            else
                            {
                                L[0] = 0.756954D; L[1] = 0.00267053D; L[2] = -3.85571E-06D; L[3] = 8.08174E-09D;
                                break;
                            }
                    }

                    break;

                case zentaVio.Generic.ePolyType.FanAirFlow:
                    if (calcWhere == zentaVio.Generic.eCalcWhere.Cooling)
                    {
                        // Cooling splits at size "040": sizes up to it take the first set and
                        // larger sizes the second. Heating uses three coefficients for every size.
                        if (this.unitConfig.IsSizeEqualToOrLessThan("040"))
                        {
                            L[0] = 0.0482278D; L[1] = 0.00993001D; L[2] = -0.000594866D; L[3] = 3.07485E-05D;
                        }
                        else
                        {
                            L[0] = -0.000159414D; L[1] = 0.055508D; L[2] = -0.00213494D; L[3] = 3.8932E-05D;
                        }
                    }
                    else
                    {
                        L[0] = -0.00296641D; L[1] = 1.26506D; L[2] = -0.256928D;
                    }
                    break;

                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    // Chosen by the cooling dry-bulb band and the recovery water outlet
                    // temperature, both from ke.Results. Up to 25 a single set applies for any
                    // outlet. Above that, one of two sets applies: the first below an outlet
                    // threshold of 50 up to 30, 55 up to 40 and 60 above 40. Air 35 with outlet 52
                    // takes the first set; air 28 with outlet 52 takes the second.
                    if (ke.Results.Cooling.AirExchanger.DryTemperature <= 25)
                    {
                        L[0] = 1.00728786614532D;
                        L[1] = 1.18211051362441D;
                        L[2] = 1.10885273495018D;
                        L[3] = -1.09110256404907D;
                        L[4] = 3.00067607917845D;
                        L[5] = 2.18879980362129D;
                        L[6] = 0.00341794871758605D;
                        L[7] = 0.0292811721611867D;
                        L[8] = -0.142568251494932D;
                        L[9] = 0.0139188557397273D;
                    }
                    else if (ke.Results.Cooling.AirExchanger.DryTemperature <= 30)
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 50)
                        {
                            L[0] = -21215.3696728709D;
                            L[1] = -82.6397286258045D;
                            L[2] = 2041.67238254446D;
                            L[3] = -0.601446988836921D;
                            L[4] = 1.82658983736496D;
                            L[5] = -55.1830142363669D;
                            L[6] = 0.0101676527281531D;
                            L[7] = -0.0188017115745979D;
                            L[8] = -0.00301884992632408D;
                            L[9] = 0.498186062134991D;
                        }
                        else
                        {
                            L[0] = 6588.37042263536D;

                            L[1] = -224.412946828187D;
                            L[2] = -127.400931268006D;
                            L[3] = 1.80229083905925D;
                            L[4] = 5.71062671594763D;
                            L[5] = -0.263318549121893D;
                            L[6] = -0.00767575145611005D;
                            L[7] = -0.00988266704800146D;
                            L[8] = -0.0745511111415674D;
                            L[9] = 0.0488982718992829D;
                        }
                    }
                    else if (ke.Results.Cooling.AirExchanger.DryTemperature <= 40)
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 55)
                        {
                            L[0] = -21215.3696728709D;
                            L[1] = -82.6397286258045D;
                            L[2] = 2041.67238254446D;
                            L[3] = -0.601446988836921D;
                            L[4] = 1.82658983736496D;
                            L[5] = -55.1830142363669D;
                            L[6] = 0.0101676527281531D;
                            L[7] = -0.0188017115745979D;
                            L[8] = -0.00301884992632408D;
                            L[9] = 0.498186062134991D;
                        }
                        else
                        {
                            L[0] = 6588.37042263536D;

                            L[1] = -224.412946828187D;
                            L[2] = -127.400931268006D;
                            L[3] = 1.80229083905925D;
                            L[4] = 5.71062671594763D;
                            L[5] = -0.263318549121893D;
                            L[6] = -0.00767575145611005D;
                            L[7] = -0.00988266704800146D;
                            L[8] = -0.0745511111415674D;
                            L[9] = 0.0488982718992829D;
                        }
                    }
                    else if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 60)
                    {
                        L[0] = -21215.3696728709D;
                        L[1] = -82.6397286258045D;
                        L[2] = 2041.67238254446D;
                        L[3] = -0.601446988836921D;
                        L[4] = 1.82658983736496D;
                        L[5] = -55.1830142363669D;
                        L[6] = 0.0101676527281531D;
                        L[7] = -0.0188017115745979D;
                        L[8] = -0.00301884992632408D;
                        L[9] = 0.498186062134991D;
                    }
                    else
                    {
                        L[0] = 6588.37042263536D;

                        L[1] = -224.412946828187D;
                        L[2] = -127.400931268006D;
                        L[3] = 1.80229083905925D;
                        L[4] = 5.71062671594763D;
                        L[5] = -0.263318549121893D;
                        L[6] = -0.00767575145611005D;
                        L[7] = -0.00988266704800146D;
                        L[8] = -0.0745511111415674D;
                        L[9] = 0.0488982718992829D;
                    }

                    for (int c = 0; c <= 9; c++) L[c] /= 1000.0D;
                    break;

            }

            return L;
        }

        /// <summary>
        /// With plumbing "°" nothing is loaded and the pump lists stay as they were. Otherwise the
        /// cooling list is loaded for size, plumbing key and unitVolt. Heating receives a deep
        /// copy, so the two lists are separate objects.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "°")) return;

            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            foreach (Aldenex.ChillerSelector.pumpData p in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum input current is added to FLA and LRA, but only when that
                // value is already above zero; a zero stays zero.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
            }

            // A plumbing option with no matching pumps leaves a non-clearable message on ke.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Uses the engine's current size and application keys, so the result follows the last
        /// commercial code set on the engine.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            return this.loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        /// <summary>
        /// In cooling the water outlet temperature is the first coordinate and the air temperature
        /// the second; in heating the air temperature comes first.
        /// Only cooling envelopes are split at the valve slicers.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, zentaVio.Generic.eCalcWhere operationMode)
        {
            List<Aldenex.ChillerSelector.Calculator.Envelope> tmps = new List<Aldenex.ChillerSelector.Calculator.Envelope>();
            Aldenex.ChillerSelector.Calculator.Envelope tmp;

            // The valve is looked up by the application key passed as unitVersion; only the
            // cooling branch uses it.
            var tvalve = tValves.Find(unitVersion);

            if (operationMode == zentaVio.Generic.eCalcWhere.Heating)
            {
                tmp = new Aldenex.ChillerSelector.Calculator.Envelope();
                // Sizes "090" and "200" reach a lower water temperature at low air: 48 at -15, and
                // 60 only from 0 air. Other sizes reach 55 at -15 and 60 from -10.
                if (unitSize == "090" | unitSize == "200")
                {
                    tmp.Add(-15F, 25F);
                    tmp.Add(-15F, 48F);
                    tmp.Add(0F, 60F);
                    tmp.Add(30F, 60F);
                    tmp.Add(42F, 55F);
                    tmp.Add(42F, 30F);
                    tmp.Add(35F, 30F);
                    tmp.Add(0F, 25F);
                }
                else
                {
                    tmp.Add(-15F, 25F);
                    tmp.Add(-15F, 55F);
                    tmp.Add(-10F, 60F);
                    tmp.Add(30F, 60F);
                    tmp.Add(42F, 55F);
                    tmp.Add(42F, 30F);
                    tmp.Add(35F, 30F);
                    tmp.Add(0F, 25F);
                }


                tmp.LocalizationTag = "std";
                tmp.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                tmps.Add(tmp, operationMode);
            }
            else
            {
                // Cooling polygon: water outlet -8 to 18 and air -10 to 46. One corner is cut from
                // (-8, 40) to (-4, 46) and the other from (10, 46) to (18, 40).
                tmp = new Aldenex.ChillerSelector.Calculator.Envelope();
                tmp.Add(-08F, -10F);
                tmp.Add(-08F, 40F);
                tmp.Add(-04F, 46F);
                tmp.Add(10F, 46F);
                tmp.Add(18F, 40F);
                tmp.Add(18F, -10F);


                tmp.LocalizationTag = "std";
                tmp.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                tmps.Add(tmp, operationMode);

                // The single standard envelope is split at the valve's slicers, using the valve's
                // EnvelopeIndex.
                foreach (var env in tmps)
                {
                    env.SplitFromXvalue(tvalve.Slicers, tvalve.EnvelopeIndex);
                }
            }

            return tmps;
        }


        #endregion LOAD_DATA
    }
}
