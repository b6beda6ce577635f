/*
 * Selection model for an air-condensed, cooling-only chiller. It binds a configuration engine to a
 * commercial code, loads that unit's catalogue data into an sAWchiller, and runs the full-load
 * cooling calculation through AirToWater, with partial recovery added when the dataset asks for
 * it. Init must run first, because it sets unitCode, unitConfig and the reference conditions that
 * GetUnitData and calcWorkingModes read. GetUnitData keeps the loaded dataset in ke, keyed by
 * oldComCode, so a repeat call with the same code skips the catalogue reload. After the full-load
 * run, energy analysis, part-load points and IPLV are computed from polynomial keys built from the
 * "model" and "coil" options. GetAvailableUnits walks catalogue sizes and plumbing options to list
 * configurations that match a requested capacity and outlet temperature.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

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

    class ANG_2604_CO : _Base
    {
        /// <summary>
        /// Commercial code of the dataset held in ke. GetUnitData compares against it to choose
        /// between reuse and reload, and sets it back to empty on every load failure so the next
        /// call reloads.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Supply and nominal voltage passed to LoadPumpList and AirToWater. Each fresh load in
        /// GetUnitData sets both to 400 before loadPlumbingData reads unitVolt.
        /// </summary>
        private int unitVolt, nominalVolt;
        private Generic.eSelectionType selType;

        #region Initializations

        /// <summary>
        /// Builds its own engine, so isEngineLinked is false and later calls load the commercial
        /// code into the engine themselves. The ".UE" suffix is stripped only from unitCode, which
        /// is used for catalogue lookups; the engine still receives the full code.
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
        /// Adopts an engine owned by the caller. With isEngineLinked true, GetUnitData,
        /// PolynomialSearchKeys and GetEnvelopes leave its commercial code alone. The selection
        /// type is read back from BindToMatches.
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
        /// Reference conditions and allowed input ranges, stored in fields inherited from _Base.
        /// GetUnitData derives the reference water inlet from COOLING_WATER_OUT plus
        /// COOLING_WATER_DT, and calcWorkingModes passes these values to AirToWater.
        /// </summary>
        private void Setup()
        {
            //Part-Load
            part_load = new partLoad();

            //Minimum and Maximum Input Values
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 47;

            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 50;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            this.UnitInfo.Family = Families.AirCondensed;
            this.UnitInfo.Type = Types.CoolingOnly;
        }

        #endregion

        #region Overload Methods

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // The code matches the cached dataset, so the catalogue data in ke is reused and only
            // the calculation part is redone.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // ClearAndCopyDataButKeepingPumps pairs the caller's dataset with the cached
                    // ke and keeps the pump list that loadPlumbingData found. If ke then holds any
                    // message, those messages go back to the caller and the call fails before
                    // calcWorkingModes runs.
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
                // New code: the caller's dataset becomes ke and its code becomes the cache key
                // before loading starts.
                this.ke = unitDS;

                this.oldComCode = unitDS.CommercialCode;

                if (!this.isEngineLinked)
                    this.unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = this.unitConfig.GetKey("size");

                // If the engine cannot parse the code, oldComCode is cleared so that any later
                // call, even with the same code, takes this reload branch again.
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { this.oldComCode = string.Empty; return false; }

                ke.ClearData();

                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;

                this.unitVolt = 400;
                this.nominalVolt = 400;

                // The fourth argument is empty when heat_recovery is "°" and is the option value
                // otherwise; the fifth always receives the raw option. A false return aborts the
                // load and clears the cache key.
                if (!ke.LoadValues(string.Empty, string.Empty, this.unitConfig.GetKey("plumbing"),
                    this.unitConfig.IsValue("heat_recovery", "°") ? "" : this.unitConfig.GetKey("heat_recovery"),
                    this.unitConfig.GetKey("heat_recovery"), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty))
                { this.oldComCode = string.Empty; return false; }


                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The inlet reference is outlet plus ΔT, so with the Setup defaults it is 7 + 5 =
                // 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // "_SP" is appended when technical space data is present, giving for example
                // "Square_InlineFans_Two_SP.jpg".
                ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_Two{0}.jpg",
                                                                ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Must follow LoadValues and the voltage assignment, because it adds pump currents
                // to the loaded electrical data and looks pumps up by unitVolt.
                this.loadPlumbingData();


            }

            if (CalculateToo)
                this.calcWorkingModes();

            // The result is returned through the ref parameter. Success only means no error-level
            // messages; warnings still allow true.
            unitDS = ke;

            return (!ke.Messages.HasErrors());
        }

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
            // Before Init has run there is nothing to resolve, so both keys come back empty.
            if (this.unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            // An engine owned here is first loaded with the requested code, which also changes the
            // state that other methods read. A parse error yields an empty pair, and loadPolyData
            // and calcWorkingModes pass that pair on unchanged.
            if (!this.isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            var battery = this.unitConfig.GetKey("model");
            var coil = this.unitConfig.GetKey("coil");

            // The keys are the "model" and "coil" option values, in that order.
            return Tuple.Create(battery, coil); // mutuo dai confronti
        }

        // Ricerca massimali
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            // An owned engine is always loaded with the code, so the comparison can fail only for
            // a linked engine bound to another code; that case falls back to the base
            // implementation. This branch always returns cooling envelopes for the current size,
            // whatever mode is requested.
            if (!this.isEngineLinked)
                this.unitConfig.CommercialCode = commercialCode;

            if (this.unitConfig.CommercialCode == commercialCode)
                return this.loadEnvelopes(Generic.eCalcWhere.Cooling);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> output = new List<Tuple<string, string>>();
            Tuple<int, int> capacities = new Tuple<int, int>(0, 0);

            // Only searches that include both "air_chiller" and "version-standard" are served; any
            // other request gets an empty list.
            if (!searchedKeys.Contains("air_chiller"))
                return output;
            if (!searchedKeys.Contains("version-standard"))
                return output;

            // The capacity window is the asked capacity plus or minus the tolerance percentage,
            // truncated to int. For example, 100 with a 10 % tolerance gives (90, 110). With no
            // positive asked capacity the window stays at (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacities = new Tuple<int, int>(
                                 (int)((referenceDS.Results.Cooling.Capacity_Asked) * (1d - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d))),
                                 (int)((referenceDS.Results.Cooling.Capacity_Asked) * (1d + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d))));

            var sizeList = Generic.FindUnitRange(unitCode, null, coolingRange: capacities);

            if (sizeList == null || sizeList.Rows.Count == 0)
                return output;

            // searchedUnit starts as the engine's current choices and is reused and overwritten
            // for every candidate. Index 0 is treated as the size slot.
            List<string> searchedUnit = unitConfig.GetChosenOptions();

            foreach (DataRow szRow in sizeList.Rows)
            {

                searchedUnit[0] = szRow["Size"].ToString();

                foreach (var plumb in this.unitConfig.GetKeyOptionList("plumbing"))
                {
                    // Only the plumbing slot changes inside this loop; every other option keeps
                    // the engine's current choice.
                    searchedUnit[this.unitConfig.GetKeyIndex("plumbing")] = plumb;

                    if (this.unitConfig.CheckConfiguration(searchedUnit))
                    {
                        // A candidate is kept only if the cooling envelope for its size and
                        // application covers the reference dataset's water outlet temperature on
                        // the X axis. Its name is UnitName followed by all option values joined
                        // without separators.
                        if (this.loadEnvelopes(searchedUnit[unitConfig.GetKeyIndex("size")], searchedUnit[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling)
                            .IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            output.Add(new Tuple<string, string>(
                                       this.unitConfig.UnitCode,
                                       this.unitConfig.UnitName + string.Join("", searchedUnit.ToArray())));
                    }
                }
            }

            return output;
        }

        #endregion

        #region Public Methods
        public override bool hasFanSpeedControl()
        {
            return true;
        }

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Stays null until GetUnitData has loaded a dataset.
            if (this.ke == null || this.unitConfig == null)
                return null;

            // The plumbing key name is passed only when plumbing is not "°". Pump, expansion and
            // tank figures come from the last load and calculation.
            return Generic.GetTechnicalDocument(language,
                                  this.unitConfig,
                                  "model",
                                  true,
                                  true,
                                  false,
                                  ke.Results.Cooling.Capacity,
                                  ke.Results.Cooling.AirExchanger.DryTemperature,
                                  ke.Results.Cooling.WaterExchanger.InletTemperature,
                                  ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                  this.ke.GeneralData.CoolingCircuit.CircuitNumber,
                                  this.ke.GeneralData.CoolingCircuit.CompressorNumber,
                                  this.ke.GeneralData.Cooling.AirExchanger.Number,
                                  this.ke.GeneralData.WaterExchanger.Connections(),
                                  this.unitConfig.IsValue("plumbing", "°") ? null : "plumbing",
                                  this.ke.Results.Cooling.Pumps.Count,
                                  this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                  this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                  this.ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                  this.ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                  this.mSystem_converter);
        }

        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> output = new List<Document.baseElement>();

            if (this.ke == null)
                return output;

            // The glycol note, formatted with 35, goes only into warning lists and only when
            // version is not "°". The same condition disables the excessive-glycol pump check in
            // calcWorkingModes.
            if (warningOnly && !this.unitConfig.IsValue("version", "°"))
                output.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MaxWorkingGlycol", language).toFormat(35)));

            return output;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Convenzioni
        /// In carica (redondant) evaporatore
        /// In recupero (condensatore) Utenza
        /// PartLoad i parziali
        /// </summary>
        private void calcWorkingModes()
        {
            // Cooling input is made of the catalogue full-load values at the Setup reference
            // conditions, plus the polynomial coefficients and envelopes for the current size.
            UnitInfo coolingV4 = new UnitInfo()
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
                coeff_capacity = this.loadPolyData(Generic.ePolyType.CoolingCapacity),
                coeff_power = this.loadPolyData(Generic.ePolyType.CoolingAbsorbed),
                envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling)
            };

            // Stays a default UnitInfo unless the dataset requests recovery, so partial-recovery
            // pumps are never sized without it.
            UnitInfo recoveryV4 = new UnitInfo();
            // in questo modo non calcola le pompe del recupero parziale perchè il flag è false
            if (ke.Results.Recovery.ToDo)
            {
                recoveryV4.Capacity = ke.GeneralData.Recovery.Capacity;
                recoveryV4.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryV4.DT = RECOVERY_WATER_DT;
                recoveryV4.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryV4.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryV4.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryV4.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryV4.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                recoveryV4.coeff_capacity = this.loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
            }

            // Only the cooling and recovery slots are filled; the second and third arguments are
            // null.
            AirToWater lroe = new AirToWater(coolingV4, null, null, recoveryV4,
                                             nominalVolt, unitVolt,
                                             ke.CalculationRule);

            lroe.SkipStatusOnErrors = this.SkipStatusOnErrors;

            // The excessive-glycol pump check is skipped whenever version is not "°".
            lroe.SkipPumpChangesByExcessiveGlycol = !this.unitConfig.IsValue("version", "°"); // se non standard non faccio il controllo sul glicole 

            lroe.Run(ke);

            // Keeps the DCP state of the latest run for callers that read DCPXon.
            this.DCPXon = lroe.IsDCPactive;

            //stampo messaggi
            ke.Messages.AddRange(lroe.Messages);

            // In None mode the work stops after the full-load run, so there is no energy analysis,
            // no part-load points and no IPLV.
            if (this.CalculationMode == SelectionCalculationMode.None)
                return;

            // The keys are resolved once here and shared by the energy analysis, the part-load
            // step and the IPLV step below; the IPLV is computed even when the cooling status is
            // false.
            var poly = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            //Calcolo parziali in cooling
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, this.unitConfig.GetKey("size"), poly.Item1, poly.Item2, partLoad.OperatingMode.Cooling))
            {
                //Calcolo AHRI alle normative se non ci sono errori e ho curve polinomiali per size e condizioni
                lroe.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, poly.Item1, poly.Item2, COOLING_WATER_DT, 1d);
            }

            //Calcolo parziali
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first part-load point with no water ΔT is given the full-load exchanger flow
                // before Calculate runs.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                //Calcolo parziali
                this.part_load.Calculate(unitCode,
                                    this.unitConfig.GetKey("size"),
                                    poly.Item1, poly.Item2,
                                    ke.Results.Cooling.PartLoadData,
                                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                    COOLING_WATER_DT,
                                    ke.GeneralData.WaterExchanger.Kcoefficient,
                                    1d,
                                    ke.Results.Cooling.Pumps.DeepCopy(),
                                    partLoad.OperatingMode.Cooling,
                                    ke.CalculationRule);

                //giriamo in 100% l'IPLV solo se almeno uno dei punti è al 100%
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // When the first point sits at 100 % load, it is overwritten with the
                    // full-load capacity and power, and with COP() as its EER, so the 100 % point
                    // matches the main results exactly.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            //Calcolo IPLV
            ke.GeneralData.Cooling.IPLV = this.part_load.IPLV(unitCode,
                                                         this.unitConfig.GetKey("size"),
                                                         poly.Item1, poly.Item2,
                                                         ke.GeneralData.Cooling.Capacity,
                                                         ke.GeneralData.Cooling.Power,
                                                         COOLING_WATER_DT,
                                                         ke.GeneralData.WaterExchanger.Kcoefficient,
                                                         ke.Results.Cooling.Pumps.DeepCopy(),
                                                         Generic.AHRI_RULE_FOR_50HZ);

        }

        /// <summary>
        /// Reperimento curve polinomiali di base
        /// </summary>
        /// <param name="unitType">Codice della polinomiale, es. CLC</param>
        /// <returns></returns>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // The keys come from the engine's current code. Curves are taken at the air dry
            // temperature already stored in the results; calcWorkingModes reads that value before
            // Run.
            var poly = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), poly.Item1, poly.Item2,
                                              unitType,
                                              0,
                                              ke.Results.Cooling.AirExchanger.DryTemperature,
                                              0);
        }

        /// <summary>
        /// Reperimento dati di impianto
        /// </summary>
        private void loadPlumbingData()
        {
            // When plumbing is "°", nothing is loaded and no pump-mismatch message is raised.
            if (this.unitConfig.IsValue("plumbing", "°"))
                return;

            // imposto plumbing
            this.ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode,
                                                                 this.unitConfig.GetKey("size"),
                                                                 null,
                                                                 null,
                                                                 this.unitConfig.GetKey("plumbing"),
                                                                 this.unitVolt);

            //Incremento consumi elettrici per assorbimenti delle pompe incluse
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Pump current is added only to ratings already above zero, so a missing rating
                // stays 0. For example, FLA 50 with two 3 A pumps becomes 56.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;

                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // A plumbing option that yields no pumps leaves a message that cannot be cleared.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });

        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Uses the current size and an empty version.
            return this.loadEnvelopes(unitConfig.GetKey("size"), string.Empty, operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            // The lookup uses unitCode with ".UE" removed.
            return Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
        }

        #endregion
    }
}
