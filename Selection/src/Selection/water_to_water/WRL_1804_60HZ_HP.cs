/*
 * Wraps a configurator engine and a water-to-water heat pump calculator for one unit family. It
 * turns a commercial code into loaded catalogue data, operating-point results, envelopes, notes
 * and a technical document. Init stores the engine and calls Setup, which fixes the temperature
 * and temperature-difference limits and registers two thermostatic valves keyed by application
 * value. GetUnitData loads a new code into DS, caches it by commercial code, and runs
 * calcWorkingModes, which builds cooling, heating and optional recovery inputs from DS,
 * polynomials and envelopes. GetNotes, TechnicalDocument and IsTooLong read the DS and EERs that
 * GetUnitData leaves behind, and showValveChange carries an envelope outcome from calcWorkingModes
 * to GetNotes.
 */
using System;
using System.Collections.Generic;

namespace Selection.water_to_water
{
    internal class WRL_1804_60HZ_HP : _Base
    {
        /// <summary>
        /// GetUnitData always gives this field and nominalVolt the same number; unitVolt also
        /// selects the pump lists in loadPlumbingData, so it must be set before that call.
        /// </summary>
        private int unitVolt;             // 208V or 230V or 460V or 575V
        private int nominalVolt;          // 230V or 460V or 575V
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Reset by Setup and at the start of calcWorkingModes, set by loadEnvelopes when the "X"
        /// valve leaves the envelopes dashed, and read by GetNotes to add the valve alert.
        /// </summary>
        private bool showValveChange;
        /// <summary>
        /// Filled from the generic diagram for the unit code and size. Index 0 feeds IPLV in
        /// GetUnitData, and indexes 1 to 4 feed the four EER rows in GetNotes, where a zero at any
        /// of them hides the table.
        /// </summary>
        private double[] EERs;
        /// <summary>
        /// Commercial code whose data is held in DS; an equal code in GetUnitData skips reloading.
        /// It is cleared before a load and set only after every load step has succeeded.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Looked up by the current application value: a match narrows envelopes in loadEnvelopes
        /// and supplies the lower outlet bound for the cooling-user and heating-geo controls when
        /// application is "°".
        /// </summary>
        private Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();
        
        /// <summary>
        /// Strips the ".NA" suffix from the stored unit code only, while the engine still receives
        /// the full code. Checking mode binds the engine to matches. Because the engine is owned
        /// here, later calls may overwrite its commercial code freely.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".NA", string.Empty);
            this.selType = sel_type;
            this.unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;
            this.Setup();
        }

