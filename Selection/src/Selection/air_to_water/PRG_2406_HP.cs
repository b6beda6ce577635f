/*
 * Configures and calculates one family of air-to-water heat pumps. Init binds a ConfigEngine to a
 * commercial code, and Setup fixes the default and allowed temperatures for cooling, heating and
 * recovery. GetUnitData loads unit data into the inherited ke data set, but only when the
 * commercial code changes. When asked, it then runs calcWorkingModes, which builds the calculator
 * inputs from ke, polynomials and envelopes and runs AirToWater and the part-load analysis. The
 * config engine is the shared state: most methods first push a commercial code into it unless an
 * external engine is linked, then read keys such as size, version, fan_group and plumbing. The
 * remaining members set control ranges, list alternative units inside a capacity window and build
 * documents and notes from the last results.
 */
using Aldenex.Configurator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ChillerSelector = Aldenex.ChillerSelector;
using Document = PageDocument.Document;

namespace Selection.air_to_water
{
    /// <summary>
    /// Supplies this family's limits, data loading and calculation, using members it does not
    /// declare, such as ke, unitConfig, part_load, DCPXon and the temperature limits.
    /// </summary>
    internal class PRG_2406_HP : _Base
    {
        /// <summary>
        /// Holds the last commercial code loaded into ke. GetUnitData compares against it to skip
        /// reloading, and resets it to empty after a failed load so that the next call loads again.
        /// It is declared with new, so inside this class it hides the base member of the same name.
        /// </summary>
        new private string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages are set to 400 on each fresh load and are passed to LoadPumpList and the
        /// AirToWater calculator.
        /// </summary>
        new private int unitVolt, nominalVolt;
        /// <summary>
        /// With Checking, UpdateOptions narrows the control ranges to the envelope limits instead
        /// of the fixed Setup limits.
        /// </summary>
        new private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Set by loadPlumbingData and added to the running pump count in TechnicalDocument.
        /// </summary>
        private int standby_pumps;

        #region Public

        /// <summary>
        /// Strips every ".UE" occurrence for database lookups, but builds its own ConfigEngine from
        /// the full code. BindToMatches is true only for Checking selections. Because
        /// isEngineLinked is false, later calls keep overwriting this engine's commercial code.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == zentaVio.Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an external engine and marks it as linked, so later calls never overwrite its
        /// commercial code. Both overloads end in Setup, so the limits are reset either way.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? (zentaVio.Generic.eSelectionType)1 : (zentaVio.Generic.eSelectionType)0); // Converte da bool a eSelectionType
            unitConfig = engine;
            this.isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Every value here is a constant, so calling Setup again restores the same limits.
        /// GetUnitData and calcWorkingModes derive their reference conditions from these values;
        /// for example, the cooling water inlet is 7 + 5 = 12.
        /// </summary>
        private void Setup()
        {
            // Creates a fresh part-load calculator on each Setup. It is used only at the end of
            // calcWorkingModes.
            part_load = new ChillerSelector.partLoad();
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 48;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
            HEATING_AIR_MIN = -20;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 75;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;
            // Describes the unit as air-condensed, cooling-and-heating and gas-reversible, with
            // air glycol locked and MinimumLockCoolingAir set to 5.
            UnitInfo.Family = ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.LockAirGlycol = true;
            UnitInfo.MinimumLockCoolingAir = 5;
        }

