/*
 * Configures and calculates one ducted, gas-reversible air-to-water heat pump for the selection
 * tool, with the options parsed from a commercial code through a ConfigEngine. One of the two Init
 * overloads must run first: it binds the engine and calls setup, which fixes the temperature
 * limits, the defaults and the thermostatic valves that every later method reads. GetUnitData
 * loads catalogue data into the cached set `ke` only when the commercial code changes, then
 * calcWorkingModes builds cooling, heating and recovery inputs from polynomials, envelopes and
 * pumps and runs the AirToWater calculator. When the mode is not nominal, part-load and IPLV
 * analysis follow. UpdateOptions clamps the user controls to limits or envelope bounds, and
 * GetAvailableUnits searches sizes and versions that match requested capacities and water
 * temperatures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using static PageDocument.Document;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using UnitsConversion;

using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Unit model class; `ke`, `unitConfig` and `oldComCode` are shared state, so the methods below
    /// read whatever unit the engine was last parsed for.
    /// </summary>
    class NLC_1503_HP : _Base
    {
        /// <summary>
        /// Commercial code whose data is currently loaded in `ke`; empty forces the next
        /// GetUnitData to reload, and it is set only after LoadValues succeeds.
        /// </summary>
        private String oldComCode = String.Empty;
        /// <summary>
        /// Both are set to 400 on each fresh load in GetUnitData; unitVolt goes to the pump lookup
        /// and both go to the calculator.
        /// </summary>
        private int unitVolt, nominalVolt;
        /// <summary>
        /// Checking makes the control limits follow the unit's envelopes and diagrams instead of
        /// the fixed ranges from setup.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Holds the two valves added in setup; loadEnvelopes looks one up by application option,
        /// and GetNotes uses the first slicer of the first valve as its alert threshold.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        /// <summary>
        /// Extra pumps counted for the technical document; equals the pump list count when the
        /// plumbing code holds an even digit, else 0.
        /// </summary>
        private int standby_pumps;

        /// <summary>
        /// The ".UE" suffix is stripped only for the database lookups in unitCode, while the engine
        /// gets the full code. BindToMatches is true only for Checking. With isEngineLinked false
        /// this object owns the engine and reassigns its CommercialCode before each use.
        /// </summary>
        public override void Init(String unit_code, eSelectionType sel_type, String commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            setup();
        }

        /// <summary>
        /// Reuses a caller's engine; the selection type is read back from its BindToMatches, and
        /// with isEngineLinked true this class never overwrites the engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Matching;
            unitConfig = engine;
            isEngineLinked = true;

            setup();
        }

        /// <summary>
        /// Must run before any calculation: the constants below feed the reference conditions, the
        /// calculator inputs and the control limits.
        /// </summary>
        private void setup()
        {
            part_load = new partLoad();

            // Cooling limits: air -10..44 with default 35, water outlet -10..18 with default 7,
            // water DT 3..10 with default 5.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 44;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // Heating keeps its own ranges; GetUnitData derives the heating inlet as outlet minus
            // DT, e.g. 45 - 5 = 40.
            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 55;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            // Recovery limits feed recovInfo only when recovery is requested.
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.IsDucted = true;
            UnitInfo.HasAirStaticPressure = true;

            // Keys are application option values matched by tValves.Find in loadEnvelopes.
            tValves.Add(new ThermostaticValve("°", 4.0, 1));
            tValves.Add(new ThermostaticValve("X", 4.0, 1));
        }

        /// <summary>
        /// Has two paths. When the commercial code equals the cached one it reuses `ke` without
        /// touching the database. Otherwise it reloads everything into the caller's set. Either
        /// path then optionally recalculates, derives the working weight and hands `ke` back
        /// through unitDS. Returns false on a parse or load failure, on cached messages, or when
        /// messages contain errors.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // On the first call oldComCode is empty, so any non-empty commercial code takes the
            // reload branch.
            if (oldComCode == unitDS.CommercialCode)
            {
                // An owned engine is re-parsed here because other methods may have left it on
                // another commercial code.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Exchanges data between unitDS and the cached set while keeping the pump
                    // lists already chosen in loadPlumbingData.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Messages left on the cached set stop the call, which fails without
                    // recalculating.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // `ke` becomes the caller's object itself, and oldComCode is cleared first so that
                // any early return below leaves the cache invalid and forces a reload next time.
                ke = unitDS;
                oldComCode = String.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The size is read before the parse check, so on a ParsingCodeError it holds
                // whatever the engine returns for a bad code.
                ke.UnitSize = unitConfig.GetKey("size");

                // A code that cannot be parsed stops the load before any data is cleared or
                // loaded.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // Database keys are built from version, plumbing and heat_recovery; when
                // heat_recovery is "°" the recovery slot gets an empty string. A failed load
                // returns with oldComCode still empty.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.IsValue("heat_recovery", "°")? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("plumbing")),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"), unitConfig.GetKey("version"), unitConfig.GetKey("version"),
                    BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.GetKey("version")))
                {
                    return false;
                }
                // Marks the cache valid only now, after a successful load.
                oldComCode = unitDS.CommercialCode;

                // Reference points traced from setup: cooling water 12 in and 7 out at air 35;
                // heating air 7 dry and 6 wet bulb, water 40 in and 45 out.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                ke.GeneralData.Cooling.AirExchanger.Efficiency = 0.62;
                ke.GeneralData.Heating.AirExchanger.Efficiency = 0.62;

                // The diagram read with "50","0" supplies [0] the nominal static pressure shared
                // by both modes, [1] the cooling maximum and [2] the heating maximum;
                // UpdateAirHeads reads the same diagram.
                double[] maxSP = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "50", "0");
                ke.GeneralData.Cooling.AirExchanger.NominalStaticPressure = maxSP[0];
                ke.GeneralData.Cooling.AirExchanger.MaximumStaticPressure = maxSP[1];
                ke.GeneralData.Heating.AirExchanger.NominalStaticPressure = maxSP[0];
                ke.GeneralData.Heating.AirExchanger.MaximumStaticPressure = maxSP[2];

                // Gives "NLC.jpg" when the technical space is empty and "NLC_SP.jpg" otherwise.
                ke.GeneralData.Dimensions.DrawingName = $"NLC{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // Runs after LoadValues because it adds pump currents to the electrical data
                // loaded there and puts the pump lists into ke.Results.
                loadPlumbingData();

                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
                ke.GeneralData.Weight_empty = 0;
                ke.GeneralData.Weight_working = 0;
            }

            // With CalculateToo false only catalogue data is loaded or reused; results stay as
            // they are.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Working weight = empty weight + water content truncated to int, e.g. 1200 + 85.7
            // gives 1285. With heat recovery fitted, a recovery content of 0 sets the working
            // weight to 0 instead of leaving a partial sum; otherwise that content is added too.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            // Returns the cached object through the ref parameter, so the caller and this class
            // share one instance.
            unitDS = ke;

            // Messages from the calculator were merged into ke.Messages in calcWorkingModes, so
            // calculation errors surface here.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Keys come only from the model and version options, so the cooling and heating calls in
        /// calcWorkingModes get the same pair. Returns two empty strings before Init, or on a parse
        /// error for an owned engine.
        /// </summary>
        public override Tuple<String, String> PolynomialSearchKeys(partLoad.OperatingMode mode, String commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(String.Empty, String.Empty);

            if (!isEngineLinked)
            {
                // Side effect: re-parsing an owned engine with another code changes the unit that
                // every later method of this instance sees.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(String.Empty, String.Empty);
            }

            string model = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");

            return Tuple.Create(model, version);
        }

        /// <summary>
        /// Expects the controls in a fixed order: air pressure, cooling air temperature, cooling
        /// water outlet, heating water outlet. A list longer than one must therefore hold at least
        /// four.
        /// </summary>
        public override void UpdateOptions(String commercial_code, List<control_item> ctrls)
        {
            #region common

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            // the first element is always the air head pressure
            UpdateAirHeads(ctrls[0]);

            // if list contains only one element (air pressure) there's no more to do
            if (ctrls.Count == 1)
                return;

            UpdateCoolTBS(ctrls[1]);
            UpdateCoolTWout(ctrls[2]);
            UpdateHeatTWout(ctrls[3]);
            #endregion
        }

        /// <summary>
        /// For an owned engine the code was just assigned, so the local envelopes are used whenever
        /// the engine accepts it. A linked engine holding another code falls back to the base
        /// class.
        /// </summary>
        public override List<Envelope> GetEnvelopes(String commercialCode, eCalcWhere mode, params double[] parameters)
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

        /// <summary>
        /// Reads the diagram row keyed "0","0" for the current size and version and returns the
        /// entry at the given index.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }

        #region Unit data calculation

        /// <summary>
        /// Builds per-mode inputs from the catalogue data in ke.GeneralData and the requested
        /// conditions already in ke.Results, runs the calculator on `ke`, then adds part-load and
        /// IPLV figures unless the mode is nominal.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo coolInfo = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heatInfo = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recovInfo = new AirToWater.UnitInfo();
            // Fixed at 1 and passed as the recovery factor to the energy analyses and the
            // part-load calls.
            double? partialRecFactor = 1;

            coolInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolInfo.Power = ke.GeneralData.Cooling.Power;
            coolInfo.Current = ke.GeneralData.Cooling.Current;
            coolInfo.Air_temperature = COOLING_AIR;

            coolInfo.AirFlow = ke.GeneralData.Cooling.AirExchanger.AirFlow;
            coolInfo.FanPower = ke.GeneralData.Cooling.AirExchanger.Power;

            coolInfo.WaterOut_temperature = COOLING_WATER_OUT;
            coolInfo.DT = COOLING_WATER_DT;
            coolInfo.DT_min = COOLING_WATER_DT_MIN;
            coolInfo.DT_max = COOLING_WATER_DT_MAX;
            coolInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // loadPolyData evaluates each polynomial at the requested dry air temperature in
            // ke.Results, so those results must be set before this runs.
            coolInfo.coeff_capacity = loadPolyData((int)ePolyType.CoolingCapacity);
            coolInfo.coeff_power = loadPolyData((int)ePolyType.CoolingAbsorbed);
            coolInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling);
            coolInfo.coeff_dcpx = loadPolyData((int)ePolyType.CoolingDcpxFanAbsorbed);
            coolInfo.coeff_psu = loadPolyData((int)ePolyType.CoolingPsuFanAbsorbed);
            coolInfo.coeff_airflow = null;

            heatInfo.Capacity = ke.GeneralData.Heating.Capacity;
            heatInfo.Power = ke.GeneralData.Heating.Power;
            heatInfo.Current = ke.GeneralData.Heating.Current;
            heatInfo.Air_temperature = HEATING_AIR;

            heatInfo.AirFlow = ke.GeneralData.Heating.AirExchanger.AirFlow;
            heatInfo.FanPower = ke.GeneralData.Heating.AirExchanger.Power;

            heatInfo.WaterOut_temperature = HEATING_WATER_OUT;
            heatInfo.DT = HEATING_WATER_DT;
            heatInfo.DT_min = HEATING_WATER_DT_MIN;
            heatInfo.DT_max = HEATING_WATER_DT_MAX;
            // Heating uses the second K coefficient of the same water exchanger, with the same
            // flow limits as cooling.
            heatInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heatInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heatInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heatInfo.coeff_capacity = loadPolyData((int)ePolyType.HeatingCapacity);
            heatInfo.coeff_power = loadPolyData((int)ePolyType.HeatingAbsorbed);
            heatInfo.envelopes = loadEnvelopes(eCalcWhere.Heating);
            heatInfo.coeff_dcpx = loadPolyData((int)ePolyType.HeatingDcpxFanAbsorbed);
            heatInfo.coeff_psu = loadPolyData((int)ePolyType.HeatingPsuFanAbsorbed);
            heatInfo.coeff_airflow = null;

            // Recovery inputs are filled only when recovery is requested; otherwise recovInfo
            // stays default. Recovery then stays requested only when the cooling air dry
            // temperature is at least 20, so 18 turns it off.
            if (ke.Results.Recovery.ToDo)
            {
                recovInfo.coeff_capacity = loadPolyData((int)ePolyType.PartialRecoveryCapacity);
                recovInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                recovInfo.Power = ke.GeneralData.Recovery.Power;
                recovInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovInfo.DT = RECOVERY_WATER_DT;
                recovInfo.DT_min = RECOVERY_WATER_DT_MIN;
                recovInfo.DT_max = RECOVERY_WATER_DT_MAX;
                recovInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
            }

            // A negative requested available pressure is clamped to 0 before it reaches the
            // calculator and the part-load calls.
            if (ke.Results.FanRequestedAvailablePressure < 0)
                ke.Results.FanRequestedAvailablePressure = 0;

            var calc = new Aldenex.ChillerSelector.AirToWater(
                coolInfo,
                null,
                heatInfo,
                recovInfo,
                0,
                ke.Results.FanRequestedAvailablePressure,
                nominalVolt,
                unitVolt,
                ke.CalculationRule
            );

            // Fan and status settings must be set before Run, which writes the results into `ke`.
            calc.DuctedFan = true;
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(ke);

            // Stores the calculator's DCP state in DCPXon after the run.
            DCPXon = calc.IsDCPactive;

            ke.Messages.AddRange(calc.Messages);

            // Nominal mode ends after the main run, so part-load data and IPLV keep their previous
            // values.
            if (CalculationMode == SelectionCalculationMode.Nominal)
            {
                return;
            }

            Tuple<string, string> polyCool = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> polyHeat = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            // Energy analysis runs for a mode only if its main result has a true status and the
            // part-load tables cover this size, model and version.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyCool.Item1, polyCool.Item2, partLoad.OperatingMode.Cooling))
            {
                calc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyCool.Item1, polyCool.Item2, COOLING_WATER_DT, (double)partialRecFactor, double.NaN);
            }

            if (ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyHeat.Item1, polyHeat.Item2, partLoad.OperatingMode.Heating))
            {
                calc.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, polyHeat.Item1, polyHeat.Item2, HEATING_WATER_DT, (double)partialRecFactor, partLoad.OperatingMode.Heating);
            }

            #region part load

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with zero DT takes the full-load water flow as its flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                part_load.Calculate(unitConfig.UnitCode, unitConfig.GetKey("size"),
                    polyCool.Item1, polyCool.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity,
                    ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    (double)partialRecFactor,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling, ke.CalculationRule,
                    ke.GeneralData.Cooling.AirExchanger.Power,
                    ke.GeneralData.Cooling.AirExchanger.AirFlow,
                    ke.Results.FanRequestedAvailablePressure,
                    ke.GeneralData.Cooling.AirExchanger.Efficiency);

                // A first row at load 100 is overwritten with the main run's results, so full load
                // matches the headline figures; COP() fills EER in both modes.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;
                }

                part_load.Calculate(unitConfig.UnitCode, unitConfig.GetKey("size"),
                    polyHeat.Item1, polyHeat.Item2,
                    ke.Results.Heating.PartLoadData,
                    ke.GeneralData.Heating.Capacity,
                    ke.GeneralData.Heating.Power,
                    HEATING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient2,
                    (double)partialRecFactor,
                    ke.Results.Heating.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Heating, ke.CalculationRule,
                    ke.GeneralData.Heating.AirExchanger.Power,
                    ke.GeneralData.Heating.AirExchanger.AirFlow,
                    ke.Results.FanRequestedAvailablePressure,
                    ke.GeneralData.Heating.AirExchanger.Efficiency);

                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }

            // IPLV is computed on every non-nominal run, whatever the cooling status, using the 50
            // Hz AHRI rule and the cooling capacity, power and pumps.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"),
                polyCool.Item1, polyCool.Item2,
                ke.GeneralData.Cooling.Capacity,
                ke.GeneralData.Cooling.Power,
                COOLING_WATER_DT,
                ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(),
                AHRI_RULE_FOR_50HZ,
                ke.GeneralData.Cooling.AirExchanger.Power,
                ke.GeneralData.Cooling.AirExchanger.AirFlow,
                ke.Results.FanRequestedAvailablePressure,
                ke.GeneralData.Heating.AirExchanger.Efficiency);
            #endregion
        }
        #endregion

        /// <summary>
        /// Picks the air dry temperature that the polynomial is evaluated at: cooling and recovery
        /// types use the cooling value, heating types the heating value, and any other type NaN.
        /// The search key comes from a cooling-mode call, which gives the same pair as a heating
        /// call.
        /// </summary>
        private double[] loadPolyData(int unitType)
        {
            double associatedData;
            Tuple<string, string> polyKey = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch ((ePolyType)unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.CoolingDcpxFanAbsorbed:
                case ePolyType.CoolingPsuFanAbsorbed:
                    associatedData = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                case ePolyType.HeatingDcpxFanAbsorbed:
                case ePolyType.HeatingPsuFanAbsorbed:
                    associatedData = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                case ePolyType.PartialRecoveryCapacity:
                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.TotalRecoveryAbsorbed:
                    associatedData = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    associatedData = Double.NaN;
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKey.Item1, polyKey.Item2, (ePolyType)unitType, 0, associatedData);
        }

        #region Utility
        /// <summary>
        /// Loads the pump list when the plumbing option is not "00". It gives heating a deep copy
        /// so that later changes to one list do not reach the other, counts standby pumps and adds
        /// pump currents to the electrical data.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            // With plumbing "00" the pump lists are left as loaded and standby_pumps stays 0.
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = LoadPumpList(
                unitCode,
                unitConfig.GetKey("size"),
                unitConfig.GetKey("model"),
                null,
                unitConfig.GetKey("plumbing"),
                unitVolt);

            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // Any even digit anywhere in the plumbing code, e.g. "P2", makes every listed pump
            // count again as standby.
            if (unitConfig.GetKey("plumbing").IndexOfAny(new char[] { '2', '4', '6', '8' }) != -1)
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Currents are added only to positive FLA and LRA, so a zero value stays zero; for
                // example 50 plus pumps of 3 and 3 gives 56.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // A missing pump match adds a message the user cannot clear, which makes GetUnitData
            // fail if HasErrors counts it.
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
        /// Clamps the cooling air temperature: the fixed range is -10..44 with default 35, and
        /// Checking replaces it with the lowest and highest Y bounds of all cooling envelopes.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double tMin = COOLING_AIR_MIN;
            double tMax = COOLING_AIR_MAX;
            double defaultTemp = COOLING_AIR;

            // Rounding to 5 decimals keeps float noise such as 44.0000001 from resetting a value
            // sitting on the limit.
            double currentValue = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envs = loadEnvelopes(eCalcWhere.Cooling);
                tMin = envs.Min(envelope => envelope.MinY());
                tMax = envs.Max(envelope => envelope.MaxY());
            }

            // An out-of-range value is replaced by the default, not clamped to the nearest limit.
            if ((currentValue < tMin || currentValue > tMax))
                tbox.value = defaultTemp;

            tbox.minimum_value = tMin;
            tbox.maximum_value = tMax;
        }

        /// <summary>
        /// Clamps the cooling water outlet to -10..18 with default 7; in Checking with application
        /// "°" the minimum rises to 4, so a value of 2 resets to 7.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double tMin = COOLING_WATER_OUT_MIN;
            double tMax = COOLING_WATER_OUT_MAX;
            double defaultTemp = COOLING_WATER_OUT;

            double currentValue = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "°") && selType == eSelectionType.Checking)
                tMin = 4;

            if ((currentValue < tMin || currentValue > tMax))
                tbox.value = defaultTemp;

            tbox.minimum_value = tMin;
            tbox.maximum_value = tMax;
        }

        /// <summary>
        /// Same scheme as UpdateCoolTBS for the heating water outlet: 25..55 with default 45, or
        /// the heating envelope Y bounds in Checking.
        /// </summary>
        private void UpdateHeatTWout(control_item tbox)
        {
            double tMin = HEATING_WATER_OUT_MIN;
            double tMax = HEATING_WATER_OUT_MAX;
            double defaultTemp = HEATING_WATER_OUT;

            double currentValue = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envs = loadEnvelopes(eCalcWhere.Heating);
                tMin = envs.Min(envelope => envelope.MinY());
                tMax = envs.Max(envelope => envelope.MaxY());
            }

            if ((currentValue < tMin || currentValue > tMax))
                tbox.value = defaultTemp;

            tbox.minimum_value = tMin;
            tbox.maximum_value = tMax;
        }

        /// <summary>
        /// Air static pressure control: 0..600 with default 120. In Checking, when all three
        /// diagram values are positive, the default becomes the nominal value and the maximum the
        /// larger of the two maxima, e.g. 150, 250, 200 gives default 150 and maximum 250.
        /// </summary>
        private void UpdateAirHeads(control_item tbox)
        {
            double pMin = 0;
            double pMax = 600;
            double defaultPressure = 120;

            if (selType == eSelectionType.Checking)
            {
                double[] data = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "50", "0");
                if (data[0] > 0 && data[1] > 0 && data[2] > 0)
                {
                    defaultPressure = data[0];
                    pMax = Math.Max(data[1], data[2]);
                }
            }

            // Null limits mark a control not yet set up, so its value is reset to the default then
            // too.
            if (tbox.value < pMin || tbox.value > pMax || tbox.minimum_value == null || tbox.maximum_value == null)
                tbox.value = defaultPressure;

            tbox.minimum_value = pMin;
            tbox.maximum_value = pMax;
        }

        public override bool hasFanSpeedControl()
        {
            return true;
        }
        #endregion

        #region TECHNICAL DOCUMENT
        /// <summary>
        /// Returns null before Init or before any data is loaded. The pump count passed includes
        /// the standby pumps, and the plumbing key is passed only when plumbing is not "00".
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            return GetTechnicalDocument(language, unitConfig, "model", false, false, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }
        #endregion

        /// <summary>
        /// Only the warning list has content: one low-temperature alert when cooling is requested
        /// and the cooling water outlet is below the first slicer of the first valve. Otherwise the
        /// list is empty.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var result = new List<baseElement>();

            if (ke == null)
                return result;

            if (warningOnly)
                if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < tValves[0].Slicers[0])
                {
                    result.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_LowTemperatureHeatPump", language)));
                }

            return result;
        }

        /// <summary>
        /// Needs "air_heatpump" and at least one of the two version keys, which map to "A" and "E".
        /// For each size and version row and each fan option it tries application options until one
        /// passes the configuration check and both envelope tests, so each size, version and fan
        /// combination adds at most one unit.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> matchedUnits = new List<Tuple<string, string>>();
            DataTable selectedSizes;
            List<string> selectedVersions = new List<string>();
            Tuple<int, int> coolCapacityRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatCapacityRange = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_heatpump"))
                return matchedUnits;

            if (searchedKeys.Contains("version-highefficiency"))
            {
                selectedVersions.Add("A");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                selectedVersions.Add("E");
            }

            if (selectedVersions.Count == 0)
                return matchedUnits;


            for (int i = 0; i < selectedVersions.Count; i++)
            {
                selectedVersions[i] = BuildDbVersion(selectedVersions[i]);
            }

            // Range = asked capacity ± tolerance percent, e.g. 100 with 10 gives 90..110; it stays
            // (0,0) when nothing is asked.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                coolCapacityRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                );
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatCapacityRange = new Tuple<int, int>(
                    referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)
                );
            }

            selectedSizes = FindUnitRange(
                unitCode,
                selectedVersions.ToArray(),
                coolCapacityRange,
                heatCapacityRange
            );

            if (selectedSizes == null || selectedSizes.Rows.Count == 0)
                return matchedUnits;

            List<string> currentConfigOptions = unitConfig.GetChosenOptions();
            bool matched = false;
            foreach (DataRow row in selectedSizes.Rows)
            {
                // The chosen options are edited in place, and slot 0 holds the size.
                currentConfigOptions[0] = row["Size"].ToString();
                currentConfigOptions[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (string fanOption in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Reset for each fan option; the break on a match ends only the application
                    // loop.
                    matched = false;
                    currentConfigOptions[unitConfig.GetKeyIndex("fan_group")] = fanOption;

                    foreach (string appOption in unitConfig.GetKeyOptionList("application"))
                    {
                        if (matched)
                            break;

                        currentConfigOptions[unitConfig.GetKeyIndex("application")] = appOption;

                        if (!unitConfig.CheckConfiguration(currentConfigOptions))
                            continue;

                        List<Envelope> coolEnvelopes = loadEnvelopes(currentConfigOptions[unitConfig.GetKeyIndex("size")], currentConfigOptions[unitConfig.GetKeyIndex("version")],
                            currentConfigOptions[unitConfig.GetKeyIndex("application")], eCalcWhere.Cooling);
                        List<Envelope> heatEnvelopes = loadEnvelopes(currentConfigOptions[unitConfig.GetKeyIndex("size")], currentConfigOptions[unitConfig.GetKeyIndex("version")],
                            currentConfigOptions[unitConfig.GetKeyIndex("application")], eCalcWhere.Heating);

                        // The cooling outlet is tested against the X axis of the cooling envelopes
                        // and the heating outlet against the Y axis of the heating envelopes.
                        if (coolEnvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) && heatEnvelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                        {
                            // The name is UnitName followed by every chosen option joined with no
                            // separator.
                            matchedUnits.Add(
                                new Tuple<string, string>(
                                    unitConfig.UnitCode,
                                    unitConfig.UnitName + string.Join("", currentConfigOptions.ToArray())
                                )
                            );
                            matched = true;
                            break;
                        }
                    }
                }
            }

            return matchedUnits;
        }

        #region Envelopes Calculation

        /// <summary>
        /// Uses the size, version and application currently parsed in the engine.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("version"), unitConfig.GetKey("application"), operationMode);
        }

        /// <summary>
        /// Heating envelopes come back as loaded. Cooling envelopes pass through
        /// SetLowTemperatureEnvelopes with the valve for the given application and the current
        /// cooling outlet temperature, except before the first load, when `ke` is null and they are
        /// returned unchanged.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, eCalcWhere operationMode)
        {
            var retList = new List<Envelope>();

            var currentThermostaticValve = tValves.Find(unitApplication);

            if (operationMode == eCalcWhere.Heating)
            {
                retList.AddRange(LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode));
            }
            else
            {
                // add envelopes to return list according to the found thermostatic valve
                // if there's no valve, just return it entirely

                foreach (Envelope env in LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode))
                {
                    if (ke == null)
                    {
                        retList.Add(env);
                    }
                    else
                    {
                        retList.AddRange(SetLowTemperatureEnvelopes(env, currentThermostaticValve, Color.Black, "lowTemp", ke.Results.Cooling.WaterExchanger.OutletTemperature), operationMode);
                    }
                }
                
            }

            return retList;
        }
        #endregion
    }
}
