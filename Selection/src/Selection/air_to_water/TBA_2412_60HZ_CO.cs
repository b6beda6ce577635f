/*
 * Configures and calculates one cooling-only, air-cooled chiller family for the selection tool.
 * Init and Setup bind a configuration engine and fixed temperature limits. GetUnitData then loads
 * catalogue data into the shared sAWchiller held in ke and runs the cooling calculation. The
 * commercial code drives everything: when the class owns its engine (isEngineLinked false), each
 * public entry point pushes the code into unitConfig before reading keys such as size, model,
 * version and plumbing. Envelopes, polynomials, pumps and efficiency diagrams are all looked up by
 * those keys. TechnicalDocument and GetNotes only read what GetUnitData left in ke and
 * standby_pumps, so they must run after it.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;

namespace Selection.air_to_water
{
    /// <summary>
    /// Overrides of _Base for one unit code. One instance holds the state of one selection at a
    /// time, and the cached oldComCode decides whether a call reloads the unit or only recalculates
    /// it.
    /// </summary>
    class TBA_2412_60HZ_CO : _Base
    {
        #region Private Fields

        /// <summary>
        /// Supply voltage chosen from the power_supply key in GetUnitData: 575 for key "8" and 460
        /// otherwise. It is passed to the calculator and to the pump lookup.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Always set equal to unitVolt here, and passed to the calculator as the nominal voltage.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// Checking or Selection. In Checking mode the input limits come from the loaded envelopes
        /// instead of the fixed Setup values.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Added on top of the loaded pump count in TechnicalDocument. It is set by
        /// loadPlumbingData and reset to zero on every load.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Commercial code last loaded into ke. An equal code in GetUnitData skips reloading, and
        /// clearing it to empty forces the next call to reload.
        /// </summary>
        private string oldComCode = string.Empty;

        #endregion
        #region Private Methods

        /// <summary>
        /// Fits the air temperature box and the water outlet box to their allowed ranges. Both
        /// values are rounded to five decimals before comparison, so a value that differs from a
        /// bound only by float noise is not treated as out of range.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox, control_item wout_tbox)
        {
            double air_min = COOLING_AIR_MIN, air_max = COOLING_AIR_MAX, air_default = COOLING_AIR;
            double wout_min = COOLING_WATER_OUT_MIN, wout_max = COOLING_WATER_OUT_MAX, calcValue = 0;

            // In Checking mode the limits become the widest span over all cooling envelopes:
            // smallest MinY to largest MaxY for air, and smallest MinX to largest MaxX for water
            // outlet.
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                air_min = envelopes.Min(envelope => envelope.MinY());
                air_max = envelopes.Max(envelope => envelope.MaxY());
                wout_min = envelopes.Min(envelope => envelope.MinX());
                wout_max = envelopes.Max(envelope => envelope.MaxX());
            }

            calcValue = Math.Round(tbox.value, 5);
            // An out-of-range air value resets to the default instead of clamping; with the Setup
            // limits, 50 becomes 35, not 46.11112.
            if (calcValue < air_min || calcValue > air_max)
                tbox.value = air_default;

            tbox.minimum_value = air_min;
            tbox.maximum_value = air_max;

            calcValue = Math.Round(wout_tbox.value, 5);
            // The water outlet is clamped to the nearer bound instead; with the Setup limits, 4
            // becomes 5 and 30 becomes 25.
            if (calcValue < wout_min)
                wout_tbox.value = wout_min;
            if (calcValue > wout_max)
                wout_tbox.value = wout_max;

            wout_tbox.minimum_value = wout_min;
            wout_tbox.maximum_value = wout_max;
        }

        /// <summary>
        /// Runs the cooling calculation on ke using the Setup design point and the catalogue
        /// nominal values. Outside Standard mode it then runs the part-load calculation.
        /// </summary>
        private void calcWorkingModes()
        {
            // The envelope list is filtered by the outlet temperature already stored in ke.Results
            // before this run, so only envelopes whose rule accepts that value reach the
            // calculator.
            AirToWater calc = new AirToWater(new AirToWater.UnitInfo
            {
                WaterOut_temperature = COOLING_WATER_OUT,
                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = COOLING_AIR,
                coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed),
                envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, ke.Results.Cooling.WaterExchanger.OutletTemperature)
            }, null, null, null, nominalVolt, unitVolt, ke.CalculationRule)
            {
                IsVBlock = true,
                SkipStatusOnErrors = SkipStatusOnErrors
            };
            // Run works on ke, and everything below reads the results from it.
            calc.Run(ke);

            DCPXon = calc.IsDCPactive;
            ke.Messages.AddRange(calc.Messages);
            // IPLV is taken from entry 0 of the efficiency diagram, not from the calculated
            // results.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // Standard mode stops here and leaves the part-load data untouched.
            if (CalculationMode == SelectionCalculationMode.Standard) return;
            Tuple<string, string> search_key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Part load runs only when there are load steps and the full-load cooling status is
            // true. Step 0 is first overwritten with the catalogue full-load capacity and power,
            // so the series starts from those values.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;

                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), search_key.Item1, search_key.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
            }
        }

        /// <summary>
        /// Loads polynomial coefficients for the requested curve, keyed by unit code, size, model
        /// and version. Both cooling curves and the partial recovery curve use the air dry
        /// temperature currently in the results; any other type passes NaN.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double AirTemperature;

            Tuple<string, string> search_key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    AirTemperature = ke.Results.Cooling.AirExchanger.DryTemperature; break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    AirTemperature = ke.Results.Cooling.AirExchanger.DryTemperature; break;
                default: AirTemperature = double.NaN; break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), search_key.Item1, search_key.Item2,
                unitType, 0, AirTemperature);
        }

        private void loadPlumbingData()
        {
            standby_pumps = 0;
            // Plumbing "00" loads no pumps: the method returns with standby_pumps at 0 and leaves
            // the pump list as it was.
            if (unitConfig.IsValue("plumbing", "00")) return;


            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            // For plumbing codes beginning with D or J, standby_pumps equals the number of loaded
            // pumps, so TechnicalDocument reports twice that count; for example, 2 loaded pumps
            // are reported as 4.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("J")) standby_pumps = ke.Results.Cooling.Pumps.Count;

            // A failed pump match is recorded as a message that cannot be cleared.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Returns the operating envelopes for a mode in one of two forms. With no outlet
        /// temperature (NaN), it builds one envelope per tag in the order highNoise, lowNoise, xla,
        /// and drops envelopes with any other tag. With a temperature, it keeps every envelope
        /// whose rule accepts that temperature.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double waterOutletTemperature = double.NaN)
        {
            List<Envelope> all_envelopes = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"),
                unitConfig.GetKey("version"), operationMode, Generic.eCalcWhere.None);

            List<Envelope> new_allowed_envelopes = new List<Envelope>();
            if (double.IsNaN(waterOutletTemperature))
            {
                Envelope[] specific_envelopes = all_envelopes.Where(env => env.Tag == "highNoise").ToArray();
                // When a tag has two or more envelopes, only the second is merged into the first
                // and any further ones are ignored. The merge changes the loaded object, and a
                // DeepCopy of it is what gets added.
                if (specific_envelopes.Length > 1) specific_envelopes[0].MergeWith(specific_envelopes[1]);
                if (specific_envelopes.Length > 0) new_allowed_envelopes.Add(specific_envelopes[0].DeepCopy());

                specific_envelopes = all_envelopes.Where(env => env.Tag == "lowNoise").ToArray();
                if (specific_envelopes.Length > 1) specific_envelopes[0].MergeWith(specific_envelopes[1]);
                if (specific_envelopes.Length > 0) new_allowed_envelopes.Add(specific_envelopes[0].DeepCopy());

                specific_envelopes = all_envelopes.Where(env => env.Tag == "xla").ToArray();
                if (specific_envelopes.Length > 1) specific_envelopes[0].MergeWith(specific_envelopes[1]);
                if (specific_envelopes.Length > 0) new_allowed_envelopes.Add(specific_envelopes[0].DeepCopy());

                return new_allowed_envelopes;
            }

            // On this path the loaded envelopes themselves are returned, not copies.
            foreach (Envelope envelope in all_envelopes)
            {
                // Envelopes with no rule are always allowed.
                if (string.IsNullOrEmpty(envelope.Rules))
                {
                    new_allowed_envelopes.Add(envelope);
                    continue;
                }

                // The rule is an NCalc expression whose only supplied parameter is two, bound to
                // the outlet temperature. Its result is cast to bool, so a rule must evaluate to a
                // boolean.
                NCalc.Expression expression = new NCalc.Expression(envelope.Rules);
                expression.Parameters["two"] = waterOutletTemperature;
                if ((bool)expression.Evaluate())
                    new_allowed_envelopes.Add(envelope);
            }

            return new_allowed_envelopes;
        }

        /// <summary>
        /// Entry 0 of the generic diagram for curve type "0" and sp type "0". GetNotes reads
        /// entries 1 to 4 of the same diagram.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            return GetEfficiencyData("0", "0")[0];
        }

        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Builds a private configuration engine for the code, so isEngineLinked is false and later
        /// calls set the commercial code on that engine themselves. The ".NA" suffix is removed
        /// from unitCode for data lookups, while the engine is created with the full code. Checking
        /// mode binds the engine to matches.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere. The selection type is read back from its
        /// BindToMatches, and isEngineLinked true stops this class from overwriting the engine's
        /// commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;

            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Resets part load and sets the fixed cooling design point and limits. GetUnitData and
        /// UpdateCoolTBS rely on these values, so Init must run before them. Air runs from -10 to
        /// 46.11112 with default 35, water outlet from 5 to 25 with default 6.67, and water
        /// temperature difference from 3 to 15 with default 5.56.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -10.0d;
            COOLING_AIR_MAX = 46.11112d;
            COOLING_AIR = 35d;

            COOLING_WATER_OUT_MIN = 5d;
            COOLING_WATER_OUT_MAX = 25.0d;
            COOLING_WATER_OUT = 6.67d;

            COOLING_WATER_DT_MIN = 3.0d;
            COOLING_WATER_DT_MAX = 15.0F;
            COOLING_WATER_DT = 5.56d;

            UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Calculator.UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Loads the unit for unitDS.CommercialCode into ke and, when CalculateToo is set,
        /// calculates it; returns true when ke holds no error messages. A code equal to the last
        /// loaded one skips the catalogue load and only calls ClearAndCopyDataButKeepingPumps on
        /// unitDS with ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo == true)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Any message at this point, not just an error, makes the call return false,
                    // with those messages copied into unitDS and no calculation run.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // ke now refers to the caller's object. oldComCode is set before loading, so each
                // failure below must reset it.
                ke = unitDS; oldComCode = ke.CommercialCode;

                // si linka le commerciale code della macchina da selezionare
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = unitConfig.GetKey("size");
                // The size key is read before this check; on a code that fails to parse, the
                // method returns false before anything else is loaded, and the code is forgotten.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                if (unitConfig.GetKey("power_supply") == "8") { unitVolt = 575; nominalVolt = 575; }
                else { unitVolt = 460; nominalVolt = 460; }

                // The power supply and version keys are each passed twice. A false result forgets
                // the code, so the next call retries the load.
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("plumbing"),
                    string.Empty, unitConfig.GetKey("heat_recovery"), string.Empty,
                    Generic.BuildDbVersion(unitConfig.GetKey("power_supply"), unitConfig.GetKey("plumbing")), unitConfig.GetKey("version"), unitConfig.GetKey("version"), string.Empty))
                { oldComCode = string.Empty; return false; }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet is outlet plus difference: 6.67 + 5.56 = 12.23.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // The drawing name gets the "_SP" suffix only when the technical space is not
                // empty, giving VBlock_QEi.jpg or VBlock_QEi_SP.jpg.
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", "i", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Pumps load after LoadValues. Coil options R and S then zero both weights and
                // drop the gas and oil charges.
                loadPlumbingData();  if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0; ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null; ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            // The calculation runs on both paths, the cached one and the fresh one.
            if (CalculateToo == true) calcWorkingModes();
            // unitDS is handed back the same ke object.
            unitDS = ke; return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and version keys used to find polynomial data; the mode argument is
        /// not read here. Empty strings come back before Init, or when an owned engine cannot parse
        /// the code. With an owned engine, this call also changes unitConfig.CommercialCode, which
        /// every later key read uses.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            string config_key = unitConfig.GetKey("model");
            string config_optional = unitConfig.GetKey("version");

            return Tuple.Create(config_key, config_optional);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // si linka le commerciale code della macchina da selezionare
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            // Expects the air temperature control at index 0 and the water outlet control at index
            // 1; a list with fewer than two controls throws.
            UpdateCoolTBS(ctrls[0], ctrls[1]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

            // Uses the per-tag merged set from loadEnvelopes when the engine holds the requested
            // code. With a linked engine holding a different code, the base implementation answers
            // instead.
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode, double.NaN);
            else return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists configurations of this unit whose size and version come from the catalogue range
        /// search and that the engine accepts. Nothing is returned unless the keys include
        /// air_chiller and at least one of the two version keys, which map to versions A and E.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> availableUnits = new List<Tuple<string, string>>();
            DataTable units; List<string> versionToSearch = new List<string>(); Tuple<int, int> capacity_range = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_chiller")) return availableUnits;

            if (searchedKeys.Contains("version-highefficiency")) versionToSearch.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) versionToSearch.Add("E");
            if (versionToSearch.Count == 0) return availableUnits;

            for (int i = 0; i < versionToSearch.Count; i++) versionToSearch[i] = Generic.BuildDbVersion(versionToSearch[i]);
            // A capacity range is built only when a capacity was asked; otherwise (0, 0) is passed
            // to the search.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) capacity_range = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            units = Generic.FindUnitRange(unitCode, versionToSearch.ToArray(), capacity_range, null);
            if (units == null || units.Rows.Count == 0) return availableUnits;

            // The current options act as a template: each row overwrites slot 0 with its size and
            // the version slot with its version, and the other options stay as chosen. The same
            // list is reused for every row, but both slots are rewritten each time, so no row
            // inherits the previous row's size or version.
            List<string> configurationString = unitConfig.GetChosenOptions();
            foreach (DataRow row in units.Rows)
            {
                configurationString[0] = row["Size"].ToString();
                configurationString[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                // Each accepted row yields the engine's unit code and a name made of UnitName
                // followed by all option values joined with no separator.
                if (unitConfig.CheckConfiguration(configurationString))
                    availableUnits.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configurationString.ToArray())));
            }

            return availableUnits;
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has loaded ke. The pump count passed below includes
            // standby_pumps, and the plumbing argument is null for plumbing "00".
            if (ke == null || unitConfig == null) return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// Builds note elements from ke: warning texts when warningOnly is set, otherwise the
        /// part-load efficiency table. Returns an empty list before any unit is loaded.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> thisList = new List<baseElement>();
            if (ke == null) return thisList;

            if (warningOnly)
            {
                // A rule on the first cooling envelope marks a restricted operating field. The
                // extra note depends on the outlet temperature: the high-temperature note above
                // 14, the low-temperature note at 14 or below.
                if (!string.IsNullOrEmpty(ke.Results.Cooling.Envelopes[0].Rules))
                {
                    thisList.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));

                    if (ke.Results.Cooling.WaterExchanger.OutletTemperature > 14)
                        thisList.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
                    else
                        thisList.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                }

                // Air below 0 adds an accessory note, with XLATB inserted into the localized text.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < 0)
                    thisList.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLATB")));

                if (ke.Results.Cooling.WaterExchanger.Glycol > 20) // se usiamo piu di 20 di glicole dobbiamo far verificare manualmente lo scambiatore
                    thisList.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
            }
            else
            {
                double[] efficiency = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");

                // The table is built only when diagram entries 1 to 4 are all nonzero; entry 0 is
                // the IPLV used elsewhere.
                if (efficiency[1] != 0 && efficiency[2] != 0 && efficiency[3] != 0 && efficiency[4] != 0)
                {
                    FloatingDot dotPrinterConversion = new FloatingDot();
                    dotPrinterConversion.SetConversions(mSystem_converter);
                    dotPrinterConversion.SetLocalization(language);
                    dotPrinterConversion.ParseCertifications(ke.Certifications);

                    Table eff = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    TableRow row;

                    eff.Margin = new Padding(0, 0, 0, 25);
                    eff.BorderedRows = true;
                    eff.ShowHeaderText = true;

                    eff.Columns.Add(new TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    eff.Columns.Add(new TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    eff.Columns.Add(new TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    eff.Columns.Add(new TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    eff.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    eff.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    // Converting 1.0 here only loads the unit symbol for the column header; the
                    // converted value itself is not used.
                    dotPrinterConversion.Convert(1.0d, FloatingDot.Units.AirTemperature);
                    eff.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    eff.Columns[1].HeaderUnit = dotPrinterConversion.Symbol;

                    eff.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    eff.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    dotPrinterConversion.Convert(1.0d, FloatingDot.Units.CoolingCOP_chiller);
                    eff.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    eff.Columns[3].HeaderUnit = dotPrinterConversion.Symbol;


                    // Four fixed rows pair load steps 100, 75, 50 and 25 with air temperatures 35,
                    // 26.65, 18.35 and 12.8 and weights 1, 42, 45 and 12. Only the EER column
                    // comes from diagram entries 1 to 4, and both the air and EER values pass
                    // through the converter set from mSystem_converter.
                    row = eff.NewRow();
                    row[0].Cell.Add("100");
                    dotPrinterConversion.Convert(35.0d, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dotPrinterConversion.ToString());
                    row[2].Cell.Add("1");
                    dotPrinterConversion.Convert(efficiency[1], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dotPrinterConversion.ToString());
                    eff.Rows.Add(row);
                    row = eff.NewRow();
                    row[0].Cell.Add("75");
                    dotPrinterConversion.Convert(26.65d, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dotPrinterConversion.ToString());
                    row[2].Cell.Add("42");
                    dotPrinterConversion.Convert(efficiency[2], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dotPrinterConversion.ToString());
                    eff.Rows.Add(row);
                    row = eff.NewRow();
                    row[0].Cell.Add("50");
                    dotPrinterConversion.Convert(18.35d, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dotPrinterConversion.ToString());
                    row[2].Cell.Add("45");
                    dotPrinterConversion.Convert(efficiency[3], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dotPrinterConversion.ToString());
                    eff.Rows.Add(row);
                    row = eff.NewRow();
                    row[0].Cell.Add("25");
                    dotPrinterConversion.Convert(12.8d, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dotPrinterConversion.ToString());
                    row[2].Cell.Add("12");
                    dotPrinterConversion.Convert(efficiency[4], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dotPrinterConversion.ToString());
                    eff.Rows.Add(row);

                    thisList.Add(eff);
                }
            }

            return thisList;
        }
        
        #endregion
    }
}