        /// <summary>
        /// Derives the selection type back from the engine's BindToMatches flag. Marking the engine
        /// linked stops every method here from assigning a commercial code to it, so the caller
        /// keeps control of which code the engine holds.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            this.selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Selecting;
            this.unitConfig = engine;
            this.isEngineLinked = true;
            this.Setup();
        }

        private void Setup()
        {
            // A new part-load calculator is created on each Init.
            this.part_load = new Aldenex.ChillerSelector.partLoad();

            this.COOLING_GEO_WATER_OUT_MIN = 25.0d;
            this.COOLING_GEO_WATER_OUT_MAX = 55.0d;
            this.COOLING_GEO_WATER_OUT = 34.75d;
            this.COOLING_GEO_WATER_DT_MIN = 3.0d;
            this.COOLING_GEO_WATER_DT_MAX = 15.0d;
            this.COOLING_GEO_WATER_DT = 5.17d;

            this.COOLING_USR_WATER_OUT_MIN = 4.0d;
            this.COOLING_USR_WATER_OUT_MAX = 18.0d;
            this.COOLING_USR_WATER_OUT = 6.7d;
            this.COOLING_USR_WATER_DT_MIN = 3.0d;
            this.COOLING_USR_WATER_DT_MAX = 15.0d;
            this.COOLING_USR_WATER_DT = 5.56d;

            // Used instead of the cooling geo-side DT limits when pump_geo is "V". The nominal
            // 15.0 sits at the top of its 5.0 to 15.0 range.
            this.PVALVE_WATER_DT_MIN = 5.0d;
            this.PVALVE_WATER_DT_MAX = 15.0d;
            this.PVALVE_WATER_DT = 15.0d;

            // Heating limits borrow the cooling ones crosswise: the heating geo side reuses the
            // cooling user side's limits, and the heating user side below reuses the cooling geo
            // side's. Changing a cooling limit here therefore also moves the matching heating
            // limit, while the nominal values stay separate.
            this.HEATING_GEO_WATER_OUT_MIN = this.COOLING_USR_WATER_OUT_MIN;
            this.HEATING_GEO_WATER_OUT_MAX = this.COOLING_USR_WATER_OUT_MAX;
            this.HEATING_GEO_WATER_OUT = 5.0d;
            this.HEATING_GEO_WATER_DT_MIN = this.COOLING_USR_WATER_DT_MIN;
            this.HEATING_GEO_WATER_DT_MAX = this.COOLING_USR_WATER_DT_MAX;
            this.HEATING_GEO_WATER_DT = 5.0d;

            this.HEATING_USR_WATER_OUT_MIN = this.COOLING_GEO_WATER_OUT_MIN;
            this.HEATING_USR_WATER_OUT_MAX = this.COOLING_GEO_WATER_OUT_MAX;
            this.HEATING_USR_WATER_OUT = 45.0d;
            this.HEATING_USR_WATER_DT_MIN = this.COOLING_GEO_WATER_DT_MIN;
            this.HEATING_USR_WATER_DT_MAX = this.COOLING_GEO_WATER_DT_MAX;
            this.HEATING_USR_WATER_DT = 5.0d;

            this.RECOVERY_WATER_OUT_MIN = 25.0d;
            this.RECOVERY_WATER_OUT_MAX = 60.0d;
            this.RECOVERY_WATER_OUT = 45.0d;
            this.RECOVERY_WATER_DT_MIN = 5.0d;
            this.RECOVERY_WATER_DT_MAX = 15.0d;
            this.RECOVERY_WATER_DT = 5.0d;

            this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            this.UnitInfo.IsGasReversible = true;
            this.UnitInfo.DisableEN14511 = true;

            this.showValveChange = false;

            // Both valves are built with the same 4.0 and 1 and differ only in name; loadEnvelopes
            // tests that name for "X" to choose how envelopes are cut.
            this.tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4.0d, 1));
            this.tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("X", 4.0d, 1));
        }

        /// <summary>
        /// Returns false on a parse error, a failed catalogue load, a too-cold recovery inlet,
        /// messages left after a cached copy, or error messages in DS; warnings alone still give
        /// true. On the normal path the caller's reference ends up pointing at DS.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            // Cached path: a code equal to the last fully loaded one reuses DS and only copies it
            // into the caller's set when a calculation is requested.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                // Puts an unlinked engine back on this code, since PolynomialSearchKeys,
                // GetEnvelopes or UpdateOptions may have pointed it at another one since the load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Messages left on DS after the copy are handed back with a false result. A
                    // code that failed to parse or load is not cached.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref this.DS);

                    if (this.DS.Messages.Count > 0)
                    {
                        unitDS.Messages = this.DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // The caller's data set becomes the working one and the code is remembered once
                // loaded. A later call with the same code takes the cached branch above.
                this.DS = unitDS;
                this.oldComCode = string.Empty;

                if (!this.isEngineLinked)
                {
                    this.unitConfig.CommercialCode = this.DS.CommercialCode;
                }
                this.DS.UnitSize = this.unitConfig.GetKey("size");

                // A parse error returns false before ClearData, so the caller's data set is left
                // as it was apart from UnitSize.
                if (this.unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }
                // Clearing before voltages and LoadValues makes each new code start from empty
                // data.
                this.DS.ClearData();

                // SET UNIT VOLTAGE
                switch (this.unitConfig.GetKey("power_supply"))
                {
                    // Power-supply key "6" gives 230 V and "8" gives 575 V; any other value,
                    // including a missing one, falls to 460 V.
                    case "6":
                        this.unitVolt = 230;
                        this.nominalVolt = 230;
                        break;
                    case "8":
                        this.unitVolt = 575;
                        this.nominalVolt = 575;
                        break;
                    default:
                        this.unitVolt = 460;
                        this.nominalVolt = 460;
                        break;
                }
                // The power-supply key is passed twice, and the database version is built from the
                // heat-recovery and both pump keys; a false result ends the load with nothing
                // cached.
                if (this.DS.LoadValues(this.unitConfig.GetKey("power_supply"), this.unitConfig.GetKey("pump_geo"), this.unitConfig.GetKey("pump_user"), string.Empty, string.Empty, string.Empty, this.unitConfig.GetKey("power_supply"), string.Empty, zentaVio.Generic.BuildDbVersion(new string[] { this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("pump_user"), this.unitConfig.GetKey("pump_geo") }), string.Empty, false) == false)
                {
                    return false;
                }
                // Picks WRL_Big.jpg, or WRL_Big_SP.jpg when the technical space dimensions are not
                // empty.
                this.DS.GeneralData.Dimensions.DrawingName = string.Format("WRL_Big{0}.jpg", this.DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // Plumbing must follow LoadValues because it adds pump currents onto the
                // electrical values just loaded.
                this.loadPlumbingData();
                this.EERs = zentaVio.Generic.LoadGenericDiagram(this.unitCode, this.unitConfig.GetKey("size"), string.Empty, "0", "0");
                // The cache key is set last so only a fully loaded code is ever reused.
                this.oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                // CHECK RECOVERY TOO-LOW INLET TEMP WITH SEA WARNING
                if (this.unitConfig.IsValue("heat_recovery", "D") == true)
                {
                    // Only heat recovery "D" with application "Y" or "Z" is checked. An inlet of
                    // 30.0 adds a message to the caller's set and returns false before any
                    // calculation. An inlet of 35.0 or above passes and instead adds a note to the
                    // recovery results.
                    if (this.unitConfig.IsValue("application", "Y") == true || this.unitConfig.IsValue("application", "Z") == true)
                    {
                        if (this.DS.Results.Recovery.InnerExchanger.InletTemperature < 35.0)
                        {
                            unitDS.Messages.Add(new zentaVio.Generic.CalculationMessage()
                            {
                                where = zentaVio.Generic.eCalcWhere.Recovery,
                                message = zentaVio.Generic.eCalcMessages.TooLowInletTemp_Recovery
                            });
                            return false;
                        }

                        this.DS.Results.Recovery.Messages.Add(new Tuple<zentaVio.Generic.ResourceManagers, string>(zentaVio.Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // CALCULATE OPERATIONS
                this.calcWorkingModes();
            }

            // IPLV is written only when the diagram's first value is nonzero and both pump keys
            // are "°".
            if (this.EERs[0] != 0 && this.unitConfig.IsValue("pump_user", "°") && this.unitConfig.IsValue("pump_geo", "°"))
            {
                unitDS.GeneralData.Cooling.IPLV = this.EERs[0];
            }

            // The caller's reference now points at the shared DS field, so later calls on this
            // object can change the data set the caller holds.
            unitDS = this.DS;
            // Only error messages fail the call; warnings and notes still return true.
            return !this.DS.Messages.HasErrors();
        }

        /// <summary>
        /// The mode argument is not read, so cooling and heating get the same pair: the model key
        /// and an empty second key. Both keys are empty when the unit code or engine is missing or,
        /// for an unlinked engine, when the given code fails to parse. For an unlinked engine the
        /// call also changes its commercial code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null | this.unitConfig == null)
            {
                return Tuple.Create<string, string>(string.Empty, string.Empty);
            }
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create<string, string>(string.Empty, string.Empty);
                }
            }

            string sk1 = this.unitConfig.GetKey("model");
            string sk2 = string.Empty;
            return Tuple.Create<string, string>(sk1, sk2);
        }

        /// <summary>
        /// Expects at least five controls in a fixed order: cooling user outlet, cooling geo DT,
        /// heating geo outlet, heating geo DT and heating user DT; fewer throws. The engine code is
        /// set first because the limits depend on its application and pump_geo values.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercial_code;
            }
            this.UpdateCoolUsrTwout(ctrls[0]);
            this.UpdateCoolGeoDt(ctrls[1]);
            this.UpdateHeatGeoTwout(ctrls[2]);
            this.UpdateHeatGeoDt(ctrls[3]);
            this.UpdateHeatUsrDt(ctrls[4]);
        }

        /// <summary>
        /// parameters[0] is read as the outlet temperature and must be present. For a linked engine
        /// the code is never assigned, so any code other than the engine's falls back to the base
        /// implementation, which receives no outlet temperature.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
            }
            if (this.unitConfig.CommercialCode == commercialCode)
            {
                return this.loadEnvelopes(mode, parameters[0]);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Returns nothing unless both the heat-pump and standard-version search keys are present.
        /// It then walks every size, soft-start option and application value, editing the chosen
        /// option list in place. A configuration is kept when its cooling envelope covers the
        /// reference cooling outlet on the x axis and its heating envelope covers the reference
        /// heating user outlet on the y axis.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS)
        {
            List<Tuple<string, string>> rtn = new List<Tuple<string, string>>();

            // there is direct search
            if (searchedKeys.Contains("water_heatpump") == false)
            {
                return rtn;
            }
            // ...search standard
            if (searchedKeys.Contains("version-standard") == false)
            {
                return rtn;
            }

            List<string> options = this.unitConfig.GetChosenOptions();
            string[] unitSizes = this.unitConfig.ReadSizeList();
            List<Aldenex.ChillerSelector.Calculator.Envelope> envC;
            bool done = false;

            foreach (string sz in unitSizes)
            {
                // Position 0 of the option list is treated as the size here.
                options[0] = sz;

                foreach (string softStart in this.unitConfig.GetKeyOptionList("soft_start"))
                {
                    options[this.unitConfig.GetKeyIndex("soft_start")] = softStart;
                    // done is reset for each soft-start value, so each size and soft-start pair
                    // adds at most one entry, taken from the first application that passes.
                    done = false;

                    foreach (string app in this.unitConfig.GetKeyOptionList("application"))
                    {
                        if (done == false)
                        {
                            options[this.unitConfig.GetKeyIndex("application")] = app;

                            // Invalid option combinations are skipped before any envelope is
                            // loaded.
                            if (this.unitConfig.CheckConfiguration(options))
                            {
                                // The explicit overload is used, so these calls do not read the
                                // engine's current size or application. DS still matters, because
                                // loadEnvelopes branches on whether DS is null.
                                var envW = this.loadEnvelopes(options[this.unitConfig.GetKeyIndex("size")], string.Empty, options[this.unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Cooling, referenceDS.Results.Cooling.InnerExchanger.OutletTemperature);
                                envC = this.loadEnvelopes(options[this.unitConfig.GetKeyIndex("size")], string.Empty, options[this.unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Heating, referenceDS.Results.Heating.OuterExchanger.OutletTemperature);

                                if (envW.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature)
                                    && envC.IsInRangeOfYaxis((float)referenceDS.Results.Heating.InnerExchanger.OutletTemperature))
                                {
                                    // The entry pairs the unit code with the unit name followed by
                                    // all option values joined without separators.
                                    rtn.Add(new Tuple<string, string>(this.unitConfig.UnitCode, this.unitConfig.UnitName + string.Join("", options.ToArray())));
                                    done = true;
                                }
                            }
                        }
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Compares dimension B against maxLength scaled by 1000 for metric length settings or by
        /// 304.8 otherwise; for maxLength 3 the limits are 3000 and 914.4.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int l = this.DS.GeneralData.Dimensions.B;

            if (l == 0)
            {
                return false;    // the drawing has not yet calculated yet or the unit does not have the dimension data
            }
            if (zentaVio.MySession.Current.AppSystem.IsMetricLength())
            {
                return l > (maxLength * 1000);
            }
            else
            {
                return l > (maxLength * 304.8d);
            }
        }

        /// <summary>
        /// Returns null until GetUnitData has set DS. A pump key name is passed only when that pump
        /// option is not "°". The capacities and temperatures are those of the last calculation
        /// stored in DS.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (this.DS == null | this.unitConfig == null)
            {
                return null;
            }

            return zentaVio.Generic.GetTechnicalDocument(language,
                this.unitConfig, "model", false,
                this.DS.Results.Cooling.Capacity, this.DS.Results.Cooling.OuterExchanger.InletTemperature, this.DS.Results.Cooling.OuterExchanger.OutletTemperature, this.DS.Results.Cooling.InnerExchanger.InletTemperature, this.DS.Results.Cooling.InnerExchanger.OutletTemperature,
                this.DS.Results.Heating.Capacity, this.DS.Results.Heating.OuterExchanger.InletTemperature, this.DS.Results.Heating.OuterExchanger.OutletTemperature, this.DS.Results.Heating.InnerExchanger.InletTemperature, this.DS.Results.Heating.InnerExchanger.OutletTemperature,
                this.DS.GeneralData.CoolingCircuit.CircuitNumber, this.DS.GeneralData.CoolingCircuit.CompressorNumber, this.DS.GeneralData.OuterExchanger.Connections(), this.DS.GeneralData.InnerExchanger.Connections(),
                this.unitConfig.IsValue("pump_geo", "°") == true ? null : "pump_geo", this.DS.Results.Cooling.OuterPumps.Count, this.DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber, this.DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity, 0, 0.0d,
                this.unitConfig.IsValue("pump_user", "°") == true ? null : "pump_user", this.DS.Results.Cooling.InnerPumps.Count, this.DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, this.DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity, 0, 0.0d,
                this.mSystem_converter);
        }

        /// <summary>
        /// With warningOnly set it returns alerts only; otherwise it returns only the IPLV table.
        /// An empty list comes back when DS is null.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> rtn = new List<PageDocument.Document.baseElement>();

            if (this.DS == null)
            {
                return rtn;
            }
            if (warningOnly)
            {
                // Uses the same condition as the recovery check in GetUnitData, so the alert
                // appears for heat recovery "D" with application "Y" or "Z" whatever the inlet
                // temperature was.
                if (this.unitConfig.IsValue("heat_recovery", "D") == true)
                {
                    if (this.unitConfig.IsValue("application", "Y") == true || this.unitConfig.IsValue("application", "Z") == true)
                    {
                        rtn.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }
                // A GetUnitData call without calculation leaves this flag as the last calculation
                // set it.
                if (this.showValveChange)
                {
                    rtn.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }
            }
            else
            {
                // The table appears only when EER entries 1 to 4 are all nonzero and both pump
                // keys are "°".
                if (this.EERs[1] != 0d & this.EERs[2] != 0d & this.EERs[3] != 0d & this.EERs[4] != 0d && this.unitConfig.IsValue("pump_user", "°") && this.unitConfig.IsValue("pump_geo", "°"))
                {
                    zentaVio.FloatingDot fd = new zentaVio.FloatingDot();
                    PageDocument.Document.Table t;
                    PageDocument.Document.TableRow tr;

                    // fd converts each value into the session's unit system and language. It is
                    // reused for every cell, so each Convert must come before the ToString or
                    // Symbol it feeds.
                    fd.SetConversions(this.mSystem_converter);
                    fd.SetLocalization(language);
                    fd.ParseCertifications(this.DS.Certifications);

                    t = new PageDocument.Document.Table(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_TitleIPLV", language)) { Margin = new System.Windows.Forms.Padding(0, 0, 0, 25), BorderedRows = true, ShowHeaderText = true };

                    t.Columns.Add(new PageDocument.Document.TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    t.Columns.Add(new PageDocument.Document.TableTextColumn("water", 25, System.Drawing.StringAlignment.Center));
                    t.Columns.Add(new PageDocument.Document.TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    t.Columns.Add(new PageDocument.Document.TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    t.Columns[0].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    t.Columns[0].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting 1 here only sets fd's unit, so that Symbol gives the header unit.
                    fd.Convert(1d, zentaVio.FloatingDot.Units.WaterTemperature);
                    t.Columns[1].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "tempWaterIn", language);
                    t.Columns[1].HeaderUnit = fd.Symbol;
                    t.Columns[2].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    t.Columns[2].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    fd.Convert(1d, zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    t.Columns[3].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "EER", language);
                    t.Columns[3].HeaderUnit = fd.Symbol;

                    // Four fixed rows follow for 100, 75, 50 and 25 percent load, each with a
                    // fixed water temperature and a weight. The weights 1, 42, 45 and 12 add up to
                    // 100, and the 50 and 25 percent rows share the same temperature.
                    tr = t.NewRow();
                    tr[0].Cell.Add("100");
                    fd.Convert(29.444d, zentaVio.FloatingDot.Units.WaterTemperature);
                    tr[1].Cell.Add(fd.ToString());
                    tr[2].Cell.Add("1");
                    fd.Convert(this.EERs[1], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(fd.ToString());
                    t.Rows.Add(tr);

                    tr = t.NewRow();
                    tr[0].Cell.Add("75");
                    fd.Convert(23.888d, zentaVio.FloatingDot.Units.WaterTemperature);
                    tr[1].Cell.Add(fd.ToString());
                    tr[2].Cell.Add("42");
                    fd.Convert(this.EERs[2], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(fd.ToString());
                    t.Rows.Add(tr);

                    tr = t.NewRow();
                    tr[0].Cell.Add("50");
                    fd.Convert(18.333d, zentaVio.FloatingDot.Units.WaterTemperature);
                    tr[1].Cell.Add(fd.ToString());
                    tr[2].Cell.Add("45");
                    fd.Convert(this.EERs[3], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(fd.ToString());
                    t.Rows.Add(tr);

                    tr = t.NewRow();
                    tr[0].Cell.Add("25");
                    fd.Convert(18.333d, zentaVio.FloatingDot.Units.WaterTemperature);
                    tr[1].Cell.Add(fd.ToString());
                    tr[2].Cell.Add("12");
                    fd.Convert(this.EERs[4], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(fd.ToString());
                    t.Rows.Add(tr);

                    rtn.Add(t);
                }
            }

            return rtn;
        }

        /// <summary>
        /// Out-of-range values are reset to the nominal value rather than clamped: with the default
        /// 4.0 to 18.0 range, 20 becomes 6.7. Rounding to five decimals lets 18.000001 count as
        /// 18.0 and pass.
        /// </summary>
        private void UpdateCoolUsrTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double l = this.COOLING_USR_WATER_OUT_MIN;
            double h = this.COOLING_USR_WATER_OUT_MAX;
            double n = this.COOLING_USR_WATER_OUT;
            double v = Math.Round(tbox.value, 5);

            // When application is "°", the lower bound comes from that valve's first slicer
            // instead of 4.0.
            if (this.unitConfig.IsValue("application", "°") == true)
            {
                l = this.tValves.Find(this.unitConfig.GetKey("application")).Slicers[0];
            }
            if (v < l | v > h) { tbox.value = n; }

            tbox.minimum_value = l;
            tbox.maximum_value = h;
        }

        /// <summary>
        /// With pump_geo "V" the range becomes 5.0 to 15.0 with nominal 15.0. A value of 3 passes
        /// the standard 3.0 to 15.0 range but is reset to 15.0 under "V".
        /// </summary>
        private void UpdateCoolGeoDt(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double l = this.COOLING_GEO_WATER_DT_MIN;
            double h = this.COOLING_GEO_WATER_DT_MAX;
            double n = this.COOLING_GEO_WATER_DT;
            double v = Math.Round(tbox.value, 5);

            if (this.unitConfig.IsValue("pump_geo", "V") == true)
            {
                l = this.PVALVE_WATER_DT_MIN;
                h = this.PVALVE_WATER_DT_MAX;
                n = this.PVALVE_WATER_DT;
            }
            if (v < l | v > h) { tbox.value = n; }

            tbox.minimum_value = l;
            tbox.maximum_value = h;
        }

        /// <summary>
        /// Same rule as the cooling user outlet, applied to the heating geo limits (4.0 to 18.0,
        /// nominal 5.0) that Setup copies from the cooling user ones.
        /// </summary>
        private void UpdateHeatGeoTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double l = this.HEATING_GEO_WATER_OUT_MIN;
            double h = this.HEATING_GEO_WATER_OUT_MAX;
            double n = this.HEATING_GEO_WATER_OUT;
            double v = Math.Round(tbox.value, 5);

            if (this.unitConfig.IsValue("application", "°") == true)
            {
                l = this.tValves.Find(this.unitConfig.GetKey("application")).Slicers[0];
            }
            if (v < l | v > h) { tbox.value = n; }

            tbox.minimum_value = l;
            tbox.maximum_value = h;
        }

        /// <summary>
        /// pump_geo "V" raises only the lower bound to 5.0, while the nominal stays 5.0 and the
        /// upper bound 15.0, so a value of 4 resets to 5.0 there.
        /// </summary>
        private void UpdateHeatGeoDt(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double l = this.HEATING_GEO_WATER_DT_MIN;
            double h = this.HEATING_GEO_WATER_DT_MAX;
            double n = this.HEATING_GEO_WATER_DT;
            double v = Math.Round(tbox.value, 5);

            if (this.unitConfig.IsValue("pump_geo", "V") == true)
            {
                l = 5.0d;
            }

            if (v < l | v > h) { tbox.value = n; }

            tbox.minimum_value = l;
            tbox.maximum_value = h;
        }

        /// <summary>
        /// pump_geo "V" narrows the heating user DT to 5.0 to 10.0 with nominal 5.0; a value of 12,
        /// valid in the standard 3.0 to 15.0 range, resets to 5.0.
        /// </summary>
        private void UpdateHeatUsrDt(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double l = this.HEATING_USR_WATER_DT_MIN;
            double h = this.HEATING_USR_WATER_DT_MAX;
            double n = this.HEATING_USR_WATER_DT;
            double v = Math.Round(tbox.value, 5);

            if (this.unitConfig.IsValue("pump_geo", "V") == true)
            {
                l = 5.0d;
                h = 10.0d;
                n = 5.0d;
            }
            if (v < l | v > h) { tbox.value = n; }

            tbox.minimum_value = l;
            tbox.maximum_value = h;
        }

        /// <summary>
        /// Builds three input sets from the fixed limits and the loaded DS, runs the water-to-water
        /// calculator on DS and appends its messages. Unless only data is wanted, it then fills
        /// part-load results for cooling and heating.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater calc;
            Aldenex.ChillerSelector.WaterToWater.UnitInfo info_c = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo info_h = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo info_r = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();

            // Cleared before the envelopes below are loaded, since loading them is what may set it
            // again.
            this.showValveChange = false;

            // FILL OUT COOLING INFO
            info_c.outer_exchanger.WaterOut_temperature = this.COOLING_GEO_WATER_OUT;
            // The cooling geo-side DT and its range switch to the valve limits with pump_geo "V",
            // matching UpdateCoolGeoDt.
            if (this.unitConfig.IsValue("pump_geo", "V") == true)
            {
                info_c.outer_exchanger.DT = this.PVALVE_WATER_DT;
                info_c.outer_exchanger.DT_min = this.PVALVE_WATER_DT_MIN;
                info_c.outer_exchanger.DT_max = this.PVALVE_WATER_DT_MAX;
            }
            else
            {
                info_c.outer_exchanger.DT = this.COOLING_GEO_WATER_DT;
                info_c.outer_exchanger.DT_min = this.COOLING_GEO_WATER_DT_MIN;
                info_c.outer_exchanger.DT_max = this.COOLING_GEO_WATER_DT_MAX;
            }
            info_c.outer_exchanger.Kcoefficient = this.DS.GeneralData.OuterExchanger.Kcoefficient;
            info_c.outer_exchanger.Qmin = this.DS.GeneralData.InnerExchanger.MinimumFlow;      // reversed
            info_c.outer_exchanger.Qmax = this.DS.GeneralData.InnerExchanger.MaximumFlow;      // reversed
            info_c.inner_exchanger.WaterOut_temperature = this.COOLING_USR_WATER_OUT;
            info_c.inner_exchanger.DT = this.COOLING_USR_WATER_DT;
            info_c.inner_exchanger.DT_min = this.COOLING_USR_WATER_DT_MIN;
            info_c.inner_exchanger.DT_max = this.COOLING_USR_WATER_DT_MAX;
            info_c.inner_exchanger.Kcoefficient = this.DS.GeneralData.InnerExchanger.Kcoefficient;
            info_c.inner_exchanger.Qmin = this.DS.GeneralData.OuterExchanger.MinimumFlow;      // reversed
            info_c.inner_exchanger.Qmax = this.DS.GeneralData.OuterExchanger.MaximumFlow;      // reversed
            // loadPolyData reads geo-side temperatures from DS results, so DS must already hold
            // the current operating inputs here.
            info_c.coeff_capacity = this.loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            info_c.coeff_power = this.loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            info_c.Capacity = this.DS.GeneralData.Cooling.Capacity;
            info_c.Power = this.DS.GeneralData.Cooling.Power;
            info_c.Current = this.DS.GeneralData.Cooling.Current;
            // Cooling envelopes are keyed on the user-side outlet and heating ones below on the
            // geo-side outlet. For the "X" valve these values decide between dashing and
            // splitting.
            info_c.envelopes = this.loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling, this.DS.Results.Cooling.InnerExchanger.OutletTemperature);

            // FILL OUT HEATING INFO
            info_h.outer_exchanger.WaterOut_temperature = this.HEATING_GEO_WATER_OUT;
            // As in UpdateHeatGeoDt, pump_geo "V" only raises the minimum to 5.
            if (this.unitConfig.IsValue("pump_geo", "V") == true)
            {
                info_h.outer_exchanger.DT_min = 5;
            }
            else
            {
                info_h.outer_exchanger.DT_min = this.HEATING_GEO_WATER_DT_MIN;
            }
            info_h.outer_exchanger.DT = this.HEATING_GEO_WATER_DT;
            info_h.outer_exchanger.DT_max = this.HEATING_GEO_WATER_DT_MAX;
            info_h.outer_exchanger.Kcoefficient = this.DS.GeneralData.OuterExchanger.Kcoefficient;
            info_h.outer_exchanger.Qmin = this.DS.GeneralData.OuterExchanger.MinimumFlow;
            info_h.outer_exchanger.Qmax = this.DS.GeneralData.OuterExchanger.MaximumFlow;
            info_h.inner_exchanger.WaterOut_temperature = this.HEATING_USR_WATER_OUT;
            info_h.inner_exchanger.DT = this.HEATING_USR_WATER_DT;
            info_h.inner_exchanger.DT_min = this.HEATING_USR_WATER_DT_MIN;
            info_h.inner_exchanger.DT_max = this.HEATING_USR_WATER_DT_MAX;
            info_h.inner_exchanger.Kcoefficient = this.DS.GeneralData.InnerExchanger.Kcoefficient;
            info_h.inner_exchanger.Qmin = this.DS.GeneralData.InnerExchanger.MinimumFlow;
            info_h.inner_exchanger.Qmax = this.DS.GeneralData.InnerExchanger.MaximumFlow;
            info_h.Capacity = this.DS.GeneralData.Heating.Capacity;
            info_h.Power = this.DS.GeneralData.Heating.Power;
            info_h.Current = this.DS.GeneralData.Heating.Current;
            info_h.coeff_capacity = this.loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
            info_h.coeff_power = this.loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);
            info_h.envelopes = this.loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating, this.DS.Results.Heating.OuterExchanger.OutletTemperature);

            // Recovery inputs are filled only when recovery is requested; otherwise the calculator
            // gets the default UnitInfo built above. Power is passed as -1 for recovery.
            if (this.DS.Results.Recovery.ToDo)
            {
                info_r.coeff_capacity = this.loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                info_r.Power = -1;
                info_r.Capacity = this.DS.GeneralData.Recovery.Capacity;
                info_r.inner_exchanger.WaterOut_temperature = this.RECOVERY_WATER_OUT;
                info_r.inner_exchanger.DT = this.RECOVERY_WATER_DT;
                info_r.inner_exchanger.DT_min = this.RECOVERY_WATER_DT_MIN;
                info_r.inner_exchanger.DT_max = this.RECOVERY_WATER_DT_MAX;
                info_r.inner_exchanger.Kcoefficient = this.DS.GeneralData.RecoveryExchanger.Kcoefficient;
                info_r.inner_exchanger.Qmin = this.DS.GeneralData.RecoveryExchanger.MinimumFlow;
                info_r.inner_exchanger.Qmax = this.DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // WORKING ON WATERTOWATER CALCULATOR
            calc = new Aldenex.ChillerSelector.WaterToWater(info_c, null, info_h, info_r, null, this.nominalVolt, this.unitVolt, this.DS.CalculationRule);
            calc.SkipStatusOnErrors = this.SkipStatusOnErrors;

            // Results are written straight into DS, and the calculator's messages are appended
            // rather than replacing those already on DS.
            calc.RunWithoutRules(this.DS);
            this.DS.Messages.AddRange(calc.Messages);

            // EXIT IF DATA ONLY IS TO CALCULATE...
            if (this.CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.DataOnly)
            {
                return;
            }

            // SET PARTLOADDATA KEYS
            Tuple<string, string> ckeys = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            Tuple<string, string> hkeys = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, this.unitConfig.CommercialCode);

            // CALCULATE RESULTS
            if (this.DS.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load entry is overwritten with the nominal capacity and power
                // before the part-load calculation runs on the whole list; an empty list skips
                // that mode.
                this.DS.Results.Cooling.PartLoadData[0].Capacity = this.DS.GeneralData.Cooling.Capacity;
                this.DS.Results.Cooling.PartLoadData[0].Power = this.DS.GeneralData.Cooling.Power;

                this.part_load.Calculate4AHRI(this.unitCode, this.unitConfig.GetKey("size"), ckeys.Item1, ckeys.Item2, this.DS.Results.Cooling.PartLoadData, this.DS.GeneralData.OuterExchanger.Kcoefficient, this.DS.GeneralData.InnerExchanger.Kcoefficient, this.DS.GeneralData.CoolingCircuit.ThermalDispersion, this.DS.Results.Cooling.OuterPumps.DeepCopy<List<Aldenex.ChillerSelector.pumpData>>(), this.DS.Results.Cooling.InnerPumps.DeepCopy<List<Aldenex.ChillerSelector.pumpData>>(), calc.IsWaterReversible, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling);
            }
            if (this.DS.Results.Heating.PartLoadData.Count > 0)
            {
                this.DS.Results.Heating.PartLoadData[0].Capacity = this.DS.GeneralData.Heating.Capacity;
                this.DS.Results.Heating.PartLoadData[0].Power = this.DS.GeneralData.Heating.Power;

                // Heating part load uses the same exchanger K coefficients, the cooling circuit's
                // thermal dispersion and the calculator's water-reversible flag.
                this.part_load.Calculate4AHRI(this.unitCode, this.unitConfig.GetKey("size"), hkeys.Item1, hkeys.Item2, this.DS.Results.Heating.PartLoadData, this.DS.GeneralData.OuterExchanger.Kcoefficient, this.DS.GeneralData.InnerExchanger.Kcoefficient, this.DS.GeneralData.CoolingCircuit.ThermalDispersion, this.DS.Results.Heating.OuterPumps.DeepCopy<List<Aldenex.ChillerSelector.pumpData>>(), this.DS.Results.Heating.InnerPumps.DeepCopy<List<Aldenex.ChillerSelector.pumpData>>(), calc.IsWaterReversible, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating);
            }
        }

        /// <summary>
        /// Search keys are always taken in cooling mode, which gives the same pair either way. The
        /// geo-side outlet for the polynomial comes from cooling results for cooling capacity,
        /// cooling absorbed and partial recovery, and from heating results for the two heating
        /// types. Any other type gets NaN.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            Tuple<string, string> polyKeys = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            double tgeo;
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    tgeo = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(this.DS.Results.Cooling.OuterExchanger.InletTemperature, this.DS.Results.Cooling.OuterExchanger.OutletTemperature, this.COOLING_GEO_WATER_DT, this.DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling); break;
                case zentaVio.Generic.ePolyType.HeatingCapacity:
                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    tgeo = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(this.DS.Results.Heating.OuterExchanger.InletTemperature, this.DS.Results.Heating.OuterExchanger.OutletTemperature, this.HEATING_GEO_WATER_DT, this.DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating); break;
                default:
                    tgeo = double.NaN; break;
            }
            return zentaVio.Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, tgeo, 0);
        }

        /// <summary>
        /// Does nothing when both pump keys are "°". Otherwise the pump lists come from the
        /// pump_user and pump_geo keys at unitVolt, and the heating lists are built with DeepCopy
        /// from the cooling ones.
        /// </summary>
        private void loadPlumbingData()
        {
            if (this.unitConfig.IsValue("pump_user", "°") == true && this.unitConfig.IsValue("pump_geo", "°") == true)
            {
                return;
            }

            this.DS.Results.Cooling.InnerPumps = zentaVio.Generic.LoadPumpList(this.unitCode, null, null, null, this.unitConfig.GetKey("pump_user"), this.unitVolt);
            this.DS.Results.Cooling.OuterPumps = zentaVio.Generic.LoadPumpList(this.unitCode, null, null, null, this.unitConfig.GetKey("pump_geo"), this.unitVolt);
            this.DS.Results.Heating.InnerPumps = this.DS.Results.Cooling.InnerPumps.DeepCopy<List<Aldenex.ChillerSelector.pumpData>>();
            this.DS.Results.Heating.OuterPumps = this.DS.Results.Cooling.OuterPumps.DeepCopy<List<Aldenex.ChillerSelector.pumpData>>();

            // Each pump's maximum input current is added to FLA, LRA, MCA and MOP, but only to
            // values already above zero. With FLA 50 and two 3.2 pumps, FLA becomes 56.4, while a
            // MOP of 0 stays 0. Only the cooling lists are summed.
            foreach (Aldenex.ChillerSelector.pumpData p in this.DS.Results.Cooling.InnerPumps)
            {
                if (this.DS.GeneralData.Electrics.FLA > 0)
                {
                    this.DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                }
                if (this.DS.GeneralData.Electrics.LRA > 0)
                {
                    this.DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
                if (this.DS.GeneralData.Electrics.MCA > 0)
                {
                    this.DS.GeneralData.Electrics.MCA += p.MaximumInputCurrent;
                }
                if (this.DS.GeneralData.Electrics.MOP > 0)
                {
                    this.DS.GeneralData.Electrics.MOP += p.MaximumInputCurrent;
                }
            }
            foreach (Aldenex.ChillerSelector.pumpData p in this.DS.Results.Cooling.OuterPumps)
            {
                if (this.DS.GeneralData.Electrics.FLA > 0)
                {
                    this.DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                }
                if (this.DS.GeneralData.Electrics.LRA > 0)
                {
                    this.DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
                if (this.DS.GeneralData.Electrics.MCA > 0)
                {
                    this.DS.GeneralData.Electrics.MCA += p.MaximumInputCurrent;
                }
                if (this.DS.GeneralData.Electrics.MOP > 0)
                {
                    this.DS.GeneralData.Electrics.MOP += p.MaximumInputCurrent;
                }
            }

            // Reached only when at least one pump option is not "°".
            if (this.DS.Results.hasPumps() == false)
            {
                this.DS.Messages.Add(new zentaVio.Generic.CalculationMessage()
                {
                    message = zentaVio.Generic.eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }

        /// <summary>
        /// Uses the engine's current size and application, so the engine must already be on the
        /// wanted code.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode, double outletTemperature)
        {
            return this.loadEnvelopes(this.unitConfig.GetKey("size"), string.Empty, this.unitConfig.GetKey("application"), operationMode, outletTemperature);
        }

        /// <summary>
        /// Loads the envelopes, then reshapes them according to the valve matching the application;
        /// with no matching valve they are returned as loaded.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, zentaVio.Generic.eCalcWhere operationMode, double outletTemperature)
        {
            List<Aldenex.ChillerSelector.Calculator.Envelope> rtn = zentaVio.Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, zentaVio.Generic.eCalcWhere.Cooling, operationMode);
            Aldenex.ChillerSelector.Calculator.ThermostaticValve tn = this.tValves.Find(unitApplication);

            // Without DS, a single envelope under the "X" valve is duplicated and split into
            // pieces 0 and 1. The first piece becomes a dashed, unfilled outline tagged "ask".
            if (tn != null && tn.Name == "X" && this.DS == null && rtn.Count == 1)
            {
                rtn.Insert(0, rtn[0].DeepCopy<Aldenex.ChillerSelector.Calculator.Envelope>());
                rtn[0].SplitFromXvalue(tn.Slicers, 0);
                rtn[1].SplitFromXvalue(tn.Slicers, 1);
                rtn[0].BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                rtn[0].Fill = false;
                rtn[0].LocalizationTag = "ask";
            }
            else if (tn != null && tn.Name == "X" && this.DS != null)
            {
                // With DS, an outlet below the valve's first slicer dashes every envelope without
                // splitting and sets showValveChange, but only if that mode is being calculated.
                // Otherwise, or when the outlet is at or above the slicer, each envelope is split
                // at the valve's index.
                if (outletTemperature < tn.Slicers[0])
                {
                    if (operationMode == zentaVio.Generic.eCalcWhere.Cooling && this.DS.Results.Cooling.ToDo || operationMode == zentaVio.Generic.eCalcWhere.Heating && this.DS.Results.Heating.ToDo)
                    {
                        int ii2;
                        // first value is still less then x
                        for (ii2 = 0; ii2 <= rtn.Count - 1; ii2++)
                        {
                            rtn[ii2].BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                            rtn[ii2].Fill = false;
                            this.showValveChange = true;
                        }
                    }
                    else
                    {
                        int ii;
                        // clip off as usually
                        for (ii = 0; ii <= rtn.Count - 1; ii++)
                        {
                            rtn[ii].SplitFromXvalue(tn.Slicers, tn.EnvelopeIndex);
                        }
                    }
                }
                else
                {
                    int ii;
                    // clip off as usually
                    for (ii = 0; ii <= rtn.Count - 1; ii++)
                    {
                        rtn[ii].SplitFromXvalue(tn.Slicers, tn.EnvelopeIndex);
                    }
                }
            }
            else if (tn != null)
            {
                // Any other matching valve, such as "°", always splits every envelope at its
                // index.
                int ii;
                // clip off as usually
                for (ii = 0; ii <= rtn.Count - 1; ii++)
                {
                    rtn[ii].SplitFromXvalue(tn.Slicers, tn.EnvelopeIndex);
                }
            }

            return rtn;
        }
    }
}
