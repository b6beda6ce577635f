/*
 * Selects and rates cooling-and-heating water-condensed units. It parses a commercial code with a
 * configuration engine, loads the matching unit record, and runs the cooling and heating
 * calculations on it. Init stores the unit code and engine, then calls Setup, which fixes the
 * default water limits. GetUnitData parses the code and loads the record into DS, and when asked
 * it calls calcWorkingModes, which passes exchanger data, polynomials and envelopes to the
 * water-to-water calculator and then computes part-load data. DS and oldComCode persist between
 * calls, so GetNotes, TechnicalDocument and IsTooLong read whatever GetUnitData loaded last. When
 * the engine is not linked, GetUnitData, PolynomialSearchKeys, UpdateOptions and GetEnvelopes
 * first push their own commercial code into it.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

namespace Selection.water_to_water
{
    /// <summary>
    /// Fills in the inherited state (DS, unitConfig, unitCode, isEngineLinked, part_load and the
    /// water-limit fields) that the _Base members and this class's overrides share.
    /// </summary>
    internal class WWMG_2510_60HZ_HP : _Base
    {
        #region  variables

        /// <summary>
        /// Commercial code of the record now cached in DS. It starts empty and is reset to empty
        /// while a new code loads, so a load that fails partway forces a full reload on the next
        /// call.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages are set together from the "power_supply" key in GetUnitData and are only
        /// read by calcWorkingModes. Run GetUnitData before any calculation, or both stay 0.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Only Checking changes behaviour here: UpdateOptions then narrows the outlet ranges to
        /// the loaded envelopes instead of the fixed limits.
        /// </summary>
        private Generic.eSelectionType selType;

        #endregion


        /// <summary>
        /// Builds a private engine for the full unit code, while unitCode keeps the code with ".NA"
        /// removed for database lookups. For example, "X.NA" is stored as "X" but the engine gets
        /// "X.NA". Leaving isEngineLinked false makes later methods set the engine's commercial
        /// code themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // The engine binds to matches only for Checking selections. The other Init overload
            // reads this flag back to recover the selection type.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned by the caller. With isEngineLinked true, later calls never
        /// overwrite its commercial code; they read keys from whatever code the caller set.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            // Maps BindToMatches true to enum value 1 and false to 0. This mirrors how the other
            // overload sets the flag only for Checking.
            selType = (Generic.eSelectionType) (engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Must run before any calculation or option update, because every limit read later comes
        /// from here. part_load is recreated, so any earlier part-load state is dropped on each
        /// Init.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            // limits GeoW
            COOLING_GEO_WATER_OUT_MIN = 20D;
            COOLING_GEO_WATER_OUT_MAX = 60D;
            COOLING_GEO_WATER_OUT = 34.61D;
            COOLING_GEO_WATER_DT_MIN = 3D;
            COOLING_GEO_WATER_DT_MAX = 20D;
            COOLING_GEO_WATER_DT = 5.17D;
            // limits UsrW
            COOLING_USR_WATER_OUT_MIN = -10D;
            COOLING_USR_WATER_OUT_MAX = 18D;
            COOLING_USR_WATER_OUT = 6.67D;
            COOLING_USR_WATER_DT_MIN = 3D;
            COOLING_USR_WATER_DT_MAX = 15D;
            COOLING_USR_WATER_DT = 5.55D;

            // The heating limits reuse the cooling ones with the sides swapped: the HEATING_GEO
            // ranges equal the COOLING_USR ranges, and the HEATING_USR ranges equal the
            // COOLING_GEO ranges. Only the default outlets and DTs are set separately.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 6.67D;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 5.55D;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 40.56D;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5.56D;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            // Marking the unit gas-reversible makes calcWorkingModes run the calculator with
            // IsWaterReversible false.
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Returns true when DS holds no errors after loading and, if CalculateToo, calculating.
        /// The caller's record comes back through unitDS in every path that reaches the end. An
        /// early false can leave unitDS unchanged or, after a parse error, leave DS pointing at it.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {

            // A repeat call for the code last loaded skips loading and only refreshes the
            // results from the cached DS, keeping the pumps already chosen. Any change of code,
            // even back to an earlier one, reloads the whole unit.
            if (oldComCode == unitDS.CommercialCode)
            {
                // Keeps a private engine in step with the cached code, since other methods may
                // have set a different code on it since the last load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Any message on DS after the refresh stops the call here: the messages are
                    // handed to the caller and false is returned without recalculating.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // DS now refers to the caller's record. oldComCode is cleared before parsing, so
                // no code counts as cached until LoadValues succeeds.
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) {
                    return false;
                }
                // Clears the earlier results only after the new code has parsed, so a bad code
                // leaves the caller's record as it was, with no code cached.
                DS.ClearData();

                // Maps the power-supply key to one voltage used as both unit and nominal value:
                // "6" gives 230, "8" gives 575, "9" gives 208, and any other value, including an
                // empty key, gives 460.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "6":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "8":
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;
                    case "9":
                        unitVolt = 208;
                        nominalVolt = 208;
                        break;
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }
                // A failed load returns false with oldComCode still empty, so the next call with
                // the same code tries the full load again.
                if (!DS.LoadValues(unitConfig.GetKey("power_supply"), unitConfig.GetKey("hydro_kit"), unitConfig.GetKey("hydro_kit"), string.Empty, string.Empty, string.Empty, unitConfig.GetKey("power_supply"), string.Empty,
                    Generic.BuildDbVersion(unitConfig.GetKey("power_connection")), string.Empty))
                {
                    return false;
                }
                // Picks "WWM.jpg" when the technical space is empty and "WWM_SP.jpg" otherwise.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WWM{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // The code is cached only after a successful load. This makes the next call with
                // this code take the quick refresh path.
                oldComCode = unitDS.CommercialCode;
            }
            if (CalculateToo)
            {
                calcWorkingModes();
            }
            // Hands the loaded and calculated record back through the ref parameter, including in
            // the cached path when CalculateToo is false.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }
        /// <summary>
        /// Returns the model key as the first key and an empty second key. Both are empty when Init
        /// has not run or a private engine fails to parse the code. The cooling and heating callers
        /// in this class get the same pair.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) {
                return Tuple.Create(string.Empty, string.Empty);
            }
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }
            var key1 = unitConfig.GetKey("model");
            var key2 = string.Empty;
            return Tuple.Create(key1, key2);
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the cooling user-side outlet and index 1 the
        /// heating geo-side outlet. A shorter list throws ArgumentOutOfRangeException.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolUsrTwout(ctrls[0]);
            UpdateHeatGeoTwout(ctrls[1]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            // With a private engine, the code was just set and normally matches, so this class's
            // envelopes are returned. A linked engine holding another code falls back to the base
            // lookup.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists configurations that fit the requested capacities. Each row that FindUnitRange
        /// returns becomes a candidate, and it is kept only if the engine accepts the chosen
        /// options with that row's size. Returns an empty list unless "water_heatpump" is among the
        /// searched keys.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS)
        {
            var retVal = new List<Tuple<string, string>>();
            var drResult = default(DataTable);
            var coolCapacity = Tuple.Create(0, 0);
            var heatCapacity = Tuple.Create(0, 0);
            if (!searchedKeys.Contains("water_heatpump"))
                return retVal;
            // Turns the asked capacity and percent tolerance into an integer window, truncated
            // toward zero. For example, 105.5 with 5% gives (100, 110). A capacity of zero or less
            // leaves the window at (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                coolCapacity = Tuple.Create((int) (referenceDS.Results.Cooling.Capacity_Asked * (1d - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)),
                                            (int) (referenceDS.Results.Cooling.Capacity_Asked * (1d + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)));
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatCapacity = Tuple.Create((int) (referenceDS.Results.Heating.Capacity_Asked * (1d - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100d)),
                                                   (int) (referenceDS.Results.Heating.Capacity_Asked * (1d + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100d)));
            }
            drResult = Generic.FindUnitRange(unitCode, null, coolCapacity, heatCapacity);
            if (drResult == null || drResult.Rows.Count == 0)
                return retVal;
            // The same option list is reused for every row, and only its first entry is
            // overwritten with the row's Size. Each candidate therefore differs from the current
            // selection only in that entry.
            var opts = unitConfig.GetChosenOptions();

            foreach (DataRow row in drResult.Rows)
            {
                opts[0] = row["Size"].ToString();
                if (unitConfig.CheckConfiguration(opts))
                {
                    // The second item is the unit name followed by the options joined with no
                    // separator.
                    retVal.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", opts.ToArray())));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Compares length B against maxLength scaled to B's units: ×1000 for metric lengths and
        /// ×304.8 (millimetres per foot) otherwise. For example, maxLength 3 gives a limit of 3000
        /// metric or 914.4 imperial. A B of 0 never counts as too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            var B = DS.GeneralData.Dimensions.B;
            if (B == 0) {
                return false;
            }
            if (MySession.Current.AppSystem.IsMetricLength()) {
                return B > maxLength * 1000;
            }
            return B > maxLength * 304.8d;
        }

        /// <summary>
        /// Returns null until both DS and the engine exist. Otherwise it passes the current cooling
        /// and heating capacities, exchanger temperatures, circuit counts and connections to the
        /// shared document builder, so call it after GetUnitData.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null) {
                return null;
            }
            return Generic.GetTechnicalDocument(language, unitConfig, "model",false,
                    DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                    DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                    DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                    DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                    DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                    DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                    
                    mSystem_converter);
        }

        /// <summary>
        /// Returns an empty list when DS is null or only warnings are asked for, since this class
        /// adds no warnings. Otherwise it may add a part-load efficiency table.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var retVal = new List<baseElement>();
            if (DS == null) {
                return retVal;
            }
            if (!warningOnly)
            {
                // Indices 1 to 4 of the efficiency data feed the 100, 75, 50 and 25 percent rows,
                // and index 0 is used as the IPLV elsewhere, so the array needs at least five
                // values. The table appears only when all four part-load values are non-zero.
                var eff = GetEfficiencyData("0","0");
                if (eff[1] != 0 && eff[2] != 0 && eff[3] != 0 && eff[4] != 0)
                {
                    TableRow tRow;
                    FloatingDot unitConversions = new FloatingDot();
                    unitConversions.SetConversions(mSystem_converter);
                    unitConversions.SetLocalization(language);
                    unitConversions.ParseCertifications(DS.Certifications);
                    
                    var effTable = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language))
                    {
                        Margin = new System.Windows.Forms.Padding(0, 0, 0, 25),
                        BorderedRows = true,
                        ShowHeaderText = true,
                    };

                    effTable.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                    effTable.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                    effTable.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                    effTable.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));
                    
                    effTable.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    effTable.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converts a dummy value only to get the target unit's symbol for the column
                    // header. The same trick is used for the EER column below.
                    unitConversions.Convert(1, FloatingDot.Units.AirTemperature);
                    effTable.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    effTable.Columns[1].HeaderUnit = unitConversions.Symbol;
                    effTable.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    effTable.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    unitConversions.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    effTable.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    effTable.Columns[3].HeaderUnit = unitConversions.Symbol;

                    // Each row pairs a fixed load step, an air temperature converted to the
                    // display system, a fixed weight string, and the matching converted EER from
                    // the efficiency data.
                    tRow = effTable.NewRow();
                    tRow[0].Cell.Add("100");
                    unitConversions.Convert(35D, FloatingDot.Units.AirTemperature);
                    tRow[1].Cell.Add(unitConversions.ToString());
                    tRow[2].Cell.Add("1");
                    unitConversions.Convert(eff[1], FloatingDot.Units.CoolingCOP_chiller);
                    tRow[3].Cell.Add(unitConversions.ToString());
                    effTable.Rows.Add(tRow);
                    
                    tRow = effTable.NewRow();
                    tRow[0].Cell.Add("75");
                    unitConversions.Convert(26.65D, FloatingDot.Units.AirTemperature);
                    tRow[1].Cell.Add(unitConversions.ToString());
                    tRow[2].Cell.Add("42");
                    unitConversions.Convert(eff[2], FloatingDot.Units.CoolingCOP_chiller);
                    tRow[3].Cell.Add(unitConversions.ToString());
                    effTable.Rows.Add(tRow);
                    
                    tRow = effTable.NewRow();
                    tRow[0].Cell.Add("50");
                    unitConversions.Convert(18.35D, FloatingDot.Units.AirTemperature);
                    tRow[1].Cell.Add(unitConversions.ToString());
                    tRow[2].Cell.Add("45");
                    unitConversions.Convert(eff[3], FloatingDot.Units.CoolingCOP_chiller);
                    tRow[3].Cell.Add(unitConversions.ToString());
                    effTable.Rows.Add(tRow);
                    
                    tRow = effTable.NewRow();
                    tRow[0].Cell.Add("25");
                    unitConversions.Convert(12.8D, FloatingDot.Units.AirTemperature);
                    tRow[1].Cell.Add(unitConversions.ToString());
                    tRow[2].Cell.Add("12");
                    unitConversions.Convert(eff[4], FloatingDot.Units.CoolingCOP_chiller);
                    tRow[3].Cell.Add(unitConversions.ToString());
                    effTable.Rows.Add(tRow);

                    retVal.Add(effTable);
                }
            }
            return retVal;
        }


         #region private functions

        /// <summary>
        /// Resets the cooling user-side outlet to its default when the value, rounded to 5
        /// decimals, falls outside the allowed range, then writes the range into the control. For
        /// example, 20 with the fixed range -10 to 18 becomes 6.67.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            var minVal = COOLING_USR_WATER_OUT_MIN;
            var maxVal = COOLING_USR_WATER_OUT_MAX;
            var defVal = COOLING_USR_WATER_OUT;
            var Value = Math.Round(tbox.value, 5);
            // In Checking mode the range becomes the widest X span over the cooling envelopes. An
            // empty envelope list makes Min throw InvalidOperationException.
            if (selType == Generic.eSelectionType.Checking)
            {
                var envels = loadEnvelopes(Generic.eCalcWhere.Cooling);
                minVal = envels.Min(envelope => envelope.MinX());
                maxVal = envels.Max(envelope => envelope.MaxX());
            }
            if (Value < minVal | Value > maxVal)
            {
                tbox.value = defVal;
            }
            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }

        /// <summary>
        /// Same steps as UpdateCoolUsrTwout, applied to the heating geo-side outlet with the
        /// heating envelopes and limits.
        /// </summary>
        private void UpdateHeatGeoTwout(control_item tbox)
        {
            var minVal = HEATING_GEO_WATER_OUT_MIN;
            var maxVal = HEATING_GEO_WATER_OUT_MAX;
            var defVal = HEATING_GEO_WATER_OUT;
            var Value = Math.Round(tbox.value, 5);
            if (selType == Generic.eSelectionType.Checking)
            {
                var envels = loadEnvelopes(Generic.eCalcWhere.Heating);
                minVal = envels.Min(envelope => envelope.MinX());
                maxVal = envels.Max(envelope => envelope.MaxX());
            }
            if (Value < minVal | Value > maxVal)
            {
                tbox.value = defVal;
            }
            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }

        /// <summary>
        /// Builds the cooling side (sotto) and the heating side (sopra) from the fixed limits, the
        /// exchangers' K coefficients and flow limits, the polynomials, the nominal ratings and the
        /// envelopes, then runs the calculator on DS. Needs DS loaded and the voltages set by
        /// GetUnitData.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater.UnitInfo sotto = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater st;
            var sopra = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();

            sotto.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            sotto.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            sotto.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            sotto.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            sotto.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            sotto.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            sotto.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            sotto.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            sotto.inner_exchanger.DT = COOLING_USR_WATER_DT;
            sotto.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            sotto.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            sotto.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            sotto.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            sotto.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // The polynomials are loaded before Run, so they read the exchanger temperatures
            // already stored in DS.
            sotto.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            sotto.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            sotto.Capacity = DS.GeneralData.Cooling.Capacity;
            sotto.Power = DS.GeneralData.Cooling.Power;
            sotto.Current = DS.GeneralData.Cooling.Current;

            sotto.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            sopra.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            sopra.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            sopra.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            sopra.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            sopra.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            sopra.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            sopra.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            sopra.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            sopra.inner_exchanger.DT = HEATING_USR_WATER_DT;
            sopra.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            sopra.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            sopra.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            sopra.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            sopra.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            sopra.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            sopra.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);

            sopra.Capacity = DS.GeneralData.Heating.Capacity;
            sopra.Power = DS.GeneralData.Heating.Power;
            sopra.Current = DS.GeneralData.Heating.Current;

            sopra.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

            // The null arguments leave the calculator's other unit slots empty, so only these two
            // modes are calculated.
            st = new Aldenex.ChillerSelector.WaterToWater(sotto, null, sopra, null, null, nominalVolt, unitVolt, DS.CalculationRule);
            st.IsWaterReversible = !UnitInfo.IsGasReversible;
            st.SkipStatusOnErrors = SkipStatusOnErrors;
            st.Run(DS);
            // The calculator's messages are appended to those already on DS, and GetUnitData's
            // return value depends on them.
            DS.Messages.AddRange(st.Messages);
            DS.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // With the calculation mode Off, the run stops after the main results and IPLV, and no
            // part-load data is computed.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Off) {
                return;
            }
            var cool_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var heat_keys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            if (DS.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load entry is overwritten with the nominal capacity and power
                // before the part-load calculation runs. The heating block below repeats this with
                // heating values.
                DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), cool_keys.Item1, cool_keys.Item2,
                                         DS.Results.Cooling.PartLoadData,
                                         DS.GeneralData.OuterExchanger.Kcoefficient,
                                         DS.GeneralData.InnerExchanger.Kcoefficient,
                                         DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                         DS.Results.Cooling.OuterPumps.DeepCopy(),
                                         DS.Results.Cooling.InnerPumps.DeepCopy(),
                                         st.IsWaterReversible, partLoad.OperatingMode.Cooling);
            }
            if (DS.Results.Heating.PartLoadData.Count > 0)
            {
                DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Heating.Capacity;
                DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Heating.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), heat_keys.Item1, heat_keys.Item2,
                                         DS.Results.Heating.PartLoadData,
                                         DS.GeneralData.OuterExchanger.Kcoefficient,
                                         DS.GeneralData.InnerExchanger.Kcoefficient,
                                         DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                         DS.Results.Heating.OuterPumps.DeepCopy(),
                                         DS.Results.Heating.InnerPumps.DeepCopy(),
                                         st.IsWaterReversible, partLoad.OperatingMode.Heating);
            }
        }
        /// <summary>
        /// Loads polynomial coefficients for the size and model keys. Cooling types use a
        /// temperature derived from the cooling outer-exchanger results and COOLING_GEO_WATER_DT,
        /// heating types use the heating equivalents, and any other type passes NaN.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double minTemp;
            var cool_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    minTemp = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                                                          COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;
                case Generic.ePolyType.HeatingCapacity:
                case Generic.ePolyType.HeatingAbsorbed:
                    minTemp = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                                          HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                default:
                    minTemp = double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), cool_keys.Item1, cool_keys.Item2, unitType, 0, minTemp);
        }
        /// <summary>
        /// Looks envelopes up by unit code, size key and application key. The fixed Cooling
        /// argument is passed unchanged with every operationMode.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("application"), Generic.eCalcWhere.Cooling, operationMode);
        }

         /// <summary>
         /// Returns element 0 of the default efficiency data, which calcWorkingModes stores as the
         /// cooling IPLV.
         /// </summary>
         private double GetEfficiencyRatio()
         {
             var curve = GetEfficiencyData("0","0");
             return curve[0];
         }
         /// <summary>
         /// Every caller in this class passes "0" for both the curve type and the sp type.
         /// </summary>
         private double[] GetEfficiencyData(string curve_type, string sp_type)
         {
             return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
         }
        #endregion
    }
}
