/*
 * Models one water-to-water reversible heat pump for the chiller selector. It binds a
 * configuration engine to a commercial code, then loads unit data, pumps, polynomials and
 * envelopes into the shared DS data set. It runs the cooling, heating and optional recovery
 * calculation on that data set. GetUnitData caches on the last commercial code: a new code reloads
 * everything, while calcWorkingModes builds the operating points, hands them to WaterToWater and
 * then runs part-load calculations unless the mode is Complete. Init must run first, because Setup
 * fills the limits, the part-load helper and the valve list that later methods read. loadEnvelopes
 * also raises showValveChange, which GetNotes turns into a warning.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using zentaVio;
using PageDocument;
using System.Drawing;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex.ChillerSelector;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.WaterToWater;

#endregion

namespace Selection.water_to_water
{
    /// <summary>
    /// One selectable unit model. Every public override reads or changes the shared unitConfig
    /// engine and the cached DS, so the order of calls matters: Init, then GetUnitData, before
    /// notes or documents.
    /// </summary>
    class NXW_1611_60HZ_HP : _Base
    {
        /// <summary>
        /// Cache key for GetUnitData. It holds the commercial code whose data is loaded in DS, and
        /// it is empty while no load has completed.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Valves are looked up by the "application" key value. Setup adds its entries, and both
        /// loadEnvelopes and the two Update*Twout methods read Slicers from the found entry.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Both voltages come from the power_supply key in GetUnitData. They are set only when a
        /// new commercial code is loaded, and they are passed to LoadPumpList and to the
        /// WaterToWater calculator.
        /// </summary>
        int unitVolt;
        int nominalVolt;

        Generic.eSelectionType selType;
        /// <summary>
        /// Set by loadEnvelopes when a requested outlet falls below the valve's first slicer. It is
        /// reset at the start of every calcWorkingModes run, so it reflects only the latest
        /// calculation.
        /// </summary>
        bool showValveChange;

        /// <summary>
        /// Filled by LoadGenericDiagram only when a new commercial code is loaded in GetUnitData.
        /// It is null until then, and both GetUnitData and GetNotes index it.
        /// </summary>
        double[] EERs; // IPLV, then 100%, 75%, 50% and 25% of load

        #region INITIALISATION AND SETUP

        /// <summary>
        /// Used when the class owns its own engine. The engine is built from the full unit_code,
        /// while unitCode drops ".NA" for database lookups.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // In Checking mode the engine is bound to matches, and the other Init overload turns
            // this flag back into the selection type.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            // False means this class may change the engine's CommercialCode on its own. Many
            // methods test this flag before assigning the code.
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Used when an engine is shared with a caller. The commercial code is never reassigned
        /// here, so every later method works on whatever code the engine already holds.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            selType = (engine.BindToMatches == true ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection);

            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Must run before any calculation. It creates part_load and adds the valves, and it resets
        /// every default and min/max temperature that the Update methods and calcWorkingModes read.
        /// </summary>
        private void Setup()
        {
            // Init some bit
            part_load = new partLoad();

            COOLING_GEO_WATER_OUT_MIN = 25.0;
            COOLING_GEO_WATER_OUT_MAX = 55.0;
            COOLING_GEO_WATER_OUT = 34.61;
            COOLING_GEO_WATER_DT_MIN = 2.0;
            COOLING_GEO_WATER_DT_MAX = 20.0;
            COOLING_GEO_WATER_DT = 5.17;

            COOLING_USR_WATER_OUT_MIN = -8.0;
            COOLING_USR_WATER_OUT_MAX = 18.0;
            COOLING_USR_WATER_OUT = 6.67;
            COOLING_USR_WATER_DT_MIN = 3.0;
            COOLING_USR_WATER_DT_MAX = 15.0;
            COOLING_USR_WATER_DT = 5.56;

            // Heating limits on the geo side reuse the cooling user-side min/max, and heating
            // user-side limits reuse the cooling geo-side min/max. Only the defaults differ, so a
            // change to a cooling limit also moves the matching heating limit.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 5.0;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 5.0;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45.0;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5.0;

            RECOVERY_WATER_OUT_MIN = 40.0;
            RECOVERY_WATER_OUT_MAX = 60.0;
            RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            // Unit family set
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            // Marks the unit for both cooling and heating, gas-reversible, with EN14511 handling
            // turned off. The calculator reads these flags.
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
            
            // Thermostatic valve
            showValveChange = false;
            // The valve named "X" gets special envelope handling in loadEnvelopes. The one named
            // "°" is the application value that makes UpdateCoolUsrTwout and UpdateHeatGeoTwout
            // take their minimum from a valve slicer.
            tValves.Add(new ThermostaticValve("°", 4.0, 1)); // temperatura normale
            tValves.Add(new ThermostaticValve("X", 4.0, 1)); // temperatura bassa
        }
        #endregion

        #region BASE SUBROUTINES

        /// <summary>
        /// Fills unitDS for its commercial code and returns false on a parse error, a failed load
        /// or any error message. When the code matches the last load, the cached DS is reused and
        /// only recalculated. Otherwise data, pumps and part-load EERs are reloaded.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Cached path: DS already holds data for this code, so no database loading happens.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes from the cached DS while keeping the pumps. Any messages already
                    // present abort the call, and they are passed back to the caller.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    if (DS.Messages.Count > 0) { unitDS.Messages = DS.Messages; return false; }
                }
            }
            else
            {
                // Retrieve data from config engine
                DS = unitDS;
                // Cleared first so that any early return below leaves no valid cache, which forces
                // a full reload next time. It is restored only at the end of a successful load.
                oldComCode = string.Empty;
                if (isEngineLinked == false) unitConfig.CommercialCode = DS.CommercialCode;
                DS.UnitSize = unitConfig.GetKey("size");

                // A commercial code that cannot be parsed stops the load before DS is cleared.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;
                DS.ClearData();

                // Power suppply for pumps (same as unit)
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "6":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;

                    case "9":
                        unitVolt = 208;
                        nominalVolt = 208;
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

                // Load all unit data  
                if (DS.LoadValues(unitConfig.GetKey("power_supply"), unitConfig.GetKey("pump_geo"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("heat_recovery"), string.Empty, unitConfig.GetKey("power_supply"), string.Empty, BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo") }), string.Empty, false) == false) return false;
                // The drawing name gets a "_SP" suffix only when the technical space is not empty,
                // for example WaterFrames_Small_SP.jpg.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() == true ? "" : "_SP"));

                // Load plumbing data
                loadPlumbingData();

                // EERs for PartLoad
                EERs = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
                // Marks the cache valid only after every load step above has succeeded.
                oldComCode = unitDS.CommercialCode;
            }

            // When CalculateToo is false, only the loaded data and the weight are returned,
            // without results.
            if (CalculateToo) calcWorkingModes();

            // Ok, recalculate full working weight
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
            {
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
                
                // With any heat_recovery value other than "°", the recovery exchanger content is
                // added as well. If that content is zero, the working weight is set to 0.
                if (unitConfig.IsValue("heat_recovery", "°") == false)
                {
                    if (DS.GeneralData.RecoveryExchanger.Content == 0)
                        DS.GeneralData.Weight_working = 0; // Seems a too require... but that's as our programmer didn't pass last minutes weight value :-/
                    else
                        DS.GeneralData.Weight_working += (int)DS.GeneralData.RecoveryExchanger.Content;
                }

            }

            // IPLV calculation
            if (EERs[0] != 0 && unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
            {
                unitDS.GeneralData.Cooling.IPLV = EERs[0];
            }

            // unitDS always leaves pointing at DS, so the caller and this class share the same
            // object afterwards.
            unitDS = DS;
            return (DS.Messages.HasErrors() == false);
        }

        /// <summary>
        /// Returns the polynomial lookup pair (model key, empty version). The mode argument does
        /// not change the result. On an unlinked engine it also switches unitConfig to
        /// commercialCode, and it returns two empty strings on null state or on a parse error.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // The non-short-circuit "|" evaluates both null tests, and either one being null
            // yields empty keys.
            if (unitCode == null | unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            // First in and try inner exchanger (user)
            if (isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            // Only the "model" key feeds the polynomial lookup, and the version part is always
            // empty.
            string model = unitConfig.GetKey("model");
            string version = string.Empty;

            return Tuple.Create(model, version);
        }

        /// <summary>
        /// Re-limits two UI fields for the current code. ctrls must have at least two items: index
        /// 0 is the cooling user-side outlet and index 1 is the heating geo-side outlet.
        /// </summary>
        public override void UpdateOptions(string commercial_code, System.Collections.Generic.List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            // New commercial code and commercial unit size
            if (isEngineLinked == false) unitConfig.CommercialCode = commercial_code;

            // Updates min and max of cooling user water
            UpdateCoolUsrTwout(ctrls[0]);
            UpdateHeatGeoTwout(ctrls[1]); 
        }

        /// <summary>
        /// parameters[0] is used as the outlet temperature and must exist. When a linked engine
        /// holds a different code, the base implementation handles it without parameters.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (isEngineLinked == false) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode, parameters[0]);
            }
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists configurations that fit the reference capacities and envelope limits. Each entry
        /// pairs the unit code with the unit name followed by the joined option values. The list is
        /// empty unless searchedKeys contains both "water_heatpump" and
        /// "version-lownoise-standard".
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new List<Tuple<string, string>>();
            DataTable res;

            List<string> versions = new List<string>();

            var range1 = new Tuple<int, int>(0, 0);
            var range2 = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("water_heatpump")) return units; // unusefull???    
            // "L" is the only version tried.
            if (searchedKeys.Contains("version-lownoise-standard")) versions.Add("L");
            if (versions.Count == 0) return units;

            // Range is asked capacity plus or minus the tolerance percent, truncated to int. With
            // 100 asked and a 10% tolerance the range is (90, 110). With nothing asked, the range
            // stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                range1 = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)),
                            (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            }

            // Heating range is built the same way from the heating request.
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                range2 = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)),
                            (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)));
            }

            // Try first but lower bw to match at least capacities and hopefully more
            res = FindUnitRange(unitCode, null, range1, range2, null);
            // No candidate sizes in the range means no units.
            if (res == null || res.Rows.Count == 0) return units;

            // selOpts is a working copy of the chosen options. It is overwritten in place with the
            // size, the version and each application before every configuration check.
            List<string> selOpts = unitConfig.GetChosenOptions();
            List<Aldenex.ChillerSelector.Calculator.Envelope> heatingEnvelopes;
            bool found;

            foreach (DataRow item1 in res.Rows)
            {
                // Option index 0 takes the row's size, while later reads use the "size" key index.
                selOpts[0] = item1["Size"].ToString();
                foreach (string item3 in versions)
                {
                    selOpts[unitConfig.GetKeyIndex("version")] = item3;
                    found = false;

                    // Applications are tried in engine order, and once one passes for a size and
                    // version, found skips the rest. So at most one entry is added per size and
                    // version pair.
                    foreach (String item2 in unitConfig.GetKeyOptionList("application"))
                    {
                        if (found == false)
                        {
                            selOpts[unitConfig.GetKeyIndex("application")] = item2;
                            if (unitConfig.CheckConfiguration(selOpts) == true)
                            {
                                // Cooling is checked on the user-side outlet along the X axis.
                                // Heating is checked on the geo-side outlet along the Y axis. Both
                                // must be in range.
                                List<Aldenex.ChillerSelector.Calculator.Envelope> coolingEnvelopes = loadEnvelopes(selOpts[unitConfig.GetKeyIndex("size")], string.Empty,  selOpts[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling, referenceDS.Results.Cooling.InnerExchanger.OutletTemperature);
                                heatingEnvelopes = loadEnvelopes(selOpts[unitConfig.GetKeyIndex("size")], string.Empty, selOpts[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Heating, referenceDS.Results.Heating.OuterExchanger.OutletTemperature);
                                if (coolingEnvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) && 
                                    heatingEnvelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                                {
                                    // We can manage by lower or upper exchanger... this is not the case as plumbing diagram are parametrized on user fluid
                                    units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", selOpts.ToArray())));
                                    found = true;
                                }
                            }
                        }

                    }
                }
            }

            return units;
        }

        /// <summary>
        /// Compares dimension C against maxLength scaled to millimetres: times 1000 for metric, or
        /// 304.8 per foot otherwise. A zero C is never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int l = DS.GeneralData.Dimensions.C;
            if (l == 0) return false;
            if (MySession.Current.AppSystem.IsMetricLength())
                return (l > maxLength * 1000);
            else
                return (l > maxLength * 304.8);
        }

        /// <summary>
        /// Returns null when no data is loaded. A pump argument is null when its key is "°", and
        /// otherwise it passes the key name, along with the counts and expansion data from DS.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null | unitConfig == null) return null;
            return GetTechnicalDocument(language, unitConfig, "model", false, DS.Results.Cooling.Capacity,
                            DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                            DS.Results.Heating.Capacity,
                            DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, 
                            DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                            DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                            (unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo"), DS.Results.Cooling.OuterPumps.Count, DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity, 0, 0,
                            (unitConfig.IsValue("pump_user", "°") ? null : "pump_user"), DS.Results.Cooling.InnerPumps.Count, DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity, 0, 0,
                            mSystem_converter);
        }

        /// <summary>
        /// With warningOnly set, only the valve alert can appear, and only if the last calculation
        /// set showValveChange. Otherwise only the part-load table can appear. An empty list is
        /// returned when DS is null.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> nn = new List<Document.baseElement>();

            if (DS == null) return nn;

            if (warningOnly)
            {
                if (showValveChange) nn.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
            }
            else
            {
                // Part Load
                if (EERs[1] != 0 && EERs[2] != 0 && EERs[3] != 0 && EERs[4] != 0 && unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
                {
                    // One converter is shared by every cell. Each Convert call sets the value and
                    // unit, and the following Symbol or ToString reads that last conversion, so
                    // each Convert must stay right before its read.
                    FloatingDot fdot = new FloatingDot();
                    fdot.SetConversions(mSystem_converter);
                    fdot.SetLocalization(language);
                    fdot.ParseCertifications(DS.Certifications);

                    Document.Table tt = new Document.Table(GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    tt.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                    tt.BorderedRows = true;
                    tt.ShowHeaderText = true;
                    tt.Columns.Add(new Document.TableTextColumn("step", 25, StringAlignment.Center));
                    tt.Columns.Add(new Document.TableTextColumn("water", 25, StringAlignment.Center));
                    tt.Columns.Add(new Document.TableTextColumn("weight", 25, StringAlignment.Center));
                    tt.Columns.Add(new Document.TableTextColumn("eer", 25, StringAlignment.Center));

                    tt.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tt.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    fdot.Convert(1.0, FloatingDot.Units.WaterTemperature); tt.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempWaterIn", language);
                    tt.Columns[1].HeaderUnit = fdot.Symbol;
                    tt.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tt.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    fdot.Convert(1.0, FloatingDot.Units.CoolingCOP_chiller); tt.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    tt.Columns[3].HeaderUnit = fdot.Symbol;

                    // Four fixed rows in 100, 75, 50, 25 order. Column 3 takes EERs[1] to EERs[4]
                    // in the same order, and the water temperature and weight values are fixed in
                    // code.
                    var rr = tt.NewRow();
                    rr[0].Cell.Add("100");
                    fdot.Convert(29.444, FloatingDot.Units.WaterTemperature); rr[1].Cell.Add(fdot.ToString());
                    rr[2].Cell.Add("1");
                    fdot.Convert(EERs[1], FloatingDot.Units.CoolingCOP_chiller); rr[3].Cell.Add(fdot.ToString());
                    tt.Rows.Add(rr);

                    rr = tt.NewRow();
                    rr[0].Cell.Add("75");
                    fdot.Convert(23.888, FloatingDot.Units.WaterTemperature); rr[1].Cell.Add(fdot.ToString());
                    rr[2].Cell.Add("42");
                    fdot.Convert(EERs[2], FloatingDot.Units.CoolingCOP_chiller); rr[3].Cell.Add(fdot.ToString());
                    tt.Rows.Add(rr);

                    rr = tt.NewRow();
                    rr[0].Cell.Add("50");
                    fdot.Convert(18.333, FloatingDot.Units.WaterTemperature); rr[1].Cell.Add(fdot.ToString());
                    rr[2].Cell.Add("45");
                    fdot.Convert(EERs[3], FloatingDot.Units.CoolingCOP_chiller); rr[3].Cell.Add(fdot.ToString());
                    tt.Rows.Add(rr);

                    rr = tt.NewRow();
                    rr[0].Cell.Add("25");
                    fdot.Convert(18.333, FloatingDot.Units.WaterTemperature); rr[1].Cell.Add(fdot.ToString());
                    rr[2].Cell.Add("12");
                    fdot.Convert(EERs[4], FloatingDot.Units.CoolingCOP_chiller); rr[3].Cell.Add(fdot.ToString());
                    tt.Rows.Add(rr);

                    nn.Add(tt);
                }
            }

            return nn;
        }
        #endregion

        #region USEFUL SUBROUTINES

        /// <summary>
        /// If the current value, rounded to 5 decimals, is outside [min, max], it is reset to the
        /// default 6.67 rather than clamped. For example, 20 with max 18 becomes 6.67. The limits
        /// are then written back to the control.
        /// </summary>
        private void UpdateCoolUsrTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double min = COOLING_USR_WATER_OUT_MIN;
            double max = COOLING_USR_WATER_OUT_MAX;
            double pref = COOLING_USR_WATER_OUT;
            double val = System.Math.Round(tbox.value, 5);

            // For application "°", the minimum comes from that valve's first slicer instead of the
            // fixed −8.0.
            if (unitConfig.IsValue("application", "°"))
                min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];

            if (val < min | val > max) tbox.value = pref;
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Same rule as UpdateCoolUsrTwout, applied to the heating geo-side outlet with its default
        /// 5.0.
        /// </summary>
        private void UpdateHeatGeoTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double min = HEATING_GEO_WATER_OUT_MIN;
            double max = HEATING_GEO_WATER_OUT_MAX;
            double pref = HEATING_GEO_WATER_OUT;
            double val = System.Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "°"))
                min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];

            if (val < min | val > max) tbox.value = pref;
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Builds the cooling, heating and recovery inputs from the constants and DS, runs the
        /// WaterToWater calculator into DS, then runs part-load unless the mode is Complete. DS
        /// must be loaded first, because polynomial and envelope lookups read its result
        /// temperatures.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater.UnitInfo cool = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo heat = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo reco = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();

            // Reset before the envelopes load, so only the loadEnvelopes calls in this run can set
            // it again.
            showValveChange = false;

            //COOLING
            cool.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            cool.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            cool.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            cool.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            cool.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cool.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cool.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            cool.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cool.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cool.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cool.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cool.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cool.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cool.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // loadPolyData reads DS.Results temperatures, so the polynomials follow the outlets
            // requested in DS.
            cool.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cool.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            cool.Capacity = DS.GeneralData.Cooling.Capacity;
            cool.Power = DS.GeneralData.Cooling.Power;
            cool.Current = DS.GeneralData.Cooling.Current;
            // Cooling envelopes are checked on the user-side outlet, and heating envelopes on the
            // geo-side outlet.
            cool.envelopes = loadEnvelopes(eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);

            //HEATING
            heat.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            heat.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            heat.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            heat.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            heat.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            heat.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            heat.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            heat.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            heat.inner_exchanger.DT = HEATING_USR_WATER_DT;
            heat.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            heat.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            heat.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            heat.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            heat.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            heat.Capacity = DS.GeneralData.Heating.Capacity;
            heat.Power = DS.GeneralData.Heating.Power;
            heat.Current = DS.GeneralData.Heating.Current;
            heat.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            heat.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            heat.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.OuterExchanger.OutletTemperature);

            // RECOVERY
            if (DS.Results.Recovery.ToDo)
            {
                reco.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                reco.Power = -1; // Ensure that for partial recovery we relay only on polydata to calc capacity
                reco.Capacity = DS.GeneralData.Recovery.Capacity;

                reco.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                reco.inner_exchanger.DT = RECOVERY_WATER_DT;
                reco.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                reco.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                reco.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                reco.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                reco.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Calculator inputs in order: cooling, an unused slot, heating, recovery, another
            // unused slot, then nominal and unit voltage and the DS calculation rule.
            var c = new Aldenex.ChillerSelector.WaterToWater(cool, null, heat, reco, null, nominalVolt, unitVolt, DS.CalculationRule);
            c.SkipStatusOnErrors = this.SkipStatusOnErrors;
            c.Run(DS);
            // Calculator messages are appended to any messages from loading, such as a pump
            // mismatch.
            DS.Messages.AddRange(c.Messages);

            // Part Load calculc***
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Complete) return;

            // Both key pairs come from the current code's "model" key and are the same for cooling
            // and heating.
            var cPoly = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var hPoly = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            if (DS.Results.Cooling.PartLoadData.Count > 0)
            {
                // Step 0 is seeded with the full-load capacity and power before the AHRI part-load
                // routine fills the data list. It runs only when the list has entries.
                DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), cPoly.Item1, cPoly.Item2, DS.Results.Cooling.PartLoadData,
                        DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                        DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), c.IsWaterReversible, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling);
            }

            // Heating part-load uses the same exchanger coefficients and circuit dispersion, with
            // the heating pump lists.
            if (DS.Results.Heating.PartLoadData.Count > 0)
            {
                DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Heating.Capacity;
                DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Heating.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), hPoly.Item1, hPoly.Item2, DS.Results.Heating.PartLoadData,
                        DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                        DS.Results.Heating.OuterPumps.DeepCopy(), DS.Results.Heating.InnerPumps.DeepCopy(), c.IsWaterReversible, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating);
            }

        }

        /// <summary>
        /// Load all polynomial data for cooling and heating (Capacity, Absorbed, Dispersion, Inlet water and Outlet Water)
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double TwBas;
            var k = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    // Partial recovery shares the cooling geo-side base outlet, computed from the
                    // requested inlet/outlet, the default DT and the thermal step.
                    TwBas = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature,
                        DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;

                case zentaVio.Generic.ePolyType.HeatingCapacity:
                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    TwBas = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                        DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;

                default:
                    TwBas = double.NaN;
                    break;
            }

            // Only size, model keys, type and the base outlet vary, and the other two numeric
            // arguments are fixed at 0.
            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), k.Item1, k.Item2, unitType, 0, TwBas, 0);

        }

        /// <summary>Load pump list for the selected unit and converting to unit data</summary>
        private void loadPlumbingData()
        {
            // No pumps!
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°")) return;

            // Pump lists use the unit voltage chosen from power_supply. Heating lists duplicate
            // the cooling ones so both modes start with the same pumps.
            DS.Results.Cooling.InnerPumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_geo"), unitVolt);
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            // Size pump contribute to unit data
            foreach (var item in DS.Results.Cooling.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += item.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += item.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.MCA > 0) DS.GeneralData.Electrics.MCA += item.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.MOP > 0) DS.GeneralData.Electrics.MOP += item.MaximumInputCurrent;

                if (DS.GeneralData.Weight_empty > 0)
                {
                    DS.GeneralData.Weight_empty += (int)item.Weight;
                    if (unitConfig.IsValue("pump_user", "N") | unitConfig.IsValue("pump_user", "P")) DS.GeneralData.Weight_empty += (int)item.Weight; // DOUBLE PUMP
                }
            }

            foreach (var item in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += item.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += item.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.MCA > 0) DS.GeneralData.Electrics.MCA += item.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.MOP > 0) DS.GeneralData.Electrics.MOP += item.MaximumInputCurrent;

                if (DS.GeneralData.Weight_empty > 0)
                {
                    DS.GeneralData.Weight_empty += (int)item.Weight;
                    if (unitConfig.IsValue("pump_geo", "V") | unitConfig.IsValue("pump_geo", "Z")) DS.GeneralData.Weight_empty += (int)item.Weight; // DOUBLE PUMP
                }
            }

            // Reported as a non-clearable message when no pumps were found, even though a pump
            // option was chosen.
            if (DS.Results.hasPumps() == false) DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Uses the engine's current size and application with an empty version.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double outletTemperature)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), string.Empty, unitConfig.GetKey("application"), operationMode, outletTemperature);
        }

        /// <summary>
        /// Loads the envelope map for size and version, then reshapes it by the application's
        /// valve. The fourth argument is always Cooling, with operationMode passed after it. Split,
        /// dashed or unfilled envelopes depend on valve "X", on whether DS exists, and on the
        /// outlet temperature.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, Generic.eCalcWhere operationMode, double outletTemperature)
        {
            // On mandatory opt[4] valve maxT and minT are not loaded and that means unit in standard configuraion!
            List<Aldenex.ChillerSelector.Calculator.Envelope> cMap = LoadEnvelopes(unitCode, unitSize, unitVersion, zentaVio.Generic.eCalcWhere.Cooling, operationMode);
            ThermostaticValve valve = tValves.Find(unitApplication);

            // Without DS, as when called before any GetUnitData, a single map for valve "X" is
            // duplicated. Copy 0 keeps slicer part 0, drawn dashed, unfilled and tagged "ask", and
            // copy 1 keeps part 1.
            if (valve.Name == "X" && DS == null && cMap.Count == 1)
            {
                // Generating a dummy X from the standard code due to catalog picker that not uses UnitDS object
                // so cannot be checked whether we are outtem>3.88 or not
                cMap.Insert(0, cMap[0].DeepCopy()); //duplicate the list in 2 with std envelope included (from the index not correct I should refactorized them))
                cMap[0].SplitFromXvalue(valve.Slicers, 0);
                cMap[1].SplitFromXvalue(valve.Slicers, 1);
                cMap[0].BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                cMap[0].Fill = false;
                cMap[0].LocalizationTag = "ask";
            }
            else if (valve.Name == "X" && DS != null)
            {
                // If Application-x max power density lower than incoming ask unit with std version is selected, do not show X
                if ((outletTemperature < valve.Slicers[0]) && (operationMode == Generic.eCalcWhere.Cooling && DS.Results.Cooling.ToDo || operationMode == Generic.eCalcWhere.Heating && DS.Results.Heating.ToDo))
                {
                    foreach (var item in cMap)
                    {
                        item.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                        item.Fill = false;
                        showValveChange = true;
                    }
                }
                else
                {
                    // Otherwise each envelope keeps the part selected by the valve's own
                    // EnvelopeIndex.
                    foreach (var item in cMap)
                    {
                        item.SplitFromXvalue(valve.Slicers, valve.EnvelopeIndex);
                    }
                }
            }
            else
            {
                // Valves other than "X" always split at their EnvelopeIndex. This path never sets
                // showValveChange.
                foreach (var item in cMap)
                {
                    item.SplitFromXvalue(valve.Slicers, valve.EnvelopeIndex);
                }
            }

            return cMap;
        }

        #endregion
    }
}
