/*
 * Selection model for an evaporator-less, air-condensed unit with EN 14511 disabled, rated from an
 * air temperature and an evaporating temperature instead of water conditions. Init sets the engine
 * and reference values, GetUnitData loads catalogue data into ke and caches it by commercial code,
 * and calcWorkingModes runs a single AirToWater pass without part-load points or IPLV. The
 * power_supply option sets the voltages, while size and coil choose the drawing and decide whether
 * weights and refrigerant charges are shown. The DCP state from the latest calculation drives
 * TechnicalDocument and GetNotes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using zentaVio;
using PageDocument;
using Aldenex.Extensions;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;

namespace Selection.air_to_water
{
    using static Aldenex.ChillerSelector.Calculator.UnitInfos;
    using static Aldenex.ChillerSelector.AirToWater;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

    /// <summary>
    /// L'unità in oggetto è una unità PARTIALLY e si avvicina più alle accoppiabili. Va gestita a parte rispetto alle standard e glicolate da molti punti di vista.
    /// 1 - Non ci sono "License-Exception"
    /// 2 - Nessuna valutazione di "DCP-Option"
    /// 3 - Nessuna valutazione dei campi d'impiego. IL GLICOLE NON ESISTE
    /// 4 - Nessun calcolo di parziali e IPLV
    /// 5 - Solo pochi punti di dimensioni mutuano anche tutta la parte di parziali
    /// 6 - Le combinazioni di VERSION/HEAT_RECOVERY/PLUMBING sono solo due in aggiunta alla struttura standard.
    ///     Queste combinazioni non sono fisse e variano unità per unità. vanno gestite con CheckConfiguration
    ///     IPLV e PLV non si calcolano
    /// 7 - NON ESISTE HEAT RECOVERY
    /// </summary>
    class ANL_1903_EL : _Base
    {
        #region Members

        /// <summary>
        /// Commercial code of the dataset cached in ke. Every load failure sets it back to empty so
        /// the next call reloads.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Set on every fresh load from the power_supply option, either 230 or 400, and passed to
        /// AirToWater.
        /// </summary>
        private int unitVolt, nominalVolt;
        private Generic.eSelectionType selType;

        #endregion

        #region Initializations

        /// <summary>
        /// Creates a private engine, so later calls push the commercial code into it. The ".UE"
        /// suffix is dropped only from unitCode, which is used for catalogue lookups.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;

            this.unitConfig = new ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;

            this.isEngineLinked = false;

            this.Setup();
        }

        /// <summary>
        /// Uses a caller-owned engine that this class never re-codes; the selection type is derived
        /// from BindToMatches.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Offline;
            unitConfig = engine;

            isEngineLinked = true;

            this.Setup();
        }

        /// <summary>
        /// There are no water or recovery limits here. COOLING_EVAPORATING is the reference
        /// evaporating temperature, and GetUnitData also writes it into the condensing reference
        /// field.
        /// </summary>
        private void Setup()
        {
            //Minimum and Maximum Input Values
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;

            // non presenti: Plumbing/Version
            COOLING_AIR = 35;

            COOLING_EVAPORATING_MIN = -8;
            COOLING_EVAPORATING_MAX = 15;
            COOLING_EVAPORATING = 5;

            this.UnitInfo.Family = Families.AirCondensed;
            this.UnitInfo.Type = Types.EvaporatorLess;

            this.UnitInfo.DisableEN14511 = true;
        }

        #endregion

        #region Overload Methods

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // The cached dataset is reused; only the calculation part is redone, when requested.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // If ke holds any message after the copy, those messages go back to the caller
                    // and the call fails without recalculating.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // se ci sono errori di calcolo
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

                this.oldComCode = unitDS.CommercialCode;

                if (!this.isEngineLinked)
                    this.unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = this.unitConfig.GetKey("size");

                // A parse error clears the cache key so the next call reloads.
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { this.oldComCode = string.Empty; return false; }

                ke.ClearData();

                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;

                //NOTE #Volt
                if (this.unitConfig.GetKey("power_supply") == "M")
                {
                    // "M" selects 230 for both voltages; any other value, empty included, gives
                    // 400.
                    this.unitVolt = 230;
                    this.nominalVolt = 230;
                }
                else
                {
                    this.unitVolt = 400;
                    this.nominalVolt = 400;
                }


                // power_supply goes in as the first and seventh argument and every other slot is
                // empty, since this unit has no plumbing or recovery options.
                if (!ke.LoadValues(this.unitConfig.GetKey("power_supply"), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    this.unitConfig.GetKey("power_supply"), string.Empty, string.Empty, string.Empty))
                { this.oldComCode = string.Empty; return false; }


                ke.GeneralData.Cooling.referenceCondensingTemperature = COOLING_EVAPORATING;
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;

                // Drawing by size band: up to "041" one front fan, below "102" two front fans, and
                // from "102" the square inline layout. Each gets "_SP" when technical space data
                // is present.
                if (this.unitConfig.IsSizeEqualToOrLessThan("041"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_One{0}.jpg",
                                                                    ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                else if (this.unitConfig.IsSizeLessThan("102"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_Two{0}.jpg",
                                                                    ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_Two{0}.jpg",
                                                                                    ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                //NOTE disabilito il peso
                if (this.unitConfig.IsValue("coil", "R") || this.unitConfig.IsValue("coil", "S"))
                {
                    // Coils R and S zero both weights at every size.
                    this.ke.GeneralData.Weight_empty = 0;
                    this.ke.GeneralData.Weight_working = 0;
                }

                //NOTE #VersRecPumps
                if (unitConfig.IsSizeEqualToOrGreaterThan("102"))
                {
                    // From size "102" coil V also zeroes the weights, and coils R, S and V set the
                    // gas and oil charges to null rather than zero.
                    if (this.unitConfig.IsValue("coil", "R") || this.unitConfig.IsValue("coil", "S") || this.unitConfig.IsValue("coil", "V"))
                    {
                        this.ke.GeneralData.Weight_empty = 0;
                        this.ke.GeneralData.Weight_working = 0;

                        this.ke.GeneralData.CoolingCircuit.GasCharge = null;
                        this.ke.GeneralData.CoolingCircuit.OilCharge = null;
                    }
                }

            }

            if (CalculateToo)
                this.calcWorkingModes();

            // Success means no error-level messages; warnings still return true.
            unitDS = ke;

            return (!ke.Messages.HasErrors());
        }

        /// <summary>
        /// Viene sovrascritto il metodo padre questa unità non gestisce i parziali
        /// ho unità a dx e condensatore ad aria
        /// </summary>
        /// <returns></returns>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Restituisce protocollo e matricola con la quale ricercare le proprie
        /// curve polinomiali. La matricola è mutuata dal codice commerciale
        /// </summary>
        /// <param name="mode">Modalità di calcolo</param>
        /// <param name="commercialCode">Codice commerciale da cui estrarre i codici da mutuare</param>
        /// <returns></returns>
        public override Tuple<string, string> PolynomialSearchKeys(
            partLoad.OperatingMode mode,
            string commercialCode)
        {
            // Before Init there is nothing to resolve, so both keys come back empty.
            if (this.unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!this.isEngineLinked)
            {
                // Loading the requested code changes the engine state that other methods read. A
                // parse error yields an empty pair.
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            // Unlike the cooling-only model, the second key is the "version" option, not "coil".
            var protocol = this.unitConfig.GetKey("model");
            var serial = this.unitConfig.GetKey("version");

            return Tuple.Create(protocol, serial); // mutuo dai confronti
        }

        // Ricerca massimali
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            // An owned engine always takes the code, so only a linked engine bound to another code
            // falls back to the base implementation.
            if (!this.isEngineLinked)
                this.unitConfig.CommercialCode = commercialCode;

            if (this.unitConfig.CommercialCode == commercialCode)
                return this.loadEnvelopes();
            else
                return base.GetEnvelopes(commercialCode, mode);
        }
        #endregion

        #region Public Methods

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (this.ke == null || this.unitConfig == null)
                return null;

            // Both DCP flags follow DCPXon from the latest calcWorkingModes run. Evaporating and
            // dry air temperatures replace the water temperatures.
            return Generic.GetTechnicalDocument(language,
                                  this.unitConfig,
                                  "model",
                                  this.DCPXon,
                                  this.DCPXon,
                                  false,
                                  ke.Results.Cooling.Capacity,
                                  ke.Results.Cooling.AirExchanger.EvaporatingTemperature,
                                  ke.Results.Cooling.AirExchanger.DryTemperature,
                                  this.ke.GeneralData.CoolingCircuit.CircuitNumber,
                                  this.ke.GeneralData.CoolingCircuit.CompressorNumber,
                                  this.ke.GeneralData.Cooling.AirExchanger.Number,
                                  this.ke.GeneralData.WaterExchanger.Connections(),
                                  this.mSystem_converter);
        }

        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> output = new List<Document.baseElement>();

            if (this.ke == null)
                return output;

            // The DCPX accessory note appears only in warning lists and only after a run that
            // activated DCP.
            if (warningOnly && this.DCPXon)
                output.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language).toFormat("DCPX")));

            return output;
        }

        #endregion

        #region Private Methods

        private void calcWorkingModes()
        {
            // Input is made of the catalogue full-load values at the reference air and evaporating
            // temperatures, with no water, ΔT or flow data.
            UnitInfo evaporatingL = new UnitInfo()
            {
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = COOLING_AIR,
                Evaporating_temperature = COOLING_EVAPORATING,
                coeff_capacity = this.loadPolyData(Generic.ePolyType.EvaporatingCapacity),
                coeff_power = this.loadPolyData(Generic.ePolyType.EvaporatingAbsorbed),
                envelopes = this.loadEnvelopes()
            };

            //NOTE #SepCalculations
            ke.CalculationRule = CalculationRules.none;

            // ke.CalculationRule was set to none just above, so the constructor receives none and
            // the dataset keeps that rule afterwards.
            AirToWater lroe = new AirToWater(evaporatingL, null, null, null,
                                             nominalVolt, unitVolt,
                                             ke.CalculationRule);

            lroe.SkipStatusOnErrors = this.SkipStatusOnErrors;

            lroe.Run(ke);

            // Read by TechnicalDocument and GetNotes.
            this.DCPXon = lroe.IsDCPactive;

            //stampo messaggi
            ke.Messages.AddRange(lroe.Messages);
        }

        /// <summary>
        /// Reperimento curve polinomiali di base
        /// </summary>
        /// <param name="unitType">Codice della polinomiale, es. CLC</param>
        /// <returns></returns>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // Resolving the keys reloads the current code into an owned engine.
            var poly = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

            switch (unitType)
            {
                // Evaporating curves are looked up at the dry air temperature already in the
                // results; any other type is looked up with NaN.
                case Generic.ePolyType.EvaporatingCapacity:
                case Generic.ePolyType.EvaporatingAbsorbed:
                    return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), poly.Item1, poly.Item2,
                                                    unitType,
                                                    0,
                                                    ke.Results.Cooling.AirExchanger.DryTemperature);
                default:
                    return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), poly.Item1, poly.Item2,
                                                    unitType,
                                                    0,
                                                    double.NaN);
            }
        }

        private List<Envelope> loadEnvelopes()
        {
            // Always returns cooling envelopes for the current size and application options.
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("application"), Generic.eCalcWhere.Cooling);
        }

        #endregion
    }
}
