/*
 * Sets up and calculates one water-to-water unit for the selector: it fixes the temperature limits
 * and the thermostatic valves, loads the datasheet for a commercial code, and runs the cooling,
 * heating and recovery calculation. Init stores or builds the configuration engine and calls
 * Setup. GetUnitData then decodes the code through unitConfig and loads datasheet values, pumps
 * and the EER diagram into DS; when asked, it runs calcWorkingModes, which builds polynomial
 * coefficients and envelopes and hands them to WaterToWater. State is shared through DS,
 * unitConfig, oldComCode, EERs and showValveChange, so GetUnitData must run before
 * TechnicalDocument, GetNotes or IsTooLong read it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using PageDocument.Charting;
using static PageDocument.Document;
using NCalc;
using System.Windows.Forms;

namespace Selection.water_to_water
{
    /// <summary>
    /// Keeps state between calls: the datasheet in DS and the commercial code it was loaded for.
    /// Repeated GetUnitData calls with the same code reuse DS instead of loading it again.
    /// </summary>
    internal class WRL_1804_60HZ_CO : _Base
    {
        /// <summary>
        /// Commercial code whose datasheet is currently in DS. It holds an empty string whenever
        /// loading has not finished.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Valves are looked up by the value of the "application" key. Their Slicers narrow the
        /// user outlet limits and cut the envelopes.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Set from the "power_supply" key in GetUnitData. It is passed to the pump lookup and to
        /// WaterToWater.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Always set to the same value as unitVolt.
        /// </summary>
        private int nominalVolt;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Set by loadEnvelopes when an "X" valve envelope is shown dashed, reset at the start of
        /// calcWorkingModes, and read by GetNotes to add the valve alert.
        /// </summary>
        private bool showValveChange;
        /// <summary>
        /// Loaded once per commercial code. Element 0 overrides the datasheet IPLV; elements 1 to 4
        /// fill the IPLV table in GetNotes. It stays null until GetUnitData has loaded a code.
        /// </summary>
        private double[] EERs;

        /// <summary>
        /// Builds a private engine, so isEngineLinked is false and later calls push their
        /// commercial code into the engine themselves. BindToMatches is on only for a Checking
        /// selection.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Every ".NA" is removed from the code used for database lookups, but the engine still
            // receives the full unit_code.
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Uses an engine owned by the caller. With isEngineLinked true, no method here overwrites
        /// its CommercialCode. The selection type is derived from BindToMatches, the reverse of the
        /// other Init.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty); ;
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Normal;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fills the default values and the limits the controls and calcWorkingModes read, sets the
        /// unit flags, and registers the thermostatic valves. Both Init overloads call it last.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            // COOLING--> Chiller ingresso
            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 55;
            // Cooling geo-side defaults. UpdateCoolGeoTwin and calcWorkingModes fall back to these
            // values.
            COOLING_GEO_WATER_OUT = 34.75;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 22;
            COOLING_GEO_WATER_DT = 5.17;

            //// COOLING--> Chiller uscita
            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 6.7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 15;
            COOLING_USR_WATER_DT = 5.56;

            // These replace the geo difference limits whenever "pump_geo" is "V", in both
            // UpdateCoolGeoTwin and calcWorkingModes. The default sits at the maximum, 15.
            PVALVE_WATER_DT_MIN = 5;
            PVALVE_WATER_DT_MAX = 15;
            PVALVE_WATER_DT = 15;

            ////HEATING--> Chiller ingresso
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 5;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 5;

            //// HEATING --> Chiller uscita
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;

            // RECUPERO
            RECOVERY_WATER_OUT_MIN = 25;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 5;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // ASSOCIAZIONE DI TUTTE LE INFORMAZIONI DELL'UNITA' A QUESTA VOCE
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;
            // Starts cleared; only loadEnvelopes sets it.
            showValveChange = false;

            // THERMOSTATIC
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }
        #region DataSheet
        /// <summary>
        /// Follows one of two paths. On the cached path, the commercial code equals oldComCode and
        /// DS is reused. On the load path, the code is decoded and DS is rebuilt from the database.
        /// When CalculateToo is set, a recovery temperature check and calcWorkingModes run
        /// afterwards. The result is handed back through unitDS and is true unless DS holds error
        /// messages.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // Other calls such as UpdateOptions or GetEnvelopes may have left a different code
                // in the engine. This puts it back before calculating.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Calls ClearAndCopyDataButKeepingPumps on unitDS with the cached DS. If DS
                    // already carries messages, they are copied to unitDS and the call fails at
                    // once.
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
                // DS takes the caller's structure, and oldComCode records it once loaded, so the
                // next call with this code takes the cached path.
                DS = unitDS;
                // Cleared before loading, so any early return below leaves no cache and the next
                // call loads again.
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;
                DS.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse stops here, before DS is cleared.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;
                DS.ClearData();
                // "6" maps to 230 and "8" maps to 575. Any other value, including an empty key,
                // falls back to 460.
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
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }
                // "power_supply" is passed both as the supply and as the electric option. A failed
                // load returns false with oldComCode still empty.
                if (!DS.LoadValues(
                    unitConfig.GetKey("power_supply"), // apesupply 
                     unitConfig.GetKey("pump_geo"), // opt1
                     unitConfig.GetKey("pump_user"), // opt2
                     string.Empty, // unitOpt3 riservato
                     string.Empty, // unitOpt4 riservato
                     string.Empty, // unitOpt5 riservato
                     unitConfig.GetKey("power_supply"), // electric
                     string.Empty, // unitType
                     Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")), // unitVersion
                     string.Empty, // unitControl
                     false))
                    return false;

                // Gives "WRL_Big.jpg" when the technical space is empty, and "WRL_Big_SP.jpg"
                // otherwise.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WRL_Big{0}.jpg",(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));

                // Must follow LoadValues, because it adds pump currents to the electrical ratings
                // just loaded. It also needs unitVolt, set above.
                loadPlumbingData();
                EERs = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");

                // Recorded only after every loading step has succeeded.
                oldComCode = unitDS.CommercialCode;
            }
            if (CalculateToo)
            {
                // For heat recovery "D" with application "Y" or "Z", an inlet below 35 rejects the
                // selection. For example, 34 fails with the message on unitDS, while 35 only adds
                // a note. The rejection returns before DS is handed back.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { @where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else
                            DS.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // Writes its results and messages into DS.
                calcWorkingModes();
            }
            
            // override the IPLV
            if (EERs[0] != 0.0)
            {
                if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
                {
                    unitDS.GeneralData.Cooling.IPLV = EERs[0];
                }
            }

            // Hands DS back through the ref parameter.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }
        #endregion

        #region Other practicals
        /// <summary>
        /// Returns the "model" key as the first search key and an empty second key. It returns two
        /// empty strings when the unit or engine is not set up, or when the code cannot be parsed.
        /// Because it sets the engine's code when not linked, internal callers pass
        /// unitConfig.CommercialCode so the engine state does not change.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }
            string vers = unitConfig.GetKey("model");
            string cont = string.Empty;
            return Tuple.Create(vers, cont);
        }

        /// <summary>
        /// Expects at least two controls: ctrls[0] is the cooling user outlet and ctrls[1] is the
        /// cooling geo inlet. The code is set first so the option checks inside read the new
        /// configuration.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolUsrTwout(ctrls[0]);
            UpdateCoolGeoTwin(ctrls[1]);
        }

        /// <summary>
        /// When the engine holds this commercial code, the local envelopes are built and
        /// parameters[0] is read as the outlet temperature, so at least one parameter is needed
        /// there. A linked engine set to another code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode, parameters[0]);
            else
                return base.GetEnvelopes(commercialCode, mode);

        }

        /// <summary>
        /// Requires both "water_chiller" and "version-standard" in searchedKeys, or returns an
        /// empty list. It walks every size and soft-start option and adds at most one entry for
        /// each pair: the first application whose configuration checks out and whose envelopes
        /// cover the reference outlet temperatures. Each entry pairs the unit code with the unit
        /// name followed by the joined option values.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> results = new List<Tuple<string, string>>();
            if (!searchedKeys.Contains("water_chiller")) return results;
            if (!searchedKeys.Contains("version-standard")) return results;
            List<string> configuration = unitConfig.GetChosenOptions();

            List<Envelope> curves;
            bool isAdded = false;
            foreach (string size in unitConfig.ReadSizeList())
            {
                // The option list is edited in place, and index 0 is taken to be the size. Later
                // reads go through GetKeyIndex("size").
                configuration[0] = size;
                foreach (string soft_start in unitConfig.GetKeyOptionList("soft_start"))
                {
                    configuration[unitConfig.GetKeyIndex("soft_start")] = soft_start;
                    isAdded = false;
                    foreach (string application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (!isAdded)
                        {
                            configuration[unitConfig.GetKeyIndex("application")] = application;
                            if (unitConfig.CheckConfiguration(configuration))
                            {
                                // Cooling curves are tested on the X axis against the reference
                                // cooling inner outlet, and heating curves on the Y axis against
                                // the heating outer outlet. With DS loaded, these calls can also
                                // set showValveChange.
                                List<Envelope> coolingCurves = loadEnvelopes(configuration[unitConfig.GetKeyIndex("size")], string.Empty, configuration[unitConfig.GetKeyIndex("application")],
                                    Generic.eCalcWhere.Cooling, referenceDS.Results.Cooling.InnerExchanger.OutletTemperature);
                                curves = loadEnvelopes(configuration[unitConfig.GetKeyIndex("size")], string.Empty, configuration[unitConfig.GetKeyIndex("application")],
                                    Generic.eCalcWhere.Heating, referenceDS.Results.Heating.InnerExchanger.OutletTemperature);

                                if (coolingCurves.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) &&
                                    curves.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                                {
                                    results.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join(string.Empty, configuration.ToArray())));
                                    isAdded = true;
                                }
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Converts maxLength to millimetres: times 1000 for a metric session, or times 12 × 25.4
        /// otherwise. For example, 3 gives 3000, or 10 gives 3048. A zero
        /// DS.GeneralData.Dimensions.B is never reported as too long. DS must already be loaded.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int unitLength = DS.GeneralData.Dimensions.B;
            if (unitLength == 0)
                return false;
            else if (MySession.Current.AppSystem.IsMetricLength())
                return unitLength > ((double)maxLength) * 1000.0;
            else
                return unitLength > ((double)maxLength) * 12.0 * 25.4;
        }

        /// <summary>
        /// Returns null until both a datasheet and an engine exist. A pump key is passed as null
        /// when its option is "°", so the document lists only the pumps that are fitted.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
                return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", false,
                 DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                 DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                 DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                 DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                 DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                 DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                 unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo", DS.Results.Cooling.OuterPumps.Count, DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity,
                 0, 0,
                 unitConfig.IsValue("pump_user", "°") ? null : "pump_user", DS.Results.Cooling.InnerPumps.Count, DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
                 0, 0, this.mSystem_converter);
        }

        /// <summary>
        /// With warningOnly set, it returns text alerts for the recovery operating field and the
        /// valve change. Otherwise it returns the IPLV table. The valve alert reflects the last
        /// envelope load. The table path reads EERs, so GetUnitData must have loaded a code first.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> noteList = new List<baseElement>();
            if (DS == null) return noteList;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        noteList.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }
                if (showValveChange)
                {
                    noteList.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }
            }
            else
            {
                // IPLV TABLE
                if (EERs[1] != 0 && EERs[2] != 0 && EERs[3] != 0 && EERs[4] != 0)
                {
                    if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
                    {
                        // Each value and header symbol passes through fd, so temperatures and EERs
                        // appear in the session's unit system.
                        FloatingDot fd = new FloatingDot();
                        fd.SetConversions(mSystem_converter);
                        fd.SetLocalization(language);
                        fd.ParseCertifications(DS.Certifications);

                        TableRow row;
                        Table noteTable = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_TitleIPLV", language));
                        noteTable.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                        noteTable.BorderedRows = true;
                        noteTable.ShowHeaderText = true;
                        noteTable.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                        noteTable.Columns.Add(new TableTextColumn("water", 25, StringAlignment.Center));
                        noteTable.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                        noteTable.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

                        noteTable.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                        noteTable.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                        // Converting 1.0 is done only to read the unit symbol for the header.
                        fd.Convert(1.0, FloatingDot.Units.WaterTemperature);
                        noteTable.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempWaterIn", language);
                        noteTable.Columns[1].HeaderUnit = fd.Symbol;
                        noteTable.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                        noteTable.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                        fd.Convert(1.0, FloatingDot.Units.CoolingCOP_chiller);
                        noteTable.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                        noteTable.Columns[3].HeaderUnit = fd.Symbol;

                        // Four rows at 100, 75, 50 and 25 percent load, with weights of 1, 42, 45
                        // and 12. The weights add up to 100.
                        row = noteTable.NewRow();
                        row[0].Cell.Add("100");
                        fd.Convert(29.444, FloatingDot.Units.WaterTemperature);
                        row[1].Cell.Add(fd.ToString());
                        row[2].Cell.Add("1");
                        fd.Convert(EERs[1], FloatingDot.Units.CoolingCOP_chiller);
                        row[3].Cell.Add(fd.ToString());
                        noteTable.Rows.Add(row);
                        row = noteTable.NewRow();
                        row[0].Cell.Add("75");
                        fd.Convert(23.888, FloatingDot.Units.WaterTemperature);
                        row[1].Cell.Add(fd.ToString());
                        row[2].Cell.Add("42");
                        fd.Convert(EERs[2], FloatingDot.Units.CoolingCOP_chiller);
                        row[3].Cell.Add(fd.ToString());
                        noteTable.Rows.Add(row);
                        row = noteTable.NewRow();
                        row[0].Cell.Add("50");
                        fd.Convert(18.333, FloatingDot.Units.WaterTemperature);
                        row[1].Cell.Add(fd.ToString());
                        row[2].Cell.Add("45");
                        fd.Convert(EERs[3], FloatingDot.Units.CoolingCOP_chiller);
                        row[3].Cell.Add(fd.ToString());
                        noteTable.Rows.Add(row);
                        row = noteTable.NewRow();
                        row[0].Cell.Add("25");
                        // The 25 percent row uses the same water temperature as the 50 percent
                        // row.
                        fd.Convert(18.333, FloatingDot.Units.WaterTemperature);
                        row[1].Cell.Add(fd.ToString());
                        row[2].Cell.Add("12");
                        fd.Convert(EERs[4], FloatingDot.Units.CoolingCOP_chiller);
                        row[3].Cell.Add(fd.ToString());
                        noteTable.Rows.Add(row);
                        noteList.Add(noteTable);
                    }
                }
            }

            return noteList;
        }
        #endregion

        #region Control
        /// <summary>
        /// Starts from -8 to 18. Application "Y" lowers the maximum to the first slicer of the "Y"
        /// valve, and "°" raises the minimum to the first slicer of the "°" valve. The entry is
        /// rounded to five decimals before the check; an out-of-range value is reset to 6.7, and
        /// the control bounds are then set.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double minTemp = COOLING_USR_WATER_OUT_MIN;
            double maxTemp = COOLING_USR_WATER_OUT_MAX;
            double defTemp = COOLING_USR_WATER_OUT;
            double iVal = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "Y"))
                maxTemp = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            if (unitConfig.IsValue("application", "°"))
                minTemp = tValves.Find(unitConfig.GetKey("application")).Slicers[0];

            if (iVal < minTemp | iVal > maxTemp)
                tbox.value = defTemp;
            tbox.minimum_value = minTemp;
            tbox.maximum_value = maxTemp;
        }
        /// <summary>
        /// The control holds the geo inlet, so its bounds are the outlet limits minus the allowed
        /// difference. By default that gives 25 − 22 = 3 up to 55 − 3 = 52. With "pump_geo" "V", it
        /// gives 25 − 15 = 10 up to 55 − 5 = 50.
        /// </summary>
        private void UpdateCoolGeoTwin(control_item tbox)
        {
            double minDT = COOLING_GEO_WATER_DT_MIN;
            double maxDT = COOLING_GEO_WATER_DT_MAX;
            double defDT = COOLING_GEO_WATER_DT;
            double iVal = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("pump_geo", "V"))
            { minDT = PVALVE_WATER_DT_MIN; maxDT = PVALVE_WATER_DT_MAX; defDT = PVALVE_WATER_DT; }

            tbox.minimum_value = COOLING_GEO_WATER_OUT_MIN - maxDT;
            tbox.maximum_value = COOLING_GEO_WATER_OUT_MAX - minDT;
            // An out-of-range entry is replaced with the default outlet less the default
            // difference: an inlet of 34.75 - 5.17 = 29.58, or 34.75 - 15 = 19.75 with pump_geo "V".
            if (iVal < tbox.minimum_value | iVal > tbox.maximum_value)
                tbox.value = COOLING_GEO_WATER_OUT - defDT;
        }
        #endregion

        #region Private practises

        /// <summary>
        /// Builds the cooling, heating and recovery inputs, runs WaterToWater into DS and appends
        /// its messages. In Normal calculation mode it stops there; in any other mode it also
        /// computes AHRI part-load data for cooling and heating. DS must already hold the loaded
        /// datasheet and the requested conditions.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater chiller;
            WaterToWater.UnitInfo CoolData = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo HeatData = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo RecovData = new WaterToWater.UnitInfo();
            // Cleared here because the loadEnvelopes calls below may set it again for this run.
            showValveChange = false; // reset

            #region FILL COOLING  Values
            // Exchanger targets come from the Setup defaults. Flow limits and K coefficients come
            // from the datasheet.
            CoolData.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            if (unitConfig.IsValue("pump_geo", "V"))
            {
                CoolData.outer_exchanger.DT = PVALVE_WATER_DT;
                CoolData.outer_exchanger.DT_min = PVALVE_WATER_DT_MIN;
                CoolData.outer_exchanger.DT_max = PVALVE_WATER_DT_MAX;
            }
            else
            {
                CoolData.outer_exchanger.DT = COOLING_GEO_WATER_DT;
                CoolData.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
                CoolData.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            }
            CoolData.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            CoolData.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            CoolData.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            CoolData.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            CoolData.inner_exchanger.DT = COOLING_USR_WATER_DT;
            CoolData.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            CoolData.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            CoolData.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            CoolData.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            CoolData.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // loadPolyData reads temperatures from DS.Results, so those inputs must already be
            // present.
            CoolData.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            CoolData.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            CoolData.Capacity = DS.GeneralData.Cooling.Capacity;
            CoolData.Power = DS.GeneralData.Cooling.Power;
            CoolData.Current = DS.GeneralData.Cooling.Current;

            // This may set showValveChange if the "X" valve rejects the cooling user outlet.
            CoolData.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);
            #endregion

            #region FILL HEATING Values
            if (DS.Results.Heating.ToDo)
            {
                // Heating inherits a deep copy of the cooling exchangers, flows and ratings
                // instead of the HEATING_ values; only the polynomials and envelopes are replaced.
                // When heating is not requested, HeatData stays an empty UnitInfo.
                HeatData = CoolData.DeepCopy();
                HeatData.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
                HeatData.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);

                HeatData.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.OutletTemperature);
            }
            #endregion

            #region FILL RECOVERY DATA
            if (DS.Results.Recovery.ToDo)
            {
                // Only capacity coefficients are loaded. loadPolyData evaluates partial recovery
                // at the cooling geo-side temperatures.
                RecovData.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                RecovData.Power = -1;
                RecovData.Capacity = DS.GeneralData.Recovery.Capacity;
                RecovData.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                RecovData.inner_exchanger.DT = RECOVERY_WATER_DT;
                RecovData.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                RecovData.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                RecovData.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                RecovData.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                RecovData.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }
            #endregion FILL TOTAL RECOVERY DATA

            #region WATER TO WATER CLASS FILLER

            // nominalVolt and unitVolt are always equal here. Run writes its results directly into
            // DS.
            chiller = new WaterToWater(CoolData, null, HeatData, RecovData, null, nominalVolt, unitVolt, DS.CalculationRule);
            chiller.IsWaterReversible = true;
            chiller.SkipStatusOnErrors = this.SkipStatusOnErrors;
            chiller.Run(DS);
            DS.Messages.AddRange(chiller.Messages);

            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Normal)
                return;

            #region AHRI CERTIFICATION
            // Passes the engine's own code, so the search-key call leaves the engine unchanged.
            var partialA = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            if (DS.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load entry is seeded with the datasheet cooling capacity and
                // power before the AHRI calculation.
                DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), partialA.Item1, partialA.Item2, DS.Results.Cooling.PartLoadData,
                      DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                      DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), chiller.IsWaterReversible, partLoad.OperatingMode.Cooling);
            }

            if (DS.Results.Heating.PartLoadData.Count > 0)
            {
                // The heating part-load data is also seeded with the datasheet cooling capacity
                // and power, and it uses the same cooling-mode search keys.
                DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), partialA.Item1, partialA.Item2, DS.Results.Heating.PartLoadData,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                      DS.Results.Heating.OuterPumps.DeepCopy(), DS.Results.Heating.InnerPumps.DeepCopy(), chiller.IsWaterReversible, partLoad.OperatingMode.Heating);
            }
            #endregion

            #endregion WATER TO WATER CLASS FILLING
        }

        /// <summary>
        /// Always uses the cooling search keys. Heating capacity and absorbed power are loaded as
        /// their cooling types, evaluated at a temperature taken from the heating outer exchanger.
        /// For example, HeatingCapacity becomes CoolingCapacity with HEATING_GEO_WATER_DT. Partial
        /// recovery keeps its type but uses cooling geo temperatures, and total recovery uses
        /// recovery inner temperatures. Any other type gets NaN as its temperature.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double tempOut;
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case Generic.ePolyType.HeatingCapacity:
                    unitType = Generic.ePolyType.CoolingCapacity;
                    tempOut = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                case Generic.ePolyType.HeatingAbsorbed:
                    unitType = Generic.ePolyType.CoolingAbsorbed;
                    tempOut = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                case Generic.ePolyType.TotalRecoveryCapacity:
                    tempOut = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature, RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                case Generic.ePolyType.PartialRecoveryCapacity:
                    tempOut = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, OperatingMode.Cooling);
                    break;
                default:
                    tempOut = double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, tempOut, 0);
        }

        /// <summary>
        /// With no pumps on either side, it returns without touching the pump lists or the
        /// electrical ratings. Otherwise it loads the user and geo pump lists at unitVolt and gives
        /// heating deep copies, so later changes to one mode do not reach the other.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
                return;

            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(unitCode, null, null, null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = Generic.LoadPumpList(unitCode, null, null, null, unitConfig.GetKey("pump_geo"), unitVolt);
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            // Each pump's maximum input current is added only to ratings already above zero, so an
            // absent rating stays at zero. For example, an FLA of 100 with two 3.5 pumps becomes
            // 107, while an MOP of 0 stays 0. This runs once per code load, so the cached path
            // never adds the currents twice.
            foreach (pumpData p in DS.Results.Cooling.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.MCA > 0) DS.GeneralData.Electrics.MCA += p.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.MOP > 0) DS.GeneralData.Electrics.MOP += p.MaximumInputCurrent;
            }
            foreach (pumpData p in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.MCA > 0) DS.GeneralData.Electrics.MCA += p.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.MOP > 0) DS.GeneralData.Electrics.MOP += p.MaximumInputCurrent;
            }

            // A pump option that matched no pumps leaves a message that cannot be cleared.
            if (!DS.Results.hasPumps())
                DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Uses the engine's current size and application, with an empty version.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double outletTemperature)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), string.Empty, unitConfig.GetKey("application"), operationMode, outletTemperature);
        }

        /// <summary>
        /// The database lookup always passes Cooling as the first mode and operationMode as the
        /// second. The valve is found by the application value.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, Generic.eCalcWhere operationMode, double outletTemperature)
        {
            List<Envelope> curves = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, operationMode);
            var tv = tValves.Find(unitApplication);
            // Only the "X" valve can turn the whole envelope into a dashed, unfilled outline, and
            // only when a datasheet is already loaded. Every other valve always splits the
            // envelope at its slicers; an application with no valve (e.g. "Z") keeps it whole.
            if (tv != null && tv.Name == "X") // expansion valve
            {
                if (DS != null)
                {
                    // The flag is set inside the loop, so it stays false when no curves were
                    // loaded.
                    if (outletTemperature < tv.Slicers[0])
                    { // if outlet water is incompatible to valve limits
                        foreach (Envelope e in curves)
                        {
                            e.BorderDashStyle = DashStyleType.Dash; // change the border style
                            e.Fill = false;
                            showValveChange = true;
                        }
                    }
                    else
                    {
                        foreach (Envelope e in curves)
                            e.SplitFromXvalue(tv.Slicers, tv.EnvelopeIndex);
                    }
                }
            }
            else if (tv != null)
            {
                foreach (Envelope e in curves)
                    e.SplitFromXvalue(tv.Slicers, tv.EnvelopeIndex);
            }

            return curves;
        }
        #endregion
    }
}
