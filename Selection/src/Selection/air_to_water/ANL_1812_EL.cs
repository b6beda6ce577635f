/*
 * Builds selection data for one air-condensed, evaporator-less unit model and runs its cooling
 * calculation. Init stores the unit code and config engine, then Setup fixes the temperature
 * limits and unit family. GetUnitData loads catalogue values into the shared data set ke and skips
 * the reload while the commercial code is unchanged. calcWorkingModes feeds built-in polynomial
 * coefficients and the database envelopes to an AirToWater calculator, whose DCPX result drives
 * GetNotes and TechnicalDocument. Init must run before the other methods, and GetUnitData before
 * TechnicalDocument or GetNotes return content.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Aldenex.Configurator;
using static PageDocument.Document;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using static zentaVio.Generic;
using UnitInfos = Aldenex.ChillerSelector.Calculator.UnitInfos;

namespace Selection.air_to_water
{
    class ANL_1812_EL : _Base
    {
        /// <summary>
        /// Commercial code of the data now held in ke; it is reset to empty whenever a load fails,
        /// so the next call reloads instead of reusing partial data.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages are set to 400 on every fresh load and then passed to the AirToWater
        /// calculator.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;

        private eSelectionType selType;

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Only unitCode loses the ".UE" part (for example "X.UE" becomes "X"), and it is used
            // for the envelope lookup; the config engine still receives the full code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Matches are bound only for a Checking selection; the engine overload maps this flag
            // back to the selection type the same way.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // An engine created here may be given new commercial codes by GetUnitData and
            // GetEnvelopes; a linked engine keeps the code it already has.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches) ? eSelectionType.Checking : eSelectionType.Normal;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // COOLING_AIR and COOLING_EVAPORATING become the reference conditions written into ke
            // and passed to the calculator.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 44;
            COOLING_AIR = 35;
            COOLING_EVAPORATING_MIN = -8;
            COOLING_EVAPORATING_MAX = 15;
            COOLING_EVAPORATING = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.EvaporatorLess;
            UnitInfo.DisableEN14511 = true;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // With an unchanged code, ke is reused and nothing is reloaded; stored messages make
            // the call return false before any recalculation.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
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
                // A new code triggers a full reload into ke, which from here on refers to the
                // caller's data set.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) { unitConfig.CommercialCode = ke.CommercialCode; }
                ke.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse clears the cached code, so the next call with the
                // same code tries again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }
                
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // The second argument comes from the version and fan_group keys, the same value
                // loadEnvelopes uses, so catalogue data and envelopes match.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   string.Empty, string.Empty, string.Empty,
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"), unitConfig.GetKey("version"), string.Empty)) { oldComCode = string.Empty; return false; }

                ke.GeneralData.Cooling.referenceCondensingTemperature = COOLING_EVAPORATING;
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;

                // Sizes up to "340" use the recessed-fan drawing and larger sizes the inline-fan
                // drawing; "_SP" is added when the technical space is not empty.
                if (unitConfig.IsSizeEqualToOrLessThan("340"))
                {
                    ke.GeneralData.Dimensions.DrawingName = $"Square_RecessedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = $"Square_InlineFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }

                // Coil R or S, and fan group J below, set both weights to zero.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                if (unitConfig.IsValue("fan_group","J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Both paths end here: the calculation runs when requested, and the result is true
            // unless ke.Messages has errors.
            if (CalculateToo) { calcWorkingModes(); }
            unitDS = ke;
            return !ListExtensions.HasErrors(ke.Messages);
        }

        public override bool CanPartload()
        {
            return false;
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }
            // Envelopes are loaded here only when the engine holds the requested code; a linked
            // engine with another code falls back to the base class.
            return unitConfig.CommercialCode == commercialCode ? loadEnvelopes() : base.GetEnvelopes(commercialCode, mode);
        }

        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J");
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // ke stays null until GetUnitData has loaded a unit, so the document is unavailable
            // until then.
            if (ke == null || unitConfig == null) { return null; }
            // The DCPX flags are passed only when the last calculation activated DCPX and the fan
            // group is not J.
            return GetTechnicalDocument(language, unitConfig, "model", (DCPXon && !unitConfig.IsValue("fan_group", "J")), (DCPXon && !unitConfig.IsValue("fan_group", "J")), 
                                        false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.EvaporatingTemperature, ke.Results.Cooling.AirExchanger.DryTemperature, 
                                        ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, 
                                        ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> elements = new List<baseElement>();

            if (ke == null) { return elements; }

            // Only the warning pass adds a note; other calls get an empty list.
            if (warningOnly)
            {
                if (DCPXon)
                {
                    elements.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }

            return elements;
        }

        private void calcWorkingModes()
        {
            AirToWater.UnitInfo coolingUnitInfo = new AirToWater.UnitInfo();

            // No calculation rule is applied, and the same value is passed to the calculator.
            ke.CalculationRule = Aldenex.ChillerSelector.Calculator.CalculationRules.none;

            coolingUnitInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingUnitInfo.Power = ke.GeneralData.Cooling.Power;
            coolingUnitInfo.Current = ke.GeneralData.Cooling.Current;
            coolingUnitInfo.Air_temperature = COOLING_AIR;
            coolingUnitInfo.Evaporating_temperature = COOLING_EVAPORATING;
            coolingUnitInfo.coeff_capacity = loadPolyData(ePolyType.EvaporatingCapacity);
            coolingUnitInfo.coeff_power = loadPolyData(ePolyType.EvaporatingAbsorbed);

            coolingUnitInfo.envelopes = loadEnvelopes();
            
            // Only cooling data are supplied; the other three unit-info arguments are null.
            AirToWater calc = new AirToWater(coolingUnitInfo, null, null, null, nominalVolt, unitVolt, ke.CalculationRule);
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(ke);

            // DCPXon is updated on each calculation, so notes and documents show the latest run.
            DCPXon = calc.IsDCPactive;
            ke.Messages.AddRange(calc.Messages);
        }

        private double[] loadPolyData(ePolyType unitType)
        {
            // Ten coefficients per curve; any other polynomial type returns all zeros.
            double[] coef = new double[10];

            switch (unitType)
            {
                case ePolyType.EvaporatingCapacity:
                    coef[0] = 1219.43233729232;                    
                    coef[1] = 29.4793914485309;
                    coef[2] = -1.18095266368338;                    
                    coef[3] = 0.349415982634425;
                    coef[4] = 0.00379855123825788;                    
                    coef[5] = -0.377262012418073;
                    coef[6] = -0.0157740921965156;                    
                    coef[7] = 0.000126825596081893;
                    coef[8] = -0.0000837934124966210;                    
                    coef[9] = 0.00304807660300394;
                    break;
                case ePolyType.EvaporatingAbsorbed:                  
                    coef[0] = 641.172582503385;                    
                    coef[1] = 8.97239040502671;
                    coef[2] = -1.99346388424979;                    
                    coef[3] = 0.00209034261390823;
                    coef[4] = 0.0016483602400824;                    
                    coef[5] = 0.379685767268821;
                    coef[6] = 0.000146961813498912;                    
                    coef[7] = -0.000102820459626578;
                    coef[8] = -0.0000265820819017226;                    
                    coef[9] = -0.00189411588013523;
                    break;
            }

            // Each coefficient is scaled down by 1000, so 1219.43233729232 becomes
            // 1.21943233729232.
            for (int i = 0; i <= 9; i++)
            {
                coef[i] /= 1000;
            }

            return coef;
        }

        private List<Envelope> loadEnvelopes()
        {
            // Uses the stripped unitCode and the current size, with the same database version as
            // LoadValues, and requests cooling envelopes only.
            return zentaVio.Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), eCalcWhere.Cooling, eCalcWhere.None);
        }
    }
}
