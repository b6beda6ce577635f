/*
 * Models a cooling-only, water-condensed chiller for the selection engine: it binds a
 * configuration engine, loads catalogue data for a commercial code, and runs the performance,
 * part-load and IPLV calculations. Init stores or creates the engine and calls Setup, which fixes
 * the setpoint ranges; GetUnitData must then be called to fill the cached DS that the calculation,
 * envelope, note and document methods read. GetUnitData reads the database again only when the
 * commercial code differs from the cached one, and otherwise reuses DS. Polynomial keys, envelopes
 * and efficiency data are all looked up by the engine's size and model keys, so they follow
 * whatever code the engine holds at the time of the call.
 */
#region Using directives

using Aldenex.Configurator;

using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using PageDocument.Charting;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static zentaVio.Generic;

#endregion


#region using alias

using control_item = Aldenex.ChillerSelector.Calculator.control_item;
using Envelope = Aldenex.ChillerSelector.Calculator.Envelope;
using partLoad = Aldenex.ChillerSelector.partLoad;
using pumpData = Aldenex.ChillerSelector.pumpData;
using sWWchiller = Aldenex.ChillerSelector.Calculator.sWWchiller;
using UnitInfo = Aldenex.ChillerSelector.WaterToWater.UnitInfo;
using WaterToWater = Aldenex.ChillerSelector.WaterToWater;

#endregion

namespace Selection.water_to_water
{
    /// <summary>
    /// Keeps one cached sWWchiller (DS) per instance, shared by every calculation method. Methods
    /// that receive a commercial code push it into the engine only when the engine is owned here
    /// (isEngineLinked false); a linked engine keeps its own code.
    /// </summary>
    class WMG_1603_CO : _Base
    {
        #region common variables

        /// <summary>
        /// Supply voltages are fixed to 400 by GetUnitData on each reload and passed to
        /// WaterToWater as nominal and unit voltage.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking mode sets BindToMatches on an owned engine and makes UpdateCoolGeoTwout take
        /// its upper limit from the envelopes.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Commercial code that DS was last loaded for. It stays empty until a load succeeds, so a
        /// failed load is retried on the next call.
        /// </summary>
        private string oldComCode = string.Empty;

        #endregion

        #region Initializers functions

        /// <summary>
        /// default initializer 
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");           //  remove .UE on WMG 1604
            selType = sel_type;

            // The engine built here is owned by this instance, so later calls may overwrite its
            // CommercialCode.
            unitConfig = new ConfigEngine(unit_code);
            // BindToMatches is true only for Checking; Selection gives false.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking ? true : false;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an external engine: isEngineLinked true stops every method here from changing its
        /// commercial code, and the selection type is derived back from BindToMatches.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");     //  remove .UE on WMG 1604
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Both Init overloads end here, so the limits and UnitInfo flags below are in place before
        /// any calculation.
        /// </summary>
        private void Setup()
        {
            // A fresh partLoad is created on each Init, so no part-load state carries over from a
            // previous unit.
            part_load = new partLoad();

            //  setup values for the 2 temperature inputs fo the unit
            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;

            // Each setpoint has a minimum, maximum and default; for example the outer outlet runs
            // from 20 to 55 with default 35, and the user outlet from 5 to 20 with default 7.
            // calcWorkingModes copies these into UnitInfo, and UpdateCoolGeoTwout uses the outer
            // values to bound the UI control.
            COOLING_USR_WATER_OUT_MIN = 5;
            COOLING_USR_WATER_OUT_MAX = 20;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            //  update unit_info with WMG-1603 data
            UnitInfo.Family = Families.WaterCondensed;
            // Marks the unit as cooling only with no gas reversal, matching calcWorkingModes,
            // which computes only the cooling mode.
            UnitInfo.Type = Types.CoolingOnly;
            UnitInfo.IsGasReversible = false;
        }
        #endregion

        #region Calculation functions
        /// <summary>
        /// Returns true when DS carries no error messages. On a new commercial code it loads
        /// catalogue data into the caller's object, which then becomes DS; on a repeated code it
        /// reuses DS. In both cases it calculates when CalculateToo is set, and it always writes DS
        /// back into unitDS.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Repeated code: the database is not read again. An owned engine is still given the
            // code, because other methods may have pointed it at a different one in the meantime.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // The caller's object and the cached DS are brought in line before
                    // calculating. Messages are checked right away so that a failing copy returns
                    // false before any calculation runs.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    //  check for errors messages
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // New commercial code: the caller's object becomes the cache, and oldComCode is
                // updated once loading has succeeded, so the next call with this code takes the
                // cached branch.
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }
                // The size key is read after the code is set; a parse failure is detected on the
                // next line and returns false with oldComCode still empty.
                DS.UnitSize = unitConfig.GetKey("size");

