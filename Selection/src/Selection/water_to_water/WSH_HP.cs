/*
 * Configures and calculates a reversible water-to-water unit that both cools and heats. Either
 * Init overload binds a configuration engine and then calls Setup, which fixes the
 * water-temperature limits, the unit classification and the thermostatic-valve table. GetUnitData
 * reloads the unit's database row only when the commercial code changes, and on every call
 * reapplies the refrigerant and certification choice. It then optionally runs calcWorkingModes,
 * which feeds fixed polynomial coefficients and envelopes into a WaterToWater calculator.
 * loadEnvelopes cuts one literal envelope according to the valve matching the application key, and
 * may raise showValveChange, which GetNotes turns into a warning; GetAvailableUnits reuses the
 * same envelopes to filter configurations.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using static zentaVio.Generic;
using PageDocument.Charting;
using static PageDocument.Document;
using System.Collections.Generic;
using System.Linq;

namespace Selection.water_to_water
{
    /// <summary>
    /// Works through state inherited from _Base (unitConfig, DS, isEngineLinked and the temperature
    /// limits), so Init must run before any other member.
    /// </summary>
    internal class WSH_HP : _Base
    {
        /// <summary>
        /// Commercial code whose data is cached in DS. It is cleared before a reload and set only
        /// after the reload fully succeeds, so a failed load forces the next call to reload.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Filled from the engine's database search version and passed to LoadOldValues. The
        /// loadEnvelopes parameter of the same name shadows it and carries the application key
        /// instead.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Set together with nominalVolt from the power_supply key, and both are passed to the
        /// WaterToWater constructor.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;

        /// <summary>
        /// Captured right after loading, before the refrigerant toggle in GetUnitData can alter DS,
        /// so the toggle can restore the loaded state on later calls.
        /// </summary>
        private bool isEuroventCertified;
        private CoolingCircuitType.GasTypes standardGasType;
        /// <summary>
        /// Reset at the start of each calcWorkingModes run and raised by loadEnvelopes, so GetNotes
        /// reports only on the most recent calculation.
        /// </summary>
        private bool showValveChange = false;
        /// <summary>
        /// Looked up by the application key in loadEnvelopes. The entry name decides which envelope
        /// branch applies.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        /// <summary>
        /// Builds a new engine from unit_code. BindToMatches is true only for a Checking selection,
        /// and isEngineLinked is false, so this class later pushes commercial codes into the engine
        /// itself.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "WSH";
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Reuses an existing engine and derives the selection type from its BindToMatches flag,
        /// the reverse of the other overload. With isEngineLinked true, the guarded assignments in
        /// GetUnitData, UpdateOptions and GetEnvelopes leave the engine's commercial code
        /// untouched.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "WSH";
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Searching;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Assigns the inherited temperature limits. The cooling groups must be set first because
        /// the heating groups read them.
        /// </summary>
        private void Setup()
        {
            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;

            COOLING_USR_WATER_OUT_MIN = -6;
            COOLING_USR_WATER_OUT_MAX = 16;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            // The heating source-side bounds copy the cooling user-side bounds, and the heating
            // user-side bounds copy the cooling source-side bounds. Changing a cooling MIN, MAX or
            // DT bound therefore moves the matching heating bound, while the heating defaults (7/3
            // and 45/5) are set on their own.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 50;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Families.WaterCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;

            showValveChange = false;

            // Each Setup call appends these two entries to tValves.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
        }

        /// <summary>
        /// Takes one of two paths: when unitDS carries the cached commercial code, the database
        /// load is skipped; otherwise the row is reloaded into unitDS, which becomes DS. Both paths
        /// then apply the refrigerant toggle, the optional calculation and the ESEER rule. The
        /// caller's reference ends up pointing to DS, and the method returns true only when DS
        /// holds no error messages.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Calls ClearAndCopyDataButKeepingPumps on the caller's object with the cached
                    // DS. If DS already carries messages they are handed to the caller and the
                    // method stops before recalculating.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    if (DS.Messages.Count > 0) { unitDS.Messages = DS.Messages; return false; }
                }
            }
            else
            {
                // DS now refers to the caller's object, and oldComCode records which code is cached
                // once it has loaded.
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked) { unitConfig.CommercialCode = DS.CommercialCode; }
                // A parsing error on the code returns false before anything is loaded, leaving
                // oldComCode empty.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return false; }

                unitVersion = unitConfig.ReadDbSearchVersion();

                DS.ClearData();

                // Pays para determinazione del costo (ITA o FOR)
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Only the unit voltage varies: "2" or "4" gives 230, "5" or "9" gives 500, and
                // any other value gives 400. The nominal voltage is 400 in every case.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        unitVolt = 230; nominalVolt = 400; break;
                    case "5":
                    case "9":
                        unitVolt = 500; nominalVolt = 400; break;
                    default:
                        unitVolt = 400; nominalVolt = 400; break;
                }

                // Carica la riga da DB con i dati dell'unità e i dati corretti
                if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
                {
                    // The message is marked as not clearable. Because oldComCode is still cleared,
                    // the next call attempts the load again.
                    DS.Messages.Add(new CalculationMessage { message = eCalcMessages.DataLoading, Clearable = false });
                    return false;
                }

                isEuroventCertified = Generic.CheckCertification(DS.Certifications, "EUROVENT");
                standardGasType = DS.GeneralData.CoolingCircuit.GasType;

                // An empty technical space gives "WaterFrames_Big.jpg", and any other gives
                // "WaterFrames_Big_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Applies only to size "1101" with non-empty energy data. The main record and each
                // entry in Extras whose MODENE is "F" get variable flow on both sides with fixed
                // flow patterns.
                if (DS.EnergyData.IsEmpty() == false && unitConfig.IsSizeEqualTo("1101"))
                {
                    if (DS.EnergyData.MODENE == "F")
                    {
                        DS.EnergyData.SourceVariableFlow = true;
                        DS.EnergyData.SourceFlowPattern = "VW";
                        DS.EnergyData.PlantVariableFlow = true;
                        DS.EnergyData.PlantFlowPattern = "VWVO";
                    }

                    foreach (var item in DS.EnergyData.Extras)
                    {
                        if (item.MODENE == "F")
                        {
                            item.SourceVariableFlow = true;
                            item.SourceFlowPattern = "VW";
                            item.PlantVariableFlow = true;
                            item.PlantFlowPattern = "VWVO";
                        }
                    }
                }
                // Reached only after every load step has passed, which marks the cache as valid.
                oldComCode = unitDS.CommercialCode;
            }

            // gestione del refrigerante e eurovent
            if (hasOptionalXP10)
            {
                // Runs on both paths, so switching hasOptionalXP10 takes effect without a reload.
                // The option replaces the gas and drops the certification, while the else branch
                // restores the loaded gas and re-adds the certification only if the unit
                // originally had it.
                DS.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
                DS.Certifications = Generic.RemoveCertification(DS.Certifications, "EUROVENT");
            }
            else
            {
                DS.GeneralData.CoolingCircuit.GasType = standardGasType;
                if (isEuroventCertified) DS.Certifications = Generic.AddCertification(DS.Certifications, "EUROVENT");
            }

            // With CalculateToo false, DS keeps whatever results it already held.
            if (CalculateToo) { calcWorkingModes(); }

            // ESEER is zeroed first, so it stays 0 when the curve cannot be read. It is filled
            // only under the EN14511_2013 rule, from entry [1, 2, 1] of the curve read for the
            // current size.
            if (DS.CalculationRule == CalculationRules.EN14511_2013)
            {
                DS.GeneralData.Cooling.ESEER = 0;
                if (Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out ISDIAGRAMS ISD, "1", string.Empty))
                    DS.GeneralData.Cooling.ESEER = ISD.Curv.C[1, 2, 1];
            }

            // The caller's reference is replaced with DS, even on the cached path.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Always reports that partial load is not supported.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Expects at least two controls: index 0 holds the cooling user-side outlet and index 1
        /// the heating source-side outlet. A shorter list throws from the List indexer.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }

            UpdateCoolUsrTwout(ctrls[0]);
            UpdateHeatGeoTwout(ctrls[1]);
        }

        /// <summary>
        /// Only parameters[0] is used, as the outlet temperature. When the engine's code matches,
        /// the envelopes are built here, otherwise the base implementation answers.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode, parameters[0]);
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Needs "water_heatpump" plus at least one version key, where "°" comes from
        /// version-standard and "L" from version-lownoise-standard. It walks every size, version
        /// and application option, and the first application that passes the configuration check
        /// and both envelope tests adds a tuple of UnitCode and UnitName followed by the joined
        /// codes.
        /// </summary>
        public override List<System.Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            var availableUnits = new List<System.Tuple<string, string>>();
            var versions = new List<string>();
            if (searchedKeys.Contains("water_heatpump") == false) return availableUnits;
            if (searchedKeys.Contains("version-standard")) versions.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard")) versions.Add("L");
            if (versions.Count == 0) return availableUnits;

            var codes = unitConfig.GetChosenOptions();

            List<Envelope> eCooling, eHeating;

            var found = false;
            foreach (var size in unitConfig.ReadSizeList())
            {
                // The chosen-options list is changed in place. Only the size, version and
                // application slots are overwritten, so the other options stay as currently
                // chosen.
                codes[0] = size;
                foreach (var searchedVersion in versions)
                {
                    codes[unitConfig.GetKeyIndex("version")] = searchedVersion;
                    found = false;
                    foreach (var version in unitConfig.GetKeyOptionList("application"))
                    {
                        // After the first application that fits a size and version, the remaining
                        // applications are skipped, so each pair is listed at most once.
                        if (found == true) continue;
                        codes[unitConfig.GetKeyIndex("application")] = version;
                        if (unitConfig.CheckConfiguration(codes))
                        {
                            // These calls run the same loadEnvelopes as the calculation. If DS is
                            // non-null, a low outlet temperature can also set showValveChange as a
                            // side effect of the search.
                            eCooling = loadEnvelopes(codes[unitConfig.GetKeyIndex("size")], codes[unitConfig.GetKeyIndex("application")], eCalcWhere.Cooling, referenceDS.Results.Cooling.InnerExchanger.OutletTemperature);
                            eHeating = loadEnvelopes(codes[unitConfig.GetKeyIndex("size")], codes[unitConfig.GetKeyIndex("application")], eCalcWhere.Heating, referenceDS.Results.Heating.OuterExchanger.OutletTemperature);
                            // The cooling envelope is tested on its x axis against the reference
                            // cooling user-side outlet. The heating envelope, although built from
                            // the heating source-side outlet, is tested on its y axis against the
                            // heating user-side outlet.
                            if (eCooling.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) && eHeating.IsInRangeOfYaxis((float)referenceDS.Results.Heating.InnerExchanger.OutletTemperature))
                            {
                                availableUnits.Add(new System.Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", codes.ToArray())));
                                found = true;
                            }
                        }
                    }
                }
            }
            return availableUnits;
        }

        /// <summary>
        /// Returns false when the C value is 0. Otherwise the threshold depends on the unit system:
        /// with maxLength 3 it is 3000 when metric and 914.4 when not.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int L = DS.GeneralData.Dimensions.C;
            return L != 0 ? (MySession.Current.AppSystem.IsMetricLength() ? (L > (maxLength * 1000)) : (L > (maxLength * 304.8))) : false;
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null rather than a document until both DS and the engine exist.
            if (DS == null || unitConfig == null) return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
                DS.Results.Cooling.Capacity,
                DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity,
                DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                null, 0, 0, 0d, 0, 0d,
                null, 0, 0, 0d, 0, 0d,
                mSystem_converter
            );
        }

        /// <summary>
        /// Only warning notes are produced, so with warningOnly false or DS null the list is empty.
        /// The valve note appears only if the last envelope build raised showValveChange.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<baseElement>();
            if (DS == null) return notes;

            if (warningOnly)
            {
                if (showValveChange)
                {
                    notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
                }
            }

            return notes;
        }

        /// <summary>
        /// The value is rounded to 5 decimals before the range check. When the application key is
        /// "°", the minimum rises from -6 to 4, so an entry of 2 is reset to the default 7 with
        /// bounds 4 to 16, while other applications keep 2 with bounds -6 to 16.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            var wmin = COOLING_USR_WATER_OUT_MIN;
            var wmax = COOLING_USR_WATER_OUT_MAX;
            var w0 = COOLING_USR_WATER_OUT;
            double val = System.Math.Round(tbox.value, 5);
            if (unitConfig.IsValue("application", "°")) { wmin = 4; }
            if ((val < wmin) || (val > wmax)) { tbox.value = w0; }
            tbox.minimum_value = wmin;
            tbox.maximum_value = wmax;
        }

        /// <summary>
        /// Uses the same rule as the cooling user-side control, but with the heating source-side
        /// limits, whose range (-6 to 16) was copied in Setup and whose default is 7.
        /// </summary>
        private void UpdateHeatGeoTwout(control_item tbox)
        {
            var wmin = HEATING_GEO_WATER_OUT_MIN;
            var wmax = HEATING_GEO_WATER_OUT_MAX;
            var w0 = HEATING_GEO_WATER_OUT;
            double val = System.Math.Round(tbox.value, 5);
            if (unitConfig.IsValue("application", "°")) { wmin = 4; }
            if ((val < wmin) || (val > wmax)) { tbox.value = w0; }
            tbox.minimum_value = wmin;
            tbox.maximum_value = wmax;
        }

        /// <summary>
        /// Builds one UnitInfo each for cooling, heating and recovery and runs them through
        /// WaterToWater on DS. showValveChange is cleared first, so the two loadEnvelopes calls
        /// below decide it afresh.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater calc;
            var modeCooling = new WaterToWater.UnitInfo();
            var modeHeating = new WaterToWater.UnitInfo();
            var modeRecovery = new WaterToWater.UnitInfo();

            showValveChange = false;

            // Raffreddamento
            modeCooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            modeCooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            modeCooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            modeCooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            // Cooling uses Kcoefficient, while heating below uses Kcoefficient2 on both
            // exchangers. Both modes share the same minimum and maximum flows.
            modeCooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            modeCooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            modeCooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            modeCooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            modeCooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
            modeCooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            modeCooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            modeCooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            modeCooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            modeCooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            modeCooling.Capacity = DS.GeneralData.Cooling.Capacity;
            modeCooling.Power = DS.GeneralData.Cooling.Power;
            modeCooling.Current = DS.GeneralData.Cooling.Current;
            modeCooling.hasReversedPolinomial = false;
            modeCooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            modeCooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            // The envelope is cut using the outlet temperature already stored in DS, so it
            // reflects the results present before calc.Run.
            modeCooling.envelopes = loadEnvelopes(eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);

            // Riscaldamento
            modeHeating.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            modeHeating.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            modeHeating.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            modeHeating.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            modeHeating.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient2;
            modeHeating.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            modeHeating.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            modeHeating.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            modeHeating.inner_exchanger.DT = HEATING_USR_WATER_DT;
            modeHeating.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            modeHeating.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            modeHeating.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient2;
            modeHeating.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            modeHeating.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            modeHeating.Capacity = DS.GeneralData.Heating.Capacity;
            modeHeating.Power = DS.GeneralData.Heating.Power;
            modeHeating.Current = DS.GeneralData.Heating.Current;
            modeHeating.hasReversedPolinomial = false;
            modeHeating.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            modeHeating.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            // Heating envelopes are cut by the source-side outlet temperature, while cooling uses
            // the user-side outlet.
            modeHeating.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.OuterExchanger.OutletTemperature);

            // Recupero
            if (DS.Results.Recovery.ToDo == true)
            {
                // When no recovery is requested, modeRecovery is passed to the calculator with its
                // default values.
                modeRecovery.Capacity = DS.GeneralData.Recovery.Capacity;
                modeRecovery.Power = -1;
                modeRecovery.hasReversedPolinomial = false;
                modeRecovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                modeRecovery.inner_exchanger.DT = RECOVERY_WATER_DT;
                modeRecovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                modeRecovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                modeRecovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                modeRecovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                modeRecovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
                modeRecovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
            }

            // The second and fifth mode slots are passed as null.
            calc = new WaterToWater(modeCooling, null, modeHeating, modeRecovery, null,
                nominalVolt, unitVolt, DS.CalculationRule);
            calc.HasOptionalXP10 = hasOptionalXP10;
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(DS);
            // Calculator messages are appended after any already in DS.Messages.
            DS.Messages.AddRange(calc.Messages);
        }

        /// <summary>
        /// The coefficients are literal and do not depend on size or configuration. Each type
        /// yields ten values scaled down by 1000, and any other ePolyType yields ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            var coefs = new double[10];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    coefs[0] = 1122.12724021093;
                    coefs[1] = 30.4430199032883;
                    coefs[2] = -11.4866214972548;
                    coefs[3] = -0.0632180061636596;
                    coefs[4] = 0.0576273417232579;
                    coefs[5] = 0.0888507728263906;
                    coefs[6] = -0.0319834863699998;
                    coefs[7] = 0.0107580135810115;
                    coefs[8] = -0.00179243024041306;
                    coefs[9] = -0.00105388246346315;
                    break;
                case ePolyType.CoolingAbsorbed:
                    coefs[0] = 1278.08195526553;
                    coefs[1] = 0.796992337937647;
                    coefs[2] = -53.0018645312314;
                    coefs[3] = -0.164834923044841;
                    coefs[4] = 0.185529045362295;
                    coefs[5] = 1.7019639748078;
                    coefs[6] = -0.0153408038089366;
                    coefs[7] = 0.0110956624122097;
                    coefs[8] = 0.000983774934126547;
                    coefs[9] = -0.0133616923612484;
                    break;
                case ePolyType.HeatingCapacity:
                    coefs[0] = 1108.34654799233;
                    coefs[1] = 17.3452652120208;
                    coefs[2] = -9.38121295102108;
                    coefs[3] = -0.772030303472083;
                    coefs[4] = 0.348527514514857;
                    coefs[5] = 0.176707008694459;
                    coefs[6] = -0.00110778731056064;
                    coefs[7] = 0.0190933676759499;
                    coefs[8] = -0.00490267941636423;
                    coefs[9] = -0.0017758158058028;
                    break;
                case ePolyType.HeatingAbsorbed:
                    coefs[0] = 1086.40770488086;
                    coefs[1] = 8.05577671215664;
                    coefs[2] = -44.1311872839323;
                    coefs[3] = -0.253082356364407;
                    coefs[4] = -0.269587489893386;
                    coefs[5] = 1.39674271453019;
                    coefs[6] = 0.00228446274634444;
                    coefs[7] = 0.00886371146430825;
                    coefs[8] = 0.00507690502355907;
                    coefs[9] = -0.010577743619271;
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    coefs[0] = -7.01275942679062;
                    coefs[1] = -118.766887726732;
                    coefs[2] = 280.090872535553;
                    coefs[3] = 1.64032602389366;
                    coefs[4] = -1.13660256572599;
                    coefs[5] = -5.69220778536306;
                    coefs[6] = -0.0116692803811514;
                    coefs[7] = -0.00239168862592778;
                    coefs[8] = 0.0151376622909189;
                    coefs[9] = 0.0558289561878017;
                    break;
            }
            // For example, the first cooling capacity coefficient 1122.12724021093 becomes
            // 1.12212724021093.
            for (int i = 0; i <= 9; i++)
                coefs[i] = coefs[i] / 1000;

            return coefs;
        }

        private List<Envelope> loadEnvelopes(eCalcWhere operationMode, double outletTemperature)
        {
            // Uses the engine's current size and application keys.
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode, outletTemperature);
        }

        /// <summary>
        /// The envelope points are literals. The x span -6 to 16 and the y span 25 to 55 equal the
        /// cooling user-side and source-side limits from Setup but do not follow them if Setup
        /// changes.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode, double outletTemperature)
        {
            List<Envelope> envs = new List<Envelope>();
            var tval = tValves.Find(unitVersion);
            Envelope env;

            env = new Envelope();
            env.Add(-6, 25);
            env.Add(-6, 55);
            env.Add(16, 55);
            env.Add(16, 32);
            env.Add(6, 25);
            env.Type = Envelope.EnvelopeType.Standard;

            // With an "X" valve and no DS, two envelopes result: a copy split at part 0, drawn
            // dashed, unfilled and tagged "ask", followed by the original split at part 1 and
            // tagged "std". These indices are fixed and do not come from EnvelopeIndex.
            if (tval.Name == "X" && DS == null)
            {
                envs.Add(env.DeepCopy<Envelope>()); envs[0].SplitFromXvalue(tval.Slicers, 0);
                env.SplitFromXvalue(tval.Slicers, 1);
                env.LocalizationTag = "std";
                envs[0].BorderDashStyle = DashStyleType.Dash;
                envs[0].Fill = false;
                envs[0].LocalizationTag = "ask";
            }
            else if (tval.Name == "X" && DS != null)
            {
                // Below the valve's first slicer, the whole envelope is kept but drawn dashed and
                // unfilled, and the valve warning is raised for GetNotes.
                if (outletTemperature < tval.Slicers[0])
                {
                    env.BorderDashStyle = DashStyleType.Dash;
                    env.Fill = false;
                    showValveChange = true;
                }
                else
                {
                    env.SplitFromXvalue(tval.Slicers, tval.EnvelopeIndex);
                }
            }
            else
            {
                // Any valve other than "X" is split at its own EnvelopeIndex, whether or not DS
                // exists.
                env.SplitFromXvalue(tval.Slicers, tval.EnvelopeIndex);
            }

            envs.Add(env, operationMode);
            return envs;
        }
    }
}
