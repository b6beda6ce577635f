/*
 * Models one cooling chiller family. It reads option keys from a configuration engine and loads
 * the rated data, drawing name and weights for a commercial code into the cached chiller record
 * `ke`. It then runs the air-to-water calculator with capacity and power polynomials and the
 * cooling envelopes. Init builds or adopts the engine, and Setup fixes the air and evaporating
 * ranges. GetUnitData must cache a record before TechnicalDocument and GetNotes give output,
 * because they read `ke` and the DCPX flag that the calculation sets. When the engine is not
 * linked, each public entry first writes the given commercial code into it, so key reads follow
 * that code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Metodi = zentaVio.Generic;
using AirToWater = Aldenex.ChillerSelector.AirToWater;

namespace Selection.air_to_water
{
    class NRB_2205L_EL : _Base
    {
        public NRB_2205L_EL()
        {

        }

        /// <summary>
        /// Supply voltages handed to the calculator by calcWorkingModes; GetUnitData sets both to
        /// 400 on each reload and they keep that value while the code stays unchanged.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking mode makes UpdateCoolTBS and UpdateCoolTev take their ranges from the loaded
        /// envelopes instead of the fixed Setup limits.
        /// </summary>
        private Metodi.eSelectionType selType;

        /// <summary>
        /// Commercial code whose data are cached in ke; GetUnitData reloads only when the incoming
        /// code differs, and an empty value forces a reload.
        /// </summary>
        private string oldComCode = String.Empty;

        /// <summary>
        /// The engine is built from the full unit code, while unitCode drops ".UE" for the database
        /// lookups, so "X.UE" becomes "X"; BindToMatches is true only for Checking selections.
        /// </summary>
        public override void Init(string unit_code, Metodi.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code)
            {
                BindToMatches = (sel_type == Metodi.eSelectionType.Checking),
                CommercialCode = commercial_code
            };
            isEngineLinked = false;
            Setup();
        }

        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // A bool hash code is 1 for true and 0 for false, so selType becomes the enum member
            // whose underlying value matches BindToMatches.
            selType = (Metodi.eSelectionType)engine.BindToMatches.GetHashCode();
            unitConfig = engine;
            // Linked engines keep their own commercial code, and the methods below then skip
            // writing the code into them.
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fixed limits and defaults: dry-bulb air from -20 to 50 with default 35, and evaporating
        /// from -15 to 15 with default 5; they bound the option controls and form the calculator's
        /// reference point.
        /// </summary>
        private void Setup()
        {
            // definisce le temperature massime per le grandezze ambientali
            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35.0;
            COOLING_EVAPORATING_MIN = -15;
            COOLING_EVAPORATING_MAX = 15;
            COOLING_EVAPORATING = 5.0;
            // configurazione confctr
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.EvaporatorLess;
            UnitInfo.DisableEN14511 = true;
        }

        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            // A new code reloads everything. An unchanged code only refreshes ke when a
            // calculation is asked for; with CalculateToo false it just hands the cached record
            // back.
            if (oldComCode != unitDS.CommercialCode)
            {
                ke = unitDS;
                // The stored code stays empty until the unit data have loaded, so a failed
                // parse or load is retried on the next call.
                oldComCode = String.Empty;
                // Ottiene il rispettivo valore nei casi in cui l'unità non è collegata alla UE configuratrice
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;
                // interpreto il codice unita
                ke.UnitSize = unitConfig.GetKey("size");
                // A parse error stops the reload before ke is cleared, and with oldComCode still
                // empty the next call tries again.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }
                // azzero dati mediante reset di successive classi
                ke.ClearData();
                // Imposta la rateazione
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Alimentazione standard di unità?
                unitVolt = 400;
                nominalVolt = 400;

                // prendo i dati generali e particolari dal database
                if (!ke.LoadValues(unitConfig.GetKey("version"), 
                    Metodi.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    String.Empty, String.Empty, String.Empty, 
                    unitConfig.GetKey("version"), unitConfig.GetKey("version"), unitConfig.GetKey("version"), unitConfig.GetKey("version"),
                    unitConfig.GetKey("version")))
                    return false; //non trovo i dati nel database
                oldComCode = unitDS.CommercialCode;
                // The rated data are tagged with 35 air and 5 evaporating, the same reference
                // values calcWorkingModes passes to the calculator.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceCondensingTemperature = COOLING_EVAPORATING;

                // With 4 air exchangers and an empty technical space the name is
                // "VBlock_2B00.jpg". For any other count, C decides the letter: C = 2380 (a
                // multiple of 1190) with a non-empty space gives "VBlock_QEi_SP.jpg", and C = 2000
                // gives "VBlock_QEe…".
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    ke.GeneralData.Dimensions.DrawingName =
                        $"VBlock_2B{"00"}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName =
                        $"VBlock_QE{(ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                // Coils I, R, S and V zero both weights and clear the gas and oil charges; fan
                // group J below zeroes the weights as well.
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0; ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0; ke.GeneralData.Weight_working = 0;

                }
            }
            else if (CalculateToo)
            {
                // For an unchanged code, ke is refreshed from unitDS. Any message left in ke is
                // handed back on unitDS and ends the call before calculating.
                unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                if (ke.Messages.Count > 0)
                {
                    unitDS.Messages = ke.Messages;
                    return false;
                }
            }

            // Calcola i modi di funzionamento
            if (CalculateToo) calcWorkingModes();

            // The caller's reference now points at the cached record, and success means no error
            // among its messages, including those calcWorkingModes appended.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            // Before Init there is nothing to read, so an empty pair comes back; the same empty
            // pair marks a parse error of an unlinked engine.
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);
            //grezzo aggiorno il modello e la versione per non far sballare il funzionamento parziale
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(String.Empty, String.Empty);
                }
            }
            // The keys are the model and the raw version key, with no fan group; loadPolyData
            // passes them to LoadPolynomial.
            string versione = unitConfig.GetKey("version");
            string modello = unitConfig.GetKey("model");
            string versioneord = versione;
            // restituisco il modello e la versione con ventilazione..
            return Tuple.Create(modello, versioneord);
        }

        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            // ctrls needs at least two items, with index 0 as the dry-bulb air control and index 1
            // as the evaporating one; fewer throws ArgumentOutOfRangeException.
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTev(ctrls[1]);
        }

        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, Metodi.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            // Local envelopes are used when the engine holds the requested code; a linked engine
            // set to another code defers to the base class.
            return (unitConfig.CommercialCode == commercialCode) ? loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode);
        }

        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N");
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;
            // With fan group J both flags are false. Otherwise version L, E or N makes
            // isEconomizer true and isDCPX false, and for other versions both follow DCPXon as the
            // last calculation left it.
            bool isEconomizer = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
            bool isDCPX = DCPXon && !unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N");
            return Metodi.GetTechnicalDocument(language, unitConfig, "model", isEconomizer, isDCPX, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.EvaporatingTemperature, ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                mSystem_converter);
        }

        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<PageDocument.Document.baseElement>();
            if (ke == null) return notes;
            // DCPX note when the calculator reported it active; XLA note when the result dry
            // temperature is below -10, for example -12. With warningOnly false, the list stays
            // empty.
            if (warningOnly)
            {
                if (DCPXon) notes.Add(new PageDocument.Document.FormattedText(string.Format(Metodi.GetLocalizedString(Metodi.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10) notes.Add(new PageDocument.Document.FormattedText(string.Format(Metodi.GetLocalizedString(Metodi.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }
            return notes;
        }

        #region Private helpers

        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            // inizializza i valori
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double defA = COOLING_AIR;
            // Rounding to 5 decimals makes a value such as 50.0000001 count as 50, so it stays
            // inside the range.
            double val = Math.Round(tbox.value, 5);

            //se sono in checking effettua il controllo che sono all'interno dell'inviluppo della macchina
            if (selType == Metodi.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(Metodi.eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinY());
                max = envelopes.Max(envelope => envelope.MaxY());
            }

            // A value of 55 with range -20 to 50 is reset to 35; the bounds are written back in
            // either case.
            if (val < min || val > max) tbox.value = defA;
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        private void UpdateCoolTev(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            // inizializza i valori
            double min = COOLING_EVAPORATING_MIN;
            double max = COOLING_EVAPORATING_MAX;
            double defA = COOLING_EVAPORATING;
            double val = Math.Round(tbox.value, 5);

            //se sono in checking effettua il controllo che sono all'interno dell'inviluppo della macchina
            if (selType == Metodi.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(Metodi.eCalcWhere.Cooling);
                // Evaporating temperature is read from the envelopes' X axis, while the air
                // control above uses Y.
                min = envelopes.Min(envelope => envelope.MinX());
                max = envelopes.Max(envelope => envelope.MaxX());
            }

            if (val < min || val > max) tbox.value = defA;
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        private void calcWorkingModes()
        {
            // Only the cooling slot is filled, and the heating and hot-water slots are null;
            // polynomials and envelopes come from the current engine keys, so the code must
            // already be set.
            var calculator = new AirToWater(
                //raffreddamento
                new AirToWater.UnitInfo { Capacity = ke.GeneralData.Cooling.Capacity, Power = ke.GeneralData.Cooling.Power, Current = ke.GeneralData.Cooling.Current, Air_temperature = COOLING_AIR, Evaporating_temperature = COOLING_EVAPORATING, coeff_capacity = loadPolyData(Metodi.ePolyType.CoolingCapacity), coeff_power = loadPolyData(Metodi.ePolyType.CoolingAbsorbed), envelopes = loadEnvelopes(Metodi.eCalcWhere.Cooling) },
                //riscaldamento
                null, null,
                //acs...
                null,
                nominalVolt, unitVolt, ke.CalculationRule);
            calculator.IsVBlock = true;

            calculator.SkipStatusOnErrors = SkipStatusOnErrors;
            calculator.Run(ke);
            // DCPXon is overwritten on every run for TechnicalDocument and GetNotes; the appended
            // messages are what GetUnitData tests with HasErrors.
            DCPXon = calculator.IsDCPactive;
            ke.Messages.AddRange(calculator.Messages);
        }

        private double[] loadPolyData(Metodi.ePolyType unitType)
        {
            // Poly types with underlying value 0 or 1 are looked up at the result dry temperature,
            // and all others get NaN.
            double colPar = (int)unitType <= 1 ? ke.Results.Cooling.AirExchanger.DryTemperature : Double.NaN; //temperatura aria tbs per calcoli polinomiali raffreddmaneto/temeratura acqua per riscaldamento
            // Uses the engine's current code, which for an unlinked engine reassigns the same
            // code; after a parse error both keys are empty strings.
            var codeVersion = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            return Metodi.LoadPolynomial(unitCode, unitConfig.GetKey("size"), codeVersion.Item1, codeVersion.Item2, unitType, 0, colPar, 0);
        }

        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Metodi.eCalcWhere operationMode)
        {
            return Metodi.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), 
                Metodi.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                operationMode);
        }

        #endregion
    }
}