        /// <summary>
        /// Works in two phases. If the commercial code equals oldComCode, the cached ke is reused,
        /// and with CalculateToo it is refreshed from unitDS through
        /// ClearAndCopyDataButKeepingPumps. Otherwise ke takes over unitDS and is rebuilt from the
        /// configuration and the database. Either way, CalculateToo then triggers the recovery
        /// check and calcWorkingModes. At the end unitDS is pointed at ke, and success means no
        /// error messages.
        /// </summary>
        public override bool GetUnitData(ref ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            // A repeated code skips the database reload entirely.
            if (oldComCode == unitDS.CommercialCode)
            {
                // An unlinked engine still receives the code, so that later key reads in
                // calcWorkingModes use it.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Any message at this point stops the call, not only errors, and the messages
                    // are handed back on unitDS.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // oldComCode is recorded before loading, so each failure path below must clear it
                // again to force a reload.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!this.isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                ke.UnitSize = unitConfig.GetKey("size");
                // A code that cannot be parsed stops the load before any data is cleared or read.
                // In that case oldComCode is cleared so that the next call reloads.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Data is cleared only after the code has parsed, so a parse error leaves the data
                // that ke took from unitDS untouched.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // These values are fixed for every configuration of this family.
                unitVolt = 400;
                nominalVolt = 400;

                // The version key is combined with fan_group, plumbing and heat_recovery to form
                // the database keys. When heat_recovery is "°", the recovery key passed is an
                // empty string. A failed load clears oldComCode so that the next call retries.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    (unitConfig.IsValue("heat_recovery", "°") ? "" : zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"))),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    ""))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Uses the cooling reference conditions from Setup: air 35, water in 7 + 5 = 12,
                // water out 7.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Uses the heating reference conditions: air dry bulb 7 and wet bulb one lower, so
                // 6; water in 45 - 5 = 40, water out 45.
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Sizes from "0502" upward get the inline-fans drawing and smaller sizes the
                // recessed-fans drawing. "_SP" is appended when the technical space is not empty.
                if (unitConfig.IsSizeEqualToOrGreaterThan("0502"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                ke.GeneralData.SecurityArea.DrawingName = "PRM_security.jpg";

                // Runs after LoadValues because it adds pump currents to FLA and LRA only where
                // those are already above zero.
                loadPlumbingData();

                // With plumbing 00, the only extra energy entries kept are those that are
                // variable-flow or have MODENE "_A"; MoveFromExtra(0) is called if the main entry
                // is neither. With any other plumbing, variable-flow extras are dropped, and
                // MoveFromExtra(0) is called if the main entry is variable-flow.
                if (unitConfig.IsValue("plumbing", "00"))
                {
                    ke.EnergyData.Extras.RemoveAll(m => (!m.PlantVariableFlow && m.MODENE != "_A"));
                    if (!ke.EnergyData.PlantVariableFlow && ke.EnergyData.MODENE != "_A")
                    {
                        ke.EnergyData.MoveFromExtra(0);
                    }
                }
                else
                {
                    ke.EnergyData.Extras.RemoveAll(m => (m.PlantVariableFlow));
                    if (ke.EnergyData.PlantVariableFlow)
                    {
                        ke.EnergyData.MoveFromExtra(0);
                    }
                }
            }

            // This block runs for both cached and freshly loaded data.
            if (CalculateToo)
            {
                // For heat recovery "D", a recovery water inlet below 35 adds a message and
                // returns before calcWorkingModes. Otherwise a note about checking the inlet is
                // attached to the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new zentaVio.Generic.CalculationMessage() { where = zentaVio.Generic.eCalcWhere.Recovery, message = zentaVio.Generic.eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    ke.Results.Recovery.Messages.Add(Tuple.Create(zentaVio.Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }

                calcWorkingModes();
            }

            // The caller's reference ends on ke, whether ke was reused or freshly loaded.
            unitDS = ke;

            // Returns true when warnings are present, as long as none of them is an error.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and the version combined with fan_group; these are the database keys
        /// for polynomials and the part-load checks. Empty strings come back when the class has no
        /// unit code or engine, or when an unlinked engine cannot parse the code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            // Side effect: an unlinked engine is switched to this code, which affects every later
            // key read.
            if (!this.isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }
            
            string searchedUnitModel = unitConfig.GetKey("model");
            string searchedUnitVersion = zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            return Tuple.Create(searchedUnitModel, searchedUnitVersion);
        }

        /// <summary>
        /// ctrls needs at least two items. Index 0 is treated as the cooling leaving-water
        /// temperature and index 1 as the heating air temperature.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<ChillerSelector.Calculator.control_item> ctrls)
        {
            // Se il gruppo non è collegato ad un configuratore, aggiorna il parser in base al commercial code
            if (!this.isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTWout(ctrls[0]);
            UpdateHeatTBS(ctrls[1]);
        }

        /// <summary>
        /// Returns this family's envelopes only when the engine holds commercialCode after the
        /// optional update. A linked engine set to a different code falls back to the base
        /// implementation.
        /// </summary>
        public override List<ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!this.isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Lists alternative units for a reference selection, and only when searchedKeys contains
        /// air_heatpump; versions A and E come from the two efficiency keys. Each database row
        /// (size, version) is tried with every fan_group and application option. A candidate is
        /// added when CheckConfiguration passes and the reference outlet temperatures lie inside
        /// its cooling and heating envelopes. At most one application is added per fan group and
        /// row.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> ret = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("air_heatpump"))
            {
                return ret;
            }

            DataTable resultCodes;
            List<string> versions = new List<string>();
            Tuple<int, int> coolingRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatingRange = new Tuple<int, int>(0, 0);

            if (searchedKeys.Contains("version-highefficiency"))
            {
                versions.Add("A");
            }

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versions.Add("E");
            }

            for (int v = 0; v < versions.Count; v++)
            {
                versions[v] = zentaVio.Generic.BuildDbVersion(versions[v]);
            }

            // An asked capacity of zero or less leaves that range at (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                coolingRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance) / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance) / 100));
            }

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatingRange = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance) / 100), referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance) / 100));
            }

            // se non ci sono taglie comprese negli intervalli non c'è alternativa
            resultCodes = zentaVio.Generic.FindUnitRange(unitCode, versions.ToArray(), coolingRange, heatingRange);
            // No matching sizes means there is no alternative, so the empty list is returned.
            if (resultCodes == null || resultCodes.Rows.Count == 0)
            {
                return ret;
            }
            
            // Starts from the current chosen options and overwrites them in place: size at index
            // 0, then version, fan_group and application. Other options, plumbing included, keep
            // the current choice when envelopes are loaded.
            List<string> configResults = unitConfig.GetChosenOptions();
            bool found;
            
            for (int i = 0; i < resultCodes.Rows.Count; i++)
            {
                configResults[0] = resultCodes.Rows[i]["Size"].ToString();
                configResults[unitConfig.GetKeyIndex("version")] = resultCodes.Rows[i]["Version"].ToString();
                foreach (string fan in unitConfig.GetKeyOptionList("fan_group"))
                {
                    found = false;
                    configResults[unitConfig.GetKeyIndex("fan_group")] = fan;
                    foreach (string holder in unitConfig.GetKeyOptionList("application"))
                    {
                        if (found == false)
                        {
                            configResults[unitConfig.GetKeyIndex("application")] = holder;
                            if (unitConfig.CheckConfiguration(configResults))
                            {
                                List<ChillerSelector.Calculator.Envelope> coolEnvelopes = loadEnvelopes(configResults[unitConfig.GetKeyIndex("size")], zentaVio.Generic.BuildDbVersion(configResults[unitConfig.GetKeyIndex("application")], configResults[unitConfig.GetKeyIndex("version")], configResults[unitConfig.GetKeyIndex("fan_group")], configResults[unitConfig.GetKeyIndex("plumbing")]), zentaVio.Generic.eCalcWhere.Cooling);
                                List<ChillerSelector.Calculator.Envelope> heatEnvelopes = loadEnvelopes(configResults[unitConfig.GetKeyIndex("size")], zentaVio.Generic.BuildDbVersion(configResults[unitConfig.GetKeyIndex("application")], configResults[unitConfig.GetKeyIndex("version")], configResults[unitConfig.GetKeyIndex("fan_group")], configResults[unitConfig.GetKeyIndex("plumbing")]), zentaVio.Generic.eCalcWhere.Heating);
                                // The reference cooling leaving water is checked on the X axis of
                                // the cooling envelopes, and the heating leaving water on the Y
                                // axis of the heating envelopes.
                                if (coolEnvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) && heatEnvelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                                {
                                    // The name is the unit name followed by every option code
                                    // concatenated without separators.
                                    ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configResults.ToArray())));
                                    found = true;
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Always true, so ventilWithInverter in TechnicalDocument is always true.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return true;
        }

        /// <summary>
        /// Returns null until ke and the engine exist. The pump count passed is the running pumps
        /// plus standby_pumps, and plumbing 00 passes null in place of the "plumbing" key name.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }
            bool ventilWithInverter = DCPXon || hasFanSpeedControl();
            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig,
                                                                        "model", ventilWithInverter, DCPXon, false,
                                                                        ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                                                        ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                                                                        ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                                                                        (unitConfig.IsValue("plumbing", "00") ? null : "plumbing"), ke.Results.Cooling.Pumps.Count + standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, 
                                                                        mSystem_converter);
        }

        /// <summary>
        /// With warningOnly, the recovery, DCPX and XLA notes are returned. The seven R290 security
        /// notes are rebuilt on ke in every case and are not part of the returned list.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> parags = new List<Document.baseElement>();
            if (ke == null)
            {
                return parags;
            }
            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    parags.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }
                if (DCPXon)
                {
                    parags.Add(new Document.FormattedText(string.Format(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
                // The XLA note is added for cooling air below -10, which is also COOLING_AIR_MIN.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                {
                    parags.Add(new Document.FormattedText(string.Format(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }
            }
            // The notes are cleared first, so repeated calls, for example in other languages, do
            // not stack duplicates.
            ke.GeneralData.SecurityArea.Notes.Clear();
            ke.GeneralData.SecurityArea.Notes.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.GeneralData, "Security_R290_note1", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.GeneralData, "Security_R290_note2", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.GeneralData, "Security_R290_note3", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.GeneralData, "Security_R290_note4", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.GeneralData, "Security_R290_note5", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.GeneralData, "Security_R290_note6", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.GeneralData, "Security_R290_note7", language)));
            return parags;
        }
        #endregion

        #region Private
        /// <summary>
        /// Sets the range of the cooling leaving-water control. Limits start from Setup (-10 to 20,
        /// default 7). Checking selections replace them with the widest X span of the cooling
        /// envelopes and cap the default at that maximum; an empty envelope list makes Min throw. A
        /// value outside the range, compared after rounding to 5 decimals, is reset to the default.
        /// Example: envelopes spanning 5 to 18 with a value of 3 give min 5, max 18 and value 7.
        /// </summary>
        private void UpdateCoolTWout(ChillerSelector.Calculator.control_item tbox)
        {
            double min = this.COOLING_WATER_OUT_MIN;
            double max = this.COOLING_WATER_OUT_MAX;
            double defaultValue = this.COOLING_WATER_OUT;
            double lastValue = Math.Round(tbox.value, 5);

            if (this.selType == zentaVio.Generic.eSelectionType.Checking)
            {
                List<ChillerSelector.Calculator.Envelope> env = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                min = env.Min((envelope) => { return envelope.MinX(); });
                max = env.Max((envelope) => { return envelope.MaxX(); });
                if(defaultValue > max)
                {
                    defaultValue = max;
                }
            }

            if (lastValue < min || lastValue > max)
            {
                tbox.value = defaultValue;
            }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Sets the range of the heating air control in the same way, from -20 to 42 with default
        /// 7. In Checking mode the widest X span of the heating envelopes replaces the limits.
        /// Unlike the cooling control, the default is not limited to the envelope maximum.
        /// </summary>
        private void UpdateHeatTBS(ChillerSelector.Calculator.control_item tbox)
        {
            double min = this.HEATING_AIR_MIN;
            double max = this.HEATING_AIR_MAX;
            double defaultValue = this.HEATING_AIR;
            double lastValue = Math.Round(tbox.value, 5);

            if (this.selType == zentaVio.Generic.eSelectionType.Checking)
            {
                List<ChillerSelector.Calculator.Envelope> env = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);
                min = env.Min((envelope) => { return envelope.MinX(); });
                max = env.Max((envelope) => { return envelope.MaxX(); });
            }

            if (lastValue < min || lastValue > max)
            {
                tbox.value = defaultValue;
            }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Fills UnitInfo for cooling, heating and recovery from ke's general data, the Setup
        /// reference temperatures, polynomials and envelopes, then runs AirToWater on ke. Unless
        /// CalculationMode is Standard, it then adds part-load energy analysis and IPLV. Every
        /// input reads ke, so it runs only after GetUnitData has loaded it.
        /// </summary>
        private void calcWorkingModes()
        {
            ChillerSelector.AirToWater a;
            ChillerSelector.AirToWater.UnitInfo cool = new ChillerSelector.AirToWater.UnitInfo();
            ChillerSelector.AirToWater.UnitInfo heat = new ChillerSelector.AirToWater.UnitInfo();
            ChillerSelector.AirToWater.UnitInfo recovery = new ChillerSelector.AirToWater.UnitInfo();

            cool.Capacity = ke.GeneralData.Cooling.Capacity;
            cool.Power = ke.GeneralData.Cooling.Power;
            cool.Current = ke.GeneralData.Cooling.Current;
            cool.Air_temperature = COOLING_AIR;
            cool.WaterOut_temperature = COOLING_WATER_OUT;
            cool.DT = COOLING_WATER_DT;
            cool.DT_min = COOLING_WATER_DT_MIN;
            cool.DT_max = COOLING_WATER_DT_MAX;
            cool.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cool.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cool.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            cool.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            cool.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            cool.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            heat.Capacity = ke.GeneralData.Heating.Capacity;
            heat.Power = ke.GeneralData.Heating.Power;
            heat.Current = ke.GeneralData.Heating.Current;
            heat.Air_temperature = HEATING_AIR;
            heat.WaterOut_temperature = HEATING_WATER_OUT;
            heat.DT = HEATING_WATER_DT;
            heat.DT_min = HEATING_WATER_DT_MIN;
            heat.DT_max = HEATING_WATER_DT_MAX;
            // Heating uses the water exchanger's second K coefficient; the flow limits are the
            // same as for cooling.
            heat.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heat.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heat.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heat.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
            heat.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);
            heat.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);

            heat.checkMinimumFlowEnvelope = true; // lo facciamo solo qui

            // Plumbing 09 adds a power and a current, read from a generic diagram for this size,
            // to both modes. Power is cast to int before it is added, while current is added
            // unchanged.
            if (unitConfig.IsValue("plumbing", "09"))
            {
                double[] adds = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "20", "0");
                cool.Power += (int)adds[0];
                cool.Current += adds[1];
                heat.Power += (int)adds[0];
                heat.Current += adds[1];
            }

            if (ke.Results.Recovery.ToDo)
            {
                recovery.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
            }

            // After Run, DCPXon drives the DCPX note and the document flags, and the calculator's
            // messages are appended to ke.
            a = new ChillerSelector.AirToWater(cool, null, heat, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            a.SkipStatusOnErrors = SkipStatusOnErrors;
            a.Run(ke);
            DCPXon = a.IsDCPactive;
            ke.Messages.AddRange(a.Messages);

            // Standard mode stops here, skipping the energy analysis, the part-load recalculation
            // and IPLV.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Standard)
            {
                return;
            }

            Tuple<string, string> keys = PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> keysh = PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            // Each energy analysis runs only if that mode calculated successfully and CanPartload
            // accepts the size and keys.
            if (ke.Results.Cooling.Status && ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ChillerSelector.partLoad.OperatingMode.Cooling))
            {
                a.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, keys.Item1, keys.Item2, COOLING_WATER_DT, 1, double.NaN);
            }
            if (ke.Results.Heating.Status && ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keysh.Item1, keysh.Item2, ChillerSelector.partLoad.OperatingMode.Heating))
            {
                a.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, keysh.Item1, keysh.Item2, HEATING_WATER_DT, 1, ChillerSelector.partLoad.OperatingMode.Heating);
            }

            // Recalculates part load only for a successful mode that has at least one point. A
            // first point with a water DT of zero takes its flow from the full-load water
            // exchanger. A first point at 100% load is then overwritten with the full-load
            // capacity, power and COP, so that it equals the main result.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // Se serve si ricalcola il valore di portata
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1, ke.Results.Cooling.Pumps.DeepCopy(), ChillerSelector.partLoad.OperatingMode.Cooling, ke.CalculationRule);
                    if (ke.Results.Cooling.PartLoadData[0].Load == 100) 
                    { 
                        ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                        ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                        ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                    }
            }

            // Follows the same steps as cooling, using the heating keys, the heating DT and the
            // second K coefficient.
            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                //Se serve si ricalcola il valore di portata
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Heating.PartLoadData[0].WaterFlow  = ke.Results.Heating.WaterExchanger.Flow;
                }
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), keysh.Item1, keysh.Item2, ke.Results.Heating.PartLoadData, ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power, HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient2, 1, ke.Results.Heating.Pumps.DeepCopy(), ChillerSelector.partLoad.OperatingMode.Heating, ke.CalculationRule);
                if (ke.Results.Heating.PartLoadData[0].Load == 100) 
                { 
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }

            // IPLV is computed in every non-Standard run, even when cooling failed, using the
            // cooling keys and data and the AHRI 50 Hz rule constant.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), zentaVio.Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Loads the coefficients for one curve type using the shared search keys. The correction
        /// value is the dry air temperature of the mode involved; recovery uses the cooling air,
        /// and any other type gets NaN.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double correctionValue;

            Tuple<string, string> keys = PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Some unit's versions do not need the temperature passed to the searching method
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    correctionValue = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case zentaVio.Generic.ePolyType.HeatingCapacity:
                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    correctionValue = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;

                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    correctionValue = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                default:
                    correctionValue = double.NaN;
                    break;
            }

            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, correctionValue);
        }

        /// <summary>
        /// Heating gets a deep copy of the cooling pump list. If any pumps are found, the plumbing
        /// code after its first character is parsed, and an even number means one standby pump: a
        /// tail of "2" gives 1 and "1" gives 0. A non-numeric tail leaves 0.
        /// </summary>
        private void loadPlumbingData()
        {
            // Codes 00 (no plumbing) and 09 load no pump list, so standby_pumps stays at zero.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", new string[] { "00", "09" }))
            {
                return;
            }

            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int num = 0;
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out num))
                {
                    standby_pumps = (num % 2 == 0) ? 1 : 0;
                }
            }
            // Each pump's maximum input current is added to FLA and LRA, but only where those
            // values are already positive, so a zero stays zero.
            foreach (ChillerSelector.pumpData pd in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0) { ke.GeneralData.Electrics.FLA += pd.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.LRA > 0) { ke.GeneralData.Electrics.LRA += pd.MaximumInputCurrent; }
            }

            // A configuration whose pumps were not found records a non-clearable message. Plumbing
            // 00 and 09 return earlier and never reach this check.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Builds the version key for the current configuration from application, version,
        /// fan_group and plumbing. PolynomialSearchKeys uses only version and fan_group.
        /// </summary>
        private List<ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"), unitConfig.GetKey("plumbing")), operationMode);
        }

        /// <summary>
        /// GetAvailableUnits calls this overload directly with a candidate size and version that
        /// differ from the current configuration.
        /// </summary>
        private List<ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, zentaVio.Generic.eCalcWhere operationMode)
        {
            return zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
        }
        #endregion
    }
}
