using System;
using System.Collections.Generic;
using System.Linq;

namespace Selection.water_to_water
{
    /// <summary>
    /// Water chiller - Glycol range
    /// </summary>
    class WFN_2106_CL : _Base
    {
        private int unitVolt;
        private int nominalVolt;
        private zentaVio.Generic.eSelectionType selType;
        private string oldComCode = string.Empty;

        /// <summary>
        /// Initialize the calculator starting from a unit code
        /// </summary>
        /// <param name="unit_code">Unit code (e.g. WFN-2106.CL)</param>
        /// <param name="sel_type">Selection type</param>
        /// <param name="commercial_code">Commercial code</param>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // remove unnecessary suffix
            unitCode = unit_code.Replace(".UE", "");
            // cache the selection type
            selType = sel_type;
            // build the key encoder
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // set the binding mode
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            // bind to the supplied commercial code
            unitConfig.CommercialCode = commercial_code;
            // is the configurator independent from the calculator?
            isEngineLinked = false;
            // The limits and unit info set in Setup are the same for both ways of initialising.
            Setup();
        }
        /// <summary>
        /// Initialize the calculator starting from a already intialized Configurator engine
        /// </summary>
        /// <param name="engine">Already initialized Configurator engine</param>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            // remove the suffix
            unitCode = engine.UnitCode.Replace(".UE", "");
            // cache the selection type
            selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Unknown;
            // link the engine with the calculator
            unitConfig = engine;
            // is the configurator linked to the calculator?
            isEngineLinked = true;
            // A linked engine is never rebound to a commercial code by this calculator; the code
            // is taken from the engine as it stands.
            Setup();
        }
        /// <summary>
        /// Setup common values
        /// </summary>
        private void Setup()
        {
            // free cooling line
            COOLING_CONDENSING_MIN = 20;
            // Condensing temperature range in °C with 45 as the default used by the calculation.
            COOLING_CONDENSING_MAX = 57;
            COOLING_CONDENSING = 45;
            // Negative outlet temperatures down to -8 °C are allowed because this range runs on
            // glycol.
            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 16;
            COOLING_USR_WATER_OUT = 7;
            // Evaporator temperature difference range 3..15 K, default 5 K; the same limits are
            // passed as DT_min and DT_max.
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 15;
            COOLING_USR_WATER_DT = 5;
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            // EN14511 figures are turned off for this condenserless range.
            UnitInfo.DisableEN14511 = true;
        }
        /// <summary>
        /// Collect unit data
        /// </summary>
        /// <param name="unitDS">Data structure to store the results</param>
        /// <param name="CalculateToo">If false, all the calling code must manually perform calculations</param>
        /// <returns>True if the unit can handle the user's needs</returns>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            // if the unit is not changed we don't need to extract all the values again from xml
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // Same commercial code as the last call: the cached data in DS is reused instead
                // of reloading it, and pumps already chosen in unitDS are kept.
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Messages left on DS after the copy (only non-clearable ones are kept) are
                    // returned at once, without another calculation.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // new unit has been selected, so collect its data and store it for further use
                DS = unitDS;
                // the commercial code is cached only once its data has loaded
                oldComCode = string.Empty;
                // if the encoder has not been provided by an external calculator ...
                if (!isEngineLinked)
                {
                    // bind it to the received commercial key
                    unitConfig.CommercialCode = DS.CommercialCode;
                }
                // read the unit size
                DS.UnitSize = unitConfig.GetKey("size");
                // detect busted commercial code
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    // A commercial code that cannot be parsed stops here, before DS is cleared, so
                    // the old results stay in DS while oldComCode stays empty.
                    return false;
                }
                // clear precedent calculations
                DS.ClearData();
                // The two rates are copied only when the unit changes; the cached path keeps the
                // values read at that time.
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                // Polynomials refer to a 400 V supply; the calculator scales between nominalVolt
                // and unitVolt, e.g. a code 2 or 4 unit runs at 230 V against the 400 V reference.
                nominalVolt = 400;
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        unitVolt = 230; break;
                    case "5":
                    case "9":
                        unitVolt = 500; break;
                    // Any power supply key other than 2, 4, 5 or 9 is treated as 400 V.
                    default:
                        unitVolt = 400; break;
                }
                // try to receive the data from the database
                if (DS.LoadValues(
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("refrigerant")),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("refrigerant")),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("application"), unitConfig.GetKey("refrigerant")),
                    string.Empty,
                    string.Empty,
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("application"), unitConfig.GetKey("refrigerant")),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("power_supply"), unitConfig.GetKey("refrigerant")),
                    unitConfig.GetKey("setup"),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("setup")),
                    string.Empty,
                    false)
                    == false)
                {
                    // The drawing name is not set when the database load fails.
                    return false;
                }
                // Sizes ending in 1 or 2 share the small drawing; the _SP variant is chosen when
                // the technical space is not empty.
                if (DS.UnitSize.EndsWith("1"))
                {
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_E_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (DS.UnitSize.EndsWith("2"))
                {
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_E_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                oldComCode = unitDS.CommercialCode;
            }
            // With CalculateToo false the caller must run the calculation; DS is still handed back
            // with whatever results it already holds.
            if (CalculateToo)
            {
                // perform the calculation for the three different modes
                calcWorkingModes();
            }
            // unitDS points to DS afterwards, so the caller and the cache share the same data
            // structure.
            unitDS = DS;
            // we can return the result of the check
            return !DS.Messages.HasErrors();
        }
        /// <summary>
        /// Check operating limits
        /// </summary>
        /// <returns>True if the unit can perform a satisfying partload</returns>
        public override bool CanPartload()
        {
            // This range never offers part-load checks.
            return false;
        }
        /// <summary>
        /// Build the key to find the polynomials
        /// </summary>
        /// <param name="mode">Operrating mode</param>
        /// <param name="commercialCode">Commernial code</param>
        /// <returns>A tuple containing the model and the version keys</returns>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            // check input parameters
            if (unitCode == null || unitConfig == null)
            {
                // Empty keys signal that the calculator was never initialised.
                return new Tuple<string, string>(string.Empty, string.Empty);
            }
            // if the encoder has not been provided by an external calculator ...
            if (!isEngineLinked)
            {
                // bind it to the received commercial key
                unitConfig.CommercialCode = commercialCode;
                // detect busted commercial code
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    // Empty keys also signal a commercial code that could not be parsed.
                    return new Tuple<string, string>(string.Empty, string.Empty);
                }
            }
            string model = unitConfig.GetKey("model");
            string refrigerant = unitConfig.GetKey("refrigerant");
            // The model key is paired with the refrigerant, which acts as the version key for the
            // polynomial search.
            return new Tuple<string, string>(model, refrigerant);
        }
        /// <summary>
        /// Get the envelopes of the unit
        /// </summary>
        /// <returns>A list of data envelopes</returns>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            // if the encoder has not been provided by an external calculator ...
            if (!isEngineLinked)
            {
                // bind it to the received commercial key
                unitConfig.CommercialCode = commercialCode;
            }
            // For a linked engine bound to another commercial code the base implementation is used
            // instead of this unit's envelopes.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes();
            }
            return base.GetEnvelopes(commercialCode, mode);
        }
        /// <summary>
        /// Check if the length of the unit is shorter than the parameter
        /// </summary>
        /// <param name="maxLength">Maximum allowed unit length, in meters</param>
        /// <returns>True if the unit too long</returns>
        public override bool IsTooLong(int maxLength)
        {
            // Length C is taken in millimetres; 0 means the length is unknown, and an unknown
            // length is never reported as too long.
            int length = DS.GeneralData.Dimensions.C;
            if (length == 0)
            {
                return false;
            }
            else
            {
                if (zentaVio.MySession.Current.AppSystem.IsMetricLength())
                {
                    // Metric: metres to millimetres, e.g. maxLength 3 gives 3000.
                    return length > maxLength * 1000;
                }
                else
                {
                    // Imperial: maxLength is read as feet, 304.8 mm each, e.g. 10 gives 3048.
                    return length > maxLength * 304.8;
                }
            }
        }
        /// <summary>
        /// Build dynamically the unit technical document as a sequence of paragraphs
        /// </summary>
        /// <param name="language">Text language</param>
        /// <returns>An array of paragraphs</returns>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // No document can be built before GetUnitData has filled DS.
            if (DS == null || unitConfig == null)
            {
                return null;
            }
            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", false, DS.Results.Cooling.Capacity,
                    DS.Results.Cooling.OuterExchanger.CondensingTemperature,
                    DS.Results.Cooling.InnerExchanger.InletTemperature,
                    DS.Results.Cooling.InnerExchanger.OutletTemperature,
                    DS.GeneralData.CoolingCircuit.CircuitNumber,
                    DS.GeneralData.CoolingCircuit.CompressorNumber, "", DS.GeneralData.InnerExchanger.Connections(), null, 0, 0, 0, 0, 0, mSystem_converter);
        }
        /// <summary>
        /// Calculation methods
        /// </summary>
        private void calcWorkingModes()
        {
            // Only the cooling mode is described; the other mode slots are passed as null.
            var calc = new Aldenex.ChillerSelector.WaterToWater(
                new Aldenex.ChillerSelector.WaterToWater.UnitInfo
                {
                    Condensing_temperature = COOLING_CONDENSING,
                    inner_exchanger =
                    {
                        WaterOut_temperature = COOLING_USR_WATER_OUT,
                        DT = COOLING_USR_WATER_DT,
                        DT_min = COOLING_USR_WATER_DT_MIN,
                        DT_max = COOLING_USR_WATER_DT_MAX,
                        Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient,
                        Qmin = DS.GeneralData.InnerExchanger.MinimumFlow,
                        Qmax = DS.GeneralData.InnerExchanger.MaximumFlow
                    },
                    coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CondensingCapacity),
                    coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CondensingAbsorbed),
                    Capacity = DS.GeneralData.Cooling.Capacity,
                    Power = DS.GeneralData.Cooling.Power,
                    Current = DS.GeneralData.Cooling.Current,
                    envelopes = loadEnvelopes()
                }, null, null, null,
                null, nominalVolt, unitVolt, DS.CalculationRule);
            calc.GasType = DS.GeneralData.CoolingCircuit.GasType;
            calc.EvaporatorType = DS.GeneralData.InnerExchanger.Type;
            // The calculator is given the same error handling setting as this class.
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(DS);
            DS.Messages.AddRange(calc.Messages);
            if (DS.Messages.Count() > 0)
            {
                // Iterates over a copy because the loop body searches the live list and edits the
                // found entries.
                foreach (var message in DS.Messages.ToList())
                {
                    if (DS.Results.Cooling.ToDo && message.where == zentaVio.Generic.eCalcWhere.Cooling)
                    {
                        if (message.message == zentaVio.Generic.eCalcMessages.MinWaterFlow_Evaporator)
                        {
                            if (!double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow)
                                && DS.Results.Cooling.InnerExchanger.ThermalStep >= 3
                                && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10
                                && DS.Results.Cooling.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow)
                            {
                                // The flow limit is downgraded to a warning only when the limit is
                                // known, the evaporator thermal step is within 3..10 and the flow
                                // really is below the minimum; any other MinWaterFlow message
                                // stays an error.
                                DS.Messages.Find(m => m == message).IsWarning = true;
                            }
                        }
                        if (message.message == zentaVio.Generic.eCalcMessages.MaxWaterFlow_Evaporator)
                        {
                            if (!double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow)
                                && DS.Results.Cooling.InnerExchanger.ThermalStep >= 3
                                && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10
                                && DS.Results.Cooling.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow)
                            {
                                // Same rule for the upper limit: known maximum, thermal step
                                // within 3..10 and flow above the maximum, otherwise the message
                                // keeps blocking the selection.
                                DS.Messages.Find(m => m == message).IsWarning = true;
                            }
                        }
                        // Status is recomputed after each message so that downgraded warnings no
                        // longer count; cooling is valid only when no non-warning cooling message
                        // is left.
                        DS.Results.Cooling.Status = DS.Messages.Where(m => m.where == zentaVio.Generic.eCalcWhere.Cooling && !m.IsWarning).Count() == 0;
                    }
                }
            }
        }
        /// <summary>
        /// Load the polynomial data
        /// </summary>
        /// <param name="unitType">Unit type</param>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            // PolynomialSearchKeys rebinds an unlinked engine to its own current commercial code,
            // so the binding does not change.
            var key = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            double condensationTemp = double.NaN;
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CondensingCapacity:
                case zentaVio.Generic.ePolyType.CondensingAbsorbed:
                    // Both condensing polynomials are evaluated at the condensing temperature held
                    // in the current results; other types get NaN.
                    condensationTemp = DS.Results.Cooling.OuterExchanger.CondensingTemperature;
                    break;
            }
            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, unitType, 0, condensationTemp, 0);
        }
        /// <summary>
        /// Load the unit envelopes
        /// </summary>
        /// <returns>A list of data envelopes</returns>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes()
        {
            // Envelopes are looked up by size and a version made of the version and application
            // keys, for cooling only.
            return zentaVio.Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"),
                zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("application")), zentaVio.Generic.eCalcWhere.Cooling, zentaVio.Generic.eCalcWhere.Cooling);
        }
    }
}
