/*
 * Sets up and runs the selection of a water-cooled, condenser-less chiller. Init binds a
 * configuration engine. The class either builds its own engine from a unit code or takes a linked
 * one. Setup then fixes the cooling limits and the unit description. GetUnitData loads the stored
 * data for a commercial code once, keeps it in DS, and picks the supply voltages. It then applies
 * the gas type for the XP10 option and can call calcWorkingModes, which feeds design points,
 * exchanger data, fixed polynomials and one envelope to the WaterToWater calculator.
 * TechnicalDocument and GetNotes read whatever DS the last GetUnitData call left.
 */
using System;
using System.Collections.Generic;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static PageDocument.Document;

namespace Selection.water_to_water
{
    class HWF_CL : _Base
    {
        /// <summary>
        /// Commercial code whose data DS currently holds. While it is empty, the next GetUnitData
        /// call does a full reload.
        /// </summary>
        string oldComCode = string.Empty;

        /// <summary>
        /// Set during a full load. unitVolt and nominalVolt are passed to the calculator as its
        /// voltage arguments.
        /// </summary>
        string unitVersion; 
        int unitVolt, nominalVolt;
        eSelectionType selType;

        /// <summary>
        /// Gas type as loaded from the stored data. It is kept because the XP10 option overwrites
        /// the gas type in DS, and this value is needed to restore it.
        /// </summary>
        CoolingCircuitType.GasTypes standardGasType;

        public HWF_CL() : base ()
        {
        }        

        /// <summary>
        /// Builds a private engine. Its BindToMatches is set only for checking selections. Because
        /// isEngineLinked is false, this class writes the commercial code into the engine itself on
        /// later calls.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "HWF";

            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }
        /// <summary>
        /// Uses an engine owned by someone else, so the selection type comes from that engine's
        /// BindToMatches. The engine's commercial code is never overwritten here.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "HWF";

            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Normal;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Each default lies inside its own min/max pair. The water-out range of -8 to 17 and the
        /// condensing range of 20 to 62 match the corner points built in loadEnvelopes.
        /// </summary>
        private void Setup()
        {
            COOLING_CONDENSING_MIN = 20;
            COOLING_CONDENSING_MAX = 62;
            COOLING_CONDENSING = 45;
            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 17;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;
        }
        /// <summary>
        /// When the code matches oldComCode, no reload happens. If CalculateToo is set,
        /// ClearAndCopyDataButKeepingPumps is applied between the caller's structure and DS.
        /// Messages left after that end the call with false and are handed back to the caller.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {                
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if(CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
                
            }
            else
            {
                // DS takes the caller's structure. The remembered code stays empty until the data
                // has loaded, so a code that fails to parse or load is reloaded on the next call.
                DS = unitDS;
                oldComCode = string.Empty;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }
                
                // The size key is read first so that a commercial code that fails to parse stops
                // the call before any data is cleared.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                unitVersion = unitConfig.ReadDbSearchVersion();
                
                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                var code = unitConfig.GetKey("power_supply");
                // Power-supply keys "5" and "9" give a 500 V unit with 400 V nominal. Any other
                // key gives 400 V for both.
                if (code == "5" || code == "9")
                {
                    unitVolt = 500;
                    nominalVolt = 400;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }

                // A failed load adds a DataLoading message that cannot be cleared. oldComCode
                // stays empty, so the load is retried next time.
                if (!DS.LoadOldValues(unitCode, unitVersion, string.Empty))
                {
                    DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    return false;
                }

