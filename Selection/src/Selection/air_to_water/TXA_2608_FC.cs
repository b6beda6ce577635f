/*
 * Configures and calculates one air-to-water chiller with free cooling. Init binds a configuration
 * engine to a commercial code, and Setup fixes the default limits and reference points for cooling
 * and free cooling. GetUnitData loads the unit's data set into the inherited field ke only when
 * the commercial code changes. It then runs calcWorkingModes, which builds cooling and
 * free-cooling inputs from polynomials and envelopes, runs the calculation engine, and adds
 * target-capacity, energy and part-load results. The remaining overrides answer the host with
 * search keys, field limits, envelopes, alternative units, the technical document and notes, and
 * most of them read unitConfig and unitCode with no null check, so Init must run first.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

using pl = Aldenex.ChillerSelector.partLoad;
using g = zentaVio.Generic;
using com = Aldenex.Configurator;

namespace Selection.air_to_water
{
    /// <summary>
    /// Relies on state inherited from _Base (ke, unitConfig, unitCode, the limit fields and
    /// part_load), which the methods here fill and share between calls.
    /// </summary>
    class TXA_2608_FC : _Base
    {
        /// <summary>
        /// Holds the commercial code whose data currently sits in ke. GetUnitData compares against
        /// it to skip reloading. Empty means nothing is loaded yet or the last load failed.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Both voltages are reset to 400 on each reload and passed on to the pump list lookup and
        /// the calculation engine.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;

        /// <summary>
        /// Only the Checking value makes UpdateCoolTbsTwout narrow the field limits to the unit's
        /// envelopes.
        /// </summary>
        g.eSelectionType selType;
        /// <summary>
        /// Set by loadPlumbingData and added to the running pump count in the technical document.
        /// </summary>
        int standby_pumps;

        public override void Init(string unit_code, g.eSelectionType sel_type, string commercial_code)
        {
            //Prima inizializzazione come copia del metodo dell'interfaccia
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type; //Salvataggio del tipo di selezione per gestire gli envelope
            unitConfig = new com.ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == g.eSelectionType.Checking; //Binding sulle combo solo durante il check
            unitConfig.CommercialCode = commercial_code;
            // When not linked, this class owns the engine, so later methods assign CommercialCode
            // themselves before reading keys.
            isEngineLinked = false;

            Setup();
        }

        public override void Init(com.ConfigEngine engine)
        {
            //Prima inizializzazione come copia del metodo dell'interfaccia
            unitCode = engine.UnitCode.Replace(".UE", "");
            // Reverses the mapping used by the other Init through the enum's numeric value: a
            // bound engine gives member 1 and an unbound one gives member 0.
            selType = (g.eSelectionType)(engine.BindToMatches ? 1 : 0); //Salvataggio del tipo di selezione per gestire gli envelope
            unitConfig = engine;
            // When linked, the engine's commercial code is set by its owner, so the methods here
            // do not overwrite it.
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// impostazioni di setup comuni indipendenti dall'inizializzazione
        /// </summary>
        void Setup()
        {
            // A fresh part-load calculator is created on each initialisation and is later used by
            // calcWorkingModes.
            part_load = new pl();

            // COOLING_AIR is copied into the data set as the reference air temperature.
            // UpdateCoolTbsTwout also writes it back into an air field that falls out of range.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 45;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 5;
            COOLING_WATER_OUT_MAX = 25;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 15;
            COOLING_WATER_DT = 5;

            // The entering-water range is the outlet range widened by the DT limits: 5 + 3 = 8 and
            // 25 + 15 = 40. The free-cooling air maximum is therefore 40 - 2 = 38.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load, so ke is reused and only recalculated.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Any message left in ke by this call stops the calculation, and those
                    // messages are returned in unitDS.Messages with false.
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
                // From here ke refers to the caller's data set. oldComCode is cleared here and set
                // only after the loads below succeed, so a failed load is loaded again on the next
                // call with the same code.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;
                // The size key is read right after the code is assigned. A parse error ends the
                // load with false while oldComCode is still empty.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == com.ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                // The rates are copied after ClearData, so the clear does not wipe them.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // The keys come from the configuration: model plus version for the unit, plumbing,
                // version for the main, capacity and circuit sections, and version plus plumbing
                // for the exchanger. A false result leaves oldComCode empty.
                if (!ke.LoadValues(g.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), //Modello Version (Es: 0003HH o 0003LNH)
                    string.Empty,
                    unitConfig.GetKey("plumbing"), //Plumbing (es. 00, DD, PG, EE, GG)                    
                    string.Empty, string.Empty, //section_ver, section_freecool_ver
                    unitConfig.GetKey("version"), unitConfig.GetKey("version"), unitConfig.GetKey("version"), //section_main_ver, section_capacity_ver, section_circuits_ver
                    g.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), //section_exch_ver
                    string.Empty)) //section_option_ver
                    return false;
                // The code is recorded only after LoadValues succeeds.
                oldComCode = unitDS.CommercialCode;

                // With the Setup values the cooling reference is air 35, water in 7 + 5 = 12 and
                // water out 7.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                
                // The free-cooling reference air is 2 and the maximum air is 38.
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                //Immagine disegno interno
                ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{"i"}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // Runs after LoadValues because pump currents are added onto the electrical values
                // that LoadValues loaded.
                loadPlumbingData();

                //Set weight, Gas ans Oil charge to empty, if no refrigerant circuit selected
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "V"))
                {
                    // For coil value R or V, both weights become 0 and the gas and oil charges
                    // become null.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;

                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            // Both branches reach this point, and calculation happens only when CalculateToo is
            // set.
            if (CalculateToo)
                calcWorkingModes();

            // Hands the loaded or recalculated data back to the caller through the ref parameter.
            unitDS = ke;
            // Succeeds unless the collected messages include errors.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and version keys, or two empty strings when Init has not run or the
        /// code fails to parse. The mode argument is not read. With an unlinked engine, this call
        /// also changes the engine's current commercial code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(pl.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) //protezione utilizzo senza init
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked) //Se non collegato devo fare il parsing per ogni unità
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == com.ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string sMod = unitConfig.GetKey("model"),
                   sVer = unitConfig.GetKey("version");

            return Tuple.Create(sMod, sVer);
        }

        /// <summary>
        /// ctrls[0] must be the air temperature field and ctrls[1] the water outlet field, so the
        /// list needs at least two items.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) //Se non collegato devo fare il parsing
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTbsTwout(ctrls[0], ctrls[1]);

        }

        /// <summary>
        /// For an unlinked engine the code was just assigned, so the codes match and local
        /// envelopes are returned. A linked engine holding a different code falls back to the base
        /// implementation. The extra parameters are not passed on.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, g.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns an empty list unless "air_freecooling" and at least one of the two version keys
        /// were searched.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {

            var dummy = new List<Tuple<string, string>>(); //Lista vuota di mmodelli compatibili
            if (!searchedKeys.Contains("air_freecooling"))
                return dummy;

            DataTable SimilarModels;
            List<string> Versions = new List<string>();
            Tuple<int, int> capacityRange = new Tuple<int, int>(0, 0);

            //Define Units versions
            if (searchedKeys.Contains("version-highefficiency"))
                Versions.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                Versions.Add("E");

            if (Versions.Count == 0)
                return dummy;
            for (int i = 0; i < Versions.Count; i++)
                Versions[i] = g.BuildDbVersion(Versions[i]);

            //Capacities, to match units or to not found any
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacityRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            SimilarModels = g.FindUnitRange(unitCode, Versions.ToArray(), capacityRange);

            if (SimilarModels == null || SimilarModels.Rows.Count == 0)
                return dummy;

            // Starts from the current configuration's options. Each row overwrites position 0 with
            // its size and the version position with its version, and all other options are kept
            // from the current unit.
            List<string> newOpts = unitConfig.GetChosenOptions();
            foreach (DataRow r in SimilarModels.Rows)
            {
                newOpts[0] = r["Size"].ToString();
                newOpts[unitConfig.GetKeyIndex("version")] = r["Version"].ToString();
                // Only combinations that pass CheckConfiguration are added, as (unit code, unit
                // name followed by the concatenated options).
                if (unitConfig.CheckConfiguration(newOpts))
                    dummy.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", newOpts.ToArray())));

            }
            return dummy;

        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Null until a data set has been loaded and the engine exists.
            if (ke == null || unitConfig == null)
                return null;

            // The pump count includes standby pumps. Plumbing "00" passes null in place of the
            // "plumbing" key.
            return g.GetTechnicalDocument(language,
                                             unitConfig, "model",
                                             false, false, false,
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
                                             ke.Results.Cooling.Pumps.Count + standby_pumps,
                                             ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                             ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                             ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                             ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                             mSystem_converter);
        }

        /// <summary>
        /// Called with warningOnly false, this returns an empty list. With it true, glycol above 20
        /// adds one localized alert.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var ret = new List<baseElement>();
            if (ke == null)
                return ret;

            if (warningOnly)
            {
                if (ke.Results.Cooling.WaterExchanger.Glycol > 20)
                    ret.Add(new FormattedText(g.GetLocalizedString(g.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
            }

            return ret;
        }

        #region methods

        /// <summary>
        /// Starts from the Setup limits. In Checking mode they are replaced by the extremes of all
        /// cooling envelopes, with Y giving the air range and X giving the water outlet range.
        /// </summary>
        private void UpdateCoolTbsTwout(control_item tbox, control_item wout_tbox)
        {
            //Load limite envelopes
            double _min_cond_temp = COOLING_AIR_MIN,
                   _max_cond_temp = COOLING_AIR_MAX,
                   _ref_cond_temp = COOLING_AIR,

                   _min_wout_temp = COOLING_WATER_OUT_MIN,
                   _max_wout_temp = COOLING_WATER_OUT_MAX,

                   _val = 0;

            if (selType == g.eSelectionType.Checking) //applicazione dei limiti solo durante il check
            {
                var envs = loadEnvelopes(g.eCalcWhere.Cooling);

                _min_cond_temp = envs.Min(envelope => envelope.MinY()); //Find lower Y value inside all envelopes
                _max_cond_temp = envs.Max(envelope => envelope.MaxY()); //Find highest Y value inside all envelopes
                _min_wout_temp = envs.Min(envelope => envelope.MinX()); //Find lower x value inside all envelopes
                _max_wout_temp = envs.Max(envelope => envelope.MaxX()); //Find highest x value inside all envelopes

            }

            // Values are rounded to 5 decimals before comparison. An out-of-range air value is
            // reset to the reference, while the outlet is clamped to the nearest limit. With the
            // defaults, air 50 becomes 35, outlet 30 becomes 25 and outlet 3 becomes 5.
            _val = Math.Round(tbox.value, 5);
            if (_val < _min_cond_temp | _val > _max_cond_temp)
                tbox.value = _ref_cond_temp;

            tbox.minimum_value = _min_cond_temp;
            tbox.maximum_value = _max_cond_temp;

            _val = Math.Round(wout_tbox.value, 5);
            if (_val < _min_wout_temp)
                wout_tbox.value = _min_wout_temp;
            if (_val > _max_wout_temp)
                wout_tbox.value = _max_wout_temp;

            wout_tbox.minimum_value = _min_wout_temp;
            wout_tbox.maximum_value = _max_wout_temp;

        }

        /// <summary>
        /// Builds one input set for cooling and one for free cooling, runs the engine on ke, and
        /// then adds target-capacity, energy and part-load results in that order.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater calcEngine;
            AirToWater.UnitInfo data = new AirToWater.UnitInfo();

            AirToWater.UnitInfo COOLING_freeCoolingData = new AirToWater.UnitInfo();

            data.WaterOut_temperature = COOLING_WATER_OUT;
            data.DT = COOLING_WATER_DT;
            data.DT_min = COOLING_WATER_DT_MIN;
            data.DT_max = COOLING_WATER_DT_MAX;
            data.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            data.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            data.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            data.Capacity = ke.GeneralData.Cooling.Capacity;
            data.Power = ke.GeneralData.Cooling.Power;
            data.Current = ke.GeneralData.Cooling.Current;
            data.Air_temperature = COOLING_AIR;
            // loadPolyData reads ke.Results cooling dry temperature as its control value, so the
            // coefficients depend on the results present in ke at this point.
            data.coeff_capacity = loadPolyData(g.ePolyType.CoolingCapacity);
            data.coeff_power = loadPolyData(g.ePolyType.CoolingAbsorbed);
            data.envelopes = loadEnvelopes(g.eCalcWhere.Cooling);

            COOLING_freeCoolingData.Capacity = ke.GeneralData.FreeCooling.Capacity;
            COOLING_freeCoolingData.Power = ke.GeneralData.FreeCooling.Power;
            COOLING_freeCoolingData.Air_temperature = FREECOOLING_AIR;
            COOLING_freeCoolingData.WaterOut_temperature = FREECOOLING_WATER_IN;
            COOLING_freeCoolingData.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            COOLING_freeCoolingData.coeff_capacity = loadPolyData(g.ePolyType.FreeCoolingCapacity_AirMode);
            COOLING_freeCoolingData.envelopes = loadEnvelopes(g.eCalcWhere.FreeCooling);

            // Both voltages come from the last reload in GetUnitData. The two null arguments mean
            // no other operating modes are given.
            calcEngine = new AirToWater(data, COOLING_freeCoolingData, null, null, nominalVolt, unitVolt, ke.CalculationRule);
            calcEngine.IsVBlock = true;

            calcEngine.HighPerformanceFan = true; //Cooling for "V-Block" units, always At 35 dry temp

            calcEngine.SkipStatusOnErrors = SkipStatusOnErrors; //(applica per tutti i regimi di funzionamento possibili)

            // Run fills ke first, and the later calculations below read its results.
            calcEngine.Run(ke);
            DCPXon = calcEngine.IsDCPactive; //Necessario per parsing coeffs da selTables
            ke.Messages.AddRange(calcEngine.Messages);

            // Keys are taken from the current commercial code. For an unlinked engine this parses
            // the code again.
            var polyKeys = PolynomialSearchKeys(pl.OperatingMode.Cooling, unitConfig.CommercialCode);

            //No matter the situation, must refer to real operating values so use Exchanger's values instead of users
            calcEngine.Calculate_TargetCapacity(selType, ke, polyKeys.Item1, polyKeys.Item2, 1);

            //Calculate freecooling if target capacity is specified
            if (ke.Results.Cooling.Capacity_Asked > 0) //Target capacity is asked
                calcEngine.Calculate_FreeCooling(COOLING_freeCoolingData, data, ke, 0, nominalVolt, unitVolt,
                        ke.Results.HeightASL);

            // Mode None stops here, after the base, target-capacity and free-cooling results.
            if (CalculationMode == SelectionCalculationMode.None) return;

            // ENERGY CLASS ANALYSIS
            if (ke.Results.Cooling.Status && ke.Results.Cooling.Capacity_Asked == 0 && pl.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, pl.OperatingMode.Cooling))
                calcEngine.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT, 1, double.NaN);

            // Both energy analyses run only when no target capacity was asked. The cooling one
            // also needs pl.CanPartload to accept the unit.
            if (ke.Results.FreeCooling.Status && ke.Results.Cooling.Capacity_Asked == 0)
                calcEngine.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT, 1, COOLING_freeCoolingData, data, nominalVolt, unitVolt);

            // Part-load work needs at least one row and a successful cooling result.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with zero DT takes its flow from the full-load water exchanger
                // result.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                // Without an asked capacity the normal part-load calculation runs; otherwise the
                // target-capacity variant runs with the tolerance and the computed capacity.
                if (ke.Results.Cooling.Capacity_Asked == 0)
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                                    ke.Results.Cooling.PartLoadData,
                                    ke.GeneralData.Cooling.Capacity,
                                    ke.GeneralData.Cooling.Power,
                                    COOLING_WATER_DT,
                                    ke.GeneralData.WaterExchanger.Kcoefficient,
                                    1,
                                    ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(),
                                    pl.OperatingMode.Cooling,
                                    ke.CalculationRule);
                else
                    part_load.CalculateWithTargetCapacity(ke.Results.Cooling.Capacity_Asked_Tolerance,
                                    ke.Results.Cooling.Capacity,
                                    unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                                    ke.Results.Cooling.PartLoadData,
                                    ke.GeneralData.Cooling.Capacity,
                                    ke.GeneralData.Cooling.Power,
                                    COOLING_WATER_DT,
                                    ke.GeneralData.WaterExchanger.Kcoefficient,
                                    1,
                                    ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(),
                                    pl.OperatingMode.Cooling,
                                    ke.CalculationRule);

                // A first row at 100 percent load is overwritten with the full-load capacity,
                // power and COP, so the table matches the main result.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Reached whenever the mode is not None, whatever the cooling status.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                                  ke.GeneralData.Cooling.Capacity,
                                  ke.GeneralData.Cooling.Power,
                                  COOLING_WATER_DT,
                                  ke.GeneralData.WaterExchanger.Kcoefficient,
                                  ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(),
                                  g.AHRI_RULE_FOR_50HZ);

            //FreeCooling_IPLV not supported on this units.
        }

        /// <summary>
        /// The control value is the cooling dry temperature for capacity and absorbed power, 0 for
        /// air-mode free cooling, and NaN for any other type. All types use the cooling-mode search
        /// keys.
        /// </summary>
        double[] loadPolyData(g.ePolyType unitType)
        {
            double ctrl;
            var polyKey = PolynomialSearchKeys(pl.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case g.ePolyType.CoolingCapacity:
                case g.ePolyType.CoolingAbsorbed:
                    ctrl = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case g.ePolyType.FreeCoolingCapacity_AirMode:
                    ctrl = 0;
                    break;
                default:
                    ctrl = double.NaN;
                    break;
            }
            return g.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKey.Item1, polyKey.Item2, unitType, 0, ctrl);
        }

        private void loadPlumbingData()
        {
            // Reset first, so a unit without plumbing reports no standby pumps.
            standby_pumps = 0;
            // With plumbing "00", no pumps are loaded and no missing-pump message is raised.
            if (unitConfig.IsValue("plumbing", "00"))
                return; //No plumbing required

            ke.Results.Cooling.Pumps = g.LoadPumpList(unitCode,
                                                  null,
                                                  null,
                                                  null,
                                                  unitConfig.GetKey("plumbing"),
                                                  unitVolt);

            // For plumbing types D_ and J_, every loaded pump is also counted as standby, which
            // doubles the pump count in TechnicalDocument.
            if (unitConfig.IsValue("plumbing_type", "D_") || unitConfig.IsValue("plumbing_type", "J_"))
                standby_pumps = ke.Results.Cooling.Pumps.Count;

            foreach (pumpData item in ke.Results.Cooling.Pumps)
            {
                // Pump current is added only where FLA or LRA is already positive, so a zero value
                // stays zero.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += item.MaximumInputCurrent;

                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += item.MaximumInputCurrent;
            }

            // This message is marked as not clearable.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new g.CalculationMessage() { message = g.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Loads the cooling envelopes for the size and application plus version. For free cooling,
        /// it replaces them with a single quadrilateral built from the limits, with entering water
        /// on X and air on Y.
        /// </summary>
        private List<Envelope> loadEnvelopes(g.eCalcWhere operationMode)
        {

            var envelopes = g.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), g.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version")), g.eCalcWhere.Cooling);

            if (operationMode == g.eCalcWhere.FreeCooling)
            {
                Envelope FREECOOL_ENVELOPE = new Envelope();

                // With the Setup values the corners are (8, -20), (8, 6), (40, 38) and (40, -20).
                FREECOOL_ENVELOPE.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);                     //Basso        Sinistra      
                FREECOOL_ENVELOPE.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));          //Alto         Sinistra
                FREECOOL_ENVELOPE.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);                     //Alto         Destra
                FREECOOL_ENVELOPE.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);                     //Basso        Destra

                FREECOOL_ENVELOPE.LocalizationTag = "std";
                FREECOOL_ENVELOPE.Type = Envelope.EnvelopeType.Standard;

                if (unitConfig != null)
                {
                    //Extend upper limit, where to intersect with lower limit, else cut to the lower part of the envelope
                    if (unitConfig.IsValue("application", "°"))
                        FREECOOL_ENVELOPE.SplitFromXvalue(envelopes.Find(e => e.Type == Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0);
                    else //Cut upper limit, where to intersect lower limit
                        FREECOOL_ENVELOPE.SplitFromXvalue(envelopes.Find(e => e.Type == Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1);
                }
                // The cooling envelopes are dropped, so the caller receives only the free-cooling
                // one.
                envelopes.Clear();
                envelopes.Add(FREECOOL_ENVELOPE, g.eCalcWhere.FreeCooling);
            }

            return envelopes;
        }

        #endregion
    }
}
