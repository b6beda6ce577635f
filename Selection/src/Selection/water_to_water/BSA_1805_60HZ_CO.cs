/*
 * Selects and rates one water-to-water unit that cools and heats, with optional heat recovery,
 * from its commercial code. Init attaches a configuration engine and Setup fixes the water
 * temperature limits. GetUnitData then parses the code, loads catalogue data into the shared DS
 * once per code, and on request runs calcWorkingModes. That method builds cooling, heating and
 * recovery inputs from polynomials and envelopes, runs the WaterToWater calculator and adds
 * part-load figures. GetNotes, TechnicalDocument and IsTooLong read DS and EERs, so they depend on
 * an earlier GetUnitData call.
 */
using Aldenex.Configurator;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MyDocument = PageDocument.Document;
using unitsConv = UnitsConversion;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;

namespace Selection.water_to_water
{
    class BSA_1805_60HZ_CO : _Base
    {
        #region Variables

        #region Privates

        /// <summary>
        /// Commercial code whose catalogue data are currently loaded in DS. GetUnitData compares
        /// the incoming code against it to decide whether to parse and load again.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Thermostatic valve options looked up by the application key. UpdateCoolUsrTwout takes
        /// the first slicer of the matching valve as the lowest allowed user outlet temperature.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        /// <summary>
        /// Both are set together from the power_supply key in GetUnitData and passed to the
        /// WaterToWater calculator as nominal and unit voltage.
        /// </summary>
        private int unitVolt, nominalVolt;
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Gas type as loaded from data, kept so it can be restored whenever XP10 is not chosen,
        /// even when the load is skipped for a repeated code.
        /// </summary>
        private CoolingCircuitType.GasTypes standardGasType;


        /// <summary>
        /// Gates the valve alert in GetNotes; Setup sets it to false.
        /// </summary>
        private bool showValveChange;


        /// <summary>
        /// Values from the generic diagram for the current size. Index 0 feeds Cooling.IPLV when it
        /// is nonzero, and indices 1 to 4 fill the part-load EER table in GetNotes, so the array
        /// needs at least five items there.
        /// </summary>
        private double[] EERs;


        #endregion Privates

        #endregion Variables


        #region Methods


        /// <summary>
        /// Creates a private engine for the code, so isEngineLinked is false and the methods below
        /// may overwrite the engine's commercial code on each call. Setup must run after the engine
        /// exists.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code;
            this.selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            // Only Checking selections bind the engine to matches.
            this.unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;


            Setup();
        }

        /// <summary>
        /// Adopts an engine shared with the caller. The selection type is derived from the engine
        /// rather than passed in: a bound engine means Checking, anything else means Offline.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode;
            this.selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Offline;
            this.unitConfig = engine;
            // Linked means the engine's commercial code belongs to the caller, and the methods
            // below never overwrite it.
            this.isEngineLinked = true;


