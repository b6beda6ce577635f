/*
 * Selects and rates a water-to-water unit of the WRL_2 family. Init binds or creates a
 * configuration engine, and Setup fixes the default, minimum and maximum water temperatures and
 * the thermostatic-valve table. GetUnitData loads the database values, pumps and valve coefficient
 * once per commercial code, caching them in DS and oldComCode. It then has calcWorkingModes build
 * cooling, heating and recovery inputs for the WaterToWater calculator. loadEnvelopes also sets
 * the showValveChange flag that GetNotes reports, so the notes follow the most recent envelope
 * load.
 */
using System;
using System.Collections.Generic;

namespace Selection.water_to_water
{
    using static Aldenex.ChillerSelector.Calculator;
    using zentaVio;
    using static zentaVio.Generic;

    internal class WRL_2_CO : _Base
    {
        /// <summary>
        /// Search version read in GetUnitData on each new commercial code and passed to the curve
        /// reads and LoadOldValues.
        /// </summary>
        private string unitVersion;

        /// <summary>
        /// Set from the power_supply key: "4" gives 230, "5" gives 500, and anything else 400. Both
        /// voltages go to the calculator, and unitVolt also goes to the pump lookup.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;

        /// <summary>
        /// Checking when the engine binds to matches, Selection otherwise.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// Set in loadPlumbingData from the pump options; GetUnitData uses them to pick the ESEER
        /// column.
        /// </summary>
        private bool highHeadUserPump;
        private bool highHeadGeoPump;

        /// <summary>
        /// Default outlet for both the heating user side and the recovery exchanger.
        /// </summary>
        private const double PARTIAL_RECOVERY_WATER_OUT = 45;

        /// <summary>
        /// Read from curve "3" at C[1,2,1] on each new commercial code; calc_ModValveDrops divides
        /// the geo flow by it.
        /// </summary>
        private double kvs;
        /// <summary>
        /// Cache key for DS; it stays empty until a full load succeeds, so any other code forces a
        /// reload.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Looked up by the application option. An application missing from the table yields no
        /// valve, which loadEnvelopes handles as null.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Raised by loadEnvelopes when valve "X" sees a low outlet; GetNotes turns it into a
        /// warning.
        /// </summary>
        private bool showValveChange = false;

        /// <summary>
        /// Builds a private engine, so isEngineLinked is false and later calls write commercial
        /// codes into it. BindToMatches is true only for Checking.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "WRL_2";
            selType = sel_type;

            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Uses a shared engine and infers the selection type from it. Being linked, it never
        /// overwrites the engine's commercial code.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = "WRL_2";
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;

            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// The heating geo limits copy the cooling user limits and the heating user limits copy the
        /// cooling geo limits, matching the water-reversible calculator set up in calcWorkingModes.
        /// </summary>
        private void Setup()
        {
            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 22;
            COOLING_GEO_WATER_DT = 5;

            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            PVALVE_WATER_DT_MIN = 5;
            PVALVE_WATER_DT_MAX = 22;
            PVALVE_WATER_DT = 15;

            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = PARTIAL_RECOVERY_WATER_OUT;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 25;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = PARTIAL_RECOVERY_WATER_OUT;
            RECOVERY_WATER_DT_MIN = 5;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;

            showValveChange = false;

            // Entries are keyed by application option; "Z" has none, so its envelopes are never
            // split.
            tValves.Add(new ThermostaticValve("°", 4.0, 1));
            tValves.Add(new ThermostaticValve("X", 4.0, 1));
            tValves.Add(new ThermostaticValve("Y", 4.0, 0));
        }

        /// <summary>
        /// Returns false on a parse error, a data-loading failure, a low recovery inlet, messages
        /// left on the cache, or calculation errors. With CalculateToo false it only loads data and
        /// sets ESEER.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            ISDIAGRAMS txxx;

            // Same code as the cached DS: no reload, only a fresh copy of the cached data.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Any message left on the cached DS aborts the call and is handed to the
                    // caller.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // A new code replaces the cached set and reloads everything; oldComCode is updated
                // last, so after a failure further down the next call loads again.
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                DS.UnitSize = unitConfig.GetKey("size");
                // Stops before any data is loaded; oldComCode is still empty, so the next call
                // retries.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return false;

