/*
 * Selects and checks a ducted, air-condensed, cooling-only air-to-water chiller. Init either
 * builds its own configuration engine or adopts a caller's, then Setup fixes the default
 * temperature limits, the unit info and a small thermostatic-valve table. GetUnitData loads size,
 * voltage, nominal data, plumbing and pumps into the shared data set ke, caching by commercial
 * code, and can then run calcWorkingModes, which feeds polynomial coefficients and envelopes into
 * an AirToWater calculation and keeps its DCP flag and messages. UpdateOptions, GetEnvelopes,
 * GetAvailableUnits and TechnicalDocument read the same engine, valve table and ke, so Init must
 * come first and GetUnitData before any result is used.
 */
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using System;
using System.Collections.Generic;
using System.Linq;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.ThermostaticValve;
using static Aldenex.ChillerSelector.pumpData;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Classe che gestisce la selezione delle unità di raffreddamento (solo raffreddamento)
    /// </summary>
    internal class CL_CO : _Base
    {
        // the names of the configuration key, the unit type and the model key this class reads
        enum CommercialItem { coil }
        enum UnitTypes { air_chiller }
        enum nominal { model }
        /// <summary>
        /// Commercial code of the last load that completed; it is reset to empty on a parse or load
        /// failure, so the next call with the same code loads again instead of taking the cached
        /// path.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Filled in Setup and searched by the value of the "application" configuration key, both
        /// for the leaving-water limits in UpdateOptions and for splitting envelopes in
        /// loadEnvelopes.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        /// <summary>
        /// Set from the engine on each fresh load and used as the key for nominal data and curve
        /// reads. It stays null until GetUnitData has loaded a new code once.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Voltage of the supply the unit actually takes, used for the pump list and passed to the
        /// calculation next to the nominal voltage.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Voltage the nominal data refers to. It differs from unitVolt only for power supply "3",
        /// which gives 230 here and 400 there.
        /// </summary>
        private int nominalVolt;

        /// <summary>
        /// Checking or Selection. It decides whether getAirHeads gives size-based heads and whether
        /// UpdateOptions narrows the leaving-water range by valve.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// Inizializza l'unità.
        /// </summary>
        /// <param name="unit_code">Codice commerciale dell'unità.</param>
        /// <param name="sel_type">Tipo di selezione</param>
        /// <param name="commercial_code">Codice commerciale della versione con solo lo steso gruppo di opzioni caricate da file Xml.</param>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // "CL" is the key under which nominal data, curves and pumps are looked up.
            unitCode = "CL";
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // The new engine binds to matches only when an existing code is being checked; the
            // other Init derives selType back from this same flag.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // Unlinked means this class owns the engine and rewrites its commercial code at the
            // start of GetUnitData, UpdateOptions and GetEnvelopes.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = "CL";
            // Mirrors the first Init: an engine bound to matches means a check, any other means a
            // free selection.
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            // A linked engine's commercial code is left to the caller; the methods below only set
            // it when isEngineLinked is false.
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Run by both Init overloads. It sets the class-wide defaults and limits that the other
        /// methods read and adds the three valve entries to tValves.
        /// </summary>
        private void Setup()
        {
            //prepara le variabili di default della Classe da usare in tutte le procedure
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 46.0;
            // Nominal rating point: air 35, water out 7 with a difference of 5, so the reference
            // water inlet set in GetUnitData is 7 + 5 = 12.
            COOLING_AIR = 35.0;
            COOLING_WATER_OUT_MIN = -10.0;
            COOLING_WATER_OUT_MAX = 18.0;
            COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;

            // The recovery limits and defaults are used only when calcWorkingModes finds a
            // recovery calculation requested.
            RECOVERY_WATER_OUT_MIN = 35.0;
            RECOVERY_WATER_OUT_MAX = 65.0;
            RECOVERY_WATER_OUT = 50.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
            // Ducted with static pressure, which is why getAirHeads supplies available-pressure
            // ranges and the calculation runs with DuctedFan set.
            UnitInfo.IsDucted = true;
            UnitInfo.HasAirStaticPressure = true;

            //Prepara le la tabella delle valvole termostatiche arialmente elettroniche
            //che vengono usate per modificare le registrazioni lato selezione
            tValves.Add(new ThermostaticValve("°", 4, 1));
            // The keys "°", "Y" and "Z" are the application values the code later searches for.
            // Only "Z" gets an array of two values, which UpdateOptions reads as the Open and
            // Close slicers.
            tValves.Add(new ThermostaticValve("Y", 0, 0));
            tValves.Add(new ThermostaticValve("Z", new double[] { 0.0, 4.0 }, 1));
        }

        /// <summary>
        /// Carica i dati di taglia e i dati relativi a pompa e plumbing a partire dal commerciale memorizzato in unitDS.
        /// </summary>
        /// <param name="unitDS"></param>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last completed load: ke already holds the loaded sizing, nominal
            // and pump data, so only the engine code and the working data need refreshing.
            if (oldComCode == unitDS.CommercialCode)
            {
                // The unlinked engine may have been moved to another code by UpdateOptions or
                // GetEnvelopes since the last load, so the cached code is written back first.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Any pumps already in ke are kept, so plumbing does not have to be loaded
                    // again. ClearAndCopyDataButKeepingPumps is given ke by reference and its
                    // effect is checked only through ke.Messages.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    // Any message at all stops here, unlike the final return, which fails only on
                    // messages counted as errors.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here on ke is the working data set. oldComCode is stored before the loading
                // steps below, so a later call with the same code takes the cached path, unless the
                // code does not parse or this load fails.
                ke = unitDS;
                oldComCode = ke.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Reading the size is also the first point where the engine reports a code it
                // cannot parse; clearing oldComCode makes a retry load from scratch.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                unitVersion = unitConfig.ReadDbSearchVersion();

                // Cleared before the rates, voltages and nominal values below are written, so
                // nothing from an earlier unit survives in ke.
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // "M" gives 230/230, "3" gives unit 230 against nominal 400, and any other value,
                // an empty key included, gives 400/400.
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

                //load dati nominali.
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null, null))
                {
                    // The message cannot be cleared and the cache is reset, so the failed code is
                    // never treated as loaded.
                    ke.Messages.Add(new CalculationMessage { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                //aggiorno valori globali

                //efficienza minima scambiatore lato aria condensante quando si è in presenza di variabile v.e.c
                ke.GeneralData.Cooling.AirExchanger.Efficiency = 0.62;

                //imposto la temperatura di raffreddamento dell'aria di condensazione a quella dei nominali (ricarico dal vecchio DB quindi uso la funzione appropriata)
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;

                //imposto la temperatura di uscita CW a quella nominale 
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                // The reference water temperatures follow the class defaults, not the nominal data
                // just loaded, so they always start at inlet 12 and outlet 7.
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Only the maximum head is stored: 400 for selections, 300 or 400 for checks
                // depending on size.
                Tuple<double, double, double> OK = getAirHeads();
                ke.GeneralData.Cooling.AirExchanger.MaximumStaticPressure = OK.Item3;

                // Sizes up to "090" use drawing CL_1 and larger ones CL_2, with "_SP" appended
                // when the technical space is not empty; for example size "100" with a technical
                // space gives "CL_2_SP.jpg".
                if (unitConfig.IsSizeEqualToOrLessThan("090"))
                {
                    //#R134a compatto (090)
                    ke.GeneralData.Dimensions.DrawingName = string.Format("CL_1{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    //#R134a grande (100-200)
                    ke.GeneralData.Dimensions.DrawingName = string.Format("CL_2{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                //carico dati relativi al plumbing dall'xml
                loadPlumbingData();

                // With coil option "R" or "S" both weights are set to zero after the nominal load.
                if (unitConfig.IsValue(nameof(CommercialItem.coil), "R") || unitConfig.IsValue(nameof(CommercialItem.coil), "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            if (CalculateToo)
            {
                // Runs on both the cached and the fresh path, after ke holds its data, since it
                // reads sizes, pumps and nominal values from ke.
                calcWorkingModes();
            }

            //recupero il valore di efficienza minima da portare fuori.
            ISDIAGRAMS diag;
            // Curve "1" is read on every call, cached or not, only to pick the ESEER below.
            wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out diag, "1", string.Empty);

            //da usare per qualsiasi versione, in quanto es27e, permette il check di efficienza minima con set point confermato, sia in noALC che in ALC
            if (ke.CalculationRule == CalculationRules.EN14511_2013)
            {
                // The curve index depends on the rule and on whether plumbing loaded pumps: with
                // EN14511_2013 it is [1,2,3] with pumps and [1,2,2] without.
                if (ke.Results.Cooling.Pumps.Count > 0)
                {
                    //per la versione E, ISDIAG torna ESEER[1,2,3]
                    ke.GeneralData.Cooling.ESEER = diag.Curv.C[1, 2, 3];
                }
                else
                {
                    ke.GeneralData.Cooling.ESEER = diag.Curv.C[1, 2, 2];
                }
            }
            else
            {
                // Under any other rule, only units with pumps get [1,2,1]; without pumps the ESEER
                // loaded from nominal data is left as it is.
                if (ke.Results.Cooling.Pumps.Count > 0)
                {
                    ke.GeneralData.Cooling.ESEER = diag.Curv.C[1, 2, 1];
                }
            }

            // ke is handed back to the caller, so results from the calculation reach unitDS on
            // both paths.
            unitDS = ke;
            // Success means no error-level messages. Warnings or clearable messages from the
            // calculation do not make the call fail.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Restituisce se l'unità può funzionare a carico parziale
        /// </summary>
        /// <returns></returns>
        public override bool CanPartload()
        {
            // Always false for this unit, whatever the configuration.
            return false;
        }

        /// <summary>
        /// Controls are taken by position: the first is the available air static pressure and the
        /// optional second is the leaving water temperature. The list must hold at least one entry.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            control_item sel;
            double MINv = 0, MAXv = 0, DEFv = 0, currv;

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            //Scelgo i valori di default e il range sulla base del tipo di unità:
            var OK = getAirHeads();
            // Defaults and range come from getAirHeads, so in Selection mode they are 0, 0 and 400
            // for any size.
            sel = ctrls[0];

            //setto in tabella min, max e setpoint ed eventual redimensiono quello nel commerciale
            DEFv = OK.Item1;
            MINv = OK.Item2;
            MAXv = OK.Item3;

            // The value is rounded to five decimals before the range test. It is reset to the
            // default when it falls outside the range or when the control had no limits yet, as on
            // first display.
            currv = Math.Round(sel.value, 5);
            if (currv < MINv || currv > MAXv || !(sel.minimum_value.HasValue && sel.maximum_value.HasValue))
            {
                sel.value = DEFv;
            }

            sel.minimum_value = MINv;
            sel.maximum_value = MAXv;

            // With a single control only the air pressure is adjusted.
            if (ctrls.Count == 1)
            {
                //se non ci sono altri controlli da regolare ho finito
                return;
            }

            sel = ctrls[1];

            //ricavo la temperatura minima dallo scorrimento della valvola dichiarata
            MINv = COOLING_WATER_OUT_MIN;
            MAXv = COOLING_WATER_OUT_MAX;
            DEFv = COOLING_WATER_OUT;
            currv = Math.Round(sel.value, 5);
            // In Selection mode the range stays -10 to 18 with default 7. In Checking mode it
            // follows the application key.
            if (selType == eSelectionType.Checking)
            {
                // For "Z" both ends come from the valve's Open and Close slicers and the default
                // is the upper one.
                if (unitConfig.IsValue("application", "Z"))
                {
                    MINv = tValves.Find(unitConfig.GetKey("application")).Slicers[(int)ThermostaticValve.GearNames.Open];
                    MAXv = tValves.Find(unitConfig.GetKey("application")).Slicers[(int)ThermostaticValve.GearNames.Close];
                    DEFv = MAXv;
                }
                else if (unitConfig.IsValue("application", "Y"))
                {
                    // For "Y" only the maximum comes from the first slicer; the minimum stays at
                    // -10 and the default at the new maximum.
                    MAXv = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    DEFv = MAXv;
                }
                else
                {
                    // Any other application in Checking mode, for example "°", gives a range of 4
                    // to 18 with default 7.
                    MINv = 4;
                }
            }

            //setto in tabella min, max e setpoint ed eventual redimensiono quello nel commerciale
            if (currv < MINv || currv > MAXv)
            {
                sel.value = DEFv;
            }

            sel.minimum_value = MINv;
            sel.maximum_value = MAXv;
        }

        /// <summary>
        /// Restituisce la prevalenza utile di default, minima e massima dei ventilatori canalizzati
        /// </summary>
        /// <returns>Default, minimo, massimo</returns>
        private Tuple<double, double, double> getAirHeads()
        {
            // Returned in the order default, minimum, maximum; the minimum is always 0.
            double minHead = 0.0;
            double maxHead = 400.0;
            double defHead = 0.0;

            // Free selections, and engines that are missing or not loaded, get 0 as default and a
            // 0 to 400 range whatever the size.
            if (unitConfig == null || !unitConfig.isLoaded || selType == eSelectionType.Selection)
            {
                return new Tuple<double, double, double>(defHead, minHead, maxHead);
            }

            // Size thresholds are tested from the top: "150" and up give default 100, "050" and up
            // give 80, and smaller sizes give 50 with the maximum cut to 300. For example, size
            // "040" yields (50, 0, 300).
            if (unitConfig.IsSizeEqualToOrGreaterThan("150"))
            {
                defHead = 100.0;
            }
            else if (unitConfig.IsSizeEqualToOrGreaterThan("050"))
            {
                defHead = 80.0;
            }
            else
            {
                maxHead = 300.0;
                defHead = 50.0;
            }

            return new Tuple<double, double, double>(defHead, minHead, maxHead);
        }

        /// <summary>
        /// When the engine holds the requested code, the cooling envelopes of the current size and
        /// application are returned whatever mode or parameters were passed.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(eCalcWhere.Cooling);
            }

            // Otherwise the base class answers for the code and mode; parameters are not passed
            // on.
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Da un elenco di chiavi di ricerca restituisce le unità disponibili
        /// </summary>
        /// <param name="searchedKeys">Chiavi cercate</param>
        /// <param name="referenceDS">Dati di riferimento</param>
        /// <returns></returns>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            // Returns an empty list unless the keys include "air_chiller" and at least one version
            // key, "version-standard" giving "°" and "version-lownoise-standard" giving "L".
            List<Tuple<string, string>> retVal = new List<Tuple<string, string>>();
            List<string> versions = new List<string>();

            if (!searchedKeys.Contains(nameof(UnitTypes.air_chiller)))
            {
                return retVal;
            }

            if (searchedKeys.Contains("version-standard"))
            {
                versions.Add("°");
            }

            if (searchedKeys.Contains("version-lownoise-standard"))
            {
                versions.Add("L");
            }

            if (versions.Count == 0)
            {
                return retVal;
            }

            //Salvo le opzioni attuali del config
            var currConfigOptions = unitConfig.GetChosenOptions();

            List<Envelope> env;
            bool foundIt = false;

            // Every size, version and plumbing option is combined, and for each combination the
            // application options are tried in order.
            foreach (string size in unitConfig.ReadSizeList())
            {
                currConfigOptions[0] = size;

                foreach (string version in versions)
                {
                    currConfigOptions[unitConfig.GetKeyIndex("version")] = version;

                    foreach (string plumbing in unitConfig.GetKeyOptionList("plumbing"))
                    {
                        currConfigOptions[unitConfig.GetKeyIndex("plumbing")] = plumbing;

                        //Metto la prima che trovo che rispetta i range, e visto che confronto le applicazioni e non i valori reali delle temperature, appena torna vero esco
                        foundIt = false;

                        foreach (string application in unitConfig.GetKeyOptionList("application"))
                        {
                            if (foundIt)
                            {
                                break;
                            }

                            currConfigOptions[unitConfig.GetKeyIndex("application")] = application;
                            // Only combinations the engine accepts get their envelopes built.
                            if (unitConfig.CheckConfiguration(currConfigOptions))
                            {
                                //aria
                                List<Envelope> cool_env = loadEnvelopes(currConfigOptions[unitConfig.GetKeyIndex("size")], currConfigOptions[unitConfig.GetKeyIndex("application")], eCalcWhere.Cooling);
                                // Both lists come from the same builder, which always produces the
                                // standard envelope split by the application's valve, so the
                                // reference cooling and heating leaving temperatures are each
                                // tested against its X range.
                                env = loadEnvelopes(currConfigOptions[unitConfig.GetKeyIndex("size")], currConfigOptions[unitConfig.GetKeyIndex("application")], eCalcWhere.Heating);

                                if (cool_env.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) &&
                                    env.IsInRangeOfXaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                                {
                                    // The name is the unit name followed by every option value
                                    // joined with no separator.
                                    retVal.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", currConfigOptions.ToArray())));
                                    foundIt = true;
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns null until ke has been set by GetUnitData. The DCP flag from the last
        /// calculation is passed twice, and a plumbing label is passed only when plumbing is not
        /// "°".
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            return
                ke == null || unitConfig == null
                ? null
                : GetTechnicalDocument(
                    language,
                    unitConfig,
                    nameof(nominal.model),
                    DCPXon,
                    DCPXon,
                    false,
                    ke.Results.Cooling.Capacity,
                    ke.Results.Cooling.AirExchanger.DryTemperature,
                    ke.Results.Cooling.WaterExchanger.InletTemperature,
                    ke.Results.Cooling.WaterExchanger.OutletTemperature,
                    ke.GeneralData.CoolingCircuit.CircuitNumber,
                    ke.GeneralData.CoolingCircuit.CompressorNumber,
                    ke.GeneralData.Cooling.AirExchanger.Number,
                    ke.GeneralData.WaterExchanger.Connections(),
                    unitConfig.IsValue("plumbing", "°") ? null : "plumbing",
                    ke.Results.Cooling.Pumps.Count,
                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                    ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                    ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                    mSystem_converter);
        }

        #region METODI PRIVATI AD USO LOCALE
        /// <summary>
        /// Needs ke and unitVersion from a GetUnitData load. It builds the cooling parameters and,
        /// when requested, the recovery parameters, runs AirToWater on ke, then keeps its DCP flag
        /// and messages.
        /// </summary>
        private void calcWorkingModes()
        {
            ISDIAGRAMS unitNominal;
            // Curve "2" holds the nominal points used for the K coefficient when pumps are
            // present.
            wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out unitNominal, "2", string.Empty);

            AirToWater.UnitInfo ufParam = new AirToWater.UnitInfo();
            AirToWater.UnitInfo ufPRR = new AirToWater.UnitInfo();

            //temperature di riferimento delle curve di default (anche se calcAWchiller le risovrascriverà poi le necessità per la recupero
            ufParam.WaterOut_temperature = COOLING_WATER_OUT;
            ufParam.DT = COOLING_WATER_DT;
            ufParam.DT_min = COOLING_WATER_DT_MIN;
            ufParam.DT_max = COOLING_WATER_DT_MAX;

            //se ci sono pompe, vuol dire che è una unità con modulazione di portata quindi forzo il k coefficient 
            //in modo che corrisponda a delta T di 5 a pieno carico, perchè a percentuali inferiori di capacità 
            //se la portata è variabile avrò un delta T più stretto e di conseguenza avrò meno capacità.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                // With pumps the flow varies, so K is recalculated from the nominal curve to match
                // a difference of 5 at full load; the first curve value is truncated to an int
                // before use.
                ufParam.Kcoefficient = CalcKcoeff((int)unitNominal.Curv.C[1, 1, 1], unitNominal.Curv.C[1, 2, 1]);
            }
            else
            {
                ufParam.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }

            // Flow limits come from the water exchanger nominal data and bound the flow the
            // calculation may use.
            ufParam.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            ufParam.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            ufParam.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity, eCalcWhere.Cooling);
            ufParam.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed, eCalcWhere.Cooling);

            ufParam.Capacity = ke.GeneralData.Cooling.Capacity;
            ufParam.Power = ke.GeneralData.Cooling.Power;

            // Fan power and air flow are taken from the FreeCooling nominal fields.
            ufParam.FanPower = ke.GeneralData.FreeCooling.Power;
            ufParam.Current = ke.GeneralData.Cooling.Current;

            ufParam.AirFlow = ke.GeneralData.FreeCooling.Capacity;
            ufParam.Air_temperature = COOLING_AIR;

            //#ffa Condensing Fan
            ufParam.coeff_dcpx = loadPolyData(ePolyType.CoolingDcpxFanAbsorbed, eCalcWhere.Cooling);
            ufParam.coeff_psu = loadPolyData(ePolyType.CoolingPsuFanAbsorbed, eCalcWhere.Cooling);
            ufParam.coeff_airflow = loadPolyData(ePolyType.FanAirFlow, eCalcWhere.Cooling);

            // The envelopes follow the engine's current size and application key, split at that
            // application's valve slicers.
            ufParam.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            //per le unità cooling only mantengo comunque il recupero per fare eventuali controlli
            if (ke.Results.Recovery.ToDo)
            {
                // When no recovery is requested, ufPRR stays a freshly built UnitInfo and is still
                // passed to the calculation.
                ufPRR.Capacity = ke.GeneralData.Recovery.Capacity;
                ufPRR.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                ufPRR.WaterOut_temperature = RECOVERY_WATER_OUT;
                ufPRR.DT = RECOVERY_WATER_DT;
                ufPRR.DT_min = RECOVERY_WATER_DT_MIN;
                ufPRR.DT_max = RECOVERY_WATER_DT_MAX;
                ufPRR.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                ufPRR.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                ufPRR.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity, eCalcWhere.Recovery);
            }

            // A negative request means no pressure was set, so the default head is used; for
            // example a check of size "080" gets 80.
            if (ke.Results.FanRequestedAvailablePressure < 0)
            {
                ke.Results.FanRequestedAvailablePressure = getAirHeads().Item1;
            }

            AirToWater ac;
            // The nominal and actual voltages from GetUnitData let the calculation account for
            // units such as supply "3", which run at 230 against 400 nominal data.
            ac = new AirToWater(ufParam, null, null, ufPRR, 0, ke.Results.FanRequestedAvailablePressure, nominalVolt, unitVolt, ke.CalculationRule)
            {
                 DuctedFan = true,
                SkipStatusOnErrors = SkipStatusOnErrors
            };
            ac.Run(ke);
            // Kept for TechnicalDocument, which reports it after the last calculation.
            DCPXon = ac.IsDCPactive;
            // Messages are appended, so they add to those from loading and plumbing.
            ke.Messages.AddRange(ac.Messages);
        }

        /// <summary>
        /// Returns ten coefficients. Entries a case does not fill stay 0, and any type or size with
        /// no case returns all zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType, eCalcWhere calcWhere)
        {
            double[] ret = new double[10];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    ret[0] = 925.439446620128;
                    ret[1] = 38.2530781555308;
                    ret[2] = 4.67513956676699;
                    ret[3] = -0.00453245086097964;
                    ret[4] = -0.293084430714499;
                    ret[5] = -0.28415280770702;
                    ret[6] = 4.38297395437361e-05;
                    ret[7] = 4.40460865284773e-05;
                    ret[8] = 0.00191123386570596;
                    ret[9] = 0.000994100367604110;
                    // These coefficients are scaled after filling; for example 925.439446620128
                    // becomes 0.925439446620128.
                    for (int I = 0; I <= 9; I++)
                    {
                        ret[I] /= 1000;
                    }

                    break;
                case ePolyType.CoolingAbsorbed:
                    ret[0] = 858.078552019554;
                    ret[1] = 4.5789559871985;
                    ret[2] = -5.08465405165494;
                    ret[3] = 0.0141830773745932;
                    ret[4] = 0.0221321610860231;
                    ret[5] = 0.185508658072467;
                    ret[6] = -0.000481374204808389;
                    ret[7] = 0.000107652788396039;
                    ret[8] = 6.50710357266073E-05;
                    ret[9] = 0.00124937239774091;
                    for (int I = 0; I <= 9; I++)
                    {
                        ret[I] /= 1000;
                    }

                    break;
                case ePolyType.CoolingDcpxFanAbsorbed:
                    // calcWorkingModes asks only for Cooling, so the second set is used only by
                    // other callers.
                    if (calcWhere == eCalcWhere.Cooling)
                    {
                        ret[0] = -0.00627524;
                        ret[1] = 0.119437;
                        ret[2] = -0.0148304;
                        ret[3] = 0.000928018;
                        ret[4] = -2.68453e-05;
                        ret[5] = 2.94901e-07;
                    }
                    else
                    {
                        ret[0] = -22620.0568771478;
                        ret[1] = 667.086785024917;
                        ret[2] = 1169.10520575155;
                        ret[3] = -4.88893081053922;
                        ret[4] = -21.5511461998014;
                        ret[5] = -18.750984717926;
                        ret[6] = -0.000801666513643302;
                        ret[7] = 0.110045796347924;
                        ret[8] = 0.141285906336775;
                        ret[9] = 0.101327887079645;
                    }
                    break;
                case ePolyType.CoolingPsuFanAbsorbed:
                    // Chosen by size and by whether the version is "L". Sizes 025, 030 and 040
                    // share values, as do 150 and 200, and any size not listed returns zeros.
                    string version = unitConfig.GetKey("version");

                    switch (unitConfig.GetKey("size"))
                    {
                        case "025":
                        case "030":
                            //Le R134a medio piccole
                            if (string.Compare(version, "L") == 0)
                            {
                                //Silenced
                                ret[0] = 0.740241;
                                ret[1] = 0.0051261;
                                ret[2] = 1.18532E-06;
                                ret[3] = 2.78166E-09;
                            }
                            else
                            {
                                ret[0] = 0.869806;
                                ret[1] = 0.00243177;
                                ret[2] = 3.44744E-06;
                                ret[3] = -7.68262E-10;
                            }
                            break;
                        case "040":
                            //Le R134a medio piccole
                            if (string.Compare(version, "L") == 0)
                            {
                                //Silenced
                                ret[0] = 0.740241;
                                ret[1] = 0.0051261;
                                ret[2] = 1.18532E-06;
                                ret[3] = 2.78166E-09;
                            }
                            else
                            {
                                ret[0] = 0.869806;
                                ret[1] = 0.00243177;
                                ret[2] = 3.44744E-06;
                                ret[3] = -7.68262E-10;
                            }
                            break;
                        case "050":
                        case "070":
                        case "080":
                            if (string.Compare(version, "L") == 0)
                            {
                                //Silenced
                                ret[0] = 0.423627;
                                ret[1] = 0.00737614;
                                ret[2] = -3.22574E-06;
                                ret[3] = 5.53296E-09;
                            }
                            else
                            {
                                ret[0] = 0.658817;
                                ret[1] = 0.00446014;
                                ret[2] = -2.85735E-06;
                                ret[3] = 4.71527E-09;
                            }
                            break;
                        case "090":
                            if (string.Compare(version, "L") == 0)
                            {
                                //Silenced
                                ret[0] = 0.650231;
                                ret[1] = 0.00361292;
                                ret[2] = 1.04155E-05;
                                ret[3] = -1.64338E-08;
                            }
                            else
                            {
                                ret[0] = 0.754856;
                                ret[1] = 0.00286921;
                                ret[2] = 1.58036E-06;
                                ret[3] = -1.82869E-09;
                            }
                            break;
                        case "100":
                            if (string.Compare(version, "L") == 0)
                            {
                                //Silenced
                                ret[0] = 0.262866;
                                ret[1] = 0.00915145;
                                ret[2] = 5.41505E-07;
                                ret[3] = 4.60269E-09;
                            }
                            else
                            {
                                ret[0] = 0.683662;
                                ret[1] = 0.00378256;
                                ret[2] = 2.50444E-06;
                                ret[3] = -2.55783E-09;
                            }
                            break;
                        case "150":
                            if (string.Compare(version, "L") == 0)
                            {
                                //Silenced
                                ret[0] = 0.62763;
                                ret[1] = 0.00352876;
                                ret[2] = 2.34181E-06;
                                ret[3] = -1.63078E-09;
                            }
                            else
                            {
                                ret[0] = 0.758036;
                                ret[1] = 0.00249069;
                                ret[2] = -1.32920E-06;
                                ret[3] = 5.28007E-09;
                            }
                            break;
                        case "200":
                            if (string.Compare(version, "L") == 0)
                            {
                                //Silenced
                                ret[0] = 0.62763;
                                ret[1] = 0.00352876;
                                ret[2] = 2.34181E-06;
                                ret[3] = -1.63078E-09;
                            }
                            else
                            {
                                ret[0] = 0.758036;
                                ret[1] = 0.00249069;
                                ret[2] = -1.32920E-06;
                                ret[3] = 5.28007E-09;
                            }
                            break;
                    }
                    break;
                case ePolyType.FanAirFlow:
                    // Cooling uses four coefficients split at size "040"; other modes use three
                    // shared coefficients.
                    if (calcWhere == eCalcWhere.Cooling)
                    {
                        if (unitConfig.IsSizeEqualToOrLessThan("040"))
                        {
                            // 025-040
                            ret[0] = 0.048227800;
                            ret[1] = 0.009930010;
                            ret[2] = -0.000594866;
                            ret[3] = 3.07485e-05;
                        }
                        else
                        {
                            //050-080-090-100-150-200
                            ret[0] = -0.000159414;
                            ret[1] = 0.0555080;
                            ret[2] = -0.00213494;
                            ret[3] = 3.89320e-05;
                        }
                    }
                    else
                    {
                        ret[0] = -0.00296641;
                        ret[1] = 1.26506;
                        ret[2] = -0.256928;
                    }

                    break;
                case ePolyType.PartialRecoveryCapacity:
                    // Chosen from results already in ke when calcWorkingModes runs. Dry air bands
                    // end at 25, 30 and 40, and above 25 the recovery leaving threshold is 50, 55
                    // or 60. For example, air 35 with leaving water 52 falls in the 40 band and,
                    // being below 55, takes the first set.
                    if (ke.Results.Cooling.AirExchanger.DryTemperature <= 25)
                    {
                        ret[0] = 1.00728786614532;
                        ret[1] = 1.18211051362441;
                        ret[2] = 1.10885273495018;
                        ret[3] = -1.09110256404907;
                        ret[4] = 3.00067607917845;
                        ret[5] = 2.18879980362129;
                        ret[6] = 0.00341794871758610;
                        ret[7] = 0.0292811721611867;
                        ret[8] = -0.142568251494932;
                        ret[9] = 0.0139188557397273;
                    }
                    else if (ke.Results.Cooling.AirExchanger.DryTemperature <= 30)
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 50)
                        {
                            ret[0] = -21215.3696728709;
                            ret[1] = -82.6397286258045;
                            ret[2] = 2041.67238254446;
                            ret[3] = -0.601446988836921;
                            ret[4] = 1.82658983736496;
                            ret[5] = -55.1830142363669;
                            ret[6] = 0.0101676527281531;
                            ret[7] = -0.0188017115745979;
                            ret[8] = -0.00301884992632408;
                            ret[9] = 0.498186062134991;
                        }
                        else
                        {
                            ret[0] = 6588.37042263536;
                            ret[1] = -224.412946828187;
                            ret[2] = -127.400931268006;
                            ret[3] = 1.80229083905925;
                            ret[4] = 5.71062671594763;
                            ret[5] = -0.263318549121893;
                            ret[6] = -0.00767575145611005;
                            ret[7] = -0.00988266704800146;
                            ret[8] = -0.0745511111415674;
                            ret[9] = 0.0488982718992829;
                        }
                    }
                    else if (ke.Results.Cooling.AirExchanger.DryTemperature <= 40)
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 55)
                        {
                            ret[0] = -21215.3696728709;
                            ret[1] = -82.6397286258045;
                            ret[2] = 2041.67238254446;
                            ret[3] = -0.601446988836921;
                            ret[4] = 1.82658983736496;
                            ret[5] = -55.1830142363669;
                            ret[6] = 0.0101676527281531;
                            ret[7] = -0.0188017115745979;
                            ret[8] = -0.00301884992632408;
                            ret[9] = 0.498186062134991;
                        }
                        else
                        {
                            ret[0] = 6588.37042263536;
                            ret[1] = -224.412946828187;
                            ret[2] = -127.400931268006;
                            ret[3] = 1.80229083905925;
                            ret[4] = 5.71062671594763;
                            ret[5] = -0.263318549121893;
                            ret[6] = -0.00767575145611005;
                            ret[7] = -0.00988266704800146;
                            ret[8] = -0.0745511111415674;
                            ret[9] = 0.0488982718992829;
                        }
                    }
                    else
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 60)
                        {
                            ret[0] = -21215.3696728709;
                            ret[1] = -82.6397286258045;
                            ret[2] = 2041.67238254446;
                            ret[3] = -0.601446988836921;
                            ret[4] = 1.82658983736496;
                            ret[5] = -55.1830142363669;
                            ret[6] = 0.0101676527281531;
                            ret[7] = -0.0188017115745979;
                            ret[8] = -0.00301884992632408;
                            ret[9] = 0.498186062134991;
                        }
                        else
                        {
                            ret[0] = 6588.37042263536;
                            ret[1] = -224.412946828187;
                            ret[2] = -127.400931268006;
                            ret[3] = 1.80229083905925;
                            ret[4] = 5.71062671594763;
                            ret[5] = -0.263318549121893;
                            ret[6] = -0.00767575145611005;
                            ret[7] = -0.00988266704800146;
                            ret[8] = -0.0745511111415674;
                            ret[9] = 0.0488982718992829;
                        }
                    }

                    // Scaled the same way as the capacity and absorbed-power sets.
                    for (int I = 0; I <= 9; I++)
                    {
                        ret[I] /= 1000;
                    }

                    break;
            }

            return ret;
        }

        /// <summary>
        /// Plumbing "°" loads no pumps. Otherwise pumps are looked up by unit code, size, plumbing
        /// option and actual voltage, and each adds its maximum current to FLA and LRA.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "°"))
            {
                return;
            }

            //carico la pompa
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);

            foreach (pumpData actPump in ke.Results.Cooling.Pumps)
            {
                // Currents are added only to values already positive; for example FLA 40 with two
                // 3 A pumps becomes 46, while a zero FLA stays zero.
                if (ke.GeneralData.Electrics.FLA > 0.0)
                {
                    ke.GeneralData.Electrics.FLA += actPump.MaximumInputCurrent;
                }

                if (ke.GeneralData.Electrics.LRA > 0.0)
                {
                    ke.GeneralData.Electrics.LRA += actPump.MaximumInputCurrent;
                }
            }

            // A plumbing option that finds no pump adds a message that cannot be cleared.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Uses the engine's current size and application, so the engine must already hold the code
        /// of interest.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        /// <summary>
        /// The second argument is an application value; it picks the valve whose slicers split the
        /// envelope. operationMode does not change the outline.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            List<Envelope> list = new List<Envelope>();
            ThermostaticValve tv = tValves.Find(unitVersion);
            Envelope env;

            // The outline spans -10 to 18 on the X axis, the leaving water range, and -10 to 46 on
            // the Y axis, the same as the cooling air limits.
            env = new Envelope();
            env.Add(-10, -10);
            env.Add(-10, 35);
            env.Add(-6, 40);
            env.Add(4, 46);
            env.Add(9, 46);
            env.Add(18, 40);
            env.Add(18, -10);

            env.LocalizationTag = "std";
            env.Type = Envelope.EnvelopeType.Standard;
            list.Add(env, eCalcWhere.Cooling);

            foreach (Envelope actEnv in list)
            {
                // Each envelope is split at the valve's slicers, with the valve's envelope index
                // passed alongside.
                actEnv.SplitFromXvalue(tv.Slicers, tv.EnvelopeIndex);
            }

            return list;
        }
        #endregion
    }
}