            Setup();
        }

        /// <summary>
        /// Resets part-load state and fixes the default, minimum and maximum outlet temperature and
        /// temperature difference for each exchanger and mode. It also registers the valve options.
        /// Both Init overloads call it, so every instance starts from these values.
        /// </summary>
        private void Setup()
        {
            this.part_load = new partLoad();
            
            this.COOLING_GEO_WATER_OUT_MIN = 25;
            this.COOLING_GEO_WATER_OUT_MAX = 50;
            this.COOLING_GEO_WATER_OUT = 35;
            this.COOLING_GEO_WATER_DT_MIN = 3;
            this.COOLING_GEO_WATER_DT_MAX = 20;
            this.COOLING_GEO_WATER_DT = 5;


            this.COOLING_USR_WATER_OUT_MIN = -6;
            this.COOLING_USR_WATER_OUT_MAX = 16;
            this.COOLING_USR_WATER_OUT = 7;
            this.COOLING_USR_WATER_DT_MIN = 3;
            this.COOLING_USR_WATER_DT_MAX = 15;
            this.COOLING_USR_WATER_DT = 5;
            

            // Heating limits on the geo side reuse the cooling user-side limits, and the heating
            // user side below reuses the cooling geo side. Only the defaults (5 and 45) are set
            // apart, so changing a cooling range here moves its heating counterpart too.
            this.HEATING_GEO_WATER_OUT_MIN = this.COOLING_USR_WATER_OUT_MIN;
            this.HEATING_GEO_WATER_OUT_MAX = this.COOLING_USR_WATER_OUT_MAX;
            this.HEATING_GEO_WATER_OUT = 5;
            this.HEATING_GEO_WATER_DT_MIN = this.COOLING_USR_WATER_DT_MIN;
            this.HEATING_GEO_WATER_DT_MAX = this.COOLING_USR_WATER_DT_MAX;
            this.HEATING_GEO_WATER_DT = 5;


            this.HEATING_USR_WATER_OUT_MIN = this.COOLING_GEO_WATER_OUT_MIN;
            this.HEATING_USR_WATER_OUT_MAX = this.COOLING_GEO_WATER_OUT_MAX;
            this.HEATING_USR_WATER_OUT = 45;
            this.HEATING_USR_WATER_DT_MIN = this.COOLING_GEO_WATER_DT_MIN;
            this.HEATING_USR_WATER_DT_MAX = this.COOLING_GEO_WATER_DT_MAX;
            this.HEATING_USR_WATER_DT = 5;


            this.RECOVERY_WATER_OUT_MIN = 40;
            this.RECOVERY_WATER_OUT_MAX = 60;
            this.RECOVERY_WATER_OUT = 45;
            this.RECOVERY_WATER_DT_MIN = 3;
            this.RECOVERY_WATER_DT_MAX = 15;
            this.RECOVERY_WATER_DT = 5;


            this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            this.UnitInfo.IsGasReversible = false;
            this.UnitInfo.DisableEN14511 = true;


            this.showValveChange = false;
            // Two valves keyed "°" and "X"; only the one whose key matches the application key is
            // looked up later.
            this.tValves.Add(new ThermostaticValve("°", 4, 1));
            this.tValves.Add(new ThermostaticValve("X", 4, 1));
        }

        /// <summary>
        /// Loads and, when CalculateToo is true, calculates the unit described by
        /// unitDS.CommercialCode. On success the caller's reference ends up pointing at this.DS. It
        /// returns false on a parse error, a failed load, messages left over after a cached copy,
        /// or calculation errors.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // The same code as the last successful load means the data are already in DS. Only the
            // engine code is refreshed and, if asked, the caller's set is filled from DS.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref this.DS);
                    // Any message present in DS after the copy is handed to the caller, and the
                    // call fails without recalculating.
                    if (this.DS.Messages.Count > 0)
                    {
                        unitDS.Messages = this.DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here on this.DS and unitDS are the same object, so clearing and loading
                // below also change the caller's data. No code is cached until the load succeeds,
                // so a failed parse or load is retried, whichever code comes next.
                this.DS = unitDS;
                this.oldComCode = string.Empty;

                if (!this.isEngineLinked)
                {
                    this.unitConfig.CommercialCode = this.DS.CommercialCode;
                }
                // Reading a key makes the engine parse the code. A parse error ends the load here,
                // before ClearData, with oldComCode still empty.
                this.DS.UnitSize = this.unitConfig.GetKey("size");
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }
                this.DS.ClearData();

                // Voltage from the power_supply key: "5" or "6" give 220, "4" or "7" give 460, and
                // any other value gives 380.
                switch (this.unitConfig.GetKey("power_supply"))
                {
                    case "5":
                    case "6":
                        this.unitVolt = 220;
                        this.nominalVolt = 220;
                        break;

                    case "4":
                    case "7":
                        this.unitVolt = 460;
                        this.nominalVolt = 460;
                        break;

                    default:
                        this.unitVolt = 380;
                        this.nominalVolt = 380;
                        break;
                }
                

                // The power_supply key is passed in two argument positions and the version key in
                // another; every other selector is an empty string. A failed load returns false
                // and leaves oldComCode empty.
                if (!this.DS.LoadValues(unitConfig.GetKey("power_supply"), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, unitConfig.GetKey("power_supply"), string.Empty, unitConfig.GetKey("version"), string.Empty, false))
                {
                    return false;
                }

                // Read right after loading, before the XP10 branch below can replace the gas type
                // in DS.
                this.standardGasType = this.DS.GeneralData.CoolingCircuit.GasType;

                
                // Gets the _SP suffix only when the technical space is not empty, giving
                // WaterFrames_Big_SP.jpg instead of WaterFrames_Big.jpg.
                this.DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Big{0}.jpg", this.DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");


                // Loaded only on a new code; calls that repeat the code reuse this array.
                this.EERs = zentaVio.Generic.LoadGenericDiagram(this.unitCode, this.unitConfig.GetKey("size"), string.Empty, "0", "0");
                this.oldComCode = unitDS.CommercialCode;
            }


            // Runs on both paths, so toggling XP10 between calls with the same code swaps the gas
            // type without a reload.
            if (this.hasOptionalXP10)
            {
                this.DS.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
            }
            else
            {
                this.DS.GeneralData.CoolingCircuit.GasType = this.standardGasType;
            }


            // With CalculateToo false, data are loaded and the gas type is set, but no results are
            // recalculated.
            if (CalculateToo)
            {
                this.calcWorkingModes();
            }


            // IPLV is written only when the diagram's first value is nonzero; otherwise the loaded
            // value stays.
            if (this.EERs[0] != 0)
            {
                unitDS.GeneralData.Cooling.IPLV = this.EERs[0];
            }

            // From here the caller and this instance share one object, so later edits through
            // either reference are seen by both.
            unitDS = this.DS;

            return !this.DS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model key paired with an empty version, which loadPolyData and
        /// calcWorkingModes use for polynomial lookups. It returns an empty pair when Init has not
        /// run, or when an unlinked engine fails to parse the code. An unlinked engine is left
        /// holding commercialCode afterwards.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null || this.unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }


            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }


            var model = this.unitConfig.GetKey("model");
            var version = string.Empty; 
            return Tuple.Create(model, version);
        }

        /// <summary>
        /// Re-clamps two option boxes against the limits of the given code. ctrls[0] must be the
        /// cooling user outlet box and ctrls[1] the recovery outlet box, and a list with fewer than
        /// two items throws.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolUsrTwout(ctrls[0]);

            UpdateRecoveryTwout(ctrls[1]);
        }

        /// <summary>
        /// When the engine holds the requested code, envelopes come from this unit's size. A linked
        /// engine holding a different code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
            }


            return this.unitConfig.CommercialCode == commercialCode ? loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists configurations of this unit whose size lies in the capacity ranges asked by
        /// referenceDS and whose chosen options still validate. Each result pairs the engine's unit
        /// code with the unit name followed by the joined option keys.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            DataTable dt;
            List<string> version = new List<string>();
            var rangeCooling = new Tuple<int, int>(0,0);
            var rangeHeating = new Tuple<int, int>(0,0);
            

            // Without the water_chiller key, nothing is searched.
            if (!searchedKeys.Contains("water_chiller"))
            {
                return result;
            }


            // The standard and high-efficiency variants of a version family map to one version
            // key. If neither family is requested the list stays empty, and the loops below add
            // nothing.
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency"))
            {
                version.Add("°");
            }
            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                version.Add("L");
            }

            // A range stays (0,0) when no capacity is asked for that mode. Otherwise the bounds
            // are the asked capacity lowered and raised by its tolerance percentage.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) rangeCooling = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            if (referenceDS.Results.Heating.Capacity_Asked > 0) rangeHeating = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100), referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));



            dt = zentaVio.Generic.FindUnitRange(this.unitCode, version.ToArray(), rangeCooling, rangeHeating);

            if (dt == null || dt.Rows.Count == 0)
            {
                return result;
            }



            // One options array from the current configuration is reused for every candidate. Only
            // the size slot (index 0) and the version slot are overwritten per row, so all other
            // options stay as the user chose them.
            var chosenKeys = this.unitConfig.GetChosenOptions();
            foreach (DataRow row in dt.Rows)
            {
                chosenKeys[0] = row["Size"].ToString();

                foreach (string version_key in version)
                {
                    chosenKeys[this.unitConfig.GetKeyIndex("version")] = version_key;

                    // Keeps only combinations the engine accepts; a row is tried once for each
                    // requested version key.
                    if (this.unitConfig.CheckConfiguration(chosenKeys))
                    {
                        result.Add(new Tuple<string, string>(this.unitConfig.UnitCode, this.unitConfig.UnitName + string.Join("", chosenKeys.ToArray())));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Compares the unit length C from the loaded dimensions with maxLength. A length of 0 is
        /// treated as never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            var totalLength = this.DS.GeneralData.Dimensions.C;
            if (totalLength == 0)
            {
                return false;
            }

            // maxLength is scaled by 1000 for metric length systems and by 304.8 otherwise. For
            // example, maxLength 3 gives a limit of 3000 metric and 914.4 otherwise.
            return zentaVio.MySession.Current.AppSystem.IsMetricLength() ? totalLength > maxLength * 1000 : totalLength > maxLength * 304.8;
        }

        /// <summary>
        /// Builds the technical document from the last calculated results, the circuit counts and
        /// the exchanger connections. It returns null until GetUnitData has set DS.
        /// </summary>
        public override MyDocument.Paragraph[] TechnicalDocument(string language = null)
        {
            if (this.DS == null || this.unitConfig == null)
            {
                return null;
            }


            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
                this.DS.Results.Cooling.Capacity,
                this.DS.Results.Cooling.OuterExchanger.InletTemperature,
                this.DS.Results.Cooling.OuterExchanger.OutletTemperature,
                this.DS.Results.Cooling.InnerExchanger.InletTemperature,
                this.DS.Results.Cooling.InnerExchanger.OutletTemperature,
                this.DS.Results.Heating.Capacity,
                this.DS.Results.Heating.InnerExchanger.InletTemperature,
                this.DS.Results.Heating.InnerExchanger.OutletTemperature,
                this.DS.Results.Heating.OuterExchanger.InletTemperature,
                this.DS.Results.Heating.OuterExchanger.OutletTemperature,
                this.DS.GeneralData.CoolingCircuit.CircuitNumber,
                this.DS.GeneralData.CoolingCircuit.CompressorNumber,
                this.DS.GeneralData.OuterExchanger.Connections(),
                this.DS.GeneralData.InnerExchanger.Connections(),
                (string)null, 0, 0, 0d, 0, 0d,
                (string)null, 0, 0, 0d, 0, 0d,
                this.mSystem_converter);
        }

        /// <summary>
        /// With warningOnly true, it returns only the valve alert, when showValveChange is set.
        /// Otherwise it returns the IPLV part-load table, when all four diagram EERs are nonzero.
        /// The result is an empty list before GetUnitData has run.
        /// </summary>
        public override List<MyDocument.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var result = new List<MyDocument.baseElement>();

            if (this.DS == null)
            {
                return result;
            }


            if (warningOnly)
            {
                if (this.showValveChange)
                {
                    result.Add(new MyDocument.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }
            }
            else
            {
                if (this.EERs[1] != 0 && this.EERs[2] != 0 && this.EERs[3] != 0 && this.EERs[4] != 0)
                {
                    var fd = new zentaVio.FloatingDot();
                    fd.SetConversions(this.mSystem_converter);
                    fd.SetLocalization(language);
                    fd.ParseCertifications(DS.Certifications);

                    var table = new MyDocument.Table(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_TitleIPLV", language));
                    table.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                    table.BorderedRows = true;
                    table.ShowHeaderText = true;


                    //table column 0: step
                    table.Columns.Add(new MyDocument.TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));

                    //table column 1: water temperature
                    table.Columns.Add(new MyDocument.TableTextColumn("water", 25, System.Drawing.StringAlignment.Center));

                    //table column 2: weighting
                    table.Columns.Add(new MyDocument.TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));

                    //table column 3: eer
                    table.Columns.Add(new MyDocument.TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));




                    //define table header
                    table.Columns[0].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    table.Columns[0].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    // Converting a dummy value of 1 only serves to read the unit symbol for the
                    // header in the active measurement system.
                    fd.Convert(1, zentaVio.FloatingDot.Units.WaterTemperature);
                    table.Columns[1].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "tempWaterIn", language);
                    table.Columns[1].HeaderUnit = fd.Symbol;

                    table.Columns[2].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    table.Columns[2].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    fd.Convert(1, zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    table.Columns[3].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "EER", language);
                    table.Columns[3].HeaderUnit = fd.Symbol;

                    // Four load steps of 100, 75, 50 and 25 percent with water temperatures 30,
                    // 24.5, 19 and 19. Their weights of 1, 42, 45 and 12 add up to 100 percent,
                    // and EERs[1] to EERs[4] fill the steps in that order.
                    var row = table.NewRow();
                    row[0].Cell.Add("100");
                    fd.Convert(30, zentaVio.FloatingDot.Units.WaterTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("1");
                    fd.Convert(this.EERs[1], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());
                    table.Rows.Add(row);


                    row = table.NewRow();
                    row[0].Cell.Add("75");
                    fd.Convert(24.5, zentaVio.FloatingDot.Units.WaterTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("42");
                    fd.Convert(this.EERs[2], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());
                    table.Rows.Add(row);

                    
                    row = table.NewRow();
                    row[0].Cell.Add("50");
                    fd.Convert(19, zentaVio.FloatingDot.Units.WaterTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("45");
                    fd.Convert(this.EERs[3], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());
                    table.Rows.Add(row);


                    row = table.NewRow();
                    row[0].Cell.Add("25");
                    fd.Convert(19, zentaVio.FloatingDot.Units.WaterTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("12");
                    fd.Convert(this.EERs[4], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());
                    table.Rows.Add(row);



                    result.Add(table);
                }
            }


            return result;
        }


        /// <summary>
        /// Limits the cooling user outlet box to the allowed range for the current application and
        /// resets an out-of-range value to the default.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            var min = this.COOLING_USR_WATER_OUT_MIN;
            var max = this.COOLING_USR_WATER_OUT_MAX;
            var inVal = this.COOLING_USR_WATER_OUT;
            // Rounding to five decimals keeps floating-point noise on a limit value from counting
            // as out of range.
            var value = Math.Round(tbox.value, 5);

            // For application "°", the minimum becomes the first slicer of that valve instead of
            // -6.
            if (this.unitConfig.IsValue("application", "°"))
            {
                min = this.tValves.Find(this.unitConfig.GetKey("application")).Slicers[0];
            }
            // For example, with limits -6 and 16 an entry of 20 is replaced by the default 7. The
            // limits are written to the box whether or not it was reset.
            if (value < min || value > max)
            {
                tbox.value = inVal;
            }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Same clamping for the recovery outlet box: limits 40 to 60 with default 45. For example,
        /// with heat_recovery "D" the maximum drops to 50, so an entry of 55 is reset to 45.
        /// </summary>
        private void UpdateRecoveryTwout(control_item tbox)
        {
            var min = this.RECOVERY_WATER_OUT_MIN;
            var max = this.RECOVERY_WATER_OUT_MAX;
            var inVal = this.RECOVERY_WATER_OUT;
            var value = Math.Round(tbox.value, 5);

            if (this.unitConfig.IsValue("heat_recovery", "D"))
            {
                max = 50;
            }
            if (value < min || value > max)
            {
                tbox.value = inVal;
            }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }


        /// <summary>
        /// Builds the inputs for each mode, runs the WaterToWater calculator on DS and appends its
        /// messages. Unless only the chosen unit is calculated, it then fills the cooling and
        /// heating part-load lists. The polynomial and envelope loads read the entered temperatures
        /// from DS.Results, so DS must be loaded first.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater WWcalc;
            WaterToWater.UnitInfo CoolInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo HeatInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo RecInfo = new WaterToWater.UnitInfo();


            #region Cooling

            // Exchanger setpoints come from the Setup defaults, while the K coefficients and flow
            // limits come from the loaded data.
            CoolInfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            CoolInfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            CoolInfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            CoolInfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            CoolInfo.outer_exchanger.Kcoefficient = this.DS.GeneralData.OuterExchanger.Kcoefficient;
            CoolInfo.outer_exchanger.Qmin = this.DS.GeneralData.OuterExchanger.MinimumFlow;
            CoolInfo.outer_exchanger.Qmax = this.DS.GeneralData.OuterExchanger.MaximumFlow;



            CoolInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            CoolInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            CoolInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            CoolInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            CoolInfo.inner_exchanger.Kcoefficient = this.DS.GeneralData.InnerExchanger.Kcoefficient;
            CoolInfo.inner_exchanger.Qmin = this.DS.GeneralData.InnerExchanger.MinimumFlow;
            CoolInfo.inner_exchanger.Qmax = this.DS.GeneralData.InnerExchanger.MaximumFlow;



            CoolInfo.Capacity = this.DS.GeneralData.Cooling.Capacity;
            CoolInfo.Power = this.DS.GeneralData.Cooling.Power;
            CoolInfo.Current = this.DS.GeneralData.Cooling.Current;


            // Polynomials depend on DS.Results, so they must be loaded after GetUnitData has
            // filled DS.
            CoolInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            CoolInfo.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);

            CoolInfo.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            #endregion Cooling



            #region Heating

            if (this.DS.Results.Heating.ToDo)
            {
                // Heating starts as a deep copy of cooling, so it keeps the cooling exchanger
                // setpoints and nominal data. Only the polynomials and envelopes are replaced, and
                // editing HeatInfo does not alter CoolInfo.
                HeatInfo = CoolInfo.DeepCopy();

                HeatInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
                HeatInfo.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);

                HeatInfo.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);
            }

            #endregion Heating



            #region Recovery

            if (this.DS.Results.Recovery.ToDo)
            {
                // Recovery option "D" uses the partial recovery polynomial and sets Power to -1.
                // Any other recovery uses the total recovery polynomial and leaves Power unset.
                if (this.unitConfig.IsValue("heat_recovery", "D"))
                {
                    RecInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                    RecInfo.Power = -1;
                }
                else
                {
                    RecInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryCapacity);
                }
                RecInfo.Capacity = this.DS.GeneralData.Recovery.Capacity;



                RecInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                RecInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
                RecInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                RecInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                RecInfo.inner_exchanger.Kcoefficient = this.DS.GeneralData.RecoveryExchanger.Kcoefficient;
                RecInfo.inner_exchanger.Qmin = this.DS.GeneralData.RecoveryExchanger.MinimumFlow;
                RecInfo.inner_exchanger.Qmax = this.DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            #endregion Recovery

            // The heating and recovery inputs stay empty UnitInfo objects when their mode is not
            // requested. The WaterToWater calculator gets both voltages and the data set's
            // calculation rule.
            WWcalc = new WaterToWater(CoolInfo, null, HeatInfo, RecInfo, null, this.nominalVolt, this.unitVolt, this.DS.CalculationRule);

            WWcalc.IsWaterReversible = true;
            WWcalc.HasOptionalXP10 = this.hasOptionalXP10;
            WWcalc.SkipStatusOnErrors = SkipStatusOnErrors;


            #region Calculation

            // Run writes results into DS; its messages are appended, so messages from the load are
            // kept.
            WWcalc.Run(this.DS);
            DS.Messages.AddRange(WWcalc.Messages);

            #endregion Calculation



            //If unit selection is not "Complete" no calculation is performed
            if (this.CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.OnlyChosenUnit)
                return;



            var pSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);


            this.part_load.hasOptionalXP10 = this.hasOptionalXP10;

            // Each part-load list is filled only when the calculator produced entries. The first
            // entry is seeded with the nominal capacity and power from the data before the AHRI
            // calculation runs over the list.
            if (this.DS.Results.Cooling.PartLoadData.Count > 0)
            {
                this.DS.Results.Cooling.PartLoadData[0].Capacity = this.DS.GeneralData.Cooling.Capacity;
                this.DS.Results.Cooling.PartLoadData[0].Power = this.DS.GeneralData.Cooling.Power;

                this.part_load.Calculate4AHRI(this.unitCode, this.unitConfig.GetKey("size"), pSearchKeys.Item1, pSearchKeys.Item2, 
                    this.DS.Results.Cooling.PartLoadData, 
                    this.DS.GeneralData.OuterExchanger.Kcoefficient, this.DS.GeneralData.InnerExchanger.Kcoefficient, this.DS.GeneralData.CoolingCircuit.ThermalDispersion, 
                    null, null, WWcalc.IsWaterReversible, 
                    partLoad.OperatingMode.Cooling);
            }


            if (this.DS.Results.Heating.PartLoadData.Count > 0)
            {
                this.DS.Results.Heating.PartLoadData[0].Capacity = this.DS.GeneralData.Cooling.Capacity;
                this.DS.Results.Heating.PartLoadData[0].Power = this.DS.GeneralData.Cooling.Power;

                this.part_load.Calculate4AHRI(this.unitCode, this.unitConfig.GetKey("size"), pSearchKeys.Item1, pSearchKeys.Item2, 
                    this.DS.Results.Heating.PartLoadData, 
                    this.DS.GeneralData.OuterExchanger.Kcoefficient, this.DS.GeneralData.InnerExchanger.Kcoefficient, this.DS.GeneralData.CoolingCircuit.ThermalDispersion, 
                    null, null, WWcalc.IsWaterReversible, 
                    partLoad.OperatingMode.Heating);
            }
        }

        /// <summary>
        /// Loads the polynomial of the given type for the current size and model. Its water
        /// variable is the outlet temperature that CalculatePolynomialOutletWater derives from the
        /// entered inlet, outlet, temperature difference and thermal step of the matching
        /// exchanger.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            // Stays NaN for any type not handled in the switch below.
            double twin = double.NaN;

            var pSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    // Partial recovery is evaluated on the cooling outer exchanger's water, like
                    // the cooling polynomials.
                    twin = WaterToWater.CalculatePolynomialOutletWater(this.DS.Results.Cooling.OuterExchanger.InletTemperature, this.DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, this.DS.Results.Cooling.OuterExchanger.ThermalStep, OperatingMode.Cooling);
                    break;

                case zentaVio.Generic.ePolyType.HeatingCapacity:
                    // Heating types are looked up under the matching cooling type, but evaluated
                    // at the heating outer exchanger's water with the heating temperature
                    // difference.
                    unitType = zentaVio.Generic.ePolyType.CoolingCapacity;
                    twin = WaterToWater.CalculatePolynomialOutletWater(this.DS.Results.Heating.OuterExchanger.InletTemperature, this.DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, this.DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;

                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    unitType = zentaVio.Generic.ePolyType.CoolingAbsorbed;
                    twin = WaterToWater.CalculatePolynomialOutletWater(this.DS.Results.Heating.OuterExchanger.InletTemperature, this.DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, this.DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;

                case zentaVio.Generic.ePolyType.TotalRecoveryCapacity:
                    // Total recovery uses the recovery exchanger's water in heating mode.
                    twin = WaterToWater.CalculatePolynomialOutletWater(this.DS.Results.Recovery.InnerExchanger.InletTemperature, this.DS.Results.Recovery.InnerExchanger.OutletTemperature, RECOVERY_WATER_DT, this.DS.Results.Recovery.InnerExchanger.ThermalStep, OperatingMode.Heating);
                    break;
            }

            return zentaVio.Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), pSearchKeys.Item1, pSearchKeys.Item2, unitType, 0, twin, 0);
        }

        /// <summary>
        /// Always reads the cooling envelope table for the current size; useAs only tells the
        /// loader which mode the envelopes will serve.
        /// </summary>
        private List<Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere useAs)
        {
            return zentaVio.Generic.LoadEnvelopes(this.unitCode, this.unitConfig.GetKey("size"), string.Empty, zentaVio.Generic.eCalcWhere.Cooling, useAs);
        }
        #endregion
    }
}
