using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    /// <summary>
    /// Classe per la selezione dei modelli TXA ALEACH+ Glycol-Free
    /// </summary>
    class TXA_2608_GF : _Base
    {
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped only from unitCode, while the configuration engine
            // still receives the full unit_code, so database lookups keyed on unitCode ignore that
            // suffix.
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            // In Checking mode the engine binds to existing matches. The same flag is read back in
            // the other Init overload to recover the selection type, so the two overloads must
            // stay symmetric.
            this.unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            this.unitConfig.CommercialCode = commercial_code;
            // An engine created here is owned by this class, so its CommercialCode may be
            // overwritten freely by later calls. A linked engine passed from outside is never
            // retargeted.
            this.isEngineLinked = false;

            this.Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            this.selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Design);
            this.unitConfig = engine;
            this.isEngineLinked = true;

            this.Setup();
        }

        private void Setup()
        {
            this.part_load = new partLoad();

            this.COOLING_AIR_MIN = -10;
            this.COOLING_AIR_MAX = 45;
            this.COOLING_AIR = 35;
            this.COOLING_WATER_OUT_MIN = 5;
            this.COOLING_WATER_OUT_MAX = 25;
            this.COOLING_WATER_OUT = 7;
            this.COOLING_WATER_DT_MIN = 3;
            this.COOLING_WATER_DT_MAX = 15;
            this.COOLING_WATER_DT = 5;

            // The free-cooling water inlet range follows from the cooling limits: minimum 5 + 3 =
            // 8, maximum 25 + 15 = 40. Changing any cooling limit therefore shifts the
            // free-cooling envelope.
            this.FREECOOLING_WATER_IN_MIN = this.COOLING_WATER_OUT_MIN + this.COOLING_WATER_DT_MIN;
            this.FREECOOLING_WATER_IN_MAX = this.COOLING_WATER_OUT_MAX + this.COOLING_WATER_DT_MAX;
            this.FREECOOLING_AIR_MIN = -20;
            // Free cooling needs air colder than the inlet water, so the air ceiling stays 2
            // degrees below the warmest inlet: 40 - 2 = 38.
            this.FREECOOLING_AIR_MAX = this.FREECOOLING_WATER_IN_MAX - 2;
            this.FREECOOLING_AIR = 2;
            this.FREECOOLING_GLYCOLFREE_GLYCOL = 30;
            // Glycol-free units always compute free cooling with this fixed glycol percentage on
            // the free-cooling side.
            this.GlycolFreeSidePercentage = this.FREECOOLING_GLYCOLFREE_GLYCOL;
            this.UnitInfo.Family = UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = UnitInfos.Types.GlycolFree;
        }

        private string oldComCode = String.Empty;

        /// <summary>
        /// Questa funzione carica l'output del DB o della scheda elettronica nella scheda dati
        /// </summary>
        /// <param name="unitDS">La scheda dati dell'unità da caricare</param>
        /// <param name="CalculateToo">Se TRUE carica ed esegue i calcoli, se FALSE solo i dati base del DB o della scheda elettronica</param>
        /// <returns>TRUE se l'unità ha dati validi, FALSE se l'unità è scollegata o sono presenti messaggi di Warning/Error</returns>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Catalogue data is reloaded only when the commercial code changes. For the same code,
            // the cached sheet in ke is copied back while the caller's pumps are kept, so a
            // repeated call skips the database.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Any message already stored on the cached sheet is returned to the caller and
                    // stops the calculation.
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
                this.ke = unitDS;
                // The code is recorded before the loading steps below. If parsing or loading then
                // fails, the code is cleared so a later call with the same code loads again.
                this.oldComCode = unitDS.CommercialCode;

                if (!this.isEngineLinked)
                {
                    this.unitConfig.CommercialCode = this.ke.CommercialCode;
                }

                this.ke.UnitSize = this.unitConfig.GetKey("size");
                // A code that cannot be parsed leaves ke without catalogue data but still returns
                // false, so callers must test the result.
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    this.oldComCode = String.Empty;
                    return false;
                }

                //caricamento dati dalal DB, costruisci query
                this.ke.ClearData();

                this.ke.rateItaly = this.unitConfig.UnitRateIta;
                this.ke.rateForeign = this.unitConfig.UnitRateExp;
                // Both voltages are equal, so the voltage correction passed to the calculator is
                // neutral for this family.
                this.unitVolt = 400;
                this.nominalVolt = 400;

                // The same version key is passed in every version slot, and the empty strings
                // leave the other lookup keys unset.
                if (!this.ke.LoadValues(zentaVio.Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("version")),
                                        string.Empty,
                                        string.Empty,
                                        string.Empty,
                                        string.Empty,
                                        this.unitConfig.GetKey("version"),
                                        this.unitConfig.GetKey("version"),
                                        this.unitConfig.GetKey("version"),
                                        this.unitConfig.GetKey("version"),
                                        string.Empty))
                {
                    this.oldComCode = String.Empty;
                    return false;
                }

                this.ke.GeneralData.Cooling.referenceAirTemperatureDB = this.COOLING_AIR;
                // Reference inlet water is outlet plus the design temperature difference: 7 + 5 =
                // 12.
                this.ke.GeneralData.Cooling.referenceWaterTemperatureIN = this.COOLING_WATER_OUT + this.COOLING_WATER_DT;
                this.ke.GeneralData.Cooling.referenceWaterTemperatureOUT = this.COOLING_WATER_OUT;

                this.ke.GeneralData.FreeCooling.referenceAirTemperatureDB = this.FREECOOLING_AIR;
                this.ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = this.FREECOOLING_AIR_MAX;
                this.ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = this.FREECOOLING_WATER_IN;

                //disegno, se è versione technical space vuol dire che è implicitamente VBLOCK (all'estero)
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
                                                                       "i",
                                                                       (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));

                //se è una V (bifase con membrane aggiuntiva, vuota le cariche !)
                if (this.unitConfig.IsValue("coil", "R") ||
                    this.unitConfig.IsValue("coil", "V"))
                {
                    this.ke.GeneralData.Weight_empty = 0;
                    this.ke.GeneralData.Weight_working = 0;
                    this.ke.GeneralData.CoolingCircuit.GasCharge = null;
                    this.ke.GeneralData.CoolingCircuit.OilCharge = null;
                }                
            }

            if (CalculateToo)
            {
                this.calcWorkingModes(); //esegue i calcoli
            }

            unitDS = ke;
            // Success means only that no message is an error. Warnings alone still return true.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Questa funzione ridà la tupla chiave modello, chiave versione da usare per cercare nel DB le curve
        /// </summary>
        /// <param name="mode">Modalità per la ricerca della curva</param>
        /// <param name="commercialCode">Il codice commerciale solo per cui è necessario scaricare le curve</param>
        /// <returns>Tupla chiave modello, chiave versione da usare per cercare nel DB le curve</returns>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Empty keys are returned when Init has not run, so callers get no polynomial match
            // instead of an exception.
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }
            if (!this.isEngineLinked)
            {
                // Setting the commercial code reconfigures the shared engine as a side effect. For
                // an unlinked engine, every later GetKey call reflects the last code passed here.
                this.unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }


            string modelKey = this.unitConfig.GetKey("model");
            string versionKey = this.unitConfig.GetKey("version");


            return Tuple.Create(modelKey, versionKey);
        }

        /// <summary>
        /// Questa funzione aggiorna i controlli specifici per i campi di input esterni alla 
        /// maschera delle opzioni, ad esempio TBS e TW-Out ambiente o altre temperature
        /// </summary>
        /// <param name="commercial_code">Codice Commerciale da applicare</param>
        /// <param name="ctrls">Lista dei controlli da aggiornare</param>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercial_code;
            }
            this.UpdateCoolTbsTwout(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// Questa funzione ridà le liste di envelope da considerare, in modo overloadabile per ogni modello
        /// </summary>
        /// <param name="commercialCode">Il codice commerciale solo per cui è necessario scaricare le curve</param>
        /// <param name="mode">Modalità per la ricerca della curva</param>
        /// <param name="parameters">Parametri di calcolo generici, non usato</param>
        /// <returns>Lista degli envelope secondo i parametri richiesti</returns>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params Double[] parameters)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
            }

            // For a linked engine the code may differ from the requested one. In that case the
            // request falls back to the base implementation instead of returning this unit's
            // envelopes.
            if (this.unitConfig.CommercialCode == commercialCode)
            {
                return this.loadEnvelopes(mode);
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Questa funzione ridà una tabella di match per unità differente da quella corrente trovando tutti i possibili abbinamenti con la stessa potenza
        /// </summary>               
        /// <param name="searchedKeys">Chiavi di ricerca richieste</param>
        /// <param name="referenceDS">Scheda dati di partenza da cui trarre indicazioni di ricerca del matching</param>
        /// <returns>Una tabella di possibili unità matching per la ricerca corrente</returns>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> results = new List<Tuple<string, string>>();

            //check
            if (!searchedKeys.Contains("air_freecooling"))
            {
                return results;
            }
            List<string> versions = new List<string>();
            //get
            if (searchedKeys.Contains("version-highefficiency"))
            {
                versions.Add("A");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versions.Add("E");
            }
            //check
            if (versions.Count == 0)
            {
                return results;
            }
            for (int i = 0; i < versions.Count; i++)
            {
                versions[i] = Generic.BuildDbVersion(versions[i]);
            }

            //range di potenza
            Tuple<int, int> powerRange = new Tuple<int, int>(0, 0);
            // With no requested capacity the range stays 0 to 0. Otherwise it is widened by the
            // tolerance: 100 kW at 10% gives 90 to 110, truncated to whole numbers.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                powerRange = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
                                                            (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))));
            }
            //trova i modelli < potenza
            DataTable models = Generic.FindUnitRange(this.unitCode, versions.ToArray(), powerRange);
            if (models == null || models.Rows.Count == 0)
            {
                return results;
            }

            // Index 0 of the chosen options holds the size. Both the size and the version are
            // overwritten for each candidate row, and the resulting list is reused across rows.
            List<string> availableOptions = unitConfig.GetChosenOptions();
            foreach (DataRow aRow in models.Rows)
            {
                availableOptions[0] = aRow["Size"].ToString();
                availableOptions[this.unitConfig.GetKeyIndex("version")] = aRow["Version"].ToString();
                // CheckConfiguration also retargets the engine, so UnitCode and UnitName are read
                // right after it, for the candidate that has just been checked.
                if (unitConfig.CheckConfiguration(availableOptions))
                {
                    results.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", availableOptions.ToArray())));
                }
            }

            return results;
        }

        /// <summary>
        /// Questa funzione ridà il documento tecnico dell'unità corrente
        /// </summary>
        /// <param name="language">Lingua del documento</param>
        /// <returns>I paragrafi del documento tecnico, null se l'unità non è caricata</returns>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (this.ke == null || this.unitConfig == null)
            {
                return null;
            }

            return Generic.GetTechnicalDocument(language, this.unitConfig, "model", false, false, false,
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
                                                (this.unitConfig.IsValue("plumbing", "00") ? null : "plumbing"),
                                                ke.Results.Cooling.Pumps.Count,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                                this.mSystem_converter);
        }

        /// <summary>
        /// Questa funzione ridà le note da allegare alla scheda dell'unità
        /// </summary>
        /// <param name="warningOnly">Se TRUE ridà solo le note di avviso</param>
        /// <param name="language">Lingua delle note</param>
        /// <returns>Lista delle note</returns>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();

            if (this.ke == null)
            {
                return notes;
            }

            // The glycol warning is added only when warningOnly is true. A full note request with
            // warningOnly false returns an empty list.
            if (warningOnly && ke.Results.Cooling.WaterExchanger.Glycol > 20)
            {
                notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
            }

            return notes;
        }

        /// <summary>
        /// Questa funzione aggiusta le TBS e TW-Out dell'ambiente se le stesse non sono conformi al range applicativo
        /// </summary>
        /// <param name="tbox">Casella di input dell'aria</param>
        /// <param name="wout_tbox">Casella di input dell'acqua in uscita</param>
        private void UpdateCoolTbsTwout(control_item tbox, control_item wout_tbox)
        {
            double minX = this.COOLING_AIR_MIN, maxX = this.COOLING_AIR_MAX, def = this.COOLING_AIR;
            double minW = this.COOLING_WATER_OUT_MIN, maxW = this.COOLING_WATER_OUT_MAX;
            double tbox_val = 0;

            // In Checking mode the limits come from the unit's real cooling envelopes instead of
            // the family defaults. Envelope Y is air temperature and X is outlet water
            // temperature.
            if (this.selType == eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                minX = envelopes.Min(envelope => envelope.MinY());
                maxX = envelopes.Max(envelope => envelope.MaxY());
                minW = envelopes.Min(envelope => envelope.MinX());
                maxW = envelopes.Max(envelope => envelope.MaxX());


            }

            // Values are rounded to 5 decimals so that floating noise at a boundary does not
            // trigger a reset.
            tbox_val = Math.Round(tbox.value, 5);
            if (tbox_val < minX | tbox_val > maxX)
            {
                // Air outside the range is reset to the default of 35, while outlet water is
                // clamped to the nearest limit.
                tbox.value = def;
            }
            tbox.minimum_value = minX;
            tbox.maximum_value = maxX;
            tbox_val = Math.Round(wout_tbox.value, 5);
            if (tbox_val < minW)
            {
                wout_tbox.value = minW;
            }
            if (tbox_val > maxW)
            {
                wout_tbox.value = maxW;
            }
            wout_tbox.minimum_value = minW;
            wout_tbox.maximum_value = maxW;

        }

        /// <summary>
        /// Questa funzione calcola le condizioni di lavoro per cooling e free cooling
        /// in modalità bifase a membrane
        /// </summary>        
        private void calcWorkingModes()
        {
            AirToWater atw;

            //cooling dati       
            AirToWater.UnitInfo cool_info = new AirToWater.UnitInfo();
            AirToWater.UnitInfo free_info = new AirToWater.UnitInfo();

            //cooling dati in base al modello
            cool_info.WaterOut_temperature = this.COOLING_WATER_OUT;
            cool_info.DT = this.COOLING_WATER_DT;
            cool_info.DT_min = this.COOLING_WATER_DT_MIN;
            cool_info.DT_max = this.COOLING_WATER_DT_MAX;
            cool_info.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cool_info.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cool_info.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            cool_info.Capacity = ke.GeneralData.Cooling.Capacity;
            cool_info.Power = ke.GeneralData.Cooling.Power;
            cool_info.Current = ke.GeneralData.Cooling.Current;
            cool_info.Air_temperature = this.COOLING_AIR;
            cool_info.coeff_capacity = this.loadPolyData(ePolyType.CoolingCapacity);
            cool_info.coeff_power = this.loadPolyData(ePolyType.CoolingAbsorbed);
            cool_info.envelopes = this.loadEnvelopes(eCalcWhere.Cooling);
            //free cooling dati in base al modello
            free_info.Capacity = ke.GeneralData.FreeCooling.Capacity;
            free_info.Power = ke.GeneralData.FreeCooling.Power;
            free_info.Air_temperature = this.FREECOOLING_AIR;
            free_info.WaterOut_temperature = this.FREECOOLING_WATER_IN;
            free_info.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            free_info.coeff_capacity = this.loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            free_info.envelopes = this.loadEnvelopes(eCalcWhere.FreeCooling);

            // A value of -1 is passed as the free-cooling evaporating temperature.
            free_info.Evaporating_temperature = -1;

            atw = new AirToWater(cool_info, free_info, null, null,
                                 this.GlycolFreeSidePercentage, 0, this.nominalVolt, this.unitVolt, ke.CalculationRule);

            atw.IsVBlock = true;
            atw.HighPerformanceFan = true;
            atw.SkipStatusOnErrors = this.SkipStatusOnErrors;
            // Run fills ke with the base cooling and free-cooling results. Every step below reads
            // those results, so it must come first.
            atw.Run(ke);

            this.DCPXon = atw.IsDCPactive;
            ke.Messages.AddRange(atw.Messages);


            Tuple<string, string> PolyKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            // Target capacity is computed before free cooling, which runs only for a positive
            // requested capacity.
            atw.Calculate_TargetCapacity(this.selType, ke, PolyKeys.Item1, PolyKeys.Item2);


            //esegue il calcolo in free cooling solo se c'è potenza di lavoro impostata
            if (ke.Results.Cooling.Capacity_Asked > 0)
            {
                atw.Calculate_FreeCooling(free_info, cool_info, ke,
                                             0, nominalVolt, unitVolt,
                                             ke.Results.HeightASL);
            }

            // With the default calculation mode only the basic rating is produced, and part load,
            // energy analysis and IPLV are skipped.
            if (this.CalculationMode == default(SelectionCalculationMode))
            {
                return;
            }

            //carichi parziali (o definiti Power Input o definiti da AHRI states)
            if (ke.Results.Cooling.Status && ke.Results.Cooling.Capacity_Asked == 0 && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), PolyKeys.Item1, PolyKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                //calcolo analisi energetica
                atw.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, PolyKeys.Item1, PolyKeys.Item2, this.COOLING_WATER_DT);
            }

            if (ke.Results.FreeCooling.Status && ke.Results.Cooling.Capacity_Asked == 0)
            {
                atw.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode,
                        PolyKeys.Item1, PolyKeys.Item2,
                        this.COOLING_WATER_DT,
                        1, free_info, cool_info,
                        nominalVolt,
                        unitVolt);
            }

            //potenza erogata vs Calcolo prestazioni
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A zero temperature difference in the first part-load row means a flow was given
                // instead. The current exchanger flow is copied there so that part load has a flow
                // to work from.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    //non funziona se non ricalcola l'analisi energetica prima di tornare indietro
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                if (ke.Results.Cooling.Capacity_Asked == 0)
                {
                    this.part_load.Calculate(this.unitCode, unitConfig.GetKey("size"), PolyKeys.Item1, PolyKeys.Item2,
                                                ke.Results.Cooling.PartLoadData,
                                                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                                COOLING_WATER_DT,
                                                this.ke.GeneralData.WaterExchanger.Kcoefficient, 1,
                                                ke.Results.Cooling.Pumps.DeepCopy(),
                                                partLoad.OperatingMode.Cooling, ke.CalculationRule);
                }
                else
                {
                    this.part_load.CalculateWithTargetCapacity(ke.Results.Cooling.Capacity_Asked_Tolerance, ke.Results.Cooling.Capacity,
                                                this.unitCode,unitConfig.GetKey("size"), PolyKeys.Item1, PolyKeys.Item2,
                                                ke.Results.Cooling.PartLoadData,
                                                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                                COOLING_WATER_DT,
                                                this.ke.GeneralData.WaterExchanger.Kcoefficient, 1,
                                                ke.Results.Cooling.Pumps.DeepCopy(),
                                                partLoad.OperatingMode.Cooling, ke.CalculationRule);
                }

                //se è a pieno carico, copia i dati).
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            //calcola IPLV per Cooling
            ke.GeneralData.Cooling.IPLV = this.part_load.IPLV(this.unitCode, unitConfig.GetKey("size"), PolyKeys.Item1, PolyKeys.Item2, 
                                                               ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                                               COOLING_WATER_DT, this.ke.GeneralData.WaterExchanger.Kcoefficient,
                                                               ke.Results.Cooling.Pumps.DeepCopy(),
                                                               zentaVio.Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Questa funzione ridà i dati polinomiali necessari al calcolo dei rendimenti
        /// </summary>
        /// <param name="unitType">Tipo di curva da estrarre</param>
        /// <returns>Array dei dati polinomiali</returns>
        private double[] loadPolyData(ePolyType unitType)
        {
            double refTemp;

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    // The cooling curves are read at the current result air temperature, so they
                    // depend on values already present in ke.
                    refTemp = this.ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.FreeCoolingCapacity_AirMode:
                    // The free-cooling curve is read at a reference temperature of 0. Other curve
                    // types get NaN.
                    refTemp = 0;
                    break;
                default:
                    refTemp = Double.NaN;
                    break;
            }

            Tuple<string, string> PolyKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            return Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), PolyKeys.Item1, PolyKeys.Item2, unitType, 0, refTemp);

        }

        /// <summary>
        /// Questa funzione carica gli envelope normale e low ambient temprature
        /// unendo opportunamente i dati a seconda delle modalità di lavoro
        /// </summary>
        /// <param name="operationMode">Modalità di lavoro dell'envelope</param>
        /// <returns>La lista degli Envelope da applicare (uno o due a seconda del lavoro)</returns>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // The cooling envelopes are loaded for every mode because free cooling derives its
            // split point from the standard cooling envelope.
            List<Envelope> envs = Generic.LoadEnvelopes(this.unitCode, this.unitConfig.GetKey("size"),
                                                   Generic.BuildDbVersion(this.unitConfig.GetKey("application"), this.unitConfig.GetKey("version")),
                                                   eCalcWhere.Cooling, eCalcWhere.None);

            if (operationMode == eCalcWhere.FreeCooling)
            {
                Envelope fcStd = new Envelope();

                // The free-cooling envelope is a quadrilateral over inlet water from 8 to 40 and
                // air from -20 up to water minus 2. Its points are 8/-20, 8/6, 40/38 and 40/-20.
                fcStd.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_AIR_MIN));
                fcStd.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                fcStd.Add((float)FREECOOLING_WATER_IN_MAX, (float)(FREECOOLING_AIR_MAX));
                fcStd.Add((float)FREECOOLING_WATER_IN_MAX, (float)(FREECOOLING_AIR_MIN));

                fcStd.LocalizationTag = "std";
                fcStd.Type = Envelope.EnvelopeType.Standard;

                if (this.unitConfig != null)
                {
                    // Depending on the application option, the split is taken at the cooling
                    // maximum outlet + 15 or at the minimum outlet + 3. The standard cooling
                    // envelope must exist, or Find returns null.
                    if (this.unitConfig.IsValue("application", "°"))
                    {
                        fcStd.SplitFromXvalue(envs.Find(envelope => envelope.Type == Envelope.EnvelopeType.Standard).MaxX() + this.COOLING_WATER_DT_MAX, 0);
                    }
                    else
                    {
                        fcStd.SplitFromXvalue(envs.Find(envelope => envelope.Type == Envelope.EnvelopeType.Standard).MinX() + this.COOLING_WATER_DT_MIN, 1);
                    }
                }

                // For free cooling only the synthetic envelope is returned.
                envs.Clear(); //non servono envelope aggiuntivi di raffreddamento   

                envs.Add(fcStd, eCalcWhere.FreeCooling);
            }

            return envs;
        }

    }
}
