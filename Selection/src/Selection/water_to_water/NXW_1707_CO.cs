/*
 * Configures and calculates one water-to-water unit family: it reads the unit options from a
 * ConfigEngine, loads catalogue data and pump lists into the cached sWWchiller DS, then runs a
 * WaterToWater calculation for cooling, heating, heat recovery and an optional water station,
 * followed by part-load and IPLV figures. One of the two Init overloads must run first, because
 * both set unitCode, unitConfig and, through Setup, the temperature limits that every later method
 * reads. GetUnitData is the main path: it reloads catalogue data only when the commercial code
 * changes, reuses DS otherwise, and then calls calcWorkingModes, which relies on loadPolyData and
 * loadEnvelopes. Envelope loading records in showValveChange whether a valve warning is due, and
 * GetNotes reports it afterwards; UpdateOptions, GetEnvelopes and PolynomialSearchKeys each push
 * the given commercial code into the engine when it is not linked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using static PageDocument.Document;
using PageDocument.Charting;

namespace Selection.water_to_water
{
    /// <summary>
    /// Unit-specific implementation of _Base; state such as DS, WSTdata and showValveChange is kept
    /// between calls, so one instance holds the results of the last calculation it ran.
    /// </summary>
    internal class NXW_1707_CO : _Base
    {
        /// <summary>
        /// unitVolt is the supply voltage used for pump lookups and the calculation, nominalVolt
        /// the reference voltage; both are set from the power_supply key each time catalogue data
        /// is reloaded.
        /// </summary>
        private int unitVolt, nominalVolt;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Commercial code of the last successful catalogue load; empty means nothing is cached and
        /// the next GetUnitData call reloads everything.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Captured at load time from the catalogue certifications, so the EUROVENT tag can be
        /// removed and later restored across repeated calculations without losing the original
        /// status.
        /// </summary>
        private bool isEuroventCertified;
        /// <summary>
        /// Thermostatic valves looked up by the application key; their Slicers give the temperature
        /// limits used for the user outlet range and for splitting envelopes.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Set during envelope loading when valve X applies and the outlet temperature is below its
        /// first slicer; read by GetNotes.
        /// </summary>
        private bool showValveChange;

        /// <summary>
        /// Builds a private ConfigEngine from the full unit code, while unitCode keeps the code
        /// without ".UE"; e.g. a unit code ending in ".UE" gives unitCode without that suffix but
        /// the engine still sees the suffix.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", string.Empty);
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // Binding to matches is enabled only for a checking run; a selection run leaves it
            // off.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            // Not linked: this instance owns the engine, so later calls are free to overwrite its
            // commercial code.
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere; the selection type is derived back from its
        /// BindToMatches flag so both overloads end in the same state.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", string.Empty);
            selType = (engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection);
            unitConfig = engine;
            // Linked: methods below skip writing CommercialCode so they do not change an engine
            // shared with its owner.
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Resets part-load and water-station holders and fills the default, minimum and maximum
        /// water temperatures and thermal steps that the calculation and the option controls use.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            WSTdata = new sWaterStation();

            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 2;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;
            COOLING_USR_WATER_OUT_MIN = -10;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 2;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            // Heating limits reuse the cooling limits with sides swapped: the geo side in heating
            // takes the user-side cooling range (-10 to 18) and the user side takes the geo-side
            // cooling range (25 to 55), while the defaults differ (7 and 45).
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3;
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            WST_DRYCOOLER_WATER_MIN = 0;
            WST_DRYCOOLER_WATER_MAX = 20;
            WST_DRYCOOLER_WATER = 10;
            WST_DRYCOOLER_DT_MIN = 2;
            WST_DRYCOOLER_DT_MAX = 20;
            WST_DRYCOOLER_DT = 3.3;

            WST_FREECOOLING_WATER_IN_MIN = 4;
            WST_FREECOOLING_WATER_IN_MAX = 20;
            WST_FREECOOLING_WATER_IN = 14.5;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;

            // Cleared here and again at the start of each calculation so a warning from an earlier
            // configuration does not linger.
            showValveChange = false;
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        /// <summary>
        /// Returns false on parse errors, unit data load failures, water-station size limits, low
        /// recovery inlet temperature or when DS ends with errors; on success unitDS is replaced by
        /// the cached DS, so the caller ends up holding the same object this class keeps.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same commercial code as the last successful load: skip catalogue loading and reuse
            // the cached DS.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Passes the cached DS by reference to unitDS.ClearAndCopyDataButKeepingPumps;
                    // any messages found in DS afterwards abort the call and are handed back
                    // through unitDS.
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
                // New code: DS becomes the caller's object and the cache marker is cleared first,
                // so an early return below leaves nothing cached and the next call retries the
                // full load.
                DS = unitDS;
                oldComCode = string.Empty;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;

                // The size key is read before the parse check; when the commercial code cannot be
                // parsed the method stops here without clearing data.
                DS.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();
                WSTdata.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // When a water station is requested, sizes "1500" and above are rejected outright.
                if (WSTdata.ToDo)
                {
                    if (unitConfig.IsSizeEqualToOrGreaterThan("1500"))
                        return false;
                }

                //  checking __ if is a UE feasible matches only if heat_recovery is without cooling capacity
                if (unitConfig.IsValue("heat_recovery", "T")
                    | !unitConfig.IsValue("power_supply", "°")
                    | !unitConfig.IsValue("pump_user", "°")
                    | !unitConfig.IsValue("pump_geo", "°"))
                {
                    // The water station is only kept for a plain configuration; any of the listed
                    // options switches it off before pump and voltage data are loaded.
                    WSTdata.ToDo = false;
                }

                // Voltage must be known before loadPlumbingData, since pump lists are looked up by
                // unitVolt; e.g. key "5" gives unitVolt 500 with nominalVolt 400, while any key
                // other than "4" or "5" gives 400 and 400.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;

                    case "5":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;

                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // Loads catalogue values using the model and option keys; the recovery key is
                // passed empty when heat_recovery is "°", otherwise built from model and
                // heat_recovery, and a failed load returns false with nothing cached.
                if (!DS.LoadValues(unitConfig.GetKey("model"),
                                    unitConfig.GetKey("model"),
                                    unitConfig.GetKey("model"),
                                    (unitConfig.IsValue("heat_recovery", "°") ? string.Empty : Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"))),
                                    unitConfig.GetKey("heat_recovery"),
                                    unitConfig.GetKey("model"), unitConfig.GetKey("model"),
                                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")), 
                                    unitConfig.GetKey("model"), 
                                    false))
                {
                    return false;
                }

                // ESEER comes from index 0 of the generic diagram for this size and model.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                isEuroventCertified = Generic.CheckCertification(DS.Certifications, "EUROVENT");

                // Chooses the small frame drawing, with a "_SP" suffix whenever the technical
                // space is not empty.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? string.Empty : "_SP"));

                loadPlumbingData();
                // Set only after every load step succeeded, which is what makes the cache check at
                // the top valid.
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                if (WSTdata.ToDo)
                {
                    // Fills the "xx" placeholder of the water-station code from the unit size, two
                    // sizes per code, e.g. "0800" and "0900" both give "04" and "1400" alone gives
                    // "06"; any other size leaves "xx" in place.
                    switch (unitConfig.GetKey("size"))
                    {
                        case "0500":
                        case "0550":
                            WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "01");
                            break;

                        case "0600":
                        case "0650":
                            WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "02");
                            break;

                        case "0700":
                        case "0750":
                            WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "03");
                            break;

                        case "0800":
                        case "0900":
                            WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "04");
                            break;

                        case "1000":
                        case "1250":
                            WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "05");
                            break;

                        case "1400":
                            WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "06");
                            break;
                    }

                    loadWSTplumbingData();
                }

                // Partial recovery (D) with application Y or Z needs a recovery inlet of at least
                // 35; e.g. an inlet of 32 adds TooLowInletTemp_Recovery to unitDS and stops before
                // the calculation, while 35 or more only adds a note to the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }

                        DS.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                calcWorkingModes();

                // The EUROVENT tag is kept only when the loaded data carried it and cooling is
                // calculated; otherwise it is removed from DS for this result.
                if (DS.Results.Cooling.ToDo && isEuroventCertified)
                    DS.Certifications = Generic.AddCertification(DS.Certifications, "EUROVENT");
                else
                    DS.Certifications = Generic.RemoveCertification(DS.Certifications, "EUROVENT");
            }

            unitDS = DS;

            // Success means no error-level message in DS; warnings alone still return true.
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Gives the part-load and polynomial lookup keys; this unit always answers with "°" and an
        /// empty version, and an empty pair when not initialised or when the code fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                // Side effect: an unlinked engine is switched to the given code, so calling this
                // with another code changes what later GetKey calls return.
                unitConfig.CommercialCode = commercialCode;
                
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string polyKeyReversible = "°";
            string polyKeyVersion = string.Empty;

            return Tuple.Create(polyKeyReversible, polyKeyVersion);
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the cooling user outlet temperature, index 1
        /// the recovery outlet temperature.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolUsrTwout(ctrls[0]);
            UpdateRecoveryTwout(ctrls[1]);
        }

        /// <summary>
        /// parameters[0] is the outlet temperature used to split or mark envelopes, so at least one
        /// parameter must be supplied when the codes match.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // A linked engine bound to another commercial code cannot serve this request, so the
            // base implementation handles it.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode, parameters[0]);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Compares the dimension C against maxLength scaled by 1000 when metric or by 304.8
        /// (millimetres per foot) otherwise; e.g. maxLength 3 gives a limit of 3000 in metric and
        /// 914.4 otherwise, and a C of 0 is never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int c = DS.GeneralData.Dimensions.C;

            if (c != 0)
            {
                if (MySession.Current.AppSystem.IsMetricLength())
                    return (c > (maxLength * 1000));
                else
                    return (c > (maxLength * 304.8));
            }
            else
                return false;
        }

        /// <summary>
        /// Returns null until a unit is loaded; pump tags are passed as null when the matching pump
        /// option is "°", so the document omits that pump section.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
                return null;

            return Generic.GetTechnicalDocument(language,
                                                unitConfig,
                                                "model",
                                                false,
                                                DS.Results.Cooling.Capacity,
                                                DS.Results.Cooling.OuterExchanger.InletTemperature,
                                                DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                                DS.Results.Cooling.InnerExchanger.InletTemperature,
                                                DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                                DS.Results.Heating.Capacity,
                                                DS.Results.Heating.InnerExchanger.InletTemperature,
                                                DS.Results.Heating.InnerExchanger.OutletTemperature,
                                                DS.Results.Heating.OuterExchanger.InletTemperature,
                                                DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                DS.GeneralData.CoolingCircuit.CircuitNumber,
                                                DS.GeneralData.CoolingCircuit.CompressorNumber,
                                                DS.GeneralData.OuterExchanger.Connections(),
                                                DS.GeneralData.InnerExchanger.Connections(),
                                                (unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo"),
                                                DS.Results.Cooling.OuterPumps.Count,
                                                DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber,
                                                DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity, 0, 0,
                                                (unitConfig.IsValue("pump_user", "°") ? null : "pump_user"),
                                                DS.Results.Cooling.InnerPumps.Count,
                                                DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber,
                                                DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity, 0, 0,
                                                mSystem_converter);
        }

        /// <summary>
        /// Only warning notes are produced; with warningOnly false the list is always empty.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> result = new List<baseElement>();

            if (DS == null)
                return result;

            if (warningOnly)
            {
                // operating field (recovery twout modified)
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // Mirrors the recovery inlet check in GetUnitData: partial recovery with
                    // application Y or Z always gets the operating-field alert.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        result.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }

                // valve change
                if (showValveChange)
                    result.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
            }

            return result;
        }

        #region private members

        /// <summary>
        /// Imposta i limiti minimo e massimo della temperatura di mandata acqua lato utenze in funzione dei parametri interni ed abbinati.
        /// </summary>
        /// <param name="tbox">Controllo grafico da modificare.</param>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            // The current control value is rounded to 5 decimals before the range test so tiny
            // floating errors do not reset it; e.g. with the default range -10 to 18, a current 20
            // is reset to 7 and 5 stays as it is.
            double min = COOLING_USR_WATER_OUT_MIN, max = COOLING_USR_WATER_OUT_MAX, value = COOLING_USR_WATER_OUT;
            double currVal = Math.Round(tbox.value, 5);

            // Application Y lowers the maximum to its valve's first slicer and makes that maximum
            // the default, so an out-of-range value jumps to the top of the new range.
            if (unitConfig.IsValue("application", "Y"))
            {
                max = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                value = max;
            }
            // Application "°" or total recovery (T) raise the minimum to the first slicer of valve
            // "°".
            if (unitConfig.IsValue("application", "°") || unitConfig.IsValue("heat_recovery", "T"))
                min = tValves.Find("°").Slicers[0];

            if (currVal < min | currVal > max)
                tbox.value = value;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Keeps the recovery outlet within 40 to 60, or 40 to 55 for total recovery; e.g. 58 with
        /// heat_recovery T is reset to 45, while 58 otherwise is kept.
        /// </summary>
        private void UpdateRecoveryTwout(control_item tbox)
        {
            double min = RECOVERY_WATER_OUT_MIN, max = RECOVERY_WATER_OUT_MAX, value = RECOVERY_WATER_OUT;
            double currVal = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "T"))
                max = 55;

            if (currVal < min | currVal > max)
                tbox.value = value;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Builds the per-mode inputs, runs WaterToWater on DS, then adds part-load results and
        /// IPLV unless CalculationMode is NoCalculation; assumes GetUnitData has already loaded DS
        /// and unitVolt.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater wt2;

            WaterToWater.UnitInfo ci = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo hi = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo ri = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo wi = new WaterToWater.UnitInfo();

            // Passed unchanged to both energy analyses and to both part-load calls as the maximum
            // absorbed power factor.
            double maxAbsPower = 1;

            // Reset so only envelopes loaded in this run can raise the valve warning.
            showValveChange = false;

            //      unit data to pass
            ci.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            ci.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            ci.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            ci.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            ci.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            ci.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            ci.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            ci.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            ci.inner_exchanger.DT = COOLING_USR_WATER_DT;
            ci.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            ci.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            ci.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            ci.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            ci.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // Polynomials are evaluated from the current DS results, so their lookup depends on
            // temperatures already in DS when this runs.
            ci.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            ci.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            ci.Capacity = DS.GeneralData.Cooling.Capacity;
            ci.Power = DS.GeneralData.Cooling.Power;
            ci.Current = DS.GeneralData.Cooling.Current;

            // Loading envelopes here can set showValveChange, depending on the current user outlet
            // temperature.
            ci.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);

            // heating mode

            if (DS.Results.Heating.ToDo)
            {
                // Heating starts as a deep copy of the cooling inputs, keeping exchanger limits
                // and ratings but getting its own polynomials and envelopes; without the copy the
                // changes would also alter ci.
                hi = ci.DeepCopy();

                hi.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
                hi.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);

                hi.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.OutletTemperature);
            }

            // heat recovery

            if (DS.Results.Recovery.ToDo)
            {
                // Partial recovery (D) uses its own polynomial and sets Power to -1; every other
                // recovery uses the total recovery polynomial.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    ri.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    ri.Power = -1;
                }
                else
                    ri.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);

                ri.Capacity = DS.GeneralData.Recovery.Capacity;

                ri.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                ri.inner_exchanger.DT = RECOVERY_WATER_DT;
                ri.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                ri.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                ri.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                ri.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                ri.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // water station

            if (WSTdata.ToDo)
            {
                // Water-station coefficients are fixed in code rather than read from the catalogue
                // and are used without a reversed polynomial.
                wi.hasReversedPolinomial = false;
                wi.coeff_capacity = new double[] { -0.000959804666707219, 0.00237051579551813, 0.000229756422777765, -0.00205572111429609, 0.302540143369795, -0.0000331035615513807, 0.000713707188893169, 0.0000166101955678738, 0.0000953266592140837, 0.00000152436739392904 };
            }

            // The second slot is passed as null; unused modes keep the empty UnitInfo instances
            // created above.
            wt2 = new WaterToWater(ci,
                                    null,
                                    hi,
                                    ri,
                                    wi,
                                    nominalVolt,
                                    unitVolt,
                                    DS.CalculationRule);

            // The unit is treated as water-reversible, in line with the fixed "°" reversible key.
            wt2.IsWaterReversible = true;
            wt2.SkipStatusOnErrors = SkipStatusOnErrors;

            // Raw calculation first; the water-station step then works on the cooling results it
            // produced, and calculation rules are applied only after both, so they see the
            // water-station results too.
            wt2.RunWithoutRules(DS);

            if (WSTdata.ToDo)
                wt2.Calculate_WaterStation(wi, WSTdata, DS.Results.Cooling);

            wt2.ApplyCalculationRules(DS);
            DS.Messages.AddRange(wt2.Messages);

            // In NoCalculation mode the main results are kept but part load and IPLV are skipped.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.NoCalculation)
                return;

            Tuple<string, string> polies = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            //      partload

            if (DS.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polies.Item1, polies.Item2, partLoad.OperatingMode.Cooling))
            {
                wt2.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, polies.Item1, polies.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, maxAbsPower);
            }

            if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polies.Item1, polies.Item2, partLoad.OperatingMode.Heating))
            {
                wt2.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, polies.Item1, polies.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, maxAbsPower);
            }

            // Row 0 of the part-load table is seeded with the full-load exchanger flows,
            // temperatures and thermal steps before the part-load calculation reads them.
            if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
            {
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

                bool ambientTempTooLow;

                part_load.Calculate(unitCode,
                                    unitConfig.GetKey("size"),
                                    polies.Item1,
                                    polies.Item2,
                                    DS.Results.Cooling.PartLoadData,
                                    DS.GeneralData.Cooling.Capacity,
                                    DS.GeneralData.Cooling.Power,
                                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN,
                                    out ambientTempTooLow,
                                    DS.GeneralData.OuterExchanger.Kcoefficient,
                                    DS.GeneralData.InnerExchanger.Kcoefficient,
                                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                    maxAbsPower,
                                    DS.Results.Cooling.OuterPumps.DeepCopy(),
                                    DS.Results.Cooling.InnerPumps.DeepCopy(),
                                    true, partLoad.OperatingMode.Cooling,
                                    DS.CalculationRule);

                // When row 0 is the 100 % load point its capacity, power and ratio are replaced
                // with the main results, so the table matches the full-load figures exactly.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // The part-load routine reports through its out flag; the flag is turned into a
                // cooling message here.
                if (ambientTempTooLow)
                    DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
            }

            // Same seeding and full-load override as cooling, using heating results, heating
            // thermal steps and HEATING_USR_WATER_OUT_MIN.
            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
            {
                DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;
                DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;

                bool ambientTempTooLow;

                part_load.Calculate(unitCode,
                                        unitConfig.GetKey("size"),
                                        polies.Item1,
                                        polies.Item2,
                                        DS.Results.Heating.PartLoadData,
                                        DS.GeneralData.Cooling.Capacity,
                                        DS.GeneralData.Cooling.Power,
                                        HEATING_GEO_WATER_DT,
                                        HEATING_USR_WATER_DT,
                                        HEATING_USR_WATER_OUT_MIN,
                                        out ambientTempTooLow,
                                        DS.GeneralData.OuterExchanger.Kcoefficient,
                                        DS.GeneralData.InnerExchanger.Kcoefficient,
                                        DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                        maxAbsPower,
                                        DS.Results.Heating.OuterPumps.DeepCopy(),
                                        DS.Results.Heating.InnerPumps.DeepCopy(),
                                        true, partLoad.OperatingMode.Heating,
                                        DS.CalculationRule);

                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    // For heating the COP of the full-load result is stored in the EER field of
                    // row 0.
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                if (ambientTempTooLow)
                    DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
            }

            //  *** seasonal efficency ration (non sovrascrive EER)
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode,
                                                        unitConfig.GetKey("size"),
                                                        polies.Item1,
                                                        polies.Item2,
                                                        DS.GeneralData.Cooling.Capacity,
                                                        DS.GeneralData.Cooling.Power,
                                                        COOLING_GEO_WATER_DT,
                                                        COOLING_USR_WATER_DT,
                                                        DS.GeneralData.OuterExchanger.Kcoefficient,
                                                        DS.GeneralData.InnerExchanger.Kcoefficient,
                                                        DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                                        DS.Results.Cooling.OuterPumps.DeepCopy(),
                                                        DS.Results.Cooling.InnerPumps.DeepCopy(),
                                                        true,
                                                        Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Derermina la parte di abbinamento per le polinomiali o diagrammi
        /// </summary>
        /// <param name="unitType"> INDICA SE LE POLINOMIALI O DIAGRAMMI SARANNO PER IL RAFFREDDAMENTO O RISCALDAMENTO</param>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // Picks the outlet water temperature for the polynomial lookup from the results of the
            // mode asked for; the same search keys are used for every type.
            double outValue;
            Tuple<string, string> polies = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                case Generic.ePolyType.PartialRecoveryCapacity:
                case Generic.ePolyType.TotalRecoveryCapacity:
                    outValue = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature,
                                                                                        DS.Results.Cooling.OuterExchanger.OutletTemperature, 
                                                                                        COOLING_GEO_WATER_DT,
                                                                                        DS.Results.Cooling.OuterExchanger.ThermalStep,
                                                                                        OperatingMode.Cooling);
                    break;

                // Heating types are remapped to their cooling counterparts so the cooling
                // polynomial tables are used, but evaluated at the heating outer-water outlet;
                // e.g. HeatingAbsorbed becomes CoolingAbsorbed with the heating results.
                case Generic.ePolyType.HeatingCapacity:
                    unitType = Generic.ePolyType.CoolingCapacity;
                    outValue = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                                        DS.Results.Heating.OuterExchanger.OutletTemperature, 
                                                                                        HEATING_GEO_WATER_DT,
                                                                                        DS.Results.Heating.OuterExchanger.ThermalStep,
                                                                                        OperatingMode.Heating);
                    break;

                case Generic.ePolyType.HeatingAbsorbed:
                    unitType = Generic.ePolyType.CoolingAbsorbed;
                    outValue = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                                        DS.Results.Heating.OuterExchanger.OutletTemperature, 
                                                                                        HEATING_GEO_WATER_DT,
                                                                                        DS.Results.Heating.OuterExchanger.ThermalStep,
                                                                                        OperatingMode.Heating);
                    break;

                default:
                    // Any other type gets NaN as outlet temperature and is passed on to
                    // LoadPolynomial unchanged.
                    outValue = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode,
                                            unitConfig.GetKey("size"), 
                                            polies.Item1, polies.Item2,
                                            unitType, 0,
                                            outValue, 0);
        }

        /// <summary>
        /// Loads pump lists for both modes and adds pump currents to FLA and LRA; must run after
        /// the power_supply switch because the lookup uses unitVolt.
        /// </summary>
        private void loadPlumbingData()
        {
            // loading pump data
            // --- user
            // --- geo

            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
                return;

            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList("NXW", unitConfig.GetKey("size"), "°", null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = Generic.LoadPumpList("NXW", unitConfig.GetKey("size"), "°", null, unitConfig.GetKey("pump_geo"), unitVolt);

            // Heating gets deep copies so later edits to one mode's pumps do not change the
            // other's.
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            // Only cooling lists are walked, so each pump's maximum current is added once; a FLA
            // or LRA of 0 stays 0, e.g. FLA 40 with a 3 A pump becomes 43 but FLA 0 is left at 0.
            foreach (pumpData pumpi in DS.Results.Cooling.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                    DS.GeneralData.Electrics.FLA += pumpi.MaximumInputCurrent;

                if (DS.GeneralData.Electrics.LRA > 0)
                    DS.GeneralData.Electrics.LRA += pumpi.MaximumInputCurrent;
            }

            foreach (pumpData pumpi in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                    DS.GeneralData.Electrics.FLA += pumpi.MaximumInputCurrent;

                if (DS.GeneralData.Electrics.LRA > 0)
                    DS.GeneralData.Electrics.LRA += pumpi.MaximumInputCurrent;
            }

            // The message is not clearable, so it is kept through later data clearing.
            if (DS.Results.hasPumps() == false)
                DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Loads water-station pump kits, adds their weight to the unit and fills nominal flows,
        /// pressure drops and free-cooling capacity for the station size.
        /// </summary>
        private void loadWSTplumbingData()
        {
            if (WSTdata.ToDo == false)
                return;

            // loading pump data
            // --- user
            // --- geo

            int np;

            // The two characters at index 4 of the station code are its size code, e.g. the "04"
            // written by the size switch in GetUnitData; the pump codes are the two characters
            // starting at the first "P" and at the first "D".
            string size = WSTdata.UnitCode.Substring(4, 2);
            string plantPumpCode = WSTdata.UnitCode.Substring(WSTdata.UnitCode.IndexOf("P"), 2);
            string dryPumpCode = WSTdata.UnitCode.Substring(WSTdata.UnitCode.IndexOf("D"), 2);

            WSTdata.Results.Plant_PumpKit = Generic.LoadPumpList("WST", size, null, null, plantPumpCode, unitVolt);
            WSTdata.Results.DryCooler_PumpKit = Generic.LoadPumpList("WST", size, null, null, dryPumpCode, unitVolt);

            // An empty kit for either circuit is reported as a non-clearable missing-pump message,
            // but loading continues.
            if (WSTdata.Results.Plant_PumpKit.Count == 0 || WSTdata.Results.DryCooler_PumpKit.Count == 0)
                DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });

            // weight

            np = 1;
            // Codes P2 and P4 count two pumps, so each kit weight is added twice; the int cast
            // drops any fractional part first, e.g. a weight of 12.7 with np 2 adds 24.
            if (plantPumpCode == "P2" | plantPumpCode == "P4")
                np = 2;

            foreach (pumpData pumpi in WSTdata.Results.Plant_PumpKit)
            {
                DS.GeneralData.Weight_empty += ((int)pumpi.Weight * np);
            }

            // Same rule for the dry-cooler kit with codes D2 and D4.
            np = 1;
            if (dryPumpCode == "D2" | dryPumpCode == "D4")
                np = 2;

            foreach (pumpData pumpi in WSTdata.Results.DryCooler_PumpKit)
            {
                DS.GeneralData.Weight_empty += ((int)pumpi.Weight * np);
            }

            // Pressure drops, flows and declared capacity

            switch (size)
            {
                case "01":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 17633;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 38.3;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 22909;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 46.3;

                    WSTdata.Results.FreeCooling.NominalCapacity = 82180;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 17633;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 38.3;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 22909;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 81.2;
                    break;

                case "02":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 23458;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 50.6;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 30470;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 80.6;

                    WSTdata.Results.FreeCooling.NominalCapacity = 108470;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 23458;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 50.6;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 30470;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 117.2;
                    break;

                case "03":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 29756;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 59.7;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 38626;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 63.6;

                    WSTdata.Results.FreeCooling.NominalCapacity = 137880;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 29756;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 59.7;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 38626;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 86.5;
                    break;

                case "04":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 40627;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 61.7;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 51599;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 62.8;

                    WSTdata.Results.FreeCooling.NominalCapacity = 188030;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 40627;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 61.7;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 51599;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 89.1;
                    break;

                case "05":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 51324;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 93.9;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 66657;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 103.4;

                    WSTdata.Results.FreeCooling.NominalCapacity = 241300;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 51324;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 93.9;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 66657;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 136.8;
                    break;

                case "06":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 60613;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 134.8;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 78706;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 143.1;

                    WSTdata.Results.FreeCooling.NominalCapacity = 283930;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 60613;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 134.8;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 78706;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 187.0;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Always loads the cooling envelope set for the given use, then adjusts it by the valve
        /// matching the application key; with no matching valve the envelopes are returned
        /// unchanged.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere useAs, double outletTemperature)
        {
            List<Envelope> envelopes = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), Generic.eCalcWhere.Cooling, useAs);

            ThermostaticValve tValve = tValves.Find(unitConfig.GetKey("application"));
            // For valve X an outlet below the first slicer turns every envelope dashed and
            // unfilled and raises the valve warning; at or above it the envelopes are split at the
            // slicers instead.
            if (tValve != null && tValve.Name == "X")
            {
                if (outletTemperature < tValve.Slicers[0])
                {
                    foreach (Envelope envi in envelopes)
                    {
                        envi.BorderDashStyle = DashStyleType.Dash;
                        envi.Fill = false;
                        // Set inside the loop, so an empty envelope list never raises the warning.
                        showValveChange = true;
                    }
                }
                else
                {
                    foreach (Envelope envi in envelopes)
                        envi.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
                }
            }
            else if (tValve != null)
            {
                foreach (Envelope envi in envelopes)
                    envi.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
            }
            return envelopes;
        }

        /// <summary>
        /// Returns the given index of the generic diagram for this size and model, looked up with
        /// fixed "0" keys.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), "0", "0")[type];
        }

        #endregion
    }
}