                standardGasType = DS.GeneralData.CoolingCircuit.GasType;
                // Gives "WF_Small.jpg" when the technical space is empty and "WF_Small_SP.jpg"
                // otherwise.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Small{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP");
                // Recorded only after every load step has passed.
                oldComCode = unitDS.CommercialCode;
            }

            // Runs on every call, cached or not, so switching XP10 between calls takes effect
            // without reloading the data.
            if(hasOptionalXP10)
            {
                DS.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
            }
            else
            {
                DS.GeneralData.CoolingCircuit.GasType = standardGasType;
            }

            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // The caller receives DS. The result is true unless DS.Messages holds errors,
            // including any the calculator added.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// This unit never reports part-load support.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// With its own engine, the code has just been assigned, so the comparison always holds and
        /// the local envelope is returned. A linked engine set to a different code falls back to
        /// the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if(!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes();
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has supplied data and Init has supplied an engine.
            if (DS == null || unitConfig == null) { return null; }
            return Generic.GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10, DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.CondensingTemperature,
                                        DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature, DS.GeneralData.CoolingCircuit.CircuitNumber, 
                                        DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(), mSystem_converter);
        }
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> ret = new List<baseElement>();
            if (DS == null) { return ret; }

            // The valve alert is added only for warning-only requests, only when cooling was
            // calculated, and only when the inner outlet temperature is below 4.
            if (warningOnly && DS.Results.Cooling.ToDo && DS.Results.Cooling.InnerExchanger.OutletTemperature < 4)
            {
                ret.Add(new FormattedText(Generic.GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
            }

            return ret;
        }
        /// <summary>
        /// Builds the calculator input from the Setup defaults, the loaded exchanger and cooling
        /// data, and the constant tables below. Calculator messages are appended to DS.Messages,
        /// where GetUnitData checks them for errors.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater.UnitInfo unitInfo = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();

            DS.CalculationRule = CalculationRules.none;

            unitInfo.Condensing_temperature = COOLING_CONDENSING;

            unitInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            unitInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            unitInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            unitInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;

            // Dati fissi
            unitInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            unitInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            unitInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;


            // Dati ciclo
            unitInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CondensingCapacity);
            unitInfo.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CondensingAbsorbed);

            // chiamo il calcolo di selezione
            unitInfo.Capacity = DS.GeneralData.Cooling.Capacity;
            unitInfo.Power = DS.GeneralData.Cooling.Power;
            unitInfo.Current = DS.GeneralData.Cooling.Current;

            unitInfo.hasReversedPolinomial = true;
            
            // Inviluppi
            unitInfo.envelopes = loadEnvelopes();
            var calculator = new Aldenex.ChillerSelector.WaterToWater(unitInfo, null, null, null, null, nominalVolt, unitVolt, DS.CalculationRule);

            calculator.HasOptionalXP10 = hasOptionalXP10;
            
            calculator.SkipStatusOnErrors = SkipStatusOnErrors;
            
            calculator.Run(DS);
            DS.Messages.AddRange(calculator.Messages);
        }
        /// <summary>
        /// Every coefficient is divided by 1000. For example, the first capacity term
        /// 1020.20123791436 becomes 1.02020123791436. Any other polynomial type returns ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        { 
            double[] ret = new double[10];

            switch (unitType)
            {                
                case ePolyType.CondensingCapacity:
                    // da W a kW
                    ret = new double[10] {  1020.20123791436, 3.53572876897743, 31.3140542717154, -0.256416421713244, 0.0663529586459995, 
                                            0.436629176749156, 0.00115250224133405, -0.00156680305220839, -0.00204620403682352, 0.000445183253101478 };

                    break;
                
                case ePolyType.CondensingAbsorbed:
                    // da W a kW
                    ret = new double[10] {  616.737334679186, -3.67681229501996, 4.91472140638467, 0.222727712137292, 0.0399791127240754,
                                            0.303325998139595, 0.000503564653266479, -0.000620634671832769, 0.00156168329670647, -0.0136944227752074 };

                    break;
            }

            for (int i = 0; i <= 9; i++)
            {
                ret[i] /= 1000.0;
            }

            return ret;
        }
        /// <summary>
        /// A new list is built on every call, holding a single standard envelope registered for
        /// cooling. Its six corners run from (-8, 35) up to (-8, 62), across to (17, 62), down to
        /// (17, 31.5), and then along the bottom edge at 20 from 7 back to 0.
        /// </summary>
        private List<Envelope> loadEnvelopes()
        {
            List<Envelope> ret = new List<Envelope>();

            Envelope cooling = new Envelope();
            cooling.Add(-8, 35);
            cooling.Add(-8, 62);
            cooling.Add(17, 62);
            cooling.Add(17, 31.5F);
            cooling.Add(7, 20);
            cooling.Add(0, 20);
            cooling.Type = Envelope.EnvelopeType.Standard;

            ret.Add(cooling, eCalcWhere.Cooling);

            return ret;
        }
    }
}
