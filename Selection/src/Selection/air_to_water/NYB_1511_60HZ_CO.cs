/*
 * Configures and evaluates one air-cooled, cooling-only chiller from a commercial code. Init binds
 * a ConfigEngine, and Setup fixes the default temperature limits and unit info, so Init must run
 * first. GetUnitData parses the code, loads database values into the cached data set ke and
 * adjusts sound, weights and drawing. It then runs calcWorkingModes, which gathers polynomial
 * coefficients and envelopes and runs an AirToWater calculator. oldComCode lets later calls with
 * the same code skip the database load. TechnicalDocument and GetNotes read ke as left by the last
 * GetUnitData, and the remaining members feed UI controls and unit searches from the same
 * configuration keys.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water
{
    class NYB_1511_60HZ_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data currently sits in ke; empty means the next GetUnitData call
        /// does a full load, and every parse or load failure resets it to empty.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set together with nominalVolt from the power_supply key during a full load and handed to
        /// the AirToWater calculator; on the short path both keep the values of the last full load.
        /// </summary>
        int unitVolt;
        int nominalVolt;

        /// <summary>
        /// Checking mode makes UpdateCoolTBS and UpdateCoolTWout take their limits from the cooling
        /// envelopes instead of the fixed Setup ranges.
        /// </summary>
        Generic.eSelectionType selType;

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".NA" part is dropped only for unitCode, which keys the database lookups (for
            // example "X.NA" becomes "X"), while the engine still receives the full unit_code.
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Only Checking mode binds to matches; the other Init overload relies on this by
            // deriving selType back from BindToMatches.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // False means this class owns the engine and pushes each incoming commercial code into
            // it before use; with a linked engine (true) the caller's code is never overwritten.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            // Any engine not bound to matches is treated as Selection mode.
            selType = (engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection);
            unitConfig = engine;
            // The caller keeps setting the commercial code on the shared engine, so the methods
            // below read it without assigning it.
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // A fresh part-load helper per Init; calcWorkingModes uses it for the part-load
            // calculation.
            part_load = new partLoad();
            // Air range that UpdateCoolTBS uses outside Checking mode; COOLING_AIR is both its
            // default and the reference air temperature passed to the calculator.
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 48.0;
            COOLING_AIR = 35.0;

            // Outlet water limits and delta-T used by UpdateCoolTWout and calcWorkingModes; the
            // reference inlet is outlet plus DT, 6.7 + 5.56 = 12.26.
            COOLING_WATER_OUT_MIN = 4.0;
            COOLING_WATER_OUT_MAX = 15.0;
            COOLING_WATER_OUT = 6.7;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.56;

            RECOVERY_WATER_OUT_MIN = 40.0;
            RECOVERY_WATER_OUT_MAX = 55.0;
            RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;
        }

        // Public functions

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Override base function to add some extra logic :-)

            // In case we're facing an already loaded unit code, just clear values
            // and calculate performance whenever requested
            if (oldComCode == unitDS.CommercialCode)
            {
                // Short path: the unit data is already cached, so only the engine code is
                // refreshed for an unlinked engine.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Any messages left in ke after this call are copied to unitDS and the method
                    // stops with false before calculating.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            // In case the unit code has not been referenced yet, proceed with DB interrogation
            // through the UnitConfig and load all the needed data
            else
            {
                // Copy the basic informations
                ke = unitDS;
                // The code is stored before loading, so a later call with the same code takes the
                // short path; a code that cannot be parsed or loaded clears it again.
                oldComCode = unitDS.CommercialCode;
                // The engine must hold the new code before any GetKey or IsValue call below reads
                // its options.
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                // Set the size
                ke.UnitSize = unitConfig.GetKey("size");

                // Check for any input errors
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }

                // BASIC DATA
                ke.ClearData();

                // Maps the power_supply option to the voltage: "6" gives 230, "8" gives 575, "9"
                // gives 208, and any other value, including empty, gives 460.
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
                // Ten lookup keys are built from the version, power_supply, fan_group and
                // heat_recovery options; when heat_recovery is "°" the fourth key is empty. A
                // failed load clears oldComCode so the next call retries.
                if (!ke.LoadValues(
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    unitConfig.GetKey("version"),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply")),
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("version")
                    ))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Reference conditions come from the Setup defaults, not from the requested
                // conditions.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Picks the drawing with an "_SP" suffix whenever the technical space of the
                // dimensions is not empty.
                ke.GeneralData.Dimensions.DrawingName = $"MonoVBlock{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // Only a positive requested available pressure rewrites the nominal sound data; at
                // zero the loaded values stay as they are.
                if (ke.Results.FanRequestedAvailablePressure > 0)
                {
                    // esp holds three pressure points; each psp pairs them with the current
                    // nominal value and the two loaded diagrams, and InterpolazioneLineare is
                    // evaluated at the requested pressure.
                    double[] esp = { 0, 287, 400 };
                    double[] psp = new double[3];
                    // Index 0 of each diagram feeds the total power, and indices from 1 feed the
                    // spectrum bands, so each array needs at least one element more than the
                    // spectrum has bands.
                    double[] ditf_0 = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "80", "0");
                    double[] ditf_1 = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "80", "1");

                    SoundData lwSPL = ke.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Nominal);
                    psp[0] = lwSPL.Power;
                    psp[1] = ditf_0[0];
                    psp[2] = ditf_1[0];
                    lwSPL.Power = InterpolazioneLineare(esp, psp, ke.Results.FanRequestedAvailablePressure);

                    // The same three-point scheme is applied band by band; psp is reused, so each
                    // band overwrites all three entries before the call.
                    for (int i = 0; i < lwSPL.Spectrum.spectrum.Length; i++)
                    {
                        psp[0] = lwSPL.Spectrum.spectrum[i];
                        psp[1] = ditf_0[i + 1];
                        psp[2] = ditf_1[i + 1];
                        lwSPL.Spectrum.spectrum[i] = InterpolazioneLineare(esp, psp, ke.Results.FanRequestedAvailablePressure);
                    }

                    // BoxMethod runs after all bands are replaced, so it sees the adjusted
                    // spectrum and the unit dimensions.
                    lwSPL.BoxMethod(ke.GeneralData.Dimensions);
                }

                // BOXES w/out Coil
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // Coil options I, R and S zero both weights and null the gas and oil charges;
                    // a zero empty weight also makes the working-weight step after the calculation
                    // skip its sum.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;

                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                // BOXES w/out electric panel
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    // fan_group J zeroes the weights in the same way, but the charges are kept.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // This code is repeated from base class, since we added more logic above
            if (CalculateToo) calcWorkingModes();

            // Reached on both paths. Working weight is empty weight plus water content, truncated
            // to int: 1200 and 35.7 give 1235. Heat recovery other than "°" adds the recovery
            // content, or sets 0 when that content is 0.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                        ke.GeneralData.Weight_working = 0;
                    else
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                }
            }

            // ke is handed back through the ref parameter, so the caller sees the data computed
            // here.
            unitDS = ke;

            // The result depends only on error messages, so warnings alone still return true.
            return !ke.Messages.HasErrors();
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Before Init either field can be null, and an empty pair is returned instead of keys.
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);
            // An unlinked engine is reset to the passed code, so this call also changes the code
            // that later GetKey calls read.
            if (!isEngineLinked)
            {
                // Check for any input errors
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }
            // The pair is the model option and the version option; loadPolyData and the part-load
            // step use it as polynomial search keys.
            string uSize = unitConfig.GetKey("model");
            string version_hier = unitConfig.GetKey("version");

            return Tuple.Create(uSize, version_hier);
        }

        /// <summary>
        /// The control list is positional: index 0 is the air heads box, 1 the cooling air
        /// temperature and 2 the cooling outlet water, so at least three entries are needed.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            UpdateAirHeads(ctrls[0]);
            UpdateCoolTBS(ctrls[1]);
            UpdateCoolTWout(ctrls[2]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            // When the engine holds the requested code the envelopes come from this class, with
            // its heat-recovery merge; otherwise the base implementation handles the request.
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);
            else return base.GetEnvelopes(commercialCode, mode);
        }

        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> _availableUnits = new List<Tuple<string, string>>();
            // Exit straight away if we're NOT searching an air chiller
            if (!searchedKeys.Contains("air_chiller")) return _availableUnits;

            DataTable dts;
            List<string> versions2Search = new List<string>();
            Tuple<int, int> capRange = new Tuple<int, int>(0, 0);

            // Only the "version-highefficiency" key adds a version ("A"); without it no database
            // search is made.
            if (searchedKeys.Contains("version-highefficiency")) versions2Search.Add("A");

            if (versions2Search.Count == 0) return _availableUnits;

            // Each version is converted in place to its database form before the range search.
            for (int i = 0; i < versions2Search.Count; i++) versions2Search[i] = Generic.BuildDbVersion(versions2Search[i]);

            // With a requested capacity the range is the capacity plus or minus its tolerance,
            // truncated: 100 with a 10 tolerance gives 90 to 110. Without one the range stays 0 to
            // 0.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capRange = new Tuple<int, int>(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)))
                );

            dts = Generic.FindUnitRange(
                this.unitCode,
                versions2Search.ToArray(),
                capRange,
                null,
                null
            );

            // No matching rows, or no table at all, gives an empty result.
            if (dts == null || dts.Rows.Count == 0) return _availableUnits;

            // The chosen options of the current configuration serve as a template that every row
            // and option combination overwrites in place, with position 0 holding the size.
            List<string> unitOptions = unitConfig.GetChosenOptions();
            bool fan_ok = false;

            foreach (DataRow dtr in dts.Rows)
            {
                unitOptions[0] = dtr["Size"].ToString();
                unitOptions[unitConfig.GetKeyIndex("version")] = dtr["Version"].ToString();

                foreach (string opt_vfan in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Fan group M is never offered in the search results.
                    if (opt_vfan == "M") continue;

                    // fan_ok limits each fan group of a row to one result: the first application
                    // that passes.
                    fan_ok = false;
                    unitOptions[unitConfig.GetKeyIndex("fan_group")] = opt_vfan;

                    foreach (string opt_appln in unitConfig.GetKeyOptionList("application"))
                    {
                        // After a hit the remaining applications are skipped with continue, so the
                        // loop runs to its end without adding more.
                        if (fan_ok) continue;
                        unitOptions[unitConfig.GetKeyIndex("application")] = opt_appln;

                        // A combination qualifies when the engine accepts it and its cooling
                        // envelopes cover, on the X axis, the requested outlet water temperature
                        // of referenceDS.
                        if (unitConfig.CheckConfiguration(unitOptions) &&
                            loadEnvelopes(
                                unitOptions[unitConfig.GetKeyIndex("size")],
                                Generic.BuildDbVersion(unitOptions[unitConfig.GetKeyIndex("application")], unitOptions[unitConfig.GetKeyIndex("version")], unitOptions[unitConfig.GetKeyIndex("fan_group")]),
                                Generic.eCalcWhere.Cooling
                            ).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        {
                            // The result pairs the engine's unit code with the unit name followed
                            // by all option values joined without separators.
                            _availableUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", unitOptions.ToArray())));
                            fan_ok = true;
                        }
                    }
                }
            }

            return _availableUnits;
        }

        public override bool hasFanSpeedControl()
        {
            // Either fan_group J or heat_recovery D counts as fan speed control.
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D");
        }

        public override Paragraph[] TechnicalDocument(String language = null)
        {
            // Both the cached data and the engine are needed; before GetUnitData this returns
            // null.
            if (ke == null || unitConfig == null) return null;

            // DCPXon is the status saved by the last calcWorkingModes run. Capable needs no
            // fan_group J and either DCPXon or heat_recovery D; Only needs DCPXon with neither J
            // nor D.
            bool DCP_Capable = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D"));
            bool DCP_Only = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D"));

            return Generic.GetTechnicalDocument(
                language, unitConfig, "model",
                DCP_Capable, DCP_Only, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                null,
                0, 0, 0.0, 0, 0, mSystem_converter
            );
        }

        public override List<baseElement> GetNotes(bool warningOnly, String language = null)
        {
            List<baseElement> els = new List<baseElement>();

            // Without cached data there are no notes, in either mode.
            if (ke == null) return els;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D") && ke.Results.Recovery.ToDo == false)
                    els.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
            }
            else
            {

                // Four part-load EER values come from diagram "1"/"0"; the table is built only
                // when all four are nonzero, so the array needs at least four entries.
                double[] qe = GetEfficiencyData("1", "0");
                if(qe[0]!=0 && qe[1]!=0 && qe[2]!=0 && qe[3] != 0)
                {
                    FloatingDot fDot = new FloatingDot();
                    fDot.SetConversions(mSystem_converter);
                    fDot.SetLocalization(language);

                    fDot.ParseCertifications(ke.Certifications);

                    Table t = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    t.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                    t.BorderedRows = true;
                    t.ShowHeaderText = true;

                    t.Columns.Add(new TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    t.Columns.Add(new TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    t.Columns.Add(new TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    t.Columns.Add(new TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    t.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    t.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting 1.0 serves only to obtain the unit symbol for the air temperature
                    // header; the value is discarded.
                    fDot.Convert(1.0, FloatingDot.Units.AirTemperature);
                    t.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    t.Columns[1].HeaderUnit = fDot.Symbol;
                    t.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    t.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    fDot.Convert(1.0, FloatingDot.Units.CoolingCOP_chiller);
                    t.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    t.Columns[3].HeaderUnit = fDot.Symbol;

                    // The four rows pair the load steps 100, 75, 50 and 25 with fixed air
                    // temperatures, fixed weight texts and qe[0] to qe[3] in that order; only the
                    // temperatures and EERs pass through unit conversion.
                    var row = t.NewRow();
                    row[0].Cell.Add("100");
                    fDot.Convert(35, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fDot.ToString());
                    row[2].Cell.Add("1");
                    fDot.Convert(qe[0], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fDot.ToString());
                    t.Rows.Add(row);

                    row = t.NewRow();
                    row[0].Cell.Add("75");
                    fDot.Convert(26.65, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fDot.ToString());
                    row[2].Cell.Add("42");
                    fDot.Convert(qe[1], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fDot.ToString());
                    t.Rows.Add(row);

                    row = t.NewRow();
                    row[0].Cell.Add("50");
                    fDot.Convert(18.35, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fDot.ToString());
                    row[2].Cell.Add("45");
                    fDot.Convert(qe[2], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fDot.ToString());
                    t.Rows.Add(row);

                    row = t.NewRow();
                    row[0].Cell.Add("25");
                    fDot.Convert(12.8, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fDot.ToString());
                    row[2].Cell.Add("12");
                    fDot.Convert(qe[3], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fDot.ToString());
                    t.Rows.Add(row);

                    els.Add(t);
                }

            }

            return els;
        }

        // Private functions

        private void UpdateAirHeads(control_item tbox)
        {
            double min = 0.0;
            double max = 400;
            double def = 0.0;

            // The check uses the value rounded to five decimals, while the box keeps its unrounded
            // value when it is in range.
            double v = Math.Round(tbox.value, 5);

            // The box is also reset to 0 when it has no limits yet, which makes the first update
            // always start from the default.
            if (v < min || v > max || !tbox.minimum_value.HasValue || !tbox.maximum_value.HasValue) tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        private void UpdateCoolTBS(control_item tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double def = COOLING_AIR;

            double v = Math.Round(tbox.value, 5);

            // In Checking mode the air limits become the widest Y range over all cooling
            // envelopes; Min and Max throw InvalidOperationException if no envelope is loaded.
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envs.Min(envelope => envelope.MinY());
                max = envs.Max(envelope => envelope.MaxY());
            }

            // The default 35 is not clamped to the envelope range, so an out-of-range value can be
            // reset to a default that lies outside the new limits.
            if (v < min || v > max) tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        private void UpdateCoolTWout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double def = COOLING_WATER_OUT;

            double v = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                // Outlet water limits use the widest X range of the cooling envelopes, the same
                // axis GetAvailableUnits checks.
                List<Envelope> envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envs.Min(envelope => envelope.MinX());
                max = envs.Max(envelope => envelope.MaxX());

                // Only the upper bound is enforced on the default: an envelope maximum of 5 makes
                // 5 the default instead of 6.7.
                if (def > max) def = max;
            }

            if (v < min || v > max) tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        private void calcWorkingModes()
        {
            // Heating stays null, and recovery is always created but filled only when recovery is
            // requested.
            AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heating = null;
            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();

            AirToWater aWaterCalculator;

            // Cooling
            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;
            cooling.Air_temperature = COOLING_AIR;
            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT;
            cooling.DT_min = COOLING_WATER_DT_MIN;
            cooling.DT_max = COOLING_WATER_DT_MAX;
            cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // Each polynomial is looked up with the input value chosen in loadPolyData for its
            // type.
            cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
            cooling.coeff_dcpx = loadPolyData(Generic.ePolyType.CapacityByESP);
            cooling.coeff_psu = loadPolyData(Generic.ePolyType.AbsorbedByESP);
            cooling.coeff_airflow = null; // Airflow data are for reference only

            // Water recovery
            if (ke.Results.Recovery.ToDo)
            {
                recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;

                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Setup the calculator
            aWaterCalculator = new AirToWater(
                cooling,
                heating,
                null,
                recovery,
                0,
                ke.Results.FanRequestedAvailablePressure, nominalVolt, unitVolt, ke.CalculationRule
            );

            // fan_group M marks the fans as ducted and axial ducted for the calculator.
            if (unitConfig.IsValue("fan_group", "M"))
            {
                aWaterCalculator.DuctedFan = true;
                aWaterCalculator.IsAxialDucted = true;
            }

            // Set on every run, whatever the configuration.
            aWaterCalculator.IsVBlock = true;

            aWaterCalculator.SkipStatusOnErrors = SkipStatusOnErrors;

            // Run - reference first
            aWaterCalculator.Run(ke);

            // Save status
            DCPXon = aWaterCalculator.IsDCPactive;

            // Add messages
            ke.Messages.AddRange(aWaterCalculator.Messages);

            // IPLV comes from the first value of diagram "0"/"0" and is set even when part-load
            // calculation is disabled.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // Disabled mode stops after the main run, so part-load data is left as the calculator
            // produced it.
            if (CalculationMode == SelectionCalculationMode.Disabled) return;

            Tuple<string, string> polySearch_unitSize = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The first part-load entry is replaced by the nominal capacity and power before the
            // part-load calculation runs over the whole list.
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;

                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                    polySearch_unitSize.Item1, polySearch_unitSize.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling
                );
            }
        }

        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double inputValue;

            // The search keys are recomputed on each call; for an unlinked engine this reassigns
            // its current commercial code.
            Tuple<string, string> polySearch_unitSize = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The polynomial input depends on its type: dry air temperature for cooling and
            // partial recovery, recovery outlet water for total recovery, requested pressure for
            // the pressure types, and NaN for any other type.
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    inputValue = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    inputValue = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.TotalRecoveryCapacity:
                case Generic.ePolyType.TotalRecoveryAbsorbed:
                    inputValue = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    break;
                case Generic.ePolyType.CapacityByESP:
                case Generic.ePolyType.AbsorbedByESP:
                    inputValue = ke.Results.FanRequestedAvailablePressure;
                    break;
                default:
                    inputValue = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(this.unitCode,
                unitConfig.GetKey("size"),
                polySearch_unitSize.Item1,
                polySearch_unitSize.Item2,
                unitType, 0, inputValue
            );
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // The version key joins application, version and fan_group in that order, the same
            // order GetAvailableUnits uses.
            return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            List<Envelope> rValue = Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, operationMode);

            // With heat_recovery D the envelope tagged "dcp" is merged into the standard envelope
            // and removed, but only when both are present; otherwise the list is returned as
            // loaded.
            if(unitConfig.IsValue("heat_recovery", "D"))
            {
                Envelope speed_limit = rValue.Find(env => env.Tag == "dcp");
                Envelope normal_limits = rValue.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                if(normal_limits != null & speed_limit !=null)
                {
                    normal_limits.MergeWith(speed_limit);
                    rValue.Remove(speed_limit);
                }
            }

            return rValue;
        }

        private double GetEfficiencyRatio()
        {
            // Only the first value of diagram "0"/"0" is used.
            return GetEfficiencyData("0", "0")[0];
        }

        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            // The version key joins the version and fan_group options, unlike the envelope key,
            // which also includes the application.
            return Generic.LoadGenericDiagram(
                this.unitCode,
                unitConfig.GetKey("size"),
                Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                curve_type,
                sp_type
            );
        }
    }
}
