/*
 * Turns a commercial code for a water-to-water unit that both cools and heats into loaded
 * catalogue data, calculated operating points, part-load tables and an IPLV value. One of the two
 * Init overloads must run first. Each sets unitCode, the configuration engine and the selection
 * type, then calls Setup to fill the default water limits that calcWorkingModes reads later.
 * GetUnitData is the main entry. It loads data when the code differs from the cached one, runs
 * calcWorkingModes and derives the working weight. The result stays in the shared DS, which
 * IsTooLong, TechnicalDocument and GetNotes read afterwards. When the engine comes from outside,
 * its commercial code is never written here; otherwise several methods reassign it before reading
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using zentaVio;

namespace Selection.water_to_water
{
    /// <summary>
    /// All limits set in Setup are in the same units as the DS result temperatures they are
    /// compared with and copied into.
    /// </summary>
    class WFG_1703_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data currently sits in DS. An empty value means nothing is cached,
        /// so the next GetUnitData call goes down the loading branch.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set to 400 on every load and passed, together with nominalVolt, to the WaterToWater
        /// calculator as its voltage arguments.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Derived from the caller's selection type or, in the engine overload, from the engine's
        /// BindToMatches flag.
        /// </summary>
        private Generic.eSelectionType selType;
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Removes every ".UE" occurrence, so "ABC.UE" becomes "ABC" for the database lookups
            // that use unitCode, while the engine below still receives the unmodified unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // Only the Checking selection type binds to matches; the engine overload maps this
            // flag back the other way.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // False means this instance owns the engine, so GetUnitData, PolynomialSearchKeys and
            // GetEnvelopes may overwrite its commercial code.
            isEngineLinked = false;

            Setup();
        }

        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // Inverse of the mapping in the other overload: a bound engine means Checking, any
            // other engine means Selection.
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            // The engine belongs to the caller, so methods of this class read its current
            // commercial code and never assign one.
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Fills the water limits and unit info. It needs no loaded data, which lets both Init
        /// overloads call it last.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            // Outer (geo) side in cooling: outlet 20 to 50, default 35, and thermal step 3 to 20,
            // default 5.
            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 50;
            COOLING_GEO_WATER_OUT     = 35;
            COOLING_GEO_WATER_DT_MIN  = 3;
            COOLING_GEO_WATER_DT_MAX  = 20;
            COOLING_GEO_WATER_DT      = 5;

            // User side in cooling: outlet 0 to 16, default 7, and thermal step 3 to 10, default
            // 5.
            COOLING_USR_WATER_OUT_MIN = 0;
            COOLING_USR_WATER_OUT_MAX = 16;
            COOLING_USR_WATER_OUT     = 7;
            COOLING_USR_WATER_DT_MIN  = 3;
            COOLING_USR_WATER_DT_MAX  = 10;
            COOLING_USR_WATER_DT      = 5;

            // In heating the geo side takes the user-side cooling limits, and the user side below
            // takes the geo-side cooling limits. The cooling assignments above must therefore come
            // first, or these copies would read unset values. Only the defaults (7/3 here, 45/5
            // below) differ.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT     = 7;
            HEATING_GEO_WATER_DT_MIN  = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX  = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT      = 3;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT     = 45;
            HEATING_USR_WATER_DT_MIN  = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX  = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT      = 5;

            // Marks the unit as water-condensed and cooling-plus-heating, with no gas reversal;
            // calcWorkingModes instead sets IsWaterReversible on the calculator.
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Returns true when DS ends without errors. unitDS receives DS in both branches, so the
        /// caller always sees the loaded and calculated data. With CalculateToo false, only loading
        /// and the weight step run.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last completed load: the catalogue data in DS is reused and only
            // the commercial code and calculation inputs are refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Exchanges data between the caller's object and DS through
                    // ClearAndCopyDataButKeepingPumps. If DS then carries any messages, they are
                    // handed to the caller and the call fails before any calculation.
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
                // Loading branch: DS takes the caller's value, and every later step writes into
                // it.
                DS = unitDS;
                // The code is stored only once the data has loaded. After a parsing or load error,
                // a later call with the same code loads again rather than taking the cached branch
                // above.
                oldComCode = string.Empty;
                if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;
                // The size key is read only after the commercial code has been assigned, because
                // GetKey answers from the engine's current code.
                DS.UnitSize = unitConfig.GetKey("size");

                // A parsing error stops the load before ClearData. DS keeps whatever the caller
                // passed in, and oldComCode stays empty.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return false;
                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                unitVolt = 400;

                // Nominal and actual voltage are equal, so the calculator sees no voltage
                // difference for this family.
                nominalVolt = unitVolt;

                // The heat-recovery key is passed as an empty string when its value is "°" and as
                // the key otherwise; the next argument always passes the raw key. A false result
                // leaves oldComCode empty, so the next call loads again.
                if (!DS.LoadValues(
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    string.Empty, unitConfig.GetKey("setup"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("setup"), unitConfig.GetKey("heat_recovery")),
                    unitConfig.GetKey("version"))) return false;

                // ESEER is index 0 of the generic diagram row (see GetEfficiencyRatio).
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                // Sizes up to "6412" use the small drawing and larger ones the big drawing. "_SP"
                // is appended when the technical space is not empty, for example
                // "WF_Small_SP.jpg".
                if (unitConfig.IsSizeEqualToOrLessThan("6412"))
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // Reached only after every loading step succeeded, so only complete loads are
                // cached.
                oldComCode = unitDS.CommercialCode;
            }
            // Runs after either branch, so a cached unit is recalculated with the caller's current
            // conditions.
            if (CalculateToo) calcWorkingModes();
            // Working weight is filled only when empty weight and both exchanger contents are
            // positive. The contents are truncated by the int casts: 1000 + 20.7 + 15.2 gives
            // 1035.
            if (DS.GeneralData.Weight_empty > 0 &&
                DS.GeneralData.OuterExchanger.Content > 0 &&
                DS.GeneralData.InnerExchanger.Content > 0)
            {
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
                // For any heat-recovery value other than "°", the recovery exchanger's content is
                // also needed. If it is zero, the working weight is reset to 0 rather than left as
                // a partial sum.
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (DS.GeneralData.RecoveryExchanger.Content == 0) DS.GeneralData.Weight_working = 0;
                    else DS.GeneralData.Weight_working += (int)DS.GeneralData.RecoveryExchanger.Content;
                }
            }

            unitDS = DS;
            return !unitDS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the (model, version) pair that identifies polynomial and part-load tables. A
        /// pair of empty strings comes back when the class is not initialised or the code fails to
        /// parse. When the engine is owned here, the call also moves the engine to commercialCode,
        /// which affects every later GetKey.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            var model = unitConfig.GetKey("model");
            var version = unitConfig.GetKey("version");

            return Tuple.Create(model, version);
        }

        /// <summary>
        /// With an owned engine, the code is assigned first, so the local envelopes are always
        /// used. With a linked engine, local envelopes are used only if the caller's code equals
        /// the engine's; otherwise the base implementation answers.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists (unit code, full name) pairs for every size and version row within the asked
        /// capacity window whose configuration the engine accepts. It returns an empty list when
        /// "water_chiller" is not searched, when no version key matches, or when no row is found.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS)
        {
            var res = new List<Tuple<string, string>>();
            DataTable rangeData;
            var series = new List<string>();
            var versions = new List<string>();
            var coolingRange = new Tuple<int, int>(0, 0);
            var heatingRange = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("water_chiller")) return res;
            // Version keys map to version codes, and the low-noise keys map separately to setup
            // codes. For example, {"water_chiller", "version-lownoise-highefficiency"} gives
            // versions ["A"] and series ["L"].
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-lownoise-standard")) versions.Add("°");
            if (searchedKeys.Contains("version-highefficiency") || searchedKeys.Contains("version-lownoise-highefficiency")) versions.Add("A");

            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency")) series.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency")) series.Add("L");

            // Window is the asked capacity minus and plus its tolerance percent. It stays (0, 0)
            // when no capacity is asked in that mode.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) coolingRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            if (referenceDS.Results.Heating.Capacity_Asked > 0) heatingRange = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100), referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));

            rangeData = Generic.FindUnitRange(unitCode, versions.ToArray(), coolingRange, heatingRange);
            if (rangeData == null || rangeData.Rows.Count == 0) return res;

            // One options array is reused for every row and series: size at index 0, then version
            // and setup at their key indexes. Other options keep the engine's chosen values. Each
            // accepted combination is named by the unit name followed by all option values joined.
            var units = unitConfig.GetChosenOptions();
            foreach (DataRow row in rangeData.Rows)
            {
                units[0] = row["Size"].ToString();
                units[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
                foreach (var s in series)
                {
                    units[unitConfig.GetKeyIndex("setup")] = s;
                    if (unitConfig.CheckConfiguration(units)) res.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", units.ToArray())));
                }
            }

            return res;
        }

        /// <summary>
        /// Length comes from dimension C, or from B for sizes up to "6412", matching the small
        /// drawing choice. A zero length is treated as unknown and never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            var length = DS.GeneralData.Dimensions.C;
            if (unitConfig.IsSizeEqualToOrLessThan("6412")) length = DS.GeneralData.Dimensions.B;

            if (length == 0) return false;
            // maxLength is scaled by 1000 for metric systems and by 304.8 otherwise, the
            // millimetres in a metre and in a foot. For example, 3 becomes 3000 metric or 914.4
            // imperial.
            if (MySession.Current.AppSystem.IsMetricLength()) return length > maxLength * 1000;
            return length > maxLength * 304.8;
        }

        /// <summary>
        /// Builds the technical text from the last calculated results in DS. It returns null until
        /// DS and the engine exist.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null) return null;

            return Generic.GetTechnicalDocument(language,
                unitConfig, "model", false, DS.Results.Cooling.Capacity,
                DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity,
                DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                null, 0, 0, 0, 0, 0,
                null, 0, 0, 0, 0, 0, mSystem_converter);
        }

        /// <summary>
        /// Gives notes only in warning mode; with warningOnly false the list is always empty.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var res = new List<PageDocument.Document.baseElement>();
            if (DS == null) return res;

            if (warningOnly == true)
            {
                // The valve alert is added once if either requested mode has an inner outlet below
                // 4.
                if (
                    (DS.Results.Cooling.ToDo && DS.Results.Cooling.InnerExchanger.OutletTemperature < 4) ||
                    (DS.Results.Heating.ToDo && DS.Results.Heating.InnerExchanger.OutletTemperature < 4)
                   ) res.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
            }

            return res;
        }

        #region | Local |

        /// <summary>
        /// Builds the calculator inputs from DS and the Setup limits, runs the full-load
        /// calculation, then the part-load tables and IPLV. DS must already hold loaded data and
        /// the requested conditions, because the polynomials are chosen from DS result
        /// temperatures.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater machine;
            var cooling_data = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            var heating_data = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            var recovery_data = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            // Passed as the flow ratio to every part-load call below and never changed.
            double nominalQ = 1;

            //
            // Cooling
            cooling_data.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            // In cooling, the outer exchanger takes the geo limits and the inner one the user
            // limits, with flow limits and K coefficients from the catalogue data.
            cooling_data.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            cooling_data.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            cooling_data.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            cooling_data.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cooling_data.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cooling_data.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            cooling_data.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cooling_data.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cooling_data.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cooling_data.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cooling_data.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cooling_data.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cooling_data.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            cooling_data.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling_data.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            cooling_data.Capacity = DS.GeneralData.Cooling.Capacity;
            cooling_data.Power = DS.GeneralData.Cooling.Power;
            cooling_data.Current = DS.GeneralData.Cooling.Current;

            // Cooling envelopes are loaded in cooling use; loadEnvelopes always takes cooling as
            // the source.
            cooling_data.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            //
            // Heating
            if (DS.Results.Heating.ToDo)
            {
                // When heating is not requested, heating_data stays a fresh, empty UnitInfo. When
                // it is, heating starts as a deep copy of cooling, keeping the cooling exchanger
                // setpoints and limits, and only the polynomials and envelopes are replaced.
                heating_data = cooling_data.DeepCopy();

                heating_data.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
                heating_data.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);

                heating_data.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

                // When heating is asked at exactly outer 45 with step 5, inner 7 with step 3 and
                // no glycol on either side, the inner exchanger flow limits are replaced by NaN.
                if (DS.Results.Heating.OuterExchanger.OutletTemperature == HEATING_USR_WATER_OUT &&
                    DS.Results.Heating.OuterExchanger.ThermalStep == HEATING_USR_WATER_DT &&
                    DS.Results.Heating.OuterExchanger.Glycol == 0 &&
                    DS.Results.Heating.InnerExchanger.OutletTemperature == 7 &&
                    DS.Results.Heating.InnerExchanger.ThermalStep == 3 &&
                    DS.Results.Heating.InnerExchanger.Glycol == 0)
                {
                    heating_data.inner_exchanger.Qmin = double.NaN;
                    heating_data.inner_exchanger.Qmax = double.NaN;
                }
            }

            //
            // Recovery
            if (DS.Results.Recovery.ToDo)
            {
                // Heat-recovery value "D" selects the partial-recovery polynomial, no reversed
                // polynomial and a power of -1. Any other value selects the total-recovery
                // polynomial with the reversed flag.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery_data.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    recovery_data.hasReversedPolinomial = false;
                    recovery_data.Power = -1;
                }
                else
                {
                    recovery_data.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    recovery_data.hasReversedPolinomial = true;
                }

                recovery_data.Capacity = DS.GeneralData.Recovery.Capacity;

                // Only the recovery inner exchanger is configured. Its setpoints come from the
                // RECOVERY_ values, which Setup does not assign.
                recovery_data.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery_data.inner_exchanger.DT = RECOVERY_WATER_DT;
                recovery_data.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recovery_data.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recovery_data.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery_data.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery_data.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Runs with the cooling, heating and recovery inputs and the two 400 V values. The
            // calculator writes its results into DS, and its messages are appended to DS.Messages.
            machine = new Aldenex.ChillerSelector.WaterToWater(cooling_data, null, heating_data, recovery_data, null, nominalVolt, unitVolt, DS.CalculationRule);
            machine.IsWaterReversible = true;
            machine.SkipStatusOnErrors = SkipStatusOnErrors;
            machine.Run(DS);
            DS.Messages.AddRange(machine.Messages);

            // Nominal-only mode stops here, so part-load data and IPLV are not recalculated.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.CalcNominal) return;

            //
            // Calculate PartLoad
            var p = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The keys are fetched once in cooling mode and reused for heating. Each energy
            // analysis runs only when its mode succeeded and part-load data exists for the size
            // and keys.
            if (DS.Results.Cooling.Status &&
                Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), p.Item1, p.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling))
                machine.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, p.Item1, p.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, nominalQ);

            if (DS.Results.Heating.Status &&
                Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), p.Item1, p.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating))
                machine.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, p.Item1, p.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, nominalQ);

            // Row 0 of the part-load table receives the actual full-load water flows, temperatures
            // and steps before part_load.Calculate runs, so the table starts from the calculated
            // operating point.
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

                var lowTemperatureCondenser = false;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), p.Item1, p.Item2,
                    DS.Results.Cooling.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out lowTemperatureCondenser,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, nominalQ, null, null,
                    true, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, DS.CalculationRule);

                // A 100% first row is overwritten with the full-load capacity, power and
                // efficiency, so it matches the main result exactly.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // The low-temperature flag set by part_load.Calculate is reported as a cooling
                // message.
                if (lowTemperatureCondenser) DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
            }

            // Mirrors the cooling block. Row 0's EER field here receives the heating COP.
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

                var lowTemperatureCondenser = false;
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), p.Item1, p.Item2,
                    DS.Results.Heating.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                    HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, out lowTemperatureCondenser,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, nominalQ, null, null,
                    true, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, DS.CalculationRule);

                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }
                if (lowTemperatureCondenser) DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
            }

            // IPLV is computed whenever the run is not nominal-only, even if cooling failed. The
            // pumps are passed as DeepCopy() results rather than the DS pump objects themselves.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), p.Item1, p.Item2,
                DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, Generic.AHRI_RULE_FOR_50HZ);
        }

        #region | private rigions |

        /// <summary>
        /// Picks the polynomial table for one quantity. The outlet temperature argument is computed
        /// from the matching exchanger's requested inlet, outlet and step. Search keys always use
        /// cooling mode.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            var p = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            double t1;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                case Generic.ePolyType.PartialRecoveryCapacity:
                    t1 = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                        COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;

                // Heating types are looked up as their cooling counterparts, so heating uses the
                // same tables, evaluated at a temperature derived from the heating outer
                // exchanger.
                case Generic.ePolyType.HeatingCapacity:
                    unitType = Generic.ePolyType.CoolingCapacity;
                    t1 = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                        HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;

                case Generic.ePolyType.HeatingAbsorbed:
                    unitType = Generic.ePolyType.CoolingAbsorbed;
                    t1 = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                        HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;

                case Generic.ePolyType.TotalRecoveryCapacity:
                    t1 = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature,
                        RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;

                // Any other type is passed through unchanged with NaN as the temperature.
                default:
                    t1 = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), p.Item1, p.Item2, unitType, 0, t1);
        }

        /// <summary>
        /// Always loads envelopes defined for cooling, returned for the requested use, for the
        /// current size and with an empty version.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere useAs) => Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, Generic.eCalcWhere.Cooling, useAs);

        /// <summary>
        /// Load the outer and inner water EER || EER_floating
        /// </summary>
        /// <param name="type">type = 0 outer water eer || type = 1 inner water eer_floating</param>
        /// <returns></returns>
        private double GetEfficiencyRatio(int type) => Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        #endregion

        #endregion
    }
}
