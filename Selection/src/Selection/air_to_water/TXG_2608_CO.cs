/*
 * Calculates data for one air-cooled, cooling-only chiller range. The configuration engine parses
 * a commercial code into keys such as size, version, plumbing and coil, and those keys choose the
 * database values, polynomials, envelopes and pumps. GetUnitData loads the unit data into the
 * cached set ke once per commercial code. calcWorkingModes then runs the full-load calculation on
 * that same set, and outside Normal mode it also runs the part-load and IPLV work. The other
 * overrides read the configuration or ke to give option limits, envelopes, candidate units, the
 * technical document and notes. Init must run first, because it creates or takes the engine and
 * sets the design limits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static PageDocument.Document;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    class TXG_2608_CO : _Base
    {
        //stringa di appoggio per il controllo delle variazioni per la selezione
        private string oldComCode = String.Empty;
        /// <summary>
        /// Supply and nominal voltage. GetUnitData sets both to 400 before use; the pump list and
        /// the AirToWater calculation read them.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Number of standby pumps. loadPlumbingData sets it, and TechnicalDocument adds it to the
        /// running pump count.
        /// </summary>
        private int standby_pumps;

        #region Inizializzazione
        /// <summary>
        /// Builds a private engine from the unit code, so isEngineLinked is false and later calls
        /// may write their own commercial code into it. The ".UE" suffix is removed only from
        /// unitCode, not from the code given to the engine.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Generic Initialization Data
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;//se true questa proprietà vincola la configuratrice a scartare ogni opzione che non è presente in gamma
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Takes a shared engine without changing its commercial code. Because isEngineLinked is
        /// true, later calls never overwrite the code on it, and the selection type is recovered
        /// from BindToMatches.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            // Generic Initialization Data
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches) ? Generic.eSelectionType.Checking : Generic.eSelectionType.Unknown;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets the design point and limits used by every later calculation: air from -10 to 45
        /// with 35 as default, water out from 5 to 25 with 7 as default, and a water DT from 3 to
        /// 15 with 5 as default.
        /// </summary>
        private void Setup()
        {
            //unit informations
            part_load = new partLoad();
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 45;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 5;
            COOLING_WATER_OUT_MAX = 25;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 15;
            COOLING_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        #endregion Inizializzazione

        #region Calculate
        /// <summary>
        /// Loads the unit data only when the commercial code changes, then calculates when
        /// CalculateToo is set. Returns false on a parse or load failure, or when the result
        /// carries errors.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: ke is reused and the database is not read
            // again.
            if (oldComCode == unitDS.CommercialCode)//SOLO SE è LO STESSO COMMCODE
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Messages left on the cached set are handed back unchanged, and the call fails
                    // without recalculating.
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
                // The caller's set becomes the new cached set, and every later step writes into
                // it.
                ke = unitDS;
                // Stored before loading finishes; a parse error or a failed load clears it again, so
                // the next call loads again instead of taking the recopy path.
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The size is read first. If the code cannot be parsed, the engine reports
                // ParsingCodeError here and loading stops.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = String.Empty;
                    return false;
                }

                // Data is cleared before LoadValues, so nothing from an earlier unit survives into
                // the new load.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // Each database lookup uses its own key: the version alone, or the version joined
                // with the plumbing or refrigerant key through BuildDbVersion.
                if (!ke.LoadValues(unitConfig.GetKey("version"), //fattore di scambio sisteme aria
                    unitConfig.GetKey("version"), //versione costruttiva
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }), //versione costruttiva+idraulica per la ricerca dei valori polinomiali
                    String.Empty, //opzione DCPX da applicare
                    String.Empty,
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("refrigerant") }), //versione costruttiva+ codice refrigerante per la lettura del peso
                    unitConfig.GetKey("version"), //versione costruttiva per la lettura dei clima (serve solo quando un termoventilatore e fatto su misura)
                    unitConfig.GetKey("version"), //versione costruttiva per la lettura dell'inviluppo
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }), //versione costruttiva+idraulica per la lettura delle pompe
                    String.Empty))
                {
                    oldComCode = String.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The inlet reference is the outlet plus the DT, so with the defaults it is 7 + 5
                // = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Gives "VBlock_QEi.jpg", or "VBlock_QEi_SP.jpg" when the technical space is not
                // empty.
                ke.GeneralData.Dimensions.DrawingName = String.Format("VBlock_QE{0}{1}.jpg",
                    "i",
                    ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Runs after LoadValues, because it adds pump currents to the FLA and LRA values
                // that LoadValues has just loaded.
                loadPlumbingData();

                // For coil R or V the weights are zeroed and the gas and oil charges are set to
                // null. These values are not calculated for these coils.
                if ((unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "V")))
                {  /* CU non calcolato per unita RAME (dato LISTINO)! */
                   //non sono calcolati i pesi ma prendo un dato di listino quindi non calcolo la refrigerante e l'olio
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            // Also runs on the cached path. That way a repeated call with the same code
            // recalculates with the caller's current inputs.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // The caller gets the cached set back, so later changes to ke are seen through unitDS
            // as well.
            unitDS = ke;

            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Gives the model and version keys used to search polynomials and part-load data. It
        /// returns two empty strings when Init has not run or when the code fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null || this.unitConfig == null) { return Tuple.Create(String.Empty, String.Empty); }
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return Tuple.Create(String.Empty, String.Empty); }
            }

            string modelType = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");

            return Tuple.Create(modelType, version);
        }

        /// <summary>
        /// Expects at least two controls: the first is the air temperature and the second is the
        /// water outlet temperature.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }
            UpdateCoolTbsTwout(ctrls[0], ctrls[1]);//aria e twout
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }
            // Loads this unit's own envelopes only when the engine holds the requested code. A
            // linked engine holding another code falls back to the base implementation.
            return unitConfig.CommercialCode == commercialCode ? loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode);
        }
        /// <summary>
        /// Lists configurations that match a search. The keys must include "air_chiller" and at
        /// least one allowed version, A or E, otherwise the list is empty.
        /// </summary>
        public override List<Tuple<String, String>> GetAvailableUnits(List<String> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<String, String>> result = new List<Tuple<string, string>>();
            DataTable dt;
            List<String> versions = new List<string>();
            Tuple<int, int> capacity_range = new Tuple<int, int>(0, 0);

            if (searchedKeys.Contains("air_chiller") == false) return result;

            //verifico le versioni ammesse
            if (searchedKeys.Contains("version-highefficiency")) versions.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) versions.Add("E");

            if (versions.Count == 0) return result;//se non ci sono versioni ammesse vado in uscita

            for (int i = 0; i < versions.Count; i++)
            {
                versions[i] = Generic.BuildDbVersion(new string[] { versions[i] });
            }

            // With no asked capacity the range stays (0, 0), which is passed to FindUnitRange as
            // it is.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacity_range = new Tuple<int, int>(
                referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            dt = Generic.FindUnitRange(unitCode, versions.ToArray(), capacity_range);

            if (dt == null || dt.Rows.Count == 0) return result;

            // The current option list is reused for every row. Each row overwrites only the size
            // at index 0 and the version at its key index, and all other options stay as
            // configured.
            List<String> chosen_options = unitConfig.GetChosenOptions();

            foreach (DataRow r in dt.Rows)
            {
                chosen_options[0] = r["Size"].ToString();
                chosen_options[unitConfig.GetKeyIndex("version")] = r["Version"].ToString();
                if (unitConfig.CheckConfiguration(chosen_options))
                {
                    // Each match pairs the unit code with the unit name followed by the joined
                    // option values, which make up the full commercial code.
                    result.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", chosen_options.ToArray())));
                }

            }
            return result;
        }

        /// <summary>
        /// Returns null until GetUnitData has filled ke. The pump count includes standby pumps, and
        /// the plumbing label is left out when plumbing is 00.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                (unitConfig.IsValue("plumbing", "00")) ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// Only warnings are produced: more than 20 glycol adds the glycol alert. When warningOnly
        /// is false the list is always empty.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> _output = new List<baseElement>();
            if (ke == null) return _output;

            if (warningOnly)
            {
                if (ke.Results.Cooling.WaterExchanger.Glycol > 20)
                {
                    _output.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
                }
            }
            return _output;
        }
        #endregion Calculate

        #region Custom Function
        /// <summary>
        /// Keeps the air and water outlet controls inside their limits. Outside Checking mode these
        /// are the limits from Setup.
        /// </summary>
        private void UpdateCoolTbsTwout(control_item tbox, control_item wout_tbox)
        {
            double min_temp = COOLING_AIR_MIN, max_temp = COOLING_AIR_MAX, mid_temp = COOLING_AIR;
            double min_out = COOLING_WATER_OUT_MIN, max_out = COOLING_WATER_OUT_MAX;
            double value = 0;

            // In Checking mode the limits come from the cooling envelopes instead: Y is air
            // temperature and X is water outlet. Min and Max need at least one envelope.
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> env = loadEnvelopes(Generic.eCalcWhere.Cooling);

                min_temp = env.Min(envelope => envelope.MinY());
                max_temp = env.Max(envelope => envelope.MaxY());

                min_out = env.Min(envelope => envelope.MinX());
                max_out = env.Max(envelope => envelope.MaxX());
            }

            // Values are rounded to five decimals before comparison, so tiny float errors at a
            // limit do not trigger a reset.
            value = Math.Round(tbox.value, 5);
            // An air value out of range is reset to the default rather than clamped. For example,
            // 50 with a maximum of 45 becomes 35.
            if (value < min_temp | value > max_temp)
            {
                tbox.value = mid_temp;
            }
            tbox.minimum_value = min_temp;
            tbox.maximum_value = max_temp;

            // The water outlet is clamped instead. For example, 30 with a maximum of 25 becomes
            // 25, and 3 with a minimum of 5 becomes 5.
            value = Math.Round(wout_tbox.value, 5);
            if (value < min_out)
            {
                wout_tbox.value = min_out;
            }
            if (value > max_out)
            {
                wout_tbox.value = max_out;
            }
            wout_tbox.minimum_value = min_out;
            wout_tbox.maximum_value = max_out;
        }

        /// <summary>
        /// Runs the full-load calculation into ke. In any mode other than Normal it also runs the
        /// energy analysis, the part-load rows and IPLV, all using the same model and version keys.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater ch100 = null;
            AirToWater.UnitInfo uinfo = null;

            //settaggi unita
            uinfo = new AirToWater.UnitInfo()
            {
                WaterOut_temperature = COOLING_WATER_OUT,
                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = COOLING_AIR,
                coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed),
                envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling)
            };
            // Built from the design point, the loaded capacity, power and current, the exchanger
            // flow limits, the two cooling polynomials and the cooling envelopes.
            ch100 = new AirToWater(uinfo, null, null, null, nominalVolt, unitVolt, ke.CalculationRule);

            ch100.IsVBlock = true;
            ch100.HighPerformanceFan = true;

            ch100.SkipStatusOnErrors = this.SkipStatusOnErrors;
            ch100.Run(ke);//esecuzione principale
            DCPXon = ch100.IsDCPactive;
            ke.Messages.AddRange(ch100.Messages);
            //cicli di controllo in base alla modalità di selezione
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Applies any asked capacity for the current selection type. It uses the model and
            // version keys that also serve the part-load calls below.
            ch100.Calculate_TargetCapacity(this.selType, ke, keys.Item1, keys.Item2, 1);

            // Normal mode ends here, so no part-load data or IPLV is calculated.
            if (CalculationMode == SelectionCalculationMode.Normal) return;

            // The energy analysis runs only when the design point passed, no capacity was asked,
            // and part-load data exists for this size, model and version.
            if (ke.Results.Cooling.Status == true && ke.Results.Cooling.Capacity_Asked == 0 && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, partLoad.OperatingMode.Cooling))
            {
                // Every mode reaching this switch makes the same call.
                switch (CalculationMode)
                {
                    case SelectionCalculationMode.Full:
                    case SelectionCalculationMode.Simply:
                    default:
                        ch100.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode,
                            keys.Item1,
                            keys.Item2,
                            COOLING_WATER_DT,
                            1,
                            double.NaN);
                        break;
                }
            }

            // Part-load rows are filled only when rows exist and the design point passed. The
            // first row holds the design data.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {

                // A first row with no DT takes the design water flow from the exchanger result.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                // With no asked capacity the plain part-load calculation runs; otherwise the
                // target-capacity version runs, using the tolerance and the reached capacity.
                if (ke.Results.Cooling.Capacity_Asked == 0)
                {
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"),
                        keys.Item1,
                        keys.Item2,
                        ke.Results.Cooling.PartLoadData, //la prima riga sono i dati di progetto
                        ke.GeneralData.Cooling.Capacity,
                        ke.GeneralData.Cooling.Power,
                        COOLING_WATER_DT,
                        ke.GeneralData.WaterExchanger.Kcoefficient,
                        1,
                        ke.Results.Cooling.Pumps.DeepCopy(),
                        partLoad.OperatingMode.Cooling,
                        ke.CalculationRule);
                }
                else
                {
                    part_load.CalculateWithTargetCapacity(ke.Results.Cooling.Capacity_Asked_Tolerance,
                        ke.Results.Cooling.Capacity,
                        unitCode, unitConfig.GetKey("size"),
                        keys.Item1, keys.Item2,
                        ke.Results.Cooling.PartLoadData, //la prima riga sono i dati di progetto
                        ke.GeneralData.Cooling.Capacity,
                        ke.GeneralData.Cooling.Power,
                        COOLING_WATER_DT,
                        ke.GeneralData.WaterExchanger.Kcoefficient,
                        1,
                        ke.Results.Cooling.Pumps.DeepCopy(),
                        partLoad.OperatingMode.Cooling,
                        ke.CalculationRule);
                }
                //aggiornamento della prima riga con i dati di progetto
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // A first row at 100 load is overwritten with the full-load results. Its EER
                    // is the COP of the cooling result.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is calculated whenever the mode is not Normal, even when no part-load rows were
            // filled, and it uses the AHRI rule for 50 Hz.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode,
                unitConfig.GetKey("size"),
                keys.Item1,
                keys.Item2,
                ke.GeneralData.Cooling.Capacity,
                ke.GeneralData.Cooling.Power,
                COOLING_WATER_DT,
                ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(),
                Generic.AHRI_RULE_FOR_50HZ);



        }

        /// <summary>
        /// Loads one polynomial for the current size, model and version with load 0 and method 0.
        /// For cooling capacity and absorbed power it uses the air dry temperature already in ke;
        /// any other type gets NaN.
        /// </summary>
        private Double[] loadPolyData(Generic.ePolyType unitType)
        {
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"),
                                   keys.Item1, //modelo
                                   keys.Item2, //versione
                                   unitType, //tipo di polinomio da caricare
                                   0, //Load
                                   (unitType == Generic.ePolyType.CoolingCapacity || unitType == Generic.ePolyType.CoolingAbsorbed) ? ke.Results.Cooling.AirExchanger.DryTemperature : double.NaN, //Temperatura
                                   0); //metodo di calcolo
        }

        /// <summary>
        /// Loads the pumps for the plumbing key, counts standby pumps and adds pump current to the
        /// electrical data.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            // Plumbing 00 means no pumps: the list is left as it is, the standby count stays at
            // zero and no missing pump message is added.
            if (unitConfig.IsValue("plumbing", "00")) { return; }

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode,
                null,
                null,
                null,
                unitConfig.GetKey("plumbing"),
                unitVolt);

            // For plumbing type D_ or J_ the whole loaded pump count is also counted as standby.
            // With two pumps, for example, the technical document shows 2 + 2.
            if (unitConfig.IsValue("plumbing_type", "D_") || unitConfig.IsValue("plumbing_type", "J_"))//DOPPIA o combinata ASSORBIMENTO
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            // Each pump's maximum current is added to FLA and to LRA, but only to a value already
            // above zero; a zero value stays zero.
            foreach (pumpData p in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
            }

            // The message is not clearable, so it stays in ke.Messages alongside the calculation
            // results.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// The database key joins the application and version keys through BuildDbVersion, together
        /// with the size and operation mode.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"),
                Generic.BuildDbVersion(new string[] { unitConfig.GetKey("application"), unitConfig.GetKey("version") }),
                operationMode);
        }
        #endregion Custom Function
    }
}