                unitVersion = unitConfig.ReadDbSearchVersion();

                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out txxx, "3", string.Empty);
                // The valve coefficient is fixed per size and version, so it is read only on a
                // reload.
                kvs = txxx.Curv.C[1, 2, 1];

                switch (unitConfig.GetKey("power_supply"))
                {
                    // For example, power supply "4" rates the unit at 230 V against a 400 V
                    // nominal.
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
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

                // Caricamento dati da database
                if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null, null))
                {
                    // Non-clearable so it survives message clearing and blocks this code until a
                    // new load.
                    DS.Messages.Add(new CalculationMessage { message = eCalcMessages.DataLoading, Clearable = false });
                    return false;
                }

                // Yields "WRL_Big.jpg", or "WRL_Big_SP.jpg" when the technical space holds
                // something.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WRL_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Pumps must be loaded before the ESEER choice below, which reads the high-head
                // flags.
                loadPlumbingData();
                // Set last, so only a complete load is cached.
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                // Recovery "D" with application Y or Z requires a recovery inlet of at least 35:
                // 34.9 fails, while 35 passes with a check note. This runs before the calculation.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else
                            DS.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }
                calcWorkingModes();
            }

            // Column of curve "1": 4 when both pumps are high head, 3 when exactly one is, 2 when
            // pumps exist but neither is, and 1 with no pumps. It runs even when CalculateToo is
            // false.
            if (DS.CalculationRule == CalculationRules.EN14511_2013)
            {
                wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out txxx, "1", string.Empty);
                DS.GeneralData.Cooling.ESEER = 0;
                if (DS.Results.hasPumps())
                {
                    if (highHeadGeoPump & highHeadUserPump)
                        DS.GeneralData.Cooling.ESEER = txxx.Curv.C[1, 2, 4];
                    else if ((highHeadGeoPump & !highHeadUserPump) | (!highHeadGeoPump & highHeadUserPump))
                        DS.GeneralData.Cooling.ESEER = txxx.Curv.C[1, 2, 3];
                    else
                        DS.GeneralData.Cooling.ESEER = txxx.Curv.C[1, 2, 2];
                }
                else
                    DS.GeneralData.Cooling.ESEER = txxx.Curv.C[1, 2, 1];
            }

            // Hands the cached DS back through the ref parameter; errors on it decide the result.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// This unit never reports part-load capability.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// ctrls must hold at least two items: index 0 is the cooling user outlet box and index 1
        /// the cooling geo box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolUsrTwout(ctrls[0]);
            UpdateCoolGeoTwin(ctrls[1]);
        }

        /// <summary>
        /// parameters[0] is required and is passed on as the outlet temperature. A linked engine
        /// holding another code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode, parameters[0]);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns nothing unless both "water_chiller" and "version-standard" were searched.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            var res = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("water_chiller")) return res;
            if (!searchedKeys.Contains("version-standard")) return res;

            var currentConfiguration = unitConfig.GetChosenOptions();
            List<Envelope> cools;

            bool found = false;
            foreach (var size in unitConfig.ReadSizeList())
            {
                // Index 0 of the chosen options is taken to be the size.
                currentConfiguration[0] = size;
                foreach (var vs in unitConfig.GetKeyOptionList("soft_start"))
                {
                    currentConfiguration[unitConfig.GetKeyIndex("soft_start")] = vs;
                    // Reset per soft-start option, so each size and soft-start pair adds at most
                    // one entry: the first application, in option order, that validates and fits.
                    found = false;
                    foreach (var version in unitConfig.GetKeyOptionList("application"))
                    {
                        if (!found)
                        {
                            currentConfiguration[unitConfig.GetKeyIndex("application")] = version;
                            if (unitConfig.CheckConfiguration(currentConfiguration))
                            {
                                cools = loadEnvelopes(currentConfiguration[unitConfig.GetKeyIndex("size")], currentConfiguration[unitConfig.GetKeyIndex("application")], eCalcWhere.Cooling, referenceDS.Results.Cooling.InnerExchanger.OutletTemperature);
                                var heats = loadEnvelopes(currentConfiguration[unitConfig.GetKeyIndex("size")], currentConfiguration[unitConfig.GetKeyIndex("application")], eCalcWhere.Heating, referenceDS.Results.Heating.InnerExchanger.OutletTemperature);

                                // Fits when the cooling envelope's X range holds the cooling user
                                // outlet and the heating envelope's Y range holds the heating
                                // outer outlet.
                                if (cools.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) && heats.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                                {
                                    // The entry's text is the unit name followed by all option
                                    // codes joined without separators.
                                    res.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", currentConfiguration.ToArray())));
                                    found = true;
                                }
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// A zero value means no figure and gives false. The limit scales maxLength by 1000 in
        /// metric mode or by 304.8 (millimetres per foot) otherwise: for example, 6 becomes 6000
        /// and 20 becomes 6096.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int l = DS.GeneralData.Dimensions.B;
            if (l != 0)
            {
                if (MySession.Current.AppSystem.IsMetricLength()) return l > maxLength * 1000;
                else return l > maxLength * 304.8;
            }
            else return false;
        }

        /// <summary>
        /// Returns null until both data and engine exist. Pump names are passed only when the pump
        /// option isn't "°", and the unused pump slots get zeros.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null) return null;

            return GetTechnicalDocument(language, unitConfig, "model", false,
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
                    unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo",
                    DS.Results.Cooling.OuterPumps.Count,
                    DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber,
                    DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity,
                    0,
                    0.0,
                    unitConfig.IsValue("pump_user", "°") ? null : "pump_user",
                    DS.Results.Cooling.InnerPumps.Count,
                    DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber,
                    DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
                    0,
                    0.0,
                    mSystem_converter);
        }

        /// <summary>
        /// Only warnings are produced, and only when warningOnly is set; otherwise the list stays
        /// empty.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var res = new List<PageDocument.Document.baseElement>();
            if (DS == null) return res;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        res.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }
                // Reflects the flag left by the most recent envelope load.
                if (showValveChange) res.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
            }

            return res;
        }

        /// <summary>
        /// Starts from the cooling user range, -8 to 18. Application "Y" lowers the maximum to its
        /// valve's first slicer, and "°" raises the minimum to it; other applications keep the full
        /// range.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double minimum = COOLING_USR_WATER_OUT_MIN;
            double maximum = COOLING_USR_WATER_OUT_MAX;

            double defval = COOLING_USR_WATER_OUT;
            // Rounding to five decimals keeps float noise at a bound from resetting the value.
            double cval = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "Y"))
                maximum = tValves.Find(unitConfig.GetKey("application")).Slicers[0];

            if (unitConfig.IsValue("application", "°"))
                minimum = tValves.Find(unitConfig.GetKey("application")).Slicers[0];

            if (cval < minimum || cval > maximum)
                tbox.value = defval;

            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }

        /// <summary>
        /// Standard limits give a range of 25−22=3 to 55−3=52 with a default of 35−5=30. With geo
        /// option "V" the range is 3 to 55−5=50 and the default 35−15=20.
        /// </summary>
        private void UpdateCoolGeoTwin(control_item tbox)
        {
            double DTmin = COOLING_GEO_WATER_DT_MIN;
            double DTmax = COOLING_GEO_WATER_DT_MAX;
            double DTdef = COOLING_GEO_WATER_DT;
            double cval = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("pump_geo", "V"))
            {
                DTmin = PVALVE_WATER_DT_MIN;
                DTmax = PVALVE_WATER_DT_MAX;
                DTdef = PVALVE_WATER_DT;
            }

            tbox.minimum_value = COOLING_GEO_WATER_OUT_MIN - DTmax;
            tbox.maximum_value = COOLING_GEO_WATER_OUT_MAX - DTmin;

            // An out-of-range value is replaced by the default outlet minus the default DT.
            if (cval < tbox.minimum_value || cval > tbox.maximum_value)
                tbox.value = COOLING_GEO_WATER_OUT - DTdef;
        }

        /// <summary>
        /// Fills the inputs from Setup's defaults and the loaded exchanger data, then runs the
        /// calculator and appends its messages to DS.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater calculator;
            Aldenex.ChillerSelector.WaterToWater.UnitInfo cool = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo heat = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo rec = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();

            // Cleared so that only the envelope loads in this run can raise the warning.
            showValveChange = false;

            // outer exchanger working conditions
            cool.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            // Geo option "V" uses the wider valve DT limits and the larger valve default DT.
            if (unitConfig.IsValue("pump_geo", "V"))
            {
                cool.outer_exchanger.DT = PVALVE_WATER_DT;
                cool.outer_exchanger.DT_min = PVALVE_WATER_DT_MIN;
                cool.outer_exchanger.DT_max = PVALVE_WATER_DT_MAX;
            }
            else
            {
                cool.outer_exchanger.DT = COOLING_GEO_WATER_DT;
                cool.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
                cool.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            }

            cool.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cool.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cool.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            // inner exchanger working conditions
            cool.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cool.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cool.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cool.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cool.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cool.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cool.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            //result coefficients
            cool.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cool.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cool.Capacity = DS.GeneralData.Cooling.Capacity;
            cool.Power = DS.GeneralData.Cooling.Power;
            cool.Current = DS.GeneralData.Cooling.Current;

            // Envelopes
            cool.envelopes = loadEnvelopes(eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);

            // Clears a warning raised by the cooling envelope when cooling is not requested; the
            // heating envelope load below can still raise it.
            if(!DS.Results.Cooling.ToDo)
            {
                showValveChange = false;
            }

            if (DS.Results.Heating.ToDo)
            {
                // Heating reuses all the cooling exchanger settings and the cooling polynomials,
                // changing only the envelopes. When heating isn't requested, heat stays an empty
                // UnitInfo.
                heat = cool.DeepCopy<Aldenex.ChillerSelector.WaterToWater.UnitInfo>();
                heat.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
                heat.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

                heat.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.OutletTemperature);
            }

            if (DS.Results.Recovery.ToDo)
            {
                rec.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                // Power is set to −1 for recovery while only its capacity polynomial is loaded.
                rec.Power = -1;
                rec.Capacity = DS.GeneralData.Recovery.Capacity;

                rec.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                rec.inner_exchanger.DT = RECOVERY_WATER_DT;
                rec.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                rec.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                rec.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                rec.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                rec.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The second and fifth slots are passed as null.
            calculator = new Aldenex.ChillerSelector.WaterToWater(cool, null, heat, rec, null, nominalVolt, unitVolt, DS.CalculationRule);
            calculator.IsWaterReversible = true;
            calculator.SkipStatusOnErrors = SkipStatusOnErrors;
            // The valve drops are added between the raw run and the rules, so the rules see the
            // total geo pressure drop.
            calculator.RunWithoutRules(DS);

            if (unitConfig.IsValue("pump_geo", "V")) calc_ModValveDrops();

            calculator.ApplyCalculationRules(DS);
            DS.Messages.AddRange(calculator.Messages);
        }

        private void calc_ModValveDrops()
        {
            // Squares the flow divided by 1000 and by kvs, then scales by 100. For example, a flow
            // of 5000 with kvs 10 gives (0.5)²×100 = 25, added to the existing drop.
            double newdp = Math.Pow(DS.Results.Cooling.OuterExchanger.Flow / 1000 / kvs, 2) * 100;

            if (newdp < 0) DS.Messages.Add(new CalculationMessage { where = eCalcWhere.Cooling, message = eCalcMessages.PressureDrops });
            DS.Results.Cooling.OuterExchanger.PressureDrops += newdp;
        }

        /// <summary>
        /// Always returns ten coefficients; types without a case return ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] data = new double[10];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    data = new double[] { 0.902236398193969, 0.0232489527594531, 0.00235905783762962, -0.000321317576872779, 0.000499857554645307, -0.000170484693869006, 8.14705787749921E-06, 5.75222866542726E-06, -9.33869701727166E-06, 4.44444444374067E-07 };
                    break;
                case ePolyType.CoolingAbsorbed:
                    data = new double[] { 0.744245616153335, 0.00548970878783969, -0.0121262161455084, -0.000124634989575466, -8.19801270587543E-05, 0.000705318877551126, 2.83191001952812E-06, 2.68071219203435E-06, -3.48312401881429E-07, -4.66666666666763E-06 };
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    data = new double[] { 2196.55421971088, -54.8200892130017, 30.1286218408621, 0.441113926812098, 0.54030612149251, -0.933106575973206, -0.00192901220963573, -0.00382653060181488, -0.00653061224466609, 0.013086419753078 };
                    // The recovery coefficients are divided by 1000 in place.
                    for (int i = 0; i <= 9; i++)
                        data[i] /= 1000;
                    break;
            }
            return data;
        }

        /// <summary>
        /// Loads the pumps, adds their currents to the electrical data, sets the high-head flags
        /// and flags a missing pump match.
        /// </summary>
        private void loadPlumbingData()
        {
            // Returns without loading when the user pump is "°" and the geo pump is "°" or "V".
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", new[] { "°", "V" })) return;

            DS.Results.Cooling.InnerPumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), "°", null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), "°", null, unitConfig.GetKey("pump_geo"), unitVolt);

            // Deep copies let heating results change without touching the cooling pump lists.
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            // Each pump's maximum input current is added only to a positive FLA or LRA, so a zero
            // stays zero. Only the cooling lists are counted, so each pump counts once.
            foreach (var p in DS.Results.Cooling.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
            }
            foreach (var p in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
            }

            highHeadGeoPump = false;
            highHeadUserPump = false;
            // The user pump is high head for option "N" and the geo pump for "U" or "I".
            if (unitConfig.GetKey("pump_user") == "N") highHeadUserPump = true;
            if (unitConfig.GetKey("pump_geo") == "U" | unitConfig.GetKey("pump_geo") == "I") highHeadGeoPump = true;

            // Non-clearable, so a cached DS carrying it makes later same-code calls return false.
            if (!DS.Results.hasPumps()) DS.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Uses the engine's current size and application.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode, double outletTemperature)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode, outletTemperature);
        }

        /// <summary>
        /// The unitVersion parameter receives the application option, which selects the valve.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode, double outletTemperature)
        {
            List<Envelope> r = new List<Envelope>();
            Envelope tmp;

            ThermostaticValve tValve = tValves.Find(unitVersion);

            tmp = new Envelope();
            // Compares size codes as strings, so "600" takes the first envelope and "450" the
            // second.
            if (string.Compare(unitSize, "550") >= 0)
            {
                // The X span −8 to 18 matches the user outlet limits and the Y span 25 to 55 the
                // geo outlet limits. The larger sizes have a (−3, 55) corner instead of (0, 55).
                tmp.Add(-8.0f, 25.0f);
                tmp.Add(-8.0f, 44.0f);
                tmp.Add(-3.0f, 55.0f);
                tmp.Add(18.0f, 55.0f);
                tmp.Add(18.0f, 35.0f);
                tmp.Add(10.0f, 25.0f);
            }
            else
            {
                tmp.Add(-8.0f, 25.0f);
                tmp.Add(-8.0f, 44.0f);
                tmp.Add(0.0f, 55.0f);
                tmp.Add(18.0f, 55.0f);
                tmp.Add(18.0f, 35.0f);
                tmp.Add(10.0f, 25.0f);
            }
            tmp.Type = Envelope.EnvelopeType.Standard;

            // With valve "X", an outlet below its slicer draws the whole envelope dashed and
            // unfilled and turns on the valve-change warning, without splitting it; the check is
            // skipped while no unit data are loaded. An application with no valve (e.g. "Z")
            // keeps the whole envelope.
            if (tValve != null && tValve.Name == "X" && DS != null)
            {
                if (outletTemperature < tValve.Slicers[0])
                {
                    tmp.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                    tmp.Fill = false;
                    showValveChange = true;
                }
                else
                {
                    tmp.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
                }
            }
            else if (tValve != null)
            {
                tmp.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
            }

            // A single envelope is returned, tagged with the operation mode.
            r.Add(tmp, operationMode);
            return r;
        }
    }
}