                //  something went wrong on unit_config.commercial_code setter
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                //  Clear values in DS before LoadValues
                DS.ClearData();

                //  Set Italy and ForeignMarket rates
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                //  define electrics
                nominalVolt = 400;
                // Both voltages are equal, so WaterToWater gets no voltage mismatch between
                // nominal and supplied values.
                unitVolt = 400;

                //  retrieve data from database
                if (!DS.LoadValues(unitConfig.GetKey("model"),
                                   unitConfig.GetKey("model"),
                                   unitConfig.GetKey("model"),
                                   string.Empty,
                                   string.Empty,
                                   unitConfig.GetKey("model"),
                                   unitConfig.GetKey("model"),
                                   BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                   BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                   unitConfig.GetKey("model"),
                                   false))
                {
                    // A failed load leaves oldComCode empty, so a later call with the same code
                    // loads again.
                    return false;
                }

                //  update ESEER value
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                //  define drawing name
                DS.GeneralData.Dimensions.DrawingName = $"WMX{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                // Only now does the cache key match, after loading, ESEER and the drawing name
                // have all been set; the drawing is "WMX_SP.jpg" when the technical space is not
                // empty and "WMX.jpg" otherwise.
                oldComCode = unitDS.CommercialCode;
            }

            //  perform work operations
            if (CalculateToo)
                calcWorkingModes();

            //  update full load weight
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;

            // Working weight is updated above only when empty weight and both exchanger contents
            // are positive; the contents are truncated to int, so 1200 + 30.4 + 25.9 gives 1255.
            unitDS = DS;
            // The result reflects messages added by loading and by calcWorkingModes, not only
            // those raised in this call.
            return !DS.Messages.HasErrors();
        }

        #endregion

        #region Polynomial stuffs

        /// <summary>
        /// Gives the part-load polynomial keys as (package, version): the package is always "°" and
        /// the version is the engine's model key. The mode argument is not read.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // An instance that has not been initialised gives two empty keys instead of throwing.
            if (unitCode == null || unitConfig == null)
                return Tuple.Create<string, string>(string.Empty, string.Empty);

            // For an owned engine this call changes the engine's commercial code as a side effect;
            // a code that does not parse gives empty keys.
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                //  something went wrong on unit_config.commercial_code setter
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create<string, string>(string.Empty, string.Empty);
            }

            string package = "°";
            string version = unitConfig.GetKey("model");

            return new Tuple<string, string>(package, version);

        }

        #endregion

        #region unit_config related methods / functions

        //  update options on main UI control
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // Only the first control is handled, so ctrls must hold at least one item, the
            // outer-exchanger outlet temperature box.
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolGeoTwout(ctrls[0]);
        }

        /// <summary>
        /// Returns the styled envelopes of this unit when the engine ends up on the requested code,
        /// and otherwise falls back to the base class.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // With a linked engine the code is never set here, so a request for a code other than
            // the engine's own goes to the base implementation.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes();
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists (unit code, full name) for each catalogue row and setup key that the engine
        /// accepts, or an empty list when the search keys do not ask for this family.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(
            List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            DataTable dtAvailable;
            //  define model keys to search
            List<string> modelKeys = new List<string>();
            // Package keys sent to the database range search; the setup keys collected below are
            // tried separately for each row.
            List<string> packageKeys = new List<string> { "A", "U" };
            Tuple<int, int> capacityHeatingRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> capacityCoolingRange = new Tuple<int, int>(0, 0);

            // The family key must be present, and at least one of the two version keys must add a
            // setup key, or nothing is searched.
            if (!searchedKeys.Contains("water_chiller"))
                return result;

            if (searchedKeys.Contains("version-highefficiency"))
                modelKeys.Add("°");

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                modelKeys.Add("L");

            if (modelKeys.Count == 0) return result;

            //  calculate capacity ranges to search the right unit
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacityCoolingRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            // A requested capacity of zero leaves its range at (0, 0), and that pair is still
            // passed to FindUnitRange.
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                capacityHeatingRange = new Tuple<int, int>(
                    referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));

            //  query the db searching for the units that answer the given parameters
            dtAvailable = Generic.FindUnitRange(unitCode, packageKeys.ToArray(), capacityCoolingRange, capacityHeatingRange);

            //  stop if no row found
            if (dtAvailable == null || dtAvailable.Rows.Count == 0)
                return result;

            //  execute a loop to check the combinations
            List<string> configuration = unitConfig.GetChosenOptions();
            // configuration is a single list changed in place for each row and setup key, so every
            // CheckConfiguration call sees only the slots set just before it, plus the options
            // that were already chosen.
            foreach (DataRow row in dtAvailable.Rows)
            {
                // Slot 0 takes the row's size, and the model slot takes the row's version, located
                // through GetKeyIndex.
                configuration[0] = row["Size"].ToString();
                configuration[unitConfig.GetKeyIndex("model")] = row["Version"].ToString();

                foreach (string model in modelKeys)
                {
                    configuration[unitConfig.GetKeyIndex("setup")] = model;

                    // Accepted combinations are named by joining the options with no separator, so
                    // size 12, version A and setup L give UnitName followed by "12AL".
                    if (unitConfig.CheckConfiguration(configuration))
                        result.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configuration.ToArray())));
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Dimension C of DS is compared with a limit given in metres or feet; a C of 0 is treated
        /// as unknown and never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int Dim_C = DS.GeneralData.Dimensions.C;

            if (Dim_C == 0)
                return false;

            // C is in millimetres: a limit of 12 allows 12000 in metric and 12 × 304.8 = 3657.6 in
            // imperial units.
            if (MySession.Current.AppSystem.IsMetricLength())
                return Dim_C > maxLength * 1000;
            else
                return Dim_C > maxLength * 304.8;
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Needs GetUnitData to have filled DS; otherwise no document is built.
            if (DS == null || unitConfig == null)
                return null;

            return Generic.GetTechnicalDocument(language, unitConfig,
                "model",
                false,
                DS.Results.Cooling.Capacity,
                DS.Results.Cooling.OuterExchanger.InletTemperature,
                DS.Results.Cooling.OuterExchanger.OutletTemperature,
                DS.Results.Cooling.InnerExchanger.InletTemperature,
                DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber,
                DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.OuterExchanger.Connections(),
                DS.GeneralData.InnerExchanger.Connections(),
                mSystem_converter);
        }

        /// <summary>
        /// Return a list of notes in string type for the current selection. 
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> result = new List<baseElement>();

            // With no cached data there are no notes.
            if (DS == null)
                return result;

            //  verify that glycol presence on exchanger it's <= 20%
            if (warningOnly && DS.Results.Cooling.InnerExchanger.Glycol > 20)
                result.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));

            // Only the glycol warning exists here, and it is added only when warningOnly is true
            // and the inner-exchanger glycol exceeds 20%.
            return result;
        }

        #region private methods

        /// <summary>
        /// update cooling, outervalue by means of Cooling_Geo limits
        /// </summary>
        /// <param name="tbox"></param>
        private void UpdateCoolGeoTwout(control_item tbox)
        {
            // Range and fallback come from the outer-exchanger outlet limits set in Setup.
            double minimum = COOLING_GEO_WATER_OUT_MIN;
            double maximum = COOLING_GEO_WATER_OUT_MAX;
            double value = COOLING_GEO_WATER_OUT;
            // Rounding to five decimals keeps floating-point noise at a limit, such as 55.0000001,
            // from being treated as out of range.
            double input = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                // In Checking mode the upper limit becomes the highest Y of any envelope,
                // replacing 55.
                maximum = loadEnvelopes().Max(envelope => envelope.MaxY());
            }

            // An out-of-range input is replaced by the default, so 60 with a maximum of 55 becomes
            // 35, not 55.
            if (input < minimum || input > maximum)
                tbox.value = value;

            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }

        /// <summary>
        /// Runs the full-load cooling calculation into DS and then, unless part load is disabled,
        /// the part-load points and IPLV. Every message is added to DS.Messages, where GetUnitData
        /// reads them.
        /// </summary>
        private void calcWorkingModes()
        {
            UnitInfo uinfo = new UnitInfo();
            WaterToWater wWater;
            // An exponent of 1 is passed unchanged to the target-capacity, energy-analysis and
            // part-load routines.
            double capacity_exponent = 1;

            //  Cooling
            uinfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            uinfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            uinfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            uinfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            uinfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            uinfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            uinfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            uinfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            uinfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            uinfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            uinfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            uinfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            uinfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            uinfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // Polynomials are loaded before wWater.Run, so loadPolyData reads the DS exchanger
            // results as they stand before this run.
            uinfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            uinfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            uinfo.Capacity = DS.GeneralData.Cooling.Capacity;
            uinfo.Power = DS.GeneralData.Cooling.Power;
            uinfo.Current = DS.GeneralData.Cooling.Current;
            uinfo.envelopes = loadEnvelopes();

            // The four null arguments leave any optional inputs of WaterToWater unset; only the
            // cooling UnitInfo built above is supplied.
            wWater = new WaterToWater(uinfo, null, null, null, null,
                                      nominalVolt, unitVolt, DS.CalculationRule);
            wWater.SkipStatusOnErrors = SkipStatusOnErrors;
            wWater.Run(DS);

            // Target capacity is solved after the plain run, with the same "°"/model keys that
            // PolynomialSearchKeys returns and the minimum outer outlet as its limit.
            wWater.Calculate_TargetCapacity(selType, DS, "°", unitConfig.GetKey("model"), COOLING_GEO_WATER_OUT_MIN, capacity_exponent);

            // Messages from the calculator are merged before the part-load steps, which may add
            // more of their own.
            DS.Messages.AddRange(wWater.Messages);

            //  part load processing

            //  retrieve partload polynomial keys
            Tuple<string, string> polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            //  skip partload calc only if DesignMode explictly requests to
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.NoPartLoad)
                return;

            // The energy analysis runs only for a valid result with no requested capacity, and
            // only when the catalogue supports modulating part load for this size and set of keys.
            if (DS.Results.Cooling.Status && DS.Results.Cooling.Capacity_Asked == 0)
            {
                //  check if partload calculation is modulating
                if (partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, partLoad.OperatingMode.Cooling))
                {
                    wWater.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                                                            COOLING_GEO_WATER_OUT_MIN, 1, true);
                }
            }

            //  further details
            if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
            {
                //  update outer values w/ the ones coming from plain calculation
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                // Row 0 is overwritten with the full-load exchanger flows and temperatures, so the
                // part-load calculation starts from the same water conditions as the main result.
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;

                //  update inner values w/ the ones coming from plain calculation
                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

                //  define string outputs
                bool LowTemperature = false;

                // With no requested capacity the standard part-load steps are computed; otherwise
                // they are computed around the obtained capacity and its tolerance.
                if (DS.Results.Cooling.Capacity_Asked == 0)
                {
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                                        DS.Results.Cooling.PartLoadData,
                                        DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                                        COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                                        COOLING_GEO_WATER_OUT_MIN, out LowTemperature,
                                        DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                                        DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                        capacity_exponent, null, null, true, partLoad.OperatingMode.Cooling,
                                        DS.CalculationRule);
                }
                else
                {
                    part_load.CalculateWithTargetCapacity(
                                        DS.Results.Cooling.Capacity_Asked_Tolerance, DS.Results.Cooling.Capacity,
                                        unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                                        DS.Results.Cooling.PartLoadData,
                                        DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                                        COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                                        COOLING_GEO_WATER_OUT_MIN, out LowTemperature,
                                        DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                                        DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                        capacity_exponent, null, null, true, partLoad.OperatingMode.Cooling,
                                        DS.CalculationRule);
                }

                //  if the resulting load is 100%, it's equal to the main UI capacity results
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // A 100% row is replaced by the main results, so the table and the UI show the
                    // same capacity, power and EER.
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                //  check if partload point has reached low temparature working limit on external condenser
                if (LowTemperature)
                    DS.Messages.Add(new CalculationMessage
                    {
                        where = eCalcWhere.Cooling,
                        message = eCalcMessages.PartLoadLowTemperature_Condenser,
                    });

                //  check if the partLoad points are out of envelopes
                partLoad.WaterToWaterGridRow wrong = checkPartLoadEnvelopes();
                // Only the first out-of-envelope row is reported; its load and its outer inlet and
                // inner outlet temperatures are converted to the session's unit system for the
                // message.
                if (wrong != null)
                {
                    string[] messageParams =
                    {
                        wrong.Load.ToString() + "%",
                        ConvertTo(wrong.OuterWaterIn, AldenexSystem.WaterTemperature, MySession.Current.AppSystem.WaterTemperature).ToString(false),
                        ConvertTo(wrong.InnerWaterOut, AldenexSystem.WaterTemperature, MySession.Current.AppSystem.WaterTemperature).ToString(false),
                    };

                    DS.Messages.Add(new CalculationMessage
                    {
                        where = eCalcWhere.Cooling,
                        message = eCalcMessages.PartLoadPointOutOfEnvelope,
                        AdditionalInfo = messageParams
                    });
                }
            }

            // IPLV is computed even when no part-load rows exist, but not when NoPartLoad returned
            // early above. Copies of the pump lists are passed, not the lists held in the results.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                DS.GeneralData.CoolingCircuit.ThermalDispersion,
                DS.Results.Cooling.OuterPumps.DeepCopy(),
                DS.Results.Cooling.InnerPumps.DeepCopy(),
                true, AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Fetches the cooling polynomial coefficients of the requested type for the current size
        /// and keys, evaluated at an outlet water temperature derived from the outer exchanger.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            Tuple<string, string> searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The outlet temperature comes from the current outer inlet, outlet and thermal step,
            // together with the design ΔT, before the polynomial lookup.
            double outletTemperature = WaterToWater.CalculatePolynomialOutletWater(
                                DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep,
                                Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"),
                                 searchKeys.Item1, searchKeys.Item2, unitType, 0, outletTemperature, 0);
        }

        /// <summary>
        /// Returns the first part-load row whose working point lies outside its envelope, or null
        /// when every row fits or no envelope band matches.
        /// </summary>
        private partLoad.WaterToWaterGridRow checkPartLoadEnvelopes()
        {
            List<Envelope> envelopes = LoadEnvelopes(
                            unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"),
                            eCalcWhere.Cooling);

            for (int idx = 0; idx < DS.Results.Cooling.PartLoadData.Count; idx++)
            {
                partLoad.WaterToWaterGridRow partLoadData = DS.Results.Cooling.PartLoadData[idx];
                // Load is a percentage, so this gives the fraction that is compared with each
                // envelope's Step.
                double percent = partLoadData.Load / 100;

                // Envelopes are taken to be ordered by descending Step; each band is (Step[i+1],
                // Step[i]], and the last envelope serves only as the lower bound of the band
                // before it.
                for (int envIdx = 0; envIdx < envelopes.Count - 1; envIdx++)
                {
                    // With Steps 1.0, 0.75 and 0.5, a fraction of 0.6 lies in (0.5, 0.75] and is
                    // tested against the 0.75 envelope.
                    if (percent <= envelopes[envIdx].Step && percent > envelopes[envIdx + 1].Step)
                    {
                        // X is the inner outlet and Y is the outer inlet plus the outer ΔT, each
                        // rounded to one decimal, so 30.06 and 4.96 give a Y of 30.1 + 5.0 = 35.1.
                        if (!envelopes[envIdx].Contains(
                            new PointF((float)Math.Round(partLoadData.InnerWaterOut, 1), (float)(Math.Round(partLoadData.OuterWaterIn, 1) + Math.Round(partLoadData.OuterWaterDt, 1)))))
                        {
                            return partLoadData;
                        }
                    }
                }
            }

            return null;    //  no error
        }

        /// <summary>
        /// add envelopes line, filters, and returns the modified list
        /// </summary>
        /// <returns></returns>
        private List<Envelope> loadEnvelopes()
        {
            // Loads the cooling envelopes for the current size and model and styles them for
            // charting: a Step of 0.75 gets the label "75%".
            List<Envelope> envelopes = LoadEnvelopes(
                unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"),
                eCalcWhere.Cooling);

            // The colour and marker arrays hold five entries each and are indexed by envelope
            // position, so at most five envelopes can be styled.
            Color[] colors = new Color[]
            {
                Envelope.GetSystemColor(Envelope.EnvelopeColor.Cooling),
                Color.DarkKhaki,
                Color.LightPink,
                Color.RosyBrown,
                Color.Thistle

            };

            MarkerStyle[] markerStyle = new MarkerStyle[5]
            {
                MarkerStyle.Triangle,
                MarkerStyle.Star4,
                MarkerStyle.Star5,
                MarkerStyle.Star6,
                MarkerStyle.Star10,
            };

            // The first envelope uses the system cooling colour with a solid border; every later
            // one gets a dashed border and the next colour and marker.
            for (int idx = 0; idx < envelopes.Count; idx++)
            {
                envelopes[idx].LocalizationTag = null;
                // The label is truncated, not rounded, so a Step of 0.999 shows as "99%".
                envelopes[idx].Description = ((int)(envelopes[idx].Step * 100)).ToString() + "%";
                envelopes[idx].Fill = false;
                envelopes[idx].BorderColor = colors[idx];
                envelopes[idx].MarkerSize = 15;
                envelopes[idx].MarkerStyle = markerStyle[idx];

                if (idx > 0)
                    envelopes[idx].BorderDashStyle = DashStyleType.Dash;
            }

            return envelopes;
        }

        /// <summary>
        /// Returns one entry of the generic diagram for the current size and model; GetUnitData
        /// stores index 0 as ESEER.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"),
                                 unitConfig.GetKey("model"), "0", "0")[type];
        }
        #endregion
    }
}
