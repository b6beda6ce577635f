/*
 * Selects and calculates one air-cooled, cooling-only chiller range: it binds a configuration
 * engine to a commercial code, loads that unit's database values into the shared data set ke, and
 * runs the air-to-water calculator on it. Init must run first, since it creates or adopts the
 * engine, and Setup fixes the default operating conditions and their limits. GetUnitData reloads
 * database values only when the commercial code differs from the last one that loaded
 * successfully, then calcWorkingModes feeds polynomials, envelopes and voltages into the
 * calculator and fills the part-load results. The other overrides reuse ke and the engine to limit
 * the outlet-temperature control, list alternative sizes, and build the technical document and
 * notes. When the engine was handed in (isEngineLinked), its commercial code is left alone;
 * otherwise each entry point first writes the requested code into it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using zentaVio;
using static PageDocument.Document;

// namespace -> root = cartella Codice.C#, nome = nome della cartella della serie(ARIA ACQUA, ARIA ARIA, MULTI...)

namespace Selection.air_to_water
{
    internal class NYGM_2310_60HZ_CO : _Base
    {
        /// <summary>
        /// Both voltages are set together from the power_supply option in GetUnitData and are
        /// passed to the AirToWater calculator; they stay 0 until a code has been loaded.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Read in UpdateCoolTWout: only in Checking mode is the outlet-temperature range narrowed
        /// beyond the Setup limits.
        /// </summary>
        private Generic.eSelectionType selType;

        /// <summary>
        /// Creates an engine of its own for the unit code, so later calls must push each commercial
        /// code into it (isEngineLinked false).
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // In Checking mode the engine is bound to matches, which the other Init overload reads
            // back to recover the selection type.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Adopts an engine owned by the caller; with isEngineLinked true, the other methods never
        /// overwrite its commercial code.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode;
            selType = (Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Commercial code whose values ke currently holds; GetUnitData skips the database load
        /// when the same code comes back.
        /// </summary>
        private string oldComCode = string.Empty;

        // Procedura privata con le regole di funzionamento di questa versione
        private void Setup()
        {
            // A new part-load calculator on every Init, later used by calcWorkingModes for the
            // part-load results.
            part_load = new Aldenex.ChillerSelector.partLoad();

            // Cooling conditions
            COOLING_AIR_MIN = -10;
            // These limits and defaults are read by UpdateCoolTWout to clamp the
            // outlet-temperature control and by calcWorkingModes to build the cooling input.
            COOLING_AIR_MAX = 46.11112;
            COOLING_AIR = 35.0;

            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.67;

            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;

            // Recovery conditions
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // Production facility
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;

            // En14511 disabled
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Procedura privata che carica tutti i dati dipendenti dallo stato operativo (aria, temperatura, etc) e prova a valutare i risultati di resa
        /// </summary>
        /// <param name="unitDS">Struttura della macchina</param>
        /// <param name="CalculateToo">Abilita/disabilita la valutazione delle rese termofrigorifere</param>
        /// <returns>ritorna false se la ricerca ha esito negativo</returns>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: the values for this code are already in ke, so only the engine code and,
            // when asked, the results are refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Called on unitDS with the cached ke; if ke already carries messages, they
                    // are handed to the caller and the calculation is skipped with false.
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
                // From here ke is the caller's data set and receives all loaded values.
                ke = unitDS;
                // The code is cleared before the lookup and stored only once the lookup and the
                // values have loaded, so a failed lookup is never remembered as the current code.
                oldComCode = string.Empty;

                if(!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                // The size is read before the error check below; if the code fails to parse, the
                // method leaves here with oldComCode still empty, so the next call retries the
                // load.
                ke.UnitSize = unitConfig.GetKey("size");

                // Se unità non trovata, esce
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return false;

                // Data is cleared only after the code has parsed, so an unknown code leaves ke's
                // earlier contents in place.
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Any power_supply value other than "6", "8" or "9" falls to 460 V; in every case
                // the unit and nominal voltages are the same.
                switch (unitConfig.GetKey("power_supply"))
                {
                  case "6": // 230V
                    unitVolt = 230;
                    nominalVolt = 230;
                    break;
                  case "8": // 575/3/60
                    unitVolt = 575;
                    nominalVolt = 575;
                    break;
                case "9": // 208/3/60
                    unitVolt = 208;
                    nominalVolt = 208;
                    break;
                default: // 460/3/60
                    unitVolt = 460;
                    nominalVolt = 460;
                    break;
                }

                // The database version is built from fan_group and power_supply and passed twice;
                // if heat_recovery has the value "°", the fourth argument is empty instead of the
                // option key.
                if (!ke.LoadValues(
                        unitConfig.GetKey("power_supply"),
                        Generic.BuildDbVersion(new[] {
                            unitConfig.GetKey("fan_group"),
                            unitConfig.GetKey("power_supply")
                        }),
                        string.Empty,
                        unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),
                        unitConfig.GetKey("heat_recovery"),
                        string.Empty,
                        Generic.BuildDbVersion(new[] {
                            unitConfig.GetKey("fan_group"),
                            unitConfig.GetKey("power_supply")
                        }),
                        string.Empty,
                        unitConfig.GetKey("fan_group"),
                        string.Empty
                    ))
                  return false;

                // Stored only after LoadValues succeeds, so the cache never points at a
                // half-loaded set.
                oldComCode = unitDS.CommercialCode;

                // ------------------------------------- TEMPERATURA - VALORI EER
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet reference is outlet plus ΔT: 6.67 + 5.56 gives 12.23 with the Setup
                // defaults.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // The drawing name gets the "_SP" suffix only when the technical space is not
                // empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format("MonoVBlockHighElBox{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
            }

            // Runs on both the cached and the fresh path, so results follow the conditions
            // currently in ke.
            if (CalculateToo) calcWorkingModes();

            // Se tutto è andato bene, ritorna
            unitDS = ke;
            // unitDS takes ke back; success means no error messages, though warnings may remain.
            return !ke.Messages.HasErrors();
        }

        // dati da aggiornare quando si cambia CC nel controllo "Chiudi" (che fa questo lavoro)
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            // Expects at least one control, and treats the first as the cooling outlet-temperature
            // box; an empty list throws.
            UpdateCoolTWout(ctrls[0]);
        }

        /// <summary>
        /// Ricava le informazioni relative ai codici della chiave di ricerca per i dati del polinomio PL e per i certificati da questi derivanti
        /// </summary>
        /// <param name="mode">Modalità di funzionamento (unusded)</param>
        /// <returns>Ritorna le chiavi per la funzione zentaVio.Generic.LoadPolynomial</returns>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            // Returns an empty key pair when Init has not run.
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                // A code that fails to parse gives empty keys rather than an exception.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            // The polynomial key is the model option and the version is always empty; the mode
            // argument is not read.
            var polyKey = unitConfig.GetKey("model");

            var polyVers = string.Empty;
            return Tuple.Create(polyKey, polyVers);
        }

        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // With a linked engine, a code other than the engine's own goes to the base
            // implementation; a matching code loads envelopes from the current size and
            // application.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Ricerca secondaria di unità reperibili dall'attuale configurazione
        /// </summary>
        /// <returns>Un iterabile di Tuple di codice commerciale ordinativo e codice commerciale di sostituzione</returns>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            var units = new List<Tuple<string, string>>();
            DataTable table;
            var oldFullSizes = new List<string>();
            Tuple<int, int> capacity = new Tuple<int, int>(0, 0);

            // Capacità
            if (!searchedKeys.Contains("air_chiller")) return units; // unità non compatibile

            // With no capacity asked (0 or less), the range stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacity = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                );

            // --- RICERCA ALTERNATIVA ----------------------------------------------------
            table = Generic.FindUnitRange(unitCode, oldFullSizes.ToArray(), capacity);
            // No matching rows from the database gives an empty list.
            if (table == null || table.Rows.Count == 0) return units;

            // keys[0] is overwritten below with each row's size, so the first chosen option is
            // taken as the size slot.
            List<string> keys = unitConfig.GetChosenOptions();
            foreach (DataRow row in table.Rows)
            {
                keys[0] = row["Size"].ToString();
                // Sizes whose option set the engine rejects are skipped.
                if (!unitConfig.CheckConfiguration(keys)) continue;

                // Envelopes come from the candidate size and the current application option; the
                // size is read back through the key's index.
                var env = loadEnvelopes(keys[unitConfig.GetKeyIndex("size")], unitConfig.GetKey("application"), Generic.eCalcWhere.Cooling);
                // A candidate is kept only if the reference outlet water temperature falls inside
                // the X range of its cooling envelopes.
                if (env.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                    units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", keys.ToArray())));
            }

            return units;
        }

        /// <summary>
        /// This range always reports fan-speed control.
        /// </summary>
        public override bool hasFanSpeedControl() => true;

        // Documento tecnico
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Needs both a loaded data set and an engine; otherwise there is no document.
            if (ke == null || unitConfig == null) return null;

            return Generic.GetTechnicalDocument(
                language,
                unitConfig, "model",
                false, false, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(), null,
                0, 0, 0, 0, 0, mSystem_converter
            );
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var es = new List<baseElement>();
            if (ke == null) return es;

            // Warning mode adds only the note shown when heat_recovery is "D" but recovery was
            // switched off, which calcWorkingModes does when dry air is below 20.
            if (warningOnly)
            {
                // Avviso sulla logica di attuazione del recupero
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    es.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
            }
            else
            {                
                // Valori dal diagramma generico CC                            * RATIO
                var gd_values = GetEfficiencyData("0", "0");
                // Index 0 of the diagram is the IPLV ratio; indices 1 to 4 are the EER values for
                // the 100, 75, 50 and 25 % steps, and the table is built only when all four are
                // non-zero.
                if (gd_values[1] != 0 && gd_values[2] != 0 && gd_values[3] != 0 && gd_values[4] != 0)
                {
                    var unitMeas = new FloatingDot();
                    unitMeas.SetConversions(mSystem_converter);
                    unitMeas.SetLocalization(language);

                    unitMeas.ParseCertifications(ke.Certifications);

                    var partLoad = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language))
                    {
                        Margin = new Padding(0, 0, 0, 25),
                        BorderedRows = true,
                        ShowHeaderText = true
                    };
                    partLoad.Columns.Add(new TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    partLoad.Columns.Add(new TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    partLoad.Columns.Add(new TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    partLoad.Columns.Add(new TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    partLoad.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    partLoad.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting the value 1 sets the current unit system's symbol, which is then
                    // used as the column's header unit; the EER column does the same.
                    unitMeas.Convert(1, FloatingDot.Units.AirTemperature);
                    partLoad.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    partLoad.Columns[1].HeaderUnit = unitMeas.Symbol;
                    partLoad.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    partLoad.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    unitMeas.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    partLoad.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    partLoad.Columns[3].HeaderUnit = unitMeas.Symbol;

                    // Each row holds the load step, the converted air temperature for that step,
                    // its weight and the converted EER from the diagram.
                    var row = partLoad.NewRow();
                    row[0].Cell.Add("100");
                    unitMeas.Convert(35, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(unitMeas.ToString());
                    // Weights over the four rows are 1, 42, 45 and 12, which add up to 100 %.
                    row[2].Cell.Add("1");
                    unitMeas.Convert(gd_values[1], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(unitMeas.ToString());
                    partLoad.Rows.Add(row);

                    row = partLoad.NewRow();
                    row[0].Cell.Add("75");
                    unitMeas.Convert(26.65, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(unitMeas.ToString());
                    row[2].Cell.Add("42");
                    unitMeas.Convert(gd_values[2], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(unitMeas.ToString());
                    partLoad.Rows.Add(row);

                    row = partLoad.NewRow();
                    row[0].Cell.Add("50");
                    unitMeas.Convert(18.35, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(unitMeas.ToString());
                    row[2].Cell.Add("45");
                    unitMeas.Convert(gd_values[3], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(unitMeas.ToString());
                    partLoad.Rows.Add(row);

                    row = partLoad.NewRow();
                    row[0].Cell.Add("25");
                    unitMeas.Convert(12.8, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(unitMeas.ToString());
                    row[2].Cell.Add("12");
                    unitMeas.Convert(gd_values[4], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(unitMeas.ToString());
                    partLoad.Rows.Add(row);

                    es.Add(partLoad);
                }
            }
            return es;
        }

        // ------------------
        // PRIVATE PROCEDURES
        // ------------------


        // Aggiorna la temperatura di uscita estate nel controllo "Chiudi" (in funzione del minimo richiesto dallo sbrinamento)
        //  questa macchina non distingue lo sbrinamento ed ha campo uguale all'inviluppo
        private void UpdateCoolTWout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            // Outside Checking mode, the limits and the fallback value are those set in Setup.
            var min = COOLING_WATER_OUT_MIN;
            var max = COOLING_WATER_OUT_MAX;
            var set = COOLING_WATER_OUT;

            // Rounding to five decimals keeps float noise in the control value from pushing a
            // boundary value out of range.
            double val = Math.Round(tbox.value, 5);
            if (selType == Generic.eSelectionType.Checking)
            {
                // For application "Z", the range is the span of the cooling envelopes and the
                // fallback is the top of that span; Min and Max throw if no envelope loads.
                if (unitConfig.IsValue("application", "Z"))
                {
                    var envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                    min = envs.Min(envelope => (envelope).MinX());
                    max = envs.Max(envelope => (envelope).MaxX());
                    set = max;
                }
                else
                { // BPHE semplificato
                    // Only the minimum changes here: from -6 up to 4, with the maximum still 18.
                    min = 4;
                }
            }

            // An out-of-range value is replaced by the fallback, e.g. 3 with a minimum of 4
            // becomes 6.67 when not in application "Z".
            if (val < min | val > max) tbox.value = set;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }


        #region Working Conditions
        private void calcWorkingModes()
        {
            // The cooling input combines the data loaded from the database with the Setup
            // conditions and limits, plus polynomials and envelopes for the current size.
            var cooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo
            {
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,

                Air_temperature = COOLING_AIR,
                WaterOut_temperature = COOLING_WATER_OUT,
                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,

                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,

                coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed),

                envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling)
            };

            // Stays an empty object when recovery is not requested; the calculator still receives
            // it.
            Aldenex.ChillerSelector.AirToWater.UnitInfo recov = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            // Dati recupero parziale
            if (ke.Results.Recovery.ToDo)
            {
                recov.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                // Recovery stays active only at a dry air temperature of 20 or more; for example,
                // at 18 it is switched off and GetNotes then shows the warning.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                recov.Capacity = ke.GeneralData.Recovery.Capacity;
                recov.Power = ke.GeneralData.Recovery.Power;

                recov.WaterOut_temperature = RECOVERY_WATER_OUT;
                recov.DT = RECOVERY_WATER_DT;
                recov.DT_min = RECOVERY_WATER_DT_MIN;
                recov.DT_max = RECOVERY_WATER_DT_MAX;

                recov.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recov.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recov.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The two null slots are passed as no input to the calculator; it runs on ke and fills
            // its results.
            var el = new Aldenex.ChillerSelector.AirToWater(cooling, null, null, recov, this.nominalVolt, this.unitVolt, ke.CalculationRule);
            el.IsVBlock = true;
            el.SkipStatusOnErrors = this.SkipStatusOnErrors;
            el.Run(ke);
            // Takes the calculator's DCP state after the run.
            this.DCPXon = el.IsDCPactive;

            ke.Messages.AddRange(el.Messages);
            // IPLV comes from the generic diagram, not from the part-load calculation below.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // Part Load
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.None) return;

            // Re-applies the engine's current code when the engine is not linked, and gets the
            // model key for the part-load polynomials.
            var keys = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load entry takes the full-load capacity and power just computed,
                // before the part-load steps are calculated from it.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;

                part_load.Calculate4AHRI(
                    unitCode,
                    unitConfig.GetKey("size"),
                    keys.Item1,
                    keys.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling
                );
            }
        }

        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // Every polynomial is looked up by the model key for the cooling mode, whatever type
            // is requested.
            var keys = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            double AirTemperature;
            // All three known types read the dry air temperature already in ke.Results; any other
            // type gets NaN.
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    AirTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    AirTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    AirTemperature = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, AirTemperature);
        }


        // Carica l'inviluppo
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Uses the size and application options currently chosen in the engine.
            return this.loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            // The second mode is always None here.
            return Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);
        }



        // Carica coefficienti di rendimento generici           RATIO
        private double GetEfficiencyRatio()
        {
            // Element 0 of the generic diagram, used as the IPLV in calcWorkingModes.
            return GetEfficiencyData("0", "0")[0];
        }

        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            // Loaded for the current size with an empty version; GetNotes reads elements 1 to 4 of
            // the same array.
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
        }

        #endregion
    }

}
