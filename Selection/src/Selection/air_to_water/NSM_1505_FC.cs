using System;
using System.Data;
using System.Collections.Generic;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using PageDocument;
using Aldenex.Configurator;
using static Aldenex.ChillerSelector.partLoad;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;
using static Aldenex.ChillerSelector.Calculator.CoolingCircuitType;
using System.Linq;

namespace Selection.air_to_water
{
    /// <summary>
    /// Selection module for one free-cooling chiller range: sets operating limits, loads unit data
    /// and pumps, runs cooling, free-cooling, recovery and part-load calculations, and builds
    /// envelopes, alternatives and document notes.
    /// </summary>
    internal class NSM_1505_FC : _Base
    {
        /// <summary>
        /// unitVolt is the supply voltage taken from the power_supply key; nominalVolt is always
        /// 400 in the shown code.
        /// </summary>
        private int unitVolt, nominalVolt;
        private eSelectionType selType;
        private GasTypes standardGasType;
        /// <summary>
        /// Count of standby pumps, set in loadPlumbingData only for plumbing codes starting with
        /// "D" and added to the pump count shown in the technical document.
        /// </summary>
        private int standby_pumps;

        /// <summary>
        /// Standalone initialisation: this instance owns its ConfigEngine and rewrites its
        /// commercial code on every call (isEngineLinked = false).
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped only from unitCode; the ConfigEngine below still
            // receives the full unit_code.
            unitCode = unit_code.Replace(".UE", "");                                                                            // Rimuovo il suffisso *.UE dal unit_code
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);                                                                           // Attivo il modulo di configurazione con parametro unit_code
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);                                                   // Imposto le regole di validazione di una configurazione a seconda che la finestra sia di Aggiunta o di Modifica unità
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Linked initialisation: the engine is shared, so later methods never overwrite its
        /// CommercialCode. The selection type is derived from BindToMatches, so Checking mode
        /// follows the engine's validation setting.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Adding);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Setup must run after unitConfig is assigned. The limits set here feed the text-box
        /// ranges, the reference temperatures and the synthetic free-cooling envelope.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();                                                                                         // Inizializzazione gestore del part-load

            // LIMITI OPERATIVI UNITA'
            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;

            // Limits on the water temperature difference between inlet and outlet, in the same
            // units as the temperatures above.
            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // The inlet limits come from the outlet limits plus the DT limits: min = -6 + 3.5 =
            // -2.5, max = 18 + 10 = 28.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            // Maximum free-cooling air temperature is kept 2 degrees below the maximum water
            // inlet: 28 - 2 = 26.
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // INFORMAZIONI grafiche bloccoStd QE PLUS
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;

            // Popolo lista valvole termostatiche possibili
            tValves.Add(new ThermostaticValve("°", new double[] { 4, 15 }, 1));            // T.W.Out variabile: in EN BF-02068 diventa 4°C ma non ci sono altri dati: in questo caso uso solo il valore.Min riportato nel modello Expert
            // For X, Y and Z only Slicers[0] = 4 is used. The third argument is the envelope index
            // passed to SplitFromXvalue.
            tValves.Add(new ThermostaticValve("X", 4, 1));                                  // T.W.Out fissa: in questo caso il T.W.Min = T.W.Max
            tValves.Add(new ThermostaticValve("Y", 4, 0));                                  // T.W.Out fissa: in questo caso il T.W.Min = T.W.Max
            tValves.Add(new ThermostaticValve("Z", 4, 0));                                  // T.W.Out fissa: in questo caso il T.W.Min = T.W.Max

        }
        /// <summary>
        /// Fills unitDS for the current commercial code. The database is reloaded only when the
        /// code changes; otherwise the cached data in ke is copied back, keeping the pumps. Returns
        /// false on parse, load or blocking calculation errors.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same commercial code as the last call: skip the database reload and reuse the cached
            // ke, which also keeps the previously loaded pump selection.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Cached path: ke is passed by ref and refreshed from unitDS, except for the
                    // pumps. Any messages raised by the copy abort before calculation.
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
                // From here on ke and unitDS refer to the same object, so writes to ke also land
                // in the caller's dataset.
                ke = unitDS;
                // oldComCode is updated before loading and cleared again if parsing or loading
                // fails, so a failed load is retried on the next call with the same code.
                oldComCode = unitDS.CommercialCode;

                // CALCOLO CICLO FRIGORIFERO
                if (!isEngineLinked) { unitConfig.CommercialCode = ke.CommercialCode; }

                // GetKey parses the commercial code; the parse error must be checked before
                // ClearData, or stale data would be cleared for a code that cannot be read.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // Power-supply codes 2/4 mean 230 V and 5/9 mean 500 V; every other code is
                // treated as 400 V.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "5":
                    case "9":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // Argument order is fixed by LoadValues. The 4th argument is empty when there is
                // no heat recovery ("°"); the 5th is the raw recovery key, not a built version
                // string.
                if (!ke.LoadValues(BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),                                            // 1° Parametro = modello + versione refrigeUE
                                    BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),           // 2° Parametro = modello + versione refrigeUE + forza ventilante
                                    BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),            // 3° Parametro = modello + versione refrigeUE + accessori idraulici
                                    (unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"))),            // 4° Parametro = modello + versione refrigeUE + recupero
                                    unitConfig.GetKey("heat_recovery"),
                                    BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),                                           // 6° Parametro = modello + versione refrigeUE
                                    BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),                                           // 7° Parametro = modello + versione refrigeUE
                                    BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),                                           // 8° Parametro = modello + versione refrigeUE
                                    BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),           // 9° Parametro = modello + recupero + versione refrigeUE + accessori idraulici
                                    BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"))))                                         // 10° Parametro = modello + versione refrigeUE
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet temperature is outlet plus DT: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                // The database gas type is saved so that it can be restored when XP10 is turned
                // off on a later call that takes the cached branch.
                standardGasType = ke.GeneralData.CoolingCircuit.GasType;

                // The drawing name gets "i" when there are more than 10 air exchangers and "e"
                // otherwise, plus "_SP" when the technical space is not empty, e.g.
                // "VBlock_QEi_SP.jpg".
                ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE" +
                    $"{(ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e")}" +
                    $"{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : $"_SP")}.jpg";

                // Pumps are loaded only on a fresh load; the cached branch keeps them, which is
                // why that copy preserves pumps.
                loadPlumbingData();

                // For coil options I, R, S and V, weights and gas/oil charges are blanked. A
                // weight of 0 also stops the working-weight calculation below.
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                // Fan group J also blanks the weights.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }
            // Se richiesto, utilizza il gas R513A  
            if (hasOptionalXP10)
            {
                ke.GeneralData.CoolingCircuit.GasType = GasTypes.R513A;
            }
            else
            {
                ke.GeneralData.CoolingCircuit.GasType = standardGasType;
            }

            if (CalculateToo)
            {
                // Partial recovery (D) with application Y or Z needs a recovery inlet temperature
                // of at least 35; below that, a blocking message is returned before any
                // calculation runs.
                if (unitConfig.IsValue("heat_recovery", "D"))                                   // RECUPERO=D
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)           // Temp. recupero < 35°C incompatibile con ACS(Z) e GLYCOL (Y)
                        {
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else
                        {
                            // At 35 or above the unit is accepted, but a check note is attached to
                            // the recovery results.
                            ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, String>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                        }
                    }
                }

                calcWorkingModes();
            }

            // Attribuisce il valore del peso dell'unità in funzionamento solo se hanno un valore sensato il contenuto d'acqua lato utenza e il peso in secco.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    // SE l'unità ha non ha il contenuto d'acqua del recuper lo azzero e non lo sommo al peso in funzionamento.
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

            // Lettura AVVISI di sistema per prelevare il messaggio di Warnings
            unitDS = ke;
            return !ke.Messages.HasErrors() ? true : false;
        }
        /// <summary>
        /// The polynomial lookup keys are model and version. Both are empty when the module is not
        /// initialised or the code cannot be parsed; the mode argument is not used.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)   // Effettuo override della funzione virtuale di base
        {
            if (unitCode == null || unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }

            // CALCOLO CICLO FRIGORIFERO
            if (!isEngineLinked)
            {
                // Setting CommercialCode changes the shared engine state, which is why this is
                // only done when the engine is not linked.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return Tuple.Create(string.Empty, string.Empty); }
            }

            string unitModel = unitConfig.GetKey("model");
            string unitVersion = unitConfig.GetKey("version");
            return Tuple.Create(unitModel, unitVersion);                                                // Eseguo override dell'output con il prefisso Model e Version
        }
        /// <summary>
        /// ctrls[0] must be the air dry-bulb box and ctrls[1] the water-outlet box; at least two
        /// items are required.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }
        /// <summary>
        /// Envelopes from this module are used only when the engine is now on the requested code;
        /// with a linked engine on a different code, the base implementation is used. Extra
        /// parameters are ignored.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)      // Viene effettuato l'override della funzione prelevando i dati dall'engine di gestione configurazione
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }
        /// <summary>
        /// Suggests alternative units. The search only runs when free-cooling is among the searched
        /// keys and at least one efficiency version is requested; otherwise an empty list is
        /// returned.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> output = new List<Tuple<string, string>>();
            DataTable t;
            // Le unità sono le stesse per il freecooling: utilizzo pertanto solo gli opzionali compatibili con esse.
            List<string> model = new List<string> { "F", "P" };
            List<string> version = new List<string>();
            List<string> versions = new List<string>();
            Tuple<int, int> capacity = new Tuple<int, int>(0, 0);
            Tuple<int, int> freecooling = new Tuple<int, int>(0, 0);

            // Check delle chiavi candidate alla sostituzione
            if (!searchedKeys.Contains("air_freecooling")) { return output; }
            if (searchedKeys.Contains("version-highefficiency")) { version.Add("A"); version.Add("U"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { version.Add("E"); version.Add("N"); }
            if (version.Count == 0) { return output; }

            for (int i = 0; i < model.Count; i++)
            {
                for (int j = 0; j < version.Count; j++)
                {
                    versions.Add(BuildDbVersion(model[i], version[j]));
                }
            }

            // The capacity window is asked ± tolerance %, truncated to int, e.g. 500 with 10 %
            // gives 450..550. A window of (0, 0) is left when nothing is asked.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacity = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                                                    referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                freecooling = new Tuple<int, int>(referenceDS.Results.FreeCooling.Capacity_Asked * (1 - (referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)),
                                                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 + (referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)));
            }

            t = FindUnitRange(unitCode, versions.ToArray(), capacity, null, freecooling);   // FreeCooling
            if (t == null || t.Rows.Count == 0) { return output; }
            // options is edited in place for each candidate. Index 0 is assumed to be the size
            // key.
            List<string> options = unitConfig.GetChosenOptions();
            bool check = false;

            foreach (DataRow r in t.Rows)
            {
                // The Version column holds "model version" separated by a space; both parts must
                // be present or indexing [1] fails.
                string[] r_version = r["Version"].ToString().Split(' ');
                options[0] = r["Size"].ToString();
                options[unitConfig.GetKeyIndex("model")] = r_version[0];
                options[unitConfig.GetKeyIndex("version")] = r_version[1];

                foreach (string fg in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // check resets for each fan group, so at most one application (the first valid
                    // one whose cooling envelope covers the reference water outlet) is added per
                    // size/version/fan group.
                    check = false;
                    options[unitConfig.GetKeyIndex("fan_group")] = fg;

                    foreach (string app in unitConfig.GetKeyOptionList("application"))
                    {
                        if (!check)
                        {
                            options[unitConfig.GetKeyIndex("application")] = app;
                            if (unitConfig.CheckConfiguration(options))
                            {
                                if (loadEnvelopes(options[unitConfig.GetKeyIndex("size")], BuildDbVersion(options[unitConfig.GetKeyIndex("model")], options[unitConfig.GetKeyIndex("version")]), options[unitConfig.GetKeyIndex("application")], eCalcWhere.Cooling).IsInRangeOfXaxis(Convert.ToSingle(referenceDS.Results.Cooling.WaterExchanger.OutletTemperature)))
                                {
                                    // unitConfig.UnitCode and UnitName are read after
                                    // CheckConfiguration on the candidate options.
                                    output.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
                                    check = true;
                                }
                            }
                        }
                    }
                }
            }
            return output;
        }
        public override bool hasFanSpeedControl()
        {
            // Fan speed control comes from fan group J or from versions E/N.
            return (unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
        }
        /// <summary>
        /// Returns null before any data has been loaded. The fan-control flags depend on DCPXon,
        /// which is only set by calcWorkingModes.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) { return null; }
            // Unità non dotate di impianto frigorifero: le informazioni relative al controllo ventilatori non sono riportate.
            bool hasFanControl = (!unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N")));
            bool hasDCP = (DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N")));

            return Generic.GetTechnicalDocument(language, unitConfig, "model",
                hasFanControl, hasDCP, hasOptionalXP10,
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
        /// Only warnings are produced; with warningOnly false the list stays empty.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> output = new List<Document.baseElement>();
            if (ke == null) { return output; }                                                                          // Unità priva di calcoli eseguiti
            if (warningOnly)
            {
                //1. Controllo unità in prestazioni di Recupero
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        output.Add(new Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }
                //2. Controllo se prestazioni di Recupero dovuto a bassa temperatura aria esterna
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (!ke.Results.Recovery.ToDo)
                    {
                        output.Add(new Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                    }

                }
            }
            return output;
        }

        // PRIVATE PROPERTIES ==================================================================
        private string oldComCode = string.Empty;
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        // PRIVATE METHODS==================================================================
        private void UpdateCoolTBS(control_item tbox)
        {
            // I limiti standard + extended
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double def = COOLING_AIR;

            // Assegna valori minimo e massimo per i range possibili di inserimento nelle textbox, e verifica il dato di default per correggerlo, se necessario.
            double current = Math.Round(tbox.value, 5);

            // Cambia i limiti e il valore del T.B.S. leggendolo dalla tabella, per tutte le taglie, e per tutte le unità selezionabili ma non in modalità ricerca
            if (selType == eSelectionType.Checking)
            {
                // In Checking mode the limits come from the envelope Y extent across all loaded
                // cooling envelopes; Min/Max throw if the list is empty.
                List<Envelope> envs = loadEnvelopes(eCalcWhere.Cooling);
                min = envs.Min(envelope => envelope.MinY());
                max = envs.Max(envelope => envelope.MaxY());
            }

            // Nel caso di solo recupero totale viene forzata la temperatura esterna
            if (unitConfig.IsValue("heat_recovery", "T")) { min = 0; }

            // A non-short-circuit OR on bools gives the same result as || here.
            if (current < min | current > max)
            {
                // The default is not checked against the new limits, so with T and a default below
                // min it could fall outside them.
                tbox.value = def;
            }
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Sets the water-outlet box range from the thermostatic valve of the chosen application;
        /// the envelopes are only loaded here and their result is not used.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            // I limiti standard + extended
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double def = COOLING_WATER_OUT;

            // Assegna valori minimo e massimo per i range possibili di inserimento nelle textbox, e verifica il dato di default per correggerlo, se necessario.
            double current = Math.Round(tbox.value, 5);

            // Cambia i limiti e il valore della T.W.Out leggendolo dalla tabella, per tutte le taglie, e per tutte le unità selezionabili ma non in modalità ricerca
            if (selType == eSelectionType.Checking)
            {
                loadEnvelopes(eCalcWhere.Cooling);
                if (unitConfig.IsValue("application", "°"))
                {
                    // Tolleranza date dal valore del GLYCOL (4) e dal valore massimo (15 °C) della valvola di laminazione
                    min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    max = tValves.Find(unitConfig.GetKey("application")).Slicers[1];
                }
                else if (unitConfig.IsValue("application", "Y") | unitConfig.IsValue("application", "Z"))
                {
                    // Tolleranza date solo dal valore minimo impostato (4 °C)
                    max = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    def = max;
                }
                else
                {
                    // For other fixed valves only the minimum is raised to 4; the maximum stays
                    // 18.
                    min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    // Se non è Variabile lascio la massima tolleranza
                }
            }

            if (current < min | current > max)
            {
                tbox.value = def;
            }
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Builds cooling, free-cooling and recovery descriptors, runs the main calculation, then
        /// the part-load, free-cooling energy and IPLV steps unless the calculation mode is Simple.
        /// </summary>
        private void calcWorkingModes()
        {
            //Creo le unità figlie per opportune modalità di funzionamento
            Aldenex.ChillerSelector.AirToWater ke_cooling;
            Aldenex.ChillerSelector.AirToWater.UnitInfo cooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo freecooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo recovery = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            double partLoadFactor = 1;

            // 1. Caratteristiche unità in prestazioni di Cooling
            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT;
            cooling.DT_min = COOLING_WATER_DT_MIN;
            cooling.DT_max = COOLING_WATER_DT_MAX;
            cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;                           // Dati per controlli bypass portata d'acqua e su DeltaT
            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;
            cooling.Air_temperature = COOLING_AIR;
            // Polynomials are chosen using the current Results air temperature, so results from
            // earlier runs affect which data is picked.
            cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // 2. Caratteristiche unità in prestazioni di Freecooling
            freecooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
            freecooling.Power = ke.GeneralData.FreeCooling.Power;
            freecooling.Air_temperature = FREECOOLING_AIR;
            // The free-cooling water inlet is passed in the WaterOut_temperature field.
            freecooling.WaterOut_temperature = FREECOOLING_WATER_IN;
            freecooling.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            freecooling.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            freecooling.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);

            // 3. Caratteristiche unità in prestazioni di Recupero
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    // Partial recovery is only calculated when the air is at 20 or above; it is
                    // switched off before Run.
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20 ? true : false;
                }
                else
                {
                    recovery.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    recovery.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }
                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Esegue i calcoli e i controlli sull'unità effettuando un override della funzione virtuale definita dalla classe di base
            ke_cooling = new Aldenex.ChillerSelector.AirToWater(cooling, freecooling, null, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            ke_cooling.IsVBlock = true;
            ke_cooling.HasOptionalXP10 = hasOptionalXP10;
            ke_cooling.SkipStatusOnErrors = SkipStatusOnErrors;
            ke_cooling.Run(ke);
            // DCPXon is stored for TechnicalDocument, which must run after this.
            DCPXon = ke_cooling.IsDCPactive;
            ke.Messages.AddRange(ke_cooling.Messages);

            // Interrompe il ciclo di calcolo delle prestazioni ai carichi parziali, in caso di sola ricerca prestazioni
            if (CalculationMode == SelectionCalculationMode.Simple) { return; }

            // Nel caso di unità che non viaggino a delta fisso, in caso di valore in diagramma nullo su Cooling, non effettua i calcoli ai carichi parziali sul Cooling.
            Tuple<string, string> polyKeys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);

            // COOLING - CALCOLI ai CARICHI PARZIALI ====================================================================================================================================================================================
                if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, OperatingMode.Cooling))
            {
                ke_cooling.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT, partLoadFactor, ke.Results.Cooling.WaterExchanger.InletTemperature);
            }
            // The XP10 flag must be set on part_load before Calculate.
            part_load.hasOptionalXP10 = hasOptionalXP10;

                if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
                {
                    // A zero DT on the first part-load point means fixed flow, so it takes the
                    // full-load flow.
                    if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) { ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow; }
                    part_load.Calculate(unitCode,
                                        unitConfig.GetKey("size"),
                                        polyKeys.Item1,
                                        polyKeys.Item2,
                                        ke.Results.Cooling.PartLoadData,
                                        ke.GeneralData.Cooling.Capacity,
                                        ke.GeneralData.Cooling.Power,
                                        COOLING_WATER_DT,
                                        ke.GeneralData.WaterExchanger.Kcoefficient,
                                        partLoadFactor,
                                        ke.Results.Cooling.Pumps.DeepCopy(),
                                        OperatingMode.Cooling,
                                        ke.CalculationRule);
                    // A 100 % point is overwritten with the full-load results so the table matches
                    // the main results exactly.
                    if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                    {
                        ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                        ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                        ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                    }
                }

            // FREE COOLING - CALCOLI ai CARICHI PARZIALI  ===============================================================================================================================================================================
            if (ke.Results.FreeCooling.Status)
            {
                ke_cooling.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT, partLoadFactor, freecooling, cooling, nominalVolt, unitVolt);
            }
            // CALCOLI IPLV ===============================================================================================================================================================================
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }
        /// <summary>
        /// Loads one polynomial for the current size and model/version. Free-cooling uses air 0 and
        /// total recovery the recovery water outlet; unlisted types get NaN as the air temperature.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double airTemperature;
            Tuple<string, string> polyKeys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.FreeCoolingCapacity_AirMode:
                    airTemperature = 0;
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;        // Ricerca in base all'aria dell'unità, poi confronto con tabella di equivalenze
                    break;
                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.TotalRecoveryAbsorbed:
                    airTemperature = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    break;
                default:
                    airTemperature = double.NaN;
                    break;
            }
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, airTemperature);
        }
        private void loadPlumbingData()
        {
            // Plumbing "00" means no hydraulic kit: no pumps are loaded and no missing-pump
            // message is raised.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00")) { return; }
            // 1. Caricamento dati dalla tabella sistemi idraulici =====================================================
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);
            // Free-cooling gets its own deep copy so its duty points do not change the cooling
            // pumps.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // 2. Ricerca eventuale di pompe di scorta da tarare
            // With "D" plumbing every loaded pump counts as standby, doubling the reported pump
            // count.
            if (unitConfig.GetKey("plumbing").StartsWith("D")) { standby_pumps = ke.Results.Cooling.Pumps.Count; }

            // 3. Calcolo addizionale sui  dati elettrici in base al sistema idraulico selezionato ========================
            foreach (pumpData pump in ke.Results.Cooling.Pumps)
            {
                // Pump current is added only when the unit already has a nonzero FLA/LRA, so
                // missing electrical data stays 0.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;       // Aggiornamento sommatoria correnti massime
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;       //    ""
            }

            // 4. Impostazione di messaggio all'utente nel caso non ci siano sistemi idraulici disponibili ==============
            if (!ke.Results.hasPumps()) ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });       // Restiuisce un messaggio di errore se non trova accessori idraulici: necessaria la modifica manuale all'accessorio standard.
        }
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), unitConfig.GetKey("application"), operationMode);
        }
        /// <summary>
        /// Always loads cooling envelopes and splits them at the application valve slicers. For
        /// free-cooling they are replaced by one synthetic envelope.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, eCalcWhere operationMode)
        {
            // Effettua l'override della standard function, in quanto presenta sempre gli envelopes di cooling
            List<Envelope> output = zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, eCalcWhere.Cooling);
            // Calcolo spezzamento envelops standard in base alla valvola termostatica
            ThermostaticValve thval = tValves.Find(unitApplication);
            foreach (Envelope env in output)
            {
                env.SplitFromXvalue(thval.Slicers, thval.EnvelopeIndex);
            }
            if (operationMode == eCalcWhere.FreeCooling)
            {
                // Crea un nuovo envelopes con i valori minimi e massimi espressi dalle variabili di stato
                Envelope fake = new Envelope();
                fake.Add(Convert.ToSingle(FREECOOLING_WATER_IN_MIN), Convert.ToSingle(FREECOOLING_AIR_MIN));
                fake.Add(Convert.ToSingle(FREECOOLING_WATER_IN_MIN), Convert.ToSingle(FREECOOLING_WATER_IN_MIN - 2));
                fake.Add(Convert.ToSingle(FREECOOLING_WATER_IN_MAX), Convert.ToSingle(FREECOOLING_AIR_MAX));
                fake.Add(Convert.ToSingle(FREECOOLING_WATER_IN_MAX), Convert.ToSingle(FREECOOLING_AIR_MIN));
                fake.LocalizationTag = "std";
                fake.Type = Envelope.EnvelopeType.Standard;
                if (unitConfig != null)
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        // Tolleranza date dal valore massimo (in Acqua) o minimo (in Aria Esterna) della valvola di laminazione
                        fake.SplitFromXvalue(output.Find(e => e.Type == Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0);            // Split del Free-Cooling in corrispondenza della temperatura massima di laminazione.
                    }
                    else
                    {
                        // Tolleranza date dal valore minimo (in Acqua) della valvola di laminazione
                        fake.SplitFromXvalue(output.Find(e => e.Type == Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1);            // Split del Free-Cooling in corrispondenza della temperatura minima di laminazione.  
                    }
                }
                // The cooling envelopes are discarded so only the free-cooling envelope is
                // returned.
                output.Clear();
                output.Add(fake, eCalcWhere.FreeCooling);
            }
            return output;
        }
    }
}
