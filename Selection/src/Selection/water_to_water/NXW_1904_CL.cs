/*
 * Selects and calculates a water-cooled condenserless chiller. Init binds a configuration engine,
 * either created here or supplied, and Setup fixes the temperature limits, unit info and
 * thermostatic valve list. GetUnitData caches the static model data in DS, keyed by oldComCode,
 * and reloads database values, power supply and pumps only when the commercial code changes. It
 * then runs calcWorkingModes, which computes cooling and optional partial recovery through
 * WaterToWater. Envelopes are split or dashed according to the valve picked by the "application"
 * key, and that step sets showValveChange, which GetNotes reads later.
 */
using System;
using System.Collections.Generic;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using PageDocument.Charting;
using PageDocument;
using static PageDocument.Document;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    class NXW_1904_CL : _Base
    {
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        private bool showValveChange;
        private string oldComCode = string.Empty;
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        // ========================
        // *** PUBLIC ROUTINES ***
        // ========================
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Replace strips the suffix wherever it occurs in the code, not only at the end, and
            // the ConfigEngine below still receives the unmodified unit_code.
            unitCode = unit_code.Replace(".UE", ""); //Removing the QUIET suffix
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", ""); //Removing the QUIET suffix
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Searching;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // These defaults feed calcWorkingModes as design points; the cooling outlet min, max
            // and default are also the starting bounds that UpdateCoolUsrTwout may narrow from
            // valve slicers.
            COOLING_CONDENSING_MIN = 30;
            COOLING_CONDENSING_MAX = 58;
            COOLING_CONDENSING = 45;
            //User parameters
            COOLING_USR_WATER_OUT_MIN = -10;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;
            //Recovery parameters
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;
            // Set UnitInfo Definition
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;

            //SET SHOWVALVECHANGE FUNCTION
            showValveChange = false;

            //Define thermostatic valves to be used
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: the static data already in DS is reused, and any messages left from the
            // earlier load are handed back and stop the calculation.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // I can speed up the process by not re-calculating static values
                if (CalculateToo)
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
                // I have to re-calculate all values
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;
                DS.UnitSize = unitConfig.GetKey("size");

                //Now we call the db to recalculate static values, but we only recalculate if we are changing the model
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;
                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                //Select power supply
                switch(unitConfig.GetKey("power_supply"))
                {
                    // Any key other than "4" or "5", including an empty one, falls to the default;
                    // unitVolt and nominalVolt persist and are reused by calcWorkingModes and pump
                    // loading until the model changes.
                    case "4": //230V
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "5": //500V
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default: //400V
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // Search unit 
                if (!DS.LoadValues(string.Empty, string.Empty, string.Empty, (unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery")), unitConfig.GetKey("heat_recovery"), string.Empty, string.Empty, unitConfig.GetKey("version"), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("pump_user")), string.Empty))
                    return false;

                //General Data
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
                loadPlumbingData();
                oldComCode = unitDS.CommercialCode;
            }

            // Calculate performances
            if (CalculateToo)
            {
                // we continue just if we have the minimum inlet temperature required on recovery circuit
                if (unitConfig.IsValue("heat_recovery","D"))
                {
                    // Only for heat_recovery "D" with application "Y" or "Z": an inlet of 34.9
                    // rejects the selection before any calculation, while 35 or more lets it
                    // continue with a note attached to the recovery results.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application","Z"))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else
                        {
                        DS.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                        }
                    }
                }
                calcWorkingModes();
            }

            // RETURN
            unitDS = DS;
            // Messages added along the way may be non-errors, so success depends only on HasErrors
            // and not on the message count.
            return !DS.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            // This chiller cannot be calculated manually by the designer using partload method
            return false;
        }

        /// <summary>
        /// Returns an empty pair until both unitCode and unitConfig exist, or when the code fails
        /// to parse; otherwise the first key is the evaporator key and the second is always empty.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }
            string K1 = unitConfig.GetKey("evaporator");
            string K2 = string.Empty;
            return Tuple.Create(K1, K2);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;
            // Only the first control is processed, so ctrls must hold at least one entry.
            UpdateCoolUsrTwout(ctrls[0]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;
            // The equality can fail only for a linked engine holding a different code, which falls
            // back to the base envelopes. Passing splitX false means a valve "X" application
            // always gets dashed, unfilled envelopes here; parameters must have at least one
            // element.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode, parameters[0], false);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until a dataset has been loaded by GetUnitData. The pump argument is
            // null when pump_user is "°".
            if (DS == null || unitConfig == null)
                return null;
            else
                return GetTechnicalDocument(language, unitConfig, "model", false,
                    DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.CondensingTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                    DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, string.Empty, DS.GeneralData.InnerExchanger.Connections(),
                    unitConfig.IsValue("pump_user","°") ? null : "pump_user", DS.Results.Cooling.InnerPumps.Count,
                    DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity, 0, 0,
                    mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> output = new List<baseElement>();
            if (DS == null)
                return output;
            // Only warnings are produced, and only when warningOnly is set; otherwise the list
            // stays empty. The valve note depends on showValveChange from the most recent envelope
            // load.
            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        output.Add(new Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }
                if (showValveChange)
                {
                    output.Add(new Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
                }
            }
            return output;
        }

        // =========================
        // *** PRIVATE ROUTINES ***
        // =========================
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            // The value is rounded to 5 decimals before the range check. For example, with the
            // default range -10..18 a value of 20 is replaced by 7. Application "Y" lowers the
            // maximum and the default to valve Y's first slicer, and "°" raises the minimum to
            // valve "°"'s first slicer.
            double vMin = COOLING_USR_WATER_OUT_MIN, vMax = COOLING_USR_WATER_OUT_MAX, vDef = COOLING_USR_WATER_OUT, value = Math.Round(tbox.value, 5);
            if (unitConfig.IsValue("application", "Y"))
            {
                vMax = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                vDef = vMax;
            }
            if (unitConfig.IsValue("application", "°"))
                vMin = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            if (value < vMin || value > vMax)
                tbox.value = vDef;
            tbox.minimum_value = vMin;
            tbox.maximum_value = vMax;
        }

        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater.UnitInfo uCooling = new Aldenex.ChillerSelector.WaterToWater.UnitInfo(), uRecovery = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            // The rule is reset before it is handed to WaterToWater.
            DS.CalculationRule = CalculationRules.none;

            //COOLING
            uCooling.Condensing_temperature = COOLING_CONDENSING;
            
            // The cooling side is set up from the Setup defaults and the model's exchanger limits
            // loaded in GetUnitData.
            uCooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            uCooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
            uCooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            uCooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            uCooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            uCooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            uCooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            uCooling.coeff_capacity = loadPolyData(ePolyType.CondensingCapacity);
            uCooling.coeff_power = loadPolyData(ePolyType.CondensingAbsorbed);

            uCooling.Capacity = DS.GeneralData.Cooling.Capacity;
            uCooling.Power = DS.GeneralData.Cooling.Power;
            uCooling.Current = DS.GeneralData.Cooling.Current;
            //Force limit envelopes on cooling unity because a page bug
            uCooling.envelopes = this.loadEnvelopes(eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);

            //RECOVERY
            if (DS.Results.Recovery.ToDo)
            {
                //Load polynomial data
                uRecovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);

                //Set Recovery parameters
                uRecovery.Power = (-1);
                // The recovery section is filled only when recovery is to be done; otherwise an
                // empty UnitInfo is passed.
                uRecovery.Capacity = DS.GeneralData.Recovery.Capacity;
                uRecovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                uRecovery.inner_exchanger.DT = RECOVERY_WATER_DT;
                uRecovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                uRecovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                uRecovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                uRecovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                uRecovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            //Calculate Chillers
            var chill = new Aldenex.ChillerSelector.WaterToWater(uCooling, null, null, uRecovery, null, this.nominalVolt, this.unitVolt, DS.CalculationRule);
            chill.SkipStatusOnErrors = SkipStatusOnErrors;
            chill.Run(DS);
            // Appending these messages lets GetUnitData's HasErrors check see calculation errors.
            DS.Messages.AddRange(chill.Messages);
        }

        private double[] loadPolyData(ePolyType unitType)
        {
            double condValues;
            // When the engine is not linked, this call writes the engine's own current code back
            // into it before reading the evaporator key.
            Tuple<string, string> k = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Get right conditions
            switch (unitType)
            {
                case ePolyType.CondensingAbsorbed:
                case ePolyType.CondensingCapacity:
                case ePolyType.PartialRecoveryCapacity:
                    // All three supported types are evaluated at the cooling condensing
                    // temperature from the results; any other type gets NaN.
                    condValues = DS.Results.Cooling.OuterExchanger.CondensingTemperature;
                    break;
                default:
                    condValues = double.NaN;
                    break;
            }
            return LoadPolynomial(unitCode,
                unitConfig.GetKey("size"),  //Size
                k.Item1,  //GroupKey1
                k.Item2, //GroupKey2
                unitType,
                0, 
                condValues);
        }

        private void loadPlumbingData()
        {
            //CHILLED WATER PUMP DATA
            // Initialize collections
            if (!unitConfig.IsValue("pump_user", "°"))
            {
                // Pumps are loaded only when pump_user is not "°". FLA and LRA grow by each pump's
                // maximum input current only when already positive; for example, FLA 50 with two 3
                // A pumps becomes 56, while a zero value stays zero.
                DS.Results.Cooling.InnerPumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_user"), this.unitVolt);
                foreach (pumpData p in DS.Results.Cooling.InnerPumps)
                {
                    if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                    if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
                // The message is marked non-clearable, so it is kept for GetUnitData's error
                // check.
                if (!DS.Results.hasPumps())
                    DS.Messages.Add(new CalculationMessage() { message=eCalcMessages.PumpMissedMatch, Clearable=false });
            }
        }

        private List<Envelope> loadEnvelopes(eCalcWhere useAs, double outletTemperature, bool splitX = true)
        {
            // Get envelopes
            var envelopes = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, eCalcWhere.Cooling, useAs);
            //Split envelope where is needed
            ThermostaticValve valvePt = tValves.Find(unitConfig.GetKey("application"));
            // Reset on every load so the flag reflects only the latest application and
            // temperature.
            showValveChange = false;
            if (valvePt != null && valvePt.Name == "X")
            {
                // For valve "X", an outlet below its first slicer, or any call with splitX false,
                // dashes and unfills every envelope and sets the flag (only if at least one
                // envelope exists); otherwise the envelopes are split at the slicers.
                if (outletTemperature < valvePt.Slicers[0] || !splitX)
                {
                    foreach (var e in envelopes)
                    {
                        e.BorderDashStyle = DashStyleType.Dash;
                        e.Fill = false;
                        showValveChange = true;
                    }
                }
                else
                {
                    foreach (var e in envelopes)
                        e.SplitFromXvalue(valvePt.Slicers, valvePt.EnvelopeIndex);
                }
            }
            else if (valvePt != null)
            {
                // Any other listed valve always splits the envelopes, and a null lookup leaves
                // them unchanged.
                foreach (var e in envelopes)
                    e.SplitFromXvalue(valvePt.Slicers, valvePt.EnvelopeIndex);
            }
            return envelopes;
        }
    }
}
