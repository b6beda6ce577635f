/*
 * Loads and calculates data for one condenserless, water-condensed chiller configured by a
 * commercial code. Init builds or adopts a configuration engine, and Setup fixes the default
 * temperatures. GetUnitData then loads the unit's stored values into DS, caches them by commercial
 * code and, when asked, runs the cooling calculation. calcWorkingModes combines DS general data,
 * polynomials from loadPolyData and envelopes from loadEnvelopes in a WaterToWater run, then turns
 * some flow errors into warnings. PolynomialSearchKeys and GetEnvelopes reassign the engine's code
 * when it is not linked, and IsTooLong reads DS without a null check, so GetUnitData must run
 * first.
 */
using Aldenex;
using Configurator = Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.partLoad;
using zentaVio;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selection.water_to_water
{
    internal class WFGN_2106_CL : _Base
    {
        #region " Propriet"

        /// <summary>
        /// Supply voltage of the unit, chosen from the power_supply key on each fresh load and
        /// passed with nominalVolt to WaterToWater.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Reference voltage for the calculation; every fresh load sets it to 400.
        /// </summary>
        private int nominalVolt;

        /// <summary>
        /// Commercial code whose data DS holds now. Empty means nothing is cached. It is set only
        /// after a load completes without returning false.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Checking when the engine binds to matches, Product otherwise.
        /// </summary>
        private Generic.eSelectionType selType;

        #endregion

        #region " Metodi interfaccia "

        /// <summary>
        /// Builds a private engine from the full unit code, while unitCode keeps the code with
        /// every ".UE" removed for polynomial and envelope lookups. BindToMatches is on only for
        /// Checking. With isEngineLinked false, the other methods overwrite the engine's commercial
        /// code with the one they receive.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Configurator.ConfigEngine(unit_code)
            {
                BindToMatches = sel_type == Generic.eSelectionType.Checking,
                CommercialCode = commercial_code
            };
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts a caller's engine and takes the selection type from its BindToMatches flag. With
        /// isEngineLinked true, this class never assigns the engine's commercial code, so every key
        /// it reads comes from whatever code the caller set.
        /// </summary>
        public override void Init(Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Product;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets condensing temperature to 20–57 (default 45), user water outlet to -8–16 (default
        /// 7) and water temperature difference to 3–15 (default 5); calcWorkingModes reads these
        /// defaults. The unit is marked condenserless, not gas-reversible, with EN14511 disabled.
        /// </summary>
        private void Setup()
        {
            COOLING_CONDENSING_MIN = 20;
            COOLING_CONDENSING_MAX = 57;
            COOLING_CONDENSING = 45;

            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 16;
            COOLING_USR_WATER_OUT = 7;

            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 15;
            COOLING_USR_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;
        }

        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            bool calcOk;
            // Cache hit: nothing is reloaded, and only the engine's code is refreshed when it is
            // not linked.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // The cached data is copied into the caller's object, but the caller's pumps
                    // are kept. Messages left on DS after the copy stop the call here.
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
                // DS starts sharing the caller's object. The code is recorded only once loaded, so
                // a code that fails to parse or load is loaded again on the next call with that
                // code.
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;
                // The size key is read before the parse check. On a parse error the method returns
                // false, and oldComCode stays empty.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                nominalVolt = 400;
                // Maps the power_supply key to the unit voltage: "2" or "4" give 230, "5" or "9"
                // give 500, and any other value gives 400. For example, "9" yields unitVolt 500
                // against the nominal 400.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        unitVolt = 230;
                        break;
                    case "5":
                    case "9":
                        unitVolt = 500;
                        break;
                    default:
                        unitVolt = 400;
                        break;
                }

                // Each lookup key is composed with BuildDbVersion, mostly version joined with
                // power supply, application, refrigerant or setup. The empty strings and the false
                // flag are passed as they stand.
                calcOk = DS.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                                                        unitConfig.GetKey("version"),
                                                        Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("application")),
                                                        string.Empty,
                                                        string.Empty,
                                                        Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("application"), unitConfig.GetKey("refrigerant")),
                                                        unitConfig.GetKey("power_supply"),
                                                        Generic.BuildDbVersion(unitConfig.GetKey("setup"), unitConfig.GetKey("refrigerant")),
                                                        Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("setup")),
                                                        string.Empty,
                                                        false);
                if (!calcOk)
                    return false;

                // disegno
                if (DS.UnitSize.EndsWith("1"))
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_E_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else if (DS.UnitSize.EndsWith("2"))
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_E_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                oldComCode = unitDS.CommercialCode;
            }

            // calcolo i punti di lavoro e restituisco l'oggetto
            if (CalculateToo)
                calcWorkingModes();

            // Both paths end here by setting unitDS to DS. The result is true only if DS reports
            // no errors after the optional calculation.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// This unit never offers partial-load calculation.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Returns the model key and an empty second key. Both keys are empty when Init has not run
        /// or, with an unlinked engine, when the code fails to parse. An unlinked engine is also
        /// switched to commercialCode.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return new Tuple<string, string>("", "");

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return new Tuple<string, string>("", "");
            }

            var par1 = unitConfig.GetKey("model");
            var par2 = "";

            return new Tuple<string, string>(par1, par2);
        }

        /// <summary>
        /// With an unlinked engine the code is assigned first, so the comparison holds and this
        /// unit's cooling envelopes are returned. A linked engine on another code falls back to the
        /// base method, which gets no extra parameters.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes();
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Compares dimension C with maxLength times 1000 in metric sessions and times 304.8
        /// otherwise. For example, maxLength 6 gives a limit of 6000 or 1828.8. A C of zero is
        /// never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            var length = DS.GeneralData.Dimensions.C;
            if (length == 0) return false;

            return MySession.Current.AppSystem.IsMetricLength() ? length > maxLength * 1000 : length > maxLength * 304.8;
        }

        /// <summary>
        /// Returns null until DS and the engine exist. Otherwise it builds the document from the
        /// last cooling results and circuit data, with zeros and empty values for the remaining
        /// arguments.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
                return null;

            return Generic.GetTechnicalDocument(language,
                                                          unitConfig,
                                                          "model",
                                                          false,
                                                          DS.Results.Cooling.Capacity,
                                                          DS.Results.Cooling.OuterExchanger.CondensingTemperature,
                                                          DS.Results.Cooling.InnerExchanger.InletTemperature,
                                                          DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                                          DS.GeneralData.CoolingCircuit.CircuitNumber,
                                                          DS.GeneralData.CoolingCircuit.CompressorNumber,
                                                          "",
                                                          DS.GeneralData.InnerExchanger.Connections(),
                                                          null,
                                                          0,
                                                          0,
                                                          0d,
                                                          0,
                                                          0d,
                                                          mSystem_converter);
        }

        #endregion

        #region " Metodi private "

        // calcolo i vari punti di lavoro
        private void calcWorkingModes()
        {
            // Both polynomials are looked up at the condensing temperature already in DS.Results,
            // and the exchanger limits come from loaded general data. This therefore has to run
            // after a load and before wm.Run.
            var wm = new WaterToWater(new WaterToWater.UnitInfo()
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
                coeff_capacity = loadPolyData(Generic.ePolyType.CondensingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.CondensingAbsorbed),
                Capacity = DS.GeneralData.Cooling.Capacity,
                Power = DS.GeneralData.Cooling.Power,
                Current = DS.GeneralData.Cooling.Current,
                envelopes = loadEnvelopes()
            }, null, null, null, null, nominalVolt, unitVolt, DS.CalculationRule)
            {
                GasType = DS.GeneralData.CoolingCircuit.GasType,
                EvaporatorType = DS.GeneralData.InnerExchanger.Type,
                SkipStatusOnErrors = SkipStatusOnErrors
            };

            wm.Run(DS);
            DS.Messages.AddRange(wm.Messages);
            // Walks a snapshot of the messages. It acts only when cooling is to be done and only
            // on Cooling messages, so Status is untouched when no Cooling message exists.
            if (DS.Messages.Count() > 0)
            {
                foreach (var message in DS.Messages.ToList())
                {
                    if (DS.Results.Cooling.ToDo && (message.where == Generic.eCalcWhere.Cooling))
                    {
                        // warning su portata minima/massima SOLO per punti interni ai limiti
                        if ((message.message == Generic.eCalcMessages.MinWaterFlow_Evaporator) && !double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow) &&
                                (DS.Results.Cooling.InnerExchanger.ThermalStep >= 3) && (DS.Results.Cooling.InnerExchanger.ThermalStep <= 10) &&
                                (DS.Results.Cooling.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow))
                            DS.Messages.Find(m => m == message).IsWarning = true;

                        if ((message.message == Generic.eCalcMessages.MaxWaterFlow_Evaporator) && !double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow) &&
                                (DS.Results.Cooling.InnerExchanger.ThermalStep >= 3) && (DS.Results.Cooling.InnerExchanger.ThermalStep <= 10) &&
                                (DS.Results.Cooling.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow))
                            DS.Messages.Find(m => m == message).IsWarning = true;

                        // Status is recomputed after each Cooling message and is true only when no
                        // Cooling message remains a non-warning. For example, a
                        // MinWaterFlow_Evaporator message with ThermalStep 5 and flow below the
                        // minimum becomes a warning, and if it is alone Status stays true. With
                        // ThermalStep 2 it stays an error and Status is false.
                        DS.Results.Cooling.Status = DS.Messages.Where(m => (m.where == Generic.eCalcWhere.Cooling) && !m.IsWarning).Count() == 0;
                    }
                }
            }
        }

        // carica i dati dal database
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // Passes the engine's current code, so an unlinked engine is reassigned the code it
            // already holds. Both condensing polynomial types use the current cooling condensing
            // temperature as the third parameter; any other type leaves it NaN.
            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var par3 = double.NaN;

            switch (unitType)
            {
                case Generic.ePolyType.CondensingCapacity:
                case Generic.ePolyType.CondensingAbsorbed:
                    par3 = DS.Results.Cooling.OuterExchanger.CondensingTemperature;
                    break;
            }

            // Looked up by stripped unit code, size key and the two search keys, with the 0
            // argument passed as it stands.
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, par3);
        }

        private List<Envelope> loadEnvelopes()
        {
            // Cooling envelopes for this size, keyed by version joined with application. Used by
            // GetEnvelopes and by calcWorkingModes.
            return Generic.LoadEnvelopes(unitCode,
                                                unitConfig.GetKey("size"),
                                                Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("application")),
                                                Generic.eCalcWhere.Cooling,
                                                Generic.eCalcWhere.Cooling);
        }

        #endregion
    }
}
