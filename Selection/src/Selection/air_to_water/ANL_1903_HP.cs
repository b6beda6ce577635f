/*
 * Configures and calculates one reversible air-to-water heat pump unit. Init stores the unit code
 * and a ConfigEngine, and Setup fixes the default and limit temperatures for cooling, heating and
 * recovery. GetUnitData loads catalogue data into the shared ke structure only when the commercial
 * code changes, caching by oldComCode, and then calcWorkingModes runs full-load, part-load and
 * IPLV calculations from polynomials and envelopes. GetAvailableUnits searches the database for
 * sizes in the asked capacity range and keeps, for each size and plumbing, the first valid
 * application whose envelopes accept the requested outlet temperatures. Most members read
 * unitConfig, which in this class is set only by Init, so Init must run first.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using Newtonsoft.Json;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    class ANL_1903_HP: _Base
    {
        /// <summary>
        /// Commercial code whose data currently sits in ke. Empty means nothing is cached, so the
        /// next GetUnitData reloads.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Both are set together from the power_supply key in GetUnitData: 230 for "M", otherwise
        /// 400. Both are passed to AirToWater, and unitVolt is also used to pick pumps.
        /// </summary>
        int unitVolt, nominalVolt;
        /// <summary>
        /// In Checking mode UpdateCoolTWout takes its lower bound from the cooling envelopes
        /// instead of COOLING_WATER_OUT_MIN.
        /// </summary>
        eSelectionType selType;

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Database lookups use the code without ".UE", while the ConfigEngine still receives
            // unit_code unchanged.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Matching is bound only in Checking mode. The engine-based Init maps BindToMatches
            // back to the selection type the same way.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // The engine is owned here, so GetUnitData and PolynomialSearchKeys push commercial
            // codes into it themselves.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            // A linked engine keeps the caller's commercial code; GetUnitData and
            // PolynomialSearchKeys do not overwrite it.
            isEngineLinked = true;
            Setup();
        }

        void Setup()
        {
            // A fresh part-load calculator is created on each Init, so nothing carries over from
            // an earlier unit.
            part_load = new Aldenex.ChillerSelector.partLoad();
            // Limits and defaults of the operating conditions. The defaults seed the reference
            // conditions in GetUnitData and the inputs in calcWorkingModes. The cooling outlet
            // min/max bound user input in UpdateCoolTWout.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
            HEATING_AIR_MIN = -10;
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
            RECOVERY_WATER_OUT = 50;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;
            // Marks the unit as air condensed, cooling and heating, and gas reversible.
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: ke is reused and nothing is read again from
            // the database.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo == true)
                {
                    // ke is passed to unitDS's ClearAndCopyDataButKeepingPumps. If ke already
                    // holds messages from the earlier run, they are handed to unitDS and the call
                    // fails without recalculating.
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
                // A new code: ke takes the caller's structure. oldComCode is cleared first, so any
                // failure below leaves no cache match and the next call loads again.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                // Read after the commercial code is applied, so the size comes from the new code.
                ke.UnitSize = unitConfig.GetKey("size");
                // A code that fails to parse stops here, before ke.ClearData, so no partial data
                // is built. Since oldComCode is not yet updated, the next call with the same code
                // loads the data again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;
                ke.ClearData();
                //Rates IT/EXP
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                //Nominal volt
                if (unitConfig.GetKey("power_supply") == "M") { unitVolt = 230; nominalVolt = 230; }
                else { unitVolt = 400; nominalVolt = 400; }

                // A heat_recovery value of "°" sends an empty string as the fourth argument;
                // otherwise the raw key is sent. The database version comes from heat_recovery and
                // plumbing. A failed load returns with oldComCode still empty.
                if (ke.LoadValues(unitConfig.GetKey("power_supply"), string.Empty, unitConfig.GetKey("plumbing"), unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("heat_recovery"), string.Empty, unitConfig.GetKey("power_supply"), string.Empty,
                    BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("plumbing")),
                    string.Empty) == false)
                    return false;
                // The cache is marked only after LoadValues succeeds.
                oldComCode = unitDS.CommercialCode;
                //SetupDS-1----Chiller conditions-------------------------------
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet is outlet plus DT, so the defaults give 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                //----HP conditions-------------------------------
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // Wet bulb is taken one degree below dry bulb: 7 gives 6.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                // For heating the inlet is outlet minus DT: 45 - 5 = 40.
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;
                //----------------------
                if (unitConfig.IsSizeEqualToOrLessThan("041"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_One{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else if (unitConfig.IsSizeLessThan("103"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // The drawing above has three size bands, up to 041, below 103, and the rest, each
                // with an "_SP" suffix when the technical space is not empty. Pumps and their
                // currents are added next.
                loadPlumbingData();
                // For coil options R and S, both weights are set to 0.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs on both the cached and the fresh path, so each call recalculates with the
            // current inputs.
            if (CalculateToo == true)
                calcWorkingModes();

            // Runs after calcWorkingModes, so it overrides the DCPXon value taken from the
            // calculator. The flag is cleared for heat_recovery D and for sizes 031 to 091.
            if (unitConfig.IsValue("heat_recovery", "D")) DCPXon = false;
            if (DCPXon == true && unitConfig.IsSizeEqualToOrGreaterThan("031") && unitConfig.IsSizeEqualToOrLessThan("091"))
                DCPXon = false;

            // The caller gets ke itself. Success means no error messages, while warnings may
            // remain.
            unitDS = ke;
            return ke.Messages.HasErrors() == false;
        }

        public override bool CanPartload()
        {
            // This override reports no part-load support. calcWorkingModes still asks
            // partLoad.CanPartload on its own.
            return false;
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Before Init there is nothing to search with, so empty keys are returned.
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                // This changes the engine's current code as a side effect. A code that fails to
                // parse yields empty keys.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            // Only the model key is used; the version key is always empty and mode is ignored, so
            // cooling and heating get the same keys.
            string model_key_to_search = unitConfig.GetKey("model");
            string version_key_to_search = string.Empty;
            return Tuple.Create(model_key_to_search, version_key_to_search);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // Only the first control is validated, as the cooling water outlet, so ctrls must hold
            // at least one item.
            unitConfig.CommercialCode = commercial_code;
            UpdateCoolTWout(ctrls[0]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            // When the engine keeps the given code, this unit's envelopes for mode are returned;
            // otherwise the base class answers. The extra parameters are not used.
            unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            return base.GetEnvelopes(commercialCode, mode);
        }

        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> available_list = new List<Tuple<string, string>>();
            DataTable units_range;
            // Ranges stay (0,0) for any mode with no asked capacity.
            Tuple<int, int> rangeCooling = new Tuple<int, int>(0, 0), rangeHeating = new Tuple<int, int>(0, 0);
            //Controllo se i filtri di ricerca permettono la selezione per questa unità
            if (!searchedKeys.Contains("air_heatpump")) return available_list;
            // Both filter keys must be present; if either is missing, the list is empty.
            if (!searchedKeys.Contains("version-standard")) return available_list;
            //Calcolo i range di potenza frigorifera e calorifera chiesti
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                rangeCooling = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            // The heating range is built the same way as the cooling one, from the asked capacity
            // and its percentage tolerance.
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                rangeHeating = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));
            //Ricerco le taglie compatibili nel DB
            units_range = FindUnitRange(unitCode, null, rangeCooling, rangeHeating);
            // No size in range means no candidates.
            if (units_range == null || units_range.Rows.Count == 0) return available_list;
            //inizio a comporre la riga codice commerciale con le opzioni disponibili
            List<string> indexValues = unitConfig.GetChosenOptions();
            bool found = false;
            List<Envelope> listE;
            foreach (DataRow row in units_range.Rows)
            {
                indexValues[0] = row["Size"].ToString();
                foreach (string plumbing in unitConfig.GetKeyOptionList("plumbing"))
                {
                    indexValues[unitConfig.GetKeyIndex("plumbing")] = plumbing;
                    // Reset for each plumbing, so at most one application is added per size and
                    // plumbing pair. Later applications are skipped once one fits.
                    found = false;
                    foreach (string version in unitConfig.GetKeyOptionList("application"))
                    {
                        if (found) continue;
                        indexValues[unitConfig.GetKeyIndex("application")] = version;
                        // Only configurations the engine accepts get the envelope test.
                        if (unitConfig.CheckConfiguration(indexValues))
                        {
                            // Cooling and heating envelopes for the candidate size and
                            // application. The cooling outlet must lie on the X range of the
                            // cooling set, and the heating outlet on the Y range of the heating
                            // set.
                            List<Envelope> listC = loadEnvelopes(indexValues[unitConfig.GetKeyIndex("size")],
                                indexValues[unitConfig.GetKeyIndex("application")],
                                eCalcWhere.Cooling);
                            listE = loadEnvelopes(indexValues[unitConfig.GetKeyIndex("size")],
                                indexValues[unitConfig.GetKeyIndex("application")],
                                eCalcWhere.Heating);
                            //Controllo se la Temperatura di uscita dell'acqua sia ammissibile nell'inviluppo
                            if (listC.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) &&
                                listE.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                            {
                                // Each entry pairs the unit code with the unit name followed by
                                // the concatenated option values.
                                available_list.Add(new Tuple<string, string>(unitConfig.UnitCode,
                                    unitConfig.UnitName + string.Join("", indexValues.ToArray())));
                                found = true;
                            }
                        }
                    }
                }
            }

            return available_list;
        }

        /// <summary>
        /// Riduzione a 1 step per DC=3 - a 2 step per DC superiore
        /// </summary>
        /// <returns></returns>
        public override bool hasFanSpeedControl()
        {
            // True for sizes within the range 031 to 091, as IsSizeInRange defines it. This is the
            // same band where GetUnitData clears DCPXon.
            return unitConfig.IsSizeInRange("031", "091");
        }

        /// <summary>
        /// Restituisce il documento tecnico dell'unità richiesta
        /// </summary>
        /// <returns>array con i paragrafi del documento tecnico</returns>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            //Se non ho dati per generare la descrizione esco
            if (ke == null || unitConfig == null)
                return null;

            // DCPXon fills two flags. The plumbing key name is passed only when plumbing is not
            // "°", and null otherwise.
            return GetTechnicalDocument(language, unitConfig, "model",
                DCPXon, DCPXon, false,
                //DATI frigo ABS
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                //DATI calo GEN
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature,
                ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature,
                ke.Results.Heating.WaterExchanger.OutletTemperature,
                //DATI Common
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "°") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count,
                //DATI tasnk
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter
                );
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> list = new List<baseElement>();
            // Before any data is loaded there is nothing to note.
            if (ke == null) return list;
            //Se in DCPXon è true aggiungo una nota
            if (warningOnly && DCPXon)
                list.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            // Only the DCPX accessory note exists, and only in warning-only mode while DCPXon is
            // set.
            return list;
        }

        #region UPDATE-CONFIGURATION-DATA
        private void UpdateCoolTWout(control_item tbox)
        {
            // Bounds start from the Setup limits, -10 to 18 with default 7.
            double _min = COOLING_WATER_OUT_MIN;
            double _max = COOLING_WATER_OUT_MAX;
            double _def = COOLING_WATER_OUT;
            //Arrotondo il valore perchè conunque escono dei valori sminchiati
            double value = Math.Round(tbox.value, 5);

            // In Checking mode the minimum becomes the smallest X over the cooling envelopes; the
            // maximum stays 18.
            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                _min = envelopes.Min(envelope => envelope.MinX());
            }
            //Se il valore esce dai limiti assegno il valore di default
            if (value < _min || value > _max)
            {
                // An out-of-range value is reset to the default, not clamped: 20 with max 18
                // becomes 7. The bounds are written back in any case.
                tbox.value = _def;
            }
            tbox.minimum_value = _min;
            tbox.maximum_value = _max;
        }
        #endregion
        
        #region WORKING-MODES
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo infoC = new AirToWater.UnitInfo();
            AirToWater.UnitInfo infoE = new AirToWater.UnitInfo();
            AirToWater.UnitInfo infoR = new AirToWater.UnitInfo();

            // Cooling inputs are the nominal catalogue values plus the Setup defaults.
            infoC.Capacity = ke.GeneralData.Cooling.Capacity;
            infoC.Power = ke.GeneralData.Cooling.Power;
            infoC.Current = ke.GeneralData.Cooling.Current;
            infoC.Air_temperature = COOLING_AIR;
            infoC.WaterOut_temperature = COOLING_WATER_OUT;
            infoC.DT = COOLING_WATER_DT;
            infoC.DT_min = COOLING_WATER_DT_MIN;
            infoC.DT_max = COOLING_WATER_DT_MAX;
            // Cooling uses Kcoefficient and heating uses Kcoefficient2. Both share the same water
            // exchanger flow limits.
            infoC.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            infoC.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            infoC.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            //POLYNOMIAL COLING
            infoC.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            // Polynomials are looked up with the air temperature already in ke.Results (see
            // loadPolyData).
            infoC.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            //ENVELOPE COLING
            infoC.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // Heating inputs mirror the cooling ones, with the heating defaults.
            infoE.Capacity = ke.GeneralData.Heating.Capacity;
            infoE.Power = ke.GeneralData.Heating.Power;
            infoE.Current = ke.GeneralData.Heating.Current;
            infoE.Air_temperature = HEATING_AIR;
            infoE.WaterOut_temperature = HEATING_WATER_OUT;
            infoE.DT = HEATING_WATER_DT;
            infoE.DT_min = HEATING_WATER_DT_MIN;
            infoE.DT_max = HEATING_WATER_DT_MAX;
            infoE.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            infoE.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            infoE.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            //POLYNOMIAL HEATING
            infoE.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            infoE.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            //ENVELOPE HEATING
            infoE.envelopes = loadEnvelopes(eCalcWhere.Heating);

            //IF THIS MACHINE IS CONFIGURED FOR RECOVERY
            if (ke.Results.Recovery.ToDo)
            {
                //Polynomials
                infoR.Capacity = ke.GeneralData.Recovery.Capacity;
                // Recovery gets no power, current or air temperature, and only a capacity
                // polynomial. Without recovery, infoR keeps its defaults but is still passed on.
                infoR.WaterOut_temperature = RECOVERY_WATER_OUT;
                infoR.DT = RECOVERY_WATER_DT;
                infoR.DT_min = RECOVERY_WATER_DT_MIN;
                infoR.DT_max = RECOVERY_WATER_DT_MAX;
                infoR.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                infoR.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                infoR.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                infoR.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
            }

            // The second argument is null, so no unit info is given in that slot.
            AirToWater calc = new AirToWater(infoC, null, infoE, infoR, nominalVolt, unitVolt, ke.CalculationRule);
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(ke);
            // DCPXon is taken from the calculator here; GetUnitData may clear it afterwards.
            DCPXon = calc.IsDCPactive;
            // Calculator messages are appended to ke's list and are not replaced.
            ke.Messages.AddRange(calc.Messages);

            //IF THIS IS A RAW DATA SELECTION I SKIP PART LOAD CALCULATIONS
            if (CalculationMode == SelectionCalculationMode.SelectionDataOnly)
                return;

            // Both calls return the same keys because the mode is ignored. For an owned engine
            // they also re-apply the current code.
            Tuple<string, string> polyC = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> polyE = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            // The energy analysis runs only for a mode whose full-load result succeeded and for
            // which partLoad reports data.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyC.Item1, polyC.Item2, partLoad.OperatingMode.Cooling))
                calc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyC.Item1, polyC.Item2, COOLING_WATER_DT, 1, double.NaN);
            if (ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyE.Item1, polyE.Item2, partLoad.OperatingMode.Heating))
                calc.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, polyE.Item1, polyE.Item2, HEATING_WATER_DT, 1, partLoad.OperatingMode.Heating);

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first point with zero DT takes its flow from the full-load exchanger flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                // Pumps are deep-copied so the part-load run cannot change the pumps in the
                // results.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyC.Item1, polyC.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient, 1, ke.Results.Cooling.Pumps.DeepCopy(), 
                    partLoad.OperatingMode.Cooling, ke.CalculationRule);
                // A 100% first point is overwritten with the full-load results, so both tables
                // agree. Its EER is taken from COP().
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
                    ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyE.Item1, polyE.Item2,
                    ke.Results.Heating.PartLoadData, ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power, HEATING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient2, 1, ke.Results.Heating.Pumps.DeepCopy(), 
                    partLoad.OperatingMode.Heating, ke.CalculationRule);

                // Same full-load alignment as for cooling.
                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }
            // IPLV is computed whenever this point is reached, regardless of Cooling.Status, using
            // cooling data and the 50 Hz AHRI rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyC.Item1, polyC.Item2,
                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }

        private double[] loadPolyData(ePolyType unitType)
        {
            double air_temp;
            // Keys are always requested as Cooling, which is harmless since the mode does not
            // change them.
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    // Cooling polynomials use the cooling air dry temperature from the current
                    // results.
                    air_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    air_temp = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    // Recovery reuses the cooling air temperature. Any other type gets NaN.
                    air_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    air_temp = double.NaN;
                    break;
            }
            // The air temperature goes in the middle slot, with zeros on either side.
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"),
                keys.Item1, keys.Item2, unitType,
                0, air_temp, 0);
        }

        private void loadPlumbingData()
        {
            //SKIP THE PUMP LOADING FOR STANDARD SHORT-FORM
            if (unitConfig.IsValue("plumbing", "°")) return;
            // Pumps are chosen by size, model, plumbing and unitVolt. If none are found, a
            // non-clearable PumpMissedMatch message is added.
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            //La pompa del caldo è la stessa del freddo
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            //Calcolo intensità con pompa inclusa
            foreach (pumpData pump in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added only to FLA or LRA values that are already
                // positive: FLA 50 with two 3 A pumps gives 56.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }
            //Se non sono state trovate pompe nel DB emetto un messaggio
            if (ke.Results.hasPumps() == false)
                ke.Messages.Add(new CalculationMessage()
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false,
                });
        }

        /// <summary>
        /// Funzione che carica gli inviluppi dell'unità per la modalità richiesta
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // Uses the size and application of the current configuration.
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            List<Envelope> list = LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
            //Se l'unità è destratificatrice --> aggiungo i limiti di DCP
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // For heat_recovery D, the envelope tagged "dcp" is merged into the standard one
                // and removed from the list. Nothing changes unless both exist.
                Envelope dcp_env = list.Find(env => env.Tag == "dcp");
                Envelope std_env = list.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if (std_env != null & dcp_env != null)
                {
                    std_env.MergeWith(dcp_env);
                    list.Remove(dcp_env);
                }
            }
            return list;
        }
        #endregion
    }
}
