/*
 * Selects and rates one water-to-water cooling-and-heating unit. It decodes a commercial code
 * through a configuration engine, loads that unit's catalogue data into a shared chiller
 * structure, and runs the water-to-water calculator on it. Init must run first, because it sets
 * the engine, the selection type and the default water temperatures that every later call reads.
 * GetUnitData is the main path: it reloads only when the commercial code changes, keeps the loaded
 * data in DS keyed by oldComCode, and then calcWorkingModes builds the cooling and optional
 * heating inputs from polynomials and envelopes. The other overrides reuse DS and the engine for
 * option limits, envelopes, unit lists, length checks, technical text and a part-load table.
 */
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.water_to_water
{
    internal class WWMG_2510_60HZ_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data was last fully loaded into DS. GetUnitData compares against
        /// it to skip reloading; it is set only after a load succeeds.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Supply voltage picked from the power_supply key in GetUnitData, then passed to the
        /// calculator in calcWorkingModes. A cache hit keeps the value from the last load of the
        /// same code.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Decides whether UpdateCoolSourceTwout and UpdateCoolPlantTwout narrow their limits to
        /// the unit's envelopes (Checking) or keep the fixed defaults.
        /// </summary>
        private Generic.eSelectionType selType;

        /// <summary>
        /// Creates and owns a new engine, so isEngineLinked is false and later calls push each
        /// commercial code into it. unitCode drops ".NA", but the engine gets the full unit_code.
        /// </summary>
        public override void Init(string unit_code,
                                  Generic.eSelectionType sel_type,
                                  string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Matches are bound only when checking a given unit. The other Init overload reads
            // this flag back to recover selType.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine shared with the caller. isEngineLinked is true, so the methods below
        /// never overwrite its CommercialCode and work on whatever code it already holds.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Normal;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }


        /// <summary>
        /// Sets the default outlet temperatures and temperature differences for each side and mode,
        /// plus the unit-family flags. Only assignments happen here, so it can run before any
        /// commercial code is parsed.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 60;
            COOLING_GEO_WATER_OUT = 34.61;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5.17;

            COOLING_USR_WATER_OUT_MIN = -10;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 6.67;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 15;
            COOLING_USR_WATER_DT = 5.55;

            // In heating the source-side limits reuse the cooling plant-side limits. For example,
            // the outlet range is -10 to 18 and the DT range is 3 to 15. Only the default values
            // differ.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 6.67;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 5.56;

            // Likewise, the heating plant side reuses the cooling source-side ranges: outlet 20 to
            // 60 and DT 3 to 20.
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 40.56;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5.55;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            // The unit is marked not gas-reversible. calcWorkingModes turns this into
            // IsWaterReversible = true on the calculator and on both part-load calls.
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;
        }


        /// <summary>
        /// Fills unitDS for the caller and, when CalculateToo is set, also runs the rating. It
        /// returns false on a code parse error, a failed load, early messages on a cache hit, or
        /// any error message after calculation.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS,
                                         bool CalculateToo = true)
        {
            // Cache hit: the catalogue data in DS is already for this code, so only the engine
            // code is refreshed and the caller's structure is refilled from DS.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // unitDS is cleared and refilled from DS through
                    // ClearAndCopyDataButKeepingPumps. If DS already carries messages, they are
                    // handed back and no calculation runs.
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
                // DS now refers to the caller's structure, and oldComCode is updated only once the
                // load has finished. A load that fails is not cached, so the next call with the
                // same code loads again.
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                // The size key is read first. A parse error shows up in the engine's Message, so
                // the method stops before DS is cleared or any voltage is set.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                DS.ClearData();
                // The power_supply key fixes both voltages. "6" gives 230, "8" gives 575 and "9"
                // gives 208. Any other value, including an unknown one, falls to the default of
                // 460.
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

                // The hydro_kit key is passed twice, once for each exchanger's pump slot. The
                // model and power-supply keys are combined into one version key. A failed load
                // returns before oldComCode is set, so the next call retries.
                if (!DS.LoadValues(unitConfig.GetKey("power_supply"),
                                    unitConfig.GetKey("hydro_kit"),
                                    unitConfig.GetKey("hydro_kit"), string.Empty,
                                    string.Empty, string.Empty,
                                    Generic.BuildDbVersion(unitConfig.GetKey("model"),
                                                           unitConfig.GetKey("power_supply")),
                                    string.Empty,
                                    Generic.BuildDbVersion(unitConfig.GetKey("power_connection")),
                                    string.Empty, false))
                {
                    return false;
                }

                // The drawing name gets "_SP" only when the technical space is not empty:
                // "WWM.jpg" for an empty space, otherwise "WWM_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = string.Format("WWM{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                oldComCode = unitDS.CommercialCode;
            }
            // This runs for both a fresh load and a cache hit. On a cache hit with CalculateToo
            // the rating is therefore always recomputed on DS, not on unitDS.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // The caller's reference is pointed at DS, so the caller and this class then share one
            // structure until the next fresh load.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the pair of keys that loadPolyData and the AHRI part-load call use to find
        /// polynomial rows. When not linked, it first loads commercialCode into the engine. It
        /// returns two empty strings if either unitCode or the engine is missing, or if the code
        /// fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode,
                                                                    string commercialCode)
        {
            if (unitCode == null | unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            // The keys do not depend on mode: the first is a fixed literal and the second is
            // empty, for every valid code.
            string search_1 = "°";
            string search_2 = string.Empty;

            return Tuple.Create(search_1, search_2);
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the source-side outlet temperature and index 1
        /// is the plant-side outlet temperature. A shorter list throws when indexed.
        /// </summary>
        public override void UpdateOptions(string commercial_code,
                                           List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolSourceTwout(ctrls[0]);
            UpdateCoolPlantTwout(ctrls[1]);
        }

        /// <summary>
        /// When this class owns the engine, the code is loaded first, so the comparison fails only
        /// if the engine ends up holding a different code. With a shared engine, a different code
        /// falls back to the base implementation.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode,
                                                                                       Generic.eCalcWhere mode,
                                                                                       params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            return unitConfig.CommercialCode == commercialCode
                       ? loadEnvelopes(mode)
                       : base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists alternative sizes in the same family that fit the requested capacities. It returns
        /// nothing unless "water_chiller" is among the searched keys, or the range lookup finds no
        /// rows.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys,
                                                                      Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("water_chiller"))
            {
                return units;
            }

            // A (0, 0) window is passed when no cooling capacity was asked. Otherwise the window
            // spans the asked capacity reduced and increased by the tolerance percentage.
            Tuple<int, int> capC = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capC = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                           referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            Tuple<int, int> capH = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                capH = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                                           referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));
            }

            DataTable dt = Generic.FindUnitRange(unitCode, null, capC, capH);
            if (dt == null || dt.Rows.Count == 0)
            {
                return units;
            }

            // The current option list is reused for every row. Only index 0 (the size) is
            // overwritten, so each candidate differs from the chosen unit in size alone.
            List<string> codes = unitConfig.GetChosenOptions();
            foreach (DataRow dr in dt.Rows)
            {
                codes[0] = dr["Size"].ToString();
                if (unitConfig.CheckConfiguration(codes))
                {
                    // Each valid candidate is paired with the engine's UnitCode. Its name is the
                    // unit name followed by all option codes joined with no separator.
                    units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", codes.ToArray())));
                }
            }

            return units;
        }

        /// <summary>
        /// Compares dimension B of the loaded unit with maxLength converted to the same units.
        /// maxLength is multiplied by 1000 on metric systems and by 304.8 otherwise. For example, a
        /// maxLength of 3 gives 3000 or 914.4. A unit with B = 0 is never reported as too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int length = DS.GeneralData.Dimensions.B;
            if (length == 0)
            {
                return false;
            }

            return MySession.Current.AppSystem.IsMetricLength()
                       ? length > maxLength * 1000
                       : length > maxLength * 304.8;
        }

        /// <summary>
        /// Returns null until both DS and the engine exist. Otherwise it passes the current cooling
        /// and heating results, circuit counts and connection sizes to the shared
        /// technical-document builder. The two trailing groups of null and zero arguments are left
        /// unused for this unit.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
            {
                return null;
            }

            return Generic.GetTechnicalDocument(language, unitConfig, "model", false,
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
                                                null, 0, 0, 0.0, 0, 0.0,
                                                null, 0, 0, 0.0, 0, 0.0,
                                                mSystem_converter);
        }

        /// <summary>
        /// Returns an empty list when DS is missing or only warnings are asked for. In every other
        /// case it adds at most one note, a part-load efficiency table.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();
            if (DS == null)
            {
                return notes;
            }

            if (!warningOnly)
            {
                // The table is built only when all four efficiency values at indexes 1 to 4 are
                // non-zero. Index 0 is not shown here; GetEfficiencyRatio stores it as the IPLV.
                double[] values = GetEfficiencyData("0", "0");
                if (values[1] != 0 && values[2] != 0 && values[3] != 0 && values[4] != 0)
                {
                    FloatingDot fd = new FloatingDot();
                    fd.SetConversions(mSystem_converter);
                    fd.SetLocalization(language);
                    fd.ParseCertifications(DS.Certifications);

                    Table table = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    table.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                    table.BorderedRows = true;
                    table.ShowHeaderText = true;

                    table.Columns.Add(new TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    table.Columns.Add(new TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    table.Columns.Add(new TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    table.Columns.Add(new TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    table.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    table.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Convert is called before Symbol is read, so the column header carries the
                    // unit symbol that the converter uses for air temperature. The same is done
                    // for the EER column.
                    fd.Convert(1, FloatingDot.Units.AirTemperature);
                    table.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    table.Columns[1].HeaderUnit = fd.Symbol;
                    table.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    table.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    fd.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    table.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    table.Columns[3].HeaderUnit = fd.Symbol;

                    // There are four fixed rows, at loads of 100, 75, 50 and 25 percent. Each row
                    // shows its listed air temperature converted for display, a fixed weight, and
                    // the matching efficiency value from indexes 1 to 4.
                    TableRow row = table.NewRow();
                    row[0].Cell.Add("100");
                    fd.Convert(35, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("1");
                    fd.Convert(values[1], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());
                    table.Rows.Add(row);

                    row = table.NewRow();
                    row[0].Cell.Add("75");
                    fd.Convert(26.65, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("42");
                    fd.Convert(values[2], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());
                    table.Rows.Add(row);

                    row = table.NewRow();
                    row[0].Cell.Add("50");
                    fd.Convert(18.35, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("45");
                    fd.Convert(values[3], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());
                    table.Rows.Add(row);

                    row = table.NewRow();
                    row[0].Cell.Add("25");
                    fd.Convert(12.80, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("12");
                    fd.Convert(values[4], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());
                    table.Rows.Add(row);
                    notes.Add(table);
                }
            }

            return notes;
        }


        /// <summary>
        /// Sets the limits of the source-side outlet control. In Checking mode the maximum becomes
        /// the highest MaxY over the cooling envelopes, and the minimum stays 20. LINQ Max throws
        /// if no envelopes load.
        /// </summary>
        private void UpdateCoolSourceTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double minimum = COOLING_GEO_WATER_OUT_MIN;
            double maximum = COOLING_GEO_WATER_OUT_MAX;
            double freeInput = COOLING_GEO_WATER_OUT;
            // The value is rounded only for the comparison; tbox.value itself is not rounded. Only
            // the upper bound is checked. For example, with the default maximum of 60, an input of
            // 65 is reset to 34.61, while an input of 10 is kept even though it lies below 20.
            double input = Math.Round(tbox.value, 5);
            if (selType == Generic.eSelectionType.Checking)
            {
                maximum = loadEnvelopes(Generic.eCalcWhere.Cooling).Max(envelope => envelope.MaxY());
            }

            if (input > maximum)
            {
                tbox.value = freeInput;
            }

            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }

        /// <summary>
        /// Sets the limits of the plant-side outlet control. In Checking mode both bounds come from
        /// the X range of the cooling envelopes, and the value is reset to 6.67 when it falls
        /// outside either bound. For example, -12 with the default minimum of -10 resets.
        /// </summary>
        private void UpdateCoolPlantTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double minimum = COOLING_USR_WATER_OUT_MIN;
            double maximum = COOLING_USR_WATER_OUT_MAX;
            double freeInput = COOLING_USR_WATER_OUT;
            double input = Math.Round(tbox.value, 5);
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Aldenex.ChillerSelector.Calculator.Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                minimum = envelopes.Min(envelope => envelope.MinX());
                maximum = envelopes.Max(envelope => envelope.MaxX());
            }

            if (input < minimum | input > maximum)
            {
                tbox.value = freeInput;
            }

            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }


        /// <summary>
        /// Rates the unit loaded in DS. It needs GetUnitData to have set DS and the voltages first.
        /// Results and messages are written into DS, then the IPLV is set, and part-load data is
        /// filled unless the calculation mode is Standard.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater calc;
            Aldenex.ChillerSelector.WaterToWater.UnitInfo cooling = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo heating = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();

            // Both exchangers start from the class defaults for temperatures and DT limits. The K
            // coefficient and flow limits come from the loaded catalogue data.
            cooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            cooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            cooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            cooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            cooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            cooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            cooling.Capacity = DS.GeneralData.Cooling.Capacity;
            cooling.Power = DS.GeneralData.Cooling.Power;
            cooling.Current = DS.GeneralData.Cooling.Current;
            cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
            // Heating starts from a deep copy of the cooling inputs and replaces only the
            // polynomials and envelopes. When heating is not requested, the calculator gets the
            // empty UnitInfo created above.
            if (DS.Results.Heating.ToDo)
            {
                heating = cooling.DeepCopy();
                heating.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
                heating.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
                heating.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
            }

            // The voltages here are those set by the last fresh load in GetUnitData.
            calc = new Aldenex.ChillerSelector.WaterToWater(cooling, null, heating, null, null, nominalVolt, unitVolt, DS.CalculationRule);
            calc.IsWaterReversible = !UnitInfo.IsGasReversible;
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(DS);
            DS.Messages.AddRange(calc.Messages);

            // IPLV is taken from index 0 of the generic efficiency diagram. It is set before the
            // Standard-mode exit, so it is filled in every mode.
            DS.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Standard)
            {
                return;
            }

            Tuple<string, string> keys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Each part-load list has its first entry seeded with the full-load cooling capacity
            // and power. The AHRI calculation then fills the list in place, using DeepCopy() of
            // the pumps from the results.
            if (DS.Results.Cooling.PartLoadData.Count > 0)
            {
                DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                                         keys.Item1, keys.Item2, DS.Results.Cooling.PartLoadData,
                                         DS.GeneralData.OuterExchanger.Kcoefficient,
                                         DS.GeneralData.InnerExchanger.Kcoefficient,
                                         DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                         DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(),
                                         calc.IsWaterReversible, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling);
            }
            // The heating list is seeded with the cooling full-load values as well, and it is
            // calculated in Heating mode.
            if (DS.Results.Heating.PartLoadData.Count > 0)
            {
                DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                                         keys.Item1, keys.Item2, DS.Results.Heating.PartLoadData,
                                         DS.GeneralData.OuterExchanger.Kcoefficient,
                                         DS.GeneralData.InnerExchanger.Kcoefficient,
                                         DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                         DS.Results.Heating.OuterPumps.DeepCopy(), DS.Results.Heating.InnerPumps.DeepCopy(),
                                         calc.IsWaterReversible, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating);
            }
        }


        /// <summary>
        /// Returns polynomial coefficients for one quantity. First it computes the outlet
        /// temperature to look up from the DS results on the outer exchanger. Heating types are
        /// then mapped to their cooling counterparts, so the table is always read under a cooling
        /// type, but with the heating-side outlet temperature.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double twout;
            // The keys are requested in Cooling mode whatever unitType is; PolynomialSearchKeys
            // returns the same pair either way.
            Tuple<string, string> keys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    twout = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature,
                                                                                               DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                                                                               COOLING_GEO_WATER_DT,
                                                                                               DS.Results.Cooling.OuterExchanger.ThermalStep,
                                                                                               Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;
                case Generic.ePolyType.HeatingCapacity:
                    unitType = Generic.ePolyType.CoolingCapacity;
                    twout = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                                               DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                                                               HEATING_GEO_WATER_DT,
                                                                                               DS.Results.Heating.OuterExchanger.ThermalStep,
                                                                                               Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case Generic.ePolyType.HeatingAbsorbed:
                    unitType = Generic.ePolyType.CoolingAbsorbed;
                    twout = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                                               DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                                                               HEATING_GEO_WATER_DT,
                                                                                               DS.Results.Heating.OuterExchanger.ThermalStep,
                                                                                               Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                // Any other type gets NaN as the outlet temperature, and the lookup still runs
                // with it.
                default:
                    twout = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
                                          unitType, 0, twout, 0);
        }

        /// <summary>
        /// The version key combines the application and model keys. Cooling is always passed as the
        /// first mode argument, and operationMode goes in the second.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"),
                                         Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("model")),
                                         Generic.eCalcWhere.Cooling, operationMode);
        }


        /// <summary>
        /// Returns index 0 of the same diagram that GetNotes reads at indexes 1 to 4.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            double[] values = GetEfficiencyData("0", "0");
            return values[0];
        }

        /// <summary>
        /// Both callers pass "0" for the curve type and "0" for the special type. The diagram is
        /// selected by unit code and size only, with an empty version.
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty,
                                              curve_type, sp_type);
        }
    }
}
