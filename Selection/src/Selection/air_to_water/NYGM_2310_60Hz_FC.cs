/*
 * Configures and calculates one air-cooled free-cooling chiller model on a 60 Hz supply. Init must
 * run first: it sets unitCode, selType and unitConfig and calls Setup for the default and limit
 * temperatures. GetUnitData decodes the commercial code through the config engine and loads
 * catalogue values into the shared data set ke once per code, with oldComCode marking what is
 * cached. It then runs calcWorkingModes, which feeds cooling, free-cooling and optional recovery
 * inputs into an AirToWater calculation. The other members serve input limits, polynomial keys,
 * envelopes, candidate units, the technical document and report notes from the same engine and ke.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;

using Newtonsoft.Json;

using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.AirToWater;


namespace Selection.air_to_water
{
    /// <summary>
    /// Valori personalizzabili → temperatura di uscita dell'acqua in condensazione (COOLING_WATER_OUT), DT acqua in condensazione 
    /// </summary>
    class NYGM_2310_60HZ_FC : _Base
    {
        /// <summary>
        /// Commercial code whose values are cached in ke. Every load failure resets it to empty, so
        /// the next GetUnitData call reloads instead of reusing a half-loaded data set.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set together from the power_supply key in GetUnitData and passed to AirToWater as
        /// nominal and actual voltage. They stay 0 until a code has been loaded.
        /// </summary>
        private int unitVolt, nominalVolt;
        /// <summary>
        /// In Checking mode UpdateCoolTWout narrows the leaving water range. Selection mode keeps
        /// the Setup limits.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;


        /// <summary>
        /// Standalone init: builds a private ConfigEngine that binds to matches only in checking
        /// mode. isEngineLinked false lets later calls write their commercial code into this
        /// engine.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code)
            {
                BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking,
                CommercialCode = commercial_code
            };

            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Shared-engine init: the selection type is read back from the engine's BindToMatches.
        /// isEngineLinked true stops every other member from overwriting the engine's commercial
        /// code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode;
            selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Selection;
            unitConfig = engine;

            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Resets the part-load helper and all default and limit temperatures, so it must run
        /// before GetUnitData or UpdateCoolTWout read them.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46.11112;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.67;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;

            // Free-cooling inlet values are derived from the cooling ones. With these defaults the
            // inlet is 6.67 + 5.56 = 12.23, its range is -6 + 3 = -3 to 18 + 10 = 28, and the air
            // maximum is 28 - 2 = 26.
            FREECOOLING_WATER_IN = COOLING_WATER_OUT + COOLING_WATER_DT;
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // Marks the unit as air-condensed free cooling with EN14511 handling disabled.
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
            UnitInfo.DisableEN14511 = true;
        }


        /// <summary>
        /// Fills unitDS for its commercial code. A repeated code reuses the cached ke, and a new
        /// code triggers a full load from the engine and catalogue. Both paths end in the optional
        /// calculation, and unitDS is replaced by ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: the engine is refreshed only when it is not
            // shared, and no catalogue values are reloaded.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke); // save the values
                    // Returns false before any calculation, so a code that failed before keeps
                    // reporting the same messages.
                    if (ke.Messages.Count > 0) // in case of previous errors (mapping..)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // The caller's data set becomes the cache before anything is checked, which is why
                // each failure below clears oldComCode again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                // common values
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                // Reading the size is the first use of the parsed code. A parsing error aborts
                // before ke is cleared.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                // Data is cleared only after the code has parsed, then the prices are copied from
                // the engine.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Maps the power_supply option to a voltage: "6" gives 230, "8" gives 575 and "9"
                // gives 208. "5" and any other value fall to 460.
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
                    case "5":
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                string fanGroup = unitConfig.GetKey("fan_group");
                // Version key built from fan group plus power supply. It is passed in two
                // LoadValues positions, with the fan group passed on its own as well.
                string versionXpower = zentaVio.Generic.BuildDbVersion(new string[] { fanGroup, unitConfig.GetKey("power_supply") });
                // For heat_recovery the value "°" becomes an empty string in the first recovery
                // argument, while the second always gets the raw key. A failed load resets the
                // cache marker and returns false.
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"), versionXpower,
                    string.Empty,
                    unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("heat_recovery"),
                    string.Empty,
                    versionXpower, string.Empty, fanGroup, string.Empty))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Reference conditions come from the Setup defaults. The cooling inlet is leaving
                // water plus DT, for example 6.67 + 5.56 = 12.23.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
                // Drawing name gets the "_SP" suffix only when the technical space is not empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format("MonoVBlockHighElBox{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
            }

            // Runs on both the cached and the freshly loaded path when CalculateToo is set.
            if (CalculateToo)
                calcWorkingModes();

            unitDS = ke; // return data

            // Success depends only on ke.Messages having no errors after loading and calculating.
            return !ke.Messages.HasErrors();
        }

        #region percorso regolazione / access control under regulation
        /// <summary>
        /// Only the first control in the list is processed, and it is treated as the cooling
        /// leaving water temperature box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTWout(ctrls[0]);
        }

        /// <summary>
        /// Returns an empty pair when Init has not run or the code fails to parse. Otherwise the
        /// key is the model option and the scheme part is always empty.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return new Tuple<string, string>(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return new Tuple<string, string>(string.Empty, string.Empty);
            }

            string key = unitConfig.GetKey("model");
            string scheme = string.Empty;

            return new Tuple<string, string>(key, scheme);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // Local envelopes are returned only when the engine now holds the requested code. A
            // shared engine holding another code falls back to the base class.
            return unitConfig.CommercialCode == commercialCode ?
                loadEnvelopes(mode) :
                base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists catalogue sizes that fit the requested capacities and the requested leaving water
        /// temperature. Searches without the "air_freecooling" key get an empty list.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("air_freecooling"))
                return result;

            List<string> selectable_config = new List<string>();
            DataTable units;
            Tuple<int, int> CapaXrange = new Tuple<int, int>(0, 0);
            Tuple<int, int> FCCapaXrange = new Tuple<int, int>(0, 0);

            // Each window is the asked capacity minus and plus its tolerance percent. When nothing
            // is asked the window stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                CapaXrange = new Tuple<int, int>(
                        referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                        referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
                FCCapaXrange = new Tuple<int, int>(
                       referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100),
                       referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100));

            // The configuration filter passed here is the empty selectable_config list.
            units = zentaVio.Generic.FindUnitRange(unitCode, selectable_config.ToArray(), CapaXrange, null, FCCapaXrange);

            if (units == null || units.Rows.Count == 0)
                return result;

            // Starts from the options chosen in the engine and replaces position 0 with each row's
            // size before checking the whole combination.
            List<string> preference_config = unitConfig.GetChosenOptions();

            foreach (DataRow r in units.Rows)
            {
                preference_config[0] = r["Size"].ToString();

                if (unitConfig.CheckConfiguration(preference_config))
                {
                    List<Envelope> envelopes = loadEnvelopes(preference_config[unitConfig.GetKeyIndex("size")], unitConfig.GetKey("application"), zentaVio.Generic.eCalcWhere.Cooling);
                    // A size is kept only if the reference leaving water temperature lies inside
                    // the x range of its cooling envelopes. The name is the unit name followed by
                    // all option values joined.
                    if (envelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        result.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", preference_config.ToArray())));
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Always reports fan speed control as available.
        /// </summary>
        public override bool hasFanSpeedControl() { return true; }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until a data set has been loaded. It then reports the results of the
            // last calculation in ke.
            if (ke == null || unitConfig == null)
                return null;
            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                null, 0, 0, 0, 0, 0,
                mSystem_converter);
        }

        /// <summary>
        /// With warningOnly set it adds only the recovery warning. Otherwise it adds the part-load
        /// EER table. An unloaded ke gives an empty list.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> notes = new List<PageDocument.Document.baseElement>();

            if (ke == null)
                return notes;

            if (warningOnly)
            {
                // Warns when recovery option "D" is chosen but the calculation left recovery off,
                // for example because calcWorkingModes drops it below 20 degrees of dry air.
                if (unitConfig.IsValue("heat_recovery", "D"))
                    if (!ke.Results.Recovery.ToDo)
                        notes.Add(new PageDocument.Document.FormattedText(
                            zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
            }
            else
            {
                // Indices 1 to 4 hold the EER for the 100, 75, 50 and 25 percent rows. The table
                // is built only when all four are nonzero, and index 0 is not shown here.
                double[] EERData = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
                if (EERData[1] != 0 && EERData[2] != 0 && EERData[3] != 0 && EERData[4] != 0)
                {
                    zentaVio.FloatingDot valueConverter = new zentaVio.FloatingDot();
                    valueConverter.SetConversions(mSystem_converter);
                    valueConverter.SetLocalization(language);
                    valueConverter.ParseCertifications(ke.Certifications);

                    PageDocument.Document.TableRow trow;
                    PageDocument.Document.Table table = new PageDocument.Document.Table(
                        zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    table.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                    table.BorderedRows = true;
                    table.ShowHeaderText = true;
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));
                    table.Columns[0].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    table.Columns[0].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    valueConverter.Convert(1, zentaVio.FloatingDot.Units.AirTemperature);
                    table.Columns[1].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "tempAir", language);
                    table.Columns[1].HeaderUnit = valueConverter.Symbol;
                    table.Columns[2].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    table.Columns[2].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    valueConverter.Convert(1, zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    table.Columns[3].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "EER", language);
                    table.Columns[3].HeaderUnit = valueConverter.Symbol;
                   
                    // Each row holds the load step, the air temperature converted to the chosen
                    // system, the weight coefficient and the converted EER. The four fixed rows
                    // use 35, 26.65, 18.35 and 12.8 degrees with weights 1, 42, 45 and 12.
                    trow = table.NewRow();
                    trow[0].Cell.Add("100");
                    valueConverter.Convert(35, zentaVio.FloatingDot.Units.AirTemperature);
                    trow[1].Cell.Add(valueConverter.ToString());
                    trow[2].Cell.Add("1");
                    valueConverter.Convert(EERData[1], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    trow[3].Cell.Add(valueConverter.ToString());
                    table.Rows.Add(trow);

                    trow = table.NewRow();
                    trow[0].Cell.Add("75");
                    valueConverter.Convert(26.65, zentaVio.FloatingDot.Units.AirTemperature);
                    trow[1].Cell.Add(valueConverter.ToString());
                    trow[2].Cell.Add("42");
                    valueConverter.Convert(EERData[2], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    trow[3].Cell.Add(valueConverter.ToString());
                    table.Rows.Add(trow);

                    trow = table.NewRow();
                    trow[0].Cell.Add("50");
                    valueConverter.Convert(18.35, zentaVio.FloatingDot.Units.AirTemperature);
                    trow[1].Cell.Add(valueConverter.ToString());
                    trow[2].Cell.Add("45");
                    valueConverter.Convert(EERData[3], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    trow[3].Cell.Add(valueConverter.ToString());
                    table.Rows.Add(trow);

                    trow = table.NewRow();
                    trow[0].Cell.Add("25");
                    valueConverter.Convert(12.8, zentaVio.FloatingDot.Units.AirTemperature);
                    trow[1].Cell.Add(valueConverter.ToString());
                    trow[2].Cell.Add("12");
                    valueConverter.Convert(EERData[4], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    trow[3].Cell.Add(valueConverter.ToString());
                    table.Rows.Add(trow);

                    notes.Add(table);
                }
            }

            return notes;
        }

        /// <summary>
        /// Clamps the leaving water box to the valid range and writes the limits back to it. The
        /// value is rounded to 5 decimals before comparing. An out-of-range value is reset to the
        /// default, not to the nearest limit.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN,
                        max = COOLING_WATER_OUT_MAX,
                        def = COOLING_WATER_OUT,
                        value = Math.Round(tbox.value, 5);

            // In checking mode, application "Z" takes its range from the cooling envelopes and
            // uses their maximum as the default. Other applications only raise the minimum to 4,
            // so a value of 2 resets to 6.67.
            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                if (unitConfig.IsValue("application", "Z"))
                {
                    List<Envelope> envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                    min = envelopes.Min(envelope => envelope.MinX());
                    max = envelopes.Max(envelope => envelope.MaxX());
                    def = max;
                }
                else
                    min = 4;
            }

            if (value < min || value > max)
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Builds the cooling (gc_DX), free-cooling (gf_DX) and recovery (ht_DX) inputs from ke and
        /// the Setup values, and runs AirToWater on ke. In checking mode it then adds the part-load
        /// and free-cooling energy results.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater un_cha;
            UnitInfo gc_DX = new UnitInfo();
            UnitInfo gf_DX = new UnitInfo();
            UnitInfo ht_DX = new UnitInfo();

            gc_DX.Capacity = ke.GeneralData.Cooling.Capacity;
            gc_DX.Power = ke.GeneralData.Cooling.Power;
            gc_DX.Current = ke.GeneralData.Cooling.Current;
            gc_DX.Air_temperature = COOLING_AIR;
            gc_DX.WaterOut_temperature = COOLING_WATER_OUT;
            gc_DX.DT = COOLING_WATER_DT;
            gc_DX.DT_min = COOLING_WATER_DT_MIN;
            gc_DX.DT_max = COOLING_WATER_DT_MAX;
            gc_DX.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            gc_DX.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            gc_DX.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            gc_DX.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            gc_DX.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            gc_DX.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
            // The rule is set to none before the AirToWater constructor reads ke.CalculationRule.
            ke.CalculationRule = CalculationRules.none;

            gf_DX.Capacity = ke.GeneralData.FreeCooling.Capacity;
            gf_DX.Power = ke.GeneralData.FreeCooling.Power;
            gf_DX.Air_temperature = FREECOOLING_AIR;
            gf_DX.WaterOut_temperature = FREECOOLING_WATER_IN;
            gf_DX.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            gf_DX.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.FreeCoolingCapacity_AirMode);
            gf_DX.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.FreeCooling);

            // Recovery inputs are filled only when recovery was already requested. Otherwise an
            // empty ht_DX is passed to the calculation.
            if (ke.Results.Recovery.ToDo)
            {
                ht_DX.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                // Recovery stays active only when the cooling air dry temperature is at least 20:
                // 35 keeps it, 15 switches it off.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                ht_DX.Capacity = ke.GeneralData.Recovery.Capacity;
                ht_DX.Power = ke.GeneralData.Recovery.Power;
                ht_DX.WaterOut_temperature = RECOVERY_WATER_OUT;
                ht_DX.DT = RECOVERY_WATER_DT;
                ht_DX.DT_min = RECOVERY_WATER_DT_MIN;
                ht_DX.DT_max = RECOVERY_WATER_DT_MAX;
                ht_DX.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                ht_DX.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                ht_DX.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Assignment
            un_cha = new AirToWater(gc_DX, gf_DX, null, ht_DX, nominalVolt, unitVolt, ke.CalculationRule);
            un_cha.IsVBlock = true; // 2021/05/03 forced for M-BLOCK version. for later version use unitConfig value
            un_cha.SkipStatusOnErrors = SkipStatusOnErrors;

            un_cha.Run(ke);

            // Copies the calculation's status flag into DCPXon.
            DCPXon = un_cha.IsDCPactive;

            ke.Messages.AddRange(un_cha.Messages);

            // IPLV is taken from the first value of the generic diagram, before and independently
            // of the part-load calculation below.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            if (CalculationMode == SelectionCalculationMode.Selection)
                return; // next operations are valid in checking mode only.

            Tuple<string, string> Key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The first part-load point is overwritten with the nominal capacity and power before
            // the AHRI part-load calculation runs on the list.
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;

                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                    Key.Item1,
                    Key.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient,
                    ke.Results.Cooling.Pumps.DeepCopy(), // cloned list
                    Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling);
            }

            // The energy analysis runs only when the free-cooling result is active after Run, with
            // a factor of 1.0 and the cooling DT.
            if (ke.Results.FreeCooling.Status)
            {
                un_cha.Calculate_FreeCooling_EnergyAnalysis(
                    ref ke,
                    unitCode, unitConfig.GetKey("model"), string.Empty,
                    COOLING_WATER_DT,
                    1.0,
                    gf_DX,
                    gc_DX,
                    nominalVolt, unitVolt);
            }
        }

        /// <summary>
        /// Loads the polynomial for the current size and model. The external value is the cooling
        /// air dry temperature for cooling and recovery, 0 for free cooling and NaN for other
        /// types.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double externalValue1;
            Tuple<string, string> sKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    externalValue1 = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case zentaVio.Generic.ePolyType.FreeCoolingCapacity_AirMode:
                    externalValue1 = 0;
                    break;

                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    externalValue1 = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;


                default:
                    externalValue1 = double.NaN;
                    break;
            }

            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), sKeys.Item1, sKeys.Item2, unitType, 0, externalValue1, 0);
        }

        /// <summary>
        /// Uses the size and application currently set in the engine.
        /// </summary>
        private List<Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, zentaVio.Generic.eCalcWhere operationMode)
        {
            // The base set is always read from the cooling table. For free cooling it serves only
            // as a reference for the split and is then replaced.
            List<Envelope> envelopes = zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, zentaVio.Generic.eCalcWhere.Cooling);

            // FreeCooling envelope
            if (operationMode == zentaVio.Generic.eCalcWhere.FreeCooling)
            {
                // Four-point free-cooling envelope from the limits: with the defaults (-3, -20),
                // (-3, -5), (28, 26) and (28, -20).
                Envelope fromWizard = new Envelope();

                fromWizard.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                fromWizard.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2d));
                fromWizard.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                fromWizard.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                fromWizard.LocalizationTag = "std";
                fromWizard.Type = Envelope.EnvelopeType.Standard;

                // added in 2021/04/09 - freecooling DT range change
                if (unitConfig != null)
                {
                    // Applications "Y" and "Z" split at the cooling standard envelope's maximum x
                    // plus the maximum cooling DT. Others split at its minimum x plus the minimum
                    // DT, with a different second argument.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z") /*replaces*/)
                        fromWizard.SplitFromXvalue(envelopes.Find(e => e.Type == Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0);
                    else
                        fromWizard.SplitFromXvalue(envelopes.Find(e => e.Type == Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1);
                }
                // The cooling envelopes are discarded, so free cooling returns only the built
                // envelope.
                envelopes.Clear();
                envelopes.Add(fromWizard, zentaVio.Generic.eCalcWhere.FreeCooling);
            }

            return envelopes;
        }

        /// <summary>
        /// Returns the first value of the "0"/"0" diagram, which calcWorkingModes stores as IPLV.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            double[] data = GetEfficiencyData("0", "0");

            return data[0];
        }

        /// <summary>
        /// Reads the generic diagram for the current size with an empty version and the given curve
        /// and set-point types.
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return zentaVio.Generic.LoadGenericDiagram(unitCode,
                    unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
        }
    }
}
