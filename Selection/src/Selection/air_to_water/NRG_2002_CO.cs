/*
 * Handles selection for a cooling-only, air-condensed chiller model. It sets fixed usage limits,
 * loads unit data from the database for a commercial code, runs the polynomial-based performance
 * and part-load calculation, and builds envelopes, lists of matching units, technical documents
 * and notes. Either Init overload binds a ConfigEngine and calls Setup. GetUnitData must then run
 * so that ke holds loaded data before calcWorkingModes, TechnicalDocument or GetNotes read it.
 * When the engine is not linked, most public methods first write the commercial code they receive
 * into unitConfig, so every key read afterwards comes from that code.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;

namespace Selection.air_to_water
{
    using static zentaVio.Generic;
    using static Aldenex.ChillerSelector.partLoad;
    using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;
    using Aldenex.ChillerSelector;
    using static Aldenex.ChillerSelector.Calculator;
    using Aldenex.Configurator;

    internal class NRG_2002_CO: _Base
    {
        /// <summary>
        /// Both are fixed at 400 whenever GetUnitData reloads data; they feed LoadPumpList and the
        /// AirToWater calculation.
        /// </summary>
        private int unitVolt, nominalVolt;
        /// <summary>
        /// With Checking, the text box limits in UpdateCoolTBS and UpdateCoolTWout come from the
        /// unit's cooling envelopes instead of the fixed limits set in Setup.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Set by loadPlumbingData and added to the active pump count in TechnicalDocument.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Commercial code of the last successful load. GetUnitData compares against it to choose
        /// between reloading from the database and only recalculating, and it is cleared whenever a
        /// load fails.
        /// </summary>
        private string oldComCode = string.Empty;
        #region INITIALIZERS

        /// <summary>
        /// Builds a private ConfigEngine from the unit code, so isEngineLinked is false and later
        /// calls must push the commercial code into it themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Removes every ".UE" occurrence, e.g. "ABC.UE" becomes "ABC", so that database
            // lookups use the bare unit code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Binding to matches is turned on only for Checking selections, matching how the other
            // Init overload derives selType back from BindToMatches.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Reuses a caller-owned engine. Its commercial code is never overwritten by this class,
        /// because every assignment is guarded by isEngineLinked.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // Reverses the mapping used in the first Init: BindToMatches true means Checking, and
            // anything else is treated as List.
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.List;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Creates a fresh partLoad and fills the fixed operating limits and defaults that the text
        /// box updaters, GetUnitData and calcWorkingModes read later.
        /// </summary>
        private void Setup()
        {
            // imposta le variabili generali (in seguito sono presi valori da unitConfig)

            part_load = new partLoad();

            //consulta le limitazioni d'uso per il modello
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            // Default outdoor air temperature: it is the design reference in GetUnitData, the
            // reset value in UpdateCoolTBS and the air input of the cooling calculation.
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 20;
            // With DT 5, the reference inlet water temperature in GetUnitData becomes 7 + 5 = 12.
            COOLING_WATER_OUT = 7;

            // These bounds are handed to AirToWater as DT_min and DT_max for cooling.
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // UpdateRecTwRange lowers this maximum to 55 when HeatRecovery is "T".
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;

        }
        #endregion
        #region OVERRIDES

        /// <summary>
        /// Works in two steps: a data step, then an optional calculation step. If the commercial
        /// code equals oldComCode, the database is not read again. Otherwise unitDS becomes the new
        /// ke and is loaded, referenced and given its pumps. With CalculateToo, the recovery inlet
        /// check and calcWorkingModes follow. ke is finally copied back into unitDS, and the result
        /// is true only when ke holds no error messages.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            /*
             * Prendo e imposto il codice commerciale dalla versione corrente
             * della classe ConfigEngine
             */
            if (oldComCode == unitDS.CommercialCode)
            {
                // With a private engine the code is reassigned even on the same-code path, because
                // other methods may have set a different code on the shared engine in between.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // On the same code, ke is refreshed from unitDS here, and any message left on
                    // ke afterwards is returned to the caller with false before any calculation
                    // runs.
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
                // Ho bisogno di un nuovo set di dati

                ke = unitDS;
                // The code is remembered before loading and forgotten again if parsing or the
                // database load fails, so the next call with the same code reloads.
                oldComCode = unitDS.CommercialCode;

                // The code must be on the engine before the first GetKey below, or the keys would
                // describe the previous code.
                if (!isEngineLinked) { unitConfig.CommercialCode = ke.CommercialCode; }

                // Parametri rilevanti
                ke.UnitSize = unitConfig.GetKey(ConfigEngine.FieldNames.Size);
                // A code the engine cannot parse leaves no usable keys, so oldComCode is reset and
                // the next call with the same code tries a full reload again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { oldComCode = string.Empty; return false; }

                ke.ClearData();
                // Prices come from the engine for the current code, not from the database load
                // that follows.
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // impostazioni derivate
                unitVolt = 400;
                // Both voltages are fixed here. The database load that follows passes the Version
                // key alone, Version combined with FanGroup, Version with Plumbing, and for heat
                // recovery an empty string when the key is "°", otherwise HeatRecovery combined
                // with Version. A failed load clears oldComCode and returns false.
                nominalVolt = 400;

                // recupera i dati dal database
                if (!ke.LoadValues(
                    unitConfig.GetKey(ConfigEngine.FieldNames.Version),  // standard & low noise or high efficiency & low noise
                    BuildDbVersion(
                        unitConfig.GetKey(ConfigEngine.FieldNames.Version),  // standard & low noise or high efficiency & low noise
                        unitConfig.GetKey(ConfigEngine.FieldNames.FanGroup) // AC or EC
                    ),
                    BuildDbVersion(unitConfig.GetKey(ConfigEngine.FieldNames.Version),  // standard & low noise or high efficiency & low noise
                        unitConfig.GetKey(ConfigEngine.FieldNames.Plumbing)),
                    unitConfig.IsValue(ConfigEngine.FieldNames.HeatRecovery, "°") ? "" : BuildDbVersion(unitConfig.GetKey(ConfigEngine.FieldNames.HeatRecovery), unitConfig.GetKey(ConfigEngine.FieldNames.Version)),  // heat recovery o meno
                                       unitConfig.GetKey(ConfigEngine.FieldNames.HeatRecovery),
                    unitConfig.GetKey(ConfigEngine.FieldNames.Version), unitConfig.GetKey(ConfigEngine.FieldNames.Version), unitConfig.GetKey(ConfigEngine.FieldNames.Version), unitConfig.GetKey(ConfigEngine.FieldNames.Version),
                    ""  // non serve
                    )) { oldComCode = string.Empty; return false; }// exit point
                

                // dati di progetto
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet equals outlet plus the design DT, e.g. 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                // The drawing is chosen next: the inline-fan drawing for size 0352 in version U or
                // N, or for any size from 0502 up, and the recessed-fan drawing otherwise. "_SP"
                // is appended whenever the technical space is not empty.
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // determino eventuale disegno dimensionale
                if ((unitConfig.IsSizeEqualTo("0352") & (unitConfig.IsValue(ConfigEngine.FieldNames.Version, "U") | unitConfig.IsValue(ConfigEngine.FieldNames.Version, "N")))
                    | (unitConfig.IsSizeEqualToOrGreaterThan("0502")))
                {
                    // QE a ventola esterna 
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()
                    ? ""
                    : "_SP"));
                }
                else
                {
                    // QE a ventola incassata
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()
                    ? ""
                    : "_SP"));
                }
                // Pumps are loaded only when data is reloaded, so calls that repeat the same code
                // keep the pump list and pump currents from this load.
                loadPlumbingData();
            }// end if CalculateToo / else


            // calcola i dati delle macchine se richiesto
            if (CalculateToo)
            {
                // For partial recovery "D", an inlet below 35 fails the whole call (e.g. 30 fails,
                // 40 only adds a note). The message goes to unitDS, and unitDS is not replaced
                // with ke on this exit.
                if (unitConfig.IsValue(ConfigEngine.FieldNames.HeatRecovery, "D"))  // QED
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        // controllo modelli debole all'uscita dal recupero parziale
                        unitDS.Messages.Add(new CalculationMessage { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    else { ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp")); }
                }
                // Runs the full performance, part-load and IPLV calculation on ke; its messages
                // decide the return value below.
                calcWorkingModes();
            } // end if CalculateToo


            // ricopio nella classe in input
            unitDS = ke;

            // restituisce risultato della validita o meno
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model key and the database version used to find polynomials and part-load
        /// data. Both strings are empty when the unit or engine is missing, or when a private
        /// engine cannot parse the code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)
        {
            if (unitCode == null | unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }

            // ricostruisco pezzo di codice per le versioni del polinomio
            if (!isEngineLinked)
            {
                // Only a private engine takes the code; a linked engine answers for whatever code
                // it already holds.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { return Tuple.Create(string.Empty, string.Empty); }
            }

            string subUnitCode = unitConfig.GetKey(ConfigEngine.FieldNames.Model);
            string dbVer = unitConfig.GetKey(ConfigEngine.FieldNames.Version);
            // With fan group "J", every mode except total water recovery uses version combined
            // with fan group. Water recovery keeps the plain version, so those polynomials are
            // shared across fan groups.
            if (unitConfig.IsValue(ConfigEngine.FieldNames.FanGroup, "J")
                & mode != OperatingMode.Water_Recovery)
            { dbVer = BuildDbVersion(unitConfig.GetKey(ConfigEngine.FieldNames.Version), unitConfig.GetKey(ConfigEngine.FieldNames.FanGroup)); }

            return Tuple.Create(subUnitCode, dbVer);
        }

        // Change the values of the control items depending on the other values
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateRecTwRange(ctrls[2]);
        }

        /// <summary>
        /// Recovery requests are served with heating envelopes. When a linked engine holds a
        /// different code from the one asked for, the base implementation answers instead, because
        /// reading keys from a mismatched engine could fail.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }

            /*
             * ho bisogno di questo controll0
             * perché il codice commerciale della macchina cambia mentre si sta editando quindi dati di input potrebbero essere incongruenti
             * e dare errore in fase di lettura dei dati
             */
            if (unitConfig.CommercialCode == commercialCode)
                return (mode == eCalcWhere.Recovery) ? loadEnvelopes(eCalcWhere.Heating) : loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists matching units for a search. The version keys are mapped to version letters,
        /// converted with BuildDbVersion, and used with the asked capacity range to find unit rows.
        /// For each row and each fan group except "M", the first application whose configuration
        /// checks out and whose cooling envelope covers the reference outlet temperature adds one
        /// entry: the unit code and the unit name followed by all option values.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var retVal = new List<Tuple<string, string>>();
            DataTable foundUnits;
            var versions = new List<string>();
            Tuple<int, int> capacityRange = new Tuple<int, int>(0, 0);

            // Any search that does not ask for air chillers returns an empty list at once.
            if (searchedKeys.Contains("air_chiller") == false) return retVal;

            // le versioni di default e le "bassa rumorosità" non sono previste su tutti i modelli
            // però siccome in MAJOR compaiono con tali nomi le tengo separate e raggruppo tutto dentro nella funzione di ricerca
            if (searchedKeys.Contains("version-standard")) versions.Add("°");
            // Each high-efficiency and low-noise high-efficiency search adds two version letters,
            // so both variants are searched together.
            if (searchedKeys.Contains("version-highefficiency"))
            {
                versions.Add("A");
                versions.Add("U");
            }
            if (searchedKeys.Contains("version-lownoise-standard")) versions.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versions.Add("E");
                versions.Add("N");// high efficiency & low noise
            }
            for(int i = 0; i < versions.Count; i++) versions[i] = BuildDbVersion(versions[i]);

            // When no capacity is asked, the range stays (0, 0) and is passed to FindUnitRange
            // that way.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacityRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            foundUnits = zentaVio.Generic.FindUnitRange(unitCode, versions.ToArray(), capacityRange, null, null);

            if (foundUnits == null || foundUnits.Rows.Count == 0) return retVal;

            // this list will contain the configuration options for the unit to be checked
            var cnfList = unitConfig.GetChosenOptions();
            // base selection on the other config options supported by the current unit
            bool foundMatchinUnit = false;
            // trova tutte le unità con le capacità nell'intorno richiesto e la stessa versione
            foreach (DataRow row in foundUnits.Rows)
            {
                // Each found row overwrites size and version in the chosen options, while other
                // options keep the values of the current configuration.
                cnfList[0] = row["Size"].ToString();
                cnfList[unitConfig.GetKeyIndex(ConfigEngine.FieldNames.Version)] = row["Version"].ToString();
                foreach (var fan in unitConfig.GetKeyOptionList(ConfigEngine.FieldNames.FanGroup))
                {
                    if (fan == "M") continue; // no magnetic bearing
                    // Reset for every fan group, so each row can add at most one entry per fan
                    // group: the first matching application.
                    foundMatchinUnit = false;
                    cnfList[unitConfig.GetKeyIndex(ConfigEngine.FieldNames.FanGroup)] = fan;
                    foreach (var application in unitConfig.GetKeyOptionList(ConfigEngine.FieldNames.Application))
                    {
                        if (foundMatchinUnit) continue;
                        cnfList[unitConfig.GetKeyIndex(ConfigEngine.FieldNames.Application)] = application;
                        // The envelope version here is built from the candidate options, not from
                        // the engine's current keys, so each candidate is checked against its own
                        // envelope.
                        if (unitConfig.CheckConfiguration(cnfList) &&
                            loadEnvelopes(cnfList[unitConfig.GetKeyIndex(ConfigEngine.FieldNames.Size)],
                            BuildDbVersion(cnfList[unitConfig.GetKeyIndex(ConfigEngine.FieldNames.Application)],
                            cnfList[unitConfig.GetKeyIndex(ConfigEngine.FieldNames.HeatRecovery)],
                            cnfList[unitConfig.GetKeyIndex(ConfigEngine.FieldNames.Version)],
                            cnfList[unitConfig.GetKeyIndex(ConfigEngine.FieldNames.FanGroup)]), eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        {
                            retVal.Add(
                                Tuple.Create(
                                    unitConfig.UnitCode,
                                    unitConfig.UnitName + string.Join("", cnfList.ToArray())
                                    )
                                );
                            foundMatchinUnit = true;
                        }
                    }
                }
            }
            return retVal;

        }

        /// <summary>
        /// True for low-noise versions L, E and N above size 0352, or at 0352 only with N, and
        /// always true with fan group "J" or heat recovery "D". For example, size 0352 in version L
        /// without J or D gives false.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            bool retVal = false;
            if (unitConfig.IsValue(ConfigEngine.FieldNames.Version, "L")
                | unitConfig.IsValue(ConfigEngine.FieldNames.Version, "E")
                | unitConfig.IsValue(ConfigEngine.FieldNames.Version, "N"))
            { retVal = (unitConfig.IsSizeGreaterThan("0352") | (unitConfig.IsSizeEqualTo("0352") && unitConfig.IsValue(ConfigEngine.FieldNames.Version, "N"))); }

            retVal |= unitConfig.IsValue(ConfigEngine.FieldNames.FanGroup, "J") | unitConfig.IsValue(ConfigEngine.FieldNames.HeatRecovery, "D");
            return retVal;
        }
        
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Without loaded data or an engine there is nothing to describe, so null is returned.
            if (ke == null | unitConfig == null) return null; // some data not set correctly
            // By operator precedence this reads DCPXon || (hasFanSpeedControl() && not fan group
            // J), so an active DCPX always turns fan speed control text on.
            var readFanSpeedControl = DCPXon || hasFanSpeedControl() && !unitConfig.IsValue("fan_group", "J");

            // The plumbing field is passed as null for "00". The pump count adds standby pumps to
            // the active ones from loadPlumbingData.
            return GetTechnicalDocument(language, unitConfig, ConfigEngine.FieldNames.Model, readFanSpeedControl, DCPXon, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue(ConfigEngine.FieldNames.Plumbing, "00") ? null : ConfigEngine.FieldNames.Plumbing, ke.Results.Cooling.Pumps.Count + standby_pumps,  // degroupare kit idronico
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }

        /// <summary>
        /// Returns notes only when warningOnly is true; otherwise the list stays empty. Nothing is
        /// added before data is loaded.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var retVal = new List<PageDocument.Document.baseElement>();
            if (ke == null) return retVal;

            if (warningOnly)
            {
                // Warns when partial recovery "D" is configured but recovery was not calculated,
                // e.g. because calcWorkingModes found the air temperature below 20.
                if (unitConfig.IsValue(ConfigEngine.FieldNames.HeatRecovery, "D") && !ke.Results.Recovery.ToDo)
                {
                    retVal.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }
                if (DCPXon) retVal.Add(new PageDocument.Document.FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                // Air below -10, the lower cooling air limit from Setup, needs the XLA accessory.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10) retVal.Add(new PageDocument.Document.FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }

            return retVal;
        }


        #endregion
        #region TEXTBOXs UPDATERs

        /// <summary>
        /// The limits are the fixed air range, or in Checking the lowest and highest Y values
        /// across the cooling envelopes. A value outside them resets to 35. For example, 52 against
        /// the fixed range -10..50 becomes 35. Rounding to 5 decimals keeps tiny floating errors
        /// from pushing a boundary value out of range.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double minValue = COOLING_AIR_MIN;
            double maxValue = COOLING_AIR_MAX;
            double defaultValue = COOLING_AIR;
            double value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(eCalcWhere.Cooling);
                minValue = envelopes.Min(envelope => envelope.MinY());
                maxValue = envelopes.Max(envelope => envelope.MaxY());
            }

            if (value < minValue | value > maxValue) tbox.value = defaultValue;
            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }

        /// <summary>
        /// Same scheme as the air box but on the envelopes' X axis. In Checking the default is
        /// lowered to the envelope maximum when needed, e.g. a maximum of 5 turns the reset value 7
        /// into 5, so a reset never lands above the maximum.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double minValue = COOLING_WATER_OUT_MIN;
            double maxValue = COOLING_WATER_OUT_MAX;
            double defaultValue = COOLING_WATER_OUT;
            double value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(eCalcWhere.Cooling);
                minValue = envelopes.Min(envelope => envelope.MinX());
                maxValue = envelopes.Max(envelope => envelope.MaxX());
                if (defaultValue > maxValue) defaultValue = maxValue; // avoid setting default and maximum far one another
            }

            if (value < minValue | value > maxValue) tbox.value = defaultValue;
            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }

        /// <summary>
        /// The recovery range never reads envelopes. Heat recovery "T" lowers the maximum to 55, so
        /// 60 with "T" resets to 45.
        /// </summary>
        private void UpdateRecTwRange(control_item tbox)
        {
            double minValue = RECOVERY_WATER_OUT_MIN;
            double maxValue = RECOVERY_WATER_OUT_MAX;
            double defaultValue = RECOVERY_WATER_OUT;
            double value = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue(ConfigEngine.FieldNames.HeatRecovery, "T"))
            {
                maxValue = 55;
            }

            if (value < minValue | value > maxValue) tbox.value = defaultValue;
            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }
        #endregion
        #region POLYNOMIAL FUNCTIONs

        /// <summary>
        /// Fills a ResultsFired data class with all the data regarding the
        /// electrical consumptions and cooling capacities of the unit involved,
        /// basing on the given input data
        /// </summary>
        private void calcWorkingModes()
        {
            // Fills the cooling inputs from loaded data and the Setup limits, and the recovery
            // inputs only when recovery is requested. It then runs AirToWater on ke, keeps its
            // DCPX state and messages, and unless only the first calculation is wanted, adds
            // part-load data and IPLV.
            AirToWater.UnitInfo coolingInfo = new AirToWater.UnitInfo();
            AirToWater chiller;
            AirToWater.UnitInfo recoveryInfo = new AirToWater.UnitInfo();

            // accredito i dati in input alla classe di calcolo
            coolingInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingInfo.Power = ke.GeneralData.Cooling.Power;
            coolingInfo.Current = ke.GeneralData.Cooling.Current;
            coolingInfo.Air_temperature = COOLING_AIR;
            coolingInfo.WaterOut_temperature = COOLING_WATER_OUT;
            coolingInfo.DT = COOLING_WATER_DT;
            coolingInfo.DT_min = COOLING_WATER_DT_MIN;
            coolingInfo.DT_max = COOLING_WATER_DT_MAX;
            coolingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // Polynomials are selected using the dry air temperature already in ke's cooling
            // results, so results must hold it before this runs.
            coolingInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            coolingInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue(ConfigEngine.FieldNames.HeatRecovery, "D"))  // QED
                {
                    recoveryInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;

                }
                else
                {   // QET/QEH/QEX
                    // Total recovery uses its own capacity and power polynomials and heating
                    // envelopes, keyed on the recovery outlet temperature.
                    recoveryInfo.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    recoveryInfo.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                    recoveryInfo.envelopes = loadEnvelopes(eCalcWhere.Heating);
                }
                recoveryInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                recoveryInfo.Power = ke.GeneralData.Recovery.Power;
                recoveryInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfo.DT = RECOVERY_WATER_DT;
                recoveryInfo.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfo.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // run the calculation for data sheet
            chiller = new AirToWater(coolingInfo, null, null, recoveryInfo, nominalVolt, unitVolt, ke.CalculationRule);
            chiller.SkipStatusOnErrors = SkipStatusOnErrors;
            chiller.Run(ke);
            DCPXon = chiller.IsDCPactive;

            ke.Messages.AddRange(chiller.Messages);


            // Leaves right after the main calculation, so part-load data and IPLV are not touched.
            if (CalculationMode == SelectionCalculationMode.FirstOnly) { return; }

            // Part-load lookups use the same model and version keys as the cooling polynomials.
            var keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey(ConfigEngine.FieldNames.Size), keys.Item1, keys.Item2, OperatingMode.Cooling))
            {
                chiller.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, keys.Item1, keys.Item2, COOLING_WATER_DT, 1, double.NaN);
            }
            // A single record at DT 0 means the temperature difference went beyond rated values,
            // so its flow is set to the calculated exchanger flow, or no percentage would find a
            // solution.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // se il salto termico supera i valori di targa, in dataPl è rimasto un solo record a DT 0, devo mettere la portata corrispondente in q
                // altrimenti non troverò soluzioni valide nei %
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                // Works on a deep copy of the pumps, so the part-load pump operating points do not
                // change the full-load pump results.
                part_load.Calculate(unitCode, unitConfig.GetKey(ConfigEngine.FieldNames.Size), keys.Item1, keys.Item2, ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1,
                    ke.Results.Cooling.Pumps.DeepCopy(), OperatingMode.Cooling, ke.CalculationRule);
                // riferimento a piena potenza (potrebbe slittare in funzione della modulazione)
                // "PartLoadData(0)" è sempre al 100?
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // The 100% record is made equal to the full-load results, so the table and the
                    // main data agree.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is computed even when no part-load data was produced above.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey(ConfigEngine.FieldNames.Size), keys.Item1, keys.Item2, ke.GeneralData.Cooling.Capacity,
                ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }
        /// <summary>
        /// Picks the condensing temperature and search keys for the polynomial type. Cooling and
        /// partial recovery use dry air temperature with different operating modes, while total
        /// recovery uses the recovery outlet water temperature. Any other type gets NaN and empty
        /// keys.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double condTemp;
            Tuple<string, string> keys;
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    condTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    condTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;

                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.TotalRecoveryAbsorbed:
                    condTemp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    keys = PolynomialSearchKeys(OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;

                default:
                    condTemp = double.NaN;
                    keys = new Tuple<string, string>(string.Empty, string.Empty);
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey(ConfigEngine.FieldNames.Size), keys.Item1, keys.Item2, unitType, 0, condTemp);
        }
        private void loadPlumbingData()
        {
            // Reset first, so a reload with plumbing "00" or "09" does not keep a standby count
            // from the previous code. Those two values return before the missing-pump warning.
            standby_pumps = 0;
            if (unitConfig.IsValue(ConfigEngine.FieldNames.Plumbing, new[] { "00", "09" })) return;  // plumbing provided by the user

            // In older modules only two possibilities 00 and 09
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey(ConfigEngine.FieldNames.Size), unitConfig.GetKey(ConfigEngine.FieldNames.Model), null, unitConfig.GetKey(ConfigEngine.FieldNames.Plumbing), unitVolt);
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int value = 0;
                // The digits after the first character decide standby: an even number gives one
                // standby pump and an odd one none, e.g. "04" gives 4 and so 1, while "03" gives
                // 0.
                if (int.TryParse(unitConfig.GetKey(ConfigEngine.FieldNames.Plumbing).Substring(1), out value))
                { standby_pumps = value % 2 == 0 ? 1 : 0; }  // only one holder for double pump
            }

            // New features are added here:
            // noPump Option not added because each unit that had no pump had no power absorbed at all
            foreach (pumpData pump in ke.Results.Cooling.Pumps)
            {
                // Pump currents are added only to FLA and LRA values already above zero; a zero
                // stays zero.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }
            // check if there are no pumps for the chosen model, by util.pump repo
            // it's not an error, but we want to signal to the user if something goes wrong
            if (!ke.Results.hasPumps()) { ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false }); }  // display warning
        }
        #endregion
        #region ENVELOPES FUNCTIONS

        /// <summary>
        /// Uses the engine's current application, heat recovery, version and fan group to build the
        /// envelope version.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey(ConfigEngine.FieldNames.Size), BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey(ConfigEngine.FieldNames.HeatRecovery), unitConfig.GetKey(ConfigEngine.FieldNames.Version), unitConfig.GetKey(ConfigEngine.FieldNames.FanGroup)), operationMode);
        }
        /// <summary>
        /// For heat recovery "D" (read from the engine, not from the arguments), the envelope
        /// tagged "dcp" is merged into the standard one and removed. Callers then see one combined
        /// standard envelope instead of two.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            var retVal = LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

            // a dx-custom envelopes is added in XD (unit level) and selection is
            // to disjoint them and pick the one that is not for dx-custom installations
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                var dxEnvelope = retVal.Find(env => env.Tag == "dcp");
                var vanillaEnvelope = retVal.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if (vanillaEnvelope != null & dxEnvelope != null)
                {
                    vanillaEnvelope.MergeWith(dxEnvelope);
                    retVal.Remove(dxEnvelope);
                }
            }

            return retVal;
        }
        #endregion

    }
}
